/*
 * Holds a trading report's summary figures as plain get/set properties that compute nothing:
 * winning percentage, average gain and loss, and win/loss ratio.
 */
namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
	/// <summary>Trading summary</summary>
	public class TradingSummary
	{
		private decimal? winningPercentage;

		private decimal? averageGain;

		private decimal? averageLoss;

		/// <summary>
		/// Stored as given; nothing here derives it from the averages.
		/// </summary>
		private decimal? winLossRatio;

		public decimal? WinningPercentage
		{
			get
			{
				return winningPercentage;
			}
			set
			{
				winningPercentage = value;
			}
		}

		public decimal? AverageGain
		{
			get
			{
				return averageGain;
			}
			set
			{
				averageGain = value;
			}
		}

		public decimal? AverageLoss
		{
			get
			{
				return averageLoss;
			}
			set
			{
				averageLoss = value;
			}
		}

		public decimal? WinLossRatio
		{
			get
			{
				return winLossRatio;
			}
			set
			{
				winLossRatio = value;
			}
		}
	}
}
