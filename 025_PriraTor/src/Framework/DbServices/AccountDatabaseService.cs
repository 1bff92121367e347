/*
 * Keeps an in-memory copy of all accounts and of every virtual-account position, so reads can be
 * answered without querying the database each time. Accounts are read through the Account data
 * class, mapped to AccountExt and stored by ID. Positions are stored by account ID, then by open
 * trade ID. Each write goes to the database and then empties the cache it affects. The next read
 * fills that cache again from the database. The base class also empties both caches when the
 * messaging service reports a database reload.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.ServiceModel;

using PriraTor.View;
namespace PriraTor.Framework.DbServices
{
    /// <summary>
    /// Account service that caches all accounts by ID and virtual-account positions by account ID
    /// then open trade ID, and clears both caches whenever the database reloads.
    /// </summary>
    public class AccountDatabaseService : CacheSupportedDatabaseService, IAccountDatabaseService
    {
        #region Fields

        private readonly IAutoMapperService       _AutoMapperService;
        /// <summary>
        /// Holds accounts by ID. An empty dictionary counts as not loaded. Fills and clears lock on
        /// the dictionary object itself.
        /// </summary>
        private readonly ConcurrentDictionary<Int64, AccountExt> _Cache   = new ConcurrentDictionary<Int64, AccountExt>();

        private readonly IDatabaseService _DatabaseService;

        /// <summary>
        /// Maps account ID, then open trade ID, to a position. If two rows share both IDs, the row
        /// read last replaces the earlier one. Every access locks on this dictionary.
        /// </summary>
        private readonly Dictionary<Int64, Dictionary<Int64, IVirtualAccount_X_Positions>> _VirtualCache = new Dictionary<Int64, Dictionary<Int64, IVirtualAccount_X_Positions>>();
        #endregion

        #region Ctor

        /// <summary>
        /// The base constructor subscribes ClearCaches to the messaging service's DatabaseReload
        /// event.
        /// </summary>
        public AccountDatabaseService(IAutoMapperService autoMapperService, IMessagingService messagingService, IDatabaseService databaseService) :
            base(messagingService) 
        {
            _AutoMapperService = autoMapperService;
            _DatabaseService = databaseService;
        }

        #endregion

        #region IEntityDatabaseService<AccountExt>

        /// <summary>
        /// Empties both caches, then creates the row and maps it. The next GetAll therefore reloads
        /// every account from the database.
        /// </summary>
        public AccountExt Create(String name, String holderName, String accountId, String brokerCompany, String importerModule, String historicalDataModule, DateTime? lastImportDate, String baseCurrency, ForexPositionSortingMethod assigningMethod, String realTimeTradingModule)
        {
            ClearCaches();
            return _AutoMapperService.Map<Account, AccountExt>(
                Account.Create(name, holderName, accountId, brokerCompany, importerModule, historicalDataModule, lastImportDate, baseCurrency, assigningMethod, realTimeTradingModule));
        }
        /// <summary>
        /// A cache hit returns the stored instance. A miss empties both caches and reads that one
        /// row from the database, and the mapped result is not added to the cache.
        /// </summary>
        public AccountExt Load(Int64 id)
        {
            AccountExt result;
            if (_Cache.TryGetValue(id, out result))
            { return result; }
            ClearCaches();
            return _AutoMapperService.Map<Account, AccountExt>(
                Account.Load(id));
        }
        public AccountExt[] GetAll()
        {
            lock (_Cache)
            {
                // Fills the cache only if it is empty. Holding the lock keeps the fill and the
                // snapshot from interleaving with a clear.
                LoadCache();
                return _Cache.Values.ToArray();
            }
        }
        public void Delete(AccountExt account)
        {
            // A master account is never deleted, and the call returns without any notice.
            if (account.Master)
            { return; }
            //delete account
            //first backup
            String destinationPath = String.Format("{0}{1}_account_delete_backup.{2}",
                _DatabaseService.FileName.Replace(".tdbx", "_"),
                DateTime.Now.ToString("yyyyMMdd_HHmmss_FFF"),
                "tdbx");
            // The backup is written before the delete, so the copy still contains the account.
            _DatabaseService.BackupTo(destinationPath);
            Account.Delete(account.ID);
            ClearCaches();
        }
        public void Update(AccountExt account)
        {
            // Every editable field is written back, keyed by account.ID. Both caches are then
            // emptied.
            Account.Update(account.ID, account.Name, account.HolderName, account.AccountID, account.BrokerCompany, account.ImporterModule, account.HistoricalDataModule, account.LastImportDate, account.Flags, account.AssigningMethod, account.RealTimeTradingModule);
            ClearCaches();
        }

        public AccountExt[] GetAllNonVirtual()
        {
            lock (_Cache)
            {
                LoadCache();
                // Same cached set as GetAll, keeping only accounts whose Virtual flag is false.
                return _Cache.Values.Where(p => !p.Virtual).ToArray();
            }
        }

        public AccountExt[] GetAllVirtual()
        {
            lock (_Cache)
            {
                LoadCache();
                // Keeps only accounts whose Virtual flag is true.
                return _Cache.Values.Where(p => p.Virtual).ToArray();
            }
        }

        #endregion

        #region CacheSupportedDatabaseService

        /// <summary>
        /// Called after account writes and on DatabaseReload. It empties both caches, each under
        /// its own lock.
        /// </summary>
        protected override void ClearCaches()
        {
            lock (_Cache)
            { _Cache.Clear(); }
            ClearVirtualCache();
        }

        #endregion

        #region IVirtualAccountDatabaseService

        public IVirtualAccount_X_Positions CreateVirtualPosition(Int64 openTradeID, Int64 accountID, Decimal percentage)
        {
            // Only the position cache is emptied. The account cache is left as it is.
            var position = VirtualAccount_X_Positions.Create(openTradeID, accountID, percentage);
            ClearVirtualCache();
            return position;
        }

        /// <summary>
        /// Returns null if either the account or the open trade is missing from the cache.
        /// </summary>
        public IVirtualAccount_X_Positions LoadVirtualPositionByOpenTradeID(Int64 accountID, Int64 openTradeID)
        {
            lock (_VirtualCache)
            {
                LoadVirtualCache();
                if (_VirtualCache.ContainsKey(accountID))
                {
                    if (_VirtualCache[accountID].ContainsKey(openTradeID))
                    { return _VirtualCache[accountID][openTradeID]; }
                }
            }
            return null;
        }

        /// <summary>
        /// This is an iterator, so its body runs on first enumeration, not at the call. Matches are
        /// copied into a list under the lock so that yielding happens after the lock is released.
        /// Each account contributes at most one position.
        /// </summary>
        public IEnumerable<IVirtualAccount_X_Positions> LoadVirtualPositionByOpenTradeID(Int64 openTradeID)
        {
            var found = new List<IVirtualAccount_X_Positions>();
            lock (_VirtualCache)
            {
                LoadVirtualCache();
                foreach (var accountId in _VirtualCache.Keys)
                {
                    if (_VirtualCache[accountId].TryGetValue(openTradeID, out var vap))
                    { found.Add(vap); }
                }
            }
            foreach (var vap in found)
            { yield return vap; }
        }

        /// <summary>
        /// Returns a new array of the account's positions, or an empty array when the account has
        /// none.
        /// </summary>
        public IVirtualAccount_X_Positions[] LoadByAccountID(Int64 accountID)
        {
            lock (_VirtualCache)
            {
                LoadVirtualCache();
                if (_VirtualCache.ContainsKey(accountID))
                { return _VirtualCache[accountID].Values.ToArray(); }
                else
                { return new IVirtualAccount_X_Positions[0]; }
            }
        }

        public IQuantityModifier GetQuantityModifier(long accountID, long openTradeID)
        {
            // Searches the account's positions in order. existing is null when no position matches
            // openTradeID.
            var existing = LoadByAccountID(accountID).FirstOrDefault(x => x.OpenTradeID == openTradeID);
            return QuantityModifier.Create(existing);
        }

        public void UpdateVirtualPosition(IVirtualAccount_X_Positions entity)
        {
            // Writes every field by entity.ID, then empties only the position cache.
            VirtualAccount_X_Positions.Update(entity.ID, entity.OpenTradeID, entity.AccountID, entity.Percentage);
            ClearVirtualCache();
        }

        public void DeleteVirtualPosition(IVirtualAccount_X_Positions entity)
        {
            // Deletes by entity.ID, then empties only the position cache.
            VirtualAccount_X_Positions.Delete(entity.ID);
            ClearVirtualCache();
        }

        #endregion

        #region Private

        private void LoadCache()
        {
            // An empty cache is treated as not loaded, so with no accounts in the database every
            // call queries again. Callers hold the lock, so the check and the fill run together.
            if (_Cache.Count == 0)
            {
                foreach (var account in GetAllInternal())
                {
                    _Cache[account.ID] = account;
                }
            }
        }
        private void LoadVirtualCache()
        {
            // Callers hold the lock, so the emptiness check and the fill run together.
            if (!_VirtualCache.Any())
            {
                lock (_VirtualCache)
                {
                    foreach (var virtualItem in VirtualAccount_X_Positions.GetAll())
                    {
                        if (!_VirtualCache.ContainsKey(virtualItem.AccountID))
                        { _VirtualCache[virtualItem.AccountID] = new Dictionary<Int64, IVirtualAccount_X_Positions>(); }
                        _VirtualCache[virtualItem.AccountID][virtualItem.OpenTradeID] = virtualItem;
                    }
                }
            }
        }
        
        private void ClearVirtualCache()
        {
            lock (_VirtualCache)
            { _VirtualCache.Clear(); }
        }
        
        /// <summary>
        /// Reads every account row and maps each one to AccountExt. LoadCache uses this to fill the
        /// cache.
        /// </summary>
        private AccountExt[] GetAllInternal()
        {
            return _AutoMapperService.MapEnumerable<Account, AccountExt>(Account.GetAll()).ToArray();
        }
        #endregion
    }
}
