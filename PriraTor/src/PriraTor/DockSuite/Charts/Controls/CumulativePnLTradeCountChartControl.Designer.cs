using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.Calculation.Reports;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class CumulativePnLTradeCountChartControl : XtraChartBaseControl<CumulativePnLTradeCountChartSettings>
    {
        private const string _BarSeries = "BARSERIES";

        private Framework.Calculation.Reports.IPnLCumulative _PnLCumulative;

        private IContainer components;

        public CumulativePnLTradeCountChartControl(
            ISettingsService settingsService
        ) : base(settingsService)
        {
            InitializeComponent();

            _YAxisType = AxisType.Price;
            _XAxisType = AxisType.Qualitative;
        }

        public Framework.Calculation.Reports.IPnLCumulative PnLCumulative
        {
            get
            {
                return _PnLCumulative;
            }
            set
            {
                _PnLCumulative = value;
            }
        }

        protected override System.Threading.Tasks.Task OnRedraw()
        {
            if (IsDesignerHosted)
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }

            var virtualAccount = _DataProvider.VirtualAccount;
            var createDailySeriesTask = System.Threading.Tasks.Task<
                System.Collections.Generic.List<Framework.Calculation.Reports.PnLCumulative.ArgumentAndValue>
            >.Factory.StartNew(() =>
            {
                var result = _PnLCumulative.CreateTradeNumberSeries(
                    _DataProvider.FilterPositions(),
                    _SpecificSettings.UseOpenDate,
                    _SpecificSettings.UseNetPnL,
                    _SpecificSettings.InPips,
                    virtualAccount);

                AppState.CancellationToken.ThrowIfCancellationRequested();
                return result;
            }, AppState.CancellationToken);

            var runTask = createDailySeriesTask.ContinueWith(result =>
            {
                Title = _SpecificSettings.UseNetPnL ? StringResources.GetChNetProfitLossCumulative() : StringResources.GetChProfitLossCummulative();

                var barSeries = new Series(Title, ViewType.Bar)
                {
                    Tag = _BarSeries,
                    DataSource = result.Result,
                    ArgumentDataMember = nameof(Framework.Calculation.Reports.PnLCumulative.ArgumentAndValue.Argument),
                };
                barSeries.ValueDataMembers.AddRange(new[]
                {
                    nameof(Framework.Calculation.Reports.PnLCumulative.ArgumentAndValue.Value)
                });
                barSeries.LabelsVisibility = _CommonChartSettings.ShowLabels
                    ? DefaultBoolean.True
                    : DefaultBoolean.False;

                _Chart.Series.Clear();
                _Chart.Series.Add(barSeries);

                if (_Chart.Diagram is XYDiagram xydiagram)
                {
                    xydiagram.AxisX.Title.Text = StringResources.GetChNumber();
                    xydiagram.AxisX.Title.Visibility = DefaultBoolean.True;
                    xydiagram.AxisX.VisualRange.Auto = true;

                    xydiagram.AxisY.Title.Text = _SpecificSettings.UseNetPnL
                        ? StringResources.GetChNetProfitLossCumulative()
                        : StringResources.GetChProfitLossCummulative();
                    xydiagram.AxisY.Title.Visibility = DefaultBoolean.True;
                    xydiagram.AxisY.VisualRange.Auto = true;
                    xydiagram.AxisY.WholeRange.Auto = true;
                    xydiagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;

                    xydiagram.EnableAxisXZooming = true;
                    xydiagram.EnableAxisXScrolling = true;
                    xydiagram.EnableAxisYZooming = true;
                    xydiagram.EnableAxisYScrolling = true;

                    ReloadCommonSettings();
                }
            }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);

            var faultTask = createDailySeriesTask.ContinueWith(result =>
            {
                UiFeedbackHost.ShowExceptionReport(result.Exception);
            }, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);

            return System.Threading.Tasks.Task.Factory.ContinueWhenAll(new[] { runTask, faultTask }, tasks => { });
        }

        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            if (propertyName == nameof(CumulativePnLTradeCountChartSettings.UseOpenDate)
                || propertyName == nameof(CumulativePnLTradeCountChartSettings.UseNetPnL)
                || propertyName == nameof(CumulativePnLTradeCountChartSettings.InPips))
            {
                OnRedraw();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
