/*
 * Dialog that asks for one decimal commission value. The constructor attaches a validation rule to
 * the text box, Commission converts between its text and a decimal, and closing with OK validates
 * first, keeping the dialog open while the text fails.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using System.Windows.Forms;

namespace ExcelBasedImporters
{
    public partial class SetupXtraForm : DevExpress.XtraEditors.XtraForm
    {
        public SetupXtraForm()
        {
            InitializeComponent();
            NegativeOrZeroValidationRule val2 = new NegativeOrZeroValidationRule();
            val2.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
            dxValidationProvider1.SetValidationRule(textEditCommission, val2);
        }

        public decimal Commission
        {
            get
            {
                // decimal.Parse uses the current culture and throws on unreadable text, so read
                // this only after the dialog closed with OK.
                return decimal.Parse(textEditCommission.Text);
            }
            set
            {
                textEditCommission.Text = value.ToString();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && !dxValidationProvider1.Validate())
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        public class NegativeOrZeroValidationRule : ValidationRule
        {
            public NegativeOrZeroValidationRule()
            {
                base.ErrorText = SR.VR_NumberValue;
            }

            /// <summary>
            /// Passes whenever the text parses as a decimal, whatever its sign.
            /// </summary>
            public override bool Validate(Control control, object value)
            {
                decimal number;
                return decimal.TryParse((string)value, out number);
            }
        }
    }
}
