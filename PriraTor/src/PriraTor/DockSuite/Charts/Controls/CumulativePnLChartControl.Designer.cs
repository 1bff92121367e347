using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.DockSuite.Charts.Controls
{
    public class CumulativePnLChartControl : XtraChartBaseControl<CumulativePnLChartSettings>
    {
        private const string _BarSeries = "BARSERIES";
        private const string _RunningSeries = "RUNNING";
        private readonly Framework.Calculation.Reports.IPnLCumulative _PnLCumulative;
        private IContainer components;
        private DevExpress.XtraCharts.DateTimeMeasureUnit _PreviousMeasurementUnit = DateTimeMeasureUnit.Day;

        public CumulativePnLChartControl(
            Framework.Calculation.Reports.IPnLCumulative pnLCumulative,
            ServiceModel.ISettingsService settingsService
        ) : base(settingsService)
        {
            InitializeComponent();

            _YAxisType = AxisType.Price;
            _XAxisType = AxisType.DateTime;
            _AggregateFunction = AggregateFunction.Sum;
            _PnLCumulative = pnLCumulative;
        }

        protected override System.Threading.Tasks.Task OnRedraw()
        {
            if (IsDesignerHosted)
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }

            var virtualAccount = _DataProvider.VirtualAccount;
            var createDailySeriesTask = System.Threading.Tasks.Task<
                System.Collections.Generic.List<Framework.Calculation.DateAndValue>
            >.Factory.StartNew(() =>
            {
                return _PnLCumulative.CreateDailySeries(
                    _DataProvider.FilterPositions(),
                    _DataProvider.FilterCashTransactions(),
                    _SpecificSettings.UseOpenDate,
                    _SpecificSettings.UseNetPnL,
                    _SpecificSettings.InPips,
                    _SpecificSettings.AddRelevantCashTransactions,
                    virtualAccount,
                    IsIntraday(_CommonChartSettings.DateTimeMeasurementUnit));
            }, AppState.CancellationToken);

            var runTask = createDailySeriesTask.ContinueWith(result =>
            {
                _ShowDateOnly = !IsIntraday(_CommonChartSettings.DateTimeMeasurementUnit);
                _PreviousMeasurementUnit = _CommonChartSettings.DateTimeMeasurementUnit;

                Title = _SpecificSettings.UseNetPnL ? StringResources.GetChNetProfitLossCumulative() : StringResources.GetChProfitLossCummulative();
                _XAxisType = AxisType.DateTime;
                _YAxisType = _SpecificSettings.InPips ? AxisType.Pips : AxisType.Price;

                var barSeries = new Series(Title, ViewType.Bar)
                {
                    Tag = _BarSeries,
                    DataSource = result.Result,
                    ArgumentDataMember = nameof(Framework.Calculation.DateAndValue.Date),
                };
                barSeries.ValueDataMembers.AddRange(new[] { nameof(Framework.Calculation.DateAndValue.Value) });
                SetSeriesName(barSeries);

                _Chart.Series.Clear();
                _Chart.Series.Add(barSeries);

                _Chart.Series.Add(
                    CreateRunningSeries(
                        result.Result,
                        _CommonChartSettings.ScaleMode,
                        _CommonChartSettings.DateTimeMeasurementUnit
                    )
                );

                if (_Chart.Diagram is XYDiagram xydiagram)
                {
                    xydiagram.AxisX.Title.Text = StringResources.GetChDate();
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

        private bool IsIntraday(DevExpress.XtraCharts.DateTimeMeasureUnit unit)
        {
            return unit == DateTimeMeasureUnit.Hour
                || unit == DateTimeMeasureUnit.Minute
                || unit == DateTimeMeasureUnit.Second
                || unit == DateTimeMeasureUnit.Millisecond;
        }

        private DevExpress.XtraCharts.Series GetSeriesByTag(string tag)
        {
            foreach (DevExpress.XtraCharts.Series series in _Chart.Series)
            {
                if ((string)series.Tag == tag)
                {
                    return series;
                }
            }
            return null;
        }

        private DevExpress.XtraCharts.Series CreateRunningSeries(
            System.Collections.Generic.List<Framework.Calculation.DateAndValue> data,
            ScaleMode scaleMode,
            DevExpress.XtraCharts.DateTimeMeasureUnit unit)
        {

            var series = new DevExpress.XtraCharts.Series(
                _SpecificSettings.UseNetPnL ? StringResources.GetChNetProfitLossCumulative() : StringResources.GetChProfitLossCummulative(),
                ViewType.StepLine)
            {
                Tag = _RunningSeries
            };

            var dictionary = new System.Collections.Generic.Dictionary<DateTime, decimal>();
            foreach (var dav in data)
            {
                DateTime dat;
                if (scaleMode == ScaleMode.Continuous)
                {
                    dat = dav.Date;
                }
                else
                {
                    dat = GetPointDate(dav.Date, unit);
                }
                if (!dictionary.ContainsKey(dat))
                {
                    dictionary[dat] = dav.Value;
                }
                else
                {
                    dictionary[dat] += dav.Value;
                }
            }

            var dataForRunning = new System.Collections.Generic.List<Framework.Calculation.DateAndValue>();
            decimal x = 0;
            foreach (var k in dictionary.Keys.OrderBy(k => k))
            {
                x += dictionary[k];
                dataForRunning.Add(new Framework.Calculation.DateAndValue(k, x));
            }

            foreach (var datav in dataForRunning)
            {
                if (datav.Date.DayOfWeek == DayOfWeek.Saturday)
                {
                    datav.Date = datav.Date.AddDays(2);
                }

                if (datav.Date.DayOfWeek == DayOfWeek.Sunday)
                {
                    datav.Date = datav.Date.AddDays(1);
                }
            }

            series.DataSource = dataForRunning;
            series.ArgumentDataMember = nameof(Framework.Calculation.DateAndValue.Date);
            series.ValueDataMembers.AddRange(new[] { nameof(Framework.Calculation.DateAndValue.Value) });

            return series;
        }

        public static DateTime GetPointDate(DateTime dateTime, DateTimeMeasureUnit unit)
        {
            switch (unit)
            {
                case DateTimeMeasureUnit.Second:
                    return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);

                case DateTimeMeasureUnit.Minute:
                    return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0);

                case DateTimeMeasureUnit.Hour:
                    return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 0, 0);

                case DateTimeMeasureUnit.Day:
                    return dateTime.Date;

                case DateTimeMeasureUnit.Week:
                    var d = dateTime;
                    while (d.DayOfWeek != DayOfWeek.Monday) d = d.AddDays(-1);
                    return d.Date;

                case DateTimeMeasureUnit.Month:
                    return new DateTime(dateTime.Year, dateTime.Month, 1);

                case DateTimeMeasureUnit.Quarter:
                    return new DateTime(dateTime.Year, ((int)Math.Ceiling(dateTime.Month / 3.0)) * 3 - 2, 1);

                case DateTimeMeasureUnit.Year:
                    return new DateTime(dateTime.Year, 1, 1);

                case DateTimeMeasureUnit.Millisecond:
                    return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);

                default:
                    throw new ArgumentException();
            }
        }

        protected override void ReloadSpecificSettings(string propertyName = "")
        {
            if (propertyName == nameof(CumulativePnLChartSettings.UseOpenDate)
                || propertyName == nameof(CumulativePnLChartSettings.UseNetPnL)
                || propertyName == nameof(CumulativePnLChartSettings.InPips))
            {
                OnRedraw();
            }
        }

        protected async override void _CommonChartSettings_PropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            base._CommonChartSettings_PropertyChanged(sender, e);

            if (e.PropertyName == nameof(ChartSettings.CommonChartSettings.DateTimeMeasurementUnit))
            {
                if (IsIntraday(_PreviousMeasurementUnit) != IsIntraday(_CommonChartSettings.DateTimeMeasurementUnit))
                {
                    await OnRedraw();
                }
                var runningSeries = GetSeriesByTag(_RunningSeries);
                if (runningSeries != null)
                {
                    _Chart.Series.Remove(runningSeries);
                }

                var barSeries = GetSeriesByTag(_BarSeries);
                if (barSeries != null)
                {
                    SetSeriesName(barSeries);
                    var series = CreateRunningSeries(
                        barSeries.DataSource as System.Collections.Generic.List<Framework.Calculation.DateAndValue>,
                        _CommonChartSettings.ScaleMode,
                        _CommonChartSettings.DateTimeMeasurementUnit);

                    _Chart.Series.Add(series);
                }
            }
        }

        private void SetSeriesName(DevExpress.XtraCharts.Series series)
        {
            string prefix = string.Empty;
            if (_SpecificSettings.UseNetPnL)
            {
                prefix = string.Format("{0} ", StringResources.GetChNet());
            }

            switch (_CommonChartSettings.DateTimeMeasurementUnit)
            {
                case DateTimeMeasureUnit.Year:
                    prefix += StringResources.GetChYearlyProfitLoss();
                    break;

                case DateTimeMeasureUnit.Quarter:
                    prefix += StringResources.GetChQuarterlyProfitLoss();
                    break;

                case DateTimeMeasureUnit.Month:
                    prefix += StringResources.GetChMonthlyProfitLoss();
                    break;

                case DateTimeMeasureUnit.Week:
                    prefix += StringResources.GetChWeeklyProfitLoss();
                    break;

                case DateTimeMeasureUnit.Day:
                    prefix += StringResources.GetChDailyProfitLoss();
                    break;

                case DateTimeMeasureUnit.Millisecond:
                case DateTimeMeasureUnit.Second:
                case DateTimeMeasureUnit.Minute:
                case DateTimeMeasureUnit.Hour:
                    prefix += StringResources.GetChProfitLoss();
                    break;

                default:
                    prefix += StringResources.GetChDailyProfitLoss();
                    break;
            }

            series.Name = prefix;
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
