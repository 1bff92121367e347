/*
 * Bundles the services an import needs (a secure container, an import database, network, feedback
 * and currency rates) into one object that is passed around. It also defines ImportException,
 * which carries a Title beside its message. Every service is taken in the constructor and exposed
 * only through getters, so the set cannot change after construction.
 */
using System;

namespace PriraTor.Plugin.Import
{
    /// <summary>
    /// This object is used to inject all relevant services into the plugin and
    /// is supposed to be passed on to various Import absractions
    /// </summary> 
    public class ImportContext
    {
        private readonly ISecuredContainer _SecureContainer;
        private readonly IImportDatabaseService _DatabaseService;
        private readonly INetworkService _NetworkService;
        private readonly Common.Feedback.IFeedbackService _FeedBackService;
        private readonly ICurrencyRateService _CurrencyRateService;

        /// <summary>
        /// No argument is checked, so a null service is stored as is and only shows up when its
        /// property is read and used.
        /// </summary>
        public ImportContext(ISecuredContainer secureContainer, IImportDatabaseService dbService, INetworkService networkService, Common.Feedback.IFeedbackService feedBackService, ICurrencyRateService currencyRateService)
        {
            _SecureContainer = secureContainer;
            _DatabaseService = dbService;
            _NetworkService = networkService;
            _FeedBackService = feedBackService;
            _CurrencyRateService = currencyRateService;
        }

        /// <summary>
        /// Each getter returns the stored reference directly, with no copy or lazy creation.
        /// </summary>
        public ISecuredContainer SecureContainer
        {
            get { return _SecureContainer; }
        }

        public IImportDatabaseService DatabaseService
        {
            get
            {
                return _DatabaseService;
            }
        }

        public INetworkService NetworkService
        {
            get
            {
                return _NetworkService;
            }
        }

        public  Common.Feedback.IFeedbackService FeedbackService
        {
            get
            {
                return _FeedBackService;
            }
        }

        public ICurrencyRateService CurrencyRateService
        {
            get
            {
                return _CurrencyRateService;
            }
        }
    }

    /// <summary>
    /// Both constructors set Title, which has no setter; the second one also keeps the causing
    /// exception as InnerException.
    /// </summary>
    public class ImportException : Exception
    {
        private string _Title;

        public ImportException(string message, string title) : base(message)
        {
            _Title = title;
        }

        public ImportException(string message, string title, Exception inner) : base(message, inner)
        {
            _Title = title;
        }

        public string Title
        {
            get
            {
                return _Title;
            }
        }

    }
}
