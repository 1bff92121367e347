/*
 * Builds a tree of settings entries and, for the focused node, shows that entry's description and
 * a freshly created editor control. On load, the children of the service's root entry and each of
 * its extra entries become top-level nodes, and every entry's own entry-valued properties become
 * child nodes, recursively. Each node's Tag holds its entry, which the click handler reads back to
 * pick an editor type from the map and bind the entry to it. The Help button and the help key both
 * open the same help topic.
 */
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PriraTor.Common.Settings;
using PriraTor.Configuration.AppSettings;
using PriraTor.ServiceModel;
using PriraTor.ServicesAndTools.AppSettings.LookAndFeel;

public sealed class SettingsForm : DevExpress.XtraEditors.XtraForm
{
    /// <summary>
    /// Read only in the Load handler, which builds the tree from its root and entries.
    /// </summary>
    readonly ISettingsService settings;
    private IContainer components;
    private DevExpress.XtraEditors.TextEdit textBox;
    private DevExpress.XtraEditors.PanelControl panelContainer;
    private DevExpress.XtraEditors.PanelControl panel2;
    private System.Windows.Forms.GroupBox groupBox1;
    private DevExpress.XtraEditors.SimpleButton buttonOK;
    private DevExpress.XtraTreeList.TreeList treeListOptions;
    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
    /// <summary>
    /// Maps each settings entry type to the editor control shown for it. An entry whose type is
    /// missing here throws on selection, and the exception report is shown instead of an editor.
    /// </summary>
    private Dictionary<Type, Type> settings_to_form_map = new Dictionary<Type, Type>
    {
        { typeof(BackupSettings), typeof(BackupSettingsEditor) },
        { typeof(Chart1Settings), typeof(Chart1SettingsEditor) },
        { typeof(ChartCommonSettings), typeof(ChartSettingsEditor) },
        { typeof(General), typeof(GeneralSettingsEditor) },
        { typeof(ProfitCalculationOfNonBaseCurrency), typeof(ProfitInNonBaseCurrencySettingsEditor) },
        { typeof(HistoricalDataSettings), typeof(HistoricalDataSettingsEditor) },
        { typeof(GridColumnFormatSettings), typeof(GridColumnFormatEditor) },
        { typeof(IntradaySettings), typeof(IntradaySettingsEditor) },
        { typeof(NetworkSettings), typeof(NetworkSettingsEditor) },
        { typeof(LeverageChartSettings), typeof(LeverageChartSettingsEditor) },
        { typeof(LookAndFeelSettings), typeof(LookAndFeelSettingsEditor) },
        { typeof(RiskAnalysisSettings), typeof(RiskAnalysisSettingsEditor) },
        { typeof(StockChartSettings), typeof(StockChartSettingsEditor) },
        { typeof(SystemTraySettings), typeof(SystemTraySettingsControl) },
        { typeof(TaxSettings), typeof(TaxSettingsEditor) },
        { typeof(MarketsSettings), typeof(MarketsSettingsEditor) },
    };

    /// <summary>
    /// The tree is not built here but in the Load handler, after InitializeComponent has created
    /// the tree control.
    /// </summary>
    public SettingsForm(ISettingsService settings)
    {
        this.settings = settings;
        InitializeComponent();
    }

    private void OptionsForm_Load(object sender, EventArgs e)
    {
        // The root itself gets no node; its child entries become the top-level nodes.
        CreateOptionsTree(null, settings.Root, true);

        // No check is made for entries that are also reachable from the root, so such an entry
        // would get two nodes.
        foreach (var p in settings.Entries)
            CreateOptionsTree(null, p, false);

        // Shows the description and editor for whatever node is focused after the tree is built;
        // does nothing if no node is focused.
        treeListOptions_Click(null, EventArgs.Empty);
    }

    /// <summary>
    /// Walks the public properties of the entry and adds one node per property that holds an
    /// ISettingsEntry, recursing into each. Properties that are null or not entries are skipped.
    /// </summary>
    private void CreateOptionsTree(TreeListNode parentNode, ISettingsEntry settingsRoot, bool isRoot)
    {
        // Stays null when the entry is the root, so the root's children are appended with a null
        // parent, which places them at the top level.
        TreeListNode newNode = null;

        if (isRoot == false)
        {
            newNode = treeListOptions.AppendNode(null, parentNode);
            newNode.SetValue(treeListColumn1, settingsRoot.Name);
            // The click handler reads this Tag back to find the entry to edit.
            newNode.Tag = settingsRoot;
        }

        var items = new List<ISettingsEntry>();

        foreach (PropertyInfo prop in settingsRoot.GetType().GetProperties())
        {
            var property = prop.GetValue(settingsRoot, null) as ISettingsEntry;

            if (property != null)
                items.Add(property);
        }

        // Siblings appear in ascending Index order, not declaration order.
        var comparer = Comparer<ISettingsEntry>.Create((a, b) => a.Index.CompareTo(b.Index));
        // For example, children with Index 2 and 1 are added as the Index 1 node, then the Index 2
        // node; List.Sort is not stable, so children with equal Index may appear in any order.
        items.Sort(comparer);

        foreach (var item in items)
            CreateOptionsTree(newNode, item, false);
    }

