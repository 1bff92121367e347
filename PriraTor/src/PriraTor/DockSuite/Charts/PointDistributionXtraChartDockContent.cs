/*
 * Dock panel for PnLPointDistributionChartControl. It passes the base a new property-grid editor,
 * common settings from the settings service, and a fresh PnLDistributionChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class PointDistributionXtraChartDockContent : XtraChartDockContent<PnLDistributionChartSettings>
    {
        /// <summary>
        /// ProfitDistributionXtraChartDockContent uses the same settings type with a different
        /// control, yet each panel creates its own instance.
        /// </summary>
        public PointDistributionXtraChartDockContent(PnLPointDistributionChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<PnLDistributionChartSettings>(), new CommonChartSettings(settingsService), new PnLDistributionChartSettings(), false, settingsService, updateService)
        {
            Name = "PointDistributionXtraChartDockContent";
            Text = StringResources.GetNgPointDistribution();
        }
    }
}
