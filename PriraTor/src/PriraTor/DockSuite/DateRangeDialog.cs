/*
 * A small fixed dialog with two date pickers and OK and Cancel; the caller sets DateStart and
 * DateEnd before showing it and reads them back after OK.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Asks for the start and end date of a custom filter interval.
    /// </summary>
    public class DateRangeDialog : XtraForm
    {
        private readonly DateTimePicker _Start = new DateTimePicker { Left = 12, Top = 12, Width = 200 };
        private readonly DateTimePicker _End = new DateTimePicker { Left = 12, Top = 44, Width = 200 };

        public DateRangeDialog()
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 56, Top = 80 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 137, Top = 80 };
            Controls.AddRange(new Control[] { _Start, _End, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // The fixed border and the missing minimize and maximize boxes keep the hand-placed
            // controls inside a fixed client area.
            MinimizeBox = MaximizeBox = false;
            ClientSize = new System.Drawing.Size(224, 114);
            Text = StringResources.GetDitCustom();
        }

        /// <summary>
        /// Both properties return the picker values as picked, with their time of day and in
        /// whatever order. Setting a date outside a picker's MinDate and MaxDate throws.
        /// </summary>
        public DateTime DateStart
        {
            get { return _Start.Value; }
            set { _Start.Value = value; }
        }

        public DateTime DateEnd
        {
            get { return _End.Value; }
            set { _End.Value = value; }
        }
    }
}
