/*
 * Wraps an account's secure dictionary as a typed key/value store. Strings go in through AddData,
 * and bools and decimals are stored as text and parsed back when read. Reads go through a local
 * cache that every write from this class clears, so the next read fetches the value from the
 * account again.
 */
using System.Collections.Generic;
using System.Globalization;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using PriraTor.Plugin.Import;

namespace PriraTor.ServiceModel
{
	public class SecureContainer : ISecuredContainer
	{
		private readonly AccountExt _account;

		/// <summary>
		/// A fixed culture means decimals are written and parsed the same way on any machine
		/// locale; for example, 1234.5m is stored as "1234.5".
		/// </summary>
		private readonly CultureInfo _culture = new CultureInfo("en-US");

		private Dictionary<string, string> _cache = new Dictionary<string, string>();

		public SecureContainer(AccountExt account)
		{
			_account = account;
		}

		public void AddData(string key, string data)
		{
			_cache.Clear();
			if (_account.SecureDictionary.ContainsKey(key))
			{
				_account.SecureDictionary.Remove(key);
			}
			_account.SecureDictionary.Add(key, data);
		}

		public bool GetBool(string key)
		{
			string data = GetData(key);
			if (string.IsNullOrEmpty(data))
			{
				return false;
			}
			// Text that is not a boolean leaves result false.
			bool.TryParse(data, out bool result);
			return result;
		}

		public string GetData(string key)
		{
			if (_cache.ContainsKey(key))
			{
				return _cache[key];
			}
			if (_account.SecureDictionary.ContainsKey(key))
			{
				string text = _account.SecureDictionary[key];
				_cache[key] = text;
				return text;
			}
			// A missing key is cached as an empty string, which GetBool reads as false and
			// GetDecimal reads as zero.
			_cache[key] = "";
			return "";
		}

		public decimal GetDecimal(string key)
		{
			if (decimal.TryParse(GetData(key), NumberStyles.Number, _culture, out decimal result))
			{
				return result;
			}
			return decimal.Zero;
		}

		public void SetBool(string key, bool data)
		{
			AddData(key, data.ToString());
		}

		public void SetDecimal(string key, decimal data)
		{
			AddData(key, data.ToString(_culture));
		}
	}
}
