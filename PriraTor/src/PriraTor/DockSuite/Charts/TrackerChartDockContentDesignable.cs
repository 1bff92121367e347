/*
 * Wraps TrackerControl in a report dock panel using TrackerSettings. Unlike the chart panels, this
 * panel's base takes no settings service or common chart settings.
 */
using System.ComponentModel;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// Non-generic layer over XtraReportDockContent&lt;TrackerSettings&gt;, so the designer can open
    /// the panel.
    /// </summary>
    internal class TrackerChartDockContentDesignable : XtraReportDockContent<TrackerSettings>, ISupportInitialize
    {
        /// <summary>
        /// Only the update service is passed on, and a new TrackerSettings object is created for
        /// each panel.
        /// </summary>
        public TrackerChartDockContentDesignable(TrackerControl control, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<TrackerSettings>(), new TrackerSettings(), updateService)
        {
        }

        /// <summary>
        /// BeginInit and EndInit have empty bodies, so code that calls them on ISupportInitialize
        /// components, as WinForms designer code does, can call them here.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
