/*
 * Wraps one stored trade so a desktop grid can show and edit it, and the nested list adds and
 * saves new trade rows. Most setters change the underlying trade in memory and mark it changed,
 * and Update later stores it after making sure its instrument exists. Notes and tags are the
 * exception: their setters go to the database straight away. Getters pass through to the trade or
 * its instrument, and tag names are cached until the tags are set or the cache is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;

namespace PriraTor.View
{
    public class TradeView : ISupportsAccountID, ISupportsCurrency
    {
        /// <summary>
        /// The trade object every property reads and writes; the list's EndNew and Update both save
        /// this same instance.
        /// </summary>
        private readonly TradeExt _trade;

        /// <summary>
        /// Set by most setters and cleared by Update; TrBindingList.EndNew checks it to decide
        /// whether a newly added row needs saving.
        /// </summary>
        private bool _tradeChanged;
        /// <summary>
        /// Sorted tag names, built on first read of TagsAsArray and dropped when tags are set or
        /// ClearTagCache is called.
        /// </summary>
        private string[] _tagCache;
        private readonly IInstrumentDatabaseService _instrumentDatabaseService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly ITagDatabaseService _tagDatabaseService;
        private readonly ISettingsService _settingsService;
        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;

        public TradeView(TradeExt trade, IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService, ITagDatabaseService tagDatabaseService, ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            _trade = trade;
            _instrumentDatabaseService = instrumentDatabaseService;
            _tradeDatabaseService = tradeDatabaseService;
            _tagDatabaseService = tagDatabaseService;
            _settingsService = settingsService;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Ensure finds or creates an instrument matching the trade's instrument fields. If its ID
        /// differs from the trade's instrument, the trade is pointed at it, so the stored trade
        /// refers to a stored instrument. Then the trade is saved and the change flag is reset.
        /// </summary>
        public void Update()
        {
            var instrument = _trade.Instrument;
            var ensuredInstrument = _instrumentDatabaseService.Ensure(instrument.Ticker, instrument.Description, instrument.UnderlyingSymbol, instrument.ISOCurrencySymbol, instrument.Type, instrument.Multiplier, instrument.ExpirationDate, instrument.OptType, instrument.Strike, instrument.UnderlyingInstrumentID, "");
            if (instrument.ID != ensuredInstrument.ID)
            {
                _trade.Instrument = ensuredInstrument;
            }

            _tradeDatabaseService.Update(_trade);
            _tradeChanged = false;
        }

        public decimal Shares { get => _trade.Shares; set { if (_trade.Shares != value) { _trade.Shares = value; _tradeChanged = true; } } }
        public decimal Price { get => _trade.Price; set { if (_trade.Price != value) { _trade.Price = value; _tradeChanged = true; } } }
        /// <summary>
        /// For example, a price of 10 with a rate of 1.2 gives 12.
        /// </summary>
        public decimal PriceInBase => _trade.Price * _trade.ExchangeRateToBase;
        /// <summary>
        /// The getter shifts the stored date using the general settings, and the setter removes
        /// the same shift before storing.
        /// </summary>
        public DateTime Date { get => _trade.Date.OffsetDateTime(_settingsService.GeneralSettings); set { var stored = value - (_trade.Date.OffsetDateTime(_settingsService.GeneralSettings) - _trade.Date); if (_trade.Date != stored) { _trade.Date = stored; _tradeChanged = true; } } }
        public string TransactionID { get => _trade.TransactionID; set { if (_trade.TransactionID != value) { _trade.TransactionID = value; _tradeChanged = true; } } }
        public decimal Amount => _trade.Amount;
        public decimal AmountInBase => _trade.AmountInBase;
        public string Exchange { get => _trade.Exchange; set { if (_trade.Exchange != value) { _trade.Exchange = value; _tradeChanged = true; } } }
        public decimal Commission { get => _trade.Commission; set { if (_trade.Commission != value) { _trade.Commission = value; _tradeChanged = true; } } }
        public decimal CommissionInBase => _trade.CommissionInBase;
        /// <summary>
        /// The setter never writes a direction value. It negates Shares instead, so 100 becomes
        /// -100, and the getter reports whatever the trade derives.
        /// </summary>
        public TradeDirection TradeDirection
        {
            get => _trade.TradeDirection;
            set
            {
                if (TradeDirection != value)
                {
                    _trade.Shares = -_trade.Shares;
                    _tradeChanged = true;
                }
            }
        }
        public int TradeDirectionInt
        {
            get => (int)TradeDirection;
            set
            {
                if (value != TradeDirectionInt)
                {
                    // This goes through the TradeDirection setter, so Shares is negated there.
                    TradeDirection = (TradeDirection)value;
                    _tradeChanged = true;
                }
            }
        }
        public long? InstrumentID
        {
            get
            {
                if (_trade.Instrument == null) return null;
                return _trade.Instrument.ID;
            }

            // Loads the full instrument by ID, replacing the trade's instrument object and marking
            // the trade changed.
            set { _trade.Instrument = _instrumentDatabaseService.Load(value.Value); _tradeChanged = true; }
        }
        public string Ticker => _trade.Instrument.Ticker;
        public string Description => _trade.Instrument.Description;
        public string UnderlyingSymbol => _trade.Instrument.UnderlyingSymbol;
        public string Currency => ISOCurrencySymbol;
        public string ISOCurrencySymbol => _trade.Instrument.ISOCurrencySymbol;
        public InstrumentType Type => _trade.Instrument.Type;
        public int TypeInt => (int)Type;
        public decimal Multiplier => _trade.Instrument.Multiplier;
        public DateTime? ExpirationDate => _trade.Instrument.ExpirationDate;
        public OptionType OptType => _trade.Instrument.OptType;
        public decimal Strike => _trade.Instrument.Strike;
        /// <summary>
        /// Marks the trade changed on every assignment, even when the value is the same.
        /// </summary>
        public decimal ExchangeRateToBase { get => _trade.ExchangeRateToBase; set { _trade.ExchangeRateToBase = value; _tradeChanged = true; } }

        /// <summary>
        /// These two setters change the trade without setting _tradeChanged.
        /// </summary>
        public bool Hidden { get => _trade.Hidden; set => _trade.Hidden = value; }
        public bool ReinvestedDividend { get => _trade.ReinvestedDividend; set => _trade.ReinvestedDividend = value; }
        public long AccountID { get => _trade.AccountID; set { _trade.AccountID = value; _tradeChanged = true; } }
        public long? ConID => _trade.Instrument.ConId;
        public DateTime? SettlementDate { get => _trade.SettlementDate; set { _trade.SettlementDate = value; _tradeChanged = true; } }

        /// <summary>
        /// Kept out of the grid's columns. Each read loads and builds a new list.
        /// </summary>
        [Browsable(false)]
        public BindingList<PriceHistoryView> UnderlyingPriceHistory
        {
            get
            {
                var instrument = _trade.Instrument;
                // For an instrument with an underlying, such as an option, the history comes from
                // the underlying instrument. Otherwise it comes from the instrument itself.
                if (instrument.UnderlyingInstrumentID.HasValue)
                {
                    instrument = _instrumentDatabaseService.Load(instrument.UnderlyingInstrumentID.Value);
                }

                return PriceHistoryView.CreateBindingList(instrument.PriceHistory, _settingsService, _priceHistoryDatabaseService);
            }
        }

        public string Notes
        {
            get => _trade.Notes;
            set
            {
                // Longer notes are cut to MaxNoteSize characters, so a note one character over the
                // limit loses its last character. The trade is saved at once, without waiting for
                // Update.
                if (value.Length > TradeExt.MaxNoteSize)
                {
                    _trade.Notes = value.Remove(TradeExt.MaxNoteSize);
                }
                else _trade.Notes = value;

                _tradeDatabaseService.Update(_trade);
            }
        }

        public string TagsAsString
        {
            get
            {
                // The getter joins with ", " and the setter splits on ',', trims and drops empty
                // parts. So "b, a" round-trips, and " x ,y," becomes x and y.
                const string separator = ", ";
                return string.Join(separator, TagsAsArray);
            }
            set
            {
                TagsAsArray = value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            }
        }

        /// <summary>
        /// Lets callers force the next TagsAsArray read to rebuild from the trade's current tags
        /// after they change elsewhere.
        /// </summary>
        public void ClearTagCache()
        {
            _tagCache = null;
        }

        public string[] TagsAsArray
        {
            get
            {
                if (_tagCache == null)
                {
                    _tagCache = _trade.Tags.OrderBy(t => t.Name).Select(t => t.Name).ToArray();
                }

                return _tagCache;
            }
            set
            {
                // The cache is dropped first so the next read rebuilds it from the trade's tags
                // after this update.
                _tagCache = null;

                // Every current tag is detached, then each given name is attached. Setting a list
                // replaces the tags rather than merging with them, and each change is stored
                // immediately.
                _tagDatabaseService.RemoveTrades(_trade, _trade.Tags.ToArray());

                foreach (var tag in value)
                {
                    _tagDatabaseService.AddTrade(_trade, tag);
                }
            }
        }

        public TradeExt GetTrade()
        {
            return _trade;
        }

        /// <summary>
        /// A grid list of trade rows that creates a stored trade when the user starts a new row.
        /// </summary>
        public class TrBindingList : BindingList<TradeView>
        {
            private readonly ITradeDatabaseService _tradeDatabaseService;
            private readonly IInstrumentDatabaseService _instrumentDatabaseService;
            private readonly ITagDatabaseService _tagDatabaseService;
            private readonly IAccountDatabaseService _accountDatabaseService;
            private readonly ISettingsService _settingsService;
            private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;

            public TrBindingList(IList<TradeView> t, ITradeDatabaseService tradeDatabaseService, IInstrumentDatabaseService instrumentDatabaseService, ITagDatabaseService tagDatabaseService, IAccountDatabaseService accountDatabaseService, ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService) : base(t)
            {
                _tradeDatabaseService = tradeDatabaseService;
                _instrumentDatabaseService = instrumentDatabaseService;
                _tagDatabaseService = tagDatabaseService;

                _accountDatabaseService = accountDatabaseService;
                _settingsService = settingsService;
                _priceHistoryDatabaseService = priceHistoryDatabaseService;

                AllowNew = true;
                AllowRemove = true;
            }

            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                // New rows start on a placeholder instrument that Ensure reuses or creates, so a
                // fresh trade always has an instrument.
                var dummy = _instrumentDatabaseService.Ensure(InstrumentExt.DummyTicker, "", null, "USD", InstrumentType.Stock, 1, null, default(OptionType), 0, null, "");

                // The trade is created in the database now, with fixed starting values: today's
                // date, a buy, and the master account. Cancelling the new row deletes it in
                // CancelNew.
                var trade = new TradeView(
                        _tradeDatabaseService.Create(100, 100, DateTime.Now, "", 1, "", dummy, 0, _accountDatabaseService.MasterAccount(), 1),
                        _instrumentDatabaseService, _tradeDatabaseService, _tagDatabaseService, _settingsService, _priceHistoryDatabaseService);

                e.NewObject = trade;
            }

            public override void EndNew(int itemIndex)
            {
                // Saves only when the user edited the new row. An index of -1 means no row is
                // being committed.
                if (itemIndex > -1 && this[itemIndex]._tradeChanged) { this[itemIndex].Update(); this[itemIndex]._tradeChanged = false; }
                base.EndNew(itemIndex);
            }

            public override void CancelNew(int itemIndex)
            {
                // The base drops the row only when it is the pending new one; its trade, stored by
                // OnAddingNew, is deleted with it.
                var count = Count;
                var item = itemIndex > -1 && itemIndex < count ? this[itemIndex] : null;
                base.CancelNew(itemIndex);
                if (Count < count)
                    _tradeDatabaseService.Delete(item.GetTrade());
            }
        }
    }
}
