/*
 * Charts dividend-related cash transactions as a bar of daily totals plus a cumulative line.
 * OnRedraw runs the filtered daily aggregation on a background task, then on the UI scheduler
 * replaces every chart series with a bar series and a running-total line and sets up the axes. The
 * two series carry fixed tags so that GetSeriesByTag can find them later. When the date
 * measurement unit changes, only the running line is rebuilt, from the bar series' existing data
 * and without querying the transactions again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework.Calculation;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts.Controls
{
	public class DividendsChartControl : XtraChartBaseControl<DividendsChartSettings>
	{
		/// <summary>
		/// Tag values that mark the bar and running series so they can be found again among the
		/// chart's series.
		/// </summary>
		private const string _BarSeries = "BARSERIES";
		private const string _RunningSeries = "RUNNING";
		private IContainer components;
		private DateTimeMeasureUnit _PreviousMeasurementUnit = DateTimeMeasureUnit.Day;
		public DividendsChartControl(ISettingsService settingsService) : base(settingsService)
		{
			InitializeComponent();
			base.Title = StringResources.GetNgDividends();
			_YAxisType = AxisType.Price;
			_XAxisType = AxisType.DateTime;
			_AggregateFunction = AggregateFunction.Maximum;
		}

		protected override Task OnRedraw()
		{
			if (IsDesignerHosted)
			{
				return Task.CompletedTask;
			}
			// The transaction query runs off the UI thread; ToArray forces the deferred query to
			// run here rather than when the chart reads it. AppState.CancellationToken can cancel
			// the task before it starts.
			Task<DateAndValue[]> task = Task<DateAndValue[]>.Factory.StartNew(() => CreateDailySeries().ToArray(), AppState.CancellationToken);
			// This runs on _UIScheduler, so the chart is changed only on the UI thread, and only
			// when the query finished without fault or cancellation.
			Task runTask = task.ContinueWith(delegate (Task<DateAndValue[]> result)
			{
				_XAxisType = AxisType.DateTime;
				_YAxisType = AxisType.Price;
				Title = StringResources.GetNgDividends();
				Series series = new Series(Title, ViewType.Bar)
				{
					Name = Title
				};
				series.Tag = _BarSeries;
				series.DataSource = task.Result;
				series.ArgumentDataMember = "Date";
				series.ValueDataMembers.AddRange("Value");
				// Clearing first stops repeated redraws from stacking up old series.
				_Chart.Series.Clear();
				_Chart.Series.Add(series);
				_Chart.Series.Add(CreateRunningSeries(task.Result, _CommonChartSettings.ScaleMode, _CommonChartSettings.DateTimeMeasurementUnit));
				if (_Chart.Diagram is XYDiagram xYDiagram)
				{
					xYDiagram.AxisX.Title.Text = StringResources.GetChDate();
					xYDiagram.AxisX.Title.Visibility = DefaultBoolean.True;
					xYDiagram.AxisX.VisualRange.Auto = true;
					xYDiagram.AxisY.Title.Text = StringResources.GetNgDividends();
					xYDiagram.AxisY.Title.Visibility = DefaultBoolean.True;
					xYDiagram.AxisY.VisualRange.Auto = true;
					xYDiagram.AxisY.WholeRange.Auto = true;
					// Keeps zero inside the Y range even when every plotted value lies well above
					// or below it.
					xYDiagram.AxisY.WholeRange.AlwaysShowZeroLevel = true;
					xYDiagram.EnableAxisXZooming = true;
					xYDiagram.EnableAxisXScrolling = true;
					xYDiagram.EnableAxisYZooming = true;
					xYDiagram.EnableAxisYScrolling = true;
					ReloadCommonSettings();
				}
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);
			// On a faulted query, the exception is reported on the UI thread and the chart keeps
			// its previous series.
			Task faultTask = task.ContinueWith(delegate (Task<DateAndValue[]> result)
			{
				UiFeedbackHost.ShowExceptionReport(result.Exception);
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);
			// The returned task completes once both continuations have run or been cancelled. If
			// the query was cancelled, both continuations are cancelled too.
			return Task.Factory.ContinueWhenAll(new[] { runTask, faultTask }, delegate { });
		}

		/// <summary>
		/// Sums values into date buckets, then accumulates them in date order. With Continuous
		/// scale, each date is its own bucket; otherwise GetPointDate picks the bucket for the
		/// unit. For example, daily values 5 and 3 that share a bucket give a bucket total of 8,
		/// and a later bucket of 4 gives running points 8 and 12.
		/// </summary>
		private Series CreateRunningSeries(DateAndValue[] data, ScaleMode scaleMode, DateTimeMeasureUnit unit)
		{
			Series series = new Series(StringResources.GetChDividendsCumulative(), ViewType.Line);
			series.Tag = _RunningSeries;
			Dictionary<DateTime, decimal> bucketTotals = new Dictionary<DateTime, decimal>();
			foreach (DateAndValue dateAndValue in data)
			{
				DateTime dateTime;
				switch (scaleMode)
				{
					default:
						dateTime = CumulativePnLChartControl.GetPointDate(dateAndValue.Date, unit);
						break;
					case ScaleMode.Continuous:
						dateTime = dateAndValue.Date;
						break;
				}
				if (!bucketTotals.ContainsKey(dateTime))
				{
					bucketTotals[dateTime] = dateAndValue.Value;
				}
				else
				{
					bucketTotals[dateTime] = bucketTotals[dateTime] + dateAndValue.Value;
				}
			}
			List<DateAndValue> points = new List<DateAndValue>();
			decimal runningTotal = default(decimal);
			foreach (DateTime bucketDate in from k in bucketTotals.Keys
										  orderby k
											  select k)
			{
				runningTotal += bucketTotals[bucketDate];
				points.Add(new DateAndValue(bucketDate, runningTotal));
			}
			// Moves weekend points to the following Monday: Saturday +2 days, Sunday +1. A
			// Saturday shifted to Monday no longer matches the Sunday check. These are new
			// objects, so the bar data is unchanged.
			foreach (DateAndValue point in points)
			{
				if (point.Date.DayOfWeek == DayOfWeek.Saturday)
				{
					point.Date = point.Date.AddDays(2.0);
				}
				if (point.Date.DayOfWeek == DayOfWeek.Sunday)
				{
					point.Date = point.Date.AddDays(1.0);
				}
			}
			series.DataSource = points;
			series.ArgumentDataMember = "Date";
			series.ValueDataMembers.AddRange("Value");
			return series;
		}

		protected override void _CommonChartSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base._CommonChartSettings_PropertyChanged(sender, e);
			// Other property changes are left to the base class; only a unit change needs the
			// running line rebuilt.
			if (e.PropertyName == "DateTimeMeasurementUnit")
			{
				Series runningSeries = GetSeriesByTag(_RunningSeries);
				if (runningSeries != null)
				{
					_Chart.Series.Remove(runningSeries);
				}
				Series barSeries = GetSeriesByTag(_BarSeries);
				if (barSeries != null)
				{
					// The cast relies on OnRedraw having set the bar series' DataSource to a
					// DateAndValue array.
					Series series = CreateRunningSeries((DateAndValue[])barSeries.DataSource, _CommonChartSettings.ScaleMode, _CommonChartSettings.DateTimeMeasurementUnit);
					_Chart.Series.Add(series);
				}
			}
		}

		/// <summary>
		/// Returns the first series whose tag matches, or null if none does, for example before the
		/// first redraw.
		/// </summary>
		private Series GetSeriesByTag(string tag)
		{
			foreach (Series series in _Chart.Series)
			{
				if ((string)series.Tag == tag)
				{
					return series;
				}
			}
			return null;
		}

		/// <summary>
		/// Groups the filtered transactions by calendar day, with the time part dropped, and sums
		/// ValueInBase per day. The query is deferred until it is enumerated.
		/// </summary>
		private IEnumerable<DateAndValue> CreateDailySeries()
		{
			return from x in _DataProvider.FilterCashTransactions().Where(Filter)
				   group x by x.Date.Date into y
				   select new DateAndValue
				   {
					   Date = y.Key,
					   Value = y.Sum((CashTransactionExt ct) => ct.ValueInBase)
				   };
		}

		/// <summary>
		/// Any change to the specific settings triggers a full redraw, because Filter reads them;
		/// the returned task is not awaited.
		/// </summary>
		protected override void ReloadSpecificSettings(string propertyName = "")
		{
			OnRedraw();
		}

		/// <summary>
		/// Dividends are always included. Every other type is included only when its settings flag
		/// is on, and the Interest flag covers both broker interest paid and received.
		/// </summary>
		private bool Filter(CashTransactionExt cashTransaction)
		{
			if (cashTransaction.Type == CashTransactionType.Dividends)
			{
				return true;
			}
			if (_SpecificSettings.AddPaymentInLieu && cashTransaction.Type == CashTransactionType.PaymentInLieuOfDividends)
			{
				return true;
			}
			if (_SpecificSettings.IncludeTax && cashTransaction.Type == CashTransactionType.Tax)
			{
				return true;
			}
			if (_SpecificSettings.Interest && (cashTransaction.Type == CashTransactionType.BrokerInterestPaid || cashTransaction.Type == CashTransactionType.BrokerInterestReceived))
			{
				return true;
			}
			if (_SpecificSettings.WithholdingTax && cashTransaction.Type == CashTransactionType.WithholdingTax)
			{
				return true;
			}
			if (_SpecificSettings.Other && cashTransaction.Type == CashTransactionType.Other)
			{
				return true;
			}
			return false;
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
			components = new Container();
			base.AutoScaleMode = AutoScaleMode.Font;
		}
	}
}
