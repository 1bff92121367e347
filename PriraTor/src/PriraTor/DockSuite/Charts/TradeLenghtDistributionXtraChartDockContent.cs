/*
 * Dock panel hosting a trade length distribution control, with the settings and update services
 * passed to the base class. InitializeComponent suspends layout and begins initialization on the
 * flyout, split container and panel controls. It then configures the flyout and its peek button
 * and applies resources, before ending initialization and resuming layout for each control.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Win;
using DevExpress.XtraEditors.ButtonPanel;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    public class
        TradeLenghtDistributionXtraChartDockContent : TradeLenghtDistributionXtraChartDockContentDesignable
    {
        private IContainer components;

        public TradeLenghtDistributionXtraChartDockContent(TradeLengthDistributionControl control,
                                                            ISettingsService settingsService,
                                                            IUpdateService updateService)
            : base(control, settingsService, updateService)
        {
            InitializeComponent();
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
            var resources = new ComponentResourceManager(typeof(TradeLenghtDistributionXtraChartDockContent));
            flyoutPanel1.BeginInit();
            flyoutPanel1.SuspendLayout();
            flyoutPanelControl1.BeginInit();
            flyoutPanelControl1.SuspendLayout();
            splitContainer1.BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            panelControl1.BeginInit();
            panelControl1.SuspendLayout();
            SuspendLayout();
            // 
            // _Control
            // 
            resources.ApplyResources(_Control, "_Control");
            // 
            // flyoutPanel1
            // 
            flyoutPanel1.Options.AnimationType = PopupToolWindowAnimation.None;
            flyoutPanel1.Options.CloseOnOuterClick = true;
            flyoutPanel1.Options.HorzIndent = 10;
            flyoutPanel1.OptionsButtonPanel.Buttons.AddRange(new IBaseButton[]
            {
                new PeekFormButton()
            });
            // 
            // panelControl1
            // 
            resources.ApplyResources(panelControl1, "panelControl1");
            // 
            // TradeLenghtDistributionXtraChartDockContent
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "TradeLenghtDistributionXtraChartDockContent";
            flyoutPanel1.EndInit();
            flyoutPanel1.ResumeLayout(false);
            flyoutPanelControl1.EndInit();
            flyoutPanelControl1.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            splitContainer1.EndInit();
            splitContainer1.ResumeLayout(false);
            panelControl1.EndInit();
            panelControl1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
