// A broker statement through ImporterWorker into a new journal: the CSV importer's parser reads the file (its DoImport
// opens a file dialog) and the worker's own import steps, those AddStatement takes after its licence check, write it.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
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
using PriraTor.Plugin.Model;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using PriraTor.Tests.Plugins;
using Xunit;

namespace PriraTor.Tests.Import
{
    /// <summary>
    /// Runs the CSV, hand-built, connector and worker paths against one shared JournalFixture. Each
    /// test opens its own account, IMP1 to IMP7, and the assertions mostly read only that account's
    /// trades, positions and cash, so data other tests leave in the fixture stays out of them.
    /// </summary>
    public class StatementImportTests : IClassFixture<JournalFixture>
    {
        /// <summary>
        /// Four trades in CSVImporter's 17-field trade layout. The fields used are id, date and
        /// time, ticker, description, signed quantity, price, commission (left empty) and currency.
        /// ACME is bought 100 at 10 and 50 at 12, then all 150 are sold at 13, and 20 ZETA are
        /// bought and kept.
        /// </summary>
        private const string Csv =
            "B1,2024-03-01 10:00,ACME,Acme Corp,100,10,,gp,,USD,,,,,,,\r\n" +
            "B2,2024-03-04 10:00,ACME,Acme Corp,50,12,,gp,,USD,,,,,,,\r\n" +
            "S1,2024-03-05 10:00,ACME,Acme Corp,-150,13,,gp,,USD,,,,,,,\r\n" +
            "B3,2024-03-06 10:00,ZETA,Zeta Inc,20,5,,gp,,USD,,,,,,,\r\n";

        /// <summary>
        /// The fixture's Autofac container. The database services, the feedback service and the
        /// importer worker are all resolved from it, so every test writes into the same journal.
        /// </summary>
        private readonly IContainer _c;

        public StatementImportTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        /// <summary>
        /// Creates the account in the journal with USD and first-in-first-out forex position
        /// sorting; the id goes into two of the argument places.
        /// </summary>
        private AccountExt NewAccount(string id)
            => _c.Resolve<IAccountDatabaseService>().Create(id, "", id, "", "CSVImporter", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");

        /// <summary>
        /// The ImportContext comes from JournalImport.ContextFor for the given account and feedback
        /// service. Each test passes the same context to the plugin's Initialize and to the later
        /// Store call.
        /// </summary>
        private ImportContext Context(AccountExt account, IUIFeedbackService feedback) => JournalImport.ContextFor(_c, account, feedback);

        /// <summary>
        /// Takes text to the journal in two steps. The CSV is written to a uniquely named temp file
        /// and parsed by the importer's non-public ParseFile into a Statement; the statement is
        /// then stored through the worker's own import steps. The file is needed only for parsing
        /// and is removed before storing.
        /// </summary>
        private void Import(AccountExt account, string csv = Csv)
        {
            var context = Context(account, _c.Resolve<IUIFeedbackService>());
            // A fresh importer each call, so no instance state from an earlier Import carries into
            // the second call of the duplicate test.
            var plugin = new CSVImporter.CSVImporter();
            plugin.Initialize(context);
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // UTF8Encoding(false) writes no byte order mark, so the first row's id reaches the
            // parser as B1 and not behind three BOM bytes.
            File.WriteAllText(path, csv, new UTF8Encoding(false));
            // ParseFile is not public, so Step calls it by reflection, and the cast expects it to
            // return one Statement.
            var statement = (Statement)Step(plugin, "ParseFile", path);
            File.Delete(path);
            Store(account, plugin, context, statement);
        }

        private void Store(AccountExt account, IImportPlugin plugin, ImportContext context, Statement statement)
            => JournalImport.Store(_c, account, plugin, context, statement);

        /// <summary>
        /// Calls a non-public instance method by name through reflection. GetMethod must match
        /// exactly one such method: a misspelt name yields null and a NullReferenceException, and
        /// an overloaded name an AmbiguousMatchException.
        /// </summary>
        private static object Step(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps whatever the called method throws in TargetInvocationException.
                // Throwing the inner exception makes the test fail with the importer's own
                // exception type and message.
                throw e.InnerException;
            }
        }

