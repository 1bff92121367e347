namespace ExcelBasedImporters.Multicharts
{
    partial class FuturesMultiplierForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.PanelControl panelControldown;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCreate;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.PanelControl panelControlUp;
        private DevExpress.XtraEditors.LabelControl labelStrategy;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private System.Windows.Forms.BindingSource contractSetupBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colTicker;
        private DevExpress.XtraGrid.Columns.GridColumn colMultiplier;
        private DevExpress.XtraGrid.Columns.GridColumn colCurrency;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraGrid.Columns.GridColumn colDescription;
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
            this.panelControldown = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonCreate = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.panelControlUp = new DevExpress.XtraEditors.PanelControl();
            this.labelStrategy = new DevExpress.XtraEditors.LabelControl();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.contractSetupBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMultiplier = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCurrency = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.panelControldown)).BeginInit();
            this.panelControldown.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlUp)).BeginInit();
            this.panelControlUp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.contractSetupBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControldown
            // 
            this.panelControldown.Controls.Add(this.simpleButtonCreate);
            this.panelControldown.Controls.Add(this.simpleButtonCancel);
            this.panelControldown.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControldown.Location = new System.Drawing.Point(0, 437);
            this.panelControldown.Margin = new System.Windows.Forms.Padding(6);
            this.panelControldown.Name = "panelControldown";
            this.panelControldown.Size = new System.Drawing.Size(1164, 75);
            this.panelControldown.TabIndex = 12;
            // 
            // simpleButtonCreate
            // 
            this.simpleButtonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonCreate.Location = new System.Drawing.Point(740, 21);
            this.simpleButtonCreate.Margin = new System.Windows.Forms.Padding(6);
            this.simpleButtonCreate.Name = "simpleButtonCreate";
            this.simpleButtonCreate.Size = new System.Drawing.Size(198, 44);
            this.simpleButtonCreate.TabIndex = 1;
            this.simpleButtonCreate.Text = "Ok";
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(956, 21);
            this.simpleButtonCancel.Margin = new System.Windows.Forms.Padding(6);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(198, 44);
            this.simpleButtonCancel.TabIndex = 0;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // panelControlUp
            // 
            this.panelControlUp.Appearance.BackColor = System.Drawing.Color.White;
            this.panelControlUp.Appearance.Options.UseBackColor = true;
            this.panelControlUp.Controls.Add(this.labelStrategy);
            this.panelControlUp.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlUp.Location = new System.Drawing.Point(0, 0);
            this.panelControlUp.Margin = new System.Windows.Forms.Padding(6);
            this.panelControlUp.Name = "panelControlUp";
            this.panelControlUp.Size = new System.Drawing.Size(1164, 81);
            this.panelControlUp.TabIndex = 13;
            // 
            // labelStrategy
            // 
            this.labelStrategy.Location = new System.Drawing.Point(26, 25);
            this.labelStrategy.Margin = new System.Windows.Forms.Padding(6);
            this.labelStrategy.Name = "labelStrategy";
            this.labelStrategy.Size = new System.Drawing.Size(577, 25);
            this.labelStrategy.TabIndex = 0;
            this.labelStrategy.Text = "Please set multiplier and currency for the following contracts.";
            // 
            // gridControl1
            // 
            this.gridControl1.DataSource = this.contractSetupBindingSource;
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(6);
            this.gridControl1.Location = new System.Drawing.Point(0, 81);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Margin = new System.Windows.Forms.Padding(6);
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBox1});
            this.gridControl1.Size = new System.Drawing.Size(1164, 356);
            this.gridControl1.TabIndex = 14;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // contractSetupBindingSource
            // 
            this.contractSetupBindingSource.DataSource = typeof(ExcelBasedImporters.Multicharts.ContractDefinition);
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colTicker,
            this.colDescription,
            this.colMultiplier,
            this.colCurrency});
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsCustomization.AllowSort = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // colTicker
            // 
            this.colTicker.Caption = "Symbol";
            this.colTicker.FieldName = "Symbol";
            this.colTicker.Name = "colTicker";
            this.colTicker.Visible = true;
            this.colTicker.VisibleIndex = 0;
            // 
            // colDescription
            // 
            this.colDescription.Caption = "Description";
            this.colDescription.FieldName = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.Visible = true;
            this.colDescription.VisibleIndex = 1;
            // 
            // colMultiplier
            // 
            this.colMultiplier.Caption = "Multiplier";
            this.colMultiplier.DisplayFormat.FormatString = "G29";
            this.colMultiplier.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colMultiplier.FieldName = "Multiplier";
            this.colMultiplier.Name = "colMultiplier";
            this.colMultiplier.Visible = true;
            this.colMultiplier.VisibleIndex = 2;
            // 
            // colCurrency
            // 
            this.colCurrency.Caption = "Currency";
            this.colCurrency.ColumnEdit = this.repositoryItemComboBox1;
            this.colCurrency.FieldName = "Currency";
            this.colCurrency.Name = "colCurrency";
            this.colCurrency.Visible = true;
            this.colCurrency.VisibleIndex = 3;
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // FuturesMultiplierForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1164, 512);
            this.Controls.Add(this.gridControl1);
            this.Controls.Add(this.panelControlUp);
            this.Controls.Add(this.panelControldown);
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FuturesMultiplierForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Multiplier Form";
            ((System.ComponentModel.ISupportInitialize)(this.panelControldown)).EndInit();
            this.panelControldown.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlUp)).EndInit();
            this.panelControlUp.ResumeLayout(false);
            this.panelControlUp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.contractSetupBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
