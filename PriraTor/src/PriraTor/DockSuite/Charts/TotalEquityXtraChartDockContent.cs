/*
 * Dock panel for TotalEquityChartControl. It passes the base a new property-grid editor, common
 * settings from the settings service, and a fresh TotalEquityChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class TotalEquityXtraChartDockContent : XtraChartDockContent<TotalEquityChartSettings>
    {
        public TotalEquityXtraChartDockContent(TotalEquityChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<TotalEquityChartSettings>(), new CommonChartSettings(settingsService), new TotalEquityChartSettings(), false, settingsService, updateService)
        {
            Name = "TotalEquityXtraChartDockContent";
            // The caption key is EquityHistory, while the class name says TotalEquity.
            Text = StringResources.GetNgEquityHistory();
        }
    }
}
