/*
 * Shows a dockable panel with a grid of all instruments the instrument database returns, with
 * positions, price history and trades as detail levels, and a chart of the focused instrument in
 * the lower half of a splitter. The constructor stores the services, builds the controls and
 * attaches grid controllers and event subscriptions, and CleanUp undoes those subscriptions, so
 * the two must change together. UpdateData fills the grid, either creating the binding list or
 * merging a fresh load into it. Focus changes, trade changes and history actions then call
 * UpdateChart, which attaches a new ChartObjectPersistor once SaveChartObjects has written out the
 * previous instrument's drawings. The _Shown flag, set by UIShown, gates every chart load, and the
 * internal-refresh scope keeps the panel from reacting to instrument changes it raised itself.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using StockChartXDevExpress;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Common.Interfaces;
using PriraTor.Common.License;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.DockPanels;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using PriraTor.Utils;
using PriraTor.View;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Dock panel that lists the traded instruments, with positions, price history and trades as
    /// detail levels, plus a price chart for the focused instrument.
    /// </summary>
    public class InstrumentListDockContent : PriraTorBaseDockContent
    {
        /// <summary>
        /// Recalculates the points of positions in gridViewInstruments_CellValueChanged after an
        /// instrument's tick size is edited, and is also handed to the position grid controller.
        /// </summary>
        protected readonly IPositionCalculationService _PositionCalculationService;
        /// <summary>
        /// Supplies the account list for the trades view's account lookup in UpdateAccounts and is
        /// shared with the position grid controller.
        /// </summary>
        protected readonly PriraTor.Database.Extensibility.Services.IAccountDatabaseService _AccountDatabaseService;

        /// <summary>
        /// Rebuilds positions for the selected instruments from the context menu, and is passed to
        /// both the position controller and the trade view controller.
        /// </summary>
        protected readonly IPositionAssignmentService _PositionAssignmentService;

        /// <summary>
        /// Reads the full instrument list for UpdateData, loads underlyings for charting and
        /// downloads, saves the UpdateHistory flag and looks for derived instruments before a
        /// delete. Each ChartObjectPersistor also gets it, to check that its instrument still
        /// exists.
        /// </summary>
        protected readonly PriraTor.Database.Extensibility.Services.IInstrumentDatabaseService _InstrumentDatabaseService;
        /// <summary>
        /// Used here only as an argument to the position grid controller in the constructor.
        /// </summary>
        protected readonly IStrategyAssigner _StrategyAssigner;

        /// <summary>
        /// Supplies the chart's template list at construction and receives every new, modified or
        /// deleted template from stockChartXtraUserControl_ChangedEvent.
        /// </summary>
        protected readonly IChartTemplateDatabaseService _ChartTemplateDatabaseService;
        /// <summary>
        /// Handed to every ChartObjectPersistor, which loads, creates, deletes and updates the
        /// drawings of one charted instrument through it.
        /// </summary>
        protected readonly IChartObjectDatabaseService _ChartObjectDatabaseService;
        /// <summary>
        /// Returns the trades of the selected instrument when the settings ask for trades to be
        /// plotted on the chart.
        /// </summary>
        protected readonly ITradeDatabaseService _TradeDatabaseService;
        protected readonly ISplitEventDatabaseService _SplitEventDatabaseService;
        protected readonly IMaeMfeCalculator _MaeMfeCalculator;
        /// <summary>
        /// Saves positions after a tick-size recalculation, and goes to the position controller and
        /// to each ChartObjectPersistor.
        /// </summary>
        protected readonly IPositionDatabaseService _PositionDatabaseService;
        protected readonly IOrderDatabaseService _OrderDatabaseService;

        /// <summary>
        /// Used only by the clean-up menu action, which removes daily bars for the selected
        /// instruments.
        /// </summary>
        protected readonly IPriceHistoryDatabaseService _PriceHistoryDatabaseService;

        /// <summary>
        /// Every read of LookAndFeelSettings goes through EnsureSettings on this service, so each
        /// handler sees the values current when it runs rather than a copy taken at construction.
        /// </summary>
        protected readonly ISettingsService _SettingsService;
        /// <summary>
        /// Checked each time the context menu opens, so that adding trades is disabled in read-only
        /// mode.
        /// </summary>
        protected readonly ILicenseService _LicenseService;
        /// <summary>
        /// Builds the binding lists behind the instrument grid and the account lookup. UpdateData
        /// relies on getting a BindingList of InstrumentView back, because later loads look the
        /// list up by that type.
        /// </summary>
        protected readonly IViewFactory _ViewFactory;
        /// <summary>
        /// Drives quote downloads and history clearing. It also reports whether an import is
        /// running and whether the plugin supports intraday data, which shapes the context menu.
        /// </summary>
        protected readonly IQuoteFeedService _QuoteFeedService;

        /// <summary>
        /// Feeds price data to the chart and reports quote module changes, after which the chart's
        /// bar sizes are refreshed.
        /// </summary>
        protected readonly IStockChartDataProvider _StockChartDataProvider;

        /// <summary>
        /// Stores and applies grid layouts per preset type for the instrument view and its three
        /// detail views. Its popup handler is detached in CleanUp.
        /// </summary>
        protected PresetGridController _GridExtension;
        /// <summary>
        /// Manages the positions detail view and shares popupMenu1 with the instrument grid.
        /// </summary>
        private readonly PositionGridController _PositionViewExtension;
        /// <summary>
        /// Manages the trades detail view through its own context menu, popupMenu2.
        /// </summary>
        private readonly TradeViewExtension _TradeViewExtension;
        /// <summary>
        /// Colours profit values in the positions detail view. Its handlers are detached in
        /// CleanUp.
        /// </summary>
        private readonly ProfitGridFormatter _GridViewPriceColorizer;

        /// <summary>
        /// Binds the market-dependent columns once, in the constructor.
        /// </summary>
        private readonly IMarketGridBinder _GridColumnSelectorService;

        /// <summary>
        /// Stays false until UIShown runs. Chart loading is skipped until then.
        /// </summary>
        private bool _Shown;

        /// <summary>
        /// Holds the designer components that Dispose releases together with the panel.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageListInstrumentType;
        private DevExpress.Utils.ImageCollection imageCollectionCallOrPut;
        protected DevExpress.XtraGrid.GridControl gridControlInstruments;
        protected DevExpress.XtraGrid.Views.Grid.GridView gridViewInstruments;
        protected DevExpress.XtraGrid.Columns.GridColumn colTicker;
        protected DevExpress.XtraGrid.Columns.GridColumn colDescription;
        protected DevExpress.XtraGrid.Columns.GridColumn colUnderlyingSymbol;
        protected DevExpress.XtraGrid.Columns.GridColumn colISOCurrencySymbol;
        protected DevExpress.XtraGrid.Columns.GridColumn colType;
        protected DevExpress.XtraGrid.Columns.GridColumn colMultiplier;
        protected DevExpress.XtraGrid.Columns.GridColumn colExpirationDate;
        protected DevExpress.XtraGrid.Columns.GridColumn colOptType;
        protected DevExpress.XtraGrid.Columns.GridColumn colStrike;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barButtonItemUpdatePriceHistory;
        private DevExpress.XtraBars.BarButtonItem barButtonItemHistory;
        private DevExpress.XtraBars.PopupMenu popupMenu1;
        private DevExpress.XtraGrid.Columns.GridColumn colPriceHistoryLastUpdated;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDeletePriceHistory;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewPositions;
        private DevExpress.XtraGrid.Columns.GridColumn colTicker1;
        private DevExpress.XtraGrid.Columns.GridColumn colType1;
        private DevExpress.XtraGrid.Columns.GridColumn colProfit;
        private DevExpress.XtraGrid.Columns.GridColumn colEntryDate;
        private DevExpress.XtraGrid.Columns.GridColumn colExitDate;
        private DevExpress.XtraGrid.Columns.GridColumn colCommission;
        private DevExpress.XtraGrid.Columns.GridColumn colAveragePrice;
        private DevExpress.XtraGrid.Columns.GridColumn colAverageClosePrice;
        private DevExpress.XtraGrid.Columns.GridColumn colLongOrShort;
        private DevExpress.XtraGrid.Columns.GridColumn colLastTradeDate;
        private DevExpress.XtraGrid.Columns.GridColumn colExpirationDate2;
        private DevExpress.XtraGrid.Columns.GridColumn colNetProfit;
        private DevExpress.XtraGrid.Columns.GridColumn colOptionType;
        private DevExpress.XtraGrid.Columns.GridColumn colProfitPercentage;
        private DevExpress.XtraGrid.Columns.GridColumn colStrike1;
        private DevExpress.XtraGrid.Columns.GridColumn colUnderlyingSymbol1;
        private DevExpress.XtraBars.BarSubItem barSubItemUpdatePriceHistory;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2Years;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3Years;
        private DevExpress.XtraBars.BarButtonItem barButtonItem4Years;
        private DevExpress.XtraBars.BarButtonItem barButtonItem5Years;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemAssetCategory1;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyEditor1;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType repositoryItemOptionType1;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemLongOrShort repositoryItemLongOrShort1;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;
        /// <summary>
        /// The designer first binds this to the InstrumentView type. UpdateData swaps that for a
        /// BindingList on the first load, which is why UpdateElements, EnsureVisible and UpdateData
        /// each test for a list before using it.
        /// </summary>
        protected System.Windows.Forms.BindingSource instrumentViewBindingSource;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraBars.BarCheckItem barCheckItemBenchmark;
        private DevExpress.XtraBars.BarCheckItem barCheckItemWatchlist;
        protected DevExpress.XtraGrid.Columns.GridColumn colBenchmark;
        protected DevExpress.XtraGrid.Columns.GridColumn colWatchList;
        private DevExpress.XtraBars.BarButtonItem barButtonItemRebuildPositions;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewPriceHistory;
        private DevExpress.XtraGrid.Columns.GridColumn colDate;
        private DevExpress.XtraGrid.Columns.GridColumn colOpen;
        private DevExpress.XtraGrid.Columns.GridColumn colClose;
        private DevExpress.XtraGrid.Columns.GridColumn colHigh;
        private DevExpress.XtraGrid.Columns.GridColumn colLow;
        private DevExpress.XtraGrid.Columns.GridColumn colVolume;
        /// <summary>
        /// The upper panel holds the instrument grid and the lower panel the chart. The splitter
        /// position is saved and restored with the panel state.
        /// </summary>
        protected DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private System.Windows.Forms.BindingSource priceHistoryBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colPrimaryExchange;
        private DevExpress.XtraBars.BarButtonItem barButtonItemUpdatePHistory;
        private DevExpress.XtraGrid.Columns.GridColumn colDownloadSymbol;
        private DevExpress.Utils.ToolTipController toolTipController;
        private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colNetProfitInBase;
        private DevExpress.XtraGrid.Columns.GridColumn colCurrency;
        private DevExpress.XtraGrid.Columns.GridColumn colShares;
        private DevExpress.XtraGrid.Columns.GridColumn colOpenShares;
        private DevExpress.XtraBars.BarButtonItem barButtonItemAddNewTrade;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnTickSize;
        /// <summary>
        /// Shows the focused instrument, or its underlying, with its stored drawings and optionally
        /// its trades. CleanUp tears it down only after the drawings are saved.
        /// </summary>
        private StockChartXDevExpress.StockChartXtraUserControl stockChartXtraUserControl;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDelete;
        private DevExpress.XtraGrid.Columns.GridColumn colUpdateHistory;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewTrades;
        private DevExpress.XtraGrid.Columns.GridColumn colDate1;
        private DevExpress.XtraGrid.Columns.GridColumn colShares1;
        private DevExpress.XtraGrid.Columns.GridColumn colPrice;
        private DevExpress.XtraGrid.Columns.GridColumn colISOCurrencySymbol1;
        private DevExpress.XtraGrid.Columns.GridColumn colExchangeRateToBase;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit repositoryItemPriceTextEdit2;
        private DevExpress.XtraGrid.Columns.GridColumn colTradeDirection;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemTradeDirection repositoryItemTradeDirection1;
        private DevExpress.XtraGrid.Columns.GridColumn colAccountID;
        private DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit repositoryItemGridLookUpEdit1;
        private DevExpress.XtraGrid.Views.Grid.GridView repositoryItemGridLookUpEdit1View;
        /// <summary>
        /// Designer data source of the account lookup. UpdateAccounts replaces it with a fresh
        /// account list.
        /// </summary>
        private System.Windows.Forms.BindingSource accountViewBindingSource;
        private DevExpress.XtraBars.PopupMenu popupMenu2;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemQuantityTextEdit repositoryItemPriceTextEdit3;
        private DevExpress.XtraBars.BarButtonItem barButtonItemUpdatePriceHistoryIntraday;
        private DevExpress.XtraGrid.Columns.GridColumn colBSize;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemAssetCategory3;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryEditorBarSize repositoryEditorBarSize1;
        private DevExpress.XtraGrid.Columns.GridColumn colConId;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCleanUpPriceHistory;
        private DevExpress.XtraGrid.Columns.GridColumn colTicker2;
        private DevExpress.XtraGrid.Columns.GridColumn colType2;
        private DevExpress.XtraGrid.Columns.GridColumn colOptType1;
        private DevExpress.XtraGrid.Columns.GridColumn colStrike2;
        private DevExpress.XtraGrid.Columns.GridColumn colExpirationDate1;
        private DevExpress.XtraGrid.Columns.GridColumn colHasHoldings;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit2;

        /// <summary>
        /// This is true while the panel raises instrument changes that it has already applied
        /// itself.
        /// </summary>
        private readonly Scope<bool> _InInternalRefresh = new Scope<bool>();

        /// <summary>
        /// Stores the services, builds the controls, then attaches the controllers and
        /// subscriptions that need those controls. Every handler added here to a long-lived
        /// service, to AppState or to PositionViewNotifier has a matching removal in CleanUp, so
        /// any new subscription needs a removal there too.
        /// </summary>
        public InstrumentListDockContent(
            PriraTor.Database.Extensibility.Services.IAccountDatabaseService accountDatabaseService,
            IPositionCalculationService positionCalculationService,
            IPositionAssignmentService positionAssignmentService,
            PriraTor.Database.Extensibility.Services.IInstrumentDatabaseService instrumentDatabaseService,
            IStrategyAssigner strategyAssigner,
            IChartTemplateDatabaseService chartTemplateDatabaseService,
            IChartObjectDatabaseService chartObjectDatabaseService,
            ITradeDatabaseService tradeDatabaseService,
            ISplitEventDatabaseService splitEventDatabaseService,
            IMaeMfeCalculator maeMfeCalculator,
            IPositionDatabaseService positionDatabaseService,
            IOrderDatabaseService orderDatabaseService,
            IPresetDatabaseService presetDatabaseService,
            IPriceHistoryDatabaseService priceHistoryDatabaseService,
            ISettingsService settingsService,
            ILicenseService licenseService,
            IQuoteFeedService quoteFeedService,
            IStockChartDataProvider stockChartDataProvider,
            IViewFactory viewFactory,
            PriraTor.ServiceModel.IUpdateService updateService,
            IMarketGridBinder gridColumnSelectorService)
            : base(updateService)
        {
            _AccountDatabaseService = accountDatabaseService;
            _PositionCalculationService = positionCalculationService;
            _PositionAssignmentService = positionAssignmentService;
            _InstrumentDatabaseService = instrumentDatabaseService;
            _ChartTemplateDatabaseService = chartTemplateDatabaseService;
            _ChartObjectDatabaseService = chartObjectDatabaseService;
            _SplitEventDatabaseService = splitEventDatabaseService;
            _PriceHistoryDatabaseService = priceHistoryDatabaseService;
            _SettingsService = settingsService;
            _MaeMfeCalculator = maeMfeCalculator;
            _ViewFactory = viewFactory;
            _TradeDatabaseService = tradeDatabaseService;
            _PositionDatabaseService = positionDatabaseService;
            _OrderDatabaseService = orderDatabaseService;
            _StrategyAssigner = strategyAssigner;
            _LicenseService = licenseService;
            _QuoteFeedService = quoteFeedService;
            _StockChartDataProvider = stockChartDataProvider;
            _GridColumnSelectorService = gridColumnSelectorService;
            // Must run before every line below, because each later step touches controls that this
            // call creates.
            InitializeComponent();
            Text = StringResources.GetNgInstruments();

            // Made visible here, but popupMenu1_Popup shows or hides it again each time the menu
            // opens, depending on whether the selected quote plugin supports intraday data.
            barButtonItemUpdatePriceHistoryIntraday.Visibility = BarItemVisibility.Always;
            ChartColors.EnsureSplitterPosition(splitContainerControl1);

            // This maps detail views to preset types, so that layouts of the positions, trades and
            // price history levels are stored with the instrument presets.
            var presetType = new Dictionary<PresetType, GridView>
            {
                { PresetType.Trades, gridViewTrades },
                { PresetType.Positions, gridViewPositions },
                { PresetType.PriceHistory, gridViewPriceHistory }
            };

            // The market-dependent columns of the instrument, trade and position views are bound
            // to the traded markets from the look-and-feel settings.
            _GridColumnSelectorService.BindMarketGrids(((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).Markets.TradedMarkets, new[] { gridViewInstruments, gridViewTrades, gridViewPositions });

            stockChartXtraUserControl.Key = "YOUR_STOCKCHARTX_KEY";
            stockChartXtraUserControl.BackColor = ChartColors.GetBackgroundColor();
            // The chart takes its configuration and colours from shared application state.
            // GUIService_LookAndFeelChanged applies them again when the skin changes.
            stockChartXtraUserControl.Configuration = AppState.ChartConfiguration;
            AppState.AddSkinChangedHandler(GUIService_LookAndFeelChanged);
            // The instrument preset controller gets the detail-view map, so one preset covers the
            // main view and all three detail levels.
            _GridExtension = new PresetGridController(presetDatabaseService, gridViewInstruments, popupMenu1, PresetType.Instruments, presetType);
            _PositionViewExtension = new PositionGridController(gridViewPositions, null, null, popupMenu1, _StrategyAssigner, _PositionAssignmentService, positionCalculationService, _MaeMfeCalculator, _PositionDatabaseService, _OrderDatabaseService, _AccountDatabaseService, splitEventDatabaseService, _UpdateService);
            // Only the positions detail view is colourised.
            _GridViewPriceColorizer = new ProfitGridFormatter(new[] { gridViewPositions }, _SettingsService);
            _TradeViewExtension = new TradeViewExtension(gridControlInstruments,
                                                         gridViewTrades,
                                                         popupMenu2,
                                                         positionAssignmentService,
                                                         splitEventDatabaseService,
                                                         _UpdateService);


            // Editing is switched on or off from the settings here and again in
            // UpdateService_SettingsChanged, so both places must stay in step.
            ManualModification(!((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ManualModificationDisabled);

            // The price editors of the positions and trades detail views get the current format
            // settings. UpdateService_SettingsChanged repeats this, so later setting changes reach
            // them as well.
            repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            repositoryItemPriceTextEdit2.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));

            // These four subscriptions, and the one on the data provider below, are each removed
            // again in CleanUp.
            _UpdateService.TradesChanged += UpdateService_TradesChanged;
            _UpdateService.AccountsChangedOnUI += UpdateService_AccountsChanged;
            _UpdateService.InstrumentsChanged += UpdateService_InstrumentsChanged;
            _UpdateService.SettingsChangedOnUI += UpdateService_SettingsChanged;

            _StockChartDataProvider.QuoteDownloadModuleChanged += QuoteFeedServiceQuoteDownloadModuleChanged;

            // The chart receives its template list once. After that, template changes flow the
            // other way, from the chart to the database through ChangedEvent.
            var templates = _ChartTemplateDatabaseService.GetAll();
            stockChartXtraUserControl.Templates = templates.Select(template => new StockChartXtraUserControl.Template
            {
                Data = template.Content,
                ID = template.ID,
                Name = template.Name

            }).ToList();
            // The data provider is set before any instrument is assigned. The first chart load
            // happens later, from a focus change or a trade change after UIShown.
            stockChartXtraUserControl.ChartDataProvider = stockChartDataProvider;
            stockChartXtraUserControl.ChangedEvent += stockChartXtraUserControl_ChangedEvent;

            // Accounts are loaded once at start-up and again on every account change, to fill the
            // account lookup in the trades view.
            UpdateAccounts();

            // When a position is selected elsewhere, this panel focuses that position's
            // instrument.
            PositionViewNotifier.AddPositionViewHandler(InstrumentSelectionService_SelectionChanged);
        }

        /// <summary>
        /// Walks data rows 0 to DataRowCount minus one and uses each index directly as a row
        /// handle. For example, with rows holding instruments 7, 12 and 30 and a position on
        /// instrument 12, the loop stops at 1, so row 1 is selected and focused. Setting the focus
        /// raises FocusedRowChanged, which saves the old drawings and charts instrument 12.
        /// </summary>
        private void InstrumentSelectionService_SelectionChanged(object sender, PositionViewNotifier.PositionViewEventArgs e) {
            gridViewInstruments.ClearSelection();
            // Int32.MinValue marks that the instrument was not found in the visible rows. In that
            // case the selection stays cleared.
            var row = int.MinValue;
            for (var i = 0; i < gridViewInstruments.DataRowCount; i++) {
                var iv = gridViewInstruments.GetRow(i) as InstrumentView;
                // Rows that are not instrument views are skipped, as are rows whose ID differs
                // from the notified position's instrument.
                if (iv == null || iv.ID != e.GetPositionView().Instrument.ID) continue;
                row = i;
                break;
            }
            if (row != int.MinValue) {
                gridViewInstruments.SelectRow(row);
                gridViewInstruments.FocusedRowHandle = row;
            }
        }

        /// <summary>
        /// The account lookup is rebuilt on every account change, so added or renamed accounts
        /// appear in the trades view.
        /// </summary>
        private void UpdateService_AccountsChanged(object sender, EventArgs e)
        {
            UpdateAccounts();
        }

        /// <summary>
        /// Persists template edits made inside the chart control. New templates are created,
        /// modified ones are updated by ID, and deleted ones are removed if they still exist. Any
        /// other event type does nothing.
        /// </summary>
        void stockChartXtraUserControl_ChangedEvent(Object sender, StockChartXtraUserControl.TemplateChangedEventArgs e)
        {
            try
            {
                if (e.EventType == StockChartXtraUserControl.TemplateChangedEventArgs.Type.New)
                {
                    _ChartTemplateDatabaseService.Create(e.Template.Name, e.Template.Data);
                }
                else if (e.EventType == StockChartXtraUserControl.TemplateChangedEventArgs.Type.Modified)
                {
                    // An update for a template that no longer exists in the database recreates it
                    // under the same name.
                    var chartTemplate = _ChartTemplateDatabaseService.Load(e.Template.ID);
                    if (chartTemplate != null)
                    {
                        chartTemplate.Content = e.Template.Data;
                        _ChartTemplateDatabaseService.Update(chartTemplate);
                    }
                    else
                    {
                        _ChartTemplateDatabaseService.Create(e.Template.Name, e.Template.Data);
                    }
                }
                else if (e.EventType == StockChartXtraUserControl.TemplateChangedEventArgs.Type.Delete)
                {
                    var chartTemplate = _ChartTemplateDatabaseService.Load(e.Template.ID);
                    if (chartTemplate != null)
                    {
                        _ChartTemplateDatabaseService.Delete(chartTemplate);
                    }
                }
            }
            catch (Exception exception)
            {
                // Template persistence errors are reported to the user and are not passed back to
                // the chart control.
                UiFeedbackHost.ShowExceptionReport(exception);
            }
        }

        /// <summary>
        /// Applies the same configuration and background colour as the constructor, so the chart
        /// follows a skin change without a reload.
        /// </summary>
        void GUIService_LookAndFeelChanged(Object sender, EventArgs e)
        {
            stockChartXtraUserControl.Configuration = AppState.ChartConfiguration;
            stockChartXtraUserControl.BackColor = ChartColors.GetBackgroundColor();

        }

        /// <summary>
        /// Virtual so that derived panels can react to further settings. An override should still
        /// call this, since it keeps editing rights, price formatting and bar sizes in step with
        /// the settings.
        /// </summary>
        protected virtual void UpdateService_SettingsChanged(Object sender, EventArgs e)
        {
            ManualModification(!((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ManualModificationDisabled);

            repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            repositoryItemPriceTextEdit2.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            // The available bar sizes are refreshed after a settings change, just as they are when
            // the quote module changes.
            stockChartXtraUserControl.UpdateAvailableBarSizes();
        }

        /// <summary>
        /// Runs when the data provider reports a new quote download module. Only the chart's
        /// bar-size choices are refreshed.
        /// </summary>
        private void QuoteFeedServiceQuoteDownloadModuleChanged(Object sender, EventArgs e)
        {
            stockChartXtraUserControl.UpdateAvailableBarSizes();
        }

        void UpdateService_InstrumentsChanged(Object sender, InstrumentChangedEventArgs e)
        {
            // Changes raised by this panel inside the internal-refresh scope are ignored, because
            // its grid is already up to date.
            if (_InInternalRefresh.Current) return;
            // A change that covers all instruments reloads the full list. Otherwise only the
            // listed IDs refresh their fields, and a null ID set does nothing.
            if (e.All)
            {
                UpdateData();
                return;
            }

            if (e.UpdatedIds != null)
            {
                // Only rows already in the list are refreshed in place. An ID without a row is
                // ignored, so a newly created instrument appears only after a full reload.
                UpdateElements(e.UpdatedIds);
            }
        }

        void UpdateService_TradesChanged(Object sender, EventArgs e)
        {
            // This reloads the instrument list and marks the panel as shown before the chart is
            // touched, so a trade change also works as a first display.
            UIShown();

            // The chart follows whichever instrument is focused after that reload.
            var focusedView = gridViewInstruments.GetRow(gridViewInstruments.FocusedRowHandle) as InstrumentView;

            if (focusedView != null)
            {
                // Drawings are saved before the chart reloads, otherwise unsaved objects would be
                // lost when the persistor is replaced.
                SaveChartObjects();

                if (_Shown)
                {
                    // Passing true replaces the persistor, so a trade change also reloads the
                    // stored drawings.
                    UpdateChart(stockChartXtraUserControl, focusedView.GetInstrument(), true);
                }
            }
        }

        /// <summary>
        /// Restores the panel from saved key-value state: the grid layout, the splitter position
        /// and the chart's load-on-demand switch. It uses the same keys that SaveState writes.
        /// </summary>
        internal override void InitState(IDictionary<string, string> statesInfo)
        {
            base.InitState(statesInfo);
            // Each value is applied only when its key is present, so a state saved by an older
            // layout leaves the designer defaults in place.
            PriraTorDockBaseUserControl.InvokeStateValue(statesInfo, "layout", value => LayoutSerializer.RestoreLayout(gridViewInstruments, value));
            // The splitter position is saved with the invariant culture but parsed with the
            // current one. This matches for plain integers.
            PriraTorDockBaseUserControl.InvokeStateValue(statesInfo, "splitterPosition", value => splitContainerControl1.SplitterPosition = int.Parse(value));
            // SaveState writes this value with Boolean.ToString, which gives True or False, and
            // bool.Parse accepts both regardless of case.
            PriraTorDockBaseUserControl.InvokeStateValue(statesInfo, "chartLoadOnDemand", value => stockChartXtraUserControl.LoadOnDemand = bool.Parse(value));
        }

        /// <summary>
        /// Writes the three keys that InitState reads back. Renaming a key here without changing
        /// InitState would lose that setting on the next start.
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            statesOnly["layout"] = LayoutSerializer.SerializeLayout(gridViewInstruments);
            statesOnly["splitterPosition"] = splitContainerControl1.SplitterPosition.ToString(CultureInfo.InvariantCulture);
            statesOnly["chartLoadOnDemand"] = stockChartXtraUserControl.LoadOnDemand.ToString();
        }

        /// <summary>
        /// UpdateData runs before the flag is set, so focus changes raised while the list is first
        /// bound do not yet load the chart.
        /// </summary>
        public override void UIShown()
        {
            UpdateData();
            _Shown = true;
        }

        /// <summary>
        /// Virtual so that derived panels can load a different set of instruments. On the first
        /// call the binding source still holds a type, which selects the create branch. Every later
        /// call takes the merge branch.
        /// </summary>
        protected virtual void UpdateData()
        {
            var dataSource = instrumentViewBindingSource.DataSource as BindingList<InstrumentView>;

            // The designer sets the binding source to a type, not a list, so the first load
            // creates the binding list and later loads merge into it.
            if (dataSource == null)
            {
                instrumentViewBindingSource.DataSource = _ViewFactory.CreateInstrumentViewBindingList(_InstrumentDatabaseService.GetAll());
            }
            else
            {
                // The list is merged by instrument ID rather than replaced, so existing view
                // objects keep their identity and the grid keeps its focus and selection. Matching
                // rows get the newly loaded instrument swapped in.
                WinFormsExtensions.SynchronizeWith(dataSource,
                _ViewFactory.CreateInstrumentViewBindingList(_InstrumentDatabaseService.GetAll()),
                p => p.GetInstrument().ID,
                (old, newObj) => old.ReplaceUnderlyingInstrument(newObj.GetInstrument()));
            }

            // Invalidate with true repaints the panel and all of its child controls after the data
            // has changed.
            Invalidate(true);
        }

        /// <summary>
        /// Refreshes the fields of the listed instruments without reloading the list. For example,
        /// with rows for IDs 3, 5 and 9 and updateIDs holding 5 and 9, only those two rows refresh.
        /// Before the first load there is no list, and nothing happens.
        /// </summary>
        private void UpdateElements(HashSet<Int64> updateIDs)
        {
            var datasource = instrumentViewBindingSource.DataSource as BindingList<InstrumentView>;
            if (datasource == null) return;
            foreach (var view in datasource)
            {
                if (updateIDs.Contains(view.ID))
                {
                    view.RefreshFields();
                }
            }
        }

        /// <summary>
        /// Starts a daily download for the selected instruments, or an intraday one when intraday
        /// is true. The selection is read when the method is called, the download runs on a task
        /// started here, and the method returns without waiting for it.
        /// </summary>
        public void UpdateQuotes(Boolean intraday)
        {
            // Without a configured quote module nothing is downloaded, and the user gets a warning
            // plus advice in the status bar instead.
            if (!_QuoteFeedService.QuoteModuleIsSet)
            {
                UiFeedbackHost.GetUiFeedbackService().AddStatusText(StringResources.GetIvQuoteModuleIsNotSet(), MessageType.Warning);
                UiFeedbackHost.GetUiFeedbackService().AddStatusText(StringResources.GetIvQuoteModuleAdvise(), MessageType.Information);
                return;
            }

            // Rows that do not yield an InstrumentView, such as group rows, are skipped.
            var selectedRows = gridViewInstruments.GetSelectedRows();
            var instruments = new List<InstrumentExt>();
            if (selectedRows != null)
            {
                foreach (var row in selectedRows)
                {
                    var view = gridViewInstruments.GetRow(row) as InstrumentView;
                    if (view == null)
                        continue;
                    instruments.Add(view.GetInstrument());
                }
            }

            // The instruments are read from the grid on the UI thread beforehand, because the grid
            // must not be touched from this background task.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                     {
                                                         // Instruments and their underlyings are collected in
                                                         // selection order.
                                                         var instrList = new List<InstrumentExt>();
                                                         foreach (var instr in instruments)
                                                         {
                                                             // Downloading marks the instrument for history
                                                             // updates and saves that flag, so the choice is
                                                             // persisted even if the download fails.
                                                             if (!instr.UpdateHistory)
                                                             {
                                                                 instr.UpdateHistory = true;
                                                                 _InstrumentDatabaseService.Update(instr);
                                                             }

                                                             instrList.Add(instr);

                                                             // For options and futures options the underlying is
                                                             // downloaded as well, since the chart draws options
                                                             // on their underlying. If several selected options
                                                             // share an underlying, it is added once per option.
                                                             if (instr.Type == Common.InstrumentType.FuturesOption ||
                                                                 instr.Type == Common.InstrumentType.Option)
                                                             {
                                                                 if (instr.UnderlyingInstrumentID.HasValue)
                                                                 {
                                                                     instrList.Add(_InstrumentDatabaseService.Load(instr.UnderlyingInstrumentID.Value));
                                                                 }
                                                             }
                                                         }

                                                         // The same intraday flag applies to every instrument
                                                         // in the list, underlyings included.
                                                         _QuoteFeedService.StartDownload(instrList, intraday, false);
                                                     });
        }

        /// <summary>
        /// Passes the previous handle from the event and the new handle from the view to
        /// FocusedRowChanged.
        /// </summary>
        private void gridViewInstruments_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            var v = gridViewInstruments;
            if (v != null)
                FocusedRowChanged(e.PrevFocusedRowHandle, v.FocusedRowHandle);
        }

        /// <summary>
        /// Saves the drawings of the instrument being left and charts the instrument being entered.
        /// Either handle can map to no InstrumentView, for example after rows were deleted or
        /// reloaded, and then that half of the work is skipped.
        /// </summary>
        private void FocusedRowChanged(int prevFocusedRowHandle, int focusedRowHandle)
        {
            // A row handle of Int32.MinValue denotes no valid row. Without a valid focused row the
            // chart is not switched, and without a valid previous row nothing is saved.
            if (focusedRowHandle == Int32.MinValue)
                return;

            var focusedView = gridViewInstruments.GetRow(focusedRowHandle) as InstrumentView;
            var prevFocusedView = prevFocusedRowHandle == Int32.MinValue ? null : gridViewInstruments.GetRow(prevFocusedRowHandle) as InstrumentView;
            if (prevFocusedView != null)
            {
                // The previous instrument's drawings are saved before the chart switches, while
                // the old persistor is still attached.
                SaveChartObjects();
            }

            if (focusedView != null)
            {
                var instrument = focusedView.GetInstrument();
                // The chart is loaded only after the panel has been shown, which avoids loading
                // chart data for a hidden panel.
                if (_Shown)
                {
                    UpdateChart(stockChartXtraUserControl, instrument, true);
                }
            }
        }

        /// <summary>
        /// Flushes the chart's drawings in two steps: the chart first hands its objects to the
        /// persistor, then the persistor writes each object that has content. The cast holds
        /// because UpdateChart is the only place in this class that assigns a persistor, and it
        /// always assigns a ChartObjectPersistor. The null persistor set by the designer skips the
        /// write.
        /// </summary>
        private void SaveChartObjects()
        {
            stockChartXtraUserControl.SaveObjects();
            if (stockChartXtraUserControl.ChartObjectPersistor != null)
            {
                ((ChartObjectPersistor)stockChartXtraUserControl.ChartObjectPersistor).SaveAll();
            }
        }

        /// <summary>
        /// Picks the instrument to chart, optionally draws its trades, assigns it to the chart and,
        /// when loadchartObjects is true, attaches a new persistor for its drawings. For example,
        /// an option with ID 101 and underlying 55 charts instrument 55, with the trades of 101 and
        /// a persistor for 55. Only Option and Warrant are redirected, and every other type,
        /// FuturesOption included, is charted as itself. Errors are shown to the user rather than
        /// thrown.
        /// </summary>
        public void UpdateChart(StockChartXtraUserControl stockChartXtraUserControl, InstrumentExt instrument, Boolean loadchartObjects)
        {
            try
            {
                var instrumentEntity = instrument;
                // Options and warrants are charted on their underlying instrument when one is
                // linked. Without a link the option itself is charted.
                if (instrument.Type == PriraTor.Common.InstrumentType.Option ||
                    instrument.Type == PriraTor.Common.InstrumentType.Warrant)
                {
                    Int64? instrumentId = instrument.UnderlyingInstrumentID;
                    if (instrumentId.HasValue)
                    {
                        instrumentEntity = _InstrumentDatabaseService.Load(instrumentId.Value);
                    }
                }
                
                // If the underlying record can no longer be loaded, the chart is cleared instead
                // of showing the previous instrument.
                if (instrumentEntity == null)
                {
                    stockChartXtraUserControl.ClearAndReinitialize();
                    return;
                }
                if (((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).StockChartSettings.PlotTradesOnChart)
                {
                    // Trades are looked up by the selected instrument's ID even when the chart
                    // shows the underlying, so option trades are marked on the underlying's price
                    // series.
                    var trades = _TradeDatabaseService.GetByInstrumentID(instrument.ID).ToArray();
                    PlotTradesOnChart(stockChartXtraUserControl, instrument, trades);
                }
                stockChartXtraUserControl.Instrument = instrumentEntity;
                // Callers that only refresh quotes pass false, which keeps the current persistor
                // and its unsaved drawings.
                if (loadchartObjects)
                {
                    // Chart objects are tied to the charted instrument, so drawings made on an
                    // underlying are shared by all of its options.
                    stockChartXtraUserControl.ChartObjectPersistor = new ChartObjectPersistor(instrumentEntity.ID, _InstrumentDatabaseService, _ChartObjectDatabaseService, _PositionDatabaseService);
                }
            }
            catch (Exception e)
            {
                UiFeedbackHost.ShowExceptionReport(e);
            }
        }

        /// <summary>
        /// Turns each trade into a chart icon. The sign of Shares picks the direction, so -200
        /// shares at 12.5 become a Short icon with quantity 200, and zero shares also count as
        /// Short. Prices are formatted in the currency of the instrument passed in, while the
        /// ticker shown comes from each trade's own instrument.
        /// </summary>
        public void PlotTradesOnChart(StockChartXtraUserControl stockChartXtraUserControl, InstrumentExt instrument, TradeExt[] trades)
        {
            var tradeIcons = new List<StockChartXtraUserControl.TradeIcon>();
            foreach (var trade in trades)
            {
                var tradeIcon = new StockChartXtraUserControl.TradeIcon
                {
                    Date = trade.Date,
                    Direction = trade.Shares > 0 ? StockChartXtraUserControl.TradeDirection.Long : StockChartXtraUserControl.TradeDirection.Short,
                    Quantity = (Double)Math.Abs(trade.Shares),
                    Price = FormatPrice(trade.Price, instrument.ISOCurrencySymbol),
                    DisplaySymbol = trade.Instrument.Ticker,
                };
                tradeIcons.Add(tradeIcon);
            }

            // The chart's TradeIcons are replaced even when the trade list is empty.
            stockChartXtraUserControl.TradeIcons = tradeIcons.ToArray();
        }

        /// <summary>
        /// Rounds a price to about the configured number of significant digits and formats it as
        /// currency for the given currency code.
        /// </summary>
        public String FormatPrice(Decimal price, String currency)
        {
            Int32 precision = ((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).Precision;
            // This counts the digits before the decimal point so that the total number of
            // significant digits stays near the configured precision. For example, with a price of
            // 123.45 and a precision of 6, Log10 gives 2.09 and the ceiling is 3. That leaves 3
            // decimals, so the price is rounded to 123.450. A price of 0.05 gives a ceiling of -1
            // and therefore 7 decimals.
            Int32 integralDigits = (Int32)Math.Ceiling(Math.Log10(Convert.ToDouble(Math.Abs(price))));

            // When the price already has more integral digits than the precision allows, the
            // decimal places are clamped to zero rather than going negative, because Math.Round
            // rejects negative decimals.
            var diff = precision - integralDigits;
            if (diff < 0)
                diff = 0;

            // Worked example of the clamp: 1234567.8 with precision 6 has 7 integral digits and a
            // diff of -1, which is raised to 0, so the value becomes 1234568 before formatting.
            var value = Math.Round(price, diff);

            // AppState maps the currency code to a culture, so the same price can show a different
            // symbol and different separators for each currency.
            CultureInfo culture = AppState.GetCulture(currency);
            // The "C" format applies the currency culture's own symbol and its own number of
            // decimal digits on top of the rounding done above.
            return value.ToString("C", culture);
        }

        /// <summary>
        /// Releases this panel. It runs the base clean-up, saves the focused instrument's drawings
        /// one last time, removes the handlers and tears down the chart last. Any new subscription
        /// in the constructor needs a matching removal here.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            var v = gridViewInstruments;
            if (v != null)
            {
                if (v.GetRow(v.FocusedRowHandle) is InstrumentView)
                {
                    // Drawings are saved before the handlers are detached and the chart is torn
                    // down, because the persistor cannot be reached afterwards.
                    SaveChartObjects();
                }
            }

            // Every subscription made in the constructor is removed here, so the long-lived
            // services no longer keep this panel alive.
            _UpdateService.TradesChanged -= UpdateService_TradesChanged;
            _UpdateService.AccountsChangedOnUI -= UpdateService_AccountsChanged;
            _UpdateService.InstrumentsChanged -= UpdateService_InstrumentsChanged;
            _UpdateService.SettingsChangedOnUI -= UpdateService_SettingsChanged;
            _StockChartDataProvider.QuoteDownloadModuleChanged -= QuoteFeedServiceQuoteDownloadModuleChanged;
            AppState.RemoveSkinChangedHandler(GUIService_LookAndFeelChanged);
            PositionViewNotifier.RemovePositionViewHandler(InstrumentSelectionService_SelectionChanged);
            // The colourizer and the preset controller attached their own handlers, so they are
            // detached separately.
            _GridViewPriceColorizer.DetachHandlers();
            _GridExtension.DetachPopupHandler();
            stockChartXtraUserControl.TearDown();
        }

        /// <summary>
        /// Decides which row actions popupMenu1 offers. The intraday and clean-up items keep their
        /// own visibility, and popupMenu1_Popup sets the intraday one.
        /// </summary>
        private void gridViewInstruments_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            // Row actions appear only when the right-click lands on a row and something is
            // selected. A click on empty space or a header hides them.
            if (view != null && view.CalcHitInfo(e.Point).InRow && view.SelectedRowsCount > 0)
            {
                barSubItemUpdatePriceHistory.Visibility = BarItemVisibility.Always;
                barButtonItemDeletePriceHistory.Visibility = BarItemVisibility.Always;
                barButtonItemRebuildPositions.Visibility = BarItemVisibility.Always;
                barButtonItemAddNewTrade.Visibility = BarItemVisibility.Always;
                barButtonItemDelete.Visibility = BarItemVisibility.Always;
            }
            else if (view != null)
            {
                barSubItemUpdatePriceHistory.Visibility = BarItemVisibility.Never;
                barButtonItemDeletePriceHistory.Visibility = BarItemVisibility.Never;
                barButtonItemRebuildPositions.Visibility = BarItemVisibility.Never;
                barButtonItemAddNewTrade.Visibility = BarItemVisibility.Never;
                barButtonItemDelete.Visibility = BarItemVisibility.Never;
            }
        }

        /// <summary>
        /// This handler and barButtonItemUpdatePHistory_ItemClick both start a daily download for
        /// the selection.
        /// </summary>
        private void barButtonItemUpdatePriceHistory_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            UpdateQuotes(false);
        }

        /// <summary>
        /// Clears the stored quotes of each selected instrument through the quote feed, then
        /// redraws the focused chart once if the panel has been shown.
        /// </summary>
        private void barButtonItemDeletePriceHistory_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var selectedRows = gridViewInstruments.GetSelectedRows();
            if (selectedRows != null)
            {
                foreach (var row in selectedRows)
                {
                    var view = gridViewInstruments.GetRow(row) as InstrumentView;
                    if (view != null)
                    {
                        var instrument = view.GetInstrument();
                        // History is cleared for every selected instrument, but only the focused
                        // one is redrawn, and without reloading its drawings.
                        _QuoteFeedService.ClearHistoricalData(instrument);
                    }
                }

                var focusedView = gridViewInstruments.GetRow(gridViewInstruments.FocusedRowHandle) as InstrumentView;
                if (focusedView != null && _Shown)
                {
                    // Passing false keeps the current persistor, so drawings made since the last
                    // save stay on the chart.
                    UpdateChart(stockChartXtraUserControl, focusedView.GetInstrument(), false);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as the delete action, but goes through the price history database,
        /// which cleans up daily bars per instrument ID.
        /// </summary>
        private void barButtonItemCleanUpPriceHistoryItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var selectedRows = gridViewInstruments.GetSelectedRows();
            if (selectedRows != null)
            {
                foreach (var row in selectedRows)
                {
                    var view = gridViewInstruments.GetRow(row) as InstrumentView;
                    if (view != null)
                    {
                        InstrumentExt instrument = view.GetInstrument();
                        // Only daily bars are cleaned up, and the chart is then refreshed for the
                        // focused instrument.
                        _PriceHistoryDatabaseService.CleanUpDailyBars(instrument.ID);
                    }
                }

                var focusedView = gridViewInstruments.GetRow(gridViewInstruments.FocusedRowHandle) as InstrumentView;
                if (focusedView != null && _Shown)
                {
                    UpdateChart(stockChartXtraUserControl, focusedView.GetInstrument(), false);
                }
            }
        }

        /// <summary>
        /// Focuses and selects the row of the given instrument, matched by ID. The loop counts
        /// positions in the data source, and GetRowHandle maps that index to a row handle. For
        /// example, an instrument at list index 4 can sit at handle 0 after sorting. If no row
        /// matches, or the list has not been loaded yet, nothing changes.
        /// </summary>
        internal void EnsureVisible(InstrumentExt instrument)
        {
            int objIndex = 0;
            var datasource = instrumentViewBindingSource.DataSource as IEnumerable<InstrumentView>;
            if (datasource != null)
            {
                foreach (InstrumentView view in datasource)
                {
                    if (view.GetInstrument().ID == instrument.ID)
                    {
                        gridViewInstruments.Focus();
                        // The data-source index is converted to a row handle, because sorting can
                        // make the two differ.
                        gridViewInstruments.FocusedRowHandle = gridViewInstruments.GetRowHandle(objIndex);
                        gridViewInstruments.ClearSelection();
                        // Clearing the selection before selecting the focused handle leaves this
                        // instrument as the only selected row.
                        gridViewInstruments.SelectRow(gridViewInstruments.FocusedRowHandle);
                        return;
                    }

                    objIndex++;
                }
            }
        }

        /// <summary>
        /// Virtual so that derived panels can set other defaults. The values are written to the row
        /// the grid reports as focused.
        /// </summary>
        protected virtual void gridViewInstruments_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            var view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            if (view != null)
            {
                var focusedView = view.GetFocusedRow() as InstrumentView;
                if (focusedView != null)
                {
                    // New instruments start as neither benchmark nor watch-list entries.
                    focusedView.Benchmark = false;
                    focusedView.WatchList = false;
                }
            }
        }

        /// <summary>
        /// Saves the edited instrument as part of validation. On success the row is valid with
        /// empty error text. On any exception it is marked invalid and no error text is set here. A
        /// row that is not an InstrumentView is left to the grid's default validation.
        /// </summary>
        protected virtual void gridViewInstruments_ValidateRow(object sender, DevExpress.XtraGrid.Views.Base.ValidateRowEventArgs e)
        {
            var row = e.Row as InstrumentView;
            var view = row;
            try
            {
                if (view != null)
                {
                    // Any exception from saving the row marks it invalid, so the grid keeps the
                    // user in the row instead of committing it.
                    view.Update();
                    e.Valid = true;
                    e.ErrorText = "";
                }
            }
            catch
            {
                e.Valid = false;
            }
            return;
        }

        /// <summary>
        /// The Delete key goes through the same confirmation flow as the Delete menu item.
        /// </summary>
        protected virtual void gridViewInstruments_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteInstrument();
            }
        }

        /// <summary>
        /// Rebuilds the positions of every selected instrument, then raises one TradesChanged for
        /// the whole batch. That notification also reaches this panel's own handler, which reloads
        /// the list and the chart.
        /// </summary>
        private void barButtonItemRebuildPositions_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var selectedRows = gridViewInstruments.GetSelectedRows();
            if (selectedRows != null)
            {
                foreach (var row in selectedRows)
                {
                    var view = gridViewInstruments.GetRow(row) as InstrumentView;
                    if (view != null)
                    {
                        var instrument = view.GetInstrument();
                        // Positions are rebuilt for each selected instrument before a single
                        // TradesChanged notification refreshes the dependent views.
                        _PositionAssignmentService.RepartitionPositions(true, instrument);
                    }
                }
                _UpdateService.RaiseTradesChanged();
            }

        }

        private void gridViewInstruments_RowUpdated(object sender, RowObjectEventArgs e)
        {
            // After an edit is committed, this raises a change for all instruments, which also
            // reloads this panel's own list.
            _UpdateService.RaiseInstrumentsChanged(null, null);
        }

        private void barButtonItemUpdatePHistory_ItemClick(Object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            UpdateQuotes(false);
        }

        private void barButtonItemUpdatePriceHistoryIntraday_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            UpdateQuotes(true);
        }

        /// <summary>
        /// These checks run each time the menu opens, so changes since the last opening, such as a
        /// finished import or a different quote plugin, show up.
        /// </summary>
        private void popupMenu1_Popup(Object sender, EventArgs e)
        {
            barButtonItemUpdatePriceHistoryIntraday.Visibility = _QuoteFeedService.SelectedPluginSupportsIntraday ? BarItemVisibility.Always : BarItemVisibility.Never;
            // Quote actions are disabled while an import runs, so a second download or a clear
            // cannot overlap it.
            barButtonItemDeletePriceHistory.Enabled = !_QuoteFeedService.ImportRunning;
            barButtonItemUpdatePHistory.Enabled = !_QuoteFeedService.ImportRunning;
            barButtonItemUpdatePriceHistoryIntraday.Enabled = !_QuoteFeedService.ImportRunning;
            // Adding trades is blocked in read-only license mode.
            barButtonItemAddNewTrade.Enabled = !_LicenseService.ReadOnlyMode;

        }

        /// <summary>
        /// Opens the add-trade dialog for the first selected instrument. The form is resolved from
        /// the application container and disposed when the dialog closes.
        /// </summary>
        private void barButtonItemAddNewTrade_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var selectedRows = gridViewInstruments.GetSelectedRows();
            if (selectedRows != null)
            {
                // Only the first selected row is used, so a trade is added for a single instrument
                // even when several are selected.
                var view = gridViewInstruments.GetRow(selectedRows[0]) as InstrumentView;

                if (view != null)
                {
                    using (AddNewTradeForm t = AppState.Resolve<AddNewTradeForm>())
                    {
                        t.Setup(AddNewTradeForm.FormMode.AddNewSpecificOne, view);
                        t.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Switches editing on or off for every instrument column except Benchmark and WatchList,
        /// matched by column name. With enabled false, cells such as Ticker or TickSize become
        /// read-only, while the two check boxes can still be toggled.
        /// </summary>
        protected void ManualModification(Boolean enabled)
        {
            foreach (GridColumn column in gridViewInstruments.Columns)
            {
                // The Benchmark and WatchList columns stay editable even when manual modification
                // is disabled.
                if (column.Name != colBenchmark.Name && column.Name != colWatchList.Name)
                {
                    column.OptionsColumn.AllowEdit = enabled;
                }
            }
        }

        /// <summary>
        /// Runs for every committed cell edit but acts only on the tick size. The instrument's
        /// positions are recalculated and saved one by one on a worker task. An error stops the
        /// remaining positions and is reported, and PositionsChanged is still raised afterwards.
        /// </summary>
        private async void gridViewInstruments_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Only a change to the tick size needs the points of existing positions recalculated,
            // because the other columns do not feed that calculation.
            if (e.Column.Name == gridColumnTickSize.Name)
            {
                var iv = gridViewInstruments.GetRow(e.RowHandle) as InstrumentView;
                if (iv != null)
                {
                    var instr = iv.GetInstrument();
                    // The recalculation runs off the UI thread. The await resumes on the UI
                    // context, so PositionsChanged is raised only after every position has been
                    // updated.
                    await System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                foreach (var pos in instr.Positions)
                                {
                                    _PositionCalculationService.CalculatePoints(pos);
                                    _PositionDatabaseService.Update(pos);

                                }
                            }
                            catch (Exception err)
                            {
                                UiFeedbackHost.ShowExceptionReport(err);
                            }
                        });
                    _UpdateService.RaisePositionsChanged();
                }
            }
        }

        /// <summary>
        /// Pressing F1 on this panel opens the help topic for the instruments view.
        /// </summary>
        private void InstrumentListDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            AppState.ShowHelpForControl(this, "Instruments view");
        }

        private void barButtonItemDelete_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DeleteInstrument();
        }

        /// <summary>
        /// Gives the lookup a new account list each time it runs, from the constructor and from the
        /// accounts-changed handler.
        /// </summary>
        private void UpdateAccounts()
        {
            // The account lookup is replaced with a fresh list each time, which drops the
            // designer's binding source as its data source.
            if (accountViewBindingSource != null)
            {
                repositoryItemGridLookUpEdit1.DataSource = _ViewFactory.CreateAccountViewBindingList(_AccountDatabaseService.GetAll());
            }
        }

        /// <summary>
        /// Deletes the selected instruments after one or two confirmations, then notifies other
        /// listeners. The scan for derived instruments stops at the first instrument that has any,
        /// so one extra question covers the whole selection.
        /// </summary>
        private void DeleteInstrument()
        {
            if (XtraMessageBox.Show(StringResources.GetIvDeleteInstrument(), StringResources.GetCtConfirmation(), MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            var gv = gridViewInstruments;
            if (gv != null)
            {
                var containsUnderlyingInstrument = false;

                int[] rows = gv.GetSelectedRows();
                if (rows != null)
                {
                    foreach (var row in rows)
                    {
                        var instrument = gridViewInstruments.GetRow(row) as InstrumentView;
                        if (instrument != null)
                        {
                            InstrumentExt instrumentObj = instrument.GetInstrument();
                            // Any selected instrument that has derived instruments triggers a
                            // second confirmation before the rows are deleted. Declining it
                            // cancels the delete for the whole selection.
                            if (_InstrumentDatabaseService.GetDerivedInstruments(instrumentObj).Count() > 0)
                            {
                                containsUnderlyingInstrument = true;
                                break;
                            }
                        }
                    }
                }

                if (containsUnderlyingInstrument)
                {
                    if (XtraMessageBox.Show(StringResources.GetIwDeleteDerivedInstruments(), StringResources.GetCtConfirmation(), MessageBoxButtons.YesNo) != DialogResult.Yes)
                        return;
                }

                // DeleteSelectedRows removes the rows through the grid, so the binding list loses
                // them without a reload.
                gv.DeleteSelectedRows();
            }
            // The grid has already removed the rows, so this raises the change for other listeners
            // while the scope suppresses this panel's own InstrumentsChanged handler. Without the
            // scope the handler would reload the whole list from the database a second time.
            using (_InInternalRefresh.CreateNewScope(true))
                _UpdateService.RaiseInstrumentsChanged(null, null);
            // Deleting instruments affects their trades, so trade listeners are notified after the
            // instrument change.
            _UpdateService.RaiseTradesChanged();
        }

        /// <summary>
        /// Disposes the designer components when called with disposing true, then lets the base
        /// class release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the panel's controls. These are a split with the instrument grid above and the
        /// chart below, the grid's three detail levels bound to the Positions, PriceHistory and
        /// Trades relations, and the editors shared by all views. They also include the bar manager
        /// with its menu items and the two popup menus. It also hooks up the grid events and menu
        /// clicks handled above, so renaming a handler must be matched here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentListDockContent));
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            DevExpress.XtraGrid.GridLevelNode gridLevelNode2 = new DevExpress.XtraGrid.GridLevelNode();
            DevExpress.XtraGrid.GridLevelNode gridLevelNode3 = new DevExpress.XtraGrid.GridLevelNode();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.gridControlInstruments = new DevExpress.XtraGrid.GridControl();
            this.instrumentViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gridViewPositions = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colLongOrShort = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemLongOrShort1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemLongOrShort();
            this.colEntryDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.colAveragePrice = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemPriceTextEdit1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit();
            this.colExitDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAverageClosePrice = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTicker1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colType1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemAssetCategory1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
            this.colProfit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCommission = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNetProfit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNetProfitInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLastTradeDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colExpirationDate2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOptionType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemOptionType1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType();
            this.colProfitPercentage = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStrike1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUnderlyingSymbol1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCurrency = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCurrencyEditor1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
            this.colShares = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemPriceTextEdit3 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemQuantityTextEdit();
            this.colOpenShares = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridViewPriceHistory = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOpen = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colClose = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHigh = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLow = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colVolume = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBSize = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryEditorBarSize1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryEditorBarSize();
            this.gridViewTrades = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colShares1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPrice = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemPriceTextEdit2 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit();
            this.colISOCurrencySymbol1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colExchangeRateToBase = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTradeDirection = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTradeDirection1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemTradeDirection();
            this.colAccountID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemGridLookUpEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit();
            this.accountViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.repositoryItemGridLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colTicker2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colType2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOptType1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStrike2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colExpirationDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridViewInstruments = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUnderlyingSymbol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colISOCurrencySymbol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMultiplier = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colExpirationDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOptType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStrike = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPriceHistoryLastUpdated = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBenchmark = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.colWatchList = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPrimaryExchange = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDownloadSymbol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnTickSize = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUpdateHistory = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colConId = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHasHoldings = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemAssetCategory3 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
            this.stockChartXtraUserControl = new StockChartXDevExpress.StockChartXtraUserControl();
            this.imageListInstrumentType = new System.Windows.Forms.ImageList(this.components);
            this.priceHistoryBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.imageCollectionCallOrPut = new DevExpress.Utils.ImageCollection(this.components);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barButtonItemUpdatePriceHistory = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemHistory = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeletePriceHistory = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItemUpdatePriceHistory = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem2Years = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem3Years = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem4Years = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem5Years = new DevExpress.XtraBars.BarButtonItem();
            this.barCheckItemBenchmark = new DevExpress.XtraBars.BarCheckItem();
            this.barCheckItemWatchlist = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonItemRebuildPositions = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemUpdatePHistory = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddNewTrade = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDelete = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemUpdatePriceHistoryIntraday = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemCleanUpPriceHistory = new DevExpress.XtraBars.BarButtonItem();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.popupMenu2 = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlInstruments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewPositions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLongOrShort1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewPriceHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryEditorBarSize1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewTrades)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTradeDirection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.accountViewBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit1View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewInstruments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.priceHistoryBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionCallOrPut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu2)).BeginInit();
            this.SuspendLayout();
            // 
            // progressPanel1
            // 
            this.progressPanel1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.BackColor")));
            this.progressPanel1.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.ForeColor")));
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.progressPanel1, "progressPanel1");
            // 
            // splitContainerControl1
            // 
            resources.ApplyResources(this.splitContainerControl1, "splitContainerControl1");
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.gridControlInstruments);
            resources.ApplyResources(this.splitContainerControl1.Panel1, "splitContainerControl1.Panel1");
            this.splitContainerControl1.Panel2.Controls.Add(this.stockChartXtraUserControl);
            resources.ApplyResources(this.splitContainerControl1.Panel2, "splitContainerControl1.Panel2");
            this.splitContainerControl1.SplitterPosition = 294;
            // 
            // gridControlInstruments
            // 
            this.gridControlInstruments.DataSource = this.instrumentViewBindingSource;
            resources.ApplyResources(this.gridControlInstruments, "gridControlInstruments");
            this.gridControlInstruments.EmbeddedNavigator.Buttons.Append.Enabled = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.Append.Visible = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.CancelEdit.Enabled = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.Edit.Enabled = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.Edit.Visible = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.EndEdit.Enabled = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.Remove.Enabled = false;
            this.gridControlInstruments.EmbeddedNavigator.Buttons.Remove.Visible = false;
            gridLevelNode1.LevelTemplate = this.gridViewPositions;
            gridLevelNode1.RelationName = "Positions";
            gridLevelNode2.LevelTemplate = this.gridViewPriceHistory;
            gridLevelNode2.RelationName = "PriceHistory";
            gridLevelNode3.LevelTemplate = this.gridViewTrades;
            gridLevelNode3.RelationName = "Trades";
            this.gridControlInstruments.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1,
            gridLevelNode2,
            gridLevelNode3});
            this.gridControlInstruments.MainView = this.gridViewInstruments;
            this.gridControlInstruments.Name = "gridControlInstruments";
            this.gridControlInstruments.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemAssetCategory1,
            this.repositoryItemOptionType1,
            this.repositoryItemCurrencyEditor1,
            this.repositoryItemLongOrShort1,
            this.repositoryItemPriceTextEdit1,
            this.repositoryItemCheckEdit1,
            this.repositoryItemDateEdit1,
            this.repositoryItemTradeDirection1,
            this.repositoryItemPriceTextEdit2,
            this.repositoryItemGridLookUpEdit1,
            this.repositoryItemPriceTextEdit3,
            this.repositoryItemAssetCategory3,
            this.repositoryEditorBarSize1,
            this.repositoryItemCheckEdit2});
            this.gridControlInstruments.ShowOnlyPredefinedDetails = true;
            this.gridControlInstruments.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewPositions,
            this.gridViewPriceHistory,
            this.gridViewTrades,
            this.gridViewInstruments});
            // 
            // instrumentViewBindingSource
            // 
            this.instrumentViewBindingSource.DataSource = typeof(PriraTor.View.InstrumentView);
            // 
            // gridViewPositions
            // 
            this.gridViewPositions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridViewPositions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colLongOrShort,
            this.colEntryDate,
            this.colAveragePrice,
            this.colExitDate,
            this.colAverageClosePrice,
            this.colTicker1,
            this.colType1,
            this.colProfit,
            this.colCommission,
            this.colNetProfit,
            this.colNetProfitInBase,
            this.colLastTradeDate,
            this.colExpirationDate2,
            this.colOptionType,
            this.colProfitPercentage,
            this.colStrike1,
            this.colUnderlyingSymbol1,
            this.colCurrency,
            this.colShares,
            this.colOpenShares});
            this.gridViewPositions.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridViewPositions.GridControl = this.gridControlInstruments;
            this.gridViewPositions.Name = "gridViewPositions";
            this.gridViewPositions.OptionsBehavior.Editable = false;
            this.gridViewPositions.OptionsBehavior.ReadOnly = true;
            this.gridViewPositions.OptionsCustomization.AllowFilter = false;
            this.gridViewPositions.OptionsDetail.AllowZoomDetail = false;
            this.gridViewPositions.OptionsView.ShowGroupPanel = false;
            this.gridViewPositions.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            // 
            // colLongOrShort
            // 
            resources.ApplyResources(this.colLongOrShort, "colLongOrShort");
            this.colLongOrShort.ColumnEdit = this.repositoryItemLongOrShort1;
            this.colLongOrShort.FieldName = "LongOrShort";
            this.colLongOrShort.Name = "colLongOrShort";
            // 
            // repositoryItemLongOrShort1
            // 
            resources.ApplyResources(this.repositoryItemLongOrShort1, "repositoryItemLongOrShort1");
            this.repositoryItemLongOrShort1.Name = "repositoryItemLongOrShort1";
            // 
            // colEntryDate
            // 
            resources.ApplyResources(this.colEntryDate, "colEntryDate");
            this.colEntryDate.ColumnEdit = this.repositoryItemDateEdit1;
            this.colEntryDate.DisplayFormat.FormatString = "g";
            this.colEntryDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colEntryDate.FieldName = "EntryDate";
            this.colEntryDate.Name = "colEntryDate";
            // 
            // repositoryItemDateEdit1
            // 
            resources.ApplyResources(this.repositoryItemDateEdit1, "repositoryItemDateEdit1");
            this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.Buttons"))))});
            this.repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // colAveragePrice
            // 
            resources.ApplyResources(this.colAveragePrice, "colAveragePrice");
            this.colAveragePrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAveragePrice.FieldName = "AveragePrice";
            this.colAveragePrice.Name = "colAveragePrice";
            // 
            // repositoryItemPriceTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
            this.repositoryItemPriceTextEdit1.FormatSettings = null;
            this.repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
            // 
            // colExitDate
            // 
            resources.ApplyResources(this.colExitDate, "colExitDate");
            this.colExitDate.ColumnEdit = this.repositoryItemDateEdit1;
            this.colExitDate.DisplayFormat.FormatString = "g";
            this.colExitDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colExitDate.FieldName = "ExitDate";
            this.colExitDate.Name = "colExitDate";
            // 
            // colAverageClosePrice
            // 
            resources.ApplyResources(this.colAverageClosePrice, "colAverageClosePrice");
            this.colAverageClosePrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAverageClosePrice.FieldName = "AverageClosePrice";
            this.colAverageClosePrice.Name = "colAverageClosePrice";
            // 
            // colTicker1
            // 
            resources.ApplyResources(this.colTicker1, "colTicker1");
            this.colTicker1.FieldName = "Ticker";
            this.colTicker1.Name = "colTicker1";
            // 
            // colType1
            // 
            resources.ApplyResources(this.colType1, "colType1");
            this.colType1.ColumnEdit = this.repositoryItemAssetCategory1;
            this.colType1.FieldName = "Type";
            this.colType1.Name = "colType1";
            // 
            // repositoryItemAssetCategory1
            // 
            resources.ApplyResources(this.repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
            this.repositoryItemAssetCategory1.DropDownRows = 8;
            this.repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
            this.repositoryItemAssetCategory1.ShowIndexAssetCategory = true;
            // 
            // colProfit
            // 
            resources.ApplyResources(this.colProfit, "colProfit");
            this.colProfit.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colProfit.FieldName = "Profit";
            this.colProfit.Name = "colProfit";
            // 
            // colCommission
            // 
            resources.ApplyResources(this.colCommission, "colCommission");
            this.colCommission.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCommission.FieldName = "Commission";
            this.colCommission.Name = "colCommission";
            // 
            // colNetProfit
            // 
            resources.ApplyResources(this.colNetProfit, "colNetProfit");
            this.colNetProfit.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colNetProfit.FieldName = "NetProfit";
            this.colNetProfit.Name = "colNetProfit";
            // 
            // colNetProfitInBase
            // 
            resources.ApplyResources(this.colNetProfitInBase, "colNetProfitInBase");
            this.colNetProfitInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colNetProfitInBase.FieldName = "NetProfitInBase";
            this.colNetProfitInBase.Name = "colNetProfitInBase";
            // 
            // colLastTradeDate
            // 
            resources.ApplyResources(this.colLastTradeDate, "colLastTradeDate");
            this.colLastTradeDate.ColumnEdit = this.repositoryItemDateEdit1;
            this.colLastTradeDate.DisplayFormat.FormatString = "g";
            this.colLastTradeDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colLastTradeDate.FieldName = "LastTradeDate";
            this.colLastTradeDate.Name = "colLastTradeDate";
            // 
            // colExpirationDate2
            // 
            resources.ApplyResources(this.colExpirationDate2, "colExpirationDate2");
            this.colExpirationDate2.ColumnEdit = this.repositoryItemDateEdit1;
            this.colExpirationDate2.DisplayFormat.FormatString = "d";
            this.colExpirationDate2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colExpirationDate2.FieldName = "ExpirationDate";
            this.colExpirationDate2.Name = "colExpirationDate2";
            // 
            // colOptionType
            // 
            resources.ApplyResources(this.colOptionType, "colOptionType");
            this.colOptionType.ColumnEdit = this.repositoryItemOptionType1;
            this.colOptionType.FieldName = "OptionType";
            this.colOptionType.Name = "colOptionType";
            // 
            // repositoryItemOptionType1
            // 
            resources.ApplyResources(this.repositoryItemOptionType1, "repositoryItemOptionType1");
            this.repositoryItemOptionType1.Name = "repositoryItemOptionType1";
            // 
            // colProfitPercentage
            // 
            resources.ApplyResources(this.colProfitPercentage, "colProfitPercentage");
            this.colProfitPercentage.DisplayFormat.FormatString = "P";
            this.colProfitPercentage.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colProfitPercentage.FieldName = "ProfitPercentage";
            this.colProfitPercentage.Name = "colProfitPercentage";
            // 
            // colStrike1
            // 
            resources.ApplyResources(this.colStrike1, "colStrike1");
            this.colStrike1.DisplayFormat.FormatString = "G29";
            this.colStrike1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colStrike1.FieldName = "Strike";
            this.colStrike1.Name = "colStrike1";
            // 
            // colUnderlyingSymbol1
            // 
            resources.ApplyResources(this.colUnderlyingSymbol1, "colUnderlyingSymbol1");
            this.colUnderlyingSymbol1.FieldName = "UnderlyingSymbol";
            this.colUnderlyingSymbol1.Name = "colUnderlyingSymbol1";
            // 
            // colCurrency
            // 
            resources.ApplyResources(this.colCurrency, "colCurrency");
            this.colCurrency.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colCurrency.FieldName = "Currency";
            this.colCurrency.Name = "colCurrency";
            // 
            // repositoryItemCurrencyEditor1
            // 
            resources.ApplyResources(this.repositoryItemCurrencyEditor1, "repositoryItemCurrencyEditor1");
            this.repositoryItemCurrencyEditor1.Name = "repositoryItemCurrencyEditor1";
            this.repositoryItemCurrencyEditor1.UseLongNames = false;
            this.repositoryItemCurrencyEditor1.UseSmallImagesOny = false;
            // 
            // colShares
            // 
            resources.ApplyResources(this.colShares, "colShares");
            this.colShares.ColumnEdit = this.repositoryItemPriceTextEdit3;
            this.colShares.DisplayFormat.FormatString = "G29";
            this.colShares.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colShares.FieldName = "Shares";
            this.colShares.Name = "colShares";
            // 
            // repositoryItemPriceTextEdit3
            // 
            resources.ApplyResources(this.repositoryItemPriceTextEdit3, "repositoryItemPriceTextEdit3");
            this.repositoryItemPriceTextEdit3.Digits = 0;
            this.repositoryItemPriceTextEdit3.Name = "repositoryItemPriceTextEdit3";
            // 
            // colOpenShares
            // 
            resources.ApplyResources(this.colOpenShares, "colOpenShares");
            this.colOpenShares.ColumnEdit = this.repositoryItemPriceTextEdit3;
            this.colOpenShares.DisplayFormat.FormatString = "G29";
            this.colOpenShares.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colOpenShares.FieldName = "OpenShares";
            this.colOpenShares.Name = "colOpenShares";
            // 
            // gridViewPriceHistory
            // 
            this.gridViewPriceHistory.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colDate,
            this.colOpen,
            this.colClose,
            this.colHigh,
            this.colLow,
            this.colVolume,
            this.colBSize});
            this.gridViewPriceHistory.GridControl = this.gridControlInstruments;
            this.gridViewPriceHistory.Name = "gridViewPriceHistory";
            this.gridViewPriceHistory.OptionsView.ShowGroupPanel = false;
            resources.ApplyResources(this.gridViewPriceHistory, "gridViewPriceHistory");
            // 
            // colDate
            // 
            resources.ApplyResources(this.colDate, "colDate");
            this.colDate.DisplayFormat.FormatString = "G";
            this.colDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDate.FieldName = "Date";
            this.colDate.Name = "colDate";
            this.colDate.OptionsColumn.ReadOnly = true;
            // 
            // colOpen
            // 
            resources.ApplyResources(this.colOpen, "colOpen");
            this.colOpen.FieldName = "Open";
            this.colOpen.Name = "colOpen";
            this.colOpen.OptionsColumn.ReadOnly = true;
            // 
            // colClose
            // 
            resources.ApplyResources(this.colClose, "colClose");
            this.colClose.FieldName = "Close";
            this.colClose.Name = "colClose";
            this.colClose.OptionsColumn.ReadOnly = true;
            // 
            // colHigh
            // 
            resources.ApplyResources(this.colHigh, "colHigh");
            this.colHigh.FieldName = "High";
            this.colHigh.Name = "colHigh";
            this.colHigh.OptionsColumn.ReadOnly = true;
            // 
            // colLow
            // 
            resources.ApplyResources(this.colLow, "colLow");
            this.colLow.FieldName = "Low";
            this.colLow.Name = "colLow";
            this.colLow.OptionsColumn.ReadOnly = true;
            // 
            // colVolume
            // 
            resources.ApplyResources(this.colVolume, "colVolume");
            this.colVolume.FieldName = "Volume";
            this.colVolume.Name = "colVolume";
            this.colVolume.OptionsColumn.ReadOnly = true;
            // 
            // colBSize
            // 
            resources.ApplyResources(this.colBSize, "colBSize");
            this.colBSize.ColumnEdit = this.repositoryEditorBarSize1;
            this.colBSize.FieldName = "BSize";
            this.colBSize.Name = "colBSize";
            // 
            // repositoryEditorBarSize1
            // 
            resources.ApplyResources(this.repositoryEditorBarSize1, "repositoryEditorBarSize1");
            this.repositoryEditorBarSize1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryEditorBarSize1.Buttons"))))});
            this.repositoryEditorBarSize1.Name = "repositoryEditorBarSize1";
            // 
            // gridViewTrades
            // 
            this.gridViewTrades.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colDate1,
            this.colShares1,
            this.colPrice,
            this.colISOCurrencySymbol1,
            this.colExchangeRateToBase,
            this.colTradeDirection,
            this.colAccountID,
            this.colTicker2,
            this.colType2,
            this.colOptType1,
            this.colStrike2,
            this.colExpirationDate1});
            this.gridViewTrades.GridControl = this.gridControlInstruments;
            this.gridViewTrades.Name = "gridViewTrades";
            this.gridViewTrades.OptionsBehavior.Editable = false;
            this.gridViewTrades.OptionsBehavior.ReadOnly = true;
            this.gridViewTrades.OptionsFilter.AllowFilterEditor = false;
            this.gridViewTrades.OptionsSelection.MultiSelect = true;
            this.gridViewTrades.OptionsView.ShowGroupPanel = false;
            resources.ApplyResources(this.gridViewTrades, "gridViewTrades");
            // 
            // colDate1
            // 
            this.colDate1.ColumnEdit = this.repositoryItemDateEdit1;
            this.colDate1.DisplayFormat.FormatString = "G";
            this.colDate1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDate1.FieldName = "Date";
            this.colDate1.Name = "colDate1";
            resources.ApplyResources(this.colDate1, "colDate1");
            // 
            // colShares1
            // 
            resources.ApplyResources(this.colShares1, "colShares1");
            this.colShares1.ColumnEdit = this.repositoryItemPriceTextEdit3;
            this.colShares1.DisplayFormat.FormatString = "G29";
            this.colShares1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colShares1.FieldName = "Shares";
            this.colShares1.Name = "colShares1";
            // 
            // colPrice
            // 
            resources.ApplyResources(this.colPrice, "colPrice");
            this.colPrice.ColumnEdit = this.repositoryItemPriceTextEdit2;
            this.colPrice.FieldName = "Price";
            this.colPrice.Name = "colPrice";
            // 
            // repositoryItemPriceTextEdit2
            // 
            resources.ApplyResources(this.repositoryItemPriceTextEdit2, "repositoryItemPriceTextEdit2");
            this.repositoryItemPriceTextEdit2.FormatSettings = null;
            this.repositoryItemPriceTextEdit2.Name = "repositoryItemPriceTextEdit2";
            // 
            // colISOCurrencySymbol1
            // 
            resources.ApplyResources(this.colISOCurrencySymbol1, "colISOCurrencySymbol1");
            this.colISOCurrencySymbol1.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colISOCurrencySymbol1.FieldName = "ISOCurrencySymbol";
            this.colISOCurrencySymbol1.Name = "colISOCurrencySymbol1";
            // 
            // colExchangeRateToBase
            // 
            resources.ApplyResources(this.colExchangeRateToBase, "colExchangeRateToBase");
            this.colExchangeRateToBase.DisplayFormat.FormatString = "G29";
            this.colExchangeRateToBase.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colExchangeRateToBase.FieldName = "ExchangeRateToBase";
            this.colExchangeRateToBase.Name = "colExchangeRateToBase";
            // 
            // colTradeDirection
            // 
            resources.ApplyResources(this.colTradeDirection, "colTradeDirection");
            this.colTradeDirection.ColumnEdit = this.repositoryItemTradeDirection1;
            this.colTradeDirection.FieldName = "TradeDirection";
            this.colTradeDirection.Name = "colTradeDirection";
            // 
            // repositoryItemTradeDirection1
            // 
            resources.ApplyResources(this.repositoryItemTradeDirection1, "repositoryItemTradeDirection1");
            this.repositoryItemTradeDirection1.Name = "repositoryItemTradeDirection1";
            // 
            // colAccountID
            // 
            resources.ApplyResources(this.colAccountID, "colAccountID");
            this.colAccountID.ColumnEdit = this.repositoryItemGridLookUpEdit1;
            this.colAccountID.FieldName = "AccountID";
            this.colAccountID.Name = "colAccountID";
            // 
            // repositoryItemGridLookUpEdit1
            // 
            resources.ApplyResources(this.repositoryItemGridLookUpEdit1, "repositoryItemGridLookUpEdit1");
            this.repositoryItemGridLookUpEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemGridLookUpEdit1.Buttons"))))});
            this.repositoryItemGridLookUpEdit1.DataSource = this.accountViewBindingSource;
            this.repositoryItemGridLookUpEdit1.DisplayMember = "Name";
            this.repositoryItemGridLookUpEdit1.Name = "repositoryItemGridLookUpEdit1";
            this.repositoryItemGridLookUpEdit1.PopupView = this.repositoryItemGridLookUpEdit1View;
            this.repositoryItemGridLookUpEdit1.ValueMember = "ID";
            // 
            // accountViewBindingSource
            // 
            this.accountViewBindingSource.DataSource = typeof(PriraTor.View.AccountView);
            // 
            // repositoryItemGridLookUpEdit1View
            // 
            this.repositoryItemGridLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.repositoryItemGridLookUpEdit1View.Name = "repositoryItemGridLookUpEdit1View";
            this.repositoryItemGridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.repositoryItemGridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            // 
            // colTicker2
            // 
            resources.ApplyResources(this.colTicker2, "colTicker2");
            this.colTicker2.FieldName = "Ticker";
            this.colTicker2.Name = "colTicker2";
            // 
            // colType2
            // 
            resources.ApplyResources(this.colType2, "colType2");
            this.colType2.ColumnEdit = this.repositoryItemAssetCategory1;
            this.colType2.FieldName = "Type";
            this.colType2.Name = "colType2";
            // 
            // colOptType1
            // 
            resources.ApplyResources(this.colOptType1, "colOptType1");
            this.colOptType1.ColumnEdit = this.repositoryItemOptionType1;
            this.colOptType1.FieldName = "OptType";
            this.colOptType1.Name = "colOptType1";
            // 
            // colStrike2
            // 
            resources.ApplyResources(this.colStrike2, "colStrike2");
            this.colStrike2.DisplayFormat.FormatString = "G29";
            this.colStrike2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colStrike2.FieldName = "Strike";
            this.colStrike2.Name = "colStrike2";
            // 
            // colExpirationDate1
            // 
            resources.ApplyResources(this.colExpirationDate1, "colExpirationDate1");
            this.colExpirationDate1.FieldName = "ExpirationDate";
            this.colExpirationDate1.Name = "colExpirationDate1";
            // 
            // gridViewInstruments
            // 
            this.gridViewInstruments.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridViewInstruments.ColumnPanelRowHeight = 32;
            this.gridViewInstruments.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colType,
            this.colTicker,
            this.colDescription,
            this.colUnderlyingSymbol,
            this.colISOCurrencySymbol,
            this.colMultiplier,
            this.colExpirationDate,
            this.colOptType,
            this.colStrike,
            this.colPriceHistoryLastUpdated,
            this.colBenchmark,
            this.colWatchList,
            this.colPrimaryExchange,
            this.colDownloadSymbol,
            this.gridColumnTickSize,
            this.colUpdateHistory,
            this.colConId,
            this.colHasHoldings});
            this.gridViewInstruments.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridViewInstruments.GridControl = this.gridControlInstruments;
            this.gridViewInstruments.Name = "gridViewInstruments";
            this.gridViewInstruments.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridViewInstruments.OptionsBehavior.AllowIncrementalSearch = true;
            this.gridViewInstruments.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDownFocused;
            this.gridViewInstruments.OptionsCustomization.AllowFilter = false;
            this.gridViewInstruments.OptionsDetail.AllowZoomDetail = false;
            this.gridViewInstruments.OptionsFilter.AllowFilterEditor = false;
            this.gridViewInstruments.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewInstruments.OptionsSelection.MultiSelect = true;
            this.gridViewInstruments.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
            this.gridViewInstruments.OptionsView.ShowGroupPanel = false;
            this.gridViewInstruments.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this.gridViewInstruments.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gridViewInstruments_PopupMenuShowing);
            this.gridViewInstruments.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gridViewInstruments_InitNewRow);
            this.gridViewInstruments.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewInstruments_FocusedRowChanged);
            this.gridViewInstruments.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridViewInstruments_CellValueChanged);
            this.gridViewInstruments.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.gridViewInstruments_ValidateRow);
            this.gridViewInstruments.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(this.gridViewInstruments_RowUpdated);
            this.gridViewInstruments.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridViewInstruments_KeyDown);
            // 
            // colType
            // 
            this.colType.AppearanceHeader.Options.UseTextOptions = true;
            this.colType.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.colType, "colType");
            this.colType.ColumnEdit = this.repositoryItemAssetCategory1;
            this.colType.FieldName = "Type";
            this.colType.Name = "colType";
            // 
            // colTicker
            // 
            this.colTicker.AppearanceCell.Font = ((System.Drawing.Font)(resources.GetObject("colTicker.AppearanceCell.Font")));
            this.colTicker.AppearanceCell.Options.UseFont = true;
            this.colTicker.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colTicker.AppearanceHeader.Font")));
            this.colTicker.AppearanceHeader.Options.UseFont = true;
            resources.ApplyResources(this.colTicker, "colTicker");
            this.colTicker.FieldName = "Ticker";
            this.colTicker.Name = "colTicker";
            // 
            // colDescription
            // 
            this.colDescription.AppearanceCell.Font = ((System.Drawing.Font)(resources.GetObject("colDescription.AppearanceCell.Font")));
            this.colDescription.AppearanceCell.Options.UseFont = true;
            this.colDescription.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colDescription.AppearanceHeader.Font")));
            this.colDescription.AppearanceHeader.Options.UseFont = true;
            resources.ApplyResources(this.colDescription, "colDescription");
            this.colDescription.FieldName = "Description";
            this.colDescription.Name = "colDescription";
            // 
            // colUnderlyingSymbol
            // 
            this.colUnderlyingSymbol.AppearanceHeader.Options.UseTextOptions = true;
            this.colUnderlyingSymbol.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.colUnderlyingSymbol, "colUnderlyingSymbol");
            this.colUnderlyingSymbol.FieldName = "UnderlyingSymbol";
            this.colUnderlyingSymbol.Name = "colUnderlyingSymbol";
            // 
            // colISOCurrencySymbol
            // 
            this.colISOCurrencySymbol.AppearanceHeader.Options.UseTextOptions = true;
            this.colISOCurrencySymbol.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.colISOCurrencySymbol, "colISOCurrencySymbol");
            this.colISOCurrencySymbol.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colISOCurrencySymbol.FieldName = "ISOCurrencySymbol";
            this.colISOCurrencySymbol.Name = "colISOCurrencySymbol";
            // 
            // colMultiplier
            // 
            resources.ApplyResources(this.colMultiplier, "colMultiplier");
            this.colMultiplier.DisplayFormat.FormatString = "G29";
            this.colMultiplier.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colMultiplier.FieldName = "Multiplier";
            this.colMultiplier.Name = "colMultiplier";
            // 
            // colExpirationDate
            // 
            this.colExpirationDate.AppearanceHeader.Options.UseTextOptions = true;
            this.colExpirationDate.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.colExpirationDate, "colExpirationDate");
            this.colExpirationDate.FieldName = "ExpirationDate";
            this.colExpirationDate.Name = "colExpirationDate";
            // 
            // colOptType
            // 
            this.colOptType.AppearanceHeader.Options.UseTextOptions = true;
            this.colOptType.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.colOptType, "colOptType");
            this.colOptType.ColumnEdit = this.repositoryItemOptionType1;
            this.colOptType.FieldName = "OptType";
            this.colOptType.Name = "colOptType";
            // 
            // colStrike
            // 
            resources.ApplyResources(this.colStrike, "colStrike");
            this.colStrike.DisplayFormat.FormatString = "G29";
            this.colStrike.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colStrike.FieldName = "Strike";
            this.colStrike.Name = "colStrike";
            // 
            // colPriceHistoryLastUpdated
            // 
            this.colPriceHistoryLastUpdated.AppearanceHeader.Options.UseTextOptions = true;
            this.colPriceHistoryLastUpdated.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.colPriceHistoryLastUpdated, "colPriceHistoryLastUpdated");
            this.colPriceHistoryLastUpdated.FieldName = "PriceHistoryLastUpdated";
            this.colPriceHistoryLastUpdated.Name = "colPriceHistoryLastUpdated";
            // 
            // colBenchmark
            // 
            resources.ApplyResources(this.colBenchmark, "colBenchmark");
            this.colBenchmark.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colBenchmark.FieldName = "Benchmark";
            this.colBenchmark.Name = "colBenchmark";
            // 
            // repositoryItemCheckEdit1
            // 
            resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // colWatchList
            // 
            resources.ApplyResources(this.colWatchList, "colWatchList");
            this.colWatchList.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colWatchList.FieldName = "WatchList";
            this.colWatchList.Name = "colWatchList";
            // 
            // colPrimaryExchange
            // 
            resources.ApplyResources(this.colPrimaryExchange, "colPrimaryExchange");
            this.colPrimaryExchange.FieldName = "PrimaryExchange";
            this.colPrimaryExchange.Name = "colPrimaryExchange";
            // 
            // colDownloadSymbol
            // 
            resources.ApplyResources(this.colDownloadSymbol, "colDownloadSymbol");
            this.colDownloadSymbol.FieldName = "DownloadSymbol";
            this.colDownloadSymbol.Name = "colDownloadSymbol";
            // 
            // gridColumnTickSize
            // 
            resources.ApplyResources(this.gridColumnTickSize, "gridColumnTickSize");
            this.gridColumnTickSize.DisplayFormat.FormatString = "G29";
            this.gridColumnTickSize.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.gridColumnTickSize.FieldName = "TickSize";
            this.gridColumnTickSize.Name = "gridColumnTickSize";
            // 
            // colUpdateHistory
            // 
            resources.ApplyResources(this.colUpdateHistory, "colUpdateHistory");
            this.colUpdateHistory.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colUpdateHistory.FieldName = "UpdateHistory";
            this.colUpdateHistory.Name = "colUpdateHistory";
            // 
            // colConId
            // 
            resources.ApplyResources(this.colConId, "colConId");
            this.colConId.FieldName = "ConId";
            this.colConId.Name = "colConId";
            // 
            // colHasHoldings
            // 
            resources.ApplyResources(this.colHasHoldings, "colHasHoldings");
            this.colHasHoldings.ColumnEdit = this.repositoryItemCheckEdit2;
            this.colHasHoldings.FieldName = "HasHoldings";
            this.colHasHoldings.Name = "colHasHoldings";
            this.colHasHoldings.OptionsColumn.AllowEdit = false;
            this.colHasHoldings.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemCheckEdit2
            // 
            resources.ApplyResources(this.repositoryItemCheckEdit2, "repositoryItemCheckEdit2");
            this.repositoryItemCheckEdit2.Name = "repositoryItemCheckEdit2";
            // 
            // repositoryItemAssetCategory3
            // 
            resources.ApplyResources(this.repositoryItemAssetCategory3, "repositoryItemAssetCategory3");
            this.repositoryItemAssetCategory3.Name = "repositoryItemAssetCategory3";
            this.repositoryItemAssetCategory3.ShowIndexAssetCategory = false;
            // 
            // stockChartXtraUserControl
            // 
            this.stockChartXtraUserControl.BarSizeToolStripVisible = true;
            this.stockChartXtraUserControl.ChartObjectPersistor = null;
            resources.ApplyResources(this.stockChartXtraUserControl, "stockChartXtraUserControl");
            this.stockChartXtraUserControl.Instrument = null;
            this.stockChartXtraUserControl.Key = null;
            this.stockChartXtraUserControl.LoadOnDemand = false;
            this.stockChartXtraUserControl.Name = "stockChartXtraUserControl";
            this.stockChartXtraUserControl.TemplatesToolStripVisible = true;
            // 
            // imageListInstrumentType
            // 
            this.imageListInstrumentType.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListInstrumentType.ImageStream")));
            this.imageListInstrumentType.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListInstrumentType.Images.SetKeyName(0, "sphere_black.png");
            this.imageListInstrumentType.Images.SetKeyName(1, "sphere_blue.png");
            this.imageListInstrumentType.Images.SetKeyName(2, "sphere_dark_green.png");
            this.imageListInstrumentType.Images.SetKeyName(3, "sphere_green.png");
            this.imageListInstrumentType.Images.SetKeyName(4, "sphere_orange.png");
            this.imageListInstrumentType.Images.SetKeyName(5, "sphere_red.png");
            this.imageListInstrumentType.Images.SetKeyName(6, "sphere_white.png");
            this.imageListInstrumentType.Images.SetKeyName(7, "sphere_yellow.png");
            // 
            // priceHistoryBindingSource
            // 
            this.priceHistoryBindingSource.DataSource = typeof(PriraTor.Database.Extensibility.Model.IDbPriceHistory);
            // 
            // imageCollectionCallOrPut
            // 
            this.imageCollectionCallOrPut.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionCallOrPut.ImageStream")));
            this.imageCollectionCallOrPut.Images.SetKeyName(0, "nav_up_green.png");
            this.imageCollectionCallOrPut.Images.SetKeyName(1, "nav_down_red.png");
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItemUpdatePriceHistory,
            this.barButtonItemHistory,
            this.barButtonItemDeletePriceHistory,
            this.barSubItemUpdatePriceHistory,
            this.barButtonItem2Years,
            this.barButtonItem3Years,
            this.barButtonItem4Years,
            this.barButtonItem5Years,
            this.barCheckItemBenchmark,
            this.barCheckItemWatchlist,
            this.barButtonItemRebuildPositions,
            this.barButtonItemUpdatePHistory,
            this.barButtonItemAddNewTrade,
            this.barButtonItemDelete,
            this.barButtonItemUpdatePriceHistoryIntraday,
            this.barButtonItemCleanUpPriceHistory});
            this.barManager1.MaxItemId = 23;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager1;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager1;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager1;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager1;
            // 
            // barButtonItemUpdatePriceHistory
            // 
            resources.ApplyResources(this.barButtonItemUpdatePriceHistory, "barButtonItemUpdatePriceHistory");
            this.barButtonItemUpdatePriceHistory.Id = 0;
            this.barButtonItemUpdatePriceHistory.Name = "barButtonItemUpdatePriceHistory";
            this.barButtonItemUpdatePriceHistory.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemUpdatePriceHistory_ItemClick);
            // 
            // barButtonItemHistory
            // 
            resources.ApplyResources(this.barButtonItemHistory, "barButtonItemHistory");
            this.barButtonItemHistory.Id = 1;
            this.barButtonItemHistory.Name = "barButtonItemHistory";
            // 
            // barButtonItemDeletePriceHistory
            // 
            resources.ApplyResources(this.barButtonItemDeletePriceHistory, "barButtonItemDeletePriceHistory");
            this.barButtonItemDeletePriceHistory.Id = 4;
            this.barButtonItemDeletePriceHistory.Name = "barButtonItemDeletePriceHistory";
            this.barButtonItemDeletePriceHistory.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeletePriceHistory_ItemClick);
            // 
            // barSubItemUpdatePriceHistory
            // 
            this.barSubItemUpdatePriceHistory.Id = 14;
            this.barSubItemUpdatePriceHistory.Name = "barSubItemUpdatePriceHistory";
            // 
            // barButtonItem2Years
            // 
            this.barButtonItem2Years.Id = 15;
            this.barButtonItem2Years.Name = "barButtonItem2Years";
            // 
            // barButtonItem3Years
            // 
            this.barButtonItem3Years.Id = 16;
            this.barButtonItem3Years.Name = "barButtonItem3Years";
            // 
            // barButtonItem4Years
            // 
            this.barButtonItem4Years.Id = 17;
            this.barButtonItem4Years.Name = "barButtonItem4Years";
            // 
            // barButtonItem5Years
            // 
            this.barButtonItem5Years.Id = 18;
            this.barButtonItem5Years.Name = "barButtonItem5Years";
            // 
            // barCheckItemBenchmark
            // 
            resources.ApplyResources(this.barCheckItemBenchmark, "barCheckItemBenchmark");
            this.barCheckItemBenchmark.Id = 10;
            this.barCheckItemBenchmark.Name = "barCheckItemBenchmark";
            // 
            // barCheckItemWatchlist
            // 
            resources.ApplyResources(this.barCheckItemWatchlist, "barCheckItemWatchlist");
            this.barCheckItemWatchlist.Id = 11;
            this.barCheckItemWatchlist.Name = "barCheckItemWatchlist";
            // 
            // barButtonItemRebuildPositions
            // 
            resources.ApplyResources(this.barButtonItemRebuildPositions, "barButtonItemRebuildPositions");
            this.barButtonItemRebuildPositions.Id = 12;
            this.barButtonItemRebuildPositions.Name = "barButtonItemRebuildPositions";
            this.barButtonItemRebuildPositions.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemRebuildPositions_ItemClick);
            // 
            // barButtonItemUpdatePHistory
            // 
            resources.ApplyResources(this.barButtonItemUpdatePHistory, "barButtonItemUpdatePHistory");
            this.barButtonItemUpdatePHistory.Id = 13;
            this.barButtonItemUpdatePHistory.Name = "barButtonItemUpdatePHistory";
            this.barButtonItemUpdatePHistory.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemUpdatePHistory_ItemClick);
            // 
            // barButtonItemAddNewTrade
            // 
            resources.ApplyResources(this.barButtonItemAddNewTrade, "barButtonItemAddNewTrade");
            this.barButtonItemAddNewTrade.Id = 19;
            this.barButtonItemAddNewTrade.Name = "barButtonItemAddNewTrade";
            this.barButtonItemAddNewTrade.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAddNewTrade_ItemClick);
            // 
            // barButtonItemDelete
            // 
            resources.ApplyResources(this.barButtonItemDelete, "barButtonItemDelete");
            this.barButtonItemDelete.Id = 20;
            this.barButtonItemDelete.Name = "barButtonItemDelete";
            this.barButtonItemDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDelete_ItemClick);
            // 
            // barButtonItemUpdatePriceHistoryIntraday
            // 
            resources.ApplyResources(this.barButtonItemUpdatePriceHistoryIntraday, "barButtonItemUpdatePriceHistoryIntraday");
            this.barButtonItemUpdatePriceHistoryIntraday.Id = 21;
            this.barButtonItemUpdatePriceHistoryIntraday.Name = "barButtonItemUpdatePriceHistoryIntraday";
            this.barButtonItemUpdatePriceHistoryIntraday.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.barButtonItemUpdatePriceHistoryIntraday.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemUpdatePriceHistoryIntraday_ItemClick);
            // 
            // barButtonItemCleanUpPriceHistory
            // 
            resources.ApplyResources(this.barButtonItemCleanUpPriceHistory, "barButtonItemCleanUpPriceHistory");
            this.barButtonItemCleanUpPriceHistory.Id = 22;
            this.barButtonItemCleanUpPriceHistory.Name = "barButtonItemCleanUpPriceHistory";
            this.barButtonItemCleanUpPriceHistory.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemCleanUpPriceHistoryItemClick);
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemAddNewTrade, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDelete, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemUpdatePHistory, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemUpdatePriceHistoryIntraday),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDeletePriceHistory),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemCleanUpPriceHistory),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemRebuildPositions, true)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            this.popupMenu1.Popup += new System.EventHandler(this.popupMenu1_Popup);
            // 
            // gridColumn1
            // 
            resources.ApplyResources(this.gridColumn1, "gridColumn1");
            this.gridColumn1.FieldName = "TypeInt";
            this.gridColumn1.Name = "gridColumn1";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolTipController
            // 
            this.toolTipController.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("toolTipController.Appearance.Font")));
            this.toolTipController.Appearance.Options.UseFont = true;
            // 
            // popupMenu2
            // 
            this.popupMenu2.Manager = this.barManager1;
            this.popupMenu2.Name = "popupMenu2";
            // 
            // InstrumentListDockContent
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("InstrumentListDockContent.Appearance.BackColor")));
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("InstrumentListDockContent.Appearance.Font")));
            this.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("InstrumentListDockContent.Appearance.ForeColor")));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "InstrumentListDockContent";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.InstrumentListDockContent_HelpRequested);
            this.Controls.SetChildIndex(this.barDockControlTop, 0);
            this.Controls.SetChildIndex(this.barDockControlBottom, 0);
            this.Controls.SetChildIndex(this.barDockControlRight, 0);
            this.Controls.SetChildIndex(this.barDockControlLeft, 0);
            this.Controls.SetChildIndex(this.splitContainerControl1, 0);
            this.Controls.SetChildIndex(this.progressPanel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlInstruments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewPositions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLongOrShort1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewPriceHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryEditorBarSize1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewTrades)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTradeDirection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.accountViewBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit1View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewInstruments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.priceHistoryBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionCallOrPut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Loads and saves the chart drawings of one instrument, keeping at most one stored chart
        /// object per bar size.
        /// </summary>
        class ChartObjectPersistor : IChartObjectPersistor
        {
            /// <summary>
            /// ID of the charted instrument. New chart objects are created under it, and CreateNew
            /// checks that it still exists.
            /// </summary>
            private readonly Int64 _InstrumentId;
            private readonly PriraTor.Database.Extensibility.Services.IInstrumentDatabaseService _InstrumentDatabaseService;
            private readonly IChartObjectDatabaseService _ChartObjectDatabaseService;
            private readonly IPositionDatabaseService _PositionDatabaseService;
            /// <summary>
            /// Cache holding one chart object per bar size. The chart reads and fills it through
            /// ChartObjects and CreateNew, and SaveAll writes it back.
            /// </summary>
            private readonly Dictionary<BarSize, PriraTor.Database.Extensibility.Model.IChartObject> _Data = new Dictionary<BarSize, PriraTor.Database.Extensibility.Model.IChartObject>();

            /// <summary>
            /// Loads the instrument's stored drawings at once, so each UpdateChart call that asks
            /// for chart objects reads the database here. For example, if the load returns A and C
            /// for one bar size and B for another, A and B are kept and C is deleted.
            /// </summary>
            public ChartObjectPersistor(Int64 instrumentId, PriraTor.Database.Extensibility.Services.IInstrumentDatabaseService instrumentDatabaseService, IChartObjectDatabaseService chartObjectDatabaseService, IPositionDatabaseService positionDatabaseService)
            {
                _InstrumentId = instrumentId;
                _InstrumentDatabaseService = instrumentDatabaseService;
                _ChartObjectDatabaseService = chartObjectDatabaseService;
                _PositionDatabaseService = positionDatabaseService;
                var chartObjects = _ChartObjectDatabaseService.LoadByInstrumentID(instrumentId);
                if (chartObjects != null)
                {
                    foreach (var chartObject in chartObjects)
                    {
                        // When the store holds more than one object for the same bar size, the
                        // first one loaded is kept and every later one is deleted from the
                        // database, so later saves always touch a single record per bar size.
                        if (_Data.ContainsKey(chartObject.BarSize))
                        {
                            chartObjectDatabaseService.Delete(chartObject);
                        }
                        else
                        {
                            _Data[chartObject.BarSize] = chartObject;
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the cache itself rather than a copy, so changes made through it are what
            /// SaveAll writes.
            /// </summary>
            public Dictionary<BarSize, PriraTor.Database.Extensibility.Model.IChartObject> ChartObjects
            {
                get { return _Data; }
            }

            /// <summary>
            /// The database record is created at once, before any SaveAll, and the cached entry
            /// points to it.
            /// </summary>
            public PriraTor.Database.Extensibility.Model.IChartObject CreateNew(BarSize barSize, Byte[] content)
            {
                // A chart object is created only if the instrument still exists, because it may
                // have been deleted while the chart was open. In that case the method returns null
                // and nothing is cached.
                if (_InstrumentDatabaseService.Load(_InstrumentId) != null)
                {
                    var chartObject = _ChartObjectDatabaseService.Create(_InstrumentId, content, barSize);
                    // A new object for a bar size replaces any cached one, so SaveAll only writes
                    // the latest object.
                    _Data[barSize] = chartObject;
                    return chartObject;
                }
                return null;
            }

            /// <summary>
            /// Writes every cached object that has content back to the database. SaveChartObjects
            /// calls the chart's SaveObjects just before this, and CleanUp, focus changes and trade
            /// changes all go through SaveChartObjects.
            /// </summary>
            internal void SaveAll()
            {
                foreach (var chartObject in _Data.Values)
                {
                    // Objects with no content are skipped, so SaveAll never writes an empty
                    // drawing over stored data.
                    if (chartObject.Content != null)
                    {
                        _ChartObjectDatabaseService.Update(chartObject);
                    }
                }
            }
        }
    }
}
