/*
 * Serves price bars for instruments from a quote feed cache and memoizes last-price lookups from
 * the price history database. Range and closest-date queries go to the cache. When the bar size is
 * Unspecified, both the Unspecified and the one-minute series are consulted and combined.
 * Last-price results are held in a per-instance buffer keyed by instrument and timestamp, which is
 * never cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Framework.DbServices;

namespace PriraTor.ServiceModel
{
  public class PriceHistoryWorkingContext : IPriceHistoryWorkingContext
  {
    private readonly IQuoteFeedCache cache;
    private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;
    /// <summary>
    /// Tuple keys compare by value, so the same instrument and exact DateTime reach the same entry,
    /// and entries are only ever added.
    /// </summary>
    private readonly Dictionary<Tuple<long, DateTime>, IPriceHistory> lastPriceBuffer = new Dictionary<Tuple<long, DateTime>, IPriceHistory>();
        
    public PriceHistoryWorkingContext(IQuoteFeedCache cache, IPriceHistoryDatabaseService priceHistoryDatabaseService)
    {
      this.cache = cache;
      this.priceHistoryDatabaseService = priceHistoryDatabaseService;
    }

    public IPriceHistory[] GetDateRange(long instrumentID, BarSize barSize, DateTime startDate, DateTime endDate)
    {
      if (barSize == BarSize.Unspecified)
      {        
        // Both date bounds are inclusive, and Union joins the two filtered series while dropping
        // duplicates according to the elements' equality.
        return this.cache.GetAll(instrumentID, BarSize.Unspecified).Where(x => x.Date >= startDate && x.Date <= endDate).Union(this.cache.GetAll(instrumentID, BarSize.Minute1).Where(x => x.Date >= startDate && x.Date <= endDate)).ToArray();
      }

      return this.cache.GetAll(instrumentID, barSize).Where(x => x.Date >= startDate && x.Date <= endDate).ToArray();
    }

    public IPriceHistory[] GetAllInstrument(long instrumentID, BarSize barSize)
    {
      return cache.GetAll(instrumentID, barSize);
    }

    public IPriceHistory GetClosestDate(long instrumentID, BarSize barSize, DateTime date)
    {
      if (barSize == (BarSize.Unspecified))
      {
        var element = cache.GetClosestElement(instrumentID, barSize, date);
        var time = cache.GetClosestElement(instrumentID, BarSize.Minute1, date);
        if ((element == null) && (time == null))
          return null;
        if (element == null && (time != null))
          return time;
        if (element != null && (time == null))
          return element;
        // Example: for a date of 10:00, an element at 10:03 and a minute bar at 09:58 differ by 3
        // and 2 minutes, so the minute bar is returned; on a tie the Unspecified element wins.
        TimeSpan diffTime = element.Date - date;
        TimeSpan diffMinute = time.Date - date;
        if (Math.Abs(diffTime.TotalMilliseconds) > Math.Abs(diffMinute.TotalMilliseconds))
          return time;
        return element;
      }
      return cache.GetClosestElement(instrumentID, barSize, date);
    }
    public IPriceHistory LastPrice(long instrumentID, DateTime dateTime)
    {      
      var key = new Tuple<long, DateTime>(instrumentID, dateTime);
      // A null result from the database is stored as well, so that key is not queried again.
      if (!this.lastPriceBuffer.ContainsKey(key))
      {
        this.lastPriceBuffer[key] = this.priceHistoryDatabaseService.GetLastPrice(instrumentID, dateTime);
      }
      return this.lastPriceBuffer[key];      
    }
  }
}
