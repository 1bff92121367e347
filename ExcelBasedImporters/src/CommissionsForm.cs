/*
 * Dialog for entering a commission per contract for each symbol in a grid. The caller sets
 * Commissions before showing it. The binding source starts typed to CommissionElement so the grid
 * columns exist, and the setter swaps in the real list. The grid allows no added or deleted rows,
 * so the list keeps the length it was given.
 */
using System.ComponentModel;
using DevExpress.Utils;
using static ExcelBasedImporters.VelocityTrading;


namespace ExcelBasedImporters
{
    /// <summary>
    /// Dialog listing symbols with a commission per contract. OK and Cancel close it with
    /// DialogResult.OK or DialogResult.Cancel.
    /// </summary>
    public class CommissionsForm : DevExpress.XtraEditors.XtraForm
    {
        public CommissionsForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Write-only. The grid edits the supplied list's elements through the binding source.
        /// Symbol and Description are read-only, and only Commission can be edited.
        /// </summary>
        public System.Collections.Generic.List<CommissionElement> Commissions
        {
            set
            {
                commissionElementBindingSource.DataSource = value;
            }
        }

        /// <summary>
        /// Owns the binding source created in InitializeComponent, so Dispose frees it along with
        /// the form.
        /// </summary>
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private DevExpress.XtraEditors.PanelControl panelControlUp;
        private DevExpress.XtraEditors.LabelControl labelStrategy;
        private DevExpress.XtraEditors.PanelControl panelControldown;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCreate;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private System.Windows.Forms.BindingSource commissionElementBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colSymbol;
        private DevExpress.XtraGrid.Columns.GridColumn colCommission;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colDescription;

        /// <summary>
        /// The grid fills the space between a top panel holding the prompt and a bottom panel
        /// holding the two buttons. Layout stays suspended until every control is set up.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelControlUp = new DevExpress.XtraEditors.PanelControl();
            this.labelStrategy = new DevExpress.XtraEditors.LabelControl();
            this.panelControldown = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonCreate = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.commissionElementBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colSymbol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCommission = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlUp)).BeginInit();
            this.panelControlUp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControldown)).BeginInit();
            this.panelControldown.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.commissionElementBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlUp
            // 
            this.panelControlUp.Appearance.BackColor = System.Drawing.Color.White;
            this.panelControlUp.Appearance.Options.UseBackColor = true;
            this.panelControlUp.Controls.Add(this.labelStrategy);
            this.panelControlUp.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlUp.Location = new System.Drawing.Point(0, 0);
            this.panelControlUp.Name = "panelControlUp";
            this.panelControlUp.Size = new System.Drawing.Size(751, 42);
            this.panelControlUp.TabIndex = 9;
            // 
            // labelStrategy
            // 
            this.labelStrategy.Location = new System.Drawing.Point(13, 13);
            this.labelStrategy.Name = "labelStrategy";
            this.labelStrategy.Size = new System.Drawing.Size(190, 13);
            this.labelStrategy.TabIndex = 0;
            this.labelStrategy.Text = "Please set the commission per contract.";
            // 
            // panelControldown
            // 
            this.panelControldown.Controls.Add(this.simpleButtonCreate);
            this.panelControldown.Controls.Add(this.simpleButtonCancel);
            this.panelControldown.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControldown.Location = new System.Drawing.Point(0, 339);
            this.panelControldown.Name = "panelControldown";
            this.panelControldown.Size = new System.Drawing.Size(751, 39);
            this.panelControldown.TabIndex = 12;
            // 
            // simpleButtonCreate
            // 
            this.simpleButtonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonCreate.Location = new System.Drawing.Point(539, 11);
            this.simpleButtonCreate.Name = "simpleButtonCreate";
            this.simpleButtonCreate.Size = new System.Drawing.Size(99, 23);
            this.simpleButtonCreate.TabIndex = 1;
            this.simpleButtonCreate.Text = "Ok";
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(647, 11);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(99, 23);
            this.simpleButtonCancel.TabIndex = 0;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // gridControl1
            // 
            this.gridControl1.DataSource = this.commissionElementBindingSource;
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.Location = new System.Drawing.Point(0, 42);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
            this.gridControl1.Size = new System.Drawing.Size(751, 297);
            this.gridControl1.TabIndex = 13;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // commissionElementBindingSource
            // 
            this.commissionElementBindingSource.DataSource = typeof(VelocityTrading.CommissionElement);
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSymbol,
            this.colDescription,
            this.colCommission});
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
            this.gridView1.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            // 
            // colSymbol
            // 
            this.colSymbol.FieldName = "Symbol";
            this.colSymbol.Name = "colSymbol";
            this.colSymbol.OptionsColumn.AllowEdit = false;
            this.colSymbol.Visible = true;
            this.colSymbol.VisibleIndex = 0;
            // 
            // colCommission
            // 
            this.colCommission.ColumnEdit = this.repositoryItemTextEdit1;
            this.colCommission.FieldName = "Commission";
            this.colCommission.Name = "colCommission";
            this.colCommission.Visible = true;
            this.colCommission.VisibleIndex = 2;
            this.colCommission.Width = 173;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // colDescription
            // 
            this.colDescription.FieldName = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.OptionsColumn.AllowEdit = false;
            this.colDescription.Visible = true;
            this.colDescription.VisibleIndex = 1;
            // 
            // CommissionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(751, 378);
            this.Controls.Add(this.gridControl1);
            this.Controls.Add(this.panelControldown);
            this.Controls.Add(this.panelControlUp);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommissionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Commissions";
            ((System.ComponentModel.ISupportInitialize)(this.panelControlUp)).EndInit();
            this.panelControlUp.ResumeLayout(false);
            this.panelControlUp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControldown)).EndInit();
            this.panelControldown.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.commissionElementBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
