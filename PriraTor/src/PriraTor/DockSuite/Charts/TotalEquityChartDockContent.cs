/*
 * Draws one area series of equity values per account, with optional cash-transaction annotations
 * and an optional benchmark instrument's daily closes on a right-hand axis. The parameterless
 * DrawChart override loads and filters equities and cash transactions, then hands them to the
 * public DrawChart together with the panel's resolution, culture and display toggles. The public
 * DrawChart groups the data by account and calls DrawSeriesForAccount for each one. Through ref
 * parameters, those calls accumulate the lowest and highest values and the earliest and latest
 * dates, which then set the axis ranges. The toggle fields and _benchmarkID are shared by the
 * drawing path, the popup-menu handlers that change them and redraw, and the user-settings
 * read/write overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Collections;
using dotnetCHARTING.WinForms;
using PriraTor.ObjectModel;
using bq = MelbeLio.II.Resources.CommonStrings;
using es = MelbeLio.II.MData;
using ad = MelbeLio.II.MEnums;
using System.Drawing;
using System.Globalization;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// _chart, _popupMenu, barConcreteTradesPopupMenu, _contents, _resolution, _culture and the
    /// filter and settings helpers are used here without being declared, so they come from
    /// ChartBaseDockContent.
    /// </summary>
    internal sealed class TotalEquityChartDockContent : ChartBaseDockContent
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.BarSubItem _barSubItemCashTransactions;
        private DevExpress.XtraBars.BarCheckItem barCheckItemShow;
        private DevExpress.XtraBars.BarCheckItem _barCheckItemDetailedMode;
        private DevExpress.XtraBars.BarSubItem _barSubItemBenchmarks;
        private DevExpress.XtraBars.BarButtonItem _barButtonItem1;

        /// <summary>
        /// All three toggles start true. The constructor then pushes the first two through their
        /// setters so that the menu check marks match the fields.
        /// </summary>
        private bool _showCashTransactions = true;
        private bool _showDetailedCashTransactions = true;
        private bool _showCashFlowAnnotations = true;
        /// <summary>
        /// Null means no benchmark is drawn. It is also left out of the saved settings, so a later
        /// read leaves it null.
        /// </summary>
        private long? _benchmarkID = null;
        private bool _benchmarkDrawn;

        /// <summary>
        /// InitializeComponent must run first, because the setters called below touch the bar items
        /// it creates.
        /// </summary>
        public TotalEquityChartDockContent()
        {
            InitializeComponent();
            _contents.Clear();
            Localize();
            UpdateLayout();
            // The benchmark submenu stays hidden, although popupMenu_BeforePopup still rebuilds
            // its buttons. _benchmarkID can also be restored from saved settings.
            this._barSubItemBenchmarks.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // Hooked so that the benchmark list is rebuilt from the current instruments every time
            // the popup menu opens.
            this._popupMenu.BeforePopup += this.popupMenu_BeforePopup;
            this.SetShowCashTransactions(true);
            this.SetShowDetailedCashTransactions(true);
        }

        private bool ShowCashTransactions
        {
            get { return _showCashTransactions; }
        }

        /// <summary>
        /// Keeps the field, the check mark and the enabled state of the detailed-mode item in step,
        /// since detailed mode only matters while transactions are shown. Does not redraw; callers
        /// decide when to draw.
        /// </summary>
        private void SetShowCashTransactions(bool value)
        {
            _showCashTransactions = value;
            this.barCheckItemShow.Checked = value;
            this._barCheckItemDetailedMode.Enabled = value;
        }

        private bool ShowDetailedCashTransactions
        {
            get { return _showDetailedCashTransactions; }
        }

        /// <summary>
        /// Only syncs the field and its check mark. The enabled state is owned by
        /// SetShowCashTransactions.
        /// </summary>
        private void SetShowDetailedCashTransactions(bool value)
        {
            _showDetailedCashTransactions = value;
            this._barCheckItemDetailedMode.Checked = value;
        }

        private bool ShowCashflowAnnotations
        {
            get { return this._showCashFlowAnnotations; }
        }

        /// <summary>
        /// Unlike the other setters, this one asks the base class to refresh the chart immediately.
        /// </summary>
        private void SetShowCashflowAnnotations(bool value)
        {
            this._showCashFlowAnnotations = value;
            InvalidateChart();
        }

        protected override void WriteOnlyUserSettings()
        {
            base.WriteOnlyUserSettings();
        }

        /// <summary>
        /// bool.ToString writes "True" or "False", which bool.Parse in ReadUserSettings reads back.
        /// </summary>
        internal override void WriteUserSettings(IDictionary<string, string> appSettings)
        {
            base.WriteUserSettings(appSettings);
            appSettings["ShowCashTransactions"] = this.ShowCashTransactions.ToString();
            appSettings["ShowDetailedCashTransactions"] = this.ShowDetailedCashTransactions.ToString();
            if (_benchmarkID != null)
            {
                appSettings["BenchmarkID"] = _benchmarkID.ToString();
            }
        }

        /// <summary>
        /// Each lambda goes through a setter where one exists, so the restored values also reach
        /// the menu check marks. Nothing is redrawn here.
        /// </summary>
        internal override void ReadUserSettings(IDictionary<string, string> appSettings)
        {
            base.ReadUserSettings(appSettings);
            ReadAndApplyUserSetting(appSettings, "ShowCashTransactions", s => SetShowCashTransactions(bool.Parse(s)), false);
            ReadAndApplyUserSetting(appSettings, "ShowDetailedCashTransactions", s => SetShowDetailedCashTransactions(bool.Parse(s)), false);
            ReadAndApplyUserSetting(appSettings, "BenchmarkID", sid => { _benchmarkID = long.Parse(sid); }, false);
        }

        protected override void DrawChart()
        {
            base.DrawChart();
            // Only points with a value above zero are plotted, so a zero or negative balance
            // neither shows nor drags the Y range down.
            var equities = FilterEquities(Equity.GetAll()).Where(eq => eq.Value > 0).ToArray();
            var cashTransactions = FilterCashTransactions(CashTransaction.GetAll()).ToArray();

            DrawChart(_chart, equities, cashTransactions, _resolution, this.ShowCashTransactions, this.ShowDetailedCashTransactions, _culture, this._showCashFlowAnnotations);
        }

        /// <summary>
        /// Builds the whole chart from the given arrays. Every AccountID among the equities must
        /// exist in Account.GetAll(), because the per-account lookup uses the dictionary indexer.
        /// The equities are expected in date order, because the X range is taken from the first and
        /// last array elements.
        /// </summary>
        public void DrawChart(dotnetCHARTING.WinForms.Chart chart, Equity[] equities, CashTransaction[] cashTransactions, ChartResolution resolution, bool showCashTransactions, bool showDetailedCashTransactions, CultureInfo culture, bool showCashFlowAnnotations)
        {
            var accounts = Account.GetAll().ToDictionary(ac => ac.ID);
            var accountEquities = equities.GroupBy(eq => eq.AccountID).ToDictionary(group => group.Key, group => group.ToArray());
            var accountCashFlows = cashTransactions.GroupBy(ct => ct.AccountID).ToDictionary(group => group.Key, group => group.ToArray());

            // The extremes start at the opposite limits so that the first plotted value replaces
            // both. DrawSeriesForAccount updates them by ref across all accounts.
            double highestValue = double.MinValue;
            double lowestValue = double.MaxValue;

            DateTime latestDate = DateTime.MinValue;
            DateTime earliestDate = DateTime.MaxValue;
            // The benchmark is queried once, so its date range covers all equities from the start.
            if (equities.Length > 0) { earliestDate = equities.Min(eq => eq.Date); latestDate = equities.Max(eq => eq.Date); }

            // html annotation and legend breaks this component...
            chart.LegendBox.Visible = false;
            chart.LegendBox.Template = "%icon %name";

            // y axis
            chart.XAxis.Label.Text = bq.TransactionDate;
            chart.YAxis.Label.Text = bq.Balance;
            // "C" is the currency format. The culture set just below decides the symbol and
            // separators.
            chart.YAxis.FormatString = "C";

            chart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Days;

            // The IETF tag, such as "en-US", is how the culture is passed to the chart's Y axis.
            chart.YAxis.CultureName = culture.IetfLanguageTag;

            chart.DefaultElement.SmartLabel.Hotspot.ToolTip = "%Name, %Value";
            chart.DefaultElement.Hotspot.ToolTip = "%XValue: %YValue";

            double benchmarkHighestValue = double.MinValue;
            double benchmarkLowestValue = double.MaxValue;

            // Draw one chart per account
            chart.SeriesCollection.Clear();
            _benchmarkDrawn = false;
            // Iterates only accounts that have equity points. An account with cash transactions
            // but no equity gets no series.
            foreach (long accountID in accountEquities.Keys)
            {
                // Defaults to an empty array so that accounts without cash flows still draw, just
                // without annotations.
                var accountCashTransactions = new CashTransaction[0];
                if (accountCashFlows.ContainsKey(accountID)) accountCashTransactions = accountCashFlows[accountID];

                this.DrawSeriesForAccount(
                    accountEquities[accountID],
                    accountCashTransactions,
                    accounts[accountID],
                    showCashTransactions,
                    showDetailedCashTransactions, ref 
                    latestDate, ref 
                    earliestDate, ref
                    lowestValue, 
                    ref highestValue,
                    ref benchmarkLowestValue,
                    ref benchmarkHighestValue);
            }

            // Pads the range by 10% on each side. For example, a lowest value of 8,000 and a
            // highest of 12,000 give an axis from 7,200 to 13,200.
            chart.YAxis.ScaleRange = new ScaleRange(lowestValue * 0.9, highestValue * 1.1);

            // Index 1 is the second series added. DrawSeriesForAccount adds the first account's
            // equity series and then its benchmark series, and the benchmark range gets the same
            // 10% padding.
            if (_benchmarkID != null && benchmarkLowestValue <= benchmarkHighestValue) chart.SeriesCollection[1].YAxis.ScaleRange = new ScaleRange(benchmarkLowestValue * 0.9, benchmarkHighestValue * 1.1);

            // Adds five days of margin on each side of the first and last equity points. For
            // example, points on day 10 and day 40 give an axis from day 5 to day 45.
            if (equities.Length > 0) chart.XAxis.ScaleRange = new ScaleRange(equities[0].Date.AddDays(-5), equities[equities.Length - 1].Date.AddDays(5));

            // Overrides the Days interval set earlier. A resolution not listed here keeps Days and
            // the existing format.
            switch (resolution)
            {
                case ChartResolution.Daily:
                    chart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Days;
                    // "d" is the short date pattern. "Y" in the monthly and yearly cases is the
                    // year-month pattern.
                    chart.ChartArea.XAxis.FormatString = "d";
                    break;
                case ChartResolution.Weekly:
                    chart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Weeks;
                    chart.XAxis.TimeIntervalAdvanced.StartDayOfWeek = 5; // Friday
                    chart.ChartArea.XAxis.FormatString = "d";
                    break;
                case ChartResolution.Monthly:
                    chart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Months;
                    chart.ChartArea.XAxis.FormatString = "Y";
                    break;
                case ChartResolution.Yearly:
                    chart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Years;
                    chart.ChartArea.XAxis.FormatString = "Y";
                    break;
            }

            // This fixes the same annotation being drawn twice on the interior line
            chart.Invalidate(true);
        }

        /// <summary>
        /// Appends to the panel's _chart, not to the chart passed to the public DrawChart. The
        /// title is rewritten on every call, so the last account's call sets it, using the extremes
        /// gathered over all accounts drawn up to then.
        /// </summary>
        private void DrawSeriesForAccount(Equity[] accountEquities, CashTransaction[] accountCashTransactions, Account account, bool showCashTransactions, bool showDetailedCashTransactions, ref DateTime latestDate, ref DateTime earliestDate, ref double lowestValue, ref double highestValue, ref double benchmarkLowestValue, ref double benchmarkHighestValue)
        {
            // Stays empty when cash transactions are hidden, so no element gets an annotation.
            var annotationsByDate = new Dictionary<DateTime, dotnetCHARTING.WinForms.Annotation>();

            if (showCashTransactions)
            {
                // Detailed mode gives one line per transaction in that transaction's own currency.
                // Daily mode gives one total per transaction type per day, in base-currency
                // amounts formatted with the base currency's culture.
                annotationsByDate = showDetailedCashTransactions ? DetailedCashTransactionAnnotations(accountCashTransactions) : DailyCashTransactionAnnotations(accountCashTransactions, es.TrslCurrency(account.BaseCurrency));
            }

            SeriesCollection sc = new SeriesCollection();
            // The series name is the account name followed by the base currency in parentheses,
            // for example "Main(USD)".
            Series s = new Series(account.Name + "(" + account.BaseCurrency + ")");

            s.Type = dotnetCHARTING.WinForms.SeriesType.Area;
            s.Line.Width = 2;

            if (accountEquities.Length > 0)
            {
                foreach (var ae in accountEquities)
                {
                    if (latestDate < ae.Date) latestDate = ae.Date;
                    if (earliestDate > ae.Date) earliestDate = ae.Date;

                    Element element = new Element();
                    element.XDateTime = ae.Date;
                    element.YValue = (double)ae.Value;

                    var dts = new List<DateTime?>();

                    // Matches on calendar day only, because annotation keys are midnight dates
                    // while equity dates may carry a time. A cash day with no equity point on that
                    // day gets no annotation.
                    foreach (var dt in annotationsByDate.Keys)
                    {
                        if (dt.Year == ae.Date.Year && dt.Month == ae.Date.Month && dt.Date.Day == ae.Date.Day)
                        {
                            element.Annotation = annotationsByDate[dt];
                            dts.Add(dt);
                        }
                    }

                    // Keys are removed after the scan because changing a Dictionary while
                    // enumerating its Keys throws InvalidOperationException. Removal also means a
                    // second equity point on the same day gets no annotation.
                    foreach (var dt in dts)
                    {
                        annotationsByDate.Remove((DateTime)dt);
                    }

                    if (element.YValue > highestValue) highestValue = element.YValue;
                    if (element.YValue < lowestValue) lowestValue = element.YValue;

                    s.Elements.Add(element);
                }
            }
            else
            {
                // Shows the "no data" label and returns before any series is added, so neither the
                // title nor the benchmark is touched.
                dotnetCHARTING.WinForms.Label nodata = new dotnetCHARTING.WinForms.Label(bq.NoDataAvailable);
                _chart.NoDataLabel = nodata;
                _chart.Invalidate(true);
                return;
            }

            sc.Add(s);

            _chart.Title = string.Format(bq.EquityChartTitle, es.ToCurrencyStringInvariant((decimal)lowestValue, "C"), es.ToCurrencyStringInvariant((decimal)highestValue, "C"));

            // Benchmark support
            Axis benchmarkYAxis = new Axis();
            if (_benchmarkID != null && !_benchmarkDrawn)
            {
                _benchmarkDrawn = true;
                benchmarkYAxis.Orientation = dotnetCHARTING.WinForms.Orientation.Right;

                // The price query covers the dates of all equities, set by DrawChart before the
                // first account is drawn, and runs only for the first account.
                var benchmark = Instrument.Load((long)_benchmarkID);
                var priceHistory = PriceHistory.GetByInstrumentIDOnDateRangeDailyOnly(benchmark.ID, earliestDate, latestDate).ToList();
                if (priceHistory.Count > 0)
                {
                    Series benchmarkSeries = new Series();
                    benchmarkSeries.Type = dotnetCHARTING.WinForms.SeriesType.Area;
                    benchmarkSeries.Name = benchmark.Description;
                    benchmarkSeries.YAxis = benchmarkYAxis;
                    
                    foreach (var pricePoint in priceHistory)
                    {
                        // Days without a close price are skipped entirely, so they add no point
                        // and do not affect the benchmark extremes.
                        if (pricePoint.Close != null)
                        {
                            double priceEntry = (double)pricePoint.Close;
                            Element element = new Element();
                            element.XDateTime = pricePoint.Date;
                            element.YValue = priceEntry;

                            benchmarkSeries.Elements.Add(element);

                            if (element.YValue > benchmarkHighestValue) benchmarkHighestValue = element.YValue;
                            if (element.YValue < benchmarkLowestValue) benchmarkLowestValue = element.YValue;
                        }
                    }

                    sc.Add(benchmarkSeries);
                }
            }

            // Each account adds its own collection. With a benchmark selected, only the first
            // account's collection carries the benchmark series.
            _chart.SeriesCollection.Add(sc);
        }

        /// <summary>
        /// Merges consecutive transactions on the same calendar day into one annotation, one line
        /// each. Only the previous transaction's date is compared, so the input must be in date
        /// order. If a day recurs after a different day, its later annotation replaces the earlier
        /// one.
        /// </summary>
        private static Dictionary<DateTime, dotnetCHARTING.WinForms.Annotation> DetailedCashTransactionAnnotations(IEnumerable<CashTransaction> accountCashTransactions)
        {
            var dateAnnotationMap = new Dictionary<DateTime, dotnetCHARTING.WinForms.Annotation>();

            DateTime previousDate = DateTime.MinValue;

            foreach (var transaction in accountCashTransactions)
            {
                if (transaction.Date == DateTime.MinValue || transaction.Value == 0) continue; //最小日付の場合によるエラー回避

                if (previousDate.Year == transaction.Date.Year && previousDate.Month == transaction.Date.Month && previousDate.Day == transaction.Date.Day)
                {
                    // The key is guaranteed to exist here. previousDate starts at
                    // DateTime.MinValue and MinValue-dated entries are skipped, so the first kept
                    // transaction of any day always takes the else branch, which creates the
                    // entry.
                    var date = new DateTime(previousDate.Year, previousDate.Month, previousDate.Day);
                    // Formats the amount in the transaction's own currency through
                    // es.TrslCurrency, not in the account's base currency.
                    var newLine = "\r\n" + ad.TrslEnum(transaction.Type) + " " + transaction.Value.ToString("C", es.TrslCurrency(transaction.ISOCurrencySymbol));
                    dateAnnotationMap[date].Label.Text += newLine;
                }
                else
                {
                    var date = new DateTime(transaction.Date.Year, transaction.Date.Month, transaction.Date.Day);
                    var annotation = new dotnetCHARTING.WinForms.Annotation(ad.TrslEnum(transaction.Type) + " " + transaction.Value.ToString("C", es.TrslCurrency(transaction.ISOCurrencySymbol)));
                    annotation.Orientation = dotnetCHARTING.WinForms.Orientation.Bottom;
                    // An alpha of 200 out of 255 keeps the box partly transparent over the chart
                    // area.
                    annotation.Background.Color = Color.FromArgb(200, 180, 180, 220);
                    annotation.Background.Bevel = true;
                    annotation.DefaultCorner = BoxCorner.Round;
                    dateAnnotationMap[date] = annotation;
                }

                // Only transactions that pass the filter update previousDate, so skipped ones
                // never split a day.
                previousDate = transaction.Date;
            }

            return dateAnnotationMap;
        }

        /// <summary>
        /// Sums ValueInBase per transaction type for each run of same-day transactions and emits a
        /// run's totals when the date changes. For example, deposits of 100 and 50 and a withdrawal
        /// of 30 on one day give a 150 line and a 30 line under one annotation. Like the detailed
        /// variant, it relies on date order.
        /// </summary>
        private static Dictionary<DateTime, dotnetCHARTING.WinForms.Annotation> DailyCashTransactionAnnotations(IEnumerable<CashTransaction> accountCashTransactions, CultureInfo culture)
        {
            Dictionary<CashTransaction.CashTransactionType, decimal> totalsForDay = null;
            var dateAnnotationMap = new Dictionary<DateTime, dotnetCHARTING.WinForms.Annotation>();
            DateTime previousDate = DateTime.MinValue;

            foreach (var transaction in accountCashTransactions)
            {
                if ((transaction.Date != DateTime.MinValue) && (transaction.Value != 0))
                {
                    if (previousDate.Year == transaction.Date.Year && previousDate.Month == transaction.Date.Month && previousDate.Day == transaction.Date.Day)
                    {
                        decimal total;
                        // totalsForDay cannot be null here, because the first kept transaction
                        // always takes the else branch, which creates it.
                        if (totalsForDay.TryGetValue(transaction.Type, out total))
                        {
                            totalsForDay[transaction.Type] = total + transaction.ValueInBase;
                        }
                        else
                        {
                            totalsForDay[transaction.Type] = transaction.ValueInBase;
                        }
                    }
                    else
                    {
                        // Null only before the first kept transaction, when there is no earlier
                        // day to emit.
                        if (totalsForDay != null)
                        {
                            foreach (var kvp in totalsForDay)
                            {
                                AddDailyCashTransactionAnnotation(previousDate, dateAnnotationMap, kvp, culture);
                            }
                        }

                        totalsForDay = new Dictionary<CashTransaction.CashTransactionType, decimal>();
                        totalsForDay[transaction.Type] = transaction.ValueInBase;
                    }

                    previousDate = transaction.Date;
                }
            }

            // Emits the final day's totals, which the loop never flushes because no later date
            // change follows.
            if (totalsForDay != null)
            {
                foreach (var kvp in totalsForDay)
                {
                    AddDailyCashTransactionAnnotation(previousDate, dateAnnotationMap, kvp, culture);
                }
            }

            return dateAnnotationMap;
        }

        /// <summary>
        /// previousDate is the day whose totals are being emitted. Lines for further transaction
        /// types of the same day are appended to that day's existing annotation.
        /// </summary>
        private static void AddDailyCashTransactionAnnotation(DateTime previousDate, Dictionary<DateTime, dotnetCHARTING.WinForms.Annotation> dateAnnotationMap, KeyValuePair<CashTransaction.CashTransactionType, decimal> kvp, CultureInfo culture)
        {
            var date = new DateTime(previousDate.Date.Year, previousDate.Date.Month, previousDate.Date.Day);
            var newLine = ad.TrslEnum(kvp.Key) + " " + kvp.Value.ToString("C", culture);

            if (dateAnnotationMap.ContainsKey(date))
            {
                dateAnnotationMap[date].Label.Text += "\r\n" + newLine;
            }
            else
            {
                var annotation = new dotnetCHARTING.WinForms.Annotation(ad.TrslEnum(kvp.Key) + " " + kvp.Value.ToString("C", culture));
                annotation.Orientation = dotnetCHARTING.WinForms.Orientation.Bottom;
                annotation.Background.Color = Color.FromArgb(200, 180, 180, 220);
                annotation.Background.Bevel = true;
                annotation.DefaultCorner = BoxCorner.Round;
                dateAnnotationMap[date] = annotation;
            }
        }

        private void contentDockContent_HelpRequested(object sender, HelpEventArgs e)
        {
            es.OpenHelpBrowser(this, "Total equity");
        }

        /// <summary>
        /// Changes the field directly instead of calling SetShowCashTransactions, then redraws
        /// through the override, which reloads the data.
        /// </summary>
        private void barCheckItemShow_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this._showCashTransactions = !this._showCashTransactions;
            this._barCheckItemDetailedMode.Enabled = this.ShowCashTransactions;
            this.DrawChart();
        }

        private void barCheckItemDetailedMode_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            this._showDetailedCashTransactions = !this._showDetailedCashTransactions;
            this.DrawChart();
        }
        
        /// <summary>
        /// Each opening clears the submenu's links, including the placeholder button, and re-adds
        /// one button per benchmark instrument. Ids count up from 101, above the placeholder's 100.
        /// </summary>
        private void popupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int id = 100;

            foreach (DevExpress.XtraBars.LinkPersistInfo info in this._barSubItemBenchmarks.LinksPersistInfo)
            {
                if (info.Item != this._barButtonItem1) this.barConcreteTradesPopupMenu.Items.Remove(info.Item);
            }
            this._barSubItemBenchmarks.LinksPersistInfo.Clear();

            var intruments = Instrument.GetAll();

            var benchmarks = intruments.Where(inst => inst.Benchmark).ToList();

            // With no benchmark instruments, the submenu is left with no links.
            if (benchmarks.Count() > 0)
            {
                foreach (var b in benchmarks)
                {
                    ++id;
                    var barbutton = new DevExpress.XtraBars.BarButtonItem();
                    barbutton.Caption = b.Ticker;
                    barbutton.Name = b.Ticker;
                    this.barConcreteTradesPopupMenu.Items.Add(barbutton);
                    // The instrument ID travels in Tag and is unboxed as long by the click
                    // handler.
                    barbutton.Tag = b.ID;
                    barbutton.Id = id;
                    // Choosing a benchmark redraws at once. It is saved only when
                    // WriteUserSettings next runs.
                    barbutton.ItemClick += (o, args) => { _benchmarkID = (long)args.Item.Tag; this.DrawChart(); };
                    this._barSubItemBenchmarks.LinksPersistInfo.Add(new DevExpress.XtraBars.LinkPersistInfo(barbutton));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Styles the chart and builds the menu tree: a cash-transactions submenu holding the show
        /// and detailed-mode check items, and a benchmarks submenu holding a placeholder button. It
        /// also wires the click and help handlers, inside BeginInit/EndInit so that the settings
        /// take effect together.
        /// </summary>
        private void InitializeComponent()
        {
            dotnetCHARTING.WinForms.BoxHeaderOptions legendBoxHeaderOptions = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            dotnetCHARTING.WinForms.BoxHeaderOptions titleBoxHeaderOptions = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TotalEquityChartDockContent));
            this._barSubItemCashTransactions = new DevExpress.XtraBars.BarSubItem();
            this.barCheckItemShow = new DevExpress.XtraBars.BarCheckItem();
            this._barCheckItemDetailedMode = new DevExpress.XtraBars.BarCheckItem();
            this._barSubItemBenchmarks = new DevExpress.XtraBars.BarSubItem();
            this._barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this._chart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // _chart
            // 
            this._chart.Background.Color = System.Drawing.Color.White;
            this._chart.ChartArea.Background.Color = System.Drawing.Color.FromArgb(232, 235, 238);
            this._chart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Square;
            this._chart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(93, 28, 59);
            this._chart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this._chart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this._chart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this._chart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this._chart.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            this._chart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Cut;
            this._chart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            legendBoxHeaderOptions.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            legendBoxHeaderOptions.Background.ShadingEffectMode = (dotnetCHARTING.WinForms.ShadingEffectMode)12;
            legendBoxHeaderOptions.Label.Alignment = System.Drawing.StringAlignment.Center;
            legendBoxHeaderOptions.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            legendBoxHeaderOptions.Line.Color = System.Drawing.Color.Gray;
            legendBoxHeaderOptions.Shadow.Color = System.Drawing.Color.Transparent;
            this._chart.ChartArea.LegendBox.Header = legendBoxHeaderOptions;
            this._chart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this._chart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this._chart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this._chart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this._chart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this._chart.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this._chart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this._chart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this._chart.ChartArea.LegendBox.Padding = 4;
            this._chart.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.Top;
            this._chart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this._chart.ChartArea.LegendBox.Visible = true;
            this._chart.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this._chart.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(180, 100, 100, 100);
            this._chart.ChartArea.Shadow.Depth = 1;
            this._chart.ChartArea.Shadow.ExpandBy = 2F;
            this._chart.ChartArea.StartDateOfYear = new System.DateTime(0L);
            this._chart.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            titleBoxHeaderOptions.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            titleBoxHeaderOptions.Background.ShadingEffectMode = (dotnetCHARTING.WinForms.ShadingEffectMode)12;
            titleBoxHeaderOptions.Label.Alignment = System.Drawing.StringAlignment.Center;
            titleBoxHeaderOptions.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            titleBoxHeaderOptions.Line.Color = System.Drawing.Color.Gray;
            titleBoxHeaderOptions.Shadow.Color = System.Drawing.Color.Transparent;
            this._chart.ChartArea.TitleBox.Header = titleBoxHeaderOptions;
            this._chart.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this._chart.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(97, 45, 38);
            this._chart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this._chart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this._chart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this._chart.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.FullWithLegend;
            this._chart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this._chart.ChartArea.TitleBox.Visible = true;
            this._chart.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(230, 230, 230);
            this._chart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this._chart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(0L);
            this._chart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = (dotnetCHARTING.WinForms.TimeInterval)13;
            this._chart.ChartArea.XAxis.TimeInterval = 0;
            this._chart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(0L);
            this._chart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this._chart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = 0;
            this._chart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this._chart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this._chart.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(198, 198, 198);
            this._chart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this._chart.ChartArea.YAxis.TimeInterval = 0;
            this._chart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(0L);
            this._chart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this._chart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = 0;
            this._chart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this._chart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this._chart.DefaultElement.DefaultSubValue.Visible = true;
            this._chart.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this._chart.DefaultShadow.ExpandBy = 2F;
            this._chart.NoDataLabel.Text = "No Data";
            resources.ApplyResources(this._chart, "DNChart");
            this._chart.ToolTipTemplate = "";
            // 
            // barConcreteTradesPopupMenu
            // 
            this.barConcreteTradesPopupMenu.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this._barSubItemCashTransactions,
            this.barCheckItemShow,
            this._barCheckItemDetailedMode,
            this._barSubItemBenchmarks,
            this._barButtonItem1});
            // 
            // _popupMenu
            // 
            this._popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this._barSubItemCashTransactions),
            new DevExpress.XtraBars.LinkPersistInfo(this._barSubItemBenchmarks)});
            // 
            // _barSubItemCashTransactions
            // 
            resources.ApplyResources(this._barSubItemCashTransactions, "barSubItemCashTransactions");
            this._barSubItemCashTransactions.Id = 30;
            this._barSubItemCashTransactions.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemShow),
            new DevExpress.XtraBars.LinkPersistInfo(this._barCheckItemDetailedMode)});
            this._barSubItemCashTransactions.Name = "barSubItemCashTransactions";
            // 
            // barCheckItemShow
            // 
            resources.ApplyResources(this.barCheckItemShow, "barCheckItemShow");
            this.barCheckItemShow.Id = 31;
            this.barCheckItemShow.Name = "barCheckItemShow";
            this.barCheckItemShow.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemShow_ItemClick);
            // 
            // _barCheckItemDetailedMode
            // 
            resources.ApplyResources(this._barCheckItemDetailedMode, "barCheckItemDetailedMode");
            this._barCheckItemDetailedMode.Id = 32;
            this._barCheckItemDetailedMode.Name = "barCheckItemDetailedMode";
            this._barCheckItemDetailedMode.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemDetailedMode_ItemClick);
            // 
            // _barSubItemBenchmarks
            // 
            resources.ApplyResources(this._barSubItemBenchmarks, "barSubItemBenchmarks");
            this._barSubItemBenchmarks.Id = 33;
            this._barSubItemBenchmarks.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this._barButtonItem1)});
            this._barSubItemBenchmarks.Name = "barSubItemBenchmarks";
            // 
            // _barButtonItem1
            // 
            resources.ApplyResources(this._barButtonItem1, "barButtonItem1");
            this._barButtonItem1.Id = 100;
            this._barButtonItem1.Name = "barButtonItem1";
            // 
            // TotalEquityChartDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "TotalEquityChartDockContent";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.contentDockContent_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this._chart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._popupMenu)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
