// Journal files through DatabaseService as the container joins it: a new journal keeps what is written to it across
// close, reopen and backup; an older journal is brought forward by the upgrade steps; a file that is no journal is refused.
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Skeletons;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using Xunit;

namespace PriraTor.Tests.Framework
{
    /// <summary>
    /// Each test class gets one JournalFixture, so every test here works in the same journal and
    /// container. That is why each test creates its own uniquely named account and instrument, and
    /// why any test that opens another file reopens the fixture's journal in its finally block.
    /// </summary>
    public class JournalFileTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _journal;
        private readonly IDatabaseService _db;

        public JournalFileTests(JournalFixture journal)
        {
            _journal = journal;
            // Resolved once, so this single IDatabaseService instance loads, closes, creates and
            // backs up every file these tests touch.
            _db = journal.Container.Resolve<IDatabaseService>();
        }

        // Opens a file as the program does: load, then tell the services that cache rows.
        private bool Open(string file)
        {
            var opened = _db.LoadDatabase(file);
            _journal.Container.Resolve<IMessagingService>().DatabaseReloaded();
            return opened;
        }

        /// <summary>
        /// Resolves on each call rather than caching the result, so a service is looked up afresh
        /// after a reload.
        /// </summary>
        private T Service<T>() { return _journal.Container.Resolve<T>(); }

