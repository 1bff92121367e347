/*
 * Draws a bar chart of profit and loss grouped by one time bucket: day of week, day of month, hour
 * of day or month of year, as chosen in the specific settings. OnRedraw picks the bucket and calls
 * one Plot method. That method computes the distribution from the data provider's filtered
 * positions on a background task. Continuations on the UI scheduler then either bind the result or
 * show the exception report. BindChart sets the inherited Y axis type, then builds either one PnL
 * bar series or two full-stacked series of Profit and LossAbs on the inherited chart.
 */
using DevExpress.Utils;
using DevExpress.XtraCharts;
using System;
using System.Threading;
using System.Threading.Tasks;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.DockSuite.Charts.ToolTips;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class TimeDistributionChartControl : StackedXtraChartBaseControl<TimeDistributionChartSettings>
    {
        /// <summary>
        /// Engine that builds every distribution list; the four Plot methods only pass it positions
        /// and the current settings.
        /// </summary>
        private readonly ITimeDistribution _TimeDistributionEngine;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The X axis is qualitative because each bucket is a category label. The Y axis type set
        /// here is replaced by BindChart on every successful bind.
        /// </summary>
        public TimeDistributionChartControl(ITimeDistribution profitDistribution, ISettingsService settingsService) : base(settingsService)
        {
            _TimeDistributionEngine = profitDistribution;
            InitializeComponent();
            _XAxisType = AxisType.Qualitative;
            _YAxisType = AxisType.Price;
        }

        /// <summary>
        /// Returns an already completed task while plotting keeps running in the background, so
        /// awaiting callers do not wait for the chart. A DistributionType outside the four cases
        /// draws nothing and leaves the old series in place.
        /// </summary>
        protected override Task OnRedraw()
        {
            var sTitle = _SpecificSettings.UseNetPnL ? StringResources.GetChNetPlTimeDistribution() : StringResources.GetChPlTimeDistribution();

            if (DesignMode)
            {
                return Task.CompletedTask;
            }

            switch (_SpecificSettings.DistributionType)
            {
                case TimeDistributionChartSettings.DistType.DaysOfWeek:
                    PlotDayOfWeek(_UIScheduler, sTitle);
                    break;

                case TimeDistributionChartSettings.DistType.DaysOfMonth:
                    PlotDayOfMonth(_UIScheduler, sTitle);
                    break;

                case TimeDistributionChartSettings.DistType.HoursOfDay:
                    PlotHourOfDay(_UIScheduler, sTitle);
                    break;

                case TimeDistributionChartSettings.DistType.MonthsOfYear:
                    PlotMonthOfYear(_UIScheduler, sTitle);
                    break;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Any change to the specific settings triggers a full redraw, whatever propertyName says.
        /// </summary>
        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            Redraw();
        }

        private void PlotDayOfWeek(TaskScheduler uiScheduler, string title)
        {
            // Without a data provider nothing is plotted, and the chart keeps whatever it showed
            // before.
            if (_DataProvider == null) { return; }

            // The account is read on the calling thread, but the positions and settings are read
            // inside the task on a worker thread.
            var virtualAccount = _DataProvider.VirtualAccount;

            // The token only stops the task if it is cancelled before the task starts; it does not
            // interrupt the calculation.
            var plotorTask = Task<System.Collections.Generic.List<Framework.Calculation.Reports.TimeDistribution.DayOfWeekDistribution>>.Factory.StartNew(() => _TimeDistributionEngine.CreateDayOfWeekDistribution(_DataProvider.FilterPositions(), _SpecificSettings.UseNetPnL, _SpecificSettings.UseOpenDate, _SpecificSettings.InPips, virtualAccount), AppState.CancellationToken);
            // Exactly one of the two continuations runs for a finished task: binding on success,
            // the exception report on fault. Both run on uiScheduler so the chart is touched only
            // on the UI thread. If the task is cancelled, neither runs.
            plotorTask.ContinueWith(result => BindChart(title, result.Result, "Day", StringResources.GetChPlDayOfWeek()), AppState.CancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
            plotorTask.ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception), AppState.CancellationToken, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
        }

        private void PlotDayOfMonth(TaskScheduler uiScheduler, string title)
        {
            // Copied into a local that the lambda captures; the other Plot methods read the field
            // directly.
            ITimeDistribution tdist = _TimeDistributionEngine;

            if (_DataProvider == null) { return; }

            var virtualAccount = _DataProvider.VirtualAccount;

            var plotorTask = Task<System.Collections.Generic.List<Framework.Calculation.Reports.TimeDistribution.DayOfMonthDistribution>>.Factory.StartNew(() => tdist.CreateDayOfMonthDistribution(_DataProvider.FilterPositions(), _SpecificSettings.UseNetPnL, _SpecificSettings.UseOpenDate, _SpecificSettings.InPips, virtualAccount), AppState.CancellationToken);
            plotorTask.ContinueWith(result => BindChart(title, result.Result, "DayOfMonth", StringResources.GetChPlDayOfMonth()), AppState.CancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
            plotorTask.ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception), AppState.CancellationToken, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
        }

        private void PlotHourOfDay(TaskScheduler uiScheduler, string title)
        {
            // Names the member of each result item that supplies the X argument.
            const string sArgumentMemberName = "Hour";
            string sXAxisTitle = StringResources.GetChHourlyProfitLoss();

            if (_DataProvider == null) { return; }

            var virtualAccount = _DataProvider.VirtualAccount;

            var bindingTask = Task<System.Collections.Generic.List<Framework.Calculation.Reports.TimeDistribution.HourOfDayDistribution>>.Factory.StartNew(() => _TimeDistributionEngine.CreateHourOfDayDistribution(_DataProvider.FilterPositions(), _SpecificSettings.UseNetPnL, _SpecificSettings.UseOpenDate, _SpecificSettings.InPips, virtualAccount), AppState.CancellationToken);
            // Uses CancellationToken.None, unlike the day-of-week and day-of-month paths, so once
            // the calculation ends the bind or report still runs even if the application token is
            // cancelled later.
            bindingTask
                .ContinueWith(result => BindChart(title, result.Result, sArgumentMemberName, sXAxisTitle), CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
            bindingTask
                .ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception), CancellationToken.None,
                    TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
            return;
        }

        private void PlotMonthOfYear(TaskScheduler uiScheduler, string title)
        {
            const string sArgumentMemberName = "Month";
            string sXAxisTitle = StringResources.GetChMonthOfYear();

            if (_DataProvider == null) { return; }

            var virtualAccount = _DataProvider.VirtualAccount;

            var plotorTask = Task<System.Collections.Generic.List<Framework.Calculation.Reports.TimeDistribution.MonthOfYearDistribution>>.Factory.StartNew(() => _TimeDistributionEngine.CreateMonthOfYearDistribution(_DataProvider.FilterPositions(), _SpecificSettings.UseNetPnL, _SpecificSettings.UseOpenDate, _SpecificSettings.InPips, virtualAccount), AppState.CancellationToken);
            // Also uses CancellationToken.None for its continuations, the same as the hour path.
            plotorTask.
                ContinueWith(result => BindChart(title, result.Result, sArgumentMemberName, sXAxisTitle), CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion, uiScheduler);
            plotorTask.
                ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception), CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
            return;
        }

        #region Bind the chart

        /// <summary>
        /// Stacked mode shows shares, so its Y axis is percent. Otherwise the Y axis is pips or
        /// money according to InPips, matching the values the engine produced.
        /// </summary>
        private void BindChart(string title, object dataSource, string argumentMemberName, string xAxisTitle)
        {
            if (_SpecificSettings.Stacked)
            {
                _YAxisType = AxisType.Percent;
                BindStackedChart(title, dataSource, argumentMemberName, xAxisTitle);
            }
            else
            {
                _YAxisType = _SpecificSettings.InPips ? AxisType.Pips : AxisType.Money;
                BindNormalChart(title, dataSource, argumentMemberName, xAxisTitle);
            }
        }

        private void BindNormalChart(string title, object dataSource, string argumentMemberName, string xAxisTitle)
        {
            Title = title;

            // The single series is named after the title and reads its bar heights from each
            // item's PnL member.
            var series = new Series(Title, ViewType.Bar) { DataSource = dataSource, ArgumentDataMember = argumentMemberName };
            series.ValueDataMembers.AddRange("PnL");

            // Clearing first leaves this as the only series on the chart.
            _Chart.Series.Clear();
            _Chart.Series.Add(series);
            // If the chart has no diagram yet, the cast gives null and axis setup and common
            // settings are skipped.
            var xYDiagram = (XYDiagram)_Chart.Diagram;
            if (xYDiagram != null)
            {
                xYDiagram.AxisX.Title.Text = xAxisTitle; 
                SetChartBaseSettings(xYDiagram);
                ReloadCommonSettings();
            }
        }

        /// <summary>
        /// Full-stacked bars scale each argument's Profit and LossAbs to add up to 100 percent. For
        /// example, Profit 30 and LossAbs 10 draw as 75.0% and 25.0% under the P1 label pattern.
        /// </summary>
        private void BindStackedChart(string title, object dataSource, string argumentMemberName, string xAxisTitle)
        {
            _Chart.Series.Clear();
            Title = title;
            var series = new Series(StringResources.GetChProfit(), ViewType.FullStackedBar) { DataSource = dataSource, ArgumentDataMember = argumentMemberName };
            series.ValueDataMembers.AddRange("Profit");
            series.Tag = STACK_PROFIT; // set the tag to identify it
            series.Label.TextPattern = "{VP:P1}";

            var series2 = new Series(StringResources.GetChLoss(), ViewType.FullStackedBar) { DataSource = dataSource, ArgumentDataMember = argumentMemberName };
            series2.ValueDataMembers.AddRange("LossAbs");
            // Both series are added after this clear, so the chart ends with exactly these two.
            _Chart.Series.Clear();
            series2.Tag = STACK_LOSS; // set the tag to identify it
            series2.Label.TextPattern = "{VP:P1}";
            _Chart.Series.Add(series);
            _Chart.Series.Add(series2);
            ((XYDiagram)_Chart.Diagram).AxisX.Title.Text = xAxisTitle;
            // Unlike BindNormalChart, the diagram is cast here without a null check.
            SetChartBaseSettings((XYDiagram)_Chart.Diagram);
            ReloadCommonSettings();
        }

        /// <summary>
        /// Auto ranges are recomputed for each new data source. AlwaysShowZeroLevel keeps the zero
        /// baseline visible when all bars share one sign. The Y title is the profit/loss text in
        /// percent mode too.
        /// </summary>
        private void SetChartBaseSettings(XYDiagram diagram)
        {
            diagram.AxisX.Title.Visibility = DefaultBoolean.True;
            diagram.AxisX.VisualRange.Auto = true;
            diagram.AxisY.Title.Text = StringResources.GetChProfitLoss();
            diagram.AxisY.Title.Visibility = DefaultBoolean.True;
            diagram.AxisY.VisualRange.Auto = true;
            diagram.AxisY.WholeRange.Auto = true;
            diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;
            diagram.EnableAxisXZooming = true;
            diagram.EnableAxisXScrolling = true;
            diagram.EnableAxisYZooming = true;
            diagram.EnableAxisYScrolling = true;
        }
        #endregion Bind the chart

        #region Designer stuff

        /// <summary>
        /// Releases the designer container before the base control disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases. The constructor runs this before it sets
        /// the axis types.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion Designer stuff
    }
}
