/*
 * Dialog for editing a commission value. The constructor attaches a critical validation rule to
 * the text box, and the Commission property converts between decimal and text. Closing with OK is
 * refused while the text fails that rule, so Commission can be parsed once the dialog returns OK.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Windows.Forms;

namespace SierraCharts
{
    public partial class SetupXtraForm : XtraForm
    {
        public SetupXtraForm()
        {
            InitializeComponent();

            var rule = new NegativeOrZeroValidationRule();
            rule.ErrorType = ErrorType.Critical;
            dxValidationProvider1.SetValidationRule(textEditCommission, rule);
        }

        public decimal Commission
        {
            get { return decimal.Parse(textEditCommission.Text); }
            set { textEditCommission.Text = value.ToString(); }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only OK closes are validated; Cancel or the close box close the form without any
            // check.
            if (DialogResult == DialogResult.OK && !dxValidationProvider1.Validate())
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        public class NegativeOrZeroValidationRule : ValidationRule
        {
            public NegativeOrZeroValidationRule()
            {
                this.ErrorText = SR.VR_NumberValue;
            }

            public override bool Validate(Control control, object value)
            {
                decimal number;
                return decimal.TryParse((string)value, out number);
            }
        }
    }
}
