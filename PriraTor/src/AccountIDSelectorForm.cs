/*
 * Shows a modal dialog that lists accounts with check boxes so the user can pick the account IDs
 * for an include or exclude filter. The constructor fills the list from the account service. In
 * include mode it first adds an all-accounts entry. When the form loads, it checks the entries
 * whose IDs are already stored in the filter settings, and the all flag when it is set.
 * HandleItemCheck keeps the all-accounts entry and the individual accounts from being checked
 * together. The form only reads the settings; after the dialog closes, the caller reads
 * GetSelectedAccountIds and, in include mode, IsAllAccountsSelected.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.Collections.Generic;
using PriraTor.DomainModel;

internal sealed partial class AccountIdSelectorForm : XtraForm
{
    #region Fields
    /// <summary>
    /// Supplies the stored IDs and the all flag that the Load handler turns into check states; the
    /// form never writes to it.
    /// </summary>
    private readonly FilterSettings.AccountIDFilterSettings filterSettings;
    /// <summary>
    /// When false, index 0 holds the all-accounts entry and accounts start at index 1; when true,
    /// every item is an account.
    /// </summary>
    private readonly bool isIDExclude;
    private readonly PriraTor.Database.Extensibility.Services.IAccountDatabaseService accdbService;
    #endregion

    #region Controls

    private System.ComponentModel.IContainer components = null;
    private PanelControl panel;

    private SimpleButton buttonOk;
    private SimpleButton buttonCancel;
    private CheckedListBoxControl checkedListBoxControl1;
    #endregion


    #region Constructor

    /// <summary>
    /// 经典帐户设置窗体。
    /// </summary>
    public AccountIdSelectorForm()
    {
        InitializeComponents();
    }

    /// <summary>
    /// 经典帐户设置窗体。
    /// </summary>
    public AccountIdSelectorForm(FilterSettings.AccountIDFilterSettings settings, bool isIDExclude, PriraTor.Database.Extensibility.Services.IAccountDatabaseService accdbService) : this()
    {
        // this() has already created checkedListBoxControl1, so items can be added here.
        this.isIDExclude = isIDExclude;
        this.filterSettings = settings;
        this.accdbService = accdbService;
        if (!isIDExclude)
        {
            // Index 0 is reserved for this text-only entry; its Value is a string, not an
            // AccountItem, so the ID readers skip it.
            var adapter = new DevExpress.XtraEditors.Controls.CheckedListBoxItem(StringResources.GetAsAllAccounts());
            checkedListBoxControl1.Items.Add(adapter);
        }
        foreach (var item in accdbService.GetAllNonVirtual())
        {
            var adapter = new DevExpress.XtraEditors.Controls.CheckedListBoxItem();

            // The AccountItem wrapper lets the list display the account name through ToString
            // while keeping the account for later ID reads.
            adapter.Value = new AccountItem(item);
            checkedListBoxControl1.Items.Add(adapter);
        }

    }

    /// <summary>
    /// Handles every ItemCheck event. Checking index 0 unchecks all account entries. A change on
    /// any other entry unchecks index 0 if it was checked, whether that entry was checked or
    /// unchecked. For example, with All checked, clicking the account at index 3 leaves index 3
    /// checked and All unchecked. Unchecking index 0 itself changes nothing else.
    /// </summary>
    private void HandleItemCheck(DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        // In exclude mode there is no all-accounts entry, so the two kinds of entry are never
        // coupled.
        if (!isIDExclude)
            if (e.Index == 0)
            {
                if (e.State == System.Windows.Forms.CheckState.Checked)
                    for (int i = 1; i < checkedListBoxControl1.Items.Count; i++)
                    {
                        checkedListBoxControl1.Items[i].CheckState = System.Windows.Forms.CheckState.Unchecked;
                    }

            }
            else if (checkedListBoxControl1.Items[0].CheckState == System.Windows.Forms.CheckState.Checked)
            {
                checkedListBoxControl1.Items[0].CheckState = System.Windows.Forms.CheckState.Unchecked;
            }

    }
    #endregion

    /// <summary>
    /// Each stored ID is compared with the ID of every account entry, so the cost grows as IDs
    /// times items. An ID with no matching account is ignored, and a duplicate ID checks the same
    /// entry again.
    /// </summary>
    private void AccountIDSelectorForm_Load(object sender, System.EventArgs e)
    {
        foreach (long id in filterSettings.GetItems())
        {
            foreach (DevExpress.XtraEditors.Controls.CheckedListBoxItem item in checkedListBoxControl1.Items)
            {
                if (item.Value is AccountItem && id == ((AccountItem)item.Value).GetAccount().ID)
                    item.CheckState = System.Windows.Forms.CheckState.Checked;

            }
        }
        // Only include mode has the all-accounts entry at index 0 for the flag to set.
        if (!isIDExclude)
            if (filterSettings.IsAll())
                this.checkedListBoxControl1.Items[0].CheckState = System.Windows.Forms.CheckState.Checked;
    }

    /// <summary>
    /// Collects the IDs of the checked account entries in list order. The all-accounts entry fails
    /// the AccountItem test, so when only All is checked the result is an empty list.
    /// </summary>
    public List<long> GetSelectedAccountIds()
    {
        var sids = new List<long>();
        for (int i = 0; i < checkedListBoxControl1.Items.Count; i++)
        {
            if (checkedListBoxControl1.Items[i].CheckState == System.Windows.Forms.CheckState.Checked)
                if (checkedListBoxControl1.Items[i].Value != null && checkedListBoxControl1.Items[i].Value is AccountItem)
                    sids.Add(((AccountItem)checkedListBoxControl1.Items[i].Value).GetAccount().ID);
        }
        return sids;
    }

    /// <summary>
    /// Reads index 0 whatever the mode; AccountIdLinkLabel calls this only in include mode, where
    /// index 0 is the all-accounts entry.
    /// </summary>
    public bool IsAllAccountsSelected()
    {
        return checkedListBoxControl1.Items[0].CheckState == System.Windows.Forms.CheckState.Checked;
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The designer container is disposed only on an explicit Dispose, not during finalization.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Generated Code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponents()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountIdSelectorForm));
        this.panel = new DevExpress.XtraEditors.PanelControl();
        this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
        this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
        this.checkedListBoxControl1 = new DevExpress.XtraEditors.CheckedListBoxControl();
        ((System.ComponentModel.ISupportInitialize)(this.panel)).BeginInit();
        this.panel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).BeginInit();
        this.SuspendLayout();
        // 
        // panel
        // 
        this.panel.Controls.Add(this.buttonOk);
        this.panel.Controls.Add(this.buttonCancel);
        resources.ApplyResources(this.panel, "panel");
        this.panel.Name = "panel";
        // 
        // buttonOk
        // 
        resources.ApplyResources(this.buttonOk, "buttonOk");
        // With DialogResult set on the buttons, a click closes the modal dialog with OK or Cancel,
        // and no click handler is needed.
        this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonOk.Name = "buttonOk";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        // 
        // checkedListBoxControl1
        // 
        this.checkedListBoxControl1.CheckOnClick = true;
        resources.ApplyResources(this.checkedListBoxControl1, "checkedListBoxControl1");
        this.checkedListBoxControl1.Name = "checkedListBoxControl1";
        // Every check change passes through HandleItemCheck.
        this.checkedListBoxControl1.ItemCheck += (s, e) => HandleItemCheck(e);
        // 
        // AccountIDSelectorForm
        // 
        this.AcceptButton = this.buttonOk;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.ControlBox = false;
        this.Controls.Add(this.checkedListBoxControl1);
        this.Controls.Add(this.panel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AccountIDSelectorForm";
        this.ShowInTaskbar = false;
        // Load runs when the dialog is first shown, after the constructor has filled the list, so
        // the saved IDs have entries to match.
        this.Load += new System.EventHandler(this.AccountIDSelectorForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.panel)).EndInit();
        this.panel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControl1)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion

    #region Adapter

    /// <summary>
    /// Each list item holds one of these as its Value. ToString supplies the displayed account
    /// name, and GetAccount returns the account so its ID can be read.
    /// </summary>
    private sealed class AccountItem
    {
        private PriraTor.Framework.ModelExtension.AccountExt origin;

        public AccountItem(PriraTor.Framework.ModelExtension.AccountExt origin)
        {
            AssginOrigin(origin);
        }

        public PriraTor.Framework.ModelExtension.AccountExt GetAccount()
        {
            return origin;
        }

        private void AssginOrigin(PriraTor.Framework.ModelExtension.AccountExt origin)
        {
            this.origin = origin;
        }

        public override string ToString()
        {
            return GetAccount().Name;
        }
    }



    #endregion

}
