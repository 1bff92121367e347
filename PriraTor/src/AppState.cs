/*
 * Static application hub for the desktop client. It holds the Autofac container and the service
 * references that Initialize and InitializeDocking set up. It coordinates opening, creating,
 * copying and closing the SQLite-backed database, along with dock layout persistence, the trial
 * hardware binding, backup and the recent-files list. It also routes work onto the UI thread
 * through MainForm, formats prices with per-currency cultures, scales sizes and image names by a
 * DPI factor, and pushes skin colors into the chart configuration. Initialize must run before any
 * member that uses a service, and InitializeDocking before anything that touches MainForm,
 * DockingService or SelectionServiceRX. The database lifecycle shares a cancellation token source,
 * the dbUnderClose flag and cached cultures, and these are reset on each open or close.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using PriraTor.Calculations;
using PriraTor.Common.Feedback;
using PriraTor.Common.License;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Diagnostics;
using PriraTor.DockPanels;
using PriraTor.DockSuite;
using PriraTor.DomainModel;
using PriraTor.Framework;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;
using PriraTor.Utils;
using Skins = AppState.SkinStyle;

internal static partial class AppState
{
    /// <summary>
    /// Logger named GUIService, assigned in the static constructor and handed to each MethodDiag
    /// scope.
    /// </summary>
    private static readonly log4net.ILog log;
    private static IContainer container;
    private static DefaultLookAndFeel defaultLookAndFeel;
    /// <summary>
    /// Trade selection publisher created in InitializeDocking; OpenDatabase calls Initialize on it,
    /// so docking must be set up before any database is opened.
    /// </summary>
    private static IAccountDataSource selectionServiceRX;

    static AppState()
    {
		log = log4net.LogManager.GetLogger("GUIService");
    }

    private static EventHandler<EventArgs> skinChanged;
    /// <summary>
    /// Adds a handler to skinChanged without a lock. The combined delegate is swapped in only if
    /// the field still holds the delegate read at the start of the pass; otherwise CompareExchange
    /// returns the newer value and the loop retries against it, so concurrent adds and removes are
    /// not lost.
    /// </summary>
    public static void AddSkinChangedHandler( EventHandler<EventArgs> value )
    {
        EventHandler<EventArgs> handler = skinChanged;
        EventHandler<EventArgs> expected;
        do
        {
            expected = handler;
            EventHandler<EventArgs> combined = (EventHandler<EventArgs>) Delegate.Combine(expected, value);
            handler = System.Threading.Interlocked.CompareExchange(ref skinChanged, combined, expected);
        }
        while (handler != expected);
    }

    /// <summary>
    /// Mirrors AddSkinChangedHandler using Delegate.Remove. Removing a handler that is not present
    /// yields the same delegate, so the exchange succeeds and the loop ends after one pass.
    /// </summary>
    public static void RemoveSkinChangedHandler( EventHandler<EventArgs> value )
    {
        EventHandler<EventArgs> handler = skinChanged;
        EventHandler<EventArgs> expected;
        do
        {
            expected = handler;
            EventHandler<EventArgs> remaining = (EventHandler<EventArgs>) Delegate.Remove(expected, value);
            handler = System.Threading.Interlocked.CompareExchange(ref skinChanged, remaining, expected);
        }
        while (handler != expected);
    }

    /// <summary>
    /// Scope flag that is true only while LoadDockLayout runs; it is exposed as IsSessionLoading.
    /// </summary>
    private static Scope<bool> scopeIsSessionLoading = new Scope<bool>();

    /// <summary>
    /// Names of rows in the per-database settings store: the last filter, the recorded hardware ID
    /// for the trial binding, the legacy layout and the DevExpress layout blob.
    /// </summary>
    private static string lastFilterName = "__LASTFILTERNAME";
    private static string lastHWID = "__HWID";
    private static string persistLayoutKey = "__Layout";
    private static string persistLayoutKeyDX = "__LayoutDX";

    /// <summary>
    /// Help files resolved next to the executable. HelpPath picks the German one when the language
    /// setting's tag is de-DE.
    /// </summary>
    private static string helpPath = Path.Combine(Application.StartupPath, "MelbeLio.chm");
    private static string helpPathGerman = Path.Combine(Application.StartupPath, "MelbeLio_de.chm");

    private static CultureInfo formatCulture;
    /// <summary>
    /// Per-currency culture cache, filled by GetCachedCulture and emptied by ResetCulture.
    /// </summary>
    private static readonly Dictionary<string, CultureInfo> formatCultures = new Dictionary<string, CultureInfo>();
    /// <summary>
    /// Culture of the master account's base currency. BaseCulture computes it lazily, and it is
    /// cleared on each open and close so that another database recomputes it.
    /// </summary>
    private static CultureInfo baseCulture;
    /// <summary>
    /// Set while CloseDatabase shuts an open database, and cleared again when a database is opened
    /// or created; exposed as DBUnderClose.
    /// </summary>
    private static bool dbUnderClose;
    private static LookAndFeelSettings lookAndFeelSettings;
    private static DockManager dockManager;
    private static IDockPanelManager dockingService;
    private static ILayoutRepository layoutHandlingService;
    private static ISettingDatabaseService settingService;
    private static IAccountDatabaseService accountService;
    private static ITradeDatabaseService tradeDatabaseService;
    private static IDatabaseService sqlite;
    private static IDatabaseCalculationService databaseCalculationService;
    private static ISettingsService settingsService;
    private static ILicenseService licensingService;
    private static PriraTor.IUIFeedbackService feedbackService;
    private static IQuoteFeedService quoteFeedService;
    private static IImportService importService;
    /// <summary>
    /// Shared token source. CloseDatabase cancels and replaces it, and OpenDatabase replaces it
    /// again, so a token read earlier belongs to the previous session.
    /// </summary>
    private static CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

    #region *** Skin handling ***

    public enum SkinStyle
    {
        DevExpressStyle, DevExpressDarkStyle, Office2010Black, Office2010Blue, Office2010Silver, VisualStudio2013Dark, VisualStudio2013Light,
        VisualStudio2013Blue, McSkin, Office2013, MetropolisDark, Metropolis, Office2016Dark, Office2016Colorful, Office2016Black
    }

    public enum StartupStep
    {
        InvalidLicense, LicenseExpired, TrialExpired, SubscriptionExpired, FilterManager, AccessExportPrint, AddNewFilter, RegisterWithTrial
    }

    /// <summary>
    /// Display names for each SkinStyle value. GetSkinName throws KeyNotFoundException for any
    /// value missing here.
    /// </summary>
    private static Dictionary<Skins, string> skinNames = new Dictionary<Skins, string>
    {
        { Skins.DevExpressStyle, "DevExpress Style" },
        { Skins.DevExpressDarkStyle, "DevExpress Dark Style" },
        { Skins.Office2010Black, "Office 2010 Black" },
        { Skins.Office2010Blue, "Office 2010 Blue" },
        { Skins.Office2010Silver, "Office 2010 Silver" },
        { Skins.VisualStudio2013Dark, "Visual Studio 2013 Dark" },
        { Skins.VisualStudio2013Light, "Visual Studio 2013 Light" },
        { Skins.VisualStudio2013Blue, "Visual Studio 2013 Blue" },
        { Skins.McSkin, "McSkin" },
        { Skins.Office2013, "Office 2013" },
        { Skins.MetropolisDark, "Metropolis Dark" },
        { Skins.Metropolis, "Metropolis" },
        { Skins.Office2016Dark, "Office 2016 Dark" },
        { Skins.Office2016Colorful, "Office 2016 Colorful" },
        { Skins.Office2016Black, "Office 2016 Black" }
    };

    public static string GetSkinName( Skins skin )
    {
        return skinNames[skin];
    }

    public static Skins CurrentSkin { get; private set; }
    #endregion *** Skin handling ***
    /// <summary>
    /// Scope flag that is true while ShowSetupWizard shows its dialog; ShowAction reads it so the
    /// trial dialog is not stacked on the wizard.
    /// </summary>
    private static Scope<bool> scopeWizardRunning = new Scope<bool>();
    /// <summary>
    /// Cancels running work first. Only if a database is open does it disconnect the historical
    /// quote plugin, store the layout, reset panels, record the file in the recent list, optionally
    /// back it up, wait for calculations and close the file. The token source is replaced and
    /// DatabaseReloaded is raised even when nothing was open.
    /// </summary>
    public static void CloseDatabase()
    {
		// With throwOnFirstException true, the first exception from a registered callback
		// propagates out of CloseDatabase and skips both the remaining callbacks and the close.
		cancellationTokenSource.Cancel(throwOnFirstException: true);
        using( MethodDiag diag = new MethodDiag( log, "EnsureCloseDatabase" ) )
        {
            if(sqlite.IsDatabaseOpen)
            {
                dbUnderClose = true;
                // The quote plugin is torn down only when a master account exists; a database
                // without one goes straight to saving the layout.
                if( accountService.MasterAccount() != null )
                {
                    HistoricalDataPluginView plugin = quoteFeedService.GetHistoricalPlugin();
                    if( plugin != null )
                    {
                        plugin.Plugin.Disconnect();
                        quoteFeedService.Destruct();
                    }
                }
                // The layout is saved before ResetPanels, so the stored blob reflects the panels
                // the user had open rather than the emptied state.
                SaveLayout();
                DockingService.ResetPanels();
                // Closing counts as a use, so the closed file moves to the newest position in the
                // recent list.
                AddRecentList( sqlite.FileName );
                var backupSettings = (BackupSettings) settingsService.EnsureSettings( typeof(BackupSettings) );
                if( backupSettings.Backup )
                {
                    // A missing backup directory produces a message instead of being created. The
                    // backup keeps the database's own file name inside that directory.
                    if( Directory.Exists( backupSettings.Directory ) )
                    {
                        string filename = Path.GetFileName( sqlite.FileName );
                        try
                        {
                            sqlite.BackupTo( Path.Combine( backupSettings.Directory, filename ) );
                        }
                        catch( UnauthorizedAccessException )
                        {
                            // Access-denied gets its own message naming the target path; any other
                            // failure is reported below as a locked-file error. In both cases the
                            // close continues.
                            UiFeedbackHost.ShowMessage( string.Format( "{0} {1}", StringResources.GetGsAccessDenied(), Path.Combine( backupSettings.Directory, filename ) ), StringResources.GetGsBackupError() );
                        }
                        catch
                        {
                            UiFeedbackHost.ShowMessage( string.Format( StringResources.GetGsBackupErrorLocked(), Path.Combine( backupSettings.Directory, filename ) ), StringResources.GetGsBackupError() );
                        }
                    }
                    else
                    {
                        UiFeedbackHost.ShowMessage( StringResources.GetGsBackupDoesNotExist(), StringResources.GetGsBackupError() );
                    }
                }
                // Waits for background calculations, passing 500 as the limit, before the file is
                // closed beneath them.
                databaseCalculationService.WaitForCalculationsHaveFinished( 500 );
                sqlite.CloseDatabase();
                UpdateMainTitle();
                // Cleared so that the next BaseCulture read uses the next database's master
                // account currency.
                baseCulture = null;
            }
        }
        // A fresh source is created after cancelling, so later readers of CancellationToken get a
        // token that is not cancelled.
        cancellationTokenSource = new CancellationTokenSource();
        Resolve<PriraTor.Framework.ServiceModel.IMessagingService>().DatabaseReloaded();
    }
    /// <summary>
    /// Opens a database file. It rejects old-format files, closes the current database, loads the
    /// new one, checks the trial hardware binding, initializes settings, culture and layout, and
    /// records the file as the last and a recent database. It then starts equity generation for
    /// eligible accounts on a background task. Everything after the format check runs under a busy
    /// indicator on MainForm.
    /// </summary>
    public static void OpenDatabase( string filename )
    {
        cancellationTokenSource = new CancellationTokenSource();
        selectionServiceRX.Initialize();
        // Any name ending in tdb, with or without a dot, is rejected before the current database
        // is closed, so the open database stays open and the help index is shown instead.
        if( filename.EndsWith( "tdb" ) )
        {
            UiFeedbackHost.ShowMessageBox( StringResources.GetGsCannotLoad13(), StringResources.GetGsNonvalidDbFormat(), MessageBoxButtons.OK, MessageBoxIcon.Information );
            ShowHelpForForm( MainForm, "convert data from 1.3" );
            return;
        }
        using( MethodDiag diag = new MethodDiag( log, "OpenDatabase: " + filename ) )
        {
            using( BusyIndicator pi = new BusyIndicator( MainForm ) )
            {
                // CloseDatabase cancels and replaces the token source itself; the replacement
                // right after gives the new session one more fresh source.
                CloseDatabase();
                cancellationTokenSource = new CancellationTokenSource();
                dbUnderClose = false;
                baseCulture = null;
                formatCulture = null;
                // When loading fails only the title is refreshed. The previous database is already
                // closed, so the app is left with none open.
                if( !sqlite.LoadDatabase( filename ) )
                {
                    UpdateMainTitle();
                    return;
                }
                // A failed check closes the file again. The steps below still run, and those that
                // test IsDatabaseOpen, such as LoadDockLayout, then do nothing.
                if( !CheckLicenseForDatabase() )
                {
                    sqlite.CloseDatabase();
                }
                // Listeners are told the database changed before the settings and layout for it
                // are loaded.
                Resolve<PriraTor.Framework.ServiceModel.IMessagingService>().DatabaseReloaded();
                // The settings service is initialized for the new file before the four setting
                // types are ensured, so ResetCulture below finds LookAndFeelSettings present.
                settingsService.Initialize();
                settingsService.EnsureSettings( typeof( LookAndFeelSettings ) );
                settingsService.EnsureSettings( typeof( TaxSettings ) );
                settingsService.EnsureSettings( typeof( ChartCommonSettings ) );
                settingsService.EnsureSettings( typeof( BackupSettings ) );

                ResetCulture();
                LoadDockLayout();
                LayoutHandlingService.Initialize();
                UpdateMainTitle();
                try
                {
                    // LastDBLocation seeds the initial directory of later file dialogs such as the
                    // one in SaveDatabaseAs.
                    PriraTor.Properties.Settings.Default.LastDBLocation = Path.GetDirectoryName( sqlite.FileName );
                    PriraTor.Properties.Settings.Default.LastDB = sqlite.FileName;
                    AddRecentList( sqlite.FileName );
                    PriraTor.Properties.Settings.Default.Save();
                }
                catch( Exception ex )
                {
                    UiFeedbackHost.ShowExceptionReport( ex );
                }
                // Equity generation runs off the UI thread and is not awaited. Exceptions are
                // shown through ShowExceptionReport rather than left unobserved in the task.
                Task.Factory.StartNew(() => {
                    try
                    {
                        AccountExt[] accounts = accountService.GetAll();
                        for( int i = 0; i < accounts.Length; i++ )
                        {
                            AccountExt account = accounts[i];
                            // Accounts whose importer matches one of the excluded broker
                            // descriptions are skipped; see CanAutoGenerateEquity.
                            if( CanAutoGenerateEquity( account ) )
                            {
                                Resolve<ITotalEquityGenerator>().AutoGenerate( account );
                            }
                        }
                    }
                    catch( Exception ex )
                    {
                        UiFeedbackHost.ShowExceptionReport( ex );
                    }
                });
            }
        }
    }


    /// <summary>
    /// Writes the current DevExpress dock layout under the DX key, but only while a database is
    /// open and saving has not been suppressed by a failed restore in LoadDockLayout.
    /// </summary>
    private static void SaveLayout()
    {
        if( sqlite.IsDatabaseOpen && !DoNotSaveLayout )
        {
            SettingExt setting = settingService.Ensure( persistLayoutKeyDX );
            setting.Value = DockingService.SaveLayout();
            settingService.Update( setting );
            DoNotSaveLayout = false;
        }
    }

    /// <summary>
    /// Writes the raw bytes of the legacy layout setting to a file. When that setting is absent,
    /// nothing is written and no file is created.
    /// </summary>
    public static void ExportLayoutFile( string filename )
    {
        SettingExt setting = settingService.GetByName( persistLayoutKey );
        if( setting != null )
        {
            using( FileStream s = File.Create( filename ) )
            {
            // Count() is LINQ over the byte array and equals its Length.
            s.Write(
    setting.Value,
    0,
    setting.Value.Count());
        }
        }
    }

    /// <summary>
    /// Deserializes the stored DX layout blob into a SavedState and writes its two byte arrays to
    /// separate files. LayoutData goes to the given name, and PanelData to the same name with
    /// _tabbed inserted, so layout.xml gives layout_tabbed.xml.
    /// </summary>
    public static void ExportSavedLayout( string filename )
    {
        SettingExt setting = settingService.GetByName( persistLayoutKeyDX );
        if( setting != null )
        {
            var formatter = new BinaryFormatter();
            SavedState state;
            // The binder is attached before Deserialize, so type names in the stored blob are
            // resolved through DBSerializationBinder; it is disposed once both files are written.
            using( var binder = new DBSerializationBinder() )
            {
                using (var m = new MemoryStream(setting.Value))
                {
                    formatter.Binder = binder;
                    state = (SavedState)formatter.Deserialize(m);
                }
                using( FileStream s = File.Create( filename ) )
                {
                    s.Write( state.LayoutData, 0, state.LayoutData.Count() );
                }
                using( FileStream s = File.Create( AppendPostfix( filename, "tabbed" ) ) )
                {
                    s.Write( state.PanelData, 0, state.PanelData.Count() );
                }
            }
        }
    }

    /// <summary>
    /// Splits the file name at the first dot only, so a.b.c with postfix x becomes a_x.b.c, and a
    /// name with no dot, such as name, becomes name_x. The directory part is kept, or is empty for
    /// a bare name.
    /// </summary>
    private static string AppendPostfix( string filename, string postfix )
    {
        string directory = Path.GetDirectoryName( filename ) ?? string.Empty;
        string[] parts = Path.GetFileName( filename ).Split( new char[] { '.' }, 2 );
        if( parts.Count() == 1 )
        {
            return Path.Combine( directory, string.Format( "{0}_{1}", parts[0], postfix ) );
        }
        return Path.Combine( directory, string.Format( "{0}_{1}.{2}", parts[0], postfix, parts[1] ) );
    }


    /// <summary>
    /// Restores panels from the DX layout setting and falls back to the legacy XML layout when none
    /// is stored. It runs under the session-loading scope, so IsSessionLoading reads true
    /// meanwhile. A layout that fails to restore is deleted and further saves are suppressed. Any
    /// exception ends the load silently.
    /// </summary>
    public static void LoadDockLayout()
    {
        // A guard resolved from the container can skip restoring entirely, leaving DoNotSaveLayout
        // as it was.
        if( Resolve<ILayoutLoadGuard>().IgnoreLayoutLoad )
            return;

        try
        {
            using( scopeIsSessionLoading.CreateNewScope( true ) )
            {
                if( sqlite.IsDatabaseOpen )
                {
                    SettingExt state = null;
                    state = settingService.GetByName( persistLayoutKeyDX );
                    if( state != null && state.Value != null && state.Value.Count() > 0 )
                    {
                        // A rejected blob is deleted, and DoNotSaveLayout is set so that
                        // SaveLayout does not store the current panels at the next close.
                        if( !DockingService.RestoreLayout( state.Value ) )
                        {
                            settingService.Delete( state );
                            DoNotSaveLayout = true;
                        }
                        else
                            DoNotSaveLayout = false;
                    }
                    else
                    {
                        // no DX layout found -> try the old layout
                        SettingExt oldLayout = settingService.GetByName( persistLayoutKey );
                        // The legacy XML is only loaded, not converted here; the next SaveLayout
                        // stores the resulting panels under the DX key.
                        if( oldLayout != null )
                        {
                            DockingService.LoadPanelsFromXml( oldLayout.Value );
                        }
                    }
                }
            }
        }
        catch( Exception )
        {
        }
    }


    /// <summary>
    /// Stores the last used filter name unless the main form was started in auto-start mode. Ensure
    /// creates the setting row if it is missing.
    /// </summary>
    public static void SaveLastFilterName( string filterName )
    {
        if( !MainForm.isAutoStart )
        {
            SettingExt setting = settingService.Ensure( lastFilterName );
            setting.ValueAsAsciiString = filterName;
            settingService.Update( setting );
        }
    }

    /// <summary>
    /// Returns null when no filter name was ever saved in this database.
    /// </summary>
    public static string LoadLastFilterName()
    {
        var setting = settingService.GetByName( lastFilterName );
        if( setting != null )
        {
            return setting.ValueAsAsciiString;
        }
        return null;
    }

    /// <summary>
    /// Closes the current database and asks before overwriting an existing file. It then creates
    /// and opens the new file with a master account that carries the given name, restores any
    /// layout, and records the file as the last and a recent database. If the user declines or
    /// creation fails, no database is left open.
    /// </summary>
    public static void CreateNewDatabase( string filename, string name )
    {
        CloseDatabase();
        // User settings are saved right after closing, so the recent-list entry that CloseDatabase
        // just added persists even if creation is declined.
        PriraTor.Properties.Settings.Default.Save();

        bool doCreateDatabase = true;
        DialogResult result = DialogResult.Yes;
        dbUnderClose = false;
        if( File.Exists( filename ) )
        {
            doCreateDatabase = false;
            var info = new FileInfo( filename );
            result = UiFeedbackHost.ShowMessageBox( StringResources.GetGsDoYouWantToOverwrite() + " " + info.Name + "?", StringResources.GetGsFileExists(), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation );
            if( result == DialogResult.Yes )
            {
                doCreateDatabase = true;
            }
        }
        if( doCreateDatabase )
        {
            var accounts = Resolve<IAccountDatabaseService>();
            // A failed create returns before any account is made; the earlier close still stands.
            if(!sqlite.CreateNewAndOpenDatabase( filename ) )
            {
                return;
            }

            // The new account is flagged Master and saved; MasterAccount() and BaseCulture later
            // rely on this account.
            var masterAccount = accounts.Create("Primary account", "", "id", "", "", null, null, name, ForexPositionSortingMethod.FirstInFirstOut, "");
            masterAccount.Master = true;
            accounts.Update(masterAccount);

            LoadDockLayout();
            UpdateMainTitle();
            PriraTor.Properties.Settings.Default.LastDBLocation = Path.GetDirectoryName( filename );
            PriraTor.Properties.Settings.Default.LastDB = filename;
            AddRecentList( filename );
            PriraTor.Properties.Settings.Default.Save();
        }
    }

    /// <summary>
    /// Moves the file to the end of the recent list after removing every earlier copy, then trims
    /// from the front so that at most 10 remain, with the newest last. For example, 10 entries plus
    /// a new file make 11, and the oldest at index 0 is dropped.
    /// </summary>
    private static void AddRecentList( string filename )
    {
        if( PriraTor.Properties.Settings.Default.RecentList == null )
        {
            PriraTor.Properties.Settings.Default.RecentList = new StringCollection();
        }
        while( PriraTor.Properties.Settings.Default.RecentList.Contains( filename ) )
        {
            PriraTor.Properties.Settings.Default.RecentList.Remove( filename );
        }
        PriraTor.Properties.Settings.Default.RecentList.Add( filename);
        while( PriraTor.Properties.Settings.Default.RecentList.Count > 10)
        {
            PriraTor.Properties.Settings.Default.RecentList.RemoveAt( 0 );
        }
        // Assigned back so the changed list is marked for saving (an in-place change is not saved under mono).
        PriraTor.Properties.Settings.Default.RecentList = PriraTor.Properties.Settings.Default.RecentList;
    }

    #region *** Backup ***
    /// <summary>
    /// Copies the open database to a path the user chooses and switches to the copy. The source is
    /// closed first so the file is not in use; it is then copied and the copy is opened. Nothing
    /// happens if no database is open or the dialog is cancelled.
    /// </summary>
    public static void SaveDatabaseAs()
    {
        using( SaveFileDialog fileDialog = new SaveFileDialog() )
        {
            if( !string.IsNullOrEmpty( PriraTor.Properties.Settings.Default.LastDBLocation ) )
            {
                fileDialog.InitialDirectory = PriraTor.Properties.Settings.Default.LastDBLocation;
            }
            fileDialog.Filter = Constants.DatabaseFileDialogFilter;
            if( fileDialog.ShowDialog( MainForm ) == DialogResult.OK )
            {
                if( sqlite.IsDatabaseOpen )
                {
                    string sourceFile = sqlite.FileName;
                    CloseDatabase();
                    // CopyTo runs on the closed source file; OpenDatabase then makes the copy the
                    // LastDB and adds it to the recent list.
                    sqlite.CopyTo( sourceFile, fileDialog.FileName );
                    OpenDatabase( fileDialog.FileName );
                    PriraTor.Properties.Settings.Default.LastDBLocation = Path.GetDirectoryName( fileDialog.FileName );
                    PriraTor.Properties.Settings.Default.Save();
                }
            }
        }
    }
    #endregion *** Backup ***


    /// <summary>
    /// Binds a database to the machine while unlicensed. In the Trial, TrialExpired or
    /// NotRegistered states, the first open records the hardware ID, and a later open on a machine
    /// with a different ID is refused. Validating and Licensed pass, and all other states clear the
    /// stored ID. Returns true when nothing is open.
    /// </summary>
    public static bool CheckLicenseForDatabase()
    {
        if( !sqlite.IsDatabaseOpen )
        {
            return true;
        }
        if( licensingService.CurrentLicensingState == LicensingState.Validating ||
            licensingService.CurrentLicensingState == LicensingState.Licensed )
        {
            return true;
        }
        if( licensingService.CurrentLicensingState == LicensingState.Trial ||
            licensingService.CurrentLicensingState == LicensingState.TrialExpired ||
            licensingService.CurrentLicensingState == LicensingState.NotRegistered )
        {
            SettingExt setting = settingService.GetByName( lastHWID );
            if( setting == null )
            {
                setting = settingService.Create( lastHWID, licensingService.HardwareID );
                settingService.Update( setting );
            }
            else if( setting.ValueAsAsciiString == string.Empty )
            {
                // An empty stored value, as written by the else branch below, is rebound to this
                // machine on the next unlicensed open.
                setting.ValueAsAsciiString = licensingService.HardwareID;
                settingService.Update( setting );
            }
            else if( setting.ValueAsAsciiString != licensingService.HardwareID )
            {
                // Refuses with a message; OpenDatabase closes the file when this returns false.
                feedbackService.ShowMessage( "In trial mode you cannot open a database which was created by another copy of TradingDiary Pro!" );
                return false;
            }
        }
        else
        {
            // States such as Subscription, LicenseExpired or NotConnected reset the binding to an
            // empty string, so any machine may bind the file next.
            SettingExt setting = settingService.Ensure( lastHWID );
            setting.ValueAsAsciiString = "";
            settingService.Update( setting );
        }
        return true;
    }

    /// <summary>
    /// Shows a modal form owned by MainForm on the UI thread. Returns default(DialogResult), which
    /// is None, when MainForm is missing or disposed.
    /// </summary>
    public static DialogResult ShowFormDialog( Form form )
    {
        return InvokeOnUi( () => form.ShowDialog( MainForm ) );
    }

    /// <summary>
    /// Opens or adds the instrument list document panel, and scrolls to the instrument only when
    /// the panel actually hosts that control.
    /// </summary>
    public static void ShowInstrumentList( InstrumentExt instrument )
    {
        PriraTorBaseDockPanel panel = DockingService.AddDocumentPanel<InstrumentListDockContent>( null );
        if( panel != null && panel.Control is InstrumentListDockContent )
        {
            ( (InstrumentListDockContent) panel.Control ).EnsureVisible( instrument );
        }
    }

    /// <summary>
    /// Same pattern as ShowFormDialog, applied to common dialogs such as file pickers.
    /// </summary>
    public static DialogResult ShowCommonDialog( CommonDialog dialog )
    {
        return InvokeOnUi( () => {
            return dialog.ShowDialog( MainForm );
        } );
    }


    /// <summary>
    /// Hands the properties panel the same selection publisher that InitializeDocking passed to the
    /// dock panel manager.
    /// </summary>
    public static void InitializePropertiesDock( PropertiesDockContent properties )
    {
        properties.Initialize( selectionServiceRX );
    }


    public static void NoOp()
    {
    }

    /// <summary>
    /// Opens the pricing page through the shell. The German site is chosen only when the UI
    /// language tag is exactly de-DE, so other German variants such as de-AT get the default page.
    /// </summary>
    public static void OpenPricesPage()
    {
		// German UI language goes to the German pricing page
		if (PriraTor.Properties.Settings.Default.Language.IetfLanguageTag=="de-DE")
			Process.Start( "https://de.journal.example/prices/" );
		else
			Process.Start( "https://www.journal.example/prices/" );
	}

    public static void OpenWebsite()
    {
        Process.Start( "https://www.journal.example" );
    }

    /// <summary>
    /// Opens a broker registration page through the shell: true selects the live-account signup and
    /// false the demo signup.
    /// </summary>
    public static void OpenBrokerRegistration(bool live)
    {
        if( live )
		{
			Process.Start( "https://fxtrade.oanda.com/your_account/fxtrade/register/gate?utm_source=journal.example&utm_medium=CTA&utm_campaign=TDP" );
		}
        else
        {
			Process.Start( "https://fxtrade.oanda.com/your_account/fxtrade/register/game/signup?utm_source=journal.example&utm_medium=CTA&utm_campaign=TDPDemo" );
		}
	}

    /// <summary>
    /// Starts the default mail handler with the support address through the shell.
    /// </summary>
    public static void SendSupportMail()
    {
        Process.Start( "mailto:support@journal.example" );
	}

	/// <summary>
	/// Shows the licensing dialog for the given step on the UI thread unless the setup wizard is
	/// running. Afterwards it may open the pricing page, register a trial, or both, depending on
	/// what the dialog reports was clicked. Nothing happens in auto-start mode, because InvokeOnUi
	/// skips actions there.
	/// </summary>
	public static void ShowAction( StartupStep step )
	{
		InvokeOnUi( () => {
			if( !WizardIsRunning )
			{
				using( var dialog = new TrialDialog( step ) )
				{
					dialog.ShowDialog(MainForm);
					if( dialog.IsPurchaseClicked() )
					{
						OpenPricesPage();
					}
					if( dialog.IsStartTrialClicked() )
					{
						licensingService.RegisterTrial();
					}
				}
			}
		} );
	}

    /// <summary>
    /// Runs the setup wizard modally. WizardIsRunning is true while it is shown, and disposing the
    /// scope resets it when the dialog closes or throws.
    /// </summary>
    public static void ShowSetupWizard()
    {
        using( scopeWizardRunning.CreateNewScope( true ) )
        {
            using( var wizard = new SetupWizard( accountService, licensingService, quoteFeedService, settingsService, importService ) )
            {
                wizard.ShowDialog( MainForm );
            }
        }
    }

    public static bool WizardIsRunning
    {
        get
        {
            return scopeWizardRunning.Current;
        }
    }
    public static bool IsSessionLoading
    {
        get
        {
            return scopeIsSessionLoading.Current;
        }
    }

    /// <summary>
    /// Opens the help file at a keyword index entry for the given form, marshalled to the UI
    /// thread; OpenDatabase uses it for old-format files.
    /// </summary>
    public static void ShowHelpForForm( Form parent, string keyword )
    {
        InvokeOnUi( () => {
            System.Windows.Forms.Help.ShowHelp( parent, HelpPath, HelpNavigator.KeywordIndex, keyword );
        } );
    }
    public static void ShowHelpForControl( UserControl parent, string keyword )
    {
        InvokeOnUi( () => {
            System.Windows.Forms.Help.ShowHelp( parent, HelpPath, HelpNavigator.KeywordIndex, keyword );
        } );
    }

    #region *** UI thread ***

    /// <summary>
    /// Runs func on the UI thread and returns its result. From a worker thread it re-enters itself
    /// through Control.Invoke, which blocks until the UI thread has run it. Returns
    /// default(TResult) when MainForm is null or disposed. Unlike the Action overload, it still
    /// runs in auto-start mode.
    /// </summary>
    public static TResult InvokeOnUi<TResult>( Func<TResult> func )
    {
        if( MainForm != null && !MainForm.IsDisposed )
        {
            if( MainForm.InvokeRequired )
            {
                return InvokeFunc( MainForm, () => InvokeOnUi( func ) );
            }
            return func();
        }
        return default( TResult );
    }

    /// <summary>
    /// Action version that marshals synchronously through Invoke. It is skipped entirely when
    /// MainForm is missing or disposed, or in auto-start mode, so callers cannot rely on the action
    /// having run.
    /// </summary>
    public static void InvokeOnUi( Action action )
    {
        if( MainForm != null && !MainForm.IsDisposed && !MainForm.isAutoStart )
        {
            if( MainForm.InvokeRequired )
            {
                InvokeAction( MainForm, () => InvokeOnUi( action ) );
                return;
            }
            action();
        }
    }

    /// <summary>
    /// Like InvokeOnUi, but queues with BeginInvoke and returns at once from worker threads; on the
    /// UI thread the action runs inline immediately.
    /// </summary>
    public static void PostToUi( Action action )
    {
        if( MainForm != null && !MainForm.IsDisposed && !MainForm.isAutoStart )
        {
            if( MainForm.InvokeRequired )
            {
                BeginInvokeAction( MainForm, () => PostToUi( action ) );
                return;
            }
            action();
        }
    }

    private static void BeginInvokeAction( this Control control, Action action )
    {
        control.BeginInvoke( action );
    }

    private static void InvokeAction( this Control control, Action action )
    {
        control.Invoke( action );
    }

    /// <summary>
    /// Control.Invoke returns object, so the result is cast back to T; a value type comes back
    /// boxed and is unboxed here.
    /// </summary>
    private static T InvokeFunc<T>( this Control control, Func<T> func )
    {
        return (T) control.Invoke( func );
    }

    #endregion *** UI thread ***

    #region *** Price formatting ***

    public static string FormatPrice( decimal? value )
    {
        return FormatPrice( value, "" );
    }

    public static string FormatPrice( decimal? value, string format )
    {
        return FormatPrice( value, format, BaseFormatCulture );
    }

    /// <summary>
    /// Rounds and then formats a nullable price, with null giving an empty string. With
    /// FixedFraction the value is rounded to FractionDigits decimals. Otherwise it is rounded to
    /// Precision significant digits by subtracting the decimal magnitude. For example, with
    /// Precision 5, 1234.5678 has magnitude ceil(3.09)=4 and keeps 1 decimal, giving 1234.6, while
    /// 0.012345 has magnitude ceil(-1.91)=-1 and keeps 6 decimals.
    /// </summary>
    public static string FormatPrice( decimal? value, string format, CultureInfo culture )
    {
        if( !value.HasValue )
        {
            return "";
        }
        decimal rounded;
        IPriceFormatSettings settings = (LookAndFeelSettings) settingsService.EnsureSettings( typeof( LookAndFeelSettings ) );
        if( settings.FixedFraction )
        {
            rounded = Math.Round( value.Value, settings.FractionDigits );
        }
        else
        {
            int magnitude = (int) Math.Ceiling( Math.Log10( (double) Math.Abs( value.Value ) ) );
            int digits = settings.Precision - magnitude;
            // Large values would ask for a negative number of decimals, which Math.Round rejects,
            // so digits is clamped to 0. With Precision 5, 1234567 keeps all its integer digits.
            if( digits < 0 )
            {
                digits = 0;
            }
            rounded = Math.Round( value.Value, digits );
        }
        return rounded.ToString( format, culture );
    }

    /// <summary>
    /// Returns the cached or derived culture for a currency code, and Application.CurrentCulture
    /// when the lookup yields null.
    /// </summary>
    public static CultureInfo GetCulture( string currency )
    {
        CultureInfo culture = GetCachedCulture( currency );
        if( culture != null )
        {
            return culture;
        }
        return Application.CurrentCulture;
    }

    /// <summary>
    /// Fills the cache on the first request. One branch clones BaseFormatCulture and replaces only
    /// its currency symbol, so all currencies share one number layout; the other takes the
    /// currency's own culture. A null lookup is cached as null in the second branch, whereas in the
    /// first it throws on NumberFormat. Any exception yields en-US plus a status warning, and
    /// nothing is cached.
    /// </summary>
    private static CultureInfo GetCachedCulture( string currency )
    {
        try
        {
            CultureInfo culture;
            if( !formatCultures.TryGetValue( currency, out culture ) )
            {
                if( LookAndFeelSettings.FormatCurrenciesWithTheSameCulture )
                {
                    culture = (CultureInfo) BaseFormatCulture.Clone();
                    culture.NumberFormat.CurrencySymbol = GetCultureForCurrency( currency ).NumberFormat.CurrencySymbol;
                }
                else
                {
                    culture = GetCultureForCurrency( currency );
                }
                formatCultures[currency] = culture;
            }
            return culture;
        }
        catch
        {
            feedbackService.AddStatusText( string.Format( "Unknown currency {0}", currency ), MessageType.Warning );
            return new CultureInfo( "en-US" );
        }
    }

    /// <summary>
    /// Maps an ISO currency code to a culture. USD and EUR are fixed to en-US and de-DE. Any other
    /// code takes the first specific culture whose region uses that currency, with CNH matched to
    /// CNY regions. Enumeration order decides between regions that share a currency, and null is
    /// returned when none matches.
    /// </summary>
    private static CultureInfo GetCultureForCurrency( string currency )
    {
        if( currency == "USD" )
        {
            return new CultureInfo( "en-US" );
        }
        if( currency == "EUR" )
        {
            return new CultureInfo( "de-DE" );
        }
        foreach( CultureInfo culture in CultureInfo.GetCultures( CultureTypes.SpecificCultures ) )
        {
            try
            {
                // RegionInfo can throw for some cultures; those are reported to the status bar and
                // skipped.
                RegionInfo region = new RegionInfo( culture.LCID );
                if( region.ISOCurrencySymbol == currency || region.ISOCurrencySymbol == "CNY" && currency == "CNH" )
                {
                    return culture;
                }
            }
            catch
            {
                UiFeedbackHost.GetUiFeedbackService().AddStatusText( "Culture not found: " + culture.EnglishName, MessageType.Error );
                continue;
            }
        }
        return null;
    }

    #endregion *** Price formatting ***

    /// <summary>
    /// Global filters are not edited and return OK without a dialog. Otherwise OK saves the
    /// settings and raises the filter-changed notification, while any other result reloads them to
    /// discard edits made in the form.
    /// </summary>
    public static DialogResult EditFilterSettings( FilterSettings settings, Control owner )
    {
        if( settings.IsGlobal )
        {
            return DialogResult.OK;
        }
        using( var form = new FilterSettingsForm( settings ) )
        {
            DialogResult result = form.ShowDialog( owner );
            if( result == DialogResult.OK )
            {
                settings.Save( Resolve<IFilterDatabaseService>() );
                UpdateService.RaiseFilterChanged();
            }
            else
            {
                settings.Reload( Resolve<IFilterDatabaseService>() );
            }
            return result;
        }
    }

    /// <summary>
    /// Maps the license state to a status line, which is empty when licensed. Trial shows whole
    /// days, then the hours component once under a day, then the minutes component once under an
    /// hour. For example, 1 day 5 hours shows 1, and 0 days 3 hours shows 3.
    /// </summary>
    public static string GetLicenseStatusText()
    {
        switch( licensingService.CurrentLicensingState )
        {
            case LicensingState.NotConnected:
                return StringResources.GetUsNotConnected();
            case LicensingState.Licensed:
                return "";
            case LicensingState.NotRegistered:
                return StringResources.GetReYouAreNotRegistered();
            case LicensingState.Trial:
                if( licensingService.RemainingTime.Days >= 1 )
                {
                    return string.Format( StringResources.GetReYouHaveXDaysRemaining(), licensingService.RemainingTime.Days );
                }
                if( licensingService.RemainingTime.Hours >= 1 )
                {
                    return string.Format( StringResources.GetReYouHaveXHoursRemaining(), licensingService.RemainingTime.Hours );
                }
                return string.Format( StringResources.GetReYouHaveXHoursRemaining(), licensingService.RemainingTime.Minutes );
            case LicensingState.TrialExpired:
                return StringResources.GetReTrialExpired();
            case LicensingState.Subscription:
                return string.Format( StringResources.GetStYouHaveXDaysSubscription(), licensingService.RemainingTime.Days );
            case LicensingState.LicenseExpired:
                return StringResources.GetReYourLicesenceExpired();
            case LicensingState.MustDowngrade:
                return StringResources.GetReYouMustDowngrade();
            case LicensingState.Validating:
                return StringResources.GetReValidatingLicense();
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Stores the UI language, switches the current thread's UI culture, and then offers a restart.
    /// </summary>
    internal static void ChangeLanguage( CultureInfo culture )
    {
        PriraTor.Properties.Settings.Default.Language = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        AskRestart();
    }

    /// <summary>
    /// On Yes the database is closed first, so the layout, recent list and backup are written
    /// before Application.Restart.
    /// </summary>
    internal static void AskRestart()
    {
        if( UiFeedbackHost.ShowMessageBox( StringResources.GetGsRestartApplication(), StringResources.GetGsRestart(), MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
        {
            CloseDatabase();
            Application.Restart();
        }
    }

    public static string HelpPath { get { if (PriraTor.Properties.Settings.Default.Language.IetfLanguageTag == "de-DE") return helpPathGerman; else return helpPath; } }


    public static bool DBUnderClose
    {
        get
        {
            return dbUnderClose;
        }
    }
    /// <summary>
    /// DPI scale factor used by the Scale helpers; 1.0 means no scaling.
    /// </summary>
    public static float ScaleFactor { get; set; } = 1.0f;


    /// <summary>
    /// Math.Round here rounds halves to even, so 10 at factor 1.25 gives 12.5 and then 12, while 7
    /// at 1.5 gives 10.5 and then 10.
    /// </summary>
    public static int ScaleInt( int value )
    {
        return Convert.ToInt32( Math.Round( value * ScaleFactor, 0 ) );
    }
    public static float ScaleFloat( float value )
    {
        return value * ScaleFactor;
    }
    /// <summary>
    /// Shifts an offset by whole column widths according to the DPI band: no shift below 1.5, one
    /// width below 2, two widths otherwise. With totalWidth 600 and 3 controls per line the width
    /// is 200, so at factor 1.75 a value of 50 becomes 250. A controlPerLine of 0 throws
    /// DivideByZeroException.
    /// </summary>
    public static int ScaleOffset( int value, int totalWidth, int controlPerLine )
    {
        var deltaWidth = totalWidth / controlPerLine;
        int scale = 0;
        if( ScaleFactor < 1.5 )
            scale = 0;
        else if( ScaleFactor < 2 )
            scale = 1;
        else
            scale = 2;
        return value + scale * deltaWidth;
    }
    /// <summary>
    /// Uses the same bands as ScaleOffset, so at exactly 1.5 the name icon becomes icon_144DPI, and
    /// at 2.0 it becomes icon_192DPI.
    /// </summary>
    public static string ScaleImageName( string filename )
    {
        // file name _144DPI and _192DPI
        if( ScaleFactor < 1.5 )
            return filename;
        if( ScaleFactor < 2 )
            return filename + "_144DPI";
        return filename + "_192DPI";
    }

    /// <summary>
    /// Needs InitializeDocking, which stores the DefaultLookAndFeel read here.
    /// </summary>
    public static UserLookAndFeel LookAndFeel
    {
        get
        {
            return defaultLookAndFeel.LookAndFeel;
        }
    }
    /// <summary>
    /// Set by LoadDockLayout after a failed restore to keep SaveLayout from writing, and cleared
    /// after a successful restore.
    /// </summary>
    public static bool DoNotSaveLayout { get; set;  } = false;

    #region *** Cancellation ***

    /// <summary>
    /// Creates a source lazily if the field is null. Read it through this property each time, since
    /// CloseDatabase and OpenDatabase replace the instance.
    /// </summary>
    public static CancellationTokenSource CancellationTokenSource
    {
        get
        {
            if( cancellationTokenSource == null )
            {
                EnsureNewCancellationTokenSource();
            }
            return cancellationTokenSource;
        }
    }

    public static void EnsureNewCancellationTokenSource()
    {
        cancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Cancels the current source with throwOnFirstException true. Unlike CloseDatabase it does not
    /// replace the source, so the token stays cancelled until EnsureNewCancellationTokenSource or
    /// the next open or close.
    /// </summary>
    public static void CallCancellationTokenSource()
    {
        cancellationTokenSource.Cancel( true );
    }

    #endregion *** Cancellation ***

    #region *** Title ***

    /// <summary>
    /// Builds the window title from the resource format. Argument 0 is the file name, argument 1 is
    /// an empty version, and argument 2 is a " - " separator that is used only when a file name
    /// exists. Does nothing before MainForm is set.
    /// </summary>
    public static void UpdateMainTitle()
    {
        string filename = string.Empty;
        string dbVersion = string.Empty;
        string separator = string.Empty;
        if( MainForm != null )
        {
            string title = AppResources.PriraTorMainTitleText();
            if( sqlite.IsDatabaseOpen )
            {
                FileInfo info = new FileInfo( sqlite.FileName );
                filename = info.Name;
                separator = string.IsNullOrEmpty( filename ) ? "" : " - ";
            }
            MainTitle = string.Format( title, filename, dbVersion, separator );
        }
    }
    #endregion *** Title ***


    #region *** DI ***

    /// <summary>
    /// Resolve, requestService, GetService and CreateForm all resolve from the same Autofac
    /// container, and all throw if Initialize has not run or the type is not registered.
    /// </summary>
    public static T Resolve<T>()
    {
        return container.Resolve<T>();
    }

    public static T requestService<T>()
    {
        return container.Resolve<T>();
    }

    public static T GetService<T>()
    {
        return container.Resolve<T>();
    }

    public static T CreateForm<T>() where T : Form
    {
        return container.Resolve<T>();
    }

    /// <summary>
    /// Resolves a component registered under the given name and returns it as object.
    /// </summary>
    public static object ResolveNamed( string typeName )
    {
        return container.ResolveNamed<object>( typeName );
    }
    #endregion *** DI ***

    #region *** Initialization ***

    /// <summary>
    /// Stores the container, caches the core services in fields, and publishes a framework wrapper
    /// through ServiceContext. It must run before InitializeDocking, which builds the selection
    /// publisher from these cached services.
    /// </summary>
    public static void Initialize( Autofac.IContainer c )
    {
        container = c;

        settingService = Resolve<ISettingDatabaseService>();
        accountService = Resolve<IAccountDatabaseService>();
        tradeDatabaseService = Resolve<ITradeDatabaseService>();
        sqlite = Resolve<IDatabaseService>();
        databaseCalculationService = Resolve<IDatabaseCalculationService>();
        settingsService = Resolve<ISettingsService>();
        licensingService = Resolve<ILicenseService>();
        feedbackService = Resolve<PriraTor.IUIFeedbackService>();
        quoteFeedService = Resolve<IQuoteFeedService>();
        importService = Resolve<IImportService>();
        UpdateService = Resolve<IUpdateService>();

        var framework = new PriraTorFramework( c );
        framework.InitializeUIBinding( feedbackService );
        PriraTor.ServiceContext.SetCurrentFrameworkProvider( new FrameworkContext { Framework = framework } );
    }

    /// <summary>
    /// Context provider that returns the framework instance created in Initialize.
    /// </summary>
    private sealed class FrameworkContext : ICurrentFrameworkContextProvider
    {
        public PriraTorFramework Framework;

        public PriraTorFramework GetCurrentFramework()
        {
            return Framework;
        }
    }
    /// <summary>
    /// Wires the docking layer after Initialize. It stores MainForm and builds the trade selection
    /// publisher from the cached services. It then passes the publisher, the container and the
    /// DevExpress managers to the dock panel manager. Only after that does it resolve the layout
    /// repository and initialize the properties panel.
    /// </summary>
    public static void InitializeDocking( DockManager manager, DevExpress.XtraBars.Docking2010.DocumentManager tabbedDockingManager, TabbedView tabbedView, DefaultLookAndFeel defaultLookAndFeel, MainForm mainForm, PropertiesDockContent properties )
    {
        dockingService = Resolve<IDockPanelManager>();
        MainForm = mainForm;
        selectionServiceRX = new TradeSnapshotPublisher(accountService, tradeDatabaseService, databaseCalculationService );

        dockManager = manager;
        AppState.defaultLookAndFeel = defaultLookAndFeel;
        dockingService.Initialize( manager, tabbedDockingManager, tabbedView, null, selectionServiceRX, container );

        layoutHandlingService = Resolve<ILayoutRepository>();

        InitializePropertiesDock( properties );
    }

    #endregion *** Initialization ***


    public static IDockPanelManager DockingService { get { return dockingService; } }

    public static ILayoutRepository LayoutHandlingService { get { return layoutHandlingService; } }

    public static IUpdateService UpdateService { get; private set; }

    /// <summary>
    /// Offset of the configured font size from a fixed base of 7.875 points. FontSize 9 gives
    /// 1.125, so an 8.25 pt font becomes 9.375 pt.
    /// </summary>
    public static float FontDelta { get { return LookAndFeelSettings.FontSize - 7.875f; } }

    /// <summary>
    /// Returns null rather than the original when the delta is zero, and callers then keep their
    /// existing font, as ScaleControlFont does.
    /// </summary>
    public static Font ScaleFont( Font original )
    {
		var delta = FontDelta;
		if( delta == 0 ) return null;
		return new Font(original.FontFamily, original.SizeInPoints + delta, original.Style);
	}

    public static void ScaleControlFont( Control control )
    {
		if( control.Font != null)
		{
			var font = ScaleFont( control.Font );
			if( font != null )
				control.Font = font;
		}
    }

    /// <summary>
    /// Resolved on first use and kept in the lookAndFeelSettings field from then on.
    /// </summary>
    public static LookAndFeelSettings LookAndFeelSettings
    {
        get
        {
            if( lookAndFeelSettings == null )
            {
                lookAndFeelSettings = (LookAndFeelSettings)settingsService.EnsureSettings( typeof( LookAndFeelSettings ) );
            }
            return lookAndFeelSettings;
        }
    }


    public static CancellationToken CancellationToken { get { return CancellationTokenSource.Token; } }

    public static IAccountDataSource SelectionServiceRX { get { return selectionServiceRX; } }

    #region *** MainTitle ***

    /// <summary>
    /// Reads and writes MainForm.Text directly, so MainForm must be set and, as with any control
    /// property, access belongs on the UI thread.
    /// </summary>
    public static string MainTitle
    {
        get
        {
            return MainForm.Text;
        }
        set
        {
            MainForm.Text = value;
        }
    }
    #endregion *** MainTitle ***

    #region *** Culture ***

    /// <summary>
    /// Culture of the master account's base currency, falling back to Application.CurrentCulture
    /// when no culture matches. It needs an open database with a master account.
    /// </summary>
    private static CultureInfo BaseCulture
    {
        get
        {
            if( baseCulture == null )
            {
                var currency = accountService.MasterAccount().BaseCurrency;
                CultureInfo culture = GetCultureForCurrency( currency );
                if( culture == null )
                {
                    culture = Application.CurrentCulture;
                }
                baseCulture = culture;
            }
            return baseCulture;
        }
    }

    /// <summary>
    /// Chooses the number-format culture once per reset. With no selected culture it uses a new
    /// instance built from BaseCulture's LCID. An LCID of 4096 uses Application.CurrentCulture
    /// itself. Any other selection uses a new instance of that culture carrying the base currency's
    /// symbol, so a de-DE format with a USD base shows comma decimals and the dollar sign.
    /// </summary>
    public static CultureInfo BaseFormatCulture
    {
        get
        {
            if( formatCulture == null )
            {
                var selectedCulture = LookAndFeelSettings.FormatCulture;
                if( selectedCulture == null )
                {
                    // fix base culture
                    formatCulture = new CultureInfo( BaseCulture.LCID );
                }
                else if(selectedCulture.LCID== 4096)
                    formatCulture = Application.CurrentCulture;
                else
                {
                    formatCulture = new CultureInfo( LookAndFeelSettings.FormatCulture.LCID );
                    formatCulture.NumberFormat.CurrencySymbol = new CultureInfo( BaseCulture.LCID ).NumberFormat.CurrencySymbol;
                }
            }
            return formatCulture;
        }
    }
    /// <summary>
    /// Drops the cached format cultures and sets Application.CurrentCulture. It uses the chosen
    /// format culture when UseSpecificCulture is on and one is set, otherwise de-DE for a German
    /// UI, and otherwise the installed UI culture.
    /// </summary>
    public static void ResetCulture()
    {
        formatCulture = null;
        formatCultures.Clear();
        if (LookAndFeelSettings.UseSpecificCulture)
        {
            if (LookAndFeelSettings.FormatCulture != null)
            {
                Application.CurrentCulture = LookAndFeelSettings.FormatCulture;
                return;
            }
        }

        if (PriraTor.Properties.Settings.Default.Language.IetfLanguageTag == "de-DE")
            Application.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        else
		    Application.CurrentCulture = CultureInfo.InstalledUICulture;
    }

    #endregion *** Culture ***

    
    public static MainForm MainForm { get; private set;  }

    #region *** StockChartSettings ***

    /// <summary>
    /// Shared chart configuration, updated in place by UpdateChartColors.
    /// </summary>
    public static StockChartXDevExpress.Configuration ChartConfiguration = new StockChartXDevExpress.Configuration();
    /// <summary>
    /// Copies the current skin's chart colors into the shared configuration as WPF brushes and
    /// colors, then raises skinChanged with a null sender so subscribers can repaint.
    /// </summary>
    public static void UpdateChartColors()
    {
        ChartConfiguration.Background = CreateBrush( ChartColors.Background() );
        ChartConfiguration.FontForeground = CreateBrush( ChartColors.FontForeground() );
        ChartConfiguration.TitleBarBackground = CreateBrush( ChartColors.Active() );
        ChartConfiguration.TitleBarButtonForeground = CreateBrush( ChartColors.FontForeground() );
        ChartConfiguration.CandleUpOutlineColor = ToMediaColor(ChartColors.FontForeground());
        ChartConfiguration.CandleDownOutlineColor = ToMediaColor(ChartColors.FontForeground());
        ChartConfiguration.UseVolumeUpDownColors = true;
        ChartConfiguration.StrokeColor = ToMediaColor(ChartColors.FontForeground());

        // The ?. operator reads the field once, so a handler removed concurrently cannot leave a
        // null delegate to call.
        skinChanged?.Invoke( null, new EventArgs() );
    }

    /// <summary>
    /// Converts a GDI+ color to a WPF color channel by channel, keeping alpha.
    /// </summary>
    private static System.Windows.Media.Color ToMediaColor(System.Drawing.Color color)
    {
        return System.Windows.Media.Color.FromArgb( color.A, color.R, color.G, color.B );
    }

    private static System.Windows.Media.Brush CreateBrush(System.Drawing.Color color)
    {
        return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb( color.A, color.R, color.G, color.B ));
    }
    #endregion *** StockChartSettings ***

    /// <summary>
    /// Allows equity generation unless the account's importer plugin description contains one of
    /// two excluded broker names. A null account or an unknown importer ID allows it.
    /// </summary>
    public static bool CanAutoGenerateEquity( AccountExt account)
    {
        ImportPluginView importerModuleDescriptor = null;
        if( account != null )
        {
            importerModuleDescriptor = importService.GetImportPluginByID( account.ImporterModule );
        }
        if( importerModuleDescriptor != null )
        {
            if( importerModuleDescriptor.ShortDescription.Contains( "Interactive Brokers" ) || importerModuleDescriptor.ShortDescription.Contains("Dukascopy"))
            {
                return false;
            }
        }
        return true;
    }
}
