using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;

using PriraTor.DomainControls.RepositoryEditors;

internal partial class ExpiredOptionsForm
{
	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.Panel panel1;

	private DevExpress.XtraEditors.SimpleButton simpleButton2;

	private DevExpress.XtraEditors.SimpleButton simpleButton1;

	private DevExpress.XtraGrid.GridControl gridControl1;

	private DevExpress.XtraGrid.Views.Grid.GridView gridView1;

	private DevExpress.XtraGrid.Columns.GridColumn colTicker;

	private DevExpress.XtraGrid.Columns.GridColumn colDescription;

	private DevExpress.XtraGrid.Columns.GridColumn colOptionType;

	private PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType repositoryItemOptionType1;

	private DevExpress.XtraGrid.Columns.GridColumn colMultiplier;

	private DevExpress.XtraGrid.Columns.GridColumn colStrike;

	private DevExpress.XtraGrid.Columns.GridColumn colExpirationDate;

	private DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit1;

	private DevExpress.XtraGrid.Columns.GridColumn colOpenContract;

	private DevExpress.XtraEditors.PanelControl panel5;

	private DevExpress.XtraEditors.LabelControl labelControl1;

	private DevExpress.XtraGrid.Columns.GridColumn colDelete;

	private DevExpress.XtraGrid.Columns.GridColumn colClosePrice;

	private DevExpress.XtraEditors.LabelControl labelControlDownloadingPrices;

