/*
 * Exposes one account's protected key-value settings through a dictionary-style interface. Every
 * read, write, membership check and enumeration goes straight to the secure data database service,
 * always passing the account ID given at construction. Nothing is cached, so each call shows the
 * database as it is at that moment.
 */
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PriraTor.Framework.ModelExtension
{
	public class SecureDictionaryExt : ISecureDictionary
	{
		#region Private Fields

		private readonly ISecureDataDatabaseService _SecureDataDatabaseService;
		private readonly long accountID;

		#endregion

		#region Public Constructors

		public SecureDictionaryExt(long ID, ISecureDataDatabaseService secureDataDatabaseService)
		{
			this.accountID = ID;
			this._SecureDataDatabaseService = secureDataDatabaseService;
		}

		#endregion

		#region Public Indexers

		public string this[string key]
		{
			get
			{
				return _SecureDataDatabaseService.LoadByKey(key, accountID)?.Value;
			}
			set
			{
				// The setter gets the entry through Ensure rather than LoadByKey, then saves the
				// changed Value with Update.
				var secureData = _SecureDataDatabaseService.Ensure(key, accountID);
				secureData.Value = value;
				_SecureDataDatabaseService.Update(secureData);
			}
		}
		#endregion

		#region Public Methods

		public void Add(string key, string value)
		{
			_SecureDataDatabaseService.Create(key, value, accountID);
		}

		public void Clear()
		{
			foreach (var secureData in _SecureDataDatabaseService.GetByAccountID(accountID))
			{
				_SecureDataDatabaseService.Delete(secureData);
			}
		}

		public bool ContainsKey(string key)
		{
			// ToDictionary keys the account's entries by Name, so it needs names to be unique
			// within the account; two rows with the same Name make it throw.
			return _SecureDataDatabaseService.GetByAccountID(accountID).ToDictionary(x => x.Name).ContainsKey(key);
		}

		public IEnumerator<ISecureData> GetEnumerator()
		{
			// ToList copies the rows first, so the caller enumerates what was loaded at call time.
			return _SecureDataDatabaseService.GetByAccountID(this.accountID).ToList().GetEnumerator();
		}

		public void Remove(string key)
		{
			var data = _SecureDataDatabaseService.LoadByKey(key, accountID);
			// A null from LoadByKey is treated as a missing key, so removing an absent key does
			// nothing.
			if (data != null)
			{
				_SecureDataDatabaseService.Delete(data);
			}
		}
		#endregion
	}
}
