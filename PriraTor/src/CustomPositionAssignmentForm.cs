/*
 * Lets the user pick tags and a start date, fetches assignment candidates for them on a background
 * task, and shows them in a two-level grid whose detail rows list each candidate's trades. Create
 * passes the shown candidates to Assign, raises PositionsChanged and closes the dialog with OK.
 * Every tag or date edit starts a refresh. The counters refreshRequest and runningRefreshes are
 * touched only on the UI thread; they decide which refresh fills the grid and when the wait form
 * closes. InitializeComponent must run before the editors are filled, because it wires the
 * handlers that start the first refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSplashScreen;
using PriraTor.Configuration.AppSettings;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;

public sealed class CustomPositionAssignmentForm : XtraForm
{
    private readonly ITagDatabaseService tagDatabaseService;
    private readonly ICustomPositionAssignmentService customPositionAssignmentService;
    private readonly ITradeDatabaseService tradeDatabaseService;
    private readonly ISettingsService settingsService;
    private readonly IUpdateService updateService;
    private IContainer components;
    private PanelControl panelControlUp;
    private LabelControl labelControl1;
    private PanelControl panelControl1;
    private SimpleButton simpleButtonCreate;
    private SimpleButton simpleButtonCancel;
    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraEditors.DateEdit dateEditStartDate;
    private CheckedComboBoxEdit checkedComboBoxEditTags;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraGrid.GridControl gridControl;
    private GridView gridView1;
    private BindingSource bindingSource;
    private GridColumn colAccount;
    private GridColumn colTag;
    private GridColumn colAssign;
    private GridColumn colDirection;
    private GridView gridViewTrades;
    private GridColumn colTicker1;
    private GridColumn colTradeDirection;
    private RepositoryItemTradeDirection repositoryItemTradeDirection1;
    private GridColumn colDate;
    private GridColumn colPrice;
    private RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;
    private GridColumn colOrigShares;
    private GridColumn colAssignedShares;
    private RepositoryItemLongOrShort repositoryItemLongOrShort1;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    private GridColumn colTicker;
    /// <summary>
    /// Numbers each refresh that passes the date check, and a refresh writes the grid only if its
    /// number is still the latest. Example: refreshes 1 and 2 start, 2 ends first and fills the
    /// grid, then 1 ends, sees 2 and leaves the grid alone.
    /// </summary>
    private int refreshRequest;
    /// <summary>
    /// Counts the refreshes still waiting on the service. The wait form opens when the count goes
    /// from 0 to 1 and closes when it goes from 1 to 0, so if refreshes 1 and 2 overlap it stays up
    /// until both have ended.
    /// </summary>
    private int runningRefreshes;

    public CustomPositionAssignmentForm(
        ICustomPositionAssignmentService customPositionAssignmentService, 
        ITradeDatabaseService tradeDatabaseService, 
        ITagDatabaseService tagDatabaseService,
        ISettingsService settingsService,
        IUpdateService updateService)
    {
        this.customPositionAssignmentService = customPositionAssignmentService;
        this.tagDatabaseService = tagDatabaseService;
        this.tradeDatabaseService = tradeDatabaseService;
        this.settingsService = settingsService;
        this.updateService = updateService;

        this.InitializeComponent();

        // Filling the tag list and setting the date happen after InitializeComponent wires
        // EditValueChanged, so setting the date already triggers a first refresh.
        this.checkedComboBoxEditTags.Properties.Items.AddRange(this.tagDatabaseService.GetAll());
        this.dateEditStartDate.EditValue = this.tradeDatabaseService.GetFirstTradeDate();
        // Stays disabled until a refresh has produced candidates.
        this.simpleButtonCreate.Enabled = false;
    }

    /// <summary>
    /// Each tag or date change starts a new refresh; earlier ones are not cancelled, but only the
    /// latest to start sets the grid.
    /// </summary>
    private void CheckedComboBoxEditTagsEditValueChanged(object sender, EventArgs e) => this.RefreshCandidates();

    private void DateEditStartDateEditValueChanged(object sender, EventArgs e) => this.RefreshCandidates();

    private async void RefreshCandidates()
    {
        // Captured once so the background query sees the tags and date as they were when the edit
        // fired, even if the user changes them meanwhile.
        var arguments = new
        {
            Tags = this.checkedComboBoxEditTags.Properties.Items.Where(item => item.CheckState == CheckState.Checked).Select(item => (TagExt)item.Value).ToArray(),
            From = (DateTime?)this.dateEditStartDate.EditValue
        };

        // Without a start date there is nothing to query, so the grid keeps its previous rows and
        // the button its previous state.
        if (arguments.From == null)
        {
            return;
        }

        // If the service throws, this stays an empty array, so the latest refresh clears the grid
        // and disables Create.
        var candidates = new AssignmentPositionCandidate[] {};
        var request = ++this.refreshRequest;

        // The first of the running refreshes shows the wait form and the last of them to end closes
        // it; an exception from the service is reported and leaves no candidates, so CloseForm below
        // still runs.
        if (this.runningRefreshes++ == 0)
        {
            SplashScreenManager.ShowForm(this, typeof(WaitForm), true, true, false);
        }

        // The service call runs off the UI thread; the awaited continuation returns to the UI
        // thread, so the grid and button are updated there.
        try
        {
            // The lambda writes the captured local on the worker thread, and the value is read
            // only after the await completes.
            await Task.Factory.StartNew(() => candidates = this.customPositionAssignmentService.GenerateCandidates(arguments.Tags, arguments.From.Value));
        }
        catch (Exception ex)
        {
            UiFeedbackHost.ShowExceptionReport(ex);
        }

        // An earlier refresh that ends after a later one leaves the grid to the later one.
        if (request == this.refreshRequest)
        {
            this.simpleButtonCreate.Enabled = ArrayHelper.IsNotEmpty<AssignmentPositionCandidate>(candidates);
            // This replaces the design-time BindingSource with a plain array, and AssignCandidates
            // later casts DataSource back to that array type.
            this.gridControl.DataSource = candidates;
        }

        if (--this.runningRefreshes == 0)
        {
            SplashScreenManager.CloseForm(false);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// gridView1 is the main view, with one row per candidate. gridViewTrades is the detail view,
    /// reached through the relation name Trades, and shows each candidate's trades. The
    /// BindingSource typed to AssignmentPositionCandidate only supplies the columns until the first
    /// refresh sets an array. The price editor's FormatSettings start as null and are filled from
    /// LookAndFeelSettings in the Load handler.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        this.components = new Container();
        DevExpress.XtraGrid.GridLevelNode gridLevelNode = new DevExpress.XtraGrid.GridLevelNode();
        SplashScreenManager splashScreenManager = new SplashScreenManager(this, null, true, true);
        this.gridViewTrades = new GridView();
        this.colTicker1 = new GridColumn();
        this.colTradeDirection = new GridColumn();
        this.repositoryItemTradeDirection1 = new RepositoryItemTradeDirection();
        this.colDate = new GridColumn();
        this.colPrice = new GridColumn();
        this.repositoryItemPriceTextEdit1 = new RepositoryItemPriceTextEdit();
        this.colOrigShares = new GridColumn();
        this.colAssignedShares = new GridColumn();
        this.gridControl = new DevExpress.XtraGrid.GridControl();
        this.bindingSource = new BindingSource(this.components);
        this.gridView1 = new GridView();
        this.colAccount = new GridColumn();
        this.colTag = new GridColumn();
        this.colAssign = new GridColumn();
        this.colDirection = new GridColumn();
        this.repositoryItemLongOrShort1 = new RepositoryItemLongOrShort();
        this.colTicker = new GridColumn();
        this.panelControlUp = new PanelControl();
        this.labelControl1 = new LabelControl();
        this.panelControl1 = new PanelControl();
        this.simpleButtonCreate = new SimpleButton();
        this.simpleButtonCancel = new SimpleButton();
        this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
        this.dateEditStartDate = new DevExpress.XtraEditors.DateEdit();
        this.checkedComboBoxEditTags = new CheckedComboBoxEdit();
        this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
        this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
        this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
        ((ISupportInitialize)this.gridViewTrades).BeginInit();
        ((ISupportInitialize)this.repositoryItemTradeDirection1).BeginInit();
        ((ISupportInitialize)this.repositoryItemPriceTextEdit1).BeginInit();
        ((ISupportInitialize)this.gridControl).BeginInit();
        ((ISupportInitialize)this.bindingSource).BeginInit();
        ((ISupportInitialize)this.gridView1).BeginInit();
        ((ISupportInitialize)this.repositoryItemLongOrShort1).BeginInit();
        ((ISupportInitialize)this.panelControlUp).BeginInit();
        this.panelControlUp.SuspendLayout();
        ((ISupportInitialize)this.panelControl1).BeginInit();
        this.panelControl1.SuspendLayout();
        ((ISupportInitialize)this.layoutControl1).BeginInit();
        this.layoutControl1.SuspendLayout();
        ((ISupportInitialize)this.dateEditStartDate.Properties.CalendarTimeProperties).BeginInit();
        ((ISupportInitialize)this.dateEditStartDate.Properties).BeginInit();
        ((ISupportInitialize)this.checkedComboBoxEditTags.Properties).BeginInit();
        ((ISupportInitialize)this.layoutControlGroup1).BeginInit();
        ((ISupportInitialize)this.layoutControlItem1).BeginInit();
        ((ISupportInitialize)this.emptySpaceItem1).BeginInit();
        ((ISupportInitialize)this.layoutControlItem2).BeginInit();
        ((ISupportInitialize)this.layoutControlItem3).BeginInit();
        this.SuspendLayout();
        this.gridViewTrades.Columns.AddRange(new GridColumn[] { this.colTicker1, this.colTradeDirection, this.colDate, this.colPrice, this.colOrigShares, this.colAssignedShares });
        this.gridViewTrades.GridControl = this.gridControl;
        this.gridViewTrades.Name = "gridViewTrades";
        this.gridViewTrades.OptionsView.ShowGroupPanel = false;
        this.colTicker1.Caption = "Ticker";
        this.colTicker1.FieldName = "Ticker";
        this.colTicker1.Name = "colTicker1";
        this.colTicker1.Visible = true;
        this.colTicker1.VisibleIndex = 0;
        this.colTradeDirection.Caption = "Trade Direction";
        this.colTradeDirection.ColumnEdit = this.repositoryItemTradeDirection1;
        this.colTradeDirection.FieldName = "TradeDirection";
        this.colTradeDirection.Name = "colTradeDirection";
        this.colTradeDirection.Visible = true;
        this.colTradeDirection.VisibleIndex = 1;
        this.repositoryItemTradeDirection1.AutoHeight = false;
        this.repositoryItemTradeDirection1.Name = "repositoryItemTradeDirection1";
        this.colDate.Caption = "Date";
        this.colDate.FieldName = "Date";
        this.colDate.Name = "colDate";
        this.colDate.Visible = true;
        this.colDate.VisibleIndex = 2;
        this.colPrice.Caption = "Price";
        this.colPrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
        this.colPrice.FieldName = "Price";
        this.colPrice.Name = "colPrice";
        this.colPrice.Visible = true;
        this.colPrice.VisibleIndex = 3;
        this.repositoryItemPriceTextEdit1.AutoHeight = false;
        this.repositoryItemPriceTextEdit1.FormatSettings = null;
        this.repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
        this.colOrigShares.Caption = "Trade Quantity";
        this.colOrigShares.DisplayFormat.FormatString = "G29";
        this.colOrigShares.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
        this.colOrigShares.FieldName = "OrigShares";
        this.colOrigShares.Name = "colOrigShares";
        this.colOrigShares.Visible = true;
        this.colOrigShares.VisibleIndex = 4;
        this.colAssignedShares.Caption = "Assigned Quantity";
        this.colAssignedShares.DisplayFormat.FormatString = "G29";
        this.colAssignedShares.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
        this.colAssignedShares.FieldName = "AssignedShares";
        this.colAssignedShares.Name = "colAssignedShares";
        this.colAssignedShares.Visible = true;
        this.colAssignedShares.VisibleIndex = 5;
        this.gridControl.DataSource = this.bindingSource;
        gridLevelNode.LevelTemplate = this.gridViewTrades;
        gridLevelNode.RelationName = "Trades";
        this.gridControl.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] { gridLevelNode });
        this.gridControl.Location = new Point(24, 76);
        this.gridControl.MainView = this.gridView1;
        this.gridControl.Name = "gridControl";
        this.gridControl.RepositoryItems.AddRange(new RepositoryItem[] { this.repositoryItemLongOrShort1, this.repositoryItemTradeDirection1, this.repositoryItemPriceTextEdit1 });
        this.gridControl.Size = new Size(1371, 458);
        this.gridControl.TabIndex = 6;
        this.gridControl.ViewCollection.AddRange(new BaseView[] { this.gridView1, this.gridViewTrades });
        this.bindingSource.DataSource = typeof(AssignmentPositionCandidate);
        this.gridView1.Columns.AddRange(new GridColumn[] { this.colAccount, this.colTag, this.colAssign, this.colDirection, this.colTicker });
        this.gridView1.GridControl = this.gridControl;
        this.gridView1.Name = "gridView1";
        this.colAccount.Caption = "Account";
        this.colAccount.FieldName = "AccountName";
        this.colAccount.Name = "colAccount";
        this.colAccount.Visible = true;
        this.colAccount.VisibleIndex = 1;
        this.colTag.Caption = "Tag";
        this.colTag.FieldName = "Tag";
        this.colTag.Name = "colTag";
        this.colTag.Visible = true;
        this.colTag.VisibleIndex = 2;
        this.colAssign.Caption = "Assign";
        this.colAssign.FieldName = "Assign";
        this.colAssign.Name = "colAssign";
        this.colAssign.Visible = true;
        this.colAssign.VisibleIndex = 4;
        this.colDirection.Caption = "L/S";
        this.colDirection.ColumnEdit = this.repositoryItemLongOrShort1;
        this.colDirection.FieldName = "Direction";
        this.colDirection.Name = "colDirection";
        this.colDirection.Visible = true;
        this.colDirection.VisibleIndex = 3;
        this.repositoryItemLongOrShort1.AutoHeight = false;
        this.repositoryItemLongOrShort1.Name = "repositoryItemLongOrShort1";
        this.colTicker.Caption = "Ticker";
        this.colTicker.FieldName = "Ticker";
        this.colTicker.Name = "colTicker";
        this.colTicker.Visible = true;
        this.colTicker.VisibleIndex = 0;
        splashScreenManager.ClosingDelay = 500;
        this.panelControlUp.Appearance.BackColor = Color.White;
        this.panelControlUp.Appearance.Options.UseBackColor = true;
        this.panelControlUp.Controls.Add(this.labelControl1);
        this.panelControlUp.Dock = DockStyle.Top;
        this.panelControlUp.Location = new Point(0, 0);
        this.panelControlUp.Margin = new Padding(6);
        this.panelControlUp.Name = "panelControlUp";
        this.panelControlUp.Size = new Size(1419, 92);
        this.panelControlUp.TabIndex = 6;
        this.labelControl1.Location = new Point(26, 25);
        this.labelControl1.Margin = new Padding(6);
        this.labelControl1.Name = "labelControl1";
        this.labelControl1.Size = new Size(344, 25);
        this.labelControl1.TabIndex = 0;
        this.labelControl1.Text = "Custom Position Assignment by Tags";
        this.panelControl1.Controls.Add(this.simpleButtonCreate);
        this.panelControl1.Controls.Add(this.simpleButtonCancel);
        this.panelControl1.Dock = DockStyle.Bottom;
        this.panelControl1.Location = new Point(0, 650);
        this.panelControl1.Margin = new Padding(6);
        this.panelControl1.Name = "panelControl1";
        this.panelControl1.Size = new Size(1419, 75);
        this.panelControl1.TabIndex = 7;
        this.simpleButtonCreate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.simpleButtonCreate.DialogResult = DialogResult.None;
        this.simpleButtonCreate.Location = new Point(1097, 15);
        this.simpleButtonCreate.Margin = new Padding(6);
        this.simpleButtonCreate.Name = "simpleButtonCreate";
        this.simpleButtonCreate.Size = new Size(150, 44);
        this.simpleButtonCreate.TabIndex = 1;
        this.simpleButtonCreate.Text = "Create";
        // The dialog closes with OK once the assignment has run; an error is reported and leaves it open. The
        // button stays off until the next refresh, so the same candidates are not assigned twice.
        this.simpleButtonCreate.Click += async delegate (object sender, EventArgs e)
        {
            if (this.gridControl.DataSource != null)
            {
                this.simpleButtonCreate.Enabled = false;
                try
                {
                    await Task.Factory.StartNew(this.AssignCandidates);
                    this.DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    UiFeedbackHost.ShowExceptionReport(ex);
                }
            }
        };
        this.simpleButtonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
        this.simpleButtonCancel.Location = new Point(1259, 15);
        this.simpleButtonCancel.Margin = new Padding(6);
        this.simpleButtonCancel.Name = "simpleButtonCancel";
        this.simpleButtonCancel.Size = new Size(150, 44);
        this.simpleButtonCancel.TabIndex = 0;
        this.simpleButtonCancel.Text = "Cancel";
        this.layoutControl1.Controls.Add(this.gridControl);
        this.layoutControl1.Controls.Add(this.dateEditStartDate);
        this.layoutControl1.Controls.Add(this.checkedComboBoxEditTags);
        this.layoutControl1.Dock = DockStyle.Fill;
        this.layoutControl1.Location = new Point(0, 92);
        this.layoutControl1.Name = "layoutControl1";
        this.layoutControl1.Root = this.layoutControlGroup1;
        this.layoutControl1.Size = new Size(1419, 558);
        this.layoutControl1.TabIndex = 8;
        this.layoutControl1.Text = "layoutControl1";
        this.dateEditStartDate.EditValue = null;
        this.dateEditStartDate.Location = new Point(809, 24);
        this.dateEditStartDate.Name = "dateEditStartDate";
        this.dateEditStartDate.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
        this.dateEditStartDate.Properties.CalendarTimeProperties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
        this.dateEditStartDate.Size = new Size(586, 34);
        this.dateEditStartDate.StyleController = this.layoutControl1;
        this.dateEditStartDate.TabIndex = 5;
        this.dateEditStartDate.EditValueChanged += this.DateEditStartDateEditValueChanged;
        this.checkedComboBoxEditTags.Location = new Point(78, 24);
        this.checkedComboBoxEditTags.Name = "checkedComboBoxEditTags";
        this.checkedComboBoxEditTags.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
        this.checkedComboBoxEditTags.Size = new Size(669, 34);
        this.checkedComboBoxEditTags.StyleController = this.layoutControl1;
        this.checkedComboBoxEditTags.TabIndex = 4;
        this.checkedComboBoxEditTags.EditValueChanged += this.CheckedComboBoxEditTagsEditValueChanged;
        this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        this.layoutControlGroup1.GroupBordersVisible = false;
        this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { this.layoutControlItem1, this.emptySpaceItem1, this.layoutControlItem2, this.layoutControlItem3 });
        this.layoutControlGroup1.Name = "layoutControlGroup1";
        this.layoutControlGroup1.OptionsItemText.TextToControlDistance = 6;
        this.layoutControlGroup1.Size = new Size(1419, 558);
        this.layoutControlGroup1.TextVisible = false;
        this.layoutControlItem1.Control = this.checkedComboBoxEditTags;
        this.layoutControlItem1.Location = new Point(0, 0);
        this.layoutControlItem1.Name = "layoutControlItem1";
        this.layoutControlItem1.Size = new Size(731, 42);
        this.layoutControlItem1.Text = "Tags";
        this.layoutControlItem1.TextSize = new Size(48, 25);
        this.emptySpaceItem1.AllowHotTrack = false;
        this.emptySpaceItem1.Location = new Point(0, 42);
        this.emptySpaceItem1.Name = "emptySpaceItem1";
        this.emptySpaceItem1.Size = new Size(731, 10);
        this.emptySpaceItem1.TextSize = new Size(0, 0);
        this.layoutControlItem2.Control = this.dateEditStartDate;
        this.layoutControlItem2.Location = new Point(731, 0);
        this.layoutControlItem2.Name = "layoutControlItem2";
        this.layoutControlItem2.Size = new Size(648, 52);
        this.layoutControlItem2.Text = "From";
        this.layoutControlItem2.TextSize = new Size(48, 25);
        this.layoutControlItem3.Control = this.gridControl;
        this.layoutControlItem3.Location = new Point(0, 52);
        this.layoutControlItem3.Name = "layoutControlItem3";
        this.layoutControlItem3.Size = new Size(1379, 466);
        this.layoutControlItem3.TextSize = new Size(0, 0);
        this.layoutControlItem3.TextVisible = false;
        this.AutoScaleDimensions = new SizeF(12F, 25F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(1419, 725);
        this.Controls.Add(this.layoutControl1);
        this.Controls.Add(this.panelControl1);
        this.Controls.Add(this.panelControlUp);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "CustomPositionAssignmentByTagsXtraForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Custom Position Assignment by Tags";
        this.Load += delegate (object sender, EventArgs e) { this.repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)this.settingsService.EnsureSettings(typeof(LookAndFeelSettings)); };
        ((ISupportInitialize)this.gridViewTrades).EndInit();
        ((ISupportInitialize)this.repositoryItemTradeDirection1).EndInit();
        ((ISupportInitialize)this.repositoryItemPriceTextEdit1).EndInit();
        ((ISupportInitialize)this.gridControl).EndInit();
        ((ISupportInitialize)this.bindingSource).EndInit();
        ((ISupportInitialize)this.gridView1).EndInit();
        ((ISupportInitialize)this.repositoryItemLongOrShort1).EndInit();
        ((ISupportInitialize)this.panelControlUp).EndInit();
        this.panelControlUp.ResumeLayout(false);
        this.panelControlUp.PerformLayout();
        ((ISupportInitialize)this.panelControl1).EndInit();
        this.panelControl1.ResumeLayout(false);
        ((ISupportInitialize)this.layoutControl1).EndInit();
        this.layoutControl1.ResumeLayout(false);
        ((ISupportInitialize)this.dateEditStartDate.Properties.CalendarTimeProperties).EndInit();
        ((ISupportInitialize)this.dateEditStartDate.Properties).EndInit();
        ((ISupportInitialize)this.checkedComboBoxEditTags.Properties).EndInit();
        ((ISupportInitialize)this.layoutControlGroup1).EndInit();
        ((ISupportInitialize)this.layoutControlItem1).EndInit();
        ((ISupportInitialize)this.emptySpaceItem1).EndInit();
        ((ISupportInitialize)this.layoutControlItem2).EndInit();
        ((ISupportInitialize)this.layoutControlItem3).EndInit();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Runs on a thread-pool task from the Create click, so it must not touch UI state beyond
    /// reading the data source; the cast assumes DataSource still holds the array set by
    /// RefreshCandidates, not the initial BindingSource.
    /// </summary>
    private void AssignCandidates()
    {
        // Positions are applied before the change signal, so listeners reacting to it see the new
        // assignments. An error reaches the Create click, which reports it.
        this.customPositionAssignmentService.Assign((AssignmentPositionCandidate[])this.gridControl.DataSource);
        // Runs only when Assign returns without throwing, and on the same thread-pool task as
        // Assign.
        this.updateService.RaisePositionsChanged();
    }
}
