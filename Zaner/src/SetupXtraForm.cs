// The commission setup dialog of the Zaner importer (its designer file is not in the tree).
using System.Windows.Forms;

namespace Zaner
{
    public class SetupXtraForm : Form
    {
        /// <summary>
        /// The box holds values from 0 to 1000 with two decimals, and setting Commission outside
        /// that range throws ArgumentOutOfRangeException.
        /// </summary>
        private readonly NumericUpDown _Commission = new NumericUpDown { DecimalPlaces = 2, Maximum = 1000, Left = 160, Top = 12 };

        public SetupXtraForm()
        {
            Text = "Zaner/Infinity setup";
            Width = 320;
            Height = 130;
            // Each button has a DialogResult, so a click closes the form opened by ShowDialog,
            // which then returns OK or Cancel. AcceptButton and CancelButton let Enter and Escape
            // do the same.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 120, Top = 50 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 210, Top = 50 };
            Controls.AddRange(new Control[] { new Label { Text = "Commission per contract:", Left = 10, Top = 14, Width = 150 }, _Commission, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public decimal Commission
        {
            get { return _Commission.Value; }
            set { _Commission.Value = value; }
        }
    }
}
