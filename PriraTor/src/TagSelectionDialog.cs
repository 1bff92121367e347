/*
 * Shows every tag from the tag service in a grid so the user can rename tags and tick the ones to
 * remove. The constructor wraps each loaded tag in a TagView and binds that list to the grid.
 * Renames go straight to the service through TagView. Delete ticks stay in memory until the caller
 * reads them with CollectMarkedTags. The delete button closes the dialog with OK and the cancel
 * button with Cancel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PriraTor.Framework.DbServices;

/// <summary>
///     Tool to maintain tags.
/// </summary>
public sealed class TagSelectionDialog : DevExpress.XtraEditors.XtraForm
{
    /// <summary>
    /// The grid edits these same objects, so CollectMarkedTags sees the ticks the user set.
    /// </summary>
    private readonly BindingList<TagView> _TagViews = new BindingList<TagView>();
    private readonly ITagDatabaseService _TagDatabaseService;

    private DevExpress.XtraEditors.PanelControl panel5;
    private DevExpress.XtraEditors.PanelControl panel1;
    private DevExpress.XtraEditors.SimpleButton buttonDelete;
    private DevExpress.XtraEditors.SimpleButton buttonCancel;
    private System.Windows.Forms.BindingSource bindingSource1;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private DevExpress.XtraGrid.GridControl gridControlTags;
    private DevExpress.XtraGrid.Views.Grid.GridView gridViewTags;
    private DevExpress.XtraGrid.Columns.GridColumn colTag;
    private DevExpress.XtraGrid.Columns.GridColumn colOccurence;
    private DevExpress.XtraGrid.Columns.GridColumn colDelete;
    private DevExpress.XtraEditors.LabelControl labelControl1;
    private IContainer components;

    // Methods

    public TagSelectionDialog(ITagDatabaseService tagDatabaseService)
    {
        // Assigned before the loop, which queries it; each TagView also keeps it for renames and
        // counts.
        this._TagDatabaseService = tagDatabaseService;
        this.InitializeComponent();
        foreach (PriraTor.Framework.ModelExtension.TagExt ext in this._TagDatabaseService.GetAll())
        {
            this._TagViews.Add(new TagView(ext, this._TagDatabaseService));
        }
        // Replaces the TagView type set at design time in InitializeComponent, so the grid shows
        // the loaded rows.
        this.bindingSource1.DataSource = this._TagViews;
    }

    /// <summary>
    /// Returns the names of ticked rows in list order, or an empty list if none is ticked.
    /// </summary>
    public List<string> CollectMarkedTags()
    {
        List<string> list = new List<string>();
        foreach (TagView view in this._TagViews)
        {
            if (view.Delete)
            {
                list.Add(view.Tag);
            }
        }
        return list;
    }

    private void _HandleHelp(object sender, HelpEventArgs e)
    {
        AppState.ShowHelpForForm(this, "Tools menu");
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager manager = new System.ComponentModel.ComponentResourceManager(typeof(TagSelectionDialog));
        this.panel5 = new DevExpress.XtraEditors.PanelControl();
        this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
        this.panel1 = new DevExpress.XtraEditors.PanelControl();
        this.buttonDelete = new DevExpress.XtraEditors.SimpleButton();
        this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
        this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
        this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.gridControlTags = new DevExpress.XtraGrid.GridControl();
        this.gridViewTags = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colTag = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colOccurence = new DevExpress.XtraGrid.Columns.GridColumn();
        this.colDelete = new DevExpress.XtraGrid.Columns.GridColumn();
        ((System.ComponentModel.ISupportInitialize)this.panel5).BeginInit();
        this.panel5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.panel1).BeginInit();
        this.panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)this.bindingSource1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)this.gridControlTags).BeginInit();
        ((System.ComponentModel.ISupportInitialize)this.gridViewTags).BeginInit();
        base.SuspendLayout();
        this.panel5.Appearance.BackColor = (Color)manager.GetObject("panel5.Appearance.BackColor");
        this.panel5.Appearance.Options.UseBackColor = true;
        this.panel5.Controls.Add(this.labelControl1);
        manager.ApplyResources(this.panel5, "panel5");
        this.panel5.Name = "panel5";
        manager.ApplyResources(this.labelControl1, "labelControl1");
        this.labelControl1.Name = "labelControl1";
        this.panel1.Controls.Add(this.buttonDelete);
        this.panel1.Controls.Add(this.buttonCancel);
        manager.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        manager.ApplyResources(this.buttonDelete, "buttonDelete");
        this.buttonDelete.DialogResult = DialogResult.OK;
        this.buttonDelete.Name = "buttonDelete";
        manager.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        this.bindingSource1.DataSource = typeof(TagView);
        this.dataGridViewTextBoxColumn1.DataPropertyName = "Tag";
        manager.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
        this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
        this.dataGridViewTextBoxColumn1.ReadOnly = true;
        this.dataGridViewTextBoxColumn2.DataPropertyName = "Occurence";
        manager.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
        this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
        this.dataGridViewTextBoxColumn2.ReadOnly = true;
        this.gridControlTags.DataSource = this.bindingSource1;
        manager.ApplyResources(this.gridControlTags, "gridControlTags");
        this.gridControlTags.MainView = this.gridViewTags;
        this.gridControlTags.Name = "gridControlTags";
        this.gridControlTags.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridViewTags });
        this.gridViewTags.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.gridViewTags.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { this.colTag, this.colOccurence, this.colDelete });
        this.gridViewTags.GridControl = this.gridControlTags;
        this.gridViewTags.Name = "gridViewTags";
        this.gridViewTags.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
        this.gridViewTags.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.gridViewTags.OptionsView.ShowGroupPanel = false;
        this.gridViewTags.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
        manager.ApplyResources(this.colTag, "colTag");
        this.colTag.FieldName = "Tag";
        this.colTag.Name = "colTag";
        manager.ApplyResources(this.colOccurence, "colOccurence");
        this.colOccurence.FieldName = "Occurence";
        this.colOccurence.Name = "colOccurence";
        this.colOccurence.OptionsColumn.AllowEdit = false;
        this.colOccurence.OptionsColumn.ReadOnly = true;
        manager.ApplyResources(this.colDelete, "colDelete");
        this.colDelete.FieldName = "Delete";
        this.colDelete.Name = "colDelete";
        manager.ApplyResources(this, "$this");
        base.AutoScaleMode = AutoScaleMode.Font;
        base.Controls.Add(this.gridControlTags);
        base.Controls.Add(this.panel1);
        base.Controls.Add(this.panel5);
        this.HelpButton = true;
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        base.Name = "MaintainTagsForm";
        base.ShowInTaskbar = false;
        base.HelpRequested += new HelpEventHandler(this._HandleHelp);
        ((System.ComponentModel.ISupportInitialize)this.panel5).EndInit();
        this.panel5.ResumeLayout(false);
        this.panel5.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)this.panel1).EndInit();
        this.panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)this.bindingSource1).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.gridControlTags).EndInit();
        ((System.ComponentModel.ISupportInitialize)this.gridViewTags).EndInit();
        base.ResumeLayout(false);
    }

    /// <summary>
    ///     Encapsulates a TagExt object for data binding.
    /// </summary>
    public class TagView
    {
        // Fields
        private readonly PriraTor.Framework.ModelExtension.TagExt _TagExt;
        private readonly ITagDatabaseService _TagDatabaseService;

        private int _Occurences;
        private bool _Delete;

        // Methods
        public TagView(PriraTor.Framework.ModelExtension.TagExt tag, ITagDatabaseService tagDatabaseService)
        {
            this._TagExt = tag;
            this._TagDatabaseService = tagDatabaseService;
        }

        // Properties
        public string Tag
        {
            get { return this._TagExt.Name; }
            set
            {
                // Each edit is stored at once, so a rename stays even if the dialog is then
                // cancelled.
                this._TagExt.Name = value;
                this._TagDatabaseService.Update(this._TagExt);
            }
        }

        public int Occurence
        {
            get
            {
                // Zero means "not loaded yet", so a tag that truly has no occurrences is queried
                // again on every read. For example, two reads of an unused tag make two calls.
                if (this._Occurences == 0)
                {
                    this._Occurences = this._TagDatabaseService.Occurences(this._TagExt);
                }
                return this._Occurences;
            }
        }

        /// <summary>
        /// Only an in-memory flag; setting it touches no database.
        /// </summary>
        public bool Delete
        {
            get { return this._Delete; }
            set { this._Delete = value; }
        }
    }
}
