/*
 * Answers currency-rate reads from a cache built in one pass over all rates. The cache is grouped
 * by account ID, then by ISO currency symbol. Each write calls the database and then drops the
 * cache, and a DatabaseReload event from the base class drops it as well. The next read rebuilds
 * it under _CacheLock. GetLastRate bypasses the cache and always asks the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class CurrencyRateDatabaseService : CacheSupportedDatabaseService, ICurrencyRateDatabaseService
    {
        #region Fields

        private readonly Object _CacheLock = new Object();
        /// <summary>
        /// Null means not loaded. Otherwise it maps account ID, then ISO symbol, to that pair's
        /// rates sorted by date, oldest first.
        /// </summary>
        private Dictionary<Int64, Dictionary<String, ICurrencyRate[]>> _Cache;

        #endregion

        #region Ctor

        public CurrencyRateDatabaseService(IMessagingService messagingService) :
            base(messagingService) 
        { }

        #endregion

        #region ICurrencyRateDatabaseService

        public ICurrencyRate Create(DateTime date, String currency, Int64 accountID, Decimal value)
        {
            // Every write clears the cache after calling the database, so rows a read reloads
            // while the write runs are not kept once it completes.
            var result = CurrencyRate.Create(date, currency, accountID, value);
            ClearCaches();
            return result;
        }

        public ICurrencyRate Ensure(DateTime date, String currency, Int64 accountID, Decimal value)
        {
            // Passes the call to CurrencyRate.Ensure, then drops the cache just as Create does.
            var result = CurrencyRate.Ensure(date, currency, accountID, value);
            ClearCaches();
            return result;
        }

        public void Update(ICurrencyRate rate)
        {
            CurrencyRate.Update(rate.ID, rate.Date, rate.ISOCurrencySymbol, rate.Value);
            ClearCaches();
        }
        public void Delete(ICurrencyRate rate)
        {
            CurrencyRate.Delete(rate.ID);
            ClearCaches();
        }

        public ICurrencyRate[] GetAll()
        {
            lock (_CacheLock)
            {
                LoadCache();
                // Flattens every account and every symbol into one array. Rates come out in date
                // order within each account and symbol pair.
                return _Cache.Values.ToArray()
                    .SelectMany(q => q.Values)
                    .SelectMany(z => z).ToArray();
            }
        }
        public ICurrencyRate[] GetByAccountID(Int64 accountID)
        {
            lock (_CacheLock)
            {
                LoadCache();
                if (_Cache.ContainsKey(accountID))
                { return _Cache[accountID].Values.SelectMany(x => x).ToArray(); }
                else
                { return new ICurrencyRate[0]; }
            }
        }
        public ICurrencyRate[] GetByIsoCurrencySymbol(String isoCurrencySymbol, Int64 accountID)
        {
            lock (_CacheLock)
            {
                LoadCache();
                if (_Cache.ContainsKey(accountID))
                {
                    // Returns an empty array if either the account or the symbol is missing.
                    if (_Cache[accountID].ContainsKey(isoCurrencySymbol))
                    { return _Cache[accountID][isoCurrencySymbol].ToArray(); }
                }
                return new ICurrencyRate[0];
            }
        }
        public ICurrencyRate GetLastRate(String isoCurrencySymbol, Int64 accountID)
        {
            // Reads straight from the database and does not touch the cache.
            return CurrencyRate.GetLastRate(isoCurrencySymbol, accountID);
        }
        public void CreateBulk(Int64 accountID, IEnumerable<CurrencyRateSkeleton> source)
        {
            // Writes all skeletons for the account, then drops the whole cache.
            CurrencyRate.CreateBulk(accountID, source);
            ClearCaches();
        }

        #endregion

        #region CacheSupportedDatabaseService

        protected override void ClearCaches()
        {
            // Setting the field to null, rather than emptying the dictionary, is what makes the
            // next LoadCache rebuild it.
            lock (_CacheLock)
            { _Cache = null; }
        }

        #endregion

        #region Private Methods

        private void LoadCache()
        {
            // Callers already hold _CacheLock. Monitor locks can be re-entered by the same thread,
            // so taking it again here does not block.
            lock (_CacheLock)
            {
                if (_Cache == null)
                {
                    // For example, the rows (account 1, USD, d2), (account 1, USD, d1) and
                    // (account 1, EUR, d1) give {1: {USD: [d1, d2], EUR: [d1]}}.
                    _Cache = CurrencyRate.GetAll()
                        .GroupBy(x => x.AccountID)
                        .ToDictionary(
                        x => x.Key,
                        y => y.GroupBy(z => z.ISOCurrencySymbol).ToDictionary(
                            c => c.Key,
                            q => q.OrderBy(x => x.Date).ToArray()));
                }
            }
        }

        #endregion
    }
}
