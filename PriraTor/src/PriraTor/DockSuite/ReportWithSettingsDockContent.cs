/*
 * Report panel that holds chart settings of a given type on top of a flyout-panel layout. The
 * generic class only stores the settings it receives; the non-generic designer class builds the
 * flyout panel and its content control and passes the update service down to the report base.
 */
using DevExpress.Utils;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// T limits the settings to ChartSettingsBase types; they are stored once at construction and
    /// never replaced.
    /// </summary>
    class ReportWithSettingsDockContent<T, C> : ReportWithSettingsDockContentDesigner where T : ChartSettingsBase where C : DevExpress.XtraEditors.XtraUserControl
    {
        private readonly T _ChartSettings;

        public ReportWithSettingsDockContent(T settings, IUpdateService updateService)
            : base(updateService)
        {
            _ChartSettings = settings;
        }
    }

    /// <summary>
    /// Builds the flyout panel, owned by this control, and fills it with a content control that
    /// grows and shrinks with its contents.
    /// </summary>
    class ReportWithSettingsDockContentDesigner : ReportBaseDockContent
    {
        private IContainer components;
        private FlyoutPanel flyoutPanel1;
        private FlyoutPanelControl flyoutPanelControl1;

        public ReportWithSettingsDockContentDesigner(IUpdateService updateService)
            : base(updateService)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.flyoutPanel1 = new DevExpress.Utils.FlyoutPanel();
            this.flyoutPanelControl1 = new DevExpress.Utils.FlyoutPanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.flyoutPanel1)).BeginInit();
            this.flyoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.flyoutPanelControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // flyoutPanel1
            // 
            this.flyoutPanel1.Controls.Add(this.flyoutPanelControl1);
            this.flyoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.flyoutPanel1.Name = "flyoutPanel1";
            this.flyoutPanel1.OwnerControl = this;
            this.flyoutPanel1.Size = new System.Drawing.Size(1189, 150);
            this.flyoutPanel1.TabIndex = 0;
            // 
            // flyoutPanelControl1
            // 
            this.flyoutPanelControl1.AutoSize = true;
            this.flyoutPanelControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flyoutPanelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flyoutPanelControl1.FlyoutPanel = this.flyoutPanel1;
            this.flyoutPanelControl1.Location = new System.Drawing.Point(0, 0);
            this.flyoutPanelControl1.Name = "flyoutPanelControl1";
            this.flyoutPanelControl1.Size = new System.Drawing.Size(1189, 150);
            this.flyoutPanelControl1.TabIndex = 0;
            // 
            // ReportWithSettingsDockContent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flyoutPanel1);
            this.Name = "ReportWithSettingsDockContent";
            this.Size = new System.Drawing.Size(1195, 570);
            ((System.ComponentModel.ISupportInitialize)(this.flyoutPanel1)).EndInit();
            this.flyoutPanel1.ResumeLayout(false);
            this.flyoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.flyoutPanelControl1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
