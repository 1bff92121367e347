/*
 * Wraps one instrument record for editing in bound grids and passes every property through to the
 * wrapped InstrumentExt, marking the view Updated on each write. Related positions, trades, price
 * history and cash transactions are not cached: each getter queries its database service by the
 * instrument ID and builds a fresh binding list through the view factory. IEditableObject support
 * snapshots a few fields on the first BeginEdit so that CancelEdit can restore them, while saving
 * happens separately through Update. The nested binding list creates a database record as soon as
 * a row is added, saves it on EndNew when it is marked Updated and deletes the record when the row
 * is removed.
 */
using System;
using System.ComponentModel;
using System.Linq;

using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;

namespace PriraTor.View
{
    public class InstrumentView : IEditableObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Not readonly: ReplaceUnderlyingInstrument and RefreshFields swap in another object,
        /// after which every property reads and writes the new one.
        /// </summary>
        InstrumentExt instrument;

        private bool updated;
        /// <summary>
        /// Set by every property setter and read by InstrumentViewBindingList.EndNew to decide
        /// whether a new row must be written. Update itself does not clear it.
        /// </summary>
        public bool Updated
        {
            get => updated;
            set => updated = value;
        }

        /// <summary>
        /// True from the first BeginEdit until the matching EndEdit or CancelEdit. It keeps
        /// repeated BeginEdit calls from overwriting the snapshot fields below.
        /// </summary>
        private bool wasEdited;

        private InstrumentType oldType;
        private OptionType oldOptType;
        private decimal oldStrike;
        private string oldTicker, oldISOCurrencyCode, oldUnderlyingSymbol;
        private DateTime? oldExpirationDate;

        internal InstrumentView(InstrumentExt instrumentExt, IPositionCalculationService positionCalculationService,
            IPositionAssignmentService positionAssignmentService, ITradeDatabaseService tradeDatabaseService,
            ICashTransactionDatabaseService cashTransactionDatabaseService, IInstrumentDatabaseService instrumentDatabaseService,
            IPositionDatabaseService positionDatabaseService, ISettingsService settingsService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService, IViewFactory viewFactory)
        {
            instrument = instrumentExt;

            _positionCalculationService = positionCalculationService;
            _positionAssignmentService = positionAssignmentService;
            _tradeDatabaseService = tradeDatabaseService;
            _cashTransactionDatabaseService = cashTransactionDatabaseService;
            _instrumentDatabaseService = instrumentDatabaseService;
            _positionDatabaseService = positionDatabaseService;
            _settingsService = settingsService;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;

            _viewFactory = viewFactory;
        }

        public string Ticker
        {
            get => instrument.Ticker;
            // Besides storing the ticker, this copies it into Description and UnderlyingSymbol
            // when those are empty or still hold InstrumentExt.DummyTicker. A fresh row typed with
            // ticker X therefore also gets description and underlying X, while values entered by
            // hand are left alone.
            set
            {
                instrument.Ticker = value;
                if(string.IsNullOrEmpty(instrument.Description) || instrument.Description == InstrumentExt.DummyTicker)
                {
                    instrument.Description = value;
                }
                if (string.IsNullOrEmpty(instrument.UnderlyingSymbol) || instrument.UnderlyingSymbol == InstrumentExt.DummyTicker)
                {
                    instrument.UnderlyingSymbol = value;
                }
                Updated = true;
            }
        }

        public string Description
        {
            get => instrument.Description;
            set
            {
                instrument.Description = value;
                Updated = true;
            }
        }

        public string UnderlyingSymbol
        {
            get => instrument.UnderlyingSymbol;
            set
            {
                instrument.UnderlyingSymbol = value;
                Updated = true;
            }
        }

        public string ISOCurrencySymbol
        {
            get => instrument.ISOCurrencySymbol;
            set
            {
                instrument.ISOCurrencySymbol = value;
                Updated = true;
            }
        }

        public InstrumentType Type
        {
            get => instrument.Type;
            set
            {
                instrument.Type = value;
                Updated = true;
            }
        }

        public int TypeInt
        {
            get => (int) Type;
            // Integer form of Type for controls that bind to numbers. The setter goes through the
            // Type setter, which already sets Updated.
            set
            {
                Type = (InstrumentType) value;
                Updated = true;
            }
        }

        public decimal Multiplier
        {
            get => instrument.Multiplier;
            set
            {
                instrument.Multiplier = value;
                Updated = true;
            }
        }

        public DateTime? ExpirationDate
        {
            get => instrument.ExpirationDate;
            set
            {
                instrument.ExpirationDate = value;
                Updated = true;
            }
        }

        public OptionType OptType
        {
            get => instrument.OptType;
            set
            {
                instrument.OptType = value;
                Updated = true;
            }
        }

        /// <summary>
        /// Strike price for (Currently) Option trades
        /// </summary>
        public decimal Strike
        {
            get => instrument.Strike;
            set
            {
                instrument.Strike = value;
                Updated = true;
            }
        }

        public long? UnderlyingInstrumentID
        {
            get => instrument.UnderlyingInstrumentID;
            set
            {
                instrument.UnderlyingInstrumentID = value;
                Updated = true;
            }
        }

