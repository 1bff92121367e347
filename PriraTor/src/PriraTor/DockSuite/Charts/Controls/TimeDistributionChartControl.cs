/*
 * Picks one of four time groupings from the panel settings, builds that grouping off the UI thread
 * through the injected distribution engine, and binds the resulting list to the chart back on the
 * UI scheduler. OnRedraw sends control to a Plot method for the chosen grouping. Each Plot method
 * reads the virtual account, starts a background task that filters positions and builds the rows,
 * then attaches continuations that either bind the rows or report the exception. BindChart then
 * chooses between a single bar series and a profit/loss pair of full-stacked series, sets the Y
 * axis type to match, and applies shared axis and zoom settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraCharts;
using PriraTor.ServiceModel;
using PriraTor.Framework.Calculation.Reports;
using static PriraTor.Framework.Calculation.Reports.TimeDistribution;
using PriraTor.DockSuite.Charts.ChartSettings;

namespace PriraTor.DockSuite.Charts.Controls
{
    /// <summary>
    /// The generic argument ties the base control to TimeDistributionChartSettings, read through
    /// _SpecificSettings for the grouping, PnL, date, pips and stacking switches.
    /// </summary>
    public class TimeDistributionChartControl : StackedXtraChartBaseControl<TimeDistributionChartSettings>
    {
        /// <summary>
        /// Called only from the background tasks started by the Plot methods, never on the UI
        /// thread.
        /// </summary>
        private readonly ITimeDistribution _TimeDistributionEngine;
        private IContainer components;

        /// <summary>
        /// The X axis is qualitative because each bucket is a category rather than a point on a
        /// continuous scale; the Y axis starts as price and is set again on every bind.
        /// </summary>
        public TimeDistributionChartControl(ITimeDistribution profitDistribution, ISettingsService settingsService) : base(settingsService)
        {
            this._TimeDistributionEngine = profitDistribution;                       
            InitializeComponent();

            this._XAxisType = AxisType.Qualitative;
            this._YAxisType = AxisType.Price;
        }

        #region XtraChartBaseControl

        /// <summary>
        /// Returns an already completed task at once, while the load and bind finish later on the
        /// UI scheduler, so a caller awaiting it does not wait for the chart to fill. A
        /// DistributionType outside the four cases leaves the chart as it was.
        /// </summary>
        protected override Task OnRedraw()
        {
            var title = _SpecificSettings.UseNetPnL ? UiStrings.NetPnL() : UiStrings.PnL();

            // In the designer no data provider or engine work is started.
            if (this.DesignMode)
                return Task.CompletedTask;

            switch (this._SpecificSettings.DistributionType)
            {
                case TimeDistributionChartSettings.DistType.DaysOfWeek:
                    PlotDayOfWeek(_UIScheduler, title);
                    break;

                case TimeDistributionChartSettings.DistType.DaysOfMonth:
                    PlotDayOfMonth(_UIScheduler, title);
                    break;

                case TimeDistributionChartSettings.DistType.HoursOfDay:
                    PlotHourOfDay(_UIScheduler, title);
                    break;

                case TimeDistributionChartSettings.DistType.MonthsOfYear:
                    PlotMonthOfYear(_UIScheduler, title);
                    break;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Any settings change, whatever the property name, triggers a full redraw that recomputes
        /// the distribution.
        /// </summary>
        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            this.Redraw();
        }
        #endregion

        private void PlotDayOfWeek(TaskScheduler uiScheduler, string title)
        {
            // Without a data provider there is nothing to filter, so the chart keeps its previous
            // series.
            if (_DataProvider == null)
                return;

            // The virtual account is read on the calling thread before the task starts, whereas
            // FilterPositions and the settings are read inside the task on a pool thread.
            var virtualAccount = _DataProvider.VirtualAccount;

            // The engine receives the filtered positions plus the NetPnL, open-date and pips
            // switches. The shared token stops the task only if it is cancelled before the
            // delegate starts, because the delegate itself never checks it.
            var loadTask = Task<List<DayOfWeekDistribution>>.Factory.StartNew(()
                    => this._TimeDistributionEngine.CreateDayOfWeekDistribution
                        (
                            this._DataProvider.FilterPositions()
                            , this._SpecificSettings.UseNetPnL
                            , this._SpecificSettings.UseOpenDate
                            , this._SpecificSettings.InPips
                            , virtualAccount
                        )
                , ServiceLocator.CancellationToken);

            // Two separate continuations hang on the load task: binding runs only after success
            // and exception handling only after a fault, both on the UI scheduler so chart and
            // error UI are touched from the UI thread. "Day" must name a member of each
            // DayOfWeekDistribution row.
            loadTask.ContinueWith(result => BindChart(title, result.Result, "Day", UiStrings.DayOfWeek()), ServiceLocator.CancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
            loadTask.ContinueWith(result => AppServices.HandleException(result.Exception), ServiceLocator.CancellationToken, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
        }

        private void PlotDayOfMonth(TaskScheduler uiScheduler, string title)
        {
            if (_DataProvider == null)
                return;

            var virtualAccount = _DataProvider.VirtualAccount;

            var loadTask = Task<List<DayOfMonthDistribution>>.Factory.StartNew(()
                    => this._TimeDistributionEngine.CreateDayOfMonthDistribution
                        (
                            this._DataProvider.FilterPositions()
                            , this._SpecificSettings.UseNetPnL
                            , this._SpecificSettings.UseOpenDate
                            , this._SpecificSettings.InPips
                            , virtualAccount
                        )
                , ServiceLocator.CancellationToken);

            // "DayOfMonth" names the argument member of each DayOfMonthDistribution row.
            loadTask.ContinueWith(result => BindChart(title, result.Result, "DayOfMonth", UiStrings.DayOfMonth()), ServiceLocator.CancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
            loadTask.ContinueWith(result => AppServices.HandleException(result.Exception), ServiceLocator.CancellationToken, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
        }

        private void PlotHourOfDay(TaskScheduler uiScheduler, string title)
        {
            if (_DataProvider == null)
                return;

            var virtualAccount = _DataProvider.VirtualAccount;

            // Unlike the first two Plot methods, the continuations here are chained and use
            // CancellationToken.None, so cancelling the shared token after loading completes does
            // not skip the bind.
            Task<List<HourOfDayDistribution>>.Factory.StartNew(()
                    => this._TimeDistributionEngine.CreateHourOfDayDistribution
                        (
                            this._DataProvider.FilterPositions()
                            , this._SpecificSettings.UseNetPnL
                            , this._SpecificSettings.UseOpenDate
                            , this._SpecificSettings.InPips
                            , virtualAccount
                        )
                , ServiceLocator.CancellationToken)
                    .ContinueWith
                        (
                            result => BindChart(title, result.Result, "Hour", UiStrings.HourOfDay())
                            , CancellationToken.None
                            , TaskContinuationOptions.NotOnCanceled
                            , uiScheduler
                        )
                .ContinueWith(result => AppServices.HandleException(result.Exception.Flatten()), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
        }

        private void PlotMonthOfYear(TaskScheduler uiScheduler, string title)
        {
            if (_DataProvider == null)
                return;

            var virtualAccount = _DataProvider.VirtualAccount;

            // Same chain as PlotHourOfDay; "Month" names the argument member of each row.
            Task<List<MonthOfYearDistribution>>.Factory.StartNew(()
                    => this._TimeDistributionEngine.CreateMonthOfYearDistribution
                        (
                            this._DataProvider.FilterPositions()
                            , this._SpecificSettings.UseNetPnL
                            , this._SpecificSettings.UseOpenDate
                            , this._SpecificSettings.InPips
                            , virtualAccount
                        )
                , ServiceLocator.CancellationToken)
                    .ContinueWith
                        (
                            result => this.BindChart(title, result.Result, "Month", UiStrings.MonthOfYear())
                            , CancellationToken.None
                            , TaskContinuationOptions.NotOnCanceled
                            , uiScheduler
                        )
                .ContinueWith(result => AppServices.HandleException(result.Exception.Flatten()), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
        }

        /// <summary>
        /// Runs on the UI thread. The Y axis type is reset on every bind because a stacked bind
        /// leaves it at Percent, and switching back must restore pips or price from InPips.
        /// </summary>
        private void BindChart(string title, object dataSource, string argumentMemberName, string xAxisTitle)
        {
            if (this._SpecificSettings.Stacked)
            {
                this._YAxisType = AxisType.Percent;
                this.BindStackedChart(title, dataSource, argumentMemberName, xAxisTitle);
            }
            else
            {
                this._YAxisType = this._SpecificSettings.InPips ? AxisType.Pip : AxisType.Price;
                this.BindNormalChart(title, dataSource, argumentMemberName, xAxisTitle);
            }
        }

        /// <summary>
        /// Replaces all series with one bar series named by the title, whose bar height is the PnL
        /// member of each row.
        /// </summary>
        private void BindNormalChart(string title, object dataSource, string argumentMemberName, string xAxisTitle)
        {
            Title = title;

            Series series = new Series(Title, ViewType.Bar)
            {
                DataSource = dataSource,
                ArgumentDataMember = argumentMemberName
            };

            series.ValueDataMembers.AddRange(new[] { "PnL" });
            _Chart.Series.Clear();
            _Chart.Series.Add(series);

            // Axis titles, base settings and the common-settings reload are applied only when the
            // diagram is an XYDiagram; otherwise the series is bound without them.
            if (_Chart.Diagram is XYDiagram diagram)
            {
                diagram.AxisX.Title.Text = xAxisTitle;
                this.SetChartBaseSettings(diagram);

                this.ReloadCommonSettings();
            }
        }

        /// <summary>
        /// Draws profit and absolute loss as two FullStackedBar series on the same argument, so
        /// every bucket's bar totals 100% and each segment shows its share. For a bucket with
        /// Profit 300 and LossAbs 100, the profit segment is labelled 75.0% and the loss segment
        /// 25.0%.
        /// </summary>
        private void BindStackedChart(string title, object dataSource, string argumentMemberName, string xAxisTitle)
        {
            _Chart.Series.Clear();

            Title = title;

            // The tag records the series role separately from its localized display name.
            Series profitSeries = new Series(UiStrings.Profit(), ViewType.FullStackedBar)
            {
                DataSource = dataSource,
                ArgumentDataMember = argumentMemberName,
                Tag = STACK_PROFIT
            };

            profitSeries.ValueDataMembers.AddRange(new[] { "Profit" });
            // VP is the point's share of its stacked bar, and P1 formats it as a percentage with
            // one decimal.
            profitSeries.Label.TextPattern = "{VP:P1}";

            Series lossSeries = new Series(UiStrings.Loss(), ViewType.FullStackedBar)
            {
                DataSource = dataSource,
                ArgumentDataMember = argumentMemberName
            };

            // Loss is stacked from the LossAbs member, so its segment is sized against Profit as a
            // positive share of the same bar.
            lossSeries.ValueDataMembers.AddRange(new[] { "LossAbs" });
            _Chart.Series.Clear();
            lossSeries.Tag = STACK_LOSS;
            lossSeries.Label.TextPattern = "{VP:P1}";

            // Profit is added before loss, so it forms the lower segment of each bar.
            _Chart.Series.Add(profitSeries);
            _Chart.Series.Add(lossSeries);
            ((XYDiagram)_Chart.Diagram).AxisX.Title.Text = xAxisTitle;

            this.SetChartBaseSettings((XYDiagram)_Chart.Diagram);

            this.ReloadCommonSettings();
        }

        /// <summary>
        /// Shared axis setup for both modes: both axes titled and auto-ranged, the zero level kept
        /// in view so bars share a common baseline, and zoom and scroll enabled on both axes.
        /// </summary>
        private void SetChartBaseSettings(XYDiagram diagram)
        {
            diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            diagram.AxisX.VisualRange.Auto = true;
            diagram.AxisY.Title.Text = UiStrings.PnLCurrency();
            diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            diagram.AxisY.VisualRange.Auto = true;
            diagram.AxisY.WholeRange.Auto = true;
            diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;
            diagram.EnableAxisXZooming = true;
            diagram.EnableAxisXScrolling = true;
            diagram.EnableAxisYZooming = true;
            diagram.EnableAxisYScrolling = true;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; everything else is left to the base
            // control.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion Component Designer generated code
    }
}
