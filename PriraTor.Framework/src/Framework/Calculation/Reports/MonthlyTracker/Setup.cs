/*
 * Monthly tracker settings: whether to use a start date, and which CalculationPeriod applies,
 * stored as plain properties without checks.
 */
namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
	/// <summary>The Monthly Tracker setup data</summary>
	public class Setup
	{
		private bool useStartDate;

		private CalculationPeriod period;

		public bool UseStartDate
		{
			get
			{
				return useStartDate;
			}
			set
			{
				useStartDate = value;
			}
		}

		public CalculationPeriod Period
		{
			get
			{
				return period;
			}
			set
			{
				period = value;
			}
		}
	}
}
