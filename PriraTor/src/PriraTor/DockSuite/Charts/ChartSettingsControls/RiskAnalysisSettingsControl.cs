using PriraTor.DockSuite.Charts.ChartSettings;

namespace PriraTor.DockSuite.Charts.ChartSettingsControls
{
    /// <summary>
    /// Editor of the risk analysis settings (annualization, RFR, MAR, colors).
    /// </summary>
    public class RiskAnalysisSettingsControl : SpecificChartSettingsBaseControl<RiskAnalysisSettings>
    {
    }
}
