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

        /// <summary>
        /// Set by the docking service to the host's content before the view is shown.
        /// </summary>
        public ISubPanelDataProvider DataProvider { get; set; }
    }
}
