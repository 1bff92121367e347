/*
 * Builds a column chart of closed trades bucketed by holding time, split into winners, losers and
 * break-even trades. The constructor wires the pop-up menu, and each menu toggle flips a flag and
 * calls UpdateChartSettings. That method builds three series on the UI thread, fills them on a
 * thread-pool thread from the filtered positions, then swaps them into the chart on the UI thread
 * under uiLock. The two flags, showP_L and stackedSeries, decide both the bucket values and the
 * axis format, and they are saved to and restored from the layout state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PriraTor.Configuration.AppSettings;
using PriraTor.ObjectModel;
using PriraTor.Properties;
using dotnetCHARTING.WinForms;

namespace PriraTor.DockSuite.Charts
{
	internal sealed partial class TradeLengthDistributionChartDockContent : ChartBaseDockContent
	{
		public TradeLengthDistributionChartDockContent()
		{
			InitializeComponent();

			SaveZoomAndScrollSettings = false;
			showP_L_Set(false);
			stackedSeries_Set(false);
			CreateSeries();
			InitialiseChartSettings();

			// Re-syncs the check marks with the flags each time the menu opens, since restoring a
			// layout changes the flags without touching the menu items.
			popUpMenu.BeforePopup += OnPopupMenuBeforePopup;
		}

		#region Overrides
		protected override void UpdateChartSettings()
		{
			base.UpdateChartSettings();

			try
			{
				SeriesCollection seriesCollection = new SeriesCollection();
				Series profitSeries = new Series(RR.Winners);
				Series lossSeries = new Series(RR.Losers);
				Series breakEvenSeries = new Series(RR.BreakEven);

				cachingChartControl.YAxis.CultureName = ChartCulture.IetfLanguageTag;
				profitSeries.Type = SeriesType.Column;
				// All three series later share this one axis, so the stacked scale, label and
				// currency format set here apply to every column.
				profitSeries.YAxis = new Axis();
				if (stackedSeries_Get())
				{
					profitSeries.YAxis.Scale = Scale.Stacked;
				}

				if (showP_L_Get())
				{
					profitSeries.YAxis.Label.Text = RR.ProfitLoss;
					profitSeries.YAxis.FormatString = "currency";
					profitSeries.YAxis.CultureName = ChartCulture.IetfLanguageTag;
					profitSeries.DefaultElement.ToolTip = RR.Winners + ", %XValue: %YValue";
					lossSeries.DefaultElement.ToolTip = RR.Losers + ", %XValue: %YValue";
					breakEvenSeries.DefaultElement.ToolTip = RR.BreakEven + ", %XValue: %YValue";
				}
				else
				{
					profitSeries.YAxis.Label.Text = RR.NumberOfTrades;
					profitSeries.DefaultElement.ToolTip = RR.NumberOfTrades + ", %XValue: %YValue";
				}

				lossSeries.Type = SeriesType.Column;
				breakEvenSeries.Type = SeriesType.Column;
				// A fresh zeroed table is made on every update, so totals from an earlier run or
				// the other display mode never carry over.
				Dictionary<BarElements, BarStats> barStats = GenerateBarData();
				cachingChartControl.Title = RR.TradeLengthDistribution;
				cachingChartControl.XAxis.Label.Text = RR.TradeLength;
				cachingChartControl.XAxis.TimeInterval = TimeInterval.Minutes;
				cachingChartControl.LegendBox.Template = "%icon %name";
				string barName = "";
				// Shows the loading text while the worker runs; it is set back to the normal
				// no-data text once the result is posted.
				cachingChartControl.NoDataText = RR.Loading;
				cachingChartControl.SeriesCollection.Clear();

				ThreadPool.QueueUserWorkItem(context => {
					try
					{
						// Pool threads do not inherit the app language, so the RR bucket names
						// built on this thread would otherwise use the wrong culture.
						Thread.CurrentThread.CurrentUICulture = Settings.Default.Language;

						Position[] positions = FilterDataset(Position.GetAll()).ToArray();

						UIHelper.InvokeOnUIThread(() => cachingChartControl.SeriesCollection.Clear());
						// With no positions the empty collection is still posted, so the chart
						// clears and shows its no-data text.
						if (positions.Length > 0)
						{
							GenerateChartData(positions, barStats);

							// Every bucket gets one element in each series under the same name, so
							// the winner, loser and break-even columns line up per bucket even
							// when all are zero.
							foreach (BarElements element in barStats.Keys)
							{
								switch (element)
								{
									case BarElements.OneMin:
										barName = RR.LessThanOneMinute;
										break;
									case BarElements.TwoMin:
										barName = RR.OneToTwoMinutes;
										break;
									case BarElements.FiveMin:
										barName = RR.TwoToFiveMinutes;
										break;
									case BarElements.Fifteen:
										barName = RR.FiveToFifteenMinutes;
										break;
									case BarElements.OneHour:
										barName = RR.FifteenMinutesToOneHour;
										break;
									case BarElements.FourHour:
										barName = RR.OneToFourHours;
										break;
									case BarElements.Oneday:
										barName = RR.FourHoursToOneDay;
										break;
									case BarElements.OneWeek:
										barName = RR.OneDayToOneWeek;
										break;
									case BarElements.OneMonth:
										barName = RR.OneWeekToOneMonth;
										break;
									case BarElements.ThreeMonth:
										barName = RR.OneToThreeMonths;
										break;
									case BarElements.HalfYear:
										barName = RR.ThreeToSixMonths;
										break;
									case BarElements.Year:
										barName = RR.SixMonthsToOneYear;
										break;
									default:
										barName = RR.MoreThanOneYear;
										break;
								}

								Element el11 = new Element() { Name = barName, YValue = (double)barStats[element].Profit };
								profitSeries.Elements.Add(el11);
								Element el12 = new Element() { Name = barName, YValue = (double)barStats[element].BE };
								breakEvenSeries.Elements.Add(el12);
								Element el1 = new Element() { Name = barName, YValue = (double)barStats[element].Loss };
								lossSeries.Elements.Add(el1);
							}

							lossSeries.YAxis = profitSeries.YAxis;
							breakEvenSeries.YAxis = profitSeries.YAxis;

							seriesCollection.Add(profitSeries);
							seriesCollection.Add(lossSeries);
							seriesCollection.Add(breakEvenSeries);

							// Indexes 0, 1 and 2 follow the order the series were added: profit,
							// loss, break-even.
							seriesCollection[0].DefaultElement.Color = ((LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ProfitColor;
							seriesCollection[1].DefaultElement.Color = ((LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).LossColor;
							seriesCollection[2].DefaultElement.Color = Color.Beige;
						}

						// The chart may only be changed on the UI thread; the lock keeps this swap
						// from overlapping another update's swap.
						UIHelper.InvokeOnUIThread(() => {
							lock (uiLock)
							{
								cachingChartControl.SeriesCollection.Clear();
								cachingChartControl.SeriesCollection.Add(seriesCollection);
								cachingChartControl.NoDataText = RR._NoDataText;
								Invalidate(true);
							}
						});
					}
					catch (Exception exc)
					{
						ErrorHandler.Handle(exc);
					}
				});
			}
			catch (Exception exc)
			{
				ErrorHandler.Handle(exc);
			}
		}

		internal override void SaveChartSettingsInternal(IDictionary<string, string> state)
		{
			base.SaveChartSettingsInternal(state);
			// Stored as "True" or "False", the form Boolean.Parse reads back on restore.
			state["ShowPL"] = showP_L_Get().ToString();
			state["StackedSeries"] = stackedSeries_Get().ToString();
		}

		internal override void RestoreChartSettingsInternal(IDictionary<string, string> state)
		{
			// восстанавливаем текущие настройки системы, чтоб не запороть настройки при прогрузке сохраненных
			base.RestoreChartSettingsInternal(state);
			PriraTorBaseDockContent.SafeUpdateChartSettings(state, "ShowPL", v => showP_L_Set(Boolean.Parse(v)), false);
			PriraTorBaseDockContent.SafeUpdateChartSettings(state, "StackedSeries", OnStackedSeriesChanged, false);
		}
		#endregion

		#region Chart Methods
		/// <summary>
		/// Fills barStats in place. Spans under a week are bucketed by exact duration; longer ones
		/// by calendar-month difference, for example Mar 5 to Mar 20 gives perMonth 0 (OneMonth)
		/// and Mar 5 to May 1 gives 2 (ThreeMonth).
		/// </summary>
		private void GenerateChartData(IEnumerable<Position> dataSet, Dictionary<BarElements, BarStats> barStats)
		{
			TimeSpan oneMin = new TimeSpan(0, 0, 1, 0);
			TimeSpan twoMin = new TimeSpan(0, 0, 2, 0);
			TimeSpan fiveMin = new TimeSpan(0, 0, 5, 0);
			TimeSpan fifteenMin = new TimeSpan(0, 0, 15, 0);
			TimeSpan oneHr = new TimeSpan(0, 1, 0, 0);
			TimeSpan fourHr = new TimeSpan(0, 4, 0, 0);
			TimeSpan oneDay = new TimeSpan(1, 0, 0, 0);
			TimeSpan oneWeek = new TimeSpan(7, 0, 0, 0);

			foreach (Position PS in dataSet)
			{
				// Open positions are skipped, and EndDate.Value is read only after this check.
				if (!PS.IsClosed) continue;

				TimeSpan difTime = (TimeSpan)(PS.EndDate.Value - PS.StartDate);
				int perMonth = (PS.EndDate.Value.Year * 12 + PS.EndDate.Value.Month) - (PS.StartDate.Year * 12 + PS.StartDate.Month);

				// Bounds are exclusive: a trade held exactly one minute falls into TwoMin, not
				// OneMin.
				if (difTime < oneMin)
				{
					UpIndex(barStats, BarElements.OneMin, PS);
				}
				else if (difTime < twoMin)
				{
					UpIndex(barStats, BarElements.TwoMin, PS);
				}
				else if (difTime < fiveMin)
				{
					UpIndex(barStats, BarElements.FiveMin, PS);
				}
				else if (difTime < fifteenMin)
				{
					UpIndex(barStats, BarElements.Fifteen, PS);
				}
				else if (difTime < oneHr)
				{
					UpIndex(barStats, BarElements.OneHour, PS);
				}
				else if (difTime < fourHr)
				{
					UpIndex(barStats, BarElements.FourHour, PS);
				}
				else if (difTime < oneDay)
				{
					UpIndex(barStats, BarElements.Oneday, PS);
				}
				else if (difTime < oneWeek)
				{
					UpIndex(barStats, BarElements.OneWeek, PS);
				}
				else if (perMonth < 1)
				{
					UpIndex(barStats, BarElements.OneMonth, PS);
				}
				else if (perMonth < 3)
				{
					UpIndex(barStats, BarElements.ThreeMonth, PS);
				}
				else if (perMonth < 6)
				{
					UpIndex(barStats, BarElements.HalfYear, PS);
				}
				else if (perMonth < 12)
				{
					UpIndex(barStats, BarElements.Year, PS);
				}
				else
				{
					UpIndex(barStats, BarElements.MultiYear, PS);
				}
			}
		}

		/// <summary>
		/// Sorts by the sign of NetProfit. In count mode trades of +50, -20 and 0 add one each to
		/// Profit, Loss and BE; in P/L mode they add 50 to Profit (in base currency) and 20 to
		/// Loss, and BE stays 0.
		/// </summary>
		private void UpIndex(Dictionary<BarElements, BarStats> barStats, BarElements index, Position PS)
		{
			if (PS.NetProfit > 0)
			{
				if (showP_L_Get())
				{
					barStats[index].Profit += PS.NetProfitInBase;
				}
				else
				{
					barStats[index].Profit++;
				}
			}
			else if (PS.NetProfit == 0)
			{
				if (!showP_L_Get())
				{
					barStats[index].BE++;
				}
			}
			else
			{
				if (showP_L_Get())
				{
					// Losses are stored as positive amounts so their columns rise from zero next
					// to the profit columns.
					barStats[index].Loss += Math.Abs(PS.NetProfitInBase);
				}
				else
				{
					barStats[index].Loss++;
				}
			}
		}

		/// <summary>
		/// Returns TimeSpan.MinValue for an empty list.
		/// </summary>
		private static TimeSpan GetMax(List<TimeSpan> lst)
		{
			TimeSpan maxElm = new TimeSpan();
			TimeSpan valM = TimeSpan.MinValue;
			foreach (TimeSpan lstEl in lst)
			{
				maxElm = lstEl;
				if (maxElm > valM)
				{
					valM = maxElm;
				}
			}
			return valM;
		}

		/// <summary>
		/// Returns TimeSpan.MaxValue for an empty list.
		/// </summary>
		private static TimeSpan GetMin(List<TimeSpan> lst)
		{
			TimeSpan minElm = new TimeSpan();
			TimeSpan valM = TimeSpan.MaxValue;
			foreach (TimeSpan lstEl in lst)
			{
				minElm = lstEl;
				if (minElm < valM)
				{
					valM = minElm;
				}
			}
			return valM;
		}

		/// <summary>
		/// Shows at most the two largest units, dropping the rest: 3725 seconds gives "1 h 2 min"
		/// and 90061 seconds gives "1 d 1 h". Zero gives "0 sec".
		/// </summary>
		private static string TicksToTime(long ticks)
		{
			StringBuilder time = new StringBuilder();
			TimeSpan calcTime = new TimeSpan(ticks);

			if (calcTime.Days > 0)
			{
				time.Append(calcTime.Days.ToString());
				time.Append(" d");
				if (calcTime.Hours > 0)
				{
					time.Append(' ');
					time.Append(calcTime.Hours.ToString());
					time.Append(" h");
				}
			}
			else if (calcTime.Hours > 0)
			{
				time.Append(calcTime.Hours.ToString());
				time.Append(" h");
				if (calcTime.Minutes > 0)
				{
					time.Append(' ');
					time.Append(calcTime.Minutes.ToString());
					time.Append(" min");
				}
			}
			else
			{
				if (calcTime.Minutes > 0)
				{
					time.Append(calcTime.Minutes.ToString());
					time.Append(" min");
					if (calcTime.Seconds > 0)
					{
						time.Append(' ');
						time.Append(calcTime.Seconds.ToString());
						time.Append(" sec");
					}
				}
				else
				{
					time.Append(calcTime.Seconds.ToString());
					time.Append(" sec");
				}
			}

			return time.ToString();
		}

		/// <summary>
		/// One entry per enum value lets GenerateChartData and UpIndex index barStats without a
		/// missing-key check.
		/// </summary>
		private Dictionary<BarElements, BarStats> GenerateBarData()
		{
			var ret = new Dictionary<BarElements, BarStats>();
			foreach (BarElements element in Enum.GetValues(typeof(BarElements)))
			{
				ret.Add(element, new BarStats());
			}
			return ret;
		}
		#endregion

		#region Additional
		/// <summary>
		/// Each value names the upper bound of its bucket; MultiYear catches everything past twelve
		/// calendar months and is the switch's default case.
		/// </summary>
		enum BarElements
		{
			OneMin,
			TwoMin,
			FiveMin,
			Fifteen,
			OneHour,
			FourHour,
			Oneday,
			OneWeek,
			OneMonth,
			ThreeMonth,
			HalfYear,
			Year,
			MultiYear
		};

		/// <summary>
		/// Holds either trade counts or currency totals, depending on showP_L when the table was
		/// filled.
		/// </summary>
		private sealed class BarStats
		{
			private decimal profit;
			private decimal loss;
			private decimal be;

			public decimal Profit
			{
				get { return profit; }
				set { profit = value; }
			}

			public decimal Loss
			{
				get { return loss; }
				set { loss = value; }
			}

			public decimal BE
			{
				get { return be; }
				set { be = value; }
			}
		}
		#endregion

		#region Event Handlers
		private void OnPopupMenuBeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
		{
			barCheckItemShowPL.Checked = showP_L_Get();
			barCheckItemStackedBare.Checked = stackedSeries_Get();
		}

		/// <summary>
		/// Used by restore; Boolean.Parse throws FormatException on text other than true or false,
		/// in any letter case.
		/// </summary>
		private void OnStackedSeriesChanged(string stackedVal)
		{
			stackedSeries_Set(Boolean.Parse(stackedVal));
		}
		#endregion

	}
}
