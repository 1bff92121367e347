using System.Windows.Forms;
using Autofac;

internal sealed partial class MainForm : DevExpress.XtraEditors.XtraForm
{
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
        this.components = new System.ComponentModel.Container();
        DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(SplashScreen), true, true);
        this.helpProvider = new System.Windows.Forms.HelpProvider();
        this.topDock = new DevExpress.XtraBars.BarDockControl();
        this.barManager = new DevExpress.XtraBars.BarManager(this.components);
        this.layoutBar = new DevExpress.XtraBars.Bar();
        this.fileMenu = new DevExpress.XtraBars.BarSubItem();
        this.newDatabaseItem = new DevExpress.XtraBars.BarButtonItem();
        this.openDatabaseItem = new DevExpress.XtraBars.BarButtonItem();
        this.closeDatabaseItem = new DevExpress.XtraBars.BarButtonItem();
        this.backupDatabaseItem = new DevExpress.XtraBars.BarButtonItem();
        this.mergeDatabasesItem = new DevExpress.XtraBars.BarButtonItem();
        this.saveAsItem = new DevExpress.XtraBars.BarButtonItem();
        this.initialWizardItem = new DevExpress.XtraBars.BarButtonItem();
        this.recentDatabasesMenu = new DevExpress.XtraBars.BarSubItem();
        this.noRecentDatabaseItem = new DevExpress.XtraBars.BarButtonItem();
        this.exitItem = new DevExpress.XtraBars.BarButtonItem();
        this.accountMenu = new DevExpress.XtraBars.BarSubItem();
        this.manageAccountsItem = new DevExpress.XtraBars.BarButtonItem();
        this.tradingMenu = new DevExpress.XtraBars.BarSubItem();
        this.addNewTradeItem = new DevExpress.XtraBars.BarButtonItem();
        this.licenseInfoItem = new DevExpress.XtraBars.BarButtonItem();
        this.importMenu = new DevExpress.XtraBars.BarSubItem();
        this.pluginConfigItem = new DevExpress.XtraBars.BarButtonItem();
        this.quotesMenu = new DevExpress.XtraBars.BarSubItem();
        this.importQuotesItem = new DevExpress.XtraBars.BarButtonItem();
        this.importIntradayQuotesItem = new DevExpress.XtraBars.BarButtonItem();
        this.selectQuotesImportModuleItem = new DevExpress.XtraBars.BarButtonItem();
        this.tradingToolsMenu = new DevExpress.XtraBars.BarSubItem();
        this.closeExpiredOptionsItem = new DevExpress.XtraBars.BarButtonItem();
        this.assignOptionsSpreadsItem = new DevExpress.XtraBars.BarButtonItem();
        this.maintainTagsItem = new DevExpress.XtraBars.BarButtonItem();
        this.importTagsItem = new DevExpress.XtraBars.BarButtonItem();
        this.customPositionAssignmentItem = new DevExpress.XtraBars.BarButtonItem();
        this.splitMenu = new DevExpress.XtraBars.BarSubItem();
        this.splitInstrumentsItem = new DevExpress.XtraBars.BarButtonItem();
        this.splitEventsItem = new DevExpress.XtraBars.BarButtonItem();
        this.mergeInstrumentsItem = new DevExpress.XtraBars.BarButtonItem();
        this.layoutMenu = new DevExpress.XtraBars.BarSubItem();
        this.saveLayoutAsItem = new DevExpress.XtraBars.BarButtonItem();
        this.exportLayoutItem = new DevExpress.XtraBars.BarButtonItem();
        this.resetPanelsItem = new DevExpress.XtraBars.BarButtonItem();
        this.manageLayoutsItem = new DevExpress.XtraBars.BarButtonItem();
        this.loadLayoutMenu = new DevExpress.XtraBars.BarSubItem();
        this.nextTabItem = new DevExpress.XtraBars.BarButtonItem();
        this.toolsMenu = new DevExpress.XtraBars.BarSubItem();
        this.optionsItem = new DevExpress.XtraBars.BarButtonItem();
        this.filterManagementItem = new DevExpress.XtraBars.BarButtonItem();
        this.checkDatabaseConsistencyItem = new DevExpress.XtraBars.BarButtonItem();
        this.tradeDuplicatesItem = new DevExpress.XtraBars.BarButtonItem();
        this.saveOldLayoutItem = new DevExpress.XtraBars.BarButtonItem();
        this.languageMenu = new DevExpress.XtraBars.BarSubItem();
        this.englishCheckItem = new DevExpress.XtraBars.BarCheckItem();
        this.germanCheckItem = new DevExpress.XtraBars.BarCheckItem();
        this.hungarianCheckItem = new DevExpress.XtraBars.BarCheckItem();
        this.spanishCheckItem = new DevExpress.XtraBars.BarCheckItem();
        this.skinMenu = new DevExpress.XtraBars.BarSubItem();
        this.newDocumentItem = new DevExpress.XtraBars.BarButtonItem();
        this.windowMenu = new DevExpress.XtraBars.BarSubItem();
        this.closeAllItem = new DevExpress.XtraBars.BarButtonItem();
        this.helpMenu = new DevExpress.XtraBars.BarSubItem();
        this.helpContentsItem = new DevExpress.XtraBars.BarButtonItem();
        this.helpIndexItem = new DevExpress.XtraBars.BarButtonItem();
        this.helpSearchItem = new DevExpress.XtraBars.BarButtonItem();
        this.brokersMenu = new DevExpress.XtraBars.BarSubItem();
        this.oandaMenu = new DevExpress.XtraBars.BarSubItem();
        this.openOandaDemoAccountItem = new DevExpress.XtraBars.BarButtonItem();
        this.openOandaLiveAccountItem = new DevExpress.XtraBars.BarButtonItem();
        this.refreshItem = new DevExpress.XtraBars.BarButtonItem();
        this.checkForUpdatesItem = new DevExpress.XtraBars.BarButtonItem();
        this.settingsItem = new DevExpress.XtraBars.BarButtonItem();
        this.backupItem = new DevExpress.XtraBars.BarButtonItem();
        this.trayExitItem = new DevExpress.XtraBars.BarButtonItem();
        this.goToSiteItem = new DevExpress.XtraBars.BarButtonItem();
        this.yourFeedbackItem = new DevExpress.XtraBars.BarButtonItem();
        this.printItem = new DevExpress.XtraBars.BarButtonItem();
        this.aboutItem = new DevExpress.XtraBars.BarButtonItem();
        this.statusBar = new DevExpress.XtraBars.Bar();
        this.progressEditItem = new DevExpress.XtraBars.BarEditItem();
        this.marqueeRepository = new DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar();
        this.statusItem = new DevExpress.XtraBars.BarStaticItem();
        this.tradesCountItem = new DevExpress.XtraBars.BarStaticItem();
        this.positionCountItem = new DevExpress.XtraBars.BarStaticItem();
        this.progressItem = new DevExpress.XtraBars.BarEditItem();
        this.progressBarRepository = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
        this.zoomItem = new DevExpress.XtraBars.BarEditItem();
        this.zoomTrackBarRepository = new DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar();
        this.messageLevelItem = new DevExpress.XtraBars.BarButtonItem();
        this.barController = new DevExpress.XtraBars.BarAndDockingController(this.components);
        this.bottomDock = new DevExpress.XtraBars.BarDockControl();
        this.leftDock = new DevExpress.XtraBars.BarDockControl();
        this.rightDock = new DevExpress.XtraBars.BarDockControl();
        this.dockManager = new PriraTor.DockPanels.PriraTorDockManager(this.components);
        this.leftSideContainer = new DevExpress.XtraBars.Docking.DockPanel();
        this.navigatorDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
        this.navigatorContainer = new DevExpress.XtraBars.Docking.ControlContainer();
        this.navigatorControl = new PriraTor.DockSuite.NavigatorDockControl();
        this.bottomLeftContainer = new DevExpress.XtraBars.Docking.DockPanel();
        this.propertiesDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
        this.propertiesContainer = new DevExpress.XtraBars.Docking.ControlContainer();
        this.propertiesDockContent = new PriraTor.DockSuite.PropertiesDockContent();
        this.logDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
        this.logContainer = new DevExpress.XtraBars.Docking.ControlContainer();
        this.importStateControl = new ImportStateControl();
        this.smallImages = new DevExpress.Utils.ImageCollection(this.components);
        this.toolbarMenu = new DevExpress.XtraBars.BarSubItem();
        this.loadVersion13Item = new DevExpress.XtraBars.BarButtonItem();
        this.recentDatabasesItem = new DevExpress.XtraBars.BarButtonItem();
        this.tradeCountItem = new DevExpress.XtraBars.BarStaticItem();
        this.darkItem = new DevExpress.XtraBars.BarCheckItem();
        this.blueItem = new DevExpress.XtraBars.BarCheckItem();
        this.silver2010Item = new DevExpress.XtraBars.BarCheckItem();
        this.captureWorkspaceItem = new DevExpress.XtraBars.BarButtonItem();
        this.captureRegionItem = new DevExpress.XtraBars.BarButtonItem();
        this.screenshotMenu = new DevExpress.XtraBars.BarSubItem();
        this.captureWindowItem = new DevExpress.XtraBars.BarButtonItem();
        this.hideTrayIconItem = new DevExpress.XtraBars.BarButtonItem();
        this.frenchItem = new DevExpress.XtraBars.BarButtonItem();
        this.realDarkItem = new DevExpress.XtraBars.BarCheckItem();
        this.previousTabItem = new DevExpress.XtraBars.BarButtonItem();
        this.spanishItem = new DevExpress.XtraBars.BarButtonItem();
        this.largeImages = new DevExpress.Utils.ImageCollection(this.components);
        this.textEditRepository = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
        this.pictureRepository = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
        this.zoomSliderRepository = new DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar();
        this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
        this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
        this.screenCapture = new Namtuk.MyScreenCaptureNET(this.components);
        this.lookAndFeel = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
        this.documentManager = new DevExpress.XtraBars.Docking2010.DocumentManager(this.components);
        this.tabbedView = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.marqueeRepository)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.progressBarRepository)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarRepository)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.barController)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
        this.leftSideContainer.SuspendLayout();
        this.navigatorDockPanel.SuspendLayout();
        this.navigatorContainer.SuspendLayout();
        this.bottomLeftContainer.SuspendLayout();
        this.propertiesDockPanel.SuspendLayout();
        this.propertiesContainer.SuspendLayout();
        this.logDockPanel.SuspendLayout();
        this.logContainer.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.smallImages)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.largeImages)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditRepository)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.pictureRepository)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.zoomSliderRepository)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.documentManager)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.tabbedView)).BeginInit();
        this.SuspendLayout();
        // 
        // splashScreenManager
        // 
        splashScreenManager.ClosingDelay = 1000;
        // 
        // helpProvider
        // 
        resources.ApplyResources(this.helpProvider, "helpProvider");
        // 
        // barDockControlTop
        // 
        this.topDock.CausesValidation = false;
        resources.ApplyResources(this.topDock, "barDockControlTop");
        this.topDock.Manager = this.barManager;
        helpProvider.SetShowHelp(this.topDock, ((bool)(resources.GetObject("barDockControlTop.ShowHelp"))));
        // 
        // barManager
        // 
        this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
        this.layoutBar,
        this.statusBar});
        this.barManager.Controller = this.barController;
        this.barManager.DockControls.Add(this.topDock);
        this.barManager.DockControls.Add(this.bottomDock);
        this.barManager.DockControls.Add(this.leftDock);
        this.barManager.DockControls.Add(this.rightDock);
        this.barManager.DockManager = this.dockManager;
        this.barManager.Form = this;
        this.barManager.Images = this.smallImages;
        this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
        this.fileMenu,
        this.tradingMenu,
        this.importMenu,
        this.toolsMenu,
        this.windowMenu,
        this.toolbarMenu,
        this.helpMenu,
        this.closeAllItem,
        this.helpContentsItem,
        this.helpIndexItem,
        this.helpSearchItem,
        this.refreshItem,
        this.checkForUpdatesItem,
        this.settingsItem,
        this.backupItem,
        this.goToSiteItem,
        this.yourFeedbackItem,
        this.printItem,
        this.aboutItem,
        this.optionsItem,
        this.filterManagementItem,
        this.closeExpiredOptionsItem,
        this.maintainTagsItem,
        this.addNewTradeItem,
        this.splitInstrumentsItem,
        this.splitEventsItem,
        this.newDatabaseItem,
        this.openDatabaseItem,
        this.closeDatabaseItem,
        this.initialWizardItem,
        this.loadVersion13Item,
        this.recentDatabasesItem,
        this.exitItem,
        this.recentDatabasesMenu,
        this.tradesCountItem,
        this.progressItem,
        this.messageLevelItem,
        this.saveAsItem,
        this.noRecentDatabaseItem,
        this.quotesMenu,
        this.importQuotesItem,
        this.selectQuotesImportModuleItem,
        this.backupDatabaseItem,
        this.tradeCountItem,
        this.positionCountItem,
        this.zoomItem,
        this.languageMenu,
        this.hungarianCheckItem,
        this.englishCheckItem,
        this.statusItem,
        this.progressEditItem,
        this.germanCheckItem,
        this.skinMenu,
        this.darkItem,
        this.blueItem,
        this.silver2010Item,
        this.trayExitItem,
        this.captureWorkspaceItem,
        this.captureRegionItem,
        this.screenshotMenu,
        this.captureWindowItem,
        this.hideTrayIconItem,
        this.accountMenu,
        this.manageAccountsItem,
        this.pluginConfigItem,
        this.splitMenu,
        this.mergeDatabasesItem,
        this.mergeInstrumentsItem,
        this.frenchItem,
        this.assignOptionsSpreadsItem,
        this.realDarkItem,
        this.importIntradayQuotesItem,
        this.brokersMenu,
        this.oandaMenu,
        this.openOandaDemoAccountItem,
        this.openOandaLiveAccountItem,
        this.importTagsItem,
        this.licenseInfoItem,
        this.tradeDuplicatesItem,
        this.newDocumentItem,
        this.layoutMenu,
        this.saveLayoutAsItem,
        this.previousTabItem,
        this.loadLayoutMenu,
        this.nextTabItem,
        this.manageLayoutsItem,
        this.saveOldLayoutItem,
        this.exportLayoutItem,
        this.resetPanelsItem,
        this.checkDatabaseConsistencyItem,
        this.tradingToolsMenu,
        this.customPositionAssignmentItem,
        this.spanishItem,
        this.spanishCheckItem});
        this.barManager.LargeImages = this.largeImages;
        this.barManager.MainMenu = this.layoutBar;
        this.barManager.MaxItemId = 128;
        ((DevExpress.XtraEditors.Container.ComponentEditorContainer)(this.barManager)).RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
        this.progressBarRepository,
        this.zoomTrackBarRepository,
        this.textEditRepository,
        this.marqueeRepository,
        this.pictureRepository,
        this.zoomSliderRepository});
        this.barManager.StatusBar = this.statusBar;
        // 
        // barMainMenu
        // 
        this.layoutBar.BarName = "Main menu";
        this.layoutBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
        this.layoutBar.DockCol = 0;
        this.layoutBar.DockRow = 0;
        this.layoutBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
        this.layoutBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.fileMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.accountMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.tradingMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.importMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.quotesMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.tradingToolsMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.layoutMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.toolsMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.windowMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.helpMenu)});

        this.layoutBar.OptionsBar.AllowQuickCustomization = false;
        this.layoutBar.OptionsBar.DisableClose = true;
        this.layoutBar.OptionsBar.DisableCustomization = true;
        this.layoutBar.OptionsBar.DrawDragBorder = false;
        this.layoutBar.OptionsBar.UseWholeRow = true;
        resources.ApplyResources(this.layoutBar, "barMainMenu");
        // 
        // barSubItemFile
        // 
        resources.ApplyResources(this.fileMenu, "barSubItemFile");
        this.fileMenu.Id = 1;

        this.fileMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.newDatabaseItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.openDatabaseItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.closeDatabaseItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.backupDatabaseItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.mergeDatabasesItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.saveAsItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.initialWizardItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.recentDatabasesMenu, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.exitItem, true)});

        this.fileMenu.Name = "barSubItemFile";
        // 
        // barButtonItemNewDatabase
        // 
        resources.ApplyResources(this.newDatabaseItem, "barButtonItemNewDatabase");
        this.newDatabaseItem.Id = 34;
        this.newDatabaseItem.ImageOptions.ImageIndex = 21;
        this.newDatabaseItem.Name = "barButtonItemNewDatabase";
        this.newDatabaseItem.ItemClick += (s, e) =>
        {

            using (var dlg = new NewDatabaseDialog())
            {
                var result = dlg.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    UiFeedbackHost.ClearFeedbackMessages();
                    var path = dlg.GetDatabasePath();
                    var newTitle = dlg.GetDatabaseName();
                    AppState.CreateNewDatabase(path, newTitle);
                }
            }
            RefreshStatusBar();
        };
        // 
        // barButtonItemOpenDatabase
        // 
        resources.ApplyResources(this.openDatabaseItem, "barButtonItemOpenDatabase");
        this.openDatabaseItem.Id = 35;
        this.openDatabaseItem.ImageOptions.ImageIndex = 24;
        this.openDatabaseItem.Name = "barButtonItemOpenDatabase";
        this.openDatabaseItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnOpenDatabaseClick);
        // 
        // barButtonItemCloseDatabase
        // 
        resources.ApplyResources(this.closeDatabaseItem, "barButtonItemCloseDatabase");
        this.closeDatabaseItem.Id = 36;
        this.closeDatabaseItem.ImageOptions.ImageIndex = 22;
        this.closeDatabaseItem.Name = "barButtonItemCloseDatabase";
        this.closeDatabaseItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCloseDatabaseClick);
        // 
        // barButtonItemBackup
        // 
        resources.ApplyResources(this.backupDatabaseItem, "barButtonItemBackup");
        this.backupDatabaseItem.Id = 52;
        this.backupDatabaseItem.ImageOptions.ImageIndex = 11;
        this.backupDatabaseItem.Name = "barButtonItemBackup";
        this.backupDatabaseItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnBackupDatabaseClick);
        // 
        // barButtonItemMergeDatabases
        // 
        resources.ApplyResources(this.mergeDatabasesItem, "barButtonItemMergeDatabases");
        this.mergeDatabasesItem.Id = 89;
        this.mergeDatabasesItem.ImageOptions.ImageIndex = 10;
        this.mergeDatabasesItem.Name = "barButtonItemMergeDatabases";
        this.mergeDatabasesItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.mergeDatabasesItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnEmptyClick);
        // 
        // barButtonItemSaveAs
        // 
        resources.ApplyResources(this.saveAsItem, "barButtonItemSaveAs");
        this.saveAsItem.Id = 46;
        this.saveAsItem.ImageOptions.ImageIndex = 14;
        this.saveAsItem.Name = "barButtonItemSaveAs";
        this.saveAsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.SaveDatabaseAs(); });
        // 
        // barButtonItemInitialWizard
        // 
        resources.ApplyResources(this.initialWizardItem, "barButtonItemInitialWizard");
        this.initialWizardItem.Id = 37;
        this.initialWizardItem.ImageOptions.ImageIndex = 37;
        this.initialWizardItem.Name = "barButtonItemInitialWizard";
        this.initialWizardItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnInitialWizardClick);
        // 
        // barSubItemRecentDatabases
        // 
        resources.ApplyResources(this.recentDatabasesMenu, "barSubItemRecentDatabases");
        this.recentDatabasesMenu.Id = 42;
        this.recentDatabasesMenu.ImageOptions.ImageIndex = 25;
        this.recentDatabasesMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.noRecentDatabaseItem)});
        this.recentDatabasesMenu.Name = "barSubItemRecentDatabases";
        this.recentDatabasesMenu.Popup += new System.EventHandler(RebuildRecentFilesMenu);
        // 
        // barButtonItemNoRecentDb
        // 
        resources.ApplyResources(this.noRecentDatabaseItem, "barButtonItemNoRecentDb");
        this.noRecentDatabaseItem.Id = 47;
        this.noRecentDatabaseItem.Name = "barButtonItemNoRecentDb";
        // 
        // barButtonItemExit
        // 
        resources.ApplyResources(this.exitItem, "barButtonItemExit");
        this.exitItem.Id = 41;
        this.exitItem.ImageOptions.ImageIndex = 17;
        this.exitItem.Name = "barButtonItemExit";
        this.exitItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnExitClick);
        // 
        // barSubItemAccount
        // 
        resources.ApplyResources(this.accountMenu, "barSubItemAccount");
        this.accountMenu.Id = 82;
        this.accountMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.manageAccountsItem)});
        this.accountMenu.Name = "barSubItemAccount";
        this.accountMenu.Popup += new System.EventHandler(this.BuildAccountMenu);
        // 
        // barButtonItem2
        // 
        resources.ApplyResources(this.manageAccountsItem, "barButtonItem2");
        this.manageAccountsItem.Id = 83;
        this.manageAccountsItem.ImageOptions.ImageIndex = 23;
        this.manageAccountsItem.Name = "barButtonItem2";
        this.manageAccountsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnManageAccountsClick);
        // 
        // barSubItemTrading
        // 
        resources.ApplyResources(this.tradingMenu, "barSubItemTrading");
        this.tradingMenu.Id = 2;
        this.tradingMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.addNewTradeItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.licenseInfoItem)});
        this.tradingMenu.Name = "barSubItemTrading";
        // 
        // barButtonItemAddNewTrade
        // 
        resources.ApplyResources(this.addNewTradeItem, "barButtonItemAddNewTrade");
        this.addNewTradeItem.Id = 28;
        this.addNewTradeItem.ImageOptions.ImageIndex = 40;
        this.addNewTradeItem.Name = "barButtonItemAddNewTrade";
        this.addNewTradeItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnAddNewTradeClick);
        // 
        // barButtonItem6
        // 
        resources.ApplyResources(this.licenseInfoItem, "barButtonItem6");
        this.licenseInfoItem.Id = 107;
        this.licenseInfoItem.Name = "barButtonItem6";
        this.licenseInfoItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        // 
        // barSubItemImport
        // 
        resources.ApplyResources(this.importMenu, "barSubItemImport");
        this.importMenu.Id = 3;
        this.importMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.pluginConfigItem)});
        this.importMenu.Name = "barSubItemImport";
        this.importMenu.Popup += new System.EventHandler(this.RebuildImportMenu);
        // 
        // barButtonItem3
        // 
        resources.ApplyResources(this.pluginConfigItem, "barButtonItem3");
        this.pluginConfigItem.Id = 86;
        this.pluginConfigItem.Name = "barButtonItem3";
        // 
        // barSubItemQuotes
        // 
        resources.ApplyResources(this.quotesMenu, "barSubItemQuotes");
        this.quotesMenu.Id = 49;
        this.quotesMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.importQuotesItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.importIntradayQuotesItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.selectQuotesImportModuleItem, true)});
        this.quotesMenu.Name = "barSubItemQuotes";
        this.quotesMenu.Popup += new System.EventHandler(this.UpdateDownloadCaptions);
        // 
        // barButtonItemQuotesImport
        // 
        resources.ApplyResources(this.importQuotesItem, "barButtonItemQuotesImport");
        this.importQuotesItem.Id = 50;
        this.importQuotesItem.ImageOptions.ImageIndex = 1;
        this.importQuotesItem.Name = "barButtonItemQuotesImport";
        this.importQuotesItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnDownloadHistoryClick);
        // 
        // barButtonItemQuotesImportIntraday
        // 
        resources.ApplyResources(this.importIntradayQuotesItem, "barButtonItemQuotesImportIntraday");
        this.importIntradayQuotesItem.Id = 99;
        this.importIntradayQuotesItem.ImageOptions.ImageIndex = 1;
        this.importIntradayQuotesItem.Name = "barButtonItemQuotesImportIntraday";
        this.importIntradayQuotesItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.importIntradayQuotesItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnDownloadIntradayClick);
        // 
        // barButtonItemSelectQuotesImportModule
        // 
        resources.ApplyResources(this.selectQuotesImportModuleItem, "barButtonItemSelectQuotesImportModule");
        this.selectQuotesImportModuleItem.Id = 51;
        this.selectQuotesImportModuleItem.ImageOptions.ImageIndex = 2;
        this.selectQuotesImportModuleItem.Name = "barButtonItemSelectQuotesImportModule";
        this.selectQuotesImportModuleItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnSetupHistoricalClick);
        // 
        // barSubItemTradingTools
        // 
        resources.ApplyResources(this.tradingToolsMenu, "barSubItemTradingTools");
        this.tradingToolsMenu.Id = 124;
        this.tradingToolsMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.closeExpiredOptionsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.assignOptionsSpreadsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.maintainTagsItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.importTagsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.customPositionAssignmentItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.splitMenu, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.mergeInstrumentsItem)});

        this.tradingToolsMenu.Name = "barSubItemTradingTools";
        // 
        // barButtonItemClosexpiredOptions
        // 
        resources.ApplyResources(this.closeExpiredOptionsItem, "barButtonItemClosexpiredOptions");
        this.closeExpiredOptionsItem.Id = 24;
        this.closeExpiredOptionsItem.ImageOptions.ImageIndex = 13;
        this.closeExpiredOptionsItem.Name = "barButtonItemClosexpiredOptions";
        this.closeExpiredOptionsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            using (ExpiredOptionsForm dlg = AppState.Resolve<ExpiredOptionsForm>())
                dlg.ShowDialog();
        });
        // 
        // barButtonItemAssignOptionsSpreads
        // 
        resources.ApplyResources(this.assignOptionsSpreadsItem, "barButtonItemAssignOptionsSpreads");
        this.assignOptionsSpreadsItem.Id = 93;
        this.assignOptionsSpreadsItem.ImageOptions.ImageIndex = 8;
        this.assignOptionsSpreadsItem.Name = "barButtonItemAssignOptionsSpreads";
        this.assignOptionsSpreadsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnAssignOptionsSpreadsClick);
        // 
        // barButtonItemMaintainTags
        // 
        resources.ApplyResources(this.maintainTagsItem, "barButtonItemMaintainTags");
        this.maintainTagsItem.Id = 25;
        this.maintainTagsItem.ImageOptions.ImageIndex = 27;
        this.maintainTagsItem.Name = "barButtonItemMaintainTags";
        this.maintainTagsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnManageTagsClick);
        // 
        // barButtonItem5
        // 
        resources.ApplyResources(this.importTagsItem, "barButtonItem5");
        this.importTagsItem.Id = 106;
        this.importTagsItem.ImageOptions.ImageIndex = 26;
        this.importTagsItem.Name = "barButtonItem5";
        this.importTagsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ImportTagFilters);
        // 
        // barButtonItem13
        // 
        resources.ApplyResources(this.customPositionAssignmentItem, "barButtonItem13");
        this.customPositionAssignmentItem.Id = 125;
        this.customPositionAssignmentItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem13.ImageOptions.SvgImage")));
        this.customPositionAssignmentItem.Name = "barButtonItem13";
        this.customPositionAssignmentItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            using (var dlg = container.Resolve<CustomPositionAssignmentForm>()) dlg.ShowDialog();
        });
        // 
        // barSubItem5
        // 
        resources.ApplyResources(this.splitMenu, "barSubItem5");
        this.splitMenu.Id = 88;
        this.splitMenu.ImageOptions.ImageIndex = 9;
        this.splitMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.splitInstrumentsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.splitEventsItem)});
        this.splitMenu.Name = "barSubItem5";
        // 
        // barButtonItemSplitInstruments
        // 
        resources.ApplyResources(this.splitInstrumentsItem, "barButtonItemSplitInstruments");
        this.splitInstrumentsItem.Id = 32;
        this.splitInstrumentsItem.ImageOptions.ImageIndex = 9;
        this.splitInstrumentsItem.Name = "barButtonItemSplitInstruments";
        this.splitInstrumentsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnSplitPriceClick);
        // 
        // barButtonItemSplitEvents
        // 
        resources.ApplyResources(this.splitEventsItem, "barButtonItemSplitEvents");
        this.splitEventsItem.Id = 33;
        this.splitEventsItem.Name = "barButtonItemSplitEvents";
        this.splitEventsItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        // 
        // barButtonItemMerge
        // 
        resources.ApplyResources(this.mergeInstrumentsItem, "barButtonItemMerge");
        this.mergeInstrumentsItem.Id = 90;
        this.mergeInstrumentsItem.ImageOptions.ImageIndex = 44;
        this.mergeInstrumentsItem.Name = "barButtonItemMerge";
        this.mergeInstrumentsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnMergeInstrumentsClick);
        // 
        // barSubItemLayout
        // 
        resources.ApplyResources(this.layoutMenu, "barSubItemLayout");
        this.layoutMenu.Id = 114;
        this.layoutMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.saveLayoutAsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.exportLayoutItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.resetPanelsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.manageLayoutsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.loadLayoutMenu, true)});
        this.layoutMenu.Name = "barSubItemLayout";
        // 
        // barButtonItemLayoutSaveAs
        // 
        resources.ApplyResources(this.saveLayoutAsItem, "barButtonItemLayoutSaveAs");
        this.saveLayoutAsItem.Id = 115;
        this.saveLayoutAsItem.Name = "barButtonItemLayoutSaveAs";
        this.saveLayoutAsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.EditPresets);
        // 
        // barButtonItem8
        // 
        resources.ApplyResources(this.exportLayoutItem, "barButtonItem8");
        this.exportLayoutItem.Id = 121;
        this.exportLayoutItem.Name = "barButtonItem8";
        this.exportLayoutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.FileName = "Layout.xml";
                dlg.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    var path = dlg.FileName;
                    AppState.ExportSavedLayout(path);
                }
            }
        });
        // 
        // barButtonItem11
        // 
        resources.ApplyResources(this.resetPanelsItem, "barButtonItem11");
        this.resetPanelsItem.Id = 122;
        this.resetPanelsItem.Name = "barButtonItem11";
        this.resetPanelsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            if (propertiesContainer != null && !propertiesContainer.IsDisposed)
            {
                propertiesContainer.Controls.Remove(propertiesDockContent);
            }
            if (logContainer != null && !logContainer.IsDisposed)
            {
                logContainer.Controls.Remove(importStateControl);
            }
            if (propertiesDockPanel != null)
            {
                propertiesDockPanel.ControlContainer.Controls.Remove(propertiesDockContent);
            }
            if (logDockPanel != null)
            {
                logDockPanel.ControlContainer.Controls.Remove(importStateControl);
            }
            OnDockPanelClosed(navigatorDockPanel);
            OnDockPanelClosed(propertiesDockPanel);
            OnDockPanelClosed(logDockPanel);
            OnDockPanelClosed(bottomLeftContainer);
            OnDockPanelClosed(leftSideContainer);

            var c = new PriraTor.DockSuite.NavigatorDockControl();
            this.navigatorDockPanel = dockManager.AddPanel(DevExpress.XtraBars.Docking.DockingStyle.Left);
            this.navigatorDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
            this.navigatorDockPanel.ID = new System.Guid("84958072-3ef1-47c5-9c79-8e0f622c81c6");
            this.navigatorDockPanel.Name = "dockPanelNavigator";
            this.navigatorDockPanel.Options.AllowDockBottom = false;
            this.navigatorDockPanel.Options.AllowDockRight = false;
            this.navigatorDockPanel.Options.AllowFloating = false;
            this.navigatorDockPanel.Options.FloatOnDblClick = false;
            this.navigatorDockPanel.Options.ShowCloseButton = false;
            this.navigatorDockPanel.Options.ShowMaximizeButton = false;
            this.navigatorDockPanel.ControlContainer.Controls.Add(c);
            this.navigatorDockPanel.TabText = StringResources.GetNgNavigator();
            this.navigatorDockPanel.Text = this.navigatorDockPanel.TabText;
            c.Dock = System.Windows.Forms.DockStyle.Fill;

            this.propertiesDockPanel = this.navigatorDockPanel.AddPanel();
            this.propertiesDockPanel.TabText = StringResources.GetNgProperties();
            this.propertiesDockPanel.Text = this.propertiesDockPanel.TabText;
            this.propertiesDockPanel.ID = new System.Guid("b8e982db-b6e0-4c51-b58a-efeeca2bb331");
            this.propertiesDockPanel.Name = "dockPanelProperties";
            this.propertiesDockPanel.Options.AllowDockRight = false;
            this.propertiesDockPanel.Options.AllowDockTop = false;
            this.propertiesDockPanel.Options.AllowFloating = false;
            this.propertiesDockPanel.Options.ShowCloseButton = false;
            this.propertiesDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;

            if (propertiesDockContent == null || propertiesDockContent.IsDisposed)
            {
                propertiesDockContent = new PriraTor.DockSuite.PropertiesDockContent();

                AppState.InitializePropertiesDock(propertiesDockContent);

            }

            this.propertiesDockPanel.Controls.Add(propertiesDockContent);
            propertiesDockContent.Dock = System.Windows.Forms.DockStyle.Fill;

            this.logDockPanel = this.propertiesDockPanel.AddPanel();
            this.logDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.logDockPanel.ID = new System.Guid("7946df12-f854-4183-9e31-f1390732d219");
            this.logDockPanel.Name = "dockPanelLog";
            this.logDockPanel.Options.AllowDockBottom = false;
            this.logDockPanel.Options.AllowDockRight = false;
            this.logDockPanel.Options.AllowDockTop = false;
            this.logDockPanel.Options.AllowFloating = false;
            this.logDockPanel.Options.FloatOnDblClick = false;
            this.logDockPanel.Options.ShowCloseButton = false;
            this.logDockPanel.Options.ShowMaximizeButton = false;
            this.logDockPanel.TabText = "Log";
            this.logDockPanel.Text = this.logDockPanel.TabText;

            if (importStateControl == null || importStateControl.IsDisposed)
            {
                importStateControl = new ImportStateControl();
            }
            this.logDockPanel.Controls.Add(importStateControl);
            importStateControl.Dock = System.Windows.Forms.DockStyle.Fill;

            this.logDockPanel.ParentPanel.Tabbed = true;

        });
        // 
        // barButtonItemManage
        // 
        resources.ApplyResources(this.manageLayoutsItem, "barButtonItemManage");
        this.manageLayoutsItem.Id = 119;
        this.manageLayoutsItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItemManage.ImageOptions.SvgImage")));
        this.manageLayoutsItem.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
        this.manageLayoutsItem.Name = "barButtonItemManage";
        this.manageLayoutsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ShowLayoutEditor);
        // 
        // barSubItemLoad
        // 
        resources.ApplyResources(this.loadLayoutMenu, "barSubItemLoad");
        this.loadLayoutMenu.Id = 117;
        this.loadLayoutMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.nextTabItem)});
        this.loadLayoutMenu.Name = "barSubItemLoad";
        this.loadLayoutMenu.Popup += new System.EventHandler(this.RebuildLayoutMenu);
        // 
        // barButtonItem10
        // 
        resources.ApplyResources(this.nextTabItem, "barButtonItem10");
        this.nextTabItem.Id = 118;
        this.nextTabItem.Name = "barButtonItem10";
        // 
        // barSubItemTools
        // 
        resources.ApplyResources(this.toolsMenu, "barSubItemTools");
        this.toolsMenu.Id = 4;
        this.toolsMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.optionsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.filterManagementItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.checkDatabaseConsistencyItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.tradeDuplicatesItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.saveOldLayoutItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.languageMenu, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.skinMenu)});
        this.toolsMenu.Name = "barSubItemTools";
        // 
        // barButtonItemOptions
        // 
        resources.ApplyResources(this.optionsItem, "barButtonItemOptions");
        this.optionsItem.Id = 22;
        this.optionsItem.ImageOptions.ImageIndex = 6;
        this.optionsItem.Name = "barButtonItemOptions";
        this.optionsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnSettingsClick);
        // 
        // barButtonItemFilterManagement
        // 
        resources.ApplyResources(this.filterManagementItem, "barButtonItemFilterManagement");
        this.filterManagementItem.Id = 23;
        this.filterManagementItem.ImageOptions.ImageIndex = 28;
        this.filterManagementItem.Name = "barButtonItemFilterManagement";
        this.filterManagementItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnFilterClick);
        // 
        // barButtonItem12
        // 
        resources.ApplyResources(this.checkDatabaseConsistencyItem, "barButtonItem12");
        this.checkDatabaseConsistencyItem.Id = 123;
        this.checkDatabaseConsistencyItem.Name = "barButtonItem12";
        this.checkDatabaseConsistencyItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            PriraTor.Framework.ServiceModel.IDatabaseConsistencyChecker distinctBroker = container.Resolve<PriraTor.Framework.ServiceModel.IDatabaseConsistencyChecker>();
            distinctBroker.Run();
        });
        // 
        // barButtonItemTradeDuplicates
        // 
        resources.ApplyResources(this.tradeDuplicatesItem, "barButtonItemTradeDuplicates");
        this.tradeDuplicatesItem.Id = 108;
        this.tradeDuplicatesItem.Name = "barButtonItemTradeDuplicates";
        this.tradeDuplicatesItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.tradeDuplicatesItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnTradeDuplicatesClick);
        // 
        // barButtonItemSaveOldLayout
        // 
        resources.ApplyResources(this.saveOldLayoutItem, "barButtonItemSaveOldLayout");
        this.saveOldLayoutItem.Id = 120;
        this.saveOldLayoutItem.Name = "barButtonItemSaveOldLayout";
        this.saveOldLayoutItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.saveOldLayoutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportLayout);
        // 
        // barSubItemLanguage
        // 
        resources.ApplyResources(this.languageMenu, "barSubItemLanguage");
        this.languageMenu.Id = 58;
        this.languageMenu.ImageOptions.ImageIndex = 5;
        this.languageMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.englishCheckItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.germanCheckItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.hungarianCheckItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.spanishCheckItem)});
        this.languageMenu.Name = "barSubItemLanguage";
        this.languageMenu.Popup += new System.EventHandler(UpdateLanguageChecks);
        // 
        // barCheckItemEnglish
        // 
        resources.ApplyResources(this.englishCheckItem, "barCheckItemEnglish");
        this.englishCheckItem.Id = 62;
        this.englishCheckItem.ImageOptions.ImageIndex = 20;
        this.englishCheckItem.Name = "barCheckItemEnglish";
        this.englishCheckItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnEnglishClick);
        // 
        // barCheckItemDeutsch
        // 
        resources.ApplyResources(this.germanCheckItem, "barCheckItemDeutsch");
        this.germanCheckItem.Id = 70;
        this.germanCheckItem.ImageOptions.ImageIndex = 18;
        this.germanCheckItem.Name = "barCheckItemDeutsch";
        this.germanCheckItem.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(OnGermanClick);
        // 
        // barCheckItemHungarian
        // 
        resources.ApplyResources(this.hungarianCheckItem, "barCheckItemHungarian");
        this.hungarianCheckItem.Id = 61;
        this.hungarianCheckItem.ImageOptions.ImageIndex = 19;
        this.hungarianCheckItem.Name = "barCheckItemHungarian";
        this.hungarianCheckItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            if (busyScope.Current == false)
            {
                AppState.ChangeLanguage(new System.Globalization.CultureInfo("hu-HU"));
                hungarianCheckItem.Checked = true;
            }
        });
        // 
        // barCheckItemSpanish
        // 
        resources.ApplyResources(this.spanishCheckItem, "barCheckItemSpanish");
        this.spanishCheckItem.Id = 127;
        this.spanishCheckItem.ImageOptions.ImageIndex = 50;
        this.spanishCheckItem.Name = "barCheckItemSpanish";
        this.spanishCheckItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.spanishCheckItem.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(OnSpanishClick);
        // 
        // barSubItem3
        // 
        resources.ApplyResources(this.skinMenu, "barSubItem3");
        this.skinMenu.Id = 71;
        this.skinMenu.ImageOptions.ImageIndex = 45;
        this.skinMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.newDocumentItem)});
        this.skinMenu.Name = "barSubItem3";
        // 
        // barButtonItem7
        // 
        resources.ApplyResources(this.newDocumentItem, "barButtonItem7");
        this.newDocumentItem.Id = 109;
        this.newDocumentItem.Name = "barButtonItem7";
        this.newDocumentItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        // 
        // barSubItemWindow
        // 
        resources.ApplyResources(this.windowMenu, "barSubItemWindow");
        this.windowMenu.Id = 5;
        this.windowMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.closeAllItem)});
        this.windowMenu.Name = "barSubItemWindow";
        this.windowMenu.Popup += new System.EventHandler(this.RebuildWindowsMenu);
        // 
        // barButtonItemCloseAll
        // 
        resources.ApplyResources(this.closeAllItem, "barButtonItemCloseAll");
        this.closeAllItem.Id = 9;
        this.closeAllItem.ImageOptions.ImageIndex = 42;
        this.closeAllItem.Name = "barButtonItemCloseAll";
        this.closeAllItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.DockingService.CloseAllDocuments(); });
        // 
        // barSubItemHelp
        // 
        resources.ApplyResources(this.helpMenu, "barSubItemHelp");
        this.helpMenu.Id = 8;
        this.helpMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.helpContentsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.helpIndexItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.helpSearchItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.brokersMenu, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.refreshItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.checkForUpdatesItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.settingsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.backupItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.trayExitItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.goToSiteItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.yourFeedbackItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.printItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.aboutItem, true)});
        this.helpMenu.Name = "barSubItemHelp";
        this.helpMenu.Popup += new System.EventHandler((s, e) =>
        {
            var status = licenseService.CurrentLicensingState;
            switch (status)
            {
                case PriraTor.Common.License.LicensingState.PossiblyActivated:
                case PriraTor.Common.License.LicensingState.Trial:
                    refreshItem.Enabled = true;
                    break;
                default:
                    refreshItem.Enabled = false;
                    break;
            }
        });
        // 
        // barButtonItemContents
        // 
        resources.ApplyResources(this.helpContentsItem, "barButtonItemContents");
        this.helpContentsItem.Id = 10;
        this.helpContentsItem.ImageOptions.ImageIndex = 29;
        this.helpContentsItem.Name = "barButtonItemContents";
        this.helpContentsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnHelpContentsClick);
        // 
        // barButtonItemIndex
        // 
        resources.ApplyResources(this.helpIndexItem, "barButtonItemIndex");
        this.helpIndexItem.Id = 11;
        this.helpIndexItem.ImageOptions.ImageIndex = 34;
        this.helpIndexItem.Name = "barButtonItemIndex";
        this.helpIndexItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnHelpIndexClick);
        // 
        // barButtonItemSearch
        // 
        resources.ApplyResources(this.helpSearchItem, "barButtonItemSearch");
        this.helpSearchItem.Id = 12;
        this.helpSearchItem.Name = "barButtonItemSearch";
        this.helpSearchItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.helpSearchItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
        });
        // 
        // barSubItem4
        // 
        resources.ApplyResources(this.brokersMenu, "barSubItem4");
        this.brokersMenu.Id = 100;
        this.brokersMenu.ImageOptions.ImageIndex = 36;
        this.brokersMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.oandaMenu)});
        this.brokersMenu.Name = "barSubItem4";
        // 
        // barSubItem6
        // 
        resources.ApplyResources(this.oandaMenu, "barSubItem6");
        this.oandaMenu.Id = 101;
        this.oandaMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.openOandaDemoAccountItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.openOandaLiveAccountItem)});
        this.oandaMenu.Name = "barSubItem6";
        // 
        // barButtonItemOpenOandaDemoAccount
        // 
        resources.ApplyResources(this.openOandaDemoAccountItem, "barButtonItemOpenOandaDemoAccount");
        this.openOandaDemoAccountItem.Id = 102;
        this.openOandaDemoAccountItem.Name = "barButtonItemOpenOandaDemoAccount";
        this.openOandaDemoAccountItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.OpenBrokerRegistration(false); });
        // 
        // barButtonItemOpenOandaLiveAccount
        // 
        resources.ApplyResources(this.openOandaLiveAccountItem, "barButtonItemOpenOandaLiveAccount");
        this.openOandaLiveAccountItem.Id = 103;
        this.openOandaLiveAccountItem.Name = "barButtonItemOpenOandaLiveAccount";
        this.openOandaLiveAccountItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.OpenBrokerRegistration(true); });
        // 
        // barButtonItemStartTrial
        // 
        resources.ApplyResources(this.refreshItem, "barButtonItemStartTrial");
        this.refreshItem.Id = 13;
        this.refreshItem.ImageOptions.ImageIndex = 35;
        this.refreshItem.Name = "barButtonItemStartTrial";
        this.refreshItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            using (var dlg = new LicenseActivationDialog(licenseService))
            {
                this.licenseService.Validate();
                dlg.ShowDialog(this);
            }
        });
        // 
        // barButtonItemCheckForUpdates
        // 
        resources.ApplyResources(this.checkForUpdatesItem, "barButtonItemCheckForUpdates");
        this.checkForUpdatesItem.Id = 14;
        this.checkForUpdatesItem.ImageOptions.ImageIndex = 39;
        this.checkForUpdatesItem.Name = "barButtonItemCheckForUpdates";
        this.checkForUpdatesItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCheckForUpdatesClick);
        // 
        // barButtonItemValidate
        // 
        resources.ApplyResources(this.settingsItem, "barButtonItemValidate");
        this.settingsItem.Id = 15;
        this.settingsItem.ImageOptions.ImageIndex = 31;
        this.settingsItem.Name = "barButtonItemValidate";
        this.settingsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnBackgroundRefreshClick);
        // 
        // barButtonItemRegister
        // 
        resources.ApplyResources(this.backupItem, "barButtonItemRegister");
        this.backupItem.Id = 16;
        this.backupItem.ImageOptions.ImageIndex = 33;
        this.backupItem.Name = "barButtonItemRegister";
        this.backupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnLicenseClick);
        // 
        // barButtonItemManageLicense
        // 
        resources.ApplyResources(this.trayExitItem, "barButtonItemManageLicense");
        this.trayExitItem.Id = 76;
        this.trayExitItem.ImageOptions.ImageIndex = 4;
        this.trayExitItem.Name = "barButtonItemManageLicense";
        this.trayExitItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ShowLicenseDialog);
        // 
        // barButtonItemGotoSite
        // 
        resources.ApplyResources(this.goToSiteItem, "barButtonItemGotoSite");
        this.goToSiteItem.Id = 17;
        this.goToSiteItem.ImageOptions.ImageIndex = 15;
        this.goToSiteItem.Name = "barButtonItemGotoSite";
        this.goToSiteItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.OpenWebsite(); });
        // 
        // barButtonItemYourFeedback
        // 
        resources.ApplyResources(this.yourFeedbackItem, "barButtonItemYourFeedback");
        this.yourFeedbackItem.Id = 18;
        this.yourFeedbackItem.ImageOptions.ImageIndex = 38;
        this.yourFeedbackItem.Name = "barButtonItemYourFeedback";
        this.yourFeedbackItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.SendSupportMail(); });
        // 
        // barButtonItemPurchase
        // 
        resources.ApplyResources(this.printItem, "barButtonItemPurchase");
        this.printItem.Id = 19;
        this.printItem.ImageOptions.ImageIndex = 7;
        this.printItem.Name = "barButtonItemPurchase";
        this.printItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnMaintenanceClick);
        // 
        // barButtonItemAbout
        // 
        resources.ApplyResources(this.aboutItem, "barButtonItemAbout");
        this.aboutItem.Id = 20;
        this.aboutItem.ImageOptions.ImageIndex = 0;
        this.aboutItem.Name = "barButtonItemAbout";
        this.aboutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnAboutClick);
        // 
        // barStatusBar
        // 
        this.statusBar.BarName = "Status bar";
        this.statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
        this.statusBar.DockCol = 0;
        this.statusBar.DockRow = 0;
        this.statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
        this.statusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.progressEditItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.statusItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.tradesCountItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.positionCountItem),
        new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, this.progressItem, "", false, true, true, 213),
        new DevExpress.XtraBars.LinkPersistInfo(this.zoomItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.messageLevelItem)});
        this.statusBar.OptionsBar.AllowQuickCustomization = false;
        this.statusBar.OptionsBar.DrawDragBorder = false;
        this.statusBar.OptionsBar.UseWholeRow = true;
        resources.ApplyResources(this.statusBar, "barStatus");
        // 
        // barEditItem1
        // 
        resources.ApplyResources(this.progressEditItem, "barEditItem1");
        this.progressEditItem.Edit = this.marqueeRepository;
        this.progressEditItem.Id = 66;
        this.progressEditItem.Name = "barEditItem1";
        // 
        // repositoryItemMarqueeProgressBar1
        // 
        this.marqueeRepository.Name = "repositoryItemMarqueeProgressBar1";
        // 
        // barStaticItemLicenseState
        // 
        resources.ApplyResources(this.statusItem, "barStaticItemLicenseState");
        this.statusItem.Id = 64;
        this.statusItem.Name = "barStaticItemLicenseState";
        // 
        // barStaticItemTradesCount
        // 
        resources.ApplyResources(this.tradesCountItem, "barStaticItemTradesCount");
        this.tradesCountItem.Id = 43;
        this.tradesCountItem.Name = "barStaticItemTradesCount";
        // 
        // barStaticItemPositions
        // 
        resources.ApplyResources(this.positionCountItem, "barStaticItemPositions");
        this.positionCountItem.Id = 54;
        this.positionCountItem.Name = "barStaticItemPositions";
        // 
        // barEditItemProgress
        // 
        this.progressItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
        resources.ApplyResources(this.progressItem, "barEditItemProgress");
        this.progressItem.Edit = this.progressBarRepository;
        this.progressItem.EditValue = 30;
        this.progressItem.Id = 44;
        this.progressItem.Name = "barEditItemProgress";
        this.progressItem.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
        this.progressItem.Visibility = DevExpress.XtraBars.BarItemVisibility.OnlyInCustomizing;
        // 
        // repositoryItemProgressBarProgress
        // 
        this.progressBarRepository.Name = "repositoryItemProgressBarProgress";
        this.progressBarRepository.Step = 1;
        // 
        // barEditItemZoom
        // 
        this.zoomItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
        resources.ApplyResources(this.zoomItem, "barEditItemZoom");
        this.zoomItem.Edit = this.zoomTrackBarRepository;
        this.zoomItem.Id = 55;
        this.zoomItem.ItemClickFireMode = DevExpress.XtraBars.BarItemEventFireMode.Immediate;
        this.zoomItem.Name = "barEditItemZoom";
        this.zoomItem.EditValueChanged += new System.EventHandler(this.OnZoomChanged);
        // 
        // repositoryItemZoomTrackBar
        // 
        this.zoomTrackBarRepository.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("repositoryItemZoomTrackBar.Appearance.BackColor")));
        this.zoomTrackBarRepository.Appearance.BackColor2 = ((System.Drawing.Color)(resources.GetObject("repositoryItemZoomTrackBar.Appearance.BackColor2")));
        this.zoomTrackBarRepository.Appearance.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("repositoryItemZoomTrackBar.Appearance.GradientMode")));
        this.zoomTrackBarRepository.Appearance.Options.UseBackColor = true;
        this.zoomTrackBarRepository.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
        this.zoomTrackBarRepository.Maximum = 500;
        this.zoomTrackBarRepository.Middle = 275;
        this.zoomTrackBarRepository.Minimum = 50;
        this.zoomTrackBarRepository.Name = "repositoryItemZoomTrackBar";
        this.zoomTrackBarRepository.ValueChanged += new System.EventHandler((s, e) =>
            {
                if (AppState.DockingService.GetActiveDocument().SupportZoom)
                {
                    if (s is DevExpress.XtraEditors.ZoomTrackBarControl zoomTrackBar)
                    {
                        AppState.DockingService.GetActiveDocument().Zoom = System.Convert.ToSingle(((DevExpress.XtraEditors.TrackBarControl)zoomTrackBar).Value) / 100;
                        zoomItem.Caption = "" + ((DevExpress.XtraEditors.TrackBarControl)zoomTrackBar).Value + "%";
                    }
                }
            });
        // 
        // barButtonItemImportState
        // 
        this.messageLevelItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
        resources.ApplyResources(this.messageLevelItem, "barButtonItemImportState");
        this.messageLevelItem.Id = 45;
        this.messageLevelItem.ImageOptions.ImageIndex = 30;
        this.messageLevelItem.Name = "barButtonItemImportState";
        this.messageLevelItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnImportStateClick);
        // 
        // barAndDockingController
        // 
        this.barController.PropertiesBar.AllowLinkLighting = false;
        this.barController.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
        this.barController.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
        // 
        // barDockControlLeft
        // 
        this.leftDock.CausesValidation = false;
        resources.ApplyResources(this.leftDock, "barDockControlLeft");
        this.leftDock.Manager = this.barManager;
        helpProvider.SetShowHelp(this.leftDock, ((bool)(resources.GetObject("barDockControlLeft.ShowHelp"))));
        // 
        // barDockControlRight
        // 
        this.rightDock.CausesValidation = false;
        resources.ApplyResources(this.rightDock, "barDockControlRight");
        this.rightDock.Manager = this.barManager;
        helpProvider.SetShowHelp(this.rightDock, ((bool)(resources.GetObject("barDockControlRight.ShowHelp"))));
        // 
        // barDockControlBottom
        // 
        this.bottomDock.CausesValidation = false;
        resources.ApplyResources(this.bottomDock, "barDockControlBottom");
        this.bottomDock.Manager = this.barManager;
        helpProvider.SetShowHelp(this.bottomDock, ((bool)(resources.GetObject("barDockControlBottom.ShowHelp"))));
        // 
        // dockManager
        // 
        this.dockManager.AllowGlyphSkinning = true;
        this.dockManager.AutoHideSpeed = 5;
        this.dockManager.Controller = this.barController;
        this.dockManager.DockingOptions.ShowCaptionImage = true;
        this.dockManager.DockModeVS2005FadeSpeed = 400;
        this.dockManager.Form = this;
        this.dockManager.MenuManager = this.barManager;

        this.dockManager.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
        this.leftSideContainer});
        this.dockManager.SerializationOptions.RestoreDockPanelsText = false;
        this.dockManager.TopZIndexControls.AddRange(new string[] {
        "DevExpress.XtraBars.BarDockControl",
        "DevExpress.XtraBars.StandaloneBarDockControl",
        "System.Windows.Forms.StatusBar",
        "System.Windows.Forms.MenuStrip",
        "System.Windows.Forms.StatusStrip",
        "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
        "DevExpress.XtraBars.Ribbon.RibbonControl",
        "DevExpress.XtraBars.Navigation.OfficeNavigationBar",
        "DevExpress.XtraBars.Navigation.TileNavPane",
        "DevExpress.XtraBars.TabFormControl"});

        // 
        // panelContainerLeftSide
        // 
        this.leftSideContainer.Controls.Add(this.navigatorDockPanel);
        this.leftSideContainer.Controls.Add(this.bottomLeftContainer);
        this.leftSideContainer.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
        this.leftSideContainer.ID = new System.Guid("b7e983db-a6e0-4c51-b58a-efeeca2bb331");
        resources.ApplyResources(this.leftSideContainer, "panelContainerLeftSide");
        this.leftSideContainer.Name = "panelContainerLeftSide";
        this.leftSideContainer.OriginalSize = new System.Drawing.Size(300, 200);
        helpProvider.SetShowHelp(this.leftSideContainer, ((bool)(resources.GetObject("panelContainerLeftSide.ShowHelp"))));
        // 
        // dockPanelNavigator
        // 
        this.navigatorDockPanel.Controls.Add(this.navigatorContainer);
        this.navigatorDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
        this.navigatorDockPanel.ID = new System.Guid("84958072-3ef1-47c5-9c79-8e0f622c81c6");
        resources.ApplyResources(this.navigatorDockPanel, "dockPanelNavigator");
        this.navigatorDockPanel.Name = "dockPanelNavigator";
        this.navigatorDockPanel.Options.AllowDockBottom = false;
        this.navigatorDockPanel.Options.AllowDockRight = false;
        this.navigatorDockPanel.Options.AllowFloating = false;
        this.navigatorDockPanel.Options.FloatOnDblClick = false;
        this.navigatorDockPanel.Options.ShowCloseButton = false;
        this.navigatorDockPanel.Options.ShowMaximizeButton = false;
        this.navigatorDockPanel.OriginalSize = new System.Drawing.Size(300, 280);
        helpProvider.SetShowHelp(this.navigatorDockPanel, ((bool)(resources.GetObject("dockPanelNavigator.ShowHelp"))));
        // 
        // navigatorContainer
        // 
        this.navigatorContainer.Controls.Add(this.navigatorControl);
        resources.ApplyResources(this.navigatorContainer, "dockPanel1_Container");
        this.navigatorContainer.Name = "dockPanel1_Container";
        helpProvider.SetShowHelp(this.navigatorContainer, ((bool)(resources.GetObject("dockPanel1_Container.ShowHelp"))));
        // 
        // navigatorDockControl
        // 
        this.navigatorControl.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("navigatorDockControl.Appearance.Font")));
        this.navigatorControl.Appearance.Options.UseFont = true;
        resources.ApplyResources(this.navigatorControl, "navigatorDockControl");
        this.navigatorControl.SetDockPanel(null);
        this.navigatorControl.Name = "navigatorDockControl";
        helpProvider.SetShowHelp(this.navigatorControl, ((bool)(resources.GetObject("navigatorDockControl.ShowHelp"))));
        // 
        // panelContainerBottomLeft
        // 
        this.bottomLeftContainer.ActiveChild = this.propertiesDockPanel;
        this.bottomLeftContainer.Controls.Add(this.propertiesDockPanel);
        this.bottomLeftContainer.Controls.Add(this.logDockPanel);
        this.bottomLeftContainer.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
        this.bottomLeftContainer.ID = new System.Guid("9c1f9c10-42cb-4d9e-9f5a-6df34ca08f2a");
        resources.ApplyResources(this.bottomLeftContainer, "panelContainerBottomLeft");
        this.bottomLeftContainer.Name = "panelContainerBottomLeft";
        this.bottomLeftContainer.OriginalSize = new System.Drawing.Size(300, 338);
        helpProvider.SetShowHelp(this.bottomLeftContainer, ((bool)(resources.GetObject("panelContainerBottomLeft.ShowHelp"))));
        this.bottomLeftContainer.Tabbed = true;
        // 
        // dockPanelProperties
        // 
        this.propertiesDockPanel.Controls.Add(this.propertiesContainer);
        this.propertiesDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
        this.propertiesDockPanel.ID = new System.Guid("b8e982db-b6e0-4c51-b58a-efeeca2bb331");
        resources.ApplyResources(this.propertiesDockPanel, "dockPanelProperties");
        this.propertiesDockPanel.Name = "dockPanelProperties";
        this.propertiesDockPanel.Options.AllowDockRight = false;
        this.propertiesDockPanel.Options.AllowDockTop = false;
        this.propertiesDockPanel.Options.AllowFloating = false;
        this.propertiesDockPanel.Options.ShowCloseButton = false;
        this.propertiesDockPanel.OriginalSize = new System.Drawing.Size(283, 240);
        helpProvider.SetShowHelp(this.propertiesDockPanel, ((bool)(resources.GetObject("dockPanelProperties.ShowHelp"))));
        // 
        // dockPanel2_Container
        // 
        this.propertiesContainer.Controls.Add(this.propertiesDockContent);
        resources.ApplyResources(this.propertiesContainer, "dockPanel2_Container");
        this.propertiesContainer.Name = "dockPanel2_Container";
        helpProvider.SetShowHelp(this.propertiesContainer, ((bool)(resources.GetObject("dockPanel2_Container.ShowHelp"))));
        // 
        // propertiesDockContent1
        // 
        this.propertiesDockContent.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("propertiesDockContent1.Appearance.Font")));
        this.propertiesDockContent.Appearance.Options.UseFont = true;
        resources.ApplyResources(this.propertiesDockContent, "propertiesDockContent1");
        this.propertiesDockContent.SetDockPanel(null);
        this.propertiesDockContent.Name = "propertiesDockContent1";
        helpProvider.SetShowHelp(this.propertiesDockContent, ((bool)(resources.GetObject("propertiesDockContent1.ShowHelp"))));
        // 
        // dockPanelLog
        // 
        this.logDockPanel.Controls.Add(this.logContainer);
        this.logDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
        this.logDockPanel.ID = new System.Guid("7946df12-f854-4183-9e31-f1390732d219");
        resources.ApplyResources(this.logDockPanel, "dockPanelLog");
        this.logDockPanel.Name = "dockPanelLog";
        this.logDockPanel.Options.AllowDockBottom = false;
        this.logDockPanel.Options.AllowDockRight = false;
        this.logDockPanel.Options.AllowDockTop = false;
        this.logDockPanel.Options.AllowFloating = false;
        this.logDockPanel.Options.FloatOnDblClick = false;
        this.logDockPanel.Options.ShowCloseButton = false;
        this.logDockPanel.Options.ShowMaximizeButton = false;
        this.logDockPanel.OriginalSize = new System.Drawing.Size(283, 240);
        helpProvider.SetShowHelp(this.logDockPanel, ((bool)(resources.GetObject("dockPanelLog.ShowHelp"))));
        // 
        // dockPanel3_Container
        // 
        this.logContainer.Controls.Add(this.importStateControl);
        resources.ApplyResources(this.logContainer, "dockPanel3_Container");
        this.logContainer.Name = "dockPanel3_Container";
        helpProvider.SetShowHelp(this.logContainer, ((bool)(resources.GetObject("dockPanel3_Container.ShowHelp"))));
        // 
        // importStateUserControl1
        // 
        resources.ApplyResources(this.importStateControl, "importStateUserControl1");
        this.importStateControl.Name = "importStateUserControl1";
        helpProvider.SetShowHelp(this.importStateControl, ((bool)(resources.GetObject("importStateUserControl1.ShowHelp"))));
        // 
        // imageCollectionHighDPI
        // 
        resources.ApplyResources(this.smallImages, "imageCollectionHighDPI");
        this.smallImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionHighDPI.ImageStream")));
        this.smallImages.IsDpiAware = DevExpress.Utils.DefaultBoolean.False;
        this.smallImages.Images.SetKeyName(0, "about.png");
        this.smallImages.Images.SetKeyName(1, "calendar_down.png");
        this.smallImages.Images.SetKeyName(2, "calendar_preferences.png");
        this.smallImages.Images.SetKeyName(3, "camera2.png");
        this.smallImages.Images.SetKeyName(4, "certificate_view.png");
        this.smallImages.Images.SetKeyName(5, "console.png");
        this.smallImages.Images.SetKeyName(6, "control_panel.png");
        this.smallImages.Images.SetKeyName(7, "creditcards.png");
        this.smallImages.Images.SetKeyName(8, "cubes.png");
        this.smallImages.Images.SetKeyName(9, "cut.png");
        this.smallImages.Images.SetKeyName(10, "data_copy.png");
        this.smallImages.Images.SetKeyName(11, "data_previous.png");
        this.smallImages.Images.SetKeyName(12, "data_up.png");
        this.smallImages.Images.SetKeyName(13, "date-time_preferences.png");
        this.smallImages.Images.SetKeyName(14, "disk_blue.png");
        this.smallImages.Images.SetKeyName(15, "earth.png");
        this.smallImages.Images.SetKeyName(16, "error.png");
        this.smallImages.Images.SetKeyName(17, "exit.png");
        this.smallImages.Images.SetKeyName(18, "flag_germany.png");
        this.smallImages.Images.SetKeyName(19, "flag_hungary.png");
        this.smallImages.Images.SetKeyName(20, "flag_usa.png");
        this.smallImages.Images.SetKeyName(21, "folder_add.png");
        this.smallImages.Images.SetKeyName(22, "folder_closed.png");
        this.smallImages.Images.SetKeyName(23, "folder_document.png");
        this.smallImages.Images.SetKeyName(24, "folder_into.png");
        this.smallImages.Images.SetKeyName(25, "folders.png");
        this.smallImages.Images.SetKeyName(26, "form_red_add.png");
        this.smallImages.Images.SetKeyName(27, "form_red_delete.png");
        this.smallImages.Images.SetKeyName(28, "funnel_preferences.png");
        this.smallImages.Images.SetKeyName(29, "help2.png");
        this.smallImages.Images.SetKeyName(30, "icecube.png");
        this.smallImages.Images.SetKeyName(31, "id_card.png");
        this.smallImages.Images.SetKeyName(32, "information.png");
        this.smallImages.Images.SetKeyName(33, "key1_add.png");
        this.smallImages.Images.SetKeyName(34, "lightbulb.png");
        this.smallImages.Images.SetKeyName(35, "lock_open.png");
        this.smallImages.Images.SetKeyName(36, "logic_and.png");
        this.smallImages.Images.SetKeyName(37, "magic-wand.png");
        this.smallImages.Images.SetKeyName(38, "mail.png");
        this.smallImages.Images.SetKeyName(39, "server_client.png");
        this.smallImages.Images.SetKeyName(40, "table_add.png");
        this.smallImages.Images.SetKeyName(41, "warning.png");
        this.smallImages.Images.SetKeyName(42, "window_delete.png");
        this.smallImages.Images.SetKeyName(43, "xgear_ok.png");
        this.smallImages.Images.SetKeyName(44, "y1branch.png");
        this.smallImages.Images.SetKeyName(45, "y2back.png");
        this.smallImages.Images.SetKeyName(46, "y3check.png");
        this.smallImages.Images.SetKeyName(47, "y4information.png");
        this.smallImages.Images.SetKeyName(48, "y5warning.png");
        this.smallImages.Images.SetKeyName(49, "y6error.png");
        this.smallImages.Images.SetKeyName(50, "flag_spain.png");
        // 
        // barSubItem1
        // 
        resources.ApplyResources(this.toolbarMenu, "barSubItem1");
        this.toolbarMenu.Id = 6;
        this.toolbarMenu.Name = "barSubItem1";
        // 
        // barButtonItemLoad13
        // 
        resources.ApplyResources(this.loadVersion13Item, "barButtonItemLoad13");
        this.loadVersion13Item.Id = 39;
        this.loadVersion13Item.ImageOptions.ImageIndex = 12;
        this.loadVersion13Item.Name = "barButtonItemLoad13";
        // 
        // barButtonItemRecentDatabases
        // 
        resources.ApplyResources(this.recentDatabasesItem, "barButtonItemRecentDatabases");
        this.recentDatabasesItem.Id = 40;
        this.recentDatabasesItem.ImageOptions.ImageIndex = 27;
        this.recentDatabasesItem.Name = "barButtonItemRecentDatabases";
        // 
        // barStaticItem1
        // 
        this.tradeCountItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Left;
        resources.ApplyResources(this.tradeCountItem, "barStaticItem1");
        this.tradeCountItem.Id = 53;
        this.tradeCountItem.Name = "barStaticItem1";
        // 
        // barButtonItemDark
        // 
        this.darkItem.Id = 110;
        this.darkItem.Name = "barButtonItemDark";
        // 
        // barButtonItemBlue
        // 
        this.blueItem.Id = 111;
        this.blueItem.Name = "barButtonItemBlue";
        // 
        // barButtonItem2010Silver
        // 
        this.silver2010Item.Id = 112;
        this.silver2010Item.Name = "barButtonItem2010Silver";
        // 
        // barButtonItemEntireWorkSpace
        // 
        resources.ApplyResources(this.captureWorkspaceItem, "barButtonItemEntireWorkSpace");
        this.captureWorkspaceItem.Id = 77;
        this.captureWorkspaceItem.Name = "barButtonItemEntireWorkSpace";
        this.captureWorkspaceItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCaptureFullScreen);
        // 
        // barButtonItemSelectedRegion
        // 
        resources.ApplyResources(this.captureRegionItem, "barButtonItemSelectedRegion");
        this.captureRegionItem.Id = 78;
        this.captureRegionItem.Name = "barButtonItemSelectedRegion";
        this.captureRegionItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCaptureRegion);
        // 
        // barSubItem2
        // 
        resources.ApplyResources(this.screenshotMenu, "barSubItem2");
        this.screenshotMenu.Id = 79;
        this.screenshotMenu.ImageOptions.ImageIndex = 82;
        this.screenshotMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.captureWorkspaceItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.captureRegionItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.captureWindowItem)});
        this.screenshotMenu.Name = "barSubItem2";
        // 
        // barButtonItemActiveWindow
        // 
        resources.ApplyResources(this.captureWindowItem, "barButtonItemActiveWindow");
        this.captureWindowItem.Id = 80;
        this.captureWindowItem.Name = "barButtonItemActiveWindow";
        this.captureWindowItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCaptureActiveWindow);
        // 
        // barButtonItem1
        // 
        resources.ApplyResources(this.hideTrayIconItem, "barButtonItem1");
        this.hideTrayIconItem.Id = 81;
        this.hideTrayIconItem.ImageOptions.ImageIndex = 83;
        this.hideTrayIconItem.Name = "barButtonItem1";
        this.hideTrayIconItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            trayIcon.Visible = false;
            PriraTor.Properties.Settings.Default.HideServices = true;
            PriraTor.Properties.Settings.Default.Save();
        });
        // 
        // barButtonItem4
        // 
        resources.ApplyResources(this.frenchItem, "barButtonItem4");
        this.frenchItem.Id = 92;
        this.frenchItem.Name = "barButtonItem4";
        // 
        // barButtonItemRealDark
        // 
        this.realDarkItem.Id = 113;
        this.realDarkItem.Name = "barButtonItemRealDark";
        // 
        // barButtonItem9
        // 
        resources.ApplyResources(this.previousTabItem, "barButtonItem9");
        this.previousTabItem.Id = 116;
        this.previousTabItem.Name = "barButtonItem9";
        // 
        // barButtonItemSpanish
        // 
        resources.ApplyResources(this.spanishItem, "barButtonItemSpanish");
        this.spanishItem.Id = 126;
        this.spanishItem.ImageOptions.ImageIndex = 50;
        this.spanishItem.Name = "barButtonItemSpanish";
        // 
        // imageCollectionLarge
        // 
        resources.ApplyResources(this.largeImages, "imageCollectionLarge");
        this.largeImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionLarge.ImageStream")));
        this.largeImages.IsDpiAware = DevExpress.Utils.DefaultBoolean.False;
        this.largeImages.Images.SetKeyName(0, "about_192DPI.png");
        this.largeImages.Images.SetKeyName(1, "calendar_down_192DPI.png");
        this.largeImages.Images.SetKeyName(2, "calendar_preferences_192DPI.png");
        this.largeImages.Images.SetKeyName(3, "camera2_192DPI.png");
        this.largeImages.Images.SetKeyName(4, "certificate_view_192DPI.png");
        this.largeImages.Images.SetKeyName(5, "console_192DPI.png");
        this.largeImages.Images.SetKeyName(6, "control_panel_192DPI.png");
        this.largeImages.Images.SetKeyName(7, "creditcards_192DPI.png");
        this.largeImages.Images.SetKeyName(8, "cubes_192DPI.png");
        this.largeImages.Images.SetKeyName(9, "cut_192DPI.png");
        this.largeImages.Images.SetKeyName(10, "data_copy_192DPI.png");
        this.largeImages.Images.SetKeyName(11, "data_previous_192DPI.png");
        this.largeImages.Images.SetKeyName(12, "data_up_192DPI.png");
        this.largeImages.Images.SetKeyName(13, "date-time_preferences_192DPI.png");
        this.largeImages.Images.SetKeyName(14, "disk_blue_192DPI.png");
        this.largeImages.Images.SetKeyName(15, "earth_192DPI.png");
        this.largeImages.Images.SetKeyName(16, "error_192DPI.png");
        this.largeImages.Images.SetKeyName(17, "exit_192DPI.png");
        this.largeImages.Images.SetKeyName(18, "flag_germany_192DPI.png");
        this.largeImages.Images.SetKeyName(19, "flag_hungary_192DPI.png");
        this.largeImages.Images.SetKeyName(20, "flag_usa_192DPI.png");
        this.largeImages.Images.SetKeyName(21, "folder_add_192DPI.png");
        this.largeImages.Images.SetKeyName(22, "folder_closed_192DPI.png");
        this.largeImages.Images.SetKeyName(23, "folder_document_192DPI.png");
        this.largeImages.Images.SetKeyName(24, "folder_into_192DPI.png");
        this.largeImages.Images.SetKeyName(25, "folders_192DPI.png");
        this.largeImages.Images.SetKeyName(26, "form_red_add_192DPI.png");
        this.largeImages.Images.SetKeyName(27, "form_red_delete_192DPI.png");
        this.largeImages.Images.SetKeyName(28, "funnel_preferences_192DPI.png");
        this.largeImages.Images.SetKeyName(29, "help2_192DPI.png");
        this.largeImages.Images.SetKeyName(30, "icecube_192DPI.png");
        this.largeImages.Images.SetKeyName(31, "id_card_192DPI.png");
        this.largeImages.Images.SetKeyName(32, "information_192DPI.png");
        this.largeImages.Images.SetKeyName(33, "key1_add_192DPI.png");
        this.largeImages.Images.SetKeyName(34, "lightbulb_192DPI.png");
        this.largeImages.Images.SetKeyName(35, "lock_open_192DPI.png");
        this.largeImages.Images.SetKeyName(36, "logic_and_192DPI.png");
        this.largeImages.Images.SetKeyName(37, "magic-wand_192DPI.png");
        this.largeImages.Images.SetKeyName(38, "mail_192DPI.png");
        this.largeImages.Images.SetKeyName(39, "server_client_192DPI.png");
        this.largeImages.Images.SetKeyName(40, "table_add_192DPI.png");
        this.largeImages.Images.SetKeyName(41, "warning_192DPI.png");
        this.largeImages.Images.SetKeyName(42, "window_delete_192DPI.png");
        this.largeImages.Images.SetKeyName(43, "xgear_ok_192DPI.png");
        this.largeImages.Images.SetKeyName(44, "y1branch_192DPI.png");
        this.largeImages.Images.SetKeyName(45, "y2back_192DPI.png");
        this.largeImages.Images.SetKeyName(46, "y3check_192DPI.png");
        this.largeImages.Images.SetKeyName(47, "y4information_192DPI.png");
        this.largeImages.Images.SetKeyName(48, "y5warning_192DPI.png");
        this.largeImages.Images.SetKeyName(49, "y6error_192DPI.png");
        // 
        // repositoryItemTextEdit1
        // 
        resources.ApplyResources(this.textEditRepository, "repositoryItemTextEdit1");
        this.textEditRepository.Name = "repositoryItemTextEdit1";
        // 
        // repositoryItemPictureEdit1
        // 
        this.pictureRepository.Name = "repositoryItemPictureEdit1";
        this.pictureRepository.ReadOnly = true;
        // 
        // repositoryItemZoomTrackBar1
        // 
        this.zoomSliderRepository.Middle = 5;
        this.zoomSliderRepository.Name = "repositoryItemZoomTrackBar1";
        // 
        // notifyIcon1
        // 
        resources.ApplyResources(this.trayIcon, "notifyIcon1");
        this.trayIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ShowPopupOnRightClick);
        // 
        // popupMenu1
        // 
        this.popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.screenshotMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.hideTrayIconItem)});
        this.popupMenu.Manager = this.barManager;
        this.popupMenu.Name = "popupMenu1";
        // 
        // myScreenCapture1
        // 
        this.screenCapture.RegionToCapture = new System.Drawing.Rectangle(100, 100, 200, 200);
        this.screenCapture.ScreenId = ((short)(0));
        this.screenCapture.SendToClipboard = true;
        // 
        // defaultLookAndFeel1
        // 
        this.lookAndFeel.LookAndFeel.SkinName = "Visual Studio 2013 Dark";
        // 
        // documentManager
        // 
        this.documentManager.BarAndDockingController = this.barController;
        this.documentManager.ContainerControl = this;
        this.documentManager.View = this.tabbedView;
        this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
        this.tabbedView});
        // 
        // tabbedView1
        // 
        this.tabbedView.DocumentProperties.UseFormIconAsDocumentImage = true;
        this.tabbedView.RootContainer.Element = null;
        // 
        // MainForm
        // 
        this.AllowMdiBar = true;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.leftSideContainer);
        this.Controls.Add(this.leftDock);
        this.Controls.Add(this.rightDock);
        this.Controls.Add(this.bottomDock);
        this.Controls.Add(this.topDock);
        this.HelpButton = true;
        this.IsMdiContainer = true;
        this.Name = "MainForm";
        helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
        this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ShowHelp);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnMainFormClosing);
        this.Load += new System.EventHandler(this.OnMainFormLoad);
        this.Shown += new System.EventHandler(this.OnFormShown);
        this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnShiftCtrlRKeyDown);
        ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.marqueeRepository)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.progressBarRepository)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarRepository)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.barController)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
        this.leftSideContainer.ResumeLayout(false);
        this.navigatorDockPanel.ResumeLayout(false);
        this.navigatorContainer.ResumeLayout(false);
        this.bottomLeftContainer.ResumeLayout(false);
        this.propertiesDockPanel.ResumeLayout(false);
        this.propertiesContainer.ResumeLayout(false);
        this.logDockPanel.ResumeLayout(false);
        this.logContainer.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.smallImages)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.largeImages)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textEditRepository)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.pictureRepository)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.zoomSliderRepository)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.documentManager)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.tabbedView)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion
}
