namespace ExcelBasedImporters
{
    partial class SetupXtraForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupXtraForm));
            this.panelControlUp = new DevExpress.XtraEditors.PanelControl();
            this.labelStrategy = new DevExpress.XtraEditors.LabelControl();
            this.panelControldown = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonCreate = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.textEditCommission = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.dxValidationProvider1 = new DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlUp)).BeginInit();
            this.panelControlUp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControldown)).BeginInit();
            this.panelControldown.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditCommission.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dxValidationProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlUp
            // 
            this.panelControlUp.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControlUp.Appearance.BackColor")));
            this.panelControlUp.Appearance.Options.UseBackColor = true;
            this.panelControlUp.Controls.Add(this.labelStrategy);
            resources.ApplyResources(this.panelControlUp, "panelControlUp");
            this.panelControlUp.Name = "panelControlUp";
            // 
            // labelStrategy
            // 
            resources.ApplyResources(this.labelStrategy, "labelStrategy");
            this.labelStrategy.Name = "labelStrategy";
            // 
            // panelControldown
            // 
            this.panelControldown.Controls.Add(this.simpleButtonCreate);
            this.panelControldown.Controls.Add(this.simpleButtonCancel);
            resources.ApplyResources(this.panelControldown, "panelControldown");
            this.panelControldown.Name = "panelControldown";
            // 
            // simpleButtonCreate
            // 
            resources.ApplyResources(this.simpleButtonCreate, "simpleButtonCreate");
            this.simpleButtonCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonCreate.Name = "simpleButtonCreate";
            // 
            // simpleButtonCancel
            // 
            resources.ApplyResources(this.simpleButtonCancel, "simpleButtonCancel");
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.textEditCommission);
            resources.ApplyResources(this.layoutControl1, "layoutControl1");
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            // 
            // textEditCommission
            // 
            resources.ApplyResources(this.textEditCommission, "textEditCommission");
            this.textEditCommission.Name = "textEditCommission";
            this.textEditCommission.StyleController = this.layoutControl1;
            // 
            // layoutControlGroup1
            // 
            resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1});
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(696, 117);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.textEditCommission;
            resources.ApplyResources(this.layoutControlItem1, "layoutControlItem1");
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(656, 77);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(118, 25);
            // 
            // SetupXtraForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Controls.Add(this.panelControldown);
            this.Controls.Add(this.panelControlUp);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupXtraForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.panelControlUp)).EndInit();
            this.panelControlUp.ResumeLayout(false);
            this.panelControlUp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControldown)).EndInit();
            this.panelControldown.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textEditCommission.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dxValidationProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraEditors.PanelControl panelControlUp;
        private DevExpress.XtraEditors.LabelControl labelStrategy;
        private DevExpress.XtraEditors.PanelControl panelControldown;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCreate;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.TextEdit textEditCommission;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.DXErrorProvider.DXValidationProvider dxValidationProvider1;
    }
}
