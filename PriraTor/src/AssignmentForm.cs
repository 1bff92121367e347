/*
 * Runs a dialog where the user picks trades from a read-only source grid, moves them into a
 * destination list and edits how many shares of each to assign, then builds one split position
 * from that list. Both grids show the same wrapper objects, built once per trade in the
 * constructor, so a share count edited in the destination stays on the wrapper even after it is
 * removed and added again. UpdateUI is re-run after every add, remove, source focus change and
 * destination row validation, and it decides which buttons are enabled. Create queues background
 * work that creates the position, attaches every listed trade, recalculates positions for the
 * instrument and then raises the change notification, in that order.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using PriraTor.Framework.ModelExtension;
using System.Linq;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ServiceModel;
using PriraTor.View;


/// <summary>
/// Dialog that collects trades and their share counts, then combines them into one split position
/// for the trade's instrument and account.
/// </summary>
public sealed class AssignmentForm : XtraForm
{
    /// <summary>
    /// Destination list shared by Add, Remove, UpdateUI and CreateSplitPosition. Being a
    /// BindingList, each Add or Remove shows up in the destination grid without rebinding. Its
    /// order is insertion order; the grid's date sort changes only the view.
    /// </summary>
    private readonly BindingList<AssignmentTradeView> assignmentTradeList = new BindingList<AssignmentTradeView>();

    private readonly IPositionAssignmentService positionAssignmentService;

    /// <summary>
    /// Also handed to every wrapper, which queries it for the shares already assigned to split
    /// positions.
    /// </summary>
    private readonly ISplitEventDatabaseService splitEventDatabaseService;

    private readonly IUpdateService updateService;

    private IContainer components;
    private PanelControl panelControlUp;
    private LabelControl labelControl1;
    private PanelControl panelControl1;
    private SimpleButton simpleButtonCreate;
    private SimpleButton simpleButtonCancel;
    private LayoutControl layoutControl1;
    private GridControl gridControlDestination;
    private GridView gridViewTradeDestination;
    private SimpleButton simpleButtonRemove;
    private ImageCollection imageCollection1;
    private SimpleButton simpleButtonAdd;
    private GridControl gridControlSource;
    private GridView gridViewTradeSource;
    private GridColumn colTicker;
    private GridColumn colDate;
    private GridColumn colPrice;
    private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;
    private GridColumn colTradeDirection;
    private RepositoryItemTradeDirection repositoryItemTradeDirection1;
    private GridColumn colShares;
    private LayoutControlGroup layoutControlGroup1;
    private LayoutControlItem layoutControlItem1;
    private LayoutControlItem layoutControlItem2;
    private LayoutControlItem layoutControlItem3;
    private EmptySpaceItem emptySpaceItem1;
    private LayoutControlItem layoutControlItem4;
    private EmptySpaceItem emptySpaceItem3;
    private EmptySpaceItem emptySpaceItem2;
    private BindingSource assignmentTradeViewBindingSource;
    private GridColumn colTicker1;
    private GridColumn colDate1;
    private GridColumn colPrice1;
    private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit2;
    private GridColumn colTradeDirection1;
    private RepositoryItemTradeDirection repositoryItemTradeDirection2;
    private GridColumn colAssignedShares;
    private RepositoryItemSpinEdit repositoryItemSpinEdit1;
    private GridColumn colSharesAvailable;

    public AssignmentForm(TradeView[] tradeViews, IPositionAssignmentService positionAssignmentService, ISplitEventDatabaseService splitEventDatabaseService, IUpdateService updateService)
    {
        this.positionAssignmentService = positionAssignmentService;
        this.splitEventDatabaseService = splitEventDatabaseService;
        this.updateService = updateService;

        // Must run first, because it creates the grids and binds both to the designer binding
        // source. The two assignments below then replace that binding with the real data.
        InitializeComponent();

        // Each trade is wrapped once. The wrappers are what both grids bind to and edit.
        gridControlSource.DataSource = tradeViews.Select(ConvertToAssignmentTradeView).ToArray();
        gridControlDestination.DataSource = assignmentTradeList;

        // With the list still empty, this leaves Remove and Create disabled.
        UpdateUI();

    }
    /// <summary>
    /// Adds every selected source row's wrapper, in selection order, then re-evaluates the buttons.
    /// If the focused view is not a GridView, nothing is added, but the buttons are still
    /// refreshed.
    /// </summary>
    private void simpleButtonAdd_Click(object sender, EventArgs e)
    {
        var focusedGridView = gridControlSource.FocusedView as GridView;
        if (focusedGridView != null)
        {
            var selectedRowIndices = focusedGridView.GetSelectedRows();

            for (int i = 0; i < selectedRowIndices.Length; i++)
            {
                var rowIndex = selectedRowIndices[i];

                var assignmentTradeView = focusedGridView.GetRow(rowIndex) as AssignmentTradeView;

                // The destination receives the same object shown in the source grid. Editing
                // AssignedShares there changes that shared instance.
                assignmentTradeList.Add(assignmentTradeView);
            }
        }

        UpdateUI();
    }
    /// <summary>
    /// Removes each selected destination wrapper from the bound list. The wrapper keeps its
    /// AssignedShares, so a trade added back shows the last edited count.
    /// </summary>
    private void simpleButtonRemove_Click(object sender, EventArgs e)
    {
        var focusedGridView = gridControlDestination.FocusedView as GridView;
        if (focusedGridView != null)
        {
            var selectedRowIndices = focusedGridView.GetSelectedRows();

            for (int i = 0; i < selectedRowIndices.Length; i++)
            {
                var rowIndex = selectedRowIndices[i];

                var assignmentTradeView = focusedGridView.GetRow(rowIndex) as AssignmentTradeView;

                // Removal finds the entry by the object returned from the grid row.
                assignmentTradeList.Remove(assignmentTradeView);
            }
        }

        UpdateUI();
    }

    /// <summary>
    /// With several rows selected, each pass overwrites both bounds, so the last selected row
    /// decides the range. The editor belongs to the whole AssignedShares column, so that range
    /// applies to whichever row is edited next. For example, a sell with 70 shares available gets 1
    /// to 70.
    /// </summary>
    private void gridViewTradeDestination_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
    {
        var focusedGridView = gridControlDestination.FocusedView as GridView;
        if (focusedGridView != null)
        {
            var selectedRowIndices = focusedGridView.GetSelectedRows();

            for (int i = 0; i < selectedRowIndices.Length; i++)
            {
                var rowIndex = selectedRowIndices[i];

                var assignmentTradeView = focusedGridView.GetRow(rowIndex) as AssignmentTradeView;

                // The spin editor range depends on the focused trade's direction. A sell allows 1
                // up to the available count. Any other direction gets a range from the available
                // count up to -1.
                if (assignmentTradeView.TradeDirection == TradeDirection.Sell)
                {
                    repositoryItemSpinEdit1.MinValue = 1;
                    repositoryItemSpinEdit1.MaxValue = assignmentTradeView.SharesAvailable;
                }
                else
                {
                    repositoryItemSpinEdit1.MinValue = assignmentTradeView.SharesAvailable;
                    repositoryItemSpinEdit1.MaxValue = -1;
                }
            }
        }
    }

    private void gridViewTradeSource_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
    {
        // Moving focus in the source grid changes which trade the Add checks look at.
        UpdateUI();
    }

    private void gridViewTradeDestination_ValidateRow(object sender, DevExpress.XtraGrid.Views.Base.ValidateRowEventArgs e)
    {
        // After a share count is edited, the Create rule is checked again.
        UpdateUI();
    }

    /// <summary>
    /// Nothing is queued when the list is empty. The dialog still closes through the button's
    /// DialogResult.
    /// </summary>
    private void simpleButtonCreate_Click(object sender, EventArgs e)
    {
        if (assignmentTradeList.Count != 0)
        {
            // CreateSplitPosition runs on a thread-pool thread. The button's DialogResult of OK
            // closes the dialog without waiting for that work to finish, so an error is reported
            // instead of escaping the thread-pool callback.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    CreateSplitPosition(state);
                }
                catch (Exception ex)
                {
                    // Uses the same report path as AppServices.HandleException.
                    UiFeedbackHost.ShowExceptionReport(ex);
                }
            });
        }
    }

    /// <summary>
    /// Order matters: Add is first enabled and then only narrowed by the single-row checks, and
    /// Create is recalculated from scratch at the end. The sign test therefore decides Create on
    /// its own. An empty list leaves both Remove and Create disabled.
    /// </summary>
    private void UpdateUI()
    {
        simpleButtonAdd.Enabled = true;
        simpleButtonRemove.Enabled = assignmentTradeList.Count != 0;
        simpleButtonCreate.Enabled = assignmentTradeList.Count != 0;

        var focusedGridView = gridControlSource.FocusedView as GridView;
        if (focusedGridView != null)
        {
            var selectedRowIndices = focusedGridView.GetSelectedRows();

            // The zero-availability and duplicate checks run only when exactly one source row is
            // selected. With several rows selected, Add stays enabled.
            if (selectedRowIndices.Length == 1)
            {
                // GetSelectedRows returns row handles, and GetRow maps a handle back to the bound
                // wrapper.
                var assignmentTradeView = focusedGridView.GetRow(selectedRowIndices[0]) as AssignmentTradeView;

                // A trade with no shares left cannot be added.
                if (Math.Abs(assignmentTradeView.SharesAvailable) == 0)
                {
                    simpleButtonAdd.Enabled = false;
                }
                else
                {
                    if (assignmentTradeView != null)
                    {
                        foreach (var item in assignmentTradeList)
                        {
                            // The same trade ID already in the destination list blocks Add.
                            if (item.ID == assignmentTradeView.ID)
                            {
                                simpleButtonAdd.Enabled = false;
                            }
                        }
                    }
                }
            }
        }

        // This overrides the Create state set above, so only the sign test below can enable it.
        simpleButtonCreate.Enabled = false;

        if (assignmentTradeList.Count != 0)
        {
            // Summed as decimal, so fractional share counts add exactly.
            decimal assignedSum = 0m;

            foreach (var item in assignmentTradeList)
            {
                assignedSum += item.AssignedShares;
            }

            // Create is allowed only when the summed assigned shares do not point the opposite way
            // from the earliest trade's original shares. A zero sum passes. For example, an
            // earliest trade of 100 shares with a sum of -50 gives 1 * -1 = -1, so Create stays
            // disabled. A sum of 0 gives 0, so Create is enabled.
            if (Math.Sign(assignmentTradeList.OrderBy(i => i.Date).First().OrigShares) * Math.Sign(assignedSum) >= 0)
            {
                simpleButtonCreate.Enabled = true;
            }
        }

    }

    /// <summary>
    /// The components container owns the binding source and the image collection, because both were
    /// constructed with it. Disposing it releases them together with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Each column's FieldName must match an AssignmentTradeView property name exactly, or the
    /// column binds to nothing. For example, colShares shows OrigShares. Most captions, sizes and
    /// formats come from the form's resources through ApplyResources. The BeginInit and EndInit
    /// pairs bracket all property setup, so the controls apply it as one batch.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new ComponentResourceManager(typeof(AssignmentForm));
        panelControlUp = new PanelControl();
        labelControl1 = new LabelControl();
        panelControl1 = new PanelControl();
        simpleButtonCreate = new SimpleButton();
        simpleButtonCancel = new SimpleButton();
        layoutControl1 = new LayoutControl();
        gridControlDestination = new GridControl();
        assignmentTradeViewBindingSource = new BindingSource(components);
        gridViewTradeDestination = new GridView();
        colTicker1 = new GridColumn();
        colDate1 = new GridColumn();
        colPrice1 = new GridColumn();
        repositoryItemPriceTextEdit2 = new RepositoryItemPriceTextEdit();
        colTradeDirection1 = new GridColumn();
        repositoryItemTradeDirection2 = new RepositoryItemTradeDirection();
        colAssignedShares = new GridColumn();
        repositoryItemSpinEdit1 = new RepositoryItemSpinEdit();
        simpleButtonRemove = new SimpleButton();
        imageCollection1 = new ImageCollection(components);
        simpleButtonAdd = new SimpleButton();
        gridControlSource = new GridControl();
        gridViewTradeSource = new GridView();
        colTicker = new GridColumn();
        colDate = new GridColumn();
        colPrice = new GridColumn();
        repositoryItemPriceTextEdit1 = new RepositoryItemPriceTextEdit();
        colTradeDirection = new GridColumn();
        repositoryItemTradeDirection1 = new RepositoryItemTradeDirection();
        colShares = new GridColumn();
        colSharesAvailable = new GridColumn();
        layoutControlGroup1 = new LayoutControlGroup();
        layoutControlItem1 = new LayoutControlItem();
        layoutControlItem2 = new LayoutControlItem();
        layoutControlItem3 = new LayoutControlItem();
        emptySpaceItem1 = new EmptySpaceItem();
        layoutControlItem4 = new LayoutControlItem();
        emptySpaceItem3 = new EmptySpaceItem();
        emptySpaceItem2 = new EmptySpaceItem();
        ((ISupportInitialize)panelControlUp).BeginInit();
        panelControlUp.SuspendLayout();
        ((ISupportInitialize)panelControl1).BeginInit();
        panelControl1.SuspendLayout();
        ((ISupportInitialize)layoutControl1).BeginInit();
        layoutControl1.SuspendLayout();
        ((ISupportInitialize)gridControlDestination).BeginInit();
        ((ISupportInitialize)assignmentTradeViewBindingSource).BeginInit();
        ((ISupportInitialize)gridViewTradeDestination).BeginInit();
        ((ISupportInitialize)repositoryItemPriceTextEdit2).BeginInit();
        ((ISupportInitialize)repositoryItemTradeDirection2).BeginInit();
        ((ISupportInitialize)repositoryItemSpinEdit1).BeginInit();
        ((ISupportInitialize)imageCollection1).BeginInit();
        ((ISupportInitialize)gridControlSource).BeginInit();
        ((ISupportInitialize)gridViewTradeSource).BeginInit();
        ((ISupportInitialize)repositoryItemPriceTextEdit1).BeginInit();
        ((ISupportInitialize)repositoryItemTradeDirection1).BeginInit();
        ((ISupportInitialize)layoutControlGroup1).BeginInit();
        ((ISupportInitialize)layoutControlItem1).BeginInit();
        ((ISupportInitialize)layoutControlItem2).BeginInit();
        ((ISupportInitialize)layoutControlItem3).BeginInit();
        ((ISupportInitialize)emptySpaceItem1).BeginInit();
        ((ISupportInitialize)layoutControlItem4).BeginInit();
        ((ISupportInitialize)emptySpaceItem3).BeginInit();
        ((ISupportInitialize)emptySpaceItem2).BeginInit();
        SuspendLayout();
        // 
        // panelControlUp
        // 
        panelControlUp.Appearance.BackColor = (System.Drawing.Color)resources.GetObject("panelControlUp.Appearance.BackColor");
        panelControlUp.Appearance.Options.UseBackColor = true;
        panelControlUp.Controls.Add(labelControl1);
        resources.ApplyResources(panelControlUp, "panelControlUp");
        panelControlUp.Name = "panelControlUp";
        // 
        // labelControl1
        // 
        resources.ApplyResources(labelControl1, "labelControl1");
        labelControl1.Name = "labelControl1";
        // 
        // panelControl1
        // 
        panelControl1.Controls.Add(simpleButtonCreate);
        panelControl1.Controls.Add(simpleButtonCancel);
        resources.ApplyResources(panelControl1, "panelControl1");
        panelControl1.Name = "panelControl1";
        // 
        // simpleButtonCreate
        // 
        resources.ApplyResources(simpleButtonCreate, "simpleButtonCreate");
        simpleButtonCreate.DialogResult = DialogResult.OK;
        simpleButtonCreate.Name = "simpleButtonCreate";
        simpleButtonCreate.Click += simpleButtonCreate_Click;
        // 
        // simpleButtonCancel
        // 
        resources.ApplyResources(simpleButtonCancel, "simpleButtonCancel");
        simpleButtonCancel.DialogResult = DialogResult.Cancel;
        simpleButtonCancel.Name = "simpleButtonCancel";
        // 
        // layoutControl1
        // 
        layoutControl1.Controls.Add(gridControlDestination);
        layoutControl1.Controls.Add(simpleButtonRemove);
        layoutControl1.Controls.Add(simpleButtonAdd);
        layoutControl1.Controls.Add(gridControlSource);
        resources.ApplyResources(layoutControl1, "layoutControl1");
        layoutControl1.Name = "layoutControl1";
        layoutControl1.Root = layoutControlGroup1;
        // 
        // gridControlDestination
        // 
        gridControlDestination.DataSource = assignmentTradeViewBindingSource;
        gridControlDestination.EmbeddedNavigator.Margin = (Padding)resources.GetObject("gridControlDestination.EmbeddedNavigator.Margin");
        resources.ApplyResources(gridControlDestination, "gridControlDestination");
        gridControlDestination.MainView = gridViewTradeDestination;
        gridControlDestination.Name = "gridControlDestination";
        gridControlDestination.RepositoryItems.AddRange(new RepositoryItem[] {
            repositoryItemTradeDirection2,
            repositoryItemPriceTextEdit2,
            repositoryItemSpinEdit1});
        gridControlDestination.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            gridViewTradeDestination});
        // 
        // assignmentTradeViewBindingSource
        // 
        assignmentTradeViewBindingSource.DataSource = typeof(AssignmentTradeView);
        // 
        // gridViewTradeDestination
        // 
        gridViewTradeDestination.Columns.AddRange(new GridColumn[] {
            colTicker1,
            colDate1,
            colPrice1,
            colTradeDirection1,
            colAssignedShares});
        gridViewTradeDestination.GridControl = gridControlDestination;
        gridViewTradeDestination.Name = "gridViewTradeDestination";
        gridViewTradeDestination.OptionsCustomization.AllowSort = false;
        gridViewTradeDestination.OptionsFilter.AllowMRUFilterList = false;
        gridViewTradeDestination.OptionsMenu.EnableColumnMenu = false;
        gridViewTradeDestination.OptionsMenu.EnableFooterMenu = false;
        gridViewTradeDestination.OptionsMenu.EnableGroupPanelMenu = false;
        gridViewTradeDestination.OptionsView.ShowFooter = true;
        gridViewTradeDestination.OptionsView.ShowGroupPanel = false;
        gridViewTradeDestination.SortInfo.AddRange(new GridColumnSortInfo[] {
            new GridColumnSortInfo(colDate1, ColumnSortOrder.Ascending)});
        gridViewTradeDestination.FocusedRowChanged += gridViewTradeDestination_FocusedRowChanged;
        gridViewTradeDestination.ValidateRow += gridViewTradeDestination_ValidateRow;
        // 
        // colTicker1
        // 
        colTicker1.FieldName = "Ticker";
        colTicker1.Name = "colTicker1";
        colTicker1.OptionsColumn.AllowEdit = false;
        colTicker1.OptionsColumn.ReadOnly = true;
        resources.ApplyResources(colTicker1, "colTicker1");
        // 
        // colDate1
        // 
        colDate1.DisplayFormat.FormatString = "G";
        colDate1.DisplayFormat.FormatType = FormatType.DateTime;
        colDate1.FieldName = "Date";
        colDate1.Name = "colDate1";
        colDate1.OptionsColumn.AllowEdit = false;
        colDate1.OptionsColumn.ReadOnly = true;
        resources.ApplyResources(colDate1, "colDate1");
        // 
        // colPrice1
        // 
        colPrice1.ColumnEdit = repositoryItemPriceTextEdit2;
        colPrice1.FieldName = "Price";
        colPrice1.Name = "colPrice1";
        colPrice1.OptionsColumn.AllowEdit = false;
        colPrice1.OptionsColumn.ReadOnly = true;
        resources.ApplyResources(colPrice1, "colPrice1");
        // 
        // repositoryItemPriceTextEdit2
        // 
        resources.ApplyResources(repositoryItemPriceTextEdit2, "repositoryItemPriceTextEdit2");
        repositoryItemPriceTextEdit2.FormatSettings = (IPriceFormatSettings)resources.GetObject("repositoryItemPriceTextEdit2.FormatSettings");
        repositoryItemPriceTextEdit2.Name = "repositoryItemPriceTextEdit2";
        // 
        // colTradeDirection1
        // 
        colTradeDirection1.ColumnEdit = repositoryItemTradeDirection2;
        colTradeDirection1.FieldName = "TradeDirection";
        colTradeDirection1.Name = "colTradeDirection1";
        colTradeDirection1.OptionsColumn.AllowEdit = false;
        colTradeDirection1.OptionsColumn.ReadOnly = true;
        resources.ApplyResources(colTradeDirection1, "colTradeDirection1");
        // 
        // repositoryItemTradeDirection2
        // 
        resources.ApplyResources(repositoryItemTradeDirection2, "repositoryItemTradeDirection2");
        repositoryItemTradeDirection2.Name = "repositoryItemTradeDirection2";
        // 
        // colAssignedShares
        // 
        colAssignedShares.ColumnEdit = repositoryItemSpinEdit1;
        colAssignedShares.DisplayFormat.FormatString = "G29";
        colAssignedShares.DisplayFormat.FormatType = FormatType.Custom;
        colAssignedShares.FieldName = "AssignedShares";
        colAssignedShares.Name = "colAssignedShares";
        colAssignedShares.Summary.AddRange(new GridSummaryItem[] {
            new GridColumnSummaryItem((SummaryItemType)resources.GetObject("colAssignedShares.Summary"))});
        resources.ApplyResources(colAssignedShares, "colAssignedShares");
        // 
        // repositoryItemSpinEdit1
        // 
        resources.ApplyResources(repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
        repositoryItemSpinEdit1.Buttons.AddRange(new EditorButton[] {
            new EditorButton()});
        repositoryItemSpinEdit1.IsFloatValue = false;
        repositoryItemSpinEdit1.Mask.EditMask = resources.GetString("repositoryItemSpinEdit1.Mask.EditMask");
        repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
        // 
        // simpleButtonRemove
        // 
        simpleButtonRemove.ImageOptions.ImageIndex = 0;
        simpleButtonRemove.ImageOptions.ImageList = imageCollection1;
        simpleButtonRemove.ImageOptions.Location = ImageLocation.TopCenter;
        resources.ApplyResources(simpleButtonRemove, "simpleButtonRemove");
        simpleButtonRemove.Name = "simpleButtonRemove";
        simpleButtonRemove.StyleController = layoutControl1;
        simpleButtonRemove.Click += simpleButtonRemove_Click;
        // 
        // imageCollection1
        // 
        imageCollection1.ImageStream = (ImageCollectionStreamer)resources.GetObject("imageCollection1.ImageStream");
        imageCollection1.Images.SetKeyName(0, "arrow_left_blue.png");
        imageCollection1.Images.SetKeyName(1, "arrow_right_blue.png");
        // 
        // simpleButtonAdd
        // 
        simpleButtonAdd.ImageOptions.ImageIndex = 1;
        simpleButtonAdd.ImageOptions.ImageList = imageCollection1;
        simpleButtonAdd.ImageOptions.Location = ImageLocation.TopCenter;
        resources.ApplyResources(simpleButtonAdd, "simpleButtonAdd");
        simpleButtonAdd.Name = "simpleButtonAdd";
        simpleButtonAdd.StyleController = layoutControl1;
        simpleButtonAdd.Click += simpleButtonAdd_Click;
        // 
        // gridControlSource
        // 
        gridControlSource.DataSource = assignmentTradeViewBindingSource;
        gridControlSource.EmbeddedNavigator.Margin = (Padding)resources.GetObject("gridControlSource.EmbeddedNavigator.Margin");
        resources.ApplyResources(gridControlSource, "gridControlSource");
        gridControlSource.MainView = gridViewTradeSource;
        gridControlSource.Name = "gridControlSource";
        gridControlSource.RepositoryItems.AddRange(new RepositoryItem[] {
            repositoryItemTradeDirection1,
            repositoryItemPriceTextEdit1});
        gridControlSource.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            gridViewTradeSource});
        // 
        // gridViewTradeSource
        // 
        gridViewTradeSource.Columns.AddRange(new GridColumn[] {
            colTicker,
            colDate,
            colPrice,
            colTradeDirection,
            colShares,
            colSharesAvailable});
        gridViewTradeSource.GridControl = gridControlSource;
        gridViewTradeSource.Name = "gridViewTradeSource";
        gridViewTradeSource.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
        gridViewTradeSource.OptionsBehavior.Editable = false;
        gridViewTradeSource.OptionsBehavior.ReadOnly = true;
        gridViewTradeSource.OptionsCustomization.AllowFilter = false;
        gridViewTradeSource.OptionsCustomization.AllowSort = false;
        gridViewTradeSource.OptionsFilter.AllowFilterEditor = false;
        gridViewTradeSource.OptionsMenu.EnableColumnMenu = false;
        gridViewTradeSource.OptionsMenu.EnableFooterMenu = false;
        gridViewTradeSource.OptionsMenu.EnableGroupPanelMenu = false;
        gridViewTradeSource.OptionsView.ShowGroupPanel = false;
        gridViewTradeSource.SortInfo.AddRange(new GridColumnSortInfo[] {
            new GridColumnSortInfo(colDate, ColumnSortOrder.Ascending)});
        gridViewTradeSource.FocusedRowChanged += gridViewTradeSource_FocusedRowChanged;
        // 
        // colTicker
        // 
        colTicker.FieldName = "Ticker";
        colTicker.Name = "colTicker";
        resources.ApplyResources(colTicker, "colTicker");
        // 
        // colDate
        // 
        colDate.DisplayFormat.FormatString = "G";
        colDate.DisplayFormat.FormatType = FormatType.DateTime;
        colDate.FieldName = "Date";
        colDate.Name = "colDate";
        resources.ApplyResources(colDate, "colDate");
        // 
        // colPrice
        // 
        colPrice.ColumnEdit = repositoryItemPriceTextEdit1;
        colPrice.FieldName = "Price";
        colPrice.Name = "colPrice";
        resources.ApplyResources(colPrice, "colPrice");
        // 
        // repositoryItemPriceTextEdit1
        // 
        resources.ApplyResources(repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
        repositoryItemPriceTextEdit1.FormatSettings = (IPriceFormatSettings)resources.GetObject("repositoryItemPriceTextEdit1.FormatSettings");
        repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
        // 
        // colTradeDirection
        // 
        colTradeDirection.ColumnEdit = repositoryItemTradeDirection1;
        colTradeDirection.FieldName = "TradeDirection";
        colTradeDirection.Name = "colTradeDirection";
        resources.ApplyResources(colTradeDirection, "colTradeDirection");
        // 
        // repositoryItemTradeDirection1
        // 
        resources.ApplyResources(repositoryItemTradeDirection1, "repositoryItemTradeDirection1");
        repositoryItemTradeDirection1.Name = "repositoryItemTradeDirection1";
        // 
        // colShares
        // 
        colShares.DisplayFormat.FormatString = "G29";
        colShares.DisplayFormat.FormatType = FormatType.Custom;
        colShares.FieldName = "OrigShares";
        colShares.Name = "colShares";
        resources.ApplyResources(colShares, "colShares");
        // 
        // colSharesAvailable
        // 
        resources.ApplyResources(colSharesAvailable, "colSharesAvailable");
        colSharesAvailable.DisplayFormat.FormatString = "G29";
        colSharesAvailable.DisplayFormat.FormatType = FormatType.Custom;
        colSharesAvailable.FieldName = "SharesAvailable";
        colSharesAvailable.Name = "colSharesAvailable";
        // 
        // layoutControlGroup1
        // 
        resources.ApplyResources(layoutControlGroup1, "layoutControlGroup1");
        layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
        layoutControlGroup1.GroupBordersVisible = false;
        layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
            layoutControlItem1,
            layoutControlItem2,
            layoutControlItem3,
            emptySpaceItem1,
            layoutControlItem4,
            emptySpaceItem3});
        layoutControlGroup1.Name = "layoutControlGroup1";
        layoutControlGroup1.Size = new System.Drawing.Size(1660, 543);
        layoutControlGroup1.TextVisible = false;
        // 
        // layoutControlItem1
        // 
        layoutControlItem1.Control = gridControlSource;
        resources.ApplyResources(layoutControlItem1, "layoutControlItem1");
        layoutControlItem1.Location = new System.Drawing.Point(0, 0);
        layoutControlItem1.Name = "layoutControlItem1";
        layoutControlItem1.Size = new System.Drawing.Size(688, 503);
        layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem1.TextVisible = false;
        // 
        // layoutControlItem2
        // 
        layoutControlItem2.Control = simpleButtonAdd;
        resources.ApplyResources(layoutControlItem2, "layoutControlItem2");
        layoutControlItem2.Location = new System.Drawing.Point(688, 219);
        layoutControlItem2.Name = "layoutControlItem2";
        layoutControlItem2.Size = new System.Drawing.Size(234, 50);
        layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem2.TextVisible = false;
        // 
        // layoutControlItem3
        // 
        layoutControlItem3.Control = simpleButtonRemove;
        resources.ApplyResources(layoutControlItem3, "layoutControlItem3");
        layoutControlItem3.Location = new System.Drawing.Point(688, 269);
        layoutControlItem3.Name = "layoutControlItem3";
        layoutControlItem3.Size = new System.Drawing.Size(234, 50);
        layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem3.TextVisible = false;
        // 
        // emptySpaceItem1
        // 
        emptySpaceItem1.AllowHotTrack = false;
        resources.ApplyResources(emptySpaceItem1, "emptySpaceItem1");
        emptySpaceItem1.Location = new System.Drawing.Point(688, 0);
        emptySpaceItem1.Name = "emptySpaceItem1";
        emptySpaceItem1.Size = new System.Drawing.Size(234, 219);
        emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
        // 
        // layoutControlItem4
        // 
        layoutControlItem4.Control = gridControlDestination;
        resources.ApplyResources(layoutControlItem4, "layoutControlItem4");
        layoutControlItem4.Location = new System.Drawing.Point(922, 0);
        layoutControlItem4.Name = "layoutControlItem4";
        layoutControlItem4.Size = new System.Drawing.Size(698, 503);
        layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem4.TextVisible = false;
        // 
        // emptySpaceItem3
        // 
        emptySpaceItem3.AllowHotTrack = false;
        resources.ApplyResources(emptySpaceItem3, "emptySpaceItem3");
        emptySpaceItem3.Location = new System.Drawing.Point(688, 319);
        emptySpaceItem3.Name = "emptySpaceItem3";
        emptySpaceItem3.Size = new System.Drawing.Size(234, 184);
        emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
        // 
        // emptySpaceItem2
        // 
        emptySpaceItem2.AllowHotTrack = false;
        resources.ApplyResources(emptySpaceItem2, "emptySpaceItem2");
        emptySpaceItem2.Location = new System.Drawing.Point(341, 0);
        emptySpaceItem2.Name = "emptySpaceItem1";
        emptySpaceItem2.Size = new System.Drawing.Size(116, 197);
        emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
        // 
        // AssignmentForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(layoutControl1);
        Controls.Add(panelControl1);
        Controls.Add(panelControlUp);
        Name = "CustomPositionAssigmentXtraForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        ((ISupportInitialize)panelControlUp).EndInit();
        panelControlUp.ResumeLayout(false);
        panelControlUp.PerformLayout();
        ((ISupportInitialize)panelControl1).EndInit();
        panelControl1.ResumeLayout(false);
        ((ISupportInitialize)layoutControl1).EndInit();
        layoutControl1.ResumeLayout(false);
        ((ISupportInitialize)gridControlDestination).EndInit();
        ((ISupportInitialize)assignmentTradeViewBindingSource).EndInit();
        ((ISupportInitialize)gridViewTradeDestination).EndInit();
        ((ISupportInitialize)repositoryItemPriceTextEdit2).EndInit();
        ((ISupportInitialize)repositoryItemTradeDirection2).EndInit();
        ((ISupportInitialize)repositoryItemSpinEdit1).EndInit();
        ((ISupportInitialize)imageCollection1).EndInit();
        ((ISupportInitialize)gridControlSource).EndInit();
        ((ISupportInitialize)gridViewTradeSource).EndInit();
        ((ISupportInitialize)repositoryItemPriceTextEdit1).EndInit();
        ((ISupportInitialize)repositoryItemTradeDirection1).EndInit();
        ((ISupportInitialize)layoutControlGroup1).EndInit();
        ((ISupportInitialize)layoutControlItem1).EndInit();
        ((ISupportInitialize)layoutControlItem2).EndInit();
        ((ISupportInitialize)layoutControlItem3).EndInit();
        ((ISupportInitialize)emptySpaceItem1).EndInit();
        ((ISupportInitialize)layoutControlItem4).EndInit();
        ((ISupportInitialize)emptySpaceItem3).EndInit();
        ((ISupportInitialize)emptySpaceItem2).EndInit();
        ResumeLayout(false);
    }

    /// <summary>
    /// Each wrapper reads its available share count from the database once, when it is built, to
    /// seed AssignedShares.
    /// </summary>
    private AssignmentTradeView ConvertToAssignmentTradeView(TradeView tradeView)
    {
        return new AssignmentTradeView(tradeView, splitEventDatabaseService, updateService);
    }

    /// <summary>
    /// Runs on a thread-pool thread and reads the form's list and wrappers as they stand when the
    /// work starts.
    /// </summary>
    private void CreateSplitPosition(object state)
    {
        // Index 0 is the first trade added, not necessarily the earliest one shown in the
        // date-sorted grid.
        var tradeView = assignmentTradeList[0];
        // Instrument and account come from the first list entry. The position date comes from the
        // earliest trade by date.
        var splitPosition = splitEventDatabaseService.CreateSplitPosition(tradeView.Trade.Instrument.ID, tradeView.Trade.AccountID, assignmentTradeList.OrderBy(i => i.Date).First().Date);
        foreach (var item in assignmentTradeList)
        {
            // Every listed trade is attached with its edited AssignedShares value. This happens
            // before repartitioning, so the recalculation sees all of them.
            splitEventDatabaseService.AssignTradeToSplitPosition(splitPosition, item.Trade, item.AssignedShares);
        }
        // Positions for the instrument are recalculated only after all assignments exist. Views
        // are then notified via RaisePositionsChanged, which hands the change event to the UI
        // thread.
        positionAssignmentService.RepartitionPositions(true,
            tradeView.Trade.Instrument);
        updateService.RaisePositionsChanged();
    }

    /// <summary>
    /// Grid row wrapping a TradeView. It exposes trade fields read-only and holds an editable share
    /// count for assignment.
    /// </summary>
    public class AssignmentTradeView
    {
        /// <summary>
        /// The wrapped trade. Every read-only property below reads through it on each access.
        /// </summary>
        private TradeView tradeView;

        /// <summary>
        /// Backing field of AssignedShares. It holds the user's edited count, seeded once from
        /// SharesAvailable.
        /// </summary>
        private decimal availableShares;

        /// <summary>
        /// Queried on every SharesAvailable read, including each time the grid shows the
        /// SharesAvailable column.
        /// </summary>
        private readonly ISplitEventDatabaseService splitEventDatabaseService;

        private readonly IUpdateService updateService;

        public AssignmentTradeView(TradeView tradeView, ISplitEventDatabaseService splitEventDatabaseService, IUpdateService updateService)
        {
            this.splitEventDatabaseService = splitEventDatabaseService;
            this.updateService = updateService;

            this.tradeView = tradeView;
            // AssignedShares starts at the trade's full remaining count, read once here. Later
            // changes in the database do not update it, but SharesAvailable is re-queried on every
            // read.
            availableShares = this.SharesAvailable;
        }
        public string Ticker
        {
            get { return tradeView.Ticker; }
        }
        public DateTime Date
        {
            get { return tradeView.Date; }
        }

        public decimal Price
        {
            get { return tradeView.Price; }
        }

        public TradeDirection TradeDirection
        {
            get { return tradeView.TradeDirection; }
        }

        /// <summary>
        /// Fetched through GetTrade on every read. UpdateUI's duplicate check and SharesAvailable's
        /// query both rely on it.
        /// </summary>
        public long ID
        {
            get { return tradeView.GetTrade().ID; }
        }

        /// <summary>
        /// CreateSplitPosition takes the instrument and account from here and passes this object
        /// when attaching the trade.
        /// </summary>
        public TradeExt Trade
        {
            get { return tradeView.GetTrade(); }
        }

        /// <summary>
        /// Its sign, taken from the earliest listed trade, is what UpdateUI compares with the
        /// summed assigned shares.
        /// </summary>
        public decimal OrigShares
        {
            get { return tradeView.Shares; }
        }

        /// <summary>
        /// The destination grid writes here through the spin editor. CreateSplitPosition sends this
        /// value, not SharesAvailable, to AssignTradeToSplitPosition.
        /// </summary>
        public decimal AssignedShares
        {
            get { return availableShares; }
            set { availableShares = value; }
        }

        public decimal SharesAvailable
        {
            // This is the trade's original shares minus what is already assigned to split
            // positions. For example, 100 original with 30 assigned gives 70. Each read calls the
            // database service.
            get { return OrigShares - splitEventDatabaseService.GetSplitPTradeCountByTradeID(ID); }
        }
    }
}
