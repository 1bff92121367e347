/*
 * Exercises the Flex web-service importer in two ways. The first test runs it through
 * JournalImport into a fresh journal account and checks what landed there. The second calls
 * Initialize and DoImport directly with a blank token and checks the error text.
 */
using InteractiveBrokers;
using PriraTor.Plugin.Import;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // The Flex web-service importer against the stand-in of the service (stubs/WebServices/Brokers, ledger.csv).
    public class FlexWebServiceTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _Journal;

        public FlexWebServiceTests(JournalFixture journal) => _Journal = journal;

        [Fact]
        public void ActivityStatementOfTheQueryFillsANewJournal()
        {
            // A new journal was never imported into, so the longer query (MonthToDate) is asked.
            var import = new JournalImport(_Journal.Container, "InteractiveBrokers Flex (webservice)", "USD", "Token", "token-1", "LastMonth", "1001", "MonthToDate", "1002");

            Assert.Equal("U1234567", Assert.Single(import.Run(new InteractiveBrokersWebserviceImporter())).AccountID);

            // Trades are ordered by date, so the sell of 60 MSFT follows both buys. Open positions
            // are sorted by ticker, putting AAPL first, and 100 − 60 = 40 MSFT remain open.
            Assert.Equal("MSFT:100 AAPL:50 MSFT:-60", import.Trades);
            Assert.Equal("AAPL:50 MSFT:40", import.OpenPositions);
            Assert.Equal(new[] { 50000m, 45m }, import.Cash);
        }

        [Fact]
        public void ABlankTokenEndsInTheServiceMessage()
        {
            var services = new PluginServices();
            services.Settings["Token"] = " ";
            // Both query settings get the same id, so whichever query the importer picks reaches
            // the service with the blank token.
            services.Settings["LastMonth"] = services.Settings["MonthToDate"] = "1002";
            IImportPlugin plugin = new InteractiveBrokersWebserviceImporter();
            plugin.Initialize(services.Context());

            var error = Assert.Throws<ImportException>(() => plugin.DoImport(services.Context(), ImportButton.First));

            Assert.Equal("Message from Interactive Brokers:\nToken is invalid.", error.Message);
        }
    }
}