        [Fact]
        public void BuysAndSellsBecomeTradesInstrumentsAndPositions()
        {
            var account = NewAccount("IMP1");
            Import(account);

            // The trades are ordered by date because the order of the account's collection is not
            // what is asserted; the four rows carry distinct times from March 1 to March 6.
            var trades = account.Trades.OrderBy(t => t.Date).ToArray();
            Assert.Equal(new[] { "B1", "B2", "S1", "B3" }, trades.Select(t => t.TransactionID));
            Assert.Equal(new[] { 100m, 50m, -150m, 20m }, trades.Select(t => t.Shares));
            Assert.Equal(new[] { "ACME", "ACME", "ACME", "ZETA" }, trades.Select(t => t.Instrument.Ticker));

            // Ordering by start date puts ACME first (opened March 1) and ZETA second (opened
            // March 6).
            var positions = account.Positions.OrderBy(p => p.StartDate).ToArray();
            // There are two positions, not four: the three ACME trades share one position that the
            // 150-share sale closes, and ZETA's single buy opens the other.
            Assert.Equal(2, positions.Length);
            // The expected profit is 100 × (13 − 10) + 50 × (13 − 12) = 300 + 50 = 350.
            Assert.True(positions[0].IsClosed);
            // 100 bought at 10 and 50 at 12, all sold at 13.
            Assert.Equal(350m, positions[0].Profit);
            Assert.False(positions[1].IsClosed);
            Assert.Equal("ZETA", positions[1].Instrument.Ticker);
            // An ActualShares of 20 is ZETA's one buy, still fully held.
            Assert.Equal(20m, positions[1].ActualShares);
        }

        [Fact]
        public void ASecondImportOfTheSameFileAddsNothing()
        {
            var account = NewAccount("IMP2");
            // The second import parses the same four rows again and hands them to Store. The
            // counts below equal those of one import, so the store step recognises each stored row
            // and adds no trade, position or instrument for it.
            Import(account);
            Import(account);

            Assert.Equal(4, account.Trades.Count());
            Assert.Equal(2, account.Positions.Count());
            // Instruments are counted across the whole journal, not per account. Other tests also
            // import ACME and ZETA into the shared fixture, so the count of 2 holds only if every
            // import reuses the instrument already stored for a ticker.
            Assert.Equal(2, _c.Resolve<IInstrumentDatabaseService>().GetAll().Count(i => i.Ticker == "ACME" || i.Ticker == "ZETA"));
        }

        [Fact]
        public void APositiveFeeInTheStatementIsStoredNegative()
        {
            var account = NewAccount("IMP4");
            // One trade row with 5 in the commission field. The parser keeps it as +5
            // (CSVImporterTests expects CommissionInBaseCurrency 5 for such a row), so the change
            // to −5 happens in the store step.
            Import(account, "F1,2024-03-01 10:00,ACME,Acme Corp,100,10,5,gp,,USD,,,,,,,\r\n");

            Assert.Equal(-5m, Assert.Single(account.Trades).Commission);
        }

        // A cash row that comes without a transaction id, as the known-check allows, is stored.
        [Fact]
        public void ACashTransactionWithoutAnIdIsStored()
        {
            var account = NewAccount("IMP6");
            // The statement is built by hand and only the plugin's Initialize runs, so Store
            // receives the cash row exactly as constructed, with no parser in between.
            var context = Context(account, _c.Resolve<IUIFeedbackService>());
            var plugin = new CSVImporter.CSVImporter();
            plugin.Initialize(context);
            var statement = new Statement();
            statement.CashTransactions.Add(new Statement.CashTransaction(new DateTime(2024, 3, 1), 100m, PriraTor.Common.CashTransactionType.Deposit, "Deposit", "USD", null, false, "", DateTime.MinValue, "", null));
            Store(account, plugin, context, statement);

            Assert.Equal(100m, Assert.Single(account.CashTransactions).Value);
        }

        // An importer that looks up a stored trade by its transaction id gets it with its instrument's type.
        [Fact]
        public void AStoredTradeIsReadBackWithItsInstrumentType()
        {
            var account = NewAccount("IMP7");
            var context = Context(account, _c.Resolve<IUIFeedbackService>());
            var plugin = new CSVImporter.CSVImporter();
            plugin.Initialize(context);
            var statement = new Statement();
            // Two hand-built trades of different instrument types: an option with an expiry and a
            // call type, and a future. Their transaction ids are used by no other test in the
            // class, so the lookups below find only these trades.
            statement.Trades.Add(new Statement.Trade(new DateTime(2024, 3, 1), "ACME 240621C10", "Acme call", 2, 100, 1.5m, "USD", PriraTor.Common.InstrumentType.Option, 0, new DateTime(2024, 6, 21), PriraTor.Common.OptionType.Call, 10, "IMP7O"));
            statement.Trades.Add(new Statement.Trade(new DateTime(2024, 3, 1), "ESM4", "E-mini", 1, 50, 5200, "USD", PriraTor.Common.InstrumentType.Future, 0, new DateTime(2024, 6, 21), PriraTor.Common.OptionType.None, 0, "IMP7F"));
            Store(account, plugin, context, statement);

            // The lookup goes through the context's DatabaseService by transaction id alone. Both
            // the option and the future must therefore come back from storage with their own
            // instrument type, not a default.
            Assert.Equal(PriraTor.Common.InstrumentType.Option, context.DatabaseService.GetTradeByTransactionId("IMP7O").Type);
            Assert.Equal(PriraTor.Common.InstrumentType.Future, context.DatabaseService.GetTradeByTransactionId("IMP7F").Type);
        }

