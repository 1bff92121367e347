/*
 * Opens, creates, copies and backs up the trading journal's SQL Server CE database file, and
 * upgrades its schema step by step when the file is older than the running assembly. LoadDatabase
 * reads a "__DBVersion" row through the setting service and compares it with the assembly version.
 * If the stored version is lower, UpdateDbStructure runs every migration whose threshold is above
 * it, in ascending order, and the new version is written back only after the chain returns. Each
 * migration sends raw SQL through RunSQLCommand, and many of them report failures as status text
 * through the feedback service. A separate pair of wait handles lets calculations and position
 * assignment exclude each other.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Threading;

using SqlOM = System.Data.SqlClient;

using OM = PriraTor.ObjectModel;
using PriraTor.Utils;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.Winforms.Database;
using PriraTor.Framework;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Common.Feedback;

namespace PriraTor.ServiceModel
{
    /// <summary>
    /// Implements the database service and the calculation service on one object, so the same two
    /// wait handles guard both the file lifecycle callers and the calculation callers.
    /// </summary>
    public class DatabaseService : IDatabaseService, IDatabaseCalculationService
    {
        /// <summary>
        /// Reads and writes the "__DBVersion" stamp that decides which migrations LoadDatabase
        /// runs.
        /// </summary>
        private readonly ISettingDatabaseService _SettingDatabaseService;
        private readonly IUIFeedbackService _UiFeedbackService;

        /// <summary>
        /// Stored by the constructor; of these three, only the cash transaction service is used,
        /// when RegenerateCashTransactionTransactionID rewrites every row.
        /// </summary>
        private readonly ITradeDatabaseService _TradeDatabaseService;
        private readonly ISplitEventDatabaseService _SplitEventDatabaseService;
        private readonly ICashTransactionDatabaseService _CashTransactionDatabaseService;




        /// <summary>
        /// First statement in the migration chain; it runs for any database stamped below
        /// 2.0.2249.0.
        /// </summary>
        private const string _Sql2249 = "ALTER TABLE Instruments ADD DownloadSymbol NVARCHAR(50) NULL";

        /// <summary>
        /// Created signaled, so the first CheckAvailability or PositionAssignmentStart passes
        /// without waiting. Being a manual-reset event, a successful WaitOne does not clear it, so
        /// any number of waiters can pass while it stays set.
        /// </summary>
        private readonly ManualResetEvent _PositionBlock = new ManualResetEvent(true);
        /// <summary>
        /// Shared by StartCalculation, PositionAssignmentStart and WaitForCalculationsHaveFinished.
        /// All three reach it through this one instance.
        /// </summary>
        private CalculationHelper _Calculation = new CalculationHelper();

        #region Init

        /// <summary>
        /// Only stores the injected services. No database is opened until CreateNewAndOpenDatabase
        /// or LoadDatabase is called.
        /// </summary>
        public DatabaseService(
            ISettingDatabaseService settingDatabaseService,
            ITradeDatabaseService tradeDatabaseService,
            ISplitEventDatabaseService splitEventDatabaseService,
            ICashTransactionDatabaseService cashTransactionDatabaseService,
            IUIFeedbackService uiFeedbackService)
        {
            this._SettingDatabaseService = settingDatabaseService;
            this._UiFeedbackService = uiFeedbackService;


            this._TradeDatabaseService = tradeDatabaseService;
            this._SplitEventDatabaseService = splitEventDatabaseService;
            this._CashTransactionDatabaseService = cashTransactionDatabaseService;

        }

        #endregion

        /// <summary>
        /// Set by LoadDatabase only after any schema upgrade has finished, and cleared to an empty
        /// string by CloseDatabase.
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// Becomes true once DALHelper.LoadDatabase succeeds, before the version stamp is checked.
        /// It goes false on a load failure or on CloseDatabase.
        /// </summary>
        public bool IsDatabaseOpen { get; private set; }
        /// <summary>
        /// Takes the file name part of the full path, for example "C:\\data\\a.tdbx" gives
        /// "a.tdbx". It builds a new FileInfo from FileName on every read.
        /// </summary>
        public string DatabaseName { get { return new FileInfo(this.FileName).Name; } }

        /// <summary>
        /// Writes the template database embedded in the assembly to fileName, then opens it through
        /// LoadDatabase with rebuild on. Every exception on this path, the load and upgrade
        /// included, is swallowed and turned into false.
        /// </summary>
        public bool CreateNewAndOpenDatabase(string fileName)
        {
            try
            {
                // Reads the database template embedded as a manifest resource in this assembly
                // under that exact resource name.
                System.IO.Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PriraTor.Winforms.Database.Trades.sdf");
                // The target is created if it is missing, and emptied if it exists.
                System.IO.Stream createSdfDbStream = System.IO.File.Create(fileName);

                // Copies the whole template into the new file, so the new database starts with the
                // template's schema and its version stamp, if it has one.
                Tools.CopyStream(myStream, createSdfDbStream);

                // Closing releases this process's write handle on the file before LoadDatabase
                // opens it.
                createSdfDbStream.Close();

                // A newly written template still goes through the version check, so a template
                // stamped older than the assembly is upgraded right away.
                return this.LoadDatabase(fileName);
            }
            catch
            {
                // The caller gets only false. No message is shown here, unlike the SqlCeException
                // path in LoadDatabase.
                return false;
            }
        }

        /// <summary>
        /// Always asks for rebuild. The flag is passed down to UpdateDbStructure.
        /// </summary>
        public bool LoadDatabase(string fileName)
        {
            return this.LoadDatabase(fileName, true);
        }

        /// <summary>
        /// Returns false only when DALHelper.LoadDatabase throws a SqlCeException. Other exceptions
        /// from the load, from parsing the stored version, or from a migration that has no catch of
        /// its own propagate to the caller. When fileName does not exist, the given name is ignored
        /// and a default journal location is used instead.
        /// </summary>
        public bool LoadDatabase(string fileName, bool rebuild)
        {
            // A missing file does not fail. It falls through to the default location branch below.
            if (System.IO.File.Exists(fileName))
            {
                try
                {
                    // Only this call is covered by the SqlCeException handler. The version check
                    // and the migrations that follow run outside it.
                    OM.DALHelper.LoadDatabase(fileName);
                }
                catch (SqlCeException exception)
                {
                    // The failure message joins the localized prefix and the exception text with a
                    // line break, and the method returns before FileName is changed, so the
                    // previous value stays.
                    this.IsDatabaseOpen = false;
                    this._UiFeedbackService.ShowMessage(string.Format("{0}:\r\n{1}", SR.DS_DbLoadFail, exception.Message), SR.DS_OpeningDbFailed, MessageBoxButtonsEx.OK, MessageBoxIconEx.Error);
                    return false;
                }

                // The running assembly's version is the target that the stored stamp is compared
                // against.
                Version appVer = Assembly.GetExecutingAssembly().GetName().Version;

                // A null result means the database has no version stamp yet.
                SettingExt dbVer = this._SettingDatabaseService.GetByName("__DBVersion");


                // Set before the stamp is created or updated and before the migrations run.
                this.IsDatabaseOpen = true;

                // A database without a stamp is treated as current. It is stamped with the
                // assembly version and no migration runs.
                if (dbVer == null)
                    dbVer = this._SettingDatabaseService.Create("__DBVersion", appVer.ToString());
                else
                {
                    // Caching in the data layer is switched off for the length of the version
                    // check and any migration, and switched back on afterwards.
                    OM.DALHelper.DisableCaching = true;

                    // The stamp is parsed as text. A malformed value makes the Version constructor
                    // throw, and that exception leaves LoadDatabase.
                    Version version = new Version(dbVer.ValueAsAsciiString);

                    // Only an older stamp triggers work. A stamp equal to or newer than the
                    // assembly version leaves the schema and the stamp as they are.
                    if (version < appVer)
                    {
                        this.UpdateDbStructure(version, rebuild);

                        // The stamp advances only after UpdateDbStructure returns. If a migration
                        // without a catch throws, the stamp keeps its old value.
                        dbVer.ValueAsAsciiString = appVer.ToString();

                        this._SettingDatabaseService.Update(dbVer);
                    }

                    // Reached only when no exception left the block above.
                    OM.DALHelper.DisableCaching = false;
                }

                // Recorded only for a file that was found, and only after any upgrade, so BackupTo
                // and DatabaseName see the path that was really opened.
                this.FileName = fileName;
            }
            else
            {
                // The default folder lives under the user's Personal special folder and is created
                // on first use.
                string dblocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MelbeLio");

                if (!Directory.Exists(dblocation))
                    Directory.CreateDirectory(dblocation);

                // A journal already at this path is opened; the built-in template is written only
                // when no file is there.
                string defaultFile = Path.Combine(dblocation, "MyTradingDiary.tdbx");
                // The recursive call passes the same rebuild flag and sets FileName itself; its
                // result is returned directly, so the final return true below is skipped on this
                // path.
                return System.IO.File.Exists(defaultFile) ? this.LoadDatabase(defaultFile, rebuild) : this.CreateNewAndOpenDatabase(defaultFile);
            }

            return true;
        }

        /// <summary>
        /// Clears the open flag and the file name after the data layer has closed the database.
        /// </summary>
        public void CloseDatabase()
        {
            OM.DALHelper.CloseDatabase();
            this.IsDatabaseOpen = false;
            this.FileName = "";
        }

        /// <summary>
        /// Copies a database file from one path to another, first moving any existing target aside
        /// as a backup.
        /// </summary>
        public void CopyTo(string from, string to)
        {
            // Only identical strings count as the same file. Two different spellings of one path
            // are not detected here.
            if (from == to)
                return;

            // An existing target is first copied to the same name with ".bak" appended,
            // overwriting an older backup, and then deleted. For example, "a.tdbx" becomes
            // "a.tdbx.bak".
            if (System.IO.File.Exists(to))
            {
                System.IO.File.Copy(to, to + ".bak", true);
                System.IO.File.Delete(to);
            }

            // The target no longer exists at this point, so File.Copy is called without overwrite.
            System.IO.File.Copy(from, to);
        }

        /// <summary>
        /// Tries to compact the open database before copying the file at FileName to the given
        /// target.
        /// </summary>
        public void BackupTo(string to)
        {
            // Runs before the copy so that the backup is taken from the compacted file.
            OM.DALHelper.TryCompactDB();

            // Uses FileName as the source, which LoadDatabase sets only after a successful open
            // and upgrade.
            OM.DALHelper.BackupDB(FileName, to);
        }

        #region IDatabaseCalculationService

        /// <summary>
        /// Waits until no position assignment holds the block and then returns an actuator built on
        /// the shared calculation helper. Callers treat the result as an IDisposable scope.
        /// </summary>
        public IDisposable StartCalculation()
        {
            // Uses the default block = true, so this waits without a timeout until _PositionBlock
            // is signaled.
            this.CheckAvailability();

            return new CalculationActuator(this._Calculation);
        }

        /// <summary>
        /// Waits on the calculation helper first and the position block second. This order is kept
        /// the same in WaitForCalculationsHaveFinished. The lock lets one assignment at a time pass
        /// the waits and reset the block.
        /// </summary>
        public IDisposable PositionAssignmentStart()
        {
            // The lock object is the event itself, and it is held across both waits. A second
            // caller therefore queues on the lock until the first has passed both waits and got
            // its actuator.
            lock (_PositionBlock)
            {
                // Passes -1 to the calculation helper's WaitOne while the lock is held.
                _Calculation.WaitOne(-1);

                // Waits without a timeout. Because the event is manual-reset, this wait does not
                // clear it by itself.
                _PositionBlock.WaitOne();
                return new PositionAssignmentActuator(_PositionBlock);
            }
        }

        /// <summary>
        /// Returns true only when both waits succeed within the given timeout. The timeout applies
        /// to each wait separately, so the call can take up to twice the timeout.
        /// </summary>
        public bool WaitForCalculationsHaveFinished(int timeout)
        {
            // The && short-circuits: if the calculation wait fails, the position block is not
            // checked and the result is false.
            return this._Calculation.WaitOne(timeout) && this._PositionBlock.WaitOne(timeout);
        }

        /// <summary>
        /// Returns whether a position assignment held the block at the moment of the call. With
        /// block set, it then waits without a timeout until the block is released, so the return
        /// value describes the state before the wait.
        /// </summary>
        public bool CheckAvailability(bool block = true)
        {
            // A zero timeout only tests the event. For example, an unsignaled block gives
            // WaitOne(0) == false, so blocked is true.
            bool blocked = !_PositionBlock.WaitOne(0);

            // Passing false turns the call into a plain test that does not wait.
            if (block)
                _PositionBlock.WaitOne();

            return blocked;
        }

        #endregion


        #region DB Updates

        /// <summary>
        /// Runs each migration whose threshold version is higher than the stored version, in
        /// ascending threshold order, so a database that is several versions behind receives every
        /// missing step in sequence. Later steps depend on earlier ones; for example, 2930 alters
        /// ComplexPositions created in 2921, and 2941 references SplitPositions created in 2934.
        /// The rebuildEnabled parameter is not read in this method.
        /// </summary>
        private void UpdateDbStructure(Version dbVersion, bool rebuildEnabled)
        {
            Version currentVersion;
            // Version compares major, then minor, then build, then revision. For example,
            // 2.1.2573.0 is greater than 2.0.2840.0 because its minor part is higher, whatever the
            // build number.
            currentVersion = new Version("2.0.2249.0");
            if (dbVersion < currentVersion)
                this.RunSQLCommand(_Sql2249);
            currentVersion = new Version("2.0.2312.0");
            if (dbVersion < currentVersion)
                this.UpdateTo2312();
            currentVersion = new Version("2.0.2364.0");
            if (dbVersion < currentVersion)
                this.UpdateTo2364();
            currentVersion = new Version("2.0.2382.0");
            if (dbVersion < currentVersion)
                this.UpdateTo2382();
            currentVersion = new Version("2.0.2395.0");
            if (dbVersion < currentVersion)
                this.UpdateTo2395();
            currentVersion = new Version("2.0.2462.0");
            if (dbVersion < currentVersion)
                this.UpdateTo2462();
            currentVersion = new Version("2.0.2478.0");
            if (dbVersion < currentVersion)
                this.UpdateTo2478();

            currentVersion = new Version("2.0.2516.0");
            if (dbVersion < currentVersion)
                this.UpdateTo2516();

            currentVersion = new Version("2.0.2554.0");
            // This step uses <=, so a database stamped exactly 2.0.2554.0 also receives it. Every
            // other step uses a strict <.
            if (dbVersion <= currentVersion)
                UpdateTo2555();

            // Example trace: a database stamped 2.1.2600.0 skips every step up to and including
            // UpdateTo2589 and starts with UpdateTo2621, because 2.1.2600.0 is not less than
            // 2.1.2589.0.
            currentVersion = new Version("2.1.2573.0");
            if (dbVersion < currentVersion)
                UpdateTo2573();

            currentVersion = new Version("2.1.2575.0");
            if (dbVersion < currentVersion)
                UpdateTo2575();

            currentVersion = new Version("2.1.2589.0");
            if (dbVersion < currentVersion)
                UpdateTo2589();

            currentVersion = new Version("2.1.2621.0");
            if (dbVersion < currentVersion)
                UpdateTo2621();

            currentVersion = new Version("2.1.2626.0");
            if (dbVersion < currentVersion)
                UpdateTo2626();

            currentVersion = new Version("2.1.2678.0");
            if (dbVersion < currentVersion)
                UpdateTo2678();

            currentVersion = new Version("2.1.2740.0");
            if (dbVersion < currentVersion)
                UpdateTo2740();

            currentVersion = new Version("2.1.2793.0");
            if (dbVersion < currentVersion)
                UpdateTo2793();

            currentVersion = new Version("2.1.2840.0");
            if (dbVersion < currentVersion)
                UpdateTo2840();

            currentVersion = new Version("2.2.2912.0");
            if (dbVersion < currentVersion)
                UpdateTo2912();          

            currentVersion = new Version("2.2.2921.0");
            if (dbVersion < currentVersion)
                UpdateTo2921();

            currentVersion = new Version("2.2.2922.0");
            if (dbVersion < currentVersion)
                UpdateTo2922();

            currentVersion = new Version("2.2.2930.0");
            if (dbVersion < currentVersion)
                UpdateTo2930();

            currentVersion = new Version("2.2.2934.0");
            if (dbVersion < currentVersion)
                UpdateTo2934();

            currentVersion = new Version("2.2.2941.0");
            if (dbVersion < currentVersion)
                UpdateTo2941();

            currentVersion = new Version("2.2.2943.0");
            if (dbVersion < currentVersion)
                UpdateTo2943();

            currentVersion = new Version("2.2.2987.0");
            if (dbVersion < currentVersion)
                UpdateTo2987();

            currentVersion = new Version("2.2.2997.0");
            if (dbVersion < currentVersion)
                UpdateTo2997();

            currentVersion = new Version("2.2.3004.0");
            if (dbVersion < currentVersion)
                UpdateTo3004();

            currentVersion = new Version("2.2.3007.0");
            // The threshold here is 2.2.3007.0 while the method is named 3006, so a stamp of
            // exactly 2.2.3006.0 still receives these indexes.
            if (dbVersion < currentVersion)
                UpdateTo3006();

            currentVersion = new Version("2.2.3019.0");
            if (dbVersion < currentVersion)
                this.UpdateTo3019();

            currentVersion = new Version("2.2.3047.0");
            if (dbVersion < currentVersion)
                UpdateTo3047();

            currentVersion = new Version("2.2.3055.0");
            if (dbVersion < currentVersion)
                UpdateTo3055();

            currentVersion = new Version("2.2.3199.0");
            if (dbVersion < currentVersion)
                UpdateTo3199();

            currentVersion = new Version("2.3.3242.0");
            if (dbVersion < currentVersion)
                UpdateTo3242();

            currentVersion = new Version("2.3.3272.0");
            if (dbVersion < currentVersion)
                UpdateTo3272();

            currentVersion = new Version("2.3.3274.0");
            if (dbVersion < currentVersion)
                UpdateTo3274();

            currentVersion = new Version("2.3.3313.0");
            if (dbVersion < currentVersion)
                UpdateTo3313();

            currentVersion = new Version("2.4.3356.0");
            if (dbVersion < currentVersion)
                UpdateTo3356();

            currentVersion = new Version("2.4.3393.0");
            if (dbVersion < currentVersion)
                UpdateTo3393();

            currentVersion = new Version("2.4.3442.0");
            if (dbVersion < currentVersion)
                UpdateTo3442();

            currentVersion = new Version("2.4.3457.0");
            if (dbVersion < currentVersion)
                UpdateTo3457();


            currentVersion = new Version("2.5.3631.0");
            if (dbVersion < currentVersion)
                UpdateTo3631();

            currentVersion = new Version("3.0.3640.0");
            if (dbVersion < currentVersion)
                UpdateTo3640();

            currentVersion = new Version("3.1.3867.0");
            if (dbVersion < currentVersion)
                UpdateTo3867();

            currentVersion = new Version("3.2.4040.0");
            if (dbVersion < currentVersion)
                UpdateTo4040();

            currentVersion = new Version("3.2.4083.0");
            if (dbVersion < currentVersion)
                UpdateTo4083();

            currentVersion = new Version("3.2.4112.0");
            if (dbVersion < currentVersion)
                UpdateTo4112();

            // Final step, with the highest threshold. A database stamped below 18.2.4318.0 has
            // every cash transaction ID rebuilt after all schema steps have run.
            currentVersion = new Version("18.2.4318.0");
            if (dbVersion < currentVersion)
                RegenerateCashTransactionTransactionID();
        }



        /// <summary>
        /// Replaces each cash transaction's TransactionID with a value derived from its own fields
        /// and saves the rows one by one. Rows with the same date, currency, type and description
        /// end up with the same ID.
        /// </summary>
        private void RegenerateCashTransactionTransactionID()
        {
            // Loads every cash transaction through the injected service. An empty table makes the
            // loop do nothing.
            var cashTransactions = _CashTransactionDatabaseService.GetAll();
            foreach (CashTransactionExt row in cashTransactions)
            {
                StringBuilder sb = new StringBuilder();

                // DateTime.ToBinary packs the ticks and the kind into one long, which is written
                // as decimal digits. It leads the key, so two rows differ first by exact
                // timestamp.
                sb.Append(row.Date.ToBinary().ToString());
                sb.Append(row.ISOCurrencySymbol);
                sb.Append(row.Type.ToString());
                // The parts are joined without separators. A null currency or description appends
                // nothing, because StringBuilder.Append ignores a null string.
                sb.Append(row.Description);

                // The joined key is cut to at most 98 characters, which fits the nvarchar(100)
                // column added in UpdateTo2478.
                row.TransactionID = this.CutTransactionID(sb.ToString());
                _CashTransactionDatabaseService.Update(row);
            }

        }

        /// <summary>
        /// Keeps the first 98 characters of a longer string and returns shorter strings unchanged.
        /// For example, a 120-character key becomes its first 98 characters, and a 40-character key
        /// is returned as is.
        /// </summary>
        private String CutTransactionID(string transactionID)
        {
            if (transactionID.Length > 98)
            {
                return transactionID.Substring(0, 98);
            }
            return transactionID;
        }



        /// <summary>
        /// Runs any SQL statement through DALHelper.CreateReader and reads every row it returns
        /// before the using block disposes the reader. Exceptions from the statement are not caught
        /// here; each migration decides whether to swallow, report or propagate them.
        /// </summary>
        private void RunSQLCommand(string sql)
        {
            using (DbDataReader reader = OM.DALHelper.CreateReader(sql))
            {
                // The loop body is empty. Rows are read only so that the whole result is consumed
                // before disposal.
                while (reader.Read())
                {
                }
            }
        }

        /// <summary>
        /// Builds a command from the SQL and returns the data layer's single scalar result.
        /// UpdateTo2626 relies on a null result when the query returns no row.
        /// </summary>
        private object ExecuteScalar(string sql)
        {
            return OM.DALHelper.ExecuteScalar(OM.DALHelper.CreateSqlCommand(sql));
        }






        /// <summary>
        /// Creates SplitEvents with a two-sided ratio column pair and a Fired flag that defaults to
        /// 0. The table is created first, then its primary key, then an InstrumentID index, and
        /// last the foreign key that needs Instruments to exist. This step has no catch, so a
        /// failure propagates out of LoadDatabase.
        /// </summary>
        private void UpdateTo2312()
        {
            string sql =
              "CREATE TABLE [SplitEvents] (\r\n"
            + "  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n"
            + ", [InstrumentID] bigint NOT NULL\r\n"
            + ", [Date] datetime NOT NULL\r\n"
            + ", [From] int NOT NULL\r\n"
            + ", [To] int NOT NULL\r\n"
            + ", [Fired] bit NOT NULL DEFAULT 0\r\n"
            + ")";

            this.RunSQLCommand(sql);

            // The primary key is added in its own statement after the CREATE TABLE instead of
            // inline.
            sql = "ALTER TABLE [SplitEvents] ADD CONSTRAINT [PK_SplitEvents] PRIMARY KEY ([ID])";
            this.RunSQLCommand(sql);

            sql = "CREATE INDEX [IDX_InstrumentID] ON [SplitEvents] ([InstrumentID] ASC)";
            this.RunSQLCommand(sql);

            // With NO ACTION, an instrument that still has split events cannot be deleted until
            // they are removed.
            sql = "ALTER TABLE [SplitEvents] ADD CONSTRAINT [FK_Instrument_SplitEvents] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION";
            this.RunSQLCommand(sql);
        }

        /// <summary>
        /// Adds a nullable link from each instrument to a trade. UpdateTo2840 later drops both this
        /// column and this constraint.
        /// </summary>
        private void UpdateTo2364()
        {
            string sql =
              "ALTER TABLE [Instruments] ADD [LastAssignedCloseTradeID] bigint NULL";

            this.RunSQLCommand(sql);

            // Added after the column, because the constraint needs the column to exist.
            string commandText = "ALTER TABLE [Instruments] ADD CONSTRAINT [FK_Trades_Instruments] "
                + "FOREIGN KEY ([LastAssignedCloseTradeID]) REFERENCES [Trades]([ID]) "
                + "ON DELETE NO ACTION ON UPDATE NO ACTION";

            this.RunSQLCommand(commandText);
        }

        private void UpdateTo2382()
        {
            // Because of the DEFAULT, existing position rows receive 0, which satisfies NOT NULL.
            string commandText = "ALTER TABLE [Positions] ADD [OpenTradeID] bigint DEFAULT 0 NOT NULL";

            this.RunSQLCommand(commandText);
        }

        /// <summary>
        /// Adds Points and recreates TickSize as numeric(18,5).
        /// </summary>
        private void UpdateTo2395()
        {
            string commandText = "ALTER TABLE [Positions] ADD [Points] numeric(18,5) NULL ";

            this.RunSQLCommand(commandText);

            // Dropping and re-adding TickSize discards the stored tick sizes. Every existing
            // instrument ends up with the default 0.01.
            commandText = "ALTER TABLE [Instruments] DROP COLUMN [TickSize]";
            this.RunSQLCommand(commandText);

            // The DEFAULT fills existing rows and makes the NOT NULL column valid on a table that
            // already has data.
            commandText = "ALTER TABLE [Instruments] ADD [TickSize] numeric(18,5) NOT NULL DEFAULT 0.01";
            this.RunSQLCommand(commandText);
        }

        private void UpdateTo2462()
        {
            string commandText = "ALTER TABLE [Positions] ADD [RiskReward] numeric(18,5) NULL";

            this.RunSQLCommand(commandText);
        }

        private void UpdateTo2478()
        {
            string commandText = "ALTER TABLE [CashTransactions] ADD [TransactionID] nvarchar(100) NULL ";

            this.RunSQLCommand(commandText);
        }

        /// <summary>
        /// Widens the price columns to seven decimal places while keeping them NOT NULL.
        /// </summary>
        private void UpdateTo2516()
        {
            string commandText = "ALTER TABLE [Trades] ALTER COLUMN [Price] numeric(18,7) NOT NULL ";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [Positions] ALTER COLUMN [AveragePrice] numeric(18,7) NOT NULL ";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [Positions] ALTER COLUMN [AverageClosePrice] numeric(18,7) NOT NULL ";
            this.RunSQLCommand(commandText);
        }

        /// <summary>
        /// Moves all six PriceHistory price columns to numeric(18,7) and makes each of them
        /// nullable.
        /// </summary>
        private void UpdateTo2555()
        {
            string commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Open] numeric(18, 7) NULL";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Close] numeric(18, 7) NULL";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Min] numeric(18, 7) NULL";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Max] numeric(18, 7) NULL";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Bid] numeric(18, 7) NULL";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Ask] numeric(18, 7) NULL";
            this.RunSQLCommand(commandText);
        }

        /// <summary>
        /// Creates ChartObjects, a binary content table per instrument. Every error is swallowed
        /// silently: if the CREATE fails, for example because the table already exists, the key and
        /// the foreign key statements are skipped and nothing is reported.
        /// </summary>
        private void UpdateTo2573()
        {
            // A single try covers all three statements, so a failure at any one of them skips the
            // rest.
            try
            {
                string s =
                  "CREATE TABLE [ChartObjects] ("
                + "[ID] bigint NOT NULL  IDENTITY (1,1)"
                + ", [InstrumentID] bigint NOT NULL"
                + ", [Content] image NOT NULL"
                + ")";

                this.RunSQLCommand(s);

                s = "ALTER TABLE [ChartObjects] ADD CONSTRAINT [PK_ChartObjects] PRIMARY KEY ([ID])";
                this.RunSQLCommand(s);

                s =
                  "ALTER TABLE [ChartObjects] ADD CONSTRAINT [FK_Instruments_ChartObjects] "
                + "FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) "
                + "ON DELETE NO ACTION "
                + "ON UPDATE NO ACTION";
                this.RunSQLCommand(s);
            }
            catch
            {
            }
        }

        private void UpdateTo2575()
        {
            try
            {
                string s = "CREATE TABLE [ChartTemplates] (" +
                "[ID] bigint NOT NULL  IDENTITY (1,1), " +
                "[Content] image NOT NULL, " +
                "[Name] nvarchar(200) NOT NULL" +
                ")";

                this.RunSQLCommand(s);

                s = "ALTER TABLE [ChartTemplates] ADD CONSTRAINT [PK_ChartTemplates] PRIMARY KEY ([ID])";

                this.RunSQLCommand(s);

                // The unique index on Name rejects a second template with the same name.
                s = "CREATE UNIQUE INDEX [UQ__ChartTemplates__0000000000000B0B] ON [ChartTemplates] ([Name] ASC)";
                this.RunSQLCommand(s);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds account flags and a LastAssignedCloseTrades table keyed by instrument and account.
        /// Without a catch, any failure propagates out of LoadDatabase and the version stamp is not
        /// advanced.
        /// </summary>
        private void UpdateTo2589()
        {
            string commandText = "ALTER TABLE [Accounts] ADD [Flags] int NOT NULL DEFAULT 0";
            this.RunSQLCommand(commandText);

            commandText = "CREATE TABLE [LastAssignedCloseTrades] ("
                + "[ID] bigint NOT NULL IDENTITY (1,1)"
                + ", [InstrumentID] bigint NOT NULL"
                + ", [AccountID] bigint NOT NULL"
                + ", [LastAssignedCloseTradeID] bigint NULL"
                + ")";

            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [LastAssignedCloseTrades] ADD CONSTRAINT [PK_LastAssignedCloseTrades] PRIMARY KEY ([ID])";

            this.RunSQLCommand(commandText);

            // One composite index on InstrumentID and then AccountID serves lookups of an
            // instrument's row for a given account.
            commandText = "CREATE INDEX [IX_LastAssignedCloseTrades_InstrumentID] ON [LastAssignedCloseTrades] ([InstrumentID] ASC, [AccountID] ASC)";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [LastAssignedCloseTrades] ADD CONSTRAINT [FK_Accounts_LastAssignedCloseTrades] "
                + "FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) "
                + "ON DELETE NO ACTION ON UPDATE NO ACTION";
            this.RunSQLCommand(commandText);

            commandText = "ALTER TABLE [LastAssignedCloseTrades] ADD CONSTRAINT [FK_Instruments_LastAssignedCloseTrades] "
                + "FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) "
                + "ON DELETE NO ACTION ON UPDATE NO ACTION";
            this.RunSQLCommand(commandText);
        }

        /// <summary>
        /// Existing accounts receive AssigningMethod 1 through the DEFAULT.
        /// </summary>
        private void UpdateTo2621()
        {
            string commandText = "ALTER TABLE [Accounts] ADD [AssigningMethod] int NOT NULL DEFAULT 1 ";

            this.RunSQLCommand(commandText);
        }

        /// <summary>
        /// Adds a mandatory AccountID to Orders and sets existing orders to an account that already
        /// exists, then links the column to Accounts.
        /// </summary>
        private void UpdateTo2626()
        {
            // Takes whichever account ID TOP(1) returns. If Accounts is empty the result is null
            // and the default is 0.
            long accountID = (long)(this.ExecuteScalar("SELECT TOP(1) ID FROM Accounts") ?? 0L);

            // The chosen ID is placed into the DDL as the column default. For example, if TOP(1)
            // returns 3, the statement ends "DEFAULT 3" and every existing order gets account 3.
            string commandText = "ALTER TABLE [Orders] ADD [AccountID] bigint NOT NULL DEFAULT " + accountID.ToString();

            this.RunSQLCommand(commandText);

            // Added after the column has been filled, so the constraint is checked against the
            // default value already in place.
            commandText = "ALTER TABLE [Orders] ADD CONSTRAINT [FK_Accounts_Orders] "
                + "FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) "
                + "ON DELETE NO ACTION ON UPDATE NO ACTION";
            this.RunSQLCommand(commandText);
        }

        private void UpdateTo2678()
        {
            string commandText = "ALTER TABLE [Positions] ADD [Special] int NOT NULL DEFAULT 0";
            this.RunSQLCommand(commandText);
        }

        private void UpdateTo2740()
        {
            string commandText = "ALTER TABLE [Positions] ADD [NetPLToEquity] numeric(18,5) NULL";
            this.RunSQLCommand(commandText);
        }

        private void UpdateTo2793()
        {
            string commandText = "ALTER TABLE [Accounts] ADD [RealTimeTradingModule] nvarchar(100) NULL";
            this.RunSQLCommand(commandText);
        }

        /// <summary>
        /// Removes Instruments.LastAssignedCloseTradeID and its foreign key from UpdateTo2364. Each
        /// drop has its own empty catch, so a missing constraint does not stop the column drop.
        /// </summary>
        private void UpdateTo2840()
        {
            string commandText = "ALTER TABLE [Instruments] DROP CONSTRAINT [FK_Trades_Instruments]";

            try
            {
                this.RunSQLCommand(commandText);
            }
            catch
            {
            }

            // The constraint is dropped first, because the column cannot be dropped while a
            // foreign key still uses it.
            commandText = "ALTER TABLE [Instruments] DROP COLUMN [LastAssignedCloseTradeID]";
            try
            {
                this.RunSQLCommand(commandText);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the trading plan schema from scratch. It first drops any of the five tables
        /// that exist, then creates plans, line definitions, plan-to-trade links and per-trade plan
        /// lines. A failure during the rebuild stops the remaining statements and is reported as
        /// two status lines instead of being thrown.
        /// </summary>
        private void UpdateTo2912()
        {
            try
            {
                string commandText = "";

                #region Code for old Plan solution
                // Each drop has its own empty catch, so a table that does not exist does not stop
                // the next drop. Link and child tables are dropped before TradingPlans, which the
                // others referenced.
                try
                {
                    commandText = "DROP TABLE [TradingPlans_X_OpenTradeID]";
                    this.RunSQLCommand(commandText);
                }
                catch
                { }

                try
                {
                    commandText = "DROP TABLE [TradingPlanLines]";
                    this.RunSQLCommand(commandText);
                }
                catch
                { }

                try
                {
                    commandText = "DROP TABLE [TradingPlanLines_X_OpenTradeID]";
                    this.RunSQLCommand(commandText);
                }
                catch
                { }

                try
                {
                    commandText = "DROP TABLE [TradingPlanLineDefinitions]";
                    this.RunSQLCommand(commandText);
                }
                catch
                { }

                try
                {
                    commandText = "DROP TABLE [TradingPlans]";
                    this.RunSQLCommand(commandText);
                }
                catch
                { }
                #endregion

                // From here on, any failure jumps to the outer catch and skips every later
                // statement in the rebuild.
                commandText =
  "CREATE TABLE [TradingPlans] (\r\n" +
   "  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n" +
   ", [Name] nvarchar(255) NOT NULL\r\n" +
   ", [Description] nvarchar(512) NULL\r\n" +
   ")";

                this.RunSQLCommand(commandText);

                commandText = "ALTER TABLE [TradingPlans] ADD CONSTRAINT [PK_TradingPlan] PRIMARY KEY ([ID])";

                this.RunSQLCommand(commandText);

                // A unique index on ID is created in addition to the primary key on the same
                // column.
                commandText = "CREATE UNIQUE INDEX [UQ__TradingPlan__0000000000000BB9] ON [TradingPlans] ([ID] ASC)";
                this.RunSQLCommand(commandText);

                commandText = "CREATE UNIQUE INDEX [UQ__TradingPlans__0000000000000C0F] ON [TradingPlans] ([Name] ASC)";
                this.RunSQLCommand(commandText);



                commandText =
 "CREATE TABLE [TradingPlanLineDefinitions] (\r\n" +
  "  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n" +
  ", [TradingPlanID] bigint NOT NULL\r\n" +
  ", [Description] nvarchar(255) NULL\r\n" +
  ", [Completeness] int NOT NULL\r\n" +
  ", [OrderID] int NOT NULL\r\n" +
  ")";

                this.RunSQLCommand(commandText);

                commandText = "ALTER TABLE [TradingPlanLineDefinitions] ADD CONSTRAINT [PK_TradingPlanLine] PRIMARY KEY ([ID])";

                this.RunSQLCommand(commandText);

                commandText = "CREATE UNIQUE INDEX [UQ__TradingPlanLine__0000000000000BD0] ON [TradingPlanLineDefinitions] ([ID] ASC)";
                this.RunSQLCommand(commandText);

                // With ON DELETE CASCADE, deleting a trading plan also deletes its line
                // definitions.
                commandText =
 "ALTER TABLE [TradingPlanLineDefinitions] ADD CONSTRAINT [FK_TradingPlan_TradingPlanLineDefinitions] \r\n" +
 "FOREIGN KEY ([TradingPlanID]) REFERENCES [TradingPlans]([ID]) \r\n" +
 "ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);



                commandText =
"CREATE TABLE [TradingPlans_X_OpenTradeID] (\r\n" +
 "  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n" +
 ", [OpenTradeID] bigint NOT NULL\r\n" +
 ", [TradingPlanID] bigint NOT NULL\r\n" +
 ")";

                this.RunSQLCommand(commandText);

                commandText = "ALTER TABLE [TradingPlans_X_OpenTradeID] ADD CONSTRAINT [PK_TradingPlans_X_OpenTradeID] PRIMARY KEY ([ID])";

                this.RunSQLCommand(commandText);

                commandText = "CREATE UNIQUE INDEX [UQ__TradingPlans_X_OpenTradeID__0000000000000BF5] ON [TradingPlans_X_OpenTradeID] ([ID] ASC)";
                this.RunSQLCommand(commandText);

                // Deleting a trade cascades to its plan assignments here and to its plan lines
                // below.
                commandText =
 "ALTER TABLE [TradingPlans_X_OpenTradeID] ADD CONSTRAINT [FK_Trades_TradingPlansXOpenTradeID] \r\n" +
 "FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) \r\n" +
 "ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);

                commandText =
  "ALTER TABLE [TradingPlans_X_OpenTradeID] ADD CONSTRAINT [FK_TradingPlan_TradingPlansXopenTradeID] \r\n" +
  "FOREIGN KEY ([TradingPlanID]) REFERENCES [TradingPlans]([ID]) \r\n" +
  "ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);



                commandText =
"CREATE TABLE [TradingPlanLines] (\r\n" +
 "  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n" +
 ", [OpenTradeID] bigint NOT NULL\r\n" +
 ", [TradingPlanLineDefinitionID] bigint NOT NULL\r\n" +
 ", [FulFilled] bit NOT NULL\r\n" +
 ")";

                this.RunSQLCommand(commandText);

                commandText = "ALTER TABLE [TradingPlanLines] ADD CONSTRAINT [PK_TradingPlanLines_X_OpenTradeID] PRIMARY KEY ([ID])";

                this.RunSQLCommand(commandText);

                commandText = "CREATE UNIQUE INDEX [UQ__TradingPlanLines_X_OpenTradeID__0000000000000C05] ON [TradingPlanLines] ([ID] ASC)";
                this.RunSQLCommand(commandText);

                commandText =
@"ALTER TABLE [TradingPlanLines] ADD CONSTRAINT [FK_Trades_TradingPlanLinesXOpenTradeID]
FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID])
ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);

                commandText =
    @"ALTER TABLE [TradingPlanLines] ADD CONSTRAINT [FK_TradingPlanLineDefinition_TradinPlanLines]
FOREIGN KEY ([TradingPlanLineDefinitionID]) REFERENCES [TradingPlanLineDefinitions]([ID])
ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);
            }
            catch (Exception ex)
            {
                // The version text goes into the localized failure message, and the exception
                // message follows as a second status line. Both use the error message type.
                this._UiFeedbackService.AddStatusText(
                    string.Format(SR.DS_FailedToUpdateVersion, "2912"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Drops ComplexPositions and its link table if they exist, then recreates both, with link
        /// rows cascading from either a complex position or a trade. Create failures are reported
        /// as status text.
        /// </summary>
        private void UpdateTo2921()
        {
            try
            {


                #region Remove unused

                // The three drops share one try: if the first fails, for example because the table
                // is missing, the two table drops after it are skipped as well.
                try
                {
                    this.RunSQLCommand("ALTER TABLE [ComplexPositions_X_OpenTradeID] DROP CONSTRAINT [PK_ComplexPositions_X_OpenTradeID]");
                    this.RunSQLCommand("DROP TABLE [ComplexPositions_X_OpenTradeID]");
                    this.RunSQLCommand("DROP TABLE [ComplexPositions]");
                }
                catch
                {
                }

                #endregion
                // Uses a verbatim string, so the statement keeps its line breaks exactly as
                // written.
                string commandText =
@"
CREATE TABLE [ComplexPositions] (
  [ID] bigint NOT NULL  IDENTITY (1,1)
, [UnderlyingSymbol] nvarchar(50) NOT NULL
, [Closed] bit NOT NULL
)";

                this.RunSQLCommand(commandText);

                commandText = "ALTER TABLE [ComplexPositions] ADD CONSTRAINT [PK_ComplexPosition] PRIMARY KEY ([ID])";

                this.RunSQLCommand(commandText);

                commandText = "CREATE UNIQUE INDEX [UQ__ComplexPosition__0000000000000CA9] ON [ComplexPositions] ([ID] ASC)";
                this.RunSQLCommand(commandText);

                commandText =
@"
CREATE TABLE [ComplexPositions_X_OpenTradeID] (
  [ID] bigint NOT NULL  IDENTITY (1,1)
, [ComplexPositionID] bigint NOT NULL
, [OpenTradeID] bigint NOT NULL
)";

                this.RunSQLCommand(commandText);

                commandText = "ALTER TABLE [ComplexPositions_X_OpenTradeID] ADD CONSTRAINT [PK_ComplexPositions_X_OpenTradeID] PRIMARY KEY ([ID])";

                this.RunSQLCommand(commandText);

                commandText =
 "ALTER TABLE [ComplexPositions_X_OpenTradeID] ADD CONSTRAINT [FK_ComplexPositions_ComplexPositionsXOpenTradeID] \r\n" +
 "FOREIGN KEY ([ComplexPositionID]) REFERENCES [ComplexPositions]([ID])\r\n" +
 "ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);

                commandText =
 "ALTER TABLE [ComplexPositions_X_OpenTradeID] ADD CONSTRAINT [FK_Trades_ComplexPositionsXOpenTradeID] \r\n" +
 "FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID])\r\n" +
 "ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);

            }
            catch (Exception ex)
            {
                this._UiFeedbackService.AddStatusText(
                    string.Format(SR.DS_FailedToUpdateVersion, "2921"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Existing instruments get SpreadType 0 through the DEFAULT.
        /// </summary>
        private void UpdateTo2922()
        {
            try
            {
                string commandText = "ALTER TABLE [Instruments] ADD [SpreadType] int NOT NULL DEFAULT 0";

                this.RunSQLCommand(commandText);
            }
            catch (Exception ex)
            {
                this._UiFeedbackService.AddStatusText(
             string.Format(SR.DS_FailedToUpdateVersion, "2922"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Adds AccountID to ComplexPositions, which exists only after UpdateTo2921, and links it
        /// to Accounts with cascade delete.
        /// </summary>
        private void UpdateTo2930()
        {
            try
            {
                // Existing complex positions all receive the literal default given in this
                // statement.
                string commandText =
                    "ALTER TABLE [ComplexPositions] ADD [AccountID] bigint NOT NULL DEFAULT 6";

                this.RunSQLCommand(commandText);

                // Cascade here means that deleting an account also deletes its complex positions.
                commandText =
               "ALTER TABLE [ComplexPositions] ADD CONSTRAINT [FK_AccountID_X_Accounts] \r\n" +
               "FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID])\r\n" +
               "ON DELETE CASCADE ON UPDATE NO ACTION;";

                this.RunSQLCommand(commandText);
            }
            catch (Exception ex)
            {
                this._UiFeedbackService.AddStatusText(
                  string.Format(SR.DS_FailedToUpdateVersion, "2930"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Links complex positions to instruments, creates SplitPositions and SplitPTrades with
        /// cascading links to accounts, instruments and trades, and adds Positions.SplitPositionID.
        /// All of this sits in one try, so an error partway stops the later statements and is
        /// reported as status text.
        /// </summary>
        private void UpdateTo2934()
        {
            try
            {
                // Existing rows get InstrumentID 0 before the foreign key to Instruments is added
                // in the next statement.
                string commandText =
                    "ALTER TABLE [ComplexPositions] ADD [InstrumentID] bigint NOT NULL DEFAULT 0";

                this.RunSQLCommand(commandText);

                commandText =
               "ALTER TABLE [ComplexPositions] ADD CONSTRAINT [FK_Instruments_ComplexPositions] \r\n" +
               "FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID])\r\n" +
               "ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);



                // A split position has a start date and an optional end date and belongs to one
                // instrument and one account.
                commandText =
    "CREATE TABLE [SplitPositions] ("
+ "[ID] bigint NOT NULL  IDENTITY (1,1)"
+ ", [InstrumentID] bigint NOT NULL"
+ ", [AccountID] bigint NOT NULL "
+ ", [StartDate] datetime NOT NULL"
+ ", [EndDate] datetime NULL"
+ ")";

                this.RunSQLCommand(commandText);

                commandText = "ALTER TABLE [SplitPositions] ADD CONSTRAINT [PK__SplitPosition__0000000000000D00] PRIMARY KEY ([ID])";
                this.RunSQLCommand(commandText);


                commandText =
                "ALTER TABLE [SplitPositions] ADD CONSTRAINT [FK_Accounts_SplitPositions] "
                + "FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) "
                + "ON DELETE CASCADE ON UPDATE NO ACTION";
                this.RunSQLCommand(commandText);

                commandText =
                "ALTER TABLE [SplitPositions] ADD CONSTRAINT [FK_Instruments_SplitPosition] "
                + "FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) "
                + "ON DELETE CASCADE ON UPDATE NO ACTION";
                this.RunSQLCommand(commandText);


                commandText =
                    "CREATE TABLE [SplitPTrades] ("
            + "  [ID] bigint NOT NULL  IDENTITY (1,1)"
            + ", [SplitPositionID] bigint NOT NULL"
            + ", [TradeID] bigint NOT NULL"
            + ")";
                this.RunSQLCommand(commandText);

                commandText = "ALTER TABLE [SplitPTrades] ADD CONSTRAINT [PK_SplitPTrades] PRIMARY KEY ([ID])";
                this.RunSQLCommand(commandText);

                commandText =
                    "ALTER TABLE [SplitPTrades] ADD CONSTRAINT [FK_SplitPosition_SplitPTrades] "
                    + "FOREIGN KEY ([SplitPositionID]) REFERENCES [SplitPositions]([ID]) "
                    + "ON DELETE CASCADE ON UPDATE NO ACTION";
                this.RunSQLCommand(commandText);

                commandText =
                    "ALTER TABLE [SplitPTrades] ADD CONSTRAINT [FK_Trades_SplitTrades] "
                    + "FOREIGN KEY ([TradeID]) REFERENCES [Trades]([ID]) "
                    + "ON DELETE CASCADE ON UPDATE NO ACTION";

                this.RunSQLCommand(commandText);




                // This column gets no foreign key, unlike the BindSplitPositionID columns added in
                // UpdateTo2941.
                commandText =
                    "ALTER TABLE [Positions] "
                    + "ADD [SplitPositionID] bigint NULL";
                this.RunSQLCommand(commandText);

            }
            catch (Exception ex)
            {
                this._UiFeedbackService.AddStatusText(
                    string.Format(SR.DS_FailedToUpdateVersion, "2934"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Lets orders and cash transactions point to a split position. Deleting that split
        /// position deletes the linked rows through the cascade.
        /// </summary>
        private void UpdateTo2941()
        {
            try
            {
                // Each nullable column is added before the constraint that uses it.
                this.RunSQLCommand("ALTER TABLE [Orders] "
                    + "ADD [BindSplitPositionID] bigint NULL");
                this.RunSQLCommand("ALTER TABLE [Orders] ADD CONSTRAINT [FK_SplitPosition_Orders] "
                    + "FOREIGN KEY ([BindSplitPositionID]) REFERENCES [SplitPositions]([ID]) "
                    + "ON DELETE CASCADE ON UPDATE NO ACTION");


                // The cash transaction pair runs only if both Orders statements succeeded, since
                // all four share one try.
                this.RunSQLCommand("ALTER TABLE [CashTransactions] ADD [BindSplitPositionID] bigint NULL ");
                this.RunSQLCommand("ALTER TABLE [CashTransactions] ADD CONSTRAINT [FK_SplitPositions_CashTransactions] " +
                    "FOREIGN KEY ([BindSplitPositionID]) REFERENCES [SplitPositions]([ID]) "
                    + "ON DELETE CASCADE ON UPDATE NO ACTION");
            }
            catch (Exception ex)
            {
                this._UiFeedbackService.AddStatusText(
                    string.Format(SR.DS_FailedToUpdateVersion, "2941"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Lets documents point to a split position, with cascade delete.
        /// </summary>
        private void UpdateTo2943()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [Documents] ADD [SplitPositionID] bigint NULL");
                this.RunSQLCommand("ALTER TABLE [Documents] ADD CONSTRAINT [FK_SplitPositions_Documents] "
                    + "FOREIGN KEY ([SplitPositionID]) REFERENCES [SplitPositions]([ID]) "
                    + "ON DELETE CASCADE ON UPDATE NO ACTION");
            }
            catch (Exception ex)
            {
                this._UiFeedbackService.AddStatusText(
                    string.Format(SR.DS_FailedToUpdateVersion, "2943"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Adds a nullable whole-number OpenInterest column to PriceHistory.
        /// </summary>
        private void UpdateTo2987()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [PriceHistory] ADD [OpenInterest] numeric(18,0) NULL");
            }
            catch (Exception ex)
            {
                this._UiFeedbackService.AddStatusText(
                    string.Format(SR.DS_FailedToUpdateVersion, "2987"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }
        }

        private void UpdateTo2997()
        {
        }

        /// <summary>
        /// Creates ComplexInstruments. Only InstrumentID is given a foreign key, with cascade
        /// delete; ComplexInstrumentID has no constraint.
        /// </summary>
        private void UpdateTo3004()
        {
            //ComplexInstrument
            try
            {
                this.RunSQLCommand("CREATE TABLE [ComplexInstruments] ([ID] bigint NOT NULL  IDENTITY (1,1), [ComplexInstrumentID] bigint NOT NULL, [InstrumentID] bigint NOT NULL)");
                this.RunSQLCommand("ALTER TABLE [ComplexInstruments] ADD CONSTRAINT [PK_ComplexInstruments] PRIMARY KEY ([ID])");
                this.RunSQLCommand("ALTER TABLE [ComplexInstruments] ADD CONSTRAINT [Instruments_ComplexInstruments] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");


            }
            catch (Exception ex)
            {
                this._UiFeedbackService.AddStatusText(
                    string.Format(SR.DS_FailedToUpdateVersion, "3004"), MessageType.Error);
                this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
            }

        }

        /// <summary>
        /// Adds nine lookup indexes on foreign key columns across several tables. One try covers
        /// all of them, so the first failure, such as an index that already exists, skips the rest
        /// before ShowException reports it.
        /// </summary>
        private void UpdateTo3006()
        {
            try
            {
                this.RunSQLCommand("CREATE INDEX [IDX_InstrumentID] ON [Positions] ([InstrumentID] ASC)");
                this.RunSQLCommand("CREATE INDEX [IX_InstrumentID] ON [Orders] ([InstrumentID] ASC)");
                this.RunSQLCommand("CREATE INDEX [IX_AccountID] ON [Positions] ([AccountID] ASC)");
                this.RunSQLCommand("CREATE INDEX [IX_AccountID] ON [Trades] ([AccountID] ASC)");
                this.RunSQLCommand("CREATE INDEX [IX_InstrumentID] ON [ChartObjects] ([InstrumentID] ASC)");
                this.RunSQLCommand("CREATE INDEX [IX_AccountID] ON [CashTransactions] ([AccountID] ASC)");
                this.RunSQLCommand("CREATE INDEX [IX_AccountID] ON [Equities] ([AccountID] ASC)");
                this.RunSQLCommand("CREATE INDEX [IX_TradeID] ON [Documents] ([TradeID] ASC)");
                this.RunSQLCommand("CREATE INDEX [IX_InstrumentID] ON [Trades] ([InstrumentID] ASC)");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3006");
            }
        }

        /// <summary>
        /// Creates HandledTransfers, which records transfer IDs per account and direction, and
        /// removes those records when their account is deleted.
        /// </summary>
        private void UpdateTo3019()
        {
            try
            {
                this.RunSQLCommand(@"CREATE TABLE [HandledTransfers] (
[ID] bigint NOT NULL  IDENTITY (1,1),
[TransferID] nvarchar(100) NOT NULL,
[Direction] int NOT NULL,
[AccountID] bigint NOT NULL)");

                this.RunSQLCommand("ALTER TABLE [HandledTransfers] ADD CONSTRAINT [PK_HandledTransfers] PRIMARY KEY ([ID])");

                // A unique index on TransferID lets a transfer ID be stored only once across all
                // accounts and directions.
                this.RunSQLCommand("CREATE UNIQUE INDEX [UQ__HandledTransfers__0000000000000D98] ON [HandledTransfers] ([TransferID] ASC)");

                this.RunSQLCommand("ALTER TABLE [HandledTransfers] ADD CONSTRAINT [FK_AccountID_HandledTransfers] " +
                        "FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3019");
            }
        }

        /// <summary>
        /// Adds a nullable Shares column to SplitPTrades. No NULL clause is given, so the column
        /// allows nulls. Failures are reported with the version text "3046".
        /// </summary>
        private void UpdateTo3047()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [SplitPTrades] ADD [Shares] numeric(18,5)");

            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3046");
            }
        }

        /// <summary>
        /// Lengthens Ticker to 150 characters and rebuilds the unique instrument index over eight
        /// columns.
        /// </summary>
        private void UpdateTo3055()
        {
            try
            {
                // The index is dropped first and rebuilt after, so the column change does not run
                // while the index covers Ticker.
                this.RunSQLCommand("DROP INDEX [Instruments].[IX_Instrument]");

                this.RunSQLCommand("ALTER TABLE [Instruments] ALTER COLUMN [Ticker] nvarchar(150) NULL");

                // Uniqueness covers ticker, type, expiry, option type, underlying, currency,
                // multiplier and strike together. Two instruments clash only when all eight values
                // match.
                this.RunSQLCommand("CREATE UNIQUE INDEX [IX_Instrument] ON [Instruments] ([Ticker] ASC, [Type] ASC, [ExpirationDate] ASC, [OptionType] ASC, [UnderlyingSymbol] ASC, [ISOCurrencySymbol] ASC, [Multiplier] ASC, [Strike] ASC)");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3055");
            }

        }

        /// <summary>
        /// Adds an index on Tags_X_Trades.TradeID.
        /// </summary>
        private void UpdateTo3199()
        {
            try
            {
                this.RunSQLCommand("CREATE INDEX [IX_TradeID] ON [Tags_X_Trades] ([TradeID] ASC);");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3199");
            }
        }

        /// <summary>
        /// Existing chart objects get BarSize 0 through the DEFAULT.
        /// </summary>
        private void UpdateTo3242()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [ChartObjects] ADD [BarSize] int NOT NULL DEFAULT 0");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3242");
            }
        }

        /// <summary>
        /// Creates VirtualAccount_X_Positions, which holds a percentage per account and opening
        /// trade, with an index on AccountID and no foreign keys.
        /// </summary>
        private void UpdateTo3272()
        {
            try
            {
                // Verbatim string; the tabs and line breaks are passed to the database as written.
                this.RunSQLCommand(@"CREATE TABLE [VirtualAccount_X_Positions] (
	[ID] bigint IDENTITY (1,1) NOT NULL
	, [AccountID] bigint NOT NULL
	, [OpenTradeID] bigint NOT NULL
	, [Percentage] numeric(18,5) NOT NULL
)");

                this.RunSQLCommand("ALTER TABLE [VirtualAccount_X_Positions] ADD CONSTRAINT [PK_VirtualAccount_X_Positions] PRIMARY KEY ([ID])");
                this.RunSQLCommand("CREATE INDEX [IDX_AccountID] ON [VirtualAccount_X_Positions] ([AccountID] ASC)");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3272");
            }
        }

        /// <summary>
        /// Adds the OpenTradeID index on the table from UpdateTo3272. Failures are reported with
        /// the version text "3273".
        /// </summary>
        private void UpdateTo3274()
        {
            try
            {
                this.RunSQLCommand("CREATE INDEX [IDX_OpenTradeID] ON [VirtualAccount_X_Positions] ([OpenTradeID] ASC)");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3273");
            }
        }

        /// <summary>
        /// Removes the Bid and Ask columns from PriceHistory and adds a Flags column to Positions,
        /// in that order. Failures are reported with the version text "3310".
        /// </summary>
        private void UpdateTo3313()
        {
            try
            {
                // These are the same columns that UpdateTo2555 altered. Their data is lost when
                // they are dropped.
                this.RunSQLCommand("ALTER TABLE [PriceHistory] DROP COLUMN [Bid]");
                this.RunSQLCommand("ALTER TABLE [PriceHistory] DROP COLUMN [Ask]");
                this.RunSQLCommand("ALTER TABLE [Positions] ADD [Flags] int NOT NULL DEFAULT 0");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3310");
            }

        }

        /// <summary>
        /// Adds a nullable ConId to Instruments.
        /// </summary>
        private void UpdateTo3356()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [Instruments] ADD [ConId] bigint NULL");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3356");
            }
        }

        /// <summary>
        /// Adds a nullable SettlementDate to Trades.
        /// </summary>
        private void UpdateTo3393()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [Trades] ADD [SettlementDate] datetime NULL ");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3393");
            }
        }

        /// <summary>
        /// Creates TaxCurrencyRates, which holds one dated rate per pair of three-character
        /// currency codes. Failures are reported with the version text "3418".
        /// </summary>
        private void UpdateTo3442()
        {
            try
            {
                this.RunSQLCommand(@"CREATE TABLE [TaxCurrencyRates] (
[ID] bigint IDENTITY (1,1) NOT NULL,
[Date] datetime NOT NULL,
[CurrencyFrom] nvarchar(3) NOT NULL, 
[CurrencyTo] nvarchar(3) NOT NULL, 
[Value] numeric(18,5) NOT NULL)");

                this.RunSQLCommand("ALTER TABLE [TaxCurrencyRates] ADD CONSTRAINT [PK_TaxCurrencyRates] PRIMARY KEY([ID])");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3418");
            }
        }

        /// <summary>
        /// Moves instrument flags from Flags into a new IFlags column in three steps, all inside
        /// one try.
        /// </summary>
        private void UpdateTo3457()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [Instruments] ADD [IFlags] int DEFAULT 0 NOT NULL");
                // Copies before the drop. If the copy fails, the catch skips the drop, so the old
                // Flags data stays.
                this.RunSQLCommand("UPDATE Instruments SET IFlags = Flags");
                // Runs only after the copy succeeded.
                this.RunSQLCommand("ALTER TABLE [Instruments] DROP COLUMN [Flags]");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3457");
            }
        }

        /// <summary>
        /// Adds a nullable intraday timestamp for the price history to Instruments.
        /// </summary>
        private void UpdateTo3631()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [Instruments] ADD [PriceHistoryLastUpdatedIntraday] datetime NULL");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3631");
            }
        }

        /// <summary>
        /// Adds MFE and MAE to Positions and ignores every error, so columns that already exist do
        /// not stop UpdateTo3640. Both statements share one try, so if adding MFE fails, MAE is not
        /// attempted.
        /// </summary>
        private void AddMAE_MFEIfItIsNotAdded()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [Positions] ADD [MFE] numeric(18,5) NULL");
                this.RunSQLCommand("ALTER TABLE [Positions] ADD [MAE] numeric(18,5) NULL");
            }
            catch { }
        }
        /// <summary>
        /// Makes sure MFE and MAE exist, then adds the trade-currency versions MFETradeCcy and
        /// MAETradeCcy. Only failures of the second pair are reported.
        /// </summary>
        private void UpdateTo3640()
        {
            // Runs outside the try below, and its own errors stay silent.
            this.AddMAE_MFEIfItIsNotAdded();

            try
            {
                this.RunSQLCommand("ALTER TABLE [Positions] ADD [MFETradeCcy] numeric(18,5) NULL");
                this.RunSQLCommand("ALTER TABLE [Positions] ADD [MAETradeCcy] numeric(18,5) NULL");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3640");
            }
        }

        /// <summary>
        /// Deletes the stored tax currency rates whose Date is later than the cutoff written into
        /// the statement.
        /// </summary>
        private void UpdateTo3867()
        {
            try
            {
                // Convert turns the literal into a datetime on the database side before the
                // comparison.
                this.RunSQLCommand("DELETE FROM TaxCurrencyRates WHERE Date > Convert(datetime, '2015-01-01' )");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "3867");
            }
        }

        /// <summary>
        /// Changes both sides of the split ratio from int to numeric(18,2), so a value such as 1.5
        /// can be stored. To is changed before From.
        /// </summary>
        private void UpdateTo4040()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [SplitEvents] ALTER COLUMN [To] numeric(18,2)  NOT NULL");
                this.RunSQLCommand("ALTER TABLE [SplitEvents] ALTER COLUMN [From] numeric(18,2)  NOT NULL");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "4040");
            }
        }

        /// <summary>
        /// Creates Position_X_Strings, which holds string values per field number and opening
        /// trade. The rows are indexed by trade and are deleted together with their trade.
        /// </summary>
        private void UpdateTo4083()
        {
            try
            {
                this.RunSQLCommand(@"CREATE TABLE [Position_X_Strings] ([Id] bigint IDENTITY (1,1) NOT NULL, [Value] nvarchar(100) NOT NULL, [FieldNumber] int NOT NULL, [OpenTradeID] bigint NOT NULL)");
                this.RunSQLCommand("ALTER TABLE [Position_X_Strings] ADD CONSTRAINT [PK_Position_X_Strings] PRIMARY KEY ([Id])");
                this.RunSQLCommand("CREATE INDEX [IDX_OpenTradeID] ON [Position_X_Strings] ([OpenTradeID] ASC)");
                // The foreign key is added last, after the primary key and the index.
                this.RunSQLCommand("ALTER TABLE [Position_X_Strings] ADD CONSTRAINT [FK_Position_X_Strings_Trades] "
                    + "FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) "
                    + "ON DELETE CASCADE ON UPDATE NO ACTION");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "4083");
            }
        }

        /// <summary>
        /// Adds a nullable ReportDate to CashTransactions.
        /// </summary>
        private void UpdateTo4112()
        {
            try
            {
                this.RunSQLCommand("ALTER TABLE [CashTransactions] ADD [ReportDate] datetime NULL ;");
            }
            catch (Exception ex)
            {
                this.ShowException(ex, "4112");
            }
        }


        /// <summary>
        /// Creates the PositionFilters table and eight entry tables, one per filter criterion. This
        /// method has no try, so the first failing statement propagates to its caller.
        /// </summary>
        private void UpdateToNewFilters()
        {
            // The unique index on Name, created two statements later, allows each filter name only
            // once.
            this.RunSQLCommand(@"CREATE TABLE [PositionFilters] ([ID] bigint IDENTITY (1,1) NOT NULL, [Name] nvarchar(100) NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PositionFilters] ADD CONSTRAINT [PK_PositionFilter] PRIMARY KEY ([ID])");
            this.RunSQLCommand("CREATE UNIQUE INDEX [UQ__PositionFilter__0000000000000DDD] ON [PositionFilters] ([Name] ASC)");

            this.RunSQLCommand(@"CREATE TABLE [PFilterEntryAccount] ([ID] bigint IDENTITY (1,1) NOT NULL, [AccountID] bigint NOT NULL, [PositionFilterID] bigint NOT NULL, [Include] bigint NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryAccount] ADD CONSTRAINT [PK_PFilterEntryAccount] PRIMARY KEY ([ID])");
            // The account entry links use NO ACTION, so a filter or an account that still has
            // account entries cannot be deleted. The other entry tables cascade from their filter.
            this.RunSQLCommand("ALTER TABLE [PFilterEntryAccount] ADD CONSTRAINT [FK_Account_PFilterEntryAccount] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryAccount] ADD CONSTRAINT [FK_PositionFilter_PFilterEntryAccount] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION");

            this.RunSQLCommand(@"CREATE TABLE [PFilterEntryAssetCategory] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [AssetCategory] int NOT NULL, [Include] bit NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryAssetCategory] ADD CONSTRAINT [PK_PFilterAssetCategory] PRIMARY KEY ([ID])");
            // Each remaining entry table follows the same pattern: table, primary key, then a
            // cascading link to PositionFilters, plus a cascading link to the referenced row where
            // there is one.
            this.RunSQLCommand("ALTER TABLE [PFilterEntryAssetCategory] ADD CONSTRAINT [FK_PositionFilter_PFilterAssetCategory] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");

            this.RunSQLCommand(@"CREATE TABLE [PFilterEntryCurrencies] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [Currency] nvarchar(4) NOT NULL, [Include] bit NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryCurrencies] ADD CONSTRAINT [PK_PFilterCurrencies] PRIMARY KEY ([ID])");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryCurrencies] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryCurrencies] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");

            this.RunSQLCommand(@"CREATE TABLE [PFilterEntryInstrument] ([ID] bigint IDENTITY (1,1) NOT NULL, [InstrumentID] bigint NOT NULL, [PositionFilterID] bigint NOT NULL, [Include] bit NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryInstrument] ADD CONSTRAINT [PK_PFilterEntryInstrument] PRIMARY KEY ([ID])");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryInstrument] ADD CONSTRAINT [FK_Instruments_PFilterEntryInstruments] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryInstrument] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryInstrument] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");

            this.RunSQLCommand(@"CREATE TABLE [PFilterEntryLS] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [Type] int NOT NULL, [Include] bit NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryLS] ADD CONSTRAINT [PK_PFilterEntryLS] PRIMARY KEY ([ID])");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryLS] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryLS] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");

            this.RunSQLCommand(@"CREATE TABLE [PFilterEntryPnL] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [PnL] int NOT NULL, [Include] bit NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryPnL] ADD CONSTRAINT [PK_PFilterEntryPnL] PRIMARY KEY ([ID])");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryPnL] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryPnL] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");

            this.RunSQLCommand(@"CREATE TABLE [PFilterEntryTags] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [TagID] bigint NOT NULL, [Include] bit NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryTags] ADD CONSTRAINT [PK_PFilterEntryTags] PRIMARY KEY ([ID])");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryTags] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryPnL1] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryTags] ADD CONSTRAINT [FK_Tags_PFilterEntryTags] FOREIGN KEY ([TagID]) REFERENCES [Tags]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");

            this.RunSQLCommand(@"CREATE TABLE [PFilterEntryUnderlying] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [UnderlyingID] bigint NOT NULL, [Include] bit NOT NULL)");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryUnderlying] ADD CONSTRAINT [PK_PFilterEntryUnderlying] PRIMARY KEY ([ID])");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryUnderlying] ADD CONSTRAINT [FK_Instruments_PFilterEntryUnderlying] FOREIGN KEY ([UnderlyingID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
            this.RunSQLCommand("ALTER TABLE [PFilterEntryUnderlying] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryUnderlying] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
        }

        /// <summary>
        /// Writes two error status lines: the localized failure message with the version text, then
        /// the exception message. The migrations use it from UpdateTo3006 onward, and each passes
        /// its own version text.
        /// </summary>
        private void ShowException(Exception ex, string dbVersion)
        {
            this._UiFeedbackService.AddStatusText(string.Format(SR.DS_FailedToUpdateVersion, dbVersion), MessageType.Error);
            this._UiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
        }

        /// <summary>
        /// Drops the named table, which is placed inside square brackets, and ignores every error,
        /// including one for a missing table.
        /// </summary>
        private void DropTable(string tableName)
        {
            try
            {
                string sql = string.Format("DROP TABLE [{0}]", tableName);
                this.RunSQLCommand(sql);
            }
            catch
            { }
        }

        #endregion
    }
}
