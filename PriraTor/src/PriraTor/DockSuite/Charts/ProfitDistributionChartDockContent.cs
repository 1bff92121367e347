/*
 * Draws a histogram of trade profit and loss for the positions that pass the window's filter, with
 * or without commissions. A refresh is queued to the thread pool. There, GetProfitDistribution
 * turns each position into one or more ProfitInfo values, and UpdateChart is then marshalled back
 * to the window to bucket those values into bins and draw them. The merge toggle lives in
 * showSummaryTradePositions, which the popup menu item flips and which the layout saves under the
 * "Merge" key. Serialize, Deserialize and the click handler all share that field, and every change
 * goes through UpdateContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using DevExpress.XtraBars;

using PriraTor;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

using dotnetCHARTING.WinForms;

namespace PriraTor.DockSuite.Charts
{
    internal sealed class ProfitDistributionChartDockContent : ChartBaseDockContent
    {
        #region fields

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// When true, each position becomes one profit value; when false, each FIFO profit entry
        /// becomes its own value.
        /// </summary>
        private bool showSummaryTradePositions = false;
        /// <summary>
        /// Upper limit on the number of histogram bins. UpdateChart uses the value count instead
        /// when there are fewer values, for that refresh only.
        /// </summary>
        private int barCount = 20;
        private int updateVersion;
        private BarCheckItem barCheckItemShowSummaryTradePositions = new BarCheckItem();

        #endregion

        public ProfitDistributionChartDockContent()
        {
            this.InitializeComponent();

            // Set before InitializeChart so the chart is prepared with help off.
            this.showHelpOnChart = false;
            this.InitializeChart();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize..
        /// </summary>
        private void InitializeComponent()
        {
            dotnetCHARTING.WinForms.BoxHeaderOptions boxHeaderOptions1 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            dotnetCHARTING.WinForms.BoxHeaderOptions boxHeaderOptions2 = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfitDistributionChartDockContent));
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // chartControl1
            // 
            this.chartControl1.Background.Color = System.Drawing.Color.White;
            this.chartControl1.ChartArea.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(238)))));
            this.chartControl1.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Round;
            this.chartControl1.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(28)))), ((int)(((byte)(59)))));
            this.chartControl1.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this.chartControl1.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.chartControl1.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this.chartControl1.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this.chartControl1.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
            this.chartControl1.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Cut;
            this.chartControl1.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            boxHeaderOptions1.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            boxHeaderOptions1.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.ShadingEffect3;
            boxHeaderOptions1.Label.Alignment = System.Drawing.StringAlignment.Center;
            boxHeaderOptions1.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            boxHeaderOptions1.Line.Color = System.Drawing.Color.Gray;
            boxHeaderOptions1.Shadow.Color = System.Drawing.Color.Transparent;
            this.chartControl1.ChartArea.LegendBox.Header = boxHeaderOptions1;
            this.chartControl1.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this.chartControl1.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this.chartControl1.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this.chartControl1.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this.chartControl1.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this.chartControl1.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.chartControl1.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this.chartControl1.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this.chartControl1.ChartArea.LegendBox.Padding = 4;
            this.chartControl1.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.TopLeft;
            this.chartControl1.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this.chartControl1.ChartArea.LegendBox.Visible = true;
            this.chartControl1.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this.chartControl1.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))), ((int)(((byte)(100)))));
            this.chartControl1.ChartArea.Shadow.Depth = 1;
            this.chartControl1.ChartArea.Shadow.ExpandBy = 2F;
            this.chartControl1.ChartArea.StartDateOfYear = new DateTime(1, 1, 1, 0, 0, 0, 0);
            this.chartControl1.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(219)))));
            boxHeaderOptions2.Background.Color = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            boxHeaderOptions2.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.ShadingEffect3;
            boxHeaderOptions2.Label.Alignment = System.Drawing.StringAlignment.Center;
            boxHeaderOptions2.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            boxHeaderOptions2.Line.Color = System.Drawing.Color.Gray;
            boxHeaderOptions2.Shadow.Color = System.Drawing.Color.Transparent;
            this.chartControl1.ChartArea.TitleBox.Header = boxHeaderOptions2;
            this.chartControl1.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.chartControl1.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(((int)(((byte)(97)))), ((int)(((byte)(45)))), ((int)(((byte)(38)))));
            this.chartControl1.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.chartControl1.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this.chartControl1.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this.chartControl1.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.Header;
            this.chartControl1.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this.chartControl1.ChartArea.TitleBox.Visible = true;
            this.chartControl1.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.chartControl1.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this.chartControl1.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new DateTime(1, 1, 1, 0, 0, 0, 0);
            this.chartControl1.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Years;
            this.chartControl1.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Seconds;
            this.chartControl1.ChartArea.XAxis.TimeIntervalAdvanced.Start = new DateTime(1, 1, 1, 0, 0, 0, 0);
            this.chartControl1.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.chartControl1.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Seconds;
            this.chartControl1.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.chartControl1.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this.chartControl1.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(198)))), ((int)(((byte)(198)))));
            this.chartControl1.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this.chartControl1.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Seconds;
            this.chartControl1.ChartArea.YAxis.TimeIntervalAdvanced.Start = new DateTime(1, 1, 1, 0, 0, 0, 0);
            this.chartControl1.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.chartControl1.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Seconds;
            this.chartControl1.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.chartControl1.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this.chartControl1.DefaultElement.DefaultSubValue.Visible = true;
            this.chartControl1.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.chartControl1.DefaultShadow.ExpandBy = 2F;
            this.chartControl1.NoDataLabel.Text = "No Data";
            resources.ApplyResources(this.chartControl1, "DNChart");
            this.chartControl1.ToolTipTemplate = "";
            // 
            // ProfitDistributionChartDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "ProfitDistributionChartDockContent";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProfitDistributionChartDockContent_FormClosing);
            this.Load += new EventHandler(this.ProfitDistributionChartDockContent_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler((object sender, System.Windows.Forms.HelpEventArgs e) => this.OnHelpRequested("Profit loss distribution"));
            ((System.ComponentModel.ISupportInitialize)(this.chartControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);
        }

        protected override void SendPropertyToPlugin()
        {
            base.SendPropertyToPlugin();
        }

        internal override void Serialize(IDictionary<string, string> property)
        {
            base.Serialize(property);

            // Written as "True" or "False" by bool.ToString, which bool.Parse in Deserialize reads
            // back.
            property["Merge"] = showSummaryTradePositions.ToString();
        }

        internal override void Deserialize(IDictionary<string, string> property)
        {
            base.Deserialize(property);

            TryParse(property, "Merge", q => showSummaryTradePositions = bool.Parse(q));
        }

        protected override void UpdateContent()
        {
            // Runs the overload that takes a state object on a pool thread, so collecting
            // snapshots does not block the UI.
            ThreadPool.QueueUserWorkItem(this.UpdateContent, Interlocked.Increment(ref this.updateVersion));
        }

        private void AddMenuItem()
        {
            // 
            // barButtonItemMerge
            // 
            this.barCheckItemShowSummaryTradePositions.Id = 1000;
            // The check mark copies showSummaryTradePositions at Load time, so a value restored by
            // Deserialize only shows if it was set before Load.
            this.barCheckItemShowSummaryTradePositions.Name = "barButtonItemMerge";
            this.barCheckItemShowSummaryTradePositions.Tag = "MERGE";
            this.barCheckItemShowSummaryTradePositions.Caption = Languages.Resources.MergePositionIntoTradeCaptionMenuItemTooltip;
            this.barCheckItemShowSummaryTradePositions.ItemClick += this.barButtonItemMerge_Click;
            this.barCheckItemShowSummaryTradePositions.Checked = this.showSummaryTradePositions;

            this.barManager.Items.Add(this.barCheckItemShowSummaryTradePositions);
            LinkPersistInfo linkPesist = new LinkPersistInfo(this.barCheckItemShowSummaryTradePositions);
            linkPesist.BeginGroup = true;

            this.popupMenu.ItemLinks.Add(this.barCheckItemShowSummaryTradePositions);
            // The link is added both to ItemLinks and, with BeginGroup set, to LinksPersistInfo,
            // which puts a group separator before the item.
            this.popupMenu.LinksPersistInfo.Add(linkPesist);
        }

        private void barButtonItemMerge_Click(object sender, ItemClickEventArgs e)
        {
            // Flips the saved flag, then refreshes so the histogram is rebuilt in the new mode.
            if (this.showSummaryTradePositions == false)
            {
                this.showSummaryTradePositions = true;
            }
            else
            {
                this.showSummaryTradePositions = false;
            }

            UpdateContent();
        }

        private List<ChartBaseDockContent.ProfitInfo> GetProfitDistribution(IEnumerable<Position> positions)
        {
            List<ChartBaseDockContent.ProfitInfo> list = new List<ChartBaseDockContent.ProfitInfo>();

            // These contexts are created once per refresh and shared by every snapshot call in the
            // loop.
            var workingContext = new PriceHistoryWorkingContext(true);
            var erWorkingContext = Program.GetExchageRateWorkingContext();
            var ttWorkingContext = Program.GetTradePTradeWorkingContext();
            var accountDictionary = Account.GetAll().ToDictionary(_ => _.ID);

            // With no current service context, no positions are read and an empty list comes back,
            // which leaves the chart empty.
            if (ServiceContext.Current != null)
            {
                foreach (var position in positions)
                {
                    // One snapshot date per position: its end date if it is closed, otherwise now,
                    // which values open positions as of this refresh.
                    DateTime[] snapshotDates = new DateTime[1];
                    if (position.IsClosed)
                    {
                        snapshotDates[0] = position.EndDate.Value;
                    }
                    else
                    {
                        snapshotDates[0] = DateTime.Now;
                    }

                    var positionSnapshot = PositionSnapshot.GetSnapshots(accountDictionary[position.AccountID], position, snapshotDates, position.Instrument.Multiplier, position.Instrument.ISOCurrencySymbol, position.Instrument.Type, workingContext, erWorkingContext, ttWorkingContext).ToArray();
                    // Merged mode sums every FIFO entry of the snapshot into one value dated by
                    // the position's start date. For example, entries of 30 and -10 with
                    // commissions -2 and -1 give 17 net or 20 gross.
                    if (showSummaryTradePositions)
                    {
                        decimal sum;
                        if (this.IncludeFeeInProfitLoss())
                        {
                            sum = positionSnapshot.Sum(p => p.FifoProfitInfoList.Sum(_ => _.ProfitInBase + _.CommissionInBase));
                        }
                        else
                        {
                            sum = positionSnapshot.Sum(p => p.FifoProfitInfoList.Sum(_ => _.ProfitInBase));
                        }
                        list.Add(new ChartBaseDockContent.ProfitInfo(position.StartDate, sum));
                    }
                    else
                    {
                        // Unmerged mode adds one value per FIFO entry, dated by that entry's
                        // EntryDate.
                        foreach (var subSnapshot in positionSnapshot)
                        {
                            foreach (var info in subSnapshot.FifoProfitInfoList)
                            {
                                if (this.IncludeFeeInProfitLoss())
                                {
                                    list.Add(new ChartBaseDockContent.ProfitInfo(info.EntryDate, info.ProfitInBase + info.CommissionInBase));
                                }
                                else
                                {
                                    list.Add(new ChartBaseDockContent.ProfitInfo(info.EntryDate, info.ProfitInBase));
                                }
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the smallest profit in the list. For profits 150 and 300 it returns 150; for
        /// -50 and 20 it returns -50.
        /// </summary>
        private static double GetSmallestValue(List<ChartBaseDockContent.ProfitInfo> list)
        {
            ChartBaseDockContent.ProfitInfo current = default(ChartBaseDockContent.ProfitInfo);
            double min = double.MaxValue;
            foreach (var pd in list)
            {
                if (min >= (double)pd.Profit)
                {
                    current = pd;
                    min = (double)current.Profit;
                }
            }
            return min;
        }

        /// <summary>
        /// Returns the greatest profit in the list. For profits -50 and 20 it returns 20.
        /// </summary>
        private static double GetGreatestValue(List<ChartBaseDockContent.ProfitInfo> list)
        {
            ChartBaseDockContent.ProfitInfo current = default(ChartBaseDockContent.ProfitInfo);
            double max = double.MinValue;
            foreach (var pd in list)
            {
                if (max <= (double)pd.Profit)
                {
                    current = pd;
                    max = (double)current.Profit;
                }
            }
            return max;
        }

        #region event handler

        private void ProfitDistributionChartDockContent_Load(object sender, EventArgs e)
        {
            AddMenuItem();
        }

        private void ProfitDistributionChartDockContent_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Detaches the handler attached in AddMenuItem so that closing the window stops menu
            // clicks from starting refreshes.
            this.barCheckItemShowSummaryTradePositions.ItemClick -= this.barButtonItemMerge_Click;
        }

        #endregion

        /// <summary>
        /// Calls the base refresh directly. Calling this.UpdateContent from UpdateChart would queue
        /// another background pass and start a loop.
        /// </summary>
        private void UpdateBaseContent()
        {
            base.UpdateContent();
        }

        #region async operate chart..

        private void UpdateContent(object state)
        {
            try
            {
                // Runs on a pool thread. Only the computed list crosses back to the UI thread.
                int version = (int)state;
                List<ChartBaseDockContent.ProfitInfo> pList = this.GetProfitDistribution(this.FilterPositions(Position.GetAll()));

                // The chart is touched only on the window's own thread, and only while the window
                // is still open.
                DockContentExtensions.InvokeIfDockContentIsNotDisposed(() =>
                {
                    if (version == Thread.VolatileRead(ref this.updateVersion))
                    {
                        this.UpdateChart(pList);
                    }
                });
            }
            catch (Exception exc)
            {
                // Errors from the background pass go to the program-wide handler instead of ending
                // the pool thread.
                Program.ExceptionProcess(exc);
            }
        }

        /// <summary>
        /// Runs on the UI thread. The state argument is the ProfitInfo list built by
        /// GetProfitDistribution.
        /// </summary>
        private void UpdateChart(object state)
        {
            string title;
            if (this.IncludeFeeInProfitLoss())
            {
                title = Languages.Resources.NetCaptionProfitDistributionChartTitle;
            }
            else
            {
                title = Languages.Resources.GrossCaptionProfitDistributionChartTitle;
            }

            this.UpdateBaseContent();
            this.chartControl1.Title = title;
            this.chartControl1.LegendBox.Template = "%icon %name";

            this.chartControl1.XAxis.FormatString = "currency";
            this.chartControl1.XAxis.CultureName = this.ceCulture.IetfLanguageTag;
            chartControl1.XAxis.Label.Text = this.IncludeFeeInProfitLoss() ? Languages.Resources.NetCaptionLineChartXAxisName : Languages.Resources.GrossCaptionLineChartXAxisName;

            this.chartControl1.YAxis.Label.Text = Languages.Resources.CommonCaptionLineChartYAxisName;

            this.chartControl1.DefaultElement.Hotspot.ToolTip = "%XValue: %YValue";

            //create range sizes.
            var l = new List<double>();
            var state_ = (List<ChartBaseDockContent.ProfitInfo>)state;
            // The previous series go first, so an empty list leaves the chart empty.
            this.chartControl1.SeriesCollection.Clear();
            if (state_.Count != 0)
            {
                // Sorts in place using ProfitInfo's own ordering before the bins are built.
                state_.Sort();
                var max = GetGreatestValue(state_);
                var min = GetSmallestValue(state_);
                var range = max - min;

                var barCount = this.barCount;
                if (state_.Count < barCount)
                {
                    barCount = state_.Count;
                }

                // Bin edges are whole multiples of barWidth. For profits -50, 20 and 80: max is
                // 80, min is -50, barCount drops to 3, width is 130 / 3, scopes are -2 and 2, and
                // the edges run from about -86.67 to about 86.67.
                var barWidth = range / barCount;

                var scopeIn = Math.Ceiling(max / barWidth);
                var scopeOut = Math.Floor(min / barWidth);

                //create value list.
                if (range <= 0)
                {
                    l.Add(min);
                }
                for (double i = scopeOut; range > 0 && i <= scopeIn; i++)
                {
                    l.Add(i * barWidth);
                }

                SeriesCollection sColl = new SeriesCollection();
                var s = new Series();
                // Only the profit goes into each element's YValue; the dates are not used here.
                foreach (var pi in state_)
                {
                    Element element = new Element();
                    element.YValue = (double)pi.Profit;
                    s.Elements.Add(element);
                }
                // The library groups the element values against the edge array l to produce one
                // bar per bin.
                var s1 = StatisticalEngine.FrequencyTableOL(title, s, l.ToArray());
                s1.DefaultElement.ToolTip = "%XValue: %YValue";
                sColl.Add(s1);

                foreach (Element e in sColl[0].Elements)
                {
                    // Every bar is coloured with the Gross type, whatever the net or gross
                    // setting.
                    this.SetElementColor(e, ProfitLossType.Gross);
                }
                this.chartControl1.SeriesCollection.Add(sColl);
            }

            // Repaints the window and its child controls so the new series, or none, is drawn.
            this.Invalidate(true);
        }

        #endregion
    }
}
