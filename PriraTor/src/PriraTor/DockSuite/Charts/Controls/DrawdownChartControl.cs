/*
 * Draws one drawdown curve per account. OnRedraw runs the injected drawdown engine on a worker
 * task over the data provider's filtered positions, equities and cash transactions. A continuation
 * on the UI scheduler then rebuilds the series and pins the Y axis from zero to the largest
 * drawdown found, while a second continuation reports failures. Between them, the progress
 * indicator started in OnRedraw is ended on every outcome. ReloadSpecificSettings either triggers
 * a full recalculation for settings that change the engine's input, or only restyles the existing
 * series.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.ModelExtension;
using PriraTor.Winforms.Util;
using DevExpress.XtraCharts;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public partial class DrawdownChartControl :XtraChartBaseControl<DrawdownChartSettings>
    {
        /// <summary>
        /// Calculation engine whose Calculate output maps each account to its list of dated
        /// drawdown values.
        /// </summary>
        IDrawdown _Engine;
        readonly IAccountDatabaseService _AccountDatabaseService;
        readonly IPositionSnapshotService _PositionSnapshotService;

        public DrawdownChartControl (IAccountDatabaseService accountDatabaseService, IPositionSnapshotService positionSnapshotService, IDrawdown engine, ISettingsService settingsService) : base(settingsService)
        {
            _AccountDatabaseService = accountDatabaseService;
            _PositionSnapshotService = positionSnapshotService;
            _Engine = engine;
            InitializeComponent();
            // In the designer the axis types are left unset.
            if (DesignMode)
                return;

            _YAxisType = AxisType.Percent;
            _XAxisType = AxisType.Qualitative;
        }

        protected override Task OnRedraw ()
        {
            // Every path below ends this progress: drawTask on success, even when cancellation
            // arrives late, and faultTask on a fault or cancellation.
            _DataProvider.StartProgress();
            // If the token is already cancelled, StartNew never runs the delegate and runTask ends
            // Canceled.
            var runTask = Task<Dictionary<AccountExt, List<DateAndValue>>>.Factory.StartNew(() =>
            {
                // The account lookup is keyed by ID, and ToDictionary throws on a duplicate ID,
                // which faults runTask and surfaces as an exception report.
                var output = _Engine.Calculate(_DataProvider.FilterPositions(), _DataProvider.FilterEquities(),
                    _DataProvider.FilterCashTransactions(),
                    _AccountDatabaseService.GetAll().ToDictionary(a => a.ID), _SpecificSettings.BasedOnClosedPositions,
                    _DataProvider.StartDate, _DataProvider.EndDate, _SpecificSettings.Intraday);
                // Throwing with the same token that was given to StartNew marks runTask Canceled
                // rather than Faulted, so drawTask is skipped and faultTask only ends progress.
                AppState.CancellationToken.ThrowIfCancellationRequested();

                return output;

            }, AppState.CancellationToken);

            var drawTask = runTask.ContinueWith(result =>
             {
                 // The title is set before the cancellation check, so it updates even when drawing
                 // is abandoned.
                 Title = StringResources.GetChDrawdown();
                 if (AppState.CancellationToken.IsCancellationRequested)
                 {
                     _DataProvider.EndProgress();
                     return;
                 }

                 _Chart.Series.Clear();

                 // maxDrawdown ends as the largest single value over all accounts: for series
                 // peaking at 5 then 12, or at 12 then 5, it becomes 12, and with no accounts it
                 // stays 0.
                 decimal value = decimal.Zero;
                 decimal maxDrawdown = decimal.Zero;
                 foreach (var item in result.Result)
                 {
                     var title = item.Key.Name;
                     var series = new Series(title, _SpecificSettings.AreaLine ? ViewType.Area : ViewType.ScatterLine)
                     {
                         ArgumentDataMember = "Date",
                         ArgumentScaleType = ScaleType.DateTime,
                         ValueDataMembers = { "Value" },
                         ValueScaleType = ScaleType.Numerical,
                         DataSource = item.Value,
                         LabelsVisibility = _CommonChartSettings.ShowLabels ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False
                     };
                     _Chart.Series.Add(series);

                     // Enumerable.Max throws on an empty list, so each account's list needs at
                     // least one point.
                     var max = item.Value.Max(t => t.Value);
                     if (max > maxDrawdown)
                     {
                         value = max;
                     }
                     maxDrawdown = value;
                 }

                 var diagram = (XYDiagram)_Chart.Diagram;
                 if (diagram != null)
                 {
                     diagram.AxisX.Title.Text = StringResources.GetChDate();
                     diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;

                     diagram.AxisY.Title.Text = StringResources.GetChDrawdown();

                     diagram.AxisX.DateTimeScaleOptions.ScaleMode = ScaleMode.Automatic;
                     diagram.AxisX.DateTimeScaleOptions.MeasureUnit = _SpecificSettings.Intraday ? DateTimeMeasureUnit.Minute : DateTimeMeasureUnit.Day;
                     diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                     // Reversed so that larger drawdowns sit lower, hanging down from the zero
                     // line.
                     diagram.AxisY.Reverse = true;
                     // Both the visual and the whole range are fixed at 0 to maxDrawdown with a
                     // 10% side margin; for a maximum of 20 the margin is 2.
                     diagram.AxisY.VisualRange.Auto = false;
                     diagram.AxisY.VisualRange.AutoSideMargins = false;
                     diagram.AxisY.VisualRange.MinValue = 0;
                     diagram.AxisY.VisualRange.MaxValue = maxDrawdown;
                     diagram.AxisY.VisualRange.SideMarginsValue = Convert.ToDouble(maxDrawdown * 0.10m);
                     diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;
                     diagram.AxisY.WholeRange.Auto = false;
                     diagram.AxisY.WholeRange.MinValue = 0;
                     diagram.AxisY.WholeRange.MaxValue = maxDrawdown;
                     diagram.AxisY.WholeRange.SideMarginsValue = Convert.ToDouble(maxDrawdown * 0.10m);
                     diagram.AxisY.WholeRange.AutoSideMargins = false;

                     diagram.EnableAxisXZooming = true;
                     diagram.EnableAxisXScrolling = true;
                     diagram.EnableAxisYZooming = true;
                     diagram.EnableAxisYScrolling = true;

                     _Chart.Legend.UseCheckBoxes = true;

                     // Called with the default empty name, so it only reapplies the view type and
                     // transparency to the new series.
                     ReloadSpecificSettings();
                 }

                 _DataProvider.EndProgress();

             }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);

            var faultTask = runTask.ContinueWith(result =>
            {
                // This continuation also runs when runTask is cancelled, but only a fault shows a
                // report.
                if (result.IsFaulted)
                    UiFeedbackHost.ShowExceptionReport(result.Exception);
                _DataProvider.EndProgress();
            }, CancellationToken.None, TaskContinuationOptions.NotOnRanToCompletion, _UIScheduler);

            // The returned task completes once both continuations have run or been cancelled,
            // so after the UI work, without blocking the UI thread. If runTask is cancelled, the
            // second continuation ends the progress.
            return Task.Factory.ContinueWhenAll(new[] { drawTask, faultTask }, tasks => { });
        }

        protected override void ReloadSpecificSettings (string propertyName = "")
        {
            // These two settings change the engine's input, so the chart is recalculated; the task
            // that OnRedraw returns is not awaited.
            switch (propertyName)
            {
                case "BasedOnClosedPositions":
                case "Intraday":
                    OnRedraw();
                    return;
            }
            // Any other setting, including the empty default, only restyles the series already on
            // the chart.
            foreach (Series item in _Chart.Series)
            {
                item.ChangeView(_SpecificSettings.AreaLine ? ViewType.Area : ViewType.ScatterLine);
                // ChangeView replaces the view, so transparency is set on the new one; only area
                // views take it, and the value must fit 0–255 or Convert.ToByte throws.
                var view = item.View as AreaSeriesView;
                if (view != null)
                {
                    view.Transparency = Convert.ToByte(_SpecificSettings.Transparency);
                }
            }
        }
    }
}
