using PriraTor.DockSuite.Charts.ChartSettings;

namespace PriraTor.DockSuite.Charts.ChartSettingsControls
{
    /// <summary>
    /// Editor of the pivot grid settings (layout, date grouping, open positions mode).
    /// </summary>
    public class PivotGridSettingControl : SpecificChartSettingsBaseControl<PivotGridSettings>
    {
        private readonly IPivotLayoutExporter _LayoutProvider;

        public PivotGridSettingControl(IPivotLayoutExporter layoutProvider)
        {
            _LayoutProvider = layoutProvider;
        }
    }
}
