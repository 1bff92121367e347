/*
 * Sums the R-multiples of closed positions into buckets that each end at 17:00, one series per
 * trading account, and plots the sums. LoadCharts sets the axis interval and format. It then
 * queues a thread-pool worker that, holding TransactionLock, groups the filtered positions by
 * account and fills one series for each through LoadSeries. LoadSeries turns each position into a
 * TimeValue. GetDatesByTimePeriod adds these into empty buckets made by CalculateTimePeriodDates,
 * and each non-zero sum becomes a coloured point. The finished series are handed back to the UI
 * thread, which replaces the chart's series and adds a mean line.
 */
using dotnetCHARTING.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PriraTor.ObjectModel;

namespace PriraTor.DockSuite.Charts
{
    internal sealed class RMultipleCumulativeChartDockContent : ChartBaseDockContent
    {
        #region Overrides (ChartBaseDockContent)
        /// <summary>
        /// Runs after trade transactions are parsed: base handling first, then the load flag is set
        /// and both reload paths are called in this order.
        /// </summary>
        protected override void OnTradeTransactionsParsingComplete()
        {
            base.OnTradeTransactionsParsingComplete();

            LoadHasBeenCalled = true;
            LoadChart();
            LoadWithUpdatedData();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Actual function that loads the data into the R multiple cumulative chart
        /// using Thread.Pool threading
        /// </summary>
        protected override void LoadCharts()
        {
            // Base setup runs first, so the hidden legend, title and axis interval set below
            // override anything it set.
            base.LoadCharts();
            StockChart.LegendBox.Visible = false;
            StockChart.Title = @"R Multiple Cumulative";
            // Stays empty if the resolution matches no case; series names then start with the
            // separator, and the axis keeps its earlier interval.
            string report = "";
            switch (myChartResolution)
            {
                case ChartResolution.Daily:
                    report = "Daily R multiple cumulative";
                    StockChart.XAxis.TimeInterval = TimeInterval.Day;
                    StockChart.ChartArea.XAxis.FormatString = "d";
                    break;
                case ChartResolution.Weekly:
                    report = "Weekly R multiple cumulative";
                    StockChart.XAxis.TimeInterval = TimeInterval.DayOfWeek;
                    // Weekly ticks start on Friday, which matches the Friday 17:00 bucket ends
                    // made in CalculateTimePeriodDates.
                    StockChart.XAxis.TimeIntervalAdvanced.StartDayOfWeek = DayOfWeek.Friday;
                    StockChart.ChartArea.XAxis.FormatString = "d";
                    break;
                case ChartResolution.Monthly:
                    report = "Monthly R multiple cumulative";
                    StockChart.XAxis.TimeInterval = TimeInterval.Month;
                    StockChart.ChartArea.XAxis.FormatString = "Y";
                    break;
                case ChartResolution.Yearly:
                    report = "Yearly R multiple cumulative";
                    StockChart.XAxis.TimeInterval = TimeInterval.Year;
                    StockChart.ChartArea.XAxis.FormatString = "Y";
                    break;
            }

            // Data work runs off the UI thread; chart objects are changed only inside the
            // InvokeOnUIThread callback.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    // The UI callback below is issued while this lock is still held.
                    lock (TransactionLock)
                    {
                        Position[] positions = FilterPositions(Position.GetAll()).ToArray();
                        // ToDictionary throws on a duplicate account ID, and the indexer below
                        // throws if a position's account is missing; either ends in the catch and
                        // the chart is not updated.
                        Dictionary<long, Account> accountsById = Account.GetAll().ToDictionary(x => x.ID);
                        // Gives one series per distinct account, in the order the accounts first
                        // appear among the filtered positions.
                        long[] accountIds = positions.Select(x => x.AccountID).Distinct().ToArray();

                        Series array;
                        SeriesCollection peQ = new SeriesCollection();
                        for (int i = 0; i < accountIds.Length; i++)
                        {
                            long id = accountIds[i];

                            array = new Series((String.Format("{0} - {1}", report,
                                                              accountsById[id].Name)));
                            // id is declared inside the loop, so each Where lambda captures its
                            // own account. LoadSeries enumerates the query at once.
                            LoadSeries(array, positions.Where(x => x.AccountID == id));
                            peQ.Add(array);
                        }

                        UIHelper.InvokeOnUIThread((Action)delegate
                        {
                            // Clears the chart
                            StockChart.SeriesCollection.Clear();

                            // The old series were cleared just above, so each load replaces the
                            // series rather than stacking them.
                            StockChart.SeriesCollection.Add(peQ);
                            StockChart.Series.Name = StockChart.Title;
                            StockChart.Series.Type = SeriesType.AreaLine;

                            // The fresh axis copies only the old label text and takes the panel's
                            // culture for number formatting; no other setting of the old axis is
                            // carried over.
                            Axis axis = new Axis();
                            axis.Label.Text = StockChart.YAxis.Label.Text;
                            axis.CultureName = myCulture.IetfLanguageTag;
                            StockChart.YAxis = axis;
                            // add mean to chart
                            StockChart.SeriesCollection.Add(Calculation.Mean);
                            // Repaints the panel together with its child controls.
                            Invalidate(true);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the worker is only logged, and the chart keeps the series it
                    // showed before.
                    Log.Exception(ex);
                }
            });

        }

        /// <summary>
        /// loads each point onto the series for the graph
        /// </summary>
        /// <param name="series">Current Series</param>
        /// <param name="DataSeries">List of positions for the graph</param>
        void LoadSeries(Series series, IEnumerable<Position> DataSeries)
        {
            Position posInfo;
            decimal? rmult = null;

            // Both colours are read once per series; each point gets one of them by the sign of
            // its bucket sum.
            Color posIncreaseColor = ((Configuration.AppSettings.LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(Configuration.AppSettings.LookAndFeelSettings))).ProfitColor;
            Color posDecreaseColor = ((Configuration.AppSettings.LookAndFeelSettings)ServiceContext.Current.SettingsService.EnsureSettings(typeof(Configuration.AppSettings.LookAndFeelSettings))).LossColor;

            List<TimeValue> timeValue = new List<TimeValue>();
            foreach (Position currentPosition in DataSeries)
            {
                posInfo = currentPosition;
                rmult = posInfo.RMultiple;
                // A position needs both an R-multiple and an end date to be plotted.
                if (!rmult.HasValue) continue;
                if (posInfo.EndDate != null)
                    timeValue.Add(new TimeValue(posInfo.EndDate.Value, posInfo.RMultiple.Value));
            }

            // With no usable positions the series stays empty, which also keeps
            // GetDatesByTimePeriod from indexing an empty list.
            if (timeValue.Count == 0)
                return;

            // GetDatesByTimePeriod takes the first and last entries as the earliest and latest
            // dates.
            timeValue.Sort();
            List<TimeValue> dataSeriesOrdered = GetDatesByTimePeriod(timeValue, myChartResolution);
            foreach (TimeValue currentPosition in dataSeriesOrdered)
            {
                // Periods without trades get no point, and a period whose R-multiples net to
                // exactly zero is dropped as well.
                if (currentPosition.GetValue() == 0)
                    continue;

                Element piIn = new Element();

                switch(myChartResolution)
                {
                    case ChartResolution.Daily:
                        piIn.XDateTime = new DateTime(currentPosition.GetDate().Year, currentPosition.GetDate().Month,
                            currentPosition.GetDate().Day);
                        break;
                    case ChartResolution.Weekly:
                        piIn.XDateTime = new DateTime(currentPosition.GetDate().Year, currentPosition.GetDate().Month,
                            currentPosition.GetDate().Day);
                        break;
                    case ChartResolution.Monthly:
                        // Monthly points sit on the 1st, although the bucket ends on the month's
                        // last day.
                        piIn.XDateTime = new DateTime(currentPosition.GetDate().Year, currentPosition.GetDate().Month, 1, 0, 0, 0);
                        break;
                    case ChartResolution.Yearly:
                        // Yearly points sit on Jan 1, although the bucket ends Dec 31 at 17:00.
                        piIn.XDateTime = new DateTime(currentPosition.GetDate().Year, 1, 1, 0, 0, 0);
                        break;
                    default:
                        piIn.XDateTime = new DateTime(currentPosition.GetDate().Year, currentPosition.GetDate().Month,
                            currentPosition.GetDate().Day);
                        break;
                }
                // The value reaches double through its string form; ToString and Parse both use
                // the current culture.
                piIn.YValue = double.Parse(currentPosition.GetValue().ToString());
                // Zero sums were skipped above, so every point gets either the loss or the profit
                // colour.
                if (piIn.YValue < 0)
                {
                    piIn.Color = posDecreaseColor;
                }
                else
                {
                    piIn.Color = posIncreaseColor;
                }
                series.Elements.Add(piIn);
            }
        }

        /// <summary>
        /// Adds each value to the bucket whose span is after the previous bucket's end and up to
        /// its own end. Needs a non-empty list. The cost grows with values times buckets.
        /// </summary>
        private List<TimeValue> GetDatesByTimePeriod(List<TimeValue> DataSeries, ChartResolution timeInterval)
        {
            DataSeries.Sort();
            List<TimeValue> toReturn = new List<TimeValue>();
            TimeValue prevPosition = null;

            DateTime minDate = (DataSeries[0].GetDate());
            DateTime maxDate = (DataSeries[(DataSeries.Count - 1)].GetDate());

            List<TimeValue> newDataSeries = CalculateTimePeriodDates(minDate, maxDate, timeInterval);
            foreach (TimeValue currentPosition in DataSeries)
            {
                prevPosition = currentPosition;
                DateTime lastDate = DateTime.MinValue;

                // add the value to the current period
                foreach (TimeValue dateRecord in newDataSeries)
                {
                    // lastDate starts at MinValue, so the first bucket also takes everything
                    // before its end. With buckets ending Fri 17:00 and the next Fri 17:00, a
                    // trade at Sat 09:00 goes to the second bucket.
                    if (prevPosition.GetDate() > lastDate && prevPosition.GetDate() <= dateRecord.GetDate())
                    {
                        dateRecord.SetValue(dateRecord.GetValue() + prevPosition.GetValue());
                    }

                    lastDate = dateRecord.GetDate();
                }
            }
            toReturn.AddRange(newDataSeries);

            return toReturn;
        }

        /// <summary>
        /// Builds empty buckets in ascending order, each stamped with its end at 17:00. The
        /// do-while always yields at least one bucket.
        /// </summary>
        private List<TimeValue> CalculateTimePeriodDates(DateTime minDate, DateTime maxDate, ChartResolution timeInterval)
        {
            List<TimeValue> toReturn = new List<TimeValue>();

            DateTime newDate = new DateTime(minDate.Year, minDate.Month, minDate.Day, 17, 0, 0);
            // A latest date at or after 17:00 belongs to the next day's bucket. For example, Mon
            // 18:00 plus 12 hours is Tue 06:00, which is then set to Tue 17:00.
            if (maxDate.Hour >= 17) maxDate = maxDate.AddHours(12);
            maxDate = new DateTime(maxDate.Year, maxDate.Month, maxDate.Day, 17, 0, 0);
            do
            {
                switch (timeInterval)
                {
                    case ChartResolution.Daily:
                        toReturn.Add(new TimeValue(newDate, 0));
                        newDate = newDate.AddDays(1);
                        break;
                    case ChartResolution.Weekly:
                        // Moves to the next Friday strictly after the current day. A start on a
                        // Friday therefore gives the following Friday, and that first bucket also
                        // takes the start day's trades before 17:00.
                        switch (newDate.DayOfWeek)
                        {
                            case DayOfWeek.Friday:
                                newDate = newDate.AddDays(7);
                                break;
                            case DayOfWeek.Saturday:
                                newDate = newDate.AddDays(6);
                                break;
                            case DayOfWeek.Sunday:
                                newDate = newDate.AddDays(5);
                                break;
                            case DayOfWeek.Monday:
                                newDate = newDate.AddDays(4);
                                break;
                            case DayOfWeek.Tuesday:
                                newDate = newDate.AddDays(3);
                                break;
                            case DayOfWeek.Wednesday:
                                newDate = newDate.AddDays(2);
                                break;
                            case DayOfWeek.Thursday:
                                newDate = newDate.AddDays(1);
                                break;
                        }
                        // The loop stops once the added Friday is past maxDate, so the last bucket
                        // covers the latest trade.
                        toReturn.Add(new TimeValue(newDate, 0));
                        break;
                    case ChartResolution.Monthly:
                        newDate = new DateTime(newDate.Year, newDate.Month, DateTime.DaysInMonth(newDate.Year, newDate.Month), 17, 0, 0);
                        toReturn.Add(new TimeValue(newDate, 0));
                        // Adding 8 hours moves to 01:00 on the 1st of the next month, and the next
                        // pass picks that month's last day. Jan 31 17:00 becomes Feb 1 01:00. A
                        // trade on Jan 31 at 18:00 therefore counts toward February.
                        newDate = newDate.AddHours(8);
                        break;
                    case ChartResolution.Yearly:
                        newDate = new DateTime(newDate.Year, 12, 31, 17, 0, 0);
                        toReturn.Add(new TimeValue(newDate, 0));
                        // Moves to 01:00 on Jan 1, so the next pass builds the following year's
                        // Dec 31 bucket.
                        newDate = newDate.AddHours(8);
                        break;
                }
            }

            while (newDate <= maxDate);
            return toReturn;
        }
        #endregion
        #region IHelpEvents
        /// <summary>
        /// Opens this chart's help topic. InitializeComponent attaches it to the chart's
        /// HelpRequested event.
        /// </summary>
        private void frmBalancedScorecardChart_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            UIHelper.LaunchHelp(this, "R multiple cumulative");
        }
        #endregion

