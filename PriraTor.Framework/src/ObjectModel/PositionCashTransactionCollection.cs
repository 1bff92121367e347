/*
 * Loads a position's cash transactions by its split position ID when it has one, and by its own ID
 * otherwise.
 */
using System.Data.Common;

namespace PriraTor.ObjectModel
{
	/// <summary>
	/// Represents a collection of cash transactions for a position
	/// </summary>
	public class PositionCashTransactionCollection : EntityCollection<Position, ICashTransaction>
	{
		protected override ICashTransaction[] GetCollection()
		{
			if (_Owner.SplitPositionID.HasValue)
			{
				return CashTransaction.GetByBindSplitPositionID(_Owner.SplitPositionID.Value);
			}
			return CashTransaction.GetByPositionID(_Owner.ID);
		}
	}
}
