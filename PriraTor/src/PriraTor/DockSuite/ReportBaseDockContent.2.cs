/*
 * Base for report panels that draw nothing themselves: it routes update-service events, the panel
 * being shown and the end of filter setup into a single virtual ReDraw that subclasses override.
 * The five service handlers are attached in OnLoad and removed in CleanUp, both after a null check
 * on the service. The same handler method serves every event, so each removal matches its
 * attachment.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// The base control for reports but without presentation. It contains basic events and subscriptions for reports. 
    /// </summary>
    class ReportBaseDockContent : PriraTorSubDockContentBase, IFilterChangeProvider
    {
        private IContainer components;

        /// <summary>
        /// The service is handed to the base constructor; its events are hooked only later, in
        /// OnLoad.
        /// </summary>
        public ReportBaseDockContent(IUpdateService updateService)
            : base(updateService)
        {
            InitializeComponent();
        }
        #region Methods

        /// <summary>
        /// Detaches the same five handlers attached in OnLoad, so the service no longer triggers
        /// redraws of this panel.
        /// </summary>
        public override void CleanUp()
        {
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

        /// <summary>
        /// Does nothing here; subclasses put their drawing in this override.
        /// </summary>
        protected virtual void ReDraw() { }

        /// <summary>
        /// Handlers attach only once the control loads, so service events cannot reach it before
        /// then.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_UpdateService != null)
            {
                _UpdateService.SettingsChangedOnUI += UpdateService_SomethingChanged;
                _UpdateService.PositionsChanged += UpdateService_SomethingChanged;
                _UpdateService.EquityChanged += UpdateService_SomethingChanged;
                _UpdateService.OrdersChangedOnUI += UpdateService_SomethingChanged;
                _UpdateService.AccountsChangedOnUI += UpdateService_SomethingChanged;
            }
        }

        /// <summary>
        /// Redraws whenever the panel is shown, so a report reflects changes made while it was
        /// hidden.
        /// </summary>
        public override void UIShown()
        {
            base.UIShown();
            ReDraw();
        }

        void UpdateService_SomethingChanged(object sender, EventArgs e)
        {
            ReDraw();
        }

        /// <summary>
        /// Redraws once filter settings are finished being applied.
        /// </summary>
        public void SupportFilterSettingsFinished()
        {
            ReDraw();
        }

        #endregion

        #region IFilterChangeProvider members
        /// <summary>
        /// Does nothing here; subclasses override it to react to filter changes.
        /// </summary>
        public virtual void OnFilterChanged() { }
        #endregion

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReportBaseDockContent));
            this.SuspendLayout();
            // 
            // ReportBaseDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ReportBaseDockContent";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
