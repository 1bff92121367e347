#region Using Directives

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon.Helpers;

#endregion

namespace PriraTor.DockSuite
{
	partial class XtraChartDockContentForm
	{
		#region Methods

		#region Construction and destruction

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XtraChartDockContentForm));
			this.flyoutPanel1 = new DevExpress.Utils.FlyoutPanel();
			this.flyoutPanelControl1 = new DevExpress.Utils.FlyoutPanelControl();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			((System.ComponentModel.ISupportInitialize)(this.flyoutPanel1)).BeginInit();
			this.flyoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.flyoutPanelControl1)).BeginInit();
			this.flyoutPanelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// flyoutPanel1
			// 
			resources.ApplyResources(this.flyoutPanel1, "flyoutPanel1");
			this.flyoutPanel1.Controls.Add(this.flyoutPanelControl1);
			this.flyoutPanel1.Name = "flyoutPanel1";
			this.flyoutPanel1.Options.AnimationType = default(DevExpress.Utils.Win.PopupToolWindowAnimation);
			this.flyoutPanel1.Options.CloseOnOuterClick = true;
			this.flyoutPanel1.Options.HorzIndent = 10;
			this.flyoutPanel1.OptionsButtonPanel.Buttons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
            new DevExpress.Utils.PeekFormButton()});
			this.flyoutPanel1.OwnerControl = this.panelControl1;
			// 
			// flyoutPanelControl1
			// 
			resources.ApplyResources(this.flyoutPanelControl1, "flyoutPanelControl1");
			this.flyoutPanelControl1.Controls.Add(this.splitContainer1);
			this.flyoutPanelControl1.FlyoutPanel = this.flyoutPanel1;
			this.flyoutPanelControl1.Name = "flyoutPanelControl1";
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// panelControl1
			// 
			resources.ApplyResources(this.panelControl1, "panelControl1");
			this.panelControl1.Controls.Add(this.flyoutPanel1);
			this.panelControl1.Name = "panelControl1";
			// 
			// XtraChartDockContentForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelControl1);
			this.Name = "XtraChartDockContentForm";
			((System.ComponentModel.ISupportInitialize)(this.flyoutPanel1)).EndInit();
			this.flyoutPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.flyoutPanelControl1)).EndInit();
			this.flyoutPanelControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Data
        private System.ComponentModel.IContainer components;
        protected FlyoutPanel flyoutPanel1;
        protected FlyoutPanelControl flyoutPanelControl1;
        protected SplitContainer splitContainer1;
        protected PanelControl panelControl1;
		#endregion

		#endregion

		#endregion
	}
}
