/*
 * Base for report panels that redraw when the update service reports settings, position, equity,
 * order or account changes, when first shown, and when filter settings finish. ReDraw does nothing
 * here; derived reports override it. OnLoad attaches one shared handler to the five events and
 * CleanUp detaches the same five, so the two lists must change together. The designer class adds a
 * flyout panel that the generic settings report inherits.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriraTor.DockSuite
{
    class ReportBaseDockContent : PriraTorSubDockContentBase, IFilterChangeProvider
    {
        public ReportBaseDockContent(PriraTor.ServiceModel.IUpdateService updateService)
            : base(updateService)
        {
            InitializeComponent();
        }

        public override void CleanUp()
        {
            // Mirrors the subscriptions in OnLoad; a handler left attached keeps the service
            // referencing this panel and calling ReDraw on it.
            base.CleanUp();
            if (_UpdateService != null)
            {
                _UpdateService.SettingsChangedOnUI -= UpdateService_SomethingChanged;
                _UpdateService.PositionsChanged -= UpdateService_SomethingChanged;
                _UpdateService.EquityChanged -= UpdateService_SomethingChanged;
                _UpdateService.OrdersChangedOnUI -= UpdateService_SomethingChanged;
                _UpdateService.AccountsChangedOnUI -= UpdateService_SomethingChanged;
            }
        }

        protected virtual void ReDraw() {  }

        #region events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Without an update service the panel still redraws when shown and when filter
            // settings finish, but not on data changes.
            if (_UpdateService != null)
            {
                _UpdateService.SettingsChangedOnUI += UpdateService_SomethingChanged;
                _UpdateService.PositionsChanged += UpdateService_SomethingChanged;
                _UpdateService.EquityChanged += UpdateService_SomethingChanged;
                _UpdateService.OrdersChangedOnUI += UpdateService_SomethingChanged;
                _UpdateService.AccountsChangedOnUI += UpdateService_SomethingChanged;
            }
        }

        public override void UIShown()
        {
            base.UIShown();
            ReDraw();
        }

        void UpdateService_SomethingChanged(object sender, EventArgs e)
        {
            this.ReDraw();
        }

        public void SupportFilterSettingsFinished()
        {
            ReDraw();
        }

        /// <summary>
        /// Empty hook for derived reports; this class never calls it.
        /// </summary>
        public virtual void OnFilterChanged() { }
     #endregion

        #region initializ designer generated controls

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportBaseDockContent));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ReportBaseDockContent";
            this.ResumeLayout(false);

        }
        #endregion
    }


    /// <summary>
    /// Non-generic layer holding the flyout panel built in its InitializeComponent, so the generic
    /// subclass below inherits it.
    /// </summary>
    class ReportWithSettingsDockContentDesigner : ReportBaseDockContent
    {
        #region designer generated codes

        private System.ComponentModel.IContainer components;
        private DevExpress.Utils.FlyoutPanel flyoutPanel1;
        private DevExpress.Utils.FlyoutPanelControl flyoutPanelControl1;
       
        public ReportWithSettingsDockContentDesigner(PriraTor.ServiceModel.IUpdateService updateService)
            : base(updateService)
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            flyoutPanel1 = new DevExpress.Utils.FlyoutPanel();
            flyoutPanelControl1 = new DevExpress.Utils.FlyoutPanelControl();
            ((System.ComponentModel.ISupportInitialize)flyoutPanel1).BeginInit();
            flyoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)flyoutPanelControl1).BeginInit();
            SuspendLayout();
            // 
            // flyoutPanel1
            // 
            flyoutPanel1.Controls.Add(flyoutPanelControl1);
            flyoutPanel1.Location = new System.Drawing.Point(3, 3);
            flyoutPanel1.Name = "flyoutPanel1";
            flyoutPanel1.OwnerControl = this;
            flyoutPanel1.Size = new System.Drawing.Size(1189, 150);
            flyoutPanel1.TabIndex = 0;
            // 
            // flyoutPanelControl1
            // 
            flyoutPanelControl1.AutoSize = true;
            flyoutPanelControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            flyoutPanelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            flyoutPanelControl1.FlyoutPanel = flyoutPanel1;
            flyoutPanelControl1.Location = new System.Drawing.Point(0, 0);
            flyoutPanelControl1.Name = "flyoutPanelControl1";
            flyoutPanelControl1.Size = new System.Drawing.Size(1189, 150);
            flyoutPanelControl1.TabIndex = 0;
            // 
            // ReportWithSettingsDockContent
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(flyoutPanel1);
            Name = "ReportWithSettingsDockContent";
            Size = new System.Drawing.Size(1195, 570);
            ((System.ComponentModel.ISupportInitialize)flyoutPanel1).EndInit();
            flyoutPanel1.ResumeLayout(false);
            flyoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)flyoutPanelControl1).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }

    class ReportWithSettingsDockContent<T, C> : ReportWithSettingsDockContentDesigner
        where T : PriraTor.DockSuite.Charts.ChartSettings.ChartSettingsBase
        where C : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Settings object passed in at construction, fixed for the panel's lifetime.
        /// </summary>
        private readonly T _ChartSettings;

        public ReportWithSettingsDockContent(T settings, PriraTor.ServiceModel.IUpdateService updateService)
            : base(updateService)
        {
            _ChartSettings = settings;
        }
    }
}
