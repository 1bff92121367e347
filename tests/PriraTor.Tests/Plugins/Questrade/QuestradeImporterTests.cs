/*
 * Runs the Questrade importer end to end through JournalImport with a refresh token and an account
 * view, and checks the failure when the token is missing. It also drives the importer's price feed
 * with one DownloadCommand through PluginServices.
 */
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // The Questrade importer and feed against the stand-in of its login and API servers (stubs/WebServices/Brokers,
    // ledger.csv), set up as the setup form leaves it: the refresh token and the accounts marked for import.
    public class QuestradeImporterTests : IClassFixture<JournalFixture>
    {
        /// <summary>
        /// One account, 26598145, is marked for import, so Run should return exactly one statement
        /// with that id.
        /// </summary>
        private const string View = "[{\"Number\":26598145,\"IsPrimary\":true,\"Import\":true}]";
        private readonly JournalFixture _Journal;

        public QuestradeImporterTests(JournalFixture journal) => _Journal = journal;

        [Fact]
        public void ImportsTheExecutionsOfTheAccountIntoANewJournal()
        {
            var import = new JournalImport(_Journal.Container, "QuestradeAPI", "USD", "Refresh_Access_Token", "refresh-1", "Questrade_Account_View_JSON", View);

            Assert.Equal("26598145", Assert.Single(import.Run(new Questrade.QuestradeImporter())).AccountID);

            // The AAPL sell of 5 reduces the 10 bought, leaving AAPL:5 open beside MSFT:20.
            Assert.Equal("AAPL:10 MSFT:20 AAPL:-5", import.Trades);
            Assert.Equal("AAPL:5 MSFT:20", import.OpenPositions);
        }

        [Fact]
        public void ABlankRefreshTokenImportsNothingAndSaysWhy()
        {
            // No Refresh_Access_Token pair is given, so the login fails and its HTTP 400 code ends
            // up in a status text.
            var import = new JournalImport(_Journal.Container, "QuestradeAPI", "USD", "Questrade_Account_View_JSON", View);

            Assert.Empty(import.Run(new Questrade.QuestradeImporter()));

            Assert.Contains(import.StatusTexts, s => s.Contains("(400)"));
        }

        [Fact]
        public void FeedPublishesTheDailyCandlesOfTheSearchedSymbol()
        {
            var services = new PluginServices();
            services.Settings["Refresh_Access_Token"] = "refresh-1";
            new Questrade.QuestradeImporter().Initialize(services.Context(), services);

            // Monday 2 March to Friday 13 March 2026 spans two working weeks, hence ten daily
            // candles.
            services.DownloadElements.OnNext(new DownloadCommand { Instrument = new Instrument { ID = 5, Ticker = "AAPL" }, StartDate = new DateTime(2026, 3, 2), EndDate = new DateTime(2026, 3, 13), BarSize = BarSize.OneDay });

            Assert.Equal(10, services.Prices.Count);
            var last = (HistoricalPrice)services.Prices.Last();
            Assert.Equal(5, last.InstrumentID);
            Assert.True(last.LastElement);
        }
    }
}
