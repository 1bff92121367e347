/*
 * Serves accounts and virtual-account position shares from two in-memory caches in front of the
 * static entity methods, and maps account entities to AccountExt with AutoMapper. The account
 * cache fills lazily on the first list read. It is emptied on every create, update and delete, on
 * a Load miss, and on each DatabaseReload message through the base class. The virtual-position
 * cache is indexed by account ID, then open trade ID, and fills lazily under a lock. Writes to
 * virtual positions clear it, and so does ClearCaches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.View;
using MelbeLio.Plugins;
using AccountEntity = PriraTor.ObjectModel.Account;
using VirtualAccount_X_Positions = PriraTor.ObjectModel.VirtualAccount_X_Positions;

namespace PriraTor.Framework.DbServices
{
	public class AccountDatabaseService : CacheSupportedDatabaseService, IAccountDatabaseService, IEntityDatabaseServiceExt<AccountExt>
	{
		private readonly IAutoMapperService _autoMapperService;

		/// <summary>
		/// Keyed by account ID; an empty dictionary is taken to mean the accounts are not loaded
		/// yet.
		/// </summary>
		private readonly ConcurrentDictionary<long, AccountExt> _accountCache = new ConcurrentDictionary<long, AccountExt>();

		/// <summary>
		/// Outer key is account ID and inner key is open trade ID, so at most one share is held per
		/// account and trade pair.
		/// </summary>
		private readonly Dictionary<long, Dictionary<long, IVirtualAccount_X_Positions>> _virtualPositionCache = new Dictionary<long, Dictionary<long, IVirtualAccount_X_Positions>>();

		public AccountDatabaseService(IAutoMapperService autoMapperService, IMessagingService messagingService) : base(messagingService)
		{
			_autoMapperService = autoMapperService;
		}

		public AccountExt Create(string name, string holderName, string accountId, string brokerCompany, string importerModule, string historicalDataModule, DateTime? lastImportDate, string baseCurrency, ForexPositionSortingMethod assigningMethod, string realTimeTradingModule)
		{
			// Cleared before the insert so the next list read reloads and includes the new
			// account.
			ClearCaches();
			return _autoMapperService.Map<AccountEntity, AccountExt>(AccountEntity.Create(name, holderName, accountId, brokerCompany, importerModule, historicalDataModule, lastImportDate, baseCurrency, assigningMethod, realTimeTradingModule));
		}

		public AccountExt Load(long id)
		{
			// On a miss the whole cache is emptied and the account is mapped straight from the
			// database without being cached. For example, Load(7) while accounts 1 to 5 are cached
			// returns account 7 and leaves the cache empty.
			if (_accountCache.TryGetValue(id, out AccountExt value))
			{
				return value;
			}
			ClearCaches();
			return _autoMapperService.Map<AccountEntity, AccountExt>(AccountEntity.Load(id));
		}

		public AccountExt[] GetAll()
		{
			lock (_accountCache)
			{
				EnsureAccountsLoaded();
				return _accountCache.Values.ToArray();
			}
		}

		public void Delete(AccountExt account)
		{
			AccountEntity.Delete(account.ID);
			ClearCaches();
		}

		public void Update(AccountExt account)
		{
			AccountEntity.Update(account.ID, account.Name, account.HolderName, account.AccountID, account.BrokerCompany, account.ImporterModule, account.HistoricalDataModule, account.LastImportDate, account.Flags, account.AssigningMethod, account.RealTimeTradingModule);
			ClearCaches();
		}

		public AccountExt[] GetAllNonVirtual()
		{
			lock (_accountCache)
			{
				EnsureAccountsLoaded();
				// Both filtered reads share one loaded cache and split it on the Virtual flag.
				return _accountCache.Values.Where((AccountExt e) => !e.Virtual).ToArray();
			}
		}

		public AccountExt[] GetAllVirtual()
		{
			lock (_accountCache)
			{
				EnsureAccountsLoaded();
				return _accountCache.Values.Where((AccountExt e) => e.Virtual).ToArray();
			}
		}

		protected override void ClearCaches()
		{
			// Both caches are dropped, so a database reload keeps no virtual positions of the old
			// file.
			lock (_accountCache)
			{
				_accountCache.Clear();
			}
			ClearVirtualPositionCache();
		}

		public IVirtualAccount_X_Positions CreateVirtualPosition(long openTradeID, long accountID, decimal percentage)
		{
			IVirtualAccount_X_Positions virtualAccount_X_Positions = VirtualAccount_X_Positions.Create(openTradeID, accountID, percentage);
			// The new share is returned as created, and the next read rebuilds the cache from the
			// database.
			ClearVirtualPositionCache();
			return virtualAccount_X_Positions;
		}

		public IVirtualAccount_X_Positions LoadVirtualPositionByOpenTradeID(long accountID, long openTradeID)
		{
			lock (_virtualPositionCache)
			{
				EnsureVirtualPositionsLoaded();
				// Returns null when the account holds no share of that trade.
				if (_virtualPositionCache.ContainsKey(accountID) && _virtualPositionCache[accountID].ContainsKey(openTradeID))
				{
					return _virtualPositionCache[accountID][openTradeID];
				}
			}
			return null;
		}

		/// <summary>
		/// Runs lazily, so the cache is loaded and walked only when the caller enumerates. It
		/// yields one share per account that holds part of the trade.
		/// </summary>
		public IEnumerable<IVirtualAccount_X_Positions> LoadVirtualPositionByOpenTradeID(long openTradeID)
		{
			List<IVirtualAccount_X_Positions> matches = new List<IVirtualAccount_X_Positions>();
			lock (_virtualPositionCache)
			{
				EnsureVirtualPositionsLoaded();
				foreach (long key in _virtualPositionCache.Keys)
				{
					if (_virtualPositionCache[key].TryGetValue(openTradeID, out IVirtualAccount_X_Positions value))
					{
						matches.Add(value);
					}
				}
			}
			foreach (IVirtualAccount_X_Positions match in matches)
			{
				yield return match;
			}
		}

		public IVirtualAccount_X_Positions[] LoadByAccountID(long accountID)
		{
			lock (_virtualPositionCache)
			{
				EnsureVirtualPositionsLoaded();
				if (_virtualPositionCache.ContainsKey(accountID))
				{
					return _virtualPositionCache[accountID].Values.ToArray();
				}
			}
			// Returns an empty array, never null, for an account with no shares.
			return new IVirtualAccount_X_Positions[0];
		}

		public IQuantityModifier GetQuantityModifier(long accountID, long openTradeID)
		{
			// When the account has no share of the trade, FirstOrDefault passes null to
			// QuantityModifier.Create.
			return QuantityModifier.Create(LoadByAccountID(accountID).FirstOrDefault((IVirtualAccount_X_Positions e) => e.OpenTradeID == openTradeID));
		}

		public void UpdateVirtualPosition(IVirtualAccount_X_Positions entity)
		{
			VirtualAccount_X_Positions.Update(entity.ID, entity.OpenTradeID, entity.AccountID, entity.Percentage);
			ClearVirtualPositionCache();
		}

		public void DeleteVirtualPosition(IVirtualAccount_X_Positions entity)
		{
			VirtualAccount_X_Positions.Delete(entity.ID);
			ClearVirtualPositionCache();
		}

		private void EnsureAccountsLoaded()
		{
			// If the database holds no accounts, the cache stays empty and every call queries
			// again.
			if (_accountCache.Count == 0)
			{
				AccountExt[] array = LoadAllAccounts();
				foreach (AccountExt accountExt in array)
				{
					_accountCache[accountExt.ID] = accountExt;
				}
			}
		}

		private void EnsureVirtualPositionsLoaded()
		{
			// Callers hold the lock, so the emptiness check and the fill run together.
			if (!_virtualPositionCache.Any())
			{
				lock (_virtualPositionCache)
				{
					IVirtualAccount_X_Positions[] all = VirtualAccount_X_Positions.GetAll();
					for (int i = 0; i < all.Length; i++)
					{
						IVirtualAccount_X_Positions iVirtualAccount_X_Positions = all[i];
						if (!_virtualPositionCache.ContainsKey(iVirtualAccount_X_Positions.AccountID))
						{
							_virtualPositionCache[iVirtualAccount_X_Positions.AccountID] = new Dictionary<long, IVirtualAccount_X_Positions>();
						}
						// If two rows share an account and trade, the later row overwrites the
						// earlier one.
						_virtualPositionCache[iVirtualAccount_X_Positions.AccountID][iVirtualAccount_X_Positions.OpenTradeID] = iVirtualAccount_X_Positions;
					}
				}
			}
		}

		private void ClearVirtualPositionCache()
		{
			lock (_virtualPositionCache)
			{
				_virtualPositionCache.Clear();
			}
		}

		private AccountExt[] LoadAllAccounts()
		{
			return _autoMapperService.MapEnumerable<AccountEntity, AccountExt>(AccountEntity.GetAll()).ToArray();
		}
	}
}
