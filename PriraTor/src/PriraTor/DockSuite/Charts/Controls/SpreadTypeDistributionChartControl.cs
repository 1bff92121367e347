/*
 * Builds a bar chart of profit and loss grouped by spread type for the filtered positions.
 * OnRedraw runs the grouping in GetSpreadData on a background task inside a database calculation
 * scope. On the UI scheduler it then binds either one plain bar series of net PnL per type or two
 * full-stacked series of profit and absolute loss, depending on the Stacked setting. The stacked
 * series carry Tag values that the base class uses to color points and crosshair markers. A fault
 * is reported through UiFeedbackHost, and cancellation through AppState's token skips binding
 * entirely.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using PriraTor.Common;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using PriraTor.View;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class SpreadTypeDistributionChartControl : StackedXtraChartBaseControl<SpreadTypeDistributionChartSettings>
    {
        private readonly IStrategyAssigner _StrategyAssigner;
        private readonly IDatabaseCalculationService _DatabaseCalculationService;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        public SpreadTypeDistributionChartControl(IStrategyAssigner strategyAssigner, IDatabaseCalculationService databaseCalculationService, ISettingsService settingsService) : base(settingsService)
        {
            _StrategyAssigner = strategyAssigner;
            _DatabaseCalculationService = databaseCalculationService;
            InitializeComponent();
        }

        protected override Task OnRedraw()
        {
            // The UI culture is captured on the calling thread and reapplied inside the worker so
            // that resource strings produced during grouping, such as the residual label, use the
            // same language as the UI.
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            var title = _SpecificSettings.UseNetPnL ? StringResources.GetChNetPnlBySpreadType() : StringResources.GetChPnlBySpreadType();

            var calculationTask = Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                SpreadData[] spreadData;
                // The calculation scope from StartCalculation is disposed as soon as the data is
                // gathered, before the cancellation check.
                using (_DatabaseCalculationService.StartCalculation())
                {
                    spreadData = GetSpreadData();
                }
                // Because the same token is passed to StartNew, throwing here leaves the task
                // Canceled, so neither continuation below runs and the chart keeps its previous
                // series.
                AppState.CancellationToken.ThrowIfCancellationRequested();
                return spreadData;
            }, AppState.CancellationToken);

            // Runs on _UIScheduler only when the calculation ran to completion, so result.Result
            // can be read without rethrowing.
            var runTask = calculationTask
                .ContinueWith(result =>
                {
                    if (_SpecificSettings.Stacked)
                    {
                        // The axis type is set before binding, so it is already in place when the
                        // bind methods apply base and common settings.
                        _YAxisType = AxisType.Percent;
                        BindStackedChart(title, result.Result);
                    }
                    else
                    {
                        _YAxisType = AxisType.Price;
                        BindNormalChart(title, result.Result);
                    }
                }, CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    _UIScheduler);

            var faultTask = calculationTask.ContinueWith((result) =>
            {
                // result.Exception is an AggregateException that wraps whatever GetSpreadData or
                // the calculation scope threw.
                UiFeedbackHost.ShowExceptionReport(result.Exception);
            },
            CancellationToken.None,
            TaskContinuationOptions.OnlyOnFaulted,
            _UIScheduler);

            // The returned task finishes once both continuations have run or been skipped; a
            // cancelled calculation skips both.
            return Task.Factory.StartNew(() => Task.WaitAll(runTask.ContinueWith(t => { }), faultTask.ContinueWith(t => { })));
        }

        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            // The returned task is discarded, so this method returns before the chart has been
            // rebound.
            var redrawTask = OnRedraw();
        }

        /// <summary>
        /// Draws one bar per spread type whose height is PnL, the profit plus the negative loss;
        /// for example, 500 profit and -200 loss give a bar of 300.
        /// </summary>
        private void BindNormalChart(string title, SpreadData[] dataSource)
        {
            Title = title;
            var profitSeries = new Series(Title, ViewType.Bar)
            {
                DataSource = dataSource,
                ArgumentDataMember = nameof(SpreadData.StrategyName)
            };

            profitSeries.ValueDataMembers.AddRange(nameof(SpreadData.PnL));

            _Chart.Series.Clear();
            _Chart.Series.Add(profitSeries);

            // The series have already been replaced at this point, so with no diagram the new
            // series stay bound, but the axis title, base settings and common settings are
            // skipped.
            if (_Chart.Diagram == null)
            {
                return;
            }

            (_Chart.Diagram as XYDiagram).AxisX.Title.Text = title;
            SetChartBaseSettings(_Chart.Diagram as XYDiagram);
            ReloadCommonSettings();
        }

        /// <summary>
        /// Both series share the same arguments, so each bar splits 100 percent between Profit and
        /// the absolute Loss; for example, 300 profit and -100 loss give labels of 75.0% and 25.0%
        /// through the {VP:P1} pattern.
        /// </summary>
        private void BindStackedChart(string title, SpreadData[] dataSource)
        {
            Title = title;
            var profitSeries = new Series(StringResources.GetChProfit(), ViewType.FullStackedBar)
            {
                DataSource = dataSource,
                ArgumentDataMember = nameof(SpreadData.StrategyName),
                Tag = STACK_PROFIT
            };
            profitSeries.ValueDataMembers.AddRange(nameof(SpreadData.Profit));
            profitSeries.Label.TextPattern = "{VP:P1}";

            var lossSeries = new Series(StringResources.GetChLoss(), ViewType.FullStackedBar)
            {
                DataSource = dataSource,
                ArgumentDataMember = nameof(SpreadData.StrategyName),
                Tag = STACK_LOSS
            };
            lossSeries.ValueDataMembers.AddRange(nameof(SpreadData.LossAbs));
            lossSeries.Label.TextPattern = "{VP:P1}";

            _Chart.Series.Clear();
            _Chart.Series.Add(profitSeries);
            _Chart.Series.Add(lossSeries);

            if (_Chart.Diagram == null)
            {
                return;
            }

            (_Chart.Diagram as XYDiagram).AxisX.Title.Text = title;
            SetChartBaseSettings(_Chart.Diagram as XYDiagram);
            ReloadCommonSettings();
        }

        private SpreadData[] GetSpreadData()
        {
            var spreadQuery = _DataProvider.FilterPositions().Where(x =>
            {
                // With PlotRest off, only positions whose instrument is a spread are counted; with
                // it on, every filtered position is included.
                if (!_SpecificSettings.PlotRest)
                {
                    return x.Instrument.Type == InstrumentType.Spread;
                }

                return true;
            });

            var result = new Dictionary<string, SpreadData>();

            foreach (var position in spreadQuery)
            {
                var spreadType = PositionView.GetSpreadType(position, _StrategyAssigner);

                // Positions whose spread type is null, empty or whitespace are pooled under the
                // residual label.
                if (string.IsNullOrWhiteSpace(spreadType))
                {
                    spreadType = StringResources.GetStResidual();
                }
                
                // The first position of a type creates its accumulator, so each spread type yields
                // exactly one entry in the result.
                if (!result.ContainsKey(spreadType))
                    result[spreadType] = new SpreadData
                    {
                        StrategyName = spreadType
                    };

                var pnl = _SpecificSettings.UseNetPnL ? position.NetProfitInBase : position.ProfitInBase;

                // A pnl of exactly zero goes to Loss and adds nothing, but its type has already
                // been given an entry above.
                if (pnl > 0)
                {
                    result[spreadType].Profit += pnl;
                }
                else
                {
                    result[spreadType].Loss += pnl;
                }
            }

            return result.Values.ToArray();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SpreadTypeDistributionChartControl";
            this.Size = new System.Drawing.Size(471, 311);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Accumulates one spread type; Loss sums only non-positive values, so it is zero or
        /// negative, and LossAbs makes it positive for the stacked loss series.
        /// </summary>
        private class SpreadData
        {
            public string StrategyName { get; set; }
            public decimal Profit { get; set; }
            public decimal Loss { get; set; }
            public decimal PnL => Profit + Loss;
            public decimal LossAbs => Math.Abs(Loss);
        }
    }
}
