/*
 * A dialog for picking a culture. The combo box lists every specific culture, and the Culture
 * property both preselects the choice and reads it back after the dialog closes.
 */
using System.Globalization;
using System.Windows.Forms;

namespace FXCM
{
	/// <summary>
	/// Lets the user pick the culture whose number and date formats the statement files use.
	/// </summary>
	public class SetupForm : Form
	{
		private readonly ComboBox _Cultures = new ComboBox();

		public SetupForm()
		{
			Text = "FXCM statement format";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(300, 80);
			_Cultures.SetBounds(10, 10, 280, 21);
			_Cultures.DropDownStyle = ComboBoxStyle.DropDownList;
			_Cultures.DisplayMember = "DisplayName";
			// The cultures appear in the order GetCultures returns them, unsorted. DisplayMember
			// shows each one's DisplayName.
			_Cultures.Items.AddRange(CultureInfo.GetCultures(CultureTypes.SpecificCultures));
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			ok.SetBounds(130, 45, 75, 23);
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(215, 45, 75, 23);
			Controls.AddRange(new Control[] { _Cultures, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public CultureInfo Culture
		{
			// The as-cast yields null when no item is selected, so callers must handle a null
			// culture.
			get { return _Cultures.SelectedItem as CultureInfo; }
			set { _Cultures.SelectedItem = value; }
		}
	}
}
