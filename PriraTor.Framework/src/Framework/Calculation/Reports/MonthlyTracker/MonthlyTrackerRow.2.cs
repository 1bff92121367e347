/*
 * Plain data row for one period's trading statistics; the nullable decimals can stay unset, while
 * TotalPositions is a non-nullable int that defaults to zero.
 */
using System;

namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    public class MonthlyTrackerRow
    {
        public DateTime Date { get; set; }
        public string Period { get; set; }
        public decimal? AverageGain { get; set; }
        public decimal? AverageLoss { get; set; }
        public decimal? WinPercentage { get; set; }
        public int TotalPositions { get; set; }
        public decimal? LargestGain { get; set; }
        public decimal? LargestLoss { get; set; }
        public decimal? AverageDaysGains { get; set; }
        public decimal? AverageDaysLoss { get; set; }
    }
}
