/*
 * Shows a bar chart of the profit distribution that the injected IProfitDistribution computes from
 * the filtered positions, using the net, merge and pips settings. OnRedraw runs the calculation on
 * a background task. A continuation on _UIScheduler then wraps each result in ProfitAndValueExt,
 * binds the bars and sets up the axes, while a second continuation reports failures. The two
 * custom draw handlers color each bar and its crosshair marker by the sign of its profit, reading
 * the settings at draw time. ReloadSpecificSettings redraws only for the settings that feed the
 * calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;
using PriraTor.Framework.ModelExtension;
using System.Threading.Tasks;
using System.Threading;
using ProfitAndValue = PriraTor.Framework.Calculation.Reports.ProfitDistribution.ProfitAndValue;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class PnLDistributionChartControl : XtraChartBaseControl<PnLDistributionChartSettings>
    {
        /// <summary>
        /// The engine comes in through the constructor and is called only inside the background
        /// task.
        /// </summary>
        private readonly IProfitDistribution _ProfitDistributionEngine;
        private System.ComponentModel.IContainer components;

        public PnLDistributionChartControl(IProfitDistribution profitDistribution, ISettingsService settingsService)
            : base(settingsService)
        {
            _ProfitDistributionEngine = profitDistribution;
            InitializeComponent();
            _XAxisType = AxisType.Qualitative;
            _YAxisType = AxisType.Number;

            _UseOwnColoring = true;
        }

        protected override Task OnRedraw()
        {
            // The account is read when OnRedraw is called. FilterPositions and the settings are
            // read later, inside the task.
            var account = _DataProvider.VirtualAccount;
            var runTask = Task.Factory.StartNew(() =>
            {
                var list = _ProfitDistributionEngine.CalculateProfitDistribution(_DataProvider.FilterPositions(),
                    _SpecificSettings.UseNetPnL, _SpecificSettings.MergePositionProfits, _SpecificSettings.InPips, account);
                // Cancelling through the task's own token ends it as Canceled, so neither
                // continuation body runs.
                AppState.CancellationToken.ThrowIfCancellationRequested();

                return list;
            }, AppState.CancellationToken);

            var navigateTask = runTask.ContinueWith(result =>
                {
                    // Clearing comes before the null and cancellation checks, so either case
                    // leaves the chart empty.
                    _Chart.Series.Clear();

                    if (result.Result == null)
                        return;

                    if (AppState.CancellationToken.IsCancellationRequested)
                        return;

                    // The title depends on UseNetPnL and also names the series.
                    Title = _SpecificSettings.UseNetPnL ? StringResources.GetChNetProfitDistribution() : StringResources.GetChProfitDistribution();

                    var series = new Series(Title, ViewType.Bar);
                    // Results are wrapped in ProfitAndValueExt so the argument is a formatted
                    // string and the draw handlers can read the profit back from the point tag.
                    series.DataSource = result.Result.Select(element => new ProfitAndValueExt() { Profit = element.Profit, Value = element.Value, InPips = _SpecificSettings.InPips }).ToList();
                    // The argument is the formatted ProfitExt string, which matches the
                    // qualitative X axis set in the constructor.
                    series.ArgumentDataMember = "ProfitExt";
                    series.ValueDataMembers.AddRange(new[] { "Value" });

                    _Chart.Series.Add(series);

                    // The cast throws on a diagram of another type. A null diagram returns after
                    // the series is added and skips both the axis setup and ReloadCommonSettings.
                    var diagram = (XYDiagram)_Chart.Diagram;
                    if (diagram == null) return;

                    diagram.AxisX.Title.Text = _SpecificSettings.UseNetPnL ? StringResources.GetChNetProfitDistribution() : StringResources.GetChProfitDistribution();
                    diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    diagram.AxisX.VisualRange.Auto = true;

                    diagram.AxisY.Title.Text = StringResources.GetChNumber();
                    diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    diagram.AxisY.VisualRange.Auto = true;
                    diagram.AxisY.WholeRange.Auto = true;
                    // Zero is always kept on the Y axis, so bar heights are read from a zero base.
                    diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;

                    diagram.EnableAxisXZooming = true;
                    diagram.EnableAxisXScrolling = true;

                    diagram.EnableAxisYZooming = true;
                    diagram.EnableAxisYScrolling = true;

                    // Common settings are reapplied as the last step, once the new series and axes
                    // exist.
                    ReloadCommonSettings();
                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);


            // On a fault only this body runs. On cancellation neither body runs, yet
            // ContinueWhenAll below still completes once both continuations have ended.
            Task handlerTask = runTask.ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception), 
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);

            // Wait for all the stuff to finish
            return Task.Factory.ContinueWhenAll(new[] { navigateTask, handlerTask }, tasks => { });
        }
        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            // Only these three properties change the calculated values, so only they trigger a
            // full redraw. Color settings need no redraw because the draw handlers read them each
            // time the chart paints. nameof keeps these checks in step with renamed properties.
            if (propertyName == nameof(PnLDistributionChartSettings.MergePositionProfits) ||
                propertyName == nameof(PnLDistributionChartSettings.UseNetPnL) ||
                propertyName == nameof(PnLDistributionChartSettings.InPips))
                Redraw();
        }

        /// <summary>
        /// A point whose tag is not a ProfitAndValueExt keeps its default color, and so does every
        /// point under any ColoringState other than SpecificSettings or Default. For example, a
        /// profit of -3 gets LossColor or LossColorDefault, while 0 or 5 gets the profit color.
        /// </summary>
        protected override void _Chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            var result = e.SeriesPoint.Tag as ProfitAndValueExt;

            if (result != null)
            {
                // Zero profit counts as profit here and in the crosshair marker below.
                if (_SpecificSettings.ColoringState == TreeState.SpecificSettings)
                {
                    e.SeriesDrawOptions.Color = result.Profit >= 0 ? _SpecificSettings.ProfitColor : _SpecificSettings.LossColor;
                    return;
                }
                
                if (_SpecificSettings.ColoringState == TreeState.Default)
                {
                    e.SeriesDrawOptions.Color = result.Profit >= 0 ? ProfitColorDefault : LossColorDefault;
                    return;
                }
            }
        }

        protected override void _Chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
            // The base handler runs first, then only the first element group is recolored.
            base._Chart_CustomDrawCrosshair(sender, e);

            if (!e.CrosshairElementGroups.Any()) return;

            var pointGroup = e.CrosshairElementGroups.First();

            foreach (CrosshairElement element in pointGroup.CrosshairElements)
            {
                base._Chart_CustomDrawCrosshair(sender, e);

                // Each marker follows the same sign rule as the bars, so the crosshair matches the
                // bar it points at.
                var result = element.SeriesPoint.Tag as ProfitAndValueExt;

                if (_SpecificSettings.ColoringState == TreeState.SpecificSettings)
                {
                    element.LabelElement.MarkerColor = result.Profit >= 0 ? _SpecificSettings.ProfitColor : _SpecificSettings.LossColor;
                    continue;
                }
                
                if (_SpecificSettings.ColoringState == TreeState.Default)
                {
                    if (result.Profit >= 0)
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

        protected override void Dispose(bool disposing)
        {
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
        /// <summary>
        /// Carries the InPips flag with each result, so every bound point can format its own
        /// argument.
        /// </summary>
        private class ProfitAndValueExt : ProfitAndValue
        {
            public bool InPips { get; set; }

            public string ProfitExt
            {
                // Formatted as currency in the app's base culture; with InPips on, the label is a
                // plain number.
                get { return InPips ? this.Profit.ToString(AppState.BaseFormatCulture) : this.Profit.ToString("C", AppState.BaseFormatCulture); }
            }
        }
    }
}
