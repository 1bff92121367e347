/*
 * Covers the Sierra Chart trade-activity importer. ParseFile is reached by reflection twice: once
 * through ImportTestContext.Parse and once on a temp file with EuroServices as the context. The
 * parse tests check symbol cleanup, that only Filled rows become trades, and that a dollar future
 * in a euro journal takes the fetched rate. The setup form is driven through JournalImport.Answer
 * to check that a non-numeric commission keeps it open until a number is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class SierraChartsImporterTests
    {
        // DoImport opens its own file dialog: the file goes to ParseFile, which DoImport calls for each chosen file.
        [Fact]
        public void ImportsFilledFuturesOrdersOfATradeActivityFile()
        {
            // The Canceled sell is skipped, so three rows give two trades, and both [Sim]ESZ5-CME
            // and ESZ5-CME become ticker ESZ5.
            var file = "DateTime,Symbol,BuySell,OpenClose,FilledQuantity,FillPrice,OrderStatus\n" +
                "2015-11-02 09:30:00,[Sim]ESZ5-CME,Buy,Open,2,2075.25,Filled\n" +
                "2015-11-02 09:45:00,[Sim]ESZ5-CME,Sell,Open,1,2078.00,Canceled\n" +
                "2015-11-02 10:00:00,ESZ5-CME,Sell,Close,2,2080.50,Filled\n";

            var statement = Assert.Single(ImportTestContext.Parse<List<Statement>>(new SierraCharts.SierraChartsImporter(), "ParseFile", file, ".csv"));

            Assert.Collection(statement.Trades,
                open =>
                {
                    Assert.Equal("ESZ5", open.Ticker);
                    // ESZ5 resolves to the ES contract with a multiplier of 50 on CME.
                    Assert.Equal("ES", open.UnderlyingSymbol);
                    Assert.Equal(InstrumentType.Future, open.Type);
                    Assert.Equal(50m, open.Multiplier);
                    Assert.Equal("CME", open.Exchange);
                    Assert.Equal(new DateTime(2015, 11, 2, 9, 30, 0), open.Date);
                    Assert.Equal(2m, open.Quantity);
                    Assert.Equal(2075.25m, open.OriginalPrice);
                    Assert.Equal(Statement.Trade.OpenClose.Open, open.OpenCloseIndicator);
                },
                close =>
                {
                    Assert.Equal("ESZ5", close.Ticker);
                    // The close sells the full 2 that were opened, so its quantity is negative.
                    Assert.Equal(-2m, close.Quantity);
                    Assert.Equal(Statement.Trade.OpenClose.Close, close.OpenCloseIndicator);
                });
        }

        // A journal kept in euros imports E-mini trades, which are in dollars: the trade carries the rate fetched for its day.
        [Fact]
        public void AFutureInAnotherCurrencyCarriesTheFetchedRate()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, "DateTime,Symbol,BuySell,OpenClose,FilledQuantity,FillPrice,OrderStatus\n" +
                "2015-11-02 09:30:00,ESZ5-CME,Buy,Open,2,2075.25,Filled\n");
            try
            {
                var services = new EuroServices();
                var importer = new SierraCharts.SierraChartsImporter();
                importer.Initialize(services.Context());
                // ParseFile reads the path given; the importer was initialized with EuroServices
                // so that EUR is the base currency.
                var statements = (List<Statement>)importer.GetType().GetMethod("ParseFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(importer, new object[] { path });

                var trade = Assert.Single(Assert.Single(statements).Trades);
                Assert.Equal("USD", trade.Currency);
                // 0.9 is EuroServices' fixed answer for any pair, so this shows the trade took the
                // fetched rate rather than PluginServices' 1.
                Assert.Equal(0.9m, trade.ConversionRate);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Re-listing the interfaces makes GetBaseCurrency and GetCurrencyRate map to these new
        /// methods; with `new` alone, calls through the interfaces would still reach
        /// PluginServices.
        /// </summary>
        private class EuroServices : PluginServices, IImportDatabaseService, ICurrencyRateService
        {
            public new string GetBaseCurrency() => "EUR";
            public new CurrencyMessage GetCurrencyRate(DateTime date, string from, string to) => new CurrencyMessage { Date = date, From = from, To = to, Value = 0.9m, Message = CurrencyQueryResult.Ok };
        }

        // The user types a word as commission and presses Create: the dialog stays open until the text is a number.
        [Fact]
        public void SetupRefusesACommissionThatIsNoNumber()
        {
            var services = new PluginServices();
            var importer = new SierraCharts.SierraChartsImporter();
            importer.Initialize(services.Context());
            // The outer handler answers the first showing with "abc" and OK. It then registers a
            // second handler that matches only a form whose DialogResult is None again, meaning
            // the setup kept it open, and that handler enters 2.
            JournalImport.Answer<SierraCharts.SetupXtraForm>(f => true, form =>
            {
                var box = Program.FormDriver.Find<DevExpress.XtraEditors.TextEdit>(form, b => true);
                box.Text = "abc";
                form.DialogResult = DialogResult.OK;
                JournalImport.Answer<SierraCharts.SetupXtraForm>(f => f.DialogResult == DialogResult.None, again =>
                {
                    box.Text = "2";
                    again.DialogResult = DialogResult.OK;
                });
            });

            // ShowSetup opens the form that both handlers answer.
            importer.ShowSetup();

            // The stored commission is the text of the second answer.
            Assert.Equal("2", services.Settings["SierraCommission"]);
        }
    }
}
