/*
 * Opens, creates, migrates, copies and backs up a SQL Server Compact journal file through
 * DALHelper, and keeps calculation runs from overlapping with position assignment. LoadDatabase is
 * the entry point. When the file is missing, CreateNewAndOpenDatabase writes the embedded template
 * to a default path and loads that file instead. When the file exists, it is opened and its stored
 * __DBVersion setting is compared with the running assembly version; AdaptDBToCurrentVersion then
 * applies every newer schema step before the setting is rewritten. Each step sends SQL text
 * through ExecuteCommand, and a failing step either lets its error escape, swallows it, or reports
 * it to the status bar through ReportUpgradeFailure and carries on. Two shared primitives handle
 * the concurrency: a counter of open calculation scopes whose idle event position assignment waits
 * on, and a manual-reset event that position assignment clears and calculations wait on before
 * they start.
 */
using AutoMapper;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using PriraTor.Framework.DbServices;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ObjectModel;
using MelbeLio.Plugins;
using System.Data.Common;
using System.Data.SqlServerCe;
using PriraTor.Framework.DbServices.implementation;

namespace PriraTor.ServiceModel
{
	/// <summary>
	/// Implements both the file-management and the calculation-gating interfaces on one instance,
	/// so both roles share the open file and the synchronization state.
	/// </summary>
	public class DatabaseService : IDatabaseService, IDatabaseCalculationService
	{
		/// <summary>
		/// Reads and writes the __DBVersion setting, which records the schema version the open file
		/// has.
		/// </summary>
		private readonly ISettingDatabaseService settingDatabaseService;

		/// <summary>
		/// Receives the error dialog when opening fails and the status lines when an upgrade step
		/// reports a failure.
		/// </summary>
		private readonly IUIFeedbackService uiFeedbackService;

		private readonly ITradeDatabaseService ftradeDatabaseService;

		private readonly ISplitEventDatabaseService fsplitEventDatabaseService;

		private IPositionAssignmentService fPositionAssignmentService;

		/// <summary>
		/// Path of the loaded file. It is set only after a load has opened and upgraded the file,
		/// and CloseDatabase clears it.
		/// </summary>
		private string fFileName;

		/// <summary>
		/// Becomes true as soon as DALHelper has opened the file, before the version check and the
		/// upgrade steps run.
		/// </summary>
		private bool fIsDatabaseOpen;

		/// <summary>
		/// Signaled while no position assignment runs. A PositionAssignmentScope resets it and sets
		/// it again on Dispose. It starts signaled so calculations can begin at once.
		/// </summary>
		private readonly ManualResetEvent fWaitHandle = new ManualResetEvent(true);

		/// <summary>
		/// Counts the open CalculationScope instances; its idle event is signaled only while that
		/// count is zero.
		/// </summary>
		private DatabaseService.CalculationCounter fCalculationCounter = new DatabaseService.CalculationCounter();

		public IPositionAssignmentService _PositionAssignmentService
		{
			get
			{
				IPositionAssignmentService result = this.fPositionAssignmentService;
				
				return result;
			}
			set
			{
				this.fPositionAssignmentService = value;
			}
		}

		public string FileName
		{
			get
			{
				string result = this.fFileName;

				return result;
			}
		}

		public bool IsDatabaseOpen
		{
			get
			{
				bool result = this.fIsDatabaseOpen;

				return result;
			}
		}

		public string DatabaseName
		{
			get
			{
				// Works only after a load has set FileName. FileInfo.Name keeps the last path
				// segment, so a FileName ending in \Journals\main.tdbx gives main.tdbx.
				FileInfo fileInfo = new FileInfo(FileName);
				string result = fileInfo.Name;
			
				return result;
			}
		}

		/// <summary>
		/// Only stores the collaborators; no file is opened until LoadDatabase or
		/// CreateNewAndOpenDatabase is called.
		/// </summary>
		public DatabaseService(ISettingDatabaseService settingDatabaseService, ITradeDatabaseService tradeDatabaseService, ISplitEventDatabaseService splitEventDatabaseService, IUIFeedbackService uiFeedbackService)
		{
			this.settingDatabaseService = settingDatabaseService;
			this.uiFeedbackService = uiFeedbackService;
			this.ftradeDatabaseService = tradeDatabaseService;
			this.fsplitEventDatabaseService = splitEventDatabaseService;
		}

		private void SetFileName(string fileName)
		{
			this.fFileName = fileName;
		}

		private void SetIsDatabaseOpen(bool isDatabaseOpen)
		{
			this.fIsDatabaseOpen = isDatabaseOpen;
		}

		/// <summary>
		/// Writes the embedded template resource to fileName, then opens it through LoadDatabase
		/// with rebuild set to true. Any exception from reading the resource, writing the file or
		/// loading it is caught and returned as false, so callers see only success or failure.
		/// </summary>
		public bool CreateNewAndOpenDatabase(string fileName)
		{
			Stream stream = null;
			bool result;
			try
			{
				// The template ships as a manifest resource of this assembly. The name must match
				// the embedded file exactly, or the returned stream is null.
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PriraTor.Framework.Trades.sdf");
				// File.Create creates the file when it does not exist yet, and empties it when it does.
				FileStream fileStream = File.Create(fileName);
				stream = fileStream;
				Stream stream2 = manifestResourceStream;
				
				gc.bko(stream2, stream);
				// The file is closed before loading, so this handle is not still open when
				// DALHelper opens the same file.
				fileStream.Close();
				// The file exists by now, so LoadDatabase takes its open-existing branch and does
				// not create another default file.
				bool flag = this.LoadDatabase(fileName);
				
				result = flag;
			}
			catch
			{
				result = false;
			}
			
			return result;
		}

		/// <summary>
		/// Overload that always passes rebuild as true.
		/// </summary>
		public bool LoadDatabase(string fileName)
		{
			bool result = this.LoadDatabase(fileName, true);
		
			return result;
		}

