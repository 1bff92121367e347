/*
 * Draws one pie chart per account showing how the open positions' absolute base-currency values
 * split among themselves. OnRedraw captures the data provider's virtual account, runs the equity
 * engine on the filtered open positions in a background task under the app-wide cancellation
 * token, then rebuilds the series on the UI scheduler. A separate continuation on the same
 * scheduler reports faults. Each point stores its position record in Tag, which the custom-draw
 * handler reads to rewrite label and legend text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class PositionsToEachOtherChartControl : 
        XtraChartBaseControl<ChartSettings.PositionsToEachOtherChartSettings>
    {
        /// <summary>
        /// Called only from the background task in OnRedraw, never on the UI thread here.
        /// </summary>
        private readonly IPositionsToTotalEquity _PositionsToTotalEquityEngine;

        #region Constructor

        public PositionsToEachOtherChartControl(IPositionsToTotalEquity positionsToTotalEquity,
            ISettingsService settingsService) : base(settingsService)
        {
            _PositionsToTotalEquityEngine = positionsToTotalEquity;

            InitializeComponent();
        }

        #endregion

        #region IRedrawableControlMembers

        /// <summary>
        /// Returns a task that finishes once the chart is rebuilt or the error is shown; with no
        /// data provider it returns a completed task and leaves the current chart untouched.
        /// </summary>
        protected override Task OnRedraw()
        {
            if (_DataProvider == null)
                return Task.CompletedTask;

            // Read on the calling thread before the task starts, while the other provider members
            // are read inside the task.
            var virtualAccount = _DataProvider.VirtualAccount;
            var calculationTask = Task.Factory
                .StartNew(() =>
                    {
                        // Closed positions are dropped first, so only open ones get a slice.
                        var positions = _PositionsToTotalEquityEngine.Calculate(
                            _DataProvider.FilterPositions()
                            .Where(p => !p.IsClosed)
                            .ToArray(),
                            _DataProvider.EndDate,
                            virtualAccount,
                            _SpecificSettings.CombinedMode);
                        // If cancellation came in during the calculation, the task ends cancelled
                        // and neither continuation runs.
                        AppState.CancellationToken.ThrowIfCancellationRequested();
                        return positions;
                    },
                    AppState.CancellationToken);
            var runTask = calculationTask.ContinueWith(result =>
            {
                // Checked again on the UI thread because cancellation can arrive after the
                // calculation finished; the previous series then stay on screen.
                if (AppState.CancellationToken.IsCancellationRequested) return;
                _Chart.Series.Clear();
                Title = StringResources.GetChDiversificationPositionsToEachOther();

                foreach (var account in result.Result)
                {
                    // Each series gets its own label, so the font scaling applied per series
                    // after the redraw is not applied twice to a shared one.
                    PieSeriesLabel label = new PieSeriesLabel();
                    label.BackColor = Color.Transparent;
                    label.Border.Visibility = DefaultBoolean.False;
                    label.ColumnIndent = 20;
                    label.Font = new Font("Tahoma", 8, FontStyle.Bold);
                    label.LineLength = 30;
                    label.TextPattern = "{A}: {VP:P2}";
                    label.Position = PieSeriesLabelPosition.TwoColumns;
                    // In combined mode the series takes the shared "all" caption instead of an
                    // account name.
                    var series = new Series(_SpecificSettings.CombinedMode ? StringResources.GetFsAll() : account.AccountName,
                    ViewType.Pie);
                    series.Label = label;
                    foreach(var pos in account.Elements)
                    {
                        // The absolute value sizes the slice, so a short position gets a slice by
                        // its magnitude; the label's VP percentage is computed from these absolute
                        // values.
                        var point = new SeriesPoint(pos.Ticker, pos.ValueInBaseAbs);
                        // Lets _Chart_CustomDrawSeriesPoint find the position behind the point.
                        point.Tag = pos;
                        series.Points.Add(point);
                    }
                    _Chart.Series.Add(series);
                }
            }, CancellationToken.None,
               TaskContinuationOptions.OnlyOnRanToCompletion,
               _UIScheduler);
            // Only one of the two continuations runs; a cancelled calculation runs neither, and
            // both are then cancelled too, so the task returned below still completes.
            var faultTask = calculationTask.ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                _UIScheduler);

            // Joins both continuations so the caller awaits a single task whichever path ran.
            return Task.Factory.ContinueWhenAll(new[] { runTask, faultTask }, tasks => { });
        }

        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            // Only a CombinedMode change forces a redraw; any other property name is ignored.
            if (propertyName == "CombinedMode")
                Redraw();
        }


        protected override void _Chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            base._Chart_CustomDrawSeriesPoint(sender, e);
            // Points without a PositionNumbers tag keep the default "{A}: {VP:P2}" label text.
            var pos = e.SeriesPoint.Tag as PositionsToTotalEquity.PositionNumbers;
            if (!Equals(pos, null))
            {
                // Shows the engine's PercentageToEachOther and the signed ValueInBase, both
                // formatted with _Culture, instead of the chart's own absolute-value percentage.
                e.LabelText = string.Format("{0}: {1} {2}", pos.Ticker, pos.PercentageToEachOther.ToString("P2", _Culture),
                    pos.ValueInBase.ToString("C", _Culture));
                e.LegendText = string.Format("{0}: {1}", pos.Ticker, pos.PercentageToEachOther.ToString("P2", _Culture));
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed on an explicit Dispose, not from a finalizer.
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

        private IContainer components;
        #endregion

        #endregion
    }
}
