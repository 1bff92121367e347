/*
 * Gives dictionary-style access by name to an account's encrypted name and value pairs. Unlike the
 * record contracts, it does not extend IEntityBase, so it has no ID, Update or Delete of its own.
 * Its enumerator yields the ISecureData records, and each of those carries the ID, Update and
 * Delete members.
 */
using System.Collections.Generic;

using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{
    /// <summary>
    /// Because it declares a public GetEnumerator, C# foreach can loop over it by pattern even
    /// though it does not implement IEnumerable.
    /// </summary>
    public interface ISecureDictionary
    {
        /// <summary>
        /// Adds an element to the collection
        /// </summary>
        /// <param name="key">The name part of the key value pair</param>
        /// <param name="value">The value part of the key value pair</param>
        void Add(string key, string value);

        /// <summary>
        /// Resets the collection
        /// </summary>
        void Clear();

        /// <summary>
        /// Checks whether the element is contained in the collection or not
        /// </summary>
        /// <param name="key">The name part of the key value pair</param>
        /// <returns>True if exists, false otherwise</returns>
        bool ContainsKey(string key);

        /// <summary>
        /// Removes the element with the given key from the collection
        /// </summary>
        /// <param name="key">The name part of the key value pair to be removed</param>
        void Remove(string key);

        /// <summary>
        /// Gets/sets the value field by using the key value as an indexer.
        /// </summary>
        /// <param name="key">The element name (key)</param>
        /// <returns>The value field</returns>
        string this[string key] { get; set; }

        /// <summary>
        /// Returns all elements contained in the collection
        /// </summary>
        IEnumerator<ISecureData> GetEnumerator();
    }
}
