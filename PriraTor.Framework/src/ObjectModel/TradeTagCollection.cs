/*
 * Exposes the trades carrying one tag as an enumerable collection. It holds only the owning tag,
 * so every enumeration queries trades by the tag's ID, and Add and Remove pass through to static
 * Tag methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.ObjectModel
{
    public class TradeTagCollection
           : IEnumerable<Trade>
    {

        readonly Tag owner;

        public TradeTagCollection(Tag owner)
        {
            this.owner = owner;
        }
        #region IEnumerable<Trade> Members

        public IEnumerator<Trade> GetEnumerator()
        {
            // The cast holds because the non-generic enumerator comes from a List<Trade>.
            return (IEnumerator<Trade>)((IEnumerable)this).GetEnumerator();
        }
        #endregion
        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)Trade.GetByTagID(owner.ID).ToList().GetEnumerator();
        }
        #endregion

        public void Add(Trade trade)
        {
            Tag.AddTrade(trade, owner);
        }

        public void Remove(Trade trade)
        {
            Tag.RemoveTrade(trade, owner);
        }
    }
}
