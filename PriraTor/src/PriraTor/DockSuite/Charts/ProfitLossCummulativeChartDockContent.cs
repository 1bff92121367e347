/*
 * Builds a date-based profit or loss chart for the selected positions. InitializeChart sets
 * titles, axis formats and tooltips for the current resolution. On a thread-pool thread it then
 * collects FIFO profit records through GetProfitInfos, turns them into dated values in
 * AddCummulativeProfitLoss, and buckets them with SumByResolutionWhileKeepingPeriodRange and the
 * date helpers. The finished series is handed back to the UI thread with BeginInvoke. The
 * background work runs under syncRoot, so only one refresh builds a series at a time, and each
 * non-zero bucket becomes one point coloured by its sign.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using dotnetCHARTING.WinForms;
using PriraTor.Configuration.AppSettings;
using PriraTor.Framework.Diagnostics;
using PriraTor.ObjectModel;
using PriraTor.Resources;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite.Charts
{
	internal sealed class ProfitLossCummulativeChartDockContent : ChartBaseDockContent
	{
		/// <summary>
		/// Holds designer components; Dispose releases them only when disposing is true and the
		/// container exists.
		/// </summary>
		private IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Designer layout for the chart's look, plus a HelpRequested handler that opens the
		/// "Profit loss cumulative" help topic.
		/// </summary>
		private void InitializeComponent()
		{
			BoxHeaderOptions boxHeaderOptions = new BoxHeaderOptions();
			BoxHeaderOptions boxHeaderOptions2 = new BoxHeaderOptions();
			ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ProfitLossCummulativeChartDockContent));
			((System.ComponentModel.ISupportInitialize)this.chart).BeginInit();
			base.SuspendLayout();
			this.chart.Background.Color = System.Drawing.Color.White;
			this.chart.ChartArea.Background.Color = System.Drawing.Color.FromArgb(232, 235, 238);
			this.chart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.None;
			this.chart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(93, 28, 59);
			this.chart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
			this.chart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
			this.chart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
			this.chart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8f);
			this.chart.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
			this.chart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Square;
			this.chart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
			boxHeaderOptions.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
			boxHeaderOptions.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.Three;
			boxHeaderOptions.Label.Alignment = System.Drawing.StringAlignment.Center;
			boxHeaderOptions.Label.Font = new System.Drawing.Font("Tahoma", 7.5f, System.Drawing.FontStyle.Bold);
			boxHeaderOptions.Line.Color = System.Drawing.Color.Gray;
			boxHeaderOptions.Shadow.Color = System.Drawing.Color.Transparent;
			this.chart.ChartArea.LegendBox.Header = boxHeaderOptions;
			this.chart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
			this.chart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
			this.chart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
			this.chart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
			this.chart.ChartArea.LegendBox.HeaderEntry.Visible = false;
			this.chart.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
			this.chart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8f);
			this.chart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
			this.chart.ChartArea.LegendBox.Padding = 4;
			this.chart.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.TopLeft;
			this.chart.ChartArea.LegendBox.Shadow.ExpandBy = 2f;
			this.chart.ChartArea.LegendBox.Visible = true;
			this.chart.ChartArea.Line.Color = System.Drawing.Color.Gray;
			this.chart.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(180, 100, 100, 100);
			this.chart.ChartArea.Shadow.Depth = 1;
			this.chart.ChartArea.Shadow.ExpandBy = 2f;
			this.chart.ChartArea.StartDateOfYear = new System.DateTime(0L);
			this.chart.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
			boxHeaderOptions2.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
			boxHeaderOptions2.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.Three;
			boxHeaderOptions2.Label.Alignment = System.Drawing.StringAlignment.Center;
			boxHeaderOptions2.Label.Font = new System.Drawing.Font("Tahoma", 7.5f, System.Drawing.FontStyle.Bold);
			boxHeaderOptions2.Line.Color = System.Drawing.Color.Gray;
			boxHeaderOptions2.Shadow.Color = System.Drawing.Color.Transparent;
			this.chart.ChartArea.TitleBox.Header = boxHeaderOptions2;
			this.chart.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
			this.chart.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(97, 45, 38);
			this.chart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8f, System.Drawing.FontStyle.Bold);
			this.chart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
			this.chart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
			this.chart.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.Top;
			this.chart.ChartArea.TitleBox.Shadow.ExpandBy = 2f;
			this.chart.ChartArea.TitleBox.Visible = true;
			this.chart.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(230, 230, 230);
			this.chart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
			this.chart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(0L);
			this.chart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Month;
			this.chart.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Day;
			this.chart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(0L);
			this.chart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
			this.chart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Day;
			this.chart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
			this.chart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
			this.chart.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(198, 198, 198);
			this.chart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
			this.chart.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Day;
			this.chart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(0L);
			this.chart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
			this.chart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Day;
			this.chart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
			this.chart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
			this.chart.DefaultElement.DefaultSubValue.Visible = true;
			this.chart.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
			this.chart.DefaultShadow.ExpandBy = 2f;
			this.chart.NoDataLabel.Text = "No Data";
			componentResourceManager.ApplyResources(this.chart, "DNChart");
			this.chart.ToolTipTemplate = "";
			componentResourceManager.ApplyResources(this, "$this");
			this.Name = "ProfitLossCummulativeChartDockContent";
			this.HelpRequested += delegate(object sender, HelpEventArgs hlpevent)
			{
				this.ShowMyHelp("Profit loss cumulative");
			};
			base.Controls.SetChildIndex(this.chart, 0);
			((System.ComponentModel.ISupportInitialize)this.chart).EndInit();
			base.ResumeLayout(false);
		}

		protected override void chartTermsHistoryPlotPrice_Changed()
		{
			base.chartTermsHistoryPlotPrice_Changed();
			// Set after the base handling runs, so the base's own response to the change comes
			// first.
			this.refreshOnSelectedPositionsChanged = true;
		}

		protected override void InitializeChart()
		{
			// Base setup runs first so the settings below override it.
			base.InitializeChart();
			this.chart.LegendBox.Visible = false;
			this.chart.Title = (ProfitLoss ? Labels.Profit_Loss_Cummulative : Labels.Gains_Losses_Cummulative);
			this.chart.YAxis.Label.Text = (ProfitLoss ? Labels.Profit_Loss : Labels.Gains_And_Losses);
			this.chart.LegendBox.Template = "%icon %name";
			this.chart.XAxis.Label.Text = Labels.Date;
			this.chart.YAxis.FormatString = "currency";
			this.chart.YAxis.CultureName = myCulture.IetfLanguageTag;
			this.chart.SeriesCollection.Clear();
			SeriesCollection sc = new SeriesCollection();
			string seriesName = "";
			// Default tooltip for daily and weekly; the monthly and yearly cases replace it with
			// coarser date formats.
			string toolTip = "%XValue: <%YValue,C>";
			switch (chartResolution)
			{
			case ChartResolution.Daily:
				seriesName = Labels.Daily;
				this.chart.XAxis.TimeInterval = TimeInterval.Days;
				this.chart.ChartArea.XAxis.FormatString = "d";
				break;
			case ChartResolution.Weekly:
				seriesName = Labels.Weekly;
				this.chart.XAxis.TimeInterval = TimeInterval.Weeks;
				this.chart.XAxis.TimeIntervalAdvanced.StartDayOfWeek = 5;
				this.chart.ChartArea.XAxis.FormatString = "d";
				break;
			case ChartResolution.Monthly:
				seriesName = Labels.Monthly;
				this.chart.XAxis.TimeInterval = TimeInterval.Months;
				toolTip = "<%XValue,Y>: <%YValue,C>";
				this.chart.ChartArea.XAxis.FormatString = "Y";
				break;
			case ChartResolution.Yearly:
				seriesName = Labels.Yearly;
				this.chart.XAxis.TimeInterval = TimeInterval.Years;
				toolTip = "<%XValue,yyyy>: <%YValue,C>";
				this.chart.ChartArea.XAxis.FormatString = "Y";
				break;
			}
			this.chart.NoDataText = Labels.No_Data;
			this.chart.SeriesCollection.Clear();
			// The slow data gathering runs off the UI thread; seriesName, toolTip and sc are
			// captured by the closure.
			ThreadPool.QueueUserWorkItem(delegate(object sender)
			{
				try
				{
					lock (syncRoot)
					{
						Series series = new Series(seriesName);
						series.DefaultElement.ToolTip = toolTip;
						this.AddCummulativeProfitLoss(series, this.FilterSelectedPositions(Position.GetAll()));
						sc.Add(series);
						// Chart controls must be touched on the UI thread, so the finished
						// SeriesCollection is applied through BeginInvoke.
						base.BeginInvoke(new MethodInvoker(delegate
						{
							this.chart.NoDataText = Labels.Please_select_one_or_more_positions;
							this.chart.SeriesCollection.Clear();
							this.chart.SeriesCollection.Add(sc);
							this.chart.Series.Name = this.chart.Title;
							this.chart.Series.Type = SeriesType.Combo;
							this.chart.Series.DefaultElement.ToolTip = toolTip;
							this.chart.Series.Line.Width = 2;
							// A fresh Y axis replaces the current one, copying only its label text
							// and setting currency format with the user's culture.
							Axis yAxis = new Axis();
							yAxis.Label.Text = this.chart.YAxis.Label.Text;
							yAxis.FormatString = "C";
							yAxis.CultureName = this.myCulture.IetfLanguageTag;
							this.chart.YAxis = yAxis;
							this.chart.SeriesCollection.Add(Calculation.ComboLastValue);
							this.Invalidate(true);
						}));
					}
				}
				catch (Exception ex)
				{
					ex.Log();
				}
			});
		}

		private void AddCummulativeProfitLoss(Series series, IEnumerable<Position> positions)
		{
			List<DatedValue> list2 = new List<DatedValue>();
			List<PositionSnapshot.ProfitInfo> list = GetProfitInfos(positions);
			// With AddTransactionCosts set, records are dated by entry date; otherwise by exit
			// date. ProfitLoss decides whether CommissionInBase is added to ProfitInBase.
			if (AddTransactionCosts)
			{
				if (ProfitLoss)
				{
					list2.AddRange(from p in list
					select new DatedValue(p.EntryDate, p.ProfitInBase + p.CommissionInBase));
				}
				else
				{
					list2.AddRange(from p in list
					select new DatedValue(p.EntryDate, p.ProfitInBase));
				}
			}
			else if (ProfitLoss)
			{
				list2.AddRange(from p in list
				select new DatedValue(p.ExitDate, p.ProfitInBase + p.CommissionInBase));
			}
			else
			{
				list2.AddRange(from p in list
				select new DatedValue(p.ExitDate, p.ProfitInBase));
			}
			// Sorting is needed because the bucketing walks the list once in date order.
			list2.Sort();
			// An empty list must stop here, because the bucketing reads data[0].
			if (list2.Count != 0)
			{
				IEnumerable<DatedValue> enumerable = SumByResolutionWhileKeepingPeriodRange(list2, chartResolution);
				foreach (DatedValue item2 in enumerable)
				{
					// Periods whose sum is exactly zero get no point, which leaves gaps rather
					// than zero markers.
					if (item2.Value != 0m)
					{
						Element element = new Element();
						switch (chartResolution)
						{
						case ChartResolution.Daily:
							element.XDateTime = new DateTime(item2.Date.Year, item2.Date.Month, item2.Date.Day);
							break;
						case ChartResolution.Weekly:
							element.XDateTime = new DateTime(item2.Date.Year, item2.Date.Month, item2.Date.Day);
							break;
						case ChartResolution.Monthly:
							element.XDateTime = new DateTime(item2.Date.Year, item2.Date.Month, 1, 0, 0, 0);
							break;
						case ChartResolution.Yearly:
							// Moves the Dec 31 bucket date back to the start of its year: day 365
							// of a normal year becomes day 1, and in a leap year day 366 becomes
							// day 2.
							element.XDateTime = item2.Date.AddDays(-364.0);
							break;
						default:
							element.XDateTime = new DateTime(item2.Date.Year, item2.Date.Month, item2.Date.Day);
							break;
						}
						element.YValue = double.Parse(item2.Value.ToString());
						// Negative points take LossColor and all others ProfitColor; the settings
						// are fetched for each element.
						element.Color = ((element.YValue < 0.0) ? ((LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).LossColor : ((LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ProfitColor);
						series.Elements.Add(element);
					}
				}
			}
		}

		private List<PositionSnapshot.ProfitInfo> GetProfitInfos(IEnumerable<Position> positions)
		{
			List<PositionSnapshot.ProfitInfo> list = new List<PositionSnapshot.ProfitInfo>();
			// The working contexts and the account map are built once and shared by every
			// position's snapshot call.
			PriceHistoryWorkingContext priceHistoryWorkingContext = new PriceHistoryWorkingContext(true);
			ExchangeRateWorkingContext exchangeRateWorkingContext = ServiceContext.Instance.GetInstance<ExchangeRateWorkingContext>();
			TradePTradeWorkingContext tradePTradeWorkingContext = ServiceContext.Instance.GetInstance<TradePTradeWorkingContext>();
			Dictionary<long, Account> dictionary = Account.GetAll().ToDictionary((Account a) => a.ID);
			// With no current ServiceContext, an empty list is returned.
			if (ServiceContext.Current != null)
			{
				foreach (Position position in positions)
				{
					// Closed positions are valued at their end date and open ones at the current
					// time, so each yields one snapshot date.
					DateTime[] dates = new global::System.DateTime[1]
					{
						position.IsClosed ? position.EndDate.Value : DateTime.Now
					};
					// The indexer throws if AccountID is not among the loaded accounts.
					IEnumerable<PositionSnapshot> snapshots = PositionSnapshot.GetSnapshots(dictionary[position.AccountID], position, dates, position.Instrument.Multiplier, position.Instrument.ISOCurrencySymbol, position.Instrument.Type, priceHistoryWorkingContext, exchangeRateWorkingContext, tradePTradeWorkingContext);
					foreach (PositionSnapshot item in snapshots)
					{
						list.AddRange(item.FifoProfitInfoList);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Requires data to be non-empty and sorted. Each value is added to the first bucket date
		/// that is on or after it, so every value lands in exactly one bucket. Daily example: with
		/// the first value on Monday at 10:00 and the last on Wednesday at 09:00, the buckets are
		/// Monday 17:00 and Tuesday 17:00, then the trailing date Wednesday 10:00, which takes the
		/// remaining values.
		/// </summary>
		public IEnumerable<DatedValue> SumByResolutionWhileKeepingPeriodRange(List<DatedValue> data, ChartResolution resolution)
		{
			using (IEnumerator<DatedValue> dataEnumerator = data.GetEnumerator())
			{
				bool next = dataEnumerator.MoveNext();
				DatedValue current = dataEnumerator.Current;
				foreach (DateTime date in EnumerateDatesByResolution(data[0].Date, data[data.Count - 1].Date, resolution))
				{
					decimal sum = 0m;
					while (next && current.Date <= date)
					{
						sum += current.Value;
						next = dataEnumerator.MoveNext();
						current = dataEnumerator.Current;
					}
					yield return new DatedValue(date, sum);
				}
			}
		}

		private IEnumerable<DateTime> EnumerateDatesByResolution(DateTime min, DateTime max, ChartResolution resolution)
		{
			DateTime date = min;
			// Weekend days yield no daily bucket, so Saturday and Sunday values fold into the next
			// bucket date.
			while (date < max)
			{
				switch (resolution)
				{
				case ChartResolution.Daily:
					if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
					{
						yield return new DateTime(date.Year, date.Month, date.Day, 17, 0, 0);
					}
					date = date.AddDays(1.0);
					break;
				case ChartResolution.Weekly:
					yield return GetLastTradingDayForWeek(date);
					date = date.AddDays(7.0);
					break;
				case ChartResolution.Monthly:
					yield return GetLastTradingDayForMonth(date);
					date = date.AddMonths(1);
					break;
				case ChartResolution.Yearly:
					yield return new DateTime(date.Year, 12, 31, 17, 0, 0);
					date = date.AddYears(1);
					break;
				}
			}
			// After the loop, the date is at or past max, so this final bucket catches every value
			// the period dates missed; it keeps the time of day of min.
			yield return date;
		}

		/// <summary>
		/// Walks forward from d, counting d itself, to the first Friday and returns it at 17:00.
		/// </summary>
		private DateTime GetLastTradingDayForWeek(DateTime d)
		{
			DateTime result = new DateTime(d.Year, d.Month, d.Day, 17, 0, 0);
			while (result.DayOfWeek != DayOfWeek.Friday)
			{
				result = result.AddDays(1.0);
			}
			return result;
		}

		/// <summary>
		/// Walks forward day by day until the next day falls in another month, returning the
		/// month's last day at 17:00.
		/// </summary>
		private DateTime GetLastTradingDayForMonth(DateTime d)
		{
			int month = d.Month;
			DateTime dateTime = new DateTime(d.Year, d.Month, d.Day, 17, 0, 0);
			while (true)
			{
				if (dateTime.AddDays(1.0).Month != month)
				{
					return dateTime;
				}
				dateTime = dateTime.AddDays(1.0);
			}
		}
	}
}
