/*
 * Draws one bar series of per-period equity returns for each portfolio held by a shared
 * risk-analysis provider, and keeps legend check states in step with every other control that uses
 * the same provider. A redraw first waits for the provider's data on a background task. It then
 * rebuilds the series on the UI scheduler and sets the axis titles, ranges, zooming and the x-axis
 * date unit from the Annualize setting. A legend click here goes to the provider, which sends it
 * back to each subscribed control, this one included. Dispose removes the provider subscription.
 */
using DevExpress.Data.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using PriraTor.Calculations;
using static PriraTor.Calculations.PMPT;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using PriraTor.Framework.ModelExtension;
using System.Windows.Forms;
using PriraTor.DockSuite.Charts;
using PriraTor.ServiceModel;
using PriraTor.Winforms.Util;
using PriraTor.DockSuite.Charts.ChartSettings;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class RiskEquityBarChartControl : XtraChartBaseControl<RiskAnalysisSettings>
    {

        private readonly RiskAnalysisProvider _dataProvider;
        private IContainer components;

        public RiskEquityBarChartControl(RiskAnalysisProvider dataProvider, ISettingsService settingsService)
            : base(settingsService)
        {
            InitializeComponent();
            _dataProvider = dataProvider;
            // The y axis shows percentages, and the logarithmic scale is switched off for this
            // chart.
            _YAxisType = AxisType.Percent;
            _DisableLogaritmic = true;

            _Chart.LegendItemChecked += _Chart_LegendItemChecked;
            // The provider keeps a reference to this control through this handler until Dispose
            // removes it.
            _dataProvider.LegendCheckChanged += _dataProvider_LegendCheckChanged;
        }

        /// <summary>
        /// Series are matched by name, so a legend click in any chart on the same provider checks
        /// or unchecks the series with the same name here. The direct cast throws if the checked
        /// element is not a Series.
        /// </summary>
        void _dataProvider_LegendCheckChanged(object sender, LegendItemCheckedEventArgs args)
        {
            foreach (Series series in _Chart.Series)
            {
                if (series.Name == ((Series)args.CheckedElement).Name)
                {
                    series.CheckedInLegend = args.NewCheckState;
                }
            }
        }

        void _Chart_LegendItemChecked(object sender, LegendItemCheckedEventArgs e)
        {
            // The provider raises LegendCheckChanged for all subscribers, including this control,
            // so the handler above applies the new state here too.
            _dataProvider.RaiseLegendCheckChanged(this, e);
        }


        protected override Task OnRedraw()
        {
            // Checkboxes appear only when the benchmark and total-equity collections hold more
            // than one portfolio together; one benchmark and no equity portfolio gives 1, so none
            // are shown.
            _Chart.Legend.UseCheckBoxes = _dataProvider.BenchmarkPortfolios.Count + _dataProvider.TotalEquityPortfolio.Count > 1;

            Task loadTask = Task.Factory.StartNew(() =>
            {
                _dataProvider.Wait();
                // Cancellation is checked after the wait, so a cancelled load ends as Canceled and
                // neither continuation below runs.
                AppState.CancellationToken.ThrowIfCancellationRequested();

            }, AppState.CancellationToken);

            // This runs only after a successful load and on the UI scheduler, because it changes
            // the chart. Any exception is shown to the user instead of faulting the task.
            Task runTask = loadTask.ContinueWith(o =>
                {
                    try
                    {
                        string title = StringResources.GetRaMonthlyEquityReturn();

                        // Any period other than Y1 or Weekly keeps the monthly title.
                        if (_SpecificSettings.Annualize == CalculationPeriod.Y1)
                            title = StringResources.GetRaYearlyEquityReturn();
                        else if (_SpecificSettings.Annualize == CalculationPeriod.Weekly)
                            title = StringResources.GetRaWeeklyEquityReturn();

                        Title = title;

                        // The series are cleared first so that repeated redraws do not stack
                        // duplicate series.
                        _Chart.Series.Clear();

                        var portfolios = _dataProvider.TotalEquityPortfolio;

                        foreach (var key in portfolios.Keys)
                        {
                            var barSeries = new Series(key.Name, ViewType.Bar);

                            foreach (MeasurementUnitSimple point in portfolios[key].TimeSeries)
                            {
                                var dp = new SeriesPoint(point.Date, point.Return);
                                barSeries.Points.Add(dp);
                            }
                            _Chart.Series.Add(barSeries);
                        }

                        // The direct cast throws for a non-XY diagram, and the catch below reports
                        // it. A null diagram skips all axis setup.
                        XYDiagram diagram = (XYDiagram)_Chart.Diagram;

                        if (diagram != null)
                        {
                            diagram.AxisX.Title.Text = StringResources.GetChDate();
                            diagram.AxisX.VisualRange.Auto = true;
                            diagram.AxisY.Title.Text = title;
                            diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                            diagram.AxisY.VisualRange.Auto = true;
                            diagram.AxisY.WholeRange.Auto = true;
                            diagram.EnableAxisXZooming = true;
                            diagram.EnableAxisXScrolling = true;
                            diagram.EnableAxisYZooming = true;
                            diagram.EnableAxisYScrolling = true;

                            var axis = GetAxisX();
                            if (axis != null)
                            {
                                axis.DateTimeScaleOptions.ScaleMode = ScaleMode.Automatic;
                                // Only Monthly uses month units; Y1 and every other period fall
                                // through to weeks.
                                axis.DateTimeScaleOptions.MeasureUnit = _SpecificSettings.Annualize == CalculationPeriod.Monthly
                                    ? DateTimeMeasureUnit.Month
                                    : DateTimeMeasureUnit.Week;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        UiFeedbackHost.ShowExceptionReport(ex);
                    }

                }, new System.Threading.CancellationToken(), TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);

            // The load's exception is reported on the UI thread when the wait or the cancellation
            // check faults.
            Task faultTask = loadTask.ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception),
                new CancellationToken(), TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);


            // The returned task completes once both continuations have run or been cancelled. If
            // the load is cancelled, both continuations are cancelled, and it completes at once.
            return Task.Factory.ContinueWhenAll(new[] { runTask, faultTask }, tasks => { });
        }

        protected override void _Chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
        {
            base._Chart_CustomDrawSeriesPoint(sender, e);

            if (_SpecificSettings == null)
                return;

            if (!_UseOwnColoring)
            {
                // Bars are drawn with a gradient fill only when the control uses no coloring of
                // its own and the coloring state is Default.
                if (_SpecificSettings.ColoringState == TreeState.Default)
                    if (e.SeriesDrawOptions is BarDrawOptions)
                        ((BarDrawOptions)e.SeriesDrawOptions).FillStyle.FillMode = FillMode.Gradient;

            }

        }

        /// <summary>
        /// The passed measureUnit is ignored, and the unit comes from Annualize instead: Monthly
        /// gives Month, Weekly gives Week, Y1 gives Year, and anything else gives Day.
        /// </summary>
        protected override DateTime GetProperArgument(SeriesPoint seriesPoint, DateTimeMeasureUnit measureUnit)
        {
            if (_SpecificSettings.Annualize == CalculationPeriod.Monthly)
                return base.GetProperArgument(seriesPoint, DateTimeMeasureUnit.Month);

            if (_SpecificSettings.Annualize == CalculationPeriod.Weekly)
                return base.GetProperArgument(seriesPoint, DateTimeMeasureUnit.Week);

            if (_SpecificSettings.Annualize == CalculationPeriod.Y1)
                return base.GetProperArgument(seriesPoint, DateTimeMeasureUnit.Year);

            return base.GetProperArgument(seriesPoint, DateTimeMeasureUnit.Day);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _dataProvider.LegendCheckChanged -= _dataProvider_LegendCheckChanged;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