        public DateTime? PriceHistoryLastUpdated
        {
            get => instrument.PriceHistoryLastUpdated;
            set
            {
                instrument.PriceHistoryLastUpdated = value;
                Updated = true;
            }
        }

        public bool WatchList
        {
            get => instrument.WatchList;
            set
            {
                instrument.WatchList = value;
                Updated = true;
            }
        }

        public bool Benchmark
        {
            get => instrument.Benchmark;
            set
            {
                instrument.Benchmark = value;
                Updated = true;
            }
        }

        public bool UpdateHistory
        {
            get => instrument.UpdateHistory;
            set
            {
                instrument.UpdateHistory = value;
                Updated = true;
            }
        }

        public string PrimaryExchange
        {
            get => instrument.PrimaryExchange;
            set
            {
                instrument.PrimaryExchange = value;
                Updated = true;
            }
        }

        public string DownloadSymbol
        {
            get => instrument.DownloadSymbol;
            set
            {
                instrument.DownloadSymbol = value;
                Updated = true;
            }
        }

        public decimal TickSize
        {
            get => instrument.TickSize;
            set
            {
                instrument.TickSize = value;
                Updated = true;
            }
        }

        /// <summary>
        /// Read-only text form of the spread type; with no setter, it never marks the view Updated.
        /// </summary>
        public string SpreadType => instrument.SpreadType_.ToString();

        public long? ConId
        {
            get => instrument.ConId;
            set
            {
                instrument.ConId = value;
                Updated = true;
            }
        }

        /// <summary>
        /// Builds the full Positions list from the database on each read and is true when at least
        /// one position is open.
        /// </summary>
        public bool HasHoldings => Positions.Any(e => e.IsOpen);

        public long ID => instrument.ID;

        /// <summary>
        /// Each read queries the database and returns a new list. Callers should keep the result
        /// rather than read the property repeatedly, because edits go to that list and not to a
        /// cached one.
        /// </summary>
        public BindingList<IPositionView> Positions => _viewFactory.CreatePositionViewBindingList(_positionDatabaseService.GetByInstrumentID(instrument.ID), -1L);

        public BindingList<TradeView> Trades => _viewFactory.CreateTradeViewBindingList(_tradeDatabaseService.GetByInstrumentID(instrument.ID));
        public BindingList<PriceHistoryView> PriceHistory => PriceHistoryView.CreateBindingList(_priceHistoryDatabaseService.GetByInstrumentID(instrument.ID), _settingsService, _priceHistoryDatabaseService);

        public BindingList<CashTransactionsView> CashTransactions
        {
            get
            {
                // This a workaround for a hopefully not too big concern. Cash transactions are directly
                // related to positions by id. A better way to do this would be to have the id's cascade
                // inside the cash transaction, but that has some major design changes. For now this lists
                // all of the cash transactions that are related to all positions regardless of if there
                // open or closed.
                var cashTransactions = new System.Collections.Generic.List<CashTransactionExt>();

                // Runs one query per position of the instrument; an instrument with no positions
                // yields an empty list.
                foreach (var position in _positionDatabaseService.GetByInstrumentID(instrument.ID))
                {
                    cashTransactions.AddRange(_cashTransactionDatabaseService.GetByPositionID(position.ID));
                }

                return _viewFactory.CreateCashTransactionsViewBindingList(cashTransactions);
            }
        }

        readonly IPositionCalculationService _positionCalculationService;
        readonly IPositionAssignmentService _positionAssignmentService;
        readonly ITradeDatabaseService _tradeDatabaseService;
        readonly ICashTransactionDatabaseService _cashTransactionDatabaseService;
        readonly IInstrumentDatabaseService _instrumentDatabaseService;
        readonly IViewFactory _viewFactory;
        readonly IPositionDatabaseService _positionDatabaseService;
        readonly ISettingsService _settingsService;
        readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;

        /// <summary>
        /// Only swaps the wrapped object. It raises no PropertyChanged, leaves Updated as it is and
        /// keeps any edit snapshot taken from the previous object.
        /// </summary>
        public void ReplaceUnderlyingInstrument(InstrumentExt instrument)
        {
            this.instrument = instrument;
        }

        /// <summary>
        /// Removes the record from the database only. InstrumentViewBindingList.RemoveItem calls
        /// this before taking the row out of the list.
        /// </summary>
        public void Delete()
        {
            _instrumentDatabaseService.Delete(instrument);
        }

        public InstrumentExt GetInstrument()
        {
            return instrument;
        }

        /// <summary>
        /// Writes the wrapped instrument's current values to the database whether or not Updated is
        /// set.
        /// </summary>
        public void Update()
        {
            _instrumentDatabaseService.Update(instrument);
        }

        /// <summary>
        /// Delegates to the position assignment service, which repartitions this instrument's
        /// positions.
        /// </summary>
        public void RebuildPositions()
        {
            _positionAssignmentService.RepartitionPositions(instrument);
        }

