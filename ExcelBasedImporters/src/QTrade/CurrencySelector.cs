// Setup dialog choosing the currency of the QTrade statements; written from its caller QTradeImporter.ShowSetup.
using System.Windows.Forms;

namespace ExcelBasedImporters.QTrade
{
    public class CurrencySelector : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// The default DropDown style lets the user type any text, not only the listed codes.
        /// Currency returns whatever text is in the box.
        /// </summary>
        readonly ComboBox _Currency = new ComboBox { Left = 80, Top = 12, Width = 120 };

        public CurrencySelector()
        {
            Text = "Currency";
            ClientSize = new System.Drawing.Size(212, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            _Currency.Items.AddRange(new object[] { "CAD", "USD" });
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 44, Top = 46 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 125, Top = 46 };
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { new Label { Text = "Currency", Left = 12, Top = 15, Width = 64 }, _Currency, ok, cancel });
        }

        public string Currency
        {
            get { return _Currency.Text; }
            // Setting a listed code selects that item; any other value is shown as typed.
            set { _Currency.Text = value; }
        }
    }
}
