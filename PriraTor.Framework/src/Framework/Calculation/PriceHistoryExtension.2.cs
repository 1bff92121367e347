/*
 * Gives a price-history bar its time span. StartDate and EndDate mark the interval the bar covers.
 * A daily bar runs from midnight to the given market close time; an intraday bar ends one bar
 * length after its time stamp.
 */
using System;

using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.Calculation
{
    public static class PriceHistoryExtension
    {
        public static DateTime EndDate(this IDbPriceHistory priceHistory, TimeSpan marketCloseTime)
        {
            switch (priceHistory.BarSize)
            {
                case BarSize.Day:
                    return priceHistory.Date.Date + marketCloseTime;
                case BarSize.FifteenMinutes:
                    return priceHistory.Date.AddMinutes(15);
                case BarSize.FiveMinutes:
                    return priceHistory.Date.AddMinutes(5);
                case BarSize.Hour:
                    return priceHistory.Date.AddHours(1);
                case BarSize.Minute:
                    return priceHistory.Date.AddMinutes(1);
                // Occurrence-based bars have no length, so their end equals their time stamp.
                case BarSize.OccurenceBased:
                    return priceHistory.Date;
                case BarSize.ThirtyMinutes:
                    return priceHistory.Date.AddMinutes(30);
                default:
                    // Any other BarSize value throws instead of getting a guessed span.
                    throw new ArgumentException("Unknown bar size");
            }
        }

        public static DateTime StartDate(this IDbPriceHistory priceHistory)
        {
            if (priceHistory.BarSize == BarSize.Day)
                return priceHistory.Date.Date;
            return priceHistory.Date;
        }
    }
}
