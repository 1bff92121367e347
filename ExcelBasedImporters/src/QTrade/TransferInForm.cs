// Dialog that lists the transferred-in positions so the user can fill in their cost price and confirm them; written from its caller QTradeImporter.
using System.Collections.Generic;
using System.Windows.Forms;

namespace ExcelBasedImporters.QTrade
{
    public class TransferInForm : DevExpress.XtraEditors.XtraForm
    {
        readonly DataGridView _Grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };

        public TransferInForm()
        {
            Text = "Transferred-in positions: enter the price";
            ClientSize = new System.Drawing.Size(640, 320);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(_Grid);
            Controls.Add(buttons);
        }

        public List<ExcelLine> DataSource
        {
            set { _Grid.DataSource = value; }
        }
    }
}
