/*
 * Lets a settings dialog edit a HistoricalDataSettings object through two spin edits bound to its
 * Positions and BenchmarksAndWatchlist properties. The owner passes the object in through
 * ISettingsEntryBindable.Entry, which makes it the binding source's data source, so both editors
 * show and change that same instance.
 */
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraLayout;
using PriraTor.ServiceModel;

/// <summary>
/// Edits the settings object bound through historicalDataSettingsBindingSource.
/// </summary>
public sealed class HistoricalDataSettingsEditor : XtraUserControl, ISettingsEntryBindable
{
    private IContainer components;

    private LayoutControl layoutControl;

    private LayoutControlGroup layoutControlGroup;

    private SpinEdit spinEditPositions;

    private SpinEdit spinEditBenchmarks;

    private LayoutControlItem layoutItemBenchmarks;

    private LayoutControlItem layoutItemPositions;

    private EmptySpaceItem emptySpaceItem;

    private BindingSource historicalDataSettingsBindingSource;

    public HistoricalDataSettingsEditor()
    {
        InitializeComponent();
    }

    PriraTor.Common.Settings.ISettingsEntry ISettingsEntryBindable.Entry
    {
        get { return (PriraTor.Configuration.AppSettings.HistoricalDataSettings)historicalDataSettingsBindingSource.DataSource; }
        // The cast throws InvalidCastException for any entry that is not a HistoricalDataSettings,
        // so only that settings type can be bound here.
        set { historicalDataSettingsBindingSource.DataSource = (PriraTor.Configuration.AppSettings.HistoricalDataSettings)value; }
    }

    protected override void Dispose(bool disposing)
    {
        // components owns the binding source, so disposing it also releases the binding source.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Both spin edits accept whole numbers from 1 to 5. OnPropertyChanged writes every change to
    /// the bound settings straight away.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoricalDataSettingsEditor));
        this.layoutControl = new DevExpress.XtraLayout.LayoutControl();
        this.spinEditPositions = new DevExpress.XtraEditors.SpinEdit();
        this.historicalDataSettingsBindingSource = new System.Windows.Forms.BindingSource(this.components);
        this.spinEditBenchmarks = new DevExpress.XtraEditors.SpinEdit();
        this.layoutControlGroup = new DevExpress.XtraLayout.LayoutControlGroup();
        this.layoutItemBenchmarks = new DevExpress.XtraLayout.LayoutControlItem();
        this.layoutItemPositions = new DevExpress.XtraLayout.LayoutControlItem();
        this.emptySpaceItem = new DevExpress.XtraLayout.EmptySpaceItem();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).BeginInit();
        this.layoutControl.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.spinEditPositions.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.historicalDataSettingsBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinEditBenchmarks.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutItemBenchmarks)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutItemPositions)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem)).BeginInit();
        this.SuspendLayout();
        // 
        // layoutControl1
        // 
        this.layoutControl.Controls.Add(this.spinEditPositions);
        this.layoutControl.Controls.Add(this.spinEditBenchmarks);
        resources.ApplyResources(this.layoutControl, "layoutControl1");
        this.layoutControl.Name = "layoutControl1";
        this.layoutControl.Root = this.layoutControlGroup;
        // 
        // spinEdit2
        // 
        this.spinEditPositions.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.historicalDataSettingsBindingSource, "Positions", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.spinEditPositions, "spinEdit2");
        this.spinEditPositions.Name = "spinEdit2";
        this.spinEditPositions.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("spinEdit2.Properties.Buttons"))))});
        this.spinEditPositions.Properties.IsFloatValue = false;
        this.spinEditPositions.Properties.Mask.EditMask = resources.GetString("spinEdit2.Properties.Mask.EditMask");
        this.spinEditPositions.Properties.MaxValue = new decimal(new int[] {
        5,
        0,
        0,
        0});
        this.spinEditPositions.Properties.MinValue = new decimal(new int[] {
        1,
        0,
        0,
        0});
        this.spinEditPositions.StyleController = this.layoutControl;
        // 
        // historicalDataSettingsBindingSource
        // 
        this.historicalDataSettingsBindingSource.DataSource = typeof(PriraTor.Configuration.AppSettings.HistoricalDataSettings);
        // 
        // spinEdit1
        // 
        this.spinEditBenchmarks.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.historicalDataSettingsBindingSource, "BenchmarksAndWatchlist", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(this.spinEditBenchmarks, "spinEdit1");
        this.spinEditBenchmarks.Name = "spinEdit1";
        this.spinEditBenchmarks.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("spinEdit1.Properties.Buttons"))))});
        this.spinEditBenchmarks.Properties.IsFloatValue = false;
        this.spinEditBenchmarks.Properties.Mask.EditMask = resources.GetString("spinEdit1.Properties.Mask.EditMask");
        this.spinEditBenchmarks.Properties.MaxValue = new decimal(new int[] {
        5,
        0,
        0,
        0});
        this.spinEditBenchmarks.Properties.MinValue = new decimal(new int[] {
        1,
        0,
        0,
        0});
        this.spinEditBenchmarks.StyleController = this.layoutControl;
        // 
        // layoutControlGroup1
        // 
        this.layoutControlGroup.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        this.layoutControlGroup.GroupBordersVisible = false;
        this.layoutControlGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.layoutItemBenchmarks,
        this.layoutItemPositions,
        this.emptySpaceItem});
        this.layoutControlGroup.Location = new System.Drawing.Point(0, 0);
        this.layoutControlGroup.Name = "layoutControlGroup1";
        this.layoutControlGroup.Size = new System.Drawing.Size(395, 322);
        this.layoutControlGroup.TextVisible = false;
        // 
        // layoutControlItem1
        // 
        this.layoutItemBenchmarks.Control = this.spinEditBenchmarks;
        resources.ApplyResources(this.layoutItemBenchmarks, "layoutControlItem1");
        this.layoutItemBenchmarks.Location = new System.Drawing.Point(0, 0);
        this.layoutItemBenchmarks.Name = "layoutControlItem1";
        this.layoutItemBenchmarks.Size = new System.Drawing.Size(375, 24);
        this.layoutItemBenchmarks.TextSize = new System.Drawing.Size(235, 13);
        // 
        // layoutControlItem2
        // 
        this.layoutItemPositions.Control = this.spinEditPositions;
        this.layoutItemPositions.Location = new System.Drawing.Point(0, 24);
        this.layoutItemPositions.Name = "layoutControlItem2";
        this.layoutItemPositions.Size = new System.Drawing.Size(375, 24);
        resources.ApplyResources(this.layoutItemPositions, "layoutControlItem2");
        this.layoutItemPositions.TextSize = new System.Drawing.Size(235, 13);
        // 
        // emptySpaceItem1
        // 
        this.emptySpaceItem.AllowHotTrack = false;
        this.emptySpaceItem.Location = new System.Drawing.Point(0, 48);
        this.emptySpaceItem.Name = "emptySpaceItem1";
        this.emptySpaceItem.Size = new System.Drawing.Size(375, 254);
        this.emptySpaceItem.TextSize = new System.Drawing.Size(0, 0);
        // 
        // HistoricalDataSettingsXtraEditor
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.layoutControl);
        this.Name = "HistoricalDataSettingsXtraEditor";
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).EndInit();
        this.layoutControl.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.spinEditPositions.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.historicalDataSettingsBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.spinEditBenchmarks.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutItemBenchmarks)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutItemPositions)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem)).EndInit();
        this.ResumeLayout(false);

    }
}
