/*
 * Draws a profit-and-loss chart per instrument ticker. Each redraw passes the filtered positions
 * and the UseNetPnL, SumByUnderlying and InPips settings to the injected IInstrumentDistribution
 * engine on a worker task. On _UIScheduler it then binds the resulting PLProduct array, either as
 * one PnL bar series or as stacked Profit and LossAbs series, depending on the Stacked setting. If
 * the calculation fails, the error goes to UiFeedbackHost instead of being bound. The Y axis type
 * follows the mode: Percent when stacked, Number for pips, Price otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class InstrumentDistributionChartControl : StackedXtraChartBaseControl<InstrumentDistributionChartSettings>
    {
        #region Private fields

        /// <summary>
        /// The engine that turns positions into PLProduct rows; it is set once, in the constructor.
        /// </summary>
        private readonly PriraTor.Framework.Calculation.Reports.IInstrumentDistribution _InstrumentDistributionEngine = default(IInstrumentDistribution);
        private IContainer components = default(IContainer);

        #endregion

        #region Constructor

        public InstrumentDistributionChartControl( IInstrumentDistribution instrumentDistribution, ISettingsService settingsService ) : base( settingsService )
        {
            _InstrumentDistributionEngine = instrumentDistribution;

            InitializeComponent();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Sets both axis types before drawing; the Y type is set again when the data is bound.
        /// </summary>
        protected override Task OnRedraw()
        {
            _XAxisType = AxisType.Qualitative;
            _YAxisType = AxisType.Price;

            return CreateNormalChart();
        }

        /// <summary>
        /// Settings changes go straight to CreateNormalChart, skipping the axis assignments in
        /// OnRedraw; the task is not awaited.
        /// </summary>
        protected override void ReloadSpecificSettings( string propertyName = "" )
        {
            var drawTask = CreateNormalChart();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Draws the stacked chart as well; the mode is read after the calculation, inside the UI
        /// continuation. While there is no data provider, it draws nothing and returns an already
        /// completed task.
        /// </summary>
        private Task CreateNormalChart()
        {
            if( _DataProvider == null )
            {
                return Task.CompletedTask;
            }

            var title = $"{ (_SpecificSettings.UseNetPnL ? StringResources.GetChNetPlProductDistribution() : StringResources.GetChPlProductDistribution()) }";

            // The worker checks cancellation after the engine call, so a cancelled run ends as a
            // cancelled task and nothing is bound.
            var calculateTask = Task<PLProduct[]>.Factory.StartNew( () =>
            {
                var result = _InstrumentDistributionEngine.ToPLProduct( _DataProvider.FilterPositions(), _SpecificSettings.UseNetPnL, _SpecificSettings.SumByUnderlying, _SpecificSettings.InPips );
                AppState.CancellationToken.ThrowIfCancellationRequested();
                return result;
            }, AppState.CancellationToken );

            // Runs only after a successful calculation, on _UIScheduler, with no cancellation
            // token of its own.
            var runTask = calculateTask.ContinueWith( result =>
            {
                if( _SpecificSettings.Stacked )
                {
                    _YAxisType = AxisType.Percent;
                    BindStackedChart( title, result.Result );
                }
                else
                {
                    SetYAxis();
                    BindNormalChart( title, result.Result );
                }
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler );

            // Runs only if the calculation threw, and shows the exception on _UIScheduler.
            var faultTask = calculateTask.ContinueWith( ( result ) =>
            {
                UiFeedbackHost.ShowExceptionReport( result.Exception );
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler );

            // Finishes once the bind or the fault report has run and the other has been
            // cancelled. A cancelled calculation cancels both continuations, which also ends the
            // wait.
            var completedTask = Task.Factory.ContinueWhenAll( new[]
            {
                runTask, faultTask
            }, tasks => { } );

            return completedTask;
        }

        /// <summary>
        /// Pip values are counts rather than prices, so InPips selects Number. Stacked mode never
        /// calls this and uses Percent instead.
        /// </summary>
        private void SetYAxis()
        {
            if( _SpecificSettings.InPips )
                _YAxisType = AxisType.Number;
            else
                _YAxisType = AxisType.Price;
        }

        /// <summary>
        /// One bar per Ticker with PLProduct.PnL as its height; the X axis title is the instruments
        /// label rather than the chart title.
        /// </summary>
        private void BindNormalChart( string title, PLProduct[] dataSource )
        {
            Title = title;

            var series = new Series( Title, ViewType.Bar );
            series.DataSource = dataSource;
            series.ArgumentDataMember = "Ticker";
            series.ValueDataMembers.AddRange( new[] { nameof( PLProduct.PnL ) } );

            // Clearing first keeps exactly one bar series after each redraw.
            _Chart.Series.Clear();
            _Chart.Series.Add( series );

            if (_Chart.Diagram == null)
                return;
            ((XYDiagram)_Chart.Diagram).AxisX.Title.Text = StringResources.GetNgInstruments();

            SetChartBaseSettings( (XYDiagram)_Chart.Diagram );
            ReloadCommonSettings();
        }

        /// <summary>
        /// The data source is only passed on to the two series. Profit and LossAbs are stacked per
        /// ticker, and each label shows that part's percent of its stack to one decimal place.
        /// </summary>
        private void BindStackedChart( string title, object dataSource )
        {
            Title = title;

            var profitSeries = new Series( StringResources.GetChProfit(), ViewType.StackedBar );
            profitSeries.DataSource = dataSource;
            profitSeries.ArgumentDataMember = "Ticker";
            profitSeries.ValueDataMembers.AddRange( new[] { nameof( PLProduct.Profit ) } );
            profitSeries.Tag = STACK_PROFIT;
            profitSeries.Label.TextPattern = "{VP:P1}";

            var lossSeries = new Series( StringResources.GetChLoss(), ViewType.StackedBar );
            lossSeries.DataSource = dataSource;
            lossSeries.ArgumentDataMember = "Ticker";
            lossSeries.ValueDataMembers.AddRange( new[] { nameof( PLProduct.LossAbs ) } );

            _Chart.Series.Clear();
            lossSeries.Tag = STACK_LOSS;
            lossSeries.Label.TextPattern = "{VP:P1}";

            _Chart.Series.Add( profitSeries );
            _Chart.Series.Add( lossSeries );

            if (_Chart.Diagram == null)
                return;
            ((XYDiagram)_Chart.Diagram).AxisX.Title.Text = StringResources.GetNgInstruments();

            SetChartBaseSettings( (XYDiagram)_Chart.Diagram );
            ReloadCommonSettings();
        }

        #endregion

        #region Designer

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        #endregion

        /// <summary>
        /// Creates the container that Dispose later releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
