/*
 * Dock panel for FilterDistributionChartControl. It passes the base a new property-grid editor,
 * common settings from the settings service, and a fresh FilterDistributionChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class FilterDistributionXtraChartDockContent : XtraChartDockContent<FilterDistributionChartSettings>
    {
        public FilterDistributionXtraChartDockContent(FilterDistributionChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<FilterDistributionChartSettings>(), new CommonChartSettings(settingsService), new FilterDistributionChartSettings(), false, settingsService, updateService)
        {
            Name = "FilterDistributionXtraChartDockContent";
            // The caption comes from StringResources and is assigned after the base constructor
            // has run.
            Text = StringResources.GetNgFilterDistribution();
        }
    }
}
