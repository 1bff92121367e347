/*
 * Presents seven check boxes, each bound two-way through one BindingSource to a property of a
 * TradedMarketModel. Assigning Entry wraps that settings entry in a new model and makes it the
 * binding source, so every box reads and writes the model. Bindings use OnPropertyChanged, so a
 * toggle reaches the model at once rather than when focus leaves the box.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using PriraTor.Common.Settings;
using PriraTor.DomainControls.SettingsEditors;
using PriraTor.ServiceModel;

/// <summary>
/// Settings page whose check boxes bind to a TradedMarketModel wrapped around the assigned settings
/// entry.
/// </summary>
public sealed class MarketsSettingsEditor : XtraUserControl, ISettingsEntryBindable {
    /// <summary>
    /// Holds the last non-null entry assigned, and stays null until the first assignment.
    /// </summary>
    private ISettingsEntry entry;
    private Container components;
    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private CheckEdit checkEditMultiCurrency;
    private CheckEdit checkEditOptions;
    private CheckEdit checkEditFutures;
    private CheckEdit checkEditStocks;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
    /// <summary>
    /// Created inside components, so Dispose releases it along with the container.
    /// </summary>
    private BindingSource tradedMarketModelBindingSource;
    private CheckEdit checkEditFuturesOptions;
    private CheckEdit checkEditCFD;
    private CheckEdit checkEditForex;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
    private DevExpress.XtraLayout.SimpleSeparator simpleSeparator1;

    public MarketsSettingsEditor() {
        InitializeComponent();
    }
    public ISettingsEntry Entry { 
        get {   return entry;  }
        set {
            // A null assignment is ignored, so the previous entry and its bindings stay in place.
            if  (value != null) {
                // Stored before BindEntry runs, because BindEntry casts this field rather than the
                // value.
                entry = value;
                BindEntry();
            }
        }
    }
    private void BindEntry() {
        // Throws InvalidCastException unless the entry is a MarketsSettings. Replacing the
        // DataSource rebinds every check box. Until an entry is assigned, the type set in
        // InitializeComponent keeps the bindings resolvable.
        tradedMarketModelBindingSource.DataSource = new TradedMarketModel((PriraTor.ServicesAndTools.AppSettings.LookAndFeel.MarketsSettings)entry);
    }
    protected override void Dispose(bool disposing) {
        if  (disposing   &&   components   != null)  components.Dispose();
        base.Dispose(disposing);
    }
    /// <summary>
    /// The BeginInit/EndInit and Suspend/ResumeLayout pairs bracket all setup, so the layout and
    /// bindings settle once at the end rather than after each property.
    /// </summary>
    private void InitializeComponent() {
        components = new Container();
        layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
        checkEditMultiCurrency = new CheckEdit();
        checkEditOptions = new CheckEdit();
        checkEditFutures = new CheckEdit();
        checkEditStocks = new CheckEdit();
        layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
        layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
        layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
        layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
        emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
        layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
        checkEditForex = new CheckEdit();
        layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
        checkEditCFD = new CheckEdit();
        layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
        checkEditFuturesOptions = new CheckEdit();
        layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
        emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
        emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
        tradedMarketModelBindingSource = new BindingSource(components);
        simpleSeparator1 = new DevExpress.XtraLayout.SimpleSeparator();
        ((System.ComponentModel.ISupportInitialize)(layoutControl1)).BeginInit();
        layoutControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(checkEditMultiCurrency.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditOptions.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditFutures.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditStocks.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem4)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditForex.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem5)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditCFD.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem6)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditFuturesOptions.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem7)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(emptySpaceItem3)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(emptySpaceItem5)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(tradedMarketModelBindingSource)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(simpleSeparator1)).BeginInit();
        SuspendLayout();
        // 
        // layoutControl1
        // 
        layoutControl1.Controls.Add(checkEditFuturesOptions);
        layoutControl1.Controls.Add(checkEditCFD);
        layoutControl1.Controls.Add(checkEditForex);
        layoutControl1.Controls.Add(checkEditMultiCurrency);
        layoutControl1.Controls.Add(checkEditOptions);
        layoutControl1.Controls.Add(checkEditFutures);
        layoutControl1.Controls.Add(checkEditStocks);
        layoutControl1.Dock = DockStyle.Fill;
        layoutControl1.Location = new System.Drawing.Point(0, 0);
        layoutControl1.Name = "layoutControl1";
        layoutControl1.Root = layoutControlGroup1;
        layoutControl1.Size = new System.Drawing.Size(984, 578);
        layoutControl1.TabIndex = 0;
        layoutControl1.Text = "layoutControl1";
        // 
        // checkEditMultiCurrency
        // 
        checkEditMultiCurrency.DataBindings.Add(new Binding("EditValue", tradedMarketModelBindingSource, "MultiCurrency", true, DataSourceUpdateMode.OnPropertyChanged));
        checkEditMultiCurrency.Location = new System.Drawing.Point(24, 194);
        checkEditMultiCurrency.Name = "checkEditMultiCurrency";
        checkEditMultiCurrency.Properties.Caption = "Multi currency";
        checkEditMultiCurrency.Size = new System.Drawing.Size(450, 34);
        checkEditMultiCurrency.StyleController = layoutControl1;
        checkEditMultiCurrency.TabIndex = 7;
        // 
        // checkEditOptions
        // 
        checkEditOptions.DataBindings.Add(new Binding("EditValue", tradedMarketModelBindingSource, "Options", true, DataSourceUpdateMode.OnPropertyChanged));
        checkEditOptions.Location = new System.Drawing.Point(24, 108);
        checkEditOptions.Name = "checkEditOptions";
        checkEditOptions.Properties.Caption = "Options";
        checkEditOptions.Size = new System.Drawing.Size(450, 34);
        checkEditOptions.StyleController = layoutControl1;
        checkEditOptions.TabIndex = 6;
        // 
        // checkEditFutures
        // 
        checkEditFutures.DataBindings.Add(new Binding("EditValue", tradedMarketModelBindingSource, "Futures", true, DataSourceUpdateMode.OnPropertyChanged));
        checkEditFutures.Location = new System.Drawing.Point(24, 66);
        checkEditFutures.Name = "checkEditFutures";
        checkEditFutures.Properties.Caption = "Futures";
        checkEditFutures.Size = new System.Drawing.Size(450, 34);
        checkEditFutures.StyleController = layoutControl1;
        checkEditFutures.TabIndex = 5;
        // 
        // checkEditStocks
        // 
        checkEditStocks.DataBindings.Add(new Binding("EditValue", tradedMarketModelBindingSource, "Stocks", true, DataSourceUpdateMode.OnPropertyChanged));
        checkEditStocks.Location = new System.Drawing.Point(24, 24);
        checkEditStocks.Name = "checkEditStocks";
        checkEditStocks.Properties.Caption = "Stocks";
        checkEditStocks.Size = new System.Drawing.Size(450, 34);
        checkEditStocks.StyleController = layoutControl1;
        checkEditStocks.TabIndex = 4;
        // 
        // layoutControlGroup1
        // 
        layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        layoutControlGroup1.GroupBordersVisible = false;
        layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        layoutControlItem1,
        layoutControlItem2,
        layoutControlItem3,
        emptySpaceItem1,
        layoutControlItem7,
        layoutControlItem5,
        layoutControlItem6,
        layoutControlItem4,
        emptySpaceItem5,
        emptySpaceItem3,
        simpleSeparator1});
        layoutControlGroup1.Name = "layoutControlGroup1";
        layoutControlGroup1.OptionsItemText.TextToControlDistance = 6;
        layoutControlGroup1.Size = new System.Drawing.Size(984, 578);
        layoutControlGroup1.TextVisible = false;
        // 
        // layoutControlItem1
        // 
        layoutControlItem1.Control = checkEditStocks;
        layoutControlItem1.Location = new System.Drawing.Point(0, 0);
        layoutControlItem1.Name = "layoutControlItem1";
        layoutControlItem1.Size = new System.Drawing.Size(458, 42);
        layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem1.TextVisible = false;
        // 
        // layoutControlItem2
        // 
        layoutControlItem2.Control = checkEditFutures;
        layoutControlItem2.Location = new System.Drawing.Point(0, 42);
        layoutControlItem2.Name = "layoutControlItem2";
        layoutControlItem2.Size = new System.Drawing.Size(458, 42);
        layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem2.TextVisible = false;
        // 
        // layoutControlItem3
        // 
        layoutControlItem3.Control = checkEditOptions;
        layoutControlItem3.Location = new System.Drawing.Point(0, 84);
        layoutControlItem3.Name = "layoutControlItem3";
        layoutControlItem3.Size = new System.Drawing.Size(458, 42);
        layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem3.TextVisible = false;
        // 
        // emptySpaceItem1
        // 
        emptySpaceItem1.AllowHotTrack = false;
        emptySpaceItem1.Location = new System.Drawing.Point(458, 84);
        emptySpaceItem1.Name = "emptySpaceItem1";
        emptySpaceItem1.Size = new System.Drawing.Size(486, 84);
        emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
        // 
        // layoutControlItem4
        // 
        layoutControlItem4.Control = checkEditMultiCurrency;
        layoutControlItem4.Location = new System.Drawing.Point(0, 170);
        layoutControlItem4.Name = "layoutControlItem4";
        layoutControlItem4.Size = new System.Drawing.Size(458, 42);
        layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem4.TextVisible = false;
        // 
        // checkEditForex
        // 
        checkEditForex.DataBindings.Add(new Binding("EditValue", tradedMarketModelBindingSource, "Forex", true, DataSourceUpdateMode.OnPropertyChanged));
        checkEditForex.Location = new System.Drawing.Point(482, 24);
        checkEditForex.Name = "checkEditForex";
        checkEditForex.Properties.Caption = "Forex";
        checkEditForex.Size = new System.Drawing.Size(478, 34);
        checkEditForex.StyleController = layoutControl1;
        checkEditForex.TabIndex = 8;
        // 
        // layoutControlItem5
        // 
        layoutControlItem5.Control = checkEditForex;
        layoutControlItem5.Location = new System.Drawing.Point(458, 0);
        layoutControlItem5.Name = "layoutControlItem5";
        layoutControlItem5.Size = new System.Drawing.Size(486, 42);
        layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem5.TextVisible = false;
        // 
        // checkEditCFD
        // 
        checkEditCFD.DataBindings.Add(new Binding("EditValue", tradedMarketModelBindingSource, "CFD", true, DataSourceUpdateMode.OnPropertyChanged));
        checkEditCFD.Location = new System.Drawing.Point(482, 66);
        checkEditCFD.Name = "checkEditCFD";
        checkEditCFD.Properties.Caption = "CFD";
        checkEditCFD.Size = new System.Drawing.Size(478, 34);
        checkEditCFD.StyleController = layoutControl1;
        checkEditCFD.TabIndex = 9;
        // 
        // layoutControlItem6
        // 
        layoutControlItem6.Control = checkEditCFD;
        layoutControlItem6.Location = new System.Drawing.Point(458, 42);
        layoutControlItem6.Name = "layoutControlItem6";
        layoutControlItem6.Size = new System.Drawing.Size(486, 42);
        layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem6.TextVisible = false;
        // 
        // checkEditFuturesOptions
        // 
        checkEditFuturesOptions.DataBindings.Add(new Binding("EditValue", tradedMarketModelBindingSource, "FuturesOptions", true, DataSourceUpdateMode.OnPropertyChanged));
        checkEditFuturesOptions.Location = new System.Drawing.Point(24, 150);
        checkEditFuturesOptions.Name = "checkEditFuturesOptions";
        checkEditFuturesOptions.Properties.Caption = "Futures Options";
        checkEditFuturesOptions.Size = new System.Drawing.Size(450, 34);
        checkEditFuturesOptions.StyleController = layoutControl1;
        checkEditFuturesOptions.TabIndex = 10;
        // 
        // layoutControlItem7
        // 
        layoutControlItem7.Control = checkEditFuturesOptions;
        layoutControlItem7.Location = new System.Drawing.Point(0, 126);
        layoutControlItem7.Name = "layoutControlItem7";
        layoutControlItem7.Size = new System.Drawing.Size(458, 42);
        layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem7.TextVisible = false;
        // 
        // emptySpaceItem3
        // 
        emptySpaceItem3.AllowHotTrack = false;
        emptySpaceItem3.Location = new System.Drawing.Point(458, 170);
        emptySpaceItem3.Name = "emptySpaceItem3";
        emptySpaceItem3.Size = new System.Drawing.Size(486, 42);
        emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
        // 
        // emptySpaceItem5
        // 
        emptySpaceItem5.AllowHotTrack = false;
        emptySpaceItem5.Location = new System.Drawing.Point(0, 212);
        emptySpaceItem5.Name = "emptySpaceItem5";
        emptySpaceItem5.Size = new System.Drawing.Size(944, 326);
        emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
        // 
        // tradedMarketModelBindingSource
        // 
        tradedMarketModelBindingSource.DataSource = typeof(global::PriraTor.DomainControls.SettingsEditors.TradedMarketModel);
        // 
        // simpleSeparator1
        // 
        simpleSeparator1.AllowHotTrack = false;
        simpleSeparator1.Location = new System.Drawing.Point(0, 168);
        simpleSeparator1.Name = "simpleSeparator1";
        simpleSeparator1.Size = new System.Drawing.Size(944, 2);
        // 
        // TradedMarketsXtraEditor
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(layoutControl1);
        Name = "TradedMarketsXtraEditor";
        Size = new System.Drawing.Size(984, 578);
        ((System.ComponentModel.ISupportInitialize)(layoutControl1)).EndInit();
        layoutControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(checkEditMultiCurrency.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditOptions.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditFutures.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditStocks.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem2)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(emptySpaceItem1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem4)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditForex.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem5)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditCFD.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem6)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(checkEditFuturesOptions.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(layoutControlItem7)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(emptySpaceItem3)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(emptySpaceItem5)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(tradedMarketModelBindingSource)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(simpleSeparator1)).EndInit();
        ResumeLayout(false);

    }
}
