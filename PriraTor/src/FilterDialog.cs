/*
 * Manages saved filters in a list view built from FilterSettings.All, sorted by name and split
 * into a global group and a per-database group. Add, rename (in-place label editing), remove
 * (after confirmation) and edit (through AppState.EditFilterSettings) each end with
 * RefreshListView, which recreates every item. The buttons and the context menu share the same
 * handlers, and CheckIfSelectedItemIsValid decides which are enabled. If SetAutoRefresh(true) is
 * called before the form loads, Load starts timerLoad. Its tick creates, saves and edits a new
 * filter, keeps it on OK and deletes it otherwise; GetSelectedFilter returns the kept one.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.DomainModel;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.View;

/// <summary>
/// Lists saved filters in two groups: global filters (group 0) and filters of the open database
/// (group 1). Only non-global filters can be removed, renamed or edited through the buttons and the
/// context menu.
/// </summary>
internal sealed class FilterDialog : DevExpress.XtraEditors.XtraForm
{
    /// <summary>
    /// Written by SetAutoRefresh and read once in the Load handler.
    /// </summary>
    private bool _showCreate;
    /// <summary>
    /// The auto-created filter. While set, RefreshListView tags its item with this instance instead
    /// of the same-named one from FilterSettings.All.
    /// </summary>
    private FilterSettings _createFilterSettings;

    private readonly IFilterDatabaseService _filterDatabase;
    private readonly ITradeDatabaseService _tradeDatabase;
    private readonly IAccountDatabaseService _accountDatabase;
    private readonly IViewFactory _viewFactory;

    private IContainer components;
    private GroupBox groupBox1;
    private ListView listView;
    private ColumnHeader columnHeader1;
    private ContextMenuStrip contextMenuStrip;
    private ToolStripMenuItem addNewToolStripMenuItem;
    private ToolStripMenuItem removeToolStripMenuItem;
    private ToolStripMenuItem renameToolStripMenuItem;
    private ToolStripMenuItem editToolStripMenuItem;
    private System.Windows.Forms.Timer timerLoad;
    private PanelControl panel2;
    private SimpleButton buttonEdit;
    private SimpleButton buttonRename;
    private SimpleButton buttonRemove;
    private SimpleButton buttonAddNew;
    private SimpleButton buttonClose;

    /// <summary>
    /// databaseService is used only for the per-database group header.
    /// </summary>
    public FilterDialog(IFilterDatabaseService filterDatabase, ITradeDatabaseService tradeDatabase, IAccountDatabaseService accountDatabase, 
        IDatabaseService databaseService, IViewFactory viewFactory)
    {
        _filterDatabase = filterDatabase;
        _tradeDatabase = tradeDatabase;
        _accountDatabase = accountDatabase;
        _viewFactory = viewFactory;

        // InitializeComponent loads groups and four items from the resources; RefreshListView
        // clears those items right away.
        InitializeComponent();

        // Group order comes from the form resources, so index 1 must stay the per-database group.
        // Its header gets the database name appended.
        listView.Groups[1].Header = listView.Groups[1].Header + " (" + databaseService.DatabaseName + ")";

        RefreshListView();

        // Registered here and unregistered both in FormClosing and in OnClosed.
        ChartColors.RegisterControl(this);
        ChartColors.RegisterControl(listView);
    }

    /// <summary>
    /// Takes effect only if called before the form loads, because Load is the only place that reads
    /// the flag.
    /// </summary>
    public void SetAutoRefresh(bool value)
    {
        _showCreate = value;
    }

    /// <summary>
    /// The order matters: the filter is saved, the list is rebuilt so its item exists, and only
    /// then does HandleAddNew find it by name and start renaming.
    /// </summary>
    private void menuAddNew_Click(object sender, EventArgs e)
    {
        var filterSettings = CreateNewFilter(_filterDatabase, _tradeDatabase, _accountDatabase, _viewFactory);
        RefreshListView();
        HandleAddNew(filterSettings);
    }

    private void listView_AfterLabelEdit(object sender, LabelEditEventArgs e)
    {
        FilterSettings filterSettings;

        // A duplicate name cancels the edit and leaves the old label in place.
        if (_filterDatabase.DoesNameExsist(e.Label))
        {
            e.CancelEdit = true;
            return;
        }

        // The renamed filter is saved at once, but the list is not rebuilt, so name order is
        // restored only on the next RefreshListView.
        filterSettings = listView.Items[e.Item].Tag as FilterSettings;
        // Label is null when the user leaves the text unchanged; the filter is still saved under
        // its current name.
        if (e.Label != null)
        {
            filterSettings.Name = e.Label;
        }
        filterSettings.Save(_filterDatabase);
    }

    /// <summary>
    /// Unlike the Edit button, this path does not consult CheckIfSelectedItemIsValid, so global
    /// filters open here too.
    /// </summary>
    private void listView_DoubleClick(object sender, EventArgs e)
    {
        // MousePosition is in screen coordinates. A double-click on empty space finds no item and
        // does nothing.
        Point pt = listView.PointToClient(Control.MousePosition);
        ListViewItem item = listView.GetItemAt(pt.X, pt.Y);

        if (item != null)
        {
            if (item.Tag is FilterSettings)
            {
                // Show filter dialog
                AppState.EditFilterSettings((FilterSettings)item.Tag, this);

                // The list is rebuilt whatever the editor returned, since a rename in the editor
                // can change the sort order.
                RefreshListView();
            }
        }
    }

    /// <summary>
    /// MultiSelect is off, so the first selected item is the only one. Items whose Tag is not a
    /// FilterSettings are ignored.
    /// </summary>
    private void menuRemove_Click(object sender, EventArgs e)
    {
        FilterSettings filterSettings;

        if (listView.SelectedItems.Count > 0)
        {
            var selectedItem = listView.SelectedItems[0];

            if (selectedItem != null)
            {
                filterSettings = selectedItem.Tag as FilterSettings;
                if (filterSettings != null)
                {
                    if (UiFeedbackHost.ConfirmYesNo(this))
                    {
                        filterSettings.Delete();
                        RefreshListView();
                    }
                }
            }
        }
    }

    private void menuRename_Click(object sender, EventArgs e)
    {
        if (listView.SelectedItems.Count > 0)
        {
            var selectedItem = listView.SelectedItems[0];

            if (selectedItem != null)
            {
                if (selectedItem.Tag is FilterSettings)
                {
                    // Label editing works because LabelEdit is on; the new name is handled in
                    // listView_AfterLabelEdit.
                    selectedItem.BeginEdit();
                }
            }
        }
    }

    /// <summary>
    /// Shared by the Edit menu item and buttonEdit. It acts on the selection, where the
    /// double-click path acts on the item under the cursor.
    /// </summary>
    private void menuEdit_Click(object sender, EventArgs e)
    {
        if (listView.SelectedItems.Count > 0)
        {
            var selectedItem = listView.SelectedItems[0];

            if (selectedItem != null)
            {
                if (selectedItem.Tag is FilterSettings)
                {
                    // Show filter dialog
                    AppState.EditFilterSettings((FilterSettings)selectedItem.Tag, this);

                    RefreshListView();
                }
            }
        }
    }

    private void FilterManagerForm_Load(object sender, EventArgs e)
    {
        if (_showCreate)
        {
            // The timer defers creation until after Load returns, so the nested filter editor
            // opens from the message loop once this dialog is up.
            timerLoad.Enabled = true;
        }

        // Sets the Remove, Edit and Rename buttons for the selection present at load time.
        CheckButtons();
    }

    private void timerLoad_Tick(object sender, EventArgs e)
    {
        if (timerLoad.Enabled)
        {
            // Disabled before the modal editor opens: that editor pumps messages, and a
            // still-running timer would tick again and create a second filter.
            timerLoad.Enabled = false;

            // Show filter dialog
            _createFilterSettings = CreateNewFilter(_filterDatabase, _tradeDatabase, _accountDatabase, _viewFactory);
            RefreshListView();
            
            // The filter in the list is this same object, so the editor's changes show after the
            // rebuild.
            var dialogResult = AppState.EditFilterSettings(_createFilterSettings, this);
            if (dialogResult == DialogResult.OK)
            {
                RefreshListView();
                // On OK, _createFilterSettings stays set, and GetSelectedFilter returns it after
                // the dialog closes.
                HandleAddNew(_createFilterSettings);
            }
            else
            {
                // CreateNewFilter has already saved the filter, so a cancelled editor must delete
                // it. Clearing the field makes GetSelectedFilter return null.
                _createFilterSettings.Delete();
                RefreshListView();
                _createFilterSettings = null;
            }
        }
    }

    private void listView_SelectedIndexChanged(object sender, EventArgs e)
    {
        CheckButtons();
    }

    private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
        // Add New is never disabled here. The other three items follow the same rule as the
        // buttons in CheckButtons.
        var enableItem = CheckIfSelectedItemIsValid();

        renameToolStripMenuItem.Enabled = enableItem;
        removeToolStripMenuItem.Enabled = enableItem;
        editToolStripMenuItem.Enabled = enableItem;
    }

    private void FilterManagerFormHelp_HelpButtonClicked(object sender, CancelEventArgs e)
    {
        // The help button and F1 both lead to the same help topic.
        AppState.ShowHelpForForm(this, "Filter manager");
    }

    private void FilterManagerForm_HelpRequested(object sender, HelpEventArgs e)
    {
        AppState.ShowHelpForForm(this, "Filter manager");
    }

    private void FilterManagerForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        ChartColors.UnregisterControl(this);
        ChartColors.UnregisterControl(listView);
    }

    protected override void OnClosed(EventArgs e)
    {
        ChartColors.UnregisterControl(this);
        ChartColors.UnregisterControl(listView);
    }

    /// <summary>
    /// Non-null only when the auto-create path ran and the user accepted the editor.
    /// </summary>
    public FilterSettings GetSelectedFilter()
    {
        return _createFilterSettings;
    }

    /// <summary>
    /// Static, with every dependency passed in. The initial name comes from the string resources.
    /// </summary>
    private static FilterSettings CreateNewFilter(IFilterDatabaseService filterDatabase, ITradeDatabaseService tradeDatabase, IAccountDatabaseService accountDatabase,
        IViewFactory viewFactory)
    {
        string initialName = StringResources.GetFfInitialFilterName();
        var filterSettings = FilterSettings.CreateNewFilter(initialName, filterDatabase, tradeDatabase, accountDatabase, viewFactory);
        // Saved at once so it is in FilterSettings.All when the list is next rebuilt.
        filterSettings.Save(filterDatabase);

        return filterSettings;
    }

    /// <summary>
    /// Must run after RefreshListView so the new item exists. Matching is by display name, so the
    /// first item with that name enters label editing.
    /// </summary>
    private void HandleAddNew(FilterSettings filterSettings)
    {
        // Trigger renaming
        foreach (ListViewItem item in listView.Items)
        {
            if (item.Text == filterSettings.Name)
            {
                item.BeginEdit();
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds every item inside a ControlSuspender. Any caller that holds a ListViewItem must
    /// look it up again afterwards.
    /// </summary>
    private void RefreshListView()
    {
        using (new ControlSuspender(listView))
        {
            // Selection is remembered by name because the items are recreated. If nothing is
            // selected, nothing is restored.
            string previousSelection = listView.Items.Cast<ListViewItem>().Where(x => x.Selected).Select(x => x.Text).FirstOrDefault();

            // Populate list
            listView.Items.Clear();
            // OrderBy uses the default string comparer, so the order follows the current culture.
            foreach (var filterSetting in FilterSettings.All.OrderBy(x => x.Name))
            {
                FilterSettings tempSettings;
                // The filter being created is reused in place of the fresh instance, so the item's
                // Tag is the same object the timer flow later accepts or deletes.
                if (_createFilterSettings != null && _createFilterSettings.Name == filterSetting.Name)
                {
                    tempSettings = _createFilterSettings;
                }
                else
                {
                    try
                    {
                        tempSettings = filterSetting;
                    }
                    catch
                    {
                        tempSettings = filterSetting;
                    }
                }

                var parameterItem = new ListViewItem(tempSettings.Name);
                parameterItem.Tag = tempSettings;

                // Tooltips show because ShowItemToolTips is set in InitializeComponent.
                parameterItem.ToolTipText = tempSettings.Text;
                if (parameterItem.ToolTipText != null)
                {
                    // Null tooltip text is kept as is; only non-null text is trimmed.
                    parameterItem.ToolTipText = parameterItem.ToolTipText.Trim();
                }

                // Global filters go to group 0 and all others to group 1. This depends on the
                // group order loaded from the resources.
                parameterItem.Group = (tempSettings.IsGlobal) ? listView.Groups[0] : listView.Groups[1];

                listView.Items.Add(parameterItem);
            }

            if (!string.IsNullOrEmpty(previousSelection))
            {
                foreach (ListViewItem item in listView.Items)
                {
                    // Matching is by text, so every item with the remembered name is selected.
                    if (previousSelection == item.Text)
                    {
                        item.Selected = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only Remove, Edit and Rename are toggled; Add New and Close stay enabled.
    /// </summary>
    private void CheckButtons()
    {
        var enableButton = CheckIfSelectedItemIsValid();

        buttonRemove.Enabled = enableButton;
        buttonEdit.Enabled = enableButton;
        buttonRename.Enabled = enableButton;
    }

    /// <summary>
    /// True only when there is a selected item, its Tag is a FilterSettings and that filter is not
    /// global. Selecting a global filter, or nothing, gives false.
    /// </summary>
    private bool CheckIfSelectedItemIsValid()
    {
        bool result = listView.SelectedItems.Count > 0;

        if (result)
        {
            result = listView.SelectedItems[0].Tag is FilterSettings;
        }

        if (result)
        {
            // Global filters disable rename, remove and edit.
            result = !((FilterSettings) listView.SelectedItems[0].Tag).IsGlobal;
        }

        return result;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            // components owns the context menu and timerLoad, both created with it in
            // InitializeComponent.
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The buttons reuse the menu handlers. buttonClose carries DialogResult.OK, so closing through
    /// it returns OK.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(FilterDialog));
        groupBox1 = new GroupBox();
        listView = new ListView();
        columnHeader1 = new ColumnHeader();
        contextMenuStrip = new ContextMenuStrip(components);
        addNewToolStripMenuItem = new ToolStripMenuItem();
        removeToolStripMenuItem = new ToolStripMenuItem();
        renameToolStripMenuItem = new ToolStripMenuItem();
        editToolStripMenuItem = new ToolStripMenuItem();
        timerLoad = new System.Windows.Forms.Timer(components);
        panel2 = new PanelControl();
        buttonClose = new SimpleButton();
        buttonEdit = new SimpleButton();
        buttonRename = new SimpleButton();
        buttonRemove = new SimpleButton();
        buttonAddNew = new SimpleButton();
        contextMenuStrip.SuspendLayout();
        ((ISupportInitialize)panel2).BeginInit();
        panel2.SuspendLayout();
        SuspendLayout();
        // 
        // groupBox1
        // 
        resources.ApplyResources(groupBox1, "groupBox1");
        groupBox1.Name = "groupBox1";
        groupBox1.TabStop = false;
        // 
        // listView
        // 
        listView.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
        listView.ContextMenuStrip = contextMenuStrip;
        listView.Cursor = Cursors.Default;
        resources.ApplyResources(listView, "listView");
        listView.FullRowSelect = true;
        listView.Groups.AddRange(new ListViewGroup[]
        {
            (ListViewGroup)resources.GetObject("listView.Groups"),
            (ListViewGroup)resources.GetObject("listView.Groups1")
        });
        listView.HeaderStyle = ColumnHeaderStyle.None;
        listView.HideSelection = false;
        listView.Items.AddRange(new ListViewItem[]
        {
            (ListViewItem)resources.GetObject("listView.Items"),
            (ListViewItem)resources.GetObject("listView.Items1"),
            (ListViewItem)resources.GetObject("listView.Items2"),
            (ListViewItem)resources.GetObject("listView.Items3")
        });
        listView.LabelEdit = true;
        listView.MultiSelect = false;
        listView.Name = "listView";
        listView.ShowItemToolTips = true;
        listView.UseCompatibleStateImageBehavior = false;
        listView.View = View.Details;
        listView.AfterLabelEdit += new LabelEditEventHandler(listView_AfterLabelEdit);
        listView.SelectedIndexChanged += new EventHandler(listView_SelectedIndexChanged);
        listView.DoubleClick += new EventHandler(listView_DoubleClick);
        // 
        // columnHeader1
        // 
        resources.ApplyResources(columnHeader1, "columnHeader1");
        // 
        // contextMenuStrip
        // 
        contextMenuStrip.Items.AddRange(new ToolStripItem[]
        {
            addNewToolStripMenuItem,
            removeToolStripMenuItem,
            renameToolStripMenuItem,
            editToolStripMenuItem
        });
        contextMenuStrip.Name = "contextMenuStrip";
        resources.ApplyResources(contextMenuStrip, "contextMenuStrip");
        contextMenuStrip.Opening += new CancelEventHandler(contextMenuStrip_Opening);
        // 
        // addNewToolStripMenuItem
        // 
        addNewToolStripMenuItem.Name = "addNewToolStripMenuItem";
        resources.ApplyResources(addNewToolStripMenuItem, "addNewToolStripMenuItem");
        addNewToolStripMenuItem.Click += new EventHandler(menuAddNew_Click);
        // 
        // removeToolStripMenuItem
        // 
        removeToolStripMenuItem.Name = "removeToolStripMenuItem";
        resources.ApplyResources(removeToolStripMenuItem, "removeToolStripMenuItem");
        removeToolStripMenuItem.Click += new EventHandler(menuRemove_Click);
        // 
        // renameToolStripMenuItem
        // 
        renameToolStripMenuItem.Name = "renameToolStripMenuItem";
        resources.ApplyResources(renameToolStripMenuItem, "renameToolStripMenuItem");
        renameToolStripMenuItem.Click += new EventHandler(menuRename_Click);
        // 
        // editToolStripMenuItem
        // 
        editToolStripMenuItem.Name = "editToolStripMenuItem";
        resources.ApplyResources(editToolStripMenuItem, "editToolStripMenuItem");
        editToolStripMenuItem.Click += new EventHandler(menuEdit_Click);
        // 
        // timerLoad
        // 
        timerLoad.Tick += new EventHandler(timerLoad_Tick);
        // 
        // panel2
        // 
        panel2.Controls.Add(buttonClose);
        panel2.Controls.Add(buttonEdit);
        panel2.Controls.Add(buttonRename);
        panel2.Controls.Add(buttonRemove);
        panel2.Controls.Add(buttonAddNew);
        resources.ApplyResources(panel2, "panel2");
        panel2.Name = "panel2";
        // 
        // buttonClose
        // 
        buttonClose.DialogResult = DialogResult.OK;
        resources.ApplyResources(buttonClose, "buttonClose");
        buttonClose.Name = "buttonClose";
        // 
        // buttonEdit
        // 
        resources.ApplyResources(buttonEdit, "buttonEdit");
        buttonEdit.Name = "buttonEdit";
        buttonEdit.Click += new EventHandler(menuEdit_Click);
        // 
        // buttonRename
        // 
        resources.ApplyResources(buttonRename, "buttonRename");
        buttonRename.Name = "buttonRename";
        buttonRename.Click += new EventHandler(menuRename_Click);
        // 
        // buttonRemove
        // 
        resources.ApplyResources(buttonRemove, "buttonRemove");
        buttonRemove.Name = "buttonRemove";
        buttonRemove.Click += new EventHandler(menuRemove_Click);
        // 
        // buttonAddNew
        // 
        resources.ApplyResources(buttonAddNew, "buttonAddNew");
        buttonAddNew.Name = "buttonAddNew";
        buttonAddNew.Click += new EventHandler(menuAddNew_Click);
        // 
        // FilterManagerForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(listView);
        Controls.Add(panel2);
        Controls.Add(groupBox1);
        HelpButton = true;
        KeyPreview = true;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FilterManagerForm";
        ShowInTaskbar = false;
        Tag = "New Filter";
        HelpButtonClicked += new CancelEventHandler(FilterManagerFormHelp_HelpButtonClicked);
        FormClosing += new FormClosingEventHandler(FilterManagerForm_FormClosing);
        Load += new EventHandler(FilterManagerForm_Load);
        HelpRequested += new HelpEventHandler(FilterManagerForm_HelpRequested);
        contextMenuStrip.ResumeLayout(false);
        ((ISupportInitialize)panel2).EndInit();
        panel2.ResumeLayout(false);
        ResumeLayout(false);
    }
}
