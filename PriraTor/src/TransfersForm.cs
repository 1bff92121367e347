/*
 * Shows a list of transfers in two grids on separate tabs, inbound and outbound, split by each
 * transfer's Direction. The constructor calls InitializeComponent first. That sets both grids'
 * DataSource to a binding source typed to Transfer, and the constructor then replaces it with
 * filtered arrays. Each grid has an InAction or OutAction column with its own editor, and the
 * other columns are mostly read-only. The two buttons close the dialog with OK or Cancel.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTab;
using PriraTor.Common.Import;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.ServiceModel;

public sealed class TransfersForm : XtraForm
{
	private System.ComponentModel.IContainer components;
	private DevExpress.XtraEditors.PanelControl panel5;
	private DevExpress.XtraEditors.LabelControl labelControl1;
	private DevExpress.XtraEditors.PanelControl panel1;
	private DevExpress.XtraEditors.SimpleButton buttonClose;
	private DevExpress.XtraEditors.SimpleButton buttonCancel;
	private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
	private DevExpress.XtraTab.XtraTabPage xtraTabPageIn;
	private DevExpress.XtraGrid.GridControl gridControlIn;
	/// <summary>
	/// Before the constructor swaps in the arrays, this only gives both grids the Transfer field
	/// schema for their columns.
	/// </summary>
	private System.Windows.Forms.BindingSource transferBindingSource;
	private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
	private DevExpress.XtraGrid.Columns.GridColumn colTicker;
	private DevExpress.XtraGrid.Columns.GridColumn colDate;
	private DevExpress.XtraGrid.Columns.GridColumn colDirection;
	private DevExpress.XtraGrid.Columns.GridColumn colType;
	private DevExpress.XtraGrid.Columns.GridColumn colPrice;
	private DevExpress.XtraGrid.Columns.GridColumn colQuantity;
	private DevExpress.XtraGrid.Columns.GridColumn colExpirationDate;
	private DevExpress.XtraTab.XtraTabPage xtraTabPageOut;
	private DevExpress.XtraGrid.GridControl gridControlOut;
	private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
	private DevExpress.XtraGrid.Columns.GridColumn colTicker1;
	private DevExpress.XtraGrid.Columns.GridColumn colDirection1;
	private DevExpress.XtraGrid.Columns.GridColumn colQuantity1;
	private DevExpress.XtraGrid.Columns.GridColumn colType1;
	private DevExpress.XtraGrid.Columns.GridColumn colPrice1;
	private DevExpress.XtraGrid.Columns.GridColumn colDate1;
	private DevExpress.XtraGrid.Columns.GridColumn colExpirationDate1;
	private DevExpress.XtraGrid.Columns.GridColumn colOutAction;
	private DevExpress.XtraGrid.Columns.GridColumn colInAction;
	/// <summary>
	/// Editor for the OutAction column in the outbound grid.
	/// </summary>
	private PriraTor.DomainControls.RepositoryEditors.RepositoryItemTransferOut repositoryItemTradeDirection2;
	/// <summary>
	/// Editor for the InAction column in the inbound grid.
	/// </summary>
	private PriraTor.DomainControls.RepositoryEditors.RepositoryItemTransferIn repositoryItemTradeDirection1;
	private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemAssetCategory1;
	private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemAssetCategory2;

	public TransfersForm(List<ITransfer> transfers) {
		InitializeComponent();
		// A transfer whose Direction is neither In nor Out lands in neither array. A null list
		// throws from the LINQ query.
		var inbound = (from t in transfers where t.Direction == InOut.In select t).ToArray();
		this.gridControlIn.DataSource = inbound;
		// An empty list hides both tabs. For example, three In transfers and no Out ones leave
		// only the inbound tab visible.
		if (inbound.Count() == 0)
			this.xtraTabPageIn.PageVisible = false;
		var outbound = (from t in transfers where t.Direction == InOut.Out select t).ToArray();
		if (outbound.Count() == 0)
			this.xtraTabPageOut.PageVisible = false;
		this.gridControlOut.DataSource = outbound;
	}

	/// <summary>
	/// components owns the binding source, and the base class disposes the child controls.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Every component is put in BeginInit or SuspendLayout before its properties are set and
	/// released afterwards, so grids and editors apply their settings as a batch.
	/// </summary>
	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		var component = new System.ComponentModel.ComponentResourceManager(typeof(TransfersForm));
		this.panel5 = new DevExpress.XtraEditors.PanelControl();
		this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
		this.panel1 = new DevExpress.XtraEditors.PanelControl();
		this.buttonClose = new DevExpress.XtraEditors.SimpleButton();
		this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
		this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
		this.xtraTabPageIn = new DevExpress.XtraTab.XtraTabPage();
		this.gridControlIn = new DevExpress.XtraGrid.GridControl();
		this.transferBindingSource = new System.Windows.Forms.BindingSource(this.components);
		this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
		this.colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colDate = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colDirection = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
		this.repositoryItemAssetCategory1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
		this.colPrice = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colQuantity = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colExpirationDate = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colInAction = new DevExpress.XtraGrid.Columns.GridColumn();
		this.repositoryItemTradeDirection1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemTransferIn();
		this.xtraTabPageOut = new DevExpress.XtraTab.XtraTabPage();
		this.gridControlOut = new DevExpress.XtraGrid.GridControl();
		this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
		this.colTicker1 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colDirection1 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colQuantity1 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colType1 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.repositoryItemAssetCategory2 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
		this.colPrice1 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colExpirationDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colOutAction = new DevExpress.XtraGrid.Columns.GridColumn();
		this.repositoryItemTradeDirection2 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemTransferOut();
		((System.ComponentModel.ISupportInitialize) (this.panel5)).BeginInit();
		((System.Windows.Forms.Control) (this.panel5)).SuspendLayout();
		((System.ComponentModel.ISupportInitialize) (this.panel1)).BeginInit();
		((System.Windows.Forms.Control) (this.panel1)).SuspendLayout();
		((System.ComponentModel.ISupportInitialize) (this.xtraTabControl1)).BeginInit();
		((System.Windows.Forms.Control) (this.xtraTabControl1)).SuspendLayout();
		((System.Windows.Forms.Control) (this.xtraTabPageIn)).SuspendLayout();
		((System.ComponentModel.ISupportInitialize) (this.gridControlIn)).BeginInit();
		((System.ComponentModel.ISupportInitialize) (this.transferBindingSource)).BeginInit();
		((System.ComponentModel.ISupportInitialize) (this.gridView1)).BeginInit();
		((System.ComponentModel.ISupportInitialize) (this.repositoryItemAssetCategory1)).BeginInit();
		((System.ComponentModel.ISupportInitialize) (this.repositoryItemTradeDirection1)).BeginInit();
		((System.Windows.Forms.Control) (this.xtraTabPageOut)).SuspendLayout();
		((System.ComponentModel.ISupportInitialize) (this.gridControlOut)).BeginInit();
		((System.ComponentModel.ISupportInitialize) (this.gridView2)).BeginInit();
		((System.ComponentModel.ISupportInitialize) (this.repositoryItemAssetCategory2)).BeginInit();
		((System.ComponentModel.ISupportInitialize) (this.repositoryItemTradeDirection2)).BeginInit();
		base.SuspendLayout();
		((DevExpress.XtraEditors.XtraScrollableControl) (this.panel5)).Appearance.BackColor =
			((System.Drawing.Color) (component.GetObject("panel5.Appearance.BackColor")));
		((DevExpress.XtraEditors.XtraScrollableControl) (this.panel5)).Appearance.Options.UseBackColor = true;
		((System.Windows.Forms.Control) (this.panel5)).Controls.Add((System.Windows.Forms.Control) (this.labelControl1));
		component.ApplyResources(this.panel5, "panel5");
		((System.Windows.Forms.Control) (this.panel5)).Name = "panel5";
		component.ApplyResources(this.labelControl1, "labelControl1");
		((System.Windows.Forms.Control) (this.labelControl1)).Name = "labelControl1";
		((System.Windows.Forms.Control) (this.panel1)).Controls.Add((System.Windows.Forms.Control) (this.buttonClose));
		((System.Windows.Forms.Control) (this.panel1)).Controls.Add((System.Windows.Forms.Control) (this.buttonCancel));
		component.ApplyResources(this.panel1, "panel1");
		((System.Windows.Forms.Control) (this.panel1)).Name = "panel1";
		component.ApplyResources(this.buttonClose, "buttonClose");
		((DevExpress.XtraEditors.BaseButton) (this.buttonClose)).DialogResult =
			System.Windows.Forms.DialogResult.OK;
		((System.Windows.Forms.Control) (this.buttonClose)).Name = "buttonClose";
		component.ApplyResources(this.buttonCancel, "buttonCancel");
		((DevExpress.XtraEditors.BaseButton) (this.buttonCancel)).DialogResult =
			System.Windows.Forms.DialogResult.Cancel;
		((System.Windows.Forms.Control) (this.buttonCancel)).Name = "buttonCancel";
		component.ApplyResources(this.xtraTabControl1, "xtraTabControl1");
		((System.Windows.Forms.Control) (this.xtraTabControl1)).Name = "xtraTabControl1";
		this.xtraTabControl1.SelectedTabPage = this.xtraTabPageIn;
		this.xtraTabControl1.TabPages.AddRange(
			new DevExpress.XtraTab.XtraTabPage[]
			{
				this.xtraTabPageIn, this.xtraTabPageOut
			});
		((System.Windows.Forms.Control) (this.xtraTabPageIn)).Controls.Add((System.Windows.Forms.Control) (this.gridControlIn));
		((System.Windows.Forms.Control) (this.xtraTabPageIn)).Name = "xtraTabPageIn";
		component.ApplyResources(this.xtraTabPageIn, "xtraTabPageIn");
		this.gridControlIn.DataSource = this.transferBindingSource;
		component.ApplyResources(this.gridControlIn, "gridControlIn");
		this.gridControlIn.MainView = this.gridView1;
		((System.Windows.Forms.Control) (this.gridControlIn)).Name = "gridControlIn";
		((DevExpress.XtraEditors.Container.EditorContainer) (this.gridControlIn)).RepositoryItems.AddRange(
			new DevExpress.XtraEditors.Repository.RepositoryItem[]
			{
				this.repositoryItemTradeDirection1, this.repositoryItemAssetCategory1
			});
		this.gridControlIn.ViewCollection.AddRange(
			new DevExpress.XtraGrid.Views.Base.BaseView[]
			{
				this.gridView1
			});
		this.transferBindingSource.DataSource = typeof(PriraTor.ServiceModel.Transfer);
		((DevExpress.XtraGrid.Views.Base.ColumnView) (this.gridView1)).Columns.AddRange(
			new DevExpress.XtraGrid.Columns.GridColumn[]
			{
				this.colTicker, this.colDate, this.colDirection, this.colType, this.colPrice, this.colQuantity, this.colExpirationDate, this.colInAction
			});
		((DevExpress.XtraGrid.Views.Base.BaseView) (this.gridView1)).GridControl = this.gridControlIn;
		((DevExpress.XtraGrid.Views.Base.BaseView) (this.gridView1)).Name = "gridView1";
		this.colTicker.FieldName = "Ticker";
		this.colTicker.Name = "colTicker";
		this.colTicker.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colTicker, "colTicker");
		this.colDate.FieldName = "Date";
		this.colDate.Name = "colDate";
		this.colDate.OptionsColumn.AllowEdit = false;
		this.colDate.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colDate, "colDate");
		this.colDirection.FieldName = "Direction";
		this.colDirection.Name = "colDirection";
		this.colDirection.OptionsColumn.AllowEdit = false;
		this.colDirection.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colDirection, "colDirection");
		this.colType.ColumnEdit = this.repositoryItemAssetCategory1;
		this.colType.FieldName = "Type";
		this.colType.Name = "colType";
		this.colType.OptionsColumn.AllowEdit = false;
		this.colType.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colType, "colType");
		component.ApplyResources(this.repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
		((DevExpress.XtraEditors.Repository.RepositoryItem) (this.repositoryItemAssetCategory1)).Name = "repositoryItemAssetCategory1";
		this.repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
		this.colPrice.FieldName = "Price";
		this.colPrice.Name = "colPrice";
		this.colPrice.OptionsColumn.AllowEdit = false;
		this.colPrice.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colPrice, "colPrice");
		this.colQuantity.FieldName = "Quantity";
		this.colQuantity.Name = "colQuantity";
		this.colQuantity.OptionsColumn.AllowEdit = false;
		this.colQuantity.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colQuantity, "colQuantity");
		this.colExpirationDate.FieldName = "ExpirationDate";
		this.colExpirationDate.Name = "colExpirationDate";
		this.colExpirationDate.OptionsColumn.AllowEdit = false;
		this.colExpirationDate.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colExpirationDate, "colExpirationDate");
		component.ApplyResources(this.colInAction, "colInAction");
		this.colInAction.ColumnEdit = this.repositoryItemTradeDirection1;
		this.colInAction.FieldName = "InAction";
		this.colInAction.Name = "colInAction";
		component.ApplyResources(this.repositoryItemTradeDirection1, "repositoryItemTradeDirection1");
		((DevExpress.XtraEditors.Repository.RepositoryItem) (this.repositoryItemTradeDirection1)).Name = "repositoryItemTradeDirection1";
		((System.Windows.Forms.Control) (this.xtraTabPageOut)).Controls.Add((System.Windows.Forms.Control) (this.gridControlOut));
		((System.Windows.Forms.Control) (this.xtraTabPageOut)).Name = "xtraTabPageOut";
		component.ApplyResources(this.xtraTabPageOut, "xtraTabPageOut");
		this.gridControlOut.DataSource = this.transferBindingSource;
		component.ApplyResources(this.gridControlOut, "gridControlOut");
		this.gridControlOut.MainView = this.gridView2;
		((System.Windows.Forms.Control) (this.gridControlOut)).Name = "gridControlOut";
		((DevExpress.XtraEditors.Container.EditorContainer) (this.gridControlOut)).RepositoryItems.AddRange(
			new DevExpress.XtraEditors.Repository.RepositoryItem[]
			{
				this.repositoryItemTradeDirection2, this.repositoryItemAssetCategory2
			});
		this.gridControlOut.ViewCollection.AddRange(
			new DevExpress.XtraGrid.Views.Base.BaseView[]
			{
				this.gridView2
			});
		((DevExpress.XtraGrid.Views.Base.ColumnView) (this.gridView2)).Columns.AddRange(
			new DevExpress.XtraGrid.Columns.GridColumn[]
			{
				this.colTicker1, this.colDirection1, this.colQuantity1, this.colType1, this.colPrice1, this.colDate1, this.colExpirationDate1, this.colOutAction
			});
		((DevExpress.XtraGrid.Views.Base.BaseView) (this.gridView2)).GridControl = this.gridControlOut;
		((DevExpress.XtraGrid.Views.Base.BaseView) (this.gridView2)).Name = "gridView2";
		this.colTicker1.FieldName = "Ticker";
		this.colTicker1.Name = "colTicker1";
		this.colTicker1.OptionsColumn.AllowEdit = false;
		this.colTicker1.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colTicker1, "colTicker1");
		this.colDirection1.FieldName = "Direction";
		this.colDirection1.Name = "colDirection1";
		this.colDirection1.OptionsColumn.AllowEdit = false;
		this.colDirection1.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colDirection1, "colDirection1");
		this.colQuantity1.FieldName = "Quantity";
		this.colQuantity1.Name = "colQuantity1";
		this.colQuantity1.OptionsColumn.AllowEdit = false;
		this.colQuantity1.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colQuantity1, "colQuantity1");
		this.colType1.ColumnEdit = this.repositoryItemAssetCategory2;
		this.colType1.FieldName = "Type";
		this.colType1.Name = "colType1";
		this.colType1.OptionsColumn.AllowEdit = false;
		this.colType1.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colType1, "colType1");
		component.ApplyResources(this.repositoryItemAssetCategory2, "repositoryItemAssetCategory2");
		((DevExpress.XtraEditors.Repository.RepositoryItem) (this.repositoryItemAssetCategory2)).Name = "repositoryItemAssetCategory2";
		this.repositoryItemAssetCategory2.ShowIndexAssetCategory = false;
		this.colPrice1.FieldName = "Price";
		this.colPrice1.Name = "colPrice1";
		component.ApplyResources(this.colPrice1, "colPrice1");
		this.colDate1.FieldName = "Date";
		this.colDate1.Name = "colDate1";
		this.colDate1.OptionsColumn.AllowEdit = false;
		this.colDate1.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colDate1, "colDate1");
		this.colExpirationDate1.FieldName = "ExpirationDate";
		this.colExpirationDate1.Name = "colExpirationDate1";
		this.colExpirationDate1.OptionsColumn.AllowEdit = false;
		this.colExpirationDate1.OptionsColumn.ReadOnly = true;
		component.ApplyResources(this.colExpirationDate1, "colExpirationDate1");
		component.ApplyResources(this.colOutAction, "colOutAction");
		this.colOutAction.ColumnEdit = this.repositoryItemTradeDirection2;
		this.colOutAction.FieldName = "OutAction";
		this.colOutAction.Name = "colOutAction";
		component.ApplyResources(this.repositoryItemTradeDirection2, "repositoryItemTradeDirection2");
		((DevExpress.XtraEditors.Repository.RepositoryItem) (this.repositoryItemTradeDirection2)).Name = "repositoryItemTradeDirection2";
		component.ApplyResources(this, "$this");
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.Controls.Add((System.Windows.Forms.Control) (this.xtraTabControl1));
		base.Controls.Add((System.Windows.Forms.Control) (this.panel1));
		base.Controls.Add((System.Windows.Forms.Control) (this.panel5));
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = "TransfersForm";
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		((System.ComponentModel.ISupportInitialize) (this.panel5)).EndInit();
		((System.Windows.Forms.Control) (this.panel5)).ResumeLayout(false);
		((System.Windows.Forms.Control) (this.panel5)).PerformLayout();
		((System.ComponentModel.ISupportInitialize) (this.panel1)).EndInit();
		((System.Windows.Forms.Control) (this.panel1)).ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize) (this.xtraTabControl1)).EndInit();
		((System.Windows.Forms.Control) (this.xtraTabControl1)).ResumeLayout(false);
		((System.Windows.Forms.Control) (this.xtraTabPageIn)).ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize) (this.gridControlIn)).EndInit();
		((System.ComponentModel.ISupportInitialize) (this.transferBindingSource)).EndInit();
		((System.ComponentModel.ISupportInitialize) (this.gridView1)).EndInit();
		((System.ComponentModel.ISupportInitialize) (this.repositoryItemAssetCategory1)).EndInit();
		((System.ComponentModel.ISupportInitialize) (this.repositoryItemTradeDirection1)).EndInit();
		((System.Windows.Forms.Control) (this.xtraTabPageOut)).ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize) (this.gridControlOut)).EndInit();
		((System.ComponentModel.ISupportInitialize) (this.gridView2)).EndInit();
		((System.ComponentModel.ISupportInitialize) (this.repositoryItemAssetCategory2)).EndInit();
		((System.ComponentModel.ISupportInitialize) (this.repositoryItemTradeDirection2)).EndInit();
		base.ResumeLayout(false);
	}
}
