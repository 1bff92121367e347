/*
 * Reads price history for an instrument and bar size: all bars, the bar closest to a date, or a
 * date range. LastPrice takes a time instead of a bar size.
 */
using PriraTor.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using System;

namespace PriraTor.ServiceModel
{
    public interface IPriceHistoryWorkingContext
    {
        IPriceHistory[] GetAllInstrument(long instrumentID, BarSize barSize);
        IPriceHistory GetClosestDate(long instrumentID, BarSize barSize, DateTime date);
        IPriceHistory[] GetDateRange(long instrumentID, BarSize barSize, DateTime startDate, DateTime endDate);
        IPriceHistory LastPrice(long instrumentID, DateTime dateTime);
    }
}
