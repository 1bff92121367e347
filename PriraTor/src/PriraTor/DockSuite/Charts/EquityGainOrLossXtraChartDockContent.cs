/*
 * Dock panel for EquityGainOrLossChartControl. It passes the base a new property-grid editor,
 * common settings from the settings service, and its own EquityGainOrLossChartSettings.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class EquityGainOrLossXtraChartDockContent : XtraChartDockContent<EquityGainOrLossChartSettings>
    {
        public EquityGainOrLossXtraChartDockContent(EquityGainOrLossChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<EquityGainOrLossChartSettings>(), new CommonChartSettings(settingsService), new EquityGainOrLossChartSettings(), false, settingsService, updateService)
        {
            // Name repeats the class name as a string literal, so renaming the class leaves this
            // value unchanged.
            Name = "EquityGainOrLossXtraChartDockContent";
            Text = StringResources.GetNgEquityGainOrLoss();
        }
    }
}
