/*
 * Dock panel for PositionsToEachOtherChartControl. It passes the base a new property-grid editor,
 * common settings from the settings service, and a fresh PositionsToEachOtherChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class PositionsToEachOtherXtraChartDockContent : XtraChartDockContent<PositionsToEachOtherChartSettings>
    {
        public PositionsToEachOtherXtraChartDockContent(PositionsToEachOtherChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<PositionsToEachOtherChartSettings>(), new CommonChartSettings(settingsService), new PositionsToEachOtherChartSettings(), false, settingsService, updateService)
        {
            // Name and Text are set after the base constructor, so they replace whatever values it
            // gave.
            Name = "PositionsToEachOtherXtraChartDockContent";
            Text = StringResources.GetNgPositionEachOther();
        }
    }
}
