/*
 * Holds a lazily filled in-memory cache of instruments keyed by ID and wraps the static Instrument
 * persistence calls, mapping each result to InstrumentExt through AutoMapper. Read methods call
 * EnsureLoaded, which fills the cache from Instrument.GetAll only when it is empty. Every write
 * (create, ensure, update, delete) calls ClearCaches, so the next read reloads the whole
 * catalogue. Creating or ensuring an option with no underlying ID also ensures an equity for its
 * underlying symbol and links the two. Split rescales an instrument and the others that share its
 * underlying symbol, marks the split event fired, then always repartitions all positions.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using PriraTor;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.ObjectModel;
using PriraTor.Framework;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.Framework.DbServices
{
    public class InstrumentDatabaseService : CacheSupportedDatabaseService, IInstrumentDatabaseService, IEntityDatabaseServiceExt<InstrumentExt>
    {
        private readonly PriraTor.Framework.PositionAssignment.IPositionAssignmentService _positionAssignmentService;
        private readonly IUIFeedbackService _feedbackService;
        private readonly IAutoMapperService _autoMapper;
        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;
        /// <summary>
        /// Cache of mapped instruments keyed by ID; an empty dictionary means "not loaded", so a
        /// catalogue with no instruments is reloaded on every read.
        /// </summary>
        private readonly ConcurrentDictionary<long, InstrumentExt> _instruments = new ConcurrentDictionary<long, InstrumentExt>();
        private readonly object _instrumentsLock = new object();

        public InstrumentDatabaseService(
            PriraTor.Framework.PositionAssignment.IPositionAssignmentService positionAssignmentService,
            IUIFeedbackService feedbackService,
            IMessagingService messagingService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService,
            IAutoMapperService autoMapper)
            : base(messagingService)
        {
            _autoMapper = autoMapper;
            _positionAssignmentService = positionAssignmentService;
            _feedbackService = feedbackService;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Counts the cached instruments after making sure the cache is filled.
        /// </summary>
        public int GetCount()
        {
            EnsureLoaded();
            return _instruments.Values.Count;
        }

        /// <summary>
        /// Skips the dummy ticker and blank or whitespace symbols, then removes exact duplicates
        /// with the default case-sensitive string comparison; the order follows the dictionary's
        /// enumeration and is not sorted.
        /// </summary>
        public string[] GetAllUnderlyingSymbols()
        {
            EnsureLoaded();
            return
                _instruments.Values.Where(e => e.Ticker != Instrument.DummyTicker)
                    .Where(e => !string.IsNullOrWhiteSpace(e.UnderlyingSymbol))
                    .Select(e => e.UnderlyingSymbol)
                    .Distinct()
                    .ToArray();
        }

        /// <summary>
        /// Same filtering as the underlying list but over tickers, so two instruments with one
        /// ticker, such as an option and its equity, yield one entry.
        /// </summary>
        public string[] GetAllTickers()
        {
            EnsureLoaded();
            return
                _instruments.Values.Where(e => e.Ticker != Instrument.DummyTicker)
                    .Select(e => e.Ticker)
                    .Distinct()
                    .ToArray();
        }

        public string[] GetCurrencies()
        {
            return Instrument.GetCurrencies();
        }

        /// <summary>
        /// Persists through Instrument.Create, maps the result, and links an option to an
        /// underlying before the cache is dropped.
        /// </summary>
        public InstrumentExt Create(string ticker, string description, string underlyingSymbol, string isoCurrencySymbol,
            InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike,
            long? underlyingInstrumentID, int flags, string primaryExchange, decimal tickSize, long? conId = null)
        {
            InstrumentExt created =
                _autoMapper.Map<Instrument, InstrumentExt>(Instrument.Create(ticker, description, underlyingSymbol,
                    isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingInstrumentID, flags,
                    primaryExchange, tickSize, conId));
            // May itself ensure an equity and call Update, both of which clear the cache; the
            // explicit ClearCaches after it covers non-option instruments.
            EnsureUnderlying(created);
            ClearCaches();
            return created;
        }

        public InstrumentExt Create(string ticker, string description, string underlyingSymbol, string isoCurrencySymbol,
            InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike,
            long? underlyingInstrumentID, int flags, string primaryExchange, decimal tickSize, SpreadType spreadType,
            long? conId, DateTime? priceHistoryLastUpdatedIntraday = null)
        {
            InstrumentExt created =
                _autoMapper.Map<Instrument, InstrumentExt>(Instrument.Create(ticker, description, underlyingSymbol,
                    isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingInstrumentID, flags,
                    primaryExchange, tickSize, spreadType, conId, priceHistoryLastUpdatedIntraday));
            EnsureUnderlying(created);
            ClearCaches();
            return created;
        }

        /// <summary>
        /// Served from the cache when present; a miss goes straight to Instrument.Load and the
        /// result is returned without being added to the cache.
        /// </summary>
        public InstrumentExt Load(long id)
        {
            EnsureLoaded();
            InstrumentExt cached;
            if (_instruments.TryGetValue(id, out cached))
            {
                return cached;
            }
            return _autoMapper.Map<Instrument, InstrumentExt>(Instrument.Load(id));
        }

        /// <summary>
        /// Never consults the cache, so every call queries storage through Instrument.LoadByKey.
        /// </summary>
        public InstrumentExt LoadByKey(string ticker, string isoCurrencySymbol, InstrumentType type, OptionType optType,
            DateTime? expirationDate, decimal multiplier, decimal? strike, SpreadType spreadType)
        {
            return
                _autoMapper.Map<Instrument, InstrumentExt>(Instrument.LoadByKey(ticker, isoCurrencySymbol, type,
                    optType, expirationDate, multiplier, strike, spreadType));
        }

        /// <summary>
        /// A null entity is ignored and leaves the cache intact.
        /// </summary>
        public void Delete(InstrumentExt entity)
        {
            if (entity != null)
            {
                Instrument.Delete(entity);
                ClearCaches();
            }
        }

        /// <summary>
        /// Writes every field of the entity back by ID, so unchanged fields are re-sent as they
        /// are, then drops the cache so readers see the new values.
        /// </summary>
        public void Update(InstrumentExt entity)
        {
            Instrument.Update(entity.ID, entity.Ticker, entity.Description, entity.UnderlyingSymbol,
                entity.ISOCurrencySymbol, entity.Type, entity.Multiplier, entity.ExpirationDate, entity.OptType,
                entity.Strike, entity.UnderlyingInstrumentID, entity.PriceHistoryLastUpdated, (int)entity.Flags,
                entity.PrimaryExchange, entity.TickSize, entity.DownloadSymbol, entity.SpreadType_, entity.ConId,
                entity.PriceHistoryLastUpdatedIntraday);
            ClearCaches();
        }

        /// <summary>
        /// Goes through Instrument.Ensure rather than Create, then applies the same underlying link
        /// and cache reset as Create.
        /// </summary>
        public InstrumentExt Ensure(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol,
            InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike,
            long? underlyingIntrumentID, string exchange)
        {
            InstrumentExt ensured =
                _autoMapper.Map<Instrument, InstrumentExt>(Instrument.Ensure(ticker, name, underlyingSymbol,
                    isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID,
                    exchange));
            EnsureUnderlying(ensured);
            ClearCaches();
            return ensured;
        }

        public InstrumentExt Ensure(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol,
            InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike,
            long? underlyingIntrumentID, string exchange, SpreadType spreadType)
        {
            InstrumentExt ensured =
                _autoMapper.Map<Instrument, InstrumentExt>(Instrument.Ensure(ticker, name, underlyingSymbol,
                    isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID,
                    exchange, spreadType));
            EnsureUnderlying(ensured);
            ClearCaches();
            return ensured;
        }

        /// <summary>
        /// Rescales the split instrument and its siblings. Errors are shown through the passed-in
        /// feedback service and not rethrown, so a failure part-way can leave some records adjusted
        /// and the event not marked fired.
        /// </summary>
        public void Split(ISplitEvent splitEvent, IUIFeedbackService feedbackService)
        {
            try
            {
                // From and To are both used as divisors in ApplySplit. Returning here still runs
                // the finally block, so positions are repartitioned even when nothing was split.
                if (splitEvent.To == decimal.Zero || splitEvent.From == decimal.Zero)
                {
                    // sanity check to avoid division by zero.
                    return;
                }

                Instrument instrument = Instrument.Load(splitEvent.InstrumentID);
                _feedbackService.AddStatusText(string.Format(global::hb.bpd(), instrument.Ticker),
                    MessageType.Info);

                // The instrument named by the event is adjusted first; siblings found by its
                // underlying symbol follow.
                ApplySplit(splitEvent, instrument);

                if (!string.IsNullOrWhiteSpace(instrument.UnderlyingSymbol))
                {
                    Instrument[] underlyings = Instrument.GetUnderlyingsForAnInstrument(instrument.UnderlyingSymbol);
                    foreach (Instrument underlying in underlyings)
                    {
                        // The lookup by underlying symbol can return the instrument just adjusted,
                        // and applying the ratio twice would rescale its prices twice.
                        if (underlying.ID != instrument.ID)
                        {
                            ApplySplit(splitEvent, underlying);
                        }
                    }
                }

                _feedbackService.AddStatusText(string.Format(global::hb.bpc(), instrument.Ticker), MessageType.Info);
                // Only reached when every ApplySplit call succeeded, so the event is persisted as
                // fired only after all adjustments.
                splitEvent.Fired = true;
                splitEvent.Update();
            }
            catch (Exception ex)
            {
                feedbackService.ShowExceptionMessage(ex);
            }
            finally
            {
                // Runs on success, on the zero-ratio return and after a caught exception, so
                // position grouping is rebuilt from whatever trades are now stored.
                _positionAssignmentService.RepartitionPositionsAll(true);
            }
        }

        /// <summary>
        /// Prices are multiplied by From/To and quantities by To/From. For example, with From 1 and
        /// To 2 a strike of 100 becomes 50, and a trade of 10 shares at 80 becomes 20 shares at 40,
        /// so its total value is unchanged.
        /// </summary>
        private void ApplySplit(ISplitEvent splitEvent, Instrument instrument)
        {
            // Only derivative types carry a strike that needs rescaling; equities keep their
            // stored strike.
            if (instrument.Type == InstrumentType.Option || instrument.Type == InstrumentType.Future
                || instrument.Type == InstrumentType.FuturesOption)
            {
                instrument.Strike = (instrument.Strike * splitEvent.From) / splitEvent.To;
                instrument.Update();
            }

            // Only trades dated strictly before the split date are changed; a trade on the split
            // date itself is taken as already post-split.
            foreach (
                var trade in
                    instrument.Trades.Where(
                        e => e.Date < splitEvent.Date))
            {
                    trade.Price = (trade.Price * splitEvent.From) / splitEvent.To;
                    trade.Shares = (trade.Shares * splitEvent.To) / splitEvent.From;
                    trade.Update();
            }

            foreach (
                var priceHistory in
                    instrument.PriceHistory.Where(
                        e => e.Date < splitEvent.Date))
            {
                    // Open, close, high and low all use the price ratio, and volume uses the
                    // inverse, just as trade shares do.
                    priceHistory.Close = (priceHistory.Close * splitEvent.From) / splitEvent.To;
                    priceHistory.Open = (priceHistory.Open * splitEvent.From) / splitEvent.To;
                    priceHistory.Max = (priceHistory.Max * splitEvent.From) / splitEvent.To;
                    priceHistory.Min = (priceHistory.Min * splitEvent.From) / splitEvent.To;
                    priceHistory.Volume = (priceHistory.Volume * splitEvent.To) / splitEvent.From;

                    _priceHistoryDatabaseService.Update(priceHistory);
            }

            // Orders use the same strictly-before date rule, and only their price is rescaled.
            foreach (
                bt order in
                    instrument.Orders.Where(
                        e => e.Date < splitEvent.Date))
            {
                    order.Price = (order.Price * splitEvent.From) / splitEvent.To;
                    order.Update();
            }
        }

        /// <summary>
        /// Returns a snapshot array of the cached instruments, filling the cache first if needed.
        /// </summary>
        public InstrumentExt[] GetAll()
        {
            EnsureLoaded();
            return _instruments.Values.ToArray();
        }

        /// <summary>
        /// Like the other lookups below, this queries storage directly and maps the results,
        /// bypassing the cache.
        /// </summary>
        public InstrumentExt[] GetUnderlyingsForAnInstrument(string underlyingSymbol)
        {
            return
                _autoMapper.MapEnumerable<Instrument, InstrumentExt>(
                    Instrument.GetUnderlyingsForAnInstrument(underlyingSymbol)).ToArray();
        }

        public InstrumentExt[] GetInstrumentByTickerCurrencyAssetCategory(string ticker, string currency,
            InstrumentType assetCategory)
        {
            return
                _autoMapper.MapEnumerable<Instrument, InstrumentExt>(
                    Instrument.GetInstrumentByTickerCurrencyAssetCategory(ticker, currency, assetCategory)).ToArray();
        }

        public InstrumentExt[] GetDerivedInstruments(InstrumentExt instrument)
        {
            return
                _autoMapper.MapEnumerable<Instrument, InstrumentExt>(Instrument.GetDerivedInstruments(instrument.ID))
                    .ToArray();
        }

        /// <summary>
        /// Acts only on an option with no underlying ID. It ensures an equity named after the
        /// option's underlying symbol (multiplier 1, no expiry, strike 0, empty exchange), then
        /// stores the new link on the option.
        /// </summary>
        public void EnsureUnderlying(InstrumentExt instrument)
        {
            if (instrument.Type == InstrumentType.Option && instrument.UnderlyingInstrumentID == null)
            {
                // Ensure also calls EnsureUnderlying, but the new instrument is an equity, so that
                // nested call does nothing and the process stops after one level.
                InstrumentExt ensuredUnderlying = Ensure(instrument.UnderlyingSymbol, instrument.UnderlyingSymbol,
                    instrument.UnderlyingSymbol, instrument.Currency, InstrumentType.Equity, 1m, null,
                    OptionType.Put, 0m, null, "");
                instrument.UnderlyingInstrumentID = ensuredUnderlying.ID;
                // Persists the new link, and Update clears the cache.
                Update(instrument);
            }
        }

        private InstrumentExt[] LoadAllInternal()
        {
            return _autoMapper.MapEnumerable<Instrument, InstrumentExt>(Instrument.GetAll()).ToArray();
        }

        /// <summary>
        /// Emptying the dictionary is what triggers a full reload on the next read through
        /// EnsureLoaded.
        /// </summary>
        protected override void ClearCaches()
        {
            lock (_instrumentsLock)
                _instruments.Clear();
        }

        /// <summary>
        /// Fills the cache from storage when it is empty; entries are keyed by ID, so a later
        /// duplicate ID overwrites an earlier one.
        /// </summary>
        private void EnsureLoaded()
        {
            lock (_instrumentsLock)
            {
                if (_instruments.Count != 0)
                {
                    return;
                }

                foreach (InstrumentExt item in LoadAllInternal())
                {
                    _instruments[item.ID] = item;
                }
            }
        }
    }
}
