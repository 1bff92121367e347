/*
 * Connects Questrade to the host both as an import plugin and as a historical data feed.
 * Initialize builds the configuration from the secure container, then the REST service and the
 * symbol cache, and does this only once. The overload that takes channels also subscribes Download
 * to incoming download commands. DoImport builds one Statement per account view marked for import
 * and has a Parser fill it, opening setup first when no account list is configured. Download
 * resolves a ticker to a symbol id and reports an error status when not authenticated or when the
 * ticker is unknown. Otherwise it requests candles in batches and publishes each one as a
 * HistoricalPrice. An Initialize overload must run before DoImport or Download, since both use the
 * fields it sets.
 */
using Questrade.Service;
using Questrade;
using Questrade.Model;
using Questrade.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Web;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using Questrade.View;

namespace Questrade
{
    public class QuestradeImporter : IImportPlugin, IDataFeedPlugin
    {
        private ImportContext _ImportContext;

        private const string ACCESS_TOKEN = "Questrade_Access_Token";
        private const string REFRESH_TOKEN = "Refresh_Access_Token";
        private const string LIVE_OR_DEMO = "Questrade_Live_Demo";
        private const string BEARER = "Questrade_Bearer";
        private const string LAST_ID = "Questrade_Last_ID";
        private const string ACCOUNT_VIEW = "Questrade_Account_View_JSON";

        private IConfiguration _Configuration;

        private IRestService _RestService;
        private ISymbolCache _SymbolCache;

        private IDataFeedChannels _Channels;

        /// <summary>
        /// Guards InitInternal, so that calling Initialize again, for example through both
        /// overloads, keeps the existing configuration, REST service and symbol cache.
        /// </summary>
        private bool _Initialized;
        private IDisposable _Subscription;
        /// <summary>
        /// Set by CancelOperation and read by Download before each candle batch.
        /// </summary>
        private bool _Cancelled;

        public void Initialize(ImportContext services, IDataFeedChannels channels)
        {
            Initialize(services);
            _Channels = channels;

            // The subscription is kept so that Disconnect can dispose it and stop receiving
            // download commands.
            _Subscription = _Channels.DownloadElements.Subscribe(Download);
        }

        public void Initialize(ImportContext services)
        {
            _ImportContext = services;
            InitInternal();
        }

        private void InitInternal()
        {
            if (!_Initialized)
            {
                _Configuration = new Configuration(_ImportContext.SecureContainer);
                _RestService = new RestService(_Configuration, _ImportContext.FeedbackService);
                _SymbolCache = new SymbolCache(_RestService);
                _Initialized = true;
            }
        }

        public void Destruct()
        {
        }

        public bool SupportsRealTime
        {
            get
            {
                return false;
            }
        }

        public bool Hidden
        {
            get
            {
                return false;
            }
        }

        public string ShortDescription
        {
            get
            {
                return "Questrade API";
            }
        }

        public string ID
        {
            get
            {
                return "QuestradeAPI";
            }
        }

        public string FirstButtonText
        {
            get
            {
                return "Import Questrade";
            }
        }

        public string SecondButtonText
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string ThirdButtonText
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public bool FirstButtonEnabled
        {
            get
            {
                return true;
            }
        }

        public bool SecondButtonEnabled
        {
            get
            {
                return false;
            }
        }

        public bool ThirdButtonEnabled
        {
            get
            {
                return false;
            }
        }

        public bool HasSetup
        {
            get
            {
                return true;
            }
        }

        bool IImportPlugin.Hidden
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The dialog is created and shown on the UI thread through MarshallToUIThread, and the
        /// using block disposes it once ShowDialog returns.
        /// </summary>
        public void ShowSetup()
        {
            _ImportContext.FeedbackService.MarshallToUIThread(() =>
            {
                using (SetupFormOAuth dialog = new SetupFormOAuth(_ImportContext))
                    dialog.ShowDialog();
            });
        }

        /// <summary>
        /// Replaces the stored context with the one passed in, so the statements and feedback use
        /// the caller's services.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            _ImportContext = services;

            var list = new List<Statement>();

            // A null account list means setup has not been done, so a warning is shown and setup
            // is opened; the second check then covers the case where setup has filled the list.
            if(_Configuration.AccountViewList == null)
            {
                _ImportContext.FeedbackService.AddStatusText(SR.NotInitialized, MessageType.Warning);
                ShowSetup();
            }

