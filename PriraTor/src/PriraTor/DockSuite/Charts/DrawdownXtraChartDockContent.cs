/*
 * Dock panel for DrawdownChartControl. It gives the base a new property-grid editor, common
 * settings from the settings service, and a fresh DrawdownChartSettings object.
 */
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class DrawdownXtraChartDockContent : XtraChartDockContent<DrawdownChartSettings>
    {
        /// <summary>
        /// The editor and settings objects are created per panel instance rather than shared
        /// between panels.
        /// </summary>
        public DrawdownXtraChartDockContent(DrawdownChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, new SpecificChartSettingsBaseControl<DrawdownChartSettings>(), new CommonChartSettings(settingsService), new DrawdownChartSettings(), false, settingsService, updateService)
        {
            Name = "DrawdownXtraChartDockContent";
            Text = StringResources.GetNgDrawdown();
        }
    }
}
