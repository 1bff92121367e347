/*
 * Dock panel for RMultipleDistributionChartControl. It gives the base a new property-grid editor,
 * common settings read through the settings service, and its own
 * RMultipleDistributionChartSettings instance.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class RMultipleDistributionXtraChartDockContent : XtraChartDockContent<RMultipleDistributionChartSettings>
    {
        /// <summary>
        /// The control arrives already built, while the editor, common settings and settings
        /// objects are all created per panel instance.
        /// </summary>
        public RMultipleDistributionXtraChartDockContent(RMultipleDistributionChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<RMultipleDistributionChartSettings>(), new CommonChartSettings(settingsService), new RMultipleDistributionChartSettings(), false, settingsService, updateService)
        {
            Name = "RMultipleDistributionXtraChartDockContent";
            Text = StringResources.GetNgRMultipleDistribution();
        }
    }
}
