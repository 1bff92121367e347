/*
 * Dock panel for the shared MaeMfeVsTradeOutcomeChartControl set to MFE. It uses
 * PriceActionChartSettingsBase for its settings, and the base also gets a new editor and common
 * settings.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class MfeVsTradeOutcomeXtraChartDockContent : XtraChartDockContent<PriceActionChartSettingsBase>
    {
        public MfeVsTradeOutcomeXtraChartDockContent(MaeMfeVsTradeOutcomeChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<PriceActionChartSettingsBase>(), new CommonChartSettings(settingsService), new PriceActionChartSettingsBase(), false, settingsService, updateService)
        {
            // This assignment is all that sets this panel apart from the MAE panel, which sets
            // ReportType.MAE instead. It takes effect only after the base constructor has run.
            control.Type = ReportType.MFE;
            Name = "MfeVsTradeOutcomeXtraChartDockContent";
            Text = StringResources.GetChMfeVsTradeOutcome();
        }
    }
}
