/*
 * Builds a periodic performance tracker from positions. Closed positions are bucketed by the last
 * day of their month, quarter or year, keyed on start or end date as the setup chooses, and each
 * bucket yields one row of gain and loss statistics. A summary over every position passed in,
 * closed or not, is attached. The caller's selector supplies each position's value, and zero
 * counts as a gain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    public class MonthlyTrackerCalculatorService : IMonthlyTrackerCalculatorService
    {
        public MonthlyTracker Calculate(PositionExt[] positions, Setup setup, Func<PositionExt,decimal> selector)
        {
            // The query is deferred and only runs when the row loop enumerates it. A position
            // dated 14 March lands in the 31 March bucket under both Monthly and Quarterly.
            IEnumerable<IGrouping<DateTime, PositionExt>> groups = from e in positions
                where e.IsClosed
                group e by GetGroupingDate(setup.UseStartDate ? e.StartDate : e.EndDate.Value, setup.Period);

            MonthlyTracker map = new MonthlyTracker();
            map.Rows.AddRange(Calculate(groups, selector));
            map.TradingSummary = CalculateTradingSummary(positions, selector);
            return map;
        }

        private MonthlyTrackerRow[] Calculate(IEnumerable<IGrouping<DateTime, PositionExt>> groups, Func<PositionExt,decimal> selector)
        {
            List<MonthlyTrackerRow> list = new List<MonthlyTrackerRow>();
            foreach (IGrouping<DateTime, PositionExt> group1 in groups)
            {
                IGrouping<DateTime, PositionExt> values = group1;
                MonthlyTrackerRow line = new MonthlyTrackerRow();
                line.Date = values.Key;
                // Gains and losses each average only their own side, so a group with no losses
                // leaves that side to SafeAverage's empty-input result.
                line.AverageGain = values.Where(e => selector(e) >= 0).SafeAverage(e => selector(e));
                line.AverageLoss = values.Where(e => selector(e) < 0).SafeAverage(e => selector(e));
                line.LargestGain = values.Where(e => selector(e) >= 0).SafeMax(e => selector(e));
                line.LargestLoss = values.Where(e => selector(e) < 0).SafeMin(e => selector(e));
                line.TotalPositions = values.Count<PositionExt>();
                if (values.Any<PositionExt>())
                {
                    // This is a fraction, not a percentage: 3 non-negative positions out of 4
                    // gives 0.75.
                    line.WinPercentage = new decimal?(Convert.ToDecimal(values.Count(e => selector(e) >= 0)) / values.Count<PositionExt>());
                }
                // Hours divided by 24 keep partial days, so a 36-hour position counts as 1.5 days.
                line.AverageDaysGains = values.Where(e => selector(e) >= 0).Select(p => Convert.ToDecimal((p.EndDate.Value - p.StartDate).TotalHours) / 24).SafeAverage(d => d);
                line.AverageDaysLoss = values.Where(e => selector(e) < 0).Select(e => Convert.ToDecimal((e.EndDate.Value - e.StartDate).TotalHours)/24).SafeAverage(d => d);
                list.Add(line);
            }
            // Grouping keeps the order in which each bucket first appears, so the rows are sorted
            // here into chronological order.
            return list.OrderBy(row => row.Date).ToArray();
        }


        private TradingSummary CalculateTradingSummary(PositionExt[] positions, Func<PositionExt,decimal> selector)
        {
            TradingSummary tradingSummary = new TradingSummary();
            tradingSummary.AverageGain = positions.Where(e => selector(e) >= 0).SafeAverage(e => selector(e));
            tradingSummary.AverageLoss = positions.Where(e => selector(e) < 0).SafeAverage(e => selector(e));

            if (positions.Where(e => selector(e) < 0).Any())
            {
                // This ratio compares counts, not amounts: 6 wins and 2 losses give 3. It stays
                // unset when there are no losses, which avoids a division by zero.
                tradingSummary.WinLossRatio = Convert.ToDecimal(positions.Count(e => selector(e) >= 0)) / positions.Where(e => selector(e) < 0).Count();
            }
            // An empty array leaves WinningPercentage unset.
            if (positions.Any())
            {
                tradingSummary.WinningPercentage = Convert.ToDecimal(positions.Count(e => selector(e) >= 0)) / positions.Count();
            }
            return tradingSummary;
        }
        /// <summary>
        /// Maps a date to the last day of its period. For example, under Quarterly, May maps to 30
        /// June. Any period other than the three handled ones throws NotSupportedException.
        /// </summary>
        private DateTime GetGroupingDate(DateTime date, CalculationPeriod period)
        {
            if (period == CalculationPeriod.Monthly)
            {
                return new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
            }
            if (period == CalculationPeriod.Quaterly)
            {
                if (date.Month <= 3)
                {
                    return new DateTime(date.Year, 3, 31);
                }
                if (date.Month <= 6)
                {
                    return new DateTime(date.Year, 6, 30);
                }
                if (date.Month <= 9)
                {
                    return new DateTime(date.Year, 9, 30);
                }
                return new DateTime(date.Year, 12, 31);
            }
            if (period != CalculationPeriod.Yearly)
            {
                throw new NotSupportedException();
            }
            return new DateTime(date.Year, 12, 31);
        }
    }
}
