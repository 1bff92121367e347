/*
 * Renders risk metrics for benchmark and total equity portfolios as an HTML table in an embedded
 * web browser. A legend checkbox change, a skin change or a direct OnRedraw call waits for the
 * data provider on a background task, then builds and loads the page on the UI thread. Items in
 * the provider's temporary hidden set are left out of both the headers and the values. After each
 * load, the outer scrollable control is sized to the page and does the scrolling.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Web.UI;
using System.Windows.Forms;
using PriraTor.Calculations;
using static PriraTor.Calculations.PMPT;
using PriraTor.DockSuite.Charts.ChartSettings;
using PriraTor.Framework;
using PriraTor.Framework.ModelExtension;
using System.Drawing;
using System.Threading.Tasks;

namespace PriraTor.DockSuite.Charts.Controls
{
    public partial class RiskMetricsControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Captured from the thread that runs the field initializer, so the control must be built
        /// on the UI thread for OnRedraw's continuations to run there and touch the browser.
        /// </summary>
        TaskScheduler _UIScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        private readonly RiskAnalysisProvider _DataProvider;
        private RiskAnalysisSettings _Settings;

        public RiskMetricsControl(RiskAnalysisProvider dataProvider)
        {
            InitializeComponent();

            this._DataProvider = dataProvider;
            // This subscription is removed in Dispose, while CleanUp removes only the browser and
            // skin handlers.
            this._DataProvider.LegendCheckChanged += _DataProvider_LegendCheckChanged;

            webBrowser.DocumentCompleted += webBrowser_DocumentCompleted;

            AppState.AddSkinChangedHandler(GUIService_LookAndFeelChanged);
        }
        /// <summary>
        /// Detaches the handlers attached in the constructor except the legend one, which stays
        /// until Dispose.
        /// </summary>
        public void CleanUp()
        {
            webBrowser.DocumentCompleted -= webBrowser_DocumentCompleted;

            AppState.RemoveSkinChangedHandler(GUIService_LookAndFeelChanged);
        }
        private void _DataProvider_LegendCheckChanged(object sender, LegendItemCheckedEventArgs args)
        {
            this.OnRedraw();
        }

        /// <summary>
        /// Write-only; the stored settings are read only when a redraw's continuation builds the
        /// table.
        /// </summary>
        public RiskAnalysisSettings Settings
        {
            set
            {
                this._Settings = value;
            }
        }

        #region Event Handler

        private void GUIService_LookAndFeelChanged(object sender, EventArgs e)
        {
            OnRedraw();
        }

        /// <summary>
        /// Body is null before the document has a body, and the scroll size then stays as it was.
        /// </summary>
        void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (webBrowser.Document.Body != null)
            {
                // Example: a body scroll rectangle of 800 by 600 gives a minimum scroll size of
                // 785 by 600; the browser's own scroll bars are off, so the outer control scrolls.
                xtraScrollableControl1.AutoScrollMinSize = new System.Drawing.Size(webBrowser.Document.Body.ScrollRectangle.Width - 15, webBrowser.Document.Body.ScrollRectangle.Height);
            }
        }

        #endregion EventHandler

        #region Public methods

        /// <summary>
        /// Returns at once; each call starts its own task, so several quick calls each produce a
        /// render.
        /// </summary>
        public void OnRedraw()
        {
            // Copied on the calling thread so the render uses the hidden items as they were at
            // request time, even if the provider's set changes while waiting.
            var temporaryNonVisibleItems = new HashSet<string>(this._DataProvider.TemporaryNonVisibleItems);

            var t = Task.Factory.StartNew(() =>
            {
                //inits
                _DataProvider.Wait();
                // Throwing with the same token given to StartNew marks the task Canceled rather
                // than Faulted, so neither continuation below runs.
                AppState.CancellationToken.ThrowIfCancellationRequested();
            }, AppState.CancellationToken);
            // Runs on the UI scheduler only after a successful wait; the provider's portfolios are
            // read here, after waiting.
            t.ContinueWith(o =>
            {
                // The control may have been closed while the task waited, and a disposed browser
                // can't take new content.
                if (webBrowser.Disposing || webBrowser.IsDisposed)
                {
                    return;
                }

                //perform update and refresh here
                FillWebbrowser(_DataProvider.TotalEquityPortfolio, _DataProvider.BenchmarkPortfolios, _Settings.Annualize, temporaryNonVisibleItems);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _UIScheduler);
            // Reports a failed wait, such as an exception from the provider, on the UI thread.
            t.ContinueWith(result =>
            {
                UiFeedbackHost.ShowExceptionReport(result.Exception);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, _UIScheduler);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Builds the whole page into a string and loads it. Columns go benchmarks first, then
        /// total equity accounts, each in dictionary key order, and the same hidden-item filter is
        /// used for values and headers so every value cell lines up under its header.
        /// </summary>
        private void FillWebbrowser(Dictionary<AccountExt, PortfolioSpecificCalculations> totalEquity, Dictionary<InstrumentExt, PortfolioSpecificCalculations> benchmarks, CalculationPeriod calculationPeriod, HashSet<string> temporaryNonVisibleItems)
        {
            var sharpe = new List<string>();
            var downside = new List<string>();
            var downsideRFR = new List<string>();
            var downsideZero = new List<string>();
            var sortinoMAR = new List<string>();
            var sortinoRFR = new List<string>();
            var sortinoZero = new List<string>();
            var sd = new List<string>();
            var mean = new List<string>();
            var annSD = new List<string>();
            var annMean = new List<string>();
            var excessReturnRFR = new List<string>();

            // Calculations for visible columns in column order; benchmarks are matched by Ticker,
            // accounts by Name.
            List<PortfolioSpecificCalculations> calcs = new List<PortfolioSpecificCalculations>();

            foreach (var key in benchmarks.Keys)
            {
                if (!temporaryNonVisibleItems.Contains(key.Ticker))
                {
                    calcs.Add(benchmarks[key]);
                }
            }

            foreach (var key in totalEquity.Keys)
            {
                if (!temporaryNonVisibleItems.Contains(key.Name))
                {
                    calcs.Add(totalEquity[key]);
                }
            }

            // A null metric shows the not-available text. Ratios use "G2", two significant digits,
            // so 1.2345 becomes 1.2; deviations and returns use "P", which multiplies by 100, so
            // 0.0523 shows as 5.23 followed by the culture's percent sign.
            foreach (var calc in calcs)
            {
                sharpe.Add(calc.SharpeRatio.HasValue ? calc.SharpeRatio.Value.ToString("G2") : StringResources.GetPfNa());
                downside.Add(calc.DownsideDeviationMAR.HasValue ? calc.DownsideDeviationMAR.Value.ToString("P") : StringResources.GetPfNa());
                downsideRFR.Add(calc.DownsideDeviationRFR.HasValue ? calc.DownsideDeviationRFR.Value.ToString("P") : StringResources.GetPfNa());
                downsideZero.Add(calc.DownsideDeviationZero.HasValue ? calc.DownsideDeviationZero.Value.ToString("P") : StringResources.GetPfNa());
                sortinoMAR.Add(calc.SortinoRatioMAR.HasValue ? calc.SortinoRatioMAR.Value.ToString("G2") : StringResources.GetPfNa());
                sortinoRFR.Add(calc.SortinoRatioRFR.HasValue ? calc.SortinoRatioRFR.Value.ToString("G2") : StringResources.GetPfNa());
                sortinoZero.Add(calc.SortinoRatioZero.HasValue ? calc.SortinoRatioZero.Value.ToString("G2") : StringResources.GetPfNa());
                sd.Add(calc.StandardDeviation.HasValue ? calc.StandardDeviation.Value.ToString("P") : StringResources.GetPfNa());
                mean.Add(calc.MeanReturn.ToString("P"));
                annMean.Add(calc.AnnualizedReturn.HasValue ? calc.AnnualizedReturn.Value.ToString("P") : StringResources.GetPfNa());
                annSD.Add(calc.AnnualizedSD.HasValue ? calc.AnnualizedSD.Value.ToString("P") : StringResources.GetPfNa());
                excessReturnRFR.Add(calc.ExcessReturnRFR.HasValue ? calc.ExcessReturnRFR.Value.ToString("P") : StringResources.GetPfNa());
            }

            using (HtmlTextWriter writer = new HtmlTextWriter(new StringWriter()))
            {
                using (HtmlRendering.HtmlTagScope container = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Html))
                {
                    writer.Write(HtmlRendering.GetDocType());
                    using (HtmlRendering.HtmlTagScope body = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Body))
                    {
                        using (HtmlRendering.HtmlBlockScope table = new HtmlRendering.HtmlBlockScope(writer))
                        {
                            using (HtmlRendering.HtmlTagScope row = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
                            {
                                writer.AddAttribute(HtmlTextWriterAttribute.Class, "subtitle");
                                // The title cell spans a fixed nine columns whatever the number of
                                // visible portfolios.
                                writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "9");
                                using (HtmlRendering.HtmlTagScope cell = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Td))
                                {
                                    // Defaults to the monthly label; only a Weekly period switches
                                    // it.
                                    string timeFrame = StringResources.GetRaMonthly();
                                    if (calculationPeriod == CalculationPeriod.Weekly)
                                    {
                                        timeFrame = StringResources.GetRaWeekly();
                                    }
                                    writer.Write(string.Format("{0} ({1})", StringResources.GetChRiskAnalysis(), timeFrame));
                                }
                            }

                            using (HtmlRendering.HtmlTagScope row = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
                            {

                                using (HtmlRendering.HtmlTagScope cell = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Th))
                                {
                                    writer.Write("");
                                }

                                foreach (var key in benchmarks.Keys)
                                {
                                    if (!temporaryNonVisibleItems.Contains(key.Ticker))
                                    {
                                        // HtmlTextWriter attaches added attributes to the next tag
                                        // it begins, so the alignment is added before each header
                                        // cell's scope opens.
                                        writer.AddAttribute(HtmlTextWriterAttribute.Align, "right");
                                        using (HtmlRendering.HtmlTagScope cell = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Th))
                                        {
                                            writer.Write(key.Ticker);
                                        }
                                    }
                                }
                                foreach (var key in totalEquity.Keys)
                                {
                                    if (!temporaryNonVisibleItems.Contains(key.Name))
                                    {
                                        writer.AddAttribute(HtmlTextWriterAttribute.Align, "right");
                                        using (HtmlRendering.HtmlTagScope cell = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Th))
                                        {
                                            writer.Write(key.Name);
                                        }
                                    }
                                }

                                // Each group's first row is bold; rows with an empty label and no
                                // values serve as spacers between groups.
                                WriteLine(writer, StringResources.GetRaStandardDeviation(), sd, ChartColors.GetHtmlBackground(), true);
                                WriteLine(writer, StringResources.GetRaMeanReturn(), mean);
                                WriteLine(writer, "", new List<string>());
                                WriteLine(writer, StringResources.GetRaAnnualizedReturn(), annMean, ChartColors.GetHtmlBackground(), true);
                                WriteLine(writer, StringResources.GetRaAnnualizedSd(), annSD);
                                WriteLine(writer, StringResources.GetRaExcessReturn(), excessReturnRFR);
                                WriteLine(writer, "", new List<string>());
                                WriteLine(writer, StringResources.GetRaSharpeRatio(), sharpe, ChartColors.GetHtmlBackground(), true);
                                WriteLine(writer, StringResources.GetRaDownsideDeviation() + " " + StringResources.GetRaMar(), downside);
                                WriteLine(writer, StringResources.GetRaDownsideDeviation() + " " + StringResources.GetRaRfr(), downsideRFR);
                                WriteLine(writer, StringResources.GetRaDownsideDeviation() + " " + StringResources.GetRaZeroPercent(), downsideZero);
                                WriteLine(writer, StringResources.GetRaSortinoRatio() + " " + StringResources.GetRaMar(), sortinoMAR);
                                WriteLine(writer, StringResources.GetRaSortinoRatio() + " " + StringResources.GetRaRfr(), sortinoRFR);
                                WriteLine(writer, StringResources.GetRaSortinoRatio() + " " + StringResources.GetRaZeroPercent(), sortinoZero);

                            }
                        }
                    }
                    // With no document yet, a placeholder page is loaded and a new document opened
                    // before the generated page is assigned below.
                    if (webBrowser.Document == null)
                    {
                        webBrowser.DocumentText = "<HTML>Empty</HTML>";
                        webBrowser.Document?.OpenNew(false);
                    }
                    // Pushes buffered output into the StringWriter so everything written so far is
                    // read.
                    writer.Flush();

                    // Setting DocumentText starts a load whose completion raises
                    // DocumentCompleted, which resizes the scroll area.
                    webBrowser.DocumentText = writer.InnerWriter.ToString();
                }
            }
        }

        private static void WriteLine(HtmlTextWriter writer, string name, List<string> values)
        {
            WriteLine(writer, name, values, ChartColors.GetHtmlBackground(), false);
        }

        /// <summary>
        /// Writes one row: a label cell, then one cell per value, all with the same weight and
        /// background; label and value cells differ only in WriteHtmlCell's last argument. An empty
        /// list gives a row with just the label cell.
        /// </summary>
        private static void WriteLine(HtmlTextWriter writer, string name, List<string> values, Color color, bool bold)
        {
            using (HtmlRendering.HtmlTagScope row = new HtmlRendering.HtmlTagScope(writer, HtmlTextWriterTag.Tr))
            {
                HtmlRendering.WriteHtmlCell(writer, name, bold, color, false);
                foreach (var v in values)
                {
                    HtmlRendering.WriteHtmlCell(writer, v, bold, color, true);
                }
            }
        }

        #endregion Private methods

    }

}
