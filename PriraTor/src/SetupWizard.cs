/*
 * Runs a first-start setup wizard with seven pages: welcome, registration, account, import module,
 * quote plugin, markets and completion. The constructor builds the controls, fills the two plugin
 * lists, and subscribes to license changes; OnClosed removes that subscription. A trial request
 * runs on a thread-pool thread and marshals its progress updates through AppState.InvokeOnUi. A
 * registration request runs as a task awaited from the UI thread. The page-change and Finish
 * handlers wired in InitializeComponent read the selections that the list handlers and the shared
 * Settings button act on, so every user choice is written back only when Finish is clicked.
 */
using PriraTor.Framework.DbServices;

public sealed partial class SetupWizard : DevExpress.XtraEditors.XtraForm
{
    /// <summary>
    /// Read for the master account by the Settings click on the import page and by the Finish
    /// handler, which also saves it through Update.
    /// </summary>
    private readonly PriraTor.Database.Extensibility.Services.IAccountDatabaseService accountDatabaseService;
    /// <summary>
    /// Register, RegisterTrial and Validate are called only from worker threads, while
    /// LicenseChanged is subscribed in the constructor and removed in OnClosed.
    /// </summary>
    private readonly PriraTor.Common.License.ILicenseService licenseService;
    private readonly PriraTor.ServiceModel.IQuoteFeedService quoteFeedService;
    private readonly PriraTor.ServiceModel.IImportService importService;
    private readonly PriraTor.ServiceModel.ISettingsService settingsService;
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraWizard.WizardControl wizardControl;
    private DevExpress.XtraWizard.WelcomeWizardPage wpWelcome;
    private DevExpress.XtraWizard.WizardPage wpRegistration;
    private DevExpress.XtraWizard.CompletionWizardPage wpCompletion;
    private DevExpress.XtraEditors.LabelControl label2;
    private DevExpress.XtraEditors.TextEdit textBoxKey;
    private DevExpress.XtraWizard.WizardPage wpAccount;
    /// <summary>
    /// Supplies the database path and currency code passed to AppState.CreateNewDatabase when the
    /// wizard moves from the account page to the import page.
    /// </summary>
    private NewDatabaseControl newDatabaseControl;
    private DevExpress.XtraEditors.SimpleButton simpleButtonTrial;
    private DevExpress.XtraEditors.SimpleButton simpleButtonRegister;
    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraEditors.ListBoxControl listBoxControl1;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraEditors.LabelControl labelControlLicenseState;
    private DevExpress.XtraEditors.LabelControl labelControlStatusDays;
    private DevExpress.XtraEditors.PictureEdit pictureEdit1;
    private DevExpress.XtraWizard.WizardPage wizardPageImportModule;
    private DevExpress.XtraEditors.ListBoxControl listBoxControlImportModules;
    private DevExpress.XtraEditors.SimpleButton simpleButtonSettings;
    private DevExpress.XtraWizard.WizardPage wizardPageQuotePluginModule;
    private DevExpress.XtraEditors.ListBoxControl listBoxControlQuoteModules;
    private DevExpress.XtraWizard.WizardPage wizardPageMarkets;
    /// <summary>
    /// Its Entry is set to the Markets value of the look-and-feel settings each time the markets
    /// page is shown.
    /// </summary>
    private MarketsSettingsEditor tradedMarketsXtraEditor1;

    /// <summary>
    /// The services must be assigned before InitializeComponent, because FillPlugins and the event
    /// handlers read them.
    /// </summary>
    public SetupWizard(PriraTor.Database.Extensibility.Services.IAccountDatabaseService accountDatabaseService, PriraTor.Common.License.ILicenseService licenseService, PriraTor.ServiceModel.IQuoteFeedService quoteFeedService, PriraTor.ServiceModel.ISettingsService settingsService, PriraTor.ServiceModel.IImportService importService)
    {
        this.accountDatabaseService = accountDatabaseService;
        this.licenseService = licenseService;
        this.quoteFeedService = quoteFeedService;
        this.importService = importService;
        this.settingsService = settingsService;
        this.InitializeComponent();
        // This must follow InitializeComponent, which sets the path to an empty string; otherwise
        // the default path would be overwritten.
        this.newDatabaseControl.ResetToDefaultPath();
        // Must follow InitializeComponent, because both list boxes are created there and would be
        // null before it.
        this.FillPlugins();
        // The shared Settings button stays hidden until the import or quote page is shown, where
        // the page-change handler makes it visible.
        this.simpleButtonSettings.Visible = false;
        // Paired with the removal in OnClosed, so each form instance holds exactly one
        // subscription while open.
        this.licenseService.LicenseChanged += this.LicenseService_LicenseChanged;
    }