            // check again to see if they have now initialized..
            if (_Configuration.AccountViewList != null)
            {
                // Only views with Import set are processed, each in its own try, so an account
                // that throws logs a warning and the others still produce statements.
                foreach (var view in _Configuration.AccountViewList.Where(p => p.Import))
                {
                    try
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format(SR.DownloadingData, view.Number), MessageType.Info);

                        Statement st = new Statement();
                        st.PrimaryAccount = view.IsPrimary;
                        st.AccountID = view.Number.ToString();
                        st.BaseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();

                        Parser p = new Parser(view, st, _ImportContext, _RestService, _SymbolCache);
                        p.ParseTransactions();

                        // Set after parsing, so it marks the moment this import finished rather
                        // than the date of the last trade.
                        st.EndDate = DateTime.Now;

                        list.Add(st);

                        _ImportContext.FeedbackService.AddStatusText(SR.Done, MessageType.Success);
                    }
                    catch (Exception e)
                    {
                        _ImportContext.FeedbackService.AddStatusText(e.Message, MessageType.Warning);
                    }
                }
            }

            return list;
        }

        public bool Connect()
        {
            return true;
        }

        /// <summary>
        /// The subscription is null when only the single-argument Initialize was used, so there is
        /// nothing to dispose in that case.
        /// </summary>
        public void Disconnect()
        {
            if (_Subscription != null)
                _Subscription.Dispose();
        }

        /// <summary>
        /// Serializes Download calls, so requests arriving concurrently from the channel are
        /// handled one at a time.
        /// </summary>
        private Object _downloadLock = new Object();

        /// <summary>
        /// Only sets a flag; Download sees it before its next batch, so a batch already being
        /// published still completes.
        /// </summary>
        public void CancelOperation()
        {
            _Cancelled = true;
        }

        public void Download(DownloadCommand downloadElement)
        {
            lock (_downloadLock)
            {
                _Cancelled = false;

                if (_Cancelled)
                    return;

                long symbolId;
                // The cache returns -1 for a ticker it cannot resolve, which is the case checked
                // below.
                symbolId = _SymbolCache.GetSymbolId(downloadElement.Instrument.Ticker);

                // Without authentication an error status is published for the instrument and the
                // download ends.
                if (!_Configuration.IsAuthenticated)
                {
                    DataFeedStatusMessage err = new DataFeedStatusMessage(downloadElement.Instrument.ID);
                    err.Status = ErrorStatus.Error;

                    _Channels.PublishStatus(err);
                    return;
                }

                if (symbolId == -1)
                {
                    _ImportContext.FeedbackService.AddStatusText("Unknown ticker: " + downloadElement.Instrument.Ticker, MessageType.Error);

                    DataFeedStatusMessage err = new DataFeedStatusMessage(downloadElement.Instrument.ID);
                    err.Status = ErrorStatus.Error;

                    _Channels.PublishStatus(err);
                    return;
                }

                _ImportContext.FeedbackService.AddStatusText(string.Format("Downloading {0}, {1}", downloadElement.Instrument.Ticker, downloadElement.BarSize), MessageType.Info);

                DateTime start;
                DateTime end;
                start = downloadElement.StartDate;
                end = downloadElement.EndDate;

                do
                {
                    if (_Cancelled)
                        break;

                    // A batch of more than 1990 candles is taken as partial: the next request
                    // starts at the latest candle start in the batch and keeps the same end. For
                    // example, 2000 candles lead to another request, while a batch of 500 ends the
                    // loop, and the last candle of that batch is marked LastElement.
                    var candles = _RestService.GetCandles(symbolId.ToString(), start, end, BarSizeToCandlesGranularity(downloadElement.BarSize));

                    int rowNo = 0;
                    foreach (var c in candles)
                    {
                        rowNo++;
                        HistoricalPrice price = new HistoricalPrice(c.start, downloadElement.BarSize, c.open, c.close, c.high, c.low, c.volume);
                        price.InstrumentID = downloadElement.Instrument.ID;
                        // Only the last candle of the final batch is flagged as LastElement.
                        price.LastElement = candles.Count == rowNo && candles.Count <= 1990;
                        _Channels.PublishHistorical(price);
                    }

                    // if we have reached the end, quit
                    if (candles.Count <= 1990)
                        break;

                    // get the greatest date and make it the start of the next call
                    start = candles.Max(x => x.start);

                } while (true);
            }
        }

        /// <summary>
        /// A new list is built on each access, so callers may change it without affecting later
        /// reads.
        /// </summary>
        public IList<BarSize> SupportedMethods => new List<BarSize> { BarSize.OneDay, BarSize.FifteenMinutes, BarSize.FiveMinutes, BarSize.OneHour, BarSize.OneMinute, BarSize.ThirtyMinutes };

        public IList<InstrumentType> SupportedAssetCategories => new List<InstrumentType> { InstrumentType.Stock, InstrumentType.Option };

        public void Dispose()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ThirtyMinutes maps to HalfHour, and any bar size not listed falls back to a one-day
        /// granularity.
        /// </summary>
        private CandlesGranularity BarSizeToCandlesGranularity(BarSize barSize)
        {
            switch (barSize)
            {
                case BarSize.OneDay:
                    return CandlesGranularity.OneDay;
                case BarSize.FifteenMinutes:
                    return CandlesGranularity.FifteenMinutes;
                case BarSize.FiveMinutes:
                    return CandlesGranularity.FiveMinutes;
                case BarSize.OneHour:
                    return CandlesGranularity.OneHour;
                case BarSize.OneMinute:
                    return CandlesGranularity.OneMinute;
                case BarSize.ThirtyMinutes:
                    return CandlesGranularity.HalfHour;
                default:
                    return CandlesGranularity.OneDay;
            }

        }

    }

}
