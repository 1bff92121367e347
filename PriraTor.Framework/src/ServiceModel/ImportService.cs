/*
 * Keeps the injected import plugins sorted by ShortDescription and hands them to the UI as
 * ImportPluginView wrappers. Starting an import or opening a plugin's setup first builds a fresh
 * ImportContext for the chosen account from the held services and initializes the plugin with it.
 * For an import, the same plugin and context then go to the importer worker, which is started
 * last. ImportRunning reads that worker's state.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common.Services;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Plugin.Import;
using IImportService = PriraTor.ServiceModel.IImportService;

namespace PriraTor.ServiceModel
{
	public class ImportService : IImportService
	{
		#region Initialization

		/// <summary>
		/// Which of the plugin's three buttons was pressed; it is passed through to the importer
		/// worker.
		/// </summary>
		public enum ImportButton
		{
			First, Second, Third
		}

		private readonly ITradeDatabaseService _tradeDatabaseService;
		private readonly IInstrumentDatabaseService _instrumentDatabaseService;
		private readonly IUIFeedbackService _uiFeedbackService;
		private readonly ISettingsService _settingsService;
		private readonly Framework.ServiceModel.ICurrencyRateSeachService _currencyRateSeachService;
		private readonly IPositionDatabaseService _positionDatabaseService;
		private readonly IAccountDatabaseService _accountDatabaseService;
		private readonly Common.Services.ICurrencyRateDownloader _currencyRateDownloader;
		private readonly IImporterWorker _importerWorker;
		private readonly List<Plugin.Import.IImportPlugin> _plugins = new List<Plugin.Import.IImportPlugin>();
		private readonly IOrderDatabaseService _orderDatabaseService;

		public ImportService(IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService,
			ISettingsService settingsService,
			IUIFeedbackService uiFeedbackService, Framework.ServiceModel.ICurrencyRateSeachService currencyRateSeachService, IImporterWorker importerWorker, IPositionDatabaseService positionDatabaseService,
			IAccountDatabaseService accountDatabaseService, Common.Services.ICurrencyRateDownloader currencyRateDownloader, IOrderDatabaseService orderDatabaseService,
			IEnumerable<Plugin.Import.IImportPlugin> plugins)
		{
			_instrumentDatabaseService = instrumentDatabaseService;
			_tradeDatabaseService = tradeDatabaseService;
			_uiFeedbackService = uiFeedbackService;
			_settingsService = settingsService;
			_currencyRateSeachService = currencyRateSeachService;
			_importerWorker = importerWorker;
			_positionDatabaseService = positionDatabaseService;
			_accountDatabaseService = accountDatabaseService;
			_currencyRateDownloader = currencyRateDownloader;
			_orderDatabaseService = orderDatabaseService;

			_plugins.AddRange(plugins);
			// Sorted once here with culture-sensitive string comparison. Nothing else changes the
			// list, so every ImportPluginViews read keeps this order.
			_plugins.Sort((e, t) => e.ShortDescription.CompareTo(t.ShortDescription));
		}

		/// <summary>
		/// Every call builds new instances of each service, including an ImportDatabaseService with
		/// its own working context, so nothing carries over from one import or setup to the next.
		/// The container, database and currency-rate services are tied to the given account, and
		/// the network service to the settings.
		/// </summary>
		internal static ImportContext GetImportContext(AccountExt account, IUIFeedbackService feedbackService, Framework.ServiceModel.ICurrencyRateSeachService currencyRateService, ISettingsService settingsService, ITradeDatabaseService tradeDatabaseService, IInstrumentDatabaseService instrumentDatabaseService, IPositionDatabaseService positionDatabaseService, Common.Services.ICurrencyRateDownloader currencyRateDownloader, IAccountDatabaseService accountDatabaseService, IOrderDatabaseService orderDatabaseService)
		{
			var securedContainer = new SecureContainer(account);
			var importDatabaseService = new ImportDatabaseService(account, instrumentDatabaseService, tradeDatabaseService, positionDatabaseService, accountDatabaseService, orderDatabaseService);
			var networkService = new NetworkService(settingsService);
			var conversionRateService = new CurrencyRateService(account, currencyRateService, settingsService, currencyRateDownloader);
			var context = new ImportContext(securedContainer, importDatabaseService, networkService, feedbackService, conversionRateService);
			return context;
		}

		#endregion

		#region Methods

		public ImportPluginView GetImportPluginByID(string id)
		{
			// Linear search over freshly built views: the first view whose ID matches wins, and
			// null comes back when none does.
			foreach (var plugin in ImportPluginViews)
			{
				if (plugin.ID == id) return plugin;
			}
			return null;
		}

		public void DoImport(AccountExt account, ImportPluginView plugin, ImportButton button)
		{
			var context = GetImportContext(account, _uiFeedbackService, _currencyRateSeachService, _settingsService, _tradeDatabaseService, _instrumentDatabaseService, _positionDatabaseService, _currencyRateDownloader, _accountDatabaseService, _orderDatabaseService);
			// The plugin is initialized with the context before the worker is initialized and
			// started with the same plugin and context.
			plugin.Plugin.Initialize(context);
			_importerWorker.Initialize(plugin.Plugin, context, button, account, false);
			_importerWorker.Start();
		}

		public void ShowSetup(AccountExt account, ImportPluginView plugin)
		{
			// Setup gets its own fresh context, separate from any import's.
			plugin.Plugin.Initialize(GetImportContext(account, _uiFeedbackService, _currencyRateSeachService, _settingsService, _tradeDatabaseService, _instrumentDatabaseService, _positionDatabaseService, _currencyRateDownloader, _accountDatabaseService, _orderDatabaseService));
			plugin.Plugin.ShowSetup();
		}

		#endregion

		#region Properties

		public ImportPluginView[] ImportPluginViews
		{
			get
			{
				// Builds new wrappers on every read, so views from separate reads are different
				// objects; compare them by ID, not by reference.
				lock (_plugins)
				{
					var views = new List<ImportPluginView>();
					foreach (var plugin in _plugins)
					{
						var view = new ImportPluginView(plugin);
						views.Add(view);
					}
					return views.ToArray();
				}
			}
		}

		/// <summary>
		/// Also false when no worker was injected.
		/// </summary>
		public bool ImportRunning => _importerWorker?.ImportRunning == true;

		#endregion
	}
}