	private System.Windows.Forms.BindingSource expiredOptionsBindingSource;

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpiredOptionsForm));
		this.panel1 = new System.Windows.Forms.Panel();
		this.labelControlDownloadingPrices = new DevExpress.XtraEditors.LabelControl();
		this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
		this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
		this.gridControl1 = new DevExpress.XtraGrid.GridControl();
		this.expiredOptionsBindingSource = new System.Windows.Forms.BindingSource(this.components);
		this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
		this.colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colOptionType = new DevExpress.XtraGrid.Columns.GridColumn();
		this.repositoryItemOptionType1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType();
		this.colMultiplier = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colStrike = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colExpirationDate = new DevExpress.XtraGrid.Columns.GridColumn();
		this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
		this.colOpenContract = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colDelete = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colClosePrice = new DevExpress.XtraGrid.Columns.GridColumn();
		this.panel5 = new DevExpress.XtraEditors.PanelControl();
		this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
		this.panel1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)this.gridControl1).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.expiredOptionsBindingSource).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.gridView1).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.VistaTimeProperties)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.panel5)).BeginInit();
		this.panel5.SuspendLayout();
		base.SuspendLayout();

		//
		// panel1
		//
		this.panel1.Controls.Add(this.labelControlDownloadingPrices);
		this.panel1.Controls.Add(this.simpleButton2);
		this.panel1.Controls.Add(this.simpleButton1);
		resources.ApplyResources(this.panel1, "panel1");
		this.panel1.Name = "panel1";

		//
		// labelControlDownloadingPrices
		// 
		resources.ApplyResources(this.labelControlDownloadingPrices, "labelControlDownloadingPrices");
		this.labelControlDownloadingPrices.Name = "labelControlDownloadingPrices";

		//
		// simpleButton2
		//
		resources.ApplyResources(this.simpleButton2, "simpleButton2");
		this.simpleButton2.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.simpleButton2.Name = "simpleButton2";
		this.simpleButton2.Click += new System.EventHandler(this.simpleButton2_Click);
		//
		// simpleButton1
		//
		resources.ApplyResources(this.simpleButton1, "simpleButton1");
		this.simpleButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.simpleButton1.Name = "simpleButton1";
		//
		// gridControl1
		//
		this.gridControl1.DataSource = this.expiredOptionsBindingSource;
		resources.ApplyResources(this.gridControl1, "gridControl1");
		this.gridControl1.MainView = this.gridView1;
		this.gridControl1.Name = "gridControl1";
		this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemOptionType1,
            this.repositoryItemDateEdit1});
		this.gridControl1.ViewCollection.AddRange(new BaseView[] {
            this.gridView1});
		//
		// Bind grid to expired options data source
		// 
		this.expiredOptionsBindingSource.DataSource = typeof(PriraTor.Calculations.ExpiredOptions);
		//
		// gridView1
		//
		this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colTicker,
            this.colDescription,
            this.colOptionType,
            this.colMultiplier,
            this.colStrike,
            this.colExpirationDate,
            this.colOpenContract,
            this.colDelete,
            this.colClosePrice});
		this.gridView1.GridControl = this.gridControl1;
		this.gridView1.Name = "gridView1";
		this.gridView1.OptionsView.ShowGroupPanel = false;
		//
		// colTicker
		//
		resources.ApplyResources(this.colTicker, "colTicker");
		this.colTicker.FieldName = "Ticker";
		this.colTicker.Name = "colTicker";
		this.colTicker.OptionsColumn.ReadOnly = true;
		//
		// colDescription
		// 
		resources.ApplyResources(this.colDescription, "colDescription");
		this.colDescription.FieldName = "Description";
		this.colDescription.Name = "colDescription";
		this.colDescription.OptionsColumn.ReadOnly = true;
		//
		// colOptionType
		//
		resources.ApplyResources(this.colOptionType, "colOptionType");
		this.colOptionType.ColumnEdit = this.repositoryItemOptionType1;
		this.colOptionType.FieldName = "OptionType";
		this.colOptionType.Name = "colOptionType";
		this.colOptionType.OptionsColumn.ReadOnly = true;
		//
		// repositoryItemOptionType1
		//
		resources.ApplyResources(this.repositoryItemOptionType1, "repositoryItemOptionType1");
		this.repositoryItemOptionType1.Name = "repositoryItemOptionType1";
		//
		// colMultiplier
		//
		resources.ApplyResources(this.colMultiplier, "colMultiplier");
		this.colMultiplier.DisplayFormat.FormatString = "G29";
		this.colMultiplier.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
		this.colMultiplier.FieldName = "Multiplier";
		this.colMultiplier.Name = "colMultiplier";
		this.colMultiplier.OptionsColumn.ReadOnly = true;
		//
		// colStrike
		//
		resources.ApplyResources(this.colStrike, "colStrike");
		this.colStrike.DisplayFormat.FormatString = "G29";
		this.colStrike.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
		this.colStrike.FieldName = "Strike";
		this.colStrike.Name = "colStrike";
		this.colStrike.OptionsColumn.ReadOnly = true;
		//
		// colExpirationDate
		// 
		resources.ApplyResources(this.colExpirationDate, "colExpirationDate");
		this.colExpirationDate.ColumnEdit = this.repositoryItemDateEdit1;
		this.colExpirationDate.FieldName = "ExpirationDate";
		this.colExpirationDate.Name = "colExpirationDate";
		this.colExpirationDate.OptionsColumn.ReadOnly = true;
		//
		// repositoryItemDateEdit1
		//
		resources.ApplyResources(this.repositoryItemDateEdit1, "repositoryItemDateEdit1");
		this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.Buttons"))))});
		this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
		this.repositoryItemDateEdit1.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
		//
		// colOpenContract
		//
		resources.ApplyResources(this.colOpenContract, "colOpenContract");
		this.colOpenContract.DisplayFormat.FormatString = "G29";
		this.colOpenContract.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
		this.colOpenContract.FieldName = "OpenContract";
		this.colOpenContract.Name = "colOpenContract";
		this.colOpenContract.OptionsColumn.ReadOnly = true;
		//
		// colDelete
		//
		resources.ApplyResources(this.colDelete, "colDelete");
		this.colDelete.FieldName = "Close";
		this.colDelete.Name = "colDelete";
		//
		// colClosePrice
		//
		resources.ApplyResources(this.colClosePrice, "colClosePrice");
		this.colClosePrice.FieldName = "ClosePrice";
		this.colClosePrice.Name = "colClosePrice";
		//
		// panel5
		//
		this.panel5.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panel5.Appearance.BackColor")));
		this.panel5.Appearance.Options.UseBackColor = true;
		this.panel5.Controls.Add(this.labelControl1);
		resources.ApplyResources(this.panel5, "panel5");
		this.panel5.Name = "panel5";
		//
		// labelControl1
		// 
		resources.ApplyResources(this.labelControl1, "labelControl1");
		this.labelControl1.Name = "labelControl1";
		//
		// CloseExpiredOptionsForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.gridControl1);
		this.Controls.Add(this.panel5);
		this.Controls.Add(this.panel1);
		this.Name = "CloseExpiredOptionsForm";
		this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ExpiredOptionsForm_HelpRequested);
		this.panel1.ResumeLayout(false);
		this.panel1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.expiredOptionsBindingSource)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.VistaTimeProperties)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.panel5)).EndInit();
		this.panel5.ResumeLayout(false);
		this.panel5.PerformLayout();
		this.ResumeLayout(false);

	}
}
