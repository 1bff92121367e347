/*
 * Draws a bar chart of each open position's signed base-currency value per account, with a
 * horizontal constant line at each account's equity. It follows the same pattern as the pie
 * control: the engine runs in a background task under the app-wide cancellation token, then a
 * UI-scheduler continuation rebuilds bars and lines, and another reports faults. CombinedMode is
 * read once before the task starts, so the calculation and the line captions use the same value.
 * The Y axis range is set explicitly from the smallest and largest bar and equity values. The
 * custom-draw handler turns each bar label into that position's share of equity.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class PositionsToTotalEquityChartControl : 
        XtraChartBaseControl<ChartSettings.PositionsToTotalEquityChartSettings>
    {
        /// <summary>
        /// Runs from the background task in OnRedraw.
        /// </summary>
        public readonly IPositionsToTotalEquity _Engine;

        #region Constructor

        public PositionsToTotalEquityChartControl(IPositionsToTotalEquity engine,
            ISettingsService settingsService) : base(settingsService)
        {
            _Engine = engine;

            InitializeComponent();

            // Set after InitializeComponent so the base class sees ticker categories on X and
            // currency amounts on Y.
            _XAxisType = AxisType.Qualitative;
            _YAxisType = AxisType.Price;
        }

        #endregion

        #region IRedrawableControlMembers

        protected override Task OnRedraw()
        {
            // Skipped in the designer, where no calculation should run, and when there is no data
            // provider.
            if (IsDesignerHosted || _DataProvider == null)
                return Task.CompletedTask;

            var virtualAccount = _DataProvider.VirtualAccount;
            // Captured on the calling thread so a setting change during the calculation cannot
            // split the engine call and the line captions.
            var combined = _SpecificSettings.CombinedMode;
            var calculationTask = Task.Factory
                .StartNew(() =>
                    {
                        var positions = _Engine.Calculate(
                            _DataProvider.FilterPositions()
                            .Where(p => !p.IsClosed)
                            .ToArray(),
                            _DataProvider.EndDate,
                            virtualAccount,
                            combined);
                        AppState.CancellationToken.ThrowIfCancellationRequested();
                        return positions;
                    },
                    AppState.CancellationToken);
            var runTask = calculationTask.ContinueWith(result =>
            {
                Title = StringResources.GetChDiversificationPositionsToTotalEquity();

                _Chart.Series.Clear();
                // Tracks the largest and smallest bar or equity value so the Y axis can be fixed to
                // fit all of them; starting at zero keeps zero within the axis range.
                var maxValue = .0m;
                var minValue = .0m;
                foreach(var account in result.Result)
                {
                    var series = new Series(account.AccountName, ViewType.Bar);
                    foreach (var pos in account.Elements)
                    {
                        // Signed value is used here, so short positions become bars below zero,
                        // and the axis range set below extends down to include them.
                        var point = new SeriesPoint(pos.Ticker, pos.ValueInBase);
                        point.Tag = pos;
                        series.Points.Add(point);
                        // Example: bars of 500 and -200 leave max 500 and min -200; an equity line
                        // of 1200 later raises max to 1200.
                        maxValue = maxValue < pos.ValueInBase ? pos.ValueInBase : maxValue;
                        minValue = minValue > pos.ValueInBase ? pos.ValueInBase : minValue;
                    }
                    _Chart.Series.Add(series);
                }

                var diagram = _Chart.Diagram as XYDiagram;
                // Equity lines and axis setup apply only when the diagram is an XYDiagram;
                // otherwise only the bars are drawn.
                if (!Equals(diagram, null))
                {
                    // Removes the previous redraw's equity lines, as Series.Clear does for the
                    // bars.
                    diagram.AxisY.ConstantLines.Clear();
                    foreach (var account in result.Result)
                    {
                        // Caption is the aggregation text in combined mode, otherwise the account
                        // name, followed by the equity in currency format using
                        // AppState.BaseFormatCulture.
                        var line = new ConstantLine(string.Format("{0}   {1}", combined ? StringResources.GetChAggregation() : account.AccountName,
                                account.Equity.ToString("C", AppState.BaseFormatCulture)),
                            account.Equity);
                        // Kept out of the legend so only the position series appear there.
                        line.ShowInLegend = false;
                        line.LineStyle.DashStyle = DashStyle.Solid;
                        diagram.AxisY.ConstantLines.Add(line);
                        // Equity only raises the maximum; the minimum stays set by negative bars
                        // or zero.
                        maxValue = maxValue < account.Equity ? account.Equity : maxValue;
                    }

                    diagram.AxisX.Title.Text = StringResources.GetChSymbols();
                    // X range stays automatic because the tickers are categories.
                    diagram.AxisX.VisualRange.Auto = true;

                    diagram.AxisY.Title.Text = StringResources.GetChTotalAmount();
                    diagram.AxisY.Title.Visibility = DefaultBoolean.True;
                    // Visual and whole ranges get the same bounds, so the chart opens showing
                    // every bar and every equity line without scrolling.
                    diagram.AxisY.VisualRange.SetMinMaxValues(minValue, maxValue);
                    diagram.AxisY.WholeRange.SetMinMaxValues(minValue, maxValue);
                    // Zero stays visible even when all values sit far above it.
                    diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;
                }
            }, CancellationToken.None,
               TaskContinuationOptions.OnlyOnRanToCompletion,
               _UIScheduler);
            // Runs only when the calculation threw; cancelled calculations reach neither
            // continuation.
            var faultTask = calculationTask.ContinueWith(result => 
                UiFeedbackHost.ShowExceptionReport(result.Exception),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted,
                _UIScheduler);

            // Completes once whichever continuation applies has finished.
            return Task.Factory.ContinueWhenAll(new[] { runTask, faultTask }, tasks => { });
        }


        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            // A CombinedMode change regroups the accounts, so the whole chart is recalculated.
            if (propertyName == "CombinedMode")
                Redraw();
        }


        protected override void _Chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            base._Chart_CustomDrawSeriesPoint(sender, e);
            var pos = e.SeriesPoint.Tag as PositionsToTotalEquity.PositionNumbers;
            // Replaces the bar's label with PercentageToEquity, two-decimal percent in _Culture;
            // the bar height stays the currency amount.
            e.LabelText = pos.PercentageToEquity.ToString("P2", _Culture);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

        private IContainer components;
        #endregion

        #endregion
    }
}
