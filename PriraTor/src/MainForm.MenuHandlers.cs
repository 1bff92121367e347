/*
 * Menu and toolbar handlers for the main window: per-account import menus, opening, closing and
 * backing up the database, the recent-files and window lists, quote download captions, the
 * status-bar progress item, language checks and enable states. Clicked bar items carry their
 * target in Tag (an account, an AccountSlot, a file path or a dock panel), and each handler casts
 * it back before acting. Work goes to AppState, importService, quoteFeed and updateService, and
 * user choices are written to Settings.Default and saved at once. Most handlers that change
 * database state end with RefreshStatusBar so the status bar matches the new state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using DevExpress.XtraBars;
using PriraTor.DockPanels;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Properties;
using PriraTor.ServiceModel;
using PriraTor.Utils;

internal sealed partial class MainForm : DevExpress.XtraEditors.XtraForm
{
    /// <summary>
    /// Builds the import entries for one account. If a plugin resolves from the account's
    /// ImporterModule, it adds the first plugin button and, where the plugin's flags allow, a
    /// second and a third. Each is tagged with an AccountSlot whose index 1, 2 or 3
    /// OnImportPluginClick maps to ImportButton.First, Second or Third. With no plugin, a single
    /// generic "Import..." entry is tagged with the account itself.
    /// </summary>
    private void BuildImportMenu(AccountExt account, DevExpress.XtraBars.BarSubItem parentItem, bool enabled)
    {

        var importPlugin = importService.GetImportPluginByID(account.ImporterModule);
        if (importPlugin != null)
        {
            var firstSlot = new AccountSlot();
            firstSlot.SetAccount(account);
            firstSlot.SetIndex(1);
            CreateMenuButton(parentItem, StringResources.GetMfImport() + " - " + importPlugin.FirstButtonText, enabled, false, OnImportPluginClick, firstSlot);

            if (importPlugin.SecondButtonEnabled)
            {
                var secondSlot = new AccountSlot();
                secondSlot.SetAccount(account);
                secondSlot.SetIndex(2);
                CreateMenuButton(parentItem, StringResources.GetMfImport() + " - " + importPlugin.SecondButtonText, enabled, false, OnImportPluginClick, secondSlot);
            }

            if (importPlugin.ThirdButtonEnabled)
            {
                var thirdSlot = new AccountSlot();
                thirdSlot.SetAccount(account);
                thirdSlot.SetIndex(3);
                CreateMenuButton(parentItem, StringResources.GetMfImport() + " - " + importPlugin.ThirdButtonText, enabled, false, OnImportPluginClick, thirdSlot);
            }
        }
        else
        {
            CreateMenuButton(parentItem, StringResources.GetMfImport() + @"...", enabled, false, OnAccountImportItemClick, account);
        }

        // The module-selection entry is passed true for enabled, so it stays usable even when the
        // import buttons above are disabled.
        CreateMenuButton(parentItem, StringResources.GetMmSelectImportModule(), true, true, delegate(object o, ItemClickEventArgs @event)
        {
            AccountExt taggedAccount = (@event.Item as BarButtonItem)?.Tag as AccountExt;
            if (taggedAccount != null)
            {
                ImportAccountData(taggedAccount);
            }
        }, account);
    }

    /// <summary>
    /// Runs ImportAccountData first. If the account then resolves to a plugin, the clicked item is
    /// retagged with a slot of index 1 and the click is forwarded, so the plugin's first import
    /// runs straight away.
    /// </summary>
    private void OnAccountImportItemClick(object sender, ItemClickEventArgs e)
    {
        AccountExt accountExt = (e.Item as BarButtonItem)?.Tag as AccountExt;
        if (accountExt != null)
        {
            ImportAccountData(accountExt);
            if (importService.GetImportPluginByID(accountExt.ImporterModule) != null)
            {
                var slot = new AccountSlot();
                slot.SetAccount(accountExt);
                slot.SetIndex(1);
                e.Item.Tag = slot;
                OnImportPluginClick(sender, e);
            }
        }
    }

    /// <summary>
    /// Does nothing but refresh the status bar unless a database is open and the slot names an
    /// importer module.
    /// </summary>
    private void OnImportPluginClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        if (DatabaseService.IsDatabaseOpen)
        {
            AccountSlot slot = (e.Item as BarButtonItem)?.Tag as AccountSlot;
            if (slot != null && !string.IsNullOrEmpty(slot.GetAccount().ImporterModule))
            {
                ImportPluginView importPluginView = importService.GetImportPluginByID(slot.GetAccount().ImporterModule);
                // Slot indexes other than 1 to 3 run no import but still switch to the log panel
                // below.
                switch (slot.GetIndex())
                {
                    case 1:
                        importService.DoImport(slot.GetAccount(), importPluginView, ImportService.ImportButton.First);
                        break;
                    case 2:
                        importService.DoImport(slot.GetAccount(), importPluginView, ImportService.ImportButton.Second);
                        break;
                    case 3:
                        importService.DoImport(slot.GetAccount(), importPluginView, ImportService.ImportButton.Third);
                        break;
                }

                // Brings the log panel forward so the import's output is visible once DoImport
                // returns.
                dockManager.ActivePanel = logDockPanel;
            }
        }

        RefreshStatusBar();
    }

    private void OnOpenDatabaseClick(object sender, ItemClickEventArgs e)
    {
        using (OpenFileDialog openFileDialog = new OpenFileDialog())
        {
            // Starts the dialog in the last database folder only if that folder still exists;
            // otherwise the dialog picks its own default.
            if (!string.IsNullOrEmpty(Settings.Default.LastDBLocation) &&
                Directory.Exists(Settings.Default.LastDBLocation))
                openFileDialog.InitialDirectory = Settings.Default.LastDBLocation;

            openFileDialog.Filter = Constants.DatabaseFileDialogFilter;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Old feedback messages are cleared before opening, so only messages from this
                // database are shown.
                UiFeedbackHost.ClearFeedbackMessages();
                string fileName = openFileDialog.FileName;
                AppState.OpenDatabase(fileName);
            }
        }

        RefreshStatusBar();
    }

    /// <summary>
    /// Clearing LastDB and saving means the closed database is no longer recorded as the last one
    /// used.
    /// </summary>
    private void OnCloseDatabaseClick(object sender, ItemClickEventArgs e)
    {
        AppState.CloseDatabase();
        Settings.Default.LastDB = "";
        Settings.Default.Save();
        RefreshStatusBar();
    }

    /// <summary>
    /// The database is closed and settings are saved before Application.Exit, so neither depends on
    /// the close events that follow.
    /// </summary>
    private void OnExitClick(object sender, ItemClickEventArgs e)
    {
        AppState.CloseDatabase();
        Settings.Default.Save();
        Application.Exit();
    }

    private void OnAboutClick(object sender, ItemClickEventArgs e)
    {
        using (AboutDialog aboutDialog = new AboutDialog(true))
        {
            aboutDialog.ShowDialog(this);
        }
    }

    /// <summary>
    /// Rebuilds the recent-databases submenu from Settings.Default.RecentList. Distinct keeps the
    /// first copy of each path, and Reverse then puts the last entries first. For example [a, b, a,
    /// c] becomes [a, b, c] and then [c, b, a], captioned "&amp;1 c", "&amp;2 b", "&amp;3 a", where
    /// the ampersand makes the number an access key.
    /// </summary>
    private void RebuildRecentFilesMenu(object sender, EventArgs e)
    {
        recentDatabasesMenu.ItemLinks.Clear();
        int entryNumber = 1;
        if (Settings.Default.RecentList != null)
        {
            foreach (string filePath in Settings.Default.RecentList.Cast<string>().Distinct<string>()
                .Reverse<string>())
            {
                // The open database and null or empty paths are skipped, and entryNumber only
                // advances for entries actually shown, so the numbers have no gaps.
                if (DatabaseService.FileName != filePath && filePath != null && filePath != "")
                {
                    var barButtonItem = new BarButtonItem(barManager,
                        string.Format("&{0} {1}", entryNumber, new FileInfo(filePath).Name));
                    barButtonItem.ItemClick += OnRecentFileClick;
                    barButtonItem.Tag = filePath;
                    recentDatabasesMenu.AddItem(barButtonItem);
                    entryNumber++;
                }
            }
        }

        // With no usable entries, the placeholder item is shown so the submenu is never empty.
        if (recentDatabasesMenu.ItemLinks.Count == 0)
            recentDatabasesMenu.AddItem(noRecentDatabaseItem);
    }

    /// <summary>
    /// Rebuilds the window menu: every link except the close-all item is removed, then one entry is
    /// added per registered dock panel.
    /// </summary>
    private void RebuildWindowsMenu(object sender, EventArgs e)
    {
        // ToArray takes a snapshot so links can be removed from windowMenu.ItemLinks while looping
        // over them.
        foreach (BarButtonItemLink barButtonItemLink in windowMenu.ItemLinks.Cast<BarButtonItemLink>().ToArray<BarButtonItemLink>().Where(a => a.Item != closeAllItem))
        {
            windowMenu.RemoveLink(barButtonItemLink);
        }

        bool isFirstPanel = true;
        foreach (PriraTorBaseDockPanel dockPanel in AppState.DockingService.GetRegisteredPanels())
        {
            var barButtonItem = new BarButtonItem();
            barButtonItem.Caption = dockPanel.TabText;
            barButtonItem.Tag = dockPanel;
            barButtonItem.ItemClick += OnWindowItemClick;
            BarItemLink barItemLink = windowMenu.AddItem(barButtonItem);

            // Only the first panel entry starts a group, which puts one separator between the
            // close-all item and the panel list.
            if (isFirstPanel)
            {
                barItemLink.BeginGroup = true;
            }

            isFirstPanel = false;
        }
    }

    /// <summary>
    /// Resets both captions to their base text each time, so repeated calls never stack suffixes.
    /// The plugin's ShortDescription is appended only when a database is open, the master account
    /// has a historical module and a plugin resolves. "..." is always appended, giving for example
    /// "Import - X...".
    /// </summary>
    private void UpdateDownloadCaptions(object sender, EventArgs e)
    {
        importQuotesItem.Caption = StringResources.GetMfImport();
        importIntradayQuotesItem.Caption = StringResources.GetMfImportIntraday();
        if (DatabaseService.IsDatabaseOpen && accountDatabase.MasterAccount() != null && accountDatabase.MasterAccount().HistoricalDataModule != null)
        {
            HistoricalDataPluginView historicalPlugin = quoteFeed.GetHistoricalPlugin();
            if (historicalPlugin != null)
            {
                importQuotesItem.Caption = importQuotesItem.Caption + @" - " + historicalPlugin.ShortDescription;
                // Both download items are disabled while the quote feed reports an import already
                // running.
                importQuotesItem.Enabled = !quoteFeed.ImportRunning;
                importIntradayQuotesItem.Visibility =
                    historicalPlugin.SupportsIntraday ? BarItemVisibility.Always : BarItemVisibility.Never;
                importIntradayQuotesItem.Caption = importIntradayQuotesItem.Caption + @" - " + historicalPlugin.ShortDescription;
                importIntradayQuotesItem.Enabled = !quoteFeed.ImportRunning;
            }
        }

        importQuotesItem.Caption += "...";
        importIntradayQuotesItem.Caption += "...";
    }

    /// <summary>
    /// The Tag holds the path stored by RebuildRecentFilesMenu. An existing file is opened; a
    /// missing one may, after a yes/no confirmation, be removed from the saved recent list.
    /// </summary>
    private void OnRecentFileClick(object sender, ItemClickEventArgs e)
    {
        if (e.Item != null && e.Item.Tag != null && e.Item.Tag is string)
        {
            if (File.Exists(e.Item.Tag.ToString()))
            {
                AppState.OpenDatabase(e.Item.Tag.ToString());
                RefreshStatusBar();
                return;
            }

            if (UiFeedbackHost.ConfirmYesNo(this))
            {
                Settings.Default.RecentList.Remove(e.Item.Tag.ToString());
                Settings.Default.RecentList = Settings.Default.RecentList; // marks the list changed: mono saves no in-place change
                Settings.Default.Save();
            }
        }
    }

    /// <summary>
    /// RunLicenseCheck runs on a thread-pool thread, not on the UI thread.
    /// </summary>
    private void StartBackgroundWork() => ThreadPool.QueueUserWorkItem(RunLicenseCheck, null);

    private void OnHelpRequested(object sender, HelpEventArgs e)
    {
        Help.ShowHelp(this, AppState.HelpPath);
    }

    /// <summary>
    /// Size and position are saved only in the Normal state, so maximized or minimized bounds never
    /// replace the restore bounds. The state itself is always saved.
    /// </summary>
    private void OnMainFormClosing(object sender, FormClosingEventArgs e)
    {
        if (base.WindowState == FormWindowState.Normal)
        {
            Settings.Default.MainWindowSize = base.Size;
            Settings.Default.MainWindowPos = base.Location;
        }

        Settings.Default.MainWindowState = base.WindowState;
        isAutoStart = true;
        AppState.CloseDatabase();
        Settings.Default.Save();
        // Cancel is set to false explicitly, so the form always closes after the database is
        // closed and settings are saved.
        e.Cancel = false;
    }

    private void OnRefreshClick(object sender, EventArgs e)
    {
        RefreshStatusBar();
    }

    /// <summary>
    /// Chart colors are updated and the active skin name is saved so the skin is kept for the next
    /// run.
    /// </summary>
    private void SaveSkinSetting(object sender, EventArgs e)
    {
        AppState.UpdateChartColors();
        Settings.Default.SkinName = lookAndFeel.LookAndFeel.ActiveSkinName;
        Settings.Default.Save();
    }

    /// <summary>
    /// In read-only license mode, every item in menuItemEntries is disabled along with quote import
    /// and adding trades. Then, if the license does not cover the open database, it is closed.
    /// </summary>
    private void UpdateReadOnlyState()
    {
        bool enabled = !licenseService.ReadOnlyMode;

        foreach (MenuEntry entry in menuItemEntries)
        {
            entry.GetItem().Enabled = enabled;
        }

        importQuotesItem.Enabled = enabled;
        addNewTradeItem.Enabled = enabled;
        if (!AppState.CheckLicenseForDatabase())
        {
            AppState.CloseDatabase();
        }
    }

    /// <summary>
    /// The update is marshalled through AppState.InvokeOnUi so the controls are changed on the UI
    /// thread.
    /// </summary>
    private void OnDatabaseChangedRefresh(object sender, EventArgs e)
    {
        AppState.InvokeOnUi(UpdateReadOnlyState);
    }

    /// <summary>
    /// The bar's maximum comes from FirstIndex and its value from LastIndex. For example,
    /// FirstIndex 200 and LastIndex 50 show the bar a quarter filled.
    /// </summary>
    private void OnProgressChanged(object sender, ProgressEventArgs e)
    {
        progressBarRepository.Minimum = 0;
        progressBarRepository.Maximum = e.FirstIndex;
        progressItem.Caption = e.Text;
        progressItem.EditValue = e.LastIndex;
    }

    /// <summary>
    /// Resets the range to 0–100 and clears the caption before showing the bar, so text from an
    /// earlier run does not remain.
    /// </summary>
    private void OnProgressStarted(object sender, EventArgs e)
    {
        progressBarRepository.Minimum = 0;
        progressBarRepository.Maximum = 100;
        progressItem.Caption = "";
        progressItem.Visibility = BarItemVisibility.Always;
    }

    /// <summary>
    /// After the bar is hidden, every change event is raised and the selection is reset, so all
    /// views reload data that the finished operation may have changed.
    /// </summary>
    private void OnProgressCompleted(object sender, EventArgs e)
    {
        progressItem.Visibility = BarItemVisibility.Never;
        updateService.RaiseAccountsChanged();
        updateService.RaiseTradesChanged();
        updateService.RaiseInstrumentsChanged(null, null);
        updateService.RaiseEquityChanged(false);
        updateService.RaiseCashTransactionsChanged(false);
        AppState.SelectionServiceRX.Reset();
        RefreshStatusBar();
    }

    private void OnActivateMainPanelClick(object sender, ItemClickEventArgs e)
    {
        dockManager.ActivePanel = logDockPanel;
    }

    /// <summary>
    /// The MessageSink is created on first use and then reused. It is shown modeless, owned by the
    /// main form, and only if not already visible; the message-level item's image is changed as it
    /// opens.
    /// </summary>
    private void OnImportStateClick(object sender, ItemClickEventArgs e)
    {
        if (messageSink == null)
            messageSink = new MessageSink();
        if (!messageSink.Visible)
        {
            messageSink.StartPosition = FormStartPosition.CenterParent;
            messageLevelItem.ImageIndex = 30;
            messageSink.Show(this);
        }
    }

    /// <summary>
    /// After the registration dialog closes, the license check is queued again so a new
    /// registration takes effect.
    /// </summary>
    private void OnLicenseClick(object sender, ItemClickEventArgs e)
    {
        using (RegisterForm registerForm = new RegisterForm(licenseService))
        {
            registerForm.ShowDialog(this);
            StartBackgroundWork();
        }
    }

    /// <summary>
    /// Deletes the tags the user marked, looked up by name. ToDictionary throws if two tags share a
    /// name, and marked names with no matching tag are ignored.
    /// </summary>
    private void OnManageTagsClick(object sender, ItemClickEventArgs e)
    {
        using (TagSelectionDialog tagSelectionDialog = ResolutionExtensions.Resolve<TagSelectionDialog>(container))
        {
            if (tagSelectionDialog.ShowDialog(this) == DialogResult.OK)
            {
                Dictionary<string, TagExt> dictionary =
                    (from x in tagDatabase.GetAll()
                            select x)
                        .ToDictionary(a => a.Name);
                foreach (string item in tagSelectionDialog.CollectMarkedTags())
                {
                    if (dictionary.TryGetValue(item, out var tag))
                    {
                        tagDatabase.Delete(tag);
                    }
                }

                // TradesChanged is raised because trade views show the tags just deleted.
                updateService.RaiseTradesChanged();
            }
        }
    }

    /// <summary>
    /// FilterChanged is raised however the dialog was closed.
    /// </summary>
    private void OnFilterClick(object sender, ItemClickEventArgs e)
    {
        using (FilterDialog filterDialog = ResolutionExtensions.Resolve<FilterDialog>(container))
        {
            filterDialog.ShowDialog(this);
            updateService.RaiseFilterChanged();
        }
    }

    private void OnInitialWizardClick(object sender, ItemClickEventArgs e)
    {
        AppState.ShowSetupWizard();
    }

    private void OnWindowItemClick(object sender, ItemClickEventArgs e)
    {
        PriraTorBaseDockPanel panel = e.Item.Tag as PriraTorBaseDockPanel;
        if (panel != null)
        {
            AppState.DockingService.SetActivePanel(panel);
        }
    }

    private void OnBackupDatabaseClick(object sender, ItemClickEventArgs e)
    {
        using (SaveFileDialog saveFileDialog = new SaveFileDialog())
        {
            saveFileDialog.Filter = Constants.DatabaseFileDialogFilter;
            if (saveFileDialog.ShowDialog(AppState.MainForm) == DialogResult.OK)
                DatabaseService.BackupTo(saveFileDialog.FileName);
        }
    }

    /// <summary>
    /// With no historical module set, the plugin dialog is shown first. The module is then read
    /// again, so the download and the status refresh run only if a module is now set.
    /// </summary>
    private void OnDownloadHistoryClick(object sender, ItemClickEventArgs e)
    {
        if (string.IsNullOrEmpty(accountDatabase.MasterAccount().HistoricalDataModule))
        {
            ShowHistoricalPluginDialog();
        }

        if (!string.IsNullOrEmpty(accountDatabase.MasterAccount().HistoricalDataModule))
        {
            quoteFeed.StartDownload();
        }

        if (!string.IsNullOrEmpty(accountDatabase.MasterAccount().HistoricalDataModule))
        {
            RefreshStatusBar();
        }
    }

    /// <summary>
    /// Unlike the daily download, this does not offer the plugin dialog when no module is set; it
    /// simply does nothing.
    /// </summary>
    private void OnDownloadIntradayClick(object sender, ItemClickEventArgs e)
    {
        if (!string.IsNullOrEmpty(accountDatabase.MasterAccount().HistoricalDataModule))
        {
            quoteFeed.StartDownload(true, true);
        }
    }

    private void OnSetupHistoricalClick(object sender, ItemClickEventArgs e)
    {
        ShowHistoricalPluginDialog();
    }

    /// <summary>
    /// The zoom editor holds a percentage, so 150 becomes a factor of 1.5 on the active panel.
    /// </summary>
    private void OnZoomChanged(object sender, EventArgs e)
    {
        PriraTorBaseDockPanel panel = AppState.DockingService.GetActivePanel();
        panel.Zoom = Convert.ToSingle(zoomItem.EditValue) / 100f;
    }

    /// <summary>
    /// Sets the language check items from the saved culture's English name: Hungarian, German or
    /// Spanish if the name contains that word, otherwise English. The busy scope is open while the
    /// checks are set, and the language click handlers do nothing while busyScope.Current is set.
    /// </summary>
    private void UpdateLanguageChecks(object sender, EventArgs e)
    {
        using (busyScope.CreateNewScope(true))
        {
            hungarianCheckItem.Checked = false;
            englishCheckItem.Checked = false;
            germanCheckItem.Checked = false;
            spanishCheckItem.Checked = false;
            if (Settings.Default.Language.EnglishName.Contains("Hungarian"))
                hungarianCheckItem.Checked = true;
            else if (Settings.Default.Language.EnglishName.Contains("German"))
                germanCheckItem.Checked = true;
            else if (Settings.Default.Language.EnglishName.Contains("Spanish"))
                spanishCheckItem.Checked = true;
            else
                englishCheckItem.Checked = true;
        }
    }

    /// <summary>
    /// ChangeLanguage runs before the item is checked; the busyScope test keeps a programmatic
    /// check from changing the language again.
    /// </summary>
    private void OnGermanClick(object sender, ItemClickEventArgs e)
    {
        if (!busyScope.Current)
        {
            AppState.ChangeLanguage(new CultureInfo("de"));
            germanCheckItem.Checked = true;
        }
    }

    private void OnEnglishClick(object sender, ItemClickEventArgs e)
    {
        if (!busyScope.Current)
        {
            AppState.ChangeLanguage(new CultureInfo("en-US"));
            englishCheckItem.Checked = true;
        }
    }

    private void OnSpanishClick(object sender, ItemClickEventArgs e)
    {
        if (!busyScope.Current)
        {
            AppState.ChangeLanguage(new CultureInfo("es"));
            spanishCheckItem.Checked = true;
        }
    }

    private void OnHelpIndexClick(object sender, ItemClickEventArgs e)
    {
        Help.ShowHelpIndex(this, AppState.HelpPath);
    }

    private void OnMaintenanceClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        AppState.OpenPricesPage();
    }

    private void OnHelpContentsClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        Help.ShowHelp(this, AppState.HelpPath, HelpNavigator.TableOfContents);
    }

    /// <summary>
    /// Opens the trade form in New mode with no existing trade; the form is resolved from the
    /// container and disposed after its modal dialog closes.
    /// </summary>
    private void OnAddNewTradeClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        using (AddNewTradeForm addNewTradeForm = ResolutionExtensions.Resolve<AddNewTradeForm>(container))
        {
            addNewTradeForm.Setup(AddNewTradeForm.FormMode.New, (PriraTor.View.TradeView)null);
            addNewTradeForm.ShowDialog();
        }
    }

    private void OnBackgroundRefreshClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        StartBackgroundWork();
    }

    private void OnCheckForUpdatesClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
    {
        LoadDataAsync(true, false);
    }

    /// <summary>
    /// Every database-dependent menu and item follows whether a database is open. With a database
    /// open, the docking service hides all panels; with none open, it shows them all.
    /// </summary>
    private void UpdateMenuEnabledState()
    {
        bool isDatabaseOpen = DatabaseService.IsDatabaseOpen;
        accountMenu.Enabled = isDatabaseOpen;
        tradingMenu.Enabled = isDatabaseOpen;
        importMenu.Enabled = isDatabaseOpen;
        quotesMenu.Enabled = isDatabaseOpen;
        toolsMenu.Enabled = isDatabaseOpen;
        loadVersion13Item.Enabled = isDatabaseOpen;
        backupDatabaseItem.Enabled = isDatabaseOpen;
        closeDatabaseItem.Enabled = isDatabaseOpen;
        mergeDatabasesItem.Enabled = isDatabaseOpen;
        saveAsItem.Enabled = isDatabaseOpen;
        layoutMenu.Enabled = isDatabaseOpen;
        tradingToolsMenu.Enabled = isDatabaseOpen;
        if (isDatabaseOpen)
        {
            AppState.DockingService.HideAll();
            return;
        }

        AppState.DockingService.ShowAll();
    }
}
