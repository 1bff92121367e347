/*
 * Answers price history queries from a quote feed cache and fetches last prices from the price
 * history database, remembering each answer. Custom bar size queries also draw on fifteen-minute
 * bars: range queries merge both sets, and closest-date queries return whichever of the two
 * candidates lies nearer the asked time. The last-price cache lives as long as this object and is
 * never cleared, so prices stored later are not seen for a key already asked.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common;
    using Framework.DbServices;

    public class PriceHistoryWorkingContext : IPriceHistoryWorkingContext
    {
        private readonly IQuoteFeedCache historyCache;
        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;
        /// <summary>
        /// Keyed by the exact instrument id and timestamp, so two times a millisecond apart are
        /// separate entries.
        /// </summary>
        private readonly Dictionary<Tuple<Int64, DateTime>, IPriceHistory> cacheLastPrice = new Dictionary<Tuple<Int64, DateTime>, IPriceHistory>();

        public PriceHistoryWorkingContext(IQuoteFeedCache cache, IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            historyCache = cache;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        public IPriceHistory[] GetDateRange(Int64 instrumentID, BarSize barSize, DateTime startDate, DateTime endDate)
        {
            if (barSize == BarSize.Custom)
            {
                // Custom bars come first, then fifteen-minute bars; Union drops items equal under
                // the elements' own equality and does not sort by date.
                return historyCache.GetAll(instrumentID, BarSize.Custom).Where(x => x.Date >= startDate && x.Date <= endDate)
                    .Union(historyCache.GetAll(instrumentID, BarSize.FifteenMinutes).Where(x => x.Date >= startDate && x.Date <= endDate)).ToArray();
            }

            return historyCache.GetAll(instrumentID, barSize).Where(x => x.Date >= startDate && x.Date <= endDate).ToArray();
        }

        public IPriceHistory[] GetAllInstrument(Int64 instrumentID, BarSize barSize)
        {
            return historyCache.GetAll(instrumentID, barSize);
        }

        public IPriceHistory GetClosestDate(Int64 instrumentID, BarSize barSize, DateTime date)
        {
            if (barSize == BarSize.Custom)
            {
                var result1 = historyCache.GetClosestElement(instrumentID, barSize, date);
                var result2 = historyCache.GetClosestElement(instrumentID, BarSize.FifteenMinutes, date);
                // egyik resultban sincs arfolyam a datum elott vagy utan
                if (result1 == null && result2 == null)
                {
                    return null;
                }

                // egyik result over null
                if (result1 != null && result2 == null)
                {
                    return result1;
                }

                // egyik result over null
                if (result1 == null && result2 != null)
                {
                    return result2;
                }

                // Example: asking for 10:00 with candidates at 9:50 and 10:20 gives distances of
                // 10 and 20 minutes, so result1 is returned; on equal distance result1 is also
                // kept, because the test below is strict.
                var diff1 = result1.Date - date;
                var diff2 = result2.Date - date;

                // visszaterunk azzal ami kozelebb van a datumhoz
                if (Math.Abs(diff1.TotalMilliseconds) > Math.Abs(diff2.TotalMilliseconds))
                {
                    return result2;
                }

                return result1;
            }

            return historyCache.GetClosestElement(instrumentID, barSize, date);
        }

        public IPriceHistory LastPrice(Int64 instrumentID, DateTime dateTime)
        {
            var key = new Tuple<Int64, DateTime>(instrumentID, dateTime);
            // A null from the database is stored too, so a missing price is not queried again for
            // the same key.
            if (!cacheLastPrice.ContainsKey(key))
            {
                cacheLastPrice[key] = priceHistoryDatabaseService.GetLastPrice(instrumentID, dateTime);
            }

            return cacheLastPrice[key];
        }
    }
}
