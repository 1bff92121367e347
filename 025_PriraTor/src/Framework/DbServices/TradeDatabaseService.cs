/*
 * Wraps the static Trade and PTrade object-model calls and keeps two lazy in-memory caches: every
 * non-fake trade mapped to TradeExt and keyed by trade ID, and PTrade rows grouped into lists
 * keyed by position ID. GetAll, GetAllPTrades, GetTradeByID and GetPTradesByPositionID fill a
 * cache on first use under that cache's own lock, while the other reads go to the database each
 * time. Each write to trades or PTrade rows runs the database call first and then ClearCaches, so
 * the next cached read reloads the data in full. ClearCaches overrides a member of the
 * CacheSupportedDatabaseService base, which receives the messaging service.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class TradeDatabaseService : CacheSupportedDatabaseService, ITradeDatabaseService
    {
		#region FIELDS
        private readonly IAutoMapperService _AutoMapper;
		/// <summary>
		/// Maps trade ID to mapped trade and holds only trades whose IsFakeTrade is false, so
		/// cached lookups never see fake trades.
		/// </summary>
		private ConcurrentDictionary<long, TradeExt> _TradesCache = new ConcurrentDictionary<long, TradeExt>();
		/// <summary>
		/// Maps position ID to the PTrade rows of that position. The lists are changed only while
		/// _PTradesLoadLock is held.
		/// </summary>
		private ConcurrentDictionary<long, List<IPTrade>> _PTradesCache = new ConcurrentDictionary<long, List<IPTrade>>();
        /// <summary>
        /// Each cache has its own lock, so a trades reload never waits for a PTrade reload, and the
        /// reverse.
        /// </summary>
        private readonly object _PTradesLoadLock = new object();
        private readonly object _TradesLoadLock = new object();
        #endregion

        #region CTORS
        public TradeDatabaseService(IAutoMapperService autoMapper, IMessagingService messagingService)
			: base(messagingService)
		{
            _AutoMapper = autoMapper;
        }
        #endregion

		#region INTERFACE
		/// <summary>
		/// The caches are cleared after the insert, so a read running during it cannot keep a
		/// cache that lacks the new trade.
		/// </summary>
		public TradeExt Create(decimal shares, decimal price, DateTime date, string transactionID, decimal commission, string exchange, InstrumentExt instrument, int flags, AccountExt account, decimal exchangeRate)
		{
			var created = _AutoMapper.Map< Trade, TradeExt>(Trade.Create(shares, price, date, transactionID, commission, exchange, instrument, flags, account, exchangeRate));
			ClearCaches();
			return created;
		}

        public TradeExt Load(long id)
        {
            // Goes straight to the database and keeps fake trades, unlike GetTradeByID, which
            // reads the cache.
            return _AutoMapper.Map<Trade, TradeExt>(Trade.Load(id));
        }

        public void AssignTradeToPosition(long positionID, long tradeID, decimal shares)
        {
            // CreateNoLoad only writes the PTrade row. The caches are cleared so that
            // GetPTradesByPositionID picks the row up on the next call.
            PTrade.CreateNoLoad(positionID, tradeID, shares);

            ClearCaches();
        }

        public TradeExt Create(decimal shares,
                            decimal price,
                            DateTime date,
                            string transactionID,
                            decimal commission,
                            string exchange,
                            InstrumentExt instrument,
                            long accountID,
                            int flags,
                            decimal exchangeRate,
                            long? openTradeID)
        {
            // This overload takes an account ID instead of an AccountExt and adds an optional open
            // trade ID. It keeps the same write-then-clear order.
            var created = _AutoMapper.Map< Trade, TradeExt>(Trade.Create(shares,
                                                                price,
                                                                date,
                                                                transactionID,
                                                                commission,
                                                                exchange,
                                                                instrument,
                                                                accountID,
                                                                flags,
                                                                exchangeRate,
                                                                openTradeID));
            ClearCaches();
            return created;
        }

        public TradeExt Create(decimal shares,
                                decimal price,
                                DateTime date,
                                string transactionID, 
                                InstrumentExt instrument,
                                decimal commission,
                                string exchange,
                                long accountID,
                                int flags,
                                decimal exchangeRate,
                                long? openTradeID,
                                PriraTor.Database.Extensibility.Enums.OpenCloseFlag openclose,
                                string notes,
                                DateTime? settlementDate)
        {
            // The argument order differs from the other overloads: instrument comes before
            // commission, and the open/close flag, notes and settlement date are added at the end.
            var created = _AutoMapper.Map<Trade, TradeExt>(Trade.Create(shares,
                                                                price,
                                                                date,
                                                                transactionID,
                                                                instrument,
                                                                commission,
                                                                exchange,
                                                                accountID,
                                                                flags,
                                                                exchangeRate,
                                                                openTradeID,
                                                                openclose,
                                                                notes,
                                                                settlementDate));
            ClearCaches();
            return created;
        }

        public IEnumerable<TradeExt> GetByInstrumentID(long instrumentID)
        {
            // Fake trades are filtered after mapping, on TradeExt.IsFakeTrade. GetByTagID and
            // GetByAccountID apply the same filter.
            return _AutoMapper.MapEnumerable<Trade, TradeExt>(Trade.GetByInstrumentID(instrumentID))
                                                            .Where(trd => !trd.IsFakeTrade)
                                                            .ToArray();
        }

        public IEnumerable<TradeExt> GetByTagID(long tagID)
        {
            return _AutoMapper.MapEnumerable<Trade, TradeExt>(Trade.GetByTagID(tagID))
                                                            .Where(trd => !trd.IsFakeTrade)
                                                            .ToArray();
        }

        public IEnumerable<TradeExt> GetByAccountID(long accountID)
        {
            return _AutoMapper.MapEnumerable<Trade, TradeExt>(Trade.GetByAccountID(accountID))
                                                            .Where(trd => !trd.IsFakeTrade)
                                                            .ToArray();
        }

        public IEnumerable<TradeExt> GetByLastAssignedID(long tradeID)
        {
            // Unlike the three lookups above, this one keeps fake trades.
            return _AutoMapper.MapEnumerable<Trade, TradeExt>(Trade.GetByLastAssignedID(tradeID)).ToArray();
        }

        public DateTime? GetFirstTradeDate()
        {
            return Trade.GetFirstTradeDate();
        }

        public DateTime? GetLastTradeDate()
        {
            return Trade.GetLastTradeDate();
        }

        public TradeExt GetByTransactionID(string transactionID)
        {
            // Looked up in the database, not the cache, and without the fake-trade filter.
            return _AutoMapper.Map<Trade, TradeExt>(Trade.GetByTransactionID(transactionID));
        }

        public IEnumerable<TradeExt> GetAll()
        {
            LoadTradesIntoCache();

            // Values.ToArray gives a snapshot, so a later ClearCaches does not change what the
            // caller holds.
            return _TradesCache.Values.ToArray();
        }

        public IEnumerable<IPTrade> GetAllPTrades()
        {
            LoadPTradesIntoCache();

            // Flattens the per-position lists into one array. The order follows dictionary
            // enumeration, not database order.
            return _PTradesCache.Values.SelectMany(x => x).ToArray();
        }

        public int GetCount()
        {
            // Read from the database on every call; the cache is not consulted.
            return Trade.GetCount();
        }

        public void BulkInsert(IEnumerable<TradeSkeleton> trades)
        {
            // One database call covers all skeletons, followed by a single cache clear rather than
            // one per trade.
            Trade.BulkInsert(trades);
            ClearCaches();
        }

        public void Delete(TradeExt entity)
        {
            // A null entity is ignored, and the caches are then left as they are.
            if (entity != null)
            {
                Trade.Delete(entity.ID);
                ClearCaches();
            }
        }

        public void Update(TradeExt entity)
        {
            // Every editable field is written back at once, so the entity must be fully populated.
            // entity.Instrument must not be null because its ID is read here, and Flags is stored
            // as its int value.
            Trade.Update(entity.ID,
                        entity.Shares,
                        entity.Price,
                        entity.Date,
                        entity.TransactionID,
                        entity.Instrument.ID,
                        entity.Commission,
                        entity.Exchange,
                        entity.AccountID,
                        (int)entity.Flags,
                        entity.ExchangeRateToBase,
                        entity.OpenTradeID,
                        entity.OpenClose,
                        entity.Notes,
                        entity.SettlementDate);
            ClearCaches();
        }

        public void UpdatePTrade(IPTrade entity)
        {
            // Only the position ID, trade ID and shares are written, to the row with this ID.
            PTrade.Update(entity.ID,
                            entity.PositionID,
                            entity.TradeID,
                            entity.Shares);
            ClearCaches();
        }
        #endregion

        #region HELPERS
        private void LoadTradesIntoCache()
		{
            // An empty cache is taken as "not loaded", so if the database holds no real trades,
            // every call hits the database again. The check and the fill run under the load lock,
            // which ClearCaches takes too.
            lock (_TradesLoadLock)
            if (!_TradesCache.Any())
			{
				// Filtering happens on the object-model Trade before mapping, so fake trades are
				// never mapped at all.
				var trades = Trade.GetAll().Where(trd => !trd.IsFakeTrade).ToArray();
				foreach (var trade in trades)
				{
					// Assigning through the indexer overwrites on a repeated ID instead of
					// failing.
					_TradesCache[trade.ID] = _AutoMapper.Map< Trade, TradeExt>(trade);
				}
			}
		}

        private void LoadPTradesIntoCache()
        {
            lock (_PTradesLoadLock)
            if (!_PTradesCache.Any())
            {
                // Rows are appended in the order PTrade.GetAll yields them, and each position list
                // keeps that order.
                var pTrades = PTrade.GetAll();

                foreach (var pTrade in pTrades)
                {
                    // Makes sure a list exists for the position before the add. The fill runs
                    // under the load lock, so two threads never add to the same list.
                    _PTradesCache.GetOrAdd(pTrade.PositionID, new List<IPTrade>());

                    _PTradesCache[pTrade.PositionID].Add(pTrade);
                }
            }
        }

        public TradeExt GetTradeByID(long id)
        {
            LoadTradesIntoCache();

            TradeExt trade = null;
            // A trade ID that is missing from the database returns null, and so does the ID of a
            // fake trade, since neither is in the cache.
            if (_TradesCache.TryGetValue(id, out trade))
            {
                return trade;
            }

            return null;
        }

        protected override void ClearCaches()
        {
            // Taking the load lock makes the clear wait for any fill in progress. Without the
            // lock, a fill that started before a write could finish after the clear and leave old
            // trades cached.
            lock (_TradesLoadLock)
                _TradesCache.Clear();
            lock (_PTradesLoadLock)
                _PTradesCache.Clear();
        }

        public void DeletePTradesForAPosition(long positionsID)
        {
            // Removes all PTrade rows of the position in one call, then clears both caches.
            PTrade.DeleteFor(positionsID);
            ClearCaches();
        }

        public IEnumerable<IPTrade> GetPTradesByPositionID(long positionID)
        {
            LoadPTradesIntoCache();

            List<IPTrade> pTrade;
            if (_PTradesCache.TryGetValue(positionID, out pTrade))
            {
                // A copy is returned, so callers never hold the cached list itself. A position
                // with no rows yields an empty sequence, not null.
                return pTrade.ToArray();
            }

            return Enumerable.Empty<IPTrade>();
        }

        public void ReplaceInstrumentOfATrade(TradeExt trade, InstrumentExt instrument)
        {
            // The trade is loaded fresh from the database rather than taken from the cache, and
            // the instrument change is made on that object.
            PriraTor.ObjectModel.Trade
                .Load(trade.ID)
                .ReplaceInstrument(instrument.ID);

            ClearCaches();
        }
        #endregion
    }
}
