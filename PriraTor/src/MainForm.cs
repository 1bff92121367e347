/*
 * Builds and runs the application's main window, the shell that hosts the docked panels, the menus
 * and the status bar. The constructor resolves every service from the Autofac container, then sets
 * up application state, screen scaling, the language and the skin. Load wires the progress,
 * trade-change and panel-selection events and restores the saved window geometry. Shown starts
 * background work and may open a database. The import menu is rebuilt from the open database's
 * accounts, and each generated item is recorded so a later rebuild can detach its handler and
 * remove it from the bar manager.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autofac;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Helpers;
using DevExpress.XtraEditors;
using PriraTor.Common.Feedback;
using PriraTor.Common.License;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using PriraTor.Utils;

internal sealed partial class MainForm : XtraForm
{
  /// <summary>
  /// Autofac container; it resolves every service field in ResolveServices and is also handed to
  /// AppState.Initialize.
  /// </summary>
  private readonly IContainer container;
  private IInstrumentDatabaseService instrumentDatabase;
  private IPositionDatabaseService positionDatabase;
  private ITradeDatabaseService tradeDatabase;
  private ISplitEventDatabaseService splitEventDatabase;
  private ITagDatabaseService tagDatabase;
  private IAccountDatabaseService accountDatabase;
  private PriraTor.Framework.ServiceModel.IInstrumentMaintenanceServices instrumentMaintenance;
  private IPresetDatabaseService presetDatabase;
  private IDatabaseService DatabaseService;
  private ISettingsService SettingsService;
  private ILicenseService licenseService;
  private IQuoteFeedService quoteFeed;
  private IImportService importService;
  private IUpdateService updateService;
  private MessageSink messageSink;
  public bool isStartupComplete;
  private string startupFilePath;
  public bool isAutoStart;
  /// <summary>
  /// Most severe non-Log message level seen so far; SetMessageLevel only ever raises it, and the
  /// status-bar icon follows it.
  /// </summary>
  public MessageType highestMessageLevel;
  private readonly Scope<bool> busyScope = new Scope<bool>();
  /// <summary>
  /// Every item created for the import menu, buttons and per-account sub-menus alike, so
  /// ClearMenuButtons can unhook handlers and remove them from barManager before a rebuild.
  /// </summary>
  private readonly List<MenuEntry> menuItemEntries = new List<MenuEntry>();
  private readonly List<MenuEntry> menuEntries = new List<MenuEntry>();
  private int nextItemId = 10000;
  private readonly HotKeyManager hotKeyManager = new HotKeyManager();
  private System.ComponentModel.IContainer components;
  private HelpProvider helpProvider;
  private BarManager barManager;
  private Bar layoutBar;
  private BarSubItem fileMenu;
  private BarSubItem tradingMenu;
  private BarSubItem importMenu;
  private BarSubItem toolsMenu;
  private BarSubItem windowMenu;
  private BarButtonItem closeAllItem;
  private BarSubItem helpMenu;
  private BarButtonItem helpContentsItem;
  private BarButtonItem helpIndexItem;
  private BarButtonItem helpSearchItem;
  private BarButtonItem refreshItem;
  private BarButtonItem checkForUpdatesItem;
  private BarButtonItem settingsItem;
  private BarButtonItem backupItem;
  private BarButtonItem goToSiteItem;
  private BarButtonItem yourFeedbackItem;
  private BarButtonItem printItem;
  private BarButtonItem aboutItem;
  private Bar statusBar;
  private BarDockControl topDock;
  private BarDockControl bottomDock;
  private BarDockControl leftDock;
  private BarDockControl rightDock;
  private BarSubItem toolbarMenu;
  private BarButtonItem newDatabaseItem;
  private BarButtonItem openDatabaseItem;
  private BarButtonItem closeDatabaseItem;
  private BarButtonItem initialWizardItem;
  private BarButtonItem addNewTradeItem;
  private BarButtonItem splitInstrumentsItem;
  private BarButtonItem splitEventsItem;
  private BarButtonItem optionsItem;
  private BarButtonItem filterManagementItem;
  private BarButtonItem closeExpiredOptionsItem;
  private BarButtonItem maintainTagsItem;
  private BarButtonItem loadVersion13Item;
  private BarButtonItem recentDatabasesItem;
  private BarButtonItem exitItem;
  private BarSubItem recentDatabasesMenu;
  private BarStaticItem tradesCountItem;
  private BarEditItem progressItem;
  private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar progressBarRepository;
  private BarButtonItem messageLevelItem;
  private BarButtonItem saveAsItem;
  private BarButtonItem noRecentDatabaseItem;
  private BarSubItem quotesMenu;
  private BarButtonItem importQuotesItem;
  private BarButtonItem selectQuotesImportModuleItem;
  private BarButtonItem backupDatabaseItem;
  private BarStaticItem tradeCountItem;
  private BarStaticItem positionCountItem;
  private BarEditItem zoomItem;
  private DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar zoomTrackBarRepository;
  private BarSubItem languageMenu;
  private BarCheckItem englishCheckItem;
  private BarCheckItem hungarianCheckItem;
  private BarStaticItem statusItem;
  private BarEditItem progressEditItem;
  private DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar marqueeRepository;
  private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEditRepository;
  private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit pictureRepository;
  private DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar zoomSliderRepository;
  private BarCheckItem germanCheckItem;
  private BarSubItem skinMenu;
  private BarCheckItem darkItem;
  private BarCheckItem blueItem;
  private BarCheckItem silver2010Item;
  private BarButtonItem trayExitItem;
  private System.Windows.Forms.NotifyIcon trayIcon;
  private PopupMenu popupMenu;
  private BarButtonItem captureWorkspaceItem;
  private BarButtonItem captureRegionItem;
  private BarSubItem screenshotMenu;
  private BarButtonItem captureWindowItem;
  private Namtuk.MyScreenCaptureNET screenCapture;
  private BarButtonItem hideTrayIconItem;
  private BarSubItem accountMenu;
  private BarButtonItem manageAccountsItem;
  private BarButtonItem pluginConfigItem;
  private BarSubItem splitMenu;
  private BarButtonItem mergeDatabasesItem;
  private BarButtonItem mergeInstrumentsItem;
  private BarButtonItem frenchItem;
  private BarButtonItem assignOptionsSpreadsItem;
  private BarCheckItem realDarkItem;
  private DevExpress.LookAndFeel.DefaultLookAndFeel lookAndFeel;
  private BarButtonItem importIntradayQuotesItem;
  private BarSubItem brokersMenu;
  private BarSubItem oandaMenu;
  private BarButtonItem openOandaDemoAccountItem;
  private BarButtonItem openOandaLiveAccountItem;
  private BarButtonItem importTagsItem;
  private BarButtonItem licenseInfoItem;
  private BarButtonItem tradeDuplicatesItem;
  private DevExpress.Utils.ImageCollection smallImages;
  private DevExpress.Utils.ImageCollection largeImages;
  private BarAndDockingController barController;
  private PriraTor.DockPanels.PriraTorDockManager dockManager;
  private DockPanel navigatorDockPanel;
  private ControlContainer navigatorContainer;
  private DockPanel leftSideContainer;
  private PriraTor.DockSuite.NavigatorDockControl navigatorControl;
  private DockPanel logDockPanel;
  private ControlContainer logContainer;
  private ImportStateControl importStateControl;
  private DocumentManager documentManager;
  private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView;
  private BarButtonItem newDocumentItem;
  private DockPanel propertiesDockPanel;
  private ControlContainer propertiesContainer;
  private BarSubItem layoutMenu;
  private BarButtonItem saveLayoutAsItem;
  private BarButtonItem manageLayoutsItem;
  private BarSubItem loadLayoutMenu;
  private BarButtonItem nextTabItem;
  private BarButtonItem previousTabItem;
  private DockPanel bottomLeftContainer;
  private BarButtonItem saveOldLayoutItem;
  private PriraTor.DockSuite.PropertiesDockContent propertiesDockContent;
  private BarButtonItem exportLayoutItem;
  private BarButtonItem resetPanelsItem;
  private BarButtonItem checkDatabaseConsistencyItem;
  private BarSubItem tradingToolsMenu;
  private BarButtonItem customPositionAssignmentItem;
  private BarButtonItem spanishItem;
  private BarCheckItem spanishCheckItem;

  public MainForm( IContainer container )
  {
    // The container must be stored before ResolveServices runs, because that method resolves
    // through this field.
    this.container = container;
    // Resolving first also runs the settings upgrade, which has to happen before the settings are
    // read below.
    ResolveServices();
    try
    {
      AppState.Initialize( container );
      using( Control control = new Control() )
      using( System.Drawing.Graphics graphics = control.CreateGraphics() )
      {
        // 96 DPI is the Windows baseline, so a 144 DPI screen gives a scale factor of 1.5. The
        // temporary control only supplies a Graphics object and is disposed at once.
        AppState.ScaleFactor = graphics.DpiX / 96f;
      }

      // A stored de-DE culture is replaced with the neutral "de" culture and saved, so later
      // starts no longer take this branch.
      if( PriraTor.Properties.Settings.Default.Language.Name == "de-DE" )
      {
        PriraTor.Properties.Settings.Default.Language = new System.Globalization.CultureInfo( "de" );
        PriraTor.Properties.Settings.Default.Save();
      }

      InitializeComponent();

      // A stored skin name takes priority; only when it is blank or whitespace is the numeric Skin
      // setting mapped to a name through AppState.
      if( !string.IsNullOrWhiteSpace( PriraTor.Properties.Settings.Default.SkinName ) )
      {
        lookAndFeel.LookAndFeel.SetSkinStyle( PriraTor.Properties.Settings.Default.SkinName );
      }
      else
      {
        lookAndFeel.LookAndFeel.SetSkinStyle( AppState.GetSkinName( ( AppState.SkinStyle ) PriraTor.Properties.Settings.Default.Skin ) );
      }
    }
    catch( System.Exception exception )
    {
      // Constructor failures are shown, with the stack trace as the text and the message as the
      // caption, and are not rethrown, so the form is still created.
      XtraMessageBox.Show( exception.StackTrace, exception.Message );
    }
  }

  private void OnMainFormLoad( object sender, System.EventArgs e )
  {
    // Converters are registered on each load, before any panel or grid formats these enum values.
    RegisterTypeConverters();
    trayIcon.Visible = !PriraTor.Properties.Settings.Default.HideServices;

    UiFeedbackHost.SetTaskbarOwner( this );

    ( ( DevExpress.XtraBars.Docking2010.Views.IBaseDocumentProperties ) tabbedView.DocumentProperties ).UseFormIconAsDocumentImage = true;

    try
    {
      // EnsureSettingsLoaded and RegisterHotKeys catch their own exceptions, so this try block
      // mainly guards the event subscriptions that follow.
      EnsureSettingsLoaded();
      RegisterHotKeys();

      updateService.SettingsChangedOnUI += new System.EventHandler<System.EventArgs>( this.OnHideServicesChanged );

      // Any change to trades refreshes the trade and position counts in the status bar.
      updateService.TradesChanged += ( object source, System.EventArgs args ) =>
      {
        RefreshStatusBar();
      };

      // Switching panels changes whether the zoom slider applies, so the status bar is refreshed.
      AppState.DockingService.AddPanelSelectionChanged( new System.EventHandler<System.EventArgs>( ( object source, System.EventArgs args ) =>
      {
        RefreshStatusBar();
      } ) );
    }
    catch( System.Exception exception )
    {
      UiFeedbackHost.ShowExceptionReport( exception );
    }

    UiFeedbackHost.AddProgressEndedListener( new System.EventHandler<System.EventArgs>( this.OnProgressCompleted ) );

    UiFeedbackHost.AddProgressStartedListener( new System.EventHandler<System.EventArgs>( ( object source, System.EventArgs args ) =>
    {
      // A new operation resets the bar to a 0 to 100 range, clears its caption and makes it
      // visible.
      progressBarRepository.Minimum = 0;
      progressBarRepository.Maximum = 100;
      progressItem.Caption = "";

      progressItem.Visibility = BarItemVisibility.Always;
    } ) );

    UiFeedbackHost.AddProgressReportedListener( new System.EventHandler<ProgressEventArgs>( ( object source, ProgressEventArgs progress ) =>
    {
      progressBarRepository.Minimum = 0;

      // The maximum comes from FirstIndex and the value from LastIndex. For example, FirstIndex
      // 200 with LastIndex 50 shows a quarter-filled bar.
      progressBarRepository.Maximum = progress.FirstIndex;

      progressItem.Caption = progress.Text;

      progressItem.EditValue = progress.LastIndex;
    } ) );

    // A saved width of 0 counts as no saved size; otherwise the size is applied only if
    // IsSizeOnScreen accepts it.
    if( PriraTor.Properties.Settings.Default.MainWindowSize.Width != 0 && IsSizeOnScreen( PriraTor.Properties.Settings.Default.MainWindowSize ) )
    {
      base.Size = PriraTor.Properties.Settings.Default.MainWindowSize;
    }

    // A saved X of 0 is likewise treated as unset, so a window saved exactly at the left edge
    // keeps its default position.
    if( PriraTor.Properties.Settings.Default.MainWindowPos.X != 0 && IsPointOnScreen( PriraTor.Properties.Settings.Default.MainWindowPos ) )
    {
      base.Location = PriraTor.Properties.Settings.Default.MainWindowPos;
    }

    base.WindowState = PriraTor.Properties.Settings.Default.MainWindowState;

    licenseService.LicenseChanged += new System.EventHandler<System.EventArgs>( this.OnDatabaseChangedRefresh );

    SkinHelper.InitSkinPopupMenu( skinMenu );

    UpdateReadOnlyState();

    AppState.UpdateChartColors();

    // Subscribed at the end of Load, after the constructor has already set the skin, so that
    // startup skin change does not trigger SaveSkinSetting.
    UserLookAndFeel.Default.StyleChanged += new System.EventHandler( this.SaveSkinSetting );
  }

  private void OnRefreshRequested( object sender, System.EventArgs e )
  {
    RefreshStatusBar();
  }

  private void OnFormShown( object sender, System.EventArgs e )
  {
    // Background work starts before the wizard and the database opening below, all on the UI
    // thread.
    StartBackgroundWork();

    if( !PriraTor.Properties.Settings.Default.WizardRunned )
    {
      // The flag is set before the wizard is shown, and the license status caption is refreshed
      // after it closes.
      PriraTor.Properties.Settings.Default.WizardRunned = true;

      AppState.ShowSetupWizard();
      statusItem.Caption = AppState.GetLicenseStatusText();
    }

    if( !string.IsNullOrEmpty( startupFilePath ) )
    {
      // A database path given at startup is tried first.
      AppState.OpenDatabase( startupFilePath );
    }

    // The last-used database is opened only if no database is open by now, so a startup file that
    // opened successfully takes precedence.
    if( !DatabaseService.IsDatabaseOpen && !string.IsNullOrEmpty( PriraTor.Properties.Settings.Default.LastDB ) )
    {
      AppState.OpenDatabase( PriraTor.Properties.Settings.Default.LastDB );
    }

    // Counts and menu states are refreshed after any database has been opened.
    RefreshStatusBar();
  }

  private void OnHideServicesChanged( object sender, System.EventArgs e )
  {
    trayIcon.Visible = !PriraTor.Properties.Settings.Default.HideServices;
  }

  private void ResolveServices()
  {
    instrumentDatabase = container.Resolve<IInstrumentDatabaseService>();
    positionDatabase = container.Resolve<IPositionDatabaseService>();
    tradeDatabase = container.Resolve<ITradeDatabaseService>();
    splitEventDatabase = container.Resolve<ISplitEventDatabaseService>();
    tagDatabase = container.Resolve<ITagDatabaseService>();
    accountDatabase = container.Resolve<IAccountDatabaseService>();
    instrumentMaintenance = container.Resolve<PriraTor.Framework.ServiceModel.IInstrumentMaintenanceServices>();
    presetDatabase = container.Resolve<IPresetDatabaseService>();
    DatabaseService = container.Resolve<IDatabaseService>();
    SettingsService = container.Resolve<ISettingsService>();
    // Application settings are upgraded as soon as the settings service exists, before anything in
    // the constructor reads them.
    SettingsService.UpgradeApplicationSettings();
    licenseService = container.Resolve<ILicenseService>();
    quoteFeed = container.Resolve<IQuoteFeedService>();
    importService = container.Resolve<IImportService>();

    updateService = container.Resolve<IUpdateService>();
  }

  public string GetStartupFile()
  {
    return startupFilePath;
  }

  public void SetStartupFile( string path )
  {
    startupFilePath = path;
  }

  private void RegisterTypeConverters()
  {
    // TypeDescriptor.AddAttributes attaches EnumDescriptionConverter to each enum at runtime, so
    // TypeDescriptor-based consumers such as editors and grids convert these values through it
    // rather than through the default enum converter.
    System.ComponentModel.TypeDescriptor.AddAttributes( typeof( PriraTor.Common.CashTransactionType ), new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute( typeof( EnumDescriptionConverter ) ) } );
    System.ComponentModel.TypeDescriptor.AddAttributes( typeof( PriraTor.Common.InstrumentType ), new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute( typeof( EnumDescriptionConverter ) ) } );
    System.ComponentModel.TypeDescriptor.AddAttributes( typeof( PriraTor.Database.Extensibility.Enums.ProfitOrLoss ), new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute( typeof( EnumDescriptionConverter ) ) } );
    System.ComponentModel.TypeDescriptor.AddAttributes( typeof( PriraTor.Common.PositionDirection ), new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute( typeof( EnumDescriptionConverter ) ) } );
    System.ComponentModel.TypeDescriptor.AddAttributes( typeof( PriraTor.Common.OrdrType ), new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute( typeof( EnumDescriptionConverter ) ) } );
    System.ComponentModel.TypeDescriptor.AddAttributes( typeof( PriraTor.Common.SpreadType ), new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute( typeof( EnumDescriptionConverter ) ) } );
    System.ComponentModel.TypeDescriptor.AddAttributes( typeof( PriraTor.Common.BarSize ), new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute( typeof( EnumDescriptionConverter ) ) } );
    System.ComponentModel.TypeDescriptor.AddAttributes( typeof( PriraTor.Calculation.PositionSizerTypes ), new System.Attribute[] { new System.ComponentModel.TypeConverterAttribute( typeof( EnumDescriptionConverter ) ) } );
  }

  private void EnsureSettingsLoaded()
  {
    try
    {
      // The settings types are ensured in a fixed order. An exception from any of them skips the
      // remaining ones and InitializeDocking, because all of these calls share one try block.
      this.SettingsService.EnsureSettings( typeof( LookAndFeelSettings ) );
      this.SettingsService.EnsureSettings( typeof( TaxSettings ) );
      this.SettingsService.EnsureSettings( typeof( ChartCommonSettings ) );

      this.SettingsService.EnsureSettings( typeof( BackupSettings ) );

      // Docking needs the designer-created dock manager, document manager and tabbed view, so this
      // can only run after InitializeComponent.
      AppState.InitializeDocking( this.dockManager, this.documentManager, this.tabbedView, this.lookAndFeel, this, this.propertiesDockContent );
    }
    catch( System.Exception exception )
    {
      XtraMessageBox.Show( exception.StackTrace, exception.Message );
    }
  }

  private void RegisterHotKeys()
  {
    try
    {
      // Control+PrintScreen and Shift+PrintScreen call the full-screen and region capture
      // handlers.
      this.hotKeyManager.Register( HotKeyModifier.Control, Keys.Snapshot, new System.Action( OnCaptureFullScreen ) );
      this.hotKeyManager.Register( HotKeyModifier.Shift, Keys.Snapshot, new System.Action( OnCaptureRegion ) );

      // Alt+PrintScreen blocks the calling thread for 1250 ms, then captures the active window and
      // plays the capture sound.
      this.hotKeyManager.Register( HotKeyModifier.Alt, Keys.Snapshot, () =>
      {
        System.Threading.Thread.Sleep( 1250 );
        screenCapture.CaptureActiveWindow();
        PlayCaptureSound();
      } );
    }
    catch( System.Exception )
    {
    }
  }

  private void ImportAccountData( PriraTor.Framework.ModelExtension.AccountExt account )
  {
    ImportDialog dialog = new ImportDialog( account, this.importService );
    try
    {
      // The account changes only when the dialog returns OK and a module was chosen; otherwise it
      // is left untouched.
      if( dialog.ShowDialog( this ) == DialogResult.OK && dialog.GetSelectedModule() != null )
      {
        // The chosen module ID is stored on the account and saved, and a historical plugin with
        // the same ID is selected if one exists.
        account.ImporterModule = dialog.GetSelectedModule().ID;

        this.accountDatabase.Update( account );

        SelectHistoricalPlugin( dialog.GetSelectedModule().ID );
      }
    }
    finally
    {
      // Forms shown with ShowDialog are not disposed when closed, so disposal is done explicitly,
      // even when an exception occurs.
      dialog.Dispose();
    }
  }

  private void SelectHistoricalPlugin( string pluginId )
  {
    PluginIdMatcher matcher = new PluginIdMatcher();

    matcher.PluginId = pluginId;

    // The import plugins are filtered by matcher.Matches against pluginId, then projected to their
    // IDs.
    IEnumerable<PriraTor.ServiceModel.HistoricalDataPluginView> source = System.Linq.Enumerable.Where<PriraTor.ServiceModel.HistoricalDataPluginView>( this.quoteFeed.ImportPlugins, new System.Func<PriraTor.ServiceModel.HistoricalDataPluginView, bool>( matcher.Matches ) );

    // The projection delegate is created once and cached in a static field, so later calls reuse
    // it.
    System.Func<PriraTor.ServiceModel.HistoricalDataPluginView, string> selector = DelegateCache.PluginIdSelector;
    if( selector == null )
    {
      selector = new System.Func<PriraTor.ServiceModel.HistoricalDataPluginView, string>( DelegateCache.Instance.SelectPluginId );
      DelegateCache.PluginIdSelector = selector;
    }

    string historicalPluginId = System.Linq.Enumerable.FirstOrDefault<string>( System.Linq.Enumerable.Select<PriraTor.ServiceModel.HistoricalDataPluginView, string>( source, selector ) );

    // If no plugin matches, the current historical plugin stays selected.
    if( historicalPluginId != null )
    {
      this.quoteFeed.SetHistoricalPlugin( historicalPluginId );
    }
  }

  private void ShowHistoricalPluginDialog()
  {
    QuotePluginSelectorForm form = new QuotePluginSelectorForm( this.accountDatabase, this.licenseService, this.quoteFeed );
    try
    {
      // Cancel or an empty selection leaves the historical plugin unchanged.
      if( form.ShowDialog( this ) == DialogResult.OK && form.GetSelectedPlugin() != null )
      {
        this.quoteFeed.SetHistoricalPlugin( form.GetSelectedPlugin().Plugin );
      }
    }
    finally
    {
      form.Dispose();
    }
  }

  public void RefreshStatusBar()
  {
    // With no database open, both counts are blanked and the zoom slider keeps its current
    // visibility and value.
    if( DatabaseService.IsDatabaseOpen )
    {
      tradesCountItem.Caption = string.Format( "{0}: {1}", StringResources.GetGsTrades(), tradeDatabase.GetCount() );

      positionCountItem.Caption = string.Format( "{0}: {1}", StringResources.GetGsPositions(), positionDatabase.GetCount() );

      if( AppState.DockingService.GetActivePanel() != null )
      {
        // The zoom slider is shown only when an active panel exists and supports zoom.
        zoomItem.Visibility = ( ( AppState.DockingService.GetActivePanel().SupportZoom ) ? BarItemVisibility.Always : BarItemVisibility.Never );
      }
      else
      {
        zoomItem.Visibility = BarItemVisibility.Never;
      }

      if( AppState.DockingService.GetActivePanel() != null && AppState.DockingService.GetActivePanel().SupportZoom )
      {
        // Panel zoom is a factor and the slider shows percent, so a zoom of 1.25 appears as 125.
        zoomItem.EditValue = AppState.DockingService.GetActivePanel().Zoom * 100f;
      }
    }
    else
    {
      tradesCountItem.Caption = "";

      positionCountItem.Caption = "";
    }

    // Menu enabled states are updated on every refresh, whether a database is open or not.
    UpdateMenuEnabledState();
  }

  public void SetMessageLevel( MessageType level )
  {
    // Log messages never change the indicator, and the level only rises. For example, after a
    // higher level has been recorded, a lower one is ignored.
    if( level != MessageType.Log && level > highestMessageLevel )
    {
      highestMessageLevel = level;

      // The icon index is a fixed base plus the level's numeric value, so each level selects its
      // own image.
      messageLevelItem.ImageIndex = 46 + ( int ) highestMessageLevel;
    }
  }

  /// <summary>
  /// Creates a button, registers it with barManager, links it under parent and records it with its
  /// click handler in menuItemEntries so ClearMenuButtons can later remove both.
  /// </summary>
  private BarButtonItem CreateMenuButton( BarSubItem parent, string caption, bool enabled, bool beginGroup, ItemClickEventHandler handler, object tag )
  {
    BarButtonItem barButtonItem = new BarButtonItem( this.barManager, caption );
    barButtonItem.Enabled = enabled;

    this.barManager.Items.Add( barButtonItem );

    // BeginGroup draws a separator before this link in the parent menu.
    parent.ItemLinks.Add( barButtonItem ).BeginGroup = beginGroup;

    barButtonItem.ItemClick += handler;
    barButtonItem.Tag = tag;

    MenuEntry entry = new MenuEntry();
    entry.SetItem( barButtonItem );
    entry.SetClickHandler( handler );
    this.menuItemEntries.Add( entry );
    return barButtonItem;
  }

  private void ClearMenuButtons()
  {
    // The import menu's links are cleared first, so no link still points at an item that is about
    // to be removed from the manager.
    importMenu.ItemLinks.Clear();

    foreach( MenuEntry entry in menuItemEntries )
    {
      // The stored handler is detached before removal, so a removed item holds no reference back
      // to this form.
      entry.GetItem().ItemClick -= entry.GetClickHandler();
      barManager.Items.Remove( entry.GetItem() );
    }

    // The list is emptied so the next rebuild starts from nothing and does not remove the same
    // items twice.
    menuItemEntries.Clear();
  }

  private void ClearSubMenuItems()
  {
    // Works on menuEntries, not menuItemEntries. Each entry has its handler detached and its item
    // removed from barManager.
    foreach( MenuEntry entry in menuEntries )
    {
      entry.GetItem().ItemClick -= entry.GetClickHandler();

      BarSubItem barSubItem;
      barSubItem = ( entry.GetItem() as BarSubItem );

      if( barSubItem != null )
      {
        barSubItem.ItemLinks.Clear();

        // Sub-menus are unlinked from accountMenu as well as emptied, so no orphaned links are
        // left.
        accountMenu.ItemLinks.Remove( entry.GetLink() );
      }

      barManager.Items.Remove( entry.GetItem() );
    }

    menuEntries.Clear();
  }

  /// <summary>
  /// Rebuilds the import menu from the open database's accounts. When no database is open, nothing
  /// here runs and the existing menu items are kept.
  /// </summary>
  private void RebuildImportMenu( object sender, System.EventArgs e )
  {
    AccountExt[] accounts;

    bool importEnabled;
    // Import items are disabled in read-only license mode or while an import is running.
    importEnabled = ( !licenseService.ReadOnlyMode && !importService.ImportRunning );

    if( DatabaseService.IsDatabaseOpen )
    {
      ClearMenuButtons();
      // Accounts pass the cached AccountPredicate and must not be flagged ExcludeImport; the
      // delegate is cached on first use, like the plugin selector.
      accounts = System.Linq.Enumerable.ToArray<AccountExt>( System.Linq.Enumerable.Where<AccountExt>( System.Linq.Enumerable.Where<AccountExt>( this.accountDatabase.GetAll(), DelegateCache.AccountPredicate ?? ( DelegateCache.AccountPredicate = new System.Func<AccountExt, bool>( DelegateCache.Instance.IsNotVirtual ) ) ), new System.Func<AccountExt, bool>( delegate( AccountExt t )
      {
        return !t.ExcludeImport;
      } ) ) );

      // With exactly one account, its entries go straight into importMenu. Zero or several
      // accounts use the per-account branch, which adds nothing when there are no accounts.
      if( accounts.Length == 1 )
      {
        BuildImportMenu( accounts[ 0 ], this.importMenu, importEnabled );
      }
      else
      {
        foreach( AccountExt profile in accounts )
        {
          // The per-account sub-menus are recorded in menuItemEntries, so ClearMenuButtons
          // unlinks them through importMenu and removes them from the manager.
          BarSubItem barSubItem;
          barSubItem = new BarSubItem( barManager, profile.Name );

          barManager.Items.Add( barSubItem );

          MenuEntry subEntry = new MenuEntry();
          subEntry.SetItem( barSubItem );
          this.menuItemEntries.Add( subEntry );

          importMenu.ItemLinks.Add( barSubItem );

          BuildImportMenu( profile, barSubItem, importEnabled );
        }
      }

      // The import-state entry is always added last and always enabled, whatever importEnabled is,
      // and its tag names the panel that OnActivateMainPanelClick activates.
      CreateMenuButton( this.importMenu, StringResources.GetMfImportState(), true, false, new ItemClickEventHandler( this.OnActivateMainPanelClick ), "ImportState" ).ImageIndex = 47;
    }
  }
}
