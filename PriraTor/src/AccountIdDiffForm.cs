// Asked during an import when the statement's account id differs from the account's: what to do with it.
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor;

/// <summary>
/// One button per choice: each records its result in FinalResult and, being an OK button, closes
/// the dialog.
/// </summary>
internal sealed class AccountIdDiffForm : XtraForm
{
    public AccountIdDiffForm(string broker, string accountId)
    {
        LabelControl label = new LabelControl { Padding = new Padding(8), Text = "The " + broker + " statement belongs to account id " + accountId + ", which differs from the account's id." };
        DialogLayout.Arrange(this, "Account id differs", label,
            Choice("Keep original account", AccountIDResult.None), Choice("Correct the account id", AccountIDResult.Update),
            Choice("Create new account", AccountIDResult.CreateNewAccount), Choice("Ignore", AccountIDResult.Ignore));
        ClientSize = new System.Drawing.Size(600, 120);
    }

    /// <summary>
    /// Stays None when the dialog closes without a choice, such as through the close box, which is
    /// the same value as "Keep original account".
    /// </summary>
    public AccountIDResult FinalResult { get; private set; } = AccountIDResult.None;

    private SimpleButton Choice(string text, AccountIDResult result)
    {
        // Every choice is an OK button, so DialogLayout makes the first, "Keep original account",
        // the accept button and Enter picks it.
        SimpleButton button = DialogLayout.Button(text, DialogResult.OK);
        button.Width = 140;
        button.Click += (sender, e) => FinalResult = result;
        return button;
    }
}
