/*
 * Loads the filtered positions on a worker thread into a binding source that feeds a pivot grid,
 * and a chart in the lower half of a split plots whatever the pivot currently shows. Cell text
 * colours, bar colours and header texts for known enums are set in draw and display-text handlers.
 * One settings object is shared by the flyout settings control and the change handler; a change
 * resets the date filters and then either reloads the data or only repaints. SaveState writes the
 * splitter, pivot layout and settings under three keys and unsubscribes from the settings, and
 * InitState reads the same keys back and subscribes again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Win;
using DevExpress.XtraBars;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using DevExpress.XtraPivotGrid;
using PriraTor.Common;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.DockPanels;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ChartSettingsControls;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// Dock panel that pivots the filtered positions, charts the pivot result and colours profit
    /// and loss cells. It keeps its splitter, pivot layout and settings in the dock state
    /// dictionary.
    /// </summary>
    internal class PivotGridChartDockContent : ReportBaseDockContent, IChartSettingsProvider
    {
        /// <summary>
        /// The settings control needs the layout exporter, and the pivot layout presets applied
        /// from the settings go through the same exporter.
        /// </summary>
        public PivotGridChartDockContent(IViewFactory viewFactory, IPresetDatabaseService presetDatabaseService, ISettingsService settingsService, IUpdateService updateService, IPivotLayoutExporter pivotGridLayoutProvider) : base(updateService)
        {
            this._ViewFactory = viewFactory;
            this._PivotGridLayoutProvider = pivotGridLayoutProvider;
            this._SettingsService = settingsService;
            // The settings control is created before InitializeComponent and added to the flyout
            // afterwards. The flyout panel control does not exist until then.
            this._SettingsControl = new PivotGridSettingControl(pivotGridLayoutProvider);
            this.InitializeComponent();
            // Set after InitializeComponent, so any Text that the resources applied there is
            // replaced by this string.
            this.Text = StringResources.GetNgPivotGrid();
            // Money fields use the base currency culture with the "c" format, so amounts show that
            // culture's currency symbol.
            this.fieldProfitInBase1.CellFormat.Format = AppState.BaseFormatCulture.NumberFormat;
            this.fieldProfitInBase1.CellFormat.FormatString = "c";
            this.fieldNetProfitInBase1.CellFormat.Format = AppState.BaseFormatCulture.NumberFormat;
            this.fieldNetProfitInBase1.CellFormat.FormatString = "c";
            this.fieldCommissionInBase1.CellFormat.Format = AppState.BaseFormatCulture.NumberFormat;
            this.fieldCommissionInBase1.CellFormat.FormatString = "c";
            // These handlers are attached after the fields are formatted, and they only change how
            // values look. The underlying data stays as loaded.
            this.pivotGridControl1.FieldValueDisplayText += this.pivotGridControl1_FieldValueDisplayText;
            this.pivotGridControl1.CustomDrawCell += this.pivotGridControl1_CustomDrawCell;
            // The chart takes the pivot grid as its data source, so the chart series follow
            // whatever the pivot layout currently shows.
            this.chartControl1.DataSource = this.pivotGridControl1;
            // The extension adds the pivot presets to the popup menu.
            this._PivotGridExtension = new PivotGridExtension(presetDatabaseService, this.pivotGridControl1, this.popupMenu1, PresetType.Pivot);
            // The chart handler is attached after the data source is set. Each bar is coloured on
            // every draw from the current settings, so a colour change needs only a repaint.
            this.chartControl1.CustomDrawSeriesPoint += this.chartControl1_CustomDrawSeriesPoint;
            this.flyoutPanelControl1.Controls.Add(this._SettingsControl);
            // The control starts bound to the default settings object. InitState may swap in a
            // restored object and rebind it.
            this._SettingsControl.DataSource = this._Settings;
            this._Settings.PropertyChanged += this.SettingsPropertyChanged;
            // Field widths are scaled for display DPI. For example, a width of 100 at a scale
            // factor of 1.5 becomes 150. Convert.ToInt32 rounds halves to even.
            this.pivotGridControl1.Fields.Cast<PivotGridField>().ToList<PivotGridField>().ForEach(delegate(PivotGridField x)
            {
                x.Width = Convert.ToInt32(x.Width * AppState.ScaleFactor);
            });
        }

        private void SettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every settings change clears the date filters before the group interval is set.
            // Values picked under one interval would not match the grouped values of another.
            this.fieldExitDate.FilterValues.Clear();
            this.fieldExitDate.GroupInterval = this._Settings.ExitDateGroupInterval;
            this.fieldEntryDate.FilterValues.Clear();
            this.fieldEntryDate.GroupInterval = this._Settings.EntryDateGroupInterval;
            // The property name is compared as a literal, so it must match exactly the name that
            // PivotGridSettings raises.
            if (e.PropertyName == "Layout")
            {
                // The chosen layout preset is exported as a stream and replaces the pivot's
                // current layout.
                this.pivotGridControl1.RestoreLayoutFromStream(this._PivotGridLayoutProvider.ExportLayout(this._Settings.Layout));
            }
            // A change of open positions mode alters which rows are loaded, so the data is
            // reloaded. Any other setting only needs a repaint of the existing data.
            if (e.PropertyName == "OpenPositionsMode")
            {
                this.ReDraw();
                return;
            }
            this.pivotGridControl1.Refresh();
        }

        /// <summary>
        /// A bar of 0 takes the profit colour and one of -5 the loss colour.
        /// </summary>
        private void chartControl1_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            // Zero counts as profit. The value is unboxed straight to decimal, so the series
            // point's first value must hold a boxed decimal.
            if ((decimal)e.SeriesPoint.Values[0] >= 0m)
            {
                // In the default colouring state the colour is read from the look-and-feel
                // settings on every point drawn, so a change there shows on the next repaint.
                e.SeriesDrawOptions.Color = ((this._Settings.ColoringState == TreeState.Default) ? ((LookAndFeelSettings)this._SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ProfitColor : this._Settings.ProfitColor);
                return;
            }
            e.SeriesDrawOptions.Color = ((this._Settings.ColoringState == TreeState.Default) ? ((LookAndFeelSettings)this._SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).LossColor : this._Settings.LossColor);
        }

        private void pivotGridControl1_CustomDrawCell(object sender, PivotCustomDrawCellEventArgs e)
        {
            // Only decimal cells are coloured. Other cells, and every cell when colouring is left
            // at its default state, keep the grid's own colours.
            if (e.Value != null && e.Value is decimal && this._Settings.ColoringState != TreeState.Default)
            {
                // Zero counts as profit here too, matching the chart.
                if ((decimal)e.Value >= 0m)
                {
                    e.Appearance.ForeColor = ((this._Settings.ColoringState == TreeState.Default) ? ((LookAndFeelSettings)this._SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ProfitColor : this._Settings.ProfitColor);
                    return;
                }
                e.Appearance.ForeColor = ((this._Settings.ColoringState == TreeState.Default) ? ((LookAndFeelSettings)this._SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).LossColor : this._Settings.LossColor);
            }
        }

        /// <summary>
        /// Grand-total and total headers carry other value types, so their text is left alone. A
        /// LongOrShort column header holding a PositionDirection gets that enum's display string.
        /// </summary>
        private void pivotGridControl1_FieldValueDisplayText(object sender, PivotFieldDisplayTextEventArgs e)
        {
            // Only row and column header values are rewritten. Known enums get their display
            // strings, and all other values keep the grid's default text.
            if (e.ValueType == PivotGridValueType.Value && e.Field != null)
            {
                // Each enum type is checked in turn and the first match returns. A value that is
                // none of these keeps the grid's text.
                if (e.Value is PositionDirection)
                {
                    e.DisplayText = EnumDisplay.ToDisplayString((PositionDirection)e.Value);
                    return;
                }
                if (e.Value is ProfitOrLoss)
                {
                    e.DisplayText = EnumDisplay.ToDisplayString((ProfitOrLoss)e.Value);
                    return;
                }
                if (e.Value is Special)
                {
                    e.DisplayText = EnumDisplay.ToDisplayString((Special)e.Value);
                    return;
                }
                if (e.Value is InstrumentType)
                {
                    e.DisplayText = EnumDisplay.ToDisplayString((InstrumentType)e.Value);
                    return;
                }
                if (e.Value is SpreadType)
                {
                    e.DisplayText = EnumDisplay.ToDisplayString((SpreadType)e.Value);
                    return;
                }
                if (e.Value is OptionType)
                {
                    e.DisplayText = EnumDisplay.ToDisplayString((OptionType)e.Value);
                }
            }
        }

        /// <summary>
        /// Loads the data the first time the panel is shown.
        /// </summary>
        private void PivotGridChartDockContent_Shown(object sender, EventArgs e)
        {
            this.ReDraw();
        }

        /// <summary>
        /// Any change to the shared position filter reloads the grid and chart.
        /// </summary>
        public override void OnFilterChanged()
        {
            this.ReDraw();
        }

        /// <summary>
        /// Called on show, on filter change and on open positions mode change. Overlapping calls
        /// each assign their own result, and the one that finishes last wins.
        /// </summary>
        protected override async void ReDraw()
        {
            // This empty list is what gets bound if building the real list throws.
            BindingList<IPositionView> list = new BindingList<IPositionView>();
            // The positions are built on a worker thread. The await resumes on the UI thread, so
            // the binding source is only touched there.
            await Task.Factory.StartNew(delegate()
            {
                try
                {
                    // The lambda assigns the captured local, so the new list is visible after the
                    // await. The end date and the open positions mode are read at the moment the
                    // task runs.
                    list = this._ViewFactory.CreatePositionViewBindingList(this.DataProvider.FilterPositions(), this.DataProvider.EndDate, this._Settings.OpenPositionsMode, -1L);
                }
                catch (Exception ex)
                {
                    // On failure the report is shown and the list stays empty, so the grid and
                    // chart are cleared rather than left with stale rows.
                    UiFeedbackHost.ShowExceptionReport(ex);
                }
            });
            // Rebinding replaces all rows. The pivot recalculates, and the chart, which reads the
            // pivot, follows.
            this.positionViewBindingSource.DataSource = list;
        }

        /// <summary>
        /// Runs the base restore first, then the pivot-specific keys. Any key not found leaves the
        /// matching control as the constructor or designer set it.
        /// </summary>
        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            // Each saved key is optional, so state from an older layout missing a key still loads
            // the rest.
            base.InitState(statesOnly);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "PivotSplitterPos", delegate(string str)
            {
                // The splitter position is stored as a plain integer string, written by SaveState.
                this.splitContainerControl1.SplitterPosition = int.Parse(str);
            }, false);
            // Restores the field areas, order and filters saved by SaveState. A restore after the
            // settings below does not undo them, because the date group intervals are applied only
            // on the next settings change.
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "PivotGridLayout", delegate(string str)
            {
                LayoutSerializer.RestoreLayout(this.pivotGridControl1, str);
            }, false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "PivotSettings", delegate(string res)
            {
                // Unreadable or empty saved settings come back as null and fall back to defaults.
                // The settings control and the change handler then have to move to the new object,
                // or they keep the old one.
                this._Settings = ChartSettingsBase.Deserialize<PivotGridSettings>(res);
                // Null from deserialising falls back to the same defaults as the field
                // initializer.
                if (this._Settings == null)
                {
                    this._Settings = new PivotGridSettings
                    {
                        ColoringState = TreeState.Default
                    };
                }
                // Rebinding makes the flyout edit the restored object and not the one it held
                // before.
                this._SettingsControl.DataSource = this._Settings;
                // Unsubscribing before subscribing keeps one handler even when the same settings
                // object is bound twice.
                this._Settings.PropertyChanged -= this.SettingsPropertyChanged;
                this._Settings.PropertyChanged += this.SettingsPropertyChanged;
            }, false);
        }

        /// <summary>
        /// The three keys written here are the ones InitState reads, so a renamed key in one method
        /// must be renamed in the other.
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);
            statesOnly["PivotGridLayout"] = LayoutSerializer.SerializeLayout(this.pivotGridControl1);
            statesOnly["PivotSplitterPos"] = this.splitContainerControl1.SplitterPosition.ToString();
            // The settings are serialised before the handler is removed, so the saved state holds
            // the last values.
            statesOnly["PivotSettings"] = ChartSettingsBase.Serialize(this._Settings);
            // After saving, changes to these settings no longer reach the panel until InitState
            // subscribes again.
            this._Settings.PropertyChanged -= this.SettingsPropertyChanged;
        }

        public void ShowSettingsPanel()
        {
            // The flyout is sized to the settings control plus a 20 pixel margin. Its height must
            // be set before it is shown.
            this.flyoutPanel1.Height = this._SettingsControl.Height + 20;
            this.flyoutPanel1.ShowPopup();
        }

        /// <summary>
        /// The flyout also closes by itself on a click outside it, because CloseOnOuterClick is
        /// set.
        /// </summary>
        public void HideSettingsPanel()
        {
            this.flyoutPanel1.HidePopup();
        }

        /// <summary>
        /// The components container holds the binding source, popup menu and bar manager. The child
        /// controls are disposed through the base control's Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The split stacks the pivot above the chart, with the splitter at 372
        /// unless InitState restores a saved position. Type and UnderlyingSymbol start as rows,
        /// LongOrShort as columns, and NetProfitInBase and NetPLToEquity as data, and the other
        /// fields keep the default area. WinRate is averaged instead of summed, so a group of
        /// positions shows their mean rate. The flyout is owned by the pivot grid. The chart series
        /// template labels each bar with its value in general format.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resource = new ComponentResourceManager(typeof(PivotGridChartDockContent));
            SideBySideBarSeriesLabel sideBySideBarSeriesLabel = new SideBySideBarSeriesLabel();
            this.splitContainerControl1 = new SplitContainerControl();
            this.flyoutPanel1 = new FlyoutPanel();
            this.flyoutPanelControl1 = new FlyoutPanelControl();
            this.pivotGridControl1 = new PivotGridControl();
            this.positionViewBindingSource = new BindingSource(this.components);
            this.fieldTicker1 = new PivotGridField();
            this.fieldCommissionInBase1 = new PivotGridField();
            this.fieldLongOrShort1 = new PivotGridField();
            this.fieldProfitInBase1 = new PivotGridField();
            this.fieldProfitPercentage1 = new PivotGridField();
            this.fieldNetProfitInBase1 = new PivotGridField();
            this.fieldExpirationDate1 = new PivotGridField();
            this.fieldOptionType1 = new PivotGridField();
            this.fieldType1 = new PivotGridField();
            this.fieldUnderlyingSymbol1 = new PivotGridField();
            this.fieldRMultiple1 = new PivotGridField();
            this.fieldRiskReward1 = new PivotGridField();
            this.fieldAccountName1 = new PivotGridField();
            this.fieldIsOpen1 = new PivotGridField();
            this.fieldCurrency1 = new PivotGridField();
            this.fieldNetPLToEquity1 = new PivotGridField();
            this.pivotGridField1 = new PivotGridField();
            this.fieldTagsAsString = new PivotGridField();
            this.fieldExitDate = new PivotGridField();
            this.fieldEntryDate = new PivotGridField();
            this.pivotGridFieldPositionCount = new PivotGridField();
            this.pivotGridFieldWinRate = new PivotGridField();
            this.chartControl1 = new ChartControl();
            this.popupMenu1 = new PopupMenu(this.components);
            this.barManager1 = new BarManager(this.components);
            this.barDockControlTop = new BarDockControl();
            this.barDockControlBottom = new BarDockControl();
            this.barDockControlLeft = new BarDockControl();
            this.barDockControlRight = new BarDockControl();
            this.splitContainerControl1.BeginInit();
            this.splitContainerControl1.SuspendLayout();
            this.flyoutPanel1.BeginInit();
            this.flyoutPanel1.SuspendLayout();
            this.flyoutPanelControl1.BeginInit();
            this.pivotGridControl1.BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.positionViewBindingSource).BeginInit();
            this.chartControl1.BeginInit();
            sideBySideBarSeriesLabel.BeginInit();
            this.popupMenu1.BeginInit();
            this.barManager1.BeginInit();
            base.SuspendLayout();
            this.progressPanel1.Appearance.BackColor = (Color)resource.GetObject("progressPanel1.Appearance.BackColor");
            this.progressPanel1.Appearance.ForeColor = (Color)resource.GetObject("progressPanel1.Appearance.ForeColor");
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.Appearance.Options.UseForeColor = true;
            resource.ApplyResources(this.splitContainerControl1, "splitContainerControl1");
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.flyoutPanel1);
            this.splitContainerControl1.Panel1.Controls.Add(this.pivotGridControl1);
            resource.ApplyResources(this.splitContainerControl1.Panel1, "splitContainerControl1.Panel1");
            this.splitContainerControl1.Panel2.Controls.Add(this.chartControl1);
            resource.ApplyResources(this.splitContainerControl1.Panel2, "splitContainerControl1.Panel2");
            this.splitContainerControl1.SplitterPosition = 372;
            this.flyoutPanel1.Controls.Add(this.flyoutPanelControl1);
            resource.ApplyResources(this.flyoutPanel1, "flyoutPanel1");
            this.flyoutPanel1.Name = "flyoutPanel1";
            this.flyoutPanel1.Options.AnimationType = PopupToolWindowAnimation.Fade;
            this.flyoutPanel1.Options.CloseOnOuterClick = true;
            this.flyoutPanel1.OwnerControl = this.pivotGridControl1;
            resource.ApplyResources(this.flyoutPanelControl1, "flyoutPanelControl1");
            this.flyoutPanelControl1.FlyoutPanel = this.flyoutPanel1;
            this.flyoutPanelControl1.Name = "flyoutPanelControl1";
            this.pivotGridControl1.ActiveFilterString = "";
            this.pivotGridControl1.DataSource = this.positionViewBindingSource;
            resource.ApplyResources(this.pivotGridControl1, "pivotGridControl1");
            this.pivotGridControl1.Fields.AddRange(new PivotGridField[]
            {
                this.fieldTicker1,
                this.fieldCommissionInBase1,
                this.fieldLongOrShort1,
                this.fieldProfitInBase1,
                this.fieldProfitPercentage1,
                this.fieldNetProfitInBase1,
                this.fieldExpirationDate1,
                this.fieldOptionType1,
                this.fieldType1,
                this.fieldUnderlyingSymbol1,
                this.fieldRMultiple1,
                this.fieldRiskReward1,
                this.fieldAccountName1,
                this.fieldIsOpen1,
                this.fieldCurrency1,
                this.fieldNetPLToEquity1,
                this.pivotGridField1,
                this.fieldTagsAsString,
                this.fieldExitDate,
                this.fieldEntryDate,
                this.pivotGridFieldPositionCount,
                this.pivotGridFieldWinRate
            });
            this.pivotGridControl1.Name = "pivotGridControl1";
            this.positionViewBindingSource.DataSource = typeof(PositionView);
            this.fieldTicker1.AreaIndex = 0;
            resource.ApplyResources(this.fieldTicker1, "fieldTicker1");
            this.fieldTicker1.FieldName = "Ticker";
            this.fieldTicker1.Name = "fieldTicker1";
            this.fieldCommissionInBase1.AreaIndex = 1;
            resource.ApplyResources(this.fieldCommissionInBase1, "fieldCommissionInBase1");
            this.fieldCommissionInBase1.FieldName = "CommissionInBase";
            this.fieldCommissionInBase1.Name = "fieldCommissionInBase1";
            this.fieldLongOrShort1.Area = PivotArea.ColumnArea;
            this.fieldLongOrShort1.AreaIndex = 0;
            resource.ApplyResources(this.fieldLongOrShort1, "fieldLongOrShort1");
            this.fieldLongOrShort1.FieldName = "LongOrShort";
            this.fieldLongOrShort1.Name = "fieldLongOrShort1";
            this.fieldProfitInBase1.AreaIndex = 2;
            resource.ApplyResources(this.fieldProfitInBase1, "fieldProfitInBase1");
            this.fieldProfitInBase1.FieldName = "ProfitInBase";
            this.fieldProfitInBase1.Name = "fieldProfitInBase1";
            this.fieldProfitPercentage1.AreaIndex = 3;
            resource.ApplyResources(this.fieldProfitPercentage1, "fieldProfitPercentage1");
            this.fieldProfitPercentage1.CellFormat.FormatString = "P2";
            this.fieldProfitPercentage1.CellFormat.FormatType = FormatType.Custom;
            this.fieldProfitPercentage1.FieldName = "ProfitPercentage";
            this.fieldProfitPercentage1.Name = "fieldProfitPercentage1";
            this.fieldNetProfitInBase1.Area = PivotArea.DataArea;
            this.fieldNetProfitInBase1.AreaIndex = 0;
            resource.ApplyResources(this.fieldNetProfitInBase1, "fieldNetProfitInBase1");
            this.fieldNetProfitInBase1.FieldName = "NetProfitInBase";
            this.fieldNetProfitInBase1.Name = "fieldNetProfitInBase1";
            this.fieldExpirationDate1.AreaIndex = 4;
            resource.ApplyResources(this.fieldExpirationDate1, "fieldExpirationDate1");
            this.fieldExpirationDate1.CellFormat.FormatString = "d";
            this.fieldExpirationDate1.CellFormat.FormatType = FormatType.DateTime;
            this.fieldExpirationDate1.FieldName = "ExpirationDate";
            this.fieldExpirationDate1.Name = "fieldExpirationDate1";
            this.fieldOptionType1.AreaIndex = 5;
            resource.ApplyResources(this.fieldOptionType1, "fieldOptionType1");
            this.fieldOptionType1.FieldName = "OptionType";
            this.fieldOptionType1.Name = "fieldOptionType1";
            this.fieldType1.Area = PivotArea.RowArea;
            this.fieldType1.AreaIndex = 0;
            resource.ApplyResources(this.fieldType1, "fieldType1");
            this.fieldType1.FieldName = "Type";
            this.fieldType1.Name = "fieldType1";
            this.fieldUnderlyingSymbol1.Area = PivotArea.RowArea;
            this.fieldUnderlyingSymbol1.AreaIndex = 1;
            resource.ApplyResources(this.fieldUnderlyingSymbol1, "fieldUnderlyingSymbol1");
            this.fieldUnderlyingSymbol1.FieldName = "UnderlyingSymbol";
            this.fieldUnderlyingSymbol1.Name = "fieldUnderlyingSymbol1";
            this.fieldRMultiple1.AreaIndex = 6;
            resource.ApplyResources(this.fieldRMultiple1, "fieldRMultiple1");
            this.fieldRMultiple1.FieldName = "RMultiple";
            this.fieldRMultiple1.Name = "fieldRMultiple1";
            this.fieldRiskReward1.AreaIndex = 7;
            resource.ApplyResources(this.fieldRiskReward1, "fieldRiskReward1");
            this.fieldRiskReward1.FieldName = "RiskReward";
            this.fieldRiskReward1.Name = "fieldRiskReward1";
            this.fieldAccountName1.AreaIndex = 8;
            resource.ApplyResources(this.fieldAccountName1, "fieldAccountName1");
            this.fieldAccountName1.FieldName = "AccountName";
            this.fieldAccountName1.Name = "fieldAccountName1";
            this.fieldIsOpen1.AreaIndex = 9;
            resource.ApplyResources(this.fieldIsOpen1, "fieldIsOpen1");
            this.fieldIsOpen1.FieldName = "IsOpen";
            this.fieldIsOpen1.Name = "fieldIsOpen1";
            this.fieldCurrency1.AreaIndex = 10;
            resource.ApplyResources(this.fieldCurrency1, "fieldCurrency1");
            this.fieldCurrency1.FieldName = "Currency";
            this.fieldCurrency1.Name = "fieldCurrency1";
            this.fieldNetPLToEquity1.Area = PivotArea.DataArea;
            this.fieldNetPLToEquity1.AreaIndex = 1;
            resource.ApplyResources(this.fieldNetPLToEquity1, "fieldNetPLToEquity1");
            this.fieldNetPLToEquity1.CellFormat.FormatString = "P4";
            this.fieldNetPLToEquity1.CellFormat.FormatType = FormatType.Custom;
            this.fieldNetPLToEquity1.FieldName = "NetPLToEquity";
            this.fieldNetPLToEquity1.Name = "fieldNetPLToEquity1";
            this.fieldNetPLToEquity1.ValueFormat.FormatString = "p4";
            this.fieldNetPLToEquity1.ValueFormat.FormatType = FormatType.Numeric;
            this.pivotGridField1.AreaIndex = 11;
            resource.ApplyResources(this.pivotGridField1, "pivotGridField1");
            this.pivotGridField1.FieldName = "SpreadType";
            this.pivotGridField1.Name = "pivotGridField1";
            this.fieldTagsAsString.AreaIndex = 12;
            resource.ApplyResources(this.fieldTagsAsString, "fieldTagsAsString");
            this.fieldTagsAsString.FieldName = "TagsAsString";
            this.fieldTagsAsString.Name = "fieldTagsAsString";
            this.fieldExitDate.AreaIndex = 13;
            resource.ApplyResources(this.fieldExitDate, "fieldExitDate");
            this.fieldExitDate.FieldName = "ExitDate";
            this.fieldExitDate.Name = "fieldExitDate";
            this.fieldEntryDate.AreaIndex = 14;
            resource.ApplyResources(this.fieldEntryDate, "fieldEntryDate");
            this.fieldEntryDate.FieldName = "EntryDate";
            this.fieldEntryDate.Name = "fieldEntryDate";
            this.pivotGridFieldPositionCount.AreaIndex = 16;
            resource.ApplyResources(this.pivotGridFieldPositionCount, "pivotGridFieldPositionCount");
            this.pivotGridFieldPositionCount.FieldName = "Positions";
            this.pivotGridFieldPositionCount.Name = "pivotGridFieldPositionCount";
            this.pivotGridFieldWinRate.AreaIndex = 15;
            resource.ApplyResources(this.pivotGridFieldWinRate, "pivotGridFieldWinRate");
            this.pivotGridFieldWinRate.CellFormat.FormatString = "P3";
            this.pivotGridFieldWinRate.CellFormat.FormatType = FormatType.Custom;
            this.pivotGridFieldWinRate.FieldName = "WinRate";
            this.pivotGridFieldWinRate.Name = "pivotGridFieldWinRate";
            this.pivotGridFieldWinRate.SummaryType = DevExpress.Data.PivotGrid.PivotSummaryType.Average;
            resource.ApplyResources(this.chartControl1, "chartControl1");
            this.chartControl1.Legend.Name = "Default Legend";
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.SeriesSerializable = new Series[0];
            sideBySideBarSeriesLabel.LineVisibility = DefaultBoolean.True;
            sideBySideBarSeriesLabel.TextPattern = "{V:G}";
            this.chartControl1.SeriesTemplate.Label = sideBySideBarSeriesLabel;
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.MaxItemId = 0;
            this.barDockControlTop.CausesValidation = false;
            resource.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlBottom.CausesValidation = false;
            resource.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlLeft.CausesValidation = false;
            resource.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlRight.CausesValidation = false;
            resource.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager1;
            this.Appearance.Font = (Font)resource.GetObject("PivotGridChartDockContent.Appearance.Font");
            this.Appearance.Options.UseFont = true;
            resource.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.splitContainerControl1);
            base.Controls.Add(this.barDockControlLeft);
            base.Controls.Add(this.barDockControlRight);
            base.Controls.Add(this.barDockControlBottom);
            base.Controls.Add(this.barDockControlTop);
            base.Name = "PivotGridChartDockContent";
            base.Controls.SetChildIndex(this.barDockControlTop, 0);
            base.Controls.SetChildIndex(this.barDockControlBottom, 0);
            base.Controls.SetChildIndex(this.barDockControlRight, 0);
            base.Controls.SetChildIndex(this.barDockControlLeft, 0);
            base.Controls.SetChildIndex(this.progressPanel1, 0);
            base.Controls.SetChildIndex(this.splitContainerControl1, 0);
            this.splitContainerControl1.EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.flyoutPanel1.EndInit();
            this.flyoutPanel1.ResumeLayout(false);
            this.flyoutPanelControl1.EndInit();
            this.pivotGridControl1.EndInit();
            ((System.ComponentModel.ISupportInitialize)this.positionViewBindingSource).EndInit();
            sideBySideBarSeriesLabel.EndInit();
            this.chartControl1.EndInit();
            this.popupMenu1.EndInit();
            this.barManager1.EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Kept for the panel's lifetime so the preset items it adds to the popup menu stay
        /// connected to the pivot grid.
        /// </summary>
        private readonly PivotGridExtension _PivotGridExtension;

        /// <summary>
        /// Created in the constructor before InitializeComponent and placed inside the flyout after
        /// it. Its height also sizes the flyout.
        /// </summary>
        private readonly PivotGridSettingControl _SettingsControl;

        /// <summary>
        /// Supplies the look-and-feel profit and loss colours used when colouring is left in its
        /// default state.
        /// </summary>
        private readonly ISettingsService _SettingsService;

        /// <summary>
        /// Turns a layout preset from the settings into a stream that the pivot restores.
        /// </summary>
        private readonly IPivotLayoutExporter _PivotGridLayoutProvider;

        /// <summary>
        /// Builds the position rows on the worker thread in ReDraw.
        /// </summary>
        private readonly IViewFactory _ViewFactory;

        private IContainer components;

        /// <summary>
        /// Its data source is the binding source, and it is itself the chart's data source, so it
        /// sits between the loaded rows and the chart.
        /// </summary>
        private PivotGridControl pivotGridControl1;

        /// <summary>
        /// Designed against PositionView and rebound to a new list on every ReDraw.
        /// </summary>
        private BindingSource positionViewBindingSource;

        private PivotGridField fieldTicker1;

        private PivotGridField fieldCommissionInBase1;

        private PivotGridField fieldLongOrShort1;

        private PivotGridField fieldProfitInBase1;

        private PivotGridField fieldProfitPercentage1;

        private PivotGridField fieldNetProfitInBase1;

        private PivotGridField fieldExpirationDate1;

        private PivotGridField fieldOptionType1;

        private PivotGridField fieldType1;

        private PivotGridField fieldUnderlyingSymbol1;

        private PivotGridField fieldRMultiple1;

        private PivotGridField fieldRiskReward1;

        private PivotGridField fieldAccountName1;

        private PivotGridField fieldIsOpen1;

        private PivotGridField fieldCurrency1;

        private PivotGridField fieldNetPLToEquity1;

        private PivotGridField pivotGridField1;

        private SplitContainerControl splitContainerControl1;

        private ChartControl chartControl1;

        private PopupMenu popupMenu1;

        private BarManager barManager1;

        private BarDockControl barDockControlTop;

        private BarDockControl barDockControlBottom;

        private BarDockControl barDockControlLeft;

        private BarDockControl barDockControlRight;

        private PivotGridField fieldTagsAsString;

        /// <summary>
        /// Its filter values are cleared and its group interval reset on every settings change.
        /// </summary>
        private PivotGridField fieldExitDate;

        private FlyoutPanel flyoutPanel1;

        private FlyoutPanelControl flyoutPanelControl1;

        /// <summary>
        /// Starts in the default colouring state, so grid cells keep the grid's colours and bars
        /// use the look-and-feel colours until the user picks other colours. InitState may replace
        /// this object, so code must not hold on to an earlier reference.
        /// </summary>
        private PivotGridSettings _Settings = new PivotGridSettings
        {
            ColoringState = TreeState.Default
        };

        /// <summary>
        /// Handled like fieldExitDate, using the entry date group interval.
        /// </summary>
        private PivotGridField fieldEntryDate;

        private PivotGridField pivotGridFieldPositionCount;

        /// <summary>
        /// Formatted as a percentage with three decimals, so an average of 0.5 shows as 50.000 %.
        /// </summary>
        private PivotGridField pivotGridFieldWinRate;
    }
}
