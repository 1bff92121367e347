/*
 * Declares the tag collection of a trade, where tags are added and removed by name, one at a time
 * or several at once.
 */
using System.Collections.Generic;

namespace PriraTor.ObjectModel
{
    public interface ITradeTagCollection : IEnumerable<Tag>
    {
        Tag Add(string name);
        void AddRange(IEnumerable<string> names);
        void Clear();
        void Remove(string name);
    }
}
