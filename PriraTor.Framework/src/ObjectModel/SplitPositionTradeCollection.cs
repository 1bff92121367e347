/*
 * Lists a split position's trades and keeps the first load cached until ClearCache or Add empties
 * the cache. Adding a trade keeps the position's start date no later than that trade's date.
 */
using System.Data.Common;

namespace PriraTor.ObjectModel
{
	/// <summary>
	/// Represents a collection of trades for the position
	/// </summary>
	public class SplitPositionTradeCollection : EntityCollection<SplitPosition, SplitPTrade>
	{
		SplitPTrade[] _Items;

		protected override SplitPTrade[] GetCollection()
		{
			if (_Items == null)
			{
				_Items = SplitPTrade.GetBySplitPositionID(_Owner.ID);
			}
			return _Items;
		}

		/// <summary>
		/// Clears the cached items
		/// </summary>
		public void ClearCache()
		{
			_Items = null;
		}

		/// <summary>
		/// Adds a new item to the collection
		/// </summary>
		/// <param name="trade"></param>
		public SplitPTrade Add(Trade trade, decimal shares)
		{
			// Emptying the cache first makes the next read include the new trade.
			_Items = null;
			// Example: with a start on day 10 and a trade on day 5, the start moves to day 5 and
			// is saved before the trade row is created.
			if (_Owner.StartDate > trade.Date)
			{
				//change the start date, so that the positions trade has been included into the position
				_Owner.StartDate = trade.Date;
				_Owner.Update();
			}
			return SplitPTrade.Create(_Owner.ID, trade.ID, shares);
		}
	}
}
