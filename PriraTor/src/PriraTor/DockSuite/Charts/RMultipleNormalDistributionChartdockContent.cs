/*
 * Shows closed trades' R-multiples as a bar histogram with a user-chosen bucket width, and puts
 * the width, mean and standard deviation in the chart title. A popup menu of check items sets the
 * width (range); each click stores the item's decimal Tag and calls RefreshChart. RefreshChart
 * sets labels on the UI thread, then does the counting and statistics on a thread-pool worker
 * under ChartSyncRoot and hands the finished series back to the UI thread. CountByBucket does the
 * bucketing, SaveSettings writes the width and LoadSettings reads it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars;
using dotnetCHARTING.WinForms;
using PriraTor.ObjectModel;

namespace PriraTor.DockSuite.Charts
{
    internal sealed class RMultipleNormalDistributionChartdockContent : ChartBaseDockContent
    {
        #region Designer logic

        /// <summary>
        /// Owns designer components; Dispose releases them only when disposing is true.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Submenu that groups the five width items; popupMenu1 links only this submenu, so the
        /// width items appear one level down.
        /// </summary>
        private BarSubItem barSubItem1;
        private BarCheckItem barButtonItem01;
        private BarCheckItem barButtonItem02;
        private BarCheckItem barButtonItem05;
        private BarCheckItem barButtonItem10;
        private BarCheckItem barButtonItem20;
        
        /// <summary>
        /// Calls base.Dispose last and whatever the flag is, so the base class releases its own
        /// resources after the designer container has been disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: every width item's Tag must hold a boxed decimal, because the
        /// BeforePopup handler and OnBarButtonItemClick cast it straight to decimal.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RMultipleNormalDistributionChartdockContent));
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem01 = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonItem02 = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonItem05 = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonItem10 = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonItem20 = new DevExpress.XtraBars.BarCheckItem();
            ((System.ComponentModel.ISupportInitialize)(this.dnChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            this.SuspendLayout();
            // 
            // dnChart
            // 
            this.dnChart.Background.Color = System.Drawing.Color.White;
            this.dnChart.ChartArea.Background.Color = System.Drawing.Color.FromArgb(232, 235, 238);
            this.dnChart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Rectangular;
            this.dnChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(93, 28, 59);
            this.dnChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this.dnChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.dnChart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this.dnChart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this.dnChart.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            this.dnChart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Cut;
            this.dnChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.dnChart.ChartArea.LegendBox.Header.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            this.dnChart.ChartArea.LegendBox.Header.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.Five;
            this.dnChart.ChartArea.LegendBox.Header.Label.Alignment = System.Drawing.StringAlignment.Center;
            this.dnChart.ChartArea.LegendBox.Header.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            this.dnChart.ChartArea.LegendBox.Header.Line.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.LegendBox.Header.Shadow.Color = System.Drawing.Color.Transparent;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this.dnChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this.dnChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this.dnChart.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this.dnChart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this.dnChart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.LegendBox.Padding = 4;
            this.dnChart.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.TopLeft;
            this.dnChart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.LegendBox.Visible = true;
            this.dnChart.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(180, 100, 100, 100);
            this.dnChart.ChartArea.Shadow.Depth = 1;
            this.dnChart.ChartArea.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.StartDateOfYear = new System.DateTime(((long)(0)));
            this.dnChart.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            this.dnChart.ChartArea.TitleBox.Header.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            this.dnChart.ChartArea.TitleBox.Header.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.Five;
            this.dnChart.ChartArea.TitleBox.Header.Label.Alignment = System.Drawing.StringAlignment.Center;
            this.dnChart.ChartArea.TitleBox.Header.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            this.dnChart.ChartArea.TitleBox.Header.Line.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.TitleBox.Header.Shadow.Color = System.Drawing.Color.Transparent;
            this.dnChart.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this.dnChart.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(97, 45, 38);
            this.dnChart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.dnChart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this.dnChart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this.dnChart.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.BottomRight;
            this.dnChart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this.dnChart.ChartArea.TitleBox.Visible = true;
            this.dnChart.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(230, 230, 230);
            this.dnChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this.dnChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.dnChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Default;
            this.dnChart.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Years;
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.dnChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Years;
            this.dnChart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.dnChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this.dnChart.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(198, 198, 198);
            this.dnChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this.dnChart.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Years;
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(((long)(0)));
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this.dnChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Years;
            this.dnChart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this.dnChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this.dnChart.DefaultElement.DefaultSubValue.Visible = true;
            this.dnChart.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this.dnChart.DefaultShadow.ExpandBy = 2F;
            this.dnChart.NoDataLabel.Text = "No Data";
            resources.ApplyResources(this.dnChart, "DNChart");
            this.dnChart.ToolTipTemplate = "";
            // 
            // barManager1
            // 
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barSubItem1,
            this.barButtonItem01,
            this.barButtonItem02,
            this.barButtonItem05,
            this.barButtonItem10,
            this.barButtonItem20});
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem1, true)});
            // 
            // barSubItem1
            // 
            resources.ApplyResources(this.barSubItem1, "barSubItem1");
            this.barSubItem1.Id = 30;
            this.barSubItem1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem01),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem02),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem05),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem10),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItem20)});
            this.barSubItem1.Name = "barSubItem1";
            // 
            // barButtonItem01
            // 
            resources.ApplyResources(this.barButtonItem01, "barButtonItem01");
            this.barButtonItem01.Id = 31;
            this.barButtonItem01.Name = "barButtonItem01";
            this.barButtonItem01.Tag = new decimal(new int[] {
                            1,
                            0,
                            0,
                            65536});
            this.barButtonItem01.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnBarButtonItemClick);
            // 
            // barButtonItem02
            // 
            resources.ApplyResources(this.barButtonItem02, "barButtonItem02");
            this.barButtonItem02.Id = 32;
            this.barButtonItem02.Name = "barButtonItem02";
            this.barButtonItem02.Tag = new decimal(new int[] {
                            2,
                            0,
                            0,
                            65536});
            this.barButtonItem02.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnBarButtonItemClick);
            // 
            // barButtonItem05
            // 
            resources.ApplyResources(this.barButtonItem05, "barButtonItem05");
            this.barButtonItem05.Id = 33;
            this.barButtonItem05.Name = "barButtonItem05";
            this.barButtonItem05.Tag = new decimal(new int[] {
                            5,
                            0,
                            0,
                            65536});
            this.barButtonItem05.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnBarButtonItemClick);
            // 
            // barButtonItem10
            // 
            resources.ApplyResources(this.barButtonItem10, "barButtonItem10");
            this.barButtonItem10.Id = 34;
            this.barButtonItem10.Name = "barButtonItem10";
            this.barButtonItem10.Tag = new decimal(new int[] {
                            1,
                            0,
                            0,
                            0});
            this.barButtonItem10.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnBarButtonItemClick);
            // 
            // barButtonItem20
            // 
            resources.ApplyResources(this.barButtonItem20, "barButtonItem20");
            this.barButtonItem20.Id = 35;
            this.barButtonItem20.Name = "barButtonItem20";
            this.barButtonItem20.Tag = new decimal(new int[] {
                            2,
                            0,
                            0,
                            0});
            this.barButtonItem20.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnBarButtonItemClick);
            // 
            // RMultipleNormalDistributionChartdockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "RMultipleNormalDistributionChartdockContent";
            this.HelpRequested += (sender, args) => DispatcherUityEx.SelectWikiContent(this, "R multiple distribution");
            ((System.ComponentModel.ISupportInitialize)(this.dnChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Current bucket width in R units, shared by the histogram, the X-axis interval, the title
        /// and the saved settings; it must stay non-zero, because CountByBucket divides by it.
        /// </summary>
        private decimal range = 0.5m;

        /// <summary>
        /// Width used by the histogram worker; written and read only while ChartSyncRoot is held.
        /// </summary>
        private decimal histogramRange;

        /// <summary>
        /// InitializeComponent must run first: it creates the width items that the BeforePopup
        /// handler below reads, and it sets up dnChart and popupMenu1 before
        /// InitializeChartAppearance and InitializePopupMenu touch them.
        /// </summary>
        public RMultipleNormalDistributionChartdockContent()
        {
            InitializeComponent();
            IsTimeBased = false;
            InitializeChartAppearance();
            InitializePopupMenu();

            // Marks the menu item whose Tag equals the current width, after clearing all of them;
            // if a loaded width matches no Tag, nothing is checked.
            popupMenu1.BeforePopup += (sender, args) =>
            {
                barButtonItem01.Checked = false;
                barButtonItem02.Checked = false;
                barButtonItem05.Checked = false;
                barButtonItem10.Checked = false;
                barButtonItem20.Checked = false;

                // Decimal equality compares values, not scale, so a width written as 0.50 still
                // matches an item whose Tag is 0.5.
                if (((decimal) barButtonItem01.Tag) == range)
                    barButtonItem01.Checked = true;

                if (((decimal)barButtonItem02.Tag) == range)
                    barButtonItem02.Checked = true;

                if (((decimal)barButtonItem05.Tag) == range)
                    barButtonItem05.Checked = true;

                if (((decimal)barButtonItem10.Tag) == range)
                    barButtonItem10.Checked = true;

                if (((decimal)barButtonItem20.Tag) == range)
                    barButtonItem20.Checked = true;
            };
        }

        protected override void RefreshChart()
        {
            base.RefreshChart();
            dnChart.Title = global::FunctionUtil.RMultipleDistributionTitle();
            dnChart.LegendBox.Template = "%icon %name";
            // Copies the width into a local before the worker is queued, so a later click that
            // changes range cannot alter the width this refresh's bars, axis interval and title
            // use.
            var width = range;
            dnChart.XAxis.Interval = (double) width;
            dnChart.YAxis.Label.Text = global::FunctionUtil.TradeCountLabel();
            dnChart.XAxis.Label.Text = global::FunctionUtil.RMultipleLabel();
            dnChart.TitleBox.Position = TitleBoxPosition.BottomRight;
            dnChart.DefaultSeries.DefaultElement.Marker.Visible = false;
            // The heavy work runs off the UI thread; the chart itself is changed only inside the
            // InvokeOnUiThread delegate.
            ThreadPool.QueueUserWorkItem(state =>{
                try
                {
                    // Serialises overlapping refreshes, such as quick menu clicks, so two workers
                    // never build series at the same time.
                    lock(ChartSyncRoot)
                    {
                        // BuildHistogramSeries takes no width argument and reads this field
                        // instead, so it has to be set here, under the same lock, before the
                        // series is built.
                        histogramRange = width;
                        double avg, deviation;
                        // Both helpers below skip positions that are not closed or have no
                        // R-multiple, so the list passed in can hold any positions.
                        var positions = FilterPositions(Position.GetAll());
                        CalculateDistribution(positions, out avg, out deviation);
                        var seriesCollection = new SeriesCollection();
                        seriesCollection.Add(BuildHistogramSeries(positions));
                        DispatcherUityEx.InvokeOnUiThread(() =>{
                            // The title gets the width unchanged and the mean and deviation
                            // rounded to two places: for example, a mean of 0.8333 shows as 0.83
                            // and a deviation of 1.2468 as 1.25.
                            dnChart.Title = string.Format(global::FunctionUtil.RMultipleDistributionTitleFormat(), width, Math.Round(avg, 2), Math.Round(deviation, 2));
                            // Clearing first drops the bars built for a previous width; without
                            // it, old and new histograms would be drawn together.
                            dnChart.SeriesCollection.Clear();
                            dnChart.SeriesCollection.Add(seriesCollection);
                            Invalidate(true);
                        });
                    }
                }
                catch (Exception ex)
                {
                    ErrorReporter.Report(ex);
                }
            });
        }

        /// <summary>
        /// The width is written with decimal.ToString, which uses the current culture, the same
        /// culture decimal.Parse uses in LoadSettings.
        /// </summary>
        internal override void SaveSettings(IDictionary<string, string> settings)
        {
            base.SaveSettings(settings);
            // Stored under the key "Range", which LoadSettings must read back with the same name.
            settings["Range"] = range.ToString();
        }

        internal override void LoadSettings(IDictionary<string, string> settings)
        {
            base.LoadSettings(settings);
            // Only the field changes here; the chart keeps its old bars until RefreshChart runs
            // again, and the popup's check marks follow the new value the next time the menu
            // opens.
            PriraTorBaseDockContent.TryReadSetting(settings, "Range", value => range = decimal.Parse(value), false);
        }

        /// <summary>
        /// Gathers the R-multiples of closed positions and gets their mean and standard deviation
        /// from StatisticalEngine through Y values. If no closed position has an R-multiple, both
        /// outputs stay 0.0 and the title shows zeros.
        /// </summary>
        private void CalculateDistribution(IEnumerable<Position> positions, out double average, out double deviation)
        {
            // These defaults are what callers get when no closed position has an R-multiple,
            // because the block that sets the outputs is skipped.
            average = 0.0;
            deviation = 0.0;
            var rmultiples = new List<decimal>();
            foreach (var position in positions)
            {
                if (!position.IsClosed)
                    continue;
                if (position.RMultiple != null)
                    rmultiples.Add(position.RMultiple.Value);
            }
            rmultiples.Sort();

            // The same R-multiples are loaded twice: as X values into series, for the
            // normal-distribution call, and as Y values into seriesTyped, for the mean and
            // deviation calls.
            var series = new Series();
            var seriesTyped = new Series();
            if (rmultiples.Count > 0)
            {
                foreach (var rmultiple in rmultiples)
                {
                    var elementXY = new Element();
                    elementXY.XValue = (double) rmultiple;
                    series.Elements.Add(elementXY);
                    var element = new Element();
                    element.YValue = (double) rmultiple;
                    seriesTyped.Elements.Add(element);
                }

                // Each StatisticalEngine result comes back as an element whose YValue holds the
                // figure, which is why YValue is read below.
                var standardDeviation = StatisticalEngine.StandardDeviation(seriesTyped);
                var mean = StatisticalEngine.Mean(seriesTyped);
                var distribution = StatisticalEngine.NormalDistribution(series, standardDeviation.YValue);
                distribution.Type = SeriesType.AreaSpline;
                average = mean.YValue;
                deviation = standardDeviation.YValue;
            }
        }

        /// <summary>
        /// Makes one bar per non-empty bucket: X is the bucket centre, Y is the trade count, and
        /// the tooltip shows the bucket's span, centre ± range/2, followed by the count.
        /// </summary>
        private Series BuildHistogramSeries(IEnumerable<Position> positions)
        {
            var series = new Series();
            series.Type = SeriesType.Bar;
            var rmultiples = new List<decimal>();
            foreach (var position in positions)
            {
                if (!position.IsClosed)
                    continue;
                if (position.RMultiple != null)
                    rmultiples.Add(position.RMultiple.Value);
            }
            // This local hides the field named range and holds the width the worker set under
            // ChartSyncRoot, so the bars match the width shown in the title.
            var range = histogramRange;
            var dictionary = CountByBucket(rmultiples, range);

            foreach (decimal key in dictionary.Keys)
            {
                // For example, with key 1.5, width 0.5 and a count of 3, the tooltip reads 1.25,
                // the separator, 1.75, then ": 3", because 0.5/2 is 0.25 on each side of the
                // centre.
                var text = string.Concat(new object[]
				{
					(key - range/2).ToString(),
					" \\<-\\> ",
					key + range/2,
					" : ",
					dictionary[key].ToString()
				});
                var element = new Element();
                // The bucket centre, not the raw R-multiple, sets where the bar sits; the count
                // becomes its height.
                element.XValue = (double)key;
                element.YValue = dictionary[key];
                element.ToolTip = text;
                SetElementColor(element, ChartBaseDockContent.ElementColorMode.ByValue);
                series.Elements.Add(element);
            }

            return series;
        }

        /// <summary>
        /// Maps each bucket centre to how many values fall in it. An empty list gives an empty
        /// dictionary, and a zero bucketSize throws DivideByZeroException.
        /// </summary>
        public static Dictionary<decimal, int> CountByBucket(List<decimal> values, decimal bucketSize)
        {
            var dictionary = new Dictionary<decimal, int>();
            foreach (decimal value in values)
            {
                // Snaps to the nearest multiple of bucketSize using decimal Math.Round, which
                // rounds halves to even. With width 0.5, 1.3 becomes 1.5 (2.6 rounds to 3), -0.3
                // becomes -0.5, 1.25 becomes 1.0 (2.5 rounds to 2) and 1.75 becomes 2.0 (3.5
                // rounds to 4).
                decimal num2 = Math.Round(value/bucketSize)*bucketSize;
                // The first value in a bucket creates the key with a count of 1, and each later
                // value increments it. With width 0.5, the values 1.3, 1.4 and -0.3 give {1.5: 2,
                // -0.5: 1}, since 1.4/0.5 is 2.8, which rounds to 3.
                if (dictionary.ContainsKey(num2))
                {
                    dictionary[num2]++;
                }
                else
                {
                    dictionary[num2] = 1;
                }
            }
            return dictionary;
        }
        
        #region Event handlers

        /// <summary>
        /// Shared by all width items: the clicked item's Tag becomes the new width, and the chart
        /// is rebuilt at once.
        /// </summary>
        private void OnBarButtonItemClick(object sender, ItemClickEventArgs e)
        {
            // The width is stored before RefreshChart is called, because RefreshChart copies range
            // into its local width as its first use of it.
            range = (decimal)e.Item.Tag;
            RefreshChart();
        }

        #endregion
    }
}
