// Tells that the licence has expired: OK opens the prices page, Yes starts the last installer the licence covers.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

internal sealed class ExpirationDialog : XtraForm
{
    public ExpirationDialog(DateTime expirationDate)
    {
        LabelControl label = new LabelControl { Text = "Your license expired on " + expirationDate.ToShortDateString() + ".", Padding = new Padding(8) };
        DialogLayout.Arrange(this, "License expired", label, DialogLayout.Button("Close", DialogResult.Cancel),
            DialogLayout.Button("Renew license", DialogResult.OK), DialogLayout.Button("Install last valid version", DialogResult.Yes));
        ClientSize = new System.Drawing.Size(460, 120);
    }
}
