// Own missing code, written from its callers: the TWS/Gateway connection settings dialog (address, TWS port, gateway port).
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InteractiveBrokers
{
    /// <summary>
    /// The editors start with the local address and ports 7496 and 4001, which stay shown until the
    /// caller sets the properties.
    /// </summary>
    public class IBSetupXtraForm : XtraForm
    {
        private readonly TextEdit textEditIPAddress = new TextEdit { Text = "127.0.0.1" };
        private readonly SpinEdit spinEditPort = new SpinEdit { Value = 7496 };
        private readonly SpinEdit spinEditGatewayPort = new SpinEdit { Value = 4001 };

        public IBSetupXtraForm()
        {
            Text = "Interactive Brokers TWS / Gateway";
            // Four rows of two columns: labels in column 0, editors in column 1, and OK and Cancel
            // on the last row.
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            table.Controls.Add(new LabelControl { Text = "IP address" }, 0, 0);
            table.Controls.Add(textEditIPAddress, 1, 0);
            table.Controls.Add(new LabelControl { Text = "TWS port" }, 0, 1);
            table.Controls.Add(spinEditPort, 1, 1);
            table.Controls.Add(new LabelControl { Text = "Gateway port" }, 0, 2);
            table.Controls.Add(spinEditGatewayPort, 1, 2);
            // The buttons' DialogResult ends a modal ShowDialog with that result. AcceptButton and
            // CancelButton also map Enter and Escape to them.
            var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok, 0, 3);
            table.Controls.Add(cancel, 1, 3);
            Controls.Add(table);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The address text is returned as typed, without validation.
        /// </summary>
        public string IPAddress { get { return textEditIPAddress.Text; } set { textEditIPAddress.Text = value; } }
        /// <summary>
        /// SpinEdit.Value is a decimal, and the int cast drops any fraction, so 7496.6 reads as
        /// 7496.
        /// </summary>
        public int Port { get { return (int)spinEditPort.Value; } set { spinEditPort.Value = value; } }
        public int GatewayPort { get { return (int)spinEditGatewayPort.Value; } set { spinEditGatewayPort.Value = value; } }
    }
}
