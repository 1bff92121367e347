/*
 * Shows the open positions as a master grid whose rows expand into trades, orders, cash
 * transactions, portfolios, legs and two chart levels, and keeps that grid in step with the rest
 * of the application. The constructor wires the grid controllers, preset layouts and profit
 * coloring, and subscribes to update-service events that CleanUp later removes. UpdateDatasource
 * rebuilds the rows off the UI thread from the filtered positions, their snapshots at
 * FilterDateEnd and an optional virtual account, then binds them. Popup editors for tags, notes
 * and trading plans write back to the focused row and announce the change inside the
 * internal-refresh scope, so this panel does not reload from its own notification. SaveState and
 * InitState persist four grid layouts and the trading-plan popup size under matching keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.CustomEditor;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Common.Services;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockPanels;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.DomainModel;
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
    /// FilterPositions, FilterDateEnd, IsAllDateSelected, VirtualAccount, _SettingsService,
    /// _UpdateService, _AccountDatabaseService and _TradeDatabaseService are used below but not
    /// declared in this class, so they come from the FilterBarBaseDockContent chain. The filter bar
    /// therefore decides both which positions load and the date that counts as now.
    /// </summary>
    internal class OpenPositionListDockContent : FilterBarBaseDockContent   
    {
        #region Fields

        #region Constants

        /// <summary>
        /// Keys under which the trading-plan popup size is saved in the dock state.
        /// </summary>
        private const string TradingPlanSelectorWidth = "TradingPlanSelectorWidth";
        /// <summary>
        /// Both values are written from the popup's Width and Height as integer strings, for
        /// example "320", and read back with Int32.Parse in InitState.
        /// </summary>
        private const string TradingPlanSelectorHeight = "TradingPlanSelectorHeight";

        #endregion // Constants

        #region Readonly fields

        /// <summary>
        /// Applies saved presets to the open-position view. Through the preset-type map built in
        /// the constructor, it also applies them to the trades, orders, cash-transaction and
        /// portfolio detail views.
        /// </summary>
        private readonly PresetGridController _GridExtension;
        /// <summary>
        /// Handles position-specific behavior on the master view and the orders detail view.
        /// IsCellEditPending gates instrument reloads, and CleanUp calls its
        /// ReplaceOrderGridHandlers.
        /// </summary>
        private readonly PositionGridController _PositionViewExtension;
        /// <summary>
        /// Colors profit values in the master, trades and legs views using the settings service.
        /// Its handlers must be detached in CleanUp, or the views stay hooked after the panel is
        /// closed.
        /// </summary>
        private readonly ProfitGridFormatter _GridViewPriceColorizer;
        private readonly IPositionCalculationService _PositionCalculationService;
        private readonly IPositionAssignmentService _PositionAssignmentService;
        private readonly IStrategyAssigner _StrategyAssigner;
        private readonly IViewFactory _ViewFactory;
        private readonly ITagDatabaseService _TagDatabaseService;
        /// <summary>
        /// Only handed on to PositionGridController. This class makes no calls on it.
        /// </summary>
        private readonly IMaeMfeCalculator _MaeMfeCalculator;
        private readonly IPositionDatabaseService _PositionDatabaseService;
        private readonly IOrderDatabaseService _OrderDatabaseService;
        /// <summary>
        /// Passed to ConvertCurrencyDialog when last prices are set from the filter-bar button.
        /// </summary>
        private readonly IPriceHistoryDatabaseService _PriceHistoryDatabaseService;
        private readonly IPriceHistoryWorkingContext _PriceHistoryWorkingContext;
        /// <summary>
        /// Supplies the per-position snapshot at FilterDateEnd. A null snapshot drops that position
        /// from the grid.
        /// </summary>
        private readonly IPositionSnapshotService _PositionSnapshotService;
        private readonly ICurrencyRateSeachService _CurrencyRateSeachService;
        private readonly ICurrencyRateDatabaseService _CurrencyRateDatabaseService;
        private readonly IInstrumentDatabaseService _InstrumentDatabaseService;
        /// <summary>
        /// StartCalculation opens a disposable scope that UpdateDatasource holds for the whole
        /// rebuild loop.
        /// </summary>
        private readonly IDatabaseCalculationService _DatabaseCalculationService;
        private readonly ICurrencyRateDownloader _CurrencyRateDownloader;

        #endregion // Readonly fields

        /// <summary>
        /// While this scope is true, UpdateDatasource returns early. It is set around every event
        /// this panel raises itself.
        /// </summary>
        private readonly Scope<bool> _InInternalRefresh = new Scope<bool>();

        /// <summary>
        /// The purpose of this lock is to prevent TOCTTOU race conditions on Datasource of grid views.
        /// </summary>
        private readonly object _DatasourceLock = new object();

        #endregion // Fields

        /// <summary>
        /// All handlers subscribed here are removed in CleanUp. Add any new subscription to both
        /// places.
        /// </summary>
        public OpenPositionListDockContent( IPositionCalculationService positionCalculationService,
                                            IPositionAssignmentService positionAssignmentService,
                                            IStrategyAssigner strategyAssigner,
                                            IEquityDatabaseService equityDatabaseService,
                                            ICashTransactionDatabaseService cashTransactionDatabaseService,
                                            ITradeDatabaseService tradeDatabaseService,
                                            IViewFactory viewFactory,
                                            ITagDatabaseService tagDatabaseService,
                                            IMaeMfeCalculator maeMfeCalculator, 
                                            IPositionDatabaseService positionDatabaseService,
                                            IOrderDatabaseService orderDatabaseService,
                                            IAccountDatabaseService accountDatabaseService,
                                            IPriceHistoryDatabaseService priceHistoryDatabaseService,
                                            IPriceHistoryWorkingContext priceHistoryWorkingContext,
                                            IPositionSnapshotService positionSnapshotService,
                                            ICurrencyRateSeachService currencyRateSeachService,
                                            ICurrencyRateDatabaseService currencyRateDatabaseService,
                                            IInstrumentDatabaseService instrumentDatabaseService,
                                            IFilterDatabaseService filterDatabaseService,
                                            IPresetDatabaseService presetDatabaseService,
                                            IDatabaseCalculationService databaseCalculationService,
                                            ISettingsService settingsService,
                                            ISplitEventDatabaseService splitEventDatabaseService,
                                            ICurrencyRateDownloader currencyRateDownloader,
                                            IUpdateService updateService,
                                            IMarketGridBinder gridColumnSelectorService) 
        : base( equityDatabaseService, 
                cashTransactionDatabaseService, 
                tradeDatabaseService, 
                accountDatabaseService,
                filterDatabaseService,
                positionDatabaseService,
                settingsService,
                updateService)
        {
            // Services used later are kept here. Services that are only passed to the base
            // constructor are reached through the base fields, for example _AccountDatabaseService
            // and _UpdateService.
            _PositionCalculationService = positionCalculationService;
            _PositionAssignmentService = positionAssignmentService;
            _PriceHistoryDatabaseService = priceHistoryDatabaseService;
            _ViewFactory = viewFactory;
            _TagDatabaseService = tagDatabaseService;
            _StrategyAssigner = strategyAssigner;
            _MaeMfeCalculator = maeMfeCalculator;
            _OrderDatabaseService = orderDatabaseService;
            _PositionDatabaseService = positionDatabaseService;
            _PositionSnapshotService = positionSnapshotService;
            _PriceHistoryWorkingContext = priceHistoryWorkingContext;
            _CurrencyRateSeachService = currencyRateSeachService;
            _CurrencyRateDatabaseService = currencyRateDatabaseService;
            _InstrumentDatabaseService = instrumentDatabaseService;
            _DatabaseCalculationService = databaseCalculationService;
            _CurrencyRateDownloader = currencyRateDownloader;

            // InitializeComponent creates every grid view, binding source, popup control and chart
            // control used below, so it must run before any of them is touched.
            InitializeComponent();
            Text = StringResources.GetNgOpenPositions();

            // The look-and-feel settings are read here for market binding only. OnLoad and the
            // settings handler read them again to set price formatting.
            var settings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof (LookAndFeelSettings));
            gridColumnSelectorService.BindMarketGrids(settings.Markets.TradedMarkets, 
                new[] { gridViewOpenPositions, gridViewTrades, gridViewOrders });

            // Maps each preset type to the detail view it lays out. The open-position view is
            // passed separately as the main view.
            var presetTypeGridViewMapping = new Dictionary<PresetType, GridView>
            {
                {PresetType.Execution,          gridViewTrades},
                {PresetType.Order,              gridViewOrders},
                {PresetType.CashTransaction,    gridViewCashTransactions},
                {PresetType.Portfolio,          gridViewPortfolios},
            };

            // Appearance is applied to the master view and to every mapped detail view. The legs
            // and chart views are not in the map.
            GridConfigurator.SetAppearance(gridViewOpenPositions);
            foreach (var gridView in presetTypeGridViewMapping.Values)
                GridConfigurator.SetAppearance(gridView);

            // Both controllers share popupMenu1, which also carries the close-position item whose
            // visibility gridViewOpenPositions_PopupMenuShowing sets.
            _PositionViewExtension = new PositionGridController(
                                                    gridViewOpenPositions,
                                                    gridViewOrders,
                                                    repositoryItemDateEditOrders,
                                                    popupMenu1,
                                                    _StrategyAssigner,
                                                    _PositionAssignmentService,
                                                    _PositionCalculationService,
                                                    _MaeMfeCalculator, 
                                                    _PositionDatabaseService,
                                                    _OrderDatabaseService,
                                                    _AccountDatabaseService,
                                                    splitEventDatabaseService, 
                                                    updateService);

            // PresetType.OpenPosition is given separately because the master view is not in the
            // mapping. The mapping only supplies detail views for the other preset types.
            _GridExtension = new PresetGridController( presetDatabaseService,
                                                gridViewOpenPositions,
                                                popupMenu1,
                                                PresetType.OpenPosition,
                                                presetTypeGridViewMapping);

            // Profit coloring covers the master, trades and legs views. Its handlers are detached
            // in CleanUp.
            _GridViewPriceColorizer = new ProfitGridFormatter(
                                                new[]{ gridViewOpenPositions, gridViewTrades, gridViewLegs },
                                                _SettingsService);

            // PositionsChanged and InstrumentsChanged lead to data reloads, AccountsChangedOnUI
            // refreshes the account lookup, and SettingsChangedOnUI refreshes price formatting.
            _UpdateService.TradesChanged += UpdateService_TradesChanged;
            _UpdateService.PositionsChanged += UpdateService_PositionsChanged;
            _UpdateService.AccountsChangedOnUI += UpdateService_AccountsChanged;
            _UpdateService.SettingsChangedOnUI += UpdateService_SettingsChanged;
            _UpdateService.InstrumentsChanged += UpdateServiceInstrumentsChanged;

            // The returned bar item is kept only long enough to hook its click. The last-price
            // flow itself is in button_ItemClick.
            CreateButtonToBar<DevExpress.XtraBars.BarButtonItem>(StringResources.GetOpSetLastPrices(), true).ItemClick += button_ItemClick;

            // Both chart controls serve as templates for the in-grid chart editors created just
            // below, so they are configured before being handed over.
            chartControl1.CrosshairEnabled = DefaultBoolean.True;
            chartControl1.CacheToMemory = true;
            chartControl1.PaletteBaseColorNumber = 0;
            // colData sits in bandedGridView1, the level for the PnLChart relation, so each
            // expanded position shows this chart in its detail row.
            CreateChartEdit(colData, chartControl1);

            chartControl2.CrosshairEnabled = DefaultBoolean.True;
            chartControl2.CacheToMemory = true;
            chartControl2.PaletteBaseColorNumber = 0;
            // colDataPayoff sits in bandedGridView2, the level for the PayoffDiagram relation, and
            // gets the payoff wrapper instead of the PnL chart.
            CreatePayoffChartEdit(colDataPayoff, chartControl2);
        }


        /// <summary>
        /// Format settings are applied before the first load, so price columns render with the
        /// user's settings from the start.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));

            // UpdateDatasource is async void, so control comes back here at its first await.
            // UpdateAccounts then runs while the rows are still being built.
            UpdateDatasource();
            UpdateAccounts();
        }

        /// <summary>
        /// A reload while a cell editor is open would replace the row under the editor. In that
        /// case the instrument change is not applied here.
        /// </summary>
        private void UpdateServiceInstrumentsChanged(object sender, InstrumentChangedEventArgs e)
        {
            if (!_PositionViewExtension.IsCellEditPending())
            {
                UpdateDatasource();
            }
        }

        /// <summary>
        /// ResetBindings(false) redraws the values with the new format without rebuilding the rows.
        /// </summary>
        private void UpdateService_SettingsChanged(object sender, EventArgs e)
        {            
            repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            openPositionViewBindingSource.ResetBindings(false);
        }

        private void UpdateService_AccountsChanged(object sender, EventArgs e)
        {
            UpdateAccounts();
        }

        /// <summary>
        /// Last prices are set for distinct instruments of non-virtual open positions. The grid
        /// reloads only when the dialog is confirmed.
        /// </summary>
        private void button_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var positions = GetOpenPositions(FilterPositions(includeVirtual:false));
            // Distinct with InstrumentExtComparer collapses positions on the same instrument, so
            // the dialog lists each instrument once. For example, three open positions on two
            // instruments give two entries.
            var instruments = positions.Select(pos => pos.Instrument).Distinct(new InstrumentExtComparer()).ToArray();

            // The using block disposes the dialog whatever result it returns, including cancel.
            using (var dialog = new ConvertCurrencyDialog(instruments, _AccountDatabaseService, _PriceHistoryDatabaseService, 
                _CurrencyRateSeachService, _CurrencyRateDatabaseService, _SettingsService, _CurrencyRateDownloader))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    UpdateDatasource();
                }
            }
        }

        /// <summary>
        /// Mirrors the constructor's subscriptions. A panel left subscribed would keep reloading
        /// after it is closed.
        /// </summary>
        public override void CleanUp()
        {
            // The base cleanup runs first. This class then removes the handlers it added itself,
            // in the same set the constructor subscribed.
            base.CleanUp();

            _UpdateService.TradesChanged -= UpdateService_TradesChanged;
            _UpdateService.PositionsChanged -= UpdateService_PositionsChanged;
            _UpdateService.AccountsChangedOnUI -= UpdateService_AccountsChanged;
            _UpdateService.SettingsChangedOnUI -= UpdateService_SettingsChanged;
            _UpdateService.InstrumentsChanged -= UpdateServiceInstrumentsChanged;

            _PositionViewExtension.ReplaceOrderGridHandlers();

            _GridViewPriceColorizer.DetachHandlers();
        }

        /// <summary>
        /// Trading-plan assignment or deletion only patches the matching rows in place, on the UI
        /// thread, through the row's own update methods. This keeps the grid's expansion and focus.
        /// Every other reason reloads the whole data source.
        /// </summary>
        private void UpdateService_PositionsChanged(object sender, PositionsChangedEventArgs e)
        {
            if (e.Type == PositionChangeReason.NewTradingPlanAssigned || e.Type == PositionChangeReason.TradingPlanDeleted)
            {
                // The binding list is read and patched only inside InvokeOnUi, the same thread
                // that assigns it in UpdateDatasource.
                AppState.InvokeOnUi(new Action(() =>
                {
                    var rows = openPositionViewBindingSource.DataSource as BindingList<OpenPositionView>;
                    // Before the first load, or after a failed one, the data source is not a row
                    // list, and there is nothing to patch.
                    if (rows == null) return;

                    foreach (OpenPositionView row in rows)
                    {
                        // Rows are matched by position ID, so a change to a position outside the
                        // current filter touches nothing. For example, IDs {4, 9} against rows 4
                        // and 7 update only row 4.
                        if (e.PositionIds.Contains(row.Position.ID))
                        {
                            // Only the two reasons let through by the outer check can reach this
                            // switch, so no default case is needed.
                            switch (e.Type)
                            {
                                case PositionChangeReason.NewTradingPlanAssigned:
                                    row.UpdateSpreadType();
                                    break;
                                case PositionChangeReason.TradingPlanDeleted:
                                    row.UpdateTradingPlan();
                                    break;
                            }
                        }
                    }
                }));
            }
            else
                AppState.InvokeOnUi(new Action(UpdateDatasource));
        }

        /// <summary>
        /// Trade changes are not handled here. Edits made in this panel announce them under an
        /// internal scope.
        /// </summary>
        private void UpdateService_TradesChanged(object sender, EventArgs e)
        {
        }

        private void OpenPositionListDockContent_Load(object sender, EventArgs e)
        {

        }

        private void OpenPositionListDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The help topic is passed as a fixed string, so renaming that topic means changing it
            // here as well.
            AppState.ShowHelpForControl(this, "Open positions view");
        }    
        
        /// <summary>
        /// The available tags are reloaded on every open, so tags added elsewhere show up. The
        /// selected tags are then taken from whichever row type has focus.
        /// </summary>
        private void repositoryItemPopupContainerEditTags_Popup(object sender, EventArgs e)
        {
            // FocusedView can be the master or any expanded detail view, so the code tests the row
            // type below rather than the view.
            var gridView = gridControl1.FocusedView as GridView;
            if (gridView == null) return;

            // Only tag names are passed, and the selector gets the full list again on every open.
            tagsSelectorControl1.SetAllTags(_TagDatabaseService.GetAll()
                .Select(p => p.Name).ToArray());
            var row = gridView.GetFocusedRow() as OpenPositionView;
            if (row != null)
                tagsSelectorControl1.SetSelectedTags(row.TagsAsArray);
            
            // Both type tests run. A row of neither type leaves the selector showing the selection
            // from its previous use.
            var item = gridView.GetFocusedRow() as PTradeView;
            if (item != null)
                tagsSelectorControl1.SetSelectedTags(item.TagsAsArray);
        }

        /// <summary>
        /// The tags editor is shared by the open-position view and the trades detail view, so the
        /// focused row may be either kind. Changes are written and announced only when the
        /// selection differs from the row's current tags. That way, closing the popup without
        /// changes raises no event.
        /// </summary>
        private void repositoryItemPopupContainerEditTags_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            var gridView = gridControl1.FocusedView as GridView;
            if (gridView == null) return;

            var row = gridView.GetFocusedRow() as OpenPositionView;
            if (row != null)
            {
                // SequenceEqual is order-sensitive. The same tags in a different order count as a
                // change, so they are written and announced.
                if (!Enumerable.SequenceEqual(row.TagsAsArray, tagsSelectorControl1.GetSelectedTags()))
                {
                    row.TagsAsArray = tagsSelectorControl1.GetSelectedTags();
                    // The scope stops the TradesChanged round trip from reloading this grid while
                    // the edited row is still focused.
                    using (_InInternalRefresh.CreateNewScope(true))
                        _UpdateService.RaiseTradesChanged();
                    // Only the master view is refreshed, so the tags column shows the new string.
                    // For a trade row, the detail view is left as it is.
                    gridView.RefreshData();
                }
            }
            else
            {
                var trade = gridView.GetFocusedRow() as PTradeView;
                if (trade != null && !Enumerable.SequenceEqual(trade.TagsAsArray, tagsSelectorControl1.GetSelectedTags()))
                {
                    trade.TagsAsArray = tagsSelectorControl1.GetSelectedTags();
                    using (_InInternalRefresh.CreateNewScope(true))
                        _UpdateService.RaiseTradesChanged();
                }
            }
        }

        /// <summary>
        /// Notes exist only on trade rows. On any other focused row, the text box keeps its
        /// previous content.
        /// </summary>
        private void repositoryItemPopupContainerEditNotes_Popup(object sender, EventArgs e)
        {
            // As with tags, the focused view may be the master or a detail view. Only a trade row
            // fills the box.
            var gridView = gridControl1.FocusedView as GridView;
            if (gridView == null) return;

            var row = gridView.GetFocusedRow() as PTradeView;
            if (row != null)
                textBoxPopupNotes.Text = row.Notes;
        }

        /// <summary>
        /// The row is written, and the change announced, only when the text actually differs.
        /// </summary>
        private void repositoryItemPopupContainerEditNotes_CloseUp(object sender,
           DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            var gridView = gridControl1.FocusedView as GridView;
            if (gridView == null) return;

            var row = gridView.GetFocusedRow() as PTradeView;
            // Plain string inequality decides. A null note against an empty box counts as a
            // change, so it is stored as an empty string and announced. A change in whitespace
            // alone also counts.
            if (row != null && row.Notes != textBoxPopupNotes.Text)
            {
                row.Notes = textBoxPopupNotes.Text;
                using (_InInternalRefresh.CreateNewScope(true))
                    _UpdateService.RaiseTradesChanged();
            }
        }

        /// <summary>
        /// Returns null when there is no master account or the filter editor holds no
        /// FilterSettings.
        /// </summary>
        protected override Dictionary<AccountExt, Dictionary<string, object>> GetSelection()
        {
            if (_AccountDatabaseService.MasterAccount() != null)
            {
                var filterSettings = barEditItemFilters.EditValue as FilterSettings;
                // The statistics use the same non-virtual filtered positions as the grid and take
                // FilterDateEnd as the cut-off.
                if (filterSettings != null)
                    return filterSettings.CreateGeneralStatistics(FilterPositions(includeVirtual:false).ToArray(), true, FilterDateEnd);
            }
            return null;
        }

        /// <summary>
        /// Any filter change reloads the rows, because the open set depends on FilterDateEnd and
        /// the filtered positions.
        /// </summary>
        protected override void OnFiltersChanged()
        {
            base.OnFiltersChanged();
            UpdateDatasource();
        }


        #region Dock state

        /// <summary>
        /// The keys written here must match those read in InitState, or a saved layout is never
        /// restored.
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            // The base state goes into the same dictionary first, so the keys below must not clash
            // with keys the base writes.
            base.SaveState(statesOnly);

            // The legs, portfolios and chart views are not saved here, so their layout always
            // comes from the designer.
            statesOnly["OpenPositionsGridLayout"] = LayoutSerializer.SerializeLayout(gridViewOpenPositions);
            statesOnly["TradesGridLayout"] = LayoutSerializer.SerializeLayout(gridViewTrades);
            statesOnly["CashTransactionsGridLayout"] = LayoutSerializer.SerializeLayout(gridViewCashTransactions);
            statesOnly["OrdersGridLayout"] = LayoutSerializer.SerializeLayout(gridViewOrders);
            statesOnly[TradingPlanSelectorWidth] = popupContainerControlTradingPlan.Width.ToString();
            statesOnly[TradingPlanSelectorHeight] = popupContainerControlTradingPlan.Height.ToString();
        }

        /// <summary>
        /// Each key is restored on its own, so one bad or missing value does not stop the others.
        /// The popup size values are parsed as Int32.
        /// </summary>
        internal override void InitState(IDictionary<string,string> statesOnly)
        {
            base.InitState(statesOnly);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "OpenPositionsGridLayout", str => LayoutSerializer.RestoreLayout(gridViewOpenPositions, str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "TradesGridLayout", str => LayoutSerializer.RestoreLayout(gridViewTrades, str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "CashTransactionsGridLayout", str => LayoutSerializer.RestoreLayout(gridViewCashTransactions, str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "OrdersGridLayout", str => LayoutSerializer.RestoreLayout(gridViewOrders, str), false);
            // Int32.Parse throws on a non-numeric value such as "12px". The popup then keeps its
            // designer size while the other keys are still restored.
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, TradingPlanSelectorWidth, str => popupContainerControlTradingPlan.Width = Int32.Parse(str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, TradingPlanSelectorHeight, str => popupContainerControlTradingPlan.Height = Int32.Parse(str), false);
        }

        #endregion // Dock state




        #region Helpers

        /// <summary>
        /// The account lookup lists only non-virtual accounts. It is refreshed whenever accounts
        /// change.
        /// </summary>
        private void UpdateAccounts()
        {
            // accountViewBindingSource is the designer's lookup source and is only tested here.
            // When it exists, the lookup gets a new binding list of non-virtual accounts in its
            // place.
            if (accountViewBindingSource != null)
                repositoryItemGridLookUpEditAccount.DataSource = _ViewFactory.CreateAccountViewBindingList(_AccountDatabaseService.GetAllNonVirtual());
        }

        /// <summary>
        /// Rebuilds the open-position rows off the UI thread and binds them once the task ends. The
        /// continuation after the await runs back on the calling context, so the binding source is
        /// only touched where it was created. It returns at once while an internal scope is active,
        /// so this panel's own change notifications do not trigger a reload of the grid they came
        /// from.
        /// </summary>
        private async void UpdateDatasource()
        {
            // An anonymous type is used as a mutable holder: the task swaps in a new instance with
            // the built list. If the task throws, the holder keeps its null list, and the grid is
            // bound to null and shows no rows.
            var result = new
            {
                virtualAccount = VirtualAccount,
                result = (BindingList<OpenPositionView>)null
            };

            // The binding source is null when this runs before InitializeComponent has created it.
            if (openPositionViewBindingSource == null || _InInternalRefresh.Current)
                return;

            // StartProgress runs only after the early-return checks, so a skipped reload never
            // shows the progress panel. EndProgress follows the binding after the await.
            StartProgress("");
            // The lambda is a plain Action, so StartNew returns a task that completes when the
            // loop or the catch ends, and the await resumes only then.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    // Only one rebuild at a time reads positions and builds views. Overlapping
                    // refreshes wait here instead of interleaving their reads.
                    lock (_DatasourceLock)
                    {
                        // The disposable calculation scope covers the whole snapshot loop and ends
                        // before the list is handed back.
                        using (_DatabaseCalculationService.StartCalculation())
                        {
                            // The list is built locally and published only through the holder at
                            // the end, so the grid never sees a half-built list.
                            List<OpenPositionView> list = new List<OpenPositionView>();

                            // Virtual accounts are left out of the source positions. A virtual
                            // account enters only through the quantity modifier below.
                            var positions = FilterPositions(includeVirtual: false);

                            // GetOpenPositions is lazy, so its date test runs position by position
                            // inside this loop, under the lock and the calculation scope.
                            var openPositions = GetOpenPositions(positions);
                            foreach (var p in openPositions)
                            {
                                // Snapshots are taken at FilterDateEnd. A position with no
                                // snapshot at that date gets no row.
                                var snap = _PositionSnapshotService.GetSnapshot(_AccountDatabaseService.Load(p.AccountID), p, FilterDateEnd, null);
                                if (snap != null)
                                {
                                    // Without a virtual account every quantity is taken as is.
                                    // With one, quantities are scaled by that account's virtual
                                    // position for the same opening trade.
                                    IQuantityModifier quantityModifier = OneQuantityModifier.One;
                                    // result.virtualAccount was captured from VirtualAccount
                                    // before the task started. Every position in one rebuild
                                    // therefore uses the same virtual account, even if the filter
                                    // changes meanwhile.
                                    if (result.virtualAccount != null)
                                        quantityModifier = QuantityModifier.Create(_AccountDatabaseService.LoadVirtualPositionByOpenTradeID(result.virtualAccount.ID, p.OpenTradeID));

                                    list.Add(_ViewFactory.CreateOpenPositionView(p, snap, quantityModifier, _AccountDatabaseService.Load(p.AccountID), null));
                                }
                            }

                            // Anonymous-type properties are read-only, so a fresh instance is
                            // created to carry the list, with the virtual account copied over
                            // unchanged.
                            result = new
                            {
                                virtualAccount = result.virtualAccount,
                                result = _ViewFactory.CreateOpenPositionViewBindingList(list)
                            };
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Catching here keeps the exception from faulting the awaited task, so the
                    // method still reaches the binding and EndProgress after a failure.
                    UiFeedbackHost.ShowExceptionReport(exc);
                }
            });
            // This runs back on the calling context after the lock is released. The task does not
            // touch the list after handing it over.
            openPositionViewBindingSource.DataSource = result.result;
            EndProgress();
        }

        /// <summary>
        /// Yields the positions that count as open for the current date filter. With all dates
        /// selected, a position counts when it is not closed. Otherwise it must start strictly
        /// before FilterDateEnd and either have no end date or end strictly after it. For example,
        /// with FilterDateEnd of the 10th, a position from the 5th to the 12th is open. One ending
        /// exactly on the 10th is not, and neither is one starting on the 10th.
        /// </summary>
        private IEnumerable<PositionExt> GetOpenPositions(IEnumerable<PositionExt> positions)
        {
            foreach (var position in positions)
            {
                // The iterator is lazy, so IsAllDateSelected and FilterDateEnd are read while the
                // caller enumerates, not when GetOpenPositions is called.
                if (IsAllDateSelected)
                {
                    // In this branch only the IsClosed flag decides, and the dates are not
                    // compared.
                    if (position.IsClosed) continue;
                    yield return position;
                }
                else
                {
                    if( position.StartDate < FilterDateEnd  &&
                        (position.EndDate == null || position.EndDate > FilterDateEnd))
                        yield return position;
                }
            }
        }

        #endregion // Helpers


        /// <summary>
        /// Only the first selected row is closed. A position with more than one leg goes through
        /// the close dialog. A single-leg position is closed by entering an exit trade.
        /// </summary>
        private void barButtonItemClosePosition_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            int[] selectedRowHandles = gridViewOpenPositions.GetSelectedRows();
            // With nothing selected the click does nothing.
            if (selectedRowHandles.Length > 0)
            {
                // A handle with no row, or a row that is not an IPositionView, ends the click
                // without a dialog.
                var view = gridViewOpenPositions.GetRow(selectedRowHandles[0]) as IPositionView;
                if (view != null)
                {
                    // For example, a two-leg spread opens ClosePositionDialog, while a position
                    // with one leg goes to the trade form in exit mode.
                    if (view.Legs.Count > 1)
                    {
                        using (var frm = new ClosePositionDialog(view, _PositionCalculationService, _AccountDatabaseService, _InstrumentDatabaseService, 
                            _TradeDatabaseService, _PositionAssignmentService, _ViewFactory, _UpdateService))
                        {
                            frm.ShowDialog();
                        }
                    }  
                    else
                    {
                        using (var frm = AppState.Resolve<AddNewTradeForm>())
                        {
                            // Setup must come before ShowDialog so the form opens in exit-trade
                            // mode for this position.
                            frm.Setup(AddNewTradeForm.FormMode.CreateNonSpreadExitTrade, view);
                            frm.ShowDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The close item is offered only for a right-click on a row whose position has no exit
        /// date. A row that is not a position view also shows it, and a click outside rows hides
        /// it.
        /// </summary>
        private void gridViewOpenPositions_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            var gridView = sender as GridView;
            if (gridView == null) return;

            // The hit test uses the view that raised the event, with the point in that view's own
            // coordinates.
            if (gridView.CalcHitInfo(e.Point).InRow)
            {
                // The focused row is read from the master view, even when the menu was raised for
                // the hit-tested view.
                var view = gridViewOpenPositions.GetRow(gridViewOpenPositions.FocusedRowHandle) as IPositionView;

                barButtonItemClosePosition.Visibility = (view == null || !view.ExitDate.HasValue)
                                                        ? DevExpress.XtraBars.BarItemVisibility.Always
                                                        : DevExpress.XtraBars.BarItemVisibility.Never;
            }
            else
                barButtonItemClosePosition.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        }

        /// <summary>
        /// Closing the trading-plan popup always raises PositionsChanged, whether or not a plan was
        /// picked. The scope keeps that raise from reloading this panel.
        /// </summary>
        private void repositoryItemPopupContainerEditTradingPlan_CloseUp(object sender, CloseUpEventArgs e)
        {
            using (_InInternalRefresh.CreateNewScope(true))
                _UpdateService.RaisePositionsChanged();
        }

        /// <summary>
        /// The plan list is refreshed before the position is set, so the selector can show a plan
        /// created since the last open.
        /// </summary>
        private void repositoryItemPopupContainerEditTradingPlan_Popup(object sender, EventArgs e)
        {
            var gridView = gridControl1.FocusedView as GridView;
            if (gridView == null) return;

            OpenPositionView row = gridView.GetFocusedRow() as OpenPositionView;
            if (row != null)
            {
                tradingPlanSelectorControl2.RefreshTradingPlans();
                tradingPlanSelectorControl2.SetPosition(row.Position);               
            }
        }

        /// <summary>
        /// The chart edit is added to the grid's repository items, so the grid disposes it along
        /// with itself. The column is locked against filtering, grouping and sorting, because its
        /// value is a chart.
        /// </summary>
        private static void CreateChartEdit(GridColumn column, ChartControl chartControl)
        {
            if (column.ColumnEdit != null) return;  // Check if edit has already been created to prevent creating repeated edits for each form

            // RepositoryItemAnyControl hosts an arbitrary control as the cell editor. Here it
            // hosts the PnL chart built around the passed chart control.
            RepositoryItemAnyControl edit = new RepositoryItemAnyControl();
            edit.Control = new SalesChart(chartControl);
            column.View.GridControl.RepositoryItems.Add(edit);  // Auto delete edit
            // This border setting applies to the view that owns the column, here the banded chart
            // view, not the master.
            column.View.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;            
            column.OptionsFilter.AllowFilter = false;
            column.OptionsColumn.AllowGroup = DefaultBoolean.False;
            column.OptionsColumn.AllowSort = DefaultBoolean.False;
            column.ColumnEdit = edit;
            // AutoHeight is set after the editor is bound. The banded chart views also get a
            // RowHeight of 300 in the designer.
            edit.AutoHeight = true;
        }

        /// <summary>
        /// Same setup as CreateChartEdit, but for the payoff diagram column.
        /// </summary>
        private static void CreatePayoffChartEdit(GridColumn column, ChartControl chartControl)
        {
            if (column.ColumnEdit != null) return;  // Check if edit has already been created to prevent creating repeated edits for each form

            RepositoryItemAnyControl edit = new RepositoryItemAnyControl();
            // Only the hosted control differs from CreateChartEdit. Every column and view setting
            // below matches it.
            edit.Control = new PayoffChartWrapper(chartControl);
            column.View.GridControl.RepositoryItems.Add(edit);  // Auto delete edit
            column.View.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            column.OptionsFilter.AllowFilter = false;
            column.OptionsColumn.AllowGroup = DefaultBoolean.False;
            column.OptionsColumn.AllowSort = DefaultBoolean.False;
            column.ColumnEdit = edit;
            edit.AutoHeight = true;
        }

        #region Designer

        /// <summary>
        /// Created first in InitializeComponent and disposed in Dispose. It owns both binding
        /// sources, the bar manager and the popup menu that were created with it.
        /// </summary>
        private IContainer components;
        private GridControl gridControl1;
        /// <summary>
        /// Bound to gridControl1. Until the first reload its DataSource is the OpenPositionView
        /// type, which gives the columns a schema but no rows.
        /// </summary>
        private BindingSource openPositionViewBindingSource;
        private GridView gridViewTrades;
        private GridColumn colShares;
        private GridColumn colPrice1;
        private GridColumn colPriceInBase;
        private GridColumn colDate1;
        private RepositoryItemDateEdit repositoryItemDateEditTrade;
        private GridColumn colAmount;
        private GridColumn colAmountInBase;
        private GridColumn colExchange;
        private GridColumn colRate;
        private GridColumn colCommission1;
        private GridColumn colCommissionInBase1;
        private GridColumn colTradeDirection;
        private RepositoryItemLongOrShort repositoryItemLongOrShort1;
        private GridColumn colTicker1;
        private GridColumn colDescription;
        private GridColumn colUnderlyingSymbol1;
        private RepositoryItemCurrencyEditor repositoryItemCurrencyEditor1;
        private GridColumn colISOCurrencySymbol;
        private GridColumn colType1;
        private GridColumn colMultiplier;
        private GridColumn colExpirationDate1;
        private RepositoryItemDateEdit repositoryItemDateEditExpiration;
        private GridColumn colOptType;
        private RepositoryItemOptionType repositoryItemOptionType1;
        private GridColumn colStrike1;
        private GridColumn colTagsAsString;
        private GridView gridViewCashTransactions;
        private GridColumn colDate2;
        private GridColumn colValue;
        private GridColumn colConversionRate;
        private GridColumn colValueInBase;
        private GridColumn colType2;
        private RepositoryItemCashTransactionType repositoryItemCashTransactionType1;
        private GridColumn colDescription1;
        private GridColumn colCurrency1;
        private GridView gridViewOrders;
        private GridColumn colDate;
        private GridColumn colPrice;
        private GridColumn colOrderType;
        private RepositoryItemStopTarget repositoryItemStopTarget1;
        /// <summary>
        /// MainView of gridControl1. The other grid views are detail levels reached through the
        /// relation names set in InitializeComponent.
        /// </summary>
        private GridView gridViewOpenPositions;
        private GridColumn colTicker;
        private GridColumn colCommission;
        private GridColumn colCommissionInBase;
        private GridColumn colEntryDate;
        private GridColumn colLastTradeDate;
        private GridColumn colLongOrShort;
        private GridColumn colProfit;
        private GridColumn colProfitInBase;
        private GridColumn colNetProfit;
        private GridColumn colNetProfitInBase;
        private GridColumn colOffset;
        private GridColumn colOffsetInBase;
        private GridColumn colStop;
        private GridColumn colTarget;
        private GridColumn colExpirationDate;
        private GridColumn colOptionType;
        private GridColumn colType;
        private RepositoryItemAssetCategory repositoryItemAssetCategory1;
        private GridColumn colUnderlyingSymbol;
        private GridColumn colStrike;
        private GridColumn colInitialRisk;
        private GridColumn colInitialRiskPercent;
        private GridColumn colCurrentRisk;
        private GridColumn colCurrentRiskPercent;
        private GridColumn colCurrency;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private DevExpress.XtraBars.PopupMenu popupMenu1;
        private RepositoryItemDateEdit repositoryItemDateEditOrders;
        private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;
        private PopupContainerControl popupContainerControlNotes;
        private TextBox textBoxPopupNotes;
        private PopupContainerControl popupContainerControlTags;
        /// <summary>
        /// One selector serves both tags columns. Its Popup handler resets the full tag list each
        /// time before setting the selection.
        /// </summary>
        private TagsSelectorControl tagsSelectorControl1;
        private RepositoryItemPopupContainerEdit repositoryItemPopupContainerEditTags;
        private GridColumn colNotes;
        private RepositoryItemPopupContainerEdit repositoryItemPopupContainerEditNotes;
        private GridColumn colTagsAsString1;
        private GridColumn colOpenShares;
        private GridColumn colOpenAmount;
        private GridColumn colOpenAmountInBase;
        private GridColumn colAveragePrice;
        private GridColumn colLastPrice;
        private RepositoryItemTradeDirection repositoryItemTradeDirection1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemClosePosition;
        private GridColumn colAccountID;
        private RepositoryItemGridLookUpEdit repositoryItemGridLookUpEditAccount;
        /// <summary>
        /// Starts as the designer lookup source typed as AccountView, and is replaced on the lookup
        /// by UpdateAccounts.
        /// </summary>
        private BindingSource accountViewBindingSource;
        private GridView repositoryItemGridLookUpEdit1View;
        private GridColumn colRealizedProfit;
        private GridColumn colRealizedProfitInBase;
        private GridColumn colUnrealizedProfitPercentage;
        private GridColumn colTimeOpen;
        /// <summary>
        /// Its size is written by SaveState and restored by InitState under the two constant keys.
        /// </summary>
        private PopupContainerControl popupContainerControlTradingPlan;
        private GridColumn colTradingPlan;
        private RepositoryItemPopupContainerEdit repositoryItemPopupContainerEditTradingPlan;
        private GridColumn colSpreadType;
        private LegacyOptionTypeEditor repositoryItemLongOrShort2;
        private RepositoryItemQuantityTextEdit repositoryItemQuantityTextEdit1;
        private GridView gridViewPortfolios;
        private GridColumn colName;
        private GridColumn colPercentage;
        private GridView gridViewLegs;
        private GridColumn colTicker2;
        private GridColumn colAssetCategory;
        private GridColumn colPositionDirection;
        private GridColumn colQuantity;
        private GridColumn colOptionType1;
        private GridColumn colStrike2;
        private GridColumn colProfit1;
        private GridColumn colProfitInBase1;
        private GridColumn colNetProfit1;
        private GridColumn colNetProfitInBase1;
        private GridColumn colCommission2;
        private GridColumn colCommissionInBase2;
        private GridColumn colCurrency2;
        private GridColumn colAmount1;
        private GridColumn colAmountInBase1;
        private GridColumn colAverageOpenPrice;
        private GridColumn colEntryDate1;
        private BandedGridView bandedGridView1;
        private GridBand gridBand1;
        /// <summary>
        /// An unbound object column. Its cells are drawn by the chart editor set up in
        /// CreateChartEdit, and that column is locked against filtering, grouping and sorting.
        /// </summary>
        private BandedGridColumn colData;
        private ChartControl chartControl1;
        private BandedGridView bandedGridView2;
        private GridBand gridBand2;
        private BandedGridColumn colDataPayoff;
        private ChartControl chartControl2;
        private GridColumn colDescription2;
        private RepositoryItemTextEdit repositoryItemTextEdit1;
        private TradingPlanSelectorControl tradingPlanSelectorControl2;

        /// <summary>
        /// Only the components container is disposed explicitly. Controls added to this control's
        /// Controls collection are disposed by the base Dispose.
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
        /// Builds gridControl1 with seven detail levels keyed by the relation names Trades, Orders,
        /// CashTransactions, Portfolios_NO, Legs, PnLChart and PayoffDiagram.
        /// ShowOnlyPredefinedDetails limits expansion to these levels. Price columns share
        /// repositoryItemPriceTextEdit1, whose FormatSettings starts as null until OnLoad sets it.
        /// The tags popup editor is attached to the tags columns of both the trades and the master
        /// view, and the orders view allows adding and deleting rows through a new-item row at the
        /// top.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OpenPositionListDockContent));
            GridLevelNode gridLevelNode1 = new GridLevelNode();
            GridLevelNode gridLevelNode2 = new GridLevelNode();
            GridLevelNode gridLevelNode3 = new GridLevelNode();
            GridLevelNode gridLevelNode4 = new GridLevelNode();
            GridLevelNode gridLevelNode5 = new GridLevelNode();
            GridLevelNode gridLevelNode6 = new GridLevelNode();
            GridLevelNode gridLevelNode7 = new GridLevelNode();
            this.gridViewTrades = new GridView();
            this.colShares = new GridColumn();
            this.colPrice1 = new GridColumn();
            this.repositoryItemPriceTextEdit1 = new RepositoryItemPriceTextEdit();
            this.colPriceInBase = new GridColumn();
            this.colDate1 = new GridColumn();
            this.repositoryItemDateEditTrade = new RepositoryItemDateEdit();
            this.colAmount = new GridColumn();
            this.colAmountInBase = new GridColumn();
            this.colExchange = new GridColumn();
            this.colRate = new GridColumn();
            this.colCommission1 = new GridColumn();
            this.colCommissionInBase1 = new GridColumn();
            this.colTradeDirection = new GridColumn();
            this.repositoryItemTradeDirection1 = new RepositoryItemTradeDirection();
            this.colTicker1 = new GridColumn();
            this.colDescription = new GridColumn();
            this.colUnderlyingSymbol1 = new GridColumn();
            this.repositoryItemCurrencyEditor1 = new RepositoryItemCurrencyEditor();
            this.colISOCurrencySymbol = new GridColumn();
            this.colType1 = new GridColumn();
            this.repositoryItemAssetCategory1 = new RepositoryItemAssetCategory();
            this.colMultiplier = new GridColumn();
            this.colExpirationDate1 = new GridColumn();
            this.repositoryItemDateEditExpiration = new RepositoryItemDateEdit();
            this.colOptType = new GridColumn();
            this.repositoryItemOptionType1 = new RepositoryItemOptionType();
            this.colStrike1 = new GridColumn();
            this.colTagsAsString = new GridColumn();
            this.repositoryItemPopupContainerEditTags = new RepositoryItemPopupContainerEdit();
            this.popupContainerControlTags = new PopupContainerControl();
            this.tagsSelectorControl1 = new TagsSelectorControl();
            this.colNotes = new GridColumn();
            this.repositoryItemPopupContainerEditNotes = new RepositoryItemPopupContainerEdit();
            this.popupContainerControlNotes = new PopupContainerControl();
            this.textBoxPopupNotes = new TextBox();
            this.gridControl1 = new GridControl();
            this.openPositionViewBindingSource = new BindingSource(this.components);
            this.gridViewOrders = new GridView();
            this.colDate = new GridColumn();
            this.repositoryItemDateEditOrders = new RepositoryItemDateEdit();
            this.colPrice = new GridColumn();
            this.colOrderType = new GridColumn();
            this.repositoryItemStopTarget1 = new RepositoryItemStopTarget();
            this.gridViewCashTransactions = new GridView();
            this.colDate2 = new GridColumn();
            this.colValue = new GridColumn();
            this.colConversionRate = new GridColumn();
            this.colValueInBase = new GridColumn();
            this.colType2 = new GridColumn();
            this.repositoryItemCashTransactionType1 = new RepositoryItemCashTransactionType();
            this.colDescription1 = new GridColumn();
            this.colCurrency1 = new GridColumn();
            this.gridViewPortfolios = new GridView();
            this.colName = new GridColumn();
            this.colPercentage = new GridColumn();
            this.gridViewLegs = new GridView();
            this.colTicker2 = new GridColumn();
            this.colAssetCategory = new GridColumn();
            this.colPositionDirection = new GridColumn();
            this.repositoryItemLongOrShort1 = new RepositoryItemLongOrShort();
            this.colEntryDate1 = new GridColumn();
            this.colQuantity = new GridColumn();
            this.colAverageOpenPrice = new GridColumn();
            this.colOptionType1 = new GridColumn();
            this.colStrike2 = new GridColumn();
            this.colProfit1 = new GridColumn();
            this.colProfitInBase1 = new GridColumn();
            this.colNetProfit1 = new GridColumn();
            this.colNetProfitInBase1 = new GridColumn();
            this.colCommission2 = new GridColumn();
            this.colCommissionInBase2 = new GridColumn();
            this.colCurrency2 = new GridColumn();
            this.colAmount1 = new GridColumn();
            this.colAmountInBase1 = new GridColumn();
            this.bandedGridView1 = new BandedGridView();
            this.gridBand1 = new GridBand();
            this.colData = new BandedGridColumn();
            this.bandedGridView2 = new BandedGridView();
            this.gridBand2 = new GridBand();
            this.colDataPayoff = new BandedGridColumn();
            this.gridViewOpenPositions = new GridView();
            this.colTicker = new GridColumn();
            this.colOpenShares = new GridColumn();
            this.colCommission = new GridColumn();
            this.colCommissionInBase = new GridColumn();
            this.colEntryDate = new GridColumn();
            this.colLastTradeDate = new GridColumn();
            this.colLongOrShort = new GridColumn();
            this.colProfit = new GridColumn();
            this.colProfitInBase = new GridColumn();
            this.colNetProfit = new GridColumn();
            this.colNetProfitInBase = new GridColumn();
            this.colRealizedProfit = new GridColumn();
            this.colRealizedProfitInBase = new GridColumn();
            this.colOffset = new GridColumn();
            this.colOffsetInBase = new GridColumn();
            this.colStop = new GridColumn();
            this.colTarget = new GridColumn();
            this.colExpirationDate = new GridColumn();
            this.colOptionType = new GridColumn();
            this.colType = new GridColumn();
            this.colUnderlyingSymbol = new GridColumn();
            this.colStrike = new GridColumn();
            this.colInitialRisk = new GridColumn();
            this.colInitialRiskPercent = new GridColumn();
            this.colCurrentRisk = new GridColumn();
            this.colCurrentRiskPercent = new GridColumn();
            this.colCurrency = new GridColumn();
            this.colTagsAsString1 = new GridColumn();
            this.colOpenAmount = new GridColumn();
            this.colOpenAmountInBase = new GridColumn();
            this.colAveragePrice = new GridColumn();
            this.colLastPrice = new GridColumn();
            this.colAccountID = new GridColumn();
            this.repositoryItemGridLookUpEditAccount = new RepositoryItemGridLookUpEdit();
            this.accountViewBindingSource = new BindingSource(this.components);
            this.repositoryItemGridLookUpEdit1View = new GridView();
            this.colUnrealizedProfitPercentage = new GridColumn();
            this.colTimeOpen = new GridColumn();
            this.colTradingPlan = new GridColumn();
            this.repositoryItemPopupContainerEditTradingPlan = new RepositoryItemPopupContainerEdit();
            this.popupContainerControlTradingPlan = new PopupContainerControl();
            this.tradingPlanSelectorControl2 = new TradingPlanSelectorControl();
            this.colSpreadType = new GridColumn();
            this.repositoryItemTextEdit1 = new RepositoryItemTextEdit();
            this.colDescription2 = new GridColumn();
            this.repositoryItemLongOrShort2 = new LegacyOptionTypeEditor();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            this.barButtonItemClosePosition = new DevExpress.XtraBars.BarButtonItem();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.chartControl1 = new ChartControl();
            this.chartControl2 = new ChartControl();
            ((ISupportInitialize)(this.gridViewTrades)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemPriceTextEdit1)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemDateEditTrade)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemDateEditTrade.CalendarTimeProperties)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemTradeDirection1)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemCurrencyEditor1)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemAssetCategory1)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemDateEditExpiration)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemDateEditExpiration.CalendarTimeProperties)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemOptionType1)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemPopupContainerEditTags)).BeginInit();
            ((ISupportInitialize)(this.popupContainerControlTags)).BeginInit();
            this.popupContainerControlTags.SuspendLayout();
            ((ISupportInitialize)(this.repositoryItemPopupContainerEditNotes)).BeginInit();
            ((ISupportInitialize)(this.popupContainerControlNotes)).BeginInit();
            this.popupContainerControlNotes.SuspendLayout();
            ((ISupportInitialize)(this.gridControl1)).BeginInit();
            ((ISupportInitialize)(this.openPositionViewBindingSource)).BeginInit();
            ((ISupportInitialize)(this.gridViewOrders)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemDateEditOrders)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemDateEditOrders.CalendarTimeProperties)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemStopTarget1)).BeginInit();
            ((ISupportInitialize)(this.gridViewCashTransactions)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemCashTransactionType1)).BeginInit();
            ((ISupportInitialize)(this.gridViewPortfolios)).BeginInit();
            ((ISupportInitialize)(this.gridViewLegs)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemLongOrShort1)).BeginInit();
            ((ISupportInitialize)(this.bandedGridView1)).BeginInit();
            ((ISupportInitialize)(this.bandedGridView2)).BeginInit();
            ((ISupportInitialize)(this.gridViewOpenPositions)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemGridLookUpEditAccount)).BeginInit();
            ((ISupportInitialize)(this.accountViewBindingSource)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemGridLookUpEdit1View)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemPopupContainerEditTradingPlan)).BeginInit();
            ((ISupportInitialize)(this.popupContainerControlTradingPlan)).BeginInit();
            this.popupContainerControlTradingPlan.SuspendLayout();
            ((ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((ISupportInitialize)(this.repositoryItemLongOrShort2)).BeginInit();
            ((ISupportInitialize)(this.barManager1)).BeginInit();
            ((ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((ISupportInitialize)(this.chartControl1)).BeginInit();
            ((ISupportInitialize)(this.chartControl2)).BeginInit();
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
            // gridViewTrades
            // 
            this.gridViewTrades.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.gridViewTrades.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.Wrap;
            resources.ApplyResources(this.gridViewTrades, "gridViewTrades");
            this.gridViewTrades.Columns.AddRange(new GridColumn[] {
                this.colShares,
                this.colPrice1,
                this.colPriceInBase,
                this.colDate1,
                this.colAmount,
                this.colAmountInBase,
                this.colExchange,
                this.colRate,
                this.colCommission1,
                this.colCommissionInBase1,
                this.colTradeDirection,
                this.colTicker1,
                this.colDescription,
                this.colUnderlyingSymbol1,
                this.colISOCurrencySymbol,
                this.colType1,
                this.colMultiplier,
                this.colExpirationDate1,
                this.colOptType,
                this.colStrike1,
                this.colTagsAsString,
                this.colNotes});
            this.gridViewTrades.GridControl = this.gridControl1;
            this.gridViewTrades.Name = "gridViewTrades";
            this.gridViewTrades.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridViewTrades.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.gridViewTrades.OptionsCustomization.AllowFilter = false;
            this.gridViewTrades.OptionsFilter.AllowFilterEditor = false;
            this.gridViewTrades.OptionsLayout.StoreAllOptions = true;
            this.gridViewTrades.OptionsLayout.StoreAppearance = true;
            this.gridViewTrades.OptionsMenu.ShowGroupSummaryEditorItem = true;
            this.gridViewTrades.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewTrades.OptionsView.ShowGroupPanel = false;
            this.gridViewTrades.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            // 
            // colShares
            // 
            resources.ApplyResources(this.colShares, "colShares");
            this.colShares.DisplayFormat.FormatString = "G29";
            this.colShares.DisplayFormat.FormatType = FormatType.Custom;
            this.colShares.FieldName = "Shares";
            this.colShares.Name = "colShares";
            this.colShares.OptionsColumn.AllowEdit = false;
            this.colShares.OptionsColumn.ReadOnly = true;
            // 
            // colPrice1
            // 
            resources.ApplyResources(this.colPrice1, "colPrice1");
            this.colPrice1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colPrice1.FieldName = "Price";
            this.colPrice1.Name = "colPrice1";
            this.colPrice1.OptionsColumn.AllowEdit = false;
            this.colPrice1.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemPriceTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
            this.repositoryItemPriceTextEdit1.FormatSettings = null;
            this.repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
            // 
            // colPriceInBase
            // 
            resources.ApplyResources(this.colPriceInBase, "colPriceInBase");
            this.colPriceInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colPriceInBase.FieldName = "PriceInBase";
            this.colPriceInBase.Name = "colPriceInBase";
            this.colPriceInBase.OptionsColumn.AllowEdit = false;
            this.colPriceInBase.OptionsColumn.ReadOnly = true;
            // 
            // colDate1
            // 
            resources.ApplyResources(this.colDate1, "colDate1");
            this.colDate1.ColumnEdit = this.repositoryItemDateEditTrade;
            this.colDate1.DisplayFormat.FormatString = "g";
            this.colDate1.DisplayFormat.FormatType = FormatType.DateTime;
            this.colDate1.FieldName = "Date";
            this.colDate1.Name = "colDate1";
            this.colDate1.OptionsColumn.AllowEdit = false;
            this.colDate1.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemDateEditTrade
            // 
            resources.ApplyResources(this.repositoryItemDateEditTrade, "repositoryItemDateEditTrade");
            this.repositoryItemDateEditTrade.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("repositoryItemDateEditTrade.Buttons"))))});
            this.repositoryItemDateEditTrade.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            this.repositoryItemDateEditTrade.Name = "repositoryItemDateEditTrade";
            // 
            // colAmount
            // 
            resources.ApplyResources(this.colAmount, "colAmount");
            this.colAmount.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAmount.FieldName = "Amount";
            this.colAmount.Name = "colAmount";
            this.colAmount.OptionsColumn.AllowEdit = false;
            this.colAmount.OptionsColumn.ReadOnly = true;
            // 
            // colAmountInBase
            // 
            resources.ApplyResources(this.colAmountInBase, "colAmountInBase");
            this.colAmountInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAmountInBase.FieldName = "AmountInBase";
            this.colAmountInBase.Name = "colAmountInBase";
            this.colAmountInBase.OptionsColumn.AllowEdit = false;
            this.colAmountInBase.OptionsColumn.ReadOnly = true;
            // 
            // colExchange
            // 
            resources.ApplyResources(this.colExchange, "colExchange");
            this.colExchange.FieldName = "Exchange";
            this.colExchange.Name = "colExchange";
            this.colExchange.OptionsColumn.AllowEdit = false;
            this.colExchange.OptionsColumn.ReadOnly = true;
            // 
            // colRate
            // 
            resources.ApplyResources(this.colRate, "colRate");
            this.colRate.DisplayFormat.FormatString = "G29";
            this.colRate.DisplayFormat.FormatType = FormatType.Custom;
            this.colRate.FieldName = "Rate";
            this.colRate.Name = "colRate";
            this.colRate.OptionsColumn.ReadOnly = true;
            // 
            // colCommission1
            // 
            resources.ApplyResources(this.colCommission1, "colCommission1");
            this.colCommission1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCommission1.FieldName = "Commission";
            this.colCommission1.Name = "colCommission1";
            this.colCommission1.OptionsColumn.AllowEdit = false;
            this.colCommission1.OptionsColumn.ReadOnly = true;
            // 
            // colCommissionInBase1
            // 
            resources.ApplyResources(this.colCommissionInBase1, "colCommissionInBase1");
            this.colCommissionInBase1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCommissionInBase1.FieldName = "CommissionInBase";
            this.colCommissionInBase1.Name = "colCommissionInBase1";
            this.colCommissionInBase1.OptionsColumn.AllowEdit = false;
            this.colCommissionInBase1.OptionsColumn.ReadOnly = true;
            // 
            // colTradeDirection
            // 
            resources.ApplyResources(this.colTradeDirection, "colTradeDirection");
            this.colTradeDirection.ColumnEdit = this.repositoryItemTradeDirection1;
            this.colTradeDirection.FieldName = "TradeDirection";
            this.colTradeDirection.Name = "colTradeDirection";
            this.colTradeDirection.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemTradeDirection1
            // 
            resources.ApplyResources(this.repositoryItemTradeDirection1, "repositoryItemTradeDirection1");
            this.repositoryItemTradeDirection1.Name = "repositoryItemTradeDirection1";
            // 
            // colTicker1
            // 
            resources.ApplyResources(this.colTicker1, "colTicker1");
            this.colTicker1.FieldName = "Ticker";
            this.colTicker1.Name = "colTicker1";
            this.colTicker1.OptionsColumn.ReadOnly = true;
            // 
            // colDescription
            // 
            resources.ApplyResources(this.colDescription, "colDescription");
            this.colDescription.FieldName = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.OptionsColumn.ReadOnly = true;
            // 
            // colUnderlyingSymbol1
            // 
            resources.ApplyResources(this.colUnderlyingSymbol1, "colUnderlyingSymbol1");
            this.colUnderlyingSymbol1.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colUnderlyingSymbol1.FieldName = "UnderlyingSymbol";
            this.colUnderlyingSymbol1.Name = "colUnderlyingSymbol1";
            this.colUnderlyingSymbol1.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemCurrencyEditor1
            // 
            resources.ApplyResources(this.repositoryItemCurrencyEditor1, "repositoryItemCurrencyEditor1");
            this.repositoryItemCurrencyEditor1.Name = "repositoryItemCurrencyEditor1";
            this.repositoryItemCurrencyEditor1.UseLongNames = false;
            this.repositoryItemCurrencyEditor1.UseSmallImagesOny = false;
            // 
            // colISOCurrencySymbol
            // 
            resources.ApplyResources(this.colISOCurrencySymbol, "colISOCurrencySymbol");
            this.colISOCurrencySymbol.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colISOCurrencySymbol.FieldName = "ISOCurrencySymbol";
            this.colISOCurrencySymbol.Name = "colISOCurrencySymbol";
            this.colISOCurrencySymbol.OptionsColumn.ReadOnly = true;
            // 
            // colType1
            // 
            resources.ApplyResources(this.colType1, "colType1");
            this.colType1.ColumnEdit = this.repositoryItemAssetCategory1;
            this.colType1.FieldName = "Type";
            this.colType1.Name = "colType1";
            this.colType1.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemAssetCategory1
            // 
            resources.ApplyResources(this.repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
            this.repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
            this.repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
            // 
            // colMultiplier
            // 
            resources.ApplyResources(this.colMultiplier, "colMultiplier");
            this.colMultiplier.FieldName = "Multiplier";
            this.colMultiplier.Name = "colMultiplier";
            this.colMultiplier.OptionsColumn.AllowEdit = false;
            this.colMultiplier.OptionsColumn.ReadOnly = true;
            // 
            // colExpirationDate1
            // 
            resources.ApplyResources(this.colExpirationDate1, "colExpirationDate1");
            this.colExpirationDate1.ColumnEdit = this.repositoryItemDateEditExpiration;
            this.colExpirationDate1.FieldName = "ExpirationDate";
            this.colExpirationDate1.Name = "colExpirationDate1";
            this.colExpirationDate1.OptionsColumn.AllowEdit = false;
            this.colExpirationDate1.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemDateEditExpiration
            // 
            resources.ApplyResources(this.repositoryItemDateEditExpiration, "repositoryItemDateEditExpiration");
            this.repositoryItemDateEditExpiration.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("repositoryItemDateEditExpiration.Buttons"))))});
            this.repositoryItemDateEditExpiration.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            this.repositoryItemDateEditExpiration.Name = "repositoryItemDateEditExpiration";
            // 
            // colOptType
            // 
            resources.ApplyResources(this.colOptType, "colOptType");
            this.colOptType.ColumnEdit = this.repositoryItemOptionType1;
            this.colOptType.FieldName = "OptType";
            this.colOptType.Name = "colOptType";
            this.colOptType.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemOptionType1
            // 
            resources.ApplyResources(this.repositoryItemOptionType1, "repositoryItemOptionType1");
            this.repositoryItemOptionType1.Name = "repositoryItemOptionType1";
            // 
            // colStrike1
            // 
            resources.ApplyResources(this.colStrike1, "colStrike1");
            this.colStrike1.DisplayFormat.FormatString = "G29";
            this.colStrike1.DisplayFormat.FormatType = FormatType.Custom;
            this.colStrike1.FieldName = "Strike";
            this.colStrike1.Name = "colStrike1";
            this.colStrike1.OptionsColumn.AllowEdit = false;
            this.colStrike1.OptionsColumn.ReadOnly = true;
            // 
            // colTagsAsString
            // 
            resources.ApplyResources(this.colTagsAsString, "colTagsAsString");
            this.colTagsAsString.ColumnEdit = this.repositoryItemPopupContainerEditTags;
            this.colTagsAsString.FieldName = "TagsAsString";
            this.colTagsAsString.Name = "colTagsAsString";
            // 
            // repositoryItemPopupContainerEditTags
            // 
            resources.ApplyResources(this.repositoryItemPopupContainerEditTags, "repositoryItemPopupContainerEditTags");
            this.repositoryItemPopupContainerEditTags.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEditTags.Buttons"))))});
            this.repositoryItemPopupContainerEditTags.Name = "repositoryItemPopupContainerEditTags";
            this.repositoryItemPopupContainerEditTags.PopupControl = this.popupContainerControlTags;
            this.repositoryItemPopupContainerEditTags.CloseUp += new CloseUpEventHandler(this.repositoryItemPopupContainerEditTags_CloseUp);
            this.repositoryItemPopupContainerEditTags.Popup += new EventHandler(this.repositoryItemPopupContainerEditTags_Popup);
            // 
            // popupContainerControlTags
            // 
            this.popupContainerControlTags.Controls.Add(this.tagsSelectorControl1);
            resources.ApplyResources(this.popupContainerControlTags, "popupContainerControlTags");
            this.popupContainerControlTags.Name = "popupContainerControlTags";
            // 
            // tagsSelectorControl1
            // 
            this.tagsSelectorControl1.AllowDrop = true;
            this.tagsSelectorControl1.SetAllTags(new string[0]);
            resources.ApplyResources(this.tagsSelectorControl1, "tagsSelectorControl1");
            this.tagsSelectorControl1.Name = "tagsSelectorControl1";
            this.tagsSelectorControl1.SetSelectedTags(new string[0]);
            // 
            // colNotes
            // 
            resources.ApplyResources(this.colNotes, "colNotes");
            this.colNotes.ColumnEdit = this.repositoryItemPopupContainerEditNotes;
            this.colNotes.FieldName = "Notes";
            this.colNotes.Name = "colNotes";
            // 
            // repositoryItemPopupContainerEditNotes
            // 
            resources.ApplyResources(this.repositoryItemPopupContainerEditNotes, "repositoryItemPopupContainerEditNotes");
            this.repositoryItemPopupContainerEditNotes.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEditNotes.Buttons"))))});
            this.repositoryItemPopupContainerEditNotes.Name = "repositoryItemPopupContainerEditNotes";
            this.repositoryItemPopupContainerEditNotes.PopupControl = this.popupContainerControlNotes;
            this.repositoryItemPopupContainerEditNotes.CloseUp += new CloseUpEventHandler(this.repositoryItemPopupContainerEditNotes_CloseUp);
            this.repositoryItemPopupContainerEditNotes.Popup += new EventHandler(this.repositoryItemPopupContainerEditNotes_Popup);
            // 
            // popupContainerControlNotes
            // 
            this.popupContainerControlNotes.Controls.Add(this.textBoxPopupNotes);
            resources.ApplyResources(this.popupContainerControlNotes, "popupContainerControlNotes");
            this.popupContainerControlNotes.Name = "popupContainerControlNotes";
            // 
            // textBoxPopupNotes
            // 
            resources.ApplyResources(this.textBoxPopupNotes, "textBoxPopupNotes");
            this.textBoxPopupNotes.Name = "textBoxPopupNotes";
            // 
            // gridControl1
            // 
            this.gridControl1.DataSource = this.openPositionViewBindingSource;
            resources.ApplyResources(this.gridControl1, "gridControl1");
            gridLevelNode1.LevelTemplate = this.gridViewTrades;
            gridLevelNode1.RelationName = "Trades";
            gridLevelNode2.LevelTemplate = this.gridViewOrders;
            gridLevelNode2.RelationName = "Orders";
            gridLevelNode3.LevelTemplate = this.gridViewCashTransactions;
            gridLevelNode3.RelationName = "CashTransactions";
            gridLevelNode4.LevelTemplate = this.gridViewPortfolios;
            gridLevelNode4.RelationName = "Portfolios_NO";
            gridLevelNode5.LevelTemplate = this.gridViewLegs;
            gridLevelNode5.RelationName = "Legs";
            gridLevelNode6.LevelTemplate = this.bandedGridView1;
            gridLevelNode6.RelationName = "PnLChart";
            gridLevelNode7.LevelTemplate = this.bandedGridView2;
            gridLevelNode7.RelationName = "PayoffDiagram";
            this.gridControl1.LevelTree.Nodes.AddRange(new GridLevelNode[] {
                gridLevelNode1,
                gridLevelNode2,
                gridLevelNode3,
                gridLevelNode4,
                gridLevelNode5,
                gridLevelNode6,
                gridLevelNode7});
            this.gridControl1.MainView = this.gridViewOpenPositions;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new RepositoryItem[] {
                this.repositoryItemDateEditTrade,
                this.repositoryItemLongOrShort1,
                this.repositoryItemDateEditExpiration,
                this.repositoryItemOptionType1,
                this.repositoryItemAssetCategory1,
                this.repositoryItemCurrencyEditor1,
                this.repositoryItemStopTarget1,
                this.repositoryItemCashTransactionType1,
                this.repositoryItemDateEditOrders,
                this.repositoryItemPriceTextEdit1,
                this.repositoryItemPopupContainerEditTags,
                this.repositoryItemPopupContainerEditNotes,
                this.repositoryItemTradeDirection1,
                this.repositoryItemGridLookUpEditAccount,
                this.repositoryItemPopupContainerEditTradingPlan,
                this.repositoryItemLongOrShort2,
                this.repositoryItemTextEdit1});
            this.gridControl1.ShowOnlyPredefinedDetails = true;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                this.gridViewOrders,
                this.gridViewCashTransactions,
                this.gridViewPortfolios,
                this.gridViewLegs,
                this.bandedGridView1,
                this.bandedGridView2,
                this.gridViewOpenPositions,
                this.gridViewTrades});
            // 
            // openPositionViewBindingSource
            // 
            this.openPositionViewBindingSource.DataSource = typeof(OpenPositionView);
            // 
            // gridViewOrders
            // 
            this.gridViewOrders.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.gridViewOrders.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.Wrap;
            resources.ApplyResources(this.gridViewOrders, "gridViewOrders");
            this.gridViewOrders.Columns.AddRange(new GridColumn[] {
                this.colDate,
                this.colPrice,
                this.colOrderType});
            this.gridViewOrders.GridControl = this.gridControl1;
            this.gridViewOrders.Name = "gridViewOrders";
            this.gridViewOrders.OptionsBehavior.AllowAddRows = DefaultBoolean.True;
            this.gridViewOrders.OptionsBehavior.AllowDeleteRows = DefaultBoolean.True;
            this.gridViewOrders.OptionsCustomization.AllowFilter = false;
            this.gridViewOrders.OptionsFilter.AllowFilterEditor = false;
            this.gridViewOrders.OptionsLayout.StoreAllOptions = true;
            this.gridViewOrders.OptionsLayout.StoreAppearance = true;
            this.gridViewOrders.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewOrders.OptionsView.NewItemRowPosition = NewItemRowPosition.Top;
            this.gridViewOrders.OptionsView.ShowGroupPanel = false;
            this.gridViewOrders.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            // 
            // colDate
            // 
            resources.ApplyResources(this.colDate, "colDate");
            this.colDate.ColumnEdit = this.repositoryItemDateEditOrders;
            this.colDate.DisplayFormat.FormatString = "g";
            this.colDate.DisplayFormat.FormatType = FormatType.DateTime;
            this.colDate.FieldName = "Date";
            this.colDate.Name = "colDate";
            // 
            // repositoryItemDateEditOrders
            // 
            resources.ApplyResources(this.repositoryItemDateEditOrders, "repositoryItemDateEditOrders");
            this.repositoryItemDateEditOrders.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("repositoryItemDateEditOrders.Buttons"))))});
            this.repositoryItemDateEditOrders.CalendarTimeEditing = DefaultBoolean.True;
            this.repositoryItemDateEditOrders.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            this.repositoryItemDateEditOrders.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Classic;
            this.repositoryItemDateEditOrders.DisplayFormat.FormatString = "g";
            this.repositoryItemDateEditOrders.DisplayFormat.FormatType = FormatType.DateTime;
            this.repositoryItemDateEditOrders.EditFormat.FormatString = "g";
            this.repositoryItemDateEditOrders.EditFormat.FormatType = FormatType.DateTime;
            this.repositoryItemDateEditOrders.Name = "repositoryItemDateEditOrders";
            this.repositoryItemDateEditOrders.VistaDisplayMode = DefaultBoolean.True;
            // 
            // colPrice
            // 
            resources.ApplyResources(this.colPrice, "colPrice");
            this.colPrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colPrice.DisplayFormat.FormatType = FormatType.Numeric;
            this.colPrice.FieldName = "Price";
            this.colPrice.Name = "colPrice";
            // 
            // colOrderType
            // 
            resources.ApplyResources(this.colOrderType, "colOrderType");
            this.colOrderType.ColumnEdit = this.repositoryItemStopTarget1;
            this.colOrderType.FieldName = "OrderType";
            this.colOrderType.Name = "colOrderType";
            // 
            // repositoryItemStopTarget1
            // 
            resources.ApplyResources(this.repositoryItemStopTarget1, "repositoryItemStopTarget1");
            this.repositoryItemStopTarget1.Name = "repositoryItemStopTarget1";
            // 
            // gridViewCashTransactions
            // 
            this.gridViewCashTransactions.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.gridViewCashTransactions.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.Wrap;
            resources.ApplyResources(this.gridViewCashTransactions, "gridViewCashTransactions");
            this.gridViewCashTransactions.Columns.AddRange(new GridColumn[] {
                this.colDate2,
                this.colValue,
                this.colConversionRate,
                this.colValueInBase,
                this.colType2,
                this.colDescription1,
                this.colCurrency1});
            this.gridViewCashTransactions.GridControl = this.gridControl1;
            this.gridViewCashTransactions.Name = "gridViewCashTransactions";
            this.gridViewCashTransactions.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridViewCashTransactions.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.gridViewCashTransactions.OptionsBehavior.ReadOnly = true;
            this.gridViewCashTransactions.OptionsCustomization.AllowFilter = false;
            this.gridViewCashTransactions.OptionsFilter.AllowFilterEditor = false;
            this.gridViewCashTransactions.OptionsLayout.StoreAllOptions = true;
            this.gridViewCashTransactions.OptionsLayout.StoreAppearance = true;
            this.gridViewCashTransactions.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewCashTransactions.OptionsView.ShowGroupPanel = false;
            this.gridViewCashTransactions.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            // 
            // colDate2
            // 
            resources.ApplyResources(this.colDate2, "colDate2");
            this.colDate2.ColumnEdit = this.repositoryItemDateEditTrade;
            this.colDate2.FieldName = "Date";
            this.colDate2.Name = "colDate2";
            // 
            // colValue
            // 
            resources.ApplyResources(this.colValue, "colValue");
            this.colValue.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colValue.FieldName = "Value";
            this.colValue.Name = "colValue";
            // 
            // colConversionRate
            // 
            resources.ApplyResources(this.colConversionRate, "colConversionRate");
            this.colConversionRate.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colConversionRate.FieldName = "ConversionRate";
            this.colConversionRate.Name = "colConversionRate";
            // 
            // colValueInBase
            // 
            resources.ApplyResources(this.colValueInBase, "colValueInBase");
            this.colValueInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colValueInBase.FieldName = "ValueInBase";
            this.colValueInBase.Name = "colValueInBase";
            this.colValueInBase.OptionsColumn.ReadOnly = true;
            // 
            // colType2
            // 
            resources.ApplyResources(this.colType2, "colType2");
            this.colType2.ColumnEdit = this.repositoryItemCashTransactionType1;
            this.colType2.FieldName = "Type";
            this.colType2.Name = "colType2";
            // 
            // repositoryItemCashTransactionType1
            // 
            resources.ApplyResources(this.repositoryItemCashTransactionType1, "repositoryItemCashTransactionType1");
            this.repositoryItemCashTransactionType1.Name = "repositoryItemCashTransactionType1";
            // 
            // colDescription1
            // 
            resources.ApplyResources(this.colDescription1, "colDescription1");
            this.colDescription1.FieldName = "Description";
            this.colDescription1.Name = "colDescription1";
            // 
            // colCurrency1
            // 
            resources.ApplyResources(this.colCurrency1, "colCurrency1");
            this.colCurrency1.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colCurrency1.FieldName = "Currency";
            this.colCurrency1.Name = "colCurrency1";
            // 
            // gridViewPortfolios
            // 
            this.gridViewPortfolios.Columns.AddRange(new GridColumn[] {
                this.colName,
                this.colPercentage});
            this.gridViewPortfolios.GridControl = this.gridControl1;
            this.gridViewPortfolios.Name = "gridViewPortfolios";
            this.gridViewPortfolios.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridViewPortfolios.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.gridViewPortfolios.OptionsBehavior.Editable = false;
            this.gridViewPortfolios.OptionsBehavior.ReadOnly = true;
            this.gridViewPortfolios.OptionsCustomization.AllowFilter = false;
            this.gridViewPortfolios.OptionsFilter.AllowFilterEditor = false;
            this.gridViewPortfolios.OptionsView.ShowGroupPanel = false;
            // 
            // colName
            // 
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            resources.ApplyResources(this.colName, "colName");
            // 
            // colPercentage
            // 
            this.colPercentage.FieldName = "Percentage";
            this.colPercentage.Name = "colPercentage";
            resources.ApplyResources(this.colPercentage, "colPercentage");
            // 
            // gridViewLegs
            // 
            this.gridViewLegs.Columns.AddRange(new GridColumn[] {
                this.colTicker2,
                this.colAssetCategory,
                this.colPositionDirection,
                this.colEntryDate1,
                this.colQuantity,
                this.colAverageOpenPrice,
                this.colOptionType1,
                this.colStrike2,
                this.colProfit1,
                this.colProfitInBase1,
                this.colNetProfit1,
                this.colNetProfitInBase1,
                this.colCommission2,
                this.colCommissionInBase2,
                this.colCurrency2,
                this.colAmount1,
                this.colAmountInBase1});
            this.gridViewLegs.GridControl = this.gridControl1;
            this.gridViewLegs.Name = "gridViewLegs";
            this.gridViewLegs.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridViewLegs.OptionsBehavior.AllowDeleteRows = DefaultBoolean.True;
            this.gridViewLegs.OptionsBehavior.Editable = false;
            this.gridViewLegs.OptionsClipboard.AllowCopy = DefaultBoolean.True;
            this.gridViewLegs.OptionsClipboard.AllowHtmlFormat = DefaultBoolean.True;
            this.gridViewLegs.OptionsCustomization.AllowFilter = false;
            this.gridViewLegs.OptionsFilter.AllowFilterEditor = false;
            this.gridViewLegs.OptionsLayout.StoreAllOptions = true;
            this.gridViewLegs.OptionsLayout.StoreAppearance = true;
            this.gridViewLegs.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewLegs.OptionsView.ShowGroupPanel = false;
            this.gridViewLegs.OptionsView.ShowVerticalLines = DefaultBoolean.True;
            // 
            // colTicker2
            // 
            resources.ApplyResources(this.colTicker2, "colTicker2");
            this.colTicker2.FieldName = "Ticker";
            this.colTicker2.Name = "colTicker2";
            // 
            // colAssetCategory
            // 
            resources.ApplyResources(this.colAssetCategory, "colAssetCategory");
            this.colAssetCategory.ColumnEdit = this.repositoryItemAssetCategory1;
            this.colAssetCategory.FieldName = "AssetCategory";
            this.colAssetCategory.Name = "colAssetCategory";
            // 
            // colPositionDirection
            // 
            resources.ApplyResources(this.colPositionDirection, "colPositionDirection");
            this.colPositionDirection.ColumnEdit = this.repositoryItemLongOrShort1;
            this.colPositionDirection.FieldName = "PositionDirection";
            this.colPositionDirection.Name = "colPositionDirection";
            // 
            // repositoryItemLongOrShort1
            // 
            resources.ApplyResources(this.repositoryItemLongOrShort1, "repositoryItemLongOrShort1");
            this.repositoryItemLongOrShort1.Name = "repositoryItemLongOrShort1";
            // 
            // colEntryDate1
            // 
            resources.ApplyResources(this.colEntryDate1, "colEntryDate1");
            this.colEntryDate1.ColumnEdit = this.repositoryItemDateEditTrade;
            this.colEntryDate1.DisplayFormat.FormatString = "g";
            this.colEntryDate1.DisplayFormat.FormatType = FormatType.DateTime;
            this.colEntryDate1.FieldName = "EntryDate";
            this.colEntryDate1.Name = "colEntryDate1";
            // 
            // colQuantity
            // 
            resources.ApplyResources(this.colQuantity, "colQuantity");
            this.colQuantity.FieldName = "Quantity";
            this.colQuantity.Name = "colQuantity";
            // 
            // colAverageOpenPrice
            // 
            resources.ApplyResources(this.colAverageOpenPrice, "colAverageOpenPrice");
            this.colAverageOpenPrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAverageOpenPrice.FieldName = "AverageOpenPrice";
            this.colAverageOpenPrice.Name = "colAverageOpenPrice";
            // 
            // colOptionType1
            // 
            this.colOptionType1.ColumnEdit = this.repositoryItemOptionType1;
            this.colOptionType1.FieldName = "OptionType";
            this.colOptionType1.Name = "colOptionType1";
            resources.ApplyResources(this.colOptionType1, "colOptionType1");
            // 
            // colStrike2
            // 
            resources.ApplyResources(this.colStrike2, "colStrike2");
            this.colStrike2.FieldName = "Strike";
            this.colStrike2.Name = "colStrike2";
            // 
            // colProfit1
            // 
            resources.ApplyResources(this.colProfit1, "colProfit1");
            this.colProfit1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colProfit1.FieldName = "Profit";
            this.colProfit1.Name = "colProfit1";
            // 
            // colProfitInBase1
            // 
            resources.ApplyResources(this.colProfitInBase1, "colProfitInBase1");
            this.colProfitInBase1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colProfitInBase1.FieldName = "ProfitInBase";
            this.colProfitInBase1.Name = "colProfitInBase1";
            // 
            // colNetProfit1
            // 
            resources.ApplyResources(this.colNetProfit1, "colNetProfit1");
            this.colNetProfit1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colNetProfit1.FieldName = "NetProfit";
            this.colNetProfit1.Name = "colNetProfit1";
            // 
            // colNetProfitInBase1
            // 
            resources.ApplyResources(this.colNetProfitInBase1, "colNetProfitInBase1");
            this.colNetProfitInBase1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colNetProfitInBase1.FieldName = "NetProfitInBase";
            this.colNetProfitInBase1.Name = "colNetProfitInBase1";
            // 
            // colCommission2
            // 
            resources.ApplyResources(this.colCommission2, "colCommission2");
            this.colCommission2.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCommission2.FieldName = "Commission";
            this.colCommission2.Name = "colCommission2";
            // 
            // colCommissionInBase2
            // 
            resources.ApplyResources(this.colCommissionInBase2, "colCommissionInBase2");
            this.colCommissionInBase2.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCommissionInBase2.FieldName = "CommissionInBase";
            this.colCommissionInBase2.Name = "colCommissionInBase2";
            // 
            // colCurrency2
            // 
            resources.ApplyResources(this.colCurrency2, "colCurrency2");
            this.colCurrency2.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colCurrency2.FieldName = "Currency";
            this.colCurrency2.Name = "colCurrency2";
            // 
            // colAmount1
            // 
            resources.ApplyResources(this.colAmount1, "colAmount1");
            this.colAmount1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAmount1.FieldName = "Amount";
            this.colAmount1.Name = "colAmount1";
            // 
            // colAmountInBase1
            // 
            resources.ApplyResources(this.colAmountInBase1, "colAmountInBase1");
            this.colAmountInBase1.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAmountInBase1.FieldName = "AmountInBase";
            this.colAmountInBase1.Name = "colAmountInBase1";
            // 
            // bandedGridView1
            // 
            this.bandedGridView1.Bands.AddRange(new GridBand[] {
                this.gridBand1});
            this.bandedGridView1.Columns.AddRange(new BandedGridColumn[] {
                this.colData});
            this.bandedGridView1.GridControl = this.gridControl1;
            this.bandedGridView1.Name = "bandedGridView1";
            this.bandedGridView1.OptionsBehavior.AlignGroupSummaryInGroupRow = DefaultBoolean.False;
            this.bandedGridView1.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.bandedGridView1.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.bandedGridView1.OptionsBehavior.SmartVertScrollBar = false;
            this.bandedGridView1.OptionsCustomization.AllowBandMoving = false;
            this.bandedGridView1.OptionsCustomization.AllowBandResizing = false;
            this.bandedGridView1.OptionsCustomization.AllowColumnMoving = false;
            this.bandedGridView1.OptionsCustomization.AllowColumnResizing = false;
            this.bandedGridView1.OptionsCustomization.AllowFilter = false;
            this.bandedGridView1.OptionsCustomization.AllowGroup = false;
            this.bandedGridView1.OptionsCustomization.AllowQuickHideColumns = false;
            this.bandedGridView1.OptionsCustomization.AllowRowSizing = true;
            this.bandedGridView1.OptionsCustomization.AllowSort = false;
            this.bandedGridView1.OptionsFilter.AllowFilterEditor = false;
            this.bandedGridView1.OptionsSelection.MultiSelect = true;
            this.bandedGridView1.OptionsView.ShowBands = false;
            this.bandedGridView1.OptionsView.ShowColumnHeaders = false;
            this.bandedGridView1.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.bandedGridView1.OptionsView.ShowGroupPanel = false;
            this.bandedGridView1.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
            this.bandedGridView1.OptionsView.ShowIndicator = false;
            this.bandedGridView1.RowHeight = 300;
            resources.ApplyResources(this.bandedGridView1, "bandedGridView1");
            // 
            // gridBand1
            // 
            resources.ApplyResources(this.gridBand1, "gridBand1");
            this.gridBand1.Columns.Add(this.colData);
            this.gridBand1.VisibleIndex = 0;
            // 
            // colData
            // 
            this.colData.FieldName = "Data";
            this.colData.Name = "colData";
            this.colData.OptionsColumn.ShowCaption = false;
            this.colData.OptionsColumn.ShowInCustomizationForm = false;
            this.colData.OptionsColumn.ShowInExpressionEditor = false;
            this.colData.OptionsFilter.AllowAutoFilter = false;
            this.colData.OptionsFilter.AllowFilter = false;
            this.colData.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            resources.ApplyResources(this.colData, "colData");
            // 
            // bandedGridView2
            // 
            this.bandedGridView2.Bands.AddRange(new GridBand[] {
                this.gridBand2});
            this.bandedGridView2.Columns.AddRange(new BandedGridColumn[] {
                this.colDataPayoff});
            this.bandedGridView2.GridControl = this.gridControl1;
            this.bandedGridView2.Name = "bandedGridView2";
            this.bandedGridView2.OptionsBehavior.AlignGroupSummaryInGroupRow = DefaultBoolean.False;
            this.bandedGridView2.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.bandedGridView2.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.bandedGridView2.OptionsBehavior.SmartVertScrollBar = false;
            this.bandedGridView2.OptionsCustomization.AllowBandMoving = false;
            this.bandedGridView2.OptionsCustomization.AllowBandResizing = false;
            this.bandedGridView2.OptionsCustomization.AllowColumnMoving = false;
            this.bandedGridView2.OptionsCustomization.AllowColumnResizing = false;
            this.bandedGridView2.OptionsCustomization.AllowFilter = false;
            this.bandedGridView2.OptionsCustomization.AllowGroup = false;
            this.bandedGridView2.OptionsCustomization.AllowQuickHideColumns = false;
            this.bandedGridView2.OptionsCustomization.AllowRowSizing = true;
            this.bandedGridView2.OptionsCustomization.AllowSort = false;
            this.bandedGridView2.OptionsFilter.AllowFilterEditor = false;
            this.bandedGridView2.OptionsSelection.MultiSelect = true;
            this.bandedGridView2.OptionsView.ShowBands = false;
            this.bandedGridView2.OptionsView.ShowColumnHeaders = false;
            this.bandedGridView2.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.bandedGridView2.OptionsView.ShowGroupPanel = false;
            this.bandedGridView2.OptionsView.ShowHorizontalLines = DefaultBoolean.False;
            this.bandedGridView2.OptionsView.ShowIndicator = false;
            this.bandedGridView2.RowHeight = 300;
            // 
            // gridBand2
            // 
            resources.ApplyResources(this.gridBand2, "gridBand2");
            this.gridBand2.Columns.Add(this.colDataPayoff);
            this.gridBand2.VisibleIndex = 0;
            // 
            // colDataPayoff
            // 
            this.colDataPayoff.FieldName = "Data";
            this.colDataPayoff.Name = "colDataPayoff";
            this.colDataPayoff.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            resources.ApplyResources(this.colDataPayoff, "colDataPayoff");
            // 
            // gridViewOpenPositions
            // 
            this.gridViewOpenPositions.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.gridViewOpenPositions.Appearance.HeaderPanel.TextOptions.WordWrap = WordWrap.Wrap;
            this.gridViewOpenPositions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridViewOpenPositions.ColumnPanelRowHeight = 35;
            this.gridViewOpenPositions.Columns.AddRange(new GridColumn[] {
                this.colTicker,
                this.colOpenShares,
                this.colCommission,
                this.colCommissionInBase,
                this.colEntryDate,
                this.colLastTradeDate,
                this.colLongOrShort,
                this.colProfit,
                this.colProfitInBase,
                this.colNetProfit,
                this.colNetProfitInBase,
                this.colRealizedProfit,
                this.colRealizedProfitInBase,
                this.colOffset,
                this.colOffsetInBase,
                this.colStop,
                this.colTarget,
                this.colExpirationDate,
                this.colOptionType,
                this.colType,
                this.colUnderlyingSymbol,
                this.colStrike,
                this.colInitialRisk,
                this.colInitialRiskPercent,
                this.colCurrentRisk,
                this.colCurrentRiskPercent,
                this.colCurrency,
                this.colTagsAsString1,
                this.colOpenAmount,
                this.colOpenAmountInBase,
                this.colAveragePrice,
                this.colLastPrice,
                this.colAccountID,
                this.colUnrealizedProfitPercentage,
                this.colTimeOpen,
                this.colTradingPlan,
                this.colSpreadType,
                this.colDescription2});
            this.gridViewOpenPositions.GridControl = this.gridControl1;
            this.gridViewOpenPositions.Name = "gridViewOpenPositions";
            this.gridViewOpenPositions.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridViewOpenPositions.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.gridViewOpenPositions.OptionsBehavior.AllowIncrementalSearch = true;
            this.gridViewOpenPositions.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;
            this.gridViewOpenPositions.OptionsClipboard.AllowHtmlFormat = DefaultBoolean.True;
            this.gridViewOpenPositions.OptionsClipboard.ClipboardMode = DevExpress.Export.ClipboardMode.Formatted;
            this.gridViewOpenPositions.OptionsClipboard.CopyCollapsedData = DefaultBoolean.True;
            this.gridViewOpenPositions.OptionsCustomization.AllowFilter = false;
            this.gridViewOpenPositions.OptionsDetail.AllowExpandEmptyDetails = true;
            this.gridViewOpenPositions.OptionsDetail.AllowZoomDetail = false;
            this.gridViewOpenPositions.OptionsDetail.SmartDetailExpandButtonMode = DetailExpandButtonMode.AlwaysEnabled;
            this.gridViewOpenPositions.OptionsFilter.AllowFilterEditor = false;
            this.gridViewOpenPositions.OptionsLayout.StoreAllOptions = true;
            this.gridViewOpenPositions.OptionsLayout.StoreAppearance = true;
            this.gridViewOpenPositions.OptionsMenu.ShowConditionalFormattingItem = true;
            this.gridViewOpenPositions.OptionsMenu.ShowGroupSummaryEditorItem = true;
            this.gridViewOpenPositions.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewOpenPositions.OptionsView.ColumnAutoWidth = false;
            this.gridViewOpenPositions.OptionsView.ShowFooter = true;
            this.gridViewOpenPositions.OptionsView.ShowGroupPanel = false;
            this.gridViewOpenPositions.OptionsView.ShowVerticalLines = DefaultBoolean.False;
            this.gridViewOpenPositions.PopupMenuShowing += new PopupMenuShowingEventHandler(this.gridViewOpenPositions_PopupMenuShowing);
            // 
            // colTicker
            // 
            this.colTicker.AppearanceCell.Font = ((System.Drawing.Font)(resources.GetObject("colTicker.AppearanceCell.Font")));
            this.colTicker.AppearanceCell.Options.UseFont = true;
            resources.ApplyResources(this.colTicker, "colTicker");
            this.colTicker.FieldName = "Ticker";
            this.colTicker.Name = "colTicker";
            // 
            // colOpenShares
            // 
            resources.ApplyResources(this.colOpenShares, "colOpenShares");
            this.colOpenShares.DisplayFormat.FormatString = "G29";
            this.colOpenShares.DisplayFormat.FormatType = FormatType.Custom;
            this.colOpenShares.FieldName = "OpenShares";
            this.colOpenShares.Name = "colOpenShares";
            this.colOpenShares.OptionsColumn.AllowEdit = false;
            // 
            // colCommission
            // 
            resources.ApplyResources(this.colCommission, "colCommission");
            this.colCommission.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCommission.FieldName = "Commission";
            this.colCommission.Name = "colCommission";
            this.colCommission.OptionsColumn.AllowEdit = false;
            this.colCommission.OptionsColumn.ReadOnly = true;
            // 
            // colCommissionInBase
            // 
            resources.ApplyResources(this.colCommissionInBase, "colCommissionInBase");
            this.colCommissionInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCommissionInBase.FieldName = "CommissionInBase";
            this.colCommissionInBase.Name = "colCommissionInBase";
            this.colCommissionInBase.OptionsColumn.AllowEdit = false;
            this.colCommissionInBase.OptionsColumn.ReadOnly = true;
            // 
            // colEntryDate
            // 
            resources.ApplyResources(this.colEntryDate, "colEntryDate");
            this.colEntryDate.ColumnEdit = this.repositoryItemDateEditTrade;
            this.colEntryDate.DisplayFormat.FormatString = "g";
            this.colEntryDate.DisplayFormat.FormatType = FormatType.DateTime;
            this.colEntryDate.FieldName = "EntryDate";
            this.colEntryDate.Name = "colEntryDate";
            this.colEntryDate.OptionsColumn.AllowEdit = false;
            this.colEntryDate.OptionsColumn.ReadOnly = true;
            // 
            // colLastTradeDate
            // 
            resources.ApplyResources(this.colLastTradeDate, "colLastTradeDate");
            this.colLastTradeDate.ColumnEdit = this.repositoryItemDateEditTrade;
            this.colLastTradeDate.DisplayFormat.FormatString = "g";
            this.colLastTradeDate.DisplayFormat.FormatType = FormatType.DateTime;
            this.colLastTradeDate.FieldName = "LastTradeDate";
            this.colLastTradeDate.Name = "colLastTradeDate";
            this.colLastTradeDate.OptionsColumn.AllowEdit = false;
            this.colLastTradeDate.OptionsColumn.ReadOnly = true;
            // 
            // colLongOrShort
            // 
            resources.ApplyResources(this.colLongOrShort, "colLongOrShort");
            this.colLongOrShort.ColumnEdit = this.repositoryItemLongOrShort1;
            this.colLongOrShort.FieldName = "LongOrShort";
            this.colLongOrShort.Name = "colLongOrShort";
            this.colLongOrShort.OptionsColumn.AllowEdit = false;
            this.colLongOrShort.OptionsColumn.ReadOnly = true;
            // 
            // colProfit
            // 
            resources.ApplyResources(this.colProfit, "colProfit");
            this.colProfit.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colProfit.FieldName = "UnrealizedProfit";
            this.colProfit.Name = "colProfit";
            this.colProfit.OptionsColumn.AllowEdit = false;
            this.colProfit.OptionsColumn.ReadOnly = true;
            // 
            // colProfitInBase
            // 
            resources.ApplyResources(this.colProfitInBase, "colProfitInBase");
            this.colProfitInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colProfitInBase.FieldName = "UnrealizedProfitInBase";
            this.colProfitInBase.Name = "colProfitInBase";
            this.colProfitInBase.OptionsColumn.AllowEdit = false;
            this.colProfitInBase.OptionsColumn.ReadOnly = true;
            // 
            // colNetProfit
            // 
            resources.ApplyResources(this.colNetProfit, "colNetProfit");
            this.colNetProfit.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colNetProfit.FieldName = "UnrealizedNetProfit";
            this.colNetProfit.Name = "colNetProfit";
            this.colNetProfit.OptionsColumn.AllowEdit = false;
            this.colNetProfit.OptionsColumn.ReadOnly = true;
            // 
            // colNetProfitInBase
            // 
            resources.ApplyResources(this.colNetProfitInBase, "colNetProfitInBase");
            this.colNetProfitInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colNetProfitInBase.FieldName = "UnrealizedNetProfitInBase";
            this.colNetProfitInBase.Name = "colNetProfitInBase";
            this.colNetProfitInBase.OptionsColumn.AllowEdit = false;
            this.colNetProfitInBase.OptionsColumn.ReadOnly = true;
            // 
            // colRealizedProfit
            // 
            resources.ApplyResources(this.colRealizedProfit, "colRealizedProfit");
            this.colRealizedProfit.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colRealizedProfit.FieldName = "RealizedProfit";
            this.colRealizedProfit.Name = "colRealizedProfit";
            this.colRealizedProfit.OptionsColumn.AllowEdit = false;
            // 
            // colRealizedProfitInBase
            // 
            resources.ApplyResources(this.colRealizedProfitInBase, "colRealizedProfitInBase");
            this.colRealizedProfitInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colRealizedProfitInBase.FieldName = "RealizedProfitInBase";
            this.colRealizedProfitInBase.Name = "colRealizedProfitInBase";
            this.colRealizedProfitInBase.OptionsColumn.AllowEdit = false;
            // 
            // colOffset
            // 
            resources.ApplyResources(this.colOffset, "colOffset");
            this.colOffset.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colOffset.FieldName = "Offset";
            this.colOffset.Name = "colOffset";
            this.colOffset.OptionsColumn.AllowEdit = false;
            this.colOffset.OptionsColumn.ReadOnly = true;
            // 
            // colOffsetInBase
            // 
            resources.ApplyResources(this.colOffsetInBase, "colOffsetInBase");
            this.colOffsetInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colOffsetInBase.FieldName = "OffsetInBase";
            this.colOffsetInBase.Name = "colOffsetInBase";
            this.colOffsetInBase.OptionsColumn.AllowEdit = false;
            this.colOffsetInBase.OptionsColumn.ReadOnly = true;
            // 
            // colStop
            // 
            resources.ApplyResources(this.colStop, "colStop");
            this.colStop.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colStop.FieldName = "Stop";
            this.colStop.Name = "colStop";
            this.colStop.OptionsColumn.AllowEdit = false;
            this.colStop.OptionsColumn.ReadOnly = true;
            // 
            // colTarget
            // 
            resources.ApplyResources(this.colTarget, "colTarget");
            this.colTarget.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colTarget.FieldName = "Target";
            this.colTarget.Name = "colTarget";
            this.colTarget.OptionsColumn.AllowEdit = false;
            this.colTarget.OptionsColumn.ReadOnly = true;
            // 
            // colExpirationDate
            // 
            resources.ApplyResources(this.colExpirationDate, "colExpirationDate");
            this.colExpirationDate.ColumnEdit = this.repositoryItemDateEditExpiration;
            this.colExpirationDate.DisplayFormat.FormatString = "d";
            this.colExpirationDate.DisplayFormat.FormatType = FormatType.DateTime;
            this.colExpirationDate.FieldName = "ExpirationDate";
            this.colExpirationDate.Name = "colExpirationDate";
            this.colExpirationDate.OptionsColumn.AllowEdit = false;
            this.colExpirationDate.OptionsColumn.ReadOnly = true;
            // 
            // colOptionType
            // 
            resources.ApplyResources(this.colOptionType, "colOptionType");
            this.colOptionType.ColumnEdit = this.repositoryItemOptionType1;
            this.colOptionType.FieldName = "OptionType";
            this.colOptionType.Name = "colOptionType";
            this.colOptionType.OptionsColumn.AllowEdit = false;
            this.colOptionType.OptionsColumn.ReadOnly = true;
            // 
            // colType
            // 
            resources.ApplyResources(this.colType, "colType");
            this.colType.ColumnEdit = this.repositoryItemAssetCategory1;
            this.colType.FieldName = "Type";
            this.colType.Name = "colType";
            this.colType.OptionsColumn.AllowEdit = false;
            this.colType.OptionsColumn.ReadOnly = true;
            // 
            // colUnderlyingSymbol
            // 
            resources.ApplyResources(this.colUnderlyingSymbol, "colUnderlyingSymbol");
            this.colUnderlyingSymbol.FieldName = "UnderlyingSymbol";
            this.colUnderlyingSymbol.Name = "colUnderlyingSymbol";
            this.colUnderlyingSymbol.OptionsColumn.AllowEdit = false;
            this.colUnderlyingSymbol.OptionsColumn.ReadOnly = true;
            // 
            // colStrike
            // 
            resources.ApplyResources(this.colStrike, "colStrike");
            this.colStrike.DisplayFormat.FormatString = "G29";
            this.colStrike.DisplayFormat.FormatType = FormatType.Custom;
            this.colStrike.FieldName = "Strike";
            this.colStrike.Name = "colStrike";
            this.colStrike.OptionsColumn.AllowEdit = false;
            this.colStrike.OptionsColumn.ReadOnly = true;
            // 
            // colInitialRisk
            // 
            resources.ApplyResources(this.colInitialRisk, "colInitialRisk");
            this.colInitialRisk.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colInitialRisk.FieldName = "InitialRisk";
            this.colInitialRisk.Name = "colInitialRisk";
            this.colInitialRisk.OptionsColumn.AllowEdit = false;
            this.colInitialRisk.OptionsColumn.ReadOnly = true;
            // 
            // colInitialRiskPercent
            // 
            resources.ApplyResources(this.colInitialRiskPercent, "colInitialRiskPercent");
            this.colInitialRiskPercent.DisplayFormat.FormatString = "p";
            this.colInitialRiskPercent.DisplayFormat.FormatType = FormatType.Numeric;
            this.colInitialRiskPercent.FieldName = "InitialRiskPercent";
            this.colInitialRiskPercent.Name = "colInitialRiskPercent";
            this.colInitialRiskPercent.OptionsColumn.AllowEdit = false;
            this.colInitialRiskPercent.OptionsColumn.ReadOnly = true;
            // 
            // colCurrentRisk
            // 
            resources.ApplyResources(this.colCurrentRisk, "colCurrentRisk");
            this.colCurrentRisk.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCurrentRisk.FieldName = "CurrentRisk";
            this.colCurrentRisk.Name = "colCurrentRisk";
            this.colCurrentRisk.OptionsColumn.AllowEdit = false;
            this.colCurrentRisk.OptionsColumn.ReadOnly = true;
            // 
            // colCurrentRiskPercent
            // 
            resources.ApplyResources(this.colCurrentRiskPercent, "colCurrentRiskPercent");
            this.colCurrentRiskPercent.DisplayFormat.FormatString = "p";
            this.colCurrentRiskPercent.DisplayFormat.FormatType = FormatType.Numeric;
            this.colCurrentRiskPercent.FieldName = "CurrentRiskPercent";
            this.colCurrentRiskPercent.Name = "colCurrentRiskPercent";
            this.colCurrentRiskPercent.OptionsColumn.AllowEdit = false;
            this.colCurrentRiskPercent.OptionsColumn.ReadOnly = true;
            // 
            // colCurrency
            // 
            resources.ApplyResources(this.colCurrency, "colCurrency");
            this.colCurrency.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colCurrency.FieldName = "Currency";
            this.colCurrency.Name = "colCurrency";
            this.colCurrency.OptionsColumn.AllowEdit = false;
            this.colCurrency.OptionsColumn.ReadOnly = true;
            // 
            // colTagsAsString1
            // 
            resources.ApplyResources(this.colTagsAsString1, "colTagsAsString1");
            this.colTagsAsString1.ColumnEdit = this.repositoryItemPopupContainerEditTags;
            this.colTagsAsString1.FieldName = "TagsAsString";
            this.colTagsAsString1.Name = "colTagsAsString1";
            // 
            // colOpenAmount
            // 
            resources.ApplyResources(this.colOpenAmount, "colOpenAmount");
            this.colOpenAmount.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colOpenAmount.FieldName = "OpenAmount";
            this.colOpenAmount.Name = "colOpenAmount";
            this.colOpenAmount.OptionsColumn.AllowEdit = false;
            // 
            // colOpenAmountInBase
            // 
            resources.ApplyResources(this.colOpenAmountInBase, "colOpenAmountInBase");
            this.colOpenAmountInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colOpenAmountInBase.FieldName = "OpenAmountInBase";
            this.colOpenAmountInBase.Name = "colOpenAmountInBase";
            this.colOpenAmountInBase.OptionsColumn.AllowEdit = false;
            // 
            // colAveragePrice
            // 
            resources.ApplyResources(this.colAveragePrice, "colAveragePrice");
            this.colAveragePrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAveragePrice.FieldName = "AveragePrice";
            this.colAveragePrice.Name = "colAveragePrice";
            this.colAveragePrice.OptionsColumn.AllowEdit = false;
            // 
            // colLastPrice
            // 
            resources.ApplyResources(this.colLastPrice, "colLastPrice");
            this.colLastPrice.DisplayFormat.FormatString = "G29";
            this.colLastPrice.DisplayFormat.FormatType = FormatType.Custom;
            this.colLastPrice.FieldName = "LastPrice";
            this.colLastPrice.Name = "colLastPrice";
            this.colLastPrice.OptionsColumn.AllowEdit = false;
            // 
            // colAccountID
            // 
            resources.ApplyResources(this.colAccountID, "colAccountID");
            this.colAccountID.ColumnEdit = this.repositoryItemGridLookUpEditAccount;
            this.colAccountID.FieldName = "AccountID";
            this.colAccountID.Name = "colAccountID";
            this.colAccountID.OptionsColumn.AllowEdit = false;
            this.colAccountID.OptionsColumn.ReadOnly = true;
            // 
            // repositoryItemGridLookUpEditAccount
            // 
            resources.ApplyResources(this.repositoryItemGridLookUpEditAccount, "repositoryItemGridLookUpEditAccount");
            this.repositoryItemGridLookUpEditAccount.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("repositoryItemGridLookUpEditAccount.Buttons"))))});
            this.repositoryItemGridLookUpEditAccount.DataSource = this.accountViewBindingSource;
            this.repositoryItemGridLookUpEditAccount.DisplayMember = "Name";
            this.repositoryItemGridLookUpEditAccount.Name = "repositoryItemGridLookUpEditAccount";
            this.repositoryItemGridLookUpEditAccount.PopupView = this.repositoryItemGridLookUpEdit1View;
            this.repositoryItemGridLookUpEditAccount.ValueMember = "ID";
            // 
            // accountViewBindingSource
            // 
            this.accountViewBindingSource.DataSource = typeof(AccountView);
            // 
            // repositoryItemGridLookUpEdit1View
            // 
            this.repositoryItemGridLookUpEdit1View.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            this.repositoryItemGridLookUpEdit1View.Name = "repositoryItemGridLookUpEdit1View";
            this.repositoryItemGridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.repositoryItemGridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            // 
            // colUnrealizedProfitPercentage
            // 
            resources.ApplyResources(this.colUnrealizedProfitPercentage, "colUnrealizedProfitPercentage");
            this.colUnrealizedProfitPercentage.DisplayFormat.FormatString = "p";
            this.colUnrealizedProfitPercentage.DisplayFormat.FormatType = FormatType.Numeric;
            this.colUnrealizedProfitPercentage.FieldName = "UnrealizedProfitPercentage";
            this.colUnrealizedProfitPercentage.Name = "colUnrealizedProfitPercentage";
            this.colUnrealizedProfitPercentage.OptionsColumn.AllowEdit = false;
            // 
            // colTimeOpen
            // 
            resources.ApplyResources(this.colTimeOpen, "colTimeOpen");
            this.colTimeOpen.FieldName = "TimeOpen";
            this.colTimeOpen.Name = "colTimeOpen";
            this.colTimeOpen.OptionsColumn.AllowEdit = false;
            // 
            // colTradingPlan
            // 
            resources.ApplyResources(this.colTradingPlan, "colTradingPlan");
            this.colTradingPlan.ColumnEdit = this.repositoryItemPopupContainerEditTradingPlan;
            this.colTradingPlan.FieldName = "TradingPlan";
            this.colTradingPlan.Name = "colTradingPlan";
            // 
            // repositoryItemPopupContainerEditTradingPlan
            // 
            resources.ApplyResources(this.repositoryItemPopupContainerEditTradingPlan, "repositoryItemPopupContainerEditTradingPlan");
            this.repositoryItemPopupContainerEditTradingPlan.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("repositoryItemPopupContainerEditTradingPlan.Buttons"))))});
            this.repositoryItemPopupContainerEditTradingPlan.Name = "repositoryItemPopupContainerEditTradingPlan";
            this.repositoryItemPopupContainerEditTradingPlan.PopupControl = this.popupContainerControlTradingPlan;
            this.repositoryItemPopupContainerEditTradingPlan.CloseUp += new CloseUpEventHandler(this.repositoryItemPopupContainerEditTradingPlan_CloseUp);
            this.repositoryItemPopupContainerEditTradingPlan.Popup += new EventHandler(this.repositoryItemPopupContainerEditTradingPlan_Popup);
            // 
            // popupContainerControlTradingPlan
            // 
            this.popupContainerControlTradingPlan.Controls.Add(this.tradingPlanSelectorControl2);
            resources.ApplyResources(this.popupContainerControlTradingPlan, "popupContainerControlTradingPlan");
            this.popupContainerControlTradingPlan.Name = "popupContainerControlTradingPlan";
            // 
            // tradingPlanSelectorControl2
            // 
            resources.ApplyResources(this.tradingPlanSelectorControl2, "tradingPlanSelectorControl2");
            this.tradingPlanSelectorControl2.Name = "tradingPlanSelectorControl2";
            // 
            // colSpreadType
            // 
            resources.ApplyResources(this.colSpreadType, "colSpreadType");
            this.colSpreadType.ColumnEdit = this.repositoryItemTextEdit1;
            this.colSpreadType.FieldName = "SpreadType";
            this.colSpreadType.Name = "colSpreadType";
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // colDescription2
            // 
            resources.ApplyResources(this.colDescription2, "colDescription2");
            this.colDescription2.FieldName = "Description";
            this.colDescription2.Name = "colDescription2";
            // 
            // repositoryItemLongOrShort2
            // 
            resources.ApplyResources(this.repositoryItemLongOrShort2, "repositoryItemLongOrShort2");
            this.repositoryItemLongOrShort2.Name = "repositoryItemLongOrShort2";
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControl1);
            this.barManager1.DockControls.Add(this.barDockControl2);
            this.barManager1.DockControls.Add(this.barDockControl3);
            this.barManager1.DockControls.Add(this.barDockControl4);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                this.barButtonItemClosePosition});
            this.barManager1.MaxItemId = 1;
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            resources.ApplyResources(this.barDockControl1, "barDockControl1");
            this.barDockControl1.Manager = this.barManager1;
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            resources.ApplyResources(this.barDockControl2, "barDockControl2");
            this.barDockControl2.Manager = this.barManager1;
            // 
            // barDockControl3
            // 
            this.barDockControl3.CausesValidation = false;
            resources.ApplyResources(this.barDockControl3, "barDockControl3");
            this.barDockControl3.Manager = this.barManager1;
            // 
            // barDockControl4
            // 
            this.barDockControl4.CausesValidation = false;
            resources.ApplyResources(this.barDockControl4, "barDockControl4");
            this.barDockControl4.Manager = this.barManager1;
            // 
            // barButtonItemClosePosition
            // 
            resources.ApplyResources(this.barButtonItemClosePosition, "barButtonItemClosePosition");
            this.barButtonItemClosePosition.Id = 0;
            this.barButtonItemClosePosition.Name = "barButtonItemClosePosition";
            this.barButtonItemClosePosition.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemClosePosition_ItemClick);
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemClosePosition)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // chartControl1
            // 
            this.chartControl1.CrosshairOptions.ShowArgumentLabels = true;
            this.chartControl1.CrosshairOptions.ShowValueLabels = true;
            this.chartControl1.CrosshairOptions.ShowValueLine = true;
            this.chartControl1.Legend.Name = "Default Legend";
            resources.ApplyResources(this.chartControl1, "chartControl1");
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.SeriesSerializable = new Series[0];
            // 
            // chartControl2
            // 
            this.chartControl2.CrosshairOptions.ShowArgumentLabels = true;
            this.chartControl2.CrosshairOptions.ShowValueLabels = true;
            this.chartControl2.CrosshairOptions.ShowValueLine = true;
            this.chartControl2.Legend.Name = "Default Legend";
            resources.ApplyResources(this.chartControl2, "chartControl2");
            this.chartControl2.Name = "chartControl2";
            this.chartControl2.SeriesSerializable = new Series[0];
            // 
            // OpenPositionListDockContent
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("OpenPositionListDockContent.Appearance.BackColor")));
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("OpenPositionListDockContent.Appearance.Font")));
            this.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("OpenPositionListDockContent.Appearance.ForeColor")));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.chartControl2);
            this.Controls.Add(this.chartControl1);
            this.Controls.Add(this.popupContainerControlTradingPlan);
            this.Controls.Add(this.popupContainerControlNotes);
            this.Controls.Add(this.popupContainerControlTags);
            this.Controls.Add(this.gridControl1);
            this.Controls.Add(this.barDockControl3);
            this.Controls.Add(this.barDockControl4);
            this.Controls.Add(this.barDockControl2);
            this.Controls.Add(this.barDockControl1);
            this.Name = "OpenPositionListDockContent";
            this.Load += new EventHandler(this.OpenPositionListDockContent_Load);
            this.HelpRequested += new HelpEventHandler(this.OpenPositionListDockContent_HelpRequested);
            this.Controls.SetChildIndex(this.barDockControl1, 0);
            this.Controls.SetChildIndex(this.barDockControl2, 0);
            this.Controls.SetChildIndex(this.barDockControl4, 0);
            this.Controls.SetChildIndex(this.barDockControl3, 0);
            this.Controls.SetChildIndex(this.progressPanel1, 0);
            this.Controls.SetChildIndex(this.gridControl1, 0);
            this.Controls.SetChildIndex(this.popupContainerControlTags, 0);
            this.Controls.SetChildIndex(this.popupContainerControlNotes, 0);
            this.Controls.SetChildIndex(this.popupContainerControlTradingPlan, 0);
            this.Controls.SetChildIndex(this.chartControl1, 0);
            this.Controls.SetChildIndex(this.chartControl2, 0);
            ((ISupportInitialize)(this.gridViewTrades)).EndInit();
            ((ISupportInitialize)(this.repositoryItemPriceTextEdit1)).EndInit();
            ((ISupportInitialize)(this.repositoryItemDateEditTrade.CalendarTimeProperties)).EndInit();
            ((ISupportInitialize)(this.repositoryItemDateEditTrade)).EndInit();
            ((ISupportInitialize)(this.repositoryItemTradeDirection1)).EndInit();
            ((ISupportInitialize)(this.repositoryItemCurrencyEditor1)).EndInit();
            ((ISupportInitialize)(this.repositoryItemAssetCategory1)).EndInit();
            ((ISupportInitialize)(this.repositoryItemDateEditExpiration.CalendarTimeProperties)).EndInit();
            ((ISupportInitialize)(this.repositoryItemDateEditExpiration)).EndInit();
            ((ISupportInitialize)(this.repositoryItemOptionType1)).EndInit();
            ((ISupportInitialize)(this.repositoryItemPopupContainerEditTags)).EndInit();
            ((ISupportInitialize)(this.popupContainerControlTags)).EndInit();
            this.popupContainerControlTags.ResumeLayout(false);
            ((ISupportInitialize)(this.repositoryItemPopupContainerEditNotes)).EndInit();
            ((ISupportInitialize)(this.popupContainerControlNotes)).EndInit();
            this.popupContainerControlNotes.ResumeLayout(false);
            this.popupContainerControlNotes.PerformLayout();
            ((ISupportInitialize)(this.gridControl1)).EndInit();
            ((ISupportInitialize)(this.openPositionViewBindingSource)).EndInit();
            ((ISupportInitialize)(this.gridViewOrders)).EndInit();
            ((ISupportInitialize)(this.repositoryItemDateEditOrders.CalendarTimeProperties)).EndInit();
            ((ISupportInitialize)(this.repositoryItemDateEditOrders)).EndInit();
            ((ISupportInitialize)(this.repositoryItemStopTarget1)).EndInit();
            ((ISupportInitialize)(this.gridViewCashTransactions)).EndInit();
            ((ISupportInitialize)(this.repositoryItemCashTransactionType1)).EndInit();
            ((ISupportInitialize)(this.gridViewPortfolios)).EndInit();
            ((ISupportInitialize)(this.gridViewLegs)).EndInit();
            ((ISupportInitialize)(this.repositoryItemLongOrShort1)).EndInit();
            ((ISupportInitialize)(this.bandedGridView1)).EndInit();
            ((ISupportInitialize)(this.bandedGridView2)).EndInit();
            ((ISupportInitialize)(this.gridViewOpenPositions)).EndInit();
            ((ISupportInitialize)(this.repositoryItemGridLookUpEditAccount)).EndInit();
            ((ISupportInitialize)(this.accountViewBindingSource)).EndInit();
            ((ISupportInitialize)(this.repositoryItemGridLookUpEdit1View)).EndInit();
            ((ISupportInitialize)(this.repositoryItemPopupContainerEditTradingPlan)).EndInit();
            ((ISupportInitialize)(this.popupContainerControlTradingPlan)).EndInit();
            this.popupContainerControlTradingPlan.ResumeLayout(false);
            ((ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((ISupportInitialize)(this.repositoryItemLongOrShort2)).EndInit();
            ((ISupportInitialize)(this.barManager1)).EndInit();
            ((ISupportInitialize)(this.popupMenu1)).EndInit();
            ((ISupportInitialize)(this.chartControl1)).EndInit();
            ((ISupportInitialize)(this.chartControl2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Designer
    }
}
