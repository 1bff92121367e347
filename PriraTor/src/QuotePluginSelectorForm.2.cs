/*
 * A modal dialog that lists the quote feed's import plugins in a grid and lets the user pick one
 * with OK or Cancel. The constructor wraps each plugin in a PluginHelper row and binds the rows to
 * the grid. When the grid loads, it focuses the plugin saved as the master account's historical
 * data module. Moving the focus turns the Settings button on or off for that plugin, and clicking
 * Settings opens the feed's setup for it. After the dialog closes, the caller reads the choice
 * through GetSelectedPlugin.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PriraTor.Common.License;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using System.Linq;

public sealed class QuotePluginSelectorForm : XtraForm
{
    readonly IAccountDatabaseService accountDb;
    readonly ILicenseService license;
    readonly IQuoteFeedService inner;

    private IContainer components;
    private PanelControl panel2;
    private SimpleButton buttonOk;
    private SimpleButton buttonCancel;
    private PanelControl panel3;
    private SimpleButton simpleButtonSettings;
    private DevExpress.XtraGrid.GridControl gridControl1;
    private BindingSource bindingSource1;
    private GridView gridView1;
    private DevExpress.XtraGrid.Columns.GridColumn colName;
    private DevExpress.XtraGrid.Columns.GridColumn colSupportsIntraday;
    private LabelControl labelControl1;
    private DevExpress.XtraGrid.Columns.GridColumn colSupportRealTime;

    public QuotePluginSelectorForm(IAccountDatabaseService accountDb, ILicenseService license, IQuoteFeedService inner)
    {
        this.accountDb = accountDb;
        this.license = license;
        this.inner = inner;

        InitializeComponent();
        // ToArray takes a one-time copy of the plugin list, so the grid shows the plugins present
        // at construction. This replaces the designer's typeof(PluginHelper) placeholder, which
        // only gave the column schema.
        this.bindingSource1.DataSource = inner.ImportPlugins.Select(importPlugin => new PluginHelper(importPlugin)).ToArray();
        gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(gridView1_FocusedRowChanged);
        gridControl1.Load += new EventHandler(gridControl1_Load);
    }

    private void gridControl1_Load(object sender, EventArgs e)
    {
        // Every row is checked, so if several plugins share the saved ID, the last one keeps the
        // focus. If none match, the grid's default focus stays.
        for (int i = 0; i < gridView1.RowCount; i++)
        {
            var moduleRow = gridView1.GetRow(i) as PluginHelper;
            if (moduleRow != null)
                if (moduleRow.Plugin.ID == accountDb.MasterAccount().HistoricalDataModule)
                    gridView1.FocusedRowHandle = i;
        }

        // The intraday column is shown only under an intraday license. The data behind it still
        // exists either way.
        colSupportsIntraday.Visible = this.license.IntradayVersion;
    }

    private void gridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
    {
        if (gridView1 != null)
        {
            // If the focused row is not a PluginHelper, the button keeps whatever enabled state it
            // had before.
            var moduleRow = gridView1.GetRow(e.FocusedRowHandle) as PluginHelper;
            if (moduleRow != null)
                simpleButtonSettings.Enabled = moduleRow.Plugin.HasSetup;
        }
    }

    /// <summary>
    /// Returns null when no row is focused, so callers must check for null even after OK.
    /// </summary>
    public HistoricalDataPluginView GetSelectedPlugin()
    {
        var row = gridView1.GetRow(gridView1.FocusedRowHandle) as PluginHelper;
        if (row != null)
            return row.Plugin;

        return null;
    }

    private void QuotePluginSelectorForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The title-bar help button and F1 both open the same help topic.
        AppState.ShowHelpForForm(this, "Quote download introduction");
    }

    private void QuotePluginSelectorForm_HelpRequested(object sender, HelpEventArgs e)
    {
        AppState.ShowHelpForForm(this, "Quote download introduction");
    }

    private void simpleButtonSettings_Click(object sender, EventArgs e)
    {
        var row = gridView1.GetRow(gridView1.FocusedRowHandle) as PluginHelper;
        if (row != null)
            inner.ShowSetup(row.Plugin);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(QuotePluginSelectorForm));
        this.panel2 = new PanelControl();
        this.simpleButtonSettings = new SimpleButton();
        this.buttonOk = new SimpleButton();
        this.buttonCancel = new SimpleButton();
        this.panel3 = new PanelControl();
        this.labelControl1 = new LabelControl();
        this.gridControl1 = new DevExpress.XtraGrid.GridControl();
        this.bindingSource1 = new BindingSource(this.components);
        this.gridView1 = new GridView();
        this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colSupportsIntraday = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colSupportRealTime = new DevExpress.XtraGrid.Columns.GridColumn();
        ((ISupportInitialize)(this.panel2)).BeginInit();
        this.panel2.SuspendLayout();
        ((ISupportInitialize)(this.panel3)).BeginInit();
        this.panel3.SuspendLayout();
        ((ISupportInitialize)(this.gridControl1)).BeginInit();
        ((ISupportInitialize)(this.bindingSource1)).BeginInit();
        ((ISupportInitialize)(this.gridView1)).BeginInit();
        this.SuspendLayout();
        // 
        // panel2
        // 
        this.panel2.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel2.Appearance.BackColor")));
        this.panel2.Appearance.Options.UseBackColor = true;
        this.panel2.Controls.Add(this.simpleButtonSettings);
        this.panel2.Controls.Add(this.buttonOk);
        this.panel2.Controls.Add(this.buttonCancel);
        resources.ApplyResources(this.panel2, "panel2");
        this.panel2.Name = "panel2";
        // 
        // simpleButtonSettings
        // 
        resources.ApplyResources(this.simpleButtonSettings, "simpleButtonSettings");
        this.simpleButtonSettings.Name = "simpleButtonSettings";
        this.simpleButtonSettings.Click += new EventHandler(this.simpleButtonSettings_Click);
        // 
        // buttonOk
        // 
        resources.ApplyResources(this.buttonOk, "buttonOk");
        this.buttonOk.DialogResult = DialogResult.OK;
        this.buttonOk.Name = "buttonOk";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        // 
        // panel3
        // 
        this.panel3.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel3.Appearance.BackColor")));
        this.panel3.Appearance.Options.UseBackColor = true;
        this.panel3.Controls.Add(this.labelControl1);
        resources.ApplyResources(this.panel3, "panel3");
        this.panel3.Name = "panel3";
        // 
        // labelControl1
        // 
        resources.ApplyResources(this.labelControl1, "labelControl1");
        this.labelControl1.Name = "labelControl1";
        // 
        // gridControl1
        // 
        this.gridControl1.Cursor = Cursors.Default;
        this.gridControl1.DataSource = this.bindingSource1;
        resources.ApplyResources(this.gridControl1, "gridControl1");
        this.gridControl1.EmbeddedNavigator.Margin = ((Padding)(resources.GetObject("gridControl1.EmbeddedNavigator.Margin")));
        this.gridControl1.EmbeddedNavigator.ShowToolTips = false;
        this.gridControl1.MainView = this.gridView1;
        this.gridControl1.Name = "gridControl1";
        this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
        // 
        // bindingSource1
        // 
        this.bindingSource1.DataSource = typeof(QuotePluginSelectorForm.PluginHelper);
        // 
        // gridView1
        // 
        this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colSupportsIntraday,
            this.colSupportRealTime});
        this.gridView1.GridControl = this.gridControl1;
        this.gridView1.Name = "gridView1";
        this.gridView1.OptionsBehavior.Editable = false;
        this.gridView1.OptionsCustomization.AllowColumnMoving = false;
        this.gridView1.OptionsCustomization.AllowFilter = false;
        this.gridView1.OptionsCustomization.AllowGroup = false;
        this.gridView1.OptionsCustomization.AllowQuickHideColumns = false;
        this.gridView1.OptionsDetail.EnableMasterViewMode = false;
        this.gridView1.OptionsFilter.AllowColumnMRUFilterList = false;
        this.gridView1.OptionsLayout.Columns.AddNewColumns = false;
        this.gridView1.OptionsLayout.Columns.RemoveOldColumns = false;
        this.gridView1.OptionsMenu.EnableColumnMenu = false;
        this.gridView1.OptionsMenu.EnableFooterMenu = false;
        this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
        this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.gridView1.OptionsView.ShowGroupPanel = false;
        this.gridView1.OptionsView.ShowIndicator = false;
        // 
        // colName
        // 
        resources.ApplyResources(this.colName, "colName");
        this.colName.FieldName = "Name";
        this.colName.Name = "colName";
        this.colName.OptionsColumn.ReadOnly = true;
        // 
        // colSupportsIntraday
        // 
        this.colSupportsIntraday.AppearanceCell.Options.UseTextOptions = true;
        this.colSupportsIntraday.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        this.colSupportsIntraday.AppearanceCell.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
        this.colSupportsIntraday.AppearanceHeader.Options.UseTextOptions = true;
        this.colSupportsIntraday.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        resources.ApplyResources(this.colSupportsIntraday, "colSupportsIntraday");
        this.colSupportsIntraday.FieldName = "SupporsIntra";
        this.colSupportsIntraday.Name = "colSupportsIntraday";
        this.colSupportsIntraday.OptionsColumn.ReadOnly = true;
        // 
        // colSupportRealTime
        // 
        resources.ApplyResources(this.colSupportRealTime, "colSupportRealTime");
        this.colSupportRealTime.FieldName = "SupportRealTime";
        this.colSupportRealTime.Name = "colSupportRealTime";
        // 
        // QuotePluginSelectorForm
        // 
        this.AcceptButton = this.buttonOk;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.gridControl1);
        this.Controls.Add(this.panel2);
        this.Controls.Add(this.panel3);
        this.HelpButton = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "QuotePluginSelectorForm";
        this.ShowInTaskbar = false;
        this.HelpButtonClicked += new CancelEventHandler(this.QuotePluginSelectorForm_HelpButtonClicked);
        this.HelpRequested += new HelpEventHandler(this.QuotePluginSelectorForm_HelpRequested);
        ((ISupportInitialize)(this.panel2)).EndInit();
        this.panel2.ResumeLayout(false);
        ((ISupportInitialize)(this.panel3)).EndInit();
        this.panel3.ResumeLayout(false);
        this.panel3.PerformLayout();
        ((ISupportInitialize)(this.gridControl1)).EndInit();
        ((ISupportInitialize)(this.bindingSource1)).EndInit();
        ((ISupportInitialize)(this.gridView1)).EndInit();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Helper to display the plugin within the grid. Doesn't satisfy MVP but simple this way.
    /// </summary>
    public class PluginHelper
    {
        /// <summary>
        /// The wrapped plugin, which GetSelectedPlugin returns and simpleButtonSettings_Click
        /// passes to ShowSetup.
        /// </summary>
        public readonly HistoricalDataPluginView Plugin;

        public PluginHelper(HistoricalDataPluginView importPlugin)
        {
            this.Plugin = importPlugin;
        }

        public string Name { get { return Plugin.ShortDescription; } }
        public bool SupportsIntraday { get { return Plugin.SupportsIntraday; } }
        /// <summary>
        /// colSupportsIntraday binds to this localized Yes/No text rather than to the boolean
        /// SupportsIntraday, so the cell shows a word instead of a checkbox.
        /// </summary>
        public string SupporsIntra { get { return Plugin.SupportsIntraday ? StringResources.GetYes() : StringResources.GetNo(); } }
        public bool SupportRealTime { get { return Plugin.SupportsRealTime; } }
        public override string ToString() { return Plugin.ShortDescription; }
    }
}
