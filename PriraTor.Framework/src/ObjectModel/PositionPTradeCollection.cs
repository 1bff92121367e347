/*
 * Reads, adds and clears the trades linked to a position, always keyed by the position's own ID.
 * Each change goes straight to the store through PTrade, and nothing is cached here.
 */
using System.Data.Common;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Represents a collection of trades for the position
    /// </summary>
    public class PositionPTradeCollection : EntityCollection<Position, PTrade>
    {
        protected override PTrade[] GetCollection()
        {
            return PTrade.GetByPositionID(_Owner.ID);
        }

        /// <summary>
        /// Removes all items from the collection
        /// </summary>
        public void Clear()
        {
            // Deletes the position's trades by owner ID in one call rather than one item at a
            // time.
            PTrade.DeleteFor(_Owner.ID);
        }

        /// <summary>
        /// Adds a new item to the collection
        /// </summary>
        /// <param name="tradeID"></param>
        public void Add(long tradeID, decimal shares)
        {
            // Takes a trade ID and a share count rather than a trade object, and returns nothing.
            PTrade.CreateNoLoad(_Owner.ID, tradeID, shares);
        }
    }
}