    private void LicenseService_LicenseChanged(object sender, System.EventArgs e)
    {
        // Registration and trial run on worker threads, so the event may arrive off the UI thread
        // and is marshalled before touching the label.
        AppState.InvokeOnUi(() => { this.labelControlLicenseState.Text = AppState.GetLicenseStatusText(); });
    }

    protected override void OnClosed(System.EventArgs e)
    {
        // Unsubscribing stops the service from holding this form and updating labels after close.
        this.licenseService.LicenseChanged -= this.LicenseService_LicenseChanged;
    }

    private void FillPlugins()
    {
        // Items keep the order in which the import service enumerates its plugin views, and each
        // one is wrapped so the list handlers can read Module.
        foreach (PriraTor.ServiceModel.ImportPluginView importPlugin in this.importService.ImportPluginViews)
        {
            this.listBoxControlImportModules.Items.Add(new ImportDialog.ImportModuleItem(importPlugin));
        }
        foreach (PriraTor.ServiceModel.HistoricalDataPluginView quotePlugin in this.quoteFeedService.ImportPlugins)
        {
            // The quote plugins are added before the "none" entry, so that entry is always last in
            // the list.
            this.listBoxControlQuoteModules.Items.Add(new QuotePluginSelectorForm.PluginHelper(quotePlugin));
        }
        // This entry wraps a null plugin to mean "no quote plugin". Finish checks IsNull and then
        // leaves the historical plugin unchanged.
        this.listBoxControlQuoteModules.Items.Add(new QuotePluginSelectorForm.PluginHelper(new PriraTor.ServiceModel.HistoricalDataPluginView(null)));
    }

