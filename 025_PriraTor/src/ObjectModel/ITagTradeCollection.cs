/*
 * Declares a collection of trades that supports adding and removing single trades.
 */
using System.Collections.Generic;

namespace PriraTor.ObjectModel
{
    public interface ITagTradeCollection : IEnumerable<ITrade>
    {
        void Add(ITrade trade);
        void Remove(ITrade trade);
    }
}
