/*
 * Builds the chart panel, draws it once, and hooks the popup menu so the rotate item's caption
 * follows the current orientation. Disposal releases the designer components.
 */
using System.ComponentModel;
using DevExpress.XtraBars;
using PriraTor.Core;
using PriraTor.DockSuite.Helpers;
using PriraTor.DockSuite.Reports;
using PriraTor.DomainModel;
using System.Windows.Forms;

namespace PriraTor.DockSuite.Charts {
    internal sealed partial class PLFilterDistributionChartDockContent : ChartBaseDockContent {
        public PLFilterDistributionChartDockContent() {
            InitializeComponent();
            this.HighlightTotalResultColumn = false;
            // Must come after InitializeComponent, because it sets up dnChart and queues the
            // background totals.
            this.OnPropertiesChanged();
            chartPopupMenu.BeforePopup += new CancelEventHandler(OnChartPopupMenuBeforePopup);
        }

        protected override void Dispose(bool e) {
            if (e && components != null) {
                components.Dispose();
            }

            base.Dispose(e);
        }
    }
}
