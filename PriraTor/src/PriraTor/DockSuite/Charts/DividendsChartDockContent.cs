/*
 * Dock panel for DividendsChartControl. It gives the base a new property-grid editor, common
 * settings read through the settings service, and its own DividendsChartSettings instance.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class DividendsChartDockContent : XtraChartDockContent<DividendsChartSettings>
    {
        public DividendsChartDockContent(DividendsChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<DividendsChartSettings>(), new CommonChartSettings(settingsService), new DividendsChartSettings(), false, settingsService, updateService)
        {
            // Name and Text are assigned after the base constructor has run, so they replace any
            // values it set.
            Name = "DividendsChartDockContent";
            Text = StringResources.GetNgDividends();
        }
    }
}
