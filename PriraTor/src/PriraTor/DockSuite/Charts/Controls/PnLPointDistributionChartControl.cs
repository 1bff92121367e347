/*
 * Plots the distribution points that the injected IProfitDistribution computes as a point series,
 * each point at its Date with its Value. This control uses the same settings class as the profit
 * distribution bar chart. OnRedraw runs CalculateDistributionPoints on a background task. A
 * continuation on _UIScheduler then binds the points and sets up the date and profit axes, while a
 * second continuation reports failures.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;
using System.Threading.Tasks;
using System.Threading;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class PnLPointDistributionChartControl : XtraChartBaseControl<PnLDistributionChartSettings>
    {
        private readonly IProfitDistribution _ProfitDistributionEngine;
        private System.ComponentModel.IContainer components;

        public PnLPointDistributionChartControl(IProfitDistribution profitDistribution, ISettingsService settingsService)
            : base(settingsService)
        {
            _ProfitDistributionEngine = profitDistribution;
            InitializeComponent();
            // The X axis is stored as DateTime and the Y axis as Price in the inherited fields.
            _XAxisType = AxisType.DateTime;
            _YAxisType = AxisType.Price;
        }

        protected override Task OnRedraw()
        {
            // The account is read when OnRedraw is called. The filtered positions and the settings
            // are read inside the task.
            var account = _DataProvider.VirtualAccount;
            var runTask = Task.Factory.StartNew(() =>
            {
                var list = _ProfitDistributionEngine.CalculateDistributionPoints(_DataProvider.FilterPositions(),
                    _SpecificSettings.UseNetPnL, _SpecificSettings.MergePositionProfits, _SpecificSettings.InPips, account);
                // Throwing with the task's own token ends it as Canceled, so neither continuation
                // body runs.
                AppState.CancellationToken.ThrowIfCancellationRequested();

                return list;
            }, AppState.CancellationToken);

            var navigateTask = runTask.ContinueWith(result =>
                {
                    // Nothing was cleared before the task, so a late cancellation leaves the
                    // previous series on screen.
                    if (AppState.CancellationToken.IsCancellationRequested)
                        return;

                    Title = _SpecificSettings.UseNetPnL ? StringResources.GetChNetProfitDistribution() : StringResources.GetChProfitDistribution();

                    var series = new Series(Title, ViewType.Point);
                    series.DataSource = result.Result;
                    series.ArgumentDataMember = "Date";
                    series.ValueDataMembers.AddRange(new[] { "Value" });

                    // Clearing right before adding leaves exactly one bound series after each
                    // completed redraw.
                    _Chart.Series.Clear();
                    _Chart.Series.Add(series);

                    // The cast throws on a diagram of another type. A null diagram returns after
                    // the series is added and skips both the axis setup and ReloadCommonSettings.
                    var diagram = (XYDiagram)_Chart.Diagram;
                    if (diagram == null) return;

                    diagram.AxisX.Title.Text = StringResources.GetChDate();
                    diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    diagram.AxisX.VisualRange.Auto = true;

                    diagram.AxisY.Title.Text = StringResources.GetChProfit();
                    diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    diagram.AxisY.VisualRange.Auto = true;
                    diagram.AxisY.WholeRange.Auto = true;
                    // Zero stays on the Y axis, so gains and losses are read against it.
                    diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;

                    diagram.EnableAxisXZooming = true;
                    diagram.EnableAxisXScrolling = true;

                    diagram.EnableAxisYZooming = true;
                    diagram.EnableAxisYScrolling = true;

                    ReloadCommonSettings();
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);

            // On completion only the drawing body runs and on a fault only this one.
            // ContinueWhenAll waits for both, so the returned task completes even after a
            // cancellation.
            Task handlerTask = runTask.ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception), 
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);

            // Wait for all the stuff to finish
            return Task.Factory.ContinueWhenAll(new[] { navigateTask, handlerTask }, tasks => { });
        }
        /// <summary>
        /// The names are plain strings, so they must match the PnLDistributionChartSettings
        /// property names exactly. Any other property change leaves the chart as it is.
        /// </summary>
        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            // Settings that change the calculated values trigger a redraw here.
            if (propertyName == "MergePositionProfits" || propertyName == "UseNetPnL" || propertyName == "InPips")
                Redraw();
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
