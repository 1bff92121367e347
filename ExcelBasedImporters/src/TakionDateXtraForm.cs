using System;
using System.Windows.Forms;

namespace ExcelBasedImporters
{
    public partial class TakionDateXtraForm : DevExpress.XtraEditors.XtraForm
    {
        public TakionDateXtraForm()
        {
            InitializeComponent();

            // Pre-filled with the current date and time, so Date returns that value if the user
            // keeps it.
            dateEdit1.EditValue = DateTime.Now;
        }

        /// <summary>
        /// Returns the user input; a cleared editor gives the current date it was pre-filled with.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return dateEdit1.EditValue is DateTime date ? date : DateTime.Now;
            }
        }
    }
}
