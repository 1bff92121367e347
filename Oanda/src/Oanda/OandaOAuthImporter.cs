/*
 * Connects the host's import and data-feed plugin contracts to an OANDA REST service. The bearer
 * token, the live/demo flag and the chosen account list (as JSON) are kept in the import context's
 * secure container, and each access goes through private properties that read from it. Initialize
 * stores the context and builds a configuration and REST service once; the two-argument form also
 * subscribes to download commands and to buffered real-time subscription changes. DoImport lists
 * the service's accounts and turns those marked for import into statements. Download fetches
 * candles and publishes each one as a historical price, in a single request for daily bars or in
 * day-sized windows otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using OandaRestApi;
using OandaRestApi.Model;
using OandaRestApi.Service;
using System.Reactive.Linq;
using Oanda.View;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Common;

namespace Oanda
{
    public class OandaOAuthImporter : IImportPlugin, IDataFeedPlugin
    {

        #region Import

        /// <summary>
        /// Built from _Configuration in InitializeInternal; DoImport and Download both call it, so
        /// one of the Initialize overloads must run before them.
        /// </summary>
        private IRestService _RestService;
        private readonly JavaScriptSerializer _JsonSerializer = new JavaScriptSerializer();
        private readonly Dictionary<long, Dictionary<long, Transaction>> _TransactionsCache = new Dictionary<long, Dictionary<long, Transaction>>();
        private ImportContext _ImportContext;

        #region Secure Store constants

        /// <summary>
        /// Keys into the secure container, which stores strings, so the live flag is kept as bool
        /// text and the account list as JSON.
        /// </summary>
        private const string BEARER = "Oanda_Bearer";
        private const string LIVE_OR_DEMO = "Oanda_Live_Demo";
        private const string LAST_ID = "Oanda_Last_ID";
        private const string ACCOUNT_VIEW = "OANDA_Account_View_JSON";

        #endregion

        /// <summary>
        /// The REST setup happens before subscribing, so _RestService already exists when the
        /// subscription invokes Download.
        /// </summary>
        public void Initialize(ImportContext services, IDataFeedChannels channels)
        {
            Initialize(services);
            _Channels = channels;

            _DownloadSubscription = _Channels.DownloadElements.Subscribe(Download);
            // Buffer collects the changes arriving in each 500 ms window into one list, so
            // SubscriptionChanged receives batches rather than single changes.
            _RealTimeSubscription = _Channels.RealTimeSubscriptions.Buffer(TimeSpan.FromMilliseconds(500)).Subscribe(SubscriptionChanged);
        }

        public void Initialize(ImportContext services)
        {
            _ImportContext = services;
            InitializeInternal();
        }

        /// <summary>
        /// The _Initialized guard keeps the first configuration and service across repeated calls
        /// from either overload or from ShowSetup; later credential changes are copied into this
        /// same configuration object.
        /// </summary>
        private void InitializeInternal()
        {
            if (!_Initialized)
            {
                // Token and live flag are read from the secure container at this moment.
                _Configuration = new Configuration { Bearer = Bearer, Live = this.Live };
                _RestService = new RestService(_Configuration);
                _Initialized = true;
            }
        }

        #region Import

        public bool Hidden
        {
            get { return false; }
        }

        public void Destruct()
        {
        }

        #region Settings

        /// <summary>
        /// Deserialized on every get, so each caller receives a new list; with no context the
        /// getter returns null and the setter stores nothing.
        /// </summary>
        private List<AccountView> AccountViewList
        {
            get
            {
                if (_ImportContext == null)
                    return null;

                var value = _ImportContext.SecureContainer.GetData(ACCOUNT_VIEW);
                return _JsonSerializer.Deserialize<List<AccountView>>(value);
            }
            set
            {
                var savedValue = _JsonSerializer.Serialize(value);
                if (_ImportContext != null)
                    _ImportContext.SecureContainer.AddData(ACCOUNT_VIEW, savedValue);

            }
        }

        /// <summary>
        /// A missing or unparsable stored value leaves isLive false, so the default is demo; the
        /// setter stores bool text ("True"/"False"), which TryParse reads back.
        /// </summary>
        private bool Live
        {
            get
            {
                string savedIsLive = _ImportContext.SecureContainer.GetData(LIVE_OR_DEMO);
                bool isLive = false;
                bool.TryParse(savedIsLive, out isLive);
                return isLive;
            }
            set { _ImportContext.SecureContainer.AddData(LIVE_OR_DEMO, value.ToString()); }
        }

        private string Bearer
        {
            get { return _ImportContext.SecureContainer.GetData(BEARER); }
            set { _ImportContext.SecureContainer.AddData(BEARER, value); }
        }

        #endregion

        #region Import information

        public bool SupportsRealTime
        {
            get { return false; }
        }
        public string ShortDescription
        {
            get { return "OANDA V1 (old accounts with numbers only)"; }
        }

        public string ID
        {
            get { return "Oanda_OAuth"; }
        }

        public string FirstButtonText
        {
            get { return "OANDA"; }
        }

        public string SecondButtonText
        {
            get { return string.Empty; }
        }

        public string ThirdButtonText
        {
            get { return string.Empty; }
        }

        public bool FirstButtonEnabled
        {
            get { return true; }
        }

        public bool SecondButtonEnabled
        {
            get { return false; }
        }

        public bool ThirdButtonEnabled
        {
            get { return false; }
        }

        public bool HasSetup
        {
            get { return true; }
        }

        bool IImportPlugin.Hidden
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Runs the dialog on the UI thread, prefilled from stored settings; only an OK result
        /// writes the edited values back to the container.
        /// </summary>
        public void ShowSetup()
        {
            _ImportContext.FeedbackService.MarshallToUIThread(() =>
                                                              {
                                                                  using (var setup = new SetupFormOAuth(_ImportContext))
                                                                  {
                                                                      if (AccountViewList != null)
                                                                      {
                                                                          setup.View = AccountViewList;
                                                                      }

                                                                      setup.Bearer = _ImportContext.SecureContainer.GetData(BEARER);
                                                                      setup.Live = Live;

                                                                      if (setup.ShowDialog() == DialogResult.OK)
                                                                      {
                                                                          Live = setup.Live;
                                                                          Bearer = setup.Bearer;
                                                                          AccountViewList = setup.View;

                                                                          if (_Configuration == null)
                                                                          {
                                                                              // user has probably opened the setup window before the plugin was initialized
                                                                              InitializeInternal();
                                                                          }

                                                                          // Copies the saved values into the configuration
                                                                          // object the REST service was created with, rather
                                                                          // than building a new service.
                                                                          _Configuration.Bearer = Bearer;
                                                                          _Configuration.Live = setup.Live;
                                                                      }
                                                                  }
                                                              });
        }

        /// <summary>
        /// The services argument is passed only to the AccountParser; the last-import date and all
        /// feedback come from the context stored by Initialize.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            try
            {
                var importer = new AccountParser(services, _RestService);
                var lastImportDate = _ImportContext.DatabaseService.GetLastImportDate();

                // Accounts are requested before the view is checked, so an unauthorized token
                // raises a WebException even when setup has never been run.
                var accounts = _RestService.GetAccountList();
                List<AccountView> view = AccountViewList;
                var statements = new List<Statement>();

                // A null view means no account list is available, so an empty statement list is
                // returned.
                if (view == null)
                {
                    _ImportContext.FeedbackService.AddStatusText("Please run setup first", MessageType.Error);
                    return statements;
                }

                int counter = 1;
                foreach (var account in accounts)
                {
                    // An account is parsed only when its id is in the saved view with Import set.
                    // The progress total is the view's entry count, while counter advances once
                    // for every returned account.
                    AccountView viewAccount = view.FirstOrDefault(ac => ac.Id == account.accountId && ac.Import);
                    _ImportContext.FeedbackService.ReportProgress("Importing account: " + account.accountName, view.Count(), counter);

                    if (viewAccount != null)
                    {
                        statements.Add(importer.ParseAnAccount(viewAccount));
                    }
                    counter++;
                }

                _ImportContext.FeedbackService.EndProgress();
                // Serializes the list read above back into the secure container.
                AccountViewList = view;

                return statements;
            }
            catch (WebException ex)
            {
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);

                // Authorization failure is detected from the message text containing "401", and
                // the user is then prompted to check the token.
                if (ex.Message.Contains("401"))
                {
                    _ImportContext.FeedbackService.AddStatusText(SR.CheckToken, MessageType.Question);
                }
                return new List<Statement>();
            }
        }

        public bool Connect()
        {
            return true;
        }

        /// <summary>
        /// The null checks cover the one-argument Initialize path, which never creates these
        /// subscriptions.
        /// </summary>
        public void Disconnect()
        {
            if (_DownloadSubscription != null)
                _DownloadSubscription.Dispose();
            if (_RealTimeSubscription != null)
                _RealTimeSubscription.Dispose();
        }

        public void CancelOperation()
        {
            _Cancelled = true;
        }

        #endregion

        #region  Feed Plugin

        private PriraTor.Plugin.Model.IDataFeedChannels _Channels;
        private IConfiguration _Configuration;
        private bool _Initialized;
        private IDisposable _DownloadSubscription;
        private IDisposable _RealTimeSubscription;
        private bool _Cancelled = false;


        /// <summary>
        /// Any exception ends the remaining windows. Candles already published stay published, and
        /// the failure goes both to the status text and to the channels' status stream, keyed by
        /// instrument ID.
        /// </summary>
        private void Download(DownloadCommand downloadCommand)
        {
            _Cancelled = false;
            try
            {
                if (_Cancelled) return;

                HistoricalData historicalData;
                // Daily bars are fetched in one request covering the whole range.
                if (downloadCommand.BarSize == BarSize.Daily)
                {
                    historicalData = _RestService.GetHistoricalData(downloadCommand.Instrument.Ticker, GetBarSize(downloadCommand.BarSize), downloadCommand.StartDate, downloadCommand.EndDate);
                    SendHistoricalDataToFramework(historicalData, downloadCommand);
                }
                else
                {
                    // Intraday bars are fetched one window at a time, each window ending one day
                    // later (weekends skipped) and clamped to the command's end. The loop stops
                    // when the end is reached or the operation is cancelled. Because this is a
                    // do-while, a start at or after the end still makes one request.
                    System.DateTime startDate = downloadCommand.StartDate;
                    System.DateTime endDate = GetEndDate(startDate, downloadCommand.EndDate);
                    do
                    {
                        historicalData = _RestService.GetHistoricalData(downloadCommand.Instrument.Ticker, GetBarSize(downloadCommand.BarSize), startDate, endDate);
                        SendHistoricalDataToFramework(historicalData, downloadCommand);

                        // Each window starts where the previous one ended. Once a window's end is
                        // clamped to the command's end, startDate equals that end and the loop
                        // exits.
                        startDate = endDate;
                        endDate = GetEndDate(startDate, downloadCommand.EndDate);
                    }
                    while (startDate < downloadCommand.EndDate && !_Cancelled);
                }
            }
            catch (Exception e)
            {
                _ImportContext.FeedbackService.AddStatusText(string.Format(SR.FailedToUpdateTicker, downloadCommand.Instrument.Ticker), MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(e.Message, MessageType.Error);
                var statusMessage = new DataFeedStatusMessage(downloadCommand.Instrument.ID, e.Message, e);
                _Channels.PublishStatus(statusMessage);
            }
        }

        private void SubscriptionChanged(IList<SubscriptionChange> subscriptionChanges)
        {
        }

        /// <summary>
        /// Example: a Friday 10:00 start gives Saturday 10:00, and adding two days makes it Monday
        /// 10:00. A Saturday start gives Sunday, and adding one day makes it Monday. The result is
        /// capped at downloadEndDate.
        /// </summary>
        private System.DateTime GetEndDate(System.DateTime startDate, System.DateTime downloadEndDate)
        {
            System.DateTime endDate = startDate.AddDays(1);
            if (endDate.DayOfWeek == System.DayOfWeek.Saturday)
                endDate = endDate.AddDays(2);
            if (endDate.DayOfWeek == System.DayOfWeek.Sunday)
                endDate = endDate.AddDays(1);

            if (endDate > downloadEndDate)
                endDate = downloadEndDate;
            return endDate;
        }

        /// <summary>
        /// Publishes one batch, which is either the daily download or a single intraday window, so
        /// LastElement marks the last candle of each batch.
        /// </summary>
        private void SendHistoricalDataToFramework(HistoricalData data, DownloadCommand command)
        {
            int counter = 0;
            foreach (var candle in data.candles)
            {
                counter++;

                System.DateTime date;
                // A candle whose time does not parse is reported and skipped. If that candle is
                // the last one, no published price in the batch carries LastElement.
                if (!System.DateTime.TryParse(candle.time, out date))
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format(SR.UnableToParseTime, candle.time), MessageType.Question);
                    continue;
                }

                // Uses the mid prices. Volume is converted to decimal for the constructor.
                HistoricalPrice historicalPrice = new HistoricalPrice(date, command.BarSize, candle.openMid, candle.closeMid, candle.highMid, candle.lowMid, (decimal)candle.volume);
                historicalPrice.InstrumentID = command.Instrument.ID;
                // True only when counter equals the batch size, that is, for the candle at the
                // final index.
                historicalPrice.LastElement = data.candles.Count == counter;
                _Channels.PublishHistorical(historicalPrice);
            }
        }

        /// <summary>
        /// Maps bar sizes to OANDA granularity codes. Any unlisted size falls back to daily "D",
        /// but Download would still request it in day-sized windows because only BarSize.Daily
        /// takes the single-request path.
        /// </summary>
        private string GetBarSize(BarSize barSize)
        {
            switch (barSize)
            {
                case BarSize.Daily:
                    return "D";
                case BarSize.Min15:
                    return "M15";
                case BarSize.Min5:
                    return "M5";
                case BarSize.Hour:
                    return "H1";
                case BarSize.Min:
                    return "M1";
                case BarSize.Min30:
                    return "M30";
                default:
                    return "D";
            }
        }

        /// <summary>
        /// A new list is returned on each access, and it matches the cases handled in GetBarSize.
        /// </summary>
        public IList<BarSize> SupportedMethods
        {
            get
            {
                return new List<BarSize>()
                {
                    BarSize.Daily,
                    BarSize.Min15,
                    BarSize.Min5,
                    BarSize.Hour,
                    BarSize.Min,
                    BarSize.Min30
                };
            }
        }

        /// <summary>
        /// A new list is returned on each access, listing the two asset categories offered for data
        /// feeds.
        /// </summary>
        public IList<InstrumentType> SupportedAssetCategories
        {
            get
            {
                return new List<InstrumentType>()
                {
                    InstrumentType.Stocks,
                    InstrumentType.Forex
                };
            }
        }

        #endregion

        public void Dispose()
        {
          
        }

        #endregion
    }
}
