/*
 * Runs a strategy assigner off the UI thread when the form loads, wraps its result in a list of
 * view objects and binds that list to a three-level grid: strategy rows, their positions and each
 * position's trades. A wait form is shown while assignment runs. The Select all and Clear buttons
 * set the Convert flag on every bound view. The caller reads the assigner's raw list through
 * GetPositionHelpers once the dialog has closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Framework.StrategyRecognition;

using DevExpress.XtraSplashScreen;

using PriraTor.Configuration.AppSettings;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.View;
using PriraTor.StrategyRecognition;

/// <summary>
/// Dialog that proposes option strategies for the user's positions and lets the user tick which to
/// convert. OK and Cancel close it through their DialogResult values.
/// </summary>
public sealed class OptionsStrategyAssignXtraForm : XtraForm
{
    #region Methods

    /// <summary>
    /// Returns the whole list produced by the assigner, ticked or not. It is null if the Load
    /// handler has not finished or if assignment threw.
    /// </summary>
    public List<ComplexPositionHelper> GetPositionHelpers()
    {
        // The field itself is returned, so the caller and the form share the same list object.
        return this.source;
    }

    /// <summary>
    /// InitializeComponent must run first, because it creates the two grid views handed to the
    /// formatter; built any earlier, the formatter would receive nulls.
    /// </summary>
    public OptionsStrategyAssignXtraForm(
        IStrategyAssigner assigner,
        IViewFactory viewFactory,
        PriraTor.ServiceModel.ISettingsService settingsService)
    {
        this.InitializeComponent();

        this.viewFactory = viewFactory;
        this.assigner = assigner;

        // Profit formatting is applied to the strategy rows and their positions only. The trades
        // detail view is left out.
        this.masterGridController = new ProfitGridFormatter(
            new[] { this.gridViewComplexPositions, this.gridViewPositions },
            settingsService);
    }

    /// <summary>
    /// Load handler. The wait form must be shown before the work starts, and the grid must be bound
    /// only after the await. The continuation runs back on the UI thread, so touching the binding
    /// source there is allowed.
    /// </summary>
    private async void GridViewPositionsLoad(object sender, EventArgs e)
    {
        splashScreenManager1.ShowWaitForm();

        // StartNew runs the assigner on a pool thread so the UI thread stays free to draw the wait
        // form. Every exception is caught inside the lambda, so the await does not throw and the
        // code after it always runs.
        await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // The result goes into a local first, so a throw leaves the field unchanged.
                    List<ComplexPositionHelper> looseListOfPositions = this.assigner.AssignStrategies();
                    this.source = looseListOfPositions;
                }
                catch (System.Exception ex)
                {
                   UiFeedbackHost.ShowExceptionReport(ex);
                }
            });


        // Skip binding when assignment failed. The grid then keeps the designer's empty typed
        // source.
        if (this.source != null)
        {
            // GetViews casts DataSource back to BindingList<ComplexPositionHelperView>. If the
            // list bound here is of any other type, both selection buttons act on an empty list.
            bindingSource1.DataSource = this.viewFactory.CreateComplexPositionHelperViewBindingList(this.source);
        }

        // Reached on both the success and failure paths, so the wait form always closes.
        splashScreenManager1.CloseWaitForm();
    }

    /// <summary>
    /// Callers get an empty list rather than null, so their loops simply run zero times before
    /// binding.
    /// </summary>
    private BindingList<ComplexPositionHelperView> GetViews()
    {
        // Valid only after Load has bound a list. Until then DataSource holds the designer's Type
        // object and an empty list is returned.
        return (bindingSource1.DataSource as BindingList<ComplexPositionHelperView>) ?? new BindingList<ComplexPositionHelperView>();
    }

    private void simpleButtonSelectAll_Click(object sender, EventArgs e)
    {
        foreach (var item in GetViews())
        {
            // Convert is the only editable column in the master view, and it marks which
            // strategies the user accepts.
            item.Convert = true;
        }
    }

    /// <summary>
    /// Mirrors Select all by setting Convert to false on every bound view; before binding it does
    /// nothing.
    /// </summary>
    private void simpleButtonClearSelections_Click(object sender, EventArgs e)
    {
        foreach (var item in GetViews())
        {
            item.Convert = false;
        }
    }

    /// <summary>
    /// The components container owns bindingSource1 and barManager1, because both were created with
    /// it. Controls in the Controls collection are disposed by the base class.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Fields

    /// <summary>
    /// Null until the Load task assigns it. It is written on a pool thread and read on the UI
    /// thread only after the await.
    /// </summary>
    private List<ComplexPositionHelper> source;
    private readonly ProfitGridFormatter masterGridController;

    private readonly IStrategyAssigner assigner;
    private readonly IViewFactory viewFactory;

    #endregion

    #region Code

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components;
    private PanelControl panel5;
    private LabelControl labelControl1;
    private PanelControl panel1;
    private SimpleButton buttonAssignStrategies;
    private SimpleButton buttonCancel;
    private DevExpress.XtraBars.BarManager barManager1;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    /// <summary>
    /// Master data source for gridControl1. The designer sets it to the ComplexPositionHelperView
    /// type, so columns can bind before any rows exist.
    /// </summary>
    private System.Windows.Forms.BindingSource bindingSource1;
    private GridControl gridControl1;
    private GridView gridViewPositions;
    private GridColumn colTicker1;
    private GridView gridViewTrades;
    private GridColumn colDate;
    private GridColumn colShares1;
    private GridColumn colExchange;
    private GridColumn colPrice;
    private GridColumn colRate;
    private GridColumn colPriceInBase;
    private GridColumn colCommission2;
    private GridColumn colCommissionInBase2;
    private GridColumn colAmount;
    private GridColumn colAmountInBase;
    private GridView gridViewComplexPositions;
    private GridColumn colTicker;
    private GridColumn colStartDate;
    private GridColumn colEndDate;
    private GridColumn colProfit;
    private GridColumn colProfitInBase;
    private GridColumn colCommission;
    private GridColumn colCommissionInBase;
    private GridColumn colConvert;
    private GridColumn colShares;
    private GridColumn colAveragePrice;
    private GridColumn colEntryDate;
    private GridColumn colAverageClosePrice;
    private GridColumn colExitDate;
    private GridColumn colType;
    private GridColumn colExpirationDate;
    private GridColumn colStrike;
    private GridColumn colProfit1;
    private GridColumn colProfitInBase1;
    private GridColumn colCommission1;
    private GridColumn colCommissionInBase1;
    private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;
    private RepositoryItemAssetCategory repositoryItemAssetCategory1;
    private GridColumn colCurrency;
    private RepositoryItemCurrencyEditor repositoryItemCurrencyEditor1;
    private GridColumn colUnderlyingSymbol1;
    private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;
    private SplashScreenManager splashScreenManager1;
    private GridColumn colStrategyName;
    private GridColumn colUnderlyingSymbol;
    private GridColumn colOptionType;
    private RepositoryItemOptionType repositoryItemOptionType1;
    private GridColumn colCurrency1;
    private DevExpress.XtraEditors.SimpleButton simpleButtonClearAll;
    private SimpleButton simpleButtonSelectAll;

    /// <summary>
    /// Builds the level tree so that the Positions relation nests under each master row and Trades
    /// nests under each position. ShowOnlyPredefinedDetails limits details to these two relations.
    /// Each column's FieldName must match a property name on the bound row type, or the column
    /// stays blank. The Load handler is also attached here.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsStrategyAssignXtraForm));
        DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
        DevExpress.XtraGrid.GridLevelNode gridLevelNode2 = new DevExpress.XtraGrid.GridLevelNode();
        this.gridViewPositions = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colTicker1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colShares = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colAveragePrice = new DevExpress.XtraGrid.Columns.GridColumn();
        this.repositoryItemPriceTextEdit1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit();
        this.colEntryDate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
        this.colAverageClosePrice = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colExitDate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
        this.repositoryItemAssetCategory1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
        this.colExpirationDate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colStrike = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colProfit1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colProfitInBase1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colCommission1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colCommissionInBase1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colCurrency = new DevExpress.XtraGrid.Columns.GridColumn();
        this.repositoryItemCurrencyEditor1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
        this.colUnderlyingSymbol1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colOptionType = new DevExpress.XtraGrid.Columns.GridColumn();
        this.repositoryItemOptionType1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType();
        this.gridControl1 = new DevExpress.XtraGrid.GridControl();
        this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
        this.gridViewComplexPositions = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colUnderlyingSymbol = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colStrategyName = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colStartDate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colEndDate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colProfit = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colProfitInBase = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colCommission = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colCommissionInBase = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colConvert = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colCurrency1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.gridViewTrades = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colDate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colShares1 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colExchange = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colPrice = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colRate = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colPriceInBase = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colCommission2 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colCommissionInBase2 = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colAmount = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colAmountInBase = new DevExpress.XtraGrid.Columns.GridColumn();
        this.splashScreenManager1 = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(WaitForm), true, true);
        this.panel5 = new DevExpress.XtraEditors.PanelControl();
        this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
        this.panel1 = new DevExpress.XtraEditors.PanelControl();
        this.simpleButtonClearAll = new DevExpress.XtraEditors.SimpleButton();
        this.simpleButtonSelectAll = new DevExpress.XtraEditors.SimpleButton();
        this.buttonAssignStrategies = new DevExpress.XtraEditors.SimpleButton();
        this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
        this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
        this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewPositions)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewComplexPositions)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewTrades)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.panel5)).BeginInit();
        this.panel5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
        this.panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
        this.SuspendLayout();
        // 
        // gridViewPositions
        // 
        this.gridViewPositions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
        this.colTicker1,
        this.colShares,
        this.colAveragePrice,
        this.colEntryDate,
        this.colAverageClosePrice,
        this.colExitDate,
        this.colType,
        this.colExpirationDate,
        this.colStrike,
        this.colProfit1,
        this.colProfitInBase1,
        this.colCommission1,
        this.colCommissionInBase1,
        this.colCurrency,
        this.colUnderlyingSymbol1,
        this.colOptionType});
        this.gridViewPositions.GridControl = this.gridControl1;
        this.gridViewPositions.Name = "gridViewPositions";
        this.gridViewPositions.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
        this.gridViewPositions.OptionsBehavior.Editable = false;
        this.gridViewPositions.OptionsBehavior.ReadOnly = true;
        this.gridViewPositions.OptionsCustomization.AllowFilter = false;
        this.gridViewPositions.OptionsFilter.AllowColumnMRUFilterList = false;
        this.gridViewPositions.OptionsFilter.AllowFilterEditor = false;
        this.gridViewPositions.OptionsFilter.AllowFilterIncrementalSearch = false;
        this.gridViewPositions.OptionsFilter.AllowMRUFilterList = false;
        this.gridViewPositions.OptionsFilter.AllowMultiSelectInCheckedFilterPopup = false;
        this.gridViewPositions.OptionsFilter.FilterEditorUseMenuForOperandsAndOperators = false;
        this.gridViewPositions.OptionsFind.AllowFindPanel = false;
        this.gridViewPositions.OptionsView.ShowGroupPanel = false;
        resources.ApplyResources(this.gridViewPositions, "gridViewPositions");
        // 
        // colTicker1
        // 
        resources.ApplyResources(this.colTicker1, "colTicker1");
        this.colTicker1.FieldName = "Ticker";
        this.colTicker1.Name = "colTicker1";
        // 
        // colShares
        // 
        resources.ApplyResources(this.colShares, "colShares");
        this.colShares.DisplayFormat.FormatString = "G29";
        this.colShares.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
        this.colShares.FieldName = "Shares";
        this.colShares.Name = "colShares";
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
        this.repositoryItemPriceTextEdit1.FormatSettings = ((PriraTor.Configuration.AppSettings.IPriceFormatSettings)(resources.GetObject("repositoryItemPriceTextEdit1.FormatSettings")));
        this.repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
        // 
        // colEntryDate
        // 
        resources.ApplyResources(this.colEntryDate, "colEntryDate");
        this.colEntryDate.ColumnEdit = this.repositoryItemDateEdit1;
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
        // colAverageClosePrice
        // 
        resources.ApplyResources(this.colAverageClosePrice, "colAverageClosePrice");
        this.colAverageClosePrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colAverageClosePrice.FieldName = "AverageClosePrice";
        this.colAverageClosePrice.Name = "colAverageClosePrice";
        // 
        // colExitDate
        // 
        resources.ApplyResources(this.colExitDate, "colExitDate");
        this.colExitDate.ColumnEdit = this.repositoryItemDateEdit1;
        this.colExitDate.FieldName = "ExitDate";
        this.colExitDate.Name = "colExitDate";
        // 
        // colType
        // 
        resources.ApplyResources(this.colType, "colType");
        this.colType.ColumnEdit = this.repositoryItemAssetCategory1;
        this.colType.FieldName = "Type";
        this.colType.Name = "colType";
        // 
        // repositoryItemAssetCategory1
        // 
        resources.ApplyResources(this.repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
        this.repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
        this.repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
        // 
        // colExpirationDate
        // 
        resources.ApplyResources(this.colExpirationDate, "colExpirationDate");
        this.colExpirationDate.ColumnEdit = this.repositoryItemDateEdit1;
        this.colExpirationDate.FieldName = "ExpirationDate";
        this.colExpirationDate.Name = "colExpirationDate";
        // 
        // colStrike
        // 
        resources.ApplyResources(this.colStrike, "colStrike");
        this.colStrike.DisplayFormat.FormatString = "G29";
        this.colStrike.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
        this.colStrike.FieldName = "Strike";
        this.colStrike.Name = "colStrike";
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
        // colCommission1
        // 
        resources.ApplyResources(this.colCommission1, "colCommission1");
        this.colCommission1.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colCommission1.FieldName = "Commission";
        this.colCommission1.Name = "colCommission1";
        // 
        // colCommissionInBase1
        // 
        resources.ApplyResources(this.colCommissionInBase1, "colCommissionInBase1");
        this.colCommissionInBase1.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colCommissionInBase1.FieldName = "CommissionInBase";
        this.colCommissionInBase1.Name = "colCommissionInBase1";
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
        // colUnderlyingSymbol1
        // 
        resources.ApplyResources(this.colUnderlyingSymbol1, "colUnderlyingSymbol1");
        this.colUnderlyingSymbol1.FieldName = "UnderlyingSymbol";
        this.colUnderlyingSymbol1.Name = "colUnderlyingSymbol1";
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
        // gridControl1
        // 
        this.gridControl1.DataSource = this.bindingSource1;
        resources.ApplyResources(this.gridControl1, "gridControl1");
        this.gridControl1.EmbeddedNavigator.Margin = ((System.Windows.Forms.Padding)(resources.GetObject("gridControl1.EmbeddedNavigator.Margin")));
        gridLevelNode1.LevelTemplate = this.gridViewPositions;
        gridLevelNode2.LevelTemplate = this.gridViewTrades;
        gridLevelNode2.RelationName = "Trades";
        gridLevelNode1.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
        gridLevelNode2});
        gridLevelNode1.RelationName = "Positions";
        this.gridControl1.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
        gridLevelNode1});
        this.gridControl1.MainView = this.gridViewComplexPositions;
        this.gridControl1.Name = "gridControl1";
        this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
        this.repositoryItemDateEdit1,
        this.repositoryItemAssetCategory1,
        this.repositoryItemCurrencyEditor1,
        this.repositoryItemPriceTextEdit1,
        this.repositoryItemOptionType1});
        this.gridControl1.ShowOnlyPredefinedDetails = true;
        this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
        this.gridViewComplexPositions,
        this.gridViewTrades,
        this.gridViewPositions});
        // 
        // bindingSource1
        // 
        this.bindingSource1.DataSource = typeof(PriraTor.View.ComplexPositionHelperView);
        // 
        // gridViewComplexPositions
        // 
        this.gridViewComplexPositions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
        this.colTicker,
        this.colUnderlyingSymbol,
        this.colStrategyName,
        this.colStartDate,
        this.colEndDate,
        this.colProfit,
        this.colProfitInBase,
        this.colCommission,
        this.colCommissionInBase,
        this.colConvert,
        this.colCurrency1});
        this.gridViewComplexPositions.GridControl = this.gridControl1;
        this.gridViewComplexPositions.Name = "gridViewComplexPositions";
        this.gridViewComplexPositions.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
        this.gridViewComplexPositions.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
        this.gridViewComplexPositions.OptionsCustomization.AllowFilter = false;
        this.gridViewComplexPositions.OptionsCustomization.AllowGroup = false;
        this.gridViewComplexPositions.OptionsDetail.AllowExpandEmptyDetails = true;
        this.gridViewComplexPositions.OptionsFilter.AllowFilterEditor = false;
        this.gridViewComplexPositions.OptionsView.ShowGroupPanel = false;
        // 
        // colTicker
        // 
        resources.ApplyResources(this.colTicker, "colTicker");
        this.colTicker.FieldName = "Ticker";
        this.colTicker.Name = "colTicker";
        this.colTicker.OptionsColumn.AllowEdit = false;
        this.colTicker.OptionsColumn.ReadOnly = true;
        // 
        // colUnderlyingSymbol
        // 
        resources.ApplyResources(this.colUnderlyingSymbol, "colUnderlyingSymbol");
        this.colUnderlyingSymbol.FieldName = "UnderlyingSymbol";
        this.colUnderlyingSymbol.Name = "colUnderlyingSymbol";
        this.colUnderlyingSymbol.OptionsColumn.AllowEdit = false;
        this.colUnderlyingSymbol.OptionsColumn.ReadOnly = true;
        // 
        // colStrategyName
        // 
        resources.ApplyResources(this.colStrategyName, "colStrategyName");
        this.colStrategyName.FieldName = "StrategyName";
        this.colStrategyName.Name = "colStrategyName";
        this.colStrategyName.OptionsColumn.AllowEdit = false;
        this.colStrategyName.OptionsColumn.ReadOnly = true;
        // 
        // colStartDate
        // 
        resources.ApplyResources(this.colStartDate, "colStartDate");
        this.colStartDate.ColumnEdit = this.repositoryItemDateEdit1;
        this.colStartDate.DisplayFormat.FormatString = "g";
        this.colStartDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        this.colStartDate.FieldName = "StartDate";
        this.colStartDate.Name = "colStartDate";
        this.colStartDate.OptionsColumn.AllowEdit = false;
        this.colStartDate.OptionsColumn.ReadOnly = true;
        // 
        // colEndDate
        // 
        resources.ApplyResources(this.colEndDate, "colEndDate");
        this.colEndDate.ColumnEdit = this.repositoryItemDateEdit1;
        this.colEndDate.DisplayFormat.FormatString = "g";
        this.colEndDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        this.colEndDate.FieldName = "EndDate";
        this.colEndDate.Name = "colEndDate";
        this.colEndDate.OptionsColumn.AllowEdit = false;
        this.colEndDate.OptionsColumn.ReadOnly = true;
        // 
        // colProfit
        // 
        resources.ApplyResources(this.colProfit, "colProfit");
        this.colProfit.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colProfit.FieldName = "Profit";
        this.colProfit.Name = "colProfit";
        this.colProfit.OptionsColumn.AllowEdit = false;
        this.colProfit.OptionsColumn.ReadOnly = true;
        // 
        // colProfitInBase
        // 
        resources.ApplyResources(this.colProfitInBase, "colProfitInBase");
        this.colProfitInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colProfitInBase.FieldName = "ProfitInBase";
        this.colProfitInBase.Name = "colProfitInBase";
        this.colProfitInBase.OptionsColumn.AllowEdit = false;
        this.colProfitInBase.OptionsColumn.ReadOnly = true;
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
        // colConvert
        // 
        resources.ApplyResources(this.colConvert, "colConvert");
        this.colConvert.FieldName = "Convert";
        this.colConvert.Name = "colConvert";
        // 
        // colCurrency1
        // 
        resources.ApplyResources(this.colCurrency1, "colCurrency1");
        this.colCurrency1.FieldName = "Currency";
        this.colCurrency1.Name = "colCurrency1";
        // 
        // gridViewTrades
        // 
        this.gridViewTrades.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
        this.colDate,
        this.colShares1,
        this.colExchange,
        this.colPrice,
        this.colRate,
        this.colPriceInBase,
        this.colCommission2,
        this.colCommissionInBase2,
        this.colAmount,
        this.colAmountInBase});
        this.gridViewTrades.GridControl = this.gridControl1;
        this.gridViewTrades.Name = "gridViewTrades";
        this.gridViewTrades.OptionsBehavior.Editable = false;
        this.gridViewTrades.OptionsBehavior.ReadOnly = true;
        this.gridViewTrades.OptionsView.ShowGroupPanel = false;
        resources.ApplyResources(this.gridViewTrades, "gridViewTrades");
        // 
        // colDate
        // 
        resources.ApplyResources(this.colDate, "colDate");
        this.colDate.ColumnEdit = this.repositoryItemDateEdit1;
        this.colDate.FieldName = "Date";
        this.colDate.Name = "colDate";
        // 
        // colShares1
        // 
        resources.ApplyResources(this.colShares1, "colShares1");
        this.colShares1.FieldName = "Shares";
        this.colShares1.Name = "colShares1";
        // 
        // colExchange
        // 
        resources.ApplyResources(this.colExchange, "colExchange");
        this.colExchange.FieldName = "Exchange";
        this.colExchange.Name = "colExchange";
        // 
        // colPrice
        // 
        resources.ApplyResources(this.colPrice, "colPrice");
        this.colPrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colPrice.FieldName = "Price";
        this.colPrice.Name = "colPrice";
        // 
        // colRate
        // 
        resources.ApplyResources(this.colRate, "colRate");
        this.colRate.FieldName = "Rate";
        this.colRate.Name = "colRate";
        // 
        // colPriceInBase
        // 
        resources.ApplyResources(this.colPriceInBase, "colPriceInBase");
        this.colPriceInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colPriceInBase.FieldName = "PriceInBase";
        this.colPriceInBase.Name = "colPriceInBase";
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
        // colAmount
        // 
        resources.ApplyResources(this.colAmount, "colAmount");
        this.colAmount.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colAmount.FieldName = "Amount";
        this.colAmount.Name = "colAmount";
        // 
        // colAmountInBase
        // 
        resources.ApplyResources(this.colAmountInBase, "colAmountInBase");
        this.colAmountInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colAmountInBase.FieldName = "AmountInBase";
        this.colAmountInBase.Name = "colAmountInBase";
        // 
        // panel5
        // 
        this.panel5.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel5.Appearance.BackColor")));
        this.panel5.Appearance.Options.UseBackColor = true;
        this.panel5.Controls.Add(this.labelControl1);
        resources.ApplyResources(this.panel5, "panel5");
        this.panel5.Name = "panel5";
        // 
        // labelControl1
        // 
        resources.ApplyResources(this.labelControl1, "labelControl1");
        this.labelControl1.Name = "labelControl1";
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.simpleButtonSelectAll);
        this.panel1.Controls.Add(this.simpleButtonClearAll);
        this.panel1.Controls.Add(this.buttonAssignStrategies);
        this.panel1.Controls.Add(this.buttonCancel);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        // 
        // buttonAssignStrategies
        // 
        resources.ApplyResources(this.buttonAssignStrategies, "buttonAssignStrategies");
        this.buttonAssignStrategies.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonAssignStrategies.Name = "buttonAssignStrategies";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        // 
        // barManager1
        // 
        this.barManager1.DockControls.Add(this.barDockControlTop);
        this.barManager1.DockControls.Add(this.barDockControlBottom);
        this.barManager1.DockControls.Add(this.barDockControlLeft);
        this.barManager1.DockControls.Add(this.barDockControlRight);
        this.barManager1.Form = this;
        this.barManager1.MaxItemId = 0;
        // 
        // barDockControlTop
        // 
        resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
        this.barDockControlTop.CausesValidation = false;
        this.barDockControlTop.Manager = this.barManager1;
        // 
        // barDockControlBottom
        // 
        resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
        this.barDockControlBottom.CausesValidation = false;
        this.barDockControlBottom.Manager = this.barManager1;
        // 
        // barDockControlLeft
        // 
        resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
        this.barDockControlLeft.CausesValidation = false;
        this.barDockControlLeft.Manager = this.barManager1;
        // 
        // barDockControlRight
        // 
        resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
        this.barDockControlRight.CausesValidation = false;
        this.barDockControlRight.Manager = this.barManager1;
        //
        // simpleButtonClearAll
        //
        resources.ApplyResources(this.simpleButtonClearAll, "simpleButtonClearAll");
        this.simpleButtonClearAll.Name = "simpleButtonClearAll";
        this.simpleButtonClearAll.Click += new System.EventHandler(this.simpleButtonClearSelections_Click);
        // 
        // simpleButtonSelectAll
        // 
        resources.ApplyResources(this.simpleButtonSelectAll, "simpleButtonSelectAll");
        this.simpleButtonSelectAll.Name = "simpleButtonSelectAll";
        this.simpleButtonSelectAll.Click += new System.EventHandler(this.simpleButtonSelectAll_Click);
        // 
        // $this
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.gridControl1);
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.panel5);
        this.Controls.Add(this.barDockControlLeft);
        this.Controls.Add(this.barDockControlRight);
        this.Controls.Add(this.barDockControlBottom);
        this.Controls.Add(this.barDockControlTop);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OptionsStrategyAssignXtraForm";
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.GridViewPositionsLoad);
        ((System.ComponentModel.ISupportInitialize)(this.gridViewPositions)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewComplexPositions)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewTrades)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.panel5)).EndInit();
        this.panel5.ResumeLayout(false);
        this.panel5.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
        this.panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    #endregion
}
