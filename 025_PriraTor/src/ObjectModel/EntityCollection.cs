/*
 * Exposes an owner's related entities as an enumerable sequence; subclasses use the stored owner
 * to supply the array through GetCollection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    public abstract class EntityCollection<TOwner, TEnd> : IEntityCollection<TEnd>
    {
        #region Fields

        protected readonly TOwner _Owner;

        #endregion

        #region Ctor.

        public EntityCollection(TOwner owner)
        {
            _Owner = owner;
        }

        #endregion

        #region Methods

        /// <summary>
        /// This is called afresh for each enumeration, so no results are cached here.
        /// </summary>
        protected abstract TEnd[] GetCollection();

        #endregion

        #region IEnumerable<TEnd> Members

        public IEnumerator<TEnd> GetEnumerator()
        {
            // Delegates to the non-generic enumerator; the cast holds because the List<TEnd>
            // enumerator also implements IEnumerator<TEnd>.
            return (IEnumerator<TEnd>)((IEnumerable)this).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetCollection().ToList().GetEnumerator();
        }

        #endregion
    }
}