		/// <summary>
		/// Opens an existing file and brings its schema up to the running version. When fileName
		/// does not exist, the method ignores it and opens a default journal in the user's
		/// Personal folder instead, created when it is not there yet. It returns false when
		/// DALHelper rejects the file or the default file cannot be created; any other exception
		/// from the version check or the upgrade steps propagates to the caller.
		/// </summary>
		public bool LoadDatabase(string fileName, bool rebuild)
		{
			string text = fileName;
			
			// File.Exists also returns false for a null or inaccessible path, and that case leads
			// to the default-file branch as well.
			if (System.IO.File.Exists(text))
			{
				try
				{
					// Only SqlCeException is caught here. The user sees a message box with a
					// localized prefix and the engine's error text, the open flag is cleared, and
					// the method returns false.
					DALHelper.LoadDatabase(text);
				}
				catch (SqlCeException ex)
				{
					this.SetIsDatabaseOpen(false);
					
					this.uiFeedbackService.ShowMessage(string.Format("{0}:\r\n{1}", Resources.ErrorManipulatingDatabaseFile, ex.Message), Resources.Error, MessageBoxButtonsEx.Ok, MessageBoxIconEx.Hand);
					
					return false;
				}
				
				// The running assembly version is the target schema version; despite its name,
				// this variable does not hold the file's stored version.
				Version fileVersion = Assembly.GetExecutingAssembly().GetName().Version;
				
				// Reads the stamp written by earlier loads; a null result means the file has never
				// been stamped.
				SettingExt byName = this.settingDatabaseService.GetByName("__DBVersion");
				// The file is marked open before the version check and the upgrade steps. If those
				// throw, IsDatabaseOpen stays true while FileName is not updated.
				this.SetIsDatabaseOpen(true);
				
				// A file with no stamp is treated as current: it is stamped with the running
				// version and no upgrade step runs.
				if (byName == null)
				{
					byName = this.settingDatabaseService.Create("__DBVersion", fileVersion.ToString());
				}
				else
				{
					// Caching stays off while the stored version is parsed and any upgrade steps
					// run, and is switched back on afterward.
					DALHelper.DisableCaching = true;
					// new Version throws on text that is not a dotted version number, and nothing
					// in this method catches that.
					Version version = new Version(byName.ValueAsAsciiString);
					
					// Only an older file is upgraded. A file stamped with the same or a newer
					// version is left alone; for example, a file stamped 3.2.4112.0 opened by
					// 3.2.4040.0 is not touched.
					if (version < fileVersion)
					{
						this.AdaptDBToCurrentVersion(version, rebuild);
						
						// The stamp is rewritten only after AdaptDBToCurrentVersion returns. If a
						// step throws, the old stamp stays, and the next load starts again from
						// the same version.
						byName.ValueAsAsciiString = fileVersion.ToString();
						
						this.settingDatabaseService.Update(byName);
					}
					
					DALHelper.DisableCaching = false;
				}
				// FileName is set last, after the file has been opened and upgraded.
				this.SetFileName(text);
			}
			else
			{
				// The default location is a MelbeLio folder under the user's Personal
				// folder, created if it is missing.
				string text2 = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\MelbeLio";
				if (!System.IO.Directory.Exists(text2))
				{
					System.IO.Directory.CreateDirectory(text2);
				}
				
				// The path passed in is not used on this branch; a journal already at the default
				// file is opened, else CreateNewAndOpenDatabase writes the template there.
				string text3 = text2 + "\\MyTradingDiary.tdbx";
				return System.IO.File.Exists(text3) ? this.LoadDatabase(text3, rebuild) : this.CreateNewAndOpenDatabase(text3);
			}
			
			return true;
		}

		/// <summary>
		/// Closes the file through DALHelper, then clears the open flag and FileName. DatabaseName
		/// and BackupTo have no file to work on until the next load.
		/// </summary>
		public void CloseDatabase()
		{
			DALHelper.CloseDatabase();
			
			this.SetIsDatabaseOpen(false);
			
			DatabaseService databaseService = this;
			string fileName = "";
			
			databaseService.SetFileName(fileName);
		}

		/// <summary>
		/// Copies a journal file from one path to another and keeps the previous target as a .bak
		/// file beside it.
		/// </summary>
		public void CopyTo(string from, string to)
		{
			// Uses plain string equality. Identical paths must return early: otherwise the target,
			// which is also the source, would be deleted below and the final copy would find no
			// source.
			if (from == to)
			{
				return;
			}
			
			// An existing target is first copied to its own name plus .bak, replacing any older
			// .bak; for example, journal.tdbx is saved as journal.tdbx.bak. The target is then
			// deleted, so the final copy does not meet an existing file.
			if (File.Exists(to))
			{
				File.Copy(to, to + ".bak", true);
				
				File.Delete(to);
			}
			// File.Copy without overwrite; it throws if from does not exist.
			File.Copy(from, to);
		}

		/// <summary>
		/// Attempts compaction first, then has DALHelper write a backup of the loaded file,
		/// FileName, to the given path.
		/// </summary>
		public void BackupTo(string to)
		{
			DALHelper.TryCompactDB();
			
			DALHelper.BackupDB(FileName, to);
		}

		/// <summary>
		/// Blocks until no position assignment is running, then returns a scope that counts this
		/// calculation until it is disposed. Callers must dispose the result exactly once, because
		/// each Dispose decrements the shared count.
		/// </summary>
		public IDisposable StartCalculation()
		{
			// With block set to true this waits without limit on the assignment handle; the busy
			// flag it returns is ignored here.
			this.CheckAvailability(true);
			
			return new DatabaseService.CalculationScope(this.fCalculationCounter);
		}

		/// <summary>
		/// Waits without limit for all open calculation scopes to end, then for any running
		/// assignment. It returns a scope that keeps the assignment handle reset until the scope is
		/// disposed. The lock lets one assignment at a time pass the waits and reset the handle.
		/// </summary>
		public IDisposable PositionAssignmentStart()
		{
			lock (this.fWaitHandle)
			{
				// A timeout of -1 makes the wait indefinite.
				this.fCalculationCounter.WaitForIdle(-1);
				
				this.fWaitHandle.WaitOne();
				
				return new DatabaseService.PositionAssignmentScope(this.fWaitHandle);
			}
		}

		/// <summary>
		/// Returns true only if calculations went idle and no assignment was running, each within
		/// timeout milliseconds. The two waits run one after the other, so the total wait can reach
		/// twice the timeout.
		/// </summary>
		public bool WaitForCalculationsHaveFinished(int timeout)
		{
			// Returns on the first timeout, so the assignment handle is not waited on.
			if (!this.fCalculationCounter.WaitForIdle(timeout))
			{
				return false;
			}
			
			return this.fWaitHandle.WaitOne(timeout);
		}

		/// <summary>
		/// Reports whether a position assignment was running at the moment of the call. A
		/// zero-timeout WaitOne returns false while the handle is reset, so the result is true when
		/// busy. With block set to true, the method then waits until the assignment ends but still
		/// returns the busy state it saw earlier.
		/// </summary>
		public bool CheckAvailability(bool block = true)
		{
			bool result = !this.fWaitHandle.WaitOne(0);
			
			if (block)
			{
				this.fWaitHandle.WaitOne();
			}
			
			return result;
		}

