/*
 * Holds summary trading statistics as nullable decimals, so any value may be left unset.
 */
namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    public class TradingSummary
    {
        public decimal? WinningPercentage { get; set; }
        public decimal? AverageGain { get; set; }
        public decimal? AverageLoss { get; set; }
        public decimal? WinLossRatio { get; set; }
    }
}