        [Fact]
        public void TheMt4ConnectorBringsTheTerminalsClosedOrders()
        {
            // The terminal stand-in (stubs/WebServices/Prices, started by stubs/start.sh) answers from its ledger.
            var account = NewAccount("IMP5");
            var context = Context(account, _c.Resolve<IUIFeedbackService>());
            // The entry is written into the context's secure container before Initialize, so it is
            // already there when Initialize and DoImport run.
            context.SecureContainer.AddData("MT4_N_SetupFinished_Once", "True");
            var plugin = new PriraTor.MetaTrader4.MetaTrader4ConnectorImporter();
            plugin.Initialize(context);
            // Here DoImport itself fetches the statement from the terminal. Exactly one statement
            // is expected for ImportButton.First, and it is stored with the same context.
            Store(account, plugin, context, plugin.DoImport(context, ImportButton.First).Single());

            var trades = account.Trades.OrderBy(t => t.Date).ToArray();
            // Each closed order gives two trades, its number plus _buy or _sell. Order 5002 opens
            // long with a buy, while 5003 and 5005 open with a sell and close with a buy, as the
            // signs in the next assertion show.
            Assert.Equal(new[] { "5002_buy", "5002_sell", "5003_sell", "5003_buy", "5005_sell", "5005_buy" }, trades.Select(t => t.TransactionID));
            Assert.Equal(new[] { 10000m, -10000m, -20000m, 20000m, -5000m, 5000m }, trades.Select(t => t.Shares));
            Assert.Equal(new[] { "EURUSD", "GBPUSD" }, trades.Select(t => t.Instrument.Ticker).Distinct());
            // Three closed positions, one per order pair; the shares of each pair sum to zero.
            Assert.Equal(3, account.Positions.Count(p => p.IsClosed));
            // Besides trades, the imported statement brings cash: one of the account's cash
            // transactions must be worth 10000.
            Assert.Contains(account.CashTransactions, c => c.Value == 10000m);
            // The stop and target orders sit on the instrument of the trade they belong to.
            Assert.All(_c.Resolve<IOrderDatabaseService>().GetByAccountID(account.ID), o => Assert.Equal(trades.Single(t => t.ID == o.BindOpenTradeID).Instrument.ID, o.InstrumentID));
        }

        /// <summary>
        /// A feedback service that answers every question without a user. It keeps the original
        /// account id when the statement names another, answers No to questions, and cancels the
        /// transfers form. As a PluginServices it also collects StatusTexts and carries FileName.
        /// </summary>
        private sealed class UiServices : PluginServices, IUIFeedbackService
        {
            public AccountIDResult RequestAccountIDDiff(string currentAccountID, string statementAccountID) => AccountIDResult.OriginalAccount;
            public DialogResultEx RequestAnswer(string question) => DialogResultEx.No;
            public DialogResultEx RequestTransfersForm(List<ITransfer> transfer) => DialogResultEx.Cancel;
        }

        [Fact]
        public void TheWorkerThreadImportsNothingWhileTheLicenceRefuses()
        {
            var account = NewAccount("IMP3");
            // FileName is set on the services object, which the context also uses as its feedback
            // service. The GUID keeps the temp name apart from every other run.
            var services = new UiServices { FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv") };
            // A CommSec statement with one buy. A run that went past the licence refusal would
            // leave a trade on the account and fail the last assertion.
            File.WriteAllText(services.FileName, "Narration,Date,Type,Code,Units,Cost,Brokerage,Amount,Price,Ref\r\n" +
                "CBAU,02/11/2016,BUY,CBA,100,75.00,19.95,7519.95,75.20,1410422\r\n");
            var context = Context(account, services);
            IImportPlugin plugin = new CommSec.CommSecImporter();
            plugin.Initialize(context);
            // The worker is resolved from the container, which gives it the journal's services.
            // Initialize then binds it to this plugin, context, button and account before Start.
            var worker = _c.Resolve<IImporterWorker>();
            worker.Initialize(plugin, context, ImportService.ImportButton.First, account);
            // Start runs the import on its own thread. The loop polls ImportRunning every 20 ms
            // with no time limit, so it returns only once the worker clears the flag.
            worker.Start();
            while (worker.ImportRunning)
                Thread.Sleep(20);
            File.Delete(services.FileName);

            // Together, the two status texts show the worker took the refusal path and still ran
            // to its end. The empty trade list shows that nothing was written before the refusal.
            Assert.Contains("The journal is in read-only mode: nothing is imported.", services.StatusTexts);
            Assert.Contains("Import finished.", services.StatusTexts);
            Assert.Empty(account.Trades);
        }
    }
}
