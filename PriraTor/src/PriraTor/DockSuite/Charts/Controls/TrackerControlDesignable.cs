/*
 * Report control bound to tracker settings; its redraw override is empty, so redrawing draws
 * nothing.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class TrackerControlDesignable : XtraReportBaseControl<TrackerSettings>
    {
        protected override void OnRedraw()
        {
        }
    }
}
