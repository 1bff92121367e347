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
        this.newAccountItem = new DevExpress.XtraBars.BarButtonItem();
        this.editAccountItem = new DevExpress.XtraBars.BarButtonItem();
        this.newPositionItem = new DevExpress.XtraBars.BarButtonItem();
        this.checkItem = new DevExpress.XtraBars.BarButtonItem();
        this.aboutItem2 = new DevExpress.XtraBars.BarButtonItem();
        this.feedbackItem = new DevExpress.XtraBars.BarButtonItem();
        this.closePositionItem = new DevExpress.XtraBars.BarButtonItem();
        this.chartMenu = new DevExpress.XtraBars.BarSubItem();
        this.logItem = new DevExpress.XtraBars.BarButtonItem();
        this.donateItem = new DevExpress.XtraBars.BarButtonItem();
        this.accountsMenu2 = new DevExpress.XtraBars.BarSubItem();
        this.pluginSelectItem = new DevExpress.XtraBars.BarButtonItem();
        this.editMenu = new DevExpress.XtraBars.BarSubItem();
        this.modifyItem = new DevExpress.XtraBars.BarButtonItem();
        this.licenseInfoItem = new DevExpress.XtraBars.BarButtonItem();
        this.exportMenu = new DevExpress.XtraBars.BarSubItem();
        this.pluginConfigItem = new DevExpress.XtraBars.BarButtonItem();
        this.dataMenu = new DevExpress.XtraBars.BarSubItem();
        this.cleanupItem = new DevExpress.XtraBars.BarButtonItem();
        this.downloadIntradayItem = new DevExpress.XtraBars.BarButtonItem();
        this.compactItem = new DevExpress.XtraBars.BarButtonItem();
        this.chartMenu2 = new DevExpress.XtraBars.BarSubItem();
        this.importItem = new DevExpress.XtraBars.BarButtonItem();
        this.spanishItem = new DevExpress.XtraBars.BarButtonItem();
        this.updateItem = new DevExpress.XtraBars.BarButtonItem();
        this.changelogItem = new DevExpress.XtraBars.BarButtonItem();
        this.traceItem = new DevExpress.XtraBars.BarButtonItem();
        this.languageMenu = new DevExpress.XtraBars.BarSubItem();
        this.tagItem = new DevExpress.XtraBars.BarButtonItem();
        this.presetItem = new DevExpress.XtraBars.BarButtonItem();
        this.germanItem = new DevExpress.XtraBars.BarButtonItem();
        this.toolsMenu2 = new DevExpress.XtraBars.BarSubItem();
        this.closeTabItem = new DevExpress.XtraBars.BarButtonItem();
        this.resetLayoutItem = new DevExpress.XtraBars.BarButtonItem();
        this.saveLayoutItem = new DevExpress.XtraBars.BarButtonItem();
        this.closeAllTabsItem = new DevExpress.XtraBars.BarButtonItem();
        this.layoutsMenu = new DevExpress.XtraBars.BarSubItem();
        this.nextTabItem = new DevExpress.XtraBars.BarButtonItem();
        this.accountsMenu = new DevExpress.XtraBars.BarSubItem();
        this.instrumentItem = new DevExpress.XtraBars.BarButtonItem();
        this.quoteFeedItem = new DevExpress.XtraBars.BarButtonItem();
        this.loadLayoutItem = new DevExpress.XtraBars.BarButtonItem();
        this.checkUpdatesItem = new DevExpress.XtraBars.BarButtonItem();
        this.showAlertsItem = new DevExpress.XtraBars.BarButtonItem();
        this.layoutMenu = new DevExpress.XtraBars.BarSubItem();
        this.englishCheckItem = new DevExpress.XtraBars.BarCheckItem();
        this.germanCheckItem = new DevExpress.XtraBars.BarCheckItem();
        this.hungarianCheckItem = new DevExpress.XtraBars.BarCheckItem();
        this.spanishCheckItem = new DevExpress.XtraBars.BarCheckItem();
        this.skinMenu = new DevExpress.XtraBars.BarSubItem();
        this.newDocumentItem = new DevExpress.XtraBars.BarButtonItem();
        this.toolsMenu = new DevExpress.XtraBars.BarSubItem();
        this.aboutItem = new DevExpress.XtraBars.BarButtonItem();
        this.reportsMenu = new DevExpress.XtraBars.BarSubItem();
        this.newTradeItem = new DevExpress.XtraBars.BarButtonItem();
        this.editTradeItem = new DevExpress.XtraBars.BarButtonItem();
        this.deleteTradeItem = new DevExpress.XtraBars.BarButtonItem();
        this.supportMenu = new DevExpress.XtraBars.BarSubItem();
        this.communityMenu = new DevExpress.XtraBars.BarSubItem();
        this.forumItem = new DevExpress.XtraBars.BarButtonItem();
        this.bugReportItem = new DevExpress.XtraBars.BarButtonItem();
        this.refreshItem = new DevExpress.XtraBars.BarButtonItem();
        this.exitItem = new DevExpress.XtraBars.BarButtonItem();
        this.settingsItem = new DevExpress.XtraBars.BarButtonItem();
        this.backupItem = new DevExpress.XtraBars.BarButtonItem();
        this.trayExitItem = new DevExpress.XtraBars.BarButtonItem();
        this.restoreItem = new DevExpress.XtraBars.BarButtonItem();
        this.exportItem = new DevExpress.XtraBars.BarButtonItem();
        this.printItem = new DevExpress.XtraBars.BarButtonItem();
        this.previewItem = new DevExpress.XtraBars.BarButtonItem();
        this.statusBar = new DevExpress.XtraBars.Bar();
        this.progressEditItem = new DevExpress.XtraBars.BarEditItem();
        this.marqueeRepository = new DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar();
        this.statusItem = new DevExpress.XtraBars.BarStaticItem();
        this.databaseStatusItem = new DevExpress.XtraBars.BarStaticItem();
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
        this.propertiesDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
        this.navigatorDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
        this.navigatorContainer = new DevExpress.XtraBars.Docking.ControlContainer();
        this.navigatorControl = new PriraTor.DockSuite.NavigatorDockControl();
        this.alertDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
        this.chartDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
        this.chartContainer = new DevExpress.XtraBars.Docking.ControlContainer();
        this.propertiesDockContent = new PriraTor.DockSuite.PropertiesDockContent();
        this.logDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
        this.logContainer = new DevExpress.XtraBars.Docking.ControlContainer();
        this.documentView = new ImportStateControl();
        this.smallImages = new DevExpress.Utils.ImageCollection(this.components);
        this.toolbarMenu = new DevExpress.XtraBars.BarSubItem();
        this.licenseItem = new DevExpress.XtraBars.BarButtonItem();
        this.aboutDialogItem = new DevExpress.XtraBars.BarButtonItem();
        this.tradeCountItem = new DevExpress.XtraBars.BarStaticItem();
        this.showStatusBarItem = new DevExpress.XtraBars.BarCheckItem();
        this.showLogItem = new DevExpress.XtraBars.BarCheckItem();
        this.autoHideItem = new DevExpress.XtraBars.BarCheckItem();
        this.trayShowItem = new DevExpress.XtraBars.BarButtonItem();
        this.trayHideItem = new DevExpress.XtraBars.BarButtonItem();
        this.screenshotMenu = new DevExpress.XtraBars.BarSubItem();
        this.captureWindowItem = new DevExpress.XtraBars.BarButtonItem();
        this.captureRegionItem = new DevExpress.XtraBars.BarButtonItem();
        this.frenchItem = new DevExpress.XtraBars.BarButtonItem();
        this.compactModeItem = new DevExpress.XtraBars.BarCheckItem();
        this.previousTabItem = new DevExpress.XtraBars.BarButtonItem();
        this.dumpItem = new DevExpress.XtraBars.BarButtonItem();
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
        this.propertiesDockPanel.SuspendLayout();
        this.navigatorDockPanel.SuspendLayout();
        this.navigatorContainer.SuspendLayout();
        this.alertDockPanel.SuspendLayout();
        this.chartDockPanel.SuspendLayout();
        this.chartContainer.SuspendLayout();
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
        this.editMenu,
        this.exportMenu,
        this.accountsMenu,
        this.toolsMenu,
        this.toolbarMenu,
        this.reportsMenu,
        this.aboutItem,
        this.newTradeItem,
        this.editTradeItem,
        this.deleteTradeItem,
        this.refreshItem,
        this.exitItem,
        this.settingsItem,
        this.backupItem,
        this.restoreItem,
        this.exportItem,
        this.printItem,
        this.previewItem,
        this.instrumentItem,
        this.quoteFeedItem,
        this.importItem,
        this.updateItem,
        this.modifyItem,
        this.tagItem,
        this.presetItem,
        this.newAccountItem,
        this.editAccountItem,
        this.newPositionItem,
        this.closePositionItem,
        this.licenseItem,
        this.aboutDialogItem,
        this.donateItem,
        this.chartMenu,
        this.databaseStatusItem,
        this.progressItem,
        this.messageLevelItem,
        this.feedbackItem,
        this.logItem,
        this.dataMenu,
        this.cleanupItem,
        this.compactItem,
        this.checkItem,
        this.tradeCountItem,
        this.positionCountItem,
        this.zoomItem,
        this.layoutMenu,
        this.hungarianCheckItem,
        this.englishCheckItem,
        this.statusItem,
        this.progressEditItem,
        this.germanCheckItem,
        this.skinMenu,
        this.showStatusBarItem,
        this.showLogItem,
        this.autoHideItem,
        this.trayExitItem,
        this.trayShowItem,
        this.trayHideItem,
        this.screenshotMenu,
        this.captureWindowItem,
        this.captureRegionItem,
        this.accountsMenu2,
        this.pluginSelectItem,
        this.pluginConfigItem,
        this.languageMenu,
        this.aboutItem2,
        this.germanItem,
        this.frenchItem,
        this.spanishItem,
        this.compactModeItem,
        this.downloadIntradayItem,
        this.supportMenu,
        this.communityMenu,
        this.forumItem,
        this.bugReportItem,
        this.changelogItem,
        this.licenseInfoItem,
        this.checkUpdatesItem,
        this.newDocumentItem,
        this.toolsMenu2,
        this.closeTabItem,
        this.previousTabItem,
        this.layoutsMenu,
        this.nextTabItem,
        this.closeAllTabsItem,
        this.showAlertsItem,
        this.resetLayoutItem,
        this.saveLayoutItem,
        this.loadLayoutItem,
        this.chartMenu2,
        this.traceItem,
        this.dumpItem,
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
        new DevExpress.XtraBars.LinkPersistInfo(this.accountsMenu2),
        new DevExpress.XtraBars.LinkPersistInfo(this.editMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.exportMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.dataMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.chartMenu2),
        new DevExpress.XtraBars.LinkPersistInfo(this.toolsMenu2),
        new DevExpress.XtraBars.LinkPersistInfo(this.accountsMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.toolsMenu),
        new DevExpress.XtraBars.LinkPersistInfo(this.reportsMenu)});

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
        new DevExpress.XtraBars.LinkPersistInfo(this.newAccountItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.editAccountItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.newPositionItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.checkItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.aboutItem2, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.feedbackItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.closePositionItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.chartMenu, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.donateItem, true)});

        this.fileMenu.Name = "barSubItemFile";
        // 
        // barButtonItemNewDatabase
        // 
        resources.ApplyResources(this.newAccountItem, "barButtonItemNewDatabase");
        this.newAccountItem.Id = 34;
        this.newAccountItem.ImageOptions.ImageIndex = 21;
        this.newAccountItem.Name = "barButtonItemNewDatabase";
        this.newAccountItem.ItemClick += (s, e) =>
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
        resources.ApplyResources(this.editAccountItem, "barButtonItemOpenDatabase");
        this.editAccountItem.Id = 35;
        this.editAccountItem.ImageOptions.ImageIndex = 24;
        this.editAccountItem.Name = "barButtonItemOpenDatabase";
        this.editAccountItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnOpenDatabaseClick);
        // 
        // barButtonItemCloseDatabase
        // 
        resources.ApplyResources(this.newPositionItem, "barButtonItemCloseDatabase");
        this.newPositionItem.Id = 36;
        this.newPositionItem.ImageOptions.ImageIndex = 22;
        this.newPositionItem.Name = "barButtonItemCloseDatabase";
        this.newPositionItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCloseDatabaseClick);
        // 
        // barButtonItemBackup
        // 
        resources.ApplyResources(this.checkItem, "barButtonItemBackup");
        this.checkItem.Id = 52;
        this.checkItem.ImageOptions.ImageIndex = 11;
        this.checkItem.Name = "barButtonItemBackup";
        this.checkItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnBackupDatabaseClick);
        // 
        // barButtonItemMergeDatabases
        // 
        resources.ApplyResources(this.aboutItem2, "barButtonItemMergeDatabases");
        this.aboutItem2.Id = 89;
        this.aboutItem2.ImageOptions.ImageIndex = 10;
        this.aboutItem2.Name = "barButtonItemMergeDatabases";
        this.aboutItem2.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.aboutItem2.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnEmptyClick);
        // 
        // barButtonItemSaveAs
        // 
        resources.ApplyResources(this.feedbackItem, "barButtonItemSaveAs");
        this.feedbackItem.Id = 46;
        this.feedbackItem.ImageOptions.ImageIndex = 14;
        this.feedbackItem.Name = "barButtonItemSaveAs";
        this.feedbackItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.SaveDatabaseAs(); });
        // 
        // barButtonItemInitialWizard
        // 
        resources.ApplyResources(this.closePositionItem, "barButtonItemInitialWizard");
        this.closePositionItem.Id = 37;
        this.closePositionItem.ImageOptions.ImageIndex = 37;
        this.closePositionItem.Name = "barButtonItemInitialWizard";
        this.closePositionItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnResetDataClick);
        // 
        // barSubItemRecentDatabases
        // 
        resources.ApplyResources(this.chartMenu, "barSubItemRecentDatabases");
        this.chartMenu.Id = 42;
        this.chartMenu.ImageOptions.ImageIndex = 25;
        this.chartMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.logItem)});
        this.chartMenu.Name = "barSubItemRecentDatabases";
        this.chartMenu.Popup += new System.EventHandler(RebuildRecentFilesMenu);
        // 
        // barButtonItemNoRecentDb
        // 
        resources.ApplyResources(this.logItem, "barButtonItemNoRecentDb");
        this.logItem.Id = 47;
        this.logItem.Name = "barButtonItemNoRecentDb";
        // 
        // barButtonItemExit
        // 
        resources.ApplyResources(this.donateItem, "barButtonItemExit");
        this.donateItem.Id = 41;
        this.donateItem.ImageOptions.ImageIndex = 17;
        this.donateItem.Name = "barButtonItemExit";
        this.donateItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnExitClick);
        // 
        // barSubItemAccount
        // 
        resources.ApplyResources(this.accountsMenu2, "barSubItemAccount");
        this.accountsMenu2.Id = 82;
        this.accountsMenu2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.pluginSelectItem)});
        this.accountsMenu2.Name = "barSubItemAccount";
        this.accountsMenu2.Popup += new System.EventHandler(this.BuildAccountMenu);
        // 
        // barButtonItem2
        // 
        resources.ApplyResources(this.pluginSelectItem, "barButtonItem2");
        this.pluginSelectItem.Id = 83;
        this.pluginSelectItem.ImageOptions.ImageIndex = 23;
        this.pluginSelectItem.Name = "barButtonItem2";
        this.pluginSelectItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnManageAccountsClick);
        // 
        // barSubItemTrading
        // 
        resources.ApplyResources(this.editMenu, "barSubItemTrading");
        this.editMenu.Id = 2;
        this.editMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.modifyItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.licenseInfoItem)});
        this.editMenu.Name = "barSubItemTrading";
        // 
        // barButtonItemAddNewTrade
        // 
        resources.ApplyResources(this.modifyItem, "barButtonItemAddNewTrade");
        this.modifyItem.Id = 28;
        this.modifyItem.ImageOptions.ImageIndex = 40;
        this.modifyItem.Name = "barButtonItemAddNewTrade";
        this.modifyItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnTradeEditorClick);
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
        resources.ApplyResources(this.exportMenu, "barSubItemImport");
        this.exportMenu.Id = 3;
        this.exportMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.pluginConfigItem)});
        this.exportMenu.Name = "barSubItemImport";
        this.exportMenu.Popup += new System.EventHandler(this.RebuildImportMenu);
        // 
        // barButtonItem3
        // 
        resources.ApplyResources(this.pluginConfigItem, "barButtonItem3");
        this.pluginConfigItem.Id = 86;
        this.pluginConfigItem.Name = "barButtonItem3";
        // 
        // barSubItemQuotes
        // 
        resources.ApplyResources(this.dataMenu, "barSubItemQuotes");
        this.dataMenu.Id = 49;
        this.dataMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.cleanupItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.downloadIntradayItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.compactItem, true)});
        this.dataMenu.Name = "barSubItemQuotes";
        this.dataMenu.Popup += new System.EventHandler(this.UpdateDownloadCaptions);
        // 
        // barButtonItemQuotesImport
        // 
        resources.ApplyResources(this.cleanupItem, "barButtonItemQuotesImport");
        this.cleanupItem.Id = 50;
        this.cleanupItem.ImageOptions.ImageIndex = 1;
        this.cleanupItem.Name = "barButtonItemQuotesImport";
        this.cleanupItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnDownloadHistoryClick);
        // 
        // barButtonItemQuotesImportIntraday
        // 
        resources.ApplyResources(this.downloadIntradayItem, "barButtonItemQuotesImportIntraday");
        this.downloadIntradayItem.Id = 99;
        this.downloadIntradayItem.ImageOptions.ImageIndex = 1;
        this.downloadIntradayItem.Name = "barButtonItemQuotesImportIntraday";
        this.downloadIntradayItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.downloadIntradayItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnDownloadIntradayClick);
        // 
        // barButtonItemSelectQuotesImportModule
        // 
        resources.ApplyResources(this.compactItem, "barButtonItemSelectQuotesImportModule");
        this.compactItem.Id = 51;
        this.compactItem.ImageOptions.ImageIndex = 2;
        this.compactItem.Name = "barButtonItemSelectQuotesImportModule";
        this.compactItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnSetupHistoricalClick);
        // 
        // barSubItemTradingTools
        // 
        resources.ApplyResources(this.chartMenu2, "barSubItemTradingTools");
        this.chartMenu2.Id = 124;
        this.chartMenu2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.importItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.spanishItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.updateItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.changelogItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.traceItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.languageMenu, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.germanItem)});

        this.chartMenu2.Name = "barSubItemTradingTools";
        // 
        // barButtonItemClosexpiredOptions
        // 
        resources.ApplyResources(this.importItem, "barButtonItemClosexpiredOptions");
        this.importItem.Id = 24;
        this.importItem.ImageOptions.ImageIndex = 13;
        this.importItem.Name = "barButtonItemClosexpiredOptions";
        this.importItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            using (ExpiredOptionsForm dlg = AppState.Resolve<ExpiredOptionsForm>())
                dlg.ShowDialog();
        });
        // 
        // barButtonItemAssignOptionsSpreads
        // 
        resources.ApplyResources(this.spanishItem, "barButtonItemAssignOptionsSpreads");
        this.spanishItem.Id = 93;
        this.spanishItem.ImageOptions.ImageIndex = 8;
        this.spanishItem.Name = "barButtonItemAssignOptionsSpreads";
        this.spanishItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnRunWorkItemClick);
        // 
        // barButtonItemMaintainTags
        // 
        resources.ApplyResources(this.updateItem, "barButtonItemMaintainTags");
        this.updateItem.Id = 25;
        this.updateItem.ImageOptions.ImageIndex = 27;
        this.updateItem.Name = "barButtonItemMaintainTags";
        this.updateItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnManageTagsClick);
        // 
        // barButtonItem5
        // 
        resources.ApplyResources(this.changelogItem, "barButtonItem5");
        this.changelogItem.Id = 106;
        this.changelogItem.ImageOptions.ImageIndex = 26;
        this.changelogItem.Name = "barButtonItem5";
        this.changelogItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ImportTagFilters);
        // 
        // barButtonItem13
        // 
        resources.ApplyResources(this.traceItem, "barButtonItem13");
        this.traceItem.Id = 125;
        this.traceItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItem13.ImageOptions.SvgImage")));
        this.traceItem.Name = "barButtonItem13";
        this.traceItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            using (var dlg = container.Resolve<CustomPositionAssignmentForm>()) dlg.ShowDialog();
        });
        // 
        // barSubItem5
        // 
        resources.ApplyResources(this.languageMenu, "barSubItem5");
        this.languageMenu.Id = 88;
        this.languageMenu.ImageOptions.ImageIndex = 9;
        this.languageMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.tagItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.presetItem)});
        this.languageMenu.Name = "barSubItem5";
        // 
        // barButtonItemSplitInstruments
        // 
        resources.ApplyResources(this.tagItem, "barButtonItemSplitInstruments");
        this.tagItem.Id = 32;
        this.tagItem.ImageOptions.ImageIndex = 9;
        this.tagItem.Name = "barButtonItemSplitInstruments";
        this.tagItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnSplitPriceClick);
        // 
        // barButtonItemSplitEvents
        // 
        resources.ApplyResources(this.presetItem, "barButtonItemSplitEvents");
        this.presetItem.Id = 33;
        this.presetItem.Name = "barButtonItemSplitEvents";
        this.presetItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        // 
        // barButtonItemMerge
        // 
        resources.ApplyResources(this.germanItem, "barButtonItemMerge");
        this.germanItem.Id = 90;
        this.germanItem.ImageOptions.ImageIndex = 44;
        this.germanItem.Name = "barButtonItemMerge";
        this.germanItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnResolveDialogClick);
        // 
        // barSubItemLayout
        // 
        resources.ApplyResources(this.toolsMenu2, "barSubItemLayout");
        this.toolsMenu2.Id = 114;
        this.toolsMenu2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.closeTabItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.resetLayoutItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.saveLayoutItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.closeAllTabsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.layoutsMenu, true)});
        this.toolsMenu2.Name = "barSubItemLayout";
        // 
        // barButtonItemLayoutSaveAs
        // 
        resources.ApplyResources(this.closeTabItem, "barButtonItemLayoutSaveAs");
        this.closeTabItem.Id = 115;
        this.closeTabItem.Name = "barButtonItemLayoutSaveAs";
        this.closeTabItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.EditPresets);
        // 
        // barButtonItem8
        // 
        resources.ApplyResources(this.resetLayoutItem, "barButtonItem8");
        this.resetLayoutItem.Id = 121;
        this.resetLayoutItem.Name = "barButtonItem8";
        this.resetLayoutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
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
        resources.ApplyResources(this.saveLayoutItem, "barButtonItem11");
        this.saveLayoutItem.Id = 122;
        this.saveLayoutItem.Name = "barButtonItem11";
        this.saveLayoutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            if (chartContainer != null && !chartContainer.IsDisposed)
            {
                chartContainer.Controls.Remove(propertiesDockContent);
            }
            if (logContainer != null && !logContainer.IsDisposed)
            {
                logContainer.Controls.Remove(documentView);
            }
            if (chartDockPanel != null)
            {
                chartDockPanel.ControlContainer.Controls.Remove(propertiesDockContent);
            }
            if (logDockPanel != null)
            {
                logDockPanel.ControlContainer.Controls.Remove(documentView);
            }
            OnDockPanelClosed(navigatorDockPanel);
            OnDockPanelClosed(chartDockPanel);
            OnDockPanelClosed(logDockPanel);
            OnDockPanelClosed(alertDockPanel);
            OnDockPanelClosed(propertiesDockPanel);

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

            this.chartDockPanel = this.navigatorDockPanel.AddPanel();
            this.chartDockPanel.TabText = StringResources.GetNgProperties();
            this.chartDockPanel.Text = this.chartDockPanel.TabText;
            this.chartDockPanel.ID = new System.Guid("b8e982db-b6e0-4c51-b58a-efeeca2bb331");
            this.chartDockPanel.Name = "dockPanelProperties";
            this.chartDockPanel.Options.AllowDockRight = false;
            this.chartDockPanel.Options.AllowDockTop = false;
            this.chartDockPanel.Options.AllowFloating = false;
            this.chartDockPanel.Options.ShowCloseButton = false;
            this.chartDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;

            if (propertiesDockContent == null || propertiesDockContent.IsDisposed)
            {
                propertiesDockContent = new PriraTor.DockSuite.PropertiesDockContent();

                AppState.InitializePropertiesDock(propertiesDockContent);

            }

            this.chartDockPanel.Controls.Add(propertiesDockContent);
            propertiesDockContent.Dock = System.Windows.Forms.DockStyle.Fill;

            this.logDockPanel = this.chartDockPanel.AddPanel();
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

            if (documentView == null || documentView.IsDisposed)
            {
                documentView = new ImportStateControl();
            }
            this.logDockPanel.Controls.Add(documentView);
            documentView.Dock = System.Windows.Forms.DockStyle.Fill;

            this.logDockPanel.ParentPanel.Tabbed = true;

        });
        // 
        // barButtonItemManage
        // 
        resources.ApplyResources(this.closeAllTabsItem, "barButtonItemManage");
        this.closeAllTabsItem.Id = 119;
        this.closeAllTabsItem.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("barButtonItemManage.ImageOptions.SvgImage")));
        this.closeAllTabsItem.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
        this.closeAllTabsItem.Name = "barButtonItemManage";
        this.closeAllTabsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ShowLayoutEditor);
        // 
        // barSubItemLoad
        // 
        resources.ApplyResources(this.layoutsMenu, "barSubItemLoad");
        this.layoutsMenu.Id = 117;
        this.layoutsMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.nextTabItem)});
        this.layoutsMenu.Name = "barSubItemLoad";
        this.layoutsMenu.Popup += new System.EventHandler(this.RebuildLayoutMenu);
        // 
        // barButtonItem10
        // 
        resources.ApplyResources(this.nextTabItem, "barButtonItem10");
        this.nextTabItem.Id = 118;
        this.nextTabItem.Name = "barButtonItem10";
        // 
        // barSubItemTools
        // 
        resources.ApplyResources(this.accountsMenu, "barSubItemTools");
        this.accountsMenu.Id = 4;
        this.accountsMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.instrumentItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.quoteFeedItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.loadLayoutItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.checkUpdatesItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.showAlertsItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.layoutMenu, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.skinMenu)});
        this.accountsMenu.Name = "barSubItemTools";
        // 
        // barButtonItemOptions
        // 
        resources.ApplyResources(this.instrumentItem, "barButtonItemOptions");
        this.instrumentItem.Id = 22;
        this.instrumentItem.ImageOptions.ImageIndex = 6;
        this.instrumentItem.Name = "barButtonItemOptions";
        this.instrumentItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnSettingsClick);
        // 
        // barButtonItemFilterManagement
        // 
        resources.ApplyResources(this.quoteFeedItem, "barButtonItemFilterManagement");
        this.quoteFeedItem.Id = 23;
        this.quoteFeedItem.ImageOptions.ImageIndex = 28;
        this.quoteFeedItem.Name = "barButtonItemFilterManagement";
        this.quoteFeedItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnFilterClick);
        // 
        // barButtonItem12
        // 
        resources.ApplyResources(this.loadLayoutItem, "barButtonItem12");
        this.loadLayoutItem.Id = 123;
        this.loadLayoutItem.Name = "barButtonItem12";
        this.loadLayoutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
            PriraTor.Framework.ServiceModel.IDatabaseConsistencyChecker distinctBroker = container.Resolve<PriraTor.Framework.ServiceModel.IDatabaseConsistencyChecker>();
            distinctBroker.Run();
        });
        // 
        // barButtonItemTradeDuplicates
        // 
        resources.ApplyResources(this.checkUpdatesItem, "barButtonItemTradeDuplicates");
        this.checkUpdatesItem.Id = 108;
        this.checkUpdatesItem.Name = "barButtonItemTradeDuplicates";
        this.checkUpdatesItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.checkUpdatesItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenDisposableDialog);
        // 
        // barButtonItemSaveOldLayout
        // 
        resources.ApplyResources(this.showAlertsItem, "barButtonItemSaveOldLayout");
        this.showAlertsItem.Id = 120;
        this.showAlertsItem.Name = "barButtonItemSaveOldLayout";
        this.showAlertsItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.showAlertsItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportLayout);
        // 
        // barSubItemLanguage
        // 
        resources.ApplyResources(this.layoutMenu, "barSubItemLanguage");
        this.layoutMenu.Id = 58;
        this.layoutMenu.ImageOptions.ImageIndex = 5;
        this.layoutMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.englishCheckItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.germanCheckItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.hungarianCheckItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.spanishCheckItem)});
        this.layoutMenu.Name = "barSubItemLanguage";
        this.layoutMenu.Popup += new System.EventHandler(UpdateLanguageChecks);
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
        resources.ApplyResources(this.toolsMenu, "barSubItemWindow");
        this.toolsMenu.Id = 5;
        this.toolsMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.aboutItem)});
        this.toolsMenu.Name = "barSubItemWindow";
        this.toolsMenu.Popup += new System.EventHandler(this.RebuildWindowsMenu);
        // 
        // barButtonItemCloseAll
        // 
        resources.ApplyResources(this.aboutItem, "barButtonItemCloseAll");
        this.aboutItem.Id = 9;
        this.aboutItem.ImageOptions.ImageIndex = 42;
        this.aboutItem.Name = "barButtonItemCloseAll";
        this.aboutItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.DockingService.CloseAllDocuments(); });
        // 
        // barSubItemHelp
        // 
        resources.ApplyResources(this.reportsMenu, "barSubItemHelp");
        this.reportsMenu.Id = 8;
        this.reportsMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.newTradeItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.editTradeItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.deleteTradeItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.supportMenu, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.refreshItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.exitItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.settingsItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.backupItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.trayExitItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.restoreItem, true),
        new DevExpress.XtraBars.LinkPersistInfo(this.exportItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.printItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.previewItem, true)});
        this.reportsMenu.Name = "barSubItemHelp";
        this.reportsMenu.Popup += new System.EventHandler((s, e) =>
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
        resources.ApplyResources(this.newTradeItem, "barButtonItemContents");
        this.newTradeItem.Id = 10;
        this.newTradeItem.ImageOptions.ImageIndex = 29;
        this.newTradeItem.Name = "barButtonItemContents";
        this.newTradeItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnHelpContentsClick);
        // 
        // barButtonItemIndex
        // 
        resources.ApplyResources(this.editTradeItem, "barButtonItemIndex");
        this.editTradeItem.Id = 11;
        this.editTradeItem.ImageOptions.ImageIndex = 34;
        this.editTradeItem.Name = "barButtonItemIndex";
        this.editTradeItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnHelpIndexClick);
        // 
        // barButtonItemSearch
        // 
        resources.ApplyResources(this.deleteTradeItem, "barButtonItemSearch");
        this.deleteTradeItem.Id = 12;
        this.deleteTradeItem.Name = "barButtonItemSearch";
        this.deleteTradeItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
        this.deleteTradeItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
        {
        });
        // 
        // barSubItem4
        // 
        resources.ApplyResources(this.supportMenu, "barSubItem4");
        this.supportMenu.Id = 100;
        this.supportMenu.ImageOptions.ImageIndex = 36;
        this.supportMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.communityMenu)});
        this.supportMenu.Name = "barSubItem4";
        // 
        // barSubItem6
        // 
        resources.ApplyResources(this.communityMenu, "barSubItem6");
        this.communityMenu.Id = 101;
        this.communityMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.forumItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.bugReportItem)});
        this.communityMenu.Name = "barSubItem6";
        // 
        // barButtonItemOpenOandaDemoAccount
        // 
        resources.ApplyResources(this.forumItem, "barButtonItemOpenOandaDemoAccount");
        this.forumItem.Id = 102;
        this.forumItem.Name = "barButtonItemOpenOandaDemoAccount";
        this.forumItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.OpenBrokerRegistration(false); });
        // 
        // barButtonItemOpenOandaLiveAccount
        // 
        resources.ApplyResources(this.bugReportItem, "barButtonItemOpenOandaLiveAccount");
        this.bugReportItem.Id = 103;
        this.bugReportItem.Name = "barButtonItemOpenOandaLiveAccount";
        this.bugReportItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.OpenBrokerRegistration(true); });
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
        resources.ApplyResources(this.exitItem, "barButtonItemCheckForUpdates");
        this.exitItem.Id = 14;
        this.exitItem.ImageOptions.ImageIndex = 39;
        this.exitItem.Name = "barButtonItemCheckForUpdates";
        this.exitItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnLoadDataClick);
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
        resources.ApplyResources(this.restoreItem, "barButtonItemGotoSite");
        this.restoreItem.Id = 17;
        this.restoreItem.ImageOptions.ImageIndex = 15;
        this.restoreItem.Name = "barButtonItemGotoSite";
        this.restoreItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.OpenWebsite(); });
        // 
        // barButtonItemYourFeedback
        // 
        resources.ApplyResources(this.exportItem, "barButtonItemYourFeedback");
        this.exportItem.Id = 18;
        this.exportItem.ImageOptions.ImageIndex = 38;
        this.exportItem.Name = "barButtonItemYourFeedback";
        this.exportItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) => { AppState.SendSupportMail(); });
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
        resources.ApplyResources(this.previewItem, "barButtonItemAbout");
        this.previewItem.Id = 20;
        this.previewItem.ImageOptions.ImageIndex = 0;
        this.previewItem.Name = "barButtonItemAbout";
        this.previewItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnAboutClick);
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
        new DevExpress.XtraBars.LinkPersistInfo(this.databaseStatusItem),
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
        resources.ApplyResources(this.databaseStatusItem, "barStaticItemTradesCount");
        this.databaseStatusItem.Id = 43;
        this.databaseStatusItem.Name = "barStaticItemTradesCount";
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
        this.messageLevelItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnShowToolWindowClick);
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
        this.propertiesDockPanel});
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
        this.propertiesDockPanel.Controls.Add(this.navigatorDockPanel);
        this.propertiesDockPanel.Controls.Add(this.alertDockPanel);
        this.propertiesDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
        this.propertiesDockPanel.ID = new System.Guid("b7e983db-a6e0-4c51-b58a-efeeca2bb331");
        resources.ApplyResources(this.propertiesDockPanel, "panelContainerLeftSide");
        this.propertiesDockPanel.Name = "panelContainerLeftSide";
        this.propertiesDockPanel.OriginalSize = new System.Drawing.Size(300, 200);
        helpProvider.SetShowHelp(this.propertiesDockPanel, ((bool)(resources.GetObject("panelContainerLeftSide.ShowHelp"))));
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
        this.alertDockPanel.ActiveChild = this.chartDockPanel;
        this.alertDockPanel.Controls.Add(this.chartDockPanel);
        this.alertDockPanel.Controls.Add(this.logDockPanel);
        this.alertDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
        this.alertDockPanel.ID = new System.Guid("9c1f9c10-42cb-4d9e-9f5a-6df34ca08f2a");
        resources.ApplyResources(this.alertDockPanel, "panelContainerBottomLeft");
        this.alertDockPanel.Name = "panelContainerBottomLeft";
        this.alertDockPanel.OriginalSize = new System.Drawing.Size(300, 338);
        helpProvider.SetShowHelp(this.alertDockPanel, ((bool)(resources.GetObject("panelContainerBottomLeft.ShowHelp"))));
        this.alertDockPanel.Tabbed = true;
        // 
        // dockPanelProperties
        // 
        this.chartDockPanel.Controls.Add(this.chartContainer);
        this.chartDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
        this.chartDockPanel.ID = new System.Guid("b8e982db-b6e0-4c51-b58a-efeeca2bb331");
        resources.ApplyResources(this.chartDockPanel, "dockPanelProperties");
        this.chartDockPanel.Name = "dockPanelProperties";
        this.chartDockPanel.Options.AllowDockRight = false;
        this.chartDockPanel.Options.AllowDockTop = false;
        this.chartDockPanel.Options.AllowFloating = false;
        this.chartDockPanel.Options.ShowCloseButton = false;
        this.chartDockPanel.OriginalSize = new System.Drawing.Size(283, 240);
        helpProvider.SetShowHelp(this.chartDockPanel, ((bool)(resources.GetObject("dockPanelProperties.ShowHelp"))));
        // 
        // dockPanel2_Container
        // 
        this.chartContainer.Controls.Add(this.propertiesDockContent);
        resources.ApplyResources(this.chartContainer, "dockPanel2_Container");
        this.chartContainer.Name = "dockPanel2_Container";
        helpProvider.SetShowHelp(this.chartContainer, ((bool)(resources.GetObject("dockPanel2_Container.ShowHelp"))));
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
        this.logContainer.Controls.Add(this.documentView);
        resources.ApplyResources(this.logContainer, "dockPanel3_Container");
        this.logContainer.Name = "dockPanel3_Container";
        helpProvider.SetShowHelp(this.logContainer, ((bool)(resources.GetObject("dockPanel3_Container.ShowHelp"))));
        // 
        // importStateUserControl1
        // 
        resources.ApplyResources(this.documentView, "importStateUserControl1");
        this.documentView.Name = "importStateUserControl1";
        helpProvider.SetShowHelp(this.documentView, ((bool)(resources.GetObject("importStateUserControl1.ShowHelp"))));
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
        resources.ApplyResources(this.licenseItem, "barButtonItemLoad13");
        this.licenseItem.Id = 39;
        this.licenseItem.ImageOptions.ImageIndex = 12;
        this.licenseItem.Name = "barButtonItemLoad13";
        // 
        // barButtonItemRecentDatabases
        // 
        resources.ApplyResources(this.aboutDialogItem, "barButtonItemRecentDatabases");
        this.aboutDialogItem.Id = 40;
        this.aboutDialogItem.ImageOptions.ImageIndex = 27;
        this.aboutDialogItem.Name = "barButtonItemRecentDatabases";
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
        this.showStatusBarItem.Id = 110;
        this.showStatusBarItem.Name = "barButtonItemDark";
        // 
        // barButtonItemBlue
        // 
        this.showLogItem.Id = 111;
        this.showLogItem.Name = "barButtonItemBlue";
        // 
        // barButtonItem2010Silver
        // 
        this.autoHideItem.Id = 112;
        this.autoHideItem.Name = "barButtonItem2010Silver";
        // 
        // barButtonItemEntireWorkSpace
        // 
        resources.ApplyResources(this.trayShowItem, "barButtonItemEntireWorkSpace");
        this.trayShowItem.Id = 77;
        this.trayShowItem.Name = "barButtonItemEntireWorkSpace";
        this.trayShowItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCaptureFullScreen);
        // 
        // barButtonItemSelectedRegion
        // 
        resources.ApplyResources(this.trayHideItem, "barButtonItemSelectedRegion");
        this.trayHideItem.Id = 78;
        this.trayHideItem.Name = "barButtonItemSelectedRegion";
        this.trayHideItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnCaptureRegion);
        // 
        // barSubItem2
        // 
        resources.ApplyResources(this.screenshotMenu, "barSubItem2");
        this.screenshotMenu.Id = 79;
        this.screenshotMenu.ImageOptions.ImageIndex = 82;
        this.screenshotMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
        new DevExpress.XtraBars.LinkPersistInfo(this.trayShowItem),
        new DevExpress.XtraBars.LinkPersistInfo(this.trayHideItem),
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
        resources.ApplyResources(this.captureRegionItem, "barButtonItem1");
        this.captureRegionItem.Id = 81;
        this.captureRegionItem.ImageOptions.ImageIndex = 83;
        this.captureRegionItem.Name = "barButtonItem1";
        this.captureRegionItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((s, e) =>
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
        this.compactModeItem.Id = 113;
        this.compactModeItem.Name = "barButtonItemRealDark";
        // 
        // barButtonItem9
        // 
        resources.ApplyResources(this.previousTabItem, "barButtonItem9");
        this.previousTabItem.Id = 116;
        this.previousTabItem.Name = "barButtonItem9";
        // 
        // barButtonItemSpanish
        // 
        resources.ApplyResources(this.dumpItem, "barButtonItemSpanish");
        this.dumpItem.Id = 126;
        this.dumpItem.ImageOptions.ImageIndex = 50;
        this.dumpItem.Name = "barButtonItemSpanish";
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
        new DevExpress.XtraBars.LinkPersistInfo(this.captureRegionItem)});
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
        this.Controls.Add(this.propertiesDockPanel);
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
        this.propertiesDockPanel.ResumeLayout(false);
        this.navigatorDockPanel.ResumeLayout(false);
        this.navigatorContainer.ResumeLayout(false);
        this.alertDockPanel.ResumeLayout(false);
        this.chartDockPanel.ResumeLayout(false);
        this.chartContainer.ResumeLayout(false);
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
