/*
 * Describes an enumerable collection of ITrade items, with Add and Remove taking the trade object
 * itself.
 */
namespace PriraTor.ObjectModel
{
    using System.Collections.Generic;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.DbServices;
    using PriraTor.Framework.ModelExtension;

    //-------------------------------------------------------------------

    public interface ITagTradeCollection : IEnumerable<ITrade>
    {
        void Add(ITrade trade);
        void Remove(ITrade trade);
    }

    //-------------------------------------------------------------------

}