    private void simpleButtonTrial_Click(object sender, System.EventArgs e)
    {
        // OnTrial receives a null state because this overload passes no state object. The click
        // handler returns at once, and the button is disabled later through ShowTrialProgress.
        bool queued = System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.OnTrial));
    }

    private void simpleButtonRegister_Click(object sender, System.EventArgs e)
    {
        // Not awaited, so the handler returns at the first await in OnRegisterAsync while
        // registration continues on a worker thread.
        this.OnRegisterAsync();
    }

    private void WizardForm_Shown(object sender, System.EventArgs e)
    {
        // Refreshes the status once the form is first visible, before the registration page has
        // been entered.
        this.labelControlLicenseState.Text = AppState.GetLicenseStatusText();
    }

    private void wpRegistration_Enter(object sender, System.EventArgs e)
    {
        // Re-reading on each entry keeps the label current after the user goes back and forward
        // between pages.
        this.labelControlLicenseState.Text = AppState.GetLicenseStatusText();
    }

    private void listBoxControlImportModules_SelectedValueChanged(object sender, System.EventArgs e)
    {
        // The as cast yields null both when nothing is selected and when the item is of another
        // type, and the null check below covers both cases.
        ImportDialog.ImportModuleItem moduleHelper = this.listBoxControlImportModules.SelectedItem as ImportDialog.ImportModuleItem;
        if (moduleHelper != null)
        {
            // With no selection, the button keeps its state; the page-change handler disables it
            // on entry.
            this.simpleButtonSettings.Enabled = moduleHelper.Module.HasSetup;
        }
    }

    private void listBoxControlQuoteModules_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        QuotePluginSelectorForm.PluginHelper pluginHelper = this.listBoxControlQuoteModules.SelectedItem as QuotePluginSelectorForm.PluginHelper;
        if (pluginHelper != null)
        {
            this.simpleButtonSettings.Enabled = pluginHelper.Plugin.HasSetup;
        }
    }

    private void simpleButtonSettings_Click(object sender, System.EventArgs e)
    {
        // One Settings button serves two pages, so the current page decides which list is read.
        if (this.wizardControl.SelectedPage == this.wizardPageImportModule)
        {
            ImportDialog.ImportModuleItem moduleHelper = this.listBoxControlImportModules.SelectedItem as ImportDialog.ImportModuleItem;
            if (moduleHelper != null)
            {
                // The master account exists here because the database was created when leaving the
                // account page.
                this.importService.ShowSetup(this.accountDatabaseService.MasterAccount(), moduleHelper.Module);
            }
        }
        // A separate if rather than an else, but only one page can be selected at a time, so at
        // most one branch runs.
        if (this.wizardControl.SelectedPage == this.wizardPageQuotePluginModule)
        {
            QuotePluginSelectorForm.PluginHelper pluginHelper = this.listBoxControlQuoteModules.SelectedItem as QuotePluginSelectorForm.PluginHelper;
            if (pluginHelper != null)
            {
                this.quoteFeedService.ShowSetup(pluginHelper.Plugin);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Besides layout, this wires the wizard flow. Moving from the account page to the import page
    /// creates the database. The import page disallows Back, so that step runs only once. Finish
    /// stores the chosen import module ID on the master account and sets the quote plugin unless
    /// the "none" entry is chosen.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupWizard));
        this.wizardControl = new DevExpress.XtraWizard.WizardControl();
        this.simpleButtonSettings = new DevExpress.XtraEditors.SimpleButton();
        this.wpWelcome = new DevExpress.XtraWizard.WelcomeWizardPage();
        this.wpCompletion = new DevExpress.XtraWizard.CompletionWizardPage();
        this.wpRegistration = new DevExpress.XtraWizard.WizardPage();
        this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
        this.labelControlLicenseState = new DevExpress.XtraEditors.LabelControl();
        this.labelControlStatusDays = new DevExpress.XtraEditors.LabelControl();
        this.simpleButtonTrial = new DevExpress.XtraEditors.SimpleButton();
        this.simpleButtonRegister = new DevExpress.XtraEditors.SimpleButton();
        this.label2 = new DevExpress.XtraEditors.LabelControl();
        this.textBoxKey = new DevExpress.XtraEditors.TextEdit();
        this.wpAccount = new DevExpress.XtraWizard.WizardPage();
        this.newDatabaseControl = new NewDatabaseControl();
        this.wizardPageImportModule = new DevExpress.XtraWizard.WizardPage();
        this.listBoxControlImportModules = new DevExpress.XtraEditors.ListBoxControl();
        this.wizardPageQuotePluginModule = new DevExpress.XtraWizard.WizardPage();
        this.listBoxControlQuoteModules = new DevExpress.XtraEditors.ListBoxControl();
        this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
        this.listBoxControl1 = new DevExpress.XtraEditors.ListBoxControl();
        this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
        this.wizardPageMarkets = new DevExpress.XtraWizard.WizardPage();
        this.tradedMarketsXtraEditor1 = new MarketsSettingsEditor();
        ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
        this.wizardControl.SuspendLayout();
        this.wpRegistration.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.textBoxKey.Properties)).BeginInit();
        this.wpAccount.SuspendLayout();
        this.wizardPageImportModule.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.listBoxControlImportModules)).BeginInit();
        this.wizardPageQuotePluginModule.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.listBoxControlQuoteModules)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
        this.layoutControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.listBoxControl1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
        this.wizardPageMarkets.SuspendLayout();
        this.SuspendLayout();
        // 
        // wizardControl
        // 
        this.wizardControl.Controls.Add(this.simpleButtonSettings);
        this.wizardControl.Controls.Add(this.wpWelcome);
        this.wizardControl.Controls.Add(this.wpCompletion);
        this.wizardControl.Controls.Add(this.wpRegistration);
        this.wizardControl.Controls.Add(this.wpAccount);
        this.wizardControl.Controls.Add(this.wizardPageImportModule);
        this.wizardControl.Controls.Add(this.wizardPageQuotePluginModule);
        this.wizardControl.Controls.Add(this.wizardPageMarkets);
        resources.ApplyResources(this.wizardControl, "wizardControl1");
        this.wizardControl.Name = "wizardControl1";
        this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
        this.wpWelcome,
        this.wpRegistration,
        this.wpAccount,
        this.wizardPageImportModule,
        this.wizardPageQuotePluginModule,
        this.wizardPageMarkets,
        this.wpCompletion});
        this.wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler((object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e) =>
        {
            if (e.Page == this.wizardPageImportModule && e.PrevPage == this.wpAccount)
            {
                AppState.CreateNewDatabase(this.newDatabaseControl.GetDatabasePath(), this.newDatabaseControl.GetCurrencyCode());
            }
            if (e.Page == this.wizardPageImportModule || e.Page == this.wizardPageQuotePluginModule)
            {
                this.simpleButtonSettings.Visible = true;
                this.simpleButtonSettings.Enabled = false;
                return;
            }
            if (e.Page == this.wizardPageMarkets)
            {
                PriraTor.Configuration.AppSettings.LookAndFeelSettings look = (PriraTor.Configuration.AppSettings.LookAndFeelSettings)this.settingsService.EnsureSettings(typeof(PriraTor.Configuration.AppSettings.LookAndFeelSettings));
                this.tradedMarketsXtraEditor1.Entry = look.Markets;
                return;
            }
            this.simpleButtonSettings.Visible = false;
        });
        this.wizardControl.FinishClick += new System.ComponentModel.CancelEventHandler((object sender, System.ComponentModel.CancelEventArgs e) =>
        {
            ImportDialog.ImportModuleItem moduleHelper = this.listBoxControlImportModules.SelectedItem as ImportDialog.ImportModuleItem;
            if (moduleHelper != null)
            {
                PriraTor.Framework.ModelExtension.AccountExt accountExt = this.accountDatabaseService.MasterAccount();
                accountExt.ImporterModule = moduleHelper.Module.ID;
                this.accountDatabaseService.Update(accountExt);
            }
            QuotePluginSelectorForm.PluginHelper pluginHelper = this.listBoxControlQuoteModules.SelectedItem as QuotePluginSelectorForm.PluginHelper;
            if (pluginHelper != null && !pluginHelper.Plugin.IsNull)
            {
                this.quoteFeedService.SetHistoricalPlugin(pluginHelper.Plugin.Plugin);
            }
        });
        // 
        // simpleButtonSettings
        // 
        resources.ApplyResources(this.simpleButtonSettings, "simpleButtonSettings");
        this.simpleButtonSettings.Name = "simpleButtonSettings";
        this.simpleButtonSettings.Click += new System.EventHandler(this.simpleButtonSettings_Click);
        // 
        // wpWelcome
        // 
        resources.ApplyResources(this.wpWelcome, "welcomeWizardPage");
        this.wpWelcome.Name = "welcomeWizardPage";
        // 
        // wpCompletion
        // 
        resources.ApplyResources(this.wpCompletion, "completionWizardPage");
        this.wpCompletion.Name = "completionWizardPage";
        // 
        // wpRegistration
        // 
        this.wpRegistration.Controls.Add(this.pictureEdit1);
        this.wpRegistration.Controls.Add(this.labelControlLicenseState);
        this.wpRegistration.Controls.Add(this.labelControlStatusDays);
        this.wpRegistration.Controls.Add(this.simpleButtonTrial);
        this.wpRegistration.Controls.Add(this.simpleButtonRegister);
        this.wpRegistration.Controls.Add(this.label2);
        this.wpRegistration.Controls.Add(this.textBoxKey);
        resources.ApplyResources(this.wpRegistration, "wizardPage1");
        this.wpRegistration.Name = "wizardPage1";
        this.wpRegistration.Enter += new System.EventHandler(this.wpRegistration_Enter);
        // 
        // pictureEdit1
        // 
        resources.ApplyResources(this.pictureEdit1, "pictureEdit1");
        this.pictureEdit1.Cursor = System.Windows.Forms.Cursors.Default;
        this.pictureEdit1.EditValue = AppResources.Icon6Primary();
        this.pictureEdit1.Name = "pictureEdit1";
        this.pictureEdit1.Properties.AllowFocused = false;
        this.pictureEdit1.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pictureEdit1.Properties.Appearance.BackColor")));
        this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
        this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.pictureEdit1.Properties.ReadOnly = true;
        // 
        // labelControlLicenseState
        // 
        resources.ApplyResources(this.labelControlLicenseState, "labelControlLicenseState");
        this.labelControlLicenseState.Name = "labelControlLicenseState";
        // 
        // labelControlStatusDays
        // 
        resources.ApplyResources(this.labelControlStatusDays, "labelControl1");
        this.labelControlStatusDays.Name = "labelControl1";
        // 
        // simpleButtonTrial
        // 
        resources.ApplyResources(this.simpleButtonTrial, "simpleButtonTrial");
        this.simpleButtonTrial.Name = "simpleButtonTrial";
        this.simpleButtonTrial.Click += new System.EventHandler(this.simpleButtonTrial_Click);
        // 
        // simpleButtonRegister
        // 
        resources.ApplyResources(this.simpleButtonRegister, "simpleButtonRegister");
        this.simpleButtonRegister.Name = "simpleButtonRegister";
        this.simpleButtonRegister.Click += new System.EventHandler(this.simpleButtonRegister_Click);
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label3");
        this.label2.Name = "label3";
        // 
        // textBoxKey
        // 
        resources.ApplyResources(this.textBoxKey, "textBoxKey");
        this.textBoxKey.Name = "textBoxKey";
        // 
        // wpAccount
        // 
        this.wpAccount.Controls.Add(this.newDatabaseControl);
        resources.ApplyResources(this.wpAccount, "wizardPage3");
        this.wpAccount.Name = "wizardPage3";
        // 
        // newDatabaseControl
        // 
        resources.ApplyResources(this.newDatabaseControl, "newDatabaseControl");
        this.newDatabaseControl.SetDatabasePath("");
        this.newDatabaseControl.Name = "newDatabaseControl";
        // 
        // wizardPageImportModule
        // 
        this.wizardPageImportModule.AllowBack = false;
        this.wizardPageImportModule.Controls.Add(this.listBoxControlImportModules);
        resources.ApplyResources(this.wizardPageImportModule, "wizardPage5");
        this.wizardPageImportModule.Name = "wizardPage5";
        // 
        // listBoxControlImportModules
        // 
        resources.ApplyResources(this.listBoxControlImportModules, "listBoxControlImportModules");
        this.listBoxControlImportModules.Name = "listBoxControlImportModules";
        this.listBoxControlImportModules.SelectedValueChanged += new System.EventHandler(this.listBoxControlImportModules_SelectedValueChanged);
        // 
        // wizardPageQuotePluginModule
        // 
        this.wizardPageQuotePluginModule.Controls.Add(this.listBoxControlQuoteModules);
        resources.ApplyResources(this.wizardPageQuotePluginModule, "wizardPage6");
        this.wizardPageQuotePluginModule.Name = "wizardPage6";
        // 
        // listBoxControlQuoteModules
        // 
        resources.ApplyResources(this.listBoxControlQuoteModules, "listBoxControlQuoteModules");
        this.listBoxControlQuoteModules.Name = "listBoxControlQuoteModules";
        this.listBoxControlQuoteModules.SelectedIndexChanged += new System.EventHandler(this.listBoxControlQuoteModules_SelectedIndexChanged);
        // 
        // layoutControl1
        // 
        this.layoutControl1.Controls.Add(this.listBoxControl1);
        resources.ApplyResources(this.layoutControl1, "layoutControl1");
        this.layoutControl1.Name = "layoutControl1";
        this.layoutControl1.Root = this.layoutControlGroup1;
        // 
        // listBoxControl1
        // 
        resources.ApplyResources(this.listBoxControl1, "listBoxControl1");
        this.listBoxControl1.Name = "listBoxControl1";
        this.listBoxControl1.StyleController = this.layoutControl1;
        // 
        // layoutControlGroup1
        // 
        resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
        this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        this.layoutControlGroup1.GroupBordersVisible = false;
        this.layoutControlGroup1.Name = "layoutControlGroup1";
        this.layoutControlGroup1.Size = new System.Drawing.Size(521, 346);
        // 
        // wizardPageMarkets
        // 
        this.wizardPageMarkets.Controls.Add(this.tradedMarketsXtraEditor1);
        resources.ApplyResources(this.wizardPageMarkets, "wizardPageMarkets");
        this.wizardPageMarkets.Name = "wizardPageMarkets";
        // 
        // tradedMarketsXtraEditor1
        // 
        resources.ApplyResources(this.tradedMarketsXtraEditor1, "tradedMarketsXtraEditor1");
        this.tradedMarketsXtraEditor1.Name = "tradedMarketsXtraEditor1";
        // 
        // WizardForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.wizardControl);
        this.HelpButton = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "WizardForm";
        this.ShowInTaskbar = false;
        this.Shown += new System.EventHandler(this.WizardForm_Shown);
        ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
        this.wizardControl.ResumeLayout(false);
        this.wpRegistration.ResumeLayout(false);
        this.wpRegistration.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.textBoxKey.Properties)).EndInit();
        this.wpAccount.ResumeLayout(false);
        this.wizardPageImportModule.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.listBoxControlImportModules)).EndInit();
        this.wizardPageQuotePluginModule.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.listBoxControlQuoteModules)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
        this.layoutControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.listBoxControl1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
        this.wizardPageMarkets.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// pictureEdit1 acts as a busy indicator, and disabling the button stops a second trial request
    /// while one is pending.
    /// </summary>
    private void ShowTrialProgress()
    {
        this.pictureEdit1.Visible = true;
        this.simpleButtonTrial.Enabled = false;
    }

    /// <summary>
    /// Undoes ShowTrialProgress and then re-reads the license status, so the label reflects the
    /// outcome whether the trial succeeded or failed.
    /// </summary>
    private void HideTrialProgress()
    {
        this.pictureEdit1.Visible = false;
        this.simpleButtonTrial.Enabled = true;
        this.labelControlLicenseState.Text = AppState.GetLicenseStatusText();
    }

    /// <summary>
    /// Because this is async void, the caller cannot await it. The lines after the await resume on
    /// the UI thread via the captured WinForms context, so they may touch controls directly.
    /// </summary>
    private async void OnRegisterAsync()
    {
        // Mirrors ShowTrialProgress but disables the Register button instead, so a second
        // registration cannot start while one is running.
        this.pictureEdit1.Visible = true;
        this.simpleButtonRegister.Enabled = false;
        // OnRegister runs on a worker thread, which keeps the UI responsive during the license
        // service calls.
        await System.Threading.Tasks.Task.Factory.StartNew(new System.Action(this.OnRegister));
        this.pictureEdit1.Visible = false;
        this.simpleButtonRegister.Enabled = true;
        this.labelControlLicenseState.Text = AppState.GetLicenseStatusText();
    }

    /// <summary>
    /// The state parameter is required by WaitCallback and is not read.
    /// </summary>
    private void OnTrial(object state)
    {
        // Needed because this method runs on a pool thread, not the UI thread.
        AppState.InvokeOnUi(new System.Action(this.ShowTrialProgress));
        try
        {
            // Validate runs only if RegisterTrial did not throw; either failure skips to the catch
            // block.
            this.licenseService.RegisterTrial();
            this.licenseService.Validate();
        }
        catch (System.Exception ex)
        {
            UiFeedbackHost.ShowExceptionReport(ex);
        }
        // Placed after the try/catch so it runs on both success and failure, which means the Trial
        // button is always re-enabled.
        AppState.InvokeOnUi(new System.Action(this.HideTrialProgress));
    }

    private void OnRegister()
    {
        try
        {
            // The key text is read as entered, with no trimming or empty check before it is passed
            // to Register.
            this.licenseService.Register(this.textBoxKey.Text);
            // Validate runs only if Register did not throw.
            this.licenseService.Validate();
        }
        catch (System.Exception ex)
        {
            // Exceptions are caught here, so they never surface through the awaited task.
            AppState.InvokeOnUi<string>(delegate
            {
                // The assignment expression returns the message string, which satisfies the
                // Func<string> form of InvokeOnUi.
                return this.labelControlLicenseState.Text = ex.Message;
            });
        }
    }
}