		/// <summary>
		/// Applies, in ascending order, every schema step whose threshold is above the version
		/// passed in, so each step can rely on the tables and columns created by earlier ones.
		/// Despite its name, the parameter holds the file's stored version. For example, a file
		/// stamped 2.2.2930.0 skips UpgradeTo2930, because 2.2.2930.0 is not less than itself, and
		/// runs UpgradeTo2934 through UpgradeTo4112.
		/// </summary>
		private void AdaptDBToCurrentVersion(Version fileVersion, bool rebuild)
		{
			Version version = new Version(2, 0, 2249, 0);
			
			// The first step has no method of its own; it adds the DownloadSymbol column to
			// Instruments directly.
			if (fileVersion < version)
			{
				this.ExecuteCommand("ALTER TABLE Instruments ADD DownloadSymbol NVARCHAR(50) NULL");
			}
		
			version = new Version(2, 0, 2312, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2312();
			}
		
			version = new Version(2, 0, 2364, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2364();
			}
			
			version = new Version(2, 0, 2382, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2382();
			}
			
			version = new Version(2, 0, 2395, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2395();
			}
			
			version = new Version(2, 0, 2462, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2462();
			}
			
			version = new Version(2, 0, 2478, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2478();
			}
			
			version = new Version(2, 0, 2516, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2516();
			}
			
			version = new Version(2, 0, 2554, 0);
			
			// This check uses <=, so a file stamped exactly 2.0.2554.0 also runs UpgradeTo2554,
			// unlike the strict checks around it.
			if (fileVersion <= version)
			{
				this.UpgradeTo2554();
			}
			
			// Thresholds move to minor version 1 here. Version compares major, minor, build and
			// revision in that order, so any 2.0.x file still passes every 2.1 check.
			version = new Version(2, 1, 2573, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2573();
			}
			
			version = new Version(2, 1, 2575, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2575();
			}
			
			version = new Version(2, 1, 2589, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2589();
			}
			
			version = new Version(2, 1, 2621, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2621();
			}
			
			version = new Version(2, 1, 2626, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2626();
			}
			
			version = new Version(2, 1, 2678, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2678();
			}
			
			version = new Version(2, 1, 2740, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2740();
			}
			
			version = new Version(2, 1, 2793, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2793();
			}
			
			version = new Version(2, 1, 2840, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2840();
			}
			
			version = new Version(2, 2, 2912, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2912();
			}
			
			version = new Version(2, 2, 2921, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2921();
			}
			
			version = new Version(2, 2, 2922, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2922();
			}
			
			version = new Version(2, 2, 2930, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2930();
			}
			
			version = new Version(2, 2, 2934, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2934();
			}
			
			version = new Version(2, 2, 2941, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2941();
			}
			
			version = new Version(2, 2, 2943, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2943();
			}
			
			version = new Version(2, 2, 2987, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2987();
			}
			
			version = new Version(2, 2, 2997, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo2997();
			}
			
			version = new Version(2, 2, 3004, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3004();
			}
			
			version = new Version(2, 2, 3007, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3007();
			}
			
			version = new Version(2, 2, 3019, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3019();
			}
			
			version = new Version(2, 2, 3047, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3047();
			}
			
			version = new Version(2, 2, 3055, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3055();
			}
			
			version = new Version(2, 2, 3199, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3199();
			}
			
			version = new Version(2, 3, 3242, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3242();
			}
			
			version = new Version(2, 3, 3272, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3272();
			}
			
			version = new Version(2, 3, 3274, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3274();
			}
			
			version = new Version(2, 3, 3313, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3313();
			}
			
			version = new Version(2, 4, 3356, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3356();
			}
			
			version = new Version(2, 4, 3393, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3393();
			}
			
			version = new Version(2, 4, 3442, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3442();
			}
			
			version = new Version(2, 4, 3457, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3457();
			}
			
			version = new Version(2, 5, 3631, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3631();
			}
			
			// From here the thresholds have major version 3, so every 2.x stamp is below all of
			// them.
			version = new Version(3, 0, 3640, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3640();
			}
			
			version = new Version(3, 1, 3867, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo3867();
			}
			
			version = new Version(3, 2, 4040, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo4040();
			}
			
			version = new Version(3, 2, 4083, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo4083();
			}
	
			version = new Version(3, 2, 4112, 0);
			
			if (fileVersion < version)
			{
				this.UpgradeTo4112();
			}
		}

		/// <summary>
		/// Runs one SQL statement through a data reader, reads until no rows remain, then disposes
		/// the reader. Errors from DALHelper or the engine propagate to the calling step, which
		/// decides whether to swallow them, report them or pass them on.
		/// </summary>
		private void ExecuteCommand(string commandText)
		{
			string cmdText = commandText;
			
			using (DbDataReader dbDataReader = DALHelper.CreateReader(cmdText))
			{
				do
				{
				}
				while (dbDataReader.Read());
			}
		}

		/// <summary>
		/// Runs one statement through a DALHelper command and returns its single value as object,
		/// which callers cast.
		/// </summary>
		private object ExecuteScalarCommand(string commandText)
		{
			string cmdText = commandText;
			return DALHelper.ExecuteScalar(DALHelper.CreateSqlCommand(cmdText));
		}

		/// <summary>
		/// Creates SplitEvents in dependency order: the table, then its primary key, an index on
		/// InstrumentID and the foreign key to Instruments. There is no catch, so a failure here
		/// stops the whole upgrade.
		/// </summary>
		private void UpgradeTo2312()
		{
			// From and To start as int; UpgradeTo4040 later changes them to numeric.
			string cmdText = "CREATE TABLE [SplitEvents] (\r\n  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n, [InstrumentID] bigint NOT NULL\r\n, [Date] datetime NOT NULL\r\n, [From] int NOT NULL\r\n, [To] int NOT NULL\r\n, [Fired] bit NOT NULL DEFAULT 0\r\n)";
			
			this.ExecuteCommand(cmdText);
			
			cmdText = "ALTER TABLE [SplitEvents] ADD CONSTRAINT [PK_SplitEvents] PRIMARY KEY ([ID])";
			
			this.ExecuteCommand(cmdText);
			
			cmdText = "CREATE INDEX [IDX_InstrumentID] ON [SplitEvents] ([InstrumentID] ASC)";
			
			this.ExecuteCommand(cmdText);
			
			cmdText = "ALTER TABLE [SplitEvents] ADD CONSTRAINT [FK_Instrument_SplitEvents] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION";
			
			this.ExecuteCommand(cmdText);
		}

		/// <summary>
		/// The column must exist before the foreign key that points it at Trades can be added.
		/// </summary>
		private void UpgradeTo2364()
		{
			this.ExecuteCommand("ALTER TABLE [Instruments] ADD [LastAssignedCloseTradeID] bigint NULL");
			
			this.ExecuteCommand("ALTER TABLE [Instruments] ADD CONSTRAINT [FK_Trades_Instruments] FOREIGN KEY ([LastAssignedCloseTradeID]) REFERENCES [Trades]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION");
		}

		private void UpgradeTo2382()
		{
			// DEFAULT 0 allows the NOT NULL column to be added to a table that already has rows.
			this.ExecuteCommand("ALTER TABLE [Positions] ADD [OpenTradeID] bigint DEFAULT 0 NOT NULL");
		}

		private void UpgradeTo2395()
		{
			string commandText = "ALTER TABLE [Positions] ADD [Points] numeric(18,5) NULL ";
			
			this.ExecuteCommand(commandText);
			
			// TickSize is dropped and added again rather than altered, so every existing row gets
			// the default 0.01 in the new numeric(18,5) column.
			commandText = "ALTER TABLE [Instruments] DROP COLUMN [TickSize]";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [Instruments] ADD [TickSize] numeric(18,5) NOT NULL DEFAULT 0.01";
			
			this.ExecuteCommand(commandText);
		}

		private void UpgradeTo2462()
		{
			this.ExecuteCommand("ALTER TABLE [Positions] ADD [RiskReward] numeric(18,5) NULL");
		}

		private void UpgradeTo2478()
		{
			this.ExecuteCommand("ALTER TABLE [CashTransactions] ADD [TransactionID] nvarchar(100) NULL ");
		}

		/// <summary>
		/// Allows seven digits after the decimal point in trade and position prices, for example
		/// 1.2345678.
		/// </summary>
		private void UpgradeTo2516()
		{
			string commandText = "ALTER TABLE [Trades] ALTER COLUMN [Price] numeric(18,7) NOT NULL ";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [Positions] ALTER COLUMN [AveragePrice] numeric(18,7) NOT NULL ";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [Positions] ALTER COLUMN [AverageClosePrice] numeric(18,7) NOT NULL ";
			
			this.ExecuteCommand(commandText);
		}

