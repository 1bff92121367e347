/*
 * Abstract WinForms base for DevExpress chart panels, generic over a chart-specific settings type.
 * The constructor builds a fill-docked ChartControl, hooks three custom-draw events that format
 * labels by axis type and colour points as profit or loss, and builds a right-click menu for print
 * preview, export, image saving and clipboard copy. Redraw clears the series, shows an in-progress
 * title, awaits the subclass's OnRedraw, then applies the common settings and scales fonts.
 * PropertyChanged from either settings object re-applies the affected settings. The formatting
 * paths read _XAxisType and _YAxisType, which only subclasses assign.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraCharts;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraCharts.Printing;
using DevExpress.XtraPrinting;
using PriraTor.Configuration.AppSettings;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public abstract class XtraChartBaseControl<T> : XtraUserControl where T : ChartSettingsBase
    {
        /// <summary>
        /// Source of BarItem Ids for the menu items built in code; it starts at 0 and each item
        /// takes the current value before it is incremented.
        /// </summary>
        protected int _IDCount;

        #region Designer vars
        protected BarButtonItem barButtonItemPrintPreview;
        protected BarSubItem barSubItemExport;
        protected BarSubItem barSubItemSaveImageAs;

        protected BarButtonItem barButtonCopyToclipboard;


        /// <summary>
        /// Each row is caption, SaveFileDialog filter and extension. The row index becomes the menu
        /// item's Tag, and the extension picks the branch in ExportToEx; for example, row 4 gives
        /// caption "XLS", filter "Excel (*.xls)|*.xls" and extension "xls".
        /// </summary>
        protected string[,] exportData;
        /// <summary>
        /// Same three-column layout as exportData, used by the Save Image As submenu; each
        /// extension ends in an ExportToImage branch.
        /// </summary>
        protected string[,] saveImageAs;
        #endregion Designer vars

        #region Private vars

        protected Providers.ISubPanelDataProvider _DataProvider;
        protected CommonChartSettings _CommonChartSettings;
        protected T _SpecificSettings;
        protected ChartControl _Chart;
        /// <summary>
        /// Together with _YAxisType, selects currency ("C") or percent ("P2") formatting in the
        /// point, crosshair and axis-label handlers; other values leave DevExpress's own text.
        /// </summary>
        protected AxisType _XAxisType;
        protected AxisType _YAxisType;
        /// <summary>
        /// Applied to the X axis date-time scale in ReloadCommonSettings, and only when _XAxisType
        /// is DateTime.
        /// </summary>
        protected AggregateFunction _AggregateFunction;
        protected ChartTitle _ChartTitle;
        readonly ChartTitle _CalculatingChartTitle = new ChartTitle();
        readonly ChartTitle _NoData = new ChartTitle();
        protected System.Globalization.CultureInfo _Culture;
        /// <summary>
        /// Captured in the constructor from the thread that creates the control.
        /// </summary>
        protected System.Threading.Tasks.TaskScheduler _UIScheduler;
        /// <summary>
        /// When true and X is DateTime, the crosshair shows the GetProperArgument date instead of
        /// the point's raw argument text.
        /// </summary>
        protected bool _ShowDateOnly;
        /// <summary>
        /// When true, both the point handler and DoColoring skip profit/loss colouring and leave
        /// the series colours alone.
        /// </summary>
        protected bool _UseOwnColoring;
        /// <summary>
        /// Forces a linear Y axis even when the common settings ask for a logarithmic one.
        /// </summary>
        protected bool _DisableLogaritmic;
               
        protected LookAndFeelSettings _GlobalSettings;
        /// <summary>
        /// Chooses which number decides profit or loss: the point's numerical argument when true,
        /// its first value otherwise.
        /// </summary>
        protected bool _ColorByArgumentX;

        /// <summary>
        /// Set only as the last constructor step; Redraw does nothing until then.
        /// </summary>
        private bool _Initialized;

        protected readonly ISettingsService _SettingsService;

        #endregion


        /// <summary>
        /// InitializeComponent must run first because barManager1 and popupMenu1 are used below.
        /// TaskScheduler.FromCurrentSynchronizationContext throws when the thread has no
        /// synchronization context, so the control has to be created on the UI thread.
        /// </summary>
        protected XtraChartBaseControl(ISettingsService settingsService)
        {
            _SettingsService = settingsService;
            InitializeComponent();
            _UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // A null service, or a result that is not LookAndFeelSettings, falls back to a fresh
            // default instance, so _GlobalSettings is never null afterwards.
            _GlobalSettings = settingsService?.EnsureSettings(typeof(LookAndFeelSettings)) as LookAndFeelSettings ?? new LookAndFeelSettings();
            _Culture = _GlobalSettings.FormatCulture ?? System.Globalization.CultureInfo.CurrentCulture;
            _ChartTitle = new ChartTitle();
            _Chart = new ChartControl { Dock = DockStyle.Fill };
            _Chart.Titles.Add(_ChartTitle);
            _Chart.CustomDrawSeriesPoint += _Chart_CustomDrawSeriesPoint;
            _Chart.CustomDrawCrosshair += _Chart_CustomDrawCrosshair;
            _Chart.CustomDrawAxisLabel += _Chart_CustomDrawAxisLabel;
            Controls.Add(_Chart);
            // WinForms docks controls in reverse z-order, so bringing the fill-docked chart to the
            // front makes it take only the space the four bar dock controls leave.
            _Chart.BringToFront();
            // The chart covers the whole control, so the menu is attached to the chart as well;
            // otherwise a right-click on the plot would not show it.
            barManager1.SetPopupContextMenu(_Chart, popupMenu1);
            exportData = new string[,] { { "PDF", "PDF (*.pdf)|*.pdf", "pdf" }, { "HTML", "HTML (*.htm)|*.htm", "htm" }, { "MHT", "MHT (*.mht)|*.mht", "mht" },
                { "RTF", "RTF (*.rtf)|*.rtf", "rtf" }, { "XLS", "Excel (*.xls)|*.xls", "xls" }, { "XLSX", "Excel (*.xlsx)|*.xlsx", "xlsx" } };
            saveImageAs = new string[,] { { "PNG", "PNG (*.png)|*.png", "png" }, { "BMP", "BMP (*.bmp)|*.bmp", "bmp" }, { "JPEG", "JPEG (*.jpg)|*.jpg", "jpg" } };
            // The menu builders loop over exportData and saveImageAs, so both arrays must exist
            // before this call.
            CreateExportMenues();
            _Initialized = true;
        }

        /// <summary>
        /// Awaited by Redraw after the series are cleared; the series and axes it produces are what
        /// ReloadCommonSettings and SetFontSize then adjust.
        /// </summary>
        protected abstract Task OnRedraw();

        #region Abstract and virtual methods
        /// <summary>
        /// A Price type on either axis formats the point's first value as currency; otherwise only
        /// a Percent Y axis changes the label. Under en-US, 0.1234 becomes "12.34%". The colour
        /// comes from the specific settings when ColoringState is SpecificSettings and from the
        /// global look-and-feel when it is Default; any other state keeps the series colour.
        /// </summary>
        protected virtual void _Chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            var coloringSettings = _SpecificSettings as PnLColoringChartSettingsBase;

            if(_YAxisType == AxisType.Price || _XAxisType == AxisType.Price)
                e.LabelText = e.SeriesPoint.Values[0].ToString("C", _Culture);
            else
                if (_YAxisType == AxisType.Percent)
                    e.LabelText = e.SeriesPoint.Values[0].ToString("P2", _Culture);

            if (coloringSettings != null && !_UseOwnColoring)
            {
                var pnlValue = _ColorByArgumentX ? e.SeriesPoint.NumericalArgument : e.SeriesPoint.Values[0];
                if (coloringSettings.ColoringState == TreeState.SpecificSettings)
                {
                    if (pnlValue >= 0)
                    {
                        e.SeriesDrawOptions.Color = coloringSettings.ProfitColor;
                    }
                    else
                    {
                        e.SeriesDrawOptions.Color = coloringSettings.LossColor;
                    }
                }
                else if (coloringSettings.ColoringState == TreeState.Default)
                {
                    if (pnlValue >= 0)
                    {
                        e.SeriesDrawOptions.Color = ProfitColorDefault;
                    }
                    else
                    {
                        e.SeriesDrawOptions.Color = LossColorDefault;
                    }
                }
            }
        }
        /// <summary>
        /// Only the first crosshair group is rewritten. Each element's label becomes "series -
        /// argument:value" with currency or P2 formatting when Y is Price or Percent; other Y types
        /// keep the default label text. _CommonChartSettings must be set, because it is read for
        /// every element.
        /// </summary>
        protected virtual void _Chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            if(e.CrosshairElementGroups.Any())
            foreach (var element in e.CrosshairElementGroups.First().CrosshairElements)
            {
                string argument;
                if (_XAxisType == AxisType.DateTime)
                {
                    if (_ShowDateOnly)
                    {
                        // With a Month unit, any point in a 30-day month is shown as day 30 of
                        // that month.
                        var properArgument = GetProperArgument(element.SeriesPoint,
                            _CommonChartSettings.DateTimeMeasurementUnit);
                        argument = properArgument.ToShortDateString();
                    }
                    else
                    {
                        argument = element.SeriesPoint.Argument;
                    }
                }
                else
                {
                    argument = element.SeriesPoint.Argument;
                }
                if (_YAxisType == AxisType.Price)
                {
                    element.LabelElement.Text = $"{element.Series.Name} - {argument}:{element.SeriesPoint.Values[0].ToString("C", _Culture)}";
                }
                if (_YAxisType == AxisType.Percent)
                {
                    element.LabelElement.Text = $"{element.Series.Name} - {argument}:{element.SeriesPoint.Values[0].ToString("P2", _Culture)}";
                }
                // The axis label's value is cast to double, and the axis label is forced visible
                // whenever AxisLabelY is on, even when Y is neither Price nor Percent.
                if (_CommonChartSettings.AxisLabelY)
                {
                    if (_YAxisType == AxisType.Price)
                        element.AxisLabelElement.Text = ((double)element.AxisLabelElement.AxisValue)
                            .ToString("C", _Culture);
                    if (_YAxisType == AxisType.Percent)
                        element.AxisLabelElement.Text = ((double)element.AxisLabelElement.AxisValue)
                            .ToString("P2", _Culture);
                    element.AxisLabelElement.Visible = true;
                }
                DoColoring(element);
            }
        }
        /// <summary>
        /// Follows the same state and sign rules as _Chart_CustomDrawSeriesPoint but sets the
        /// crosshair label's marker colour, so the crosshair legend matches the bar or point
        /// colour.
        /// </summary>
        protected void DoColoring(CrosshairElement element)
        {
            var coloringSettings = _SpecificSettings as PnLColoringChartSettingsBase;
            if (coloringSettings != null && !_UseOwnColoring)
            {
                // The crosshair marker uses the same >= 0 test as the point, so a value of exactly
                // zero gets the profit colour in both.
                var pnlValue = _ColorByArgumentX ? element.SeriesPoint.NumericalArgument : element.SeriesPoint.Values[0];
                if (coloringSettings.ColoringState == TreeState.SpecificSettings)
                {
                    if (pnlValue >= 0)
                    {
                        element.LabelElement.MarkerColor = coloringSettings.ProfitColor;
                    }
                    else
                    {
                        element.LabelElement.MarkerColor = coloringSettings.LossColor;
                    }
                }
                else if (coloringSettings.ColoringState == TreeState.Default)
                {
                    if (pnlValue >= 0)
                    {
                        element.LabelElement.MarkerColor = ProfitColorDefault;
                    }
                    else
                    {
                        element.LabelElement.MarkerColor = LossColorDefault;
                    }
                }
            }
        }
        /// <summary>
        /// Only labels whose value is a double are reformatted, so date-time and qualitative labels
        /// keep their text. The axis is matched by reference against the diagram's axes; for
        /// diagrams without X/Y axes both getters return null and no label changes.
        /// </summary>
        protected virtual void _Chart_CustomDrawAxisLabel(object sender, CustomDrawAxisLabelEventArgs e)
        {
            var axisY = GetAxisY();
            if (e.Item.Axis == axisY)
            {
                if (e.Item.AxisValue is double && _YAxisType == AxisType.Price)
                {
                    var value = (double)e.Item.AxisValue;
                    e.Item.Text = value.ToString("C", _Culture);
                }
            }
            if (e.Item.Axis == axisY)
            {
                if (e.Item.AxisValue is double && _YAxisType == AxisType.Percent)
                {
                    var value = (double)e.Item.AxisValue;
                    e.Item.Text = value.ToString("P2", _Culture);
                }
            }
            var axisX = GetAxisX();
            if (e.Item.Axis == axisX)
            {
                if (e.Item.AxisValue is double && _XAxisType == AxisType.Price)
                {
                    var value = (double)e.Item.AxisValue;
                    e.Item.Text = value.ToString("C", _Culture);
                }
            }
            if (e.Item.Axis == axisX)
            {
                if (e.Item.AxisValue is double && _XAxisType == AxisType.Percent)
                {
                    var value = (double)e.Item.AxisValue;
                    e.Item.Text = value.ToString("P2", _Culture);
                }
            }
        }
        #endregion Abstract and virtual methods


        #region Public properties
        /// <summary>
        /// The setter is public so the owner can inject the provider; only this class and
        /// subclasses can read it back.
        /// </summary>
        public Providers.ISubPanelDataProvider DataProvider
        {
            protected get { return _DataProvider; }
            set { _DataProvider = value; }
        }
        /// <summary>
        /// Must be assigned before Redraw or a crosshair draw, because ReloadCommonSettings and the
        /// crosshair handler dereference it without a null check. Any property change on the
        /// assigned object re-runs ReloadCommonSettings.
        /// </summary>
        public CommonChartSettings CommonChartSettings
        {
            protected get { return _CommonChartSettings; }
            set
            {
                if (_CommonChartSettings != null)
                    _CommonChartSettings.PropertyChanged -= _CommonChartSettings_PropertyChanged;
                _CommonChartSettings = value;
                if (_CommonChartSettings != null)
                {
                    _CommonChartSettings.PropertyChanged -= _CommonChartSettings_PropertyChanged;
                    _CommonChartSettings.PropertyChanged += _CommonChartSettings_PropertyChanged;
                }
            }
        }
        /// <summary>
        /// Read-only outside the hierarchy; only subclasses assign _XAxisType.
        /// </summary>
        public AxisType XAxisType
        {
            get { return _XAxisType; }
        }
        public AxisType YAxisType
        {
            get { return _YAxisType; }
        }
        public T SpecificSettings
        {
            protected get { return _SpecificSettings; }
            set
            {
                if (_SpecificSettings != null)
                    _SpecificSettings.PropertyChanged -= _SpecificSettings_PropertyChanged;
                _SpecificSettings = value;
                if (_SpecificSettings != null)
                {
                    // Same pattern as the common settings: unsubscribe then subscribe, so
                    // reassigning the same instance never doubles the handler. A previously
                    // assigned, different instance is unsubscribed before the new one is stored.
                    _SpecificSettings.PropertyChanged -= _SpecificSettings_PropertyChanged;
                    _SpecificSettings.PropertyChanged += _SpecificSettings_PropertyChanged;
                }
            }
        }
        /// <summary>
        /// Walks up the Parent chain because Control.DesignMode is true only for the control sited
        /// directly on a designer surface, not for controls nested inside it.
        /// </summary>
        public bool IsDesignerHosted
        {
            get
            {
                Control ctrl = this;
                while (ctrl != null)
                {
                    if ((ctrl.Site != null) && ctrl.Site.DesignMode)
                        return true;
                    ctrl = ctrl.Parent;
                }
                return false;
            }
        }
        /// <summary>
        /// The same ChartTitle object is also used by SetCalculationTitle and SetNoData, which dock
        /// it at the bottom; setting Title moves it back to the top.
        /// </summary>
        public string Title
        {
            get
            {
                return _ChartTitle.Text;
            }
            protected set
            {
                _ChartTitle.Text = value;
                _ChartTitle.Dock = ChartTitleDockStyle.Top;
            }
        }
        /// <summary>
        /// Redraw calls this before awaiting OnRedraw, and nothing in this class replaces the text
        /// afterwards, so a subclass has to set Title or call SetNoData.
        /// </summary>
        protected void SetCalculationTitle()
        {
            _ChartTitle.Text = StringResources.GetChReportGenerationInProgress();
            _ChartTitle.Dock = ChartTitleDockStyle.Bottom;
        }
        protected void SetNoData()
        {
            _ChartTitle.Text = StringResources.GetChNoData();
            _ChartTitle.Dock = ChartTitleDockStyle.Bottom;
        }
        #endregion Public properties

        #region Event Handlers
        /// <summary>
        /// RefreshData makes the chart raise its custom-draw events again, so a new colour or
        /// coloring state shows without a full Redraw. ReloadSpecificSettings runs for every
        /// property, including the colour ones.
        /// </summary>
        void _SpecificSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(_SpecificSettings is PnLColoringChartSettingsBase)
            if (e.PropertyName == "ColoringState" || e.PropertyName == "ProfitColor" || e.PropertyName == "LossColor")
            {
                _Chart.RefreshData();
            }
            ReloadSpecificSettings(e.PropertyName);
        }
        #endregion Event Handlers

        #region Protected methods
        /// <summary>
        /// Because it is async void, callers cannot await it. It returns at the await, and the
        /// remaining steps run after OnRedraw completes on the captured UI context. Settings and
        /// font scaling come after OnRedraw because they act on the series and axes it builds.
        /// </summary>
        public async void Redraw()
        {
            if (_Initialized)
            {
                _Chart.Series.Clear();
                SetCalculationTitle();
                await OnRedraw();
                ReloadCommonSettings();
                SetFontSize();
            }
        }
        /// <summary>
        /// Most chart-level properties are compared before they are assigned, so unchanged values
        /// are not set again. Series-level settings are applied before the axis check, so a diagram
        /// without X/Y axes still gets appearance, palette, crosshair and label settings before the
        /// early return.
        /// </summary>
        protected void ReloadCommonSettings()
        {
            if(_Chart == null)
                return;
            #region _Chart

            if (_Chart.AppearanceName != _CommonChartSettings.Appearance)
                _Chart.AppearanceName = _CommonChartSettings.Appearance;
            if (_Chart.PaletteName != _CommonChartSettings.Palette)
                _Chart.PaletteName = _CommonChartSettings.Palette;
            if (_Chart.CrosshairOptions.ShowArgumentLine != _CommonChartSettings.ShowCrosshairX)
                _Chart.CrosshairOptions.ShowArgumentLine = _CommonChartSettings.ShowCrosshairX;
            if (_Chart.CrosshairOptions.ShowValueLine != _CommonChartSettings.ShowCrosshairY)
                _Chart.CrosshairOptions.ShowValueLine = _CommonChartSettings.ShowCrosshairY;

            foreach (var series in _Chart.Series)
            {
                // Marker visibility applies only to area views; other series views keep their own
                // marker setting.
                var areaSeries = ((DevExpress.XtraCharts.Series)series).View as AreaSeriesView;
                if (areaSeries != null)
                    areaSeries.MarkerVisibility = _CommonChartSettings.ShowMarkers
                        ? DefaultBoolean.True
                        : DefaultBoolean.False;
            }

            foreach (DevExpress.XtraCharts.Series series in _Chart.Series)
            {
                if (series.Label != null)
                    series.LabelsVisibility = _CommonChartSettings.ShowLabels
                        ? DefaultBoolean.True
                        : DefaultBoolean.False;
            }

            var axisX = GetAxisX();
            var axisY = GetAxisY();
            if (axisX == null || axisY == null)
                return;

            // Logarithmic only when the setting is on and _DisableLogaritmic is false; the base is
            // assigned only in that case.
            axisY.Logarithmic = _CommonChartSettings.LogaritmicScale && !_DisableLogaritmic;
            if (axisY != null && axisY.Logarithmic)
            {
                axisY.LogarithmicBase = _CommonChartSettings.LogaritmicBase;
            }
            if (axisX is Axis)
            {
                ((Axis)axisX).Title.Visibility = _CommonChartSettings.TitleX
                    ? DefaultBoolean.True
                    : DefaultBoolean.Default;
            }
            if (axisY is Axis)
            {
                ((Axis)axisY).Title.Visibility = _CommonChartSettings.TitleY
                    ? DefaultBoolean.True
                    : DefaultBoolean.Default;
            }
            if (axisX.Interlaced != _CommonChartSettings.InterlaceX)
                axisX.Interlaced = _CommonChartSettings.InterlaceX;
            if (axisY.Interlaced != _CommonChartSettings.InterlaceY)
                axisY.Interlaced = _CommonChartSettings.InterlaceY;

            // An off setting maps to DefaultBoolean.Default rather than False, so the chart's own
            // default decides visibility. The legend and the axis titles follow the same rule.
            _ChartTitle.Visibility = _CommonChartSettings.Title ? DefaultBoolean.True : DefaultBoolean.Default;

            _Chart.Legend.Visibility = _CommonChartSettings.ShowLegend ? DefaultBoolean.True : DefaultBoolean.Default;
            if (_XAxisType == AxisType.DateTime)
            {
                // Workdays-only is always enabled for date-time X axes, and MeasureUnit is taken
                // from the settings only in Manual scale mode; other modes leave the unit to the
                // chart.
                axisX.DateTimeScaleOptions.WorkdaysOnly = true;
                axisX.DateTimeScaleOptions.AggregateFunction = _AggregateFunction;
                axisX.DateTimeScaleOptions.ScaleMode = _CommonChartSettings.ScaleMode;
                if (_CommonChartSettings.ScaleMode == DevExpress.XtraCharts.ScaleMode.Manual)
                {
                    axisX.DateTimeScaleOptions.MeasureUnit = _CommonChartSettings.DateTimeMeasurementUnit;
                }
            }
            if (_YAxisType == AxisType.Percent)
            {
                // P0 shows 0.25 as "25%". For double values, _Chart_CustomDrawAxisLabel then
                // replaces that text with the P2 form.
                axisY.Label.TextPattern = "{V:P0}";
            }
            if (_Chart.Diagram is XYDiagram)
                ((XYDiagram)_Chart.Diagram).Rotated = _CommonChartSettings.Rotated;
            #endregion
        }
        /// <summary>
        /// Hook called from the specific settings handler with the changed property name; the base
        /// does nothing.
        /// </summary>
        protected virtual void ReloadSpecificSettings(string propertyName = "")
        {
        }
        protected virtual void _CommonChartSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReloadCommonSettings();
        }
        
        /// <summary>
        /// Only XYDiagram, XYDiagram3D and RadarDiagram are recognised; any other diagram, or none,
        /// returns null, and callers check for that.
        /// </summary>
        protected AxisBase GetAxisY()
        {
            if (_Chart.Diagram is XYDiagram)
                return ((XYDiagram)_Chart.Diagram).AxisY;
            else
                if (_Chart.Diagram is XYDiagram3D)
                    return ((XYDiagram3D)_Chart.Diagram).AxisY;
                    else
                        if (_Chart.Diagram is RadarDiagram)
                            return ((RadarDiagram)_Chart.Diagram).AxisY;
            return null;
        }
        protected AxisBase GetAxisX()
        {
            if (_Chart.Diagram is XYDiagram)
                return ((XYDiagram)_Chart.Diagram).AxisX;
            else
                if (_Chart.Diagram is XYDiagram3D)
                    return ((XYDiagram3D)_Chart.Diagram).AxisX;
                else
                    if (_Chart.Diagram is RadarDiagram)
                        return ((RadarDiagram)_Chart.Diagram).AxisX;
            return null;
        }
        /// <summary>
        /// Read from the global look-and-feel settings on every access, so the Default coloring
        /// state picks up their current colours.
        /// </summary>
        protected Color ProfitColorDefault
        {
            get { return _GlobalSettings.ProfitColor; }
        }
        protected Color LossColorDefault
        {
            get { return _GlobalSettings.LossColor; }
        }
        #endregion Protected methods

        #region Export Section
        /// <summary>
        /// Builds the four top-level menu entries in code, then fills the two submenus from the
        /// format arrays. Each item takes the next _IDCount value.
        /// </summary>
        void CreateExportMenues()
        {
            this.barButtonItemPrintPreview = new BarButtonItem();
            this.barSubItemExport = new BarSubItem();
            this.barSubItemSaveImageAs = new BarSubItem();
            this.barButtonItemPrintPreview.Caption = StringResources.GetGePrintPreview();

            this.barButtonItemPrintPreview.Id = _IDCount++;
            this.barButtonItemPrintPreview.Name = "barButtonItem2";
            this.barButtonItemPrintPreview.ItemClick +=
                new ItemClickEventHandler(barButtonItemPrintPreview_ItemClick);

            this.barSubItemExport.Caption = StringResources.GetGeExportTo();

            this.barSubItemExport.Id = _IDCount++;
            this.barSubItemExport.Name = "barSubItemDeleteTemplate";

            this.barSubItemSaveImageAs.Caption = StringResources.GetChSaveImageAs();

            this.barSubItemSaveImageAs.Id = _IDCount++;
            this.barSubItemSaveImageAs.Name = "barSubItemSaveImageAs";

            this.barButtonCopyToclipboard = new BarButtonItem();

            // barButtonCopyToclipboard

            this.barButtonCopyToclipboard.Caption = StringResources.GetChCopyToClipboard();
            this.barButtonCopyToclipboard.Id = _IDCount++;
            this.barButtonCopyToclipboard.Name = StringResources.GetChCopyToClipboard();
            this.barButtonCopyToclipboard.ItemClick +=
                new ItemClickEventHandler(BarButtonCopyToclipboard_ItemClick);

            // The true flag on the Export link starts a new group, so a separator is drawn between
            // Print Preview and the export entries.
            this.popupMenu1.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(this.barButtonItemPrintPreview),
                new LinkPersistInfo(this.barSubItemExport, true),
                new LinkPersistInfo(this.barSubItemSaveImageAs),
                new LinkPersistInfo(this.barButtonCopyToclipboard) });
            AddExportBarItems();
            AddSaveImageAsBarItems();
        }
        /// <summary>
        /// Switches printing to Zoom size and Metafile format only for the preview; the finally
        /// block restores the previous options even if the preview throws.
        /// </summary>
        void barButtonItemPrintPreview_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (_Chart == null)
                return;
            var sizeMode = _Chart.OptionsPrint.SizeMode;
            var imageFormat = _Chart.OptionsPrint.ImageFormat;
            _Chart.OptionsPrint.SizeMode = PrintSizeMode.Zoom;
            _Chart.OptionsPrint.ImageFormat = DevExpress.XtraCharts.Printing.PrintImageFormat.Metafile;
            try
            {
                _Chart.ShowPrintPreview();
            }
            finally
            {
                _Chart.OptionsPrint.SizeMode = sizeMode;
                _Chart.OptionsPrint.ImageFormat = imageFormat;
            }
        }

        /// <summary>
        /// One item per exportData row, with the row index in Tag for barButtonExport_ItemClick.
        /// For example, row 0 gets the caption "PDF " followed by the localized document word.
        /// Items are also registered with the bar manager, which owns them.
        /// </summary>
        void AddExportBarItems()
        {

            for (int i = 0; i < exportData.GetLength(0); i++)
            {
                string itemCaption = (string)exportData.GetValue(i, 0);
                BarButtonItem barButtonItem = new BarButtonItem();

                barButtonItem.Caption = itemCaption + " " + StringResources.GetGeDocument();
                barButtonItem.Id = _IDCount++;
                barButtonItem.Name = itemCaption;
                barButtonItem.Tag = i;
                barButtonItem.ItemClick += new ItemClickEventHandler(barButtonExport_ItemClick);

                this.barSubItemExport.LinksPersistInfo.Add(new LinkPersistInfo(barButtonItem));
                this.barSubItemExport.ItemLinks.Add(barButtonItem);
                popupMenu1.Manager.Items.Add(barButtonItem);
            }
        }

        /// <summary>
        /// Mirrors AddExportBarItems for saveImageAs, but the caption is the bare format name.
        /// </summary>
        void AddSaveImageAsBarItems()
        {

            for (int i = 0; i < saveImageAs.GetLength(0); i++)
            {
                string itemCaption = (string)saveImageAs.GetValue(i, 0);
                BarButtonItem barButtonItem = new BarButtonItem();

                barButtonItem.Caption = itemCaption;
                barButtonItem.Id = _IDCount++;
                barButtonItem.Name = itemCaption;
                barButtonItem.Tag = i;
                barButtonItem.ItemClick += new ItemClickEventHandler(barButtonSaveImageAs_ItemClick);

                this.barSubItemSaveImageAs.LinksPersistInfo.Add(new LinkPersistInfo(barButtonItem));
                this.barSubItemSaveImageAs.ItemLinks.Add(barButtonItem);
                popupMenu1.Manager.Items.Add(barButtonItem);
            }
        }
        /// <summary>
        /// Only a BarButtonItem triggers the copy; the stream is disposed once the Bitmap has been
        /// built from it.
        /// </summary>
        void BarButtonCopyToclipboard_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e.Item is BarButtonItem)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // The chart is rendered into memory as a BMP and decoded into a Bitmap before
                    // being placed on the clipboard. The Bitmap is not disposed: under mono the
                    // clipboard keeps it and reads it only when it is pasted.
                    _Chart.ExportToImage(stream, ImageFormat.Bmp);
                    Bitmap image = new Bitmap(stream);
                    Clipboard.SetImage(image);
                }
            }
        }
        /// <summary>
        /// Uses the Tag row for the dialog title and filter, and the extension for ExportToEx. An
        /// empty filename means the dialog was cancelled, and nothing is written or opened.
        /// </summary>
        void barButtonSaveImageAs_ItemClick(object sender, ItemClickEventArgs e)
        {
            BarButtonItem item = e.Item as BarButtonItem;
            if (item != null)
            {
                int tag = (int)item.Tag;
                string filename = ShowSaveFileDialog(saveImageAs.GetValue(tag, 0).ToString(), saveImageAs.GetValue(tag, 1).ToString());
                if (filename == string.Empty)
                    return;
                ExportToEx(filename, saveImageAs.GetValue(tag, 2).ToString(), _Chart);
                OpenFile(filename);
            }

        }

        /// <summary>
        /// Same flow as the image handler, but with exportData rows.
        /// </summary>
        void barButtonExport_ItemClick(object sender, ItemClickEventArgs e)
        {
            BarButtonItem item = e.Item as BarButtonItem;
            if (item != null)
            {
                int tag = (int)item.Tag;
                string filename = ShowSaveFileDialog(exportData.GetValue(tag, 0).ToString(), exportData.GetValue(tag, 1).ToString());
                if (filename == string.Empty)
                    return;
                ExportToEx(filename, exportData.GetValue(tag, 2).ToString(), _Chart);
                OpenFile(filename);
            }

        }
        /// <summary>
        /// The suggested file name is the product name after its last dot; "A.B" gives "B". With no
        /// dot, LastIndexOf returns -1, idx becomes 0 and the whole name is kept. Returns "" when
        /// the dialog is not confirmed with OK.
        /// </summary>
        string ShowSaveFileDialog(string title, string filter)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            string appname = Application.ProductName;
            int idx = appname.LastIndexOf(".") + 1;
            if (idx > 0)
            {
                int len = appname.Length - idx;
                appname = appname.Substring(idx, len);
            }
            saveDialog.Title = "Export To " + title;
            saveDialog.FileName = appname;
            saveDialog.Filter = filter;
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                return saveDialog.FileName;
            }
            return "";
        }
        /// <summary>
        /// The extension is compared exactly, so at most one branch runs, and an unknown extension
        /// writes nothing. The XLS and XLSX options use TextExportMode.Text, so cells are written
        /// as formatted text. The previous cursor is restored after the export.
        /// </summary>
        void ExportToEx(string filename, string ext, DevExpress.XtraCharts.ChartControl exportView)
        {

            DevExpress.XtraPrinting.XlsExportOptions xlsExportOptions1 = new DevExpress.XtraPrinting.XlsExportOptions();
            xlsExportOptions1.TextExportMode = DevExpress.XtraPrinting.TextExportMode.Text;

            DevExpress.XtraPrinting.XlsxExportOptions xlsxExportOptions1 = new DevExpress.XtraPrinting.XlsxExportOptions();
            xlsxExportOptions1.TextExportMode = DevExpress.XtraPrinting.TextExportMode.Text;

            Cursor cur = Cursor.Current;
            Cursor waitCursor = Cursors.WaitCursor;

            Cursor.Current = waitCursor;
            if (ext == "rtf")
            {
                exportView.ExportToRtf(filename);

            }
            if (ext == "pdf")
                exportView.ExportToPdf(filename);
            if (ext == "mht")
                exportView.ExportToMht(filename);
            if (ext == "htm")
                exportView.ExportToHtml(filename);
            if (ext == "xls")
                exportView.ExportToXls(filename, xlsExportOptions1);
            if (ext == "xlsx")
                exportView.ExportToXlsx(filename, xlsxExportOptions1);
            if (ext == "png")
                exportView.ExportToImage(filename, System.Drawing.Imaging.ImageFormat.Png);
            if (ext == "bmp")
                exportView.ExportToImage(filename, System.Drawing.Imaging.ImageFormat.Bmp);
            if (ext == "jpg")
                exportView.ExportToImage(filename, System.Drawing.Imaging.ImageFormat.Jpeg);

            Cursor.Current = cur;
        }

        /// <summary>
        /// Asks first, then starts the file with the "Open" verb so the file's associated
        /// application handles it; any exception shows a cannot-find-application message instead of
        /// propagating.
        /// </summary>
        void OpenFile(string fileName)
        {
            if (XtraMessageBox.Show(StringResources.GetGeDoYouWantOpenFile(),
                StringResources.GetGeExportTo(), MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    System.Diagnostics.Process pro = new System.Diagnostics.Process();
                    pro.StartInfo.FileName = fileName;
                    pro.StartInfo.Verb = "Open";
                    pro.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                    pro.Start();
                }
                catch
                {
                    XtraMessageBox.Show(StringResources.GetGeCannotFindApplication(),
                        Application.ProductName, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }
        #endregion Export Section

        #region Unsubscribe
        /// <summary>
        /// Detaches both PropertyChanged handlers so the settings objects stop calling this
        /// control. Dispose here does not call it, so owners must call it before discarding the
        /// control; the settings fields stay assigned.
        /// </summary>
        public void UnsubscribeEvents()
        {
            if (_CommonChartSettings != null)
                _CommonChartSettings.PropertyChanged -= _CommonChartSettings_PropertyChanged;
            if (_SpecificSettings != null)
                _SpecificSettings.PropertyChanged -= _SpecificSettings_PropertyChanged;
        }
        #endregion Unsubscribe

        #region Private methods

        /// <summary>
        /// Month and Quarter both map to the last day of the point's own month, and Year maps to 31
        /// December of its year; these cases drop the time of day. For example, a Quarter-unit
        /// point in April becomes the 30th of April, not the end of June. Other units return the
        /// argument unchanged.
        /// </summary>
        protected virtual DateTime GetProperArgument(SeriesPoint seriesPoint,
            DateTimeMeasureUnit measureUnit)
        {
            var value = seriesPoint.DateTimeArgument;

            switch (measureUnit)
            {
                case DateTimeMeasureUnit.Month:
                case DateTimeMeasureUnit.Quarter:
                    return new DateTime(value.Year, value.Month, DateTime.DaysInMonth(value.Year, value.Month));
                case DateTimeMeasureUnit.Year:
                    return new DateTime(value.Year, 12, 31);
                default:
                    return value;
            }
        }
        /// <summary>
        /// Safe to call when the chart is null.
        /// </summary>
        public void ClearCache()
        {
            _Chart?.ClearCache();
        }

        /// <summary>
        /// Every font is passed through AppState.ScaleFont and replaced only when a non-null font
        /// comes back. This covers both axis labels, every chart title, and each series' label and
        /// legend font.
        /// </summary>
        void SetFontSize()
        {
            var axisX = GetAxisX();
            if (axisX != null)
            {
                if (axisX.Label != null)
                {
                    var font = AppState.ScaleFont(axisX.Label.Font);
                    if (font != null)
                        axisX.Label.Font = font;
                }
            }

            var axisY = GetAxisY();
            if (axisY != null)
            {
                if (axisY.Label != null)
                {
                    var font = AppState.ScaleFont(axisY.Label.Font);
                    if (font != null)
                        axisY.Label.Font = font;
                }
            }

            foreach (ChartTitle chartTitle in _Chart.Titles)
            {
                var font = AppState.ScaleFont(chartTitle.Font);
                if (font != null)
                    chartTitle.Font = font;
            }

            foreach (DevExpress.XtraCharts.Series series in _Chart.Series)
            {
                if (series.Label != null)
                {
                    var font = AppState.ScaleFont(series.Label.Font);
                    if (font != null)
                        series.Label.Font = font;
                }

                if (series.Legend != null)
                {
                    var font = AppState.ScaleFont(series.Legend.Font);
                    if (font != null)
                        series.Legend.Font = font;
                }
            }
        }
        #endregion Private methods

        #region IDisposable Members

        /// <summary>
        /// components owns the popup menu, bar manager and docking controller, so disposing it
        /// releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Context menu shared by the control and the chart; CreateExportMenues fills it.
        /// </summary>
        private DevExpress.XtraBars.PopupMenu popupMenu1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;

        /// <summary>
        /// Designer-generated setup of the bar manager, its dock controls and the popup menu; the
        /// constructor relies on it running before the chart is created.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
            this.SuspendLayout();
            // 
            // popupMenu1
            // 
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // barManager1
            // 
            this.barManager1.Controller = this.barAndDockingController1;
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItem1});
            this.barManager1.MaxItemId = 1;
            // 
            // barAndDockingController1
            // 
            this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
            this.barAndDockingController1.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
            this.barAndDockingController1.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(848, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 468);
            this.barDockControlBottom.Size = new System.Drawing.Size(848, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 468);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(848, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 468);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "Test";
            this.barButtonItem1.Id = 0;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // XtraChartBaseControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "XtraChartBaseControl";
            this.barManager1.SetPopupContextMenu(this, this.popupMenu1);
            this.Size = new System.Drawing.Size(848, 468);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
