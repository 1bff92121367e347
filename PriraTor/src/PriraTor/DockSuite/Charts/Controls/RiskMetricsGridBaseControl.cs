/*
 * A plain UserControl whose only work is its designer initialization.
 */
using System.Windows.Forms;

namespace PriraTor.DockSuite.Charts.Controls
{
    public partial class RiskMetricsGridBaseControl : UserControl
    {
        public RiskMetricsGridBaseControl()
        {
            InitializeComponent();
        }
    }
}