        #region IEditableObject
        public void BeginEdit()
        {
            // Bound grids may call BeginEdit many times per row, so only the first call after a
            // commit or cancel takes the snapshot. Only these seven values are captured, and
            // CancelEdit restores nothing else.
            if (!wasEdited)
            {
                oldISOCurrencyCode = ISOCurrencySymbol;
                oldOptType = OptType;
                oldType = Type;
                oldTicker = Ticker;
                oldStrike = Strike;
                oldExpirationDate = ExpirationDate;
                oldUnderlyingSymbol = UnderlyingSymbol;
                wasEdited = true;
            }
        }

        public void CancelEdit()
        {
            if (wasEdited)
            {
                // Values are restored through the property setters, so a cancel also marks the
                // view Updated. UnderlyingSymbol is restored after Ticker because the Ticker
                // setter may overwrite it when it is empty or the dummy ticker. Description is not
                // part of the snapshot.
                ISOCurrencySymbol = oldISOCurrencyCode;
                OptType = oldOptType;
                Strike = oldStrike;
                Ticker = oldTicker;
                ExpirationDate = oldExpirationDate;
                Type = oldType;
                UnderlyingSymbol = oldUnderlyingSymbol;
                wasEdited = false;
            }
        }

        public void EndEdit()
        {
            // Only ends the edit session by clearing the flag; nothing is written to the database
            // here.
            if (wasEdited)
            {
                wasEdited = false;
            }
        }

        public void RefreshFields()
        {
            // Reloads the record by ID and replaces the wrapped object. It then notifies binding
            // only for PriceHistoryLastUpdated and UpdateHistory, so other changed fields appear
            // only when the binding reads them again.
            instrument = _instrumentDatabaseService.Load(instrument.ID);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PriceHistoryLastUpdated"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UpdateHistory"));
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        #region nested class InstrumentViewBindingList
        /// <summary>
        /// Holds the same services as InstrumentView so it can build views for rows added through
        /// the grid.
        /// </summary>
        public class InstrumentViewBindingList : BindingList<InstrumentView>
        {
            readonly IPositionCalculationService _positionCalculationService;
            readonly IPositionAssignmentService _positionAssignmentService;
            readonly ITradeDatabaseService _tradeDatabaseService;
            readonly IInstrumentDatabaseService _instrumentDatabaseService;
            readonly ICashTransactionDatabaseService _cashTransactionDatabaseService;
            readonly IPositionDatabaseService _positionDatabaseService;
            readonly ISettingsService _settingsService;
            readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;

            readonly IViewFactory _viewFactory;

            public InstrumentViewBindingList(System.Collections.Generic.IList<InstrumentView> instrument,
                IPositionCalculationService positionCalculationService,
                IPositionAssignmentService positionAssignmentService,
                ITradeDatabaseService tradeDatabaseService, IInstrumentDatabaseService instrumentDatabaseService,
                ICashTransactionDatabaseService cashTransactionDatabaseService, IPositionDatabaseService positionDatabaseService,
                ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService, IViewFactory viewFactory) : base(instrument)
            {
                AllowNew = true;
                AllowRemove = true;

                _positionCalculationService = positionCalculationService;
                _positionAssignmentService = positionAssignmentService;
                _tradeDatabaseService = tradeDatabaseService;
                _instrumentDatabaseService = instrumentDatabaseService;
                _cashTransactionDatabaseService = cashTransactionDatabaseService;
                _positionDatabaseService = positionDatabaseService;
                _settingsService = settingsService;
                _priceHistoryDatabaseService = priceHistoryDatabaseService;
                _viewFactory = viewFactory;
            }

            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                // The record is created in the database straight away with placeholder values such
                // as a fresh GUID string, InstrumentExt.DummyTicker, USD and InstrumentType.Stock.
                // Where Description or UnderlyingSymbol starts out empty or as the dummy ticker,
                // the first Ticker entry fills it.
                var instrument = _instrumentDatabaseService.Create(Guid.NewGuid().ToString(), InstrumentExt.DummyTicker, null, "USD",
                    InstrumentType.Stock, 1.0m, null, default(OptionType), 0.0m, null, 0, "", 0.01m, default(SpreadType), null, null);

                // Updated starts true so EndNew saves the row even if the user commits it without
                // changing a field.
                e.NewObject = new InstrumentView(instrument, _positionCalculationService, _positionAssignmentService, _tradeDatabaseService,
                    _cashTransactionDatabaseService, _instrumentDatabaseService, _positionDatabaseService, _settingsService, _priceHistoryDatabaseService, _viewFactory) { Updated = true };
            }

            public override void EndNew(int itemIndex)
            {
                // A negative index is skipped. After saving, Updated is cleared so a later EndNew
                // on the same row does not write again unless a setter has run since.
                if (itemIndex > -1 && this[itemIndex].Updated)
                {
                    this[itemIndex].Update();
                    this[itemIndex].Updated = false;
                }
                base.EndNew(itemIndex);
            }

            protected override void InsertItem(int index, InstrumentView item)
            {
                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                // The database record is deleted before the row leaves the list.
                // BindingList.CancelNew also removes through RemoveItem, so cancelling a new row
                // deletes the record OnAddingNew just created.
                this.Items[index].Delete();
                base.RemoveItem(index);
            }
        }

        #endregion
    }
}
