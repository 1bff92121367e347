/*
 * Extension helpers that classify positions and average values. The two IsPartlyClosed overloads
 * apply the same sign test to the domain and view position types. DayTrade compares a position's
 * start and end with the market close on its start day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.View;

namespace PriraTor.Framework.Utils
{
    public static class PositionExtension
    {
        /// <summary>
        /// Returns true for closed positions, and for open ones whose trades all share the first
        /// trade's sign, including an open position with no trades. A negative product means
        /// opposite signs, so open trades of +100, +50 and -30 give false.
        /// </summary>
        public static bool IsPartlyClosed(this PositionExt pos)
        {
            var result = true;
            if (!pos.IsClosed)
            {
                IPTrade firstTrade = null;
                foreach (IPTrade subTrade in pos.Trades)
                {
                    if (firstTrade == null)
                        firstTrade = subTrade;

                    if (subTrade.Shares * firstTrade.Shares < 0)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        public static bool IsPartlyClosed(this IPositionView pos)
        {
            var result = true;
            if (!pos.IsClosed)
            {
                PTradeView firstTrade = null;
                foreach (PTradeView subTrade in pos.Trades)
                {
                    if (firstTrade == null)
                        firstTrade = subTrade;

                    if (subTrade.Shares * firstTrade.Shares < 0)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Count() and Average() each enumerate the source, so a lazy sequence is run twice.
        /// </summary>
        public static decimal SafeAverage(this IEnumerable<decimal> list)
        {
            //safe average to prevent InvalidOperationExceptions
            if (list.Count() > 0)
                return list.Average();
            else
                return 0;
        }

        public static bool DayTrade(this PositionExt pos, TimeSpan marketCloseTime)
        {
            // Calculate the market close time on the start day
            DateTime start;
            // Market close on the start day, e.g. a 16:00 close gives 16:00 of the start date.
            start = new DateTime(pos.StartDate.Year, pos.StartDate.Month, pos.StartDate.Day) + marketCloseTime;

            if (!pos.EndDate.HasValue)
                return false;

            // same year, month, day, not cumulated after market close time
            if (pos.StartDate.Year == pos.EndDate.Value.Year &&
               pos.StartDate.Month == pos.EndDate.Value.Month &&
               pos.StartDate.Day == pos.EndDate.Value.Day &&
               ((pos.StartDate < start && pos.EndDate.Value < start) ||
                    (pos.StartDate > start && pos.EndDate.Value > start)))
                return true;
            // Reached when the days differ or the position spans the close, e.g. 10:00 to 17:00
            // with a 16:00 close; a start or end exactly at the close also lands here.
            return false;
        }
    }
}
