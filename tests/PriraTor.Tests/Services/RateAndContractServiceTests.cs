// Jobs that call the rate and contract services (answered by the stand-in stubs/start.sh starts): an ATAS file through
// ImporterWorker's own import steps, those AddStatement takes after its licence check, into a euro account of a new
// journal; the tax currency rate download.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using PriraTor.Common.Feedback;
using PriraTor.Common.Import;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Plugin.Import;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using PriraTor.Tests.Plugins;
using Xunit;

namespace PriraTor.Tests.Services
{
    /// <summary>
    /// Shares the fixture's container, and so its journal, with every test in the class.
    /// </summary>
    public class RateAndContractServiceTests : IClassFixture<JournalFixture>
    {
        private readonly IContainer _c;

        public RateAndContractServiceTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        /// <summary>
        /// Gives a fixed reply to each prompt the import may raise: keep the original account,
        /// answer No, cancel transfers. Status texts are read from the inherited StatusTexts.
        /// </summary>
        private sealed class Feedback : PluginServices, IUIFeedbackService
        {
            public AccountIDResult RequestAccountIDDiff(string currentAccountID, string statementAccountID) => AccountIDResult.OriginalAccount;
            public DialogResultEx RequestAnswer(string question) => DialogResultEx.No;
            public DialogResultEx RequestTransfersForm(List<ITransfer> transfer) => DialogResultEx.Cancel;
        }

        /// <summary>
        /// Builds one SpreadsheetML row of string cells, with each value put between the Data tags
        /// as it is.
        /// </summary>
        private static string Row(params string[] cells) => "<Row>" + string.Concat(cells.Select(c => "<Cell><Data ss:Type=\"String\">" + c + "</Data></Cell>")) + "</Row>";

        // One ATAS execution of the ticker on 5 March 2024.
        private AccountExt ImportAtas(string id, string ticker, Feedback feedback)
        {
            // The account's currency is EUR, so a trade in a USD contract needs a rate to euros.
            var account = _c.Resolve<IAccountDatabaseService>().Create(id, "", id, "", "ATAS", "", null, "EUR", ForexPositionSortingMethod.FirstInFirstOut, "");
            var context = JournalImport.ContextFor(_c, account, feedback);
            var plugin = new ExcelBasedImporters.Atas();
            ((IImportPlugin)plugin).Initialize(context);
            // A new GUID gives each call its own temporary file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // The header row names the columns the ATAS importer reads, and the single data row
            // puts the ticker with its @CME_1 suffix in the Instrument column.
            File.WriteAllText(path, "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"Executions\"><Table>" +
                Row("Account", "Instrument", "Time", "Exchange ID", "Direction", "Price", "Volume", "Commission") +
                Row(id, ticker + "@CME_1", "05.03.2024 15:30:00", "E1", "Buy", "5100.25", "1", "2.5") + "</Table></Worksheet></Workbook>");
            var culture = Thread.CurrentThread.CurrentCulture;
            // With en-US, the price 5100.25 and the commission parse with '.' as the decimal mark.
            // The thread's culture is set back once parsing returns.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            var statements = plugin.ParseFileForTests(path);
            Thread.CurrentThread.CurrentCulture = culture;
            File.Delete(path);

            foreach (var statement in statements)
                JournalImport.Store(_c, account, plugin, context, statement);
            return account;
        }

        [Fact]
        public void AnAtasTradeInDollarsTakesTheContractAndTheTablesRateToEuros()
        {
            // Assert.Single also proves that the one data row produced exactly one trade.
            var trade = Assert.Single(ImportAtas("RC1", "ESZ4", new Feedback()).Trades);

            // The multiplier and currency come from the contract service, since the file gives
            // neither.
            Assert.Equal(50m, trade.Instrument.Multiplier);
            Assert.Equal("USD", trade.Instrument.Currency);
            // The third Friday of December 2024.
            Assert.Equal(new DateTime(2024, 12, 20), trade.Instrument.ExpirationDate);
            // 5 March takes the table's row of 2 January: 1.0956 dollars a euro.
            Assert.Equal(1 / 1.0956m, trade.ExchangeRateToBase, 6);
        }

        [Fact]
        public void AnAtasContractTheTableLacksEndsInTheImportersMessage()
        {
            var feedback = new Feedback();

            // The unknown ticker yields no trade at all, not a trade with missing contract data.
            Assert.Empty(ImportAtas("RC2", "QQZ4", feedback).Trades);
            Assert.Contains(feedback.StatusTexts, t => t.StartsWith("Unable to parse line:") && t.Contains("QQZ4@CME_1"));
        }

        [Fact]
        public void TaxRatesAreStoredAndACurrencyTheTableLacksEndsInTheDownloadsMessage()
        {
            var day = new DateTime(2024, 3, 5);
            // One day is asked for two currencies against USD: GBP, which the table holds, and
            // XTS, which it lacks.
            _c.Resolve<ITaxCurrencyRateDownloadService>().UpdateCurrencyRates("USD",
                new Dictionary<string, HashSet<DateTime>> { { "GBP", new HashSet<DateTime> { day } }, { "XTS", new HashSet<DateTime> { day } } }, null);

            // The failure goes to the fixture's shared SilentFeedback, not to a per-test service,
            // with the day formatted in the current culture.
            Assert.Contains("Unable to download exchange rate USD->XTS at " + day, JournalFixture.SilentFeedback.Errors);
            // Single shows that only the GBP rate was stored. The expected value is 0.8679 divided
            // by the dollar rate 1.0956, about 0.792164, compared to six decimals.
            Assert.Equal(0.8679m / 1.0956m, Assert.Single(_c.Resolve<ITaxCurrencyRateDatabaseService>().GetByCurrencyFrom("USD")).Value, 6);
        }
    }
}
