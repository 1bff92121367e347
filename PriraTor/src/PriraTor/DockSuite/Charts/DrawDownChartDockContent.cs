/*
 * Plots each account's drawdown as a fraction of its running equity peak, with one area-line
 * series per account. A refresh queues LoadChartData on the thread pool. That method prepares the
 * chart through UIHelper.Invoke and loads and filters equities and cash transactions. For each
 * account it builds points either from daily equity plus that day's cash flow or from closed
 * positions, then turns the points into drawdown values. It hands the finished series to the chart
 * through UIHelper.Invoke, along with the recovered drawdowns it collected for drawdownPeriods. The
 * closed-positions toggle is saved with the window settings and reloads the chart when changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using dotnetCHARTING.WinForms;
using DevExpress.XtraBars;
using PriraTor;
using PriraTor.ObjectModel;

namespace PriraTor.DockSuite.Charts
{
    internal sealed partial class DrawDownChartDockContent : ChartBaseDockContent
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.BarButtonItem barButtonItemClosePositions;
        private DevExpress.XtraBars.BarCheckItem barCheckItemBasedOnClosedPositions;
        /// <summary>
        /// Filled by LoadChartData each time drawdown returns to zero; each entry spans from the
        /// first point or the previous recovery to that recovery.
        /// </summary>
        private List<DrawdownPeriod> drawdownPeriods = new List<DrawdownPeriod>();

        public DrawDownChartDockContent()
        {
            InitializeComponent();

            this.refreshChart = false;
			this.drillDown.Clear();
			this.fitAll = true;
			
			this.InitializeChartRelatedProperties();
			this.InitializeRelatedProperties();
        }

        protected override void RefreshChart()
        {
            // Loading runs on a pool thread, and LoadChartData routes every chart change through
            // UIHelper.Invoke.
            ThreadPool.QueueUserWorkItem(this.LoadChartData);
        }

        
        internal override void SaveSettings(IDictionary<string, string> settings)
        {
            base.SaveSettings(settings);

            // Stored as bool.ToString text so LoadSettings can read it back with bool.Parse.
            settings["BasedOnClosedPositions"] = this.barCheckItemBasedOnClosedPositions.Checked.ToString();
        }

        internal override void LoadSettings(IDictionary<string, string> settings)
        {
            base.LoadSettings(settings);

            // false is passed as the fallback argument; text other than true or false
            // (case-insensitive) makes bool.Parse throw.
            PriraTorBaseDockContent.ReadSetting(settings, "BasedOnClosedPositions", (x) => { this.barCheckItemBasedOnClosedPositions.Checked = bool.Parse(x); }, false);
        }

        /// <summary>
        /// Builds one point per equity record: the equity plus a deposit (positive) or a withdrawal
        /// (negative) dated the same calendar day. Dates are matched by year, month and day, so
        /// times of day are ignored. Example: equity 10,000 on a day with a 500 withdrawal gives
        /// 9,500. Every cash transaction is scanned for every equity record.
        /// </summary>
        private List<DataPoint> GetEquityValues(IEnumerable<Equity> equities, IEnumerable<CashTransaction> cashTransactions)
        {
            List<DataPoint> result = new List<DataPoint>();
            decimal todayCashFlow = new decimal(0);

            foreach (Equity equity in equities)
            {
                foreach (CashTransaction cashTransaction in cashTransactions)
                {
                    if ((cashTransaction.Date.Year == equity.Date.Year)
                        && (cashTransaction.Date.Month == equity.Date.Month)
                        && (cashTransaction.Date.Day == equity.Date.Day))
                    {
                        if (cashTransaction.Type == CashTransaction.CashTransactionType.WithdrawCash)
                            todayCashFlow += (-1 * Math.Abs(cashTransaction.ValueInBase));
                        if (cashTransaction.Type == CashTransaction.CashTransactionType.AddCash)
                            todayCashFlow += Math.Abs(cashTransaction.ValueInBase);
                    }
                }

                result.Add(new DataPoint(equity.Date, equity.Value + todayCashFlow));
                // Reset so one day's cash flow does not carry into the next equity point.
                todayCashFlow = new decimal(0);
            }

            return result;
        }

        void OnHelpRequested(object sender, HelpEventArgs e)
        {
            UIHelper.ShowHelp(this, "Drawdown");
        }

        /// <summary>
        /// Has the Comparison delegate shape for List.Sort and orders profit entries by entry date,
        /// earliest first.
        /// </summary>
        private static int CompareByEntryDate(PositionSnapshot.ProfitInfo x, PositionSnapshot.ProfitInfo y)
        {
            return x.EntryDate.CompareTo(y.EntryDate);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up chart styling and the popup menu that holds the closed-positions check item.
        /// Toggling that item calls RefreshChart, so the chart reloads on the new basis.
        /// </summary>
        private void InitializeComponent()
        {
            dotnetCHARTING.WinForms.BoxHeaderOptions legendBoxHeader = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            dotnetCHARTING.WinForms.BoxHeaderOptions titleBoxHeader = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrawDownChartDockContent));
            this.barButtonItemClosePositions = new DevExpress.XtraBars.BarButtonItem();
            this.barCheckItemBasedOnClosedPositions = new DevExpress.XtraBars.BarCheckItem();
            ((System.ComponentModel.ISupportInitialize)(this.DNChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // DNChart
            // 
            this.DNChart.Background.Color = System.Drawing.Color.White;
            this.DNChart.ChartArea.Background.Color = System.Drawing.Color.FromArgb(232, 235, 238);
            this.DNChart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Square;
            this.DNChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(93, 28, 59);
            this.DNChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this.DNChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.DNChart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this.DNChart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this.DNChart.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            this.DNChart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Round;
            this.DNChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            legendBoxHeader.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            legendBoxHeader.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.PopOut1;
            legendBoxHeader.Label.Alignment = System.Drawing.StringAlignment.Center;
            legendBoxHeader.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            legendBoxHeader.Line.Color = System.Drawing.Color.Gray;
            legendBoxHeader.Shadow.Color = System.Drawing.Color.Transparent;
            this.DNChart.ChartArea.LegendBox.Header = legendBoxHeader;
            this.DNChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this.DNChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this.DNChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this.DNChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this.DNChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this.DNChart.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this.DNChart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this.DNChart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this.DNChart.ChartArea.LegendBox.Padding = 4;
            this.DNChart.ChartArea.LegendBox.Position = (object)dotnetCHARTING.WinForms.LegendBoxPosition.BottomMiddle;
            this.DNChart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this.DNChart.ChartArea.LegendBox.Visible = true;
            this.DNChart.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this.DNChart.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(180, 100, 100, 100);
            this.DNChart.ChartArea.Shadow.Depth = 1;
            this.DNChart.ChartArea.Shadow.ExpandBy = 2F;
            this.DNChart.ChartArea.StartDateOfYear = new System.DateTime(((long)(0)));
            this.DNChart.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            titleBoxHeader.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            titleBoxHeader.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.PopOut1;
            titleBoxHeader.Label.Alignment = System.Drawing.StringAlignment.Center;
            titleBoxHeader.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            titleBoxHeader.Line.Color = System.Drawing.Color.Gray;
            titleBoxHeader.Shadow.Color = System.Drawing.Color.Transparent;
            this.DNChart.ChartArea.TitleBox.Header = titleBoxHeader;
            this.DNChart.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this.DNChart.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(97, 45, 38);
            this.DNChart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.DNChart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this.DNChart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this.DNChart.ChartArea.TitleBox.Position = (object)dotnetCHARTING.WinForms.TitleBoxPosition.FullWithin;
            this.DNChart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this.DNChart.ChartArea.TitleBox.Visible = true;
            this.DNChart.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(230, 230, 230);
            this.DNChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this.DNChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.DNChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Undefined;
            this.DNChart.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Auto;
            this.DNChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.DNChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.DNChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Auto;
            this.DNChart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.DNChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this.DNChart.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(198, 198, 198);
            this.DNChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this.DNChart.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Auto;
            this.DNChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.DNChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.DNChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Auto;
            this.DNChart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.DNChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this.DNChart.DefaultElement.DefaultSubValue.Visible = true;
            this.DNChart.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.DNChart.DefaultShadow.ExpandBy = 2F;
            this.DNChart.NoDataLabel.Text = "No Data";
            resources.ApplyResources(this.DNChart, "DNChart");
            this.DNChart.ToolTipTemplate = "";
            // 
            // popupMenu
            // 
            this.popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemBasedOnClosedPositions, true)});
            // 
            // barButtonItemClosePositions
            // 
            resources.ApplyResources(this.barButtonItemClosePositions, "barButtonItemClosePositions");
            this.barButtonItemClosePositions.Id = 32;
            this.barButtonItemClosePositions.Name = "barButtonItemClosePositions";
            // 
            // barCheckItemBasedOnClosedPositions
            // 
            resources.ApplyResources(this.barCheckItemBasedOnClosedPositions, "barCheckItemBasedOnClosedPositions");
            this.barCheckItemBasedOnClosedPositions.Id = 32;
            this.barCheckItemBasedOnClosedPositions.Name = "barCheckItemBasedOnClosedPositions";
            this.barCheckItemBasedOnClosedPositions.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler((object _, ItemClickEventArgs __) => this.RefreshChart());
            // 
            // DrawDownChartDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "DrawDownChartDockContent";
            this.HelpRequested += this.OnHelpRequested;
            ((System.ComponentModel.ISupportInitialize)(this.DNChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);

        }

        private void RefreshBaseChart()
        {
            // Calls the base implementation, not this class's override, which would queue another
            // background load.
            base.RefreshChart();
        }

        private void LoadChartData(object state)
        {
            try
            {
                // Chart settings are reset before any data is read.
                UIHelper.Invoke(new Action(this.PrepareChart));

                Equity[] allEquities = this.FilterEquities(Equity.GetAll()).ToArray();

                // With nothing left after filtering, the no-data label is shown and no series are
                // built.
                if (allEquities.Length == 0)
                {
                    UIHelper.Invoke(new Action(this.ShowNoData));
                    return;
                }

                CashTransaction[] allCashTransactions = this.FilterCashTransactions(CashTransaction.GetAll()).ToArray();

                long[] accountIds = allEquities.Select(equity => equity.AccountID).Distinct().ToArray();

                if (accountIds.Length < 1)
                    return;

                // Every equity's AccountID must be present here, or the lookup that names the
                // series throws KeyNotFoundException.
                Dictionary<long, Account> accounts = Account.GetAll().ToDictionary(account => account.ID);

                SeriesCollection seriesCollection = new dotnetCHARTING.WinForms.SeriesCollection();
                List<DrawdownPeriod> periods = new List<DrawdownPeriod>();
                foreach (long accountId in accountIds)
                {
                    Equity[] equities = allEquities
                                                                    .Where(line => line.AccountID == accountId)
                                                                    .ToArray();
                    CashTransaction[] cashTransactions = allCashTransactions
                                                                    .Where(pe => pe.AccountID == accountId)
                                                                    .ToArray();
                    Series seriesOne = new Series(Texts.SeriesName() + @" - " + accounts[accountId].Name);
                    seriesOne.Type = SeriesType.AreaLine;

                    List<DataPoint> equityValues = new List<DataPoint>();

                    // The closed-position basis starts from the account's first filtered equity
                    // record and the chart's date range. The default basis uses daily equity
                    // adjusted by that day's cash flow.
                    if (this.barCheckItemBasedOnClosedPositions.Checked)
                        equityValues = new List<DataPoint>(GetClosedPositionEquityPoints(accounts[accountId], equities[0], this.FilterPositions(Position.GetByAccountID(accountId)).ToArray(), GetStartDate(), GetEndDate()));
                    else
                        equityValues = this.GetEquityValues(equities, cashTransactions);

                    // maxAcLnEqt is the running peak; it starts at MinValue so the first point
                    // becomes the peak. topDd is the deepest drawdown since the last recovery.
                    decimal maxAcLnEqt = decimal.MinValue;
                    decimal acLnEqt = new decimal(0);
                    decimal drawDown = new decimal(0);

                    DateTime oldAcLnDt = DateTime.MinValue;

                    decimal oldDd = new decimal(0);
                    decimal topDd = decimal.MinValue;

                    foreach (DataPoint equityValue in equityValues)
                    {
                        if (oldAcLnDt == DateTime.MinValue)
                            oldAcLnDt = equityValue.GetDate();

                        if (equityValue.GetValue() > maxAcLnEqt)
                            maxAcLnEqt = equityValue.GetValue();

                        // Drawdown is the drop below the peak as a fraction of the peak: a peak of
                        // 1,000 and a value of 900 give 0.1. A zero peak yields zero instead of
                        // dividing by zero.
                        acLnEqt = maxAcLnEqt - equityValue.GetValue();
                        if (maxAcLnEqt == new decimal(0))
                            drawDown = new decimal(0);
                        else
                            drawDown = acLnEqt / maxAcLnEqt;

                        // A period closes when drawdown returns to zero after a nonzero point.
                        // Trace: 1,000, 900, 950, 1,000 give 0, 0.1, 0.05, 0. At the fourth point
                        // a period from the first date to the fourth date with depth 0.1 is
                        // recorded, and the next period starts there.
                        if (drawDown == new decimal(0) && oldDd != new decimal(0))
                        {
                            DrawdownPeriod period = new DrawdownPeriod();
                            period.SetStartDate(oldAcLnDt);
                            period.SetEndDate(equityValue.GetDate());
                            period.SetDepth(topDd);
                            periods.Add(period);
                            oldAcLnDt = equityValue.GetDate();
                            topDd = new decimal(0);
                        }

                        oldDd = drawDown;

                        // This runs after the close check, so a new period's depth starts from the
                        // recovery point's zero.
                        if (drawDown > topDd)
                            topDd = drawDown;
                                                
                        Element element = new Element();

                        // Set up the date time and value of the element.
                        element.XDateTime = equityValue.GetDate();
                        // Plotted as a fraction; PrepareChart formats the Y axis as a percentage
                        // and inverts it, so deeper drawdowns sit lower.
                        element.YValue = (double)drawDown;

                        // Add the element to the series.
                        seriesOne.Elements.Add(element);
                    }

                    seriesCollection.Add(seriesOne);
                }

                #region Update the chart

                // Series are built off the UI thread and only attached to the chart inside this
                // invoked action.
                UIHelper.Invoke(new Action(() =>
                    {
                        this.DNChart.SeriesCollection.Clear();
                        this.DNChart.SeriesCollection.Add(seriesCollection);
                        this.drawdownPeriods = periods;

                        this.DNChart.XAxis.TimeInterval = TimeInterval.Day;
                        this.DNChart.ChartArea.XAxis.FormatString = @"d";
                        if (allEquities.Length > 0)
                            this.DNChart.XAxis.ScaleRange = new ScaleRange((object)allEquities[0].Date.AddDays(-5), (object)allEquities[allEquities.Length - 1].Date.AddDays(5));

                        this.Invalidate(true);
                    }));

                #endregion
            }
            catch (Exception ex)
            {
                // Any failure during loading or the chart update goes to ExceptionHandler instead
                // of escaping the pool thread.
                ExceptionHandler.Handle(ex);
            }
        }

        private void PrepareChart()
        {
            this.RefreshBaseChart();
            this.DNChart.LegendBox.Visible = false;
            // The %YHigh token in the title is filled in by the chart when it renders.
            this.DNChart.Title = Texts.ChartTitle() + ": %YHigh";
            this.DNChart.LegendBox.Template = "%icon %name";
            this.DNChart.XAxis.Label.Text = Texts.DateAxisLabel();
            this.DNChart.YAxis.Label.Text = Texts.DrawdownAxisLabel();
            this.DNChart.YAxis.FormatString = "P";
			// Percent labels on the Y axis follow the window's culture.
			this.DNChart.YAxis.CultureName = this.culture.IetfLanguageTag;
            this.DNChart.YAxis.InvertScale = true;
            this.DNChart.DefaultElement.SmartLabel.Hotspot.ToolTip = "%Name, %Value";
            this.DNChart.DefaultElement.Hotspot.ToolTip = "%XValue: %YValue";
        }

        private void ShowNoData()
        {
            // Takes syncRoot, shared with the base class, before replacing the label.
            lock (this.syncRoot)
            {
                this.DNChart.NoDataLabel = new dotnetCHARTING.WinForms.Label(Texts.NoDataLabel());
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// Holds one drawdown-to-recovery span; its depth is the largest fraction reached, for
        /// example 0.1 for a 10% drop.
        /// </summary>
        private sealed class DrawdownPeriod
        {
            private DateTime startDate;
            private DateTime endDate;
            private decimal depth;

            public DateTime GetStartDate()
            {
                return this.startDate;
            }

            public void SetStartDate(DateTime value)
            {
                this.startDate = value;
            }

            public DateTime GetEndDate()
            {
                return this.endDate;
            }

            public void SetEndDate(DateTime value)
            {
                this.endDate = value;
            }

            public decimal GetDepth()
            {
                return this.depth;
            }

            public void SetDepth(decimal value)
            {
                this.depth = value;
            }
        }
    }
}
