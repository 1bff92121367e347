/*
 * Total profit in base currency for a snapshot: commission plus realized plus unrealized profit,
 * all taken from the FIFO or the LIFO figures.
 */
namespace PriraTor.Framework.Utils
{
	using System;

	using PriraTor.Configuration.AppSettings;
	using PriraTor.ObjectModel;

	public static class SnapshotExtensions
	{
		public static decimal TotalProfit(this PositionSnapshot snapshot, General.ProfitCalculationMethod method)
		{
			if (General.ProfitCalculationMethod.Fifo == method)
			{
				return snapshot.CommissionInBase + snapshot.FifoProfitInBase + snapshot.FifoUnrealizedProfitInBase;
			}
			else if (General.ProfitCalculationMethod.Lifo == method)
			{
				return snapshot.CommissionInBase + snapshot.LifoProfitInBase + snapshot.LifoUnrealizedProfitInBase;
			}

			// Any method other than Fifo or Lifo is rejected.
			throw new NotSupportedException("Not supported accounting method");
		}
	}
}
