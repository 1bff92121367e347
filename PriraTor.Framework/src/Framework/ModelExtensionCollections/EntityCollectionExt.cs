/*
 * Base for read-only collections that belong to an owner entity and fetch their items again,
 * through the subclass's GetCollection, on every enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.Framework.ModelExtensionCollections
{
	public abstract class EntityCollectionExt<TOwner, TEnd> : IEnumerable<TEnd>
	{
		protected readonly TOwner _Owner;
		public EntityCollectionExt(TOwner owner)
		{
			_Owner = owner;
		}

		#region IEnumerable implementation

		public IEnumerator<TEnd> GetEnumerator()
		{
			// The generic enumerator delegates to the non-generic one and casts the result, so
			// both paths run the same query.
			return (IEnumerator<TEnd>)((IEnumerable)this).GetEnumerator();
		}

		protected abstract TEnd[] GetCollection();

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetCollection().ToList().GetEnumerator();
		}

		#endregion
	}
}
