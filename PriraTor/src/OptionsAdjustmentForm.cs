/*
 * Wraps each long open position passed in as a grid row with its own Adjust flag and binds that
 * list to a grid in which only the Adjust column is editable. InitializeComponent builds the
 * panels, buttons and columns. The constructor then swaps the design-time type source for the live
 * list. OK and Cancel carry DialogResult values, so either one closes the dialog when it is shown
 * modally. After it closes, GetAdjustPositions reports which positions the user checked.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using PriraTor.Common;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.ObjectModel;
using PriraTor.Framework.ModelExtension;

public sealed class OptionsAdjustmentForm : XtraForm
{
	/// <summary>
	/// Every column except Adjust reads straight through to the wrapped Position. Only the checkbox
	/// state is stored here.
	/// </summary>
	public class AdjustmentPositionCandidate
	{
		public AdjustmentPositionCandidate(PositionExt position)
		{
			m_position = position;
		}
		public bool Adjust
		{
			get { return m_adjust; }
			set { m_adjust = value; }
		}
		public string Ticker
		{
			get { return m_position.Instrument.Ticker; }
		}
		public InstrumentType Type
		{
			get { return m_position.Instrument.Type; }
		}
		public OptionType OptType
		{
			get { return m_position.Instrument.OptType; }
		}
		public decimal Strike
		{
			get { return m_position.Instrument.Strike; }
		}
		public decimal Contracts
		{
			get { return m_position.Shares; }
		}
		public PositionExt Position
		{
			get { return m_position; }
		}
		private PositionExt m_position;
		private bool m_adjust;
	}

	private readonly List<AdjustmentPositionCandidate> candidates;

	private IContainer components;
	private PanelControl panel3;
	private Label label2;
	private PanelControl panel2;
	private SimpleButton buttonOk;
	private SimpleButton buttonCancel;
	private GridControl gridControl1;
	private GridView gridView1;
	private BindingSource bindingSource1;
	private GridColumn colTicker;
	private GridColumn colType;
	private RepositoryItemAssetCategory repositoryItemAssetCategory1;
	private GridColumn colOptType;
	private RepositoryItemOptionType repositoryItemOptionType1;
	private GridColumn colStrike;
	private GridColumn colContracts;
	private GridColumn colAdjust;

	public OptionsAdjustmentForm(PositionExt[] longOpenPositions)
	{
		// Creates one candidate per position, in input order, with every flag starting false. An
		// empty array gives an empty grid.
		candidates = (from i in longOpenPositions select new AdjustmentPositionCandidate(i)).ToList();
		InitializeComponent();
		// Must come after InitializeComponent, which sets this source to the candidate type as a
		// design-time schema.
		bindingSource1.DataSource = candidates;
	}

	public IEnumerable<PositionExt> GetAdjustPositions()
	{
		// Deferred query, so it reads the flags at the moment it is enumerated. For example, with
		// three rows and only the second one checked, it yields just that row's Position.
		return candidates.Where(a => a.Adjust).Select(i => i.Position);
	}

	private void buttonOk_Click(object sender, EventArgs e)
	{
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
		components = new Container();
		ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsAdjustmentForm));
		panel3 = new PanelControl();
		label2 = new Label();
		panel2 = new PanelControl();
		buttonOk = new SimpleButton();
		buttonCancel = new SimpleButton();
		gridControl1 = new GridControl();
		bindingSource1 = new BindingSource(components);
		gridView1 = new GridView();
		colTicker = new GridColumn();
		colType = new GridColumn();
		repositoryItemAssetCategory1 = new RepositoryItemAssetCategory();
		colOptType = new GridColumn();
		repositoryItemOptionType1 = new RepositoryItemOptionType();
		colStrike = new GridColumn();
		colContracts = new GridColumn();
		colAdjust = new GridColumn();
		((ISupportInitialize)panel3).BeginInit();
		panel3.SuspendLayout();
		((ISupportInitialize)panel2).BeginInit();
		panel2.SuspendLayout();
		((ISupportInitialize)gridControl1).BeginInit();
		((ISupportInitialize)bindingSource1).BeginInit();
		((ISupportInitialize)gridView1).BeginInit();
		((ISupportInitialize)repositoryItemAssetCategory1).BeginInit();
		((ISupportInitialize)repositoryItemOptionType1).BeginInit();
		SuspendLayout();
		// 
		// panel3
		// 
		panel3.Appearance.BackColor = (Color)resources.GetObject("panel3.Appearance.BackColor");
		panel3.Appearance.Options.UseBackColor = true;
		panel3.Controls.Add(label2);
		resources.ApplyResources(panel3, "panel3");
		panel3.Name = "panel3";
		// 
		// label2
		// 
		resources.ApplyResources(label2, "label2");
		label2.BackColor = Color.Transparent;
		label2.ForeColor = Color.Black;
		label2.Name = "label2";
		// 
		// panel2
		// 
		panel2.Appearance.BackColor = (Color)resources.GetObject("panel2.Appearance.BackColor");
		panel2.Appearance.Options.UseBackColor = true;
		panel2.Controls.Add(buttonOk);
		panel2.Controls.Add(buttonCancel);
		resources.ApplyResources(panel2, "panel2");
		panel2.Name = "panel2";
		// 
		// buttonOk
		// 
		resources.ApplyResources(buttonOk, "buttonOk");
		buttonOk.DialogResult = DialogResult.OK;
		buttonOk.Name = "buttonOk";
		buttonOk.Click += new EventHandler(buttonOk_Click);
		// 
		// buttonCancel
		// 
		resources.ApplyResources(buttonCancel, "buttonCancel");
		buttonCancel.DialogResult = DialogResult.Cancel;
		buttonCancel.Name = "buttonCancel";
		// 
		// gridControl1
		// 
		gridControl1.DataSource = bindingSource1;
		resources.ApplyResources(gridControl1, "gridControl1");
		gridControl1.MainView = gridView1;
		gridControl1.Name = "gridControl1";
		gridControl1.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemAssetCategory1, repositoryItemOptionType1 });
		gridControl1.ViewCollection.AddRange(new BaseView[] { gridView1 });
		// 
		// bindingSource1
		// 
		bindingSource1.DataSource = typeof(AdjustmentPositionCandidate);
		// 
		// gridView1
		// 
		gridView1.Columns.AddRange(new GridColumn[] { colTicker, colType, colOptType, colStrike, colContracts, colAdjust });
		gridView1.GridControl = gridControl1;
		gridView1.Name = "gridView1";
		// 
		// colTicker
		// 
		resources.ApplyResources(colTicker, "colTicker");
		colTicker.FieldName = "Ticker";
		colTicker.Name = "colTicker";
		colTicker.OptionsColumn.ReadOnly = true;
		// 
		// colType
		// 
		resources.ApplyResources(colType, "colType");
		colType.ColumnEdit = repositoryItemAssetCategory1;
		colType.FieldName = "Type";
		colType.Name = "colType";
		colType.OptionsColumn.ReadOnly = true;
		// 
		// repositoryItemAssetCategory1
		// 
		resources.ApplyResources(repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
		repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
		repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
		// 
		// colOptType
		// 
		resources.ApplyResources(colOptType, "colOptType");
		colOptType.ColumnEdit = repositoryItemOptionType1;
		colOptType.FieldName = "OptType";
		colOptType.Name = "colOptType";
		colOptType.OptionsColumn.ReadOnly = true;
		// 
		// repositoryItemOptionType1
		// 
		resources.ApplyResources(repositoryItemOptionType1, "repositoryItemOptionType1");
		repositoryItemOptionType1.Name = "repositoryItemOptionType1";
		// 
		// colStrike
		// 
		resources.ApplyResources(colStrike, "colStrike");
		colStrike.FieldName = "Strike";
		colStrike.Name = "colStrike";
		colStrike.OptionsColumn.ReadOnly = true;
		// 
		// colContracts
		// 
		resources.ApplyResources(colContracts, "colContracts");
		colContracts.FieldName = "Contracts";
		colContracts.Name = "colContracts";
		colContracts.OptionsColumn.ReadOnly = true;
		// 
		// colAdjust
		// 
		resources.ApplyResources(colAdjust, "colAdjust");
		colAdjust.FieldName = "Adjust";
		colAdjust.Name = "colAdjust";
		// 
		// OptionsAdjustmentForm
		// 
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(gridControl1);
		Controls.Add(panel2);
		Controls.Add(panel3);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "OptionsAdjustmentForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		((ISupportInitialize)panel3).EndInit();
		panel3.ResumeLayout(false);
		panel3.PerformLayout();
		((ISupportInitialize)panel2).EndInit();
		panel2.ResumeLayout(false);
		((ISupportInitialize)gridControl1).EndInit();
		((ISupportInitialize)bindingSource1).EndInit();
		((ISupportInitialize)gridView1).EndInit();
		((ISupportInitialize)repositoryItemAssetCategory1).EndInit();
		((ISupportInitialize)repositoryItemOptionType1).EndInit();
		ResumeLayout(false);
	}
}
