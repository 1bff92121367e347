/*
 * One object plays every host role an importer or feed needs: Context() passes it as all five
 * services of an ImportContext. Its public fields serve as both configuration and record. Tests
 * set FileName, Settings or WebClientFactory before Initialize, then read StatusTexts, Prices and
 * Statuses after the plugin has run. UI calls return at once with a fixed answer, and lookups
 * return neutral values without any database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Reactive.Subjects;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace PriraTor.Tests.Plugins
{
    /// <summary>
    /// Simple doubles of the host services a plugin gets through ImportContext (and the data-feed channels):
    /// settings behave as the host's SecureContainer ("" for a missing key), the file dialog is answered with
    /// FileName, status texts are kept, published prices are collected.
    /// </summary>
    public class PluginServices : IFeedbackService, ISecuredContainer, IImportDatabaseService, INetworkService, ICurrencyRateService, IDataFeedChannels
    {
        /// <summary>
        /// This value is put into every file dialog passed to ShowDialog, which then reports OK.
        /// </summary>
        public string FileName;
        /// <summary>
        /// Factory behind CreateWebClient, which a test can replace to supply its own client.
        /// </summary>
        public Func<WebClient> WebClientFactory = () => new WebClient();
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        /// <summary>
        /// Collects the messages of both AddStatusText overloads, the one-argument ShowMessage and
        /// ShowExceptionMessage (as ex.Message); type and category are dropped.
        /// </summary>
        public readonly List<string> StatusTexts = new List<string>();
        public readonly List<IPriceHistory> Prices = new List<IPriceHistory>();
        public readonly List<DataFeedStatusMessage> Statuses = new List<DataFeedStatusMessage>();

        /// <summary>
        /// Each call builds a new ImportContext, but all of them share this object's settings and
        /// lists.
        /// </summary>
        public ImportContext Context() => new ImportContext(this, this, this, this, this);

        public void AddStatusText(string message, MessageType messageType) => StatusTexts.Add(message);
        public void AddStatusText(string message, MessageType messageType, MessageCategory category) => StatusTexts.Add(message);
        public void ReportProgress(string prefix, int all, int current) { }
        public void StartProgress() { }
        public void EndProgress() { }
        public void ShowMessage(string message) => StatusTexts.Add(message);
        /// <summary>
        /// Any question box is answered Cancel, and its text is not recorded.
        /// </summary>
        public DialogResultEx ShowMessage(string message, string caption, MessageBoxButtonsEx buttons, MessageBoxIconEx icon) => DialogResultEx.Cancel;
        public void ShowExceptionMessage(Exception ex) => StatusTexts.Add(ex.Message);
        public CultureInfo GetUICulture() => CultureInfo.CurrentCulture;
        /// <summary>
        /// Both marshalling calls run the delegate on the calling thread, so UI work completes
        /// before the plugin's call returns.
        /// </summary>
        public void MarshallToUIThread(Action action) => action();
        public T MarhsallToUIThreadSync<T>(Func<T> func) => func();
        public void ShowHelp(string helpKey) { }
        public DialogResult ShowForm(Form form) => DialogResult.Cancel;
        /// <summary>
        /// The dialog must be a FileDialog; any other CommonDialog makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public DialogResult ShowDialog(CommonDialog dialog)
        {
            ((FileDialog)dialog).FileName = FileName;
            return DialogResult.OK;
        }

        public void AddData(string key, string data) => Settings[key] = data;
        public string GetData(string key) => Settings.TryGetValue(key, out var value) ? value : "";
        /// <summary>
        /// GetBool is false for a missing or unparsable value; SetBool writes "True" or "False",
        /// which bool.TryParse reads back.
        /// </summary>
        public bool GetBool(string key) => bool.TryParse(GetData(key), out var b) && b;
        public void SetBool(string key, bool data) => AddData(key, data.ToString());
        /// <summary>
        /// Decimals round-trip in invariant culture: 2.5 is stored as "2.5" under any thread
        /// culture, and unreadable text reads as 0.
        /// </summary>
        public decimal GetDecimal(string key) => decimal.TryParse(GetData(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        public void SetDecimal(string key, decimal data) => AddData(key, data.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Every conversion rate is 1 and the base currency is USD, so amounts pass through
        /// unconverted.
        /// </summary>
        public decimal GetConversionRate(string currency) => 1;
        public DateTime GetLastImportDate() => DateTime.MinValue;
        public string GetBaseCurrency() => "USD";
        public string GetAccountID() => "TEST";
        public long GetID() => 1;
        /// <summary>
        /// No stored end-of-day date, trade or instrument is ever found, so a plugin sees an empty
        /// journal.
        /// </summary>
        public DateTime? GetLastEODPriceDate(IHistoricalInstrument instrument) => null;
        public Statement.Trade GetTradeByTransactionId(string transactionID) => null;
        public IHistoricalInstrument[] GetInstrumentsByUnderlyingSymbol(string symbol) => new IHistoricalInstrument[0];
        public IHistoricalInstrument[] GetInstrumentsWithoutMultiplier(string ticker, string currency, InstrumentType instrument) => new IHistoricalInstrument[0];
        /// <summary>
        /// Builds an unsaved Instrument from the arguments, with no ID set.
        /// </summary>
        public IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, string exchange)
            => new Instrument { Ticker = ticker, Description = description, Currency = currency, Type = type, OptionType = optType, ExpirationDate = expirationDate, Multiplier = multiplier, Strike = strike, UnderlyingSymbol = underlyingSymbol, Exchange = exchange };
        public bool DoesInstrumentExist(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, string exchange) => false;
        /// <summary>
        /// This overload drops the underlying instrument id and delegates to the one above.
        /// </summary>
        public IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, long underlyingInstrumentID, string exchange)
            => EnsureInstrument(ticker, description, currency, type, optType, expirationDate, multiplier, strike, underlyingSymbol, exchange);

        /// <summary>
        /// Requests go to the address given; the cookie container of the second overload is
        /// ignored.
        /// </summary>
        public WebRequest CreateWebRequest(Uri url) => WebRequest.Create(url);
        public WebClient CreateWebClient() => WebClientFactory();
        public WebRequest CreateWebRequest(Uri url, CookieContainer container) => WebRequest.Create(url);

        /// <summary>
        /// Every rate query succeeds with value 1 for the requested date and pair.
        /// </summary>
        public CurrencyMessage GetCurrencyRate(DateTime date, string from, string to) => new CurrencyMessage { Date = date, From = from, To = to, Value = 1, Message = CurrencyQueryResult.Ok };

        /// <summary>
        /// Historical prices are kept in publish order; real-time quotes are dropped.
        /// </summary>
        public void PublishHistorical(IPriceHistory element) => Prices.Add(element);
        public void PublishStatus(DataFeedStatusMessage message) => Statuses.Add(message);
        public void PublishRealTime(IQuoteUpdateElement element) { }
        /// <summary>
        /// A feed subscribes to these subjects in Initialize, and an Rx Subject delivers a test's
        /// OnNext to its subscribers synchronously.
        /// </summary>
        public ISubject<DownloadCommand> DownloadElements { get; } = new Subject<DownloadCommand>();
        public ISubject<SubscriptionChange> RealTimeSubscriptions { get; } = new Subject<SubscriptionChange>();
    }
}
