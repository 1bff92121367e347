/*
 * Downloads daily price history for each instrument that arrives on the download channel, requests
 * it as CSV from a web endpoint, and publishes each row as a price bar, then reports the count or
 * the error. Initialize must run first: it stores the context and channels, fills the static US
 * ticker sets from an embedded CSV, and subscribes OnNext. GetDownloadSymbol turns an instrument
 * into an "EXCHANGE:TICKER" query, using those sets for USD tickers. Disconnect disposes the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using System.Net;

namespace YahooEOD
{
    internal partial class GoogleDownloader : IDataFeedPlugin
    {
        private ImportContext _Context;
        private IDataFeedChannels _Channels;

		

        /// <summary>
        /// A fixed culture makes month names and decimal points parse the same whatever the
        /// machine's regional settings are.
        /// </summary>
        private readonly CultureInfo _Culture = new CultureInfo("en-US");
        private const string _URLTemplate = "http://www.google.com/finance/historical?q={0}&startdate={1}&enddate={2}&output=csv";
        /// <summary>
        /// For example, 1 March 2015 is formatted as "Mar 1,2015" in the query string.
        /// </summary>
        private const string _DateFormat = "MMM d,yyyy";

		public Boolean HasSetup => false;

		public string ID => "GOOGLE_FINANCE";

		public string ShortDescription => "Google Finance";

		public IList<BarSize> SupportedMethods => new BarSize[1];

		public Boolean SupportsRealTime => false;

		public Boolean Connect()
		{
            return true;
		}

		public void Disconnect()
		{
            if (_subscription != null)
                _subscription.Dispose();
        }

		public void Initialize(ImportContext services, IDataFeedChannels channels)
		{
            _Context = services;
            _Channels = channels;
            LoadUSTickers();
            // Disposing any earlier subscription stops a second Initialize from handling each
            // command twice.
            if (_subscription != null)
                _subscription.Dispose();
            _subscription = _Channels.DownloadElements.Subscribe(OnNext);
        }

        private static readonly Dictionary<string, HashSet<string>> _USTickers = new Dictionary<string, HashSet<string>>();
        private const string NASDAQ = "NASDAQ";
        private const string NYSE = "NYSE";
        private const string AMEX = "AMEX";
        private System.IDisposable _subscription;
        private static string[] USExchanges = new string[] { NASDAQ, NYSE, AMEX };

		/// <summary>
		/// Every failure is caught here and turned into feedback text plus a status message, so no
		/// exception leaves the handler.
		/// </summary>
		private void OnNext(DownloadCommand downloadElement)
		{
            IHistoricalInstrument instrument = downloadElement.Instrument;
            try
            {
                string url = string.Format(_URLTemplate, GetDownloadSymbol(instrument), downloadElement.StartDate.ToString(_DateFormat, _Culture), downloadElement.EndDate.ToString(_DateFormat, _Culture));
                string result;
                using (WebClient wc = _Context.NetworkService.CreateWebClient())
                {
                    result = wc.DownloadString(url);
                }
                // An empty or blank response publishes no bars and no status.
                if(!string.IsNullOrWhiteSpace(result))
                {
                    CSVReader reader = new CSVReader(result) { ListSeparator = "," };
                    DataTable table = reader.GetDataTable(true);
                    // The counter is decremented before each row so only the final row is flagged
                    // as last. With 3 rows, i becomes 2, 1, then 0.
                    int i = table.Rows.Count;
                    foreach (DataRow row in table.Rows)
                    {
                        i--;
                        // Response dates look like "5-Mar-15". A cell in any other shape throws
                        // and goes to the general catch.
                        DateTime date = DateTime.ParseExact((string)row["Date"], "d-MMM-yy", _Culture);
                        decimal open = decimal.Parse((string)row["Open"], _Culture);
                        decimal close = decimal.Parse((string)row["Close"], _Culture);
                        decimal high = decimal.Parse((string)row["High"], _Culture);
                        decimal low = decimal.Parse((string)row["Low"], _Culture);
                        decimal volume = decimal.Parse((string)row["Volume"], _Culture);

                        HistoricalPrice priceElement = new HistoricalPrice(instrument.ID, date, downloadElement.BarSize, open, close, high, low, volume);
                        priceElement.LastElement = i == 0;
                        _Channels.PublishHistorical(priceElement);
                    }
                    _Context.FeedbackService.AddStatusText(String.Format(SR.ItemsUpdated, instrument.Ticker, table.Rows.Count), MessageType.Information);
                }
            }
            catch (WebException e)
            {
                _Context.FeedbackService.AddStatusText(String.Format(SR.FailedToUpdateTicker, instrument.Ticker), MessageType.Error);
                _Context.FeedbackService.AddStatusText(e.Message, MessageType.Error);
                DataFeedStatusMessage msg = new DataFeedStatusMessage(downloadElement.Instrument.ID, e.Message, e);
                // A message mentioning 404 or 400 marks the status Cancelled. Other web errors
                // keep the message's default status.
                if (e.Message.Contains("404") || e.Message.Contains("400"))
                    msg.Status = ErrorStatus.Cancelled;
                _Channels.PublishStatus(msg);
            }
            catch (Exception ex)
            {
                _Context.FeedbackService.AddStatusText(String.Format(SR.FailedToUpdateTicker, instrument.Ticker), MessageType.Error);
                _Context.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
                DataFeedStatusMessage msg = new DataFeedStatusMessage(downloadElement.Instrument.ID, ex.Message, ex);
                _Channels.PublishStatus(msg);
            }
        }

        /// <summary>
        /// A ticker that already holds a colon, such as "LON:VOD", is sent unchanged. A USD ticker
        /// found in the NASDAQ set gives "NASDAQ:AAPL". A USD ticker found in no set gets an empty
        /// exchange, giving ":XYZ". Currencies other than USD, GBP and ZAR use NYSE.
        /// </summary>
        private static string GetDownloadSymbol(IHistoricalInstrument instrument)
        {
            string exchange = NYSE;
            if (instrument.Ticker.Contains(":"))
                return instrument.Ticker;
            switch (instrument.Currency)
            {
                case "USD":
                    exchange = GetUSExchange(instrument.Ticker);
                    break;
                case "GBP":
                    exchange = "LON";
                    break;
                case "ZAR":
                    exchange = "JSE";
                    break;
                default:
                    exchange = NYSE;
                    break;
            }
            return String.Format("{0}:{1}", exchange, instrument.Ticker);
        }

        /// <summary>
        /// Sets are checked in the order NASDAQ, NYSE, AMEX, so a ticker listed under several
        /// exchanges resolves to the first. The indexer throws if LoadUSTickers has not filled the
        /// dictionary.
        /// </summary>
        private static string GetUSExchange(String ticker)
        {
            foreach (String ex in USExchanges)
            {
                if (_USTickers[ex].Contains(ticker))
                    return ex;
            }
            return String.Empty;
        }

        /// <summary>
        /// The embedded CSV has one column per exchange, named like the constants. Each row may
        /// hold one ticker per column. The sets are recreated before reading, so a reload replaces
        /// their contents instead of merging into them.
        /// </summary>
        private static void LoadUSTickers()
        {
            using (System.IO.StreamReader reader = new System.IO.StreamReader(
                        Assembly.GetExecutingAssembly().GetManifestResourceStream("YahooEOD.US_Tickers.csv")))
            {
                foreach (String ex in USExchanges)
                    _USTickers[ex] = new HashSet<string>();
                CSVReader csvReader = new CSVReader(reader.ReadToEnd()) { ListSeparator = "," };
                DataTable dt = csvReader.GetDataTable(true);
                foreach (DataRow row in dt.Rows)
                {
                    foreach (String ex in USExchanges)
                        AddTicker(row, ex);
                }
            }
        }

        /// <summary>
        /// The column name doubles as the dictionary key. Blank cells are skipped, and the HashSet
        /// ignores repeated tickers.
        /// </summary>
        private static void AddTicker(DataRow row, String column)
        {
            String ticker = (String)row[column];
            if (!String.IsNullOrWhiteSpace(ticker))
                _USTickers[column].Add(ticker);
        }

    }
}
