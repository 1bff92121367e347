/*
 * Filters closed positions, groups them by the last day of the month, quarter or year their start
 * or end date falls in, and builds one report row per group plus an overall summary. Calculate
 * drives the flow: CalcMonth gives the grouping key, _calculateRows turns groups into date-sorted
 * rows, and _calculateSummary fills the totals. The selector picks the value measured per
 * position; zero or more counts as a gain, below zero as a loss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    public class MonthlyTrackerCalculatorService : IMonthlyTrackerCalculatorService
    {
        public MonthlyTracker Calculate(PositionExt[] positions, Setup setup, Func<PositionExt, decimal> selector)
        {
            var res = positions
                .Where(e => e.IsClosed)
                .GroupBy(e => CalcMonth(setup.UseStartDate ? e.StartDate : e.EndDate.Value, setup.Period));

            var rows = _calculateRows(res, selector);
            var report = new MonthlyTracker();
            report.Rows.AddRange(rows);
            // The summary takes the whole positions array, while the rows use closed positions
            // only.
            report.TradingSummary = _calculateSummary(positions, selector);
            return report;
        }

        private MonthlyTrackerRow[] _calculateRows(IEnumerable<IGrouping<DateTime, PositionExt>> data, Func<PositionExt, decimal> selector)
        {
            var rows = new List<MonthlyTrackerRow>();
            foreach (var sData in data)
            {
                var row = new MonthlyTrackerRow { Date = sData.Key };
                row.AverageGain = sData.Where(e => selector(e) >= 0).AverageOrDefault(e => selector(e));
                row.AverageLoss = sData.Where(e => selector(e) < 0).AverageOrDefault(e => selector(e));
                row.LargestGain = sData.Where(e => selector(e) >= 0).MaxOrDefault(e => selector(e));
                // Losses are negative, so Min gives the largest loss.
                row.LargestLoss = sData.Where(e => selector(e) < 0).MinOrDefault(e => selector(e));
                row.TotalPositions = sData.Count();
                // WinPercentage is a fraction from 0 to 1: 3 gains out of 4 positions give 0.75.
                if (sData.Any())
                {
                    row.WinPercentage = Convert.ToDecimal(sData.Where(e => selector(e) >= 0).Count()) / sData.Count();
                }
                // Holding time in fractional days: 36 hours gives 1.5.
                row.AverageDaysGains = sData.Where(e => selector(e) >= 0).Select(e => Convert.ToDecimal((e.EndDate.Value - e.StartDate).TotalHours) / 24).AverageOrDefault(x => x);
                row.AverageDaysLoss = sData.Where(e => selector(e) < 0).Select(e => Convert.ToDecimal((e.EndDate.Value - e.StartDate).TotalHours) / 24).AverageOrDefault(x => x);
                rows.Add(row);
            }
            // Groups come out in first-seen order, so rows are sorted by period end date.
            return rows.OrderBy(e => e.Date).ToArray();
        }

        private TradingSummary _calculateSummary(PositionExt[] data, Func<PositionExt, decimal> selector)
        {
            var summary = new TradingSummary
            {
                AverageGain = data.Where(e => selector(e) >= decimal.Zero).AverageOrDefault(e => selector(e)),
                AverageLoss = data.Where(e => selector(e) < decimal.Zero).AverageOrDefault(e => selector(e))
            };

            // Wins divided by losses: 3 gains and 2 losses give 1.5. With no losses the ratio
            // keeps its default.
            if (data.Where(e => selector(e) < 0).Any())
            {
                summary.WinLossRatio = Convert.ToDecimal(data.Where(e => selector(e) >= decimal.Zero).Count()) / data.Where(e => selector(e) < decimal.Zero).Count();
            }

            if (data.Count() > 0)
            {
                summary.WinningPercentage = Convert.ToDecimal(data.Where(e => selector(e) >= decimal.Zero).Count()) / data.Count();
            }
            return summary;
        }

        private DateTime CalcMonth(DateTime month, CalculationPeriod period)
        {
            switch (period)
            {
                case CalculationPeriod.Monthly:
                    // DaysInMonth gives the month's true last day, so a February date in a leap
                    // year maps to the 29th.
                    return new DateTime(month.Year, month.Month, DateTime.DaysInMonth(month.Year, month.Month));
                case CalculationPeriod.Quaterly:
                    // A date maps to its quarter's end: a May date gives 30 June.
                    if (month.Month <= 3)
                        return new DateTime(month.Year, 3, 31);
                    else
                    if (month.Month <= 6)
                        return new DateTime(month.Year, 6, 30);
                    else
                    if (month.Month <= 9)
                        return new DateTime(month.Year, 9, 30);
                    else
                        return new DateTime(month.Year, 12, 31);

                case CalculationPeriod.Yearly:
                    return new DateTime(month.Year, 12, 31);
            }
            // Any period value not handled above throws.
            throw new NotSupportedException();
        }
    }
}
