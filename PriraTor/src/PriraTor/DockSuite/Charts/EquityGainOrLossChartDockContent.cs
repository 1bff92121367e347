/*
 * Plots, for each account, the change in equity between sampled equity records, optionally net of
 * deposits and withdrawals. The build method loads all equity records and cash transactions on a
 * thread-pool thread and splits them by account. For each account with more than one record it
 * calls _GenerateChartEquity, which keeps one record per day, week, month or year and turns each
 * kept pair into a chart element. The finished series go to the UI thread, where the chart's
 * series are replaced under _chartLock. The _includeDW flag is shared by the menu toggle, the
 * saved layout and the element math, and toggling it rebuilds the whole chart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using dotnetCHARTING.WinForms;
using PriraTor.ObjectModel;
using PriraTor.Utilities;

using es = PriraTor.Utilities.UIControls.ControlsStaticLibrary;
using bq = MelbeLio.Res.Resources;
using gf = PriraTor.Utilities.TDCriticalExceptionLogger;

namespace PriraTor.DockSuite.Charts
{
    #region EquityGainOrLossChartDockContent
    internal sealed class EquityGainOrLossChartDockContent : ChartBaseDockContent
    {
        /// <summary>
        /// When false, each plotted change has the net of deposits minus withdrawals in its
        /// interval subtracted; when true, the raw equity change is plotted.
        /// </summary>
        private bool _includeDW = false;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem includeDepAndWithToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemIncludeDW;
        private DevExpress.XtraBars.BarCheckItem barCheckItemIncludeDW;

        protected override void __n601ccfc320fe0ccb552da97d()
        {
            base.__n601ccfc320fe0ccb552da97d();

            _loaded = true;
        }

        protected override void __ncadb8f8b04990fd45df4193a()
        {
            base.__ncadb8f8b04990fd45df4193a();

            _theChart.Title = bq.bed();

            // Series are collected here on the worker thread and attached to _theChart only inside
            // the UI-thread callback.
            var series1 = new SeriesCollection();
            System.Threading.ThreadPool.QueueUserWorkItem((w) =>
            {
                #region

                try
                {
                    dotnetCHARTING.WinForms.Label label = null;

                    #region Get all records

                    // Both arrays are read once and then filtered per account below.
                    var alleqs = __n19f0d7e619a920e246ff8127(Equity.GetAll()).ToArray();
                    var allcts = __ncafe9f82b746533658cc832a(CashTransaction.GetAll()).ToArray();

                    #endregion

                    Series serEquity = null;
                    Series serFillRegion = null;
                    double minY = 0;
                    double maxY = 0;

                    //draw the chart
                    long[] accountIDs = alleqs.Select(e => e.AccountID).Distinct().ToArray();
                    // Two or more distinct accounts each get their own series; otherwise all
                    // records go into one unnamed series. A series needs at least two records
                    // because each element is the difference between two of them.
                    if (accountIDs.Count() > 1)
                    {
                        //queue the stocks by account
                        var allaccs = Account.GetAll();

                        // ToDictionary throws on duplicate account IDs, and the lookups by accID
                        // expect every equity record's account to be present.
                        Dictionary<long, Account> dALL = allaccs.ToDictionary(c => c.ID);
                        foreach (long accID in accountIDs)
                        {
                            Equity[] eqs = alleqs.Where(e => e.AccountID == accID).ToArray();
                            CashTransaction[] cts = allcts.Where(c => c.AccountID == accID).ToArray();

                            if (eqs.Count() > 1)
                            {
                                _GenerateChartEquity(dALL[accID].Name, out serEquity, out serFillRegion,
                                                     out minY, out maxY, _chartRes, eqs, cts);
                                // The account name goes into the tooltip because
                                // _GenerateChartEquity replaces the series name with the
                                // resolution title.
                                serEquity.DefaultElement.ToolTip = dALL[accID].Name + " %XValue: %YValue";
                                series1.Add(serEquity);
                            }
                        }
                    }
                    else if (alleqs.Count() > 1)
                    {
                        _GenerateChartEquity("", out serEquity, out serFillRegion,
                                                out minY, out maxY, _chartRes, alleqs.ToArray(),
                                                System.Linq.Enumerable.ToArray(allcts));
                        serEquity.DefaultElement.ToolTip = "%XValue: %YValue";
                        series1.Add(serEquity);
                    }
                    else
                    {
                        // Set only when there are fewer than two records in total; it is applied
                        // on the UI thread below.
                        label = new dotnetCHARTING.WinForms.Label(bq.beh()/*"No data"*/);
                    }

                    // Chart objects are changed only in this callback on the control's thread, and
                    // the lock keeps the clear-and-add from interleaving with other users of
                    // _chartLock.
                    es.InvokeIfRequired(new Action(() =>
                    {
                        lock (_chartLock)
                        {
                            if (label != null)
                                _theChart.NoDataLabel = label;

                            // Clearing first makes a rebuild, such as after the toggle, replace
                            // the old series instead of adding to them.
                            _theChart.SeriesCollection.Clear();

                            foreach (Series se in series1)
                            {
                                _theChart.SeriesCollection.Add(se);
                            }

                            Invalidate(true);

                            _theChart.Type = ChartType.Combo;
                            _theChart.LegendBox.Template = "%icon %name";

                            _theChart.XAxis.Label.Text = bq.bdw(); /*"Date";*/
                            ApplyXAxisResolution(_chartRes);

                            _theChart.YAxis.Label.Text = bq.bec();//"Equity gain/loss";
                            _theChart.YAxis.FormatString = "currency";

                            _theChart.YAxis.CultureName = Language.IetfLanguageTag;
                            _theChart.DefaultElement.Hotspot.ToolTip = "%XValue: %YValue";

                            Invalidate(true);
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Exceptions from loading or building are logged here rather than left
                    // unhandled on the thread-pool thread.
                    gf.dyy(ex);
                }

                #endregion
            });
        }

        /// <summary>
        /// Writes the toggle out as "True" or "False" so it is saved with the layout.
        /// </summary>
        internal override void LoadDictionryIntoControls(IDictionary<string, string> dict)
        {
            base.LoadDictionryIntoControls(dict);

            dict["IncludeDW"] = _includeDW.ToString();
        }

        internal override void UnloadDictionryIntoControls(IDictionary<string, string> dict)
        {
            base.UnloadDictionryIntoControls(dict);

            // bool.Parse accepts the "True"/"False" text written above and throws on any other
            // text.
            PriraTorBaseDockContent.hma(dict, "IncludeDW", s =>
            {
                _includeDW = bool.Parse(s);
            }, false);
        }

        #region More Helper method

        /// <summary>
        /// Sets the x-axis interval and format for the given resolution. Call on the UI thread
        /// under _chartLock.
        /// </summary>
        private void ApplyXAxisResolution(ChartResolution res)
        {
            switch (res)
            {
                case ChartResolution.Daily:
                    _theChart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Day;
                    _theChart.ChartArea.XAxis.FormatString = "d";
                    break;
                case ChartResolution.Weekly:
                    _theChart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Week;
                    // Weekly intervals start on Friday, matching the weekly sampling, which
                    // keeps Fridays.
                    _theChart.XAxis.TimeIntervalAdvanced.StartDayOfWeek = (int)(DayOfWeek.Friday);
                    _theChart.ChartArea.XAxis.FormatString = "d";
                    break;
                case ChartResolution.Monthly:
                    _theChart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Months;
                    _theChart.ChartArea.XAxis.FormatString = "Y";
                    break;
                case ChartResolution.Yearly:
                    _theChart.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Year;
                    _theChart.ChartArea.XAxis.FormatString = "Y";
                    break;
                default:
                    _theChart.ChartArea.XAxis.FormatString = "d";
                    break;
            }
        }

        /// <summary>
        /// Walks a sequence with a three-item window and calls act(previous, current, next) once
        /// per item, with null where a neighbour is missing. For [a, b, c] the calls are (null, a,
        /// b), (a, b, c), (b, c, null); [a] gives (null, a, null); an empty sequence gives no call.
        /// </summary>
        private void _GenerateChartEquity<T>(IEnumerable<T> eqs, Action<T, T, T> act)
            where T : class
        {
            #region

            T preEq = null;
            T curEq = null;
            T nexeEq = null;

            foreach (T e in eqs)
            {
                preEq = curEq;
                curEq = nexeEq;
                nexeEq = e;

                // The first pass only fills the window's last slot, so no call is made until a
                // current item exists.
                if (curEq == null) continue;

                act(preEq, curEq, nexeEq);
            }

            //handle the last element
            preEq = curEq;
            // After the loop the last item is still in the next slot; one more shift makes it
            // current with no next.
            curEq = nexeEq;
            nexeEq = null;
            if (curEq != null)
                act(preEq, curEq, nexeEq);

            #endregion
        }

        /// <summary>
        /// Builds one series of gain/loss elements from an account's equity records, taken in the
        /// order given. It also tracks the
        /// lowest and highest plotted value in minY and maxY, both starting at zero.
        /// </summary>
        private void _GenerateChartEquity(string _chartTitle, out Series serEquity, out Series serFillRegion,
                                            out double minY, out double maxY, ChartResolution _chartRes, Equity[] eqs, 
                                            CashTransaction[] cts)
        {
            #region helper for generate stock gain/loss chart

            maxY = 0;
            minY = 0;
            // preEq is the baseline, the last record that was plotted. First() throws on an empty
            // array; callers pass at least two records.
            Equity preEq = eqs.First();
            decimal deposits = 0;
            
            // For the four listed resolutions the passed title is replaced, so the series name
            // comes from the resolution.
            switch (_chartRes)
            {
                case ChartResolution.Daily:
                    _chartTitle = bq.bdv();/*"Equity gain/loss (Daily)";*/
                    break;
                case ChartResolution.Weekly:
                    _chartTitle = bq.bfw();/*"Equity gain/loss (Weekly)";*/
                    break;
                case ChartResolution.Monthly:
                    _chartTitle = bq.ben();/*"Equity gain/loss (Monthly)";*/
                    break;
                case ChartResolution.Yearly:
                    _chartTitle =bq.bfx();/* "Equity gain/loss (Yearly)";*/
                    break;
                default:
                    break;
            }

            serEquity = new Series(_chartTitle);
            serFillRegion = new Series(bq.bdx());///"Fill region");

            for (int i = 0; i < eqs.Count(); i++)
            {
                Equity eq = eqs[i];
                // On the last record nextEq stays the same object as eq, and each rule below uses
                // nextEq != eq so that the final record is never skipped.
                Equity nextEq = eqs[i];
                if (i + 1 < eqs.Count())
                {
                    //got next one
                    nextEq = eqs[i + 1];
                }

                //should we skip this one?
                switch (_chartRes)
                {
                    // Keeps the first record of each new calendar day. With a, b on day 1 and c, d
                    // on day 2 (d last): a and b match the baseline's day and are skipped, c plots
                    // c − a and becomes the baseline, and d, being last, plots d − c.
                    case ChartResolution.Daily:
                        //if same day and also not last value
                        if (preEq.Date.Day == eq.Date.Day &&
                            preEq.Date.Month == eq.Date.Month &&
                            preEq.Date.Year == eq.Date.Year &&
                            nextEq != eq)
                        {
                            //continue to not use this one
                            continue;
                        }
                        break;
                    // Keeps a record only if it is a Friday at least seven whole days after the
                    // baseline, or is the last. With a baseline on Friday the 1st, Friday the 8th
                    // is kept; if the 8th is absent, Friday the 15th is the next one kept.
                    case ChartResolution.Weekly:
                        //ignore the days that not friday
                        if ((((eq.Date - preEq.Date).Days < 7) ||
                                (eq.Date.DayOfWeek != DayOfWeek.Friday)) &&
                            nextEq != eq)
                        {
                            //NOT FRIDAY

                            //skip this day
                            continue;
                        }
                        break;
                    // Keeps the last record of each month by skipping while the next record has
                    // the same month number; the year is not compared.
                    case ChartResolution.Monthly:
                        //if same month and not the last value
                        if (nextEq.Date.Month == eq.Date.Month &&
                            nextEq != eq)
                        {
                            continue;
                        }
                        break;
                    // Keeps the last record of each year by comparing the next record's year.
                    case ChartResolution.Yearly:
                        //if same year and not last value
                        if (nextEq.Date.Year == eq.Date.Year &&
                            nextEq != eq)
                        {
                            continue;
                        }
                        break;
                    default:
                        break;
                }

                // Net cash flow in the interval after the baseline date up to and including this
                // date: deposits add, withdrawals subtract. It is computed even when _includeDW is
                // true.
                GetDepWithdrawCashTransAmount(out deposits, preEq.Date, eq.Date, cts);

                Element newE = new Element();

                // Time of day is dropped so elements sit on whole dates.
                newE.XDateTime = new DateTime(eq.Date.Year, eq.Date.Month, eq.Date.Day);

                if (_includeDW)
                {
                    newE.YValue = (double)(eq.Value - preEq.Value);
                }
                else
                {
                    // Example: equity going from 10,000 to 12,500 with a 2,000 deposit plots 500
                    // here and 2,500 with the toggle on. A 1,000 withdrawal makes deposits −1,000,
                    // so a drop from 10,000 to 9,000 plots 0.
                    newE.YValue = (double)(eq.Value - preEq.Value - deposits);
                }
                EquityChartPointColorzier(newE, LoopColor.LinearGaingOrLoss);

                serEquity.Elements.Add(newE);

                // Only plotted records become the baseline, so every element spans the full
                // stretch since the previous kept record.
                preEq = eq;

                if (newE.YValue < minY)
                    minY = newE.YValue;

                if (newE.YValue > maxY)
                    maxY = newE.YValue;
            }
            #endregion
        }

        /// <summary>
        /// Sums into r the deposits minus withdrawals dated after preDt and on or before curDt, and
        /// returns every transaction in that window whatever its type. Because the window is open
        /// at the start, a transaction dated on a kept record falls only in the interval that ends
        /// there. Abs means the type alone sets the direction, and other types never change r.
        /// </summary>
        private List<CashTransaction> GetDepWithdrawCashTransAmount(out decimal r, DateTime preDt, DateTime curDt,
            IList<CashTransaction> allTrans)
        {
            r = 0;

            List<CashTransaction> transIn = new List<PriraTor.ObjectModel.CashTransaction>();

            foreach (CashTransaction t in allTrans)
            {
                if (t.Date > preDt && t.Date <= curDt)
                {
                    if (t.Type == CashTransaction.CashTransactionType.Deposit)
                    {
                        r = r + System.Math.Abs(t.ValueInBase);
                    }

                    if (t.Type == CashTransaction.CashTransactionType.Withdraw)
                    {
                        r = r - System.Math.Abs(t.ValueInBase);
                    }

                    transIn.Add(t);
                }
            }

            return transIn;
        }

        /// <summary>
        /// Flips the toggle and rebuilds at once, so the new setting shows without reopening the
        /// panel.
        /// </summary>
        private void onIncludeDepAndWith(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {            
            if (this._includeDW)
                this.SetIncludeDW(false);
            else
                this.SetIncludeDW(true);

            this.__ncadb8f8b04990fd45df4193a();
        }

        private bool GetIncludeDW()
        {
            return this._includeDW;
        }

        private void SetIncludeDW(bool _newValue)
        {
            this._includeDW = _newValue;
        }
        #endregion

        #region Context Menu Stripe open
        private void EquityGainOrLossChartDockContent_Opening(object sender,
                                                              System.ComponentModel.CancelEventArgs e)
        {
            // Sets the check mark from the current flag before the menu shows.
            this.barCheckItemIncludeDW.Checked = this.GetIncludeDW();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null) components.Dispose();
            
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Styles the chart, puts the check item on the popup menu and wires both bar items to
        /// onIncludeDepAndWith. BeginInit and EndInit bracket the changes to _theChart and
        /// _popupMenu, and F1 passes the "Equity gain or loss" topic to es.dmq.
        /// </summary>
        private void InitializeComponent()
        {
            dotnetCHARTING.WinForms.BoxHeaderOptions legendHeaderOptions = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            dotnetCHARTING.WinForms.BoxHeaderOptions titleHeaderOptions = new dotnetCHARTING.WinForms.BoxHeaderOptions();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EquityGainOrLossChartDockContent));
            this.includeDepAndWithToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.barButtonItemIncludeDW = new DevExpress.XtraBars.BarButtonItem();
            this.barCheckItemIncludeDW = new DevExpress.XtraBars.BarCheckItem();
            ((System.ComponentModel.ISupportInitialize)(this._theChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // DNChart
            // 
            this._theChart.Background.Color = System.Drawing.Color.White;
            this._theChart.ChartArea.Background.Color = System.Drawing.Color.FromArgb(232, 235, 238);
            this._theChart.ChartArea.CornerTopLeft = dotnetCHARTING.WinForms.BoxCorner.Square;
            this._theChart.ChartArea.DefaultElement.DefaultSubValue.Line.Color = System.Drawing.Color.FromArgb(93, 28, 59);
            this._theChart.ChartArea.DefaultElement.DefaultSubValue.Visible = true;
            this._theChart.ChartArea.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this._theChart.ChartArea.InteriorLine.Color = System.Drawing.Color.LightGray;
            this._theChart.ChartArea.Label.Font = new System.Drawing.Font("Tahoma", 8F);
            this._theChart.ChartArea.LegendBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            this._theChart.ChartArea.LegendBox.CornerBottomRight = dotnetCHARTING.WinForms.BoxCorner.Cut;
            this._theChart.ChartArea.LegendBox.DefaultEntry.DividerLine.Color = System.Drawing.Color.Empty;
            legendHeaderOptions.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            legendHeaderOptions.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.Two;
            legendHeaderOptions.Label.Alignment = System.Drawing.StringAlignment.Center;
            legendHeaderOptions.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            legendHeaderOptions.Line.Color = System.Drawing.Color.Gray;
            legendHeaderOptions.Shadow.Color = System.Drawing.Color.Transparent;
            this._theChart.ChartArea.LegendBox.Header = legendHeaderOptions;
            this._theChart.ChartArea.LegendBox.HeaderEntry.DividerLine.Color = System.Drawing.Color.Gray;
            this._theChart.ChartArea.LegendBox.HeaderEntry.Name = "Name";
            this._theChart.ChartArea.LegendBox.HeaderEntry.SortOrder = -1;
            this._theChart.ChartArea.LegendBox.HeaderEntry.Value = "Value";
            this._theChart.ChartArea.LegendBox.HeaderEntry.Visible = false;
            this._theChart.ChartArea.LegendBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this._theChart.ChartArea.LegendBox.LabelStyle.Font = new System.Drawing.Font("Trebuchet MS", 8F);
            this._theChart.ChartArea.LegendBox.Line.Color = System.Drawing.Color.Gray;
            this._theChart.ChartArea.LegendBox.Padding = 4;
            this._theChart.ChartArea.LegendBox.Position = dotnetCHARTING.WinForms.LegendBoxPosition.Top;
            this._theChart.ChartArea.LegendBox.Shadow.ExpandBy = 2F;
            this._theChart.ChartArea.LegendBox.Visible = true;
            this._theChart.ChartArea.Line.Color = System.Drawing.Color.Gray;
            this._theChart.ChartArea.Shadow.Color = System.Drawing.Color.FromArgb(180, 100, 100, 100);
            this._theChart.ChartArea.Shadow.Depth = 1;
            this._theChart.ChartArea.Shadow.ExpandBy = 2F;
            this._theChart.ChartArea.StartDateOfYear = new System.DateTime(0L);
            this._theChart.ChartArea.TitleBox.Background.Color = System.Drawing.Color.FromArgb(255, 255, 219);
            titleHeaderOptions.Background.Color = System.Drawing.Color.FromArgb(200, 255, 255, 255);
            titleHeaderOptions.Background.ShadingEffectMode = dotnetCHARTING.WinForms.ShadingEffectMode.Two;
            titleHeaderOptions.Label.Alignment = System.Drawing.StringAlignment.Center;
            titleHeaderOptions.Label.Font = new System.Drawing.Font("Tahoma", 7.5F, System.Drawing.FontStyle.Bold);
            titleHeaderOptions.Line.Color = System.Drawing.Color.Gray;
            titleHeaderOptions.Shadow.Color = System.Drawing.Color.Transparent;
            this._theChart.ChartArea.TitleBox.Header = titleHeaderOptions;
            this._theChart.ChartArea.TitleBox.InteriorLine.Color = System.Drawing.Color.FromArgb(70, 128, 128, 128);
            this._theChart.ChartArea.TitleBox.Label.Color = System.Drawing.Color.FromArgb(97, 45, 38);
            this._theChart.ChartArea.TitleBox.Label.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this._theChart.ChartArea.TitleBox.Label.LineAlignment = System.Drawing.StringAlignment.Center;
            this._theChart.ChartArea.TitleBox.Line.Color = System.Drawing.Color.Gray;
            this._theChart.ChartArea.TitleBox.Position = dotnetCHARTING.WinForms.TitleBoxPosition.FullWithLegend;
            this._theChart.ChartArea.TitleBox.Shadow.ExpandBy = 2F;
            this._theChart.ChartArea.TitleBox.Visible = true;
            this._theChart.ChartArea.XAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(230, 230, 230);
            this._theChart.ChartArea.XAxis.DefaultTick.Line.Length = 3;
            this._theChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Start = new System.DateTime(0L);
            this._theChart.ChartArea.XAxis.MinorTimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Seconds;
            this._theChart.ChartArea.XAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Minutes;
            this._theChart.ChartArea.XAxis.TimeIntervalAdvanced.Start = new System.DateTime(0L);
            this._theChart.ChartArea.XAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this._theChart.ChartArea.XAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Minutes;
            this._theChart.ChartArea.XAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this._theChart.ChartArea.XAxis.ZeroTick.Line.Length = 3;
            this._theChart.ChartArea.YAxis.DefaultTick.GridLine.Color = System.Drawing.Color.FromArgb(198, 198, 198);
            this._theChart.ChartArea.YAxis.DefaultTick.Line.Length = 3;
            this._theChart.ChartArea.YAxis.TimeInterval = dotnetCHARTING.WinForms.TimeInterval.Minutes;
            this._theChart.ChartArea.YAxis.TimeIntervalAdvanced.Start = new System.DateTime(0L);
            this._theChart.ChartArea.YAxis.TimeIntervalAdvanced.TimeSpan = System.TimeSpan.Parse("00:00:00");
            this._theChart.ChartArea.YAxis.TimeIntervalAdvanced.Unit = dotnetCHARTING.WinForms.TimeInterval.Minutes;
            this._theChart.ChartArea.YAxis.ZeroTick.GridLine.Color = System.Drawing.Color.Red;
            this._theChart.ChartArea.YAxis.ZeroTick.Line.Length = 3;
            this._theChart.DefaultElement.DefaultSubValue.Visible = true;
            this._theChart.DefaultElement.LegendEntry.DividerLine.Color = System.Drawing.Color.Empty;
            this._theChart.DefaultShadow.ExpandBy = 2F;
            this._theChart.NoDataLabel.Text = "No Data";
            resources.ApplyResources(this._theChart, "DNChart");
            this._theChart.ToolTipTemplate = "";
            // 
            // popup menu
            // 
            this._popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemIncludeDW, true)});
            // 
            // includeDepAndWithToolStripMenuItem
            // 
            this.includeDepAndWithToolStripMenuItem.Name = "includeDepAndWithToolStripMenuItem";
            resources.ApplyResources(this.includeDepAndWithToolStripMenuItem, "includeDepAndWithToolStripMenuItem");
            this.includeDepAndWithToolStripMenuItem.Tag = "IncludeDW";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // barButtonItemIncludeDW
            // 
            this.barButtonItemIncludeDW.Id = 30;
            this.barButtonItemIncludeDW.Name = "barButtonItemIncludeDW";
            this.barButtonItemIncludeDW.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.onIncludeDepAndWith);
            // 
            // barCheckItemIncludeDW
            // 
            resources.ApplyResources(this.barCheckItemIncludeDW, "barCheckItemIncludeDW");
            this.barCheckItemIncludeDW.Id = 30;
            this.barCheckItemIncludeDW.Name = "barCheckItemIncludeDW";
            this.barCheckItemIncludeDW.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.onIncludeDepAndWith);
            // 
            // EquityGainOrLossChartDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "EquityGainOrLossChartDockContent";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler((sender, hlpevent) =>
            {
                es.dmq(this, "Equity gain or loss");
            });
            ((System.ComponentModel.ISupportInitialize)(this._theChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._popupMenu)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
    #endregion
}
