/*
 * Draws one series with the result of NumberOfOpenPositions, computed from the data provider's
 * filtered positions between its start and end dates. OnRedraw runs that calculation on a
 * background task tied to AppState.CancellationToken. It then passes the list to a continuation on
 * _UIScheduler, which binds the series and sets up the axes, or to a second continuation, which
 * reports the exception. ReloadSpecificSettings only restyles the series already on the chart and
 * does not recalculate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;
using System.Threading.Tasks;
using System.Threading;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class NumberOfPositionsChartControl : XtraChartBaseControl<NumberOfPositionsChartSettings>
    {
        private System.ComponentModel.IContainer components;

        public NumberOfPositionsChartControl(ISettingsService settingsService)
            : base(settingsService)
        {
            // The axis kinds are stored in inherited fields once the designer components exist.
            InitializeComponent();
            _XAxisType = AxisType.Qualitative;
            _YAxisType = AxisType.Number;
        }

        protected override Task OnRedraw()
        {
            // In design mode nothing is calculated, and an already completed task is returned.
            if (DesignMode)
                return Task.CompletedTask;

            // Old series are removed at once, so stale data is not shown while the calculation
            // runs.
            _Chart.Series.Clear();

            var runTask = Task.Factory.StartNew(() =>
            {
                // ToList forces the whole calculation inside the background task, so no deferred
                // enumeration reaches the UI scheduler.
                var list = new NumberOfOpenPositions()
                    .Calculate(_DataProvider.FilterPositions().ToArray(), _DataProvider.StartDate, _DataProvider.EndDate)
                    .ToList();
                // Throwing with the token the task was started with ends it as Canceled rather
                // than Faulted, so neither continuation body runs.
                AppState.CancellationToken.ThrowIfCancellationRequested();

                return list;
            }, AppState.CancellationToken);

            var navigateTask = runTask.ContinueWith(result =>
            {
                // The token can still be set after the calculation has finished; the result is
                // then dropped and the chart stays empty.
                if (AppState.CancellationToken.IsCancellationRequested)
                    return;

                Title = StringResources.GetChNumberOfPositions();

                var series = new Series(StringResources.GetChNumberOfPositions(), (_SpecificSettings.AreaLine ? ViewType.Area : ViewType.ScatterLine));

                series.DataSource = result.Result;
                series.ArgumentDataMember = "Date";
                series.ValueScaleType = ScaleType.Numerical;
                series.ArgumentScaleType = ScaleType.DateTime;
                series.ValueDataMembers.AddRange(new [] { "Value" });

                _Chart.Series.Clear();
                _Chart.Series.Add(series);

                // The cast throws on a diagram of another type. A null diagram stops here after
                // the series is added, and the axes keep their previous setup.
                var diagram = (XYDiagram)_Chart.Diagram;
                if (diagram == null) return;

                diagram.AxisX.Title.Text = StringResources.GetChDate();
                diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                diagram.AxisX.VisualRange.Auto = true;

                diagram.AxisY.Title.Text = StringResources.GetChNumberOfPositions();
                diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                diagram.AxisY.VisualRange.Auto = true;
                diagram.AxisY.WholeRange.Auto = true;
                // The Y range follows the data without being forced down to zero, so counts
                // between 40 and 50 fill the plot.
                diagram.AxisY.WholeRange.AlwaysShowZeroLevel = false;

                diagram.EnableAxisXZooming = true;
                diagram.EnableAxisXScrolling = true;

                diagram.EnableAxisYZooming = true;
                diagram.EnableAxisYScrolling = true;
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);

            // On completion only the drawing body runs, on a fault only this one, and on
            // cancellation neither. ContinueWhenAll waits for both continuations, so the returned
            // task completes in every case.
            var handlerTask = runTask.ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception),
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);

            // Wait for all the stuff to finish
            return Task.Factory.ContinueWhenAll(new[] { navigateTask, handlerTask }, tasks => { });
        }
        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            foreach (Series series in _Chart.Series)
            {
                // AreaLine picks area or scatter line. Only area views take Transparency, and
                // Convert.ToByte accepts only values from 0 to 255.
                series.ChangeView(_SpecificSettings.AreaLine ? ViewType.Area : ViewType.ScatterLine);
                var seriesView = series.View as AreaSeriesView;
                if (seriesView != null)
                    seriesView.Transparency = Convert.ToByte(_SpecificSettings.Transparency);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components comes from InitializeComponent and is disposed only on explicit disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
