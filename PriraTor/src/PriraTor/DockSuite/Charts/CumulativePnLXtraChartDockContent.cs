/*
 * Dock panel for CumulativePnLChartControl. It hands the base a new property-grid editor, common
 * settings read through the settings service, and a fresh CumulativePnLChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class CumulativePnLXtraChartDockContent : XtraChartDockContent<CumulativePnLChartSettings>
    {
        /// <summary>
        /// This panel passes true as the fifth base argument, where sibling chart panels such as
        /// DrawdownXtraChartDockContent pass false.
        /// </summary>
        public CumulativePnLXtraChartDockContent(CumulativePnLChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<CumulativePnLChartSettings>(), new CommonChartSettings(settingsService), new CumulativePnLChartSettings(), true, settingsService, updateService)
        {
            Name = "CumulativePnLXtraChartDockContent";
            Text = StringResources.GetNgCumulative();
        }
    }
}