    /// <summary>
    /// Wired to both Click and FocusedNodeChanged, and also called directly from Load, so a click
    /// that moves the focus can rebuild the editor twice.
    /// </summary>
    private void treeListOptions_Click(object sender, EventArgs e)
    {
        try
        {
            TreeListNode currentItem = treeListOptions.FocusedNode;

            if (currentItem == null)
                return;

            // A node whose Tag is not an ISettingsEntry leaves the current description and editor
            // in place.
            ISettingsEntry entry = currentItem.Tag as ISettingsEntry;

            if (entry == null)
                return;

            // The description box is updated before the editor lookup, so it changes even if
            // creating the editor then fails.
            textBox.Text = entry.Description;

            using (new ControlSuspender(panelContainer))
            {
                // A new editor is created on every click, even when the same node is clicked
                // again.
                Control control = Activator.CreateInstance(settings_to_form_map[entry.GetType()]) as Control;


                // Editors that implement ISettingsEntryBindable receive the entry they edit; other
                // controls are shown unbound.
                if (control is ISettingsEntryBindable settings)
                    settings.Entry = entry;


                // Old editors are removed and disposed before the new one is added, so only one
                // editor fills the panel at a time.
                foreach (Control _control in panelContainer.Controls)
                {
                    panelContainer.Controls.Remove(_control);
                    _control.Dispose();
                }

                panelContainer.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }
        }
        catch (Exception exc)
        {
            // Any failure while switching editors is reported rather than letting it escape the
            // click handler.
            UiFeedbackHost.ShowExceptionReport(exc);
        }
    }

    private void OptionsForm_HelpButtonClicked(object sender, CancelEventArgs e)
    {
        // Opens the same topic as the HelpRequested handler set up in InitializeComponent.
        AppState.ShowHelpForForm(this, "General settings");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the controls from resources and wires the tree's Click and FocusedNodeChanged
    /// events to one handler; OK is the accept button.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
        this.textBox = new DevExpress.XtraEditors.TextEdit();
        this.panelContainer = new DevExpress.XtraEditors.PanelControl();
        this.panel2 = new DevExpress.XtraEditors.PanelControl();
        this.buttonOK = new DevExpress.XtraEditors.SimpleButton();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.treeListOptions = new DevExpress.XtraTreeList.TreeList();
        this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        ((ISupportInitialize)(this.textBox.Properties)).BeginInit();
        ((ISupportInitialize)(this.panelContainer)).BeginInit();
        ((ISupportInitialize)(this.panel2)).BeginInit();
        this.panel2.SuspendLayout();
        ((ISupportInitialize)(this.treeListOptions)).BeginInit();
        this.SuspendLayout();
        // 
        // textBox
        // 
        resources.ApplyResources(this.textBox, "textBox");
        this.textBox.Name = "textBox";
        this.textBox.Properties.Appearance.Font = ((Font)(resources.GetObject("textBox.Properties.Appearance.Font")));
        this.textBox.Properties.Appearance.Options.UseFont = true;
        this.textBox.Properties.ReadOnly = true;
        // 
        // panelContainer
        // 
        resources.ApplyResources(this.panelContainer, "panelContainer");
        this.panelContainer.Name = "panelContainer";
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.buttonOK);
        resources.ApplyResources(this.panel2, "panel2");
        this.panel2.Name = "panel2";
        // 
        // buttonOK
        // 
        resources.ApplyResources(this.buttonOK, "buttonOK");
        this.buttonOK.DialogResult = DialogResult.OK;
        this.buttonOK.Name = "buttonOK";
        // 
        // groupBox1
        // 
        resources.ApplyResources(this.groupBox1, "groupBox1");
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.TabStop = false;
        // 
        // treeListOptions
        // 
        resources.ApplyResources(this.treeListOptions, "treeListOptions");
        this.treeListOptions.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
        this.treeListOptions.Name = "treeListOptions";
        this.treeListOptions.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.treeListOptions.OptionsView.ShowColumns = false;
        this.treeListOptions.OptionsView.ShowHorzLines = false;
        this.treeListOptions.OptionsView.ShowIndicator = false;
        this.treeListOptions.OptionsView.ShowVertLines = false;
        this.treeListOptions.Click += new EventHandler(this.treeListOptions_Click);
        this.treeListOptions.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.treeListOptions_Click);
        // 
        // treeListColumn1
        // 
        resources.ApplyResources(this.treeListColumn1, "treeListColumn1");
        this.treeListColumn1.FieldName = "treeListColumn1";
        this.treeListColumn1.Name = "treeListColumn1";
        this.treeListColumn1.OptionsColumn.AllowEdit = false;
        this.treeListColumn1.OptionsColumn.AllowMove = false;
        // 
        // OptionsForm
        // 
        this.AcceptButton = this.buttonOK;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.treeListOptions);
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.panel2);
        this.Controls.Add(this.panelContainer);
        this.Controls.Add(this.textBox);
        this.HelpButton = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OptionsForm";
        this.ShowInTaskbar = false;
        this.HelpButtonClicked += new CancelEventHandler(this.OptionsForm_HelpButtonClicked);
        this.Load += new EventHandler(this.OptionsForm_Load);
        this.HelpRequested += new HelpEventHandler((sender, hlpevent) => AppState.ShowHelpForForm(this, "General settings"));
        ((ISupportInitialize)(this.textBox.Properties)).EndInit();
        ((ISupportInitialize)(this.panelContainer)).EndInit();
        ((ISupportInitialize)(this.panel2)).EndInit();
        this.panel2.ResumeLayout(false);
        ((ISupportInitialize)(this.treeListOptions)).EndInit();
        this.ResumeLayout(false);
    }
}
