/*
 * Draws a daily bar chart of values computed from the filtered positions and overlays a line that
 * sums those values over time. OnRedraw computes the daily list on a worker task. Then, on the UI
 * scheduler, it binds the list to a bar series and adds the line built by CreateRunningSeries,
 * while faults go to the exception report. The two series are told apart by their Tag constants.
 * When the common ScaleMode or DateTimeMeasurementUnit changes, only the line is rebuilt, from the
 * list still bound to the bar series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;
using Task = System.Threading.Tasks.Task;
using TaskScheduler = System.Threading.Tasks.TaskScheduler;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class RMultipleCumulativeChartControl : XtraChartBaseControl<RMultipleCumulativeChartSettings>
    {
        #region Depended Components

        /// <summary>
        /// Tag values that mark the bar and running series so GetSeriesByTag can find them later;
        /// the property-changed handler depends on them to replace only the running line.
        /// </summary>
        private const string _BarSeries = "BARSERIES";
        private const string _RunningSeries = "RUNNING";

        #endregion Depended Components

        #region Constructor

        public RMultipleCumulativeChartControl(ISettingsService settingsService)
            : base(settingsService)
        {
            InitializeComponent();
            // Axis types are fixed at construction; OnRedraw sets the X type to DateTime again
            // before building the series.
            _XAxisType = AxisType.DateTime;
            _YAxisType = AxisType.Number;
        }

        #endregion Constructor

        #region Drawing Methods

        /// <summary>
        /// Draw in order to {<see cref="_Settings"/> , <see cref="_DataProvider"/> }.
        /// </summary>
        protected override Task OnRedraw()
        {
            // The calculation runs off the UI thread under the shared application token, so a
            // cancel request turns the task Canceled instead of letting stale results reach the
            // chart.
            Task<List<DateAndValue>> runTask = Task.Factory.StartNew(
            () =>
            {

                var res = new RMultipleCumulative().CreateDailySeries(_DataProvider.FilterPositions());

                // Cancellation support so achieved pseudo-synchronization with background task!
                // source: https://msdn.microsoft.com/ru-ru/library/dd997396(v=vs.110).aspx
                AppState.CancellationToken.ThrowIfCancellationRequested();
                return res;

            }, AppState.CancellationToken);

            // Runs on the UI scheduler and only when the calculation finished normally, because it
            // touches chart objects and reads result.Result.
            Task assignToChart = runTask.ContinueWith(result =>
            {
                Title = StringResources.GetNgRMultipleCumulative();
                _XAxisType = AxisType.DateTime;

                // The bar series keeps the computed list as its DataSource, which the
                // property-changed handler later casts back to List<DateAndValue>.
                Series barSeries = new Series(Title, ViewType.Bar);
                barSeries.Tag = _BarSeries;
                barSeries.DataSource = result.Result;
                barSeries.ArgumentDataMember = "Date";
                barSeries.ValueDataMembers.AddRange("Value");
                // Clearing first keeps repeated redraws from stacking old bar and line series on
                // the chart.
                _Chart.Series.Clear();
                _Chart.Series.Add(barSeries);

                // With no diagram the method returns here, so the chart keeps only the bar series,
                // and the running line and ReloadCommonSettings are skipped for this redraw.
                var diagram = (XYDiagram)_Chart.Diagram;
                if (null == diagram)
                { return; }

                diagram.AxisX.Title.Text = StringResources.GetChDate();
                diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.False;
                diagram.AxisX.VisualRange.Auto = true;

                diagram.AxisY.Title.Text = Title;
                diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.False;
                diagram.AxisY.VisualRange.Auto = true;
                diagram.AxisY.WholeRange.Auto = true;
                diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;
                diagram.EnableAxisXZooming = true;
                diagram.EnableAxisXScrolling = true;
                diagram.EnableAxisYZooming = true;
                diagram.EnableAxisYScrolling = true;

                // The line is built from the same list as the bars, grouped by the current common
                // scale settings.
                _Chart.Series.Add(CreateRunningSeries(result.Result,
                                                      _CommonChartSettings.ScaleMode,
                                                      _CommonChartSettings.DateTimeMeasurementUnit));
                ReloadCommonSettings();

            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);

            Task errorCatcher = runTask.ContinueWith(result =>
            {
                UiFeedbackHost.ShowExceptionReport(result.Exception);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);

            // Completes when both continuations have run or been cancelled; on cancellation both
            // are cancelled and it still completes.
            return Task.Factory.ContinueWhenAll(new[] { assignToChart, errorCatcher }, tasks => { });
        }

        /// <summary>
        /// Builds, set other settings
        /// <seealso cref="XtraChartBaseControl{TSettings}.ReloadSpecificSettings"/>
        /// </summary>
        /// <param name="propertyName"> Name of property of SpecificSettings which has been changed</param>
        protected override void ReloadSpecificSettings(string propertyName = "")
        {
        }

        /// <summary>
        /// <seealso cref="XtraChartBaseControl{TSettings}._CommonChartSettings_PropertyChanged"/>
        /// </summary>
        protected override void _CommonChartSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base._CommonChartSettings_PropertyChanged(sender, e);

            if (e.PropertyName == "DateTimeMeasurementUnit" ||
                e.PropertyName == "ScaleMode")
            {

                // Any existing running line is removed first, so each settings change leaves
                // exactly one line on the chart.
                Series wasRunning = GetSeriesByTag(_RunningSeries);
                if (null != wasRunning)
                {
                    _Chart.Series.Remove(wasRunning);
                }

                Series barSeries = GetSeriesByTag(_BarSeries);

                // Before the first successful redraw there is no bar series, so the change only
                // removes a line, if any.
                if (null != barSeries)
                {
                    var runningSeries = CreateRunningSeries((List<DateAndValue>)barSeries.DataSource,
                                                            _CommonChartSettings.ScaleMode,
                                                            _CommonChartSettings.DateTimeMeasurementUnit);
                    _Chart.Series.Add(runningSeries);
                }

            }
        }

        private Series GetSeriesByTag(string tag)
        {
            // Returns the first series whose Tag equals the given tag, or null when none matches.
            foreach (Series Serie in _Chart.Series)
            {
                if ((string)Serie.Tag == tag)
                {
                    return Serie;
                }
            }
            return null;
        }

        private Series CreateRunningSeries(List<DateAndValue> data,
                                           ScaleMode scaleMode,
                                           DateTimeMeasureUnit unit)
        {
            var runningSeries = new Series(StringResources.GetNgRMultipleCumulative(), ViewType.Line);
            runningSeries.Tag = _RunningSeries;

            // Sums values per grouped date; a dictionary does not keep key order, so the keys are
            // sorted below.
            Dictionary<DateTime, decimal> byScaleMode = new Dictionary<DateTime, decimal>();

            DateTime currentDate;
            foreach (DateAndValue item in data)
            {
                // In non-Continuous modes the date is bucketed by
                // CumulativePnLChartControl.GetPointDate for the chosen unit, so several days can
                // fall on one key; Continuous keeps each item's own date.
                if (scaleMode != ScaleMode.Continuous)
                {
                    currentDate = CumulativePnLChartControl.GetPointDate(item.Date, unit);
                }
                else // scaleMode == Continuous
                {
                    currentDate = item.Date;
                }

                // First value on a date creates the entry, later ones add to it. Example in
                // Continuous mode: (D1, 2), (D2, -1), (D1, 0.5) gives D1 = 2.5 and D2 = -1.
                if (!byScaleMode.ContainsKey(currentDate))
                {
                    byScaleMode[currentDate] = item.Value;
                }
                else
                {
                    byScaleMode[currentDate] += item.Value;
                }
            }

            List<DateAndValue> series = new List<DateAndValue>();
            decimal accumulator = 0;
            // Running total in ascending date order; the example above yields points (D1, 2.5) and
            // (D2, 1.5). Empty input gives an empty series.
            foreach (DateTime date in byScaleMode.Keys.OrderBy(k => k))
            {
                accumulator += byScaleMode[date];
                series.Add(new DateAndValue(date, accumulator));
            }

            // Points on a weekend are moved to the following Monday: Saturday plus two days,
            // Sunday plus one. A Saturday already shifted to Monday does not match the Sunday
            // test.
            foreach (var item in series)
            {
                if (item.Date.DayOfWeek == DayOfWeek.Saturday)
                {
                    item.Date = item.Date.AddDays(2);
                }

                if (item.Date.DayOfWeek == DayOfWeek.Sunday)
                {
                    item.Date = item.Date.AddDays(1);
                }
            }

            runningSeries.DataSource = series;

            runningSeries.ArgumentDataMember = "Date";
            runningSeries.ValueDataMembers.AddRange("Value");

            return runningSeries;
        }

        #endregion Drawing Methods

        #region Other Methods

        /// <summary>
        /// Releases the designer container before the base control disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Other Methods

        #region Accessors

        #endregion Accessors

        #region Auto-Generated Code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion Auto-Generated Code
    }
}
