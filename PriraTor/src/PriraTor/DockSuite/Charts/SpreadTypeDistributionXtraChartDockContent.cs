/*
 * Dock panel that hosts a spread-type distribution chart control; it passes the control and
 * services to its base class and sets the panel caption from string resources. Designer-style
 * initialization applies resources to the panel, and the components container is released on
 * dispose.
 */
using System.ComponentModel;
using System.Windows.Forms;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class
        SpreadTypeDistributionXtraChartDockContent : SpreadTypeDistributionXtraChartDockContentDesignable
    {
        private IContainer components;

        public SpreadTypeDistributionXtraChartDockContent(SpreadTypeDistributionChartControl control, ISettingsService settingsService, IUpdateService updateService)
            : base(control, settingsService, updateService)
        {
            InitializeComponent();
            Text = StringResources.GetChPnlBySpreadType();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SpreadTypeDistributionXtraChartDockContent));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "SpreadTypeDistributionXtraChartDockContent";
            ResumeLayout(false);
        }
    }
}
