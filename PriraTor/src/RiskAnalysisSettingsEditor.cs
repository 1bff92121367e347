/// <summary>
/// A settings page with two spin editors bound through a BindingSource to the RiskFreeRate and
/// MinimumAcceptableReturn properties of a RiskAnalysisSettings object. The host hands that object
/// in through the ISettingsEntryBindable Entry property, and edits are written back on each
/// property change.
/// </summary>
sealed class RiskAnalysisSettingsEditor : DevExpress.XtraEditors.XtraUserControl, PriraTor.ServiceModel.ISettingsEntryBindable
{
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraLayout.LayoutControl layoutControl;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup;
    private DevExpress.XtraEditors.SpinEdit spinEditMinimumAcceptableReturn;
    private DevExpress.XtraEditors.SpinEdit spinEditRiskFreeRate;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemRiskFreeRate;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemMinimumAcceptableReturn;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
    private System.Windows.Forms.BindingSource bindingSource;
    private DevExpress.XtraEditors.LabelControl labelControl;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItemLabel;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;

    public RiskAnalysisSettingsEditor()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Both accessors cast, so an entry of another settings type throws. Until one is assigned, the
    /// data source is the designer-set Type object, so the getter's cast fails then too.
    /// </summary>
    PriraTor.Common.Settings.ISettingsEntry PriraTor.ServiceModel.ISettingsEntryBindable.Entry
    {
        get { return (PriraTor.Configuration.AppSettings.RiskAnalysisSettings)bindingSource.DataSource; }
        set { bindingSource.DataSource = (PriraTor.Configuration.AppSettings.RiskAnalysisSettings)value; }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Both spin editors step by 0.1 (integer 1 with decimal scale 1) and cap at 100; captions and
    /// sizes come from resources.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RiskAnalysisSettingsEditor));
        layoutControl = new DevExpress.XtraLayout.LayoutControl();
        layoutControlGroup = new DevExpress.XtraLayout.LayoutControlGroup();
        spinEditRiskFreeRate = new DevExpress.XtraEditors.SpinEdit();
        layoutControlItemRiskFreeRate = new DevExpress.XtraLayout.LayoutControlItem();
        spinEditMinimumAcceptableReturn = new DevExpress.XtraEditors.SpinEdit();
        layoutControlItemMinimumAcceptableReturn = new DevExpress.XtraLayout.LayoutControlItem();
        emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
        labelControl = new DevExpress.XtraEditors.LabelControl();
        layoutControlItemLabel = new DevExpress.XtraLayout.LayoutControlItem();
        emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
        bindingSource = new System.Windows.Forms.BindingSource(components);
        ((System.ComponentModel.ISupportInitialize)layoutControl).BeginInit();
        layoutControl.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)layoutControlGroup).BeginInit();
        ((System.ComponentModel.ISupportInitialize)spinEditRiskFreeRate.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItemRiskFreeRate).BeginInit();
        ((System.ComponentModel.ISupportInitialize)spinEditMinimumAcceptableReturn.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItemMinimumAcceptableReturn).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItemLabel).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).BeginInit();
        ((System.ComponentModel.ISupportInitialize)bindingSource).BeginInit();
        SuspendLayout();
        // 
        // layoutControl1
        // 
        layoutControl.Controls.Add(labelControl);
        layoutControl.Controls.Add(spinEditMinimumAcceptableReturn);
        layoutControl.Controls.Add(spinEditRiskFreeRate);
        resources.ApplyResources(layoutControl, "layoutControl1");
        layoutControl.Name = "layoutControl1";
        layoutControl.Root = layoutControlGroup;
        // 
        // layoutControlGroup1
        // 
        layoutControlGroup.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        layoutControlGroup.GroupBordersVisible = false;
        layoutControlGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            layoutControlItemRiskFreeRate,
            emptySpaceItem1,
            layoutControlItemMinimumAcceptableReturn,
            layoutControlItemLabel,
            emptySpaceItem2});
        layoutControlGroup.Location = new System.Drawing.Point(0, 0);
        layoutControlGroup.Name = "layoutControlGroup1";
        layoutControlGroup.Size = new System.Drawing.Size(361, 313);
        layoutControlGroup.TextVisible = false;
        // 
        // spinEditRiskFreeRate
        // 
        spinEditRiskFreeRate.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", bindingSource, "RiskFreeRate", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(spinEditRiskFreeRate, "spinEditRiskFreeRate");
        spinEditRiskFreeRate.Name = "spinEditRiskFreeRate";
        spinEditRiskFreeRate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("spinEdit1.Properties.Buttons"))});
        spinEditRiskFreeRate.Properties.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
        spinEditRiskFreeRate.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
        spinEditRiskFreeRate.StyleController = layoutControl;
        // 
        // layoutControlItemRiskFreeRate
        // 
        layoutControlItemRiskFreeRate.Control = spinEditRiskFreeRate;
        layoutControlItemRiskFreeRate.Location = new System.Drawing.Point(0, 29);
        layoutControlItemRiskFreeRate.Name = "layoutControlItemRiskFreeRate";
        layoutControlItemRiskFreeRate.Size = new System.Drawing.Size(341, 24);
        resources.ApplyResources(layoutControlItemRiskFreeRate, "layoutControlItemRiskFreeRate");
        layoutControlItemRiskFreeRate.TextSize = new System.Drawing.Size(146, 13);
        // 
        // spinEditMinimumAcceptableReturn
        // 
        spinEditMinimumAcceptableReturn.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", bindingSource, "MinimumAcceptableReturn", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
        resources.ApplyResources(spinEditMinimumAcceptableReturn, "spinEditMinimumAcceptableReturn");
        spinEditMinimumAcceptableReturn.Name = "spinEditMinimumAcceptableReturn";
        spinEditMinimumAcceptableReturn.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("spinEdit2.Properties.Buttons"))});
        spinEditMinimumAcceptableReturn.Properties.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
        spinEditMinimumAcceptableReturn.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
        spinEditMinimumAcceptableReturn.StyleController = layoutControl;
        // 
        // layoutControlItem2
        // 
        layoutControlItemMinimumAcceptableReturn.Control = spinEditMinimumAcceptableReturn;
        layoutControlItemMinimumAcceptableReturn.Location = new System.Drawing.Point(0, 53);
        layoutControlItemMinimumAcceptableReturn.Name = "layoutControlItem2";
        layoutControlItemMinimumAcceptableReturn.Size = new System.Drawing.Size(341, 24);
        resources.ApplyResources(layoutControlItemMinimumAcceptableReturn, "layoutControlItem2");
        layoutControlItemMinimumAcceptableReturn.TextSize = new System.Drawing.Size(146, 13);
        // 
        // emptySpaceItem1
        // 
        emptySpaceItem1.AllowHotTrack = false;
        emptySpaceItem1.Location = new System.Drawing.Point(0, 77);
        emptySpaceItem1.Name = "emptySpaceItem1";
        emptySpaceItem1.Size = new System.Drawing.Size(341, 216);
        emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
        // 
        // labelControl1
        // 
        resources.ApplyResources(labelControl, "labelControl1");
        labelControl.Name = "labelControl1";
        labelControl.StyleController = layoutControl;
        // 
        // layoutControlItem1
        // 
        layoutControlItemLabel.Control = labelControl;
        layoutControlItemLabel.Location = new System.Drawing.Point(0, 0);
        layoutControlItemLabel.Name = "layoutControlItem1";
        layoutControlItemLabel.Size = new System.Drawing.Size(341, 17);
        layoutControlItemLabel.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItemLabel.TextVisible = false;
        // 
        // emptySpaceItem2
        // 
        emptySpaceItem2.AllowHotTrack = false;
        emptySpaceItem2.Location = new System.Drawing.Point(0, 17);
        emptySpaceItem2.Name = "emptySpaceItem2";
        emptySpaceItem2.Size = new System.Drawing.Size(341, 12);
        emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
        // 
        // bindingSource
        // 
        bindingSource.DataSource = typeof(PriraTor.Configuration.AppSettings.RiskAnalysisSettings);
        // 
        // RiskAnalysisSettingsEditor
        // 
        Controls.Add(layoutControl);
        Name = "RiskAnalysisSettingsEditor";
        resources.ApplyResources(this, "$this");
        ((System.ComponentModel.ISupportInitialize)layoutControl).EndInit();
        layoutControl.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)layoutControlGroup).EndInit();
        ((System.ComponentModel.ISupportInitialize)spinEditRiskFreeRate.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItemRiskFreeRate).EndInit();
        ((System.ComponentModel.ISupportInitialize)spinEditMinimumAcceptableReturn.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItemMinimumAcceptableReturn).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItemLabel).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).EndInit();
        ((System.ComponentModel.ISupportInitialize)bindingSource).EndInit();
        ResumeLayout(false);
    }
}
