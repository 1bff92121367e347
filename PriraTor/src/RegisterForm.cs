// Help → Register: enters a licence key and registers it with the licence service, telling the user the answer.
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Common.License;

/// <summary>
/// Register keeps the dialog open on failure; Close cancels it.
/// </summary>
internal sealed class RegisterForm : XtraForm
{
    private readonly TextEdit textEditKey = new TextEdit();

    public RegisterForm(ILicenseService licenseService)
    {
        // DialogResult.None keeps a click from closing the form. Only a successful registration
        // sets DialogResult and so closes it.
        SimpleButton registerButton = DialogLayout.Button("Register", DialogResult.None);
        registerButton.Click += (sender, e) =>
        {
            // The key is trimmed before it is registered, and the result code is shown whether it
            // is a success or a failure.
            RegisterCode code = licenseService.Register(textEditKey.Text.Trim());
            XtraMessageBox.Show(this, "Registration: " + code, Text);
            if (code == RegisterCode.Success || code == RegisterCode.SuccessRenew)
            {
                // After a success the licence is validated again before the dialog closes with OK.
                licenseService.Validate();
                DialogResult = DialogResult.OK;
            }
        };
        DialogLayout.Arrange(this, "Register", DialogLayout.Fields(new LabelControl { Text = "License key" }, textEditKey),
            DialogLayout.Button("Close", DialogResult.Cancel), registerButton);
        ClientSize = new System.Drawing.Size(460, 120);
    }
}
