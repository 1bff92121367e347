/*
 * Dock panel for InstrumentDistributionChartControl. It gives the base a new property-grid editor,
 * common settings read through the settings service, and its own
 * InstrumentDistributionChartSettings instance.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class InstrumentDistributionXtraChartDockContent : XtraChartDockContent<InstrumentDistributionChartSettings>
    {
        /// <summary>
        /// The chart control arrives already built, while the editor and settings objects are
        /// created here for each panel.
        /// </summary>
        public InstrumentDistributionXtraChartDockContent(InstrumentDistributionChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<InstrumentDistributionChartSettings>(), new CommonChartSettings(settingsService), new InstrumentDistributionChartSettings(), false, settingsService, updateService)
        {
            Name = "InstrumentDistributionXtraChartDockContent";
            Text = StringResources.GetNgInstrumentDistribution();
        }
    }
}
