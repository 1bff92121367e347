/*
 * Plain data holder for one row of the monthly tracker report: a date and a period label with that
 * period's trade statistics, each exposed through a get/set property that does no validation or
 * computation, so whatever fills the row decides the units and meaning of each figure.
 */
namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
	using System;

	/// <summary>Monthly tracker row.</summary>
	public class MonthlyTrackerRow
	{
		private DateTime date;

		private string period;

		/// <summary>
		/// Every statistic except the position count is nullable, so a row can leave a figure empty
		/// rather than report zero.
		/// </summary>
		private decimal? averageGain;

		private decimal? averageLoss;

		private decimal? winPercentage;

		/// <summary>
		/// Not nullable, so a row that is never set reports 0 positions.
		/// </summary>
		private int totalPositions;

		private decimal? largestGain;

		private decimal? largestLoss;

		private decimal? averageDaysGains;

		private decimal? averageDaysLoss;

		public DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				date = value;
			}
		}

		public string Period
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

		public decimal? WinPercentage
		{
			get
			{
				return winPercentage;
			}
			set
			{
				winPercentage = value;
			}
		}

		public int TotalPositions
		{
			get
			{
				return totalPositions;
			}
			set
			{
				totalPositions = value;
			}
		}

		public decimal? LargestGain
		{
			get
			{
				return largestGain;
			}
			set
			{
				largestGain = value;
			}
		}

		public decimal? LargestLoss
		{
			get
			{
				return largestLoss;
			}
			set
			{
				largestLoss = value;
			}
		}

		public decimal? AverageDaysGains
		{
			get
			{
				return averageDaysGains;
			}
			set
			{
				averageDaysGains = value;
			}
		}

		public decimal? AverageDaysLoss
		{
			get
			{
				return averageDaysLoss;
			}
			set
			{
				averageDaysLoss = value;
			}
		}
	}
}
