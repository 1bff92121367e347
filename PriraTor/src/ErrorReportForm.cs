// Shows an unhandled exception and sends it with the user's note through the error reporting service.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Common.License;
using PriraTor.ServiceModel;

internal sealed class ErrorReportForm : XtraForm
{
    public ErrorReportForm(Exception exception, ILicenseService licenseService, IErrorReportingService errorReportingService)
    {
        // Shows the full exception text, including inner exceptions and stack trace, read only.
        TextBox textBoxError = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Height = 200, Text = exception.ToString() };
        TextBox textBoxNote = new TextBox { Multiline = true, Height = 60 };
        SimpleButton sendButton = DialogLayout.Button("Send report", DialogResult.OK);
        // A failure while sending is caught and shown with its message instead of escaping the
        // click handler as another exception.
        sendButton.Click += (sender, e) =>
        {
            try
            {
                errorReportingService.SendReport(exception, textBoxNote.Text);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, ex.Message, Text);
            }
        };
        // Close is the Cancel button, so Esc closes without sending; Send report, the only OK
        // button, is the accept button.
        DialogLayout.Arrange(this, "Error", DialogLayout.Fields(
            new LabelControl { Text = "Error" }, textBoxError,
            new LabelControl { Text = "What were you doing?" }, textBoxNote),
            DialogLayout.Button("Close", DialogResult.Cancel), sendButton);
        ClientSize = new System.Drawing.Size(560, 360);
    }
}
