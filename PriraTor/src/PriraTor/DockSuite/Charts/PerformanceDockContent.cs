/*
 * Renders a performance report for the currently filtered trading data as HTML inside a WebBrowser
 * that sits in a scrollable panel. A filter change or a skin change calls ReDraw. ReDraw snapshots
 * positions, cash transactions and equity points on a worker thread, then builds and assigns the
 * markup on the UI thread. CreateDocumentText writes one or more equity-based summaries, then a
 * realized summary over closed positions, then a detailed total/long/short/spread table, all
 * through the shared row and cell writers. The colour fields and the format culture are shared
 * state that ReDraw refreshes before each render and that the summary methods read. When the page
 * finishes loading, the scroll panel's minimum size is set from the page body.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.UI;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Calculations;
using PriraTor.Common;
using PriraTor.Configuration;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DockSuite.Charts
{
    /// <summary>
    /// A report panel whose content is a WebBrowser inside a scrollable control. Each redraw
    /// replaces the whole HTML document rather than updating single values in it, so every figure
    /// on screen comes from the same snapshot of filtered data.
    /// </summary>
    internal class PerformanceDockContent : ReportBaseDockContent
    {
        #region Private variables

        /// <summary>
        /// Colour for positive figures. It starts as blue, and ReDraw replaces it with ProfitColor
        /// from LookAndFeelSettings before any HTML is built.
        /// </summary>
        private Color _ProfitColor = Color.Blue;

        /// <summary>
        /// Colour for negative figures, and also for rates that are null or exactly zero. It is red
        /// until ReDraw loads LossColor from LookAndFeelSettings.
        /// </summary>
        private Color _LossColor = Color.Red;

        /// <summary>
        /// Colour for neutral rows such as equity amounts, counts, cash-flow totals and holding
        /// times. ReDraw overwrites the DefaultFlatColor start value with ChartColors.FlatColor on
        /// every call.
        /// </summary>
        private Color _FlatColor = ChartColors.DefaultFlatColor();

        /// <summary>
        /// Culture used for every currency ("C"), percent ("P") and fixed-point ("F02") string in
        /// the report. It is set in the constructor and read again at the start of ReDraw, so a
        /// change of culture shows up on the next redraw.
        /// </summary>
        private IFormatProvider _Format;

        private readonly IPositionCalculationService _PositionCalculationService;

        private readonly ITradeDatabaseService _TradeDatabaseService;

        /// <summary>
        /// Used only to load all accounts, and only when the report is split into one summary per
        /// account.
        /// </summary>
        private readonly IAccountDatabaseService _AccountDatabaseService;

        /// <summary>
        /// Supplies the calculation scope that wraps the three data reads in ReDraw's worker task.
        /// </summary>
        private readonly IDatabaseCalculationService _DatabaseCalculationService;

        /// <summary>
        /// Source of LookAndFeelSettings. The settings are read in ReDraw for the colour fields and
        /// read again in CreatePerformanceDetailed for its local colours.
        /// </summary>
        private readonly ISettingsService _SettingsService;

        /// <summary>
        /// Computes deposits, annualized gains, holding times, expectation, profit factor and
        /// streak counts for the summary and detailed tables. The rest of the arithmetic is done
        /// inline in this class.
        /// </summary>
        private readonly IPerformanceMetricsEngine _PerformanceMetricsEngine;

        /// <summary>
        /// Turns the filtered positions into IPositionView objects, which are the input for both
        /// the realized summary and the detailed table.
        /// </summary>
        private readonly IViewFactory _ViewFactory;
        #endregion Private variables

        #region Constructor
        /// <summary>
        /// Stores the injected services and builds the designer controls. The update service goes
        /// to the base class. No report is drawn here; the first drawing happens when ReDraw is
        /// called through a filter or skin change, or by the base.
        /// </summary>
        public PerformanceDockContent(
            IPositionCalculationService positionCalculationService, 
            IAccountDatabaseService accountDatabaseService, 
            IDatabaseCalculationService databaseCalculationService, 
            ITradeDatabaseService tradeDatabaseService,
            ISettingsService settingsService,
            IViewFactory viewFactory,
            IPerformanceMetricsEngine performanceMetricsEngine,
            IUpdateService updateService)
            : base(updateService)
        {
            _PositionCalculationService = positionCalculationService;
            _TradeDatabaseService = tradeDatabaseService;
            _AccountDatabaseService = accountDatabaseService;
            _DatabaseCalculationService = databaseCalculationService;
            _SettingsService = settingsService;
            _ViewFactory = viewFactory;
            _PerformanceMetricsEngine = performanceMetricsEngine;
            // InitializeComponent must run before the lines below, because it creates webBrowser
            // and xtraScrollableControl1, which those lines configure. Moving this call down would
            // leave them null.
            InitializeComponent();

            _Format = AppState.BaseFormatCulture;

            xtraScrollableControl1.VerticalScroll.Enabled = true;
            // Browser shortcuts and the browser's built-in context menu are switched off. The
            // designer assigns contextMenuStrip1 to the browser instead, and it offers only print
            // and print preview.
            this.webBrowser.WebBrowserShortcutsEnabled = false;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            // Once a document has finished loading, the handler sizes the scroll panel to the
            // page. This subscription and the skin handler on the next line are removed again in
            // CleanUp.
            this.webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
            // With this registration every skin change triggers a full ReDraw, which reloads the
            // colours and rebuilds the whole page.
            AppState.AddSkinChangedHandler(GUIService_LookAndFeelChanged);
        }
        #endregion Constructor

        #region Public methods

        /// <summary>
        /// The whole report is rebuilt with the new filter. Nothing is cached between redraws, so
        /// each call reads the data again.
        /// </summary>
        public override void OnFilterChanged()
        {
            this.ReDraw();
        }
        #endregion Public methods

        #region Private methods

        /// <summary>
        /// The data is read on a worker thread inside a calculation scope. The HTML is built and
        /// assigned on the UI thread through PostToUi, because the WebBrowser can only be touched
        /// from the UI thread. Colours and the format culture are re-read on each call so that a
        /// skin change shows up when the report is redrawn.
        /// </summary>
        protected override void ReDraw()
        {
            // ReDraw can be reached from events after the panel or its browser has been disposed.
            // Returning here avoids starting a worker task whose result could never be shown.
            if (this.IsDisposed || this.webBrowser == null)
                return;
            if (this.webBrowser.IsDisposed)
                return;

            _Format = AppState.BaseFormatCulture;
            // EnsureSettings is called once for each colour, and both results are cast to
            // LookAndFeelSettings. The fields are updated before the task starts, so the rendering
            // callback reads the new values.
            _ProfitColor = ((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ProfitColor;
            _LossColor = ((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).LossColor;
            _FlatColor = ChartColors.FlatColor();
				// The virtual account is read before the task starts, so the worker thread and the
				// rendering callback both use the same value.
				var virtualAccount = DataProvider.VirtualAccount;
            // The task is started and not awaited, so ReDraw returns at once. If two redraws
            // follow each other quickly, each one posts its own document assignment, and whichever
            // callback runs last decides what is shown.
            Task.Factory.StartNew(() =>
                                      {
                                          try
                                          {
                                              // All three reads happen inside this calculation
                                              // scope. The scope is disposed once the reads and
                                              // the PostToUi call have finished.
                                              using (_DatabaseCalculationService.StartCalculation())
                                              {
                                                  // The filtered sequences are turned into arrays on
                                                  // the worker thread. This makes the UI callback work
                                                  // on fixed snapshots and not re-run the filter
                                                  // queries on the UI thread.
                                                  PositionExt[] positions = DataProvider.FilterPositions().ToArray();
                                                  // These cash transactions are used by the equity
                                                  // summaries for deposits, withdrawals, income and
                                                  // fee totals, and as input to the IRR and
                                                  // time-weighted return calculations.
                                                  CashTransactionExt[] cashTransactions = DataProvider.FilterCashTransactions(false).ToArray();
                                                  // Equity points keep the order in which
                                                  // FilterEquities yields them.
                                                  // CreatePerformanceSummary takes the first and last
                                                  // of that order as the start and end points.
                                                  IEquity[] equities = DataProvider.FilterEquities().ToArray();
                                                  // The callback captures the three arrays and
                                                  // virtualAccount. CreatePerformanceDetailed still
                                                  // reads DataProvider.IsAllDateSelected and EndDate
                                                  // when it runs, so those two values are taken at
                                                  // render time rather than in this snapshot.
                                                  AppState.PostToUi(() =>
                                                                       {
                                                                           // This callback has its own catch, so a failure
                                                                           // while building the markup or assigning it to the
                                                                           // browser is reported from the UI side.
                                                                           try
                                                                           {
                                                                               // HtmlTextWriter wraps a StringWriter, so the whole
                                                                               // page is built in memory and then handed to the
                                                                               // browser as one string.
                                                                               using (var writer = new HtmlTextWriter(new StringWriter()))
                                                                               {
                                                                                   // The using blocks follow the element nesting: html
                                                                                   // first, then the head markup written as text, then
                                                                                   // body containing the report tables.
                                                                                   using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Html))
                                                                                   {
                                                                                       writer.Write(HtmlRendering.GetHeadMarkup());
                                                                                       using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Body))
                                                                                       {
                                                                                           CreateDocumentText(writer, positions, equities, cashTransactions, virtualAccount);
                                                                                       }
                                                                                   }
                                                                                   // The control can be disposed between the time the
                                                                                   // task is queued and the time this callback runs. In
                                                                                   // that case the built HTML is thrown away.
                                                                                   if (this.webBrowser.IsDisposed || this.webBrowser.Disposing)
                                                                                       return;

                                                                                   // When no document has been loaded yet, a
                                                                                   // placeholder is loaded and a new document is
                                                                                   // opened. Only after that is the real report text
                                                                                   // assigned.
                                                                                   if (this.webBrowser.Document == null)
                                                                                   {
                                                                                       this.webBrowser.DocumentText = "<HTML>Empty</HTML>";
                                                                                       // The null-conditional call skips OpenNew when
                                                                                       // Document is still null after the placeholder is
                                                                                       // assigned.
                                                                                       this.webBrowser.Document?.OpenNew(false);
                                                                                   }
                                                                                   // The writer is flushed so that the StringWriter
                                                                                   // holds all of the markup before its text is read.
                                                                                   writer.Flush();
                                                                                   // InnerWriter is the StringWriter created above, so
                                                                                   // ToString returns the complete page. Setting
                                                                                   // DocumentText starts a load that ends in
                                                                                   // webBrowser_DocumentCompleted, which resizes the
                                                                                   // scroll panel.
                                                                                   this.webBrowser.DocumentText = writer.InnerWriter.ToString();
                                                                               }
                                                                           }
                                                                           catch (Exception ex)
                                                                           {
                                                                               UiFeedbackHost.ShowExceptionReport(ex);
                                                                           }
                                                                       });
                                              }
                                          }
                                          catch (Exception ex)
                                          {
                                              // A failure in any of the data reads is reported
                                              // here, and in that case the callback is never
                                              // queued, so the browser keeps showing the previous
                                              // report.
                                              UiFeedbackHost.ShowExceptionReport(ex);
                                          }
                                      });
        }

        /// <summary>
        /// Chooses between one combined summary and one summary per account, then writes the
        /// realized summary and the detailed table. Example: positions in accounts 1 and 2 and a
        /// nonzero equity point in account 3 give accounts {1, 2, 3}, so three per-account tables
        /// are written before the position-based sections.
        /// </summary>
        private void CreateDocumentText(HtmlTextWriter writer, IEnumerable<PositionExt> positionList, IEnumerable<IEquity> totalEquities, IEnumerable<CashTransactionExt> cashTransactions, AccountExt virtualAccount)
        {
            // Equity points with a zero value are dropped here, so a zero reading neither counts
            // toward the account list nor becomes the first or last point of the summary. The
            // per-account branch below gets the unfiltered totalEquities instead, so zeros are
            // kept there.
            var totalEquityList = totalEquities.Where(p=> p.Value != 0).ToArray();
            long[] accounts;
            if (virtualAccount == null) 
            { 
                // With no virtual account, the report covers every account that has either a
                // position or a nonzero equity point in the filter. Union removes duplicates, so
                // an account present in both sources appears once.
                accounts = positionList.Select(p => p.AccountID).Distinct().Union(totalEquityList.Select(te => te.AccountID).Distinct()).ToArray(); 
            }
            else 
            { 
                // With a virtual account the list holds just that account's ID. Its count of one
                // sends the code to the single, untitled summary below.
                accounts = new long[]{virtualAccount.ID};
            }

            // With more than one account, one summary table is written per account. With exactly
            // one account, or with none, a single untitled summary covers all of the filtered
            // data.
            if (accounts.Count() > 1)
            {
                // Every account is loaded and keyed by ID, and each ID in the list is looked up
                // here. An ID with no matching account throws KeyNotFoundException, and the outer
                // catch in ReDraw reports it.
                var dicAccounts = _AccountDatabaseService.GetAll().ToDictionary(a => a.ID);
                // Each per-account table gets this account's equity points and cash transactions,
                // filtered lazily from the full sequences. Equity points keep their given order,
                // so first and last remain the earliest and latest when the input is sorted by
                // date.
                foreach (var accountID in accounts)
                    CreatePerformanceSummary(writer, dicAccounts[accountID], totalEquities.Where(eq => eq.AccountID == accountID),
                                             cashTransactions.Where(ct => ct.AccountID == accountID));
            }
            else
            {
                // The single summary gets the zero-filtered equity points and every cash
                // transaction. It is passed a null account, so no account name is added to its
                // title.
                CreatePerformanceSummary(writer, null, totalEquityList, cashTransactions);
            }

            // The views are turned into an array once. The realized summary filter and the
            // detailed table both read this same array rather than asking the factory again.
            IPositionView[] positionListAll;
            // Passing -1 as the last argument is the call used when no virtual account is
            // selected. Otherwise the virtual account's ID is passed.
            if (virtualAccount == null) { positionListAll = _ViewFactory.CreatePositionView(positionList, DateTime.Now, false, -1).ToArray(); }
            else { positionListAll = _ViewFactory.CreatePositionView(positionList, DateTime.Now, false, virtualAccount.ID).ToArray(); }

            // The position summary only counts closed positions. The detailed section gets the
            // full list, because its holding-time figures also use positions that are still open.
            CreatePerformanceSummaryByPositions(writer, positionListAll.Where(p => p.IsClosed), totalEquityList, cashTransactions);
            // Two line breaks separate the realized summary from the detailed table.
            writer.WriteBreak();
            writer.WriteBreak();
            CreatePerformanceDetailed(writer, positionListAll);
        }

        /// <summary>
        /// Writes one equity-based summary table. A null account means the table has no
        /// account-name suffix. The start and end points are the first and last items of
        /// totalEquityList in the order given, so the caller must pass them sorted by date.
        /// </summary>
        private void CreatePerformanceSummary(HtmlTextWriter writer, AccountExt account, IEnumerable<IEquity> totalEquityList,
                                              IEnumerable<CashTransactionExt> cashTransactions)
        {
            // The table starts with a subtitle cell spanning four columns, followed by two-cell
            // label/value rows written by WriteReportTableRow.
            using (new HtmlRendering.HtmlTableScope(writer))
            {
                using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "subtitle");
                    writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "4");
                    using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Td))
                    {
				var name = string.Empty;
                // The title is the localized heading, plus " - " and the account name when an
                // account is given. Example: an account named Main gives the heading followed by "
                // - Main".
                if (account != null) name = string.Format(" - {0}", account.Name);
				writer.Write(StringResources.GetPfPerformanceSummaryBasedOnTotalEquity() + name);
                    }
                    // The equity figures need at least two points. With one point only the
                    // starting equity is shown, and with none every figure shows as N/A.
                    if (totalEquityList.Count() > 1)
                    {
                        // First and end are chosen by position, not by date. Count, First and Last
                        // each enumerate the sequence again when it is a lazy Where, as in the
                        // per-account call.
                        IEquity first = totalEquityList.First();
                        IEquity end = totalEquityList.Last();
                        WriteReportTableRow(writer, StringResources.GetPfStartingTotalEquity() + " (" + first.Date.ToString("d") + ")",
                                                   first.Value.ToString("C", _Format), false, _FlatColor);
                        WriteReportTableRow(writer, StringResources.GetPfEndingtotalEquity() + " (" + end.Date.ToString("d") + ")",
                                                   end.Value.ToString("C", _Format), false, _FlatColor);
                        // Deposits come from the metrics engine, which also receives the first
                        // equity point. Withdrawals are computed directly from the same cash
                        // transactions on the next line.
                        var deposits = _PerformanceMetricsEngine.GetDeposits(cashTransactions, first);
                        // Withdrawals are added up as absolute values, so they count as positive
                        // amounts whatever the sign stored in ValueInBase.
                        var withdraws = cashTransactions.Where(ct => ct.Type == CashTransactionType.Withdraw).Select(ct => Math.Abs(ct.ValueInBase)).Sum();
                        // A deposit or withdrawal row appears only when there is at least one cash
                        // transaction and its own total is nonzero.
                        if (cashTransactions.Count() != 0)
                        {
                            if (deposits != 0)
                                WriteReportTableRow(writer, StringResources.GetPfDeposits(), deposits.ToString("C", _Format), false, _FlatColor);
                            if (withdraws != 0)
                                WriteReportTableRow(writer, StringResources.GetPfWithdraws(), withdraws.ToString("C", _Format), false, _FlatColor);
                        }
                        // Net profit is the change in equity minus money that came in and plus
                        // money that went out. Example: start 10,000, end 12,500, deposits 2,000
                        // and withdrawals 500 give 12,500 - 10,000 - 2,000 + 500 = 1,000.
                        decimal absoluteProfit = (end.Value - first.Value - deposits + withdraws);
                        WriteReportTableRow(writer, StringResources.GetPfNetProfit(),
                                                   absoluteProfit.ToString("C", _Format), true, absoluteProfit > 0 ? _ProfitColor : _LossColor);

                        IEquity[] equity1 = totalEquityList.ToArray();
                        CashTransactionExt[] transactionArray = cashTransactions.ToArray();
                        // InternalRateOfReturn gets array copies of the equity points and cash
                        // transactions. A null result leaves arg null as well, and both IRR rows
                        // then show N/A.
                        decimal? irr = new InternalRateOfReturn(equity1, transactionArray).Calculate();
                        decimal? arg = null;
                        if (irr.HasValue)
                        {
                            // The IRR is turned into a growth factor (1 + rate) before it is
                            // annualized between the first and last equity dates. Example: an IRR
                            // of 0.05 is passed in as 1.05.
                            arg = _PerformanceMetricsEngine.GetAnnualizedGain(irr.Value + 1, first.Date, end.Date);
                        }
                        IEquity[] equities = totalEquityList.ToArray();
                        CashTransactionExt[] transactions = cashTransactions.ToArray();
                        // The time-weighted return is built from a second pair of arrays that hold
                        // the same data as the IRR input.
                        decimal? twrr = new TimeWeightedRateOfReturn(equities, transactions).Calculate();
                        decimal? gains = null;
                        if (twrr.HasValue)
                        {
                            // As with the IRR, 1 is added before annualizing. Example: a TWRR of
                            // -0.1 is passed in as 0.9.
                            gains = _PerformanceMetricsEngine.GetAnnualizedGain(twrr.Value + 1, first.Date, end.Date);
                        }

                        WriteReportTableRow(writer, StringResources.GetPfNetProfitPercentage() + " (" + StringResources.GetPfIrr() + ")",
                                                   irr.HasValue ? irr.Value.ToString("P", _Format) : StringResources.GetPfNa(), false, irr > 0 ? _ProfitColor : _LossColor);
                        WriteReportTableRow(writer, StringResources.GetPfAnnualizedGain() + " (" + StringResources.GetPfIrr() + ")",
                                                   arg.HasValue ? arg.Value.ToString("P", _Format) : StringResources.GetPfNa(), false, arg >0 ? _ProfitColor : _LossColor);
                        WriteReportTableRow(writer, StringResources.GetPfNetProfitPercentage() + " (" + StringResources.GetPfTwr() + ")",
                                                   twrr.HasValue ? twrr.Value.ToString("P", _Format) : StringResources.GetPfNa(), false, twrr > 0 ? _ProfitColor : _LossColor);
                        WriteReportTableRow(writer, StringResources.GetPfAnnualizedGain() + " (" + StringResources.GetPfTwr() + ")",
                                                   gains.HasValue ? gains.Value.ToString("P", _Format) : StringResources.GetPfNa(), false, gains > 0 ? _ProfitColor : _LossColor);
                    }
                    else
                    {
                        if (totalEquityList.Count() == 1)
                        {
                            WriteReportTableRow(writer, StringResources.GetPfStartingTotalEquity() + " (" + totalEquityList.First().Date.ToString("d") + ")",
                                totalEquityList.First().Value.ToString("C", _Format), false, _FlatColor);
                        }
                        else
                        {
                            WriteReportTableRow(writer, StringResources.GetPfStartingTotalEquity(), StringResources.GetPfNa(), false, _FlatColor);
                        }
                        // The N/A rows use the plain labels without the IRR or TWR suffixes. The
                        // net-profit row stays bold, as in the branch with two or more points.
                        WriteReportTableRow(writer, StringResources.GetPfEndingtotalEquity(), StringResources.GetPfNa(), false, _FlatColor);
                        WriteReportTableRow(writer, StringResources.GetPfNetProfit(), StringResources.GetPfNa(), true, _FlatColor);
                        WriteReportTableRow(writer, StringResources.GetPfNetProfitPercentage(), StringResources.GetPfNa(), false, _FlatColor);
                        WriteReportTableRow(writer, StringResources.GetPfAnnualizedGain(), StringResources.GetPfNa(), false, _FlatColor);
                    }
            
                    // These cash-flow totals are shown only when they are nonzero. They keep the
                    // sign stored in ValueInBase, unlike the withdrawals above.
                    var dividends = cashTransactions.Where(ct => ct.Type == CashTransactionType.Dividend || ct.Type == CashTransactionType.DividendInLieu).Sum(ct => ct.ValueInBase);
                    var swap = cashTransactions.Where(ct => ct.Type == CashTransactionType.Swap).Sum(ct => ct.ValueInBase);
                    var tax = cashTransactions.Where(ct => ct.Type == CashTransactionType.Tax).Sum(ct => ct.ValueInBase);
                    var otherFees = cashTransactions.Where(ct => ct.Type == CashTransactionType.OtherFees).Sum(ct => ct.ValueInBase);
                    // Interest received and interest paid go into one total, so their stored signs
                    // decide the net amount shown. The bond interest line below works the same
                    // way.
                    var interest = cashTransactions.Where(ct => ct.Type == CashTransactionType.Interest || ct.Type == CashTransactionType.InterestPaid).Sum(ct => ct.ValueInBase);
                    var bondInterest = cashTransactions.Where(ct => ct.Type == CashTransactionType.BondInterest || ct.Type == CashTransactionType.BondInterestPaid).Sum(ct => ct.ValueInBase);
                    var advisorFees = cashTransactions.Where(ct => ct.Type == CashTransactionType.AdvisorFees).Sum(ct => ct.ValueInBase);
                    // Each total row is written only when its sum is nonzero, so entries that
                    // cancel each other out are hidden too. Example: dividends of 100 and -100 add
                    // up to 0, and no row is written.
                    if (dividends != 0)
                        WriteReportTableRow(writer, StringResources.GetPfDividends() + " : ", dividends.ToString("C", _Format), false,_FlatColor);
                    if (interest != 0)
                        WriteReportTableRow(writer, StringResources.GetPfInterest() + ": ", interest.ToString("C", _Format), false, _FlatColor);
                    if (bondInterest != 0)
                        WriteReportTableRow(writer, StringResources.GetPfBondInterest() + ": ", bondInterest.ToString("C", _Format), false, _FlatColor);
                    if (swap != 0)
                        WriteReportTableRow(writer, StringResources.GetPfSwap() + ": ", swap.ToString("C", _Format), false, _FlatColor);
                    if (tax != 0)
                        WriteReportTableRow(writer, StringResources.GetPfTax() + ": ", tax.ToString("C", _Format), false, _FlatColor);
                    if (otherFees != 0)
                        WriteReportTableRow(writer, StringResources.GetPfOtherFees() + ": ", otherFees.ToString("C", _Format), false, _FlatColor);
                    if (advisorFees != 0)
                        WriteReportTableRow(writer, StringResources.GetPfAdvisorFees() + ": ", advisorFees.ToString("C", _Format), false, _FlatColor);
                }
            }

            // Two breaks after the table separate it from the next summary or section.
            writer.WriteBreak();
            writer.WriteBreak();
        }

        /// <summary>
        /// Writes realized figures for the closed positions passed in. The percentage rows are
        /// measured against the first equity point.
        /// </summary>
        private void CreatePerformanceSummaryByPositions(HtmlTextWriter writer, IEnumerable<IPositionView> positionList,
                                                         IEnumerable<IEquity> totalEquityList,
                                                         IEnumerable<ICashTransaction> cashTransactions)
        {
            using (new HtmlRendering.HtmlTableScope(writer))
            {
                using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "subtitle");
                    writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "4");
                    using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Td))
                    {
                        writer.Write(StringResources.GetPfPerformanceSummaryBasedOnPositions());
                    }
                }

                // Three sums over the closed positions passed in, all in base currency: profit,
                // commission and net profit. An empty list gives zero for each.
                decimal profitLoss = positionList.Sum(pos => pos.ProfitInBase);
                // decimal.MinValue marks a percentage that could not be worked out. This happens
                // when there is no equity point or the first one is zero. Its row is then left
                // out.
                decimal relProfit = decimal.MinValue;
                decimal totalBrokerage = positionList.Sum(pos => pos.CommissionInBase);
                decimal profit = positionList.Sum(pos => pos.NetProfitInBase);
                decimal relNetProfit = decimal.MinValue;
                // totalEquityList is the zero-filtered list from CreateDocumentText, so its first
                // point is nonzero whenever one exists. The zero check still keeps the division
                // from ever running on zero.
                if (totalEquityList.Count() > 0 && totalEquityList.First().Value != 0)
                {
                    // Example: a realized profit of 1,500 against a first equity of 10,000 gives
                    // 0.15, which is shown as 15%.
                    relProfit = profitLoss / totalEquityList.First().Value;
                    relNetProfit = profit / totalEquityList.First().Value;
                }

                // A realized profit of exactly zero gets the profit colour, because this method
                // tests >= 0, unlike the net-profit row of the equity summary, which tests > 0.
                WriteReportTableRow(writer, StringResources.GetPfRealizedProfit(), profitLoss.ToString("C", _Format), true, profitLoss >= 0? _ProfitColor : _LossColor);
                if (relProfit != decimal.MinValue)
                    WriteReportTableRow(writer, StringResources.GetPfRealizedProfitPercentage(), relProfit.ToString("P", _Format), false, relProfit >= 0 ? _ProfitColor : _LossColor);
                // Commission is listed only when its total is nonzero. Both realized-profit rows
                // are always written, even with no positions.
                if (totalBrokerage != 0)
                    WriteReportTableRow(writer, StringResources.GetPfCommission(), totalBrokerage.ToString("C", _Format), false, _FlatColor);
                WriteReportTableRow(writer, StringResources.GetPfRealizedNetProfit(), profit.ToString("C", _Format), true, profit >= 0 ? _ProfitColor : _LossColor);
                if (relNetProfit != decimal.MinValue)
                    WriteReportTableRow(writer, StringResources.GetPfRealizedNetProfitPercentage(), relNetProfit.ToString("P", _Format), false, relNetProfit >= 0 ? _ProfitColor : _LossColor);
            }
        }

        /// <summary>
        /// Builds the detailed table with columns for total, long, short and, only when spread
        /// positions exist, spread. Each direction-based statistic uses closed positions only.
        /// </summary>
        private void CreatePerformanceDetailed(HtmlTextWriter writer, IEnumerable<IPositionView> positionListAll)
        {
            IPositionView[] posLong;
            IPositionView[] posShort;
            IPositionView[] posSpread;
            // All direction filters, counts and sums below work on this closed-only array.
            // positionListAll is used again only for the two holding-time calls.
            IPositionView[] positionList =
                positionListAll.Where(p => p.IsClosed).ToArray();
            LookAndFeelSettings lookAndFeel = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            // These locals hide the fields of the same name, so this method uses freshly loaded
            // colours whatever the fields currently hold.
            var _ProfitColor = lookAndFeel.ProfitColor;
            var _LossColor = lookAndFeel.LossColor;

            // Each closed position goes into the array matching its LongOrShort value. These
            // arrays feed the per-direction engine calls and R-multiple averages.
            posLong = positionList.Where(pos => pos.LongOrShort == PositionDirection.Long).ToArray();
            posShort = positionList.Where(pos => pos.LongOrShort == PositionDirection.Short).ToArray();
            posSpread = positionList.Where(pos => pos.LongOrShort == PositionDirection.Spread).ToArray();
            // The spread header column and every spread cell are written only when at least one
            // closed spread position exists. This keeps the columns of each row in line with the
            // header.
            bool spreadPresent = ArrayHelper.IsNotEmpty(posSpread);

            using (new HtmlRendering.HtmlBlockScope(writer))
            {
                using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "subtitle");
                    writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "9");

                    using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Td))
                    {
                        writer.Write(StringResources.GetPfPerformanceDetailed());
                    }
                }

                using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
                {
                    // An empty header cell sits above the label column, so the header lines up
                    // with the data rows.
                    using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Th))
                    {
                        writer.Write("");
                    }
                    // Align is added right before each Th, so it applies only to that header cell.
                    writer.AddAttribute(HtmlTextWriterAttribute.Align, "right");
                    using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Th))
                    {
                        writer.Write(StringResources.GetPfTotal());
                    }
                    writer.AddAttribute(HtmlTextWriterAttribute.Align, "right");
                    using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Th))
                    {
                        writer.Write(StringResources.GetPfLong());
                    }
                    writer.AddAttribute(HtmlTextWriterAttribute.Align, "right");
                    using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Th))
                    {
                        writer.Write(StringResources.GetPfShort());
                    }
                    if (spreadPresent)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Align, "right");
                        using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Th))
                        {
                            writer.Write(StringResources.GetPfSpread());
                        }
                    }
                }

                // Gross gain and gross loss for each direction. Positive and negative net profits
                // are summed separately, and zero-profit positions add to neither.
                decimal positiveLongGain = positionList.Where(pos => pos.LongOrShort == PositionDirection.Long && pos.NetProfitInBase > 0).Sum(pos => pos.NetProfitInBase);
                decimal positiveShortGain = positionList.Where(pos => pos.LongOrShort == PositionDirection.Short && pos.NetProfitInBase > 0).Sum(pos => pos.NetProfitInBase);
                decimal positiveSpreadGain = positionList.Where(pos => pos.LongOrShort == PositionDirection.Spread && pos.NetProfitInBase > 0).Sum(pos => pos.NetProfitInBase);
                decimal negativeLongGain = positionList.Where(pos => pos.LongOrShort == PositionDirection.Long && pos.NetProfitInBase < 0).Sum(pos => pos.NetProfitInBase);
                decimal negativeShortGain = positionList.Where(pos => pos.LongOrShort == PositionDirection.Short && pos.NetProfitInBase < 0).Sum(pos => pos.NetProfitInBase);
                decimal negativeSpreadGain = positionList.Where(pos => pos.LongOrShort == PositionDirection.Spread && pos.NetProfitInBase < 0).Sum(pos => pos.NetProfitInBase);

                // Each direction is split into won, flat and lost counts by the sign of
                // NetProfitInBase. For each direction the three counts add up to its number of
                // closed positions.
                int wonLong = positionList.Count(pos => pos.LongOrShort == PositionDirection.Long && pos.NetProfitInBase > 0);
                int flatLong = positionList.Count(pos => pos.LongOrShort == PositionDirection.Long && pos.NetProfitInBase == 0);
                int lostLong = positionList.Count(pos => pos.LongOrShort == PositionDirection.Long && pos.NetProfitInBase < 0);
                int wonShort = positionList.Count(pos => pos.LongOrShort == PositionDirection.Short && pos.NetProfitInBase > 0);
                int flatShort = positionList.Count(pos => pos.LongOrShort == PositionDirection.Short && pos.NetProfitInBase == 0);
                int lostShort = positionList.Count(pos => pos.LongOrShort == PositionDirection.Short && pos.NetProfitInBase < 0);
                int wonSpread = positionList.Count(pos => pos.LongOrShort == PositionDirection.Spread && pos.NetProfitInBase > 0);
                int flatSpread = positionList.Count(pos => pos.LongOrShort == PositionDirection.Spread && pos.NetProfitInBase == 0);
                int lostSpread = positionList.Count(pos => pos.LongOrShort == PositionDirection.Spread && pos.NetProfitInBase < 0);

                // Example: 4 wins, 1 flat and 2 losses among long positions, plus 3 short
                // positions and no spreads, give countLong 7, countShort 3 and totalpos 10.
                int countLong = lostLong + flatLong + wonLong;
                int countShort = lostShort + flatShort + wonShort;
                int countSpread = wonSpread + flatSpread + lostSpread;
                int totalpos = countLong + countShort + countSpread;

                // The count row is always written, even when every count is zero, so an empty
                // filter still shows a table with a header and one row.
                WriteDetailReportTableRow(writer, StringResources.GetPfNumberOfPositions(), totalpos.ToString(), countLong.ToString(),
                    countShort.ToString(), countSpread.ToString(),
                    true, _FlatColor, spreadPresent);

                // With no closed positions only the count row is written. The remaining rows would
                // all be empty.
                if (totalpos != 0)
                {
                    // Longest holding time per column, written as day/hour/minute text. A span
                    // shorter than a minute shows as an empty cell rather than zero.
                    TimeSpan maxperiodbase = TimeSpan.Zero, maxperiodlong = TimeSpan.Zero, maxperiodshort = TimeSpan.Zero, maxperiodspread = TimeSpan.Zero;
                    // The holding-time figures get the full position list together with the
                    // date-range settings, so they are not limited to closed positions.
                    _PerformanceMetricsEngine.GetLongestPositionHoldingTime(out maxperiodbase, out maxperiodlong, out maxperiodshort, out maxperiodspread, positionListAll, DataProvider.IsAllDateSelected, DataProvider.EndDate);
                    WriteDetailReportTableRow(writer, StringResources.GetPfLongestPositionHoldingTime(), TimeSpanToString(maxperiodbase), TimeSpanToString(maxperiodlong), TimeSpanToString(maxperiodshort), TimeSpanToString(maxperiodspread), false, _FlatColor, spreadPresent);

                    TimeSpan averageperiodbase = TimeSpan.Zero, averageperiodlong = TimeSpan.Zero, averageperiodspread = TimeSpan.Zero, averageperiodshort = TimeSpan.Zero;
                    // This call takes its out arguments in the order base, long, spread, short.
                    // The row below writes them in the order long, short, spread.
                    _PerformanceMetricsEngine.GetAveragePositionHoldingTime(out averageperiodbase, out averageperiodlong, out averageperiodspread, out averageperiodshort, positionListAll, DataProvider.IsAllDateSelected, DataProvider.EndDate);
                    WriteDetailReportTableRow(writer, StringResources.GetPfAveragePositionsHoldingTime(), TimeSpanToString(averageperiodbase), TimeSpanToString(averageperiodlong), TimeSpanToString(averageperiodshort), TimeSpanToString(averageperiodspread), false, _FlatColor, spreadPresent);

                    // Expectation is computed once over all closed positions and once for each
                    // direction array, so the total column is computed directly, not averaged from
                    // the direction figures.
                    decimal ExpectationBase = _PerformanceMetricsEngine.Expectation(positionList);
                    decimal ExpectationBaseLong = _PerformanceMetricsEngine.Expectation(posLong);
                    decimal ExpectationBaseShort = _PerformanceMetricsEngine.Expectation(posShort);
                    decimal ExpectationBaseSpread = _PerformanceMetricsEngine.Expectation(posSpread);
                    WriteDetailReportTableRow(writer, StringResources.GetPfExpectation() + " (" + StringResources.GetPfAverageProfitLoss() + ")",
                            DecimalToString(ExpectationBase, "C", _Format), DecimalToString(ExpectationBaseLong, "C", _Format), DecimalToString(ExpectationBaseShort, "C", _Format), DecimalToString(ExpectationBaseSpread, "C", _Format), 
                            true, _FlatColor, spreadPresent);
                    decimal ExpectationPercBase = _PerformanceMetricsEngine.ExpectationPercentage(positionList);
                    decimal ExpectationPercBaseLong = _PerformanceMetricsEngine.ExpectationPercentage(posLong);
                    decimal ExpectationPercBaseShort = _PerformanceMetricsEngine.ExpectationPercentage(posShort);
                    decimal ExpectationPercBaseSpread = _PerformanceMetricsEngine.ExpectationPercentage(posSpread);
                    // Expectation percentages are formatted with "P", which multiplies by 100.
                    // Example: 0.025 is shown as 2.50% in an English culture.
                    WriteDetailReportTableRow(writer, StringResources.GetPfExpectation() + " %",
                            ExpectationPercBase.ToString("P", _Format), ExpectationPercBaseLong.ToString("P", _Format), ExpectationPercBaseShort.ToString("P", _Format), ExpectationPercBaseSpread.ToString("P", _Format), false, _FlatColor, spreadPresent);

                    // Profit factor is shown with two decimals. If the engine returns
                    // decimal.MinValue, DecimalToString writes N/A for that cell.
                    decimal profitFactorBase = _PerformanceMetricsEngine.ProfitFactor(positionList);
                    decimal profitFactorBaseLong = _PerformanceMetricsEngine.ProfitFactor(posLong);
                    decimal profitFactorBaseShort = _PerformanceMetricsEngine.ProfitFactor(posShort);
                    decimal profitFactorBaseSpread = _PerformanceMetricsEngine.ProfitFactor(posSpread);
                    WriteDetailReportTableRow(writer, StringResources.GetPfProfitFactor(),
                            DecimalToString(profitFactorBase, "F02", _Format), DecimalToString(profitFactorBaseLong, "F02", _Format), DecimalToString(profitFactorBaseShort, "F02", _Format), DecimalToString(profitFactorBaseSpread, "F02", _Format), 
                            false, _FlatColor, spreadPresent);

                    // SafeAverage is used for averages that can be empty, such as a direction with
                    // no risk values. DecimalToString then shows decimal.MinValue as N/A.
                    decimal averageRisk = positionList.Where(pos => pos.InitialRisk.HasValue).Select(pos => pos.InitialRisk.Value).SafeAverage();
                    decimal averageRiskLong = posLong.Where(pos => pos.InitialRisk.HasValue).Select(pos => pos.InitialRisk.Value).SafeAverage();
                    decimal averageRiskShort = posShort.Where(pos => pos.InitialRisk.HasValue).Select(pos => pos.InitialRisk.Value).SafeAverage();
                    decimal averageRiskSpread = posSpread.Where(pos => pos.InitialRisk.HasValue).Select(pos => pos.InitialRisk.Value).SafeAverage();
                    WriteDetailReportTableRow(writer, StringResources.GetPfAverageInitialRisk(),
                            DecimalToString(averageRisk, "C", _Format), DecimalToString(averageRiskLong, "C", _Format), DecimalToString(averageRiskShort, "C", _Format), DecimalToString(averageRiskSpread, "C", _Format), 
                            false, _FlatColor, spreadPresent);
                    decimal averageRiskPerc = positionList.Where(pos => pos.InitialRiskPercent.HasValue).Select(pos => pos.InitialRiskPercent.Value).SafeAverage();
                    decimal averageRiskPercLong = posLong.Where(pos => pos.InitialRiskPercent.HasValue).Select(pos => pos.InitialRiskPercent.Value).SafeAverage();
                    decimal averageRiskPercShort = posShort.Where(pos => pos.InitialRiskPercent.HasValue).Select(pos => pos.InitialRiskPercent.Value).SafeAverage();
                    decimal averageRiskPercSpread = posSpread.Where(pos => pos.InitialRiskPercent.HasValue).Select(pos => pos.InitialRiskPercent.Value).SafeAverage();
                    WriteDetailReportTableRow(writer, StringResources.GetPfAverageInitialRiskPercent(),
                            DecimalToString(averageRiskPerc, "P", _Format), DecimalToString(averageRiskPercLong, "P", _Format), DecimalToString(averageRiskPercShort, "P", _Format), DecimalToString(averageRiskPercSpread, "P", _Format), 
                            false, _FlatColor, spreadPresent);

                    // The cumulative R multiple sums only positions that have one. The total
                    // column is the sum of the three direction sums, not a separate pass over
                    // positionList.
                    decimal totalMultLong = posLong.Where(pos => pos.RMultiple.HasValue).Sum(pos => pos.RMultiple.Value);
                    decimal totalMultShort = posShort.Where(pos => pos.RMultiple.HasValue).Sum(pos => pos.RMultiple.Value);
                    decimal totalMultSpread = posSpread.Where(pos => pos.RMultiple.HasValue).Sum(pos => pos.RMultiple.Value);
                    WriteDetailReportTableRow(writer, StringResources.GetPfRMultipleCumulative(),
                            DecimalToString(totalMultLong + totalMultShort + totalMultSpread, "F02", _Format), DecimalToString(totalMultLong, "F02", _Format), DecimalToString(totalMultShort, "F02", _Format), DecimalToString(totalMultSpread, "F02", _Format), 
                            false, _FlatColor, spreadPresent);

                    decimal averageWinMultBase = positionList.Where(pos => pos.NetProfitInBase > 0 && pos.RMultiple.HasValue).Select(pos => pos.RMultiple.Value).SafeAverage();
                    // A flat position with an R multiple is counted in the loss average, because
                    // the test here is NetProfitInBase <= 0.
                    decimal averageLossMultBase = positionList.Where(pos => pos.NetProfitInBase <= 0 && pos.RMultiple.HasValue).Select(pos => pos.RMultiple.Value).SafeAverage();
                    decimal averageWinMultLong = posLong.Where(pos => pos.NetProfitInBase > 0 && pos.RMultiple.HasValue).Select(pos => pos.RMultiple.Value).SafeAverage();
                    decimal averageLossMultLong = posLong.Where(pos => pos.NetProfitInBase <= 0 && pos.RMultiple.HasValue).Select(pos => pos.RMultiple.Value).SafeAverage();
                    decimal averageWinMultShort = posShort.Where(pos => pos.NetProfitInBase > 0 && pos.RMultiple.HasValue).Select(pos => pos.RMultiple.Value).SafeAverage();
                    decimal averageLossMultShort = posShort.Where(pos => pos.NetProfitInBase <= 0 && pos.RMultiple.HasValue).Select(pos => pos.RMultiple.Value).SafeAverage();
                    decimal averageWinMultSpread = posSpread.Where(pos => pos.NetProfitInBase > 0 && pos.RMultiple.HasValue).Select(pos => pos.RMultiple.Value).SafeAverage();
                    decimal averageLossMultSpread = posSpread.Where(pos => pos.NetProfitInBase <= 0 && pos.RMultiple.HasValue).Select(pos => pos.RMultiple.Value).SafeAverage();

                    // A row of blank cells is written as a spacer between the overall figures and
                    // the winning block.
                    WriteDetailReportTableRow(writer, "", " ", " ", " ", " ", false, _FlatColor, spreadPresent);

                    // totalPos with a capital P counts winning positions, while totalpos counts
                    // all closed positions. The two names differ only in case.
                    int totalPos = wonLong + wonShort + wonSpread;
                    WriteDetailReportTableRow(writer, StringResources.GetPfWinningPositions(), totalPos.ToString(), wonLong.ToString(),
                        wonShort.ToString(), wonSpread.ToString(), 
                        true, _FlatColor, spreadPresent);

                    string totalpercStr = StringResources.GetPfNa();
                    if (totalpos != 0)
                    {
                        // The cast to double avoids integer division. Example: 7 wins out of 10
                        // positions gives 0.7, which is shown as 70%.
                        double totalperc = (double)totalPos / totalpos;
                        totalpercStr = totalperc.ToString("P", _Format);
                    }

                    string longpercStr = StringResources.GetPfNa();
                    // A direction with no closed positions shows N/A instead of dividing by zero.
                    // The short and spread blocks below follow the same pattern.
                    if (countLong != 0)
                    {
                        double longperc = (double)wonLong / countLong;
                        longpercStr = longperc.ToString("P", _Format);
                    }

                    string shortpercStr = StringResources.GetPfNa();
                    if (countShort != 0)
                    {
                        double shortperc = (double)wonShort / countShort;
                        shortpercStr = shortperc.ToString("P", _Format);
                    }

                    string spreadpercStr = StringResources.GetPfNa();
                    if (countSpread != 0)
                    {
                        double spreadperc = (double)wonSpread / countSpread;
                        spreadpercStr = spreadperc.ToString("P", _Format);
                    }

                    // Every cell of the winning-percentage row uses the profit colour.
                    WriteDetailReportTableRow(writer, StringResources.GetPfWinningPercentage(), totalpercStr, longpercStr, shortpercStr, spreadpercStr, false, _ProfitColor, spreadPresent);

                    // Example: long gains of 2,000, short gains of 800 and spread gains of 200
                    // give a gross profit of 3,000.
                    decimal totalWon = positiveLongGain + positiveShortGain + positiveSpreadGain;

                    WriteDetailReportTableRow(writer, StringResources.GetPfGrossProfit(), totalWon.ToString("C", _Format), positiveLongGain.ToString("C", _Format), positiveShortGain.ToString("C", _Format), positiveSpreadGain.ToString("C", _Format), false, _ProfitColor, spreadPresent);

                    totalpercStr = StringResources.GetPfNa();
                    if (totalPos != 0)
                    {
                        // Average profit is gross profit divided by the number of winning
                        // positions. Example: 3,000 over 6 wins gives 500. Each division is
                        // guarded against a zero count.
                        decimal totalpromp = totalWon / totalPos;
                        totalpercStr = totalpromp.ToString("C", _Format);
                    }

                    longpercStr = StringResources.GetPfNa();
                    if (wonLong != 0)
                    {
                        decimal longpromp = positiveLongGain / wonLong;
                        longpercStr = longpromp.ToString("C", _Format);
                    }

                    shortpercStr = StringResources.GetPfNa();
                    if (wonShort != 0)
                    {
                        decimal shortpromp = positiveShortGain / wonShort;
                        shortpercStr = shortpromp.ToString("C", _Format);
                    }

                    spreadpercStr = StringResources.GetPfNa();
                    if (wonSpread != 0)
                    {
                        decimal spreadpromp = positiveSpreadGain / wonSpread;
                        spreadpercStr = spreadpromp.ToString("C", _Format);
                    }
                    WriteDetailReportTableRow(writer, StringResources.GetPfAverageProfit(), totalpercStr, longpercStr, shortpercStr, spreadpercStr, false, _ProfitColor, spreadPresent);

                    int maxnumconsequtiveresults = 0;
                    int maxnumconsequtiveresultsLong = 0;
                    int maxnumconsequtiveresultsShort = 0;
                    int maxnumconsequtiveresultsSpread = 0;
                    // The last argument selects the kind of streak: true here, false for the
                    // losing streak further down.
                    _PerformanceMetricsEngine.MaxConsecutiveWins(out maxnumconsequtiveresults, out maxnumconsequtiveresultsLong, out maxnumconsequtiveresultsShort, out maxnumconsequtiveresultsSpread, positionList, true);
                    // This row uses the same label as the losing-streak row further down. Its
                    // place in the winning block is what tells the two apart.
                    WriteDetailReportTableRow(writer, StringResources.GetPfMaxConsecutive(), maxnumconsequtiveresults.ToString(), maxnumconsequtiveresultsLong.ToString(), maxnumconsequtiveresultsShort.ToString(), maxnumconsequtiveresultsSpread.ToString(), false, _FlatColor, spreadPresent);

                    // Average R multiple of winning positions for each direction, computed
                    // earlier. A cell shows N/A when no winner in that column has an R multiple.
                    WriteDetailReportTableRow(writer, StringResources.GetPfAverageRMultipleWin(), DecimalToString(averageWinMultBase, "F02", _Format), DecimalToString(averageWinMultLong, "F02", _Format), DecimalToString(averageWinMultShort, "F02", _Format), DecimalToString(averageWinMultSpread, "F02", _Format), false, _FlatColor, spreadPresent);
           
                    int totalflatpos = flatLong + flatShort + flatSpread;
                    // The flat rows are written only when at least one position broke exactly
                    // even. A nonzero flat count for a direction means that direction's total is
                    // nonzero too, so those divisions are safe.
                    if (totalflatpos != 0)
                    {
                        WriteDetailReportTableRow(writer, StringResources.GetPfFlatPositions(), totalflatpos.ToString(), flatLong.ToString(),
                        flatShort.ToString(), flatSpread.ToString(),
                        true, _FlatColor, spreadPresent);
                        // totalpos is nonzero inside this branch because of the check on it above.
                        totalpercStr = ((double)totalflatpos / totalpos).ToString("P", _Format);
                        longpercStr = StringResources.GetPfNa();
                        if (flatLong != 0)
                        {
                            // Example: 1 flat position out of 8 long positions gives 0.125, shown
                            // as 12.50%.
                            double longperc = (double)flatLong / countLong;
                            longpercStr = longperc.ToString("P", _Format);
                        }

                        shortpercStr = StringResources.GetPfNa();
                        if (flatShort != 0)
                        {
                            double shortperc = (double)flatShort / countShort;
                            shortpercStr = shortperc.ToString("P", _Format);
                        }

                        spreadpercStr = StringResources.GetPfNa();
                        if (flatSpread != 0)
                        {
                            double spreadperc = (double)flatSpread / countSpread;
                            spreadpercStr = spreadperc.ToString("P", _Format);
                        }

                        WriteDetailReportTableRow(writer, StringResources.GetPfFlatPositionsPercent(), totalpercStr, longpercStr, shortpercStr, spreadpercStr, false, _FlatColor, spreadPresent);

                        WriteDetailReportTableRow(writer, "", " ", " ", " ", " ", false, _FlatColor, spreadPresent);
                    }

                    // The losing block follows the layout of the winning block: count, percentage,
                    // gross amount, average, streak and R multiple.
                    int totalnegpos = lostLong + lostShort + lostSpread;
                    WriteDetailReportTableRow(writer, StringResources.GetPfLoosingPositions(), totalnegpos.ToString(), lostLong.ToString(),
                        lostShort.ToString(), lostSpread.ToString(),
                        true, _FlatColor, spreadPresent);

                    totalpercStr = StringResources.GetPfNa();
                    if (totalpos != 0)
                    {
                        // Example: 3 losses out of 10 closed positions give 0.3, shown as 30.00%.
                        double totalperc = (double)totalnegpos / totalpos;
                        totalpercStr = totalperc.ToString("P", _Format);
                    }

                    longpercStr = StringResources.GetPfNa();
                    if (countLong != 0)
                    {
                        double longperc = (double)lostLong / countLong;
                        longpercStr = longperc.ToString("P", _Format);
                    }

                    shortpercStr = StringResources.GetPfNa();
                    if (countShort != 0)
                    {
                        double shortperc = (double)lostShort / countShort;
                        shortpercStr = shortperc.ToString("P", _Format);
                    }

                    spreadpercStr = StringResources.GetPfNa();
                    if (countSpread != 0)
                    {
                        double spreadperc = (double)lostSpread / countSpread;
                        spreadpercStr = spreadperc.ToString("P", _Format);
                    }
            
                    WriteDetailReportTableRow(writer, StringResources.GetPfLoosingPercentage(), totalpercStr, longpercStr, shortpercStr, spreadpercStr, false, _LossColor, spreadPresent);
            
                    // Gross loss is a sum of negative net profits, so it and the average losses
                    // below are negative amounts shown in the loss colour.
                    decimal totalLost = negativeLongGain + negativeShortGain + negativeSpreadGain;
                    WriteDetailReportTableRow(writer, StringResources.GetPfGrossLoss(), totalLost.ToString("C", _Format), 
                        negativeLongGain.ToString("C", _Format), 
                        negativeShortGain.ToString("C", _Format), 
                        negativeSpreadGain.ToString("C", _Format), 
                        false, _LossColor, spreadPresent);

                    totalpercStr = StringResources.GetPfNa();
                    if (totalnegpos != 0)
                    {
                        // Example: a gross loss of -1,200 over 4 losing positions gives -300.
                        // Every direction's division is guarded by its own lost count.
                        decimal totalpromp = totalLost / totalnegpos;
                        totalpercStr = totalpromp.ToString("C", _Format);
                    }

                    longpercStr = StringResources.GetPfNa();
                    if (lostLong != 0)
                    {
                        decimal longpromp = negativeLongGain / lostLong;
                        longpercStr = longpromp.ToString("C", _Format);
                    }

                    shortpercStr = StringResources.GetPfNa();
                    if (lostShort != 0)
                    {
                        decimal shortpromp = negativeShortGain / lostShort;
                        shortpercStr = shortpromp.ToString("C", _Format);
                    }

                    spreadpercStr = StringResources.GetPfNa();
                    if (lostSpread != 0)
                    {
                        decimal spreadpromp = negativeSpreadGain / lostSpread;
                        spreadpercStr = spreadpromp.ToString("C", _Format);
                    }
                    WriteDetailReportTableRow(writer, StringResources.GetPfAverageLoss(), totalpercStr, longpercStr, shortpercStr, spreadpercStr, false, _LossColor, spreadPresent);

                    int maxnumconsequtivelosses = 0;
                    int maxnumconsequtivelossesLong = 0;
                    int maxnumconsequtivelossesShort = 0;
                    int maxnumconsequtivelossesSpread = 0;
                    _PerformanceMetricsEngine.MaxConsecutiveWins(out maxnumconsequtivelosses, out maxnumconsequtivelossesLong, out maxnumconsequtivelossesShort, out maxnumconsequtivelossesSpread, positionList, false);
                    // The losing-streak row is written in the flat colour, like the winning-streak
                    // row.
                    WriteDetailReportTableRow(writer, StringResources.GetPfMaxConsecutive(), maxnumconsequtivelosses.ToString(), maxnumconsequtivelossesLong.ToString(), maxnumconsequtivelossesShort.ToString(), maxnumconsequtivelossesSpread.ToString(), false, _FlatColor, spreadPresent);
                    WriteDetailReportTableRow(writer, StringResources.GetPfAverageRMultipleLoss(), DecimalToString(averageLossMultBase, "F02", _Format), DecimalToString(averageLossMultLong, "F02", _Format), DecimalToString(averageLossMultShort, "F02", _Format), DecimalToString(averageLossMultSpread, "F02", _Format), false, _FlatColor, spreadPresent);
                    // A trailing blank row closes the losing block.
                    WriteDetailReportTableRow(writer, "", " ", " ", " ", " ", false, _FlatColor, spreadPresent);
                }
            }
        }

        /// <summary>
        /// Attributes added before RenderBeginTag belong to the next tag. This is why valign and
        /// align are added before the td, and colour and weight before the inner p. Values are
        /// HTML-encoded, and a trailing non-breaking space is written as raw markup.
        /// </summary>
        private static void WriteReportTableCell(HtmlTextWriter writer, string value, bool bold, Color color, bool rightAlign)
        {
            writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Valign, "top");
            if (rightAlign)
            {
                writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Align, "right");
            }
            using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Td))
            {
                // ColorTranslator.ToHtml writes a named colour such as Color.Red as its name and
                // other colours as a #RRGGBB string.
                writer.AddStyleAttribute(HtmlTextWriterStyle.Color, ColorTranslator.ToHtml(color));
                if (bold)
                    writer.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
                using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.P))
                {
                    writer.WriteEncodedText(value);
                    writer.Write("&nbsp;");
                }
            }
        }

        /// <summary>
        /// Writes a two-cell row: the label left-aligned and the value right-aligned, both with the
        /// same weight and colour.
        /// </summary>
        private static void WriteReportTableRow(HtmlTextWriter writer, string name, string value, bool bold, Color color)
        {
            using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
            {
                WriteReportTableCell(writer, name, bold, color, false);
                WriteReportTableCell(writer, value, bold, color, true);
            }
        }

        /// <summary>
        /// Uses one colour for the label and for every value cell.
        /// </summary>
        private static void WriteDetailReportTableRow(HtmlTextWriter writer, string name, string value1, string value2, string value3, string value4, bool bold, Color color, bool drawSpreadColumn)
        {
            // The label and all four value cells get the same colour through the five-colour
            // overload.
            WriteDetailReportTableRow(writer, name, value1, value2, value3, value4, bold, color, color, color, color, color, drawSpreadColumn);
        }

        /// <summary>
        /// The label cell is followed by three value cells every time, and a fourth only when
        /// drawSpreadColumn is true. Otherwise value4 and color4 are ignored.
        /// </summary>
        private static void WriteDetailReportTableRow(HtmlTextWriter writer, string name, string value1, string value2, string value3, string value4, bool bold, Color color, Color color1, Color color2, Color color3, Color color4, bool drawSpreadColumn)
        {
            using (new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
            {
                WriteReportTableCell(writer, name, bold, color, false);
                WriteReportTableCell(writer, value1, bold, color1, true);
                WriteReportTableCell(writer, value2, bold, color2, true);
                WriteReportTableCell(writer, value3, bold, color3, true);
                if (drawSpreadColumn)
                    WriteReportTableCell(writer, value4, bold, color4, true);               
            }
        }

        /// <summary>
        /// Builds text such as "2 days 3 hours 1 minute" from the days, hours and minutes parts.
        /// Seconds are ignored, and a span shorter than a minute gives an empty string. A part
        /// equal to 1 uses the singular word. Parts other than days begin with a space, so the
        /// result can start with a space.
        /// </summary>
        private static string TimeSpanToString(TimeSpan data)
        {
            // Example: 2 days, 1 hour and 30 minutes give "2 days 1 hour 30 minutes" with the
            // localized words, and 5 hours alone gives " 5 hours" with a leading space.
            StringBuilder builder = new StringBuilder();
            if (data.Days == 1)
                builder.Append("1 " + StringResources.GetPfDay());
            // Days is the whole-day part and is not split into larger units, so 40 days stays "40
            // days".
            if (data.Days > 1)
                builder.Append(data.Days + " " + StringResources.GetPfDays());
            if (data.Hours == 1)
                builder.Append(" 1 " + StringResources.GetPfHour());
            if (data.Hours > 1)
                builder.Append(" " + data.Hours + " " + StringResources.GetPfHours());
            if (data.Minutes == 1)
                builder.Append(" 1 " + StringResources.GetPfMinute());
            if (data.Minutes > 1)
                builder.Append(" " + data.Minutes + " " + StringResources.GetPfMinutes());
            return builder.ToString();
        }

        /// <summary>
        /// decimal.MinValue stands for "not available" and is written as the N/A text.
        /// </summary>
        private static string DecimalToString(decimal value, string format, IFormatProvider formatProvider)
        {
            // Every other value, zero included, is formatted normally with the given format and
            // culture.
            if (value != decimal.MinValue)
                return value.ToString(format, formatProvider);
            return StringResources.GetPfNa();
        }
        #endregion Private methods

        /// <summary>
        /// The browser's scroll bars are turned off, so the surrounding scrollable control is sized
        /// to the rendered page instead. The width is reduced by 15.
        /// </summary>
        void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // While Body is null the panel size is left as it was. The next completed load sets
            // it.
            if (webBrowser.Document.Body != null)
            {
                // The height follows the full scroll height of the body, so the outer panel
                // scrolls the whole page, since the browser's own scroll bars are turned off.
                xtraScrollableControl1.AutoScrollMinSize = new Size(webBrowser.Document.Body.ScrollRectangle.Width - 15, webBrowser.Document.Body.ScrollRectangle.Height);
            }
        }

        /// <summary>
        /// A skin change rebuilds the report, so the new profit, loss and flat colours take effect.
        /// </summary>
        void GUIService_LookAndFeelChanged(object sender, EventArgs e)
        {
            ReDraw();
        }

        private void PerformanceDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // Opens help for this control using the topic key passed here.
            AppState.ShowHelpForControl(this, "Performance");
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Printing uses the browser's own dialogs, so what is printed is the HTML document
            // currently loaded.
            webBrowser.ShowPrintDialog();
        }

        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            webBrowser.ShowPrintPreviewDialog();
        }

        /// <summary>
        /// The handlers added in the constructor are removed here, so the skin-change event does
        /// not keep this panel alive or redraw it after cleanup.
        /// </summary>
        public override void CleanUp()
        {
            // base.CleanUp runs first, then this class removes the two subscriptions it added in
            // its constructor.
            base.CleanUp();

            AppState.RemoveSkinChangedHandler(GUIService_LookAndFeelChanged);
            // Removing with a new delegate instance works, because delegates compare equal when
            // their target and method match.
            this.webBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
        }

        #region Component Designer generated code
        /// <summary>
        /// Disposes the designer's component container, which owns contextMenuStrip1, then calls
        /// base.Dispose, which disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerformanceDockContent));
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
            this.contextMenuStrip1.SuspendLayout();
            this.xtraScrollableControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            this.webBrowser.ContextMenuStrip = this.contextMenuStrip1;
            resources.ApplyResources(this.webBrowser, "webBrowser");
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.ScrollBarsEnabled = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.printToolStripMenuItem,
            this.printPreviewToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Image = AppResources.PrinterImage();
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Image = AppResources.PrinterViewImage();
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            resources.ApplyResources(this.printPreviewToolStripMenuItem, "printPreviewToolStripMenuItem");
            this.printPreviewToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
            // 
            // xtraScrollableControl1
            // 
            this.xtraScrollableControl1.AllowTouchScroll = true;
            this.xtraScrollableControl1.Controls.Add(this.webBrowser);
            resources.ApplyResources(this.xtraScrollableControl1, "xtraScrollableControl1");
            this.xtraScrollableControl1.Name = "xtraScrollableControl1";
            // 
            // PerformanceDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.xtraScrollableControl1);
            this.Name = "PerformanceDockContent";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PerformanceDockContent_HelpRequested);
            this.contextMenuStrip1.ResumeLayout(false);
            this.xtraScrollableControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code

        /// <summary>
        /// Created in InitializeComponent and placed inside xtraScrollableControl1. Its own scroll
        /// bars are turned off there, and the outer panel scrolls instead.
        /// </summary>
        private WebBrowser webBrowser;

        #region Indantity standard fields
        /// <summary>
        /// Container passed to contextMenuStrip1's constructor. It is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #endregion Indantity standard fields
        /// <summary>
        /// Context menu attached to the browser, holding the print and print preview items.
        /// </summary>
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem printToolStripMenuItem;
        private ToolStripMenuItem printPreviewToolStripMenuItem;
        /// <summary>
        /// Scroll host for the browser. Its minimum scroll size is set from the loaded page in
        /// webBrowser_DocumentCompleted.
        /// </summary>
        private XtraScrollableControl xtraScrollableControl1;

    }
}