		private void UpgradeTo2554()
		{
			// Each PriceHistory price column is changed in turn to numeric(18,7) and stays
			// nullable.
			string commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Open] numeric(18, 7) NULL";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Close] numeric(18, 7) NULL";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Min] numeric(18, 7) NULL";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Max] numeric(18, 7) NULL";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Bid] numeric(18, 7) NULL";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [PriceHistory] ALTER COLUMN [Ask] numeric(18, 7) NULL";
			
			this.ExecuteCommand(commandText);
		}

		/// <summary>
		/// Errors are swallowed with no status message, so a file that already has ChartObjects
		/// passes through. A failure partway through leaves the later constraints unapplied.
		/// </summary>
		private void UpgradeTo2573()
		{
			try
			{
				string cmdText = "CREATE TABLE [ChartObjects] ([ID] bigint NOT NULL  IDENTITY (1,1), [InstrumentID] bigint NOT NULL, [Content] image NOT NULL)";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [ChartObjects] ADD CONSTRAINT [PK_ChartObjects] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [ChartObjects] ADD CONSTRAINT [FK_Instruments_ChartObjects] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Follows the same silent pattern as UpgradeTo2573; the unique index on Name keeps
		/// template names distinct.
		/// </summary>
		private void UpgradeTo2575()
		{
			try
			{
				string cmdText = "CREATE TABLE [ChartTemplates] ([ID] bigint NOT NULL  IDENTITY (1,1), [Content] image NOT NULL, [Name] nvarchar(200) NOT NULL)";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [ChartTemplates] ADD CONSTRAINT [PK_ChartTemplates] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "CREATE UNIQUE INDEX [UQ__ChartTemplates__0000000000000B0B] ON [ChartTemplates] ([Name] ASC)";
				
				this.ExecuteCommand(cmdText);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Flags on Accounts defaults to 0 for existing rows. LastAssignedCloseTrades then gets its
		/// primary key, a composite index on InstrumentID and AccountID, and foreign keys to both
		/// parent tables.
		/// </summary>
		private void UpgradeTo2589()
		{
			string commandText = "ALTER TABLE [Accounts] ADD [Flags] int NOT NULL DEFAULT 0";
			
			this.ExecuteCommand(commandText);
			
			commandText = "CREATE TABLE [LastAssignedCloseTrades] ([ID] bigint NOT NULL  IDENTITY (1,1), [InstrumentID] bigint NOT NULL, [AccountID] bigint NOT NULL, [LastAssignedCloseTradeID] bigint NULL)";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [LastAssignedCloseTrades] ADD CONSTRAINT [PK_LastAssignedCloseTrades] PRIMARY KEY ([ID])";
			
			this.ExecuteCommand(commandText);
			
			commandText = "CREATE INDEX [IX_LastAssignedCloseTrades_InstrumentID] ON [LastAssignedCloseTrades] ([InstrumentID] ASC,[AccountID] ASC)";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [LastAssignedCloseTrades] ADD CONSTRAINT [FK_Accounts_LastAssignedCloseTrades] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION";
			
			this.ExecuteCommand(commandText);
			
			commandText = "ALTER TABLE [LastAssignedCloseTrades] ADD CONSTRAINT [FK_Instruments_LastAssignedCloseTrades] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION";
			
			this.ExecuteCommand(commandText);
		}

		/// <summary>
		/// Existing accounts get AssigningMethod 1 through the column default.
		/// </summary>
		private void UpgradeTo2621()
		{
			this.ExecuteCommand("ALTER TABLE [Accounts] ADD [AssigningMethod] int NOT NULL DEFAULT 1 ");
		}

		/// <summary>
		/// Existing orders are assigned to the first account that SELECT TOP(1) returns; its ID
		/// becomes the column default and is concatenated into the SQL as text, so ID 3 gives
		/// DEFAULT 3. With no account the scalar is null and the default is 0.
		/// </summary>
		private void UpgradeTo2626()
		{
			long num = (long)(this.ExecuteScalarCommand("SELECT TOP(1) ID FROM Accounts") ?? 0L);
			
			string cmdText = "ALTER TABLE [Orders] ADD [AccountID] bigint NOT NULL DEFAULT " + num;
			
			this.ExecuteCommand(cmdText);
			
			cmdText = "ALTER TABLE [Orders] ADD CONSTRAINT [FK_Accounts_Orders] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION";
			
			this.ExecuteCommand(cmdText);
		}

		private void UpgradeTo2678()
		{
			this.ExecuteCommand("ALTER TABLE [Positions] ADD [Special] int NOT NULL DEFAULT 0");
		}

		private void UpgradeTo2740()
		{
			this.ExecuteCommand("ALTER TABLE [Positions] ADD [NetPLToEquity] numeric(18,5) NULL");
		}

		private void UpgradeTo2793()
		{
			this.ExecuteCommand("ALTER TABLE [Accounts] ADD [RealTimeTradingModule] nvarchar(100) NULL");
		}

		/// <summary>
		/// The foreign key is dropped before the column it constrains. Each drop has its own silent
		/// try, so the column drop is still attempted when the constraint is already gone.
		/// </summary>
		private void UpgradeTo2840()
		{
			string cmdText = "ALTER TABLE [Instruments] DROP CONSTRAINT [FK_Trades_Instruments]";
			
			try
			{
				this.ExecuteCommand(cmdText);
			}
			catch
			{
			}
			
			cmdText = "ALTER TABLE [Instruments] DROP COLUMN [LastAssignedCloseTradeID]";
			
			try
			{
				this.ExecuteCommand(cmdText);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Rebuilds the trading-plan tables from scratch, so any data they held is discarded.
		/// </summary>
		private void UpgradeTo2912()
		{
			try
			{
				// The old tables are dropped children first and parents last, each in its own try,
				// so a missing table does not stop the remaining drops.
				try
				{
					string cmdText = "DROP TABLE [TradingPlans_X_OpenTradeID]";
					
					this.ExecuteCommand(cmdText);
				}
				catch
				{
				}
				
				try
				{
					string cmdText = "DROP TABLE [TradingPlanLines]";
					
					this.ExecuteCommand(cmdText);
				}
				catch
				{
				}
				
				try
				{
					string cmdText = "DROP TABLE [TradingPlanLines_X_OpenTradeID]";
					
					this.ExecuteCommand(cmdText);
				}
				catch
				{
				}
				
				try
				{
					string cmdText = "DROP TABLE [TradingPlanLineDefinitions]";
					
					this.ExecuteCommand(cmdText);
				}
				catch
				{
				}
				
				try
				{
					string cmdText = "DROP TABLE [TradingPlans]";
					
					this.ExecuteCommand(cmdText);
				}
				catch
				{
				}
				
				// Tables are recreated in dependency order: TradingPlans, then
				// TradingPlanLineDefinitions, which references it, then the two tables that
				// reference Trades and those parents. Cascading deletes mean that removing a plan
				// or a trade also removes its linked rows.
				string cmdText2 = "CREATE TABLE [TradingPlans] (\r\n  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n, [Name] nvarchar(255) NOT NULL\r\n, [Description] nvarchar(512) NULL\r\n)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlans] ADD CONSTRAINT [PK_TradingPlan] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE UNIQUE INDEX [UQ__TradingPlan__0000000000000BB9] ON [TradingPlans] ([ID] ASC)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE UNIQUE INDEX [UQ__TradingPlans__0000000000000C0F] ON [TradingPlans] ([Name] ASC)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE TABLE [TradingPlanLineDefinitions] (\r\n  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n, [TradingPlanID] bigint NOT NULL\r\n, [Description] nvarchar(255) NULL\r\n, [Completeness] int NOT NULL\r\n, [OrderID] int NOT NULL\r\n)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlanLineDefinitions] ADD CONSTRAINT [PK_TradingPlanLine] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE UNIQUE INDEX [UQ__TradingPlanLine__0000000000000BD0] ON [TradingPlanLineDefinitions] ([ID] ASC)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlanLineDefinitions] ADD CONSTRAINT [FK_TradingPlan_TradingPlanLineDefinitions] FOREIGN KEY ([TradingPlanID]) REFERENCES [TradingPlans]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE TABLE [TradingPlans_X_OpenTradeID] (\r\n  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n, [OpenTradeID] bigint NOT NULL\r\n, [TradingPlanID] bigint NOT NULL\r\n)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlans_X_OpenTradeID] ADD CONSTRAINT [PK_TradingPlans_X_OpenTradeID] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE UNIQUE INDEX [UQ__TradingPlans_X_OpenTradeID__0000000000000BF5] ON [TradingPlans_X_OpenTradeID] ([ID] ASC)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlans_X_OpenTradeID] ADD CONSTRAINT [FK_Trades_TradingPlansXOpenTradeID] FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlans_X_OpenTradeID] ADD CONSTRAINT [FK_TradingPlan_TradingPlansXopenTradeID] FOREIGN KEY ([TradingPlanID]) REFERENCES [TradingPlans]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE TABLE [TradingPlanLines] (\r\n  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n, [OpenTradeID] bigint NOT NULL\r\n, [TradingPlanLineDefinitionID] bigint NOT NULL\r\n, [FulFilled] bit NOT NULL\r\n)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlanLines] ADD CONSTRAINT [PK_TradingPlanLines_X_OpenTradeID] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE UNIQUE INDEX [UQ__TradingPlanLines_X_OpenTradeID__0000000000000C05] ON [TradingPlanLines] ([ID] ASC)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlanLines] ADD CONSTRAINT [FK_Trades_TradingPlanLinesXOpenTradeID] FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [TradingPlanLines] ADD CONSTRAINT [FK_TradingPlanLineDefinition_TradinPlanLines] FOREIGN KEY ([TradingPlanLineDefinitionID]) REFERENCES [TradingPlanLineDefinitions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText2);
			}
			catch (Exception ex)
			{
				// A failure in the creation sequence is reported under build 2912 and the
				// remaining statements are skipped; later steps still run.
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "2912"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		private void UpgradeTo2921()
		{
			try
			{
				try
				{
					string cmdText;
					
					cmdText = "ALTER TABLE [ComplexPositions_X_OpenTradeID] DROP CONSTRAINT [PK_ComplexPositions_X_OpenTradeID]";
					
					this.ExecuteCommand(cmdText);
					
					cmdText = "DROP TABLE [ComplexPositions_X_OpenTradeID]";
					
					this.ExecuteCommand(cmdText);
					
					cmdText = "DROP TABLE [ComplexPositions]";
					
					this.ExecuteCommand(cmdText);
				}
				catch
				{
				}
				
				// ComplexPositions is created before ComplexPositions_X_OpenTradeID because the
				// latter's foreign key references it. Deleting a complex position or a trade
				// cascades to the link rows.
				string cmdText2 = "\r\nCREATE TABLE [ComplexPositions] (\r\n  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n, [UnderlyingSymbol] nvarchar(50) NOT NULL\r\n, [Closed] bit NOT NULL\r\n)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [ComplexPositions] ADD CONSTRAINT [PK_ComplexPosition] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "CREATE UNIQUE INDEX [UQ__ComplexPosition__0000000000000CA9] ON [ComplexPositions] ([ID] ASC)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "\r\nCREATE TABLE [ComplexPositions_X_OpenTradeID] (\r\n  [ID] bigint NOT NULL  IDENTITY (1,1)\r\n, [ComplexPositionID] bigint NOT NULL\r\n, [OpenTradeID] bigint NOT NULL\r\n)";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [ComplexPositions_X_OpenTradeID] ADD CONSTRAINT [PK_ComplexPositions_X_OpenTradeID] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [ComplexPositions_X_OpenTradeID] ADD CONSTRAINT [FK_ComplexPositions_ComplexPositionsXOpenTradeID] FOREIGN KEY ([ComplexPositionID]) REFERENCES [ComplexPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText2);
				
				cmdText2 = "ALTER TABLE [ComplexPositions_X_OpenTradeID] ADD CONSTRAINT [FK_Trades_ComplexPositionsXOpenTradeID] FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText2);
			}
			catch (Exception ex)
			{
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "2921"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		/// <summary>
		/// From here on, most steps catch their errors and report them as status text instead of
		/// stopping the upgrade. A failed step therefore does not block later steps, and the
		/// version stamp is still rewritten afterward.
		/// </summary>
		private void UpgradeTo2922()
		{
			try
			{
				this.ExecuteCommand("ALTER TABLE [Instruments] ADD [SpreadType] int NOT NULL DEFAULT 0");
			}
			catch (Exception ex)
			{
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "2922"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		private void UpgradeTo2930()
		{
			try
			{
				string cmdText = "ALTER TABLE [ComplexPositions] ADD [AccountID] bigint NOT NULL DEFAULT 6";
				
				this.ExecuteCommand(cmdText);
				
				// The foreign key cascades deletes from Accounts to ComplexPositions.
				cmdText = "ALTER TABLE [ComplexPositions] ADD CONSTRAINT [FK_AccountID_X_Accounts] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION;";
				
				this.ExecuteCommand(cmdText);
			}
			catch (Exception ex)
			{
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "2930"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		/// <summary>
		/// Adds InstrumentID to ComplexPositions, then creates SplitPositions before SplitPTrades,
		/// whose foreign key references it. Positions.SplitPositionID is added last, without a
		/// foreign key. One try covers every statement, so the first failure skips the rest of this
		/// step.
		/// </summary>
		private void UpgradeTo2934()
		{
			string cmdText;
			
			try
			{
				cmdText = "ALTER TABLE [ComplexPositions] ADD [InstrumentID] bigint NOT NULL DEFAULT 0";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [ComplexPositions] ADD CONSTRAINT [FK_Instruments_ComplexPositions] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "CREATE TABLE [SplitPositions] ([ID] bigint NOT NULL  IDENTITY (1,1), [InstrumentID] bigint NOT NULL, [AccountID] bigint NOT NULL , [StartDate] datetime NOT NULL, [EndDate] datetime NULL)";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [SplitPositions] ADD CONSTRAINT [PK__SplitPosition__0000000000000D00] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [SplitPositions] ADD CONSTRAINT [FK_Accounts_SplitPositions] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [SplitPositions] ADD CONSTRAINT [FK_Instruments_SplitPosition] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "CREATE TABLE [SplitPTrades] (  [ID] bigint NOT NULL  IDENTITY (1,1), [SplitPositionID] bigint NOT NULL, [TradeID] bigint NOT NULL)";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [SplitPTrades] ADD CONSTRAINT [PK_SplitPTrades] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [SplitPTrades] ADD CONSTRAINT [FK_SplitPosition_SplitPTrades] FOREIGN KEY ([SplitPositionID]) REFERENCES [SplitPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [SplitPTrades] ADD CONSTRAINT [FK_Trades_SplitTrades] FOREIGN KEY ([TradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [Positions] ADD [SplitPositionID] bigint NULL";
				
				this.ExecuteCommand(cmdText);
			}
			catch (Exception ex)
			{
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "2934"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		/// <summary>
		/// Depends on SplitPositions from UpgradeTo2934; if that table is absent, these foreign
		/// keys fail and the failure is reported here.
		/// </summary>
		private void UpgradeTo2941()
		{
			try
			{
				this.ExecuteCommand("ALTER TABLE [Orders] ADD [BindSplitPositionID] bigint NULL");
				
				this.ExecuteCommand("ALTER TABLE [Orders] ADD CONSTRAINT [FK_SplitPosition_Orders] FOREIGN KEY ([BindSplitPositionID]) REFERENCES [SplitPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
				
				this.ExecuteCommand("ALTER TABLE [CashTransactions] ADD [BindSplitPositionID] bigint NULL ");
				
				this.ExecuteCommand("ALTER TABLE [CashTransactions] ADD CONSTRAINT [FK_SplitPositions_CashTransactions] FOREIGN KEY ([BindSplitPositionID]) REFERENCES [SplitPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			}
			catch (Exception ex)
			{
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "2941"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		/// <summary>
		/// Documents gains a nullable SplitPositionID, and those rows are deleted along with their
		/// split position.
		/// </summary>
		private void UpgradeTo2943()
		{
			try
			{
				this.ExecuteCommand("ALTER TABLE [Documents] ADD [SplitPositionID] bigint NULL");
				
				this.ExecuteCommand("ALTER TABLE [Documents] ADD CONSTRAINT [FK_SplitPositions_Documents] FOREIGN KEY ([SplitPositionID]) REFERENCES [SplitPositions]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			}
			catch (Exception ex)
			{
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "2943"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		private void UpgradeTo2987()
		{
			try
			{
				// numeric(18,0) holds whole numbers only.
				this.ExecuteCommand("ALTER TABLE [PriceHistory] ADD [OpenInterest] numeric(18,0) NULL");
			}
			catch (Exception ex)
			{
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "2987"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		private void UpgradeTo2997()
		{
		}

		private void UpgradeTo3004()
		{
			try
			{
				// ComplexInstruments links two IDs, and only InstrumentID gets a foreign key, with
				// deletes cascading from Instruments.
				string cmdText = "CREATE TABLE [ComplexInstruments] ([ID] bigint NOT NULL  IDENTITY (1,1), [ComplexInstrumentID] bigint NOT NULL, [InstrumentID] bigint NOT NULL)";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [ComplexInstruments] ADD CONSTRAINT [PK_ComplexInstruments] PRIMARY KEY ([ID])";
				
				this.ExecuteCommand(cmdText);
				
				cmdText = "ALTER TABLE [ComplexInstruments] ADD CONSTRAINT [Instruments_ComplexInstruments] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION";
				
				this.ExecuteCommand(cmdText);
			}
			catch (Exception ex)
			{
				this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, "3004"), MessageType.Error);
				this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
			}
		}

		private void UpgradeTo3007()
		{
			try
			{
				// Nine indexes share one try, so the first one that fails, for example on an
				// existing index name, skips the rest.
				this.ExecuteCommand("CREATE INDEX [IDX_InstrumentID] ON [Positions] ([InstrumentID] ASC)");
				
				this.ExecuteCommand("CREATE INDEX [IX_InstrumentID] ON [Orders] ([InstrumentID] ASC)");
				
				this.ExecuteCommand("CREATE INDEX [IX_AccountID] ON [Positions] ([AccountID] ASC)");
				
				this.ExecuteCommand("CREATE INDEX [IX_AccountID] ON [Trades] ([AccountID] ASC)");
				
				this.ExecuteCommand("CREATE INDEX [IX_InstrumentID] ON [ChartObjects] ([InstrumentID] ASC)");
				
				this.ExecuteCommand("CREATE INDEX [IX_AccountID] ON [CashTransactions] ([AccountID] ASC)");
				
				this.ExecuteCommand("CREATE INDEX [IX_AccountID] ON [Equities] ([AccountID] ASC)");
				
				this.ExecuteCommand("CREATE INDEX [IX_TradeID] ON [Documents] ([TradeID] ASC)");
				
				this.ExecuteCommand("CREATE INDEX [IX_InstrumentID] ON [Trades] ([InstrumentID] ASC)");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3006");
			}
		}

		private void UpgradeTo3019()
		{
			try
			{
				this.ExecuteCommand("CREATE TABLE [HandledTransfers] ([ID] bigint NOT NULL  IDENTITY (1,1), [TransferID] nvarchar(100) NOT NULL, [Direction] int NOT NULL, [AccountID] bigint NOT NULL)");
				
				this.ExecuteCommand("ALTER TABLE [HandledTransfers] ADD CONSTRAINT [PK_HandledTransfers] PRIMARY KEY ([ID])");
				
				// The unique index on TransferID means a given transfer ID can be recorded only
				// once across all accounts.
				this.ExecuteCommand("CREATE UNIQUE INDEX [UQ__HandledTransfers__0000000000000D98] ON [HandledTransfers] ([TransferID] ASC)");
				
				this.ExecuteCommand("ALTER TABLE [HandledTransfers] ADD CONSTRAINT [FK_AccountID_HandledTransfers] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3019");
			}
		}

		private void UpgradeTo3047()
		{
			try
			{
				// Shares is added without NULL or NOT NULL, so it takes the engine's default
				// nullability.
				this.ExecuteCommand("ALTER TABLE [SplitPTrades] ADD [Shares] numeric(18,5)");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3046");
			}
		}

		private void UpgradeTo3055()
		{
			try
			{
				// The index is dropped before its Ticker column is changed to nullable
				// nvarchar(150), then recreated under the same name as a unique index over eight
				// columns.
				this.ExecuteCommand("DROP INDEX [Instruments].[IX_Instrument]");
				
				this.ExecuteCommand("ALTER TABLE [Instruments] ALTER COLUMN [Ticker] nvarchar(150) NULL");
				
				this.ExecuteCommand("CREATE UNIQUE INDEX [IX_Instrument] ON [Instruments] ([Ticker] ASC,[Type] ASC,[ExpirationDate] ASC,[OptionType] ASC,[UnderlyingSymbol] ASC,[ISOCurrencySymbol] ASC,[Multiplier] ASC,[Strike] ASC)");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3055");
			}
		}

		private void UpgradeTo3199()
		{
			try
			{
				this.ExecuteCommand("CREATE INDEX [IX_TradeID] ON [Tags_X_Trades] ([TradeID] ASC);");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3199");
			}
		}

		private void UpgradeTo3242()
		{
			try
			{
				// Existing chart objects get BarSize 0.
				this.ExecuteCommand("ALTER TABLE [ChartObjects] ADD [BarSize] int NOT NULL DEFAULT 0");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3242");
			}
		}

		private void UpgradeTo3272()
		{
			try
			{
				// VirtualAccount_X_Positions gets no foreign keys; UpgradeTo3274 later adds its
				// second index, on OpenTradeID.
				this.ExecuteCommand("CREATE TABLE [VirtualAccount_X_Positions] (\r\n  [ID] bigint IDENTITY (1,1) NOT NULL\r\n, [AccountID] bigint NOT NULL\r\n, [OpenTradeID] bigint NOT NULL\r\n, [Percentage] numeric(18,5) NOT NULL\r\n)");
				
				this.ExecuteCommand("ALTER TABLE [VirtualAccount_X_Positions] ADD CONSTRAINT [PK_VirtualAccount_X_Positions] PRIMARY KEY ([ID])");
				
				this.ExecuteCommand("CREATE INDEX [IDX_AccountID] ON [VirtualAccount_X_Positions] ([AccountID] ASC)");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3272");
			}
		}

		private void UpgradeTo3274()
		{
			try
			{
				this.ExecuteCommand("CREATE INDEX [IDX_OpenTradeID] ON [VirtualAccount_X_Positions] ([OpenTradeID] ASC)");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3273");
			}
		}

		private void UpgradeTo3313()
		{
			try
			{
				// Bid and Ask, which UpgradeTo2554 changed, are dropped here. A failure on the
				// first drop also skips the Flags column.
				this.ExecuteCommand("ALTER TABLE [PriceHistory] DROP COLUMN [Bid]");
				
				this.ExecuteCommand("ALTER TABLE [PriceHistory] DROP COLUMN [Ask]");
				
				this.ExecuteCommand("ALTER TABLE [Positions] ADD [Flags] int NOT NULL DEFAULT 0");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3310");
			}
		}

		private void UpgradeTo3356()
		{
			try
			{
				this.ExecuteCommand("ALTER TABLE [Instruments] ADD [ConId] bigint NULL");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3356");
			}
		}

		private void UpgradeTo3393()
		{
			try
			{
				this.ExecuteCommand("ALTER TABLE [Trades] ADD [SettlementDate] datetime NULL ");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3393");
			}
		}

		private void UpgradeTo3442()
		{
			try
			{
				// CurrencyFrom and CurrencyTo hold up to three characters each, for example USD.
				this.ExecuteCommand("CREATE TABLE [TaxCurrencyRates] ([ID] bigint IDENTITY (1,1) NOT NULL, [Date] datetime NOT NULL, [CurrencyFrom] nvarchar(3) NOT NULL, [CurrencyTo] nvarchar(3) NOT NULL, [Value] numeric(18,5) NOT NULL)");
				
				this.ExecuteCommand("ALTER TABLE [TaxCurrencyRates] ADD CONSTRAINT [PK_TaxCurrencyRates] PRIMARY KEY([ID])");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3418");
			}
		}

		/// <summary>
		/// Moves instrument flags into IFlags by adding the column, copying every row's Flags and
		/// then dropping Flags. If the copy fails, the drop is skipped, so Flags keeps its values.
		/// </summary>
		private void UpgradeTo3457()
		{
			try
			{
				this.ExecuteCommand("ALTER TABLE [Instruments] ADD [IFlags] int DEFAULT 0 NOT NULL");
				
				this.ExecuteCommand("UPDATE Instruments SET IFlags = Flags");
				
				this.ExecuteCommand("ALTER TABLE [Instruments] DROP COLUMN [Flags]");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3457");
			}
		}

		private void UpgradeTo3631()
		{
			try
			{
				this.ExecuteCommand("ALTER TABLE [Instruments] ADD [PriceHistoryLastUpdatedIntraday] datetime NULL");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3631");
			}
		}

		/// <summary>
		/// Adds MFE and MAE to Positions and ignores any error, so a file that already has the
		/// columns passes through. A failure on MFE also skips MAE.
		/// </summary>
		private void AddExcursionColumns()
		{
			try
			{
				this.ExecuteCommand("ALTER TABLE [Positions] ADD [MFE] numeric(18,5) NULL");
				
				this.ExecuteCommand("ALTER TABLE [Positions] ADD [MAE] numeric(18,5) NULL");
			}
			catch
			{
			}
		}

		private void UpgradeTo3640()
		{
			// Runs first and on its own, so the TradeCcy columns are still attempted when the
			// excursion columns already exist.
			this.AddExcursionColumns();
			
			try
			{
				this.ExecuteCommand("ALTER TABLE [Positions] ADD [MFETradeCcy] numeric(18,5) NULL");
				
				this.ExecuteCommand("ALTER TABLE [Positions] ADD [MAETradeCcy] numeric(18,5) NULL");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3640");
			}
		}

		private void UpgradeTo3867()
		{
			try
			{
				// Deletes the TaxCurrencyRates rows dated after the fixed cutoff in the statement
				// and keeps the earlier ones.
				this.ExecuteCommand("DELETE FROM TaxCurrencyRates WHERE Date > Convert(datetime, '2015-01-01' )");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "3867");
			}
		}

		private void UpgradeTo4040()
		{
			try
			{
				// From and To become numeric(18,2), so split ratios can hold fractions such as
				// 1.5, which the earlier int columns could not.
				this.ExecuteCommand("ALTER TABLE [SplitEvents] ALTER COLUMN [To] numeric(18,2)  NOT NULL");
				
				this.ExecuteCommand("ALTER TABLE [SplitEvents] ALTER COLUMN [From] numeric(18,2)  NOT NULL");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "4040");
			}
		}

		private void UpgradeTo4083()
		{
			try
			{
				// Position_X_Strings stores string values keyed by OpenTradeID and FieldNumber.
				// Rows are deleted with their trade by cascade, and the index serves lookups by
				// OpenTradeID.
				this.ExecuteCommand("CREATE TABLE [Position_X_Strings] ([Id] bigint IDENTITY (1,1) NOT NULL, [Value] nvarchar(100) NOT NULL, [FieldNumber] int NOT NULL, [OpenTradeID] bigint NOT NULL)");
				
				this.ExecuteCommand("ALTER TABLE [Position_X_Strings] ADD CONSTRAINT [PK_Position_X_Strings] PRIMARY KEY ([Id])");
				
				this.ExecuteCommand("CREATE INDEX [IDX_OpenTradeID] ON [Position_X_Strings] ([OpenTradeID] ASC)");
				
				this.ExecuteCommand("ALTER TABLE [Position_X_Strings] ADD CONSTRAINT [FK_Position_X_Strings_Trades] FOREIGN KEY ([OpenTradeID]) REFERENCES [Trades]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "4083");
			}
		}

		private void UpgradeTo4112()
		{
			try
			{
				// The column is nullable, so existing cash transactions get no report date.
				this.ExecuteCommand("ALTER TABLE [CashTransactions] ADD [ReportDate] datetime NULL ;");
			}
			catch (Exception ex)
			{
				this.ReportUpgradeFailure(ex, "4112");
			}
		}

		private void CreatePositionFilterTables()
		{
			this.ExecuteCommand("CREATE TABLE [PositionFilters] ([ID] bigint IDENTITY (1,1) NOT NULL, [Name] nvarchar(100) NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PositionFilters] ADD CONSTRAINT [PK_PositionFilter] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("CREATE UNIQUE INDEX [UQ__PositionFilter__0000000000000DDD] ON [PositionFilters] ([Name] ASC)");
			
			this.ExecuteCommand("CREATE TABLE [PFilterEntryAccount] ([ID] bigint IDENTITY (1,1) NOT NULL, [AccountID] bigint NOT NULL, [PositionFilterID] bigint NOT NULL, [Include] bigint NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryAccount] ADD CONSTRAINT [PK_PFilterEntryAccount] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryAccount] ADD CONSTRAINT [FK_Account_PFilterEntryAccount] FOREIGN KEY ([AccountID]) REFERENCES [Accounts]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryAccount] ADD CONSTRAINT [FK_PositionFilter_PFilterEntryAccount] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE NO ACTION ON UPDATE NO ACTION");
			
			this.ExecuteCommand("CREATE TABLE [PFilterEntryAssetCategory] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [AssetCategory] int NOT NULL, [Include] bit NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryAssetCategory] ADD CONSTRAINT [PK_PFilterAssetCategory] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryAssetCategory] ADD CONSTRAINT [FK_PositionFilter_PFilterAssetCategory] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("CREATE TABLE [PFilterEntryCurrencies] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [Currency] nvarchar(4) NOT NULL, [Include] bit NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryCurrencies] ADD CONSTRAINT [PK_PFilterCurrencies] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryCurrencies] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryCurrencies] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("CREATE TABLE [PFilterEntryInstrument] ([ID] bigint IDENTITY (1,1) NOT NULL, [InstrumentID] bigint NOT NULL, [PositionFilterID] bigint NOT NULL, [Include] bit NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryInstrument] ADD CONSTRAINT [PK_PFilterEntryInstrument] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryInstrument] ADD CONSTRAINT [FK_Instruments_PFilterEntryInstruments] FOREIGN KEY ([InstrumentID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryInstrument] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryInstrument] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("CREATE TABLE [PFilterEntryLS] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [Type] int NOT NULL, [Include] bit NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryLS] ADD CONSTRAINT [PK_PFilterEntryLS] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryLS] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryLS] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("CREATE TABLE [PFilterEntryPnL] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [PnL] int NOT NULL, [Include] bit NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryPnL] ADD CONSTRAINT [PK_PFilterEntryPnL] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryPnL] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryPnL] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("CREATE TABLE [PFilterEntryTags] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [TagID] bigint NOT NULL, [Include] bit NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryTags] ADD CONSTRAINT [PK_PFilterEntryTags] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryTags] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryPnL1] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryTags] ADD CONSTRAINT [FK_Tags_PFilterEntryTags] FOREIGN KEY ([TagID]) REFERENCES [Tags]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("CREATE TABLE [PFilterEntryUnderlying] ([ID] bigint IDENTITY (1,1) NOT NULL, [PositionFilterID] bigint NOT NULL, [UnderlyingID] bigint NOT NULL, [Include] bit NOT NULL)");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryUnderlying] ADD CONSTRAINT [PK_PFilterEntryUnderlying] PRIMARY KEY ([ID])");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryUnderlying] ADD CONSTRAINT [FK_Instruments_PFilterEntryUnderlying] FOREIGN KEY ([UnderlyingID]) REFERENCES [Instruments]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
			
			this.ExecuteCommand("ALTER TABLE [PFilterEntryUnderlying] ADD CONSTRAINT [FK_PositionFilters_PFilterEntryUnderlying] FOREIGN KEY ([PositionFilterID]) REFERENCES [PositionFilters]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION");
		}

		/// <summary>
		/// Writes two status lines: the formatted failure notice for the given build label, then
		/// the exception's message.
		/// </summary>
		private void ReportUpgradeFailure(Exception ex, string buildNumber)
		{
			this.uiFeedbackService.AddStatusText(string.Format(Resources.BuildInformationSFailedToApplyChanges, buildNumber), MessageType.Error);
			
			this.uiFeedbackService.AddStatusText(ex.Message, MessageType.Error);
		}

		private void TryDropTable(string tableName)
		{
			try
			{
				string cmdText = string.Format("DROP TABLE [{0}]", tableName);
				
				this.ExecuteCommand(cmdText);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Thread-safe count of running calculations, with an event that is signaled exactly while
		/// the count is zero.
		/// </summary>
		private sealed class CalculationCounter
		{
			/// <summary>
			/// Changed only while holding syncRoot.
			/// </summary>
			private volatile int count;

			private readonly object syncRoot = new object();

			private readonly ManualResetEvent idleEvent;

			public CalculationCounter()
			{
				this.count = 0;
				
				// Starts signaled because no calculation is running yet.
				this.idleEvent = new ManualResetEvent(true);
			}

			/// <summary>
			/// The first increment from zero resets idleEvent under the lock, so a waiter cannot
			/// see idle while the count is positive.
			/// </summary>
			public void Increment()
			{
				object obj = this.syncRoot;

				bool flag = false;
				try
				{
					System.Threading.Monitor.Enter(obj, ref flag);
					
					if (this.count == 0)
					{
						this.idleEvent.Reset();
					}
					
					this.count++;
				}
				finally
				{
					if (flag)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}

			/// <summary>
			/// idleEvent is set only when the count returns to zero, releasing all waiters
			/// together: a change from 2 to 1 keeps them waiting, and a change from 1 to 0 releases
			/// them. Each Increment must be matched by exactly one Decrement.
			/// </summary>
			public void Decrement()
			{
				object obj = this.syncRoot;
				
				bool flag = false;
				try
				{
					System.Threading.Monitor.Enter(obj, ref flag);
					
					this.count--;
					
					if (this.count == 0)
					{
						this.idleEvent.Set();
					}
				}
				finally
				{
					if (flag)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}

			/// <summary>
			/// Does not take the lock. A timeout of -1 waits without limit, and the result is false
			/// if the timeout expires first.
			/// </summary>
			public bool WaitForIdle(int timeout)
			{
				bool result = this.idleEvent.WaitOne(timeout);
				
				return result;
			}
		}

		/// <summary>
		/// Ties one calculation to the using block that holds the scope: it increments the counter
		/// on construction and decrements it on Dispose.
		/// </summary>
		private sealed class CalculationScope : IDisposable
		{
			private readonly DatabaseService.CalculationCounter counter;

			public CalculationScope(DatabaseService.CalculationCounter counter)
			{
				this.counter = counter;
				
				// Counts on construction, so the calculation is registered before the scope
				// reaches the caller.
				counter.Increment();
			}

			public void Dispose()
			{
				this.counter.Decrement();
			}
		}

		/// <summary>
		/// Resets the shared handle on creation, so StartCalculation and CheckAvailability(true)
		/// block, and sets it on Dispose to release them.
		/// </summary>
		private sealed class PositionAssignmentScope : IDisposable
		{
			private readonly ManualResetEvent waitHandle;

			public PositionAssignmentScope(ManualResetEvent waitHandle)
			{
				this.waitHandle = waitHandle;
				
				waitHandle.Reset();
			}

			public void Dispose()
			{
				// Set wakes every thread blocked on the handle at once.
				this.waitHandle.Set();
			}
		}
	}
}
