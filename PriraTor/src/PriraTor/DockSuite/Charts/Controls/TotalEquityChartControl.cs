/*
 * Draws one equity-over-time series for each account on a DevExpress chart. The data comes from
 * the data provider's filtered equities, grouped by account ID, and each account series carries a
 * simple moving average indicator. When more than one account has data and aggregation plotting is
 * on, an extra series tagged AGGREGATION shows, for each date, the sum of the series currently
 * checked in the legend. That series is rebuilt on redraw, on a legend toggle and on a
 * PlotAggregation change. Other settings changes either retune the moving averages kept in a
 * shared list, or switch series between area and line views and apply area transparency.
 */
using DevExpress.Utils;
using DevExpress.XtraCharts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework;
using PriraTor.Framework.Calculation;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class TotalEquityChartControl : XtraChartBaseControl<TotalEquityChartSettings>
    {
        /// <summary>
        /// Marks the summed series so it can be found, removed and kept out of its own inputs.
        /// </summary>
        private const string AGGREGATION_TAG = "AGGREGATION";
        IAccountDatabaseService _accountDatabaseService;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds one indicator per account series; filled in OnRedraw and updated in place by
        /// SetSMA.
        /// </summary>
        readonly List<SimpleMovingAverage> _SimpleMovingAverages = new List<SimpleMovingAverage>();

        public TotalEquityChartControl(ISettingsService settingsService) : base(settingsService)
        {
            this.InitializeComponent();
            _XAxisType = AxisType.DateTime;
            _YAxisType = AxisType.Price;
        }

        public IAccountDatabaseService _AccountDatabaseService { get => _accountDatabaseService; set => _accountDatabaseService = value; }

        protected override Task OnRedraw()
        {
            if (DesignMode)
            {
                return Task.CompletedTask;
            }
            _Chart.Series.Clear();
            // Accounts are keyed by ID; ToDictionary throws on duplicate IDs, and an equity whose
            // AccountID has no account here makes the lookups below throw KeyNotFoundException.
            Dictionary<long, Framework.ModelExtension.AccountExt> accounts = _AccountDatabaseService.GetAll().ToDictionary(a => a.ID);
            Dictionary<long, IEquity[]> equities = _DataProvider.FilterEquities()
                                                                         .GroupBy(e => e.AccountID)
                                                                         .ToDictionary(g => g.Key, g => g.ToArray());
           
            _SimpleMovingAverages.Clear();
            // Only accounts with at least one filtered equity get a series.
            foreach (KeyValuePair<long, IEquity[]> kvp in equities)
            {
                Series series = new Series(accounts[kvp.Key].Name, _SpecificSettings.AreaLine ? ViewType.Area : ViewType.Line);
                series.DataSource = kvp.Value;
                series.ArgumentDataMember = "Date";
                // "Date" and "Value" name the IEquity properties that DevExpress binds as argument
                // and value.
                series.ValueDataMembers.AddRange(new string[] { "Value" });
                series.ValueScaleType = ScaleType.Numerical;
                series.ArgumentScaleType = ScaleType.DateTime;
                series.ToolTipPointPattern = "{V:$0.00}";
                series.LabelsVisibility = _CommonChartSettings.ShowLabels ? DefaultBoolean.True : DefaultBoolean.False;
                _Chart.Series.Add(series);
                XYDiagram2DSeriesViewBase seriesView = series.View as XYDiagram2DSeriesViewBase;
                SimpleMovingAverage SMA = new SimpleMovingAverage();
                // The account name stored as the Tag becomes the prefix of the indicator name in
                // SetSMA.
                SMA.Tag = accounts[kvp.Key].Name;
                _SimpleMovingAverages.Add(SMA);
                seriesView.Indicators.Add(SMA);
            }

            // With a single account the sum would just repeat that account's line, so aggregation
            // is only allowed for two or more.
            _SpecificSettings.AggregationEnabled = equities.Count > 1;
            XYDiagram diagram = _Chart.Diagram as XYDiagram;
            if (diagram != null)
            {
                diagram.AxisX.Title.Text = StringResources.GetChDate();
                diagram.AxisX.Title.Visibility = DefaultBoolean.True;
                diagram.AxisX.VisualRange.Auto = true;
                diagram.AxisY.Title.Text = StringResources.GetChTotalEquity();
                diagram.AxisY.Title.Visibility = DefaultBoolean.True;
                diagram.AxisY.VisualRange.Auto = true;
                diagram.AxisY.WholeRange.Auto = true;
                diagram.AxisY.WholeRange.AlwaysShowZeroLevel = false;
                diagram.EnableAxisXZooming = true;
                diagram.EnableAxisXScrolling = true;
                diagram.EnableAxisYZooming = true;
                diagram.EnableAxisYScrolling = true;
                this.Title = StringResources.GetChTotalEquity();
                _Chart.Legend.UseCheckBoxes = true;
                _Chart.LegendItemChecked += _Chart_LegendItemChecked;
                // Runs after all account series exist, so their legend check states can be read.
                ReplotAggregatedSeries();
                SetSMA();
            }
            return Task.CompletedTask;
        }

        private void _Chart_LegendItemChecked(object sender, LegendItemCheckedEventArgs e)
        {
            this.ReplotAggregatedSeries();
        }

        private void ReplotAggregatedSeries()
        {
            // Only checked account series feed the sum; the old aggregation series is excluded so
            // it is never summed into itself.
            Series[] onSeries = _Chart.Series.ToArray().Where(p => p.CheckedInLegend && (string)p.Tag != AGGREGATION_TAG).ToArray();
            Series currentAggregationSeries = _Chart.Series.ToArray().Where(p => (string)p.Tag == AGGREGATION_TAG).FirstOrDefault();
            if (currentAggregationSeries != null)
            {
                // Removing first means each call leaves at most one aggregation series, and
                // unchecking down to one series leaves none.
                _Chart.Series.Remove(currentAggregationSeries);
            }
            if (onSeries.Count() > 1 && this._SpecificSettings.PlotAggregation && _SpecificSettings.AggregationEnabled )
            {
                // The cast back to IEquity[] holds because OnRedraw bound each account series to
                // an array.
                List<DateAndValue> aggregationValues = this.AggregateSeries(onSeries.Select(e => (IEquity[])e.DataSource)).ToList();
                Series series = new Series(StringResources.GetChAggregation(), _SpecificSettings.AreaLine ? ViewType.Area : ViewType.ScatterLine);
                series.Tag = AGGREGATION_TAG;
                series.DataSource = aggregationValues;
                series.ArgumentDataMember = "Date";
                series.ArgumentScaleType = ScaleType.DateTime;
                series.ValueDataMembers.AddRange(new[] { "Value" });
                series.ValueScaleType = ScaleType.Numerical;
                series.ToolTipPointPattern = "{V:$0.00}";
                series.LabelsVisibility = _CommonChartSettings.ShowLabels ? DefaultBoolean.True : DefaultBoolean.False;
                series.ChangeView(_SpecificSettings.AreaLine ? ViewType.Area : ViewType.ScatterLine);
                _Chart.Series.Add(series);
            }
        }

        IEnumerable<DateAndValue> AggregateSeries(IEnumerable<IEquity[]> equityList)
        {
            // Each input becomes a date-to-value map; two equities in one array with the same Date
            // make ToDictionary throw.
            List<Dictionary<DateTime, decimal>> dictionaries = equityList.Select(val => val.ToDictionary(p => p.Date, p => p.Value))
                                                                          .ToList();
            // The union of all dates, ascending, so a date present in any series gets a point.
            List<DateTime> dates = dictionaries
                .SelectMany(p => p.Keys).Distinct().OrderBy(p => p).ToList();

            foreach (DateTime date in dates)
            {
                // A missing date counts as zero, not the last known value: A {Jan1:100, Jan2:110}
                // and B {Jan2:50} yield Jan1 100, Jan2 160.
                decimal total = 0;
                foreach (Dictionary<DateTime, decimal> dictionary in dictionaries)
                {
                    if (dictionary.TryGetValue(date, out var value))
                    {
                        total += value;
                    }
                }
                // Yielded lazily; the caller's ToList materializes the sequence before binding.
                yield return new DateAndValue() { Date = date, Value = total };
            }
        }

        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            // A PlotAggregation change only touches the summed series.
            if (propertyName== "PlotAggregation")
            {
                ReplotAggregatedSeries();
                return;
            }
            // These two properties only retune existing indicators, without rebuilding series.
            if (propertyName=="MovingAverageDays" || propertyName=="ShowMovingAverage")
            {
                SetSMA();
                return;
            }
            // Any other property name, including the empty default, reapplies the view type and
            // transparency.
            foreach (Series series in _Chart.Series)
            {
                // && binds tighter than ||, so a series changes view only when its current view
                // disagrees with AreaLine.
                if (series.View is AreaSeriesView && !_SpecificSettings.AreaLine || series.View is LineSeriesView && _SpecificSettings.AreaLine)
                {
                    series.ChangeView(_SpecificSettings.AreaLine ? ViewType.Area : ViewType.Line);
                }
                AreaSeriesView asv = series.View as AreaSeriesView;
                if (asv != null)
                {
                    // Convert.ToByte throws OverflowException for values outside 0 to 255.
                    asv.Transparency = Convert.ToByte(this._SpecificSettings.Transparency);
                }
            }
        }

        private void SetSMA()
        {
            foreach (SimpleMovingAverage SMA in _SimpleMovingAverages)
            {
                // The averaging window is counted in data points of the series.
                SMA.PointsCount = _SpecificSettings.MovingAverageDays;
                SMA.Visible = _SpecificSettings.ShowMovingAverage;
                // For an account named "Main" and 20 days this gives "Main_SMA20".
                SMA.Name = string.Format("{0}_SMA{1}",SMA.Tag, _SpecificSettings.MovingAverageDays);
                SMA.ShowInLegend = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is only disposed on explicit disposal, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
