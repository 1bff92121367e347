/*
 * Dock panel for CumulativePnLTradeCountChartControl. It hands the base a new property-grid
 * editor, common settings read through the settings service, and a fresh
 * CumulativePnLTradeCountChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class CumulativePnLNumberXtraChartDockContent : XtraChartDockContent<CumulativePnLTradeCountChartSettings>
    {
        /// <summary>
        /// The fifth base argument is false here, whereas CumulativePnLXtraChartDockContent passes
        /// true. The settings object is new for each panel instance.
        /// </summary>
        public CumulativePnLNumberXtraChartDockContent(CumulativePnLTradeCountChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<CumulativePnLTradeCountChartSettings>(), new CommonChartSettings(settingsService), new CumulativePnLTradeCountChartSettings(), false, settingsService, updateService)
        {
            Name = "CumulativePnLNumberXtraChartDockContent";
            Text = StringResources.GetNgCumulativeCount();
        }
    }
}