        #region Form Stuff

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on explicit disposal, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            var legendBox_BoxHeaderOptions_1 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            var titleBox_BoxHeaderOptions_1 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            var manager = new System.ComponentModel.ComponentResourceManager(typeof(RMultipleCumulativeChartDockContent));
            ((System.ComponentModel.ISupportInitialize)(StockChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(StockChart_MaximizedVersion)).BeginInit();
            SuspendLayout();
            // 
            // myStockChart
            // 
            StockChart.Background.Color = Color.White;
            StockChart.ChartArea.Background.Color = Color.FromArgb(((Int32)(((Byte)(232)))), ((Int32)(((Byte)(235)))), ((Int32)(((Byte)(238)))));
            StockChart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Square;
            StockChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = Color.FromArgb(((Int32)(((Byte)(93)))), ((Int32)(((Byte)(28)))), ((Int32)(((Byte)(59)))));
            StockChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            StockChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = Color.Empty;
            StockChart.ChartArea.InteriorLine.Color = Color.LightGray;
            StockChart.ChartArea.Label.Font = new Font("Tahoma", 8F);
            StockChart.ChartArea.LegendBox.Background.Color = Color.FromArgb(((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))), ((Int32)(((Byte)(219)))));
            StockChart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Round;
            StockChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = Color.Empty;
            legendBox_BoxHeaderOptions_1.Background.Color = Color.FromArgb(((Int32)(((Byte)(200)))), ((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))));
            legendBox_BoxHeaderOptions_1.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.Three;
            legendBox_BoxHeaderOptions_1.Label.Alignment = StringAlignment.Center;
            legendBox_BoxHeaderOptions_1.Label.Font = new Font("Tahoma", 7.5F, FontStyle.Bold);
            legendBox_BoxHeaderOptions_1.Line.Color = Color.Gray;
            legendBox_BoxHeaderOptions_1.Shadow.Color = Color.Transparent;
            StockChart.ChartArea.LegendBox.Header = legendBox_BoxHeaderOptions_1;
            StockChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = Color.Gray;
            StockChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            StockChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            StockChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            StockChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            StockChart.ChartArea.LegendBox.InteriorLine.Color = Color.FromArgb(((Int32)(((Byte)(70)))), ((Int32)(((Byte)(128)))), ((Int32)(((Byte)(128)))), ((Int32)(((Byte)(128)))));
            StockChart.ChartArea.LegendBox.LabelStyle.Font = new Font("Trebuchet MS", 8F);
            StockChart.ChartArea.LegendBox.Line.Color = Color.Gray;
            StockChart.ChartArea.LegendBox.Padding = 4;
            StockChart.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.TopLeft;
            StockChart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            StockChart.ChartArea.LegendBox.Visible = true;
            StockChart.ChartArea.Line.Color = Color.Gray;
            StockChart.ChartArea.Shadow.Color = Color.FromArgb(((Int32)(((Byte)(180)))), ((Int32)(((Byte)(100)))), ((Int32)(((Byte)(100)))), ((Int32)(((Byte)(100)))));
            StockChart.ChartArea.Shadow.Depth = 1;
            StockChart.ChartArea.Shadow.ExpandBy = 2F;
            StockChart.ChartArea.StartDateOfYear = new DateTime(((Int64)(0)));
            StockChart.ChartArea.TitleBox.Background.Color = Color.FromArgb(((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))), ((Int32)(((Byte)(219)))));
            titleBox_BoxHeaderOptions_1.Background.Color = Color.FromArgb(((Int32)(((Byte)(200)))), ((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))), ((Int32)(((Byte)(255)))));
            titleBox_BoxHeaderOptions_1.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.Three;
            titleBox_BoxHeaderOptions_1.Label.Alignment = StringAlignment.Center;
            titleBox_BoxHeaderOptions_1.Label.Font = new Font("Tahoma", 7.5F, FontStyle.Bold);
            titleBox_BoxHeaderOptions_1.Line.Color = Color.Gray;
            titleBox_BoxHeaderOptions_1.Shadow.Color = Color.Transparent;
            StockChart.ChartArea.TitleBox.Header = titleBox_BoxHeaderOptions_1;
            StockChart.ChartArea.TitleBox.InteriorLine.Color = Color.FromArgb(((Int32)(((Byte)(70)))), ((Int32)(((Byte)(128)))), ((Int32)(((Byte)(128)))), ((Int32)(((Byte)(128)))));
            StockChart.ChartArea.TitleBox.Label.Color = Color.FromArgb(((Int32)(((Byte)(97)))), ((Int32)(((Byte)(45)))), ((Int32)(((Byte)(38)))));
            StockChart.ChartArea.TitleBox.Label.Font = new Font("Tahoma", 8F, FontStyle.Bold);
            StockChart.ChartArea.TitleBox.Label.LineAlignment = StringAlignment.Center;
            StockChart.ChartArea.TitleBox.Line.Color = Color.Gray;
            StockChart.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.Full;
            StockChart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            StockChart.ChartArea.TitleBox.Visible = true;
            StockChart.ChartArea.XAxis.DefaultTick.GridLine.Color = Color.FromArgb(((Int32)(((Byte)(230)))), ((Int32)(((Byte)(230)))), ((Int32)(((Byte)(230)))));
            StockChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            StockChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new DateTime(((Int64)(0)));
            StockChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Auto;
            StockChart.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Auto;
            StockChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new DateTime(((Int64)(0)));
            StockChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = TimeSpan.Parse("00:00:00");
            StockChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Auto;
            StockChart.ChartArea.XAxis.ZeroTick.GridLine.Color = Color.Red;
            StockChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            StockChart.ChartArea.YAxis.DefaultTick.GridLine.Color = Color.FromArgb(((Int32)(((Byte)(198)))), ((Int32)(((Byte)(198)))), ((Int32)(((Byte)(198)))));
            StockChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            StockChart.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Auto;
            StockChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new DateTime(((Int64)(0)));
            StockChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = TimeSpan.Parse("00:00:00");
            StockChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Auto;
            StockChart.ChartArea.YAxis.ZeroTick.GridLine.Color = Color.Red;
            StockChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            StockChart.DefaultElement.DefaultSubValue.Visible = true;
            StockChart.DefaultElement.LegendEntry.DividerLine.Color = Color.Empty;
            StockChart.DefaultShadow.ExpandBy = 2F;
            StockChart.NoDataLabel.Text = "No Data";
            manager.ApplyResources(this.StockChart, "DNChart");
            StockChart.ToolTipTemplate = "";
            StockChart.HelpRequested += this.frmBalancedScorecardChart_HelpRequested;
            // 
            // RMultipleCumulativeChartDockContent
            // 
            manager.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "RMultipleCumulativeChartDockContent";
            ((System.ComponentModel.ISupportInitialize)(StockChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(StockChart_MaximizedVersion)).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
