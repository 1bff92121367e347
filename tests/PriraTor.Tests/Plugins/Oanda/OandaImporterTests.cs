/*
 * Exercises both OANDA importers. The V1 and V2 OAuth importers run end to end through
 * JournalImport against the class fixture's journal, with the secure settings seeded with a bearer
 * token and an account-view JSON. Single parsing steps of AccountParser and AccountParserV2 are
 * invoked by reflection on a fresh Statement. The feed test sends one DownloadCommand through
 * PluginServices and counts the published candles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using PriraTor.Common;
using PriraTor.Framework.DbServices;
using PriraTor.Plugin.Model;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // Both OANDA importers against the stand-in of the REST servers (stubs/WebServices/Brokers, ledger.csv), set up as
    // their setup forms leave them after "Load accounts".
    public class OandaImporterTests : IClassFixture<JournalFixture>
    {
        /// <summary>
        /// xUnit supplies this through IClassFixture, creating it once for the class and reusing it
        /// in each test.
        /// </summary>
        private readonly JournalFixture _Journal;

        public OandaImporterTests(JournalFixture journal) => _Journal = journal;

        /// <summary>
        /// Account view as the setup form stores it: one USD account with Import set, so Run should
        /// yield exactly one statement, for id 1234567.
        /// </summary>
        private const string V1View = "[{\"Id\":1234567,\"Name\":\"Primary\",\"Currency\":\"USD\",\"Import\":true,\"LastTransactionID\":-1}]";

        [Fact]
        public void V1ImportsTheZippedHistoryAndDailyPricesIntoANewJournal()
        {
            // The arguments after the currency are read as key/value pairs for the import's
            // settings: the bearer token and the account view.
            var import = new JournalImport(_Journal.Container, "Oanda_OAuth", "USD", "Oanda_Bearer", "token-1", "OANDA_Account_View_JSON", V1View);

            Assert.Equal("1234567", Assert.Single(import.Run(new Oanda.OandaOAuthImporter())).AccountID);

            // Trades render as ticker:quantity in order: the EUR_USD round trip, then a GBP_USD
            // buy that stays open, as OpenPositions confirms.
            Assert.Equal("EUR_USD:10000 EUR_USD:-10000 GBP_USD:5000", import.Trades);
            Assert.Equal("GBP_USD:5000", import.OpenPositions);
            Assert.Equal(50m, import.Account.Positions.Single(p => p.IsClosed).Profit);
            // Cash lists the values of the imported cash transactions, here 10000 and -0.35.
            Assert.Equal(new[] { 10000m, -0.35m }, import.Cash);
            // The daily prices sit on the instrument of the pair's trades.
            Assert.Equal(10, _Journal.Container.Resolve<IPriceHistoryDatabaseService>().GetByInstrumentID(import.Account.Trades.First().Instrument.ID).Length);
        }

        [Fact]
        public void V1WithoutATokenAsksToCheckIt()
        {
            // The Oanda_Bearer pair is left out, so the importer has no token to send.
            var import = new JournalImport(_Journal.Container, "Oanda_OAuth", "USD", "OANDA_Account_View_JSON", V1View);

            Assert.Empty(import.Run(new Oanda.OandaOAuthImporter()));

            Assert.Contains("Access denied: please check the access token in the setup.", import.StatusTexts);
        }

        [Fact]
        public void V1ShortTradeClosedAtAProfitKeepsAPositiveConversionRate()
        {
            // A sell of 10000 EUR_USD at 1.09 opens the trade, and a TRADE_CLOSE with tradeId 1
            // buys it back at 1.085 with pl 50: a profitable short.
            var open = new OandaRestApi.Model.Transaction { id = 1, time = "2026-03-02T10:00:00Z", type = "MARKET_ORDER_CREATE", instrument = "EUR_USD", units = 10000, side = "sell", price = 1.09m };
            var close = new OandaRestApi.Model.Transaction { id = 2, time = "2026-03-04T11:00:00Z", type = "TRADE_CLOSE", instrument = "EUR_USD", units = 10000, side = "buy", price = 1.085m, pl = 50m, tradeId = 1 };
            var statement = new Statement();

            // ParseTransactions fills the statement passed to it, so the result is read from
            // statement afterwards.
            typeof(Oanda.AccountParser).GetMethod("ParseTransactions", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new Oanda.AccountParser(new PluginServices().Context(), null), new object[] { new List<OandaRestApi.Model.Transaction> { open, close }, statement });

            // Trades[1] is the closing buy. PluginServices answers every rate with 1, so any other
            // value, such as -1, comes from the parser itself.
            Assert.Equal(1m, statement.Trades[1].ConversionRate);
        }

        [Fact]
        public void V2ImportsTheTransactionPagesIntoANewJournal()
        {
            // The v20 account id is a string, and this importer uses the OandaV3_Bearer and
            // OANDAV2_Account_View_JSON keys.
            var import = new JournalImport(_Journal.Container, "OANDA_OAuth_V2", "USD", "OandaV3_Bearer", "token-1",
                "OANDAV2_Account_View_JSON", "[{\"Id\":\"101-001-1234567-001\",\"Name\":\"Stand-in v20\",\"Currency\":\"USD\",\"Import\":true,\"LastTransactionID\":-1}]");

            Assert.Equal("101-001-1234567-001", Assert.Single(import.Run(new Oanda.OandaOAuthImporterV2())).AccountID);

            Assert.Equal("EUR_USD:10000 EUR_USD:-10000 GBP_USD:5000", import.Trades);
            Assert.Equal("GBP_USD:5000", import.OpenPositions);
            Assert.Equal(new[] { 10000m, -0.5m }, import.Cash);
            // Prices counts the stored daily prices of GBP_USD, seven in this data.
            Assert.Equal(7, import.Prices("GBP_USD"));
            // The last transaction is remembered: the next import asks only for what came after it.
            Assert.Contains("\"LastTransactionID\":8", import.ImportContext.SecureContainer.GetData("OANDAV2_Account_View_JSON"));
        }

        [Fact]
        public void V2FillClosingTwoTradesBooksEachTradesUnitsAtTheDotDecimalPriceOnACommaDecimalMachine()
        {
            // The parser type is looked up by name in the importer's assembly and created with
            // binding flags that also reach a non-public constructor.
            var type = typeof(Oanda.OandaOAuthImporterV2).Assembly.GetType("Oanda.V20.AccountParserV2");
            var parser = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { new PluginServices().Context(), null }, null);
            // One fill of -3000 units closes two trades of 1000 and 2000, with every price given
            // as a dot-decimal string.
            var fill = new Oanda.V20.Model.Transaction { id = "9", type = "ORDER_FILL", time = "2026-03-04T11:00:00Z", instrument = "EUR_USD", units = "-3000", price = "1.09000",
                tradesClosed = new List<Oanda.V20.Model.TradeClosed> { new Oanda.V20.Model.TradeClosed { tradeID = "1", units = "-1000", price = "1.09000" },
                    new Oanda.V20.Model.TradeClosed { tradeID = "2", units = "-2000", price = "1.09000" } } };
            var statement = new Statement();
            var culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the dot is a group separator, so a culture-sensitive decimal.Parse would
            // read "1.09000" as 109000 and the price assertion would fail.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                type.GetMethod("ParseTrade", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(parser, new object[] { fill, statement });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // Each closed trade becomes a trade with its own units, not one trade of -3000.
            Assert.Equal(new[] { -1000m, -2000m }, statement.Trades.Select(t => t.Quantity));
            Assert.All(statement.Trades, t => Assert.Equal(1.09m, t.OriginalPrice));
        }

        [Fact]
        public void V2FeedPublishesTheDailyCandlesOfAnInstrument()
        {
            var services = new PluginServices();
            services.Settings["OandaV3_Bearer"] = "token-1";
            // Initialize with the channels subscribes the feed to DownloadElements; the assertions
            // right after OnNext rely on the download finishing within that call.
            new Oanda.OandaOAuthImporterV2().Initialize(services.Context(), services);

            // Monday 2 March to Friday 6 March 2026 covers five trading days, hence five daily
            // candles.
            services.DownloadElements.OnNext(new DownloadCommand { Instrument = new Instrument { ID = 7, Ticker = "EUR_USD" }, StartDate = new DateTime(2026, 3, 2), EndDate = new DateTime(2026, 3, 6, 23, 0, 0), BarSize = BarSize.Daily });

            Assert.Equal(5, services.Prices.Count);
            Assert.All(services.Prices, p => Assert.Equal(7, ((HistoricalPrice)p).InstrumentID));
            // The last candle is flagged LastElement to close the series.
            Assert.True(((HistoricalPrice)services.Prices.Last()).LastElement);
        }
    }
}
