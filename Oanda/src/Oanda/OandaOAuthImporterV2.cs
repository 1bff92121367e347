/*
 * Plugs the broker into the host application as both an importer and a historical data feed.
 * Initialize stores the import context and lazily builds one Configuration and one RestServiceV2
 * from the bearer token and live flag kept in the secure container. ShowSetup edits those settings
 * plus the JSON list of account views, and pushes the new values into that same Configuration.
 * DoImport parses each account that a view marks for import into a Statement. Download is fed by
 * the download channel subscription; it fetches candles and publishes them one at a time.
 * CancelOperation raises a flag that the intraday download loop checks between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using OandaRestApi.Service;
using OandaRestApi;
using Oanda.V20.View;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using System.Globalization;
using Oanda.V20.Service;
using Oanda.V20.Communication;
using Oanda.V20;
using Oanda.V20.Model;
using PriraTor.Common;
using PriraTor.Common.Feedback;

namespace Oanda
{
    public class OandaOAuthImporterV2 : IImportPlugin, IDataFeedPlugin
    {
        private RestServiceV2 _RestService;
        private ImportContext _ImportContext;
        private IDataFeedChannels _Channels;
        private IDisposable _DownloadSubscription;
        private IDisposable _RealTimeSubscription;
        private readonly JavaScriptSerializer _JsonSerializer = new JavaScriptSerializer();
        private CultureInfo _Culture = new CultureInfo("en-US");
        private IConfiguration _Configuration;
        private bool _Initialized;
        /// <summary>
        /// Keys under which settings live in the secure container; renaming one leaves values
        /// already stored under the old name unread.
        /// </summary>
        private const string ACCOUNT_VIEW = "OANDAV2_Account_View_JSON";
        private const string LIVE_OR_DEMO = "OandaV2_Live_Demo";
        /// <summary>
        /// Read as a bool and passed to RestServiceV2 when the service is built.
        /// </summary>
        public const string DEBUG_DATA = "OANDA_Debug";
        private const string BEARER = "OandaV3_Bearer";

        public string ShortDescription
        {
            get { return "OANDA V2"; }
        }

        public string ID
        {
            get { return @"OANDA_OAuth_V2"; }
        }

        public string FirstButtonText
        {
            get { return @"OANDA V2"; }
        }

        public string SecondButtonText
        {
            get { throw new NotImplementedException(); }
        }

        public string ThirdButtonText
        {
            get { throw new NotImplementedException(); }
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

        public bool Hidden
        {
            get { return false; }
        }

        /// <summary>
        /// A new list is built per call; each entry needs a case in GetBarSize, or its requests
        /// fall back to daily granularity.
        /// </summary>
        public IList<BarSize> SupportedMethods
        {
            get
            {
                return new List<BarSize>()
                {
                    BarSize.Daily,
                    BarSize.M15,
                    BarSize.M5,
                    BarSize.OneHour,
                    BarSize.OneMinute,
                    BarSize.ThirtyMinutes
                };
            }
        }

        public IList<InstrumentType> SupportedAssetCategories
        {
            get { return new List<InstrumentType>() { InstrumentType.Currency, InstrumentType.Future}; }
        }

        public bool SupportsRealTime
        {
            get { return false;}
        }

        public void Destruct()
        {
        }

        /// <summary>
        /// Walks the account list returned by the server, not the stored views. An account is
        /// parsed only when a view with the same id has Import set; accounts without one are
        /// skipped but still advance the progress counter. With no stored views it stops after the
        /// feedback message and returns an empty list.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            AccountParserV2 parser = new AccountParserV2(services, _RestService);
            _ImportContext.DatabaseService.GetLastImportDate();
            IList<Account> externalAccounts = _RestService.GetAccountList();
            List<AccountView> view = AccountViewList;
            List<Statement> statements = new List<Statement>();
            if (view == null)
            {
                _ImportContext.FeedbackService.AddStatusText("Please run setup first", MessageType.Error);
                return statements;
            }
            int reportCount = 1; //Note that we start at 1
            foreach (var account in externalAccounts)
            {
                AccountView accountView = view.FirstOrDefault(ac => ac.Id == account.id && ac.Import);
                _ImportContext.FeedbackService.ReportProgress("Importing account: " + account.id, view.Count(), reportCount);
                if (accountView != null)
                {
                    statements.Add(parser.ParseAnAccount(accountView));
                }
                reportCount++;
            }
            _ImportContext.FeedbackService.EndProgress();
            // Stores back the same view objects that were passed to ParseAnAccount, so whatever
            // they hold after parsing is what gets persisted.
            AccountViewList = view;
            return statements;
        }

        public void Initialize(ImportContext services)
        {
            _ImportContext = services;
            InitializeInternal();
        }

        /// <summary>
        /// Used when the plugin acts as a data feed; each DownloadCommand pushed through the
        /// channel is handled by Download.
        /// </summary>
        public void Initialize(ImportContext services, IDataFeedChannels channels)
        {
            _ImportContext = services;
            _Channels = channels;
            _DownloadSubscription = _Channels.DownloadElements.Subscribe(Download);
            InitializeInternal();
        }

        /// <summary>
        /// Guarded by _Initialized, so calling both Initialize overloads, or ShowSetup afterwards,
        /// keeps the first Configuration and RestServiceV2 instead of building new ones.
        /// </summary>
        private void InitializeInternal()
        {
            if (!_Initialized)
            {
                _Configuration = new Configuration() { Bearer = Bearer, Live = Live };
                _RestService = new RestServiceV2(_Configuration, _ImportContext.SecureContainer.GetBool(DEBUG_DATA));
                _Initialized = true;
            }
        }

        private bool Live
        {
            get
            {
                // Missing or unparsable text makes TryParse yield false, so the plugin defaults to
                // the practice server; the setter stores bool.ToString text, True or False, which
                // TryParse reads back.
                string data = _ImportContext.SecureContainer.GetData(LIVE_OR_DEMO);
                bool value = false;
                bool.TryParse(data, out value);
                return value;
            }

            set
            {
                _ImportContext.SecureContainer.AddData(LIVE_OR_DEMO, value.ToString());
            }
        }

        private string Bearer
        {
            get
            {
                return _ImportContext.SecureContainer.GetData(BEARER);
            }

            set
            {
                _ImportContext.SecureContainer.AddData(BEARER, value);
            }
        }

        /// <summary>
        /// The getter returns null only when there is no import context; the setter serializes even
        /// then but skips storing.
        /// </summary>
        private List<AccountView> AccountViewList
        {
            get
            {
                if (_ImportContext != null)
                {
                    string serialized = _ImportContext.SecureContainer.GetData(ACCOUNT_VIEW);
                    return _JsonSerializer.Deserialize<List<AccountView>>(serialized);
                }
                return null;
            }

            set
            {
                string searialized = _JsonSerializer.Serialize(value);
                if (_ImportContext != null)
                {
                    _ImportContext.SecureContainer.AddData(ACCOUNT_VIEW, searialized);
                }
            }
        }

        public void ShowSetup()
        {
            // The dialog is run through MarshallToUIThread because it is a WinForms form; settings
            // are written only when the user confirms with OK.
            _ImportContext.FeedbackService.MarshallToUIThread(() =>
            {
                using (var setup = new SetupFormOAuth2(_ImportContext))
                {
                    if (AccountViewList != null)
                        setup.View = AccountViewList;
                    setup.Bearer = _ImportContext.SecureContainer.GetData(BEARER);
                    setup.Live = Live;
                    if (setup.ShowDialog() == DialogResult.OK)
                    {
                        Live = setup.Live;
                        Bearer = setup.Bearer;
                        AccountViewList = setup.View;
                        // Setup can run before any Initialize has built the configuration;
                        // InitializeInternal then builds it from the Live and Bearer values just
                        // saved.
                        if (_Configuration == null)
                        {
                            InitializeInternal();
                        }
                        // Updating the existing Configuration rather than making a new one keeps
                        // the instance that RestServiceV2 was given.
                        _Configuration.Bearer = Bearer;
                        _Configuration.Live = setup.Live;
                    }
                }
            });
        }

        public bool Connect()
        {
            return true;
        }

        /// <summary>
        /// The null checks let this run when only the import overload was initialized and no
        /// subscription exists.
        /// </summary>
        public void Disconnect()
        {
            if (_DownloadSubscription != null)
            {
                _DownloadSubscription.Dispose();
            }
            if (_RealTimeSubscription != null)
            {
                _RealTimeSubscription.Dispose();
            }
        }

        public void CancelOperation()
        {
            _Cancelled = true;
        }

        bool _Cancelled = false;

        /// <summary>
        /// Daily bars come from one request over the whole range. Intraday bars come in windows
        /// from GetEndDate, so each request spans at most a day or a day plus a weekend gap. Each
        /// response is published before the next request. Any exception ends the download for this
        /// instrument; it is shown in feedback and published as a status message for the instrument
        /// id.
        /// </summary>
        private void Download(DownloadCommand downloadCommand)
        {
            // Reset at the start of each download, so a cancel issued before this command does not
            // stop it.
            _Cancelled = false;
            try
            {
                if (_Cancelled)
                {
                    return;
                }
                HistoricalData response;
                if (downloadCommand.BarSize == BarSize.Daily)
                {
                    response = _RestService.GetHistoricalData(downloadCommand.Instrument.Ticker, //instrument
                        GetBarSize(downloadCommand.BarSize),
                        downloadCommand.StartDate,
                        downloadCommand.EndDate); //End date
                    SendHistoricalDataToFramework(response, downloadCommand);
                }
                else //Intraday
                {
                    DateTime startDate = downloadCommand.StartDate;
                    DateTime endDate = GetEndDate(startDate, downloadCommand.EndDate);
                    // A do-while loop, so at least one request is made even when the start is not
                    // before the end; each pass makes the old window end the new start.
                    do
                    {
                        response = _RestService.GetHistoricalData(downloadCommand.Instrument.Ticker, //instrument
                        GetBarSize(downloadCommand.BarSize),
                        startDate,
                        endDate); //End date
                        SendHistoricalDataToFramework(response, downloadCommand);
                        startDate = endDate;
                        endDate = GetEndDate(startDate, downloadCommand.EndDate);
                    } while (startDate < downloadCommand.EndDate && !_Cancelled);
                }
            }
            catch (Exception e)
            {
                _ImportContext.FeedbackService.AddStatusText(string.Format(SR.FailedToUpdateTicker, downloadCommand.Instrument.Ticker), MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(e.Message, MessageType.Error);
                DataFeedStatusMessage message = new DataFeedStatusMessage(downloadCommand.Instrument.ID, e.Message, e);
                _Channels.PublishStatus(message);
            }
        }

        /// <summary>
        /// Example: a Friday 10:00 start gives Saturday 10:00, which moves two days to Monday
        /// 10:00. A Saturday start gives Sunday, which moves one day to Monday. The result is then
        /// capped at the download end.
        /// </summary>
        private DateTime GetEndDate(DateTime startDate, DateTime downloadEndDate)
        {
            DateTime endDate = startDate.AddDays(1);
            if (endDate.DayOfWeek == DayOfWeek.Saturday)
            {
                endDate = endDate.AddDays(2);
            }
            if (endDate.DayOfWeek == DayOfWeek.Sunday)
            {
                endDate = endDate.AddDays(1);
            }

            if (endDate > downloadEndDate)
            {
                return downloadEndDate;
            }
            return endDate;
        }

        /// <summary>
        /// index counts every candle, including ones ConvertCandle turns into null. So LastElement
        /// is set only on the final candle of this response, and only if that candle converts. In
        /// the intraday loop the final candle of each window gets the flag.
        /// </summary>
        private void SendHistoricalDataToFramework(HistoricalData data, DownloadCommand command)
        {
            int index = 0;
            foreach (Candle candle in data.candles)
            {
                index++;
                var histVal = Util.ConvertCandle(_ImportContext, candle, command.BarSize);
                if (histVal != null)
                {
                    histVal.InstrumentID = command.Instrument.ID;
                    histVal.LastElement = data.candles.Count == index;
                    _Channels.PublishHistorical(histVal);
                }                
            }
        }

        /// <summary>
        /// Maps bar sizes to the granularity codes sent with the candles request; any unlisted
        /// value becomes D, which is daily.
        /// </summary>
        private string GetBarSize(BarSize barSize)
        {
            switch (barSize)
            {
                case BarSize.Daily:
                    return "D";
                case BarSize.M15:
                    return "M15";
                case BarSize.M5:
                    return "M5";
                case BarSize.OneHour:
                    return "H1";
                case BarSize.OneMinute:
                    return "M1";
                case BarSize.ThirtyMinutes:
                    return "M30";
                default:
                    return "D";
            }
        }
    }
}
