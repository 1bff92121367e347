/*
 * Describes a trade's tags as an enumerable of Tag, changed by tag name through Add, AddRange,
 * Remove and Clear.
 */
namespace PriraTor.ObjectModel
{
    using System.Collections.Generic;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Framework.ModelExtension;
    using PriraTor.Framework.ServiceModel;

    public interface ITradeTagCollection:IEnumerable<Tag>
    {
        Tag Add(string name);
        void AddRange(IEnumerable<string> names);
        void Clear();
        void Remove(string name);
    }
}
