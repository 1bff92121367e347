/*
 * Chart views get their filtered positions, equities and cash transactions from this contract,
 * along with start and end dates, progress start/end signals and a cache reset.
 */
using System;
using PriraTor.ObjectModel;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.DockSuite
{
	public interface IChartDataProvider
	{
		DateTime StartDate { get; }
		DateTime EndDate { get; }
		Position[] FilterPositions();
		IEquity[] FilterEquities();
		ICashTransaction[] FilterCashTransactions(bool includeInitial);
		Account VirtualAccount { get; }
		void StartProgress();
		void EndProgress();
		void ClearCache();
	}
}
