/*
 * Lazily loads an account's trades, cash transactions, equity entries, positions, orders and
 * instruments the first time each is asked for, then keeps them in memory for the life of the
 * context. Each kind of data is guarded by its own lock object and filled behind a null check
 * inside that lock, so concurrent first calls build it once. Positions are read once and indexed
 * three ways: by instrument ticker, by opening trade ID and by conid. The open-trade lookup goes
 * through the trade index keyed by transaction ID. EnsureInstrument checks the instrument index by
 * a composite string key and calls the instrument service only on a miss, adding the result;
 * UpdateTrades drops the trade snapshot and its index so the next read reloads them.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using PriraTor.Common;
    using PriraTor.Database.Extensibility.Extensions;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.DbServices;
    using PriraTor.Framework.ModelExtension;
    /// <summary>
    /// One instance serves one account; only UpdateTrades reloads anything, so every other cache
    /// reflects the data as it was at first access.
    /// </summary>
    public class ImportCacheWorkingContext
    {
        private AccountExt account;
        private TradeExt[] trades;
        private CashTransactionExt[] cashTransactions;
        private Database.Extensibility.Model.IEquity[] equities;
        /// <summary>
        /// Keyed by the string built by GetInstrumentKey; filled from the instrument service's
        /// GetAll, then extended by EnsureInstrument.
        /// </summary>
        private Dictionary<string, InstrumentExt> instrumentsByKey;
        private Database.Extensibility.Model.IOrder[] orders;
        private Dictionary<string, List<PositionExt>> positionsByTicker;
        /// <summary>
        /// Keyed by each position's OpenTradeID, which GetByOpenTradeID matches against
        /// TradeExt.ID.
        /// </summary>
        private Dictionary <long, PositionExt[]> positionsByOpenTradeID;
        private Dictionary <long?, PositionExt[]> positionsByConid; // conid + position list
        /// <summary>
        /// A group holds more than one trade when several trades share a transaction ID.
        /// </summary>
        private Dictionary<string, TradeExt[]> tradesByTransactionID;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly IInstrumentDatabaseService instrumentDatabaseService;
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly IAccountDatabaseService accountDatabaseService;
        private readonly IOrderDatabaseService orderDatabaseService;
        /// <summary>
        /// tradesLock guards the trade snapshot and, in UpdateTrades, the transaction index;
        /// tradesCacheLock guards building that index.
        /// </summary>
        object tradesLock = new object();
        object cashTransactionsLock = new object();
        object equitiesLock = new object();
        object instrumentsLock = new object();
        object ordersLock = new object();
        object positionsLock = new object();
        object tradesCacheLock = new object();
        public ImportCacheWorkingContext(AccountExt account, ITradeDatabaseService tradeDatabaseService, IPositionDatabaseService positionDatabaseService, IInstrumentDatabaseService instrumentDatabaseService, IAccountDatabaseService accountDatabaseService, IOrderDatabaseService orderDatabaseService)
        {
            this.account = account;
            this.tradeDatabaseService = tradeDatabaseService;
            this.positionDatabaseService = positionDatabaseService;
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.accountDatabaseService = accountDatabaseService;
            this.orderDatabaseService = orderDatabaseService;
        }
        public TradeExt[] Trades
        {
            get
            {
                lock (tradesLock)
                {
                    // The array is a snapshot of account.Trades taken on first read; later
                    // additions to the account are not seen until UpdateTrades clears it.
                    if (trades == null)
                    trades = account.Trades.ToArray();
                }
                return trades;
            }
        }
        public Database.Extensibility.Model.ICashTransaction[] CashTransactions
        {
            get
            {
                lock (cashTransactionsLock)
                {
                    if (cashTransactions == null)
                        cashTransactions = account.CashTransactions.ToArray();
                }
                return cashTransactions;
            }
        }
        public Database.Extensibility.Model.IEquity[] Equities
        {
            get
            {
                lock (equitiesLock)
                {
                    if (equities == null)
                        equities = account.EquityList.ToArray();
                }
                return equities;
            }
        }
        public Database.Extensibility.Model.IOrder[] Orders
        {
            get
            {
                lock (ordersLock)
                {
                    // Orders come from the order service's GetAll rather than from the account, so
                    // nothing here narrows them to this account.
                    if (orders == null)
                    orders = orderDatabaseService.GetAll();
                }
                return orders;
            }
        }
        private Dictionary<string, InstrumentExt> GetInstruments()
        {
            lock (instrumentsLock)
            {
                if (instrumentsByKey == null)
                instrumentsByKey = instrumentDatabaseService.GetAll().ToDictionary(e => GetInstrumentKey(e));
                
            }
            return instrumentsByKey;
        }
        public PositionExt[] GetByTicker(string ticker)
        {
            lock (positionsLock)   
            {
                // EnsurePositionsCache takes positionsLock again; Monitor locks are reentrant, so
                // the same thread does not block.
                EnsurePositionsCache();
                List<PositionExt> positions = new List<PositionExt>();
                // TryGetValue sets positions to null when the ticker is missing, replacing the empty list,
                // so the method then returns null rather than an empty array.
                positionsByTicker.TryGetValue(ticker, out positions);
                if (positions != null)
                {
                    // ToArray copies the cached list so callers cannot change it.
                    return positions.ToArray();
                }
            }
            return null;
        }
        public PositionExt[] GetByOpenTradeID(string id)
                {
                    EnsurePositionsCache();
                    PositionExt[] positions = null; 
                    // The string id is a transaction ID. It is first turned into a trade, and that
                    // trade's numeric ID is what positions store as OpenTradeID. Null comes back
                    // when no trade or no position matches.
                    var trade = GetTradeByTransactionID(id);
                    if (trade != null)
                        positionsByOpenTradeID.TryGetValue(trade.ID, out positions);
                    return positions;
                }

        public PositionExt[] GetPositionsForConid(long? conid)
        {
            EnsurePositionsCache();
            PositionExt[] positions = null;
            // A null conid returns null at once. Positions without a ConId were never indexed.
            if (conid != null)
                positionsByConid.TryGetValue(conid, out positions);
            return positions;
        }
        public InstrumentExt EnsureInstrument(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange)
        {
            // Defaulting the underlying to the ticker before building the key lets a call with a
            // blank underlying match a stored instrument whose UnderlyingSymbol equals its ticker.
            // For example, ticker XYZ with underlying "" gives the same key as ticker XYZ with
            // underlying XYZ.
            if (string.IsNullOrWhiteSpace(underlyingSymbol))
                underlyingSymbol = ticker;
            string key = GetInstrumentKey(ticker, isoCurrencySymbol, type, optType, expirationDate, multiplier, strike, underlyingSymbol);
            // Holding instrumentsLock across both the lookup and the Ensure call keeps two threads
            // from both missing the same key and calling the service twice.
            lock(instrumentsLock)
            {
                if(GetInstruments().ContainsKey(key))
                {
                    return GetInstruments()[key];
                }
                else
                {
                    // On a miss the result is stored under the key computed here, not one
                    // recomputed from the returned object.
                    var instrument = instrumentDatabaseService.Ensure(ticker, name, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID, exchange);
                    GetInstruments()[key] = instrument;
                    return instrument;
                }
            }
        }
        string GetInstrumentKey(InstrumentExt e)
        {
            return GetInstrumentKey(e.Ticker, e.ISOCurrencySymbol, e.Type, e.OptType, e.ExpirationDate, e.Multiplier, e.Strike, e.UnderlyingSymbol);
        }
        string GetInstrumentKey(string ticker, string isoCurrencySymbol, PriraTor.Common.InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ticker);
            sb.Append(isoCurrencySymbol);
            // Values are appended in their ToString forms with no separator. Enums appear as
            // names, decimals and the date use the current culture, and a null expiration date
            // adds nothing.
            sb.Append(type);
            sb.Append(optType);
            sb.Append(expirationDate);
            sb.Append(multiplier);
            sb.Append(strike);
            // A blank underlying symbol is skipped, so null, empty and whitespace give the same
            // key.
            if (!string.IsNullOrWhiteSpace(underlyingSymbol))
                sb.Append(underlyingSymbol);
            return sb.ToString();
        }
        public TradeExt GetTradeByTransactionID(string transactionID)
        {
            lock(tradesLock)
            {
                // EnsureTradesCache runs while tradesLock is held and reads Trades, which
                // re-enters tradesLock on the same thread.
                EnsureTradesCache();
                if (tradesByTransactionID.ContainsKey(transactionID))
                {
                    // When several trades share the transaction ID, the first in grouped order is
                    // returned.
                    return tradesByTransactionID[transactionID].First();
                }
            }
            return null;
        }
        public void UpdateTrades()
        {
            lock (tradesLock)
            {
                // Clearing both fields makes the next Trades or GetTradeByTransactionID call
                // reload from account.Trades and rebuild the index.
                trades = null;
                tradesByTransactionID = null;
            }
        }
        void EnsurePositionsCache()
        {
            lock (positionsLock)
            {
                if (positionsByTicker == null)
                {
                    // Materialising once means all three indexes are built from the same snapshot
                    // of account.Positions.
                    var positions = account.Positions.ToArray();
                    positionsByTicker = positions.GroupBy(e => e.Instrument.Ticker).ToDictionary(e => e.Key, e => e.ToList());
                    positionsByOpenTradeID = positions.GroupBy(e => e.OpenTradeID).ToDictionary(e => e.Key, e => e.ToArray());
                    // Positions whose instrument has no ConId are filtered out because
                    // ToDictionary throws on a null key.
                    positionsByConid = positions.Where(e => e.Instrument.ConId != null).GroupBy(e => e.Instrument.ConId).ToDictionary(e => e.Key, e => e.ToArray()); 
                }
            }
        }
        void EnsureTradesCache()
        {
            lock (tradesCacheLock)
            {
                if (tradesByTransactionID == null)
                {
                    // Reading Trades loads the snapshot if needed. GroupBy merges duplicate
                    // transaction IDs first, so ToDictionary does not throw on them.
                    tradesByTransactionID = Trades.GroupBy(e => e.TransactionID).ToDictionary(e => e.Key, e => e.ToArray());
                }
            }
        }
    }
}
