using System.Windows.Forms;
using PriraTor.DockSuite.Charts.Providers;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Base of the views shown inside a report host (DockPanelHostDockContent): they read their
    /// filtered data from the host through DataProvider.
    /// </summary>
    public class PriraTorSubDockContentBase : PriraTorBaseDockContent
    {
        public PriraTorSubDockContentBase()
        {
        }

        public PriraTorSubDockContentBase(IUpdateService updateService) : base(updateService)
        {
        }

        private ISubPanelDataProvider _DataProvider;

        /// <summary>
        /// Set by the docking service to the host's content before the view is shown; a view that a saved layout
        /// restores finds the host it sits in.
        /// </summary>
        public ISubPanelDataProvider DataProvider
        {
            get
            {
                for (Control parent = Parent; _DataProvider == null && parent != null; parent = parent.Parent)
                    _DataProvider = parent as ISubPanelDataProvider;
                return _DataProvider;
            }
            set { _DataProvider = value; }
        }
    }
}
