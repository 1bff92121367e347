/*
 * Shows the quote feed service's import plugins in a read-only grid, each wrapped in a
 * PluginHelper whose properties feed the columns. After the constructor binds the rows, the grid's
 * Load handler focuses the row whose plugin ID matches the master account's historical data
 * module, and it shows the intraday column only when the licence allows intraday. Focus changes
 * enable the settings button, which passes the focused plugin to the service's setup. After the
 * dialog closes, the caller reads the focused plugin through GetSelectedPlugin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Common.License;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.Winforms.Util;

public sealed class QuotePluginSelectorForm : XtraForm
{
    private readonly IAccountDatabaseService accountDatabase;
    private readonly ILicenseService licenseService;
    private readonly IQuoteFeedService quotefeedService;
    private IContainer components;
    private PanelControl panel2;
    private SimpleButton buttonOk;
    private SimpleButton buttonCancel;
    private PanelControl panel3;
    private SimpleButton simpleButtonSettings;
    private GridControl gridControl1;
    private BindingSource bindingSource;
    private GridView gridView1;
    private GridColumn colName;
    private GridColumn colSupportsIntraday;
    private LabelControl labelControl1;
    private GridColumn colSupportRealTime;

    public QuotePluginSelectorForm(
        IAccountDatabaseService database,
        ILicenseService licenseService,
        IQuoteFeedService service)
    {
        this.accountDatabase = database;
        this.licenseService = licenseService;
        this.quotefeedService = service;
        // InitializeComponent must run first because it creates the binding source. The
        // design-time schema type it sets is then replaced by the wrapped plugins.
        this.InitializeComponent();
        this.bindingSource.DataSource = service.ImportPlugins.Select(
            providerImport => new PluginHelper(providerImport)).ToArray();

        this.gridView1.FocusedRowChanged += this.OnFocusedRowChanged;

        // Preselection runs on the grid's Load, so it works on the rows bound above.
        this.gridControl1.Load += this.OnLoad;
    }

    private void OnLoad(object sender, EventArgs e)
    {
        // The loop never stops early. If several rows match the account's module, the last one
        // stays focused, and if none matches, focus stays where the grid put it.
        foreach (var i in Enumerable.Range(0, this.gridView1.RowCount))
        {
            if (this.gridView1.GetRow(i) is PluginHelper helper)
            {
                if (helper.Plugin.ID
                    == this.accountDatabase.MasterAccount().HistoricalDataModule)
                {
                    this.gridView1.FocusedRowHandle = i;
                }
            }
        }

        this.colSupportsIntraday.Visible = this.licenseService.IntradayVersion;
    }

    private void OnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
        if (this.gridView1 != null)
        {
            if (this.gridView1.GetRow(e.FocusedRowHandle) is PluginHelper helper)
            {
                // A plugin without setup disables Settings. When the focused handle is not a data
                // row, the button keeps its previous state.
                this.simpleButtonSettings.Enabled = helper.Plugin.HasSetup;
            }
        }
    }

    public HistoricalDataPluginView GetSelectedPlugin()
    {
        var helper = this.gridView1.GetRow(this.gridView1.FocusedRowHandle)
                     as PluginHelper;
        // This is null when no data row is focused, for example when the plugin list is empty.
        return helper?.Plugin;
    }

    private void OnHelpButtonClick(object sender, System.ComponentModel.CancelEventArgs e)
    {
        ServiceLocator.ShowHelp(this, "Quote download introduction");
    }

    private void OnHelpRequest(object sender, HelpEventArgs hlpevent)
    {
        ServiceLocator.ShowHelp(this, "Quote download introduction");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        var resources = new ComponentResourceManager(typeof(QuotePluginSelectorForm));
        this.panel2 = new PanelControl();
        this.simpleButtonSettings = new SimpleButton();
        this.buttonOk = new SimpleButton();
        this.buttonCancel = new SimpleButton();
        this.panel3 = new PanelControl();
        this.labelControl1 = new LabelControl();
        this.gridControl1 = new GridControl();
        this.bindingSource = new BindingSource(this.components);
        this.gridView1 = new GridView();
        this.colName = new GridColumn();
        this.colSupportsIntraday = new GridColumn();
        this.colSupportRealTime = new GridColumn();
        ((ISupportInitialize)this.panel2).BeginInit();
        this.panel2.SuspendLayout();
        ((ISupportInitialize)this.panel3).BeginInit();
        this.panel3.SuspendLayout();
        ((ISupportInitialize)this.gridControl1).BeginInit();
        ((ISupportInitialize)this.bindingSource).BeginInit();
        ((ISupportInitialize)this.gridView1).BeginInit();
        this.SuspendLayout();

        // panel2
        this.panel2.Appearance.BackColor = (Color)resources.GetObject("panel2.Appearance.BackColor");
        this.panel2.Appearance.Options.UseBackColor = true;
        this.panel2.Controls.Add(this.simpleButtonSettings);
        this.panel2.Controls.Add(this.buttonOk);
        this.panel2.Controls.Add(this.buttonCancel);
        resources.ApplyResources(this.panel2, "panel2");
        this.panel2.Name = "panel2";

        // simpleButtonSettings
        resources.ApplyResources(this.simpleButtonSettings, "simpleButtonSettings");
        this.simpleButtonSettings.Name = "simpleButtonSettings";
        this.simpleButtonSettings.Click += (sender, args) =>
        {
            if (this.gridView1.GetRow(this.gridView1.FocusedRowHandle) is PluginHelper helper)
            {
                this.quotefeedService.ShowSetup(helper.Plugin);
            }
        };

        // buttonOk
        resources.ApplyResources(this.buttonOk, "buttonOk");
        this.buttonOk.DialogResult = DialogResult.OK;
        this.buttonOk.Name = "buttonOk";

        // buttonCancel
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";

        // panel3
        this.panel3.Appearance.BackColor = (Color)resources.GetObject("panel3.Appearance.BackColor");
        this.panel3.Appearance.Options.UseBackColor = true;
        this.panel3.Controls.Add(this.labelControl1);
        resources.ApplyResources(this.panel3, "panel3");
        this.panel3.Name = "panel3";

        // labelControl1
        resources.ApplyResources(this.labelControl1, "labelControl1");
        this.labelControl1.Name = "labelControl1";

        // gridControl1
        this.gridControl1.Cursor = Cursors.Default;
        this.gridControl1.DataSource = this.bindingSource;
        resources.ApplyResources(this.gridControl1, "gridControl1");
        this.gridControl1.EmbeddedNavigator.Margin = (System.Windows.Forms.Padding)resources.GetObject("gridControl1.EmbeddedNavigator.Margin");
        this.gridControl1.EmbeddedNavigator.ShowToolTips = false;
        this.gridControl1.MainView = this.gridView1;
        this.gridControl1.Name = "gridControl1";
        this.gridControl1.ViewCollection.AddRange(new BaseView[] { this.gridView1 });

        // bindingSource
        this.bindingSource.DataSource = typeof(PluginHelper);

        // gridView1
        this.gridView1.Columns.AddRange(new[] { this.colName, this.colSupportsIntraday, this.colSupportRealTime });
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

        // colName
        resources.ApplyResources(this.colName, "colName");
        this.colName.FieldName = "Name";
        this.colName.Name = "colName";
        this.colName.OptionsColumn.ReadOnly = true;

        // colSupportsIntraday
        this.colSupportsIntraday.AppearanceCell.Options.UseTextOptions = true;
        this.colSupportsIntraday.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
        this.colSupportsIntraday.AppearanceCell.TextOptions.VAlignment = VertAlignment.Center;
        this.colSupportsIntraday.AppearanceHeader.Options.UseTextOptions = true;
        this.colSupportsIntraday.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
        resources.ApplyResources(this.colSupportsIntraday, "colSupportsIntraday");
        this.colSupportsIntraday.FieldName = "SupporsIntra";
        this.colSupportsIntraday.Name = "colSupportsIntraday";
        this.colSupportsIntraday.OptionsColumn.ReadOnly = true;

        // colSupportRealTime
        resources.ApplyResources(this.colSupportRealTime, "colSupportRealTime");
        this.colSupportRealTime.FieldName = "SupportRealTime";
        this.colSupportRealTime.Name = "colSupportRealTime";

        // QuotePluginSelectorForm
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
        this.HelpButtonClicked += this.OnHelpButtonClick;
        this.HelpRequested += this.OnHelpRequest;
        ((ISupportInitialize)this.panel2).EndInit();
        this.panel2.ResumeLayout(false);
        ((ISupportInitialize)this.panel3).EndInit();
        this.panel3.ResumeLayout(false);
        this.panel3.PerformLayout();
        ((ISupportInitialize)this.gridControl1).EndInit();
        ((ISupportInitialize)this.bindingSource).EndInit();
        ((ISupportInitialize)this.gridView1).EndInit();
        this.ResumeLayout(false);
    }
}
