/*
 * Setup dialog whose two properties read and write its controls directly. DivideBy100 maps to the
 * check box and QuandlAPIKey to the text box, so values are live control state.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace YahooEOD
{
    public partial class SetupXtraForm : XtraForm
    {
        public SetupXtraForm()
        {
            InitializeComponent();
        }

        public bool DivideBy100
        {
            get
            {
                return checkEditDivide.Checked;
            }
            set
            {
                checkEditDivide.Checked = value;    
            }
        }

        public string QuandlAPIKey
        {
            get
            {
                return textEdit1.Text;
            }
            set
            {
                textEdit1.Text = value;
            }

        }
    }
}
