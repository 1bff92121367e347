/*
 * Dock panel hosting a TrackerControl, with its caption supplied through PanelText rather than set
 * in the constructor. InitializeComponent begins initialization on the panel and its child
 * controls, applies resources and flyout options, then ends initialization and resumes layout.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Win;
using PriraTor.DockSuite.Charts.Controls;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
    internal class TrackerChartDockContent : TrackerChartDockContentDesignable
    {
        private IContainer components;

        public TrackerChartDockContent(TrackerControl control, IUpdateService updateService)
            : base(control, updateService)
        {
            InitializeComponent();
        }

        public override string PanelText
        {
            get { return StringResources.GetNgTracker(); }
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
            var resources = new ComponentResourceManager(typeof(TrackerChartDockContent));
            BeginInit();
            _Control.BeginInit();
            flyoutPanel1.BeginInit();
            flyoutPanel1.SuspendLayout();
            flyoutPanelControl1.BeginInit();
            SuspendLayout();
            // 
            // _Control
            // 
            resources.ApplyResources(_Control, "_Control");
            // 
            // flyoutPanel1
            // 
            resources.ApplyResources(flyoutPanel1, "flyoutPanel1");
            flyoutPanel1.Options.AnimationType = PopupToolWindowAnimation.None;
            flyoutPanel1.Options.CloseOnOuterClick = true;
            flyoutPanel1.Options.HorzIndent = 10;
            // 
            // flyoutPanelControl1
            // 
            resources.ApplyResources(flyoutPanelControl1, "flyoutPanelControl1");
            // 
            // progressPanel1
            // 
            resources.ApplyResources(progressPanel1, "progressPanel1");
            // 
            // TrackerChartDockContent
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "TrackerChartDockContent";
            ((ISupportInitialize)(this)).EndInit();
            _Control.EndInit();
            flyoutPanel1.EndInit();
            flyoutPanel1.ResumeLayout(false);
            flyoutPanelControl1.EndInit();
            ResumeLayout(false);
        }
    }
}
