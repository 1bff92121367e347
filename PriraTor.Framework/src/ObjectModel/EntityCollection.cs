/*
 * Lets an owner expose related records as an enumerable sequence whose contents come from a
 * derived class's GetCollection, which is called again on every enumeration. The constructor
 * captures the owner once for GetCollection to use. Both enumerators share one path, so each
 * foreach reflects the current result and not a cached copy.
 */
namespace PriraTor.ObjectModel
{
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using PriraTor.Database.Extensibility.Model;

	/// <summary>
	/// Template class for collections of entities.
	/// </summary>
	/// <typeparam name="TOwner">Type of the collection owner.</typeparam>
	/// <typeparam name="TEnd">Type of the collection entries.</typeparam>
	public abstract class EntityCollection<TOwner, TEnd> : IEntityCollection<TEnd>
	{
		/// <summary>
		/// Collection of entities owner.
		/// </summary>
		protected readonly TOwner _Owner;

		/// <summary>
		/// Return enumerator for collection entries.
		/// </summary>
		public IEnumerator<TEnd> GetEnumerator()
		{
			// Routes through the explicit non-generic method; the boxed List enumerator it returns
			// also implements IEnumerator<TEnd>, so the cast succeeds.
			return (IEnumerator<TEnd>)((IEnumerable)this).GetEnumerator();
		}

		/// <summary>
		/// Collection retrieval abstract method.
		/// </summary>
		/// <returns>List of collection entries.</returns>
		protected abstract TEnd[] GetCollection();

		/// <summary>
		/// Non-generic enumerator method for collection entries.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			// Copies the fetched array into a new list on every call, so nothing is kept between
			// enumerations.
			return GetCollection().ToList().GetEnumerator();
		}

		/// <summary>
		/// Constructor default entity owner.
		/// </summary>
		public EntityCollection(TOwner owner)
		{
			_Owner = owner;
		}
	}
}