        [Fact]
        public void ANewJournalKeepsItsAccountAndTradesAcrossCloseReopenAndBackup()
        {
            // The account is created with EUR as its base currency. After the reopen, that value
            // is read back from the file as proof that the row survived.
            var account = Service<IAccountDatabaseService>().Create("Journal", "", "J1", "", "", "", null, "EUR", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = Service<IInstrumentDatabaseService>().Create("JRNL", "JRNL", "JRNL", "EUR", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trades = Service<ITradeDatabaseService>();
            // The commission is passed as 1.25, yet the read-back below expects -1.25, while the
            // bulk-inserted -2 reads back as -2. So the test expects Create and BulkInsert to take
            // the commission with opposite signs.
            trades.Create(100, 10.5m, new DateTime(2021, 5, 3), "j1", 1.25m, "", instrument, 0, account, 1);
            // The table-direct insert writes by column ordinal, as statement imports do.
            trades.BulkInsert(new[] { new TradeSkeleton { Shares = -100, Price = 12.25m, Date = new DateTime(2021, 6, 1), Instrument = instrument, TransactionID = "j2", Commission = -2, Exchange = "", AccountID = account.ID, ExchangeRateToBase = 1 } });

            // Closing and then loading the same file makes the assertions that follow read from
            // disk, not from rows still held in memory.
            _db.CloseDatabase();
            Assert.False(_db.IsDatabaseOpen);
            Assert.True(Open(_journal.FileName));
            Assert.Equal("EUR", Service<IAccountDatabaseService>().GetAll().Single(a => a.ID == account.ID).BaseCurrency);
            // Ordering by date puts the Create trade before the bulk-inserted one, so the expected
            // arrays below are in the order (Create trade, BulkInsert trade).
            var read = Service<ITradeDatabaseService>().GetByAccountID(account.ID).OrderBy(t => t.Date).ToArray();
            Assert.Equal(new[] { 100m, -100m }, read.Select(t => t.Shares));
            Assert.Equal(new[] { 10.5m, 12.25m }, read.Select(t => t.Price));
            Assert.Equal(new[] { -1.25m, -2m }, read.Select(t => t.Commission));
            Assert.All(read, t => Assert.Equal(instrument.ID, t.Instrument.ID));

            // The backup path sits next to the journal and must not already be open. Two trades
            // are expected in it: the one from Create and the one from BulkInsert.
            var backup = _journal.FileName + ".backup.tdbx";
            try
            {
                _db.BackupTo(backup);
                Assert.True(Open(backup));
                Assert.Equal(2, Service<ITradeDatabaseService>().GetByAccountID(account.ID).Count());
            }
            finally
            {
                // The fixture's journal is reopened first, so the backup is no longer the loaded
                // file when it is deleted. Later tests also need the fixture's journal loaded.
                Open(_journal.FileName);
                File.Delete(backup);
            }
        }

        [Fact]
        public void ABulkInsertedTradeKeepsItsSettlementDate()
        {
            var account = Service<IAccountDatabaseService>().Create("Settle", "", "S1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = Service<IInstrumentDatabaseService>().Create("STLD", "STLD", "STLD", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trades = Service<ITradeDatabaseService>();
            trades.BulkInsert(new[] { new TradeSkeleton { Shares = 50, Price = 20, Date = new DateTime(2021, 7, 1), SettlementDate = new DateTime(2021, 7, 5), Instrument = instrument, TransactionID = "s1", Commission = 0, Exchange = "", AccountID = account.ID, ExchangeRateToBase = 1 } });

            // A separate SettlementDate is given only through the skeleton. Reading it back shows
            // that the ordinal insert put it in its own column and did not lose it.
            Assert.Equal(new DateTime(2021, 7, 5), trades.GetByAccountID(account.ID).Single().SettlementDate);
        }

        [Fact]
        public void AnUpdatedTradeIsReadBackWithItsNewPrice()
        {
            var account = Service<IAccountDatabaseService>().Create("Edit", "", "E1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = Service<IInstrumentDatabaseService>().Create("EDIT", "EDIT", "EDIT", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trades = Service<ITradeDatabaseService>();
            var trade = trades.Create(10, 5, new DateTime(2021, 8, 2), "e1", 0, "", instrument, 0, account, 1);
            // This first read fixes the starting price at 5, so the later 6 can only come from the
            // Update.
            Assert.Equal(5m, trades.GetTradeByID(trade.ID).Price);

            // Load returns an editable copy. The change takes effect only through Update, and
            // GetTradeByID then reads the stored value.
            var edited = trades.Load(trade.ID);
            edited.Price = 6;
            trades.Update(edited);

            Assert.Equal(6m, trades.GetTradeByID(trade.ID).Price);
        }

        [Fact]
        public void APositionKeepsItsTradeCurrencyMaeAndMfeAcrossAnUpdate()
        {
            var account = Service<IAccountDatabaseService>().Create("Excursion", "", "X1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = Service<IInstrumentDatabaseService>().Create("EXCR", "EXCR", "EXCR", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trade = Service<ITradeDatabaseService>().Create(10, 5, new DateTime(2021, 9, 1), "x1", 0, "", instrument, 0, account, 1);
            var positions = Service<IPositionDatabaseService>();
            // The position is tied to the trade's ID and date. The two excursion values are set on
            // the returned object and are stored only by the Update that follows.
            var position = positions.Create(instrument.ID, trade.Date, account.ID, PositionDirection.Long, trade.ID);
            position.MAETradeCcy = -1.5m;
            position.MFETradeCcy = 2.5m;
            positions.Update(position);

            // Read back and written again, as a recalculation that changes another field does.
            var read = positions.Load(position.ID);
            // The loaded object goes back unchanged. If Update dropped or reset the trade-currency
            // MAE and MFE columns, the second Load would show it.
            positions.Update(read);

            read = positions.Load(position.ID);
            Assert.Equal(-1.5m, read.MAETradeCcy);
            Assert.Equal(2.5m, read.MFETradeCcy);
        }

        // A journal file with the base tables of 2.0.2000.0 and what the given SQL adds.
        private static string OldJournal(string prefix, string sql)
        {
            // The GUID keeps parallel or leftover temp files apart. SqlCeEngine makes the empty
            // database file that the script then fills.
            var old = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N") + ".tdbx");
            using (var engine = new SqlCeEngine("Data Source=" + old))
                engine.CreateDatabase();
            using (var connection = new SqlCeConnection("Data Source=" + old))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // The base-table script and the extra SQL go out as one command text. Callers
                    // start their extra SQL with a newline so it never joins the script's last
                    // statement.
                    command.CommandText = File.ReadAllText(Path.Combine(JournalFixture.RepositoryRoot(), "tests", "PriraTor.Tests", "Framework", "Trades-2.0.2000.0.sql")) + sql;
                    command.ExecuteNonQuery();
                }
            }
            return old;
        }

        [Fact]
        public void AnOlderJournalIsBroughtToTheCurrentVersion()
        {
            // An account, as step 2626 gives the orders of old journals its ID.
            var old = OldJournal("old-", "\nINSERT INTO [Accounts] ([Name], [BaseCurrency], [CreatedOn]) VALUES ('Old account', 'USD', CURRENT_TIMESTAMP);");
            try
            {
                // Errors is a static list shared by every fixture, so it is cleared here so that
                // only errors reported while opening this file are counted.
                JournalFixture.SilentFeedback.Errors.Clear();
                Assert.True(Open(old));
                Assert.Empty(JournalFixture.SilentFeedback.Errors);
                // The stored __DBVersion must equal the assembly version of DatabaseService; any
                // other value means the upgrade stopped before its last step.
                Assert.Equal(typeof(DatabaseService).Assembly.GetName().Version.ToString(), Service<ISettingDatabaseService>().GetByName("__DBVersion").ValueAsAsciiString);
                // The old account, read with the columns the steps added, takes a trade with the columns they added.
                var account = Service<IAccountDatabaseService>().GetAll().Single();
                // The old Accounts row had no assigning-method column. The test expects the column
                // added by the upgrade to read back as FirstInFirstOut.
                Assert.Equal(ForexPositionSortingMethod.FirstInFirstOut, account.AssigningMethod);
                var instrument = Service<IInstrumentDatabaseService>().Create("OLD", "OLD", "OLD", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
                Service<ITradeDatabaseService>().Create(10, 5, new DateTime(2021, 1, 4), "o1", 0, "", instrument, 0, account, 1);
                Assert.Single(Service<ITradeDatabaseService>().GetByAccountID(account.ID));
            }
            finally
            {
                Open(_journal.FileName);
                File.Delete(old);
            }
        }

        [Fact]
        public void AJournalStampedWithAnUpgradeStepsOwnVersionSkipsThatStep()
        {
            // A temp file is built inline instead of through OldJournal, because this test must
            // run SQL against the file again after the failed open.
            var old = Path.Combine(Path.GetTempPath(), "at2621-" + Guid.NewGuid().ToString("N") + ".tdbx");
            using (var engine = new SqlCeEngine("Data Source=" + old))
                engine.CreateDatabase();
            Action<string> run = sql =>
            {
                using (var connection = new SqlCeConnection("Data Source=" + old))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                }
            };
            // The extra AccountID column on Orders is the obstacle the comment below describes.
            run(File.ReadAllText(Path.Combine(JournalFixture.RepositoryRoot(), "tests", "PriraTor.Tests", "Framework", "Trades-2.0.2000.0.sql"))
                + "\nALTER TABLE [Orders] ADD [AccountID] bigint NULL;");
            try
            {
                // With the column of step 2626 in the way the upgrade stops at that step, so the file holds the tables
                // of 2.1.2621.0; the column goes, the file is stamped with that version and given its account.
                Assert.ThrowsAny<Exception>(() => Open(old));
                // The failed open may leave the service partly attached to the file, so it is
                // closed before the file is altered through a separate connection.
                _db.CloseDatabase();
                // The version is written as a BLOB, the same form that ValueAsAsciiString reads
                // back as text. The added account is the one the comment above says the file is
                // given.
                run("ALTER TABLE [Orders] DROP COLUMN [AccountID];\nUPDATE [Settings] SET [Value] = CAST('2.1.2621.0' AS BLOB) WHERE [Name] = '__DBVersion';"
                    + "\nINSERT INTO [Accounts] ([Name], [BaseCurrency], [CreatedOn]) VALUES ('Account of 2621', 'USD', CURRENT_TIMESTAMP);");

                // This open succeeds only if the upgrade starts after the stamped version rather
                // than repeating the failing step. The version check then proves that all later
                // steps ran.
                Assert.True(Open(old));
                Assert.Equal(typeof(DatabaseService).Assembly.GetName().Version.ToString(), Service<ISettingDatabaseService>().GetByName("__DBVersion").ValueAsAsciiString);
            }
            finally
            {
                Open(_journal.FileName);
                File.Delete(old);
            }
        }

        [Fact]
        public void AnOlderJournalWithoutAccountsIsBroughtToTheCurrentVersion()
        {
            // Empty extra SQL leaves the Accounts table without rows, so steps that touch accounts
            // must cope with none.
            var old = OldJournal("noaccount-", "");
            try
            {
                Assert.True(Open(old));
                Assert.Equal(typeof(DatabaseService).Assembly.GetName().Version.ToString(), Service<ISettingDatabaseService>().GetByName("__DBVersion").ValueAsAsciiString);
            }
            finally
            {
                Open(_journal.FileName);
                File.Delete(old);
            }
        }

        [Fact]
        public void AJournalThatAlreadyHoldsTheComplexPositionTablesIsBroughtToTheCurrentVersion()
        {
            // An account, and the two tables of complex positions as step 2921 makes them.
            var old = OldJournal("complex-", "\nINSERT INTO [Accounts] ([Name], [BaseCurrency], [CreatedOn]) VALUES ('Complex account', 'USD', CURRENT_TIMESTAMP);"
                        + "\nCREATE TABLE [ComplexPositions] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [UnderlyingSymbol] nvarchar(50) COLLATE NOCASE NOT NULL, [Closed] bit NOT NULL);"
                        + "\nCREATE TABLE [ComplexPositions_X_OpenTradeID] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [ComplexPositionID] bigint NOT NULL, [OpenTradeID] bigint NOT NULL,"
                        + " CONSTRAINT [FK_ComplexPositions_ComplexPositionsXOpenTradeID] FOREIGN KEY ([ComplexPositionID]) REFERENCES [ComplexPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION);");
            try
            {
                JournalFixture.SilentFeedback.Errors.Clear();
                Assert.True(Open(old));
                Assert.Empty(JournalFixture.SilentFeedback.Errors);
            }
            finally
            {
                Open(_journal.FileName);
                File.Delete(old);
            }
        }

        [Fact]
        public void ANewJournalMadeOverALargerFileKeepsNothingOfThatFile()
        {
            var file = Path.Combine(Path.GetTempPath(), "over-" + Guid.NewGuid().ToString("N") + ".tdbx");
            var fresh = Path.Combine(Path.GetTempPath(), "fresh-" + Guid.NewGuid().ToString("N") + ".tdbx");
            // The target starts as 4 MiB of zero bytes, which is larger than a new journal.
            File.WriteAllBytes(file, new byte[4 * 1024 * 1024]);
            try
            {
                // Creating a second, fresh journal switches the service away from the first file,
                // and the close then releases the fresh one, so both lengths are read from closed
                // files. Equal lengths show that the first file was cut down, not written over in
                // place.
                Assert.True(_db.CreateNewAndOpenDatabase(file));
                Assert.True(_db.CreateNewAndOpenDatabase(fresh));
                _db.CloseDatabase();
                Assert.Equal(new FileInfo(fresh).Length, new FileInfo(file).Length);
            }
            finally
            {
                Open(_journal.FileName);
                File.Delete(file);
                File.Delete(fresh);
            }
        }

        [Fact]
        public void ATransactionKeepsAllItsWorkWhenItEndsAndNoneWhenAStepInItFails()
        {
            var accounts = Service<IAccountDatabaseService>();
            // The transaction ends through Dispose without an exception, so the account created
            // inside it should persist.
            using (Service<IDatabaseTransactionService>().Transaction())
                accounts.Create("Kept", "", "T1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            // A bookmark for an instrument the journal does not hold fails, after the account was written.
            Assert.ThrowsAny<Exception>(() =>
            {
                using (Service<IDatabaseTransactionService>().Transaction())
                {
                    var account = accounts.Create("Rolled back", "", "T2", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
                    // The -1 instrument makes this Create throw. The exception leaves the using
                    // block before the transaction ends normally, so the account created just
                    // before it should be discarded too.
                    Service<ILastAssignedCloseTradeDatabaseService>().Create(account.ID, -1, null);
                }
            });

            // Reloading the file makes the names below come from disk, so a row left only in
            // memory cannot pass the test.
            Assert.True(Open(_journal.FileName));
            var names = Service<IAccountDatabaseService>().GetAll().Select(a => a.Name).ToArray();
            Assert.Contains("Kept", names);
            Assert.DoesNotContain("Rolled back", names);
        }

        [Fact]
        public void AFileThatIsNoJournalIsRefusedAndKeptAsOld()
        {
            var file = Path.Combine(Path.GetTempPath(), "nojournal-" + Guid.NewGuid().ToString("N") + ".tdbx");
            // The text is long enough to fill the place of a file header, so the refusal rests on
            // the content and not on a too-short file.
            File.WriteAllText(file, "this is not a journal, but some text long enough to stand where a header would be");
            try
            {
                Assert.False(Open(file));
                Assert.False(_db.IsDatabaseOpen);
                // The refused file is expected to be set aside under the same name plus ".old";
                // the finally block deletes both names.
                Assert.True(File.Exists(file + ".old"));
            }
            finally
            {
                Open(_journal.FileName);
                File.Delete(file);
                File.Delete(file + ".old");
            }
        }

        [Fact]
        public void APositionsCustomFieldIsReadAgainAfterTheJournalReloads()
        {
            var account = Service<IAccountDatabaseService>().Create("Fields", "", "F1", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            var instrument = Service<IInstrumentDatabaseService>().Create("FLDS", "FLDS", "FLDS", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var trade = Service<ITradeDatabaseService>().Create(10, 5, new DateTime(2021, 1, 4), "f1", 0, "", instrument, 0, account, 1);
            var fields = Service<IPositionXStringDatabaseService>();
            // The custom field is keyed by the trade's ID, not by a position.
            fields.Set(trade.ID, PositionCustomField.SPREAD, "calendar");

            Assert.True(Open(_journal.FileName));
            // The same fields service instance, resolved before the reload, must return the value
            // again. This relies on Open announcing the reload to the services that cache rows.
            Assert.Equal("calendar", fields.Get(trade.ID, PositionCustomField.SPREAD));
        }
    }
}
