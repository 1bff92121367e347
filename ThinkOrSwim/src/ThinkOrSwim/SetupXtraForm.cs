// The settings dialog of the ThinkOrSwim file importers (its designer file is not in the tree).
using System.Windows.Forms;

namespace ThinkOrSwim
{
	/// <summary>
	/// Each property reads or writes its control directly, so the caller sets values before
	/// ShowDialog and reads them after OK.
	/// </summary>
	public class SetupXtraForm : Form
	{
		private readonly CheckBox _CashBalance = new CheckBox { Text = "Cash balance as total equity", Left = 10, Top = 10, Width = 280 };
		private readonly CheckBox _OptionCode = new CheckBox { Text = "Use option code as ticker", Left = 10, Top = 35, Width = 280 };
		/// <summary>
		/// The combo box also accepts typed text, so Culture can return a value other than the two
		/// listed.
		/// </summary>
		private readonly ComboBox _Culture = new ComboBox { Left = 150, Top = 62, Width = 140, Items = { "en-US", "en-GB" } };
		private readonly Label _CommissionLabel = new Label { Text = "Commission per stock trade:", Left = 10, Top = 95, Width = 140, Visible = false };
		/// <summary>
		/// Minimum stays 0, so setting FixCommissionOfStockTrade outside 0 to 1000 throws; two
		/// decimal places are shown.
		/// </summary>
		private readonly NumericUpDown _Commission = new NumericUpDown { Left = 150, Top = 92, Width = 140, DecimalPlaces = 2, Maximum = 1000, Visible = false };

		public SetupXtraForm()
		{
			Text = "ThinkOrSwim setup";
			Width = 320;
			Height = 200;
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 120, Top = 125 };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 210, Top = 125 };
			// The Language label has no field, since nothing reads it later.
			Controls.AddRange(new Control[] { _CashBalance, _OptionCode, new Label { Text = "Language:", Left = 10, Top = 65 }, _Culture, _CommissionLabel, _Commission, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public bool CashBalanceToTotalEquity { get { return _CashBalance.Checked; } set { _CashBalance.Checked = value; } }

		public bool UseOptionCode { get { return _OptionCode.Checked; } set { _OptionCode.Checked = value; } }

		public string Culture { get { return _Culture.Text; } set { _Culture.Text = value; } }

		public decimal FixCommissionOfStockTrade { get { return _Commission.Value; } set { _Commission.Value = value; } }

		/// <summary>
		/// Write-only; shows or hides the commission label and box together, and both stay hidden
		/// until the caller sets it.
		/// </summary>
		public bool FixCommissionVisibility { set { _Commission.Visible = _CommissionLabel.Visible = value; } }
	}
}
