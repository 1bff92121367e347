/*
 * Dock panel for LeverageChartControl. It passes the base a new property-grid editor, common
 * settings from the settings service, and a fresh LeverageChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class LeverageXtraChartDockContent : XtraChartDockContent<LeverageChartSettings>
    {
        public LeverageXtraChartDockContent(LeverageChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<LeverageChartSettings>(), new CommonChartSettings(settingsService), new LeverageChartSettings(), false, settingsService, updateService)
        {
            // Name is a literal copy of the class name and is set after the base constructor.
            Name = "LeverageXtraChartDockContent";
            Text = StringResources.GetNgLeverage();
        }
    }
}
