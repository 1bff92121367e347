/*
 * Lists the saved layout names in a grid with a Delete checkbox per row, then removes the checked
 * layouts from the repository. The constructor asks ILayoutRepository.GetLayoutNames with
 * includeDefault set to false. It wraps each name in an unchecked LayoutView and binds that list
 * to the grid through layoutsBindingSource. The Delete button's click handler deletes the checked
 * names. Its DialogResult of OK then closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

/// <summary>
///     Form to select which saved layouts you want to delete
/// </summary>
public sealed class MaintainLayoutsForm : XtraForm
{
    /// <summary>
    /// One grid row: colName shows Name read-only, while colDelete binds the editable Delete flag
    /// by field name.
    /// </summary>
    public class LayoutView
    {
        public string Name { get; set; }
        public bool Delete { get; set; }
    }

    private readonly ILayoutRepository layoutRepository;

    /// <summary>
    /// Built once in the constructor, so rows reflect the repository's names at the time the form
    /// opened.
    /// </summary>
    private readonly BindingList<LayoutView> layouts;

    #region Private fields

    #region Windows Forms

    private IContainer components;

    private PanelControl panelHeader;
    private LabelControl labelMaintainLayouts;
    private PanelControl panelButtons;
    private SimpleButton buttonDelete;
    private SimpleButton buttonCancel;
    private DevExpress.XtraGrid.GridControl gridControlLayouts;
    private DevExpress.XtraGrid.Views.Grid.GridView gridViewLayouts;
    private BindingSource layoutsBindingSource;
    private GridColumn colName;
    private GridColumn colDelete;

    #endregion

    #endregion
    public MaintainLayoutsForm(ILayoutRepository layoutRepository)
    {
        // Must run first: layoutsBindingSource is created here, and its designer DataSource of
        // typeof(LayoutView) only supplies the column schema until the live list replaces it
        // below.
        InitializeComponent();
        this.layoutRepository = layoutRepository;
        layouts = new BindingList<LayoutView>(this.layoutRepository.GetLayoutNames(false)
            .Select((string name) => new LayoutView
            {
                Name = name,
                Delete = false
            })
            .ToList());
        layoutsBindingSource.DataSource = layouts;
    }

    private void buttonDelete_Click(object sender, EventArgs e)
    {
        // ToList snapshots the checked names before any DeleteLayout call; with nothing checked,
        // the repository is not called at all.
        foreach (var name in (from layout in layouts
                              where layout.Delete
                              select layout.Name).ToList())
            layoutRepository.DeleteLayout(name);
    }


    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.panelHeader = new DevExpress.XtraEditors.PanelControl();
        this.labelMaintainLayouts = new DevExpress.XtraEditors.LabelControl();
        this.panelButtons = new DevExpress.XtraEditors.PanelControl();
        this.buttonDelete = new DevExpress.XtraEditors.SimpleButton();
        this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
        this.gridControlLayouts = new DevExpress.XtraGrid.GridControl();
        this.layoutsBindingSource = new System.Windows.Forms.BindingSource();
        this.gridViewLayouts = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colDelete = new DevExpress.XtraGrid.Columns.GridColumn();
        ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).BeginInit();
        this.panelHeader.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).BeginInit();
        this.panelButtons.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.gridControlLayouts)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutsBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewLayouts)).BeginInit();
        base.SuspendLayout();
        // 
        // panelHeader
        // 
        this.panelHeader.Appearance.BackColor = System.Drawing.SystemColors.Window;
        this.panelHeader.Appearance.Options.UseBackColor = true;
        this.panelHeader.Controls.Add(this.labelMaintainLayouts);
        this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelHeader.Location = new System.Drawing.Point(0, 0);
        this.panelHeader.Name = "panel5";
        this.panelHeader.Size = new System.Drawing.Size(543, 39);
        this.panelHeader.TabIndex = 11;
        // 
        // labelMaintainLayouts
        // 
        this.labelMaintainLayouts.Location = new System.Drawing.Point(12, 12);
        this.labelMaintainLayouts.Name = "labelControl1";
        this.labelMaintainLayouts.Size = new System.Drawing.Size(78, 13);
        this.labelMaintainLayouts.TabIndex = 1;
        this.labelMaintainLayouts.Text = "Maintain layouts";
        // 
        // panelButtons
        // 
        this.panelButtons.Controls.Add(this.buttonDelete);
        this.panelButtons.Controls.Add(this.buttonCancel);
        this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panelButtons.Location = new System.Drawing.Point(0, 199);
        this.panelButtons.Name = "panel1";
        this.panelButtons.Size = new System.Drawing.Size(543, 30);
        this.panelButtons.TabIndex = 14;
        // 
        // buttonDelete
        // 
        this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
        this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonDelete.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.buttonDelete.Location = new System.Drawing.Point(384, 3);
        this.buttonDelete.Name = "buttonDelete";
        this.buttonDelete.Size = new System.Drawing.Size(75, 23);
        this.buttonDelete.TabIndex = 1;
        this.buttonDelete.Text = "Delete";
        this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
        // 
        // buttonCancel
        // 
        this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.buttonCancel.Location = new System.Drawing.Point(465, 3);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.buttonCancel.TabIndex = 0;
        this.buttonCancel.Text = "Cancel";
        // 
        // gridControlLayouts
        // 
        this.gridControlLayouts.DataSource = this.layoutsBindingSource;
        this.gridControlLayouts.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gridControlLayouts.Location = new System.Drawing.Point(0, 39);
        this.gridControlLayouts.MainView = this.gridViewLayouts;
        this.gridControlLayouts.Name = "gridControlLayouts";
        this.gridControlLayouts.Size = new System.Drawing.Size(543, 160);
        this.gridControlLayouts.TabIndex = 16;
        this.gridControlLayouts.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
        this.gridViewLayouts});
        // 
        // layoutsBindingSource
        // 
        this.layoutsBindingSource.DataSource = typeof(LayoutView);
        // 
        // gridViewLayouts
        // 
        this.gridViewLayouts.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.gridViewLayouts.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
        this.colName,
        this.colDelete});
        this.gridViewLayouts.GridControl = this.gridControlLayouts;
        this.gridViewLayouts.Name = "gridViewTags";
        this.gridViewLayouts.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
        this.gridViewLayouts.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.gridViewLayouts.OptionsView.ShowGroupPanel = false;
        this.gridViewLayouts.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
        // 
        // colName
        // 
        this.colName.Caption = "Name";
        this.colName.FieldName = "Name";
        this.colName.Name = "colName";
        this.colName.OptionsColumn.AllowEdit = false;
        this.colName.OptionsColumn.ReadOnly = true;
        this.colName.Visible = true;
        this.colName.VisibleIndex = 0;
        // 
        // colDelete
        // 
        this.colDelete.Caption = "Delete";
        this.colDelete.FieldName = "Delete";
        this.colDelete.Name = "colDelete";
        this.colDelete.Visible = true;
        this.colDelete.VisibleIndex = 1;
        // 
        // MaintainLayoutsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(543, 229);
        this.Controls.Add(this.gridControlLayouts);
        this.Controls.Add(this.panelButtons);
        this.Controls.Add(this.panelHeader);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "MaintainLayoutsForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Text = "Maintain Layouts";
        ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).EndInit();
        this.panelHeader.ResumeLayout(false);
        this.panelHeader.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panelButtons)).EndInit();
        this.panelButtons.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.gridControlLayouts)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutsBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.gridViewLayouts)).EndInit();
        base.ResumeLayout(false);

    }
}
