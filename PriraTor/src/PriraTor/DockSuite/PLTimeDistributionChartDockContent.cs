/*
 * Builds a bar chart of realized profit per time bucket, with the heavy work on a thread-pool
 * thread. The chart-building override sets titles and labels, then queues work that takes FIFO
 * profit records from snapshots of closed positions. Each record becomes one dated amount
 * according to the fec() and fee() switches, and the amounts are summed into fixed buckets. The
 * filled series is attached to fcl only inside the delegate handed to es.dms, so the chart's
 * series collection is changed in one place after all sums are done.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using dotnetCHARTING.WinForms;
using PriraTor.ObjectModel;
using PriraTor.Properties;
using PriraTor.ServiceModel;

namespace PriraTor.DockSuite
{
    internal sealed class PLTimeDistributionChartDockContent : ChartBaseDockContent
    {
        #region Fields (1)

        private System.ComponentModel.IContainer components;

        #endregion

        #region Constructors (1)

        public PLTimeDistributionChartDockContent()
        {
            InitializeComponent();
            fca = true;
            fcg.Remove(ShadingEffectMode.Four);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the base setup first so fcl already has its defaults. fee() then picks between two
        /// title texts and two y-axis label texts, and the same switch decides below whether
        /// commission is added to each profit.
        /// </summary>
        protected override void __ncadb8f8b04990fd45df4193a()
        {
            base.__ncadb8f8b04990fd45df4193a();
            fcl.LegendBox.Visible = false;
            fcl.LegendBox.Template = "%icon %name";

            fcl.Title = fee()
                            ? bq.beq()
                            : bq.bfc();
            fcl.XAxis.Label.Text = bq.bdw();
            fcl.YAxis.Label.Text = fee()
                                       ? bq.bes()
                                       : bq.bfg();
			fcl.YAxis.CultureName = fce.IetfLanguageTag;
            fcl.YAxis.FormatString = "currency";
            // The series and its collection are created here, filled by the worker and attached to
            // fcl only at the end, so fcl never holds a half-filled series.
            SeriesCollection seriesCollection = new SeriesCollection();
            const string seriesName = "";
            Series series = new Series(seriesName);
            // This no-data text stays until the worker finishes. It is replaced after the series
            // is attached, and it remains if the worker throws.
            fcl.NoDataText = bq.bfi();

            ThreadPool.QueueUserWorkItem(delegate
                                             {
                                                 // All worker code sits inside this try, because an
                                                 // unhandled exception on a thread-pool thread ends
                                                 // the process. Failures go to gf.dyy and the chart
                                                 // keeps its earlier series.
                                                 try
                                                 {
                                                     IEnumerable<Position> positions = __nd8f2b6f7076ca7d45a505cd8(Position.GetAll());
                                                     // The worker thread's UI culture is set from
                                                     // Settings.Default.Language before the x-axis label
                                                     // texts below are read.
                                                     Thread.CurrentThread.CurrentUICulture = Settings.Default.Language;
                                                     // fcb picks both the bucket size and the matching
                                                     // x-axis label; any other value leaves the series
                                                     // with no elements.
                                                     string xAxisLabel = null;
                                                     switch (fcb)
                                                     {
                                                         case ChartResolution.Daily:
                                                             FillHours(series, positions);
                                                             xAxisLabel = bq.bfa();
                                                             break;
                                                         case ChartResolution.Weekly:
                                                             FillWeekdays(series, positions);
                                                             xAxisLabel = bq.bez();
                                                             break;
                                                         case ChartResolution.Monthly:
                                                             FillDaysOfMonth(series, positions);
                                                             xAxisLabel = bq.bey();
                                                             break;
                                                         case ChartResolution.Yearly:
                                                             FillMonths(series, positions);
                                                             xAxisLabel = bq.beo();
                                                             break;
                                                     }
                                                     es.dms(
                                                         delegate
                                                             {
                                                                 // The tooltip shows the bucket's x value in general
                                                                 // format and its total in currency format.
                                                                 series.DefaultElement.ToolTip =
                                                                     "<%XValue,G>: <%YValue,C>";
                                                                 // Clearing first keeps a rebuild from stacking a new
                                                                 // series on top of the old one.
                                                                 fcl.SeriesCollection.Clear();
                                                                 seriesCollection.Add(series);
                                                                 fcl.SeriesCollection.Add(seriesCollection);
                                                                 if (xAxisLabel != null)
                                                                 {
                                                                     fcl.XAxis.Label.Text = xAxisLabel;
                                                                 }
                                                                 fcl.NoDataText = bq.bei();
                                                                 Invalidate(true);
                                                             });
                                                 }
                                                 catch (Exception exc)
                                                 {
                                                     gf.dyy(exc);
                                                 }
                                             });
        }

        /// <summary>
        /// Gathers the FIFO profit records of every closed position from one snapshot taken at the
        /// position's end date. Open positions are skipped, and when ServiceContext.Current is null
        /// the list is empty, so every bucket stays at zero.
        /// </summary>
        private List<PositionSnapshot.ProfitInfo> GetProfitInfos(IEnumerable<Position> positions)
        {
            List<PositionSnapshot.ProfitInfo> profilos = new List<PositionSnapshot.ProfitInfo>();
            Trade[] trades = Trade.GetAll();
            PriceHistoryWorkingContext pwc = new PriceHistoryWorkingContext(true);
            ExchangeRateWorkingContext erwc = dr.dau();
            TradePTradeWorkingContext pwc2 = dr.dat();
            Account[] accounts = Account.GetAll();
            // ToDictionary throws on duplicate account IDs, and a position whose AccountID is
            // missing makes the lookup below throw. Either case ends the whole fill in the
            // worker's catch.
            Dictionary<long, Account> accountsDictionary = accounts.ToDictionary(e => e.ID);
            if (null != ServiceContext.Current)
            {
                foreach (Position pos in positions)
                {
                    DateTime[] snapshotDates = new DateTime[1];
                    if (pos.IsClosed)
                    {
                        snapshotDates[0] = pos.EndDate.Value;
                        IEnumerable<PositionSnapshot> marks =
                            PositionSnapshot.GetSnapshots(accountsDictionary[pos.AccountID], pos, snapshotDates,
                                                          pos.Instrument.Multiplier, pos.Instrument.ISOCurrencySymbol,
                                                          pos.Instrument.Type, pwc, erwc, pwc2);
                        foreach (PositionSnapshot ps in marks)
                        {
                            profilos.AddRange(ps.FifoProfitInfoList);
                        }
                    }
                }
            }
            return profilos;
        }

        /// <summary>
        /// Seeds all seven days with zero so the indexer never misses a key. Saturday and Sunday
        /// totals are summed but never added to the series. Example: Friday items of 100 and -30
        /// give a Friday bar of 70.
        /// </summary>
        private void FillWeekdays(Series s, IEnumerable<Position> positions)
        {
            Dictionary<int, decimal> days = new Dictionary<int, decimal>();

            var pis = GetProfitItems(positions);

            foreach (DayOfWeek day in Enum.GetValues(typeof (DayOfWeek)))
            {
                days[(int) day] = 0;
            }

            foreach (ir p in pis)
            {
                days[(int) p.fgl().DayOfWeek] = days[(int) p.fgl().DayOfWeek] + p.fgn();
            }

            foreach (DayOfWeek d in Enum.GetValues(typeof (DayOfWeek)))
            {
                switch (d)
                {
                    case DayOfWeek.Saturday:
                    case DayOfWeek.Sunday:
                        continue;
                }
                var point = new Element();
                point.Name = fcf.DateTimeFormat.GetDayName(d);
                point.YValue = (double) days[(int) d];
                feq(point, io.Bar);
                s.Elements.Add(point);
            }
        }

        /// <summary>
        /// Buckets by calendar day 1 to 31 across all months and years. Days 29 to 31 only receive
        /// items from months that have those days.
        /// </summary>
        private void FillDaysOfMonth(Series s, IEnumerable<Position> positions)
        {
            Dictionary<int, decimal> days = new Dictionary<int, decimal>();
            for (int i = 1; i <= 31; i++)
            {
                days[i] = 0;
            }

            var pis = GetProfitItems(positions);

            foreach (ir p in pis)
            {
                days[p.fgl().Day] = days[p.fgl().Day] + p.fgn();
            }

            for (int d = 1; d <= 31; d++)
            {
                var point = new Element();
                point.Name = d.ToString("G");
                point.YValue = (double) days[d];
                feq(point, io.Bar);
                s.Elements.Add(point);
            }
        }

        /// <summary>
        /// Buckets by hour 0 to 23, named by the plain hour number; an item at 14:45 adds to bar
        /// 14.
        /// </summary>
        private void FillHours(Series s, IEnumerable<Position> positions)
        {
            Dictionary<int, decimal> days = new Dictionary<int, decimal>();
            for (int i = 0; i < 24; i++)
            {
                days[i] = 0;
            }

            var pis = GetProfitItems(positions);

            foreach (ir p in pis)
            {
                days[p.fgl().Hour] = days[p.fgl().Hour] + p.fgn();
            }
            for (int d = 0; d < 24; d++)
            {
                var point = new Element();
                point.Name = d.ToString();
                point.YValue = (double) days[d];
                feq(point, io.Bar);
                s.Elements.Add(point);
            }
        }

        /// <summary>
        /// Buckets by month 1 to 12 regardless of year, so March of every year lands in one bar.
        /// Bar names come from fcf's DateTimeFormat.
        /// </summary>
        private void FillMonths(Series s, IEnumerable<Position> positions)
        {
            Dictionary<int, decimal> months = new Dictionary<int, decimal>();
            for (int i = 1; i <= 12; i++)
            {
                months[i] = 0;
            }
            var pis = GetProfitItems(positions);

            foreach (ir p in pis)
            {
                months[p.fgl().Month] = months[p.fgl().Month] + p.fgn();
            }

            for (int m = 1; m <= 12; m++)
            {
                var point = new Element();
                point.Name = fcf.DateTimeFormat.GetMonthName(m);
                point.YValue = (double) months[m];
                feq(point, io.Bar);
                s.Elements.Add(point);
            }
        }

        /// <summary>
        /// Maps each profit record to an ir item. When fec() is true the entry date is used,
        /// otherwise the exit date. When fee() is true, CommissionInBase is added to ProfitInBase,
        /// so ProfitInBase 50 with CommissionInBase -4 gives 46. The query is deferred over an
        /// already filled list, and each Fill method reads it once.
        /// </summary>
        private IEnumerable<ir> GetProfitItems(IEnumerable<Position> positions)
        {
            var profilos = GetProfitInfos(positions);
            if (fec())
            {
                return fee()
                           ? (from p in profilos
                              select new ir(p.EntryDate, p.ProfitInBase + p.CommissionInBase))
                           : (from p in profilos
                              select new ir(p.EntryDate, p.ProfitInBase));
            }
            return fee()
                       ? (from p in profilos
                          select new ir(p.ExitDate, p.ProfitInBase + p.CommissionInBase))
                       : (from p in profilos
                          select new ir(p.ExitDate, p.ProfitInBase));
        }

        #endregion

        #region Protected Methods (1)

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary>
        /// Sets fcl's fixed colors, fonts, boxes and axes between BeginInit and EndInit so the
        /// chart applies them as one batch. ApplyResources afterwards overrides any properties
        /// stored in the form's resources. F1 help passes this control and a fixed topic string to
        /// es.dmq.
        /// </summary>
        private void InitializeComponent()
        {
            BoxHeaderOptions boxHeaderOptions1 = new BoxHeaderOptions();
            BoxHeaderOptions boxHeaderOptions2 = new BoxHeaderOptions();
            ComponentResourceManager resources = new ComponentResourceManager(typeof (PLTimeDistributionChartDockContent));
            ((ISupportInitialize) fcl).BeginInit();
            SuspendLayout();
            fcl.Background.Color = Color.White;
            fcl.ChartArea.Background.Color = Color.FromArgb(232, 235, 238);
            fcl.ChartArea.CornerTopLeft = BoxCorner.Square;
            fcl.ChartArea.DefaultElement.DefaultSubValue.Line.Color = Color.FromArgb(93, 28, 59);
            fcl.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            fcl.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = Color.Empty;
            fcl.ChartArea.InteriorLine.Color = Color.LightGray;
            fcl.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            fcl.ChartArea.LegendBox.Background.Color = Color.FromArgb(255, 255, 219);
            fcl.ChartArea.LegendBox.CornerBottomRight = BoxCorner.Cut;
            fcl.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = Color.Empty;
            boxHeaderOptions1.Background.Color = Color.FromArgb(200, 255, 255, 255);
            boxHeaderOptions1.Background.ShadingEffectMode = ShadingEffectMode.Background;
            boxHeaderOptions1.Label.Alignment = StringAlignment.Center;
            boxHeaderOptions1.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, FontStyle.Bold);
            boxHeaderOptions1.Line.Color = Color.Gray;
            boxHeaderOptions1.Shadow.Color = Color.Transparent;
            fcl.ChartArea.LegendBox.Header = boxHeaderOptions1;
            fcl.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = Color.Gray;
            fcl.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            fcl.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            fcl.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            fcl.ChartArea.LegendBox.HeaderEntry.Visible = false;
            fcl.ChartArea.LegendBox.InteriorLine.Color = Color.FromArgb(70, 128, 128, 128);
            fcl.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            fcl.ChartArea.LegendBox.Line.Color = Color.Gray;
            fcl.ChartArea.LegendBox.Padding = 4;
            fcl.ChartArea.LegendBox.Position = LegendBoxPosition.Top;
            fcl.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            fcl.ChartArea.LegendBox.Visible = true;
            fcl.ChartArea.Line.Color = Color.Gray;
            fcl.ChartArea.Shadow.Color = Color.FromArgb(180, 100, 100, 100);
            fcl.ChartArea.Shadow.Depth = 1;
            fcl.ChartArea.Shadow.ExpandBy = 2F;
            fcl.ChartArea.StartDateOfYear = new DateTime(0L);
            fcl.ChartArea.TitleBox.Background.Color = Color.FromArgb(255, 255, 219);
            boxHeaderOptions2.Background.Color = Color.FromArgb(200, 255, 255, 255);
            boxHeaderOptions2.Background.ShadingEffectMode = ShadingEffectMode.Background;
            boxHeaderOptions2.Label.Alignment = StringAlignment.Center;
            boxHeaderOptions2.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, FontStyle.Bold);
            boxHeaderOptions2.Line.Color = Color.Gray;
            boxHeaderOptions2.Shadow.Color = Color.Transparent;
            fcl.ChartArea.TitleBox.Header = boxHeaderOptions2;
            fcl.ChartArea.TitleBox.InteriorLine.Color = Color.FromArgb(70, 128, 128, 128);
            fcl.ChartArea.TitleBox.Label.Color = Color.FromArgb(97, 45, 38);
            fcl.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, FontStyle.Bold);
            fcl.ChartArea.TitleBox.Label.LineAlignment = StringAlignment.Center;
            fcl.ChartArea.TitleBox.Line.Color = Color.Gray;
            fcl.ChartArea.TitleBox.Position = TitleBoxPosition.FullWithLegend;
            fcl.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            fcl.ChartArea.TitleBox.Visible = true;
            fcl.ChartArea.XAxis.DefaultTick.GridLine.Color = Color.FromArgb(230, 230, 230);
            fcl.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            fcl.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new DateTime(0L);
            fcl.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = (TimeInterval) 13;
            fcl.ChartArea.XAxis.TimeInterval = (TimeInterval) 0;
            fcl.ChartArea.XAxis.TimeIntervalAdvanced.Start = new DateTime(0L);
            fcl.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = TimeSpan.Parse("00:00:00");
            fcl.ChartArea.XAxis.TimeIntervalAdvanced.Unit = (TimeInterval) 0;
            fcl.ChartArea.XAxis.ZeroTick.GridLine.Color = Color.Red;
            fcl.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            fcl.ChartArea.YAxis.DefaultTick.GridLine.Color = Color.FromArgb(198, 198, 198);
            fcl.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            fcl.ChartArea.YAxis.TimeInterval = (TimeInterval) 0;
            fcl.ChartArea.YAxis.TimeIntervalAdvanced.Start = new DateTime(0L);
            fcl.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = TimeSpan.Parse("00:00:00");
            fcl.ChartArea.YAxis.TimeIntervalAdvanced.Unit = (TimeInterval) 0;
            fcl.ChartArea.YAxis.ZeroTick.GridLine.Color = Color.Red;
            fcl.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            fcl.DefaultElement.DefaultSubValue.Visible = true;
            fcl.DefaultElement.LegendEntry.DividerLine.Color = Color.Empty;
            fcl.DefaultShadow.ExpandBy = 2F;
            fcl.NoDataLabel.Text = "No Data";
            resources.ApplyResources(fcl, "DNChart");
            fcl.ToolTipTemplate = "";
            resources.ApplyResources(this, "$this");
            Name = "PLTimeDistributionChartDockContent";
            HelpRequested += (sender, hlpevent) => es.dmq(this, "Profit loss time distribution");
            Controls.SetChildIndex(fcl, 0);
            ((ISupportInitialize) fcl).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
