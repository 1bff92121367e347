/*
 * Holds the registered import plugins sorted by short description and runs them against an
 * account. For an import or a setup dialog it builds a fresh ImportContext from the injected
 * services and initializes the plugin with it. It then either hands plugin and context to the
 * importer worker and starts it, or shows the plugin's setup. Views are wrapped anew on every read
 * of ImportPluginViews, so plugins are matched by ID rather than by view identity.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using PriraTor.Common.Feedback;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Plugin.Import;

namespace PriraTor.ServiceModel
{
  public class ImportService : IImportService
  {
    private readonly ITradeDatabaseService tradeDatabaseService;
    private readonly IInstrumentDatabaseService instrumentDatabaseService;
    private readonly IUIFeedbackService uiService;
    private readonly ISettingsService settingsService;
    private readonly ICurrencyRateSeachService currencyRateSeachService;
    private readonly IPositionDatabaseService positionDatabaseService;
    private readonly IAccountDatabaseService accountDatabaseService;
    private readonly ICurrencyRateDownloader currencyRateDownloader;
    private readonly IImporterWorker importerWorker;

    /// <summary>
    /// Filled and sorted once in the constructor; ImportPluginViews reads it under a lock on the
    /// list itself.
    /// </summary>
    private readonly List<IImportPlugin> importPlugins = new List<IImportPlugin>();
    private readonly IOrderDatabaseService orderDatabaseService;

    public ImportService(IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService, ISettingsService settingsService, IUIFeedbackService uiFeedbackService,
      ICurrencyRateSeachService currencyRateSeachService, IImporterWorker importerWorker,
      IPositionDatabaseService positionDatabaseService, IAccountDatabaseService accountDatabaseService,
      ICurrencyRateDownloader currencyRateDownloader, IOrderDatabaseService orderDatabaseService,  IEnumerable<IImportPlugin> plugins)
    {
      this.instrumentDatabaseService = instrumentDatabaseService;
      this.tradeDatabaseService = tradeDatabaseService;
      this.uiService = uiFeedbackService;
      this.settingsService = settingsService;
      this.currencyRateSeachService = currencyRateSeachService;
      this.importerWorker = importerWorker;
      this.positionDatabaseService = positionDatabaseService;
      this.accountDatabaseService = accountDatabaseService;
      this.currencyRateDownloader = currencyRateDownloader;
      this.orderDatabaseService = orderDatabaseService;
      importPlugins.AddRange(plugins);
      // Ordering uses string.CompareTo on ShortDescription, so the views come out sorted by the
      // text shown to the user.
      importPlugins.Sort((e, t) => e.ShortDescription.CompareTo(t.ShortDescription));
    }

    public ImportPluginView GetImportPluginByID(string id)
    {
      // Compares ID strings with ordinal equality and returns the first match, or null when no
      // plugin has that ID.
      foreach (var view in ImportPluginViews)
      {
        if (view.ID == id)
          return view;
      }
      return null;
    }

    public void DoImport(AccountExt account, ImportPluginView plugin, ImportButton button)
    {
      var importContext = CreateImportContext(account, uiService, currencyRateSeachService, settingsService,
        tradeDatabaseService, instrumentDatabaseService, positionDatabaseService, currencyRateDownloader,
        accountDatabaseService, orderDatabaseService);
      // Initializes the plugin with the new context before the worker is set up, so plugin and
      // worker share one context instance; Start comes only after the worker has both.
      plugin.Plugin.Initialize(importContext);
      importerWorker.Initialize(plugin.Plugin, importContext, button, account, false);
      importerWorker.Start();
    }

    public void ShowSetup(AccountExt account, ImportPluginView plugin)
    {
      // Setup gets a context of its own, separate from any context built by DoImport.
      plugin.Plugin.Initialize(CreateImportContext(account, uiService, currencyRateSeachService, settingsService,
        tradeDatabaseService, instrumentDatabaseService, positionDatabaseService, currencyRateDownloader,
        accountDatabaseService, orderDatabaseService));
      plugin.Plugin.ShowSetup();
    }


    public ImportPluginView[] ImportPluginViews
    {
      get
      {
        lock (importPlugins)
        {
          // Each read builds new ImportPluginView objects, so the caller can change the returned
          // array without touching the plugin list.
          var result = new List<ImportPluginView>();
          foreach (var plugin in importPlugins)
          {
            var view = new ImportPluginView(plugin);
            result.Add(view);
          }
          return result.ToArray();
        }
      }
    }

    public bool ImportRunning
    {
      // Reports false when no worker was injected instead of throwing.
      get { return importerWorker != null && importerWorker.ImportRunning; }
    }

    /// <summary>
    /// The numbers 0 to 2 correspond to the first, second and third button of ImportPluginView.
    /// </summary>
    public enum ImportButton
    {
      First = 0,
      Second = 1,
      Third = 2
    }

    internal static ImportContext CreateImportContext(AccountExt account, IUIFeedbackService uiService,
      ICurrencyRateSeachService networkDataService, ISettingsService settingsService, ITradeDatabaseService tradeDatabaseService, 
      IInstrumentDatabaseService instrumentDatabaseService, IPositionDatabaseService positionDatabaseService, 
      ICurrencyRateDownloader currencyRateDownloader, IAccountDatabaseService accountDatabaseService, IOrderDatabaseService orderDatabaseService
      )
    {
      // Wires one account into every per-import service: a SecureContainer, a database view with
      // its own instrument cache, a network service built from settings, and a currency converter;
      // the currency search service arrives here under the name networkDataService.
      var secureContainer = new SecureContainer(account);

      var importDatabaseService = new ImportDatabaseService(account, instrumentDatabaseService, tradeDatabaseService, positionDatabaseService
        , accountDatabaseService, orderDatabaseService);

      var networkService = new NetworkService(settingsService);

      var currencyConverter = new CurrencyRateService(account, networkDataService, settingsService, currencyRateDownloader);

      var context = new ImportContext(secureContainer, importDatabaseService, networkService, uiService, currencyConverter);
      
      return context;
    }
  }
}
