/*
 * Wraps TradeLengthDistributionControl in a chart dock panel. It gives the base a new
 * property-grid editor, common settings from the settings service, and a fresh
 * TradeLengthDistributionChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// Non-generic layer over XtraChartDockContent&lt;T&gt;, so the designer can open the panel.
    /// </summary>
    public class TradeLenghtDistributionXtraChartDockContentDesignable : XtraChartDockContent<TradeLengthDistributionChartSettings>
    {
        /// <summary>
        /// The constructor only forwards to the base and sets no Name or Text. The class name
        /// spells Lenght, while its control and settings types spell Length.
        /// </summary>
        public TradeLenghtDistributionXtraChartDockContentDesignable(TradeLengthDistributionControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<TradeLengthDistributionChartSettings>(), new CommonChartSettings(settingsService), new TradeLengthDistributionChartSettings(), false, settingsService, updateService)
        {
        }
    }
}
