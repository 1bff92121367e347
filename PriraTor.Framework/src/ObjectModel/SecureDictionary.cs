/*
 * Exposes an account's secure records as a key-value dictionary whose keys are the record Names.
 * Nothing is cached: every read, lookup and enumeration queries the store by the account's ID, and
 * every write goes to the store at once through SecureData.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

using PriraTor.Database.Extensibility.Model;
namespace PriraTor.ObjectModel
{
	/// <summary>
	/// Represents a dictionary which operates with a set of secure records
	/// </summary>
	public class SecureDictionary : IEnumerable<ISecureData>, ISecureDictionary
	{
		private readonly Account _Account;

		public SecureDictionary(Account owner)
		{
			_Account = owner;
		}

        public IEnumerator<ISecureData> GetEnumerator()
        {
            // The cast works because the non-generic enumerator comes from a List of ISecureData,
            // and that enumerator also implements the generic interface.
            return (IEnumerator<ISecureData>)((System.Collections.IEnumerable)this).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // ToList reads all the records first, so Clear can delete them inside the loop without
            // changing what is being enumerated.
            return SecureData.GetByAccountID(_Account.ID).ToList().GetEnumerator();
        }

        /// <summary>
        /// Adds new record into the dictionary
        /// </summary>
        /// <param name="key">Record's key</param>
        /// <param name="value">Record's value</param>
        public void Add(string key, string value)
        {
            SecureData.Create(key, value, _Account.ID);
        }

        /// <summary>
        /// Removes record from the dictionary
        /// </summary>
        /// <param name="key">Key to remove</param>
        public void Remove(string key)
        {
            ISecureData secure = SecureData.LoadByKey(key, _Account.ID);
            // Removing a key that is not present does nothing.
            secure?.Delete();
        }

        /// <summary>
        /// Finds out whether there is record with the specified key in the dictionary
        /// </summary>
        /// <param name="key">Key to find</param>
        /// <returns>true, if found record with the specified key. Otherwise, false</returns>
        public bool ContainsKey(string key)
        {
            // Loads every record of the account and builds a dictionary by Name on each call, so
            // the cost grows with the number of records.
            return this.ToDictionary(s => s.Name).ContainsKey(key);
        }

        /// <summary>
        /// Gets or sets value of the record with specified key
        /// </summary>
        public string this[string key]
		{
			get
			{
                return SecureData.LoadByKey(key, _Account.ID)?.Value;
			}
			set
			{
                // Gets the record through Ensure rather than LoadByKey, and Update then writes the
                // new value to the store.
                ISecureData data = SecureData.Ensure(key, _Account.ID);
                data.Value = value;
                data.Update();
			}
		}

		/// <summary>
		/// Deletes all records from the dictionary
		/// </summary>
		public void Clear()
		{
			foreach(ISecureData d in this)
			{
				d.Delete();
			}
		}
	}
}
