/*
 * Wraps one TradeExt as a grid row and exposes the trade's fields and its instrument's fields as
 * flat properties. Most setters write straight to the trade and raise a dirty flag only when the
 * value really changes. The nested list reads that flag and calls Update to save a new row when
 * the row is committed. Notes and tags are saved at once through their services. The nested list
 * stores a placeholder trade as soon as a row is added and deletes it again if the new row is
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;

namespace PriraTor.View
{
    /// <summary>
    /// Holds the services given by its creator; each view the nested list builds gets the same
    /// services the list was given.
    /// </summary>
    public class TradeView : ISupportsAccountID, ISupportsCurrency
    {
        private readonly TradeExt _trade;
        /// <summary>
        /// Set by setters that see a change and cleared by Update; TrBindingList.EndNew checks it
        /// to decide whether a committed new row must be saved.
        /// </summary>
        private bool _isDirty;
        private readonly IInstrumentDatabaseService _instrumentDatabaseService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly ITagDatabaseService _tagDatabaseService;
        private readonly ISettingsService _settingsService;
        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;
        /// <summary>
        /// Sorted tag names, built on the first read of TagsAsArray and reused until ClearTagCache
        /// or the TagsAsArray setter drops them.
        /// </summary>
        private string[] _tagCache;

        public TradeView(TradeExt trade, IInstrumentDatabaseService instrumentDatabaseService,
                         ITradeDatabaseService tradeDatabaseService,
                         ITagDatabaseService tagDatabaseService, ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            _trade = trade;
            _instrumentDatabaseService = instrumentDatabaseService;
            _tradeDatabaseService = tradeDatabaseService;
            _tagDatabaseService = tagDatabaseService;
            _settingsService = settingsService;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Saves the trade after making sure its instrument exists in the database. Ensure gets
        /// every instrument field, and if the instrument it returns has a different ID, the trade
        /// is pointed at that one before saving. The dirty flag is cleared only after the save call
        /// returns, so an exception leaves the row marked as changed.
        /// </summary>
        public void Update()
        {
            var instrument = _trade.Instrument;
            var ensured = _instrumentDatabaseService.Ensure(instrument.Ticker, instrument.Description,
                                     instrument.UnderlyingSymbol, instrument.ISOCurrencySymbol, instrument.Type,
                                     instrument.Multiplier, instrument.ExpirationDate, instrument.OptType,
                                     instrument.Strike, instrument.UnderlyingInstrumentID, "");
            if (instrument.ID != ensured.ID)
            {
                _trade.Instrument = ensured;
            }
            _tradeDatabaseService.Update(_trade);
            _isDirty = false;
        }

        public decimal Shares
        {
            get => _trade.Shares;
            set
            {
                // Comparing first keeps the dirty flag down when a binding writes back an
                // unchanged value; the other change-checked setters follow the same rule.
                if (_trade.Shares != value)
                {
                    _trade.Shares = value;
                    _isDirty = true;
                }
            }
        }
        public decimal Price
        {
            get => _trade.Price;
            set
            {
                if (_trade.Price != value)
                {
                    _trade.Price = value;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Converted with the rate stored on the trade, e.g. a price of 50 at a rate of 1.2 gives
        /// 60.
        /// </summary>
        public decimal PriceInBase => _trade.Price * _trade.ExchangeRateToBase;

        public DateTime Date
        {
            // Reads return the stored date shifted by the general settings, and the setter removes
            // the same shift before storing, so a read-then-write round trip gives back the stored
            // date.
            get => _trade.Date.OffsetDateTime(_settingsService.GeneralSettings);
            set
            {
                // The shift is measured on the currently stored date and taken off the new value;
                // for example, if the settings add two hours, entering 10:00 stores 08:00.
                var stored = value - (_trade.Date.OffsetDateTime(_settingsService.GeneralSettings) - _trade.Date);
                if (_trade.Date != stored)
                {
                    _trade.Date = stored;
                    _isDirty = true;
                }
            }
        }
        public string TransactionID
        {
            get => _trade.TransactionID;
            set
            {
                if (_trade.TransactionID != value)
                {
                    _trade.TransactionID = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Amount => _trade.Amount;
        public decimal AmountInBase => _trade.AmountInBase;

        public string Exchange
        {
            get => _trade.Exchange;
            set
            {
                if (_trade.Exchange != value)
                {
                    _trade.Exchange = value;
                    _isDirty = true;
                }
            }
        }

        public decimal Commission
        {
            get => _trade.Commission;
            set
            {
                if (_trade.Commission != value)
                {
                    _trade.Commission = value;
                    _isDirty = true;
                }
            }
        }


        public decimal CommissionInBase => _trade.CommissionInBase;

        /// <summary>
        /// No direction is stored here; a change negates Shares, so 100 shares become -100, and
        /// setting the current direction again leaves the trade untouched.
        /// </summary>
        public TradeDirection TradeDirection
        {
            get => _trade.TradeDirection;
            set
            {
                if (TradeDirection != value)
                {
                    _trade.Shares = -_trade.Shares;
                    _isDirty = true;
                }
            }
        }

        /// <summary>
        /// Integer form for controls that bind to numbers; it casts to the enum and goes through
        /// TradeDirection, so the same sign flip applies.
        /// </summary>
        public Int32 TradeDirectionInt
        {
            get => (Int32) TradeDirection;
            set
            {
                if (value == TradeDirectionInt) return;
                TradeDirection = (TradeDirection) value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Null when the trade has no instrument. The setter loads the instrument by ID and marks
        /// the row dirty even when the ID is the same as before.
        /// </summary>
        public Int64? InstrumentID
        {
            get => _trade.Instrument == null ? null : (Int64?) _trade.Instrument.ID;
            set
            {
                _trade.Instrument = _instrumentDatabaseService.Load((long) value);
                _isDirty = true;
            }
        }
        /// <summary>
        /// These read-only properties need the trade to have an instrument, as they read it without
        /// the null check that InstrumentID makes.
        /// </summary>
        public string Ticker => _trade.Instrument.Ticker;
        public string Description => _trade.Instrument.Description;
        public string UnderlyingSymbol => _trade.Instrument.UnderlyingSymbol;

        
        /// <summary>
        /// Currency, required by ISupportsCurrency, is the instrument's ISO currency symbol.
        /// </summary>
        public string Currency => ISOCurrencySymbol;

        public string ISOCurrencySymbol => _trade.Instrument.ISOCurrencySymbol;

        public InstrumentType Type => _trade.Instrument.Type;

        public int TypeInt => (int) Type;

        public decimal Multiplier => _trade.Instrument.Multiplier;
        public DateTime? ExpirationDate => _trade.Instrument.ExpirationDate;
        public OptionType OptType => _trade.Instrument.OptType;
        public decimal Strike => _trade.Instrument.Strike;

        /// <summary>
        /// Unlike the setters above, this one and the next two mark the row dirty on every write,
        /// even when the value is unchanged.
        /// </summary>
        public decimal ExchangeRateToBase
        {
            get => _trade.ExchangeRateToBase;
            set
            {
                _trade.ExchangeRateToBase = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Hidden and ReinvestedDividend change the trade without touching the dirty flag, so
        /// nothing here saves them until Update or the Notes setter writes the whole trade.
        /// </summary>
        public bool Hidden
        {
            get => _trade.Hidden;
            set => _trade.Hidden = value;
        }

        public bool ReinvestedDividend
        {
            get => _trade.ReinvestedDividend;
            set => _trade.ReinvestedDividend = value;
        }

        public long AccountID
        {
            get => _trade.AccountID;
            set
            {
                _trade.AccountID = value;
                _isDirty = true;
            }
        }

        public DateTime? SettlementDate
        {
            get => _trade.SettlementDate;
            set
            {
                _trade.SettlementDate = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// Hidden from property grids. For an instrument with an underlying, the underlying is
        /// loaded and its price history is shown; otherwise the history of the trade's own
        /// instrument is used. A new binding list is built on every read.
        /// </summary>
        [Browsable(false)]
        public BindingList<PriceHistoryView> UnderlyingPriceHistory
        {
            get
            {
                var instrument = _trade.Instrument;
                var instrumentId = instrument.UnderlyingInstrumentID;
                if (instrumentId.HasValue)
                {
                    instrument = _instrumentDatabaseService.Load((long)instrument.UnderlyingInstrumentID);
                }

                return PriceHistoryView.CreateBindingList(instrument.PriceHistory, _settingsService, _priceHistoryDatabaseService);
            }
        }

        public string Notes
        {
            get => _trade.Notes;
            set
            {
                // Notes longer than TradeExt.MaxNoteSize are cut to that length, and the whole
                // trade is saved at once instead of waiting for the dirty flag.
                if (value.Length > TradeExt.MaxNoteSize)
                    _trade.Notes = value.Remove(TradeExt.MaxNoteSize);
                else
                    _trade.Notes = value;
                _tradeDatabaseService.Update(_trade);
            }
        }

        public string TagsAsString
        {
            // Joins the sorted names with a comma and a space, e.g. "a, b", which the setter below
            // reads back as the same tags.
            get => string.Join(", ", TagsAsArray);
            // Splits on commas and trims each part, so "a, b" gives "a" and "b"; empty parts are
            // dropped.
            set => TagsAsArray = value.Split(',').Select(e => e.Trim()).Where(e => e.Length > 0).ToArray();
        }

        public void ClearTagCache()
        {
            _tagCache = null;
        }

        public String[] TagsAsArray
        {
            // Sorted by name on the first read so the order stays stable for display.
            get =>
                _tagCache ?? (_tagCache = (from e in _trade.Tags
                               orderby e.Name
                               select e.Name).ToArray());
            set
            {
                // The cache is dropped first so the next read rebuilds it from the trade's tags.
                // Every current tag is detached and then each given name is added, so the new list
                // replaces the old one; an empty array leaves the trade with no tags.
                _tagCache = null;
                _tagDatabaseService.RemoveTrades(_trade, _trade.Tags.ToArray());
                foreach (var s in value)
                    _tagDatabaseService.AddTrade(_trade, s);
            }
        }

        public long? ConID => _trade.Instrument.ConId;

        /// <summary>
        /// Returns the wrapped trade itself, which CancelNew uses to delete it.
        /// </summary>
        public TradeExt GetTrade()
        {
            return _trade;
        }


        /// <summary>
        /// Binding list for trade rows that lets a grid add and remove rows; each new row is
        /// created in the database as soon as the grid asks for one.
        /// </summary>
        public class TrBindingList : BindingList<TradeView>
        {
            private readonly ITradeDatabaseService _tradeDatabaseService;
            private readonly IInstrumentDatabaseService _instrumentDatabaseService;
            private readonly ITagDatabaseService _tagDatabaseService;
            private readonly IAccountDatabaseService _accountDatabaseService;
            private readonly ISettingsService _settingsService;
            private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;

            public TrBindingList(IList<TradeView> t, ITradeDatabaseService tradeDatabaseService,
                                 IInstrumentDatabaseService instrumentDatabaseService,
                                 ITagDatabaseService tagDatabaseService, IAccountDatabaseService accountDatabaseService, ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService) : base(t)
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
                // A new row starts on a placeholder stock instrument in USD with a multiplier of
                // 1. The trade is then created in the database for the master account before the
                // grid shows the row.
                var instrument = _instrumentDatabaseService.Ensure(InstrumentExt.DummyTicker, "", null, "USD",
                                            InstrumentType.Stock,
                                            1, null, OptionType.NotAnOption,
                                            0,
                                            null,
                                            "");
                var trade = new TradeView(_tradeDatabaseService.Create(100, 100, DateTime.Now, "", 1, "", instrument,
                                                     (int) TradeDirection.Buy, _accountDatabaseService.MasterAccount(), 1), _instrumentDatabaseService, _tradeDatabaseService, _tagDatabaseService, _settingsService, _priceHistoryDatabaseService);
                e.NewObject = trade;
            }

            public override void EndNew(Int32 itemIndex)
            {
                // A row is saved again only if it was edited after it was created; an index of -1
                // means there is no pending row to save.
                if (itemIndex > -1 && this[itemIndex]._isDirty)
                {
                    this[itemIndex].Update();
                    this[itemIndex]._isDirty = false;
                }

                base.EndNew(itemIndex);
            }

            public override void CancelNew(Int32 itemIndex)
            {
                // The base drops the row only when it is the pending new one; its trade, stored by
                // OnAddingNew, is deleted with it.
                var count = Count;
                // The item is captured before the base call because a removed row can no longer be
                // read by its index.
                var item = itemIndex > -1 && itemIndex < count ? this[itemIndex] : null;
                base.CancelNew(itemIndex);
                // A drop in Count shows that the base really removed the row; when the index was
                // not the pending new row, nothing is deleted.
                if (Count < count)
                    _tradeDatabaseService.Delete(item.GetTrade());
            }
        }
    }


}
