/*
 * Dock panel for TimeDistributionChartControl. It passes the base a new property-grid editor,
 * common settings from the settings service, and a fresh TimeDistributionChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class PnLTimeDistributionXtraChartDockContent : XtraChartDockContent<TimeDistributionChartSettings>
    {
        /// <summary>
        /// The class name says PnLTime, but its settings type is TimeDistributionChartSettings.
        /// </summary>
        public PnLTimeDistributionXtraChartDockContent(TimeDistributionChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<TimeDistributionChartSettings>(), new CommonChartSettings(settingsService), new TimeDistributionChartSettings(), false, settingsService, updateService)
        {
            Name = "PnLTimeDistributionXtraChartDockContent";
            Text = StringResources.GetNgTimeDistribution();
        }
    }
}
