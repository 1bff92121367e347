/*
 * Loads a position's orders by its split position ID when it has one, and by its own ID otherwise.
 */
using System.Data.Common;

namespace PriraTor.ObjectModel
{
	/// <summary>
	/// Represents a collection of orders for position
	/// </summary>
	public class PositionOrderCollection : EntityCollection<Position, IOrder>
	{
		protected override IOrder[] GetCollection()
		{
			if (_Owner.SplitPositionID.HasValue)
			{
				return Order.GetByBindSplitPositionID(_Owner.SplitPositionID.Value);
			}
			return Order.GetByPositionID(_Owner.ID);
		}
	}
}
