/*
 * Wraps the static Trade and PTrade data calls behind the trade service, mapping stored Trade
 * records to TradeExt through the AutoMapper service. Two dictionaries act as lazy caches: one
 * holds all non-fake trades by ID, and the other holds the position-to-trade links grouped by
 * position ID. Each cache is filled from the database on the first read that finds it empty.
 * Create, assignment, bulk insert, delete and instrument replacement clear both caches, so the
 * next cached read reloads everything. Lookups by instrument, tag, account or transaction go
 * straight to the database and never touch the caches.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class TradeDatabaseService : CacheSupportedDatabaseService, ITradeDatabaseService
    {
        private readonly IAutoMapperService _autoMapper;
        /// <summary>
        /// An empty map means "not loaded", so if the database has no non-fake trades, every cached
        /// read queries Trade.GetAll again.
        /// </summary>
        private ConcurrentDictionary<long, TradeExt> _idTradeMap = new ConcurrentDictionary<long, TradeExt>();
        /// <summary>
        /// Each list holds every link whose PositionID is the key, and the map is reloaded whole
        /// when empty, just like the trade map.
        /// </summary>
        private ConcurrentDictionary<long, List<IPTrade>> _positionPTradesMap = new ConcurrentDictionary<long, List<IPTrade>>();
        private readonly object _pTradesLoadLock = new object();
        private readonly object _tradesLoadLock = new object();
        public TradeDatabaseService(IAutoMapperService autoMapper, IMessagingService messagingService)
            : base(messagingService)
        {
            _autoMapper = autoMapper;
        }
        public TradeExt Create(decimal shares, decimal price, DateTime date, String transactionID,
            decimal commission, string exchange, InstrumentExt instrument, int flags, AccountExt account, decimal exchangeRate)
        {
            // Dropping the caches after the insert makes the next GetAll or GetTradeByID rebuild
            // from the database and include the new trade.
            var created = _autoMapper.Map<Trade, TradeExt>(Trade.Create(shares, price, date, transactionID, commission, exchange, instrument, flags,
                account, exchangeRate));
            ClearCaches();
            return created;
        }

        public TradeExt Load(long id)
        {
            return _autoMapper.Map<Trade, TradeExt>(Trade.Read(id));
        }

        public void AssignTradeToPosition(long positionID, long tradeID,decimal shares)
        {
            PTrade.CreateNoLoad(positionID, tradeID,shares);
            ClearCaches();
        }
        public TradeExt Create(decimal shares, decimal price, DateTime date, String transactionID,
            decimal commission, String exchange,
            InstrumentExt instrument, long accountID, int flags, decimal exchangeRate, long? openTradeID)
        {
            var created = _autoMapper.Map<Trade, TradeExt>(Trade.Create(shares, price, date, transactionID, commission, exchange,
                instrument, accountID, flags, exchangeRate, openTradeID));
            ClearCaches();
            return created;
        }

        public TradeExt Create(decimal shares, decimal price, DateTime date, String transactionID,
            InstrumentExt instrument,
            decimal commission, String exchange, long accountID, int flags, decimal exchangeRate, long? openTradeID,
            OpenCloseFlag openclose, string notes, DateTime? settlementDate)
        {
            var created =
                _autoMapper.Map<Trade, TradeExt>(Trade.Create(shares, price, date, transactionID, instrument, commission,
                    exchange, accountID, flags, exchangeRate, openTradeID, openclose, notes, settlementDate));
            ClearCaches();
            return created;
        }
        public IEnumerable<TradeExt> GetByInstrumentID(long instrumentID)
        {
            // Fake trades are filtered after mapping, using the mapped IsFakeTrade. ToArray runs
            // the query now, so callers get a fixed snapshot.
            return _autoMapper.MapEnumerable<Trade, TradeExt>(Trade.GetTradesForInstrument(instrumentID)).Where(e=>!e.IsFakeTrade).ToArray();
        }
        public IEnumerable<TradeExt> GetByTagID(long tagID)
        {
            return _autoMapper.MapEnumerable<Trade, TradeExt>(Trade.GetTradesForATag(tagID)).Where(e => !e.IsFakeTrade).ToArray();
        }
        public IEnumerable<TradeExt> GetByAccountID(long accountID)
        {
            return _autoMapper.MapEnumerable<Trade, TradeExt>(Trade.GetEntryTradesForAccount(accountID)).Where(e => !e.IsFakeTrade).ToArray();
        }
        public IEnumerable<TradeExt> GetByLastAssignedID(long tradeID)
        {
            // Unlike the other list lookups, this one keeps fake trades in its result.
            return _autoMapper.MapEnumerable<Trade, TradeExt>(Trade.GetForLastAssignedID(tradeID)).ToArray();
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
            return _autoMapper.Map<Trade, TradeExt>(Trade.GetTradeContainingTransactionID(transactionID));
        }

        private void LoadTradesInitial()
        {
            // The cache is loaded only when it is empty, so after ClearCaches the first caller
            // pays for a full reload of all trades, under the load lock that ClearCaches takes too.
            lock (_tradesLoadLock)
            if (!_idTradeMap.Any())
            {
                var trades = Trade.GetAll();
                foreach (var trade in trades.Where(e=>!e.IsFakeTrade).ToArray())
                {
                    // The indexer overwrites existing entries, so a repeated ID keeps the last
                    // mapped trade.
                    _idTradeMap[trade.ID] = _autoMapper.Map<Trade, TradeExt>(trade);
                }
            }
        }

        public IEnumerable<TradeExt> GetAll()
        {
            LoadTradesInitial();
            return _idTradeMap.Values.ToArray();
        }

        public IEnumerable<IPTrade> GetAllPTrades()
        {
            LoadPTradesInitial();
            var values = _positionPTradesMap.Values;
            // The per-position lists are flattened into one array, whose order follows dictionary
            // enumeration rather than database order.
            return values.SelectMany(e => e).ToArray();
        }

        private void LoadPTradesInitial()
        {
            lock (_pTradesLoadLock)
            if (!_positionPTradesMap.Any())
            {
                var pTrades = PTrade.GetAll();
                foreach (var pTrade in pTrades)
                {
                    // GetOrAdd makes sure a list exists before the indexer adds to it. For
                    // example, links with PositionID 7, 7 and 9 yield key 7 holding two links and
                    // key 9 holding one.
                    _positionPTradesMap.GetOrAdd(pTrade.PositionID, new List<IPTrade>());
                    _positionPTradesMap[pTrade.PositionID].Add(pTrade);
                }
            }
        }

        public int GetCount()
        {
            return Trade.GetCount();
        }
        public void BulkInsert(IEnumerable<TradeSkeleton> trades)
        {
            Trade.BulkInsert(trades);
            ClearCaches();
        }
        public void Delete(TradeExt entity)
        {
            // A null entity returns at once, with no delete and the caches left as they were.
            if(entity == null)
                return;
            Trade.Delete(entity.ID);
            ClearCaches();
        }

        public void Update(TradeExt entity)
        {
            // entity.Instrument must be non-null because its ID is read here. Flags is cast to int
            // for storage.
            Trade.Update(entity.ID, entity.Shares, entity.Price, entity.Date, entity.TransactionID,
                entity.Instrument.ID, entity.Commission, entity.Exchange, entity.AccountID,
                (int) entity.Flags, entity.ExchangeRateToBase, entity.OpenTradeID, entity.OpenClose, entity.Notes, entity.SettlementDate);
            ClearCaches();
        }

        public void UpdatePTrade(IPTrade entity)
        {
            PTrade.Update(entity.ID, entity.PositionID, entity.TradeID,entity.Shares);
            ClearCaches();
        }

        public TradeExt GetTradeByID(long id)
        {
            LoadTradesInitial();
            TradeExt trade = null;
            // Unknown IDs return null, and so do fake trades, because LoadTradesInitial never
            // caches them.
            if (_idTradeMap.TryGetValue(id, out trade))
            {
                return trade;
            }
            return null;
        }

        /// <summary>
        /// This is the base class hook. Both maps are always cleared together, so trades and links
        /// are always reloaded from the same point.
        /// </summary>
        protected override void ClearCaches()
        {
            lock (_tradesLoadLock)
                _idTradeMap.Clear();
            lock (_pTradesLoadLock)
                _positionPTradesMap.Clear();
        }

        public void DeletePTradesForAPosition(long positionsID)
        {
            PTrade.DeleteFor(positionsID);
            ClearCaches();
        }

        public IEnumerable<IPTrade> GetPTradesByPositionID(long positionID)
        {
            LoadPTradesInitial();
            List<IPTrade> pTrades;
            if (_positionPTradesMap.TryGetValue(positionID, out pTrades))
            {
                // A copy is returned, so callers cannot change the cached list.
                return pTrades.ToArray();
            }
            // A position with no links gives an empty sequence, never null.
            return Enumerable.Empty<IPTrade>();
        }

        public void ReplaceInstrumentOfATrade(TradeExt trade, InstrumentExt instrument)
        {
            // The stored record is read again by ID and its instrument is set there. The passed
            // TradeExt object is not changed by this call.
            Trade.Read(trade.ID).SetInstrument(instrument.ID);
            ClearCaches();
        }
    }
}
