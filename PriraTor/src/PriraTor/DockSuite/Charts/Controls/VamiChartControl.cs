/*
 * Draws a value-added index line for each total-equity portfolio and each benchmark held by a
 * shared RiskAnalysisProvider. Each line compounds the series' return multiples from a starting
 * level of 1000. OnRedraw waits for the provider on a background task and then rebuilds the series
 * on the UI scheduler; if that wait faults, it shows an exception report instead. The legend's
 * check boxes stay in step across controls through the provider. A local click is passed to the
 * provider, and the provider's LegendCheckChanged event sets the matching series here. Dispose
 * removes that subscription.
 */
using DevExpress.XtraCharts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using PriraTor.Calculations;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using DateAndValue = PriraTor.Framework.Calculation.DateAndValue;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class VamiChartControl : XtraChartBaseControl<RiskAnalysisSettings>
    {
        /// <summary>
        /// The provider supplies the portfolio data and also relays legend check changes between
        /// controls.
        /// </summary>
        private readonly RiskAnalysisProvider _dataProvider;
        private IContainer components;

        public VamiChartControl(RiskAnalysisProvider dataProvider, ISettingsService settingsService) : base(settingsService)
        {
            InitializeComponent();

            Title = StringResources.GetChVami();
            _dataProvider = dataProvider;
            _YAxisType = AxisType.Price;
            _UseOwnColoring = true;
            _Chart.LegendItemChecked += _Chart_LegendItemChecked;
            _dataProvider.LegendCheckChanged += _dataProvider_LegendCheckChanged;
        }

        /// <summary>
        /// Finds the series with the same name as the checked element and copies the new state onto
        /// it. Only the first match changes, and if no name matches, nothing changes.
        /// CheckedElement must be a Series, or the cast throws.
        /// </summary>
        void _dataProvider_LegendCheckChanged(object sender, LegendItemCheckedEventArgs args)
        {
            foreach (Series series in _Chart.Series)
            {
                if (series.Name == ((Series)args.CheckedElement).Name)
                {
                    series.CheckedInLegend = args.NewCheckState;
                    break;
                }
            }
        }

        /// <summary>
        /// Local legend clicks are not applied directly here; they go to the provider, which raises
        /// LegendCheckChanged.
        /// </summary>
        void _Chart_LegendItemChecked(object sender, LegendItemCheckedEventArgs e)
        {
            _dataProvider.RaiseLegendCheckChanged(this, e);
        }

        protected override Task OnRedraw()
        {
            // Check boxes appear only when more than one line will be drawn. For example, one
            // equity portfolio plus one benchmark gives 2 > 1.
            _Chart.Legend.UseCheckBoxes = _dataProvider.BenchmarkPortfolios.Count + _dataProvider.TotalEquityPortfolio.Count > 1;

            Task runTask = Task.Factory.StartNew(() =>
            {
                // The provider wait runs off the UI thread. If cancellation is then requested, the
                // task ends as cancelled rather than faulted.
                _dataProvider.Wait();

                AppState.CancellationToken.ThrowIfCancellationRequested();
            }, AppState.CancellationToken);

            Task runTaskCompletion = runTask.ContinueWith(o =>
            {
                string title = StringResources.GetChVami();
                // The title, which is also used for the Y axis, follows the Annualize setting:
                // Year and Monthly each have their own label, and any other period keeps the
                // default one.
                if (_SpecificSettings.Annualize == PMPT.CalculationPeriod.Year)
                    title = StringResources.GetChVawi();
                else if (_SpecificSettings.Annualize == PMPT.CalculationPeriod.Monthly)
                    title = StringResources.GetChVayi();
                Title = title;

                // Old lines are cleared on the UI scheduler just before new ones are added, so
                // there is no gap in which the chart holds a mix of old and new lines.
                _Chart.Series.Clear();

                Dictionary<AccountExt, PortfolioSpecificCalculations> totalPortfolios = _dataProvider.TotalEquityPortfolio;
                foreach (var portfolioFromKey in totalPortfolios.Keys)
                {
                    DrawLine(portfolioFromKey.Name, totalPortfolios[portfolioFromKey]);
                }
                var benhmarkPortfolios = _dataProvider.BenchmarkPortfolios;
                foreach (var portfolioFromKey in benhmarkPortfolios.Keys)
                {
                    DrawLine(portfolioFromKey.Ticker, benhmarkPortfolios[portfolioFromKey]);
                }

                XYDiagram diagram = (XYDiagram)_Chart.Diagram;
                if (diagram != null)
                {
                    diagram.AxisX.Title.Text = StringResources.GetChDate();
                    diagram.AxisX.VisualRange.Auto = true;
                    diagram.AxisY.Title.Text = title;
                    diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    diagram.AxisY.VisualRange.Auto = true;
                    diagram.AxisY.WholeRange.Auto = true;
                    // The lines start at 1000 and move by multiples, so the axis fits the data
                    // instead of stretching down to zero.
                    diagram.AxisY.WholeRange.AlwaysShowZeroLevel = false;
                    diagram.EnableAxisXZooming = true;
                    diagram.EnableAxisXScrolling = true;
                    diagram.EnableAxisYZooming = true;
                    diagram.EnableAxisYScrolling = true;
                }
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);

            // Runs only when the wait task faults. The report is shown on the UI scheduler.
            Task runTaskFaulted = runTask.ContinueWith(result =>
            {
                UiFeedbackHost.ShowExceptionReport(result.Exception);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);

            // The returned task finishes when both continuations have ended, run or cancelled. If
            // the wait is cancelled, both continuations are cancelled too, and WaitAll's report of
            // the cancelled tasks is absorbed here.
            return Task.Factory.StartNew(delegate
            {
                try { Task.WaitAll(runTaskCompletion, runTaskFaulted); } catch (AggregateException) { }
            });
        }

        /// <summary>
        /// Compounds from 1000 in TimeSeries order. For example, multiples 1.10 and then 0.95 give
        /// points 1100 and 1045. An empty TimeSeries still adds a series with no points, so it
        /// still gets a legend entry.
        /// </summary>
        private void DrawLine(string title, PortfolioSpecificCalculations data)
        {
            List<DateAndValue> dates = new List<DateAndValue>();

            Series series = new Series(title, ViewType.Line);

            decimal value = new decimal(1000);

            foreach (var timeValue in data.TimeSeries)
            {
                value *= timeValue.ReturnMultiple;
                dates.Add(new DateAndValue(timeValue.Date, value));
            }
            series.DataSource = dates;
            series.ArgumentDataMember = "Date";
            series.ValueDataMembers.AddRange(new string[] { "Value" });

            _Chart.Series.Add(series);
        }
        protected override void Dispose(bool disposing)
        {
            // Unhooks from the provider so that its event no longer reaches this control after
            // disposal.
            if (disposing)
                _dataProvider.LegendCheckChanged -= _dataProvider_LegendCheckChanged;
            if ((disposing && (components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "VamiChartControl";
            this.Size = new System.Drawing.Size(905, 407);
            this.ResumeLayout(false);
        }
    }
}
