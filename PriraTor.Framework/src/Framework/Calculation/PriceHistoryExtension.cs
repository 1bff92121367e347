/*
 * Gives the time span covered by one price bar, based on its bar size. Daily bars run from
 * midnight of the stored date to the given market close time. Intraday bars start at the stored
 * time and last one bar length, and tick bars have zero length.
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
                case BarSize.Daily:
                    // Any time of day in the stored date is dropped first, so 14:20 with a 16:00
                    // close gives 16:00 that day.
                    return priceHistory.Date.Date + marketCloseTime;

                case BarSize.Min15:
                    return priceHistory.Date.AddMinutes(15);

                case BarSize.Min5:
                    return priceHistory.Date.AddMinutes(5);

                case BarSize.Hourly:
                    return priceHistory.Date.AddHours(1);

                case BarSize.Minute:
                    return priceHistory.Date.AddMinutes(1);

                case BarSize.Tick:
                    return priceHistory.Date;

                case BarSize.Min30:
                    return priceHistory.Date.AddMinutes(30);

                // Any bar size not listed above throws ArgumentException.
                default:
                    throw new ArgumentException("Unknown bar size");
            }
        }

        public static DateTime StartDate(this IDbPriceHistory priceHistory)
        {
            if (priceHistory.BarSize == BarSize.Daily) {
                return priceHistory.Date.Date;
            }

            return priceHistory.Date;
        }
    }
}
