/*
 * Dock panel for RMultipleCumulativeChartControl. It passes the base a new property-grid editor,
 * common settings from the settings service, and a fresh RMultipleCumulativeChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class RMultipleCumulativeXtraChartDockContent : XtraChartDockContent<RMultipleCumulativeChartSettings>
    {
        public RMultipleCumulativeXtraChartDockContent(RMultipleCumulativeChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<RMultipleCumulativeChartSettings>(), new CommonChartSettings(settingsService), new RMultipleCumulativeChartSettings(), false, settingsService, updateService)
        {
            // Name repeats the class name as a literal, and the caption comes from
            // StringResources.
            Name = "RMultipleCumulativeXtraChartDockContent";
            Text = StringResources.GetNgRMultipleCumulative();
        }
    }
}
