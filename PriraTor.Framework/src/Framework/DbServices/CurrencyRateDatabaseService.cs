/*
 * Keeps exchange rates for each account and currency in a lazily built cache in front of the calls
 * on m. Every write (Create, Ensure, Update, Delete, CreateBulk) then drops the whole cache. The
 * next read rebuilds it from m.sm inside EnsureCachesExist, then reads it under
 * m_SyncCachesObject. GetLastRate never touches the cache and goes straight to m.sp.
 */
namespace PriraTor.Framework.DbServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.ServiceModel;
    using PriraTor.Database.Extensibility.Skeletons;

    public class CurrencyRateDatabaseService :
        CacheSupportedDatabaseService,
        ICurrencyRateDatabaseService
    {
        private object m_SyncCachesObject = new object();
        /// <summary>
        /// The outer key is the account ID and the inner key is the ISO currency symbol; each array
        /// is sorted by Date, oldest first. A null value means the next read must rebuild the
        /// dictionary.
        /// </summary>
        private Dictionary<long, Dictionary<string, ICurrencyRate[]>> m_Caches = null;

        public CurrencyRateDatabaseService(IMessagingService messagingService)
            : base(messagingService)
        {
        }

        public ICurrencyRate Create(DateTime date, string currency, long accountID, decimal value)
        {
            // The cache is cleared after the write so that the next read rebuilds it from the
            // store rather than serving rates that were read before this change.
            ICurrencyRate result = m.sf(date, currency, accountID, value);
            ClearCaches();

            return result;
        }

        public ICurrencyRate Ensure(DateTime date, string currency, long accountID, decimal value)
        {
            ICurrencyRate result = m.sg(date, currency, accountID, value);
            ClearCaches();

            return result;
        }

        public void Update(ICurrencyRate rate)
        {
            m.si(rate.ID, rate.Date, rate.ISOCurrencySymbol, rate.Value);

            ClearCaches();
        }

        public void Delete(ICurrencyRate rate)
        {
            m.sk(rate.ID);

            ClearCaches();
        }

        public ICurrencyRate[] GetAll()
        {
            lock (m_SyncCachesObject)
            {
                this.EnsureCachesExist();
                // The result is flattened account by account, then currency by currency, with each
                // currency's rates in date order; the order of accounts and currencies follows
                // dictionary enumeration.
                return m_Caches
                    .Values
                    .ToArray()
                    .SelectMany(e => e.Values)
                    .SelectMany(e => e)
                    .ToArray();
            }
        }

        public ICurrencyRate[] GetByAccountID(long accountID)
        {
            lock (m_SyncCachesObject)
            {
                this.EnsureCachesExist();
                // An account with no rates has no key, so it yields an empty array rather than
                // null.
                if (m_Caches.ContainsKey(accountID))
                {
                    return
                        m_Caches[accountID]
                        .Values
                        .SelectMany(e => e)
                        .ToArray();
                }
                else
                {
                    return new ICurrencyRate[0];
                }
            }
        }

        public ICurrencyRate[] GetByIsoCurrencySymbol(string isoCurrencySymbol, long accountID)
        {
            lock (m_SyncCachesObject)
            {
                this.EnsureCachesExist();
                if (m_Caches.ContainsKey(accountID) && m_Caches[accountID].ContainsKey(isoCurrencySymbol))
                {
                    // ToArray hands back a new array holding the same rate objects, so a caller
                    // that reorders the result leaves the cached array unchanged.
                    return m_Caches[accountID][isoCurrencySymbol].ToArray();
                }
                else
                {
                    return new ICurrencyRate[0];
                }
            }
        }

        public ICurrencyRate GetLastRate(string isoCurrencySymbol, long accountID)
        {
            // Served by m.sp on every call; this is the only read that does not use or fill the
            // cache.
            return m.sp(isoCurrencySymbol, accountID);
        }

        public void CreateBulk(long accountID, IEnumerable<CurrencyRateSkeleton> source)
        {
            m.sq(accountID, source);

            ClearCaches();
        }

        protected override void ClearCaches()
        {
            lock (m_SyncCachesObject)
            {
                m_Caches = null;
            }
        }

        private void EnsureCachesExist()
        {
            lock (m_SyncCachesObject)
            {
                if (m_Caches == null)
                {
                    // For example, rows (account 1, USD, day 3), (account 1, USD, day 1) and
                    // (account 2, EUR, day 2) become {1: {USD: [day 1, day 3]}, 2: {EUR: [day
                    // 2]}}.
                    m_Caches =
                        m.sm()
                        .GroupBy(e => e.AccountID)
                        .ToDictionary(
                            e => e.Key,
                            e => e.GroupBy(r => r.ISOCurrencySymbol)
                                .ToDictionary(r => r.Key, r => r.OrderBy(t => t.Date).ToArray())
                        );
                }
            }
        }
    }
}
