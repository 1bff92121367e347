/*
 * Stores per-account string values in the account's SecureDictionary and reads them back as
 * strings, booleans or decimals. Reads go through a private cache that remembers hits and misses
 * alike, and every write empties the whole cache so a later read sees the new value. Decimals are
 * written and parsed with one fixed en-US culture, so stored values mean the same thing on every
 * machine.
 */
using System.Collections.Generic;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor;
using PriraTor.Framework.ModelExtension;
using System.Globalization;
using System.ComponentModel.Design;

using PriraTor.Plugin.Import;

namespace PriraTor.ServiceModel
{
    public class SecureContainer : ISecuredContainer
    {
        private readonly AccountExt account;
        /// <summary>
        /// Fixed culture shared by SetDecimal and GetDecimal; without it, a value written on a
        /// comma-decimal system could not be parsed back.
        /// </summary>
        private readonly CultureInfo formatCulture = new CultureInfo("en-US");
        /// <summary>
        /// Holds both found values and "" for missing keys, so a repeated miss also skips the
        /// dictionary lookup.
        /// </summary>
        private Dictionary<string, string> cache = new Dictionary<string, string>();

        public SecureContainer(AccountExt account)
        {
            this.account = account;
        }

        #region ISecuredContainer Members

        public void AddData(string key, string data)
        {
            // Clearing everything, not just this key, keeps the cache from ever returning a value
            // older than the SecureDictionary.
            this.cache.Clear();

            // Removing first lets Add act as an overwrite; Add alone would throw on a duplicate
            // key.
            if (this.account.SecureDictionary.ContainsKey(key))
            {
                this.account.SecureDictionary.Remove(key);
            }

            this.account.SecureDictionary.Add(key, data);
        }

        public bool GetBool(string key)
        {
            string str = GetData(key);
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // If TryParse fails, res is left false, so unreadable text reads as false.
            bool res;   
            bool.TryParse(str, out res);

            return res;
        }

        public string GetData(string key)
        {
            if (this.cache.ContainsKey(key))
            {
                return this.cache[key];
            }

            if (this.account.SecureDictionary.ContainsKey(key))
            {
                string val = this.account.SecureDictionary[key];
                this.cache[key] = val;
                return val;
            }

            // A missing key is cached as "", so later reads return "" until the next AddData
            // clears the cache.
            this.cache[key] = "";
            return "";
        }

        public decimal GetDecimal(string key)
        {
            decimal res;
            // NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
            // separator: "1.5E2" gives 150, while "1,234" fails and returns zero.
            if (decimal.TryParse(GetData(key), NumberStyles.Float, formatCulture, out res))
                return res;
            else
                return decimal.Zero;
        }

        public void SetBool(string key, bool data)
        {
            this.AddData(key, data.ToString());
        }

        public void SetDecimal(string key, decimal data)
        {
            this.AddData(key, data.ToString(this.formatCulture));
        }

        #endregion
    }
}
