/*
 * Shows how the filtered positions spread across R-multiple buckets, as a bar chart with one bar
 * per Profit value and its Value on the Y axis. OnRedraw runs the injected IProfitDistribution on
 * a worker task, then binds the result on the scheduler captured from the calling thread, or
 * reports a fault there. The bar-drawing and crosshair handlers both color by the sign of the
 * profit under the current ColoringState: zero or more takes the profit color, anything below
 * takes the loss color.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;
using Task = System.Threading.Tasks.Task;
using TaskScheduler = System.Threading.Tasks.TaskScheduler;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class RMultipleDistributionChartControl : XtraChartBaseControl<RMultipleDistributionChartSettings>
    {
        #region Depended Components

        /// <summary>
        /// Calculation engine supplied through the constructor; OnRedraw calls
        /// CalculateRDistribution on it from a worker thread.
        /// </summary>
        private readonly IProfitDistribution _ProfitDistributionEngine;

        #endregion Depended Components

        #region Constructor

        public RMultipleDistributionChartControl(IProfitDistribution profitDistribution,
                                                 ISettingsService settingsService)
            : base(settingsService)
        {
            _ProfitDistributionEngine = profitDistribution;

            InitializeComponent();
            _XAxisType = AxisType.Qualitative;
            _YAxisType = AxisType.Number;
            _UseOwnColoring = true;
        }

        #endregion Constructor

        #region Drawing Methods

        /// <summary>
        /// Draws in order to {<see cref="_Settings"/> , <see cref="_DataProvider"/> }.
        /// </summary>
        protected override Task OnRedraw()
        {
            // Captures the caller's synchronization context so both continuations run on the
            // thread that called OnRedraw; this requires a current context, as the UI thread has.
            TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();

            // Distribution is computed off the UI thread under the shared application token; a
            // cancel request makes the task Canceled so neither chart update nor error report
            // runs.
            Task<List<ProfitDistribution.ProfitAndValue>> runTask = Task.Factory.StartNew(
            () =>
            {
                var res = _ProfitDistributionEngine.CalculateRDistribution(_DataProvider.FilterPositions());

                // Cancellation support so achieved pseudo-synchronization with background task!
                // source: https://msdn.microsoft.com/ru-ru/library/dd997396(v=vs.110).aspx
                AppState.CancellationToken.ThrowIfCancellationRequested();
                return res;

            }, AppState.CancellationToken);

            // Runs only after the calculation completed normally, so result.Result is safe to read
            // here.
            Task assignToChart = runTask.ContinueWith(result =>
            {
                Title = StringResources.GetChRMultipleDistributionTitle();
                var barSeries = new Series(Title, ViewType.Bar);

                barSeries.DataSource = result.Result;
                // Each bar's argument is the Profit bucket and its height the Value, on the
                // qualitative X axis set in the constructor.
                barSeries.ArgumentDataMember = "Profit";
                barSeries.ValueDataMembers.AddRange("Value");
                // Clearing first keeps repeated redraws from stacking bar series.
                _Chart.Series.Clear();
                _Chart.Series.Add(barSeries);

                // Without a diagram the bars stay bound but the axis titles and zoom or scroll
                // settings are left unchanged.
                var diagram = (XYDiagram)_Chart.Diagram;
                if (null == diagram)
                { return; }

                diagram.AxisX.Title.Text = Title;
                diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.False;
                diagram.AxisX.VisualRange.Auto = true;
                diagram.AxisY.Title.Text = StringResources.GetChNumber();
                diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.False;
                diagram.AxisY.VisualRange.Auto = true;
                diagram.AxisY.WholeRange.Auto = true;
                diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;
                diagram.EnableAxisXZooming = true;
                diagram.EnableAxisXScrolling = true;
                diagram.EnableAxisYZooming = true;
                diagram.EnableAxisYScrolling = true;

            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, scheduler);

            // Runs only when the calculation faulted and passes the aggregate exception to the
            // report dialog on the captured scheduler.
            Task errorCatcher = runTask.ContinueWith(result =>
            {
                UiFeedbackHost.ShowExceptionReport(result.Exception);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, scheduler);

            // Completes once both continuations have run or been cancelled.
            return Task.Factory.ContinueWhenAll(new[] { assignToChart, errorCatcher }, tasks => { });
        }

        /// <summary>
        /// <seealso cref="XtraChartBaseControl{TSettings}._Chart_CustomDrawSeriesPoint"/>
        /// </summary>
        protected override void _Chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            // Under SpecificSettings the user's colors are used, under Default the built-in ones;
            // any other state leaves the point's color untouched.
            if (_SpecificSettings.ColoringState == TreeState.SpecificSettings)
            {
                // A point with argument 0 counts as profit. For example, a bar at -1 gets the loss
                // color and bars at 0 and 2 get the profit color.
                if (e.SeriesPoint.NumericalArgument >= 0)
                    e.SeriesDrawOptions.Color = _SpecificSettings.ProfitColor;
                else
                    e.SeriesDrawOptions.Color = _SpecificSettings.LossColor;
            }
            else if (_SpecificSettings.ColoringState == TreeState.Default)
            {
                if (e.SeriesPoint.NumericalArgument >= 0)
                    e.SeriesDrawOptions.Color = ProfitColorDefault;
                else
                    e.SeriesDrawOptions.Color = LossColorDefault;
            }
        }

        /// <summary>
        /// <seealso cref="XtraChartBaseControl{TSettings}._Chart_CustomDrawCrosshair"/>
        /// </summary>
        protected override void _Chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            // Base drawing runs once up front and again for every element in the loop below.
            base._Chart_CustomDrawCrosshair(sender, e);
            // Only the first crosshair group is recolored; with no groups nothing past the base
            // call happens.
            if (e.CrosshairElementGroups.Any())
            {
                foreach (var element in e.CrosshairElementGroups.First().CrosshairElements)
                {
                    base._Chart_CustomDrawCrosshair(sender, e);
                    // Expects each point's Tag to hold the ProfitAndValue it was drawn from, so
                    // the marker color can follow the same rule as the bar.
                    var order = element.SeriesPoint.Tag as ProfitDistribution.ProfitAndValue;

                    if (_SpecificSettings.ColoringState == TreeState.SpecificSettings)
                    {
                        // Here a Profit of zero or more counts as a profit, as in the bar coloring
                        // above, so a zero bar and its marker get the same color.
                        if (order.Profit >= 0)
                        {
                            element.LabelElement.MarkerColor = _SpecificSettings.ProfitColor;
                        }
                        else
                        {
                            element.LabelElement.MarkerColor = _SpecificSettings.LossColor;
                        }
                    }
                    else if (_SpecificSettings.ColoringState == TreeState.Default)
                    {
                        if (order.Profit >= 0)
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
        }

        #endregion Drawing Methods

        #region Other Methods

        /// <summary>
        /// Disposes the designer container before the base control disposes itself.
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

        #region Auto-Generated Code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion Auto-Generated Code
    }
}
