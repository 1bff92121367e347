/*
 * Shows the filtered list of positions in a master grid. Each row expands into detail levels for
 * trades, orders, cash transactions, portfolios, legs and two chart views, and the list is kept in
 * step with application events. UpdateDatasource builds a BindingList of position views on a
 * background task from the base class's filters and binds it to positionBindingSource; trade,
 * filter, instrument and cash-category changes lead to a rebuild, while other position change
 * events patch matching rows in place on the UI thread. The tag, notes and trading plan popups
 * write edits into the bound row objects and then raise change events themselves inside the
 * _InInternalRefresh scope, so UpdateDatasource ignores that echo. The constructor needs
 * InitializeComponent to run before any designer field is used and subscribes to update events
 * that CleanUp removes, while SaveState and InitState exchange grid layouts and popup sizes under
 * shared keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.CustomEditor;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.StrategyRecognition;
using PriraTor.View;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.Configuration;
using PriraTor.Common.License;
using PriraTor.DockPanels;
using PriraTor.ServiceModel;
using PriraTor.Utils;
using PriraTor.DomainControls;
using TagExt = PriraTor.Framework.ModelExtension.TagExt;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Builds on FilterBarBaseDockContent, which supplies the inherited services (_SettingsService,
    /// _UpdateService, _AccountDatabaseService, _TradeDatabaseService), the filter state read by
    /// UpdateDatasource (VirtualAccount, FilterPositions, FilterDateEnd),
    /// barCheckItemOpenPositionMode, progressPanel1 and the StartProgress/EndProgress pair.
    /// </summary>
    internal class PositionListDockContent : FilterBarBaseDockContent
    {
        #region Keys

        /// <summary>
        /// Keys for the tag and trading plan popup sizes in the state dictionary. SaveState writes
        /// and InitState reads through these constants, so both sides use the same strings; the
        /// three grid layout keys are literals in both methods and must be edited in pairs.
        /// </summary>
        private const string TagSelectorWidth = "TagSelectorWidth";
        private const string TagSelectorHeight = "TagSelectorHeight";
        private const string TradingPlanSelectorWidth = "TradingPlanSelectorWidth";
        private const string TradingPlanSelectorHeight = "TradingPlanSelectorHeight";

        #endregion

        #region Private Fields 

        /// <summary>
        /// Preset handling with the positions view as the main preset of type Positions and the
        /// four mapped detail views; it is created after every view's state file is initialized.
        /// </summary>
        private readonly PresetGridController _GridExtension;
        /// <summary>
        /// Assigned once in the constructor; InstrumentsChanged asks it whether a cell edit is
        /// pending, and CleanUp asks it to replace the order grid handlers.
        /// </summary>
        private PositionGridController _PositionViewExtension;
        /// <summary>
        /// Applies profit formatting to the positions, trades and legs views using the settings
        /// service; CleanUp detaches its handlers so the views stop calling into it after the panel
        /// closes.
        /// </summary>
        private readonly ProfitGridFormatter _GridViewPriceColorizer;
        private readonly IPositionCalculationService _PositionCalculationService;
        private readonly IPositionAssignmentService _PositionAssignmentService;
        private readonly IStrategyAssigner _StrategyAssigner;
        private readonly IViewFactory _ViewFactory;
        private readonly ITagDatabaseService _TagDatabaseService;
        /// <summary>
        /// Flag for change events this panel raises itself. While a scope created with true is
        /// open, Current is true and any UpdateDatasource call that runs inside that scope, such as
        /// the one TradesChanged leads to, returns at once instead of rebuilding the list under the
        /// open editor.
        /// </summary>
        private readonly Scope<bool> _InInternalRefresh = new Scope<bool>();
        private readonly IMaeMfeCalculator _MaeMfeCalculator;
        private readonly IPositionDatabaseService _PositionDatabaseService;
        private readonly IOrderDatabaseService _OrderDatabaseService;
        private readonly IInstrumentDatabaseService _InstrumentDatabaseService;
        private readonly IDatabaseCalculationService _DatabaseCalculationService;
        private readonly ILicenseService _LicenseService;
        /// <summary>
        /// Designer container that owns the binding sources, bar manager and popup menu created
        /// with it; Dispose disposes it before calling the base.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Data source of positionDetailsDataGrid. The designer binds it to the IPositionView type
        /// so the columns resolve before any data exists; UpdateDatasource later swaps in the real
        /// BindingList, or null when loading fails.
        /// </summary>
        protected System.Windows.Forms.BindingSource positionBindingSource;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButtonOrders;
        private GridControl positionDetailsDataGrid;
        private GridView gridViewPositions;
        private GridView gridViewTrades;
        private GridView gridViewOrder;
        private GridColumn colTicker2;
        private GridColumn colTradeDirection1;
        private GridColumn colShares1;
        private GridColumn colPrice2;
        private GridColumn colPriceInBase1;
        private GridColumn colAmount1;
        private GridColumn colAmountInBase1;
        private GridColumn colCommission2;
        private GridColumn colCommissionInBase2;
        private GridColumn colExchange1;
        private GridColumn colDate2;
        private GridColumn colMultiplier3;
        private GridColumn colType2;
        private GridColumn colExpirationDate2;
        private GridColumn colStrike2;
        private GridColumn colTransactionID2;
        private GridColumn colUnderlyingSymbol2;
        private RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private RepositoryItemTextEdit repositoryItemTextEdit1;
        private System.Windows.Forms.BindingSource productPriceBindingSource;
        private GridView gridViewCashTransactions;
        private GridColumn colTicker1;
        private GridColumn colProfit;
        private GridColumn colUnderlyingSymbol;
        private GridColumn colType;
        private GridColumn colOptionType;
        private GridColumn colLongOrShort;
        private GridColumn colEntryDate;
        private GridColumn colExitDate;
        private GridColumn colCommission;
        private GridColumn colAveragePrice;
        private GridColumn colAverageClosePrice;
        private GridColumn colNetProfit;
        private GridColumn colLastTradeDate;
        private GridColumn colExpirationDate;
        private GridColumn colProfitPercentage;
        private GridColumn colStrike;
        private RepositoryItemAssetCategory repositoryItemAssetCategory1;
        private RepositoryItemOptionType repositoryItemOptionType1;
        private RepositoryItemLongOrShort repositoryItemLongOrShort1;
        private GridColumn colIsOpen;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private GridColumn colDate3;
        private RepositoryItemDateEdit repositoryItemDateEdit1;
        private GridColumn colPrice;
        private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;
        private GridColumn colOrderType;
        private GridColumn colDate1;
        private GridColumn colValue;
        private GridColumn colType1;
        private GridColumn colDescription;
        private GridColumn colCurrency;
        private RepositoryItemCurrencyEditor repositoryItemCurrencyEditor1;
        private RepositoryItemStopTarget repositoryItemStopTarget1;
        private RepositoryItemDateEdit repositoryItemDateEditOrders;
        private RepositoryItemCalcEdit repositoryItemCalcEditOrders;
        private GridColumn colCurrency1;
        private GridColumn colOptType;
        private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit2;
        private BarManager barManager1;
        private BarDockControl barDockControl1;
        private BarDockControl barDockControl2;
        private BarDockControl barDockControl3;
        private BarDockControl barDockControl4;
        private PopupMenu popupMenu1;
        private BarButtonItem barButtonItem1;
        private BarButtonItem barButtonItem2;
        private BarSubItem barSubItem1;
        private BarButtonItem barButtonItem3;
        private GridColumn colProfitInBase;
        private GridColumn colCommissionInBase;
        private GridColumn colNetProfitInBase;
        private GridColumn colOffset;
        private GridColumn colOffsetInBase;
        private GridColumn colStop;
        private GridColumn colTarget;
        private GridColumn colRate;
        private GridColumn colISOCurrencySymbol;
        private RepositoryItemTradeDirection repositoryItemTradeDirection1;
        private BarButtonItem barButtonItemClosePosition;
        private GridColumn colCurrentRisk;
        private GridColumn colCurrentRiskPercent;
        private GridColumn colInitialRisk;
        private GridColumn colInitialRiskPercent;
        private GridColumn colRMultiple;
        private GridColumn colTagsAsString;
        /// <summary>
        /// Shared by the tag column of the trades detail view and the tag column of the positions
        /// view, which is why its Popup and CloseUp handlers accept either a PositionView or a
        /// PTradeView row.
        /// </summary>
        private RepositoryItemPopupContainerEdit repositoryItemTagEdit;
        private PopupContainerControl popupContainerControlTag;
        private TagsSelectorControl tagsSelectorControl1;
        private PopupContainerControl popupContainerControlNotes;
        private System.Windows.Forms.TextBox textBoxPopupNotes;
        private GridColumn colNotes;
        /// <summary>
        /// The notes column exists only in the trades detail view, so this editor's handlers look
        /// only for PTradeView rows.
        /// </summary>
        private RepositoryItemPopupContainerEdit repositoryItemPopupContainerEditNotes;
        private GridColumn colTagsAsString1;
        private GridColumn colShares;
        private GridColumn colOpenShares;
        private GridColumn colValueInBase;
        private RepositoryItemCashTransactionType repositoryItemCashTransactionType1;
        private GridColumn colPoints;
        private GridColumn colRiskReward;
        private GridColumn colAccountID;
        private RepositoryItemGridLookUpEdit repositoryItemGridLookUpEditAccount;
        /// <summary>
        /// Designer data source of the account lookup. UpdateAccounts replaces the lookup's
        /// DataSource with a fresh binding list and uses this field only as a presence check.
        /// </summary>
        private System.Windows.Forms.BindingSource accountViewBindingSource;
        private GridView repositoryItemGridLookUpEdit1View;
        private GridColumn colNetPLToEquity;
        private GridColumn colTradingPlan;
        /// <summary>
        /// Used only by the TradingPlan column of the positions view; its CloseUp raises
        /// PositionsChanged inside the internal refresh scope.
        /// </summary>
        private RepositoryItemPopupContainerEdit repositoryItemPopupContainerEditTradingPlan;
        private PopupContainerControl popupContainerControlTradingPlan;
        private GridColumn colSpreadType;
        private GridColumn colCommissionPerProfit;
        private LegacyOptionTypeEditor repositoryItemOptionType2;
        private RepositoryItemQuantityTextEdit repositoryItemQuantityTextEdit1;
        private GridView gridViewPortfolios;
        private GridColumn colName;
        private GridColumn colPercentage;
        private GridColumn colConversionRate;
        private GridView gridViewLegs;
        private GridColumn colTicker;
        private GridColumn colQuantity;
        private GridColumn colCurrency2;
        private GridColumn colAmount;
        private GridColumn colAmountInBase;
        private GridColumn colProfit1;
        private GridColumn colProfitInBase1;
        private GridColumn colNetProfit1;
        private GridColumn colNetProfitInBase1;
        private GridColumn colCommission1;
        private GridColumn colCommissionInBase1;
        private GridColumn colPositionDirection;
        private GridColumn colOptionType1;
        private GridColumn colStrike1;
        private GridColumn colAssetCategory;
        private GridColumn colAverageOpenPrice;
        private GridColumn colAverageClosePrice1;
        private GridColumn colEntryDate1;
        private GridColumn colExitDate1;
        /// <summary>
        /// Detail level for the PnLChart relation: a single banded column bound to Data with
        /// 300-pixel rows and no headers, bands or indicator, so each expanded position shows one
        /// chart cell.
        /// </summary>
        private BandedGridView bandedGridView1;
        private GridBand gridBand1;
        private BandedGridColumn colDataPnLChart;
        /// <summary>
        /// Render template for the P&amp;L chart cells; it is added to the panel's Controls and
        /// wrapped by SalesChart in the constructor, as chartControl2 is wrapped by
        /// PayoffChartWrapper.
        /// </summary>
        private ChartControl chartControl1;
        private ChartControl chartControl2;
        private BandedGridView bandedGridView2;
        private GridBand gridBand2;
        private BandedGridColumn colDataPayoff;
        private GridColumn colDescription1;
        private GridColumn colMAE;
        private GridColumn colMFE;
        private RepositoryItemTextEdit repositoryItemTextEdit2;
        /// <summary>
        /// Hosted in popupContainerControlTradingPlan; it is refreshed and pointed at the focused
        /// position each time that popup opens.
        /// </summary>
        private TradingPlanSelectorControl tradingPlanSelectorControl1;

        #endregion

        #region Constructor

        /// <summary>
        /// Receives every service the panel or its helpers need. The eight passed to the base are
        /// reached afterwards through inherited fields, and the rest are either stored in fields
        /// here or handed straight to the grid controllers and the market grid binder.
        /// </summary>
        public PositionListDockContent(
            IPositionCalculationService positionCalculationService,
            IPositionAssignmentService positionAssignmentService,
            IStrategyAssigner strategyAssigner,
            IEquityDatabaseService equityDatabaseService,
            ICashTransactionDatabaseService cashTransactionDatabaseService,
            ITradeDatabaseService tradeDatabaseService,
            IViewFactory viewFactory,
            ITagDatabaseService tagDatabaseService,
            IPositionDatabaseService positionDatabaseService,
            IMaeMfeCalculator maeMfeCalculator,
            IAccountDatabaseService accountDatabaseService,
            IOrderDatabaseService orderDatabaseService,
            IInstrumentDatabaseService instrumentDatabaseService,
            IFilterDatabaseService filterDatabaseService,
            IPresetDatabaseService presetDatabaseService,
            IDatabaseCalculationService databaseCalculationService,
            ISettingsService settingsService,
            ILicenseService licenseService,
            ISplitEventDatabaseService splitEventDatabaseService,
            IUpdateService updateService,
            IMarketGridBinder gridColumnSelectorService) : base(equityDatabaseService, cashTransactionDatabaseService, tradeDatabaseService, accountDatabaseService, filterDatabaseService, positionDatabaseService, settingsService, updateService)
        {
            // Only services used after construction are kept; preset, split event and market grid
            // services are consumed inside the constructor.
            _PositionCalculationService = positionCalculationService;
            _PositionAssignmentService = positionAssignmentService;
            _ViewFactory = viewFactory;
            _StrategyAssigner = strategyAssigner;
            _TagDatabaseService = tagDatabaseService;
            _MaeMfeCalculator = maeMfeCalculator;
            _PositionDatabaseService = positionDatabaseService;
            _OrderDatabaseService = orderDatabaseService;
            _InstrumentDatabaseService = instrumentDatabaseService;
            _DatabaseCalculationService = databaseCalculationService;
            _LicenseService = licenseService;

            // Every statement after this one dereferences designer fields such as the grid views,
            // editors and chart controls, which stay null until InitializeComponent creates them.
            InitializeComponent();
            Text = StringResources.GetGsPositions();
            // Receives the traded markets from the look-and-feel settings together with the
            // positions, trades and order views; it runs before the state files are initialized
            // and before the grid controllers attach.
            gridColumnSelectorService.BindMarketGrids(((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).Markets.TradedMarkets, new GridView[] { gridViewPositions, gridViewTrades, gridViewOrder });
            // Preset types for the detail views. The same dictionary feeds the state file loop and
            // the preset controller, so a view added here gets both; the positions view is left
            // out because it is the main preset view and is handled on its own.
            var viewMapping = new Dictionary<PresetType, GridView>
            {
                {PresetType.Trades, gridViewTrades},
                {PresetType.Orders, gridViewOrder},
                {PresetType.CashTransactions, gridViewCashTransactions},
                {PresetType.Portfolios, gridViewPortfolios}
            };
            // Each view gets its state file before the grid controllers attach, so they work on
            // initialized layouts.
            GridConfigurator.InitializeStateFile(gridViewPositions);
            foreach(var view in viewMapping.Values)
            {
                GridConfigurator.InitializeStateFile(view);
            }

            // This controller owns the order grid handlers; CleanUp calls it to replace them when
            // the panel is torn down.
            _PositionViewExtension = new PositionGridController(gridViewPositions, gridViewOrder, repositoryItemDateEditOrders, popupMenu1, _StrategyAssigner, _PositionAssignmentService, _PositionCalculationService, maeMfeCalculator, positionDatabaseService, orderDatabaseService, _AccountDatabaseService, splitEventDatabaseService, _UpdateService);
            // Legs share the profit formatting with positions and trades; the order, cash
            // transaction and portfolio views are not passed in.
            _GridViewPriceColorizer = new ProfitGridFormatter(new []
                                                                 {
                                                                    gridViewPositions,
                                                                    gridViewTrades,
                                                                    gridViewLegs
                                                                 },
                                                                 _SettingsService);
            // Presets are keyed by type; the positions grid is the main preset and the mapped
            // views are its detail views.
            _GridExtension = new PresetGridController(presetDatabaseService, gridViewPositions, popupMenu1, PresetType.Positions, viewMapping);
            // Price editors start with null format settings in the designer and get the
            // look-and-feel settings here and on every settings change.
            repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            repositoryItemPriceTextEdit2.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            // SettingsChangedOnUI and AccountsChangedOnUI handlers touch editors directly,
            // PositionsChanged marshals its row updates through AppState.InvokeOnUi, and
            // TradesChanged and InstrumentsChanged go straight to UpdateDatasource.
            _UpdateService.TradesChanged += UpdateService_TradesChanged;
            _UpdateService.PositionsChanged += UpdateService_PositionsChanged;
            _UpdateService.SettingsChangedOnUI += UpdateService_SettingsChanged;
            _UpdateService.AccountsChangedOnUI += UpdateService_AccountsChanged;
            _UpdateService.InstrumentsChanged += UpdateService_InstrumentsChanged;
            // Focus changes broadcast the current position so other panels can follow the
            // selection.
            gridViewPositions.FocusedRowChanged += _Positions_FocusedRowChanged;
            // Makes the base class's open-position toggle visible on this panel; UpdateDatasource
            // reads its Checked state and passes it to the view factory.
            this.barCheckItemOpenPositionMode.Visibility = BarItemVisibility.Always;
            chartControl1.CrosshairEnabled = DefaultBoolean.True;
            chartControl1.CacheToMemory = true;
            // Both chart controls act as render templates for the detail cells and are set up
            // before the editors wrap them.
            chartControl1.PaletteBaseColorNumber = 0;
            // The column belongs to bandedGridView1, so the new editor lands in
            // positionDetailsDataGrid's repository; a repeated call is harmless because an
            // existing ColumnEdit makes it return early.
            CreatePnLChartEdit(colDataPnLChart, chartControl1);
            chartControl2.CrosshairEnabled = DefaultBoolean.True;
            chartControl2.CacheToMemory = true;
            chartControl2.PaletteBaseColorNumber = 0;
            CreatePayoffChartEdit(colDataPayoff, chartControl2);
        }

        #endregion

        /// <summary>
        /// The cast fails if the binding source holds anything other than the position list, such
        /// as the designer's type placeholder.
        /// </summary>
        private BindingList<IPositionView> DataSource => (BindingList<IPositionView>) positionBindingSource.DataSource;
        #region Overrides

        /// <summary>
        /// The first load happens here rather than in the constructor, after the base has run its
        /// own shown logic; positions load on a background task, while accounts load synchronously.
        /// </summary>
        public override void UIShown()
        {
            base.UIShown();
            UpdateDatasource();
            UpdateAccounts();
        }

        /// <summary>
        /// GetRow returns the bound object for the handle. A handle that holds no PositionView,
        /// such as a group row or the handle of an empty grid, gives null and nothing is broadcast.
        /// </summary>
        private void _Positions_FocusedRowChanged(object? sender, FocusedRowChangedEventArgs e)
        {
            var row = gridViewPositions.GetRow(e.FocusedRowHandle) as PositionView;
            if (row != null)
            {
                PositionViewNotifier.RaisePositionViewChanged(row);
            }
        }

        /// <summary>
        /// Instrument changes can alter calculated columns, so the list is rebuilt when no edit is
        /// pending; when one is pending the event is dropped and the grid shows the change only
        /// after a later reload from another trigger.
        /// </summary>
        private void UpdateService_InstrumentsChanged(object? sender, InstrumentChangedEventArgs e)
        {
            // A reload while a cell editor holds an uncommitted value would discard it, so
            // instrument changes are ignored then.
            if (!_PositionViewExtension.IsCellEditPending())
                UpdateDatasource();
        }

        /// <summary>
        /// Rebuilds the lookup source so new or renamed accounts show their names in the AccountID
        /// column.
        /// </summary>
        private void UpdateService_AccountsChanged(object? sender, EventArgs e)
        {
            UpdateAccounts();
        }

        /// <summary>
        /// Applies the new format settings to both price editors the same way the constructor does,
        /// then repaints the bound values.
        /// </summary>
        private void UpdateService_SettingsChanged(object? sender, EventArgs e)
        {
            repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            repositoryItemPriceTextEdit2.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            // Rebinding with false keeps the schema and only repaints values in the new number
            // format.
            positionBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// Every handler subscribed in the constructor is removed here; a handler left attached
        /// keeps this panel alive and reacting after it is closed.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            _UpdateService.TradesChanged -= UpdateService_TradesChanged;
            _UpdateService.PositionsChanged -= UpdateService_PositionsChanged;
            _UpdateService.SettingsChangedOnUI -= UpdateService_SettingsChanged;
            _UpdateService.AccountsChangedOnUI -= UpdateService_AccountsChanged;
            _UpdateService.InstrumentsChanged -= UpdateService_InstrumentsChanged;
            gridViewPositions.FocusedRowChanged -= _Positions_FocusedRowChanged;
            _PositionViewExtension.ReplaceOrderGridHandlers();
            _GridViewPriceColorizer.DetachHandlers();
        }

        /// <summary>
        /// Two paths: a full rebuild for cash transaction category changes, and for every other
        /// reason a targeted refresh of the rows named in e.PositionIds. Example: RiskNumberChanged
        /// with IDs 7 and 9 calls UpdateRiskNumbers on the rows of positions 7 and 9 only and
        /// leaves the list itself untouched.
        /// </summary>
        private void UpdateService_PositionsChanged(object? sender, PositionsChangedEventArgs e)
        {
            // A cash transaction category change can alter many rows, so the whole list is rebuilt
            // instead of patching single positions.
            if (e.Type == PositionChangeReason.CashTransactionCategoryChanged)
            {
                UpdateDatasource();
                return;
            }
            
            // Handlers update bound objects, so work is marshalled to the UI thread; the event may
            // arrive from a background thread.
            AppState.InvokeOnUi(() =>
                                                  {
                                                      // Before the first load the DataSource is the
                                                      // designer's type placeholder, and after a failed
                                                      // load it is null; both fail the cast and the update
                                                      // is dropped.
                                                      var positions = positionBindingSource.DataSource as BindingList<IPositionView>;
                                                      if (positions is null)
                                                      {
                                                          return;
                                                      }
                                                      // Each row is tested against e.PositionIds; rows of
                                                      // positions not named in the event keep their
                                                      // current values.
                                                      foreach (var positionView in positions)
                                                      {
                                                          // Only rows whose position ID is in the event are
                                                          // touched; reasons not listed in the switch leave
                                                          // rows unchanged.
                                                          if (e.PositionIds.Contains(positionView.Position.ID))
                                                          {
                                                              switch (e.Type)
                                                              {
                                                                  case PositionChangeReason.CleanUp:
                                                                      positionView.UpdateMaeMfe();
                                                                      break;
                                                                  case PositionChangeReason.RiskNumberChanged:
                                                                      positionView.UpdateRiskNumbers();
                                                                      break;
                                                                  case PositionChangeReason.SpreadTypeChanged:
                                                                      positionView.UpdateSpreadType();
                                                                      break;
                                                                  case PositionChangeReason.TradingPlanChanged:
                                                                      positionView.UpdateTradingPlan();
                                                                      break;
                                                              }
                                                          }
                                                      }
                                                  });
        }

        /// <summary>
        /// Any trade change rebuilds the whole list, unless this panel's own popups raised it
        /// inside the internal refresh scope.
        /// </summary>
        private void UpdateService_TradesChanged(object? sender, EventArgs e)
        {
            UpdateDatasource();
        }

        /// <summary>
        /// F1 on the panel opens the help topic for this view.
        /// </summary>
        private void PositionListDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            AppState.ShowHelpForControl(this, "Positions view");
        }

        /// <summary>
        /// Three outcomes for the Close Position item: a click outside a row hides it; on a row, a
        /// closed position (with an ExitDate) hides it, while an open position or a non-position
        /// row shows it.
        /// </summary>
        private void gridViewPositions_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (sender is GridView gridView)
            {
                // Close Position is offered only when the click is on a row; on headers or empty
                // space it is hidden.
                if (gridView.CalcHitInfo(e.Point).InRow)
                {
                    // The focused row of the positions view is read here, not the row under
                    // e.Point.
                    var row = gridViewPositions.GetRow(gridViewPositions.FocusedRowHandle) as IPositionView;
                    if (row is not null)
                    {
                        // Closed positions (with an exit date) hide Close Position; a row that is
                        // not a position view still shows it.
                        barButtonItemClosePosition.Visibility = row.ExitDate.HasValue
                                                                    ? BarItemVisibility.Never
                                                                    : BarItemVisibility.Always;
                    }
                    else
                    {
                        barButtonItemClosePosition.Visibility = BarItemVisibility.Always;
                    }
                }
                else
                {
                    barButtonItemClosePosition.Visibility = BarItemVisibility.Never;
                }
            }
            
        }

        private void barButtonItemClosePosition_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Only the first selected row is closed even when several are selected.
            int[] selectedRows = gridViewPositions.GetSelectedRows();
            // An empty selection does nothing.
            if (selectedRows.Length > 0)
            {
                // Rows that are not an IPositionView, such as group rows, give null and the click
                // does nothing.
                var position = gridViewPositions.GetRow(selectedRows[0]) as IPositionView;
                if (position is not null)
                {
                    // Multi-leg positions use the close dialog; a single leg is closed through the
                    // trade form in close mode.
                    if (position.Legs.Count > 1)
                    {
                        // The position and the services are passed into the dialog; the using
                        // block disposes it once the modal ShowDialog returns.
                        using (ClosePositionDialog closeForm = new ClosePositionDialog(position, _PositionCalculationService, _AccountDatabaseService, _InstrumentDatabaseService, _TradeDatabaseService, _PositionAssignmentService, _ViewFactory, _UpdateService))
                        {
                            closeForm.ShowDialog();
                        }    
                    }
                    else
                    {
                        // CreateForm builds the form; Setup with Close mode and the position must
                        // come before ShowDialog so the form opens already configured for closing.
                        using (AddNewTradeForm form = AppState.CreateForm<AddNewTradeForm>())
                        {
                            form.Setup(AddNewTradeForm.FormMode.Close, position);
                            form.ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the tag popup closes; it compares the selector's tags with the focused row and
        /// writes back and raises TradesChanged only when they differ.
        /// </summary>
        private void repositoryItemTagEdit_CloseUp(object sender, CloseUpEventArgs e)
        {
            // The focused view is whichever grid level holds focus, so the edited row may be a
            // position or a trade.
            var focusedGrid = positionDetailsDataGrid.FocusedView as GridView;
            if (focusedGrid is not null)
            {
                // The concrete PositionView type is required here, whereas the close action
                // accepts any IPositionView.
                var row = focusedGrid.GetFocusedRow() as PositionView;

                if (row is not null)
                {
                    // Tags are compared in order; the same tags in a new order count as a change
                    // and are saved.
                    if (row.TagsAsArray.SequenceEqual(tagsSelectorControl1.GetSelectedTags()) == false)
                    {
                        // The selection is read again for the assignment. Example: row tags a,b
                        // and selection b,a are not sequence-equal, so the row gets b,a.
                        row.TagsAsArray = tagsSelectorControl1.GetSelectedTags();
                        // The scope makes UpdateDatasource ignore the TradesChanged event raised
                        // here, so the edited row stays in place and only this grid is refreshed.
                        using (_InInternalRefresh.CreateNewScope(true))
                        {
                            _UpdateService.RaiseTradesChanged();                            
                        }

                        // The scope suppressed the reload, so the focused view is refreshed here
                        // to redraw the new tag text.
                        focusedGrid.RefreshData();
                    }
                }
                else
                {
                    // Trade rows are tried only when the focused row is not a position, because
                    // the tag editor serves both the positions grid and the trades detail grid.
                    var tradeRow = focusedGrid.GetFocusedRow() as PTradeView;
                    if (tradeRow is not null)
                    {
                        if (tradeRow.TagsAsArray.SequenceEqual(tagsSelectorControl1.GetSelectedTags()) == false)
                        {
                            tradeRow.TagsAsArray = tagsSelectorControl1.GetSelectedTags();
                            using (_InInternalRefresh.CreateNewScope(true))
                            {
                                _UpdateService.RaiseTradesChanged();                               
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the selector each time the popup opens. If the focused row is neither a position
        /// nor a trade, SetSelectedTags is not called and the selector keeps the selection from its
        /// previous use.
        /// </summary>
        private void repositoryItemTagEdit_Popup(object sender, EventArgs e)
        {
            var focusedGrid = positionDetailsDataGrid.FocusedView as GridView;
            if (focusedGrid is not null)
            {
                // Tag choices are reloaded from the database every time the popup opens, so new
                // tags show without a panel reload.
                tagsSelectorControl1.SetAllTags(_TagDatabaseService
                                                                .GetAll()
                                                                .Select(p => p.Name)
                                                                .ToArray());
                var row = focusedGrid.GetFocusedRow() as PositionView;
                if (row is not null)
                {
                    tagsSelectorControl1.SetSelectedTags(row.TagsAsArray);
                }
                else
                {
                    var tradeRow = focusedGrid.GetFocusedRow() as PTradeView;
                    if (tradeRow is not null)
                    {
                        tagsSelectorControl1.SetSelectedTags(tradeRow.TagsAsArray);
                    }
                }
            }
        }

        /// <summary>
        /// Only position rows get a plan selection; for any other row the selector is left as it
        /// was at its last use.
        /// </summary>
        private void repositoryItemPopupContainerEditTradingPlan_Popup(object sender, EventArgs e)
        {
            var focusedGrid = positionDetailsDataGrid.FocusedView as GridView;
            if (focusedGrid is not null)
            {
                var row = focusedGrid.GetFocusedRow() as PositionView;
                if (row is not null)
                {
                    // The plan list is reloaded before selecting, so the selection matches current
                    // plans.
                    tradingPlanSelectorControl1.UpdateControlWithTradingPlans();
                    tradingPlanSelectorControl1.SelectTradingPlanOf(row.Position);
                }
            }
        }

        /// <summary>
        /// Raised on every close of the popup, whether or not the plan changed; the focused row is
        /// not inspected here.
        /// </summary>
        private void repositoryItemPopupContainerEditTradingPlan_CloseUp(object sender, CloseUpEventArgs e)
        {
            // The scope suppresses the full reload this event would trigger; the trading plan cell
            // is refreshed through the position view instead.
            using (_InInternalRefresh.CreateNewScope(true))
            {
                _UpdateService.RaisePositionsChanged();
            }
        }

        /// <summary>
        /// A position row, or no focused row, leaves notes untouched.
        /// </summary>
        private void repositoryItemPopupContainerEditNotes_CloseUp(object sender, CloseUpEventArgs e)
        {
            var focusedGrid = positionDetailsDataGrid.FocusedView as GridView;
            if (focusedGrid is not null)
            {
                var row = focusedGrid.GetFocusedRow() as PTradeView;

                // Notes are written only when the text differs, so closing the popup without
                // editing raises no change event.
                if (row is not null && row.Notes != textBoxPopupNotes.Text)
                {
                    {
                        row.Notes = textBoxPopupNotes.Text;
                        using (_InInternalRefresh.CreateNewScope(true))
                        {
                            _UpdateService.RaiseTradesChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the focused row is not a trade, the text box keeps its previous content; CloseUp then
        /// finds no trade row either, so that text is not written anywhere.
        /// </summary>
        private void repositoryItemPopupContainerEditNotes_Popup(object sender, EventArgs e)
        {
            var focusedGrid = positionDetailsDataGrid.FocusedView as GridView;
            if (focusedGrid is not null)
            {
                var row = focusedGrid.GetFocusedRow() as PTradeView;
                if (row is not null)
                {
                    textBoxPopupNotes.Text = row.Notes;
                }
            }
        }

        /// <summary>
        /// Evaluated each time the menu opens, so a switch of the license to read-only mode takes
        /// effect on the next right click without reloading the panel.
        /// </summary>
        private void popupMenu1_Popup(object sender, EventArgs e)
        {
            // In read-only license mode the item stays visible but disabled.
            barButtonItemClosePosition.Enabled = !_LicenseService.ReadOnlyMode;
        }

        #endregion
        #region Layout

        /// <summary>
        /// Keys must match those read in InitState; the order grid is stored under the QQGridLayout
        /// key.
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            // Base state is written first; an entry added here replaces any base entry with the
            // same key, since the indexer overwrites.
            base.SaveState(statesOnly);
            statesOnly["PositionsGridLayout"] = LayoutSerializer.SerializeLayout(gridViewPositions);
            statesOnly["TradesGridLayout"] = LayoutSerializer.SerializeLayout(gridViewTrades);
            // Cash transaction, portfolio, leg and chart views are not saved here.
            statesOnly["QQGridLayout"] = LayoutSerializer.SerializeLayout(gridViewOrder);
            // Example: a tag popup 350 wide and 200 high is stored as "350" and "200".
            statesOnly[TagSelectorWidth] = popupContainerControlTag.Width.ToString();
            statesOnly[TagSelectorHeight] = popupContainerControlTag.Height.ToString();
            statesOnly[TradingPlanSelectorWidth] = popupContainerControlTradingPlan.Width.ToString();
            statesOnly[TradingPlanSelectorHeight] = popupContainerControlTradingPlan.Height.ToString();
        }

        /// <summary>
        /// Each value is applied through SafeInvokeStateValue; a missing key leaves the designer
        /// default.
        /// </summary>
        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            // Base state first, then the three grid layouts, then the popup sizes.
            base.InitState(statesOnly);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "PositionsGridLayout", str => LayoutSerializer.RestoreLayout(gridViewPositions, str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "TradesGridLayout", str => LayoutSerializer.RestoreLayout(gridViewTrades, str), false);
            // The order view layout comes back from QQGridLayout, the key SaveState writes it
            // under.
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "QQGridLayout", str => LayoutSerializer.RestoreLayout(gridViewOrder, str), false);

            // Popup sizes are stored as plain integer text, such as "350", and parsed back with
            // int.Parse.
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, TagSelectorWidth, str => popupContainerControlTag.Width = int.Parse(str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, TagSelectorHeight, str => popupContainerControlTag.Height = int.Parse(str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, TradingPlanSelectorWidth, str => popupContainerControlTradingPlan.Width = int.Parse(str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, TradingPlanSelectorHeight, str => popupContainerControlTradingPlan.Height = int.Parse(str), false);
        }

        #endregion
        #region Data and Charts

        /// <summary>
        /// Rebuilds the entire position list. Progress starts before the load and ends after it;
        /// the UI thread stays free during the await, so the grid shows its old rows until the new
        /// list is assigned.
        /// </summary>
        private async void UpdateDatasource()
        {
            // The guard skips reloads while an edit in this panel is raising its own change event,
            // so a tag or note save does not rebuild the list under the open editor.
            if (positionBindingSource != null && !_InInternalRefresh.Current)
            {
                BindingList<IPositionView> list = null;
                StartProgress(string.Empty);
                // Filter state is read on the UI thread before the background task starts; the
                // task must not touch controls.
                var virtualAccount = VirtualAccount;
                var openPositionsMode = barCheckItemOpenPositionMode.Checked;
                // Because this method is async void, callers cannot await it and exceptions after
                // the await are not caught here; only failures inside the task are reported.
                await Task.Factory.StartNew(() =>
                                            {
                                                try
                                                {
                                                    // The calculation scope stays open only while the
                                                    // view list is built and is disposed even if
                                                    // building throws, before the catch runs.
                                                    using (_DatabaseCalculationService.StartCalculation())
                                                    {
                                                        // A null virtual account is passed as -1.
                                                        list = _ViewFactory.CreatePositionViewBindingList(FilterPositions(false), FilterDateEnd,
                                                                                                          openPositionsMode,
                                                                                                          virtualAccount?.ID ?? -1);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    UiFeedbackHost.ShowExceptionReport(ex);
                                                }
                                            });

                // If the load threw, list is still null and the grid is bound to null, so the
                // panel shows no rows rather than stale ones.
                positionBindingSource.DataSource = list;

                // Reached after success and failure alike, because the task catches its own
                // exceptions, so the progress indicator closes in both cases.
                EndProgress();
            }
        }

        /// <summary>
        /// Accounts for the lookup column exclude virtual accounts; the bound source is replaced
        /// each time accounts change.
        /// </summary>
        private void UpdateAccounts()
        {
            if (accountViewBindingSource != null)
            {
                // Runs on the UI thread from UIShown and AccountsChangedOnUI; each call builds a
                // new binding list from the database.
                repositoryItemGridLookUpEditAccount.DataSource = _ViewFactory.CreateAccountViewBindingList(_AccountDatabaseService.GetAllNonVirtual());
            }
        }

        protected override void OnFiltersChanged()
        {
            // The base runs first so its filter state is current before the reload reads it.
            base.OnFiltersChanged();
            UpdateDatasource();
        }

        /// <summary>
        /// The P&amp;L detail view shows one chart per row through a control editor; if an editor
        /// is already set, nothing is changed.
        /// </summary>
        private static void CreatePnLChartEdit(GridColumn column, ChartControl chartControl)
        {
            if (column.ColumnEdit is not null)
            {
                return;
            }

            // A single SalesChart instance wraps chartControl1 and is hosted in the chart cell of
            // every row in the view.
            var repositoryItemAnyControl = new RepositoryItemAnyControl();
            repositoryItemAnyControl.Control = new SalesChart(chartControl);
            // The editor must be in the grid's repository before it is assigned to the column.
            column.View.GridControl.RepositoryItems.Add(repositoryItemAnyControl);
            // BorderStyle is set on the owning view, not on the column, so the whole chart detail
            // view loses its border.
            column.View.BorderStyle = BorderStyles.NoBorder;
            // A chart cell holds no sortable or filterable value, so sort, group and filter are
            // turned off.
            column.OptionsFilter.AllowFilter = false;
            column.OptionsColumn.AllowGroup = DefaultBoolean.False;
            column.OptionsColumn.AllowSort = DefaultBoolean.False;
            // ColumnEdit is assigned near the end, and a second call sees it set and returns
            // early.
            column.ColumnEdit = repositoryItemAnyControl;
            repositoryItemAnyControl.AutoHeight = true;
        }

        /// <summary>
        /// Same setup as the P&amp;L chart, wrapping the payoff chart control instead.
        /// </summary>
        private static void CreatePayoffChartEdit(GridColumn column, ChartControl chartControl)
        {
            if (column.ColumnEdit is not null)
            {
                return;
            }

            var repositoryItemAnyControl = new RepositoryItemAnyControl();
            // Same steps as the P&L editor except for the wrapper type; changes to the shared
            // steps must be made in both methods.
            repositoryItemAnyControl.Control = new PayoffChartWrapper(chartControl);
            column.View.GridControl.RepositoryItems.Add(repositoryItemAnyControl);
            column.View.BorderStyle = BorderStyles.NoBorder;
            column.OptionsFilter.AllowFilter = false;
            column.OptionsColumn.AllowGroup = DefaultBoolean.False;
            column.OptionsColumn.AllowSort = DefaultBoolean.False;
            column.ColumnEdit = repositoryItemAnyControl;
            repositoryItemAnyControl.AutoHeight = true;
        }
        #endregion

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; child controls such as the grid and
            // the charts are disposed by the base Control through its Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PositionListDockContent));
            var gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            var gridLevelNode2 = new DevExpress.XtraGrid.GridLevelNode();
            var gridLevelNode3 = new DevExpress.XtraGrid.GridLevelNode();
            var gridLevelNode4 = new DevExpress.XtraGrid.GridLevelNode();
            var gridLevelNode5 = new DevExpress.XtraGrid.GridLevelNode();
            var gridLevelNode6 = new DevExpress.XtraGrid.GridLevelNode();
            var gridLevelNode7 = new DevExpress.XtraGrid.GridLevelNode();
            gridViewTrades = new DevExpress.XtraGrid.Views.Grid.GridView();
            colTicker2 = new DevExpress.XtraGrid.Columns.GridColumn();
            colTradeDirection1 = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemTradeDirection1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemTradeDirection();
            colShares1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colPrice2 = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemPriceTextEdit1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit();
            colPriceInBase1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colAmount1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colAmountInBase1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colCommission2 = new DevExpress.XtraGrid.Columns.GridColumn();
            colCommissionInBase2 = new DevExpress.XtraGrid.Columns.GridColumn();
            colExchange1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colRate = new DevExpress.XtraGrid.Columns.GridColumn();
            colDate2 = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            colMultiplier3 = new DevExpress.XtraGrid.Columns.GridColumn();
            colType2 = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemAssetCategory1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
            colExpirationDate2 = new DevExpress.XtraGrid.Columns.GridColumn();
            colStrike2 = new DevExpress.XtraGrid.Columns.GridColumn();
            colTransactionID2 = new DevExpress.XtraGrid.Columns.GridColumn();
            colUnderlyingSymbol2 = new DevExpress.XtraGrid.Columns.GridColumn();
            colOptType = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemOptionType1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType();
            colISOCurrencySymbol = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemCurrencyEditor1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
            colTagsAsString = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemTagEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            popupContainerControlTag = new DevExpress.XtraEditors.PopupContainerControl();
            tagsSelectorControl1 = new TagsSelectorControl();
            colNotes = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemPopupContainerEditNotes = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            popupContainerControlNotes = new DevExpress.XtraEditors.PopupContainerControl();
            textBoxPopupNotes = new System.Windows.Forms.TextBox();
            positionDetailsDataGrid = new DevExpress.XtraGrid.GridControl();
            positionBindingSource = new System.Windows.Forms.BindingSource(components);
            gridViewOrder = new DevExpress.XtraGrid.Views.Grid.GridView();
            colDate3 = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemDateEditOrders = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            colOrderType = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemStopTarget1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemStopTarget();
            colPrice = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemCalcEditOrders = new DevExpress.XtraEditors.Repository.RepositoryItemCalcEdit();
            gridViewCashTransactions = new DevExpress.XtraGrid.Views.Grid.GridView();
            colDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colValue = new DevExpress.XtraGrid.Columns.GridColumn();
            colType1 = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemCashTransactionType1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCashTransactionType();
            colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            colCurrency = new DevExpress.XtraGrid.Columns.GridColumn();
            colValueInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            colConversionRate = new DevExpress.XtraGrid.Columns.GridColumn();
            gridViewPortfolios = new DevExpress.XtraGrid.Views.Grid.GridView();
            colName = new DevExpress.XtraGrid.Columns.GridColumn();
            colPercentage = new DevExpress.XtraGrid.Columns.GridColumn();
            gridViewLegs = new DevExpress.XtraGrid.Views.Grid.GridView();
            colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
            colPositionDirection = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemLongOrShort1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemLongOrShort();
            colOptionType1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colStrike1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colQuantity = new DevExpress.XtraGrid.Columns.GridColumn();
            colCurrency2 = new DevExpress.XtraGrid.Columns.GridColumn();
            colAssetCategory = new DevExpress.XtraGrid.Columns.GridColumn();
            colAmount = new DevExpress.XtraGrid.Columns.GridColumn();
            colAmountInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            colProfit1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colProfitInBase1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colNetProfit1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colNetProfitInBase1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colCommission1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colCommissionInBase1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colAverageOpenPrice = new DevExpress.XtraGrid.Columns.GridColumn();
            colAverageClosePrice1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colEntryDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colExitDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
            bandedGridView1 = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
            gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            colDataPnLChart = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            bandedGridView2 = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
            gridBand2 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            colDataPayoff = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            gridViewPositions = new DevExpress.XtraGrid.Views.Grid.GridView();
            colTicker1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colEntryDate = new DevExpress.XtraGrid.Columns.GridColumn();
            colExitDate = new DevExpress.XtraGrid.Columns.GridColumn();
            colProfit = new DevExpress.XtraGrid.Columns.GridColumn();
            colProfitInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            colUnderlyingSymbol = new DevExpress.XtraGrid.Columns.GridColumn();
            colType = new DevExpress.XtraGrid.Columns.GridColumn();
            colLongOrShort = new DevExpress.XtraGrid.Columns.GridColumn();
            colCommission = new DevExpress.XtraGrid.Columns.GridColumn();
            colCommissionInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            colAveragePrice = new DevExpress.XtraGrid.Columns.GridColumn();
            colAverageClosePrice = new DevExpress.XtraGrid.Columns.GridColumn();
            colNetProfit = new DevExpress.XtraGrid.Columns.GridColumn();
            colNetProfitInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            colProfitPercentage = new DevExpress.XtraGrid.Columns.GridColumn();
            colExpirationDate = new DevExpress.XtraGrid.Columns.GridColumn();
            colIsOpen = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            colOptionType = new DevExpress.XtraGrid.Columns.GridColumn();
            colStrike = new DevExpress.XtraGrid.Columns.GridColumn();
            colCurrency1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colOffset = new DevExpress.XtraGrid.Columns.GridColumn();
            colOffsetInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            colStop = new DevExpress.XtraGrid.Columns.GridColumn();
            colTarget = new DevExpress.XtraGrid.Columns.GridColumn();
            colCurrentRisk = new DevExpress.XtraGrid.Columns.GridColumn();
            colCurrentRiskPercent = new DevExpress.XtraGrid.Columns.GridColumn();
            colInitialRisk = new DevExpress.XtraGrid.Columns.GridColumn();
            colInitialRiskPercent = new DevExpress.XtraGrid.Columns.GridColumn();
            colRMultiple = new DevExpress.XtraGrid.Columns.GridColumn();
            colTagsAsString1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colLastTradeDate = new DevExpress.XtraGrid.Columns.GridColumn();
            colShares = new DevExpress.XtraGrid.Columns.GridColumn();
            colOpenShares = new DevExpress.XtraGrid.Columns.GridColumn();
            colPoints = new DevExpress.XtraGrid.Columns.GridColumn();
            colRiskReward = new DevExpress.XtraGrid.Columns.GridColumn();
            colAccountID = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemGridLookUpEditAccount = new DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit();
            accountViewBindingSource = new System.Windows.Forms.BindingSource(components);
            repositoryItemGridLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
            colNetPLToEquity = new DevExpress.XtraGrid.Columns.GridColumn();
            colTradingPlan = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemPopupContainerEditTradingPlan = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            popupContainerControlTradingPlan = new DevExpress.XtraEditors.PopupContainerControl();
            tradingPlanSelectorControl1 = new TradingPlanSelectorControl();
            colSpreadType = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            colCommissionPerProfit = new DevExpress.XtraGrid.Columns.GridColumn();
            colDescription1 = new DevExpress.XtraGrid.Columns.GridColumn();
            colMAE = new DevExpress.XtraGrid.Columns.GridColumn();
            colMFE = new DevExpress.XtraGrid.Columns.GridColumn();
            repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            repositoryItemPriceTextEdit2 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit();
            repositoryItemOptionType2 = new LegacyOptionTypeEditor();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripButtonOrders = new System.Windows.Forms.ToolStripButton();
            productPriceBindingSource = new System.Windows.Forms.BindingSource(components);
            barManager1 = new DevExpress.XtraBars.BarManager(components);
            barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            barButtonItemClosePosition = new DevExpress.XtraBars.BarButtonItem();
            popupMenu1 = new DevExpress.XtraBars.PopupMenu(components);
            chartControl1 = new DevExpress.XtraCharts.ChartControl();
            chartControl2 = new DevExpress.XtraCharts.ChartControl();
            ((System.ComponentModel.ISupportInitialize)(gridViewTrades)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTradeDirection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPriceTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemAssetCategory1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemOptionType1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCurrencyEditor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTagEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(popupContainerControlTag)).BeginInit();
            popupContainerControlTag.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPopupContainerEditNotes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(popupContainerControlNotes)).BeginInit();
            popupContainerControlNotes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(positionDetailsDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(positionBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEditOrders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEditOrders.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemStopTarget1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCalcEditOrders)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewCashTransactions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCashTransactionType1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewPortfolios)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewLegs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemLongOrShort1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(bandedGridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(bandedGridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewPositions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemGridLookUpEditAccount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(accountViewBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemGridLookUpEdit1View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPopupContainerEditTradingPlan)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(popupContainerControlTradingPlan)).BeginInit();
            popupContainerControlTradingPlan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTextEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPictureEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPriceTextEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemOptionType2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(productPriceBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chartControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chartControl2)).BeginInit();
            SuspendLayout();
            // 
            // progressPanel1
            // 
            progressPanel1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.BackColor")));
            progressPanel1.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.ForeColor")));
            progressPanel1.Appearance.Options.UseBackColor = true;
            progressPanel1.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(progressPanel1, "progressPanel1");
            // 
            // gridViewTrades
            // 
            gridViewTrades.Appearance.HeaderPanel.Options.UseTextOptions = true;
            gridViewTrades.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            gridViewTrades.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(gridViewTrades, "gridViewTrades");
            gridViewTrades.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colTicker2, colTradeDirection1, colShares1, colPrice2, colPriceInBase1, colAmount1, colAmountInBase1, colCommission2, colCommissionInBase2, colExchange1, colRate, colDate2, colMultiplier3, colType2, colExpirationDate2, colStrike2, colTransactionID2, colUnderlyingSymbol2, colOptType, colISOCurrencySymbol, colTagsAsString, colNotes });
            gridViewTrades.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            gridViewTrades.GridControl = positionDetailsDataGrid;
            gridViewTrades.Name = "gridViewTrades";
            gridViewTrades.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            gridViewTrades.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            gridViewTrades.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
            gridViewTrades.OptionsCustomization.AllowFilter = false;
            gridViewTrades.OptionsFilter.AllowFilterEditor = false;
            gridViewTrades.OptionsLayout.StoreAllOptions = true;
            gridViewTrades.OptionsLayout.StoreAppearance = true;
            gridViewTrades.OptionsMenu.ShowGroupSummaryEditorItem = true;
            gridViewTrades.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridViewTrades.OptionsView.ShowGroupPanel = false;
            gridViewTrades.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            // 
            // colTicker2
            // 
            resources.ApplyResources(colTicker2, "colTicker2");
            colTicker2.FieldName = "Ticker";
            colTicker2.Name = "colTicker2";
            colTicker2.OptionsColumn.AllowEdit = false;
            // 
            // colTradeDirection1
            // 
            resources.ApplyResources(colTradeDirection1, "colTradeDirection1");
            colTradeDirection1.ColumnEdit = repositoryItemTradeDirection1;
            colTradeDirection1.FieldName = "TradeDirection";
            colTradeDirection1.Name = "colTradeDirection1";
            colTradeDirection1.OptionsColumn.AllowEdit = false;
            colTradeDirection1.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemTradeDirection1
            // 
            resources.ApplyResources(repositoryItemTradeDirection1, "repositoryItemTradeDirection1");
            repositoryItemTradeDirection1.Name = "repositoryItemTradeDirection1";
            // 
            // colShares1
            // 
            resources.ApplyResources(colShares1, "colShares1");
            colShares1.DisplayFormat.FormatString = "G29";
            colShares1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            colShares1.FieldName = "Shares";
            colShares1.Name = "colShares1";
            colShares1.OptionsColumn.AllowEdit = false;
            // 
            // colPrice2
            // 
            resources.ApplyResources(colPrice2, "colPrice2");
            colPrice2.ColumnEdit = repositoryItemPriceTextEdit1;
            colPrice2.FieldName = "Price";
            colPrice2.Name = "colPrice2";
            colPrice2.OptionsColumn.AllowEdit = false;
            // 
            // repositoryItemPriceTextEdit1
            // 
            resources.ApplyResources(repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
            repositoryItemPriceTextEdit1.FormatSettings = null;
            repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
            // 
            // colPriceInBase1
            // 
            resources.ApplyResources(colPriceInBase1, "colPriceInBase1");
            colPriceInBase1.ColumnEdit = repositoryItemPriceTextEdit1;
            colPriceInBase1.FieldName = "PriceInBase";
            colPriceInBase1.Name = "colPriceInBase1";
            colPriceInBase1.OptionsColumn.AllowEdit = false;
            colPriceInBase1.OptionsColumn.ReadOnly = true;
            // 
            // colAmount1
            // 
            resources.ApplyResources(colAmount1, "colAmount1");
            colAmount1.ColumnEdit = repositoryItemPriceTextEdit1;
            colAmount1.FieldName = "Amount";
            colAmount1.Name = "colAmount1";
            colAmount1.OptionsColumn.AllowEdit = false;
            colAmount1.OptionsColumn.ReadOnly = true;
            // 
            // colAmountInBase1
            // 
            resources.ApplyResources(colAmountInBase1, "colAmountInBase1");
            colAmountInBase1.ColumnEdit = repositoryItemPriceTextEdit1;
            colAmountInBase1.FieldName = "AmountInBase";
            colAmountInBase1.Name = "colAmountInBase1";
            colAmountInBase1.OptionsColumn.AllowEdit = false;
            colAmountInBase1.OptionsColumn.ReadOnly = true;
            // 
            // colCommission2
            // 
            resources.ApplyResources(colCommission2, "colCommission2");
            colCommission2.ColumnEdit = repositoryItemPriceTextEdit1;
            colCommission2.FieldName = "Commission";
            colCommission2.Name = "colCommission2";
            colCommission2.OptionsColumn.AllowEdit = false;
            // 
            // colCommissionInBase2
            // 
            resources.ApplyResources(colCommissionInBase2, "colCommissionInBase2");
            colCommissionInBase2.ColumnEdit = repositoryItemPriceTextEdit1;
            colCommissionInBase2.FieldName = "CommissionInBase";
            colCommissionInBase2.Name = "colCommissionInBase2";
            colCommissionInBase2.OptionsColumn.AllowEdit = false;
            colCommissionInBase2.OptionsColumn.ReadOnly = true;
            // 
            // colExchange1
            // 
            resources.ApplyResources(colExchange1, "colExchange1");
            colExchange1.FieldName = "Exchange";
            colExchange1.Name = "colExchange1";
            colExchange1.OptionsColumn.AllowEdit = false;
            // 
            // colRate
            // 
            resources.ApplyResources(colRate, "colRate");
            colRate.ColumnEdit = repositoryItemPriceTextEdit1;
            colRate.DisplayFormat.FormatString = "G29";
            colRate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            colRate.FieldName = "Rate";
            colRate.Name = "colRate";
            colRate.OptionsColumn.AllowEdit = false;
            // 
            // colDate2
            // 
            resources.ApplyResources(colDate2, "colDate2");
            colDate2.ColumnEdit = repositoryItemDateEdit1;
            colDate2.DisplayFormat.FormatString = "g";
            colDate2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colDate2.FieldName = "Date";
            colDate2.Name = "colDate2";
            colDate2.OptionsColumn.AllowEdit = false;
            // 
            // repositoryItemDateEdit1
            // 
            resources.ApplyResources(repositoryItemDateEdit1, "repositoryItemDateEdit1");
            repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.Buttons")))) });
            repositoryItemDateEdit1.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            repositoryItemDateEdit1.DisplayFormat.FormatString = "g";
            repositoryItemDateEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            repositoryItemDateEdit1.EditFormat.FormatString = "g";
            repositoryItemDateEdit1.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            repositoryItemDateEdit1.Mask.EditMask = resources.GetString("repositoryItemDateEdit1.Mask.EditMask");
            repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // colMultiplier3
            // 
            resources.ApplyResources(colMultiplier3, "colMultiplier3");
            colMultiplier3.FieldName = "Multiplier";
            colMultiplier3.Name = "colMultiplier3";
            colMultiplier3.OptionsColumn.AllowEdit = false;
            // 
            // colType2
            // 
            resources.ApplyResources(colType2, "colType2");
            colType2.ColumnEdit = repositoryItemAssetCategory1;
            colType2.FieldName = "Type";
            colType2.Name = "colType2";
            colType2.OptionsColumn.AllowEdit = false;
            // 
            // repositoryItemAssetCategory1
            // 
            resources.ApplyResources(repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
            repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
            repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
            // 
            // colExpirationDate2
            // 
            resources.ApplyResources(colExpirationDate2, "colExpirationDate2");
            colExpirationDate2.ColumnEdit = repositoryItemDateEdit1;
            colExpirationDate2.DisplayFormat.FormatString = "d";
            colExpirationDate2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colExpirationDate2.FieldName = "ExpirationDate";
            colExpirationDate2.Name = "colExpirationDate2";
            colExpirationDate2.OptionsColumn.AllowEdit = false;
            // 
            // colStrike2
            // 
            resources.ApplyResources(colStrike2, "colStrike2");
            colStrike2.DisplayFormat.FormatString = "G29";
            colStrike2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            colStrike2.FieldName = "Strike";
            colStrike2.Name = "colStrike2";
            colStrike2.OptionsColumn.AllowEdit = false;
            // 
            // colTransactionID2
            // 
            resources.ApplyResources(colTransactionID2, "colTransactionID2");
            colTransactionID2.FieldName = "TransactionID";
            colTransactionID2.Name = "colTransactionID2";
            colTransactionID2.OptionsColumn.AllowEdit = false;
            // 
            // colUnderlyingSymbol2
            // 
            resources.ApplyResources(colUnderlyingSymbol2, "colUnderlyingSymbol2");
            colUnderlyingSymbol2.FieldName = "UnderlyingSymbol";
            colUnderlyingSymbol2.Name = "colUnderlyingSymbol2";
            colUnderlyingSymbol2.OptionsColumn.AllowEdit = false;
            // 
            // colOptType
            // 
            resources.ApplyResources(colOptType, "colOptType");
            colOptType.ColumnEdit = repositoryItemOptionType1;
            colOptType.FieldName = "OptType";
            colOptType.Name = "colOptType";
            colOptType.OptionsColumn.AllowEdit = false;
            // 
            // repositoryItemOptionType1
            // 
            resources.ApplyResources(repositoryItemOptionType1, "repositoryItemOptionType1");
            repositoryItemOptionType1.Name = "repositoryItemOptionType1";
            // 
            // colISOCurrencySymbol
            // 
            resources.ApplyResources(colISOCurrencySymbol, "colISOCurrencySymbol");
            colISOCurrencySymbol.ColumnEdit = repositoryItemCurrencyEditor1;
            colISOCurrencySymbol.FieldName = "ISOCurrencySymbol";
            colISOCurrencySymbol.Name = "colISOCurrencySymbol";
            colISOCurrencySymbol.OptionsColumn.AllowEdit = false;
            // 
            // repositoryItemCurrencyEditor1
            // 
            resources.ApplyResources(repositoryItemCurrencyEditor1, "repositoryItemCurrencyEditor1");
            repositoryItemCurrencyEditor1.Name = "repositoryItemCurrencyEditor1";
            repositoryItemCurrencyEditor1.UseLongNames = false;
            repositoryItemCurrencyEditor1.UseSmallImagesOny = false;
            // 
            // colTagsAsString
            // 
            resources.ApplyResources(colTagsAsString, "colTagsAsString");
            colTagsAsString.ColumnEdit = repositoryItemTagEdit;
            colTagsAsString.FieldName = "TagsAsString";
            colTagsAsString.Name = "colTagsAsString";
            colTagsAsString.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            // 
            // repositoryItemTagEdit
            // 
            resources.ApplyResources(repositoryItemTagEdit, "repositoryItemTagEdit");
            repositoryItemTagEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemTagEdit.Buttons")))) });
            repositoryItemTagEdit.Name = "repositoryItemTagEdit";
            repositoryItemTagEdit.PopupControl = popupContainerControlTag;
            repositoryItemTagEdit.CloseUp += repositoryItemTagEdit_CloseUp;
            repositoryItemTagEdit.Popup += repositoryItemTagEdit_Popup;
            // 
            // popupContainerControlTag
            // 
            popupContainerControlTag.Controls.Add(tagsSelectorControl1);
            resources.ApplyResources(popupContainerControlTag, "popupContainerControlTag");
            popupContainerControlTag.Name = "popupContainerControlTag";
            // 
            // tagsSelectorControl1
            // 
            tagsSelectorControl1.AllowDrop = true;
            tagsSelectorControl1.SetAllTags(new string[0]);
            resources.ApplyResources(tagsSelectorControl1, "tagsSelectorControl1");
            tagsSelectorControl1.Name = "tagsSelectorControl1";
            tagsSelectorControl1.SetSelectedTags(new string[0]);
            // 
            // colNotes
            // 
            resources.ApplyResources(colNotes, "colNotes");
            colNotes.ColumnEdit = repositoryItemPopupContainerEditNotes;
            colNotes.FieldName = "Notes";
            colNotes.Name = "colNotes";
            colNotes.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            // 
            // repositoryItemPopupContainerEditNotes
            // 
            resources.ApplyResources(repositoryItemPopupContainerEditNotes, "repositoryItemPopupContainerEditNotes");
            repositoryItemPopupContainerEditNotes.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEditNotes.Buttons")))) });
            repositoryItemPopupContainerEditNotes.Name = "repositoryItemPopupContainerEditNotes";
            repositoryItemPopupContainerEditNotes.PopupControl = popupContainerControlNotes;
            repositoryItemPopupContainerEditNotes.CloseUp += repositoryItemPopupContainerEditNotes_CloseUp;
            repositoryItemPopupContainerEditNotes.Popup += repositoryItemPopupContainerEditNotes_Popup;
            // 
            // popupContainerControlNotes
            // 
            popupContainerControlNotes.Controls.Add(textBoxPopupNotes);
            resources.ApplyResources(popupContainerControlNotes, "popupContainerControlNotes");
            popupContainerControlNotes.Name = "popupContainerControlNotes";
            // 
            // textBoxPopupNotes
            // 
            resources.ApplyResources(textBoxPopupNotes, "textBoxPopupNotes");
            textBoxPopupNotes.Name = "textBoxPopupNotes";
            // 
            // positionDetailsDataGrid
            // 
            positionDetailsDataGrid.DataSource = positionBindingSource;
            resources.ApplyResources(positionDetailsDataGrid, "positionDetailsDataGrid");
            gridLevelNode1.LevelTemplate = gridViewTrades;
            gridLevelNode1.RelationName = "Trades";
            gridLevelNode2.LevelTemplate = gridViewOrder;
            gridLevelNode2.RelationName = "Orders";
            gridLevelNode3.LevelTemplate = gridViewCashTransactions;
            gridLevelNode3.RelationName = "CashTransactions";
            gridLevelNode4.LevelTemplate = gridViewPortfolios;
            gridLevelNode4.RelationName = "Portfolios_No";
            gridLevelNode5.LevelTemplate = gridViewLegs;
            gridLevelNode5.RelationName = "Legs";
            gridLevelNode6.LevelTemplate = bandedGridView1;
            gridLevelNode6.RelationName = "PnLChart";
            gridLevelNode7.LevelTemplate = bandedGridView2;
            gridLevelNode7.RelationName = "PayoffDiagram";
            positionDetailsDataGrid.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] { gridLevelNode1, gridLevelNode2, gridLevelNode3, gridLevelNode4, gridLevelNode5, gridLevelNode6, gridLevelNode7 });
            positionDetailsDataGrid.MainView = gridViewPositions;
            positionDetailsDataGrid.Name = "positionDetailsDataGrid";
            positionDetailsDataGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemPictureEdit1, repositoryItemTextEdit1, repositoryItemLongOrShort1, repositoryItemOptionType1, repositoryItemAssetCategory1, repositoryItemCheckEdit1, repositoryItemDateEdit1, repositoryItemPriceTextEdit1, repositoryItemCurrencyEditor1, repositoryItemStopTarget1, repositoryItemDateEditOrders, repositoryItemCalcEditOrders, repositoryItemPriceTextEdit2, repositoryItemTradeDirection1, repositoryItemTagEdit, repositoryItemPopupContainerEditNotes, repositoryItemCashTransactionType1, repositoryItemGridLookUpEditAccount, repositoryItemPopupContainerEditTradingPlan, repositoryItemOptionType2, repositoryItemTextEdit2 });
            positionDetailsDataGrid.ShowOnlyPredefinedDetails = true;
            positionDetailsDataGrid.UseEmbeddedNavigator = true;
            positionDetailsDataGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridViewOrder, gridViewCashTransactions, gridViewPortfolios, gridViewLegs, bandedGridView1, bandedGridView2, gridViewPositions, gridViewTrades });
            // 
            // positionBindingSource
            // 
            positionBindingSource.AllowNew = false;
            positionBindingSource.DataSource = typeof(PriraTor.View.IPositionView);
            // 
            // gridViewOrder
            // 
            gridViewOrder.Appearance.HeaderPanel.Options.UseTextOptions = true;
            gridViewOrder.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            gridViewOrder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(gridViewOrder, "gridViewOrder");
            gridViewOrder.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colDate3, colOrderType, colPrice });
            gridViewOrder.GridControl = positionDetailsDataGrid;
            gridViewOrder.Name = "gridViewOrder";
            gridViewOrder.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            gridViewOrder.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            gridViewOrder.OptionsCustomization.AllowFilter = false;
            gridViewOrder.OptionsFilter.AllowFilterEditor = false;
            gridViewOrder.OptionsLayout.StoreAllOptions = true;
            gridViewOrder.OptionsLayout.StoreAppearance = true;
            gridViewOrder.OptionsMenu.ShowGroupSummaryEditorItem = true;
            gridViewOrder.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridViewOrder.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
            gridViewOrder.OptionsView.ShowGroupPanel = false;
            // 
            // colDate3
            // 
            resources.ApplyResources(colDate3, "colDate3");
            colDate3.ColumnEdit = repositoryItemDateEditOrders;
            colDate3.DisplayFormat.FormatString = "g";
            colDate3.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colDate3.FieldName = "Date";
            colDate3.Name = "colDate3";
            // 
            // repositoryItemDateEditOrders
            // 
            resources.ApplyResources(repositoryItemDateEditOrders, "repositoryItemDateEditOrders");
            repositoryItemDateEditOrders.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEditOrders.Buttons")))) });
            repositoryItemDateEditOrders.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            repositoryItemDateEditOrders.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            repositoryItemDateEditOrders.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Classic;
            repositoryItemDateEditOrders.DisplayFormat.FormatString = "g";
            repositoryItemDateEditOrders.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            repositoryItemDateEditOrders.EditFormat.FormatString = "g";
            repositoryItemDateEditOrders.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            repositoryItemDateEditOrders.Mask.EditMask = resources.GetString("repositoryItemDateEditOrders.Mask.EditMask");
            repositoryItemDateEditOrders.Name = "repositoryItemDateEditOrders";
            repositoryItemDateEditOrders.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            // 
            // colOrderType
            // 
            resources.ApplyResources(colOrderType, "colOrderType");
            colOrderType.ColumnEdit = repositoryItemStopTarget1;
            colOrderType.FieldName = "OrderType";
            colOrderType.Name = "colOrderType";
            // 
            // repositoryItemStopTarget1
            // 
            resources.ApplyResources(repositoryItemStopTarget1, "repositoryItemStopTarget1");
            repositoryItemStopTarget1.Name = "repositoryItemStopTarget1";
            // 
            // colPrice
            // 
            resources.ApplyResources(colPrice, "colPrice");
            colPrice.ColumnEdit = repositoryItemCalcEditOrders;
            colPrice.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colPrice.FieldName = "Price";
            colPrice.Name = "colPrice";
            // 
            // repositoryItemCalcEditOrders
            // 
            resources.ApplyResources(repositoryItemCalcEditOrders, "repositoryItemCalcEditOrders");
            repositoryItemCalcEditOrders.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemCalcEditOrders.Buttons")))) });
            repositoryItemCalcEditOrders.Name = "repositoryItemCalcEditOrders";
            // 
            // gridViewCashTransactions
            // 
            gridViewCashTransactions.Appearance.HeaderPanel.Options.UseTextOptions = true;
            gridViewCashTransactions.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            gridViewCashTransactions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(gridViewCashTransactions, "gridViewCashTransactions");
            gridViewCashTransactions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colDate1, colValue, colType1, colDescription, colCurrency, colValueInBase, colConversionRate });
            gridViewCashTransactions.GridControl = positionDetailsDataGrid;
            gridViewCashTransactions.Name = "gridViewCashTransactions";
            gridViewCashTransactions.OptionsCustomization.AllowFilter = false;
            gridViewCashTransactions.OptionsFilter.AllowFilterEditor = false;
            gridViewCashTransactions.OptionsLayout.StoreAllOptions = true;
            gridViewCashTransactions.OptionsLayout.StoreAppearance = true;
            gridViewCashTransactions.OptionsMenu.ShowGroupSummaryEditorItem = true;
            gridViewCashTransactions.OptionsView.ShowGroupPanel = false;
            // 
            // colDate1
            // 
            resources.ApplyResources(colDate1, "colDate1");
            colDate1.ColumnEdit = repositoryItemDateEdit1;
            colDate1.FieldName = "Date";
            colDate1.Name = "colDate1";
            // 
            // colValue
            // 
            resources.ApplyResources(colValue, "colValue");
            colValue.ColumnEdit = repositoryItemPriceTextEdit1;
            colValue.FieldName = "Value";
            colValue.Name = "colValue";
            // 
            // colType1
            // 
            resources.ApplyResources(colType1, "colType1");
            colType1.ColumnEdit = repositoryItemCashTransactionType1;
            colType1.FieldName = "Type";
            colType1.Name = "colType1";
            // 
            // repositoryItemCashTransactionType1
            // 
            resources.ApplyResources(repositoryItemCashTransactionType1, "repositoryItemCashTransactionType1");
            repositoryItemCashTransactionType1.Name = "repositoryItemCashTransactionType1";
            // 
            // colDescription
            // 
            resources.ApplyResources(colDescription, "colDescription");
            colDescription.FieldName = "Description";
            colDescription.Name = "colDescription";
            // 
            // colCurrency
            // 
            resources.ApplyResources(colCurrency, "colCurrency");
            colCurrency.ColumnEdit = repositoryItemCurrencyEditor1;
            colCurrency.FieldName = "Currency";
            colCurrency.Name = "colCurrency";
            // 
            // colValueInBase
            // 
            resources.ApplyResources(colValueInBase, "colValueInBase");
            colValueInBase.ColumnEdit = repositoryItemPriceTextEdit1;
            colValueInBase.FieldName = "ValueInBase";
            colValueInBase.Name = "colValueInBase";
            // 
            // colConversionRate
            // 
            resources.ApplyResources(colConversionRate, "colConversionRate");
            colConversionRate.FieldName = "ConversionRate";
            colConversionRate.Name = "colConversionRate";
            // 
            // gridViewPortfolios
            // 
            gridViewPortfolios.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(gridViewPortfolios, "gridViewPortfolios");
            gridViewPortfolios.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colName, colPercentage });
            gridViewPortfolios.GridControl = positionDetailsDataGrid;
            gridViewPortfolios.Name = "gridViewPortfolios";
            gridViewPortfolios.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            gridViewPortfolios.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            gridViewPortfolios.OptionsBehavior.Editable = false;
            gridViewPortfolios.OptionsBehavior.ReadOnly = true;
            gridViewPortfolios.OptionsCustomization.AllowFilter = false;
            gridViewPortfolios.OptionsCustomization.AllowGroup = false;
            gridViewPortfolios.OptionsFilter.AllowFilterEditor = false;
            gridViewPortfolios.OptionsLayout.StoreAllOptions = true;
            gridViewPortfolios.OptionsLayout.StoreAppearance = true;
            gridViewPortfolios.OptionsMenu.ShowGroupSortSummaryItems = false;
            gridViewPortfolios.OptionsView.ShowGroupPanel = false;
            // 
            // colName
            // 
            resources.ApplyResources(colName, "colName");
            colName.FieldName = "Name";
            colName.Name = "colName";
            // 
            // colPercentage
            // 
            resources.ApplyResources(colPercentage, "colPercentage");
            colPercentage.DisplayFormat.FormatString = "P2";
            colPercentage.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colPercentage.FieldName = "Percentage";
            colPercentage.Name = "colPercentage";
            // 
            // gridViewLegs
            // 
            resources.ApplyResources(gridViewLegs, "gridViewLegs");
            gridViewLegs.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colTicker, colPositionDirection, colOptionType1, colStrike1, colQuantity, colCurrency2, colAssetCategory, colAmount, colAmountInBase, colProfit1, colProfitInBase1, colNetProfit1, colNetProfitInBase1, colCommission1, colCommissionInBase1, colAverageOpenPrice, colAverageClosePrice1, colEntryDate1, colExitDate1 });
            gridViewLegs.GridControl = positionDetailsDataGrid;
            gridViewLegs.Name = "gridViewLegs";
            gridViewLegs.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            gridViewLegs.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            gridViewLegs.OptionsBehavior.Editable = false;
            gridViewLegs.OptionsBehavior.ReadOnly = true;
            gridViewLegs.OptionsCustomization.AllowFilter = false;
            gridViewLegs.OptionsFilter.AllowFilterEditor = false;
            gridViewLegs.OptionsLayout.StoreAllOptions = true;
            gridViewLegs.OptionsLayout.StoreAppearance = true;
            gridViewLegs.OptionsMenu.ShowGroupSummaryEditorItem = true;
            gridViewLegs.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridViewLegs.OptionsView.ShowGroupPanel = false;
            gridViewLegs.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            // 
            // colTicker
            // 
            resources.ApplyResources(colTicker, "colTicker");
            colTicker.FieldName = "Ticker";
            colTicker.Name = "colTicker";
            // 
            // colPositionDirection
            // 
            resources.ApplyResources(colPositionDirection, "colPositionDirection");
            colPositionDirection.ColumnEdit = repositoryItemLongOrShort1;
            colPositionDirection.FieldName = "PositionDirection";
            colPositionDirection.Name = "colPositionDirection";
            // 
            // repositoryItemLongOrShort1
            // 
            resources.ApplyResources(repositoryItemLongOrShort1, "repositoryItemLongOrShort1");
            repositoryItemLongOrShort1.Name = "repositoryItemLongOrShort1";
            // 
            // colOptionType1
            // 
            resources.ApplyResources(colOptionType1, "colOptionType1");
            colOptionType1.ColumnEdit = repositoryItemOptionType1;
            colOptionType1.FieldName = "OptionType";
            colOptionType1.Name = "colOptionType1";
            // 
            // colStrike1
            // 
            colStrike1.FieldName = "Strike";
            colStrike1.Name = "colStrike1";
            resources.ApplyResources(colStrike1, "colStrike1");
            // 
            // colQuantity
            // 
            resources.ApplyResources(colQuantity, "colQuantity");
            colQuantity.DisplayFormat.FormatString = "G29";
            colQuantity.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            colQuantity.FieldName = "Quantity";
            colQuantity.Name = "colQuantity";
            // 
            // colCurrency2
            // 
            resources.ApplyResources(colCurrency2, "colCurrency2");
            colCurrency2.ColumnEdit = repositoryItemCurrencyEditor1;
            colCurrency2.FieldName = "Currency";
            colCurrency2.Name = "colCurrency2";
            // 
            // colAssetCategory
            // 
            resources.ApplyResources(colAssetCategory, "colAssetCategory");
            colAssetCategory.ColumnEdit = repositoryItemAssetCategory1;
            colAssetCategory.FieldName = "AssetCategory";
            colAssetCategory.Name = "colAssetCategory";
            // 
            // colAmount
            // 
            resources.ApplyResources(colAmount, "colAmount");
            colAmount.ColumnEdit = repositoryItemPriceTextEdit1;
            colAmount.FieldName = "Amount";
            colAmount.Name = "colAmount";
            // 
            // colAmountInBase
            // 
            resources.ApplyResources(colAmountInBase, "colAmountInBase");
            colAmountInBase.ColumnEdit = repositoryItemPriceTextEdit1;
            colAmountInBase.FieldName = "AmountInBase";
            colAmountInBase.Name = "colAmountInBase";
            // 
            // colProfit1
            // 
            resources.ApplyResources(colProfit1, "colProfit1");
            colProfit1.ColumnEdit = repositoryItemPriceTextEdit1;
            colProfit1.FieldName = "Profit";
            colProfit1.Name = "colProfit1";
            // 
            // colProfitInBase1
            // 
            resources.ApplyResources(colProfitInBase1, "colProfitInBase1");
            colProfitInBase1.ColumnEdit = repositoryItemPriceTextEdit1;
            colProfitInBase1.FieldName = "ProfitInBase";
            colProfitInBase1.Name = "colProfitInBase1";
            // 
            // colNetProfit1
            // 
            resources.ApplyResources(colNetProfit1, "colNetProfit1");
            colNetProfit1.ColumnEdit = repositoryItemPriceTextEdit1;
            colNetProfit1.FieldName = "NetProfit";
            colNetProfit1.Name = "colNetProfit1";
            // 
            // colNetProfitInBase1
            // 
            resources.ApplyResources(colNetProfitInBase1, "colNetProfitInBase1");
            colNetProfitInBase1.ColumnEdit = repositoryItemPriceTextEdit1;
            colNetProfitInBase1.FieldName = "NetProfitInBase";
            colNetProfitInBase1.Name = "colNetProfitInBase1";
            // 
            // colCommission1
            // 
            resources.ApplyResources(colCommission1, "colCommission1");
            colCommission1.ColumnEdit = repositoryItemPriceTextEdit1;
            colCommission1.FieldName = "Commission";
            colCommission1.Name = "colCommission1";
            // 
            // colCommissionInBase1
            // 
            resources.ApplyResources(colCommissionInBase1, "colCommissionInBase1");
            colCommissionInBase1.ColumnEdit = repositoryItemPriceTextEdit1;
            colCommissionInBase1.FieldName = "CommissionInBase";
            colCommissionInBase1.Name = "colCommissionInBase1";
            // 
            // colAverageOpenPrice
            // 
            resources.ApplyResources(colAverageOpenPrice, "colAverageOpenPrice");
            colAverageOpenPrice.ColumnEdit = repositoryItemPriceTextEdit1;
            colAverageOpenPrice.FieldName = "AverageOpenPrice";
            colAverageOpenPrice.Name = "colAverageOpenPrice";
            // 
            // colAverageClosePrice1
            // 
            resources.ApplyResources(colAverageClosePrice1, "colAverageClosePrice1");
            colAverageClosePrice1.ColumnEdit = repositoryItemPriceTextEdit1;
            colAverageClosePrice1.FieldName = "AverageClosePrice";
            colAverageClosePrice1.Name = "colAverageClosePrice1";
            // 
            // colEntryDate1
            // 
            resources.ApplyResources(colEntryDate1, "colEntryDate1");
            colEntryDate1.ColumnEdit = repositoryItemDateEdit1;
            colEntryDate1.DisplayFormat.FormatString = "g";
            colEntryDate1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colEntryDate1.FieldName = "EntryDate";
            colEntryDate1.Name = "colEntryDate1";
            // 
            // colExitDate1
            // 
            resources.ApplyResources(colExitDate1, "colExitDate1");
            colExitDate1.ColumnEdit = repositoryItemDateEdit1;
            colExitDate1.DisplayFormat.FormatString = "g";
            colExitDate1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colExitDate1.FieldName = "ExitDate";
            colExitDate1.Name = "colExitDate1";
            // 
            // bandedGridView1
            // 
            bandedGridView1.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] { gridBand1 });
            bandedGridView1.Columns.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn[] { colDataPnLChart });
            bandedGridView1.GridControl = positionDetailsDataGrid;
            bandedGridView1.Name = "bandedGridView1";
            bandedGridView1.OptionsBehavior.AlignGroupSummaryInGroupRow = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView1.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView1.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView1.OptionsBehavior.SmartVertScrollBar = false;
            bandedGridView1.OptionsCustomization.AllowColumnMoving = false;
            bandedGridView1.OptionsCustomization.AllowColumnResizing = false;
            bandedGridView1.OptionsCustomization.AllowFilter = false;
            bandedGridView1.OptionsCustomization.AllowGroup = false;
            bandedGridView1.OptionsCustomization.AllowQuickHideColumns = false;
            bandedGridView1.OptionsCustomization.AllowRowSizing = true;
            bandedGridView1.OptionsCustomization.AllowSort = false;
            bandedGridView1.OptionsFilter.AllowFilterEditor = false;
            bandedGridView1.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
            bandedGridView1.OptionsView.ShowBands = false;
            bandedGridView1.OptionsView.ShowColumnHeaders = false;
            bandedGridView1.OptionsView.ShowGroupExpandCollapseButtons = false;
            bandedGridView1.OptionsView.ShowGroupPanel = false;
            bandedGridView1.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView1.OptionsView.ShowIndicator = false;
            bandedGridView1.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView1.RowHeight = 300;
            resources.ApplyResources(bandedGridView1, "bandedGridView1");
            // 
            // gridBand1
            // 
            resources.ApplyResources(gridBand1, "gridBand1");
            gridBand1.Columns.Add(colDataPnLChart);
            gridBand1.VisibleIndex = 0;
            // 
            // colDataPnLChart
            // 
            colDataPnLChart.FieldName = "Data";
            colDataPnLChart.Name = "colDataPnLChart";
            colDataPnLChart.OptionsColumn.ShowCaption = false;
            colDataPnLChart.OptionsColumn.ShowInCustomizationForm = false;
            colDataPnLChart.OptionsColumn.ShowInExpressionEditor = false;
            colDataPnLChart.OptionsFilter.AllowAutoFilter = false;
            colDataPnLChart.OptionsFilter.AllowFilter = false;
            colDataPnLChart.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            resources.ApplyResources(colDataPnLChart, "colDataPnLChart");
            // 
            // bandedGridView2
            // 
            bandedGridView2.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] { gridBand2 });
            bandedGridView2.Columns.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn[] { colDataPayoff });
            bandedGridView2.GridControl = positionDetailsDataGrid;
            bandedGridView2.Name = "bandedGridView2";
            bandedGridView2.OptionsBehavior.AlignGroupSummaryInGroupRow = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView2.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView2.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView2.OptionsBehavior.SmartVertScrollBar = false;
            bandedGridView2.OptionsCustomization.AllowColumnMoving = false;
            bandedGridView2.OptionsCustomization.AllowColumnResizing = false;
            bandedGridView2.OptionsCustomization.AllowFilter = false;
            bandedGridView2.OptionsCustomization.AllowGroup = false;
            bandedGridView2.OptionsCustomization.AllowQuickHideColumns = false;
            bandedGridView2.OptionsCustomization.AllowRowSizing = true;
            bandedGridView2.OptionsCustomization.AllowSort = false;
            bandedGridView2.OptionsFilter.AllowFilterEditor = false;
            bandedGridView2.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
            bandedGridView2.OptionsView.ShowBands = false;
            bandedGridView2.OptionsView.ShowColumnHeaders = false;
            bandedGridView2.OptionsView.ShowGroupExpandCollapseButtons = false;
            bandedGridView2.OptionsView.ShowGroupPanel = false;
            bandedGridView2.OptionsView.ShowHorizontalLines = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView2.OptionsView.ShowIndicator = false;
            bandedGridView2.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            bandedGridView2.RowHeight = 300;
            resources.ApplyResources(bandedGridView2, "bandedGridView2");
            // 
            // gridBand2
            // 
            resources.ApplyResources(gridBand2, "gridBand2");
            gridBand2.Columns.Add(colDataPayoff);
            gridBand2.VisibleIndex = 0;
            // 
            // colDataPayoff
            // 
            colDataPayoff.FieldName = "Data";
            colDataPayoff.Name = "colDataPayoff";
            colDataPayoff.OptionsColumn.ShowCaption = false;
            colDataPayoff.OptionsColumn.ShowInCustomizationForm = false;
            colDataPayoff.OptionsColumn.ShowInExpressionEditor = false;
            colDataPayoff.OptionsFilter.AllowAutoFilter = false;
            colDataPayoff.OptionsFilter.AllowFilter = false;
            colDataPayoff.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            resources.ApplyResources(colDataPayoff, "colDataPayoff");
            // 
            // gridViewPositions
            // 
            gridViewPositions.Appearance.HeaderPanel.Options.UseTextOptions = true;
            gridViewPositions.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            gridViewPositions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            gridViewPositions.ColumnPanelRowHeight = 35;
            gridViewPositions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colTicker1, colEntryDate, colExitDate, colProfit, colProfitInBase, colUnderlyingSymbol, colType, colLongOrShort, colCommission, colCommissionInBase, colAveragePrice, colAverageClosePrice, colNetProfit, colNetProfitInBase, colProfitPercentage, colExpirationDate, colIsOpen, colOptionType, colStrike, colCurrency1, colOffset, colOffsetInBase, colStop, colTarget, colCurrentRisk, colCurrentRiskPercent, colInitialRisk, colInitialRiskPercent, colRMultiple, colTagsAsString1, colLastTradeDate, colShares, colOpenShares, colPoints, colRiskReward, colAccountID, colNetPLToEquity, colTradingPlan, colSpreadType, colCommissionPerProfit, colDescription1, colMAE, colMFE });
            gridViewPositions.GridControl = positionDetailsDataGrid;
            gridViewPositions.Name = "gridViewPositions";
            gridViewPositions.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            gridViewPositions.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            gridViewPositions.OptionsBehavior.AllowIncrementalSearch = true;
            gridViewPositions.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
            gridViewPositions.OptionsClipboard.AllowHtmlFormat = DevExpress.Utils.DefaultBoolean.True;
            gridViewPositions.OptionsClipboard.ClipboardMode = DevExpress.Export.ClipboardMode.Formatted;
            gridViewPositions.OptionsClipboard.CopyCollapsedData = DevExpress.Utils.DefaultBoolean.True;
            gridViewPositions.OptionsCustomization.AllowFilter = false;
            gridViewPositions.OptionsDetail.AllowExpandEmptyDetails = true;
            gridViewPositions.OptionsDetail.AllowZoomDetail = false;
            gridViewPositions.OptionsDetail.SmartDetailExpandButtonMode = DevExpress.XtraGrid.Views.Grid.DetailExpandButtonMode.CheckDefaultDetail;
            gridViewPositions.OptionsFilter.AllowFilterEditor = false;
            gridViewPositions.OptionsLayout.StoreAllOptions = true;
            gridViewPositions.OptionsLayout.StoreAppearance = true;
            gridViewPositions.OptionsLayout.StoreFormatRules = true;
            gridViewPositions.OptionsMenu.ShowConditionalFormattingItem = true;
            gridViewPositions.OptionsMenu.ShowGroupSummaryEditorItem = true;
            gridViewPositions.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridViewPositions.OptionsSelection.MultiSelect = true;
            gridViewPositions.OptionsView.ColumnAutoWidth = false;
            gridViewPositions.OptionsView.ShowFooter = true;
            gridViewPositions.OptionsView.ShowGroupPanel = false;
            gridViewPositions.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            gridViewPositions.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] { new DevExpress.XtraGrid.Columns.GridColumnSortInfo(colProfitPercentage, DevExpress.Data.ColumnSortOrder.Ascending) });
            gridViewPositions.PopupMenuShowing += gridViewPositions_PopupMenuShowing;
            // 
            // colTicker1
            // 
            colTicker1.AppearanceCell.Font = ((System.Drawing.Font)(resources.GetObject("colTicker1.AppearanceCell.Font")));
            colTicker1.AppearanceCell.Options.UseFont = true;
            colTicker1.AppearanceHeader.Font = ((System.Drawing.Font)(resources.GetObject("colTicker1.AppearanceHeader.Font")));
            colTicker1.AppearanceHeader.Options.UseFont = true;
            resources.ApplyResources(colTicker1, "colTicker1");
            colTicker1.FieldName = "Ticker";
            colTicker1.Name = "colTicker1";
            // 
            // colEntryDate
            // 
            resources.ApplyResources(colEntryDate, "colEntryDate");
            colEntryDate.DisplayFormat.FormatString = "g";
            colEntryDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colEntryDate.FieldName = "EntryDate";
            colEntryDate.Name = "colEntryDate";
            colEntryDate.OptionsColumn.AllowEdit = false;
            colEntryDate.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colExitDate
            // 
            resources.ApplyResources(colExitDate, "colExitDate");
            colExitDate.DisplayFormat.FormatString = "g";
            colExitDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colExitDate.FieldName = "ExitDate";
            colExitDate.Name = "colExitDate";
            colExitDate.OptionsColumn.AllowEdit = false;
            colExitDate.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colProfit
            // 
            resources.ApplyResources(colProfit, "colProfit");
            colProfit.ColumnEdit = repositoryItemPriceTextEdit1;
            colProfit.FieldName = "Profit";
            colProfit.Name = "colProfit";
            colProfit.OptionsColumn.AllowEdit = false;
            colProfit.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colProfitInBase
            // 
            resources.ApplyResources(colProfitInBase, "colProfitInBase");
            colProfitInBase.ColumnEdit = repositoryItemPriceTextEdit1;
            colProfitInBase.FieldName = "ProfitInBase";
            colProfitInBase.Name = "colProfitInBase";
            colProfitInBase.OptionsColumn.AllowEdit = false;
            colProfitInBase.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colUnderlyingSymbol
            // 
            resources.ApplyResources(colUnderlyingSymbol, "colUnderlyingSymbol");
            colUnderlyingSymbol.FieldName = "UnderlyingSymbol";
            colUnderlyingSymbol.Name = "colUnderlyingSymbol";
            colUnderlyingSymbol.OptionsColumn.AllowEdit = false;
            // 
            // colType
            // 
            resources.ApplyResources(colType, "colType");
            colType.ColumnEdit = repositoryItemAssetCategory1;
            colType.FieldName = "Type";
            colType.MaxWidth = 70;
            colType.Name = "colType";
            colType.OptionsColumn.AllowEdit = false;
            // 
            // colLongOrShort
            // 
            resources.ApplyResources(colLongOrShort, "colLongOrShort");
            colLongOrShort.ColumnEdit = repositoryItemLongOrShort1;
            colLongOrShort.FieldName = "LongOrShort";
            colLongOrShort.MaxWidth = 60;
            colLongOrShort.Name = "colLongOrShort";
            colLongOrShort.OptionsColumn.AllowEdit = false;
            colLongOrShort.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colCommission
            // 
            resources.ApplyResources(colCommission, "colCommission");
            colCommission.ColumnEdit = repositoryItemPriceTextEdit1;
            colCommission.FieldName = "Commission";
            colCommission.Name = "colCommission";
            colCommission.OptionsColumn.AllowEdit = false;
            colCommission.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colCommissionInBase
            // 
            resources.ApplyResources(colCommissionInBase, "colCommissionInBase");
            colCommissionInBase.ColumnEdit = repositoryItemPriceTextEdit1;
            colCommissionInBase.FieldName = "CommissionInBase";
            colCommissionInBase.Name = "colCommissionInBase";
            colCommissionInBase.OptionsColumn.AllowEdit = false;
            colCommissionInBase.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colAveragePrice
            // 
            resources.ApplyResources(colAveragePrice, "colAveragePrice");
            colAveragePrice.ColumnEdit = repositoryItemPriceTextEdit1;
            colAveragePrice.FieldName = "AveragePrice";
            colAveragePrice.Name = "colAveragePrice";
            colAveragePrice.OptionsColumn.AllowEdit = false;
            colAveragePrice.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colAverageClosePrice
            // 
            resources.ApplyResources(colAverageClosePrice, "colAverageClosePrice");
            colAverageClosePrice.ColumnEdit = repositoryItemPriceTextEdit1;
            colAverageClosePrice.FieldName = "AverageClosePrice";
            colAverageClosePrice.Name = "colAverageClosePrice";
            colAverageClosePrice.OptionsColumn.AllowEdit = false;
            colAverageClosePrice.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colNetProfit
            // 
            resources.ApplyResources(colNetProfit, "colNetProfit");
            colNetProfit.ColumnEdit = repositoryItemPriceTextEdit1;
            colNetProfit.FieldName = "NetProfit";
            colNetProfit.Name = "colNetProfit";
            colNetProfit.OptionsColumn.AllowEdit = false;
            colNetProfit.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colNetProfitInBase
            // 
            resources.ApplyResources(colNetProfitInBase, "colNetProfitInBase");
            colNetProfitInBase.ColumnEdit = repositoryItemPriceTextEdit1;
            colNetProfitInBase.FieldName = "NetProfitInBase";
            colNetProfitInBase.Name = "colNetProfitInBase";
            colNetProfitInBase.OptionsColumn.AllowEdit = false;
            colNetProfitInBase.OptionsColumn.AllowIncrementalSearch = false;
            colNetProfitInBase.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("colNetProfitInBase.Summary")))) });
            // 
            // colProfitPercentage
            // 
            resources.ApplyResources(colProfitPercentage, "colProfitPercentage");
            colProfitPercentage.DisplayFormat.FormatString = "p";
            colProfitPercentage.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colProfitPercentage.FieldName = "ProfitPercentage";
            colProfitPercentage.Name = "colProfitPercentage";
            colProfitPercentage.OptionsColumn.AllowEdit = false;
            colProfitPercentage.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colExpirationDate
            // 
            resources.ApplyResources(colExpirationDate, "colExpirationDate");
            colExpirationDate.DisplayFormat.FormatString = "d";
            colExpirationDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colExpirationDate.FieldName = "ExpirationDate";
            colExpirationDate.Name = "colExpirationDate";
            colExpirationDate.OptionsColumn.AllowEdit = false;
            // 
            // colIsOpen
            // 
            resources.ApplyResources(colIsOpen, "colIsOpen");
            colIsOpen.ColumnEdit = repositoryItemCheckEdit1;
            colIsOpen.FieldName = "IsOpen";
            colIsOpen.GroupFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colIsOpen.Name = "colIsOpen";
            colIsOpen.OptionsColumn.AllowEdit = false;
            // 
            // repositoryItemCheckEdit1
            // 
            resources.ApplyResources(repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            repositoryItemCheckEdit1.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Style1;
            repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // colOptionType
            // 
            resources.ApplyResources(colOptionType, "colOptionType");
            colOptionType.ColumnEdit = repositoryItemOptionType1;
            colOptionType.FieldName = "OptionType";
            colOptionType.MaxWidth = 60;
            colOptionType.Name = "colOptionType";
            colOptionType.OptionsColumn.AllowEdit = false;
            // 
            // colStrike
            // 
            resources.ApplyResources(colStrike, "colStrike");
            colStrike.DisplayFormat.FormatString = "G29";
            colStrike.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            colStrike.FieldName = "Strike";
            colStrike.Name = "colStrike";
            colStrike.OptionsColumn.AllowEdit = false;
            // 
            // colCurrency1
            // 
            resources.ApplyResources(colCurrency1, "colCurrency1");
            colCurrency1.ColumnEdit = repositoryItemCurrencyEditor1;
            colCurrency1.FieldName = "Currency";
            colCurrency1.Name = "colCurrency1";
            colCurrency1.OptionsColumn.AllowEdit = false;
            // 
            // colOffset
            // 
            resources.ApplyResources(colOffset, "colOffset");
            colOffset.ColumnEdit = repositoryItemPriceTextEdit1;
            colOffset.FieldName = "Offset";
            colOffset.Name = "colOffset";
            colOffset.OptionsColumn.AllowEdit = false;
            colOffset.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colOffsetInBase
            // 
            resources.ApplyResources(colOffsetInBase, "colOffsetInBase");
            colOffsetInBase.ColumnEdit = repositoryItemPriceTextEdit1;
            colOffsetInBase.FieldName = "OffsetInBase";
            colOffsetInBase.Name = "colOffsetInBase";
            colOffsetInBase.OptionsColumn.AllowEdit = false;
            colOffsetInBase.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colStop
            // 
            resources.ApplyResources(colStop, "colStop");
            colStop.ColumnEdit = repositoryItemPriceTextEdit1;
            colStop.FieldName = "Stop";
            colStop.Name = "colStop";
            colStop.OptionsColumn.AllowEdit = false;
            colStop.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colTarget
            // 
            resources.ApplyResources(colTarget, "colTarget");
            colTarget.ColumnEdit = repositoryItemPriceTextEdit1;
            colTarget.FieldName = "Target";
            colTarget.Name = "colTarget";
            colTarget.OptionsColumn.AllowEdit = false;
            colTarget.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colCurrentRisk
            // 
            resources.ApplyResources(colCurrentRisk, "colCurrentRisk");
            colCurrentRisk.DisplayFormat.FormatString = "C";
            colCurrentRisk.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colCurrentRisk.FieldName = "CurrentRisk";
            colCurrentRisk.Name = "colCurrentRisk";
            colCurrentRisk.OptionsColumn.AllowEdit = false;
            colCurrentRisk.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colCurrentRiskPercent
            // 
            resources.ApplyResources(colCurrentRiskPercent, "colCurrentRiskPercent");
            colCurrentRiskPercent.DisplayFormat.FormatString = "p";
            colCurrentRiskPercent.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colCurrentRiskPercent.FieldName = "CurrentRiskPercent";
            colCurrentRiskPercent.Name = "colCurrentRiskPercent";
            colCurrentRiskPercent.OptionsColumn.AllowEdit = false;
            colCurrentRiskPercent.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colInitialRisk
            // 
            resources.ApplyResources(colInitialRisk, "colInitialRisk");
            colInitialRisk.ColumnEdit = repositoryItemPriceTextEdit1;
            colInitialRisk.FieldName = "InitialRisk";
            colInitialRisk.Name = "colInitialRisk";
            colInitialRisk.OptionsColumn.AllowEdit = false;
            colInitialRisk.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colInitialRiskPercent
            // 
            resources.ApplyResources(colInitialRiskPercent, "colInitialRiskPercent");
            colInitialRiskPercent.DisplayFormat.FormatString = "p";
            colInitialRiskPercent.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colInitialRiskPercent.FieldName = "InitialRiskPercent";
            colInitialRiskPercent.Name = "colInitialRiskPercent";
            colInitialRiskPercent.OptionsColumn.AllowEdit = false;
            colInitialRiskPercent.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colRMultiple
            // 
            resources.ApplyResources(colRMultiple, "colRMultiple");
            colRMultiple.ColumnEdit = repositoryItemPriceTextEdit1;
            colRMultiple.FieldName = "RMultiple";
            colRMultiple.Name = "colRMultiple";
            colRMultiple.OptionsColumn.AllowEdit = false;
            colRMultiple.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colTagsAsString1
            // 
            resources.ApplyResources(colTagsAsString1, "colTagsAsString1");
            colTagsAsString1.ColumnEdit = repositoryItemTagEdit;
            colTagsAsString1.FieldName = "TagsAsString";
            colTagsAsString1.Name = "colTagsAsString1";
            // 
            // colLastTradeDate
            // 
            resources.ApplyResources(colLastTradeDate, "colLastTradeDate");
            colLastTradeDate.DisplayFormat.FormatString = "g";
            colLastTradeDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colLastTradeDate.FieldName = "LastTradeDate";
            colLastTradeDate.Name = "colLastTradeDate";
            colLastTradeDate.OptionsColumn.AllowEdit = false;
            colLastTradeDate.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colShares
            // 
            resources.ApplyResources(colShares, "colShares");
            colShares.DisplayFormat.FormatString = "G29";
            colShares.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            colShares.FieldName = "Shares";
            colShares.Name = "colShares";
            colShares.OptionsColumn.AllowEdit = false;
            colShares.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colOpenShares
            // 
            resources.ApplyResources(colOpenShares, "colOpenShares");
            colOpenShares.DisplayFormat.FormatString = "G29";
            colOpenShares.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            colOpenShares.FieldName = "OpenShares";
            colOpenShares.Name = "colOpenShares";
            colOpenShares.OptionsColumn.AllowEdit = false;
            colOpenShares.OptionsColumn.AllowIncrementalSearch = false;
            // 
            // colPoints
            // 
            resources.ApplyResources(colPoints, "colPoints");
            colPoints.DisplayFormat.FormatString = "N1";
            colPoints.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colPoints.FieldName = "Points";
            colPoints.Name = "colPoints";
            colPoints.OptionsColumn.AllowEdit = false;
            // 
            // colRiskReward
            // 
            resources.ApplyResources(colRiskReward, "colRiskReward");
            colRiskReward.DisplayFormat.FormatString = "G29";
            colRiskReward.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            colRiskReward.FieldName = "RiskReward";
            colRiskReward.Name = "colRiskReward";
            colRiskReward.OptionsColumn.AllowEdit = false;
            // 
            // colAccountID
            // 
            colAccountID.ColumnEdit = repositoryItemGridLookUpEditAccount;
            colAccountID.FieldName = "AccountID";
            colAccountID.Name = "colAccountID";
            colAccountID.OptionsColumn.AllowEdit = false;
            colAccountID.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemGridLookUpEditAccount
            // 
            resources.ApplyResources(repositoryItemGridLookUpEditAccount, "repositoryItemGridLookUpEditAccount");
            repositoryItemGridLookUpEditAccount.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemGridLookUpEditAccount.Buttons")))) });
            repositoryItemGridLookUpEditAccount.DataSource = accountViewBindingSource;
            repositoryItemGridLookUpEditAccount.DisplayMember = "Name";
            repositoryItemGridLookUpEditAccount.Name = "repositoryItemGridLookUpEditAccount";
            repositoryItemGridLookUpEditAccount.PopupView = repositoryItemGridLookUpEdit1View;
            repositoryItemGridLookUpEditAccount.ValueMember = "ID";
            // 
            // accountViewBindingSource
            // 
            accountViewBindingSource.DataSource = typeof(PriraTor.View.AccountView);
            // 
            // repositoryItemGridLookUpEdit1View
            // 
            repositoryItemGridLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            repositoryItemGridLookUpEdit1View.Name = "repositoryItemGridLookUpEdit1View";
            repositoryItemGridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            repositoryItemGridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            // 
            // colNetPLToEquity
            // 
            resources.ApplyResources(colNetPLToEquity, "colNetPLToEquity");
            colNetPLToEquity.DisplayFormat.FormatString = "p4";
            colNetPLToEquity.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colNetPLToEquity.FieldName = "NetPLToEquity";
            colNetPLToEquity.Name = "colNetPLToEquity";
            colNetPLToEquity.OptionsColumn.AllowEdit = false;
            // 
            // colTradingPlan
            // 
            resources.ApplyResources(colTradingPlan, "colTradingPlan");
            colTradingPlan.ColumnEdit = repositoryItemPopupContainerEditTradingPlan;
            colTradingPlan.FieldName = "TradingPlan";
            colTradingPlan.Name = "colTradingPlan";
            // 
            // repositoryItemPopupContainerEditTradingPlan
            // 
            resources.ApplyResources(repositoryItemPopupContainerEditTradingPlan, "repositoryItemPopupContainerEditTradingPlan");
            repositoryItemPopupContainerEditTradingPlan.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEditTradingPlan.Buttons")))) });
            repositoryItemPopupContainerEditTradingPlan.Name = "repositoryItemPopupContainerEditTradingPlan";
            repositoryItemPopupContainerEditTradingPlan.PopupControl = popupContainerControlTradingPlan;
            repositoryItemPopupContainerEditTradingPlan.CloseUp += repositoryItemPopupContainerEditTradingPlan_CloseUp;
            repositoryItemPopupContainerEditTradingPlan.Popup += repositoryItemPopupContainerEditTradingPlan_Popup;
            // 
            // popupContainerControlTradingPlan
            // 
            popupContainerControlTradingPlan.Controls.Add(tradingPlanSelectorControl1);
            resources.ApplyResources(popupContainerControlTradingPlan, "popupContainerControlTradingPlan");
            popupContainerControlTradingPlan.Name = "popupContainerControlTradingPlan";
            // 
            // tradingPlanSelectorControl1
            // 
            resources.ApplyResources(tradingPlanSelectorControl1, "tradingPlanSelectorControl1");
            tradingPlanSelectorControl1.Name = "tradingPlanSelectorControl1";
            // 
            // colSpreadType
            // 
            resources.ApplyResources(colSpreadType, "colSpreadType");
            colSpreadType.ColumnEdit = repositoryItemTextEdit2;
            colSpreadType.FieldName = "SpreadType";
            colSpreadType.Name = "colSpreadType";
            // 
            // repositoryItemTextEdit2
            // 
            resources.ApplyResources(repositoryItemTextEdit2, "repositoryItemTextEdit2");
            repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // colCommissionPerProfit
            // 
            resources.ApplyResources(colCommissionPerProfit, "colCommissionPerProfit");
            colCommissionPerProfit.DisplayFormat.FormatString = "p4";
            colCommissionPerProfit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            colCommissionPerProfit.FieldName = "CommissionPerProfit";
            colCommissionPerProfit.Name = "colCommissionPerProfit";
            colCommissionPerProfit.OptionsColumn.AllowEdit = false;
            // 
            // colDescription1
            // 
            resources.ApplyResources(colDescription1, "colDescription1");
            colDescription1.FieldName = "Description";
            colDescription1.Name = "colDescription1";
            // 
            // colMAE
            // 
            resources.ApplyResources(colMAE, "colMAE");
            colMAE.ColumnEdit = repositoryItemPriceTextEdit1;
            colMAE.FieldName = "MAE";
            colMAE.Name = "colMAE";
            // 
            // colMFE
            // 
            resources.ApplyResources(colMFE, "colMFE");
            colMFE.ColumnEdit = repositoryItemPriceTextEdit1;
            colMFE.FieldName = "MFE";
            colMFE.Name = "colMFE";
            // 
            // repositoryItemPictureEdit1
            // 
            repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(repositoryItemTextEdit1, "repositoryItemTextEdit1");
            repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemPriceTextEdit2
            // 
            resources.ApplyResources(repositoryItemPriceTextEdit2, "repositoryItemPriceTextEdit2");
            repositoryItemPriceTextEdit2.FormatSettings = null;
            repositoryItemPriceTextEdit2.Name = "repositoryItemPriceTextEdit2";
            // 
            // repositoryItemOptionType2
            // 
            resources.ApplyResources(repositoryItemOptionType2, "repositoryItemOptionType2");
            repositoryItemOptionType2.Name = "repositoryItemOptionType2";
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButtonOrders
            // 
            toolStripButtonOrders.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            toolStripButtonOrders.Image = AppResources.BookOpenImage();
            resources.ApplyResources(toolStripButtonOrders, "toolStripButtonOrders");
            toolStripButtonOrders.Name = "toolStripButtonOrders";
            // 
            // barManager1
            // 
            barManager1.DockControls.Add(barDockControl1);
            barManager1.DockControls.Add(barDockControl2);
            barManager1.DockControls.Add(barDockControl3);
            barManager1.DockControls.Add(barDockControl4);
            barManager1.Form = this;
            barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] { barButtonItem1, barButtonItem2, barSubItem1, barButtonItem3, barButtonItemClosePosition });
            barManager1.MaxItemId = 5;
            // 
            // barDockControl1
            // 
            barDockControl1.CausesValidation = false;
            resources.ApplyResources(barDockControl1, "barDockControl1");
            barDockControl1.Manager = barManager1;
            // 
            // barDockControl2
            // 
            barDockControl2.CausesValidation = false;
            resources.ApplyResources(barDockControl2, "barDockControl2");
            barDockControl2.Manager = barManager1;
            // 
            // barDockControl3
            // 
            barDockControl3.CausesValidation = false;
            resources.ApplyResources(barDockControl3, "barDockControl3");
            barDockControl3.Manager = barManager1;
            // 
            // barDockControl4
            // 
            barDockControl4.CausesValidation = false;
            resources.ApplyResources(barDockControl4, "barDockControl4");
            barDockControl4.Manager = barManager1;
            // 
            // barButtonItem1
            // 
            resources.ApplyResources(barButtonItem1, "barButtonItem1");
            barButtonItem1.Id = 0;
            barButtonItem1.Name = "barButtonItem1";
            // 
            // barButtonItem2
            // 
            resources.ApplyResources(barButtonItem2, "barButtonItem2");
            barButtonItem2.Id = 1;
            barButtonItem2.Name = "barButtonItem2";
            // 
            // barSubItem1
            // 
            resources.ApplyResources(barSubItem1, "barSubItem1");
            barSubItem1.Id = 2;
            barSubItem1.Name = "barSubItem1";
            // 
            // barButtonItem3
            // 
            resources.ApplyResources(barButtonItem3, "barButtonItem3");
            barButtonItem3.Id = 3;
            barButtonItem3.Name = "barButtonItem3";
            // 
            // barButtonItemClosePosition
            // 
            resources.ApplyResources(barButtonItemClosePosition, "barButtonItemClosePosition");
            barButtonItemClosePosition.Id = 4;
            barButtonItemClosePosition.Name = "barButtonItemClosePosition";
            barButtonItemClosePosition.ItemClick += barButtonItemClosePosition_ItemClick;
            // 
            // popupMenu1
            // 
            popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(barButtonItemClosePosition) });
            popupMenu1.Manager = barManager1;
            popupMenu1.Name = "popupMenu1";
            popupMenu1.Popup += popupMenu1_Popup;
            // 
            // chartControl1
            // 
            chartControl1.CrosshairOptions.ShowArgumentLabels = true;
            chartControl1.CrosshairOptions.ShowValueLabels = true;
            chartControl1.CrosshairOptions.ShowValueLine = true;
            chartControl1.Legend.Name = "Default Legend";
            resources.ApplyResources(chartControl1, "chartControl1");
            chartControl1.Name = "chartControl1";
            chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            // 
            // chartControl2
            // 
            chartControl2.CrosshairOptions.ShowArgumentLabels = true;
            chartControl2.CrosshairOptions.ShowValueLabels = true;
            chartControl2.CrosshairOptions.ShowValueLine = true;
            chartControl2.Legend.Name = "Default Legend";
            resources.ApplyResources(chartControl2, "chartControl2");
            chartControl2.Name = "chartControl2";
            chartControl2.SeriesSerializable = new DevExpress.XtraCharts.Series[0];
            // 
            // $this
            // 
            Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("PositionListDockContent.Appearance.BackColor")));
            Appearance.Font = ((System.Drawing.Font)(resources.GetObject("PositionListDockContent.Appearance.Font")));
            Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("PositionListDockContent.Appearance.ForeColor")));
            Appearance.Options.UseBackColor = true;
            Appearance.Options.UseFont = true;
            Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(chartControl2);
            Controls.Add(chartControl1);
            Controls.Add(popupContainerControlTradingPlan);
            Controls.Add(popupContainerControlNotes);
            Controls.Add(popupContainerControlTag);
            Controls.Add(positionDetailsDataGrid);
            Controls.Add(barDockControl3);
            Controls.Add(barDockControl4);
            Controls.Add(barDockControl2);
            Controls.Add(barDockControl1);
            Name = "PositionListDockContent";
            HelpRequested += PositionListDockContent_HelpRequested;
            Controls.SetChildIndex(this.barDockControl1, 0);
            Controls.SetChildIndex(this.barDockControl2, 0);
            Controls.SetChildIndex(this.barDockControl4, 0);
            Controls.SetChildIndex(this.barDockControl3, 0);
            Controls.SetChildIndex(this.progressPanel1, 0);
            Controls.SetChildIndex(this.positionDetailsDataGrid, 0);
            Controls.SetChildIndex(this.popupContainerControlTag, 0);
            Controls.SetChildIndex(this.popupContainerControlNotes, 0);
            Controls.SetChildIndex(this.popupContainerControlTradingPlan, 0);
            Controls.SetChildIndex(this.chartControl1, 0);
            Controls.SetChildIndex(this.chartControl2, 0);
            ((System.ComponentModel.ISupportInitialize)(gridViewTrades)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTradeDirection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPriceTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemAssetCategory1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemOptionType1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCurrencyEditor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTagEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(popupContainerControlTag)).EndInit();
            popupContainerControlTag.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPopupContainerEditNotes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(popupContainerControlNotes)).EndInit();
            popupContainerControlNotes.ResumeLayout(false);
            popupContainerControlNotes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(positionDetailsDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(positionBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEditOrders.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEditOrders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemStopTarget1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCalcEditOrders)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewCashTransactions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCashTransactionType1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewPortfolios)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewLegs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemLongOrShort1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(bandedGridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(bandedGridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(gridViewPositions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemGridLookUpEditAccount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(accountViewBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemGridLookUpEdit1View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPopupContainerEditTradingPlan)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(popupContainerControlTradingPlan)).EndInit();
            popupContainerControlTradingPlan.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTextEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPictureEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemPriceTextEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemOptionType2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(productPriceBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chartControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chartControl2)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
