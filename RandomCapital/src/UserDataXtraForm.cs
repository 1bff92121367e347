// The login dialog of the Random Capital importer: user name, password and the date to import from (its designer file is not in the tree).
using System;
using System.Windows.Forms;

namespace RandomCapital
{
    /// <summary>
    /// The caller prefills UserName and the date, shows the dialog, and then reads UserName,
    /// Password and Date.
    /// </summary>
    public class UserDataXtraForm : Form
    {
        private readonly TextBox _UserName = new TextBox { Left = 110, Top = 10, Width = 180 };
        private readonly TextBox _Password = new TextBox { Left = 110, Top = 40, Width = 180, UseSystemPasswordChar = true };
        private readonly DateTimePicker _Date = new DateTimePicker { Left = 110, Top = 70, Width = 180, Format = DateTimePickerFormat.Short };

        public UserDataXtraForm(DateTime date)
        {
            Text = "Random Capital";
            Width = 320;
            Height = 180;
            // Only a date strictly inside the picker's range is applied, because setting Value
            // outside MinDate to MaxDate throws; DateTime.MinValue, for example, leaves the
            // picker's default.
            if (date > _Date.MinDate && date < _Date.MaxDate)
                _Date.Value = date;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 120, Top = 105 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 210, Top = 105 };
            Controls.AddRange(new Control[] {
                new Label { Text = "User name:", Left = 10, Top = 13 }, _UserName,
                new Label { Text = "Password:", Left = 10, Top = 43 }, _Password,
                new Label { Text = "Import from:", Left = 10, Top = 73 }, _Date, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string UserName
        {
            get { return _UserName.Text; }
            set { _UserName.Text = value; }
        }

        /// <summary>
        /// Read-only, so the password is never prefilled; the box masks it with the system password
        /// character.
        /// </summary>
        public string Password => _Password.Text;

        /// <summary>
        /// The time part is dropped, so callers get midnight of the chosen day.
        /// </summary>
        public DateTime Date => _Date.Value.Date;
    }
}
