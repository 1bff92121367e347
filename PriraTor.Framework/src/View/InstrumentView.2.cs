/*
 * Presents one instrument for editing in bound grids and lists. Every editable property writes
 * through to the wrapped InstrumentExt and marks the view Updated, but nothing reaches the
 * database until Update is called. The related positions, trades, price history and cash
 * transactions are queried from their database services on every read and wrapped by the view
 * factory. IEditableObject support snapshots seven fields on BeginEdit and writes them back on
 * CancelEdit. The nested binding list creates an instrument record as soon as a row is added,
 * saves it on EndNew only when Updated is set, and deletes the record when a row is removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.View
{
    public class InstrumentView : IEditableObject, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Backing field for Updated: every setter sets it, and the binding list clears it after
        /// saving in EndNew.
        /// </summary>
        private bool begineditValueUpdated = false;
        private InstrumentExt instrumentExt;
        /// <summary>
        /// True between BeginEdit and EndEdit or CancelEdit; repeated BeginEdit calls are then
        /// ignored, so the first snapshot is kept.
        /// </summary>
        private bool begineditValue = false;
        /// <summary>
        /// Only Type, OptType, Strike, Ticker, ISOCurrencySymbol, ExpirationDate and
        /// UnderlyingSymbol are captured; CancelEdit leaves changes to any other property in place.
        /// </summary>
        private InstrumentType begineditValueType;
        private OptionType begineditValueOptType;
        private decimal begineditValueStrike;
        private string begineditValueTicker;
        private string begineditValueISOCurrencySymbol;
        private DateTime? begineditValueExpirationDate;
        private string begineditValueUnderlyingSymbol;
        private readonly IPositionCalculationService positionCalculationService;
        private readonly IPositionAssignmentService positionAssignmentService;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly ICashTransactionDatabaseService cashTransactionDatabaseService;
        private readonly IInstrumentDatabaseService instrumentDatabaseService;
        private readonly IViewFactory viewFactory;
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly ISettingsService settingsService;
        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;

        #endregion

        internal InstrumentView(InstrumentExt instrument, IPositionCalculationService positionCalculationService,
            IPositionAssignmentService positionAssignmentService, ITradeDatabaseService tradeDatabaseService,
            ICashTransactionDatabaseService cashTransactionDatabaseService, IInstrumentDatabaseService instrumentDatabaseService,
            IPositionDatabaseService positionDatabaseService, ISettingsService settingsService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService, IViewFactory viewFactory)
        {
            this.instrumentExt = instrument;
            this.positionCalculationService = positionCalculationService;
            this.positionAssignmentService = positionAssignmentService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.cashTransactionDatabaseService = cashTransactionDatabaseService;
            this.instrumentDatabaseService = instrumentDatabaseService;
            this.positionDatabaseService = positionDatabaseService;
            this.settingsService = settingsService;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
            this.viewFactory = viewFactory;
        }

        public bool Updated { get => this.begineditValueUpdated; set => this.begineditValueUpdated = value; }
        /// <summary>
        /// Besides the ticker, this setter fills Description and UnderlyingSymbol when they are
        /// empty or still hold InstrumentExt.DummyTicker. Example: a new row starts with
        /// DummyTicker, so typing "ABC" sets all three to "ABC"; a description already edited by
        /// hand is left alone.
        /// </summary>
        public string Ticker { get => this.instrumentExt.Ticker; set { this.instrumentExt.Ticker = value;
                if (string.IsNullOrEmpty(instrumentExt.Description)
                || instrumentExt.Description == InstrumentExt.DummyTicker)
                {
                    instrumentExt.Description = value;
                }
                if (string.IsNullOrEmpty(instrumentExt.UnderlyingSymbol)
                || instrumentExt.UnderlyingSymbol == InstrumentExt.DummyTicker)
                {
                    instrumentExt.UnderlyingSymbol = value;
                }
                Updated = true; } }
        public string Description { get => this.instrumentExt.Description; set { this.instrumentExt.Description = value; Updated = true; } }
        public string UnderlyingSymbol { get => this.instrumentExt.UnderlyingSymbol; set { this.instrumentExt.UnderlyingSymbol = value; Updated = true; } }
        public string ISOCurrencySymbol { get => this.instrumentExt.ISOCurrencySymbol; set { this.instrumentExt.ISOCurrencySymbol = value; Updated = true; } }
        public InstrumentType Type { get => this.instrumentExt.Type; set { this.instrumentExt.Type = value; Updated = true; } }
        /// <summary>
        /// Integer form of Type for binding; the setter goes through Type, so the change lands on
        /// the wrapped instrument.
        /// </summary>
        public int TypeInt { get => (int) Type; set { Type = (InstrumentType)value; Updated = true; } }
        public decimal Multiplier { get => this.instrumentExt.Multiplier; set { this.instrumentExt.Multiplier = value; Updated = true; } }
        public DateTime? ExpirationDate { get => this.instrumentExt.ExpirationDate; set { this.instrumentExt.ExpirationDate = value; Updated = true; } }
        public OptionType OptType { get => this.instrumentExt.OptType; set { this.instrumentExt.OptType = value; Updated = true; } }
        public decimal Strike { get => this.instrumentExt.Strike; set { this.instrumentExt.Strike = value; Updated = true; } }
        public long? UnderlyingInstrumentID { get => this.instrumentExt.UnderlyingInstrumentID; set { this.instrumentExt.UnderlyingInstrumentID = value; Updated = true; } }
        public DateTime? PriceHistoryLastUpdated { get => this.instrumentExt.PriceHistoryLastUpdated; set { this.instrumentExt.PriceHistoryLastUpdated = value; Updated = true; } }
        public bool WatchList { get => this.instrumentExt.WatchList; set { this.instrumentExt.WatchList = value; Updated = true; } }
        public bool Benchmark { get => this.instrumentExt.Benchmark; set { this.instrumentExt.Benchmark = value; Updated = true; } }
        public bool UpdateHistory { get => this.instrumentExt.UpdateHistory; set { this.instrumentExt.UpdateHistory = value; Updated = true; } }
        public String PrimaryExchange { get => this.instrumentExt.PrimaryExchange; set { this.instrumentExt.PrimaryExchange = value; Updated = true; } }
        public String DownloadSymbol { get => this.instrumentExt.DownloadSymbol; set { this.instrumentExt.DownloadSymbol = value; Updated = true; } }
        public decimal TickSize { get => this.instrumentExt.TickSize; set { this.instrumentExt.TickSize = value; Updated = true; } }
        /// <summary>
        /// Read-only text form of SpreadType_; it has no setter, so this view cannot change the
        /// spread type.
        /// </summary>
        public String SpreadType { get => this.instrumentExt.SpreadType_.ToString(); }
        public long? ConId { get => this.instrumentExt.ConId; set { this.instrumentExt.ConId = value; Updated = true; } }
        /// <summary>
        /// Builds the full Positions list from the database on each read just to check for an open
        /// position; false when the instrument has no positions.
        /// </summary>
        public Boolean HasHoldings { get => Positions.Any(e => e.IsOpen); }

        /// <summary>
        /// Read-only; the ID comes from the wrapped instrument and keys every query below.
        /// </summary>
        public long ID { get => this.instrumentExt.ID; }
        /// <summary>
        /// A new list is built from a database query on every read, so an earlier reference is not
        /// refreshed, and repeated reads repeat the query.
        /// </summary>
        public BindingList<IPositionView> Positions
        {
            get
            {
                return this.viewFactory.CreatePositionViewBindingList(this.positionDatabaseService.GetByInstrumentID(this.instrumentExt.ID), -1L);
            }
        }

        public BindingList<TradeView> Trades
        {
            get
            {
                // Same pattern as Positions: a fresh query and a new list from the view factory on
                // each read.
                return this.viewFactory.CreateTradeViewBindingList(this.tradeDatabaseService.GetByInstrumentID(this.instrumentExt.ID));
            }
        }
        public BindingList<PriceHistoryView> PriceHistory
        {
            get
            {
                // Built by PriceHistoryView.CreateBindingList rather than the view factory, and it
                // is handed the price history service.
                return PriceHistoryView.CreateBindingList(this.priceHistoryDatabaseService.GetByInstrumentID(this.instrumentExt.ID), this.settingsService, this.priceHistoryDatabaseService);
            }
        }
        public BindingList<CashTransactionsView> CashTransactions
        {
            get
            {
                // Cash transactions hang off positions, not instruments, so they are gathered
                // position by position and joined in the order the positions are returned; with no
                // positions the list is empty.
                List<CashTransactionExt> cashTransactions =
                    new List<CashTransactionExt>();
                foreach (PositionExt positionInstance in this.positionDatabaseService.GetByInstrumentID(this.instrumentExt.ID))
                {
                    cashTransactions.AddRange(
                    this.cashTransactionDatabaseService.GetByPositionID(positionInstance.ID));
                }
                return this.viewFactory.CreateCashTransactionsViewBindingList(cashTransactions);
            }
        }

        /// <summary>
        /// Swaps the wrapped instrument without raising PropertyChanged or resetting Updated and
        /// the edit snapshot, so the bound UI and a later CancelEdit still work from the old state.
        /// </summary>
        public void ReplaceUnderlyingInstrument(InstrumentExt instrument)
        {
            this.instrumentExt = instrument;
        }

        /// <summary>
        /// Called by the binding list's RemoveItem before the row is removed.
        /// </summary>
        public void Delete()
        {
            this.instrumentDatabaseService.Delete(this.instrumentExt);
        }

        public InstrumentExt GetInstrument()
        {
            return this.instrumentExt;
        }

        /// <summary>
        /// Saves the wrapped instrument as it is now; the binding list calls this from EndNew and
        /// then clears Updated.
        /// </summary>
        public void Update()
        {
            this.instrumentDatabaseService.Update(this.instrumentExt);
        }

        public void RebuildPositions()
        {
            // Delegates position rebuilding for this instrument to the position assignment
            // service; the view itself holds no position state.
            this.positionAssignmentService.RepartitionPositions(this.instrumentExt);
        }

        public void BeginEdit()
        {
            // Guard so that nested BeginEdit calls from a grid do not overwrite the first snapshot
            // with values already edited.
            if (!begineditValue)
            {
                begineditValueISOCurrencySymbol = ISOCurrencySymbol;
                begineditValueOptType = OptType;
                begineditValueType = Type;
                begineditValueTicker = Ticker;
                begineditValueStrike = Strike;
                begineditValueExpirationDate = ExpirationDate;
                begineditValueUnderlyingSymbol = UnderlyingSymbol;
                begineditValue = true;
            }
        }

        public void CancelEdit()
        {
            // Values are written back through the property setters, so the rollback itself sets
            // Updated to true.
            if (begineditValue)
            {
                ISOCurrencySymbol = begineditValueISOCurrencySymbol;
                OptType = begineditValueOptType;
                Strike = begineditValueStrike;
                // The Ticker setter may copy the restored ticker into Description or
                // UnderlyingSymbol if those are empty or hold DummyTicker; Description is not
                // restored, but UnderlyingSymbol is restored on the next lines after Ticker, so
                // its snapshot value wins.
                Ticker = begineditValueTicker;
                ExpirationDate = begineditValueExpirationDate;
                Type = begineditValueType;
                UnderlyingSymbol = begineditValueUnderlyingSymbol;
                begineditValue = false;
            }
        }

        public void EndEdit()
        {
            // Only ends the edit session; the changes stay in memory and are saved only by Update.
            if (begineditValue)
            {
                begineditValue = false;
            }
        }

        public void RefreshFields()
        {
            // Reloads the instrument from the database by ID, which discards any unsaved in-memory
            // edits.
            this.instrumentExt = this.instrumentDatabaseService.Load(this.instrumentExt.ID);
            // Change notification is raised only for these two properties; bindings to any other
            // property keep showing their old values until they are read again.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PriceHistoryLastUpdated"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UpdateHistory"));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Binding list whose add and remove operations go straight to the instrument database
        /// service; it keeps the same services so it can build new InstrumentView rows.
        /// </summary>
        public class InstrumentViewBindingList : BindingList<InstrumentView>
        {
            private readonly IPositionCalculationService positionCalculationService;
            private readonly IPositionAssignmentService positionAssignmentService;
            private readonly ITradeDatabaseService tradeDatabaseService;
            private readonly IInstrumentDatabaseService instrumentDatabaseService;
            private readonly ICashTransactionDatabaseService cashTransactionDatabaseService;
            private readonly IPositionDatabaseService positionDatabaseService;
            private readonly ISettingsService settingsService;
            private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;
            private readonly IViewFactory viewFactory;

            public InstrumentViewBindingList(IList<InstrumentView> instrument, 
                IPositionCalculationService positionCalculationService, IPositionAssignmentService positionAssignmentService,
                ITradeDatabaseService tradeDatabaseService, IInstrumentDatabaseService instrumentDatabaseService, 
                ICashTransactionDatabaseService cashTransactionDatabaseService, IPositionDatabaseService positionDatabaseService,
                ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService,
                IViewFactory viewFactory) 
                : base(instrument)
            {
                // Set explicitly so that bound grids allow adding and deleting rows through this
                // list.
                this.AllowNew = true;
                this.AllowRemove = true;
                this.positionCalculationService = positionCalculationService;
                this.positionAssignmentService = positionAssignmentService;
                this.tradeDatabaseService = tradeDatabaseService;
                this.instrumentDatabaseService = instrumentDatabaseService;
                this.cashTransactionDatabaseService = cashTransactionDatabaseService;
                this.positionDatabaseService = positionDatabaseService;
                this.settingsService = settingsService;
                this.priceHistoryDatabaseService = priceHistoryDatabaseService;
                this.viewFactory = viewFactory;
            }

            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                // The instrument record is created in the database as soon as a row is added,
                // using a fresh GUID string, InstrumentExt.DummyTicker, "USD", Stock, multiplier
                // 1.0, Call, strike 0, tick size 0.01 and a Regular spread among its arguments.
                InstrumentExt instrumentExt = this.instrumentDatabaseService.Create(
                    Guid.NewGuid().ToString(), InstrumentExt.DummyTicker, null, "USD", InstrumentType.Stock,
                    1.0M, null, OptionType.Call, 0.0M, null, 0, "", 0.01M, PriraTor.Common.SpreadType.Regular, null, null);
                e.NewObject = new InstrumentView(instrumentExt, this.positionCalculationService, this.positionAssignmentService,
                    this.tradeDatabaseService, this.cashTransactionDatabaseService, this.instrumentDatabaseService, this.positionDatabaseService, this.settingsService, this.priceHistoryDatabaseService,
                    this.viewFactory) { Updated = true };
            }

            public override void EndNew(int itemIndex)
            {
                // EndNew may be called with -1 when no new row is pending; nothing is saved then.
                if (itemIndex > -1)
                {
                    if (this[itemIndex].Updated)
                    {
                        this[itemIndex].Update();
                        // Cleared so a later EndNew for the same row does not save it again unless
                        // a setter marks it again.
                        this[itemIndex].Updated = false;
                    }
                }
                base.EndNew(itemIndex);
            }

            protected override void InsertItem(int index, InstrumentView item)
            {
                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                // The instrument is deleted from the database first; if Delete throws, the row
                // stays in the list.
                var view = this.Items[index];
                view.Delete();
                base.RemoveItem(index);
            }
        }
    }
}
