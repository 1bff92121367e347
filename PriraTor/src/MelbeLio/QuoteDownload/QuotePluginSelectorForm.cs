/*
 * Wraps each of the quote feed service's import plugins in a PluginHelper and binds that array to
 * a read-only grid, so every grid row is a PluginHelper. When the grid loads, it focuses the row
 * whose plugin ID matches the master account's historical data module, and it shows the intraday
 * column only when the license allows intraday. Every focus change enables or disables the
 * Settings button from the focused plugin's HasSetup flag. The Settings button and SelectedPlugin
 * both read the focused row back, while OK and Cancel only set the dialog result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;

namespace MelbeLio.QuoteDownload
{
    public sealed class QuotePluginSelectorForm : XtraForm
    {
        readonly IAccountDatabaseService accountDatabaseService;
        readonly ILicenseService licenseService;
        readonly IQuoteFeedService quoteFeedService;

        IContainer components;
        PanelControl panel2;
        SimpleButton buttonOk;
        SimpleButton buttonCancel;
        PanelControl panel3;
        SimpleButton simpleButtonSettings;
        DevExpress.XtraGrid.GridControl gridControl1;
        BindingSource pluginHelperBindingSource;
        GridView gridView1;
        DevExpress.XtraGrid.Columns.GridColumn colName;
        DevExpress.XtraGrid.Columns.GridColumn colSupportsIntraday;
        LabelControl labelControl1;
        DevExpress.XtraGrid.Columns.GridColumn colSupportRealTime;

        public QuotePluginSelectorForm(
            IAccountDatabaseService accountDatabaseService,
            ILicenseService licenseService,
            IQuoteFeedService quoteFeedService)
        {
            this.accountDatabaseService = accountDatabaseService;
            this.licenseService = licenseService;
            this.quoteFeedService = quoteFeedService;
            InitializeComponent();
            // InitializeComponent bound the source to the PluginHelper type, so this must come
            // after it; ToArray takes a snapshot, so later plugin changes are not shown.
            pluginHelperBindingSource.DataSource = quoteFeedService.ImportPlugins.Select(it => new PluginHelper(it)).ToArray();
            gridView1.FocusedRowChanged += FiiwGridView1FocusedRowChanged;
            gridControl1.Load += FiiwGridControl1Load;
        }

        void FiiwGridControl1Load(
            object sender,
            EventArgs e)
        {
            PluginHelper helper = null;
            // The loop never breaks, so if several plugins match, the last one gets focus; if none
            // match, focus stays where the grid put it.
            for (int i = 0; i < gridView1.RowCount; i++)
            {
                helper = gridView1.GetRow(i) as PluginHelper;
                if (helper is null)
                    continue;
                if (helper.Plugin.ID == accountDatabaseService.MasterAccount().HistoricalDataModule)
                    gridView1.FocusedRowHandle = i;
            }
            colSupportsIntraday.Visible = licenseService.IntradayVersion;
        }

        void FiiwGridView1FocusedRowChanged(
            object sender,
            FocusedRowChangedEventArgs e)
        {
            PluginHelper helper = null;
            if (gridView1 != null)
            {
                // The as-cast leaves helper null for any row that isn't a PluginHelper, and then
                // the button keeps its previous state.
                helper = gridView1.GetRow(e.FocusedRowHandle) as PluginHelper;
                if (helper != null)
                    simpleButtonSettings.Enabled = helper.Plugin.HasSetup;
            }
        }

        /// <summary>
        /// Gives the focused row's plugin, or null when the focused row is not a PluginHelper, for
        /// example when the list is empty.
        /// </summary>
        public HistoricalDataPluginView SelectedPlugin()
        {
            PluginHelper helper = null;
            helper = gridView1.GetRow(gridView1.FocusedRowHandle) as PluginHelper;
            if (helper != null)
                return helper.Plugin;
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        void SimpleButtonSettingsClick(
            object sender,
            EventArgs e)
        {
            PluginHelper helper = null;
            // Only the focused plugin's setup is opened, and the grid is not refreshed afterwards.
            helper = gridView1.GetRow(gridView1.FocusedRowHandle) as PluginHelper;
            if (helper != null)
                quoteFeedService.ShowSetup(helper.Plugin);
        }

        void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(QuotePluginSelectorForm));
            panel2 = new PanelControl();
            simpleButtonSettings = new SimpleButton();
            buttonOk = new SimpleButton();
            buttonCancel = new SimpleButton();
            panel3 = new PanelControl();
            labelControl1 = new LabelControl();
            gridControl1 = new DevExpress.XtraGrid.GridControl();
            pluginHelperBindingSource = new BindingSource(components);
            gridView1 = new GridView();
            colName = new DevExpress.XtraGrid.Columns.GridColumn();
            colSupportsIntraday = new DevExpress.XtraGrid.Columns.GridColumn();
            colSupportRealTime = new DevExpress.XtraGrid.Columns.GridColumn();
            ((ISupportInitialize)panel2).BeginInit();
            panel2.SuspendLayout();
            ((ISupportInitialize)panel3).BeginInit();
            panel3.SuspendLayout();
            ((ISupportInitialize)gridControl1).BeginInit();
            ((ISupportInitialize)pluginHelperBindingSource).BeginInit();
            ((ISupportInitialize)gridView1).BeginInit();
            SuspendLayout();
            // panel2
            panel2.Appearance.BackColor = (Color)resources.GetObject("panel2.Appearance.BackColor");
            panel2.Appearance.Options.UseBackColor = true;
            panel2.Controls.Add(simpleButtonSettings);
            panel2.Controls.Add(buttonOk);
            panel2.Controls.Add(buttonCancel);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // simpleButtonSettings
            resources.ApplyResources(simpleButtonSettings, "simpleButtonSettings");
            simpleButtonSettings.Name = "simpleButtonSettings";
            simpleButtonSettings.Click += SimpleButtonSettingsClick;
            // buttonOk
            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Name = "buttonOk";
            // buttonCancel
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            // panel3
            panel3.Appearance.BackColor = (Color)resources.GetObject("panel3.Appearance.BackColor");
            panel3.Appearance.Options.UseBackColor = true;
            panel3.Controls.Add(labelControl1);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // labelControl1
            resources.ApplyResources(labelControl1, "labelControl1");
            labelControl1.Name = "labelControl1";
            // gridControl1
            gridControl1.Cursor = Cursors.Default;
            gridControl1.DataSource = pluginHelperBindingSource;
            resources.ApplyResources(gridControl1, "gridControl1");
            gridControl1.EmbeddedNavigator.Margin = (Padding)resources.GetObject("gridControl1.EmbeddedNavigator.Margin");
            gridControl1.EmbeddedNavigator.ShowToolTips = false;
            gridControl1.MainView = gridView1;
            gridControl1.Name = "gridControl1";
            gridControl1.ViewCollection.AddRange(new BaseView[] { gridView1 });
            // pluginHelperBindingSource
            pluginHelperBindingSource.DataSource = typeof(PluginHelper);
            // gridView1
            gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colName, colSupportsIntraday, colSupportRealTime });
            gridView1.GridControl = gridControl1;
            gridView1.Name = "gridView1";
            gridView1.OptionsBehavior.Editable = false;
            gridView1.OptionsCustomization.AllowColumnMoving = false;
            gridView1.OptionsCustomization.AllowFilter = false;
            gridView1.OptionsCustomization.AllowGroup = false;
            gridView1.OptionsCustomization.AllowQuickHideColumns = false;
            gridView1.OptionsDetail.EnableMasterViewMode = false;
            gridView1.OptionsFilter.AllowColumnMRUFilterList = false;
            gridView1.OptionsLayout.Columns.AddNewColumns = false;
            gridView1.OptionsLayout.Columns.RemoveOldColumns = false;
            gridView1.OptionsMenu.EnableColumnMenu = false;
            gridView1.OptionsMenu.EnableFooterMenu = false;
            gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.OptionsView.ShowIndicator = false;
            // colName
            resources.ApplyResources(colName, "colName");
            colName.FieldName = "Name";
            colName.Name = "colName";
            colName.OptionsColumn.ReadOnly = true;
            // colSupportsIntraday
            colSupportsIntraday.AppearanceCell.Options.UseTextOptions = true;
            colSupportsIntraday.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
            colSupportsIntraday.AppearanceCell.TextOptions.VAlignment = VertAlignment.Center;
            colSupportsIntraday.AppearanceHeader.Options.UseTextOptions = true;
            colSupportsIntraday.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            resources.ApplyResources(colSupportsIntraday, "colSupportsIntraday");
            colSupportsIntraday.FieldName = "SupporsIntra";
            colSupportsIntraday.Name = "colSupportsIntraday";
            colSupportsIntraday.OptionsColumn.ReadOnly = true;
            // colSupportRealTime
            resources.ApplyResources(colSupportRealTime, "colSupportRealTime");
            colSupportRealTime.FieldName = "SupportRealTime";
            colSupportRealTime.Name = "colSupportRealTime";
            // QuotePluginSelectorForm
            AcceptButton = buttonOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            Controls.Add(gridControl1);
            Controls.Add(panel2);
            Controls.Add(panel3);
            HelpButton = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "QuotePluginSelectorForm";
            ShowInTaskbar = false;
            HelpButtonClicked += (sender, e) => HelpTopics.Show(this, "Quote download introduction");
            HelpRequested += (sender, e) => HelpTopics.Show(this, "Quote download introduction");
            ((ISupportInitialize)panel2).EndInit();
            panel2.ResumeLayout(false);
            ((ISupportInitialize)panel3).EndInit();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            ((ISupportInitialize)gridControl1).EndInit();
            ((ISupportInitialize)pluginHelperBindingSource).EndInit();
            ((ISupportInitialize)gridView1).EndInit();
            ResumeLayout(false);
        }

        public class PluginHelper
        {
            public readonly HistoricalDataPluginView Plugin;
            public PluginHelper(HistoricalDataPluginView importPlugin)
            {
                Plugin = importPlugin;
            }

            public string Name => Plugin.ShortDescription;

            public bool SupportsIntraday => Plugin.SupportsIntraday;

            /// <summary>
            /// The intraday column binds to this text rather than the bool: "o" when the plugin
            /// supports intraday data, "-" when it doesn't.
            /// </summary>
            public string SupporsIntra => Plugin.SupportsIntraday ? "o" : "-";

            public bool SupportRealTime => Plugin.SupportsRealTime;

            public override string ToString()
            {
                return Plugin.ShortDescription;
            }
        }
    }
}
