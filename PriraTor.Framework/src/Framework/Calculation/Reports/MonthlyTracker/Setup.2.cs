/*
 * Holds report options: a start-date flag and a calculation period.
 */
namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    public class Setup
    {
        public bool UseStartDate { get; set; }
        public CalculationPeriod Period { get; set; }
    }
}
