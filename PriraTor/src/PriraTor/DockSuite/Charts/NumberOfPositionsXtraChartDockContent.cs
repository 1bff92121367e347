/*
 * Dock panel for NumberOfPositionsChartControl. It passes the base a new property-grid editor,
 * common settings from the settings service, and its own NumberOfPositionsChartSettings.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class NumberOfPositionsXtraChartDockContent : XtraChartDockContent<NumberOfPositionsChartSettings>
    {
        public NumberOfPositionsXtraChartDockContent(NumberOfPositionsChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<NumberOfPositionsChartSettings>(), new CommonChartSettings(settingsService), new NumberOfPositionsChartSettings(), false, settingsService, updateService)
        {
            Name = "NumberOfPositionsXtraChartDockContent";
            // The caption is taken from the GetCh resource group, as in the MAE and MFE panels,
            // not from GetNg.
            Text = StringResources.GetChNumberOfPositions();
        }
    }
}
