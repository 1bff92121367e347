// Account → Manage accounts: creates, edits (every account field, in a property grid) and deletes the journal's accounts.
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

/// <summary>
/// Lists the accounts on the left and edits the selected one in a property grid on the right; each
/// property edit is saved at once, with no cancel. New creates an account with the base currency
/// chosen below the list, and Delete asks first and refuses the master account.
/// </summary>
internal sealed class ManageAccountsForm : XtraForm
{
    private readonly IAccountDatabaseService accountDatabase;
    private readonly ListBoxControl listBoxAccounts = new ListBoxControl { Dock = DockStyle.Fill, DisplayMember = "Name" };
    private readonly CurrencyFlagComboBox newAccountCurrency = new CurrencyFlagComboBox { Dock = DockStyle.Bottom };
    private readonly PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };

    public ManageAccountsForm(IAccountDatabaseService accountDatabase)
    {
        this.accountDatabase = accountDatabase;
        // The grid edits the listed AccountExt object itself, so a change is already in memory
        // when Update saves it.
        listBoxAccounts.SelectedIndexChanged += (sender, e) => propertyGrid.SelectedObject = listBoxAccounts.SelectedItem;
        propertyGrid.PropertyValueChanged += (sender, e) =>
        {
            accountDatabase.Update((AccountExt)propertyGrid.SelectedObject);
            // Repaints the list so a renamed account shows its new name.
            listBoxAccounts.Refresh();
        };
        SimpleButton newButton = DialogLayout.Button("New", DialogResult.None);
        newButton.Click += (sender, e) =>
        {
            // New accounts get the name "New account", empty text fields, FIFO sorting and the
            // base currency from the combo box.
            AccountExt account = accountDatabase.Create("New account", "", "", "", "", null, null, (string)newAccountCurrency.EditValue, ForexPositionSortingMethod.FirstInFirstOut, "");
            FillAccounts();
            // The list is rebuilt from GetAll, so the new account is found again by ID; when it is
            // missing, nothing is selected.
            listBoxAccounts.SelectedItem = listBoxAccounts.Items.Count > 0 ? FindAccount(account.ID) : null;
        };
        SimpleButton deleteButton = DialogLayout.Button("Delete", DialogResult.None);
        deleteButton.Click += (sender, e) =>
        {
            AccountExt account = listBoxAccounts.SelectedItem as AccountExt;
            AccountExt master = accountDatabase.MasterAccount();
            // With nothing selected, or the master account selected, the click does nothing.
            if (account == null || (master != null && master.ID == account.ID))
                return;
            if (XtraMessageBox.Show(this, "Delete the account " + account.Name + "?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                accountDatabase.Delete(account);
                FillAccounts();
            }
        };
        AccountExt masterAccount = accountDatabase.MasterAccount();
        // New accounts default to the master account's base currency, or USD when there is no
        // master.
        newAccountCurrency.EditValue = masterAccount == null ? "USD" : masterAccount.BaseCurrency;
        Panel accounts = new Panel { Dock = DockStyle.Left, Width = 180 };
        // Docking runs from the last added control back: the currency box takes the very bottom,
        // the label sits above it and the list fills the rest.
        accounts.Controls.Add(listBoxAccounts);
        accounts.Controls.Add(new LabelControl { Text = "Base currency of a new account:", Dock = DockStyle.Bottom });
        accounts.Controls.Add(newAccountCurrency);
        Panel body = new Panel();
        // The grid is added before the account panel, so the panel docks left first and the grid
        // fills the remaining width.
        body.Controls.Add(propertyGrid);
        body.Controls.Add(accounts);
        // Close is the only OK button and there is no Cancel button, as edits are already saved.
        DialogLayout.Arrange(this, "Manage accounts", body, DialogLayout.Button("Close", DialogResult.OK), deleteButton, newButton);
        ClientSize = new System.Drawing.Size(640, 480);
        FillAccounts();
    }

    private void FillAccounts()
    {
        // Rebuilds the list from the database and selects the first account, which also loads it
        // into the grid through SelectedIndexChanged.
        listBoxAccounts.Items.Clear();
        listBoxAccounts.Items.AddRange(accountDatabase.GetAll());
        if (listBoxAccounts.Items.Count > 0)
            listBoxAccounts.SelectedIndex = 0;
    }

    private AccountExt FindAccount(long id)
    {
        // A linear search by ID; null when no listed account has it.
        foreach (AccountExt account in listBoxAccounts.Items)
            if (account.ID == id)
                return account;
        return null;
    }
}
