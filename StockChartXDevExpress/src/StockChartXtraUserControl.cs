/*
 * Hosts a WPF stock chart inside a DevExpress WinForms user control and connects the toolbar items
 * built in the designer partial to chart operations. Data flows from the ChartDataProvider:
 * setting Instrument rebuilds the chart with ClearAndReinitialize, then subscribes to the
 * provider's historical stream. Each item is appended as an OHLCV bar, and the last item of a load
 * triggers trade-icon plotting and a scroll to the newest bars. Indicator templates and
 * per-bar-size drawings are serialized with the chart's Save/Load and handed to the host through
 * ChangedEvent and IChartObjectPersistor. The chart is created only in the Load handler, so the
 * Instrument and ChartObjectPersistor setters need the control loaded, and ChartDataProvider must
 * be set before Instrument.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ModulusFE;
using ModulusFE.ChartElementProperties;
using ModulusFE.LineStudies;
using StockChartXDevExpress.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PriraTor.Common;
using PriraTor.Common.Interfaces;
using Restriction = StockChartXCommon.Restriction;
using StopLineData = StockChartXCommon.StopLineData;

namespace StockChartXDevExpress
{
    using System.Windows.Forms;

    public partial class StockChartXtraUserControl : XtraUserControl
    {
        readonly static log4net.ILog _Log = log4net.LogManager.GetLogger("StockChartXUserControl");

        /// <summary>
        /// The hosted chart. It stays null until StockChartXtraUserControl_Load creates it and puts
        /// it into elementHost1, so members that can run earlier must check it for null.
        /// </summary>
        private ModulusFE.StockChartX _StockChartX;
        /// <summary>
        /// Grid and 3D flags mirrored by the three toolbar check items. InitValues copies them into
        /// the items, and the check handlers copy them back and onto the chart.
        /// </summary>
        private bool _ShowX = true;
        private bool _ShowY = true;
        private bool _3D;
        /// <summary>
        /// Set when an indicator is added or a panel is closed, and cleared when a template is
        /// saved or updated. SetButtons uses it to enable the Update button.
        /// </summary>
        private bool _Modified;
        /// <summary>
        /// Current bar size. It keys the persisted drawings in ChartObjectPersistor, decides
        /// whether trade-icon dates are offset, and is passed to every provider load request.
        /// </summary>
        private BarSize _LastBarSize;
        /// <summary>
        /// Trades to mark on the chart. An icon's Drawn flag keeps UpdateStockChartX from plotting
        /// it twice, and SaveObjects resets the flag.
        /// </summary>
        private TradeIcon[] _TradeIcons;
        private Configuration _Config;
        List<Template> _Templates = new List<Template>();
        /// <summary>
        /// Number of newest records left visible after a rebuild, when the chart holds more than
        /// one more than this.
        /// </summary>
        private const int _InitialVisibleRecords = 150;

        IChartObjectPersistor _ChartObjects;
        IStockChartDataProvider _ChartDataProvider;

        /// <summary>
        /// Captured once at construction. It is the UI context only if the control is built on the
        /// UI thread; otherwise it can be null, and the posted callback in
        /// ChartDataProviderQuoteUpdated depends on it.
        /// </summary>
        SynchronizationContext _Context = SynchronizationContext.Current;

        /// <summary>
        /// Live subscription to the provider stream for the current instrument. LoadInstrument
        /// replaces it, disposing the previous one first, and TearDown disposes it.
        /// </summary>
        IDisposable _LatestFeedSubscription;
        /// <summary>
        /// Width of the visible window in records, taken before a rebuild. After a load it keeps
        /// the same width anchored at the newest record: a window from 300 to 450 gives 150, so
        /// with 600 records the view becomes 450 to 600.
        /// </summary>
        int _ExpanderSize;
        /// <summary>
        /// Read inside stream callbacks on each item, so a new instrument set meanwhile makes items
        /// for the old one fail the ID check.
        /// </summary>
        volatile IHistoricalInstrument _Instrument;
        bool _LoadOndemand;

        /// <summary>
        /// Raised after a template is created, deleted or updated, so the host can persist the
        /// template list.
        /// </summary>
        public event TemplateChangedEventHandler ChangedEvent;

        /// <summary>
        /// InitializeComponent must run first because the next two calls fill designer-created
        /// items. The chart does not exist yet at this point.
        /// </summary>
        public StockChartXtraUserControl()
        {
            InitializeComponent();
            FillIndicatorsList();
            InitValues();
            _TradeIcons = new TradeIcon[] {};
            _Config = new Configuration();
        }

        /// <summary>
        /// One trade to mark. Date is matched to the closest chart record, Direction picks the
        /// arrow, and the other fields form a tooltip line.
        /// </summary>
        public class TradeIcon
        {
            public DateTime Date { get; set; }
            public TradeDirection Direction { get; set; }
            public Double Quantity { get; set; }
            public string Price { get; set; }
            public string DisplaySymbol { get; set; }

            public bool Drawn { get; set; }
        }


        /// <summary>
        /// Wraps a stop or target line created by STLine. It reports the user's moves through
        /// ValueChanged, exposes the line's Y value through Value, and removes the line through
        /// CleanUp.
        /// </summary>
        public class StopTargetHandler
        {
            public StopLineData StopLineData { get; private set; }

            readonly StopLine StopLine;
            Action<StopLine> _RemoveAction;
            ModulusFE.StockChartX _StockChartX;

            internal StopTargetHandler(ModulusFE.StockChartX chart, StopLine stopLine, Action<StopLine> removeAction, StopLineData stopLineData)
            {
                _StockChartX = chart;
                StopLine = stopLine;
                StopLine.LineStudyValue.PropertyChanged += LineStudyValue_PropertyChanged;

                _RemoveAction = removeAction;

                StopLineData = stopLineData;
            }

            /// <summary>
            /// Reports only changes of the "Value" property and only while the chart status is
            /// idle. The string value is parsed with Double.Parse under the current culture, which
            /// throws on text that is not a number.
            /// </summary>
            private void LineStudyValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Value") //Y-Value
                {
                    if (_StockChartX.Status == ModulusFE.StockChartX.ChartStatus.CS_IDLE)
                    {
                        var value = (StopLineDefStudyValue) sender;
                        if (ValueChanged != null)
                        {
                            ValueChanged(this, new ValueChangedArgs(Double.Parse(value.Value)));
                        }
                    }
                }
            }

            public delegate void ValueChangedEventHandler(object sender, ValueChangedArgs args);

            public event ValueChangedEventHandler ValueChanged;

            public class ValueChangedArgs : EventArgs
            {
                public Double Value { get; private set; }

                public ValueChangedArgs(Double value)
                {
                    Value = value;
                }
            }

            /// <summary>
            /// Reads the line's second Y value. The setter passes zeros for both X values and the
            /// first Y, so only the second Y carries the price.
            /// </summary>
            public Double Value
            {
                get { return StopLine.Y2Value; }
                set { StopLine.SetXYValues(0, 0, 0, value); }
            }

            /// <summary>
            /// Detaches the value handler before running the remove action supplied at
            /// construction. STLine supplies an action that removes the line from the chart.
            /// </summary>
            public void CleanUp()
            {
                StopLine.LineStudyValue.PropertyChanged -= LineStudyValue_PropertyChanged;
                _RemoveAction(StopLine);
            }
        }

        /// <summary>
        /// Carries the affected template and whether it was created, deleted or modified.
        /// </summary>
        public class TemplateChangedEventArgs : EventArgs
        {
            public Type EventType { get; private set; }
            public Template Template { get; private set; }

            public TemplateChangedEventArgs(Template template, Type eventType)
            {
                Template = template;
                EventType = eventType;
            }

            public enum Type
            {
                New = 0,
                Delete = 1,
                Modified = 2
            }
        }

        /// <summary>
        /// A named blob of serialized indicators and studies, produced by SaveIndicators and
        /// applied by LoadIndicators. ToString supplies the text shown in the template combo.
        /// </summary>
        public class Template
        {
            public long ID { get; set; }
            public byte[] Data { get; set; }
            public string Name { get; set; }

            public override string ToString()
            {
                return Name;
            }

            /// <summary>
            /// Shared entry meaning no template. It is always the first combo item, and code
            /// compares it by reference to skip loading.
            /// </summary>
            public static Template NullTemplate = new Template { Name = SR.TP_None };
        }

        public delegate void TemplateChangedEventHandler(object sender, TemplateChangedEventArgs e);

        /// <summary>
        /// Maps order type and side to a line restriction: a stop on a long gives DOWN, a stop on a
        /// short gives UP, a target on a long gives UP, a target on a short gives DOWN. Any other
        /// combination falls back to DOWN.
        /// </summary>
        public static Restriction CalculateRestriction(OrdrType st, PositionDirection direction)
        {
            Restriction restriction;
            if (st == OrdrType.Stop && direction == PositionDirection.Long)
            {
                restriction = Restriction.DOWN;
            }
            else if (st == OrdrType.Stop && direction == PositionDirection.Short)
            {
                restriction = Restriction.UP;
            }
            else if (st == OrdrType.Target && direction == PositionDirection.Long)
            {
                restriction = Restriction.UP;
            }
            else if (st == OrdrType.Target && direction == PositionDirection.Short)
            {
                restriction = Restriction.DOWN;
            }
            else
            {
                restriction = Restriction.DOWN;
            }

            return restriction;
        }

        /// <summary>
        /// Creates a red stop line or a green target line whose data holds currentPrice and the
        /// restriction from CalculateRestriction. The line is moved to price only when the close
        /// series exists. Needs the chart to be created.
        /// </summary>
        public StopTargetHandler STLine(OrdrType st, PositionDirection direction, decimal price, decimal currentPrice)
        {
            var xPosision = 0;
            var descriptionString = SR.SE_Close;

            var lineColor = st == OrdrType.Stop ? Brushes.Red : Brushes.Green;

            var data = new StopLineData
                       {
                           Restriction = CalculateRestriction(st, direction),
                           Price = Convert.ToDouble(currentPrice),
                           Stroke = lineColor
                       };

            var arg = _StockChartX.CreateStopLine(System.Guid.NewGuid().ToString(), 0, data);
            // The close series is found by the symbol followed by the SR.SE_Close suffix, the same
            // naming PlotTradeIcons uses for the high and low series.
            if (_StockChartX.GetSeriesByName(_StockChartX.Symbol + descriptionString) != null)
            {
                arg.SetXYValues(0, 0, xPosision, Convert.ToDouble(price));
            }

            // The returned handler's remove action deletes the line from this chart, so callers
            // only need CleanUp.
            arg.StrokeThickness = 2;

            return new StopTargetHandler(_StockChartX, arg, line => _StockChartX.RemoveObject(line), data);
        }


        /// <summary>
        /// Stops the live feed and unhooks the provider event. It dereferences the provider, so
        /// ChartDataProvider must have been set.
        /// </summary>
        public void TearDown()
        {
            if(_LatestFeedSubscription != null)
                _LatestFeedSubscription.Dispose();

            _ChartDataProvider.QuoteDownloadModuleChanged -= ChartDataProviderQuoteDownloadModuleChanged;
        }

        /// <summary>
        /// The list items are the indicators' ToString texts. barListItemIndicators_ListItemClick
        /// finds the indicator by comparing those same texts, and the first match wins.
        /// </summary>
        private void FillIndicatorsList()
        {
            foreach (var ip in StockChartX_IndicatorsParameters.Indicators)
            {
                barListItemIndicators.Strings.Add(ip.ToString());
            }

            foreach (var ps in Enum.GetValues(typeof(PriceStyleEnum)))
            {
                barListItemPriceStyles.Strings.Add(ps.ToString());
            }
        }

        /// <summary>
        /// Setting Checked runs the CheckedChanged handlers. They check the chart for null, since
        /// it does not exist yet.
        /// </summary>
        private void InitValues()
        {
            barCheckItem3D.Checked = _3D;
            barCheckItemShowX.Checked = _ShowX;
            barCheckItemShowY.Checked = _ShowY;
            FillItems();
        }

        /// <summary>
        /// Always puts NullTemplate first, then the current _Templates. Items added to the list
        /// later appear only after the next call.
        /// </summary>
        private void FillItems()
        {
            repositoryItemComboBoxTemplates.Items.Clear();
            repositoryItemComboBoxTemplates.Items.Add(Template.NullTemplate);
            repositoryItemComboBoxTemplates.Items.AddRange(_Templates);
        }

        /// <summary>
        /// Clears the chart and rebuilds it: a price panel with an OHLC series and a volume panel
        /// below it, all colored from _Config. It returns without doing anything unless Key equals
        /// the fixed string compared here.
        /// </summary>
        public void ClearAndReinitialize()
        {
            if (Key != "YOUR_CONTROL_KEY")
                return;
            
            var chart = _StockChartX;
            // The window width is kept only when both bounds are non-zero. An empty or unscrolled
            // chart therefore leaves the previous _ExpanderSize in place.
            if(chart.FirstVisibleRecord != 0 && chart.LastVisibleRecord != 0)
                _ExpanderSize = chart.LastVisibleRecord - chart.FirstVisibleRecord;

            // Shows the current bar size in the toolbar combo, so it stays in step after each
            // rebuild.
            barEditItemBarSizes.EditValue = _LastBarSize;

            // Freeze and Melt bracket the rebuild. The painting options and the final Update come
            // after Melt.
            _StockChartX.Freeze();
            _StockChartX.ClearAll();
            _StockChartX.Symbol = Symbol;

            _StockChartX.MaxVisibleRecords = 450;

            _StockChartX.BorderBrush = _Config.BorderBrush;
            _StockChartX.ChartScrollerProperties.Background = _Config.Background;
            _StockChartX.FontForeground = _Config.FontForeground;
            _StockChartX.CalendarBackground = _Config.Background;
            _StockChartX.Background = _Config.Background;


            // Two panels are added: the default panel and one placed at the bottom. The price
            // series goes to the top one, the volume series to the bottom one.
            var panelTop = _StockChartX.AddChartPanel();
            panelTop.YAxesBackground = _Config.Background;
            var panelBottom = _StockChartX.AddChartPanel(ChartPanel.PositionType.Bottom);
            panelBottom.YAxesBackground = _Config.Background;

            panelBottom.Background = _Config.Background;
            panelTop.Background = _Config.Background;

            panelTop.MinimizeBox = false;
            panelTop.MaximizeBox = false;
            panelTop.CloseBox = false;

            panelTop.Background = _Config.Background;
            panelTop.TitleBarBackground = _Config.TitleBarBackground;
            panelTop.TitleBarButtonForeground = _Config.TitleBarButtonForeground;
            panelTop.Foreground = _Config.FontForeground;


            panelBottom.Background = _Config.Background;
            panelBottom.TitleBarBackground = _Config.TitleBarBackground;
            panelBottom.TitleBarButtonForeground = _Config.TitleBarButtonForeground;

            // The OHLC call returns the symbol's four price series. All four get the same stroke,
            // up and down colors.
            var series = _StockChartX.AddOHLCSeries(_StockChartX.Symbol, panelTop.Index);
            var volumeSeries = _StockChartX.AddVolumeSeries(_StockChartX.Symbol, panelBottom.Index);

            _StockChartX.ThreeDStyle = false;

            _StockChartX.RightChartSpace = _Config.RightChartSpace;

            series[0].StrokeColor = _Config.StrokeColor;
            series[1].StrokeColor = _Config.StrokeColor;
            series[2].StrokeColor = _Config.StrokeColor;
            series[3].StrokeColor = _Config.StrokeColor;
            series[0].UpColor = _Config.UpColor;
            series[0].DownColor = _Config.DownColor;
            series[1].UpColor = _Config.UpColor;
            series[1].DownColor = _Config.DownColor;
            series[2].UpColor = _Config.UpColor;
            series[2].DownColor = _Config.DownColor;
            series[3].UpColor = _Config.UpColor;
            series[3].DownColor = _Config.DownColor;

            _StockChartX.CandleDownOutlineColor = _Config.CandleDownOutlineColor;

            _StockChartX.CandleUpOutlineColor = _Config.CandleUpOutlineColor;

            volumeSeries.StrokeColor = _Config.StrokeColor;
            volumeSeries.StrokeThickness = _Config.StrokeTickness;

            volumeSeries.UpColor = _Config.VolumeUpColor;
            volumeSeries.DownColor = _Config.VolumeDownColor;

            // Shows only the last 150 records. With 400 records, FirstVisibleRecord becomes 250;
            // with 151 records or fewer, the view is left as it is.
            if (_StockChartX.RecordCount > _InitialVisibleRecords + 1)
                _StockChartX.FirstVisibleRecord = _StockChartX.RecordCount - _InitialVisibleRecords;

            // This later assignment of 5 replaces the configured value set above.
            _StockChartX.RightChartSpace = 5;
            _StockChartX.RealTimeXLabels = true;

            // Gives the price panel three quarters of the chart's current height.
            _StockChartX.SetPanelHeight(0, _StockChartX.ActualHeight*0.75);
            _StockChartX.UseVolumeUpDownColors = _Config.UseVolumeUpDownColors;

            _StockChartX.Melt();

            _StockChartX.OptimizePainting = true;
            _StockChartX.ScalePrecision = _Config.ScalePrecision;
            _StockChartX.Update();
        }

        /// <summary>
        /// Daily bars keep their date. Any other bar size has its date shifted by the provider's
        /// OffsetDateTime. isPartial and updateTitle are passed straight to the chart.
        /// </summary>
        private void AppendData(IPriceHistory element, bool isPartial = false, bool updateTitle = false)
        {
            var date = element.Date;
            if (element.BarSize != BarSize.DALY)
                date = _ChartDataProvider.OffsetDateTime(element.Date);

            _StockChartX.AppendOHLCVValues(
                _StockChartX.Symbol, date, (double?)element.Open, (double?)element.Max, (double?)element.Min, (double?)element.Close, (double?)element.Volume,
                isPartial, updateTitle
                );
        }

        /// <summary>
        /// Groups undrawn trade icons by closest record index and direction, plots one arrow per
        /// group, then repaints. Example: two Long trades and one Short trade at record 10 give one
        /// up arrow with two tooltip lines and one down arrow.
        /// </summary>
        private void UpdateStockChartX()
        {
            if (_TradeIcons != null && _TradeIcons.Any())
            {
                var currentIcons = new Dictionary<int, Dictionary<TradeDirection, List<TradeIcon>>>();

                var validIcons = _TradeIcons.Where(x => !x.Drawn);
                foreach (var tradeIcon in validIcons)
                {
                    var calcedTime = tradeIcon.Date;
                    // Same date rule as AppendData, but decided by the current bar size rather
                    // than by each element.
                    if (_LastBarSize != BarSize.DALY)
                        calcedTime = _ChartDataProvider.OffsetDateTime(calcedTime);

                    var index = _StockChartX.GetClosestIndex(calcedTime);

                    // Only positive indexes are plotted. An icon matching record 0, or a negative
                    // index, stays undrawn and is tried again on the next update.
                    if (index > 0)
                    {
                        if (!currentIcons.ContainsKey(index))
                        {
                            currentIcons[index] = CreateNewIconDict();
                        }

                        tradeIcon.Drawn = true;
                        currentIcons[index][tradeIcon.Direction].Add(tradeIcon);
                    }
                }

                foreach (var current in currentIcons)
                {
                    PlotTradeIcons(current.Key, current.Value);
                }
            }
            _StockChartX.Update();
        }

        #region Button Enabling
        /// <summary>
        /// Update needs unsaved changes and at least one template. Delete needs a template and a
        /// selected combo value.
        /// </summary>
        private void SetButtons()
        {
            barButtonItemUpdate.Enabled = _Modified && (_Templates.Count > 0);
            barButtonItemDeleteTemplate.Enabled = _Templates.Count > 0;
            if (barEditItemTemplate.EditValue == null)
                barButtonItemDeleteTemplate.Enabled = false;
        }
        #endregion

        /// <summary>
        /// Maps each supported bar size to its resource caption. Any other value throws
        /// NotSupportedException, which propagates out of UpdateAvailableBarSizes.
        /// </summary>
        private string BarSizeToString(BarSize barSize)
        {
            switch (barSize)
            {
                case BarSize.DALY:
                    return SR.SE_Daily;
                
                case BarSize.FIF:
                    return SR.SE_FifteenMinutes;

                case BarSize.FIV:
                    return SR.SE_FiveMinutes;

                case BarSize.MIN:
                    return SR.SE_OneMinute;

                case BarSize.HR:
                    return SR.SE_Hourly;
                
                case BarSize.TH:
                    return SR.SE_ThirdtyMinutes;

                default:
                    throw new NotSupportedException("not supported bar size");
            }
        }

        /// <summary>
        /// Rebuilds the bar-size combo from the provider. Each item's value is the BarSize itself,
        /// which repositoryItemComboBoxBars_EditValueChanged casts back.
        /// </summary>
        public void UpdateAvailableBarSizes()
        {
            repositoryItemComboBoxBars.Items.Clear();
            foreach (var bar in _ChartDataProvider.SupportedBarSizes)
            {
                repositoryItemComboBoxBars.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(BarSizeToString(bar), bar));
            }
        }

        #region Properties
        
        /// <summary>
        /// Set from the instrument's ticker. It becomes the chart symbol and the prefix of the
        /// series names looked up in PlotTradeIcons and STLine.
        /// </summary>
        [Browsable(false)]
        internal string Symbol { get; set; }

        /// <summary>
        /// Compared against a fixed string at the start of ClearAndReinitialize. Any other value
        /// turns every rebuild into a no-op.
        /// </summary>
        [Browsable(false)]
        public string Key { get; set; }
        
        [Browsable(false)]
        public bool BarSizeToolStripVisible
        {
            set { barBarSize.Visible = value; }
            get { return barBarSize.Visible; }
        }
    

        public bool TemplatesToolStripVisible
        {
            set { barTemplates.Visible = value; }
            get { return barTemplates.Visible; }
        }


        /// <summary>
        /// Replaces the list reference only. The combo shows the new templates after the next
        /// FillItems, for example at Load.
        /// </summary>
        public List<Template> Templates
        {
            set { _Templates = value; }
        }

        /// <summary>
        /// Always stored, but applied at once only when the chart exists. Otherwise the Load
        /// handler and later rebuilds read it.
        /// </summary>
        public Configuration Configuration
        {
            set
            {
                _Config = value;
                if (_StockChartX != null)
                {
                    SetPanelsColors();
                    _StockChartX.Update();
                }
            }
        }

        /// <summary>
        /// A null value is ignored. Otherwise the selected template is loaded if there is one, else
        /// the saved drawings for the current bar size, and then all panels are recolored. This
        /// reaches the chart, so the control must be loaded.
        /// </summary>
        [Browsable(false)]
        public IChartObjectPersistor ChartObjectPersistor
        {
            set
            {
                if (value != null)
                {
                    _ChartObjects = value;
                    if (!LoadTemplate())
                        LoadObject();
                    SetPanelsColors();
                }
            }
            get { return _ChartObjects; }
        }

        /// <summary>
        /// Hooks the download-module event and fills the bar-size list at once. A null value throws
        /// here.
        /// </summary>
        [Browsable(false)]
        public IStockChartDataProvider ChartDataProvider
        {
            set
            {
                _ChartDataProvider = value;
              
                _ChartDataProvider.QuoteDownloadModuleChanged += ChartDataProviderQuoteDownloadModuleChanged;
                UpdateAvailableBarSizes();
            }
        }

        /// <summary>
        /// Marshals to the context captured at construction. For the current instrument it plots
        /// pending trade icons and applies the same scroll-to-newest step as LoadInstrument.
        /// </summary>
        private void ChartDataProviderQuoteUpdated(object sender, HistoricalUpdateEventArgs e)
        {
            _Context.Post(
                o =>
                {
                    if (e.InstrumentID == _Instrument.ID)
                    {
                        UpdateStockChartX();
                        if (_ExpanderSize != 0)
                        {
                            _StockChartX.LastVisibleRecord = _StockChartX.RecordCount;
                            int firstVisibleRecord = _StockChartX.LastVisibleRecord - _ExpanderSize;
                            _StockChartX.FirstVisibleRecord = firstVisibleRecord < 0 ? 0 : firstVisibleRecord;
                        }
                    }
                }, null);
        }

        /// <summary>
        /// A null value is ignored. Symbol is set before the rebuild because ClearAndReinitialize
        /// copies it into the chart, and LoadInstrument then requests the data.
        /// </summary>
        [Browsable(false)]
        public IHistoricalInstrument Instrument
        {
            set
            {
                if (value == null)
                    return;

                _Instrument = value;

                Symbol = _Instrument.Ticker;
                ClearAndReinitialize();
                LoadInstrument();
            }
            get { return _Instrument; }
        }

        /// <summary>
        /// Keeps at most one live subscription and then asks the provider for data, on demand or
        /// offline according to LoadOnDemand. The subscription exists before the request is issued.
        /// </summary>
        private void LoadInstrument()
        {
            if(_LatestFeedSubscription != null)
                _LatestFeedSubscription.Dispose();

            // Items are moved onto the context current at subscription time. The ID check runs
            // again inside the callback because _Instrument is read at each item and may have
            // changed since filtering.
            _LatestFeedSubscription =
              _ChartDataProvider.HistoricalDataStream.Where(x => x.InstrumentID == _Instrument.ID)
                                .ObserveOn(SynchronizationContext.Current)
                                .Subscribe(x =>
                                           {
                                                if (x.InstrumentID == _Instrument.ID)
                                                {
                                                    // LastElement doubles as the updateTitle flag, so
                                                    // only the final item of a load refreshes the title.
                                                    AppendData(x, false, x.LastElement);
                                                    if (x.LastElement)
                                                    {
                                                        UpdateStockChartX();

                                                        if (_ExpanderSize != 0)
                                                        {
                                                            // Scrolls to the newest record while keeping the
                                                            // window width. A width of 150 on 100 records would
                                                            // give -50, which is clamped to 0.
                                                            _StockChartX.LastVisibleRecord = _StockChartX.RecordCount;
                                                            var firstVisibleRecord = _StockChartX.LastVisibleRecord - _ExpanderSize;
                                                            _StockChartX.FirstVisibleRecord = firstVisibleRecord < 0 ? 0 : firstVisibleRecord;
                                                        }
                                                    }
                                                }
                                           });

            if (LoadOnDemand)
                _ChartDataProvider.LoadOnDemand(_Instrument, _LastBarSize);
            else
                _ChartDataProvider.LoadOfflineData(_Instrument, _LastBarSize);
        }

        /// <summary>
        /// Rebuilds the chart in every case. It returns true only when a real template, not
        /// NullTemplate, is selected and its indicators were loaded, which tells
        /// ChartObjectPersistor not to load drawings as well.
        /// </summary>
        private bool LoadTemplate()
        {
            var selectedItem = barEditItemTemplate.EditValue as Template;
            // Save the chart's drawn objects before the chart is cleared and the template's indicators
            // are loaded, then restore them afterwards. This way the user's drawings survive a template
            // switch. The template data carries only indicators and studies.
            var tempData = _StockChartX.Save(ModulusFE.StockChartX.SerializationTypeEnum.SE_ST_OBJECT);
            ClearAndReinitialize();
            if (selectedItem != null && selectedItem != Template.NullTemplate)
            {
                LoadIndicators(selectedItem.Data);
                _StockChartX.Load(tempData, ModulusFE.StockChartX.SerializationTypeEnum.SE_ST_OBJECT);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the icons sorted by date. A null value makes OrderBy throw ArgumentNullException.
        /// </summary>
        public TradeIcon[] TradeIcons
        {
            set
            {
                _TradeIcons = value.OrderBy(x => x.Date).ToArray();
            }
        }

        /// <summary>
        /// Keeps the field and the check item in step. Setting Checked runs
        /// barCheckItemAutoRefresh_CheckedChanged, which calls this setter again, and the
        /// inequality test ends that round trip.
        /// </summary>
        [Browsable(false)]
        public bool LoadOnDemand
        {
            get { return _LoadOndemand; }
            set
            {
                if (_LoadOndemand != value || barCheckItemLoadOnDemand.Checked != value)
                {
                    _LoadOndemand = value;
                    if (barCheckItemLoadOnDemand.Checked != _LoadOndemand)
                    {
                        barCheckItemLoadOnDemand.Checked = _LoadOndemand;
                    }
                }
            }
        }

        #endregion

        #region Saving and Loading

        public void SaveObjects()
        {
            // Trade arrows are image line studies. They are removed before saving so that only the
            // user's own drawings are persisted for this bar size, and the icons are marked undrawn
            // so that the next update plots them again.
            var tradeIconsTemp = new List<LineStudy>();
            // IsLoaded is the WPF element's loaded state. Before that there is nothing to save.
            if (!_StockChartX.IsLoaded)
                return;

            // Image studies are collected first and removed afterwards, so the collection being
            // enumerated is not changed during the loop.
            foreach (var lineStudy in _StockChartX.LineStudiesCollection)
            {
                if (lineStudy.StudyType == LineStudy.StudyTypeEnum.SE_LS_IMAGE)
                {
                    tradeIconsTemp.Add(lineStudy);
                }
            }
            foreach (var lineStudy in tradeIconsTemp)
            {
                _StockChartX.RemoveObject(lineStudy);
            }
            foreach (var tradeIcon in _TradeIcons)
            {
                tradeIcon.Drawn = false;
            }

            // The saved history is stored per bar size: a new entry is created the first time, and
            // later saves overwrite that entry's Content.
            var data = _StockChartX.Save(ModulusFE.StockChartX.SerializationTypeEnum.SE_ST_HISTORY_ONLY);

            if (ChartObjectPersistor != null && data != null)
            {
                if (!ChartObjectPersistor.ChartObjects.ContainsKey(_LastBarSize))
                {
                    ChartObjectPersistor.CreateNew(_LastBarSize, data);
                }
                else
                {
                    ChartObjectPersistor.ChartObjects[_LastBarSize].Content = data;
                }
            }
       }

        /// <summary>
        /// Loads the drawings saved for the current bar size, if any. It needs ChartObjectPersistor
        /// to be set.
        /// </summary>
        private void LoadObject()
        {
            if (ChartObjectPersistor.ChartObjects.ContainsKey(_LastBarSize))
            {
                _StockChartX.Load(ChartObjectPersistor.ChartObjects[_LastBarSize].Content, ModulusFE.StockChartX.SerializationTypeEnum.SE_ST_HISTORY_ONLY);
            }
        }

        /// <summary>
        /// Applies _Config to the chart and to every panel present, including panels that templates
        /// or indicators created.
        /// </summary>
        private void SetPanelsColors()
        {
            _StockChartX.CalendarBackground = _Config.Background;
            _StockChartX.SetPanelsContainerBackground(_Config.Background);

            foreach (var panel in _StockChartX.PanelsCollection)
            {
                panel.YAxesBackground = _Config.Background;

                panel.Background = _Config.Background;
                panel.TitleBarBackground = _Config.TitleBarBackground;
                panel.TitleBarButtonForeground = _Config.TitleBarButtonForeground;
                panel.Foreground = _Config.FontForeground;
            }

            _StockChartX.CandleDownOutlineColor = _Config.CandleDownOutlineColor;
            _StockChartX.CandleUpOutlineColor = _Config.CandleUpOutlineColor;
        }

        /// <summary>
        /// The indicator-only blob that is stored as Template.Data.
        /// </summary>
        public byte[] SaveIndicators()
        {
            return _StockChartX.Save(ModulusFE.StockChartX.SerializationTypeEnum.SE_ST_INDICATORS_AND_STUDIES);
        }

        /// <summary>
        /// Loads a template blob, then recolors all panels, including those the blob created.
        /// </summary>
        public void LoadIndicators(byte[] data)
        {
            _StockChartX.Load(data, ModulusFE.StockChartX.SerializationTypeEnum.SE_ST_INDICATORS_AND_STUDIES);
            SetPanelsColors();
        }

        /// <summary>
        /// Replaces the icons exactly as given, without the date sort that the TradeIcons setter
        /// applies.
        /// </summary>
        public void SetTradeIcons(TradeIcon[] tradeIcons, string symbol)
        {
            _TradeIcons = tradeIcons;
        }
        #endregion

        #region different mapping methods
        /// <summary>
        /// All four directions are created up front, so UpdateStockChartX can index by any
        /// Direction without a missing-key check.
        /// </summary>
        private Dictionary<TradeDirection, List<TradeIcon>> CreateNewIconDict()
        {
            return new Dictionary<TradeDirection, List<TradeIcon>>()
                   {
                       { TradeDirection.CloseLong, new List<TradeIcon>()},
                       { TradeDirection.CoverShort, new List<TradeIcon>()},
                       { TradeDirection.Long, new List<TradeIcon>()},
                       { TradeDirection.Short, new List<TradeIcon>()}
                   };
        }
        #endregion
        public enum TradeDirection
        {
            Long = 0,
            Short = 1,
            CloseLong = 2,
            CoverShort = 3
        }

        public enum PriceStyle
        {
            Standard = 0,
            Kagi = 1,
            EquiVolume = 2,
            CandleVolume = 3,
            EquiVolumeShadow = 4,
            PointAndfigure = 5,
            Renko = 6,
            ThreeLineBreak = 7,
            HeikinAshi = 8
        }

        #region plotting and drawing icons

        /// <summary>
        /// For each direction with trades, builds a multi-line tooltip, picks the arrow type and
        /// the series it sits on, and places the arrow at that series' value times the
        /// displacement. A Long arrow on a low of 50 sits at 48.5; a Short arrow on a high of 50
        /// sits at 51.5.
        /// </summary>
        private void PlotTradeIcons(int index, Dictionary<TradeDirection, List<TradeIcon>> currentIcons)
        {
            var symbolType = SymbolType.NV_SM_ARROW_DIR_RIGHT;

            var descriptionString = SR.SE_High;
            foreach (var key in currentIcons.Keys)
            {

                var tooltip = "";
                if (currentIcons[key].Count > 0)
                {
                    foreach (var ti in currentIcons[key])
                    {
                        // Short and CloseLong are labeled as sells; Long and CoverShort as buys.
                        // The format puts the price (argument 4) before the date (argument 3).
                        var actionString = key == TradeDirection.Short || key == TradeDirection.CloseLong ? SR.UC_Sell : SR.UC_Buy;
                        tooltip = tooltip + string.Format("{0}: {1} {2:N} - {4} @ {3:g}\n", ti.DisplaySymbol, actionString, ti.Quantity, ti.Date, ti.Price);
                    }


                    var displacement = 1d;
                    if (key == TradeDirection.Long)
                    {
                        symbolType = SymbolType.NV_SM_ARROW_DIR_UP;
                        descriptionString = SR.SE_Low;
                        displacement = 0.97;
                    }
                    else if (key == TradeDirection.CloseLong)
                    {
                        symbolType = SymbolType.NV_SM_ARROW_DIR_LEFT;
                        descriptionString = SR.SE_High;
                        displacement = 1.03;
                    }
                    else if (key == TradeDirection.Short)
                    {
                        symbolType = SymbolType.NV_SM_ARROW_DIR_DOWN;
                        descriptionString = SR.SE_High;
                        displacement = 1.03;
                    }
                    else if (key == TradeDirection.CoverShort)
                    {
                        symbolType = SymbolType.NV_SM_ARROW_DIR_2;
                        descriptionString = SR.SE_Low;
                        displacement = 0.97;
                    }
                    // The arrow is 14 by 14 and cannot be selected. The result is cast to
                    // ImageObject to set the tooltip.
                    var newIcon = _StockChartX.CreateSymbolObject(symbolType, System.Guid.NewGuid().ToString(), 0, new Size(14, 14));
                    if (newIcon != null)
                    {
                        newIcon.Selectable = false;
                        ((ImageObject) newIcon).Tooltip = tooltip;

                        // We set the X, Y positions of the drawing object
                        var fullyQualifiedName = _StockChartX.Symbol + descriptionString;
                        var series = _StockChartX.GetSeriesByName(fullyQualifiedName);
                        // The arrow is positioned only when the high or low series exists and
                        // holds the record index.
                        if (series != null && series.Count > index)
                            newIcon.SetXYValues(0, 0, index, series[index].Value.Value*displacement);
                    }
                }
            }
        }

        #endregion

        #region Events, handlers
        /// <summary>
        /// A new download module may support other bar sizes, so the combo is rebuilt.
        /// </summary>
        private void ChartDataProviderQuoteDownloadModuleChanged(object sender, EventArgs e)
        {
            UpdateAvailableBarSizes();
        }

        /// <summary>
        /// Creates the chart, applies the colors from _Config, places it in elementHost1 and hooks
        /// the panel-close and right-click events. It then fills the template combo, because
        /// Templates may have been set after construction.
        /// </summary>
        private void StockChartXtraUserControl_Load(object sender, EventArgs e)
        {
            _StockChartX = new ModulusFE.StockChartX
                           {
                               SKey = "YOUR_STOCKCHARTX_LICENSE_KEY"
                           };

            _StockChartX.BorderBrush = _Config.BorderBrush;
            _StockChartX.SetPanelsContainerBackground(_Config.Background);
            
            _StockChartX.FontForeground = _Config.FontForeground;
            _StockChartX.CalendarBackground = _Config.Background;
            _StockChartX.Background = _Config.Background;
            _StockChartX.LabelTitle.Foreground = _Config.FontForeground;

            elementHost1.Child = _StockChartX;

            _StockChartX.ChartPanelBeforeClose += _StockChartX_ChartPanelBeforeClose;
            _StockChartX.LineStudyRightClick += _StockChartX_LineStudyRightClick;
            _StockChartX.SeriesRightClick += _StockChartX_SeriesRightClick;

            FillItems();

            SetButtons();
        }

        #region Events for right click menu stuff
        /// <summary>
        /// Closing a panel changes the indicator layout, so the template is marked as modified.
        /// </summary>
        private void _StockChartX_ChartPanelBeforeClose(object sender, ModulusFE.StockChartX.ChartPanelBeforeCloseEventArgs e)
        {
            _Modified = true;
            SetButtons();
        }

        /// <summary>
        /// Converts the click point from panel to chart coordinates and then to screen coordinates
        /// through the host. The study is stored in both menu items' Tag, so their handlers know
        /// which study to act on.
        /// </summary>
        private void _StockChartX_LineStudyRightClick(object sender, ModulusFE.StockChartX.LineStudiesRightClickEventArgs e)
        {
            var position = e.LineStudy.Panel.TranslatePoint(e.Position, _StockChartX);
            var converted = new System.Drawing.Point(Convert.ToInt32(position.X), Convert.ToInt32(position.Y));

            barButtonItemDeleteStudy.Tag = e.LineStudy;
            barButtonItemEdit.Tag = e.LineStudy;
            barButtonItemEdit.Visibility = BarItemVisibility.Always;

            popupMenuLineStudies.ShowPopup(elementHost1.PointToScreen(converted));            
        }

        /// <summary>
        /// Same coordinate steps as for line studies. The clicked series goes into the delete
        /// item's Tag.
        /// </summary>
        private void _StockChartX_SeriesRightClick(object sender, ModulusFE.StockChartX.SeriesRightClickEventArgs e)
        {
            var position = e.Series.Panel.TranslatePoint(e.Position, _StockChartX);
            var converted = new System.Drawing.Point(Convert.ToInt32(position.X), Convert.ToInt32(position.Y));

            barButtonItemDeleteSeries.Tag = e.Series;
            popupMenuSeries.ShowPopup(elementHost1.PointToScreen(converted));
        }
        #endregion

        #region Ribbon Menu
        #region Indicators

        /// <summary>
        /// Marks the template as modified, then finds the indicator whose text matches the clicked
        /// item. Overlays go on the first panel; other indicators get a new panel.
        /// </summary>
        private void barListItemIndicators_ListItemClick(object sender, ListItemClickEventArgs e)
        {
            _Modified = true;
            StockChartX_IndicatorsParameters.IndicatorParameters ip = null;
            foreach (StockChartX_IndicatorsParameters.IndicatorParameters parameters in StockChartX_IndicatorsParameters.Indicators)
            {
                if (parameters.ToString() == barListItemIndicators.Strings[e.Index])
                {
                    ip = parameters;
                    break;
                }
            }
            if (ip != null)
            {
                var indicatorCount = _StockChartX.GetIndicatorCountByType(ip.IndicatorType);
                // The name gets the number of indicators of that type already present. A third
                // indicator of one type gets the suffix 2.
                var name = ip.IndicatorRealName + ((indicatorCount > 0) ? indicatorCount.ToString() : "");
                var toAdd =
                _StockChartX.IsOverlayIndicator(ip.IndicatorType) ? _StockChartX.GetPanelByIndex(0) : _StockChartX.AddChartPanel();
                // A null panel means the chart had no room for a new one, so the user is told and
                // nothing is added.
                if (toAdd == null)
                {
                    XtraMessageBox.Show(SR.CH_NoSpace, SR.CH_NotEnoughSpace, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                toAdd.Background = _Config.Background;
                toAdd.TitleBarBackground = _Config.TitleBarBackground;
                toAdd.TitleBarButtonForeground = _Config.TitleBarButtonForeground;
                toAdd.YAxesBackground = _Config.Background;
                _StockChartX.AddIndicator(ip.IndicatorType, name, toAdd, false);
                _StockChartX.Update();
            }
            SetButtons();
        }

        #endregion

        #region Zooming
        private void barButtonItemZoomIn_ItemClick(object sender, ItemClickEventArgs e)
        {
            _StockChartX.ZoomIn(2);
        }

        private void barButtonItemZoomOut_ItemClick(object sender, ItemClickEventArgs e)
        {
            _StockChartX.ZoomOut(2);
        }

        private void barButtonItemZoomReset_ItemClick(object sender, ItemClickEventArgs e)
        {
            _StockChartX.ResetZoom();
        }
        #endregion

        #region Grid and 3D
        /// <summary>
        /// Each grid and 3D handler stores the flag even before the chart exists, and applies it
        /// only once the chart exists.
        /// </summary>
        private void barCheckItemShowX_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            var check = sender as BarCheckItem;
            if (check != null)
            {
                _ShowX = check.Checked;
                if (_StockChartX != null) _StockChartX.XGrid = _ShowX;
            }
        }

        private void barCheckItemShowY_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            var check = sender as BarCheckItem;
            if (check != null)
            {
                _ShowY = check.Checked;
                if (_StockChartX != null) _StockChartX.YGrid = _ShowY;
            }
        }

        private void barCheckItem3D_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            var check = sender as BarCheckItem;
            if (check != null)
            {
                _3D = check.Checked;
                if (_StockChartX != null) 
                    _StockChartX.ThreeDStyle = _3D;
            }
        }
        #endregion
   
        #region Studies
        /// <summary>
        /// The clicked item's Tag names the study type. Every drawing button shares this handler.
        /// </summary>
        private void barButtonItemTrendLine_ItemClick(object sender, ItemClickEventArgs e)
        {
            var studyName = e.Item.Tag.ToString();

            LineStudy.StudyTypeEnum studyType;
            object[] argsArray = { };

            var thickness = 1.0;

            if (studyName == "ImageFromFile")
            {
                studyType = LineStudy.StudyTypeEnum.SE_LS_IMAGE;
                if (studyName == "ImageFromFile")
                {
                    argsArray = new object[] { "Images\\smiley.bmp" };
                }

            }
            else
            {
                // The Tag must be a member name of StudyTypeEnum; any other text makes Enum.Parse
                // throw.
                studyType =
                (LineStudy.StudyTypeEnum) Enum.Parse(typeof(LineStudy.StudyTypeEnum), studyName);

                if (studyType == LineStudy.StudyTypeEnum.SE_LS_STATIC_TEXT)
                {
                    argsArray = new object[] {false, true, "d"};
                }
                else if (studyType == LineStudy.StudyTypeEnum.SE_LS_TEXTBOX)
                {
                    argsArray = new Object[] {"Some text for testing"};
                    thickness = 12;
                }
            }
            // Repeats get numbered: a second study of one type gets the suffix 1, a third gets 2.
            var newName = studyType.ToString();
            var studyCount = _StockChartX.GetLineStudyCountByType(studyType);
            if (studyCount > 0)
                newName += studyCount;

            var newStudy = _StockChartX.AddLineStudy(studyType, newName, Brushes.Red, argsArray);
            newStudy.StrokeThickness = thickness;

            if (newStudy.GetType() == typeof(StaticText))
            {
                ((StaticText) newStudy).Text = "Some other text for testing";
            }
            // Shapes get a left-to-right yellow, steel-blue and blue gradient at 30% opacity.
            if (newStudy is IShapeAble)
            {
                ((IShapeAble) newStudy).Fill = new LinearGradientBrush
                                               {
                                                   Opacity = 0.3,
                                                   StartPoint = new Point(0, .5),
                                                   EndPoint = new Point(1, .5),
                                                   GradientStops = new GradientStopCollection
                                                                   {
                                                                       new GradientStop(Colors.Yellow, 0.0),
                                                                       new GradientStop(Colors.LightSteelBlue, 0.5),
                                                                       new GradientStop(Colors.Blue, 1.0)
                                                                   }
                                               };
            }
        }

        #endregion

        #region Price Styles
        /// <summary>
        /// Finds the enum value whose name matches the clicked text. With no match the style stays
        /// at the enum's zero value.
        /// </summary>
        private void barListItemPriceStyles_ListItemClick(object sender, ListItemClickEventArgs e)
        {
            PriceStyleEnum priceStyle = 0;
            foreach (var envValue in Enum.GetValues(typeof(PriceStyleEnum)))
            {
                if (envValue.ToString() == barListItemPriceStyles.Strings[e.Index])
                {
                    priceStyle = (PriceStyleEnum)envValue;
                    break;
                }
            }
            _StockChartX.PriceStyle = priceStyle;
            _StockChartX.Update();
        }

        #endregion

        #region Bar Sizes
        /// <summary>
        /// Saves drawings under the old bar size before switching, then rebuilds, restores the
        /// drawings saved for the new size and asks for offline data. The existing subscription
        /// still matches the instrument, so the new bars arrive through it.
        /// </summary>
        private void repositoryItemComboBoxBars_EditValueChanged(object sender, EventArgs e)
        {
            var editor = sender as ComboBoxEdit;

            if (editor != null && (BarSize)editor.EditValue != _LastBarSize)
            {
                SaveObjects();
                _LastBarSize = (BarSize) editor.EditValue;
                ClearAndReinitialize();
                LoadObject();
                SetPanelsColors();

                _ChartDataProvider.LoadOfflineData(Instrument, _LastBarSize);
            }
        }

        #endregion

        #region Right Click Options
        /// <summary>
        /// Opens the properties form on the list of the right-clicked study's properties, and
        /// repaints only when it closes with OK.
        /// </summary>
        private void barButtonItemEdit_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (var itemPropertiesForm = new StudyPropertiesXtraForm(((LineStudy)e.Item.Tag).Properties.ToList()))
            {
                if (itemPropertiesForm.ShowDialog() == DialogResult.OK)
                {
                    _StockChartX.Update();
                }
            }
        }
        #endregion

        #region Templates

        /// <summary>
        /// The name form receives the existing names. A new template gets ID -1, is added and
        /// selected, and the host is notified.
        /// </summary>
        private void barButtonItemSaveTemplate_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (var f =
                new TemplateNameXtraForm(_Templates.Select(item => item.Name).ToList()))
            {
                if(f.ShowDialog() == DialogResult.OK)
                {
                    var template = new Template { ID = -1, Data = SaveIndicators(), Name = f.TemplateName };
                    _Templates.Add(template);
                    FillItems();
                    // Setting EditValue also runs barEditItemTemplate_EditValueChanged, which
                    // rebuilds the chart from the selected template and reloads the instrument.
                    barEditItemTemplate.EditValue = template;
                    if (ChangedEvent != null)
                        ChangedEvent(this, new TemplateChangedEventArgs(template, TemplateChangedEventArgs.Type.New));

                    _Modified = false;
                }
            }

            SetButtons();
        }

        /// <summary>
        /// Removes the selected template, tells the host and rebuilds the combo. It then selects
        /// and applies the first remaining template, or NullTemplate when none are left.
        /// </summary>
        private void barButtonItemDeleteTemplate_ItemClick(object sender, ItemClickEventArgs e)
        {
            var template = barEditItemTemplate.EditValue as Template;
            if (template != null)
            {
                _Templates.Remove(template);
                if (ChangedEvent != null)
                    ChangedEvent(this, new TemplateChangedEventArgs(template, TemplateChangedEventArgs.Type.Delete));

                repositoryItemComboBoxTemplates.Items.Clear();
                repositoryItemComboBoxTemplates.Items.Add(Template.NullTemplate);
                repositoryItemComboBoxTemplates.Items.AddRange(_Templates);
                if (_Templates.Count > 0)
                {
                    barEditItemTemplate.EditValue = _Templates[0];
                    ClearAndReinitialize();
                    LoadIndicators(_Templates[0].Data);
                }
                else
                {
                    barEditItemTemplate.EditValue = Template.NullTemplate;
                    ClearAndReinitialize();
                }
            }
            SetButtons();
        }

        /// <summary>
        /// Overwrites the selected template's data with the current indicators. NullTemplate is
        /// never written; the modified flag is cleared in any case.
        /// </summary>
        private void barButtonItemUpdate_ItemClick(object sender, ItemClickEventArgs e)
        {
            var template = barEditItemTemplate.EditValue as Template;
            if (template != null && template != Template.NullTemplate)
            {
                template.Data = SaveIndicators();
                if (ChangedEvent != null)
                    ChangedEvent(this, new TemplateChangedEventArgs(template, TemplateChangedEventArgs.Type.Modified));
            }

            _Modified = false;
            SetButtons();
        }

        /// <summary>
        /// A template switch clears the chart in LoadTemplate, so LoadInstrument must run
        /// afterwards to subscribe again and reload the bars.
        /// </summary>
        private void barEditItemTemplate_EditValueChanged(object sender, EventArgs e)
        {
            SetButtons();
            LoadTemplate();
            LoadInstrument();
        }
        #endregion

        #region Right Click - Delete options
        private void barButtonItemDeleteStudy_ItemClick(object sender, ItemClickEventArgs e)
        {
            var lineStudy = e.Item.Tag as LineStudy;
            if (lineStudy != null)
            {
                _StockChartX.RemoveObject(lineStudy);
            }
        }

        private void barButtonItemDeleteSeries_ItemClick(object sender, ItemClickEventArgs e)
        {
            var series = e.Item.Tag as Series;
            if (series != null)
            {
                _StockChartX.RemoveSeries(series);
                _StockChartX.Update();
            }
        }

        #endregion

      
        #region Refreshing

        /// <summary>
        /// Routes through the LoadOnDemand setter, which keeps the field and the check item in
        /// step.
        /// </summary>
        private void barCheckItemAutoRefresh_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            LoadOnDemand = ((BarCheckItem) e.Item).Checked;
        }

        private void barButtonItemBackfill_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Runs the on-demand load on the thread pool. The bars arrive through the subscription,
        /// which ObserveOn moves back to the UI context.
        /// </summary>
        private void barButtonItemRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            Task.Factory.StartNew(
                () => _ChartDataProvider.LoadOnDemand(Instrument, _LastBarSize));
        }

        #endregion

        #endregion
        #endregion
    }
}
