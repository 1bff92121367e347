/*
 * Shows each account's equity gain or loss as bars over time. OnRedraw computes the data on a
 * worker task from the filtered equities and cash transactions, using the EquityGainOrLoss
 * property, which must be assigned beforehand. A UI-scheduler continuation then replaces all
 * series and sets up auto-ranged axes, while a fault-only continuation shows the exception. No
 * progress indicator is started, and ReloadSpecificSettings does nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.ModelExtension;
using PriraTor.Winforms.Util;
using DevExpress.XtraCharts;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public partial class EquityGainOrLossChartControl :XtraChartBaseControl<EquityGainOrLossChartSettings>
    {
        /// <summary>
        /// Calculator used by OnRedraw; if it is left null, a NullReferenceException is thrown
        /// inside runTask and faultTask reports it.
        /// </summary>
        public IEquityGainOrLoss EquityGainOrLoss { get; set; }

        public EquityGainOrLossChartControl (ISettingsService settingsService) : base(settingsService)
        {
            InitializeComponent();
            _YAxisType = AxisType.Price;
            _XAxisType = AxisType.DateTime;
            _AggregateFunction = AggregateFunction.Maximum;
        }

        protected override Task OnRedraw ()
        {
            // Designer-hosted instances draw nothing and return an already finished task.
            if (DesignMode)
                return Task.CompletedTask;

            var runTask = Task<Dictionary<AccountExt, List<DateAndValue>>>.Factory.StartNew(() =>
            {
                var output = EquityGainOrLoss.Calculate(_DataProvider.FilterEquities(),
                    _DataProvider.FilterCashTransactions(false));
                // Cancellation here ends runTask Canceled, so neither continuation does any work
                // and the chart keeps its previous series.
                AppState.CancellationToken.ThrowIfCancellationRequested();

                return output;

            }, AppState.CancellationToken);

            var drawTask = runTask.ContinueWith(result =>
            {
                // A cancellation that arrives after the calculation has finished discards the
                // result, leaving the previous chart untouched.
                if (AppState.CancellationToken.IsCancellationRequested)
                    return;

                Title = StringResources.GetChEquityGainOrLoss();
                _Chart.Series.Clear();

                foreach (var item in result.Result)
                {
                    // One bar series per account, named after it and bound to the Date and Value
                    // members of its DateAndValue list.
                    var series = new Series(item.Key.Name, ViewType.Bar)
                    {
                        DataSource = item.Value,
                        ArgumentDataMember = "Date",
                        ValueDataMembers = { "Value" },
                        LabelsVisibility = _CommonChartSettings.ShowLabels ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False
                    };
                    _Chart.Series.Add(series);
                }

                var diagram = (XYDiagram)_Chart.Diagram;
                if (diagram != null)
                {
                    diagram.AxisX.Title.Text = StringResources.GetChDate();
                    diagram.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    diagram.AxisX.VisualRange.Auto = true;

                    diagram.AxisY.Title.Text = StringResources.GetChEquity();
                    diagram.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
                    // Ranges follow the data but always include zero, so gains and losses are read
                    // against a visible baseline.
                    diagram.AxisY.VisualRange.Auto = true;
                    diagram.AxisY.WholeRange.Auto = true;
                    diagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;

                    diagram.EnableAxisXZooming = true;
                    diagram.EnableAxisXScrolling = true;
                    diagram.EnableAxisYZooming = true;
                    diagram.EnableAxisYScrolling = true;

                    _Chart.Legend.UseCheckBoxes = true;
                }

            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);

            // OnlyOnFaulted, so successful or cancelled runs show nothing.
            var faultTask = runTask.ContinueWith(result => UiFeedbackHost.ShowExceptionReport(result.Exception), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);

            // The returned task completes once whichever continuation matches runTask's outcome
            // has finished and the other has been cancelled.
            return Task.Factory.ContinueWhenAll(new[] { drawTask, faultTask }, tasks => { });
        }

        /// <summary>
        /// Left empty, so no setting of this chart causes a redraw or restyle.
        /// </summary>
        protected override void ReloadSpecificSettings (string propertyName = "")
        {
            
        }
    }
}
