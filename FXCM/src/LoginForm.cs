/*
 * A modal login dialog with three inputs and OK and Cancel buttons whose DialogResult closes it.
 * The caller reads the read-only properties after ShowDialog returns.
 */
using System.Windows.Forms;

namespace FXCM
{
	/// <summary>
	/// The login of the FXCM API connector: user name, password and the connection (Demo or Real).
	/// </summary>
	public class LoginForm : Form
	{
		private readonly TextBox _UserName = new TextBox { Left = 110, Top = 10, Width = 180 };
		/// <summary>
		/// UseSystemPasswordChar masks the typed characters.
		/// </summary>
		private readonly TextBox _Password = new TextBox { Left = 110, Top = 40, Width = 180, UseSystemPasswordChar = true };
		private readonly ComboBox _Connection = new ComboBox { Left = 110, Top = 70, Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };

		public LoginForm()
		{
			Text = "FXCM login";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 135);
			_Connection.Items.AddRange(new object[] { "Demo", "Real" });
			// Demo is preselected, and a drop-down list cannot be cleared or typed into.
			// Connection therefore returns either "Demo" or "Real".
			_Connection.SelectedIndex = 0;
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 130, Top = 102 };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 215, Top = 102 };
			Controls.AddRange(new Control[] {
				new Label { Text = "User name:", Left = 10, Top = 13 }, _UserName,
				new Label { Text = "Password:", Left = 10, Top = 43 }, _Password,
				new Label { Text = "Connection:", Left = 10, Top = 73 }, _Connection, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Returned as typed, without trimming. SessionHandler.Initialize rejects a blank user name
		/// or an empty password.
		/// </summary>
		public string UserName => _UserName.Text;

		public string Password => _Password.Text;

		public string Connection => (string)_Connection.SelectedItem;
	}
}
