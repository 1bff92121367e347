// Help → Start trial: shows the licence state and starts the trial through the licence service.
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Common.License;

internal sealed class LicenseActivationDialog : XtraForm
{
    public LicenseActivationDialog(ILicenseService licenseService)
    {
        // Read once when the dialog opens; only the trial button refreshes it.
        LabelControl labelState = new LabelControl { Text = "License state: " + licenseService.CurrentLicensingState, Padding = new Padding(8) };
        // DialogResult.None keeps the dialog open so the registration result can be read.
        SimpleButton trialButton = DialogLayout.Button("Start trial", DialogResult.None);
        trialButton.Click += (sender, e) =>
        {
            RegisterCode code = licenseService.RegisterTrial();
            // Validate runs before the state is read again, so the label shows the state after
            // registration together with its code.
            licenseService.Validate();
            labelState.Text = "Trial registration: " + code + "\r\nLicense state: " + licenseService.CurrentLicensingState;
        };
        DialogLayout.Arrange(this, "Start trial", labelState, DialogLayout.Button("Close", DialogResult.Cancel), trialButton);
        ClientSize = new System.Drawing.Size(460, 140);
    }
}
