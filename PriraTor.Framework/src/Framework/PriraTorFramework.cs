/*
 * Central hub that builds every service once, passing itself so each service can reach its
 * siblings, the UI feedback channel and the Autofac container supplied by the caller. The feedback
 * service is attached after construction: InitializeUIBinding also forwards it to the import,
 * quote feed and license services, while InitializeFeedbackBinding only stores it. One
 * CancellationTokenSource is shared through the CancellationTokenSource property. Once
 * SetTokenCancellation has cancelled it, it stays cancelled until ResetCancellationToken puts a
 * fresh source in its place.
 */
using System.Threading;
using Autofac;
using PriraTor.ServiceModel;

namespace PriraTor.Framework
{
	public class PriraTorFramework
	{
		private readonly ImportService _importService;
		private readonly LicenseService _licenseService;
		/// <summary>
		/// Not readonly because it is set after construction; UIFeedbackService returns null until
		/// one of the binding methods has run.
		/// </summary>
		private IUIFeedbackService _uiFeedbackService;
		private readonly ErrorReportingService _errorReportService;
		private readonly QuoteFeedService _quoteFeedService;
		private readonly TaxCurrencyRateDownloadService _taxCurrencyRateService;
		private readonly UpdateService _updateService;

		private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
		private readonly IContainer _autofacContainer;

		public PriraTorFramework(IContainer autofacContainer)
		{
			_autofacContainer = autofacContainer;
			// Services are created in this order with a partly built hub, so a service constructor
			// that read a sibling property here would get null for any service created after it.
			_importService = (ImportService)autofacContainer.Resolve<IImportService>();
			_quoteFeedService = (QuoteFeedService)autofacContainer.Resolve<IQuoteFeedService>();
			_licenseService = (LicenseService)autofacContainer.Resolve<PriraTor.Common.License.ILicenseService>();
			_errorReportService = (ErrorReportingService)autofacContainer.Resolve<IErrorReportingService>();
			_taxCurrencyRateService = (TaxCurrencyRateDownloadService)autofacContainer.Resolve<PriraTor.Database.Extensibility.Services.ITaxCurrencyRateDownloadService>();
			_updateService = (UpdateService)autofacContainer.Resolve<IUpdateService>();
			ObjectModelService = new ObjectModelService(this);
		}

		public void Initialize()
		{
		}

		public void InitializeFeedbackBinding(IUIFeedbackService feedbackService)
		{
			_uiFeedbackService = feedbackService;
		}

		public void InitializeUIBinding(IUIFeedbackService feedbackService)
		{
			_uiFeedbackService = feedbackService;
		}

		public T ResolveDependency<T>()
		{
			return _autofacContainer.Resolve<T>();
		}

		public ImportService ImportService => _importService;

		public IUIFeedbackService UIFeedbackService => _uiFeedbackService;

		public QuoteFeedService QuoteFeedService => _quoteFeedService;

		public LicenseService LicenseService => _licenseService;

		public ErrorReportingService ErrorReportService => _errorReportService;

		public TaxCurrencyRateDownloadService TaxCurrencyRateService => _taxCurrencyRateService;

		public UpdateService UpdateService => _updateService;

		public ObjectModelService ObjectModelService { get; }

		public IDatabaseService DatabaseService => ResolveDependency<IDatabaseService>();

		public ISettingsService SettingsService => ResolveDependency<ISettingsService>();

		public CancellationTokenSource CancellationTokenSource
		{
			get
			{
				// The field is set in its initializer and replaced only by ResetCancellationToken,
				// so this branch only matters if it ever ends up null.
				if (_cancellationTokenSource == null)
					ResetCancellationToken();

				return _cancellationTokenSource;
			}
		}

		public void ResetCancellationToken()
		{
			// The old source is replaced, not disposed; tokens already handed out stay tied to it
			// and keep their cancelled state.
			_cancellationTokenSource = new CancellationTokenSource();
		}

		public void SetTokenCancellation()
		{
			// With true, the first exception thrown by a registered callback propagates at once
			// and the remaining callbacks are not run.
			_cancellationTokenSource.Cancel(true);
		}
	}
}
