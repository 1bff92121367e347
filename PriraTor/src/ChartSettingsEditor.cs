/*
 * Edits a ChartCommonSettings object with twelve check boxes, each bound through the BindingSource
 * to one of its properties and written back on every change. The host hands the object in through
 * ISettingsEntryBindable.Entry, which swaps the BindingSource data source. The Reset button
 * restores the object's defaults and refreshes the bindings so the boxes show the new values.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using PriraTor.Common.Settings;
using PriraTor.Configuration.AppSettings;
using PriraTor.ServiceModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class ChartSettingsEditor : DevExpress.XtraEditors.XtraUserControl, ISettingsEntryBindable
{
    private IContainer components;
    private LayoutControl layoutControl1;
    private LayoutControlGroup layoutControlGroup1;
    private CheckEdit checkEdit1;
    private CheckEdit checkEditRotated;
    private CheckEdit checkEditInterlacedY;
    private CheckEdit checkEditInterlacedX;
    private CheckEdit checkEditTitleY;
    private CheckEdit checkEditTitleX;
    private CheckEdit checkEditCrosshairY;
    private CheckEdit checkEditCrosshairX;
    private CheckEdit checkEditLabel;
    private CheckEdit checkEditMarkers;
    private CheckEdit checkEditLegend;
    private CheckEdit checkEditMainTitle;
    private LayoutControlGroup layoutControlGroup2;
    private LayoutControlItem layoutControlItem4;
    private LayoutControlItem layoutControlItem3;
    private LayoutControlItem layoutControlItem1;
    private LayoutControlItem layoutControlItem2;
    private LayoutControlGroup layoutControlGroup3;
    private LayoutControlItem layoutControlItem12;
    private LayoutControlItem layoutControlItem11;
    private LayoutControlItem layoutControlItem9;
    private LayoutControlItem layoutControlItem7;
    private LayoutControlItem layoutControlItem5;
    private LayoutControlItem layoutControlItem6;
    private LayoutControlItem layoutControlItem8;
    private LayoutControlItem layoutControlItem10;
    /// <summary>
    /// The only link between the check boxes and the edited settings object.
    /// </summary>
    private BindingSource bsReportSetting;
    private PanelControl panelControl1;
    private SimpleButton simpleButton1;

    public ChartSettingsEditor()
    {
        InitializeComponent();
    }

    ISettingsEntry ISettingsEntryBindable.Entry
    {
        // Entry must be set before it is read: until then DataSource holds the Type set in
        // InitializeComponent, and this cast throws.
        get { return (ChartCommonSettings)bsReportSetting.DataSource; }
        // A non-null entry of any other ISettingsEntry type throws InvalidCastException here.
        set { bsReportSetting.DataSource = (ChartCommonSettings)value; }
    }

    private void simpleButton1_Click(object sender, EventArgs e)
    {
        ((ChartCommonSettings)bsReportSetting.DataSource).SetDefault();
        // The check boxes re-read their values after SetDefault; false signals that the property
        // list itself is unchanged.
        bsReportSetting.ResetBindings(false);
    }

    protected override void Dispose(bool disposing)
    {
        // components owns the BindingSource, so disposing it releases the binding.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.layoutControl1 = new LayoutControl();
        this.checkEdit1 = new CheckEdit();
        this.checkEditRotated = new CheckEdit();
        this.checkEditInterlacedY = new CheckEdit();
        this.checkEditInterlacedX = new CheckEdit();
        this.checkEditTitleY = new CheckEdit();
        this.checkEditTitleX = new CheckEdit();
        this.checkEditCrosshairY = new CheckEdit();
        this.checkEditCrosshairX = new CheckEdit();
        this.checkEditLabel = new CheckEdit();
        this.checkEditMarkers = new CheckEdit();
        this.checkEditLegend = new CheckEdit();
        this.checkEditMainTitle = new CheckEdit();
        this.layoutControlGroup1 = new LayoutControlGroup();
        this.layoutControlGroup2 = new LayoutControlGroup();
        this.layoutControlItem4 = new LayoutControlItem();
        this.layoutControlItem3 = new LayoutControlItem();
        this.layoutControlItem1 = new LayoutControlItem();
        this.layoutControlItem2 = new LayoutControlItem();
        this.layoutControlGroup3 = new LayoutControlGroup();
        this.layoutControlItem12 = new LayoutControlItem();
        this.layoutControlItem11 = new LayoutControlItem();
        this.layoutControlItem9 = new LayoutControlItem();
        this.layoutControlItem7 = new LayoutControlItem();
        this.layoutControlItem5 = new LayoutControlItem();
        this.layoutControlItem6 = new LayoutControlItem();
        this.layoutControlItem8 = new LayoutControlItem();
        this.layoutControlItem10 = new LayoutControlItem();
        this.bsReportSetting = new BindingSource(this.components);
        this.panelControl1 = new PanelControl();
        this.simpleButton1 = new SimpleButton();
        ((ISupportInitialize)this.layoutControl1).BeginInit();
        this.layoutControl1.SuspendLayout();
        ((ISupportInitialize)this.checkEdit1.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditRotated.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditInterlacedY.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditInterlacedX.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditTitleY.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditTitleX.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditCrosshairY.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditCrosshairX.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditLabel.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditMarkers.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditLegend.Properties).BeginInit();
        ((ISupportInitialize)this.checkEditMainTitle.Properties).BeginInit();
        ((ISupportInitialize)this.layoutControlGroup1).BeginInit();
        ((ISupportInitialize)this.layoutControlGroup2).BeginInit();
        ((ISupportInitialize)this.layoutControlItem4).BeginInit();
        ((ISupportInitialize)this.layoutControlItem3).BeginInit();
        ((ISupportInitialize)this.layoutControlItem1).BeginInit();
        ((ISupportInitialize)this.layoutControlItem2).BeginInit();
        ((ISupportInitialize)this.layoutControlGroup3).BeginInit();
        ((ISupportInitialize)this.layoutControlItem12).BeginInit();
        ((ISupportInitialize)this.layoutControlItem11).BeginInit();
        ((ISupportInitialize)this.layoutControlItem9).BeginInit();
        ((ISupportInitialize)this.layoutControlItem7).BeginInit();
        ((ISupportInitialize)this.layoutControlItem5).BeginInit();
        ((ISupportInitialize)this.layoutControlItem6).BeginInit();
        ((ISupportInitialize)this.layoutControlItem8).BeginInit();
        ((ISupportInitialize)this.layoutControlItem10).BeginInit();
        ((ISupportInitialize)this.bsReportSetting).BeginInit();
        ((ISupportInitialize)this.panelControl1).BeginInit();
        this.panelControl1.SuspendLayout();
        this.SuspendLayout();
        // 
        // layoutControl1
        // 
        this.layoutControl1.Controls.Add(this.checkEdit1);
        this.layoutControl1.Controls.Add(this.checkEditRotated);
        this.layoutControl1.Controls.Add(this.checkEditInterlacedY);
        this.layoutControl1.Controls.Add(this.checkEditInterlacedX);
        this.layoutControl1.Controls.Add(this.checkEditTitleY);
        this.layoutControl1.Controls.Add(this.checkEditTitleX);
        this.layoutControl1.Controls.Add(this.checkEditCrosshairY);
        this.layoutControl1.Controls.Add(this.checkEditCrosshairX);
        this.layoutControl1.Controls.Add(this.checkEditLabel);
        this.layoutControl1.Controls.Add(this.checkEditMarkers);
        this.layoutControl1.Controls.Add(this.checkEditLegend);
        this.layoutControl1.Controls.Add(this.checkEditMainTitle);
        this.layoutControl1.Dock = DockStyle.Fill;
        this.layoutControl1.Location = new Point(0, 0);
        this.layoutControl1.Name = "layoutControl1";
        this.layoutControl1.Root = this.layoutControlGroup1;
        this.layoutControl1.Size = new Size(439, 309);
        this.layoutControl1.TabIndex = 0;
        this.layoutControl1.Text = "layoutControl1";
        // 
        // checkEdit1
        // 
        this.checkEdit1.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "AxisLabelY", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEdit1.Location = new Point(221, 174);
        this.checkEdit1.Name = "checkEdit1";
        this.checkEdit1.Properties.Caption = "Axis Label Y";
        this.checkEdit1.Size = new Size(207, 19);
        this.checkEdit1.StyleController = this.layoutControl1;
        this.checkEdit1.TabIndex = 15;
        // 
        // checkEditRotated
        // 
        this.checkEditRotated.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "Rotated", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditRotated.Location = new Point(11, 174);
        this.checkEditRotated.Name = "checkEditRotated";
        this.checkEditRotated.Properties.Caption = "Rotated";
        this.checkEditRotated.Size = new Size(206, 19);
        this.checkEditRotated.StyleController = this.layoutControl1;
        this.checkEditRotated.TabIndex = 14;
        // 
        // checkEditInterlacedY
        // 
        this.checkEditInterlacedY.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "InterlacedY", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditInterlacedY.Location = new Point(221, 151);
        this.checkEditInterlacedY.Name = "checkEditInterlacedY";
        this.checkEditInterlacedY.Properties.Caption = "Interlaced Y";
        this.checkEditInterlacedY.Size = new Size(207, 19);
        this.checkEditInterlacedY.StyleController = this.layoutControl1;
        this.checkEditInterlacedY.TabIndex = 13;
        // 
        // checkEditInterlacedX
        // 
        this.checkEditInterlacedX.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "InterlacedX", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditInterlacedX.Location = new Point(11, 151);
        this.checkEditInterlacedX.Name = "checkEditInterlacedX";
        this.checkEditInterlacedX.Properties.Caption = "Interlaced X";
        this.checkEditInterlacedX.Size = new Size(206, 19);
        this.checkEditInterlacedX.StyleController = this.layoutControl1;
        this.checkEditInterlacedX.TabIndex = 12;
        // 
        // checkEditTitleY
        // 
        this.checkEditTitleY.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "TitleY", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditTitleY.Location = new Point(221, 128);
        this.checkEditTitleY.Name = "checkEditTitleY";
        this.checkEditTitleY.Properties.Caption = "Title Y";
        this.checkEditTitleY.Size = new Size(207, 19);
        this.checkEditTitleY.StyleController = this.layoutControl1;
        this.checkEditTitleY.TabIndex = 11;
        // 
        // checkEditTitleX
        // 
        this.checkEditTitleX.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "TitleX", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditTitleX.Location = new Point(11, 128);
        this.checkEditTitleX.Name = "checkEditTitleX";
        this.checkEditTitleX.Properties.Caption = "Title X";
        this.checkEditTitleX.Size = new Size(206, 19);
        this.checkEditTitleX.StyleController = this.layoutControl1;
        this.checkEditTitleX.TabIndex = 10;
        // 
        // checkEditCrosshairY
        // 
        this.checkEditCrosshairY.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "CrosshairY", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditCrosshairY.Location = new Point(221, 105);
        this.checkEditCrosshairY.Name = "checkEditCrosshairY";
        this.checkEditCrosshairY.Properties.Caption = "Crosshair Y";
        this.checkEditCrosshairY.Size = new Size(207, 19);
        this.checkEditCrosshairY.StyleController = this.layoutControl1;
        this.checkEditCrosshairY.TabIndex = 9;
        // 
        // checkEditCrosshairX
        // 
        this.checkEditCrosshairX.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "CrosshairX", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditCrosshairX.Location = new Point(11, 105);
        this.checkEditCrosshairX.Name = "checkEditCrosshairX";
        this.checkEditCrosshairX.Properties.Caption = "Crosshair X";
        this.checkEditCrosshairX.Size = new Size(206, 19);
        this.checkEditCrosshairX.StyleController = this.layoutControl1;
        this.checkEditCrosshairX.TabIndex = 8;
        // 
        // checkEditLabel
        // 
        this.checkEditLabel.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "Labels", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditLabel.Location = new Point(221, 52);
        this.checkEditLabel.Name = "checkEditLabel";
        this.checkEditLabel.Properties.Caption = "Label";
        this.checkEditLabel.Size = new Size(207, 19);
        this.checkEditLabel.StyleController = this.layoutControl1;
        this.checkEditLabel.TabIndex = 7;
        // 
        // checkEditMarkers
        // 
        this.checkEditMarkers.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "Markers", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditMarkers.Location = new Point(11, 52);
        this.checkEditMarkers.Name = "checkEditMarkers";
        this.checkEditMarkers.Properties.Caption = "Markers";
        this.checkEditMarkers.Size = new Size(206, 19);
        this.checkEditMarkers.StyleController = this.layoutControl1;
        this.checkEditMarkers.TabIndex = 6;
        // 
        // checkEditLegend
        // 
        this.checkEditLegend.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "Legend", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditLegend.Location = new Point(221, 29);
        this.checkEditLegend.Name = "checkEditLegend";
        this.checkEditLegend.Properties.Caption = "Legend";
        this.checkEditLegend.Size = new Size(207, 19);
        this.checkEditLegend.StyleController = this.layoutControl1;
        this.checkEditLegend.TabIndex = 5;
        // 
        // checkEditMainTitle
        // 
        this.checkEditMainTitle.DataBindings.Add(new Binding("EditValue", this.bsReportSetting, "MainTitle", true, DataSourceUpdateMode.OnPropertyChanged));
        this.checkEditMainTitle.Location = new Point(11, 29);
        this.checkEditMainTitle.Name = "checkEditMainTitle";
        this.checkEditMainTitle.Properties.Caption = "Main Title";
        this.checkEditMainTitle.Size = new Size(206, 19);
        this.checkEditMainTitle.StyleController = this.layoutControl1;
        this.checkEditMainTitle.TabIndex = 4;
        // 
        // layoutControlGroup1
        // 
        this.layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
        this.layoutControlGroup1.GroupBordersVisible = false;
        this.layoutControlGroup1.Items.AddRange(new BaseLayoutItem[] {
            this.layoutControlGroup2,
            this.layoutControlGroup3});
        this.layoutControlGroup1.Location = new Point(0, 0);
        this.layoutControlGroup1.Name = "layoutControlGroup1";
        this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 3, 3);
        this.layoutControlGroup1.Size = new Size(439, 309);
        this.layoutControlGroup1.TextVisible = false;
        // 
        // layoutControlGroup2
        // 
        this.layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] {
            this.layoutControlItem4,
            this.layoutControlItem3,
            this.layoutControlItem1,
            this.layoutControlItem2});
        this.layoutControlGroup2.Location = new Point(0, 0);
        this.layoutControlGroup2.Name = "layoutControlGroup2";
        this.layoutControlGroup2.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 3, 3);
        this.layoutControlGroup2.Size = new Size(433, 76);
        this.layoutControlGroup2.Text = "Appearance";
        // 
        // layoutControlItem4
        // 
        this.layoutControlItem4.Control = this.checkEditLabel;
        this.layoutControlItem4.Location = new Point(210, 23);
        this.layoutControlItem4.Name = "layoutControlItem4";
        this.layoutControlItem4.Size = new Size(211, 23);
        this.layoutControlItem4.TextSize = new Size(0, 0);
        this.layoutControlItem4.TextVisible = false;
        // 
        // layoutControlItem3
        // 
        this.layoutControlItem3.Control = this.checkEditMarkers;
        this.layoutControlItem3.Location = new Point(0, 23);
        this.layoutControlItem3.Name = "layoutControlItem3";
        this.layoutControlItem3.Size = new Size(210, 23);
        this.layoutControlItem3.TextSize = new Size(0, 0);
        this.layoutControlItem3.TextVisible = false;
        // 
        // layoutControlItem1
        // 
        this.layoutControlItem1.Control = this.checkEditMainTitle;
        this.layoutControlItem1.Location = new Point(0, 0);
        this.layoutControlItem1.Name = "layoutControlItem1";
        this.layoutControlItem1.Size = new Size(210, 23);
        this.layoutControlItem1.TextSize = new Size(0, 0);
        this.layoutControlItem1.TextVisible = false;
        // 
        // layoutControlItem2
        // 
        this.layoutControlItem2.Control = this.checkEditLegend;
        this.layoutControlItem2.Location = new Point(210, 0);
        this.layoutControlItem2.Name = "layoutControlItem2";
        this.layoutControlItem2.Size = new Size(211, 23);
        this.layoutControlItem2.TextSize = new Size(0, 0);
        this.layoutControlItem2.TextVisible = false;
        // 
        // layoutControlGroup3
        // 
        this.layoutControlGroup3.Items.AddRange(new BaseLayoutItem[] {
            this.layoutControlItem12,
            this.layoutControlItem11,
            this.layoutControlItem9,
            this.layoutControlItem7,
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.layoutControlItem8,
            this.layoutControlItem10});
        this.layoutControlGroup3.Location = new Point(0, 76);
        this.layoutControlGroup3.Name = "layoutControlGroup3";
        this.layoutControlGroup3.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 3, 3);
        this.layoutControlGroup3.Size = new Size(433, 227);
        this.layoutControlGroup3.Text = "Axis Settings";
        // 
        // layoutControlItem12
        // 
        this.layoutControlItem12.Control = this.checkEdit1;
        this.layoutControlItem12.Location = new Point(210, 69);
        this.layoutControlItem12.Name = "layoutControlItem12";
        this.layoutControlItem12.Size = new Size(211, 128);
        this.layoutControlItem12.TextSize = new Size(0, 0);
        this.layoutControlItem12.TextVisible = false;
        // 
        // layoutControlItem11
        // 
        this.layoutControlItem11.Control = this.checkEditRotated;
        this.layoutControlItem11.Location = new Point(0, 69);
        this.layoutControlItem11.Name = "layoutControlItem11";
        this.layoutControlItem11.Size = new Size(210, 128);
        this.layoutControlItem11.TextSize = new Size(0, 0);
        this.layoutControlItem11.TextVisible = false;
        // 
        // layoutControlItem9
        // 
        this.layoutControlItem9.Control = this.checkEditInterlacedX;
        this.layoutControlItem9.Location = new Point(0, 46);
        this.layoutControlItem9.Name = "layoutControlItem9";
        this.layoutControlItem9.Size = new Size(210, 23);
        this.layoutControlItem9.TextSize = new Size(0, 0);
        this.layoutControlItem9.TextVisible = false;
        // 
        // layoutControlItem7
        // 
        this.layoutControlItem7.Control = this.checkEditTitleX;
        this.layoutControlItem7.Location = new Point(0, 23);
        this.layoutControlItem7.Name = "layoutControlItem7";
        this.layoutControlItem7.Size = new Size(210, 23);
        this.layoutControlItem7.Text = "Title X";
        this.layoutControlItem7.TextSize = new Size(0, 0);
        this.layoutControlItem7.TextVisible = false;
        // 
        // layoutControlItem5
        // 
        this.layoutControlItem5.Control = this.checkEditCrosshairX;
        this.layoutControlItem5.Location = new Point(0, 0);
        this.layoutControlItem5.Name = "layoutControlItem5";
        this.layoutControlItem5.Size = new Size(210, 23);
        this.layoutControlItem5.TextSize = new Size(0, 0);
        this.layoutControlItem5.TextVisible = false;
        // 
        // layoutControlItem6
        // 
        this.layoutControlItem6.Control = this.checkEditCrosshairY;
        this.layoutControlItem6.Location = new Point(210, 0);
        this.layoutControlItem6.Name = "layoutControlItem6";
        this.layoutControlItem6.Size = new Size(211, 23);
        this.layoutControlItem6.Text = "Crosshair Y";
        this.layoutControlItem6.TextSize = new Size(0, 0);
        this.layoutControlItem6.TextVisible = false;
        // 
        // layoutControlItem8
        // 
        this.layoutControlItem8.Control = this.checkEditTitleY;
        this.layoutControlItem8.Location = new Point(210, 23);
        this.layoutControlItem8.Name = "layoutControlItem8";
        this.layoutControlItem8.Size = new Size(211, 23);
        this.layoutControlItem8.TextSize = new Size(0, 0);
        this.layoutControlItem8.TextVisible = false;
        // 
        // layoutControlItem10
        // 
        this.layoutControlItem10.Control = this.checkEditInterlacedY;
        this.layoutControlItem10.Location = new Point(210, 46);
        this.layoutControlItem10.Name = "layoutControlItem10";
        this.layoutControlItem10.Size = new Size(211, 23);
        this.layoutControlItem10.TextSize = new Size(0, 0);
        this.layoutControlItem10.TextVisible = false;
        // 
        // bsReportSetting
        // 
        this.bsReportSetting.DataSource = typeof(ChartCommonSettings);
        // 
        // panelControl1
        // 
        this.panelControl1.Controls.Add(this.simpleButton1);
        this.panelControl1.Dock = DockStyle.Bottom;
        this.panelControl1.Location = new Point(0, 309);
        this.panelControl1.Name = "panelControl1";
        this.panelControl1.Size = new Size(439, 41);
        this.panelControl1.TabIndex = 17;
        // 
        // simpleButton1
        // 
        this.simpleButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.simpleButton1.Location = new Point(328, 13);
        this.simpleButton1.Name = "simpleButton1";
        this.simpleButton1.Size = new Size(106, 23);
        this.simpleButton1.TabIndex = 0;
        this.simpleButton1.Text = "Reset...";
        this.simpleButton1.Click += new EventHandler(this.simpleButton1_Click);
        // 
        // ChartSettingsEditor
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.layoutControl1);
        this.Controls.Add(this.panelControl1);
        this.Name = "ReportSettingsEditor";
        this.Size = new Size(439, 350);
        ((ISupportInitialize)this.layoutControl1).EndInit();
        this.layoutControl1.ResumeLayout(false);
        ((ISupportInitialize)this.checkEdit1.Properties).EndInit();
        ((ISupportInitialize)this.checkEditRotated.Properties).EndInit();
        ((ISupportInitialize)this.checkEditInterlacedY.Properties).EndInit();
        ((ISupportInitialize)this.checkEditInterlacedX.Properties).EndInit();
        ((ISupportInitialize)this.checkEditTitleY.Properties).EndInit();
        ((ISupportInitialize)this.checkEditTitleX.Properties).EndInit();
        ((ISupportInitialize)this.checkEditCrosshairY.Properties).EndInit();
        ((ISupportInitialize)this.checkEditCrosshairX.Properties).EndInit();
        ((ISupportInitialize)this.checkEditLabel.Properties).EndInit();
        ((ISupportInitialize)this.checkEditMarkers.Properties).EndInit();
        ((ISupportInitialize)this.checkEditLegend.Properties).EndInit();
        ((ISupportInitialize)this.checkEditMainTitle.Properties).EndInit();
        ((ISupportInitialize)this.layoutControlGroup1).EndInit();
        ((ISupportInitialize)this.layoutControlGroup2).EndInit();
        ((ISupportInitialize)this.layoutControlItem4).EndInit();
        ((ISupportInitialize)this.layoutControlItem3).EndInit();
        ((ISupportInitialize)this.layoutControlItem1).EndInit();
        ((ISupportInitialize)this.layoutControlItem2).EndInit();
        ((ISupportInitialize)this.layoutControlGroup3).EndInit();
        ((ISupportInitialize)this.layoutControlItem12).EndInit();
        ((ISupportInitialize)this.layoutControlItem11).EndInit();
        ((ISupportInitialize)this.layoutControlItem9).EndInit();
        ((ISupportInitialize)this.layoutControlItem7).EndInit();
        ((ISupportInitialize)this.layoutControlItem5).EndInit();
        ((ISupportInitialize)this.layoutControlItem6).EndInit();
        ((ISupportInitialize)this.layoutControlItem8).EndInit();
        ((ISupportInitialize)this.layoutControlItem10).EndInit();
        ((ISupportInitialize)this.bsReportSetting).EndInit();
        ((ISupportInitialize)this.panelControl1).EndInit();
        this.panelControl1.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
