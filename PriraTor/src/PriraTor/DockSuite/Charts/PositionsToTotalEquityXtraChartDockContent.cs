/*
 * Dock panel for PositionsToTotalEquityChartControl. It gives the base a new property-grid editor,
 * common settings read through the settings service, and its own
 * PositionsToTotalEquityChartSettings instance.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class PositionsToTotalEquityXtraChartDockContent : XtraChartDockContent<PositionsToTotalEquityChartSettings>
    {
        /// <summary>
        /// The fifth base argument is false, as in most chart panels here; only the cumulative
        /// P&amp;L panel passes true.
        /// </summary>
        public PositionsToTotalEquityXtraChartDockContent(PositionsToTotalEquityChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<PositionsToTotalEquityChartSettings>(), new CommonChartSettings(settingsService), new PositionsToTotalEquityChartSettings(), false, settingsService, updateService)
        {
            Name = "PositionsToTotalEquityXtraChartDockContent";
            Text = StringResources.GetNgPositionTotalEquity();
        }
    }
}
