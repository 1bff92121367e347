/*
 * Draws one series per account for the chart's end date, with a bar for each open position's
 * amount in base currency, a red value-axis marker at that account's equity, and a
 * percent-of-equity label on each bar. AttachSeriesCollection sets titles and axis formats first,
 * then queues a thread-pool job that groups open positions by account and reads each account's
 * equity for the date. The resulting array goes through Global.Instance.ExecuteInvoke, where the
 * series and markers are cleared and rebuilt. The constructor sets the base flags before any data
 * is attached.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using dotnetCHARTING.WinForms;
using PriraTor.ObjectModel;
using PriraTor.View;
using MelbeLio;

namespace PriraTor.DockSuite.Charts
{
    internal sealed class PositionsToTotalEquityChartDockContent : ChartBaseDockContent
    {
        private IContainer components;

        public PositionsToTotalEquityChartDockContent()
        {
            this.InitializeComponent();
            this.ApplyDefaultStyle = false;
            this.DisposeSeriesBeforeAddNewData = true;
            this.ChartOptionMenu_Font();
            this.ChartOptionMenu_ChartAttributes_Visible();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            BoxHeaderOptions legendBoxHeader = new BoxHeaderOptions();
            BoxHeaderOptions titleBoxHeader = new BoxHeaderOptions();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PositionsToTotalEquityChartDockContent));
            ((ISupportInitialize)this.dnChart).BeginInit();
            this.SuspendLayout();
            this.dnChart.Background.Color = Color.White;
            this.dnChart.ChartArea.Background.Color = Color.FromArgb(232, 235, 238);
            this.dnChart.ChartArea.CornerTopLeft = BoxCorner.Square;
            this.dnChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = Color.FromArgb(93, 28, 59);
            this.dnChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this.dnChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = Color.Empty;
            this.dnChart.ChartArea.InteriorLine.Color = Color.LightGray;
            this.dnChart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this.dnChart.ChartArea.LegendBox.Background.Color = Color.FromArgb(255, 255, 219);
            this.dnChart.ChartArea.LegendBox.CornerBottomRight = BoxCorner.Cut;
            this.dnChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = Color.Empty;
            legendBoxHeader.Background.Color = Color.FromArgb(200, 255, 255, 255);
            legendBoxHeader.Background.ShadingEffectMode = ShadingEffectMode.ThreeD11;
            legendBoxHeader.Label.Alignment = StringAlignment.Center;
            legendBoxHeader.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, FontStyle.Bold);
            legendBoxHeader.Line.Color = Color.Gray;
            legendBoxHeader.Shadow.Color = Color.Transparent;
            this.dnChart.ChartArea.LegendBox.Header = legendBoxHeader;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = Color.Gray;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this.dnChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this.dnChart.ChartArea.LegendBox.InteriorLine.Color = Color.FromArgb(70, 128, 128, 128);
            this.dnChart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this.dnChart.ChartArea.LegendBox.Line.Color = Color.Gray;
            this.dnChart.ChartArea.LegendBox.Padding = 4;
            this.dnChart.ChartArea.LegendBox.Position = LegendBoxPosition.Top;
            this.dnChart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.LegendBox.Visible = true;
            this.dnChart.ChartArea.Line.Color = Color.Gray;
            this.dnChart.ChartArea.Shadow.Color = Color.FromArgb(180, 100, 100, 100);
            this.dnChart.ChartArea.Shadow.Depth = 1;
            this.dnChart.ChartArea.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.StartDateOfYear = new DateTime(((long)(0)));
            this.dnChart.ChartArea.TitleBox.Background.Color = Color.FromArgb(255, 255, 219);
            titleBoxHeader.Background.Color = Color.FromArgb(200, 255, 255, 255);
            titleBoxHeader.Background.ShadingEffectMode = ShadingEffectMode.ThreeD11;
            titleBoxHeader.Label.Alignment = StringAlignment.Center;
            titleBoxHeader.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, FontStyle.Bold);
            titleBoxHeader.Line.Color = Color.Gray;
            titleBoxHeader.Shadow.Color = Color.Transparent;
            this.dnChart.ChartArea.TitleBox.Header = titleBoxHeader;
            this.dnChart.ChartArea.TitleBox.InteriorLine.Color = Color.FromArgb(70, 128, 128, 128);
            this.dnChart.ChartArea.TitleBox.Label.Color = Color.FromArgb(97, 45, 38);
            this.dnChart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, FontStyle.Bold);
            this.dnChart.ChartArea.TitleBox.Label.LineAlignment = StringAlignment.Center;
            this.dnChart.ChartArea.TitleBox.Line.Color = Color.Gray;
            this.dnChart.ChartArea.TitleBox.Position = TitleBoxPosition.FullWithLegend;
            this.dnChart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.TitleBox.Visible = true;
            this.dnChart.ChartArea.XAxis.DefaultTick.GridLine.Color = Color.FromArgb(230, 230, 230);
            this.dnChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this.dnChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new DateTime(((long)(0)));
            this.dnChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = TimeInterval.Minutes;
            this.dnChart.ChartArea.XAxis.TimeInterval = TimeInterval.Seconds;
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new DateTime(((long)(0)));
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = TimeInterval.Seconds;
            this.dnChart.ChartArea.XAxis.ZeroTick.GridLine.Color = Color.Red;
            this.dnChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this.dnChart.ChartArea.YAxis.DefaultTick.GridLine.Color = Color.FromArgb(198, 198, 198);
            this.dnChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this.dnChart.ChartArea.YAxis.TimeInterval = TimeInterval.Seconds;
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new DateTime(((long)(0)));
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = TimeInterval.Seconds;
            this.dnChart.ChartArea.YAxis.ZeroTick.GridLine.Color = Color.Red;
            this.dnChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this.dnChart.DefaultElement.DefaultSubValue.Visible = true;
            this.dnChart.DefaultElement.LegendEntry.DividerLine.Color = Color.Empty;
            this.dnChart.DefaultShadow.ExpandBy = 2F;
            this.dnChart.NoDataLabel.Text = "No Data";
            resources.ApplyResources(this.dnChart, "DNChart");
            this.dnChart.ToolTipTemplate = "";
            resources.ApplyResources(this, "$this");

            this.Name = "PositionsToTotalEquityChartDockContent";
            this.HelpRequested += delegate { Global.Instance.ShowHelp(this, "Positions to total equity"); };
            this.Controls.SetChildIndex((Control)this.dnChart, 0);
            ((ISupportInitialize)this.dnChart).EndInit();
            this.ResumeLayout(false);
        }

        protected override void AttachSeriesCollection()
        {
            base.AttachSeriesCollection();

            // The bounds start at opposite extremes so the first value seen replaces both. The UI
            // delegate captures them and they are never reset between accounts, so the final range
            // spans every account.
            double maxAmount = Double.MinValue;
            double minAmount = Double.MaxValue;

            this.dnChart.Title = Resource.Positions_to_total_equity;
            this.dnChart.Type = ChartType.Combo;
            this.dnChart.LegendBox.Template = "%icon %name";
            this.dnChart.XAxis.Label.Text = Resource.Position;
            this.dnChart.YAxis.Label.Text = Resource.Amount;
            this.dnChart.YAxis.FormatString = "currency";
            this.dnChart.YAxis.CultureName = this.LanguageResource.CurrentUICulture.IetfLanguageTag;
            this.dnChart.DefaultElement.Hotspot.ToolTip = "%XValue: %YValue";

            double totalEquity = 0;
            // An end time of DateTime.MaxValue means no upper bound, so equity is read as of the
            // current moment.
            DateTime date = this.GetEndTime();
            if (this.GetEndTime() == DateTime.MaxValue)
                date = DateTime.Now;
            // Grouping and equity lookups run off the UI thread, and the chart is touched only
            // inside ExecuteInvoke. An exception while building the result is logged, and the
            // chart keeps its previous content.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                try
                {
                    var query = from position in this.GetOpenPositionList()
                                group position by position.AccountID;
                    // ToArray runs the query here on the worker thread rather than lazily on the
                    // UI thread.
                    var result = (from t in query
                                  select new AccountPositions
                                  {
                                      AccountID = t.Key,
                                      Equity = PriraTor.ObjectModel.Equity.GetByDate(date, t.Key),
                                      Positions = t.ToArray()
                                  }).ToArray();
                    Global.Instance.ExecuteInvoke(delegate
                        {
                            // Several accounts stack their series on the value axis.
                            if (result.Count() > 1)
                            {
                                this.dnChart.YAxis.Scale = Scale.Stacked;
                                // Stacked bars for the same ticker add up, so the bounds also cover
                                // each ticker's summed positive and negative amounts.
                                foreach (var tickerGroup in result.SelectMany(r => r.Positions).GroupBy(p => p.Ticker))
                                {
                                    double positiveSum = tickerGroup.Select(p => Convert.ToDouble(p.OpenAmountInBase)).Where(v => v > 0).Sum();
                                    double negativeSum = tickerGroup.Select(p => Convert.ToDouble(p.OpenAmountInBase)).Where(v => v < 0).Sum();
                                    if (positiveSum > 0 && positiveSum > maxAmount)
                                        maxAmount = positiveSum;
                                    if (negativeSum < 0 && negativeSum < minAmount)
                                        minAmount = negativeSum;
                                }
                            }

                            this.dnChart.SeriesCollection.Clear();
                            this.dnChart.YAxis.Markers.Clear();
                            foreach (var resultItem in result)
                            {
                                // A missing equity record yields zero, which suppresses both the
                                // percent labels and the marker for this account.
                                if (resultItem.Equity != null)
                                    totalEquity = (double)resultItem.Equity.Value;
                                else totalEquity = 0;

                                if (resultItem.Positions.Count() != 0)
                                {
                                    Series series = new Series(resultItem.Positions[0].AccountName);
                                    foreach (var position in resultItem.Positions)
                                    {
                                        Element element = new Element(position.Ticker);
                                        element.YValue = Convert.ToDouble(position.OpenAmountInBase);
                                        if (element.YValue < minAmount)
                                            minAmount = element.YValue;
                                        if (element.YValue > maxAmount)
                                            maxAmount = element.YValue;
                                        if (element.YValue < 0)
                                            element.Color = Color.Red;

                                        if (totalEquity != 0)
                                        {
                                            // The share is the signed position amount over equity.
                                            // For example, 2500 against 50000 gives 0.05, which P1
                                            // formats with one decimal as 5.0% in the current
                                            // culture.
                                            double i = Convert.ToDouble(position.OpenAmountInBase) / totalEquity;
                                            element.SmartLabel.Text = i.ToString("P1");
                                        }

                                        series.Elements.Add(element);
                                    }
                                    this.dnChart.SeriesCollection.Add(series);
                                    if (totalEquity != 0)
                                    {
                                        this.dnChart.DefaultElement.ShowValue = true;
                                        AxisMarker marker = new AxisMarker();
                                        marker.Label.Text = resultItem.Positions[0].AccountName;
                                        marker.Line.Color = Color.Red;
                                        marker.Value = totalEquity;
                                        // The marker value widens the bounds so the equity line
                                        // stays inside the visible range.
                                        if (totalEquity > maxAmount)
                                            maxAmount = totalEquity;
                                        if (totalEquity < minAmount)
                                            minAmount = totalEquity;
                                        this.dnChart.YAxis.Markers.Add(marker);
                                    }
                                    // The lower bound is clamped to zero, so an all-positive chart
                                    // starts its axis at zero.
                                    if (minAmount > 0)
                                        minAmount = 0;
                                }

                                // Both ends are padded by a factor of 1.1, so min -2000 and max
                                // 50000 give a range of -2200 to 55000. The range is set once per
                                // account, and the last pass decides the final range.
                                this.dnChart.YAxis.ScaleRange = new ScaleRange(minAmount * 1.1, maxAmount * 1.1);
                                this.Invalidate(true);
                            }
                        });
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Holds one account's grouped positions and its equity record for the date. The record is
        /// null when no equity was found.
        /// </summary>
        public sealed class AccountPositions
        {
            public long AccountID { get; set; }

            public Equity Equity { get; set; }

            public OpenPositionView[] Positions { get; set; }
        }
    }
}
