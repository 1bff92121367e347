/*
 * Downloads historical price bars for a queue of instruments from a broker workstation reached
 * over a local socket, and stores each bar on its instrument. Initialize supplies the context,
 * SetDownloadQueue supplies the elements, and Connect opens the socket and hooks the client's
 * events. Download then turns each element into a contract and a request, sends the requests one
 * second apart and waits for replies. Replies arrive on the client's event callbacks, which add
 * prices, report progress and remove finished or failed requests from a shared pending table.
 * Download watches that table to decide when to stop.
 */
using System;
using PriraTor.Plugin.HistoricalData;
using PriraTor.Plugin.Import;
using Krs.Ats.IBNet;
using System.Collections.Generic;
using System.Threading;
using PriraTorPlugins;
using System.Windows.Forms;
using System.Security;
using PriraTorPlugins.RealTime;
using PriraTorPlugins.Instrument;
using BarSize = PriraTor.Plugin.HistoricalData.BarSize;

namespace IBHistoricalDownloaderKrts
{
    public class HistoricalDownloader : IHistoricalDataPlugin, IDisposable, IRealTimePlugin
    {
        #region IHistoricalDataPlugin Members
        /// <summary>
        /// Key under which the setup dialog's address is stored in the context's secure container.
        /// </summary>
        private const string _IPAddressTag = "IBH_IPAddress";
        /// <summary>
        /// Key for the port, stored as text; Connect and ShowSetup both parse it back with
        /// Int32.TryParse.
        /// </summary>
        private const string _PortNameTag = "IBH_PortName";
        private IDownloadElementStorage _DownloadElements;
        private ImportContext _Context;
        private bool Connected { get; set; }
        private bool Abort { get; set; }
        /// <summary>
        /// Requests still waiting for data, keyed by request id. Download adds to it, while the
        /// data and error callbacks remove from it, so it is touched from more than one thread.
        /// </summary>
        private Dictionary<int, Request> _Requests = new Dictionary<int, Request>();
        private readonly IBClient _IbClient = new IBClient();
        /// <summary>
        /// Pre-incremented before each use, so the first request id is 2.
        /// </summary>
        private int _RequestId = 1;
        /// <summary>
        /// Maps each request id to the element its bars belong to. Entries are never removed, so
        /// late bars for an old id still find their element.
        /// </summary>
        private Dictionary<int, DownloadElement> _RequestIDDownloadElements = new Dictionary<int, DownloadElement>();
        private object _RequestLock = new object();
        /// <summary>
        /// Starts at 1, which no request ever gets, so the first bar of the first request already
        /// counts as a new id in the data callback.
        /// </summary>
        private int _lastRequestID = 1;
        public HistoricalDownloader()
        {
        }
        public void Initialize(ImportContext services)
        {
            _Context = services;
        }
        /// <summary>
        /// Returns true when already connected, without reconnecting.
        /// </summary>
        public bool Connect()
        {
            if (!Connected)
            {
                try
                {
                    // Default port, used when the stored port text is missing or does not parse.
                    Int32 p = 7496;
                    // The stored address is used when present, otherwise the loopback address.
                    string host = _Context.SecureContainer.GetData(_IPAddressTag);
                    if (string.IsNullOrEmpty(host))
                    {
                        host = "127.0.0.1";
                    }
                    if (Int32.TryParse(_Context.SecureContainer.GetData(_PortNameTag), out p))
                    {
                        // Connects with client id 3, using the parsed port.
                        _IbClient.Connect(host, p, 3);
                    }
                    else
                    {
                        _IbClient.Connect(host, 7496, 3);
                    }

                    _Context.FeedbackService.AddStatusText(SR.ConnectedToTWS, MessageType.Information);
                    // Handlers are attached only after Connect returned without throwing. If it
                    // throws, the catch reports the failure, Connected stays false and false is
                    // returned.
                    _IbClient.HistoricalData -= new EventHandler<Krs.Ats.IBNet.HistoricalDataEventArgs>(_IbClient_HistoricalData);
                    _IbClient.Error -= new EventHandler<Krs.Ats.IBNet.ErrorEventArgs>(_IbClient_Error);
                    _IbClient.ExecutionDataEnd -= new EventHandler<Krs.Ats.IBNet.ExecutionDataEndEventArgs>(_IbClient_ExecutionDataEnd);
                    _IbClient.HistoricalData += new EventHandler<Krs.Ats.IBNet.HistoricalDataEventArgs>(_IbClient_HistoricalData);
                    _IbClient.Error += new EventHandler<Krs.Ats.IBNet.ErrorEventArgs>(_IbClient_Error);
                    _IbClient.ExecutionDataEnd += new EventHandler<Krs.Ats.IBNet.ExecutionDataEndEventArgs>(_IbClient_ExecutionDataEnd);
                    Connected = true;
                }
                catch (Exception)
                {
                    _Context.FeedbackService.AddStatusText(SR.CouldNotConnectToTWS, MessageType.Error);
                }
            }
            return Connected;
        }
        /// <summary>
        /// Acts only on the last bar of a request, where RecordNumber equals RecordTotal - 1. For
        /// example, with 20 bars, that is record 19.
        /// </summary>
        private void UpdateProgress(Krs.Ats.IBNet.HistoricalDataEventArgs e)
        {
            if (e.RecordNumber == e.RecordTotal - 1)
            {
                // Progress is the number of queue elements no longer pending, counting the one
                // just finished, reported against the full queue size.
                int completed;
                lock (_RequestLock)
                {
                    completed = _DownloadElements.Count - _Requests.Count + 1;
                    foreach (Request request in _Requests.Values)
                    {
                        if (request.ID == e.RequestId)
                        {
                            _Context.FeedbackService.AddStatusText(request.Contract.Symbol + "@" + request.Contract.Exchange, MessageType.Verbose);
                            _Context.FeedbackService.ReportProgress(SR.Downloading, _DownloadElements.Count, completed);
                            break;
                        }
                    }
                    // Removing the finished request is what lets Download's wait loop see progress
                    // and eventually find the table empty.
                    _Requests.Remove(e.RequestId);
                }
            }
        }
        public void Disconnect()
        {
            if (Connected)
            {
                _IbClient.Disconnect();
                _Context.FeedbackService.AddStatusText(SR.DisconnectedFromTWS, MessageType.Information);
                Connected = false;
            }
        }
        public void CancelOperation()
        {
            // Only checked between sends in Download. Requests already sent still deliver data,
            // and the wait loop still runs.
            Abort = true;
        }
        public void SetDownloadQueue(IDownloadElementStorage downloadElements)
        {
            _DownloadElements = downloadElements;
        }
        public string ShortDescription
        {
            get { return "Interactive Brokers"; }
        }
        public string ID
        {
            get { return "IB_Historical_KRTS"; }
        }
        public bool HasSetup
        {
            get { return true; }
        }
        public void ShowSetup()
        {
            // Pre-fills the dialog from stored values and writes both values back only when the
            // dialog closes with OK.
            using (IBSetupXtraForm dialog = new IBSetupXtraForm())
            {
                string ipetName = _Context.SecureContainer.GetData(_IPAddressTag);
                if (ipetName != string.Empty)
                {
                    dialog.IPAddress = ipetName;
                }

                string portName = _Context.SecureContainer.GetData(_PortNameTag);
                // A port that is missing or not numeric leaves the dialog's own default in place.
                int port = 0;
                if (Int32.TryParse(portName, out port))
                {
                    dialog.Port = port;
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _Context.SecureContainer.AddData(_IPAddressTag, dialog.IPAddress);
                    _Context.SecureContainer.AddData(_PortNameTag, dialog.Port.ToString());
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read, so callers may modify it freely.
        /// </summary>
        public IList<BarSize> SupportedMethods
        {
            get
            {
                var methods = new List<BarSize>();
                methods.Add(BarSize.Day);
                methods.Add(BarSize.Minut1);
                methods.Add(BarSize.Minut15);
                methods.Add(BarSize.Minut5);
                methods.Add(BarSize.Minut30);
                return methods;
            }
        }

        public IList<TradeType> SupportedAssetCategories
        {
            get
            {
                var categories = new List<TradeType>();
                categories.Add(TradeType.Equity);
                categories.Add(TradeType.Options);
                categories.Add(TradeType.Forex);
                categories.Add(TradeType.Future);
                categories.Add(TradeType.FutureOption);
                categories.Add(TradeType.Index);
                categories.Add(TradeType.CMDTY);
                return categories;
            }
        }

        public void Dispose()
        {
            // Disconnect does nothing when no connection is open, so Dispose can be called in
            // either state.
            Disconnect();
        }
        /// <summary>
        /// Runs in three phases. First it builds one request per queue element, then it sends every
        /// request one second apart, and finally it waits until the callbacks have removed all
        /// pending requests or until progress stalls.
        /// </summary>
        public void Download()
        {
            Abort = false;
            foreach (DownloadElement element in _DownloadElements.GetElements())
            {
                // End date is clamped to now, then moved to the previous weekday.
                var endDate = GetEndDate(element.EndDate);
                string contractMonth = element.Instrument.ExpirationDate.ToString("yyyyMM");
                // An instrument without an exchange is routed to SMART.
                string exchange = element.Instrument.Exchange ?? "SMART";
                string orignalExchange = exchange;
                HistoricalDataType dataType = HistoricalDataType.Trades;
                string ticker = element.Instrument.Ticker;
                string symbol = element.Instrument.UnderlyingSymbol;

                if (element.Instrument.Type == TradeType.Forex)
                {
                    dataType = HistoricalDataType.Midpoint;
                    ticker = ticker.Remove(3);
                    symbol = ticker;
                }
                // Daily bars for options are skipped with an information message, and the element
                // gets no request.
                if (element.Instrument.Type == TradeType.Options && element.Size == BarSize.Day)
                {
                    _Context.FeedbackService.AddStatusText(SR.OptionPriceNotAvailable, MessageType.Information);
                    continue;
                }

                // Because && binds tighter than ||, equities of any currency go to SMART, but
                // options only when their currency is USD. The original exchange is passed on as
                // the contract's primary exchange.
                if (element.Instrument.Type == TradeType.Equity || element.Instrument.Type == TradeType.Options && element.Instrument.Currency == "USD")
                {
                    orignalExchange = exchange;
                    exchange = "SMART";
                }


                // These types have no expiry, so the yyyyMM contract month taken from
                // ExpirationDate is cleared.
                if (element.Instrument.Type == TradeType.Equity || element.Instrument.Type == TradeType.Forex || element.Instrument.Type == TradeType.Index)
                {
                    contractMonth = "";
                }

                Contract contract;
                if (element.Instrument.Type == TradeType.Forex)
                {
                    contract = new Krs.Ats.IBNet.Contracts.Forex(ticker, element.Instrument.Currency);
                }
                else
                {
                    contract = new Contract(0, symbol, TradeTypeToSecurityType(element.Instrument.Type), contractMonth, (double)element.Instrument.Strike, OptionTypeToRightType(element.Instrument.OptionType), element.Instrument.Multiplier.ToString(), exchange, element.Instrument.Currency, ticker, orignalExchange, SecurityIdType.None, string.Empty);
                    // Contracts whose expiration is already in the past are flagged so the
                    // workstation still resolves them.
                    if (element.Instrument.ExpirationDate < DateTime.Now)
                    {
                        contract.IncludeExpired = true;
                    }
                }

                // Starts from a span sized for about 1000 bars at 24 trading hours, then limits it
                // to the time between the end date and a start date 355 days back. For daily bars,
                // 999 days becomes roughly 355 days when the end date is yesterday.
                TimeSpan timeSpan = GetTimeSpanForBarSize(element.Size, 24);
                DateTime stardDate = DateTime.Now.AddYears(-1).AddDays(10);
                TimeSpan allowTimeSpan = endDate - stardDate;
                if (timeSpan > allowTimeSpan)
                {
                    timeSpan = allowTimeSpan;
                }
                _RequestId++;
                // Registered before sending, so a bar arriving for this id can always find its
                // element.
                _RequestIDDownloadElements[_RequestId] = element;
                // Rounds the span down to a whole multiple of the bar's seconds value. For daily
                // bars, a span of 350.6 days becomes 350 days.
                TimeSpan duration = ChopTimeSpan(element.Size, timeSpan);

                //this is for sending it to the server
                Krs.Ats.IBNet.BarSize size = BarSizetoHistoricalBarSize(element.Size);
                // Every request ends at 17:00 local time on the chosen end date.
                Request request = new Request() { ID = _RequestId, Contract = contract, Duration = duration, EndDateTime = new DateTime(endDate.Year, endDate.Month, endDate.Day, 17,0,0), Size = size, Type = dataType };
                lock (_RequestLock)
                {
                    _Requests.Add(request.ID, request);
                }
            }
            List<Request> requests;
            lock (_RequestLock)
            {
                // Sends from a copy, because the callbacks may remove entries from the table while
                // this loop runs.
                requests = new List<Request>(_Requests.Values);
            }
            foreach (Request request in requests)
            {
                try
                {
                    // In the broker's API, the final 1 limits the data to regular trading hours.
                    // The one-second pause spaces the requests apart.
                    _IbClient.RequestHistoricalData(request.ID, request.Contract, request.EndDateTime, request.Duration, request.Size, request.Type, 1);
                    Thread.Sleep(1000);
                    if (Abort)
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // A failed send is reported, but its request stays pending until the wait loop
                    // gives up.
                    _Context.FeedbackService.AddStatusText(e.Message, MessageType.Error);
                    continue;
                }
            }

            // Returns as soon as no requests are pending. Otherwise the counter resets whenever
            // the pending count changes and grows by one each second it does not. After 31
            // unchanged seconds the loop ends, and the remaining requests are dropped.
            int notCompletedCounter = 0;
            int previousRequestCount = 0;
            do
            {
                int pendingCount;
                lock (_RequestLock)
                {
                    pendingCount = _Requests.Count;
                }
                if (pendingCount == 0)
                {
                    return;
                }
                if (previousRequestCount != pendingCount)
                {
                    notCompletedCounter = 0;
                    previousRequestCount = pendingCount;
                }
                else
                {
                    notCompletedCounter++;
                }
                Thread.Sleep(1000);
            } while (notCompletedCounter <= 30);
            
            lock (_RequestLock)
            {
                _Requests.Clear();
            }
        }

        private void _IbClient_ExecutionDataEnd(object sender, Krs.Ats.IBNet.ExecutionDataEndEventArgs e)
        {
            
        }

        /// <summary>
        /// 2104 and 2106 are shown as information, and 502 marks the connection as lost. Every
        /// other code is shown as an error with its code, message and request id.
        /// </summary>
        private void _IbClient_Error(object sender, Krs.Ats.IBNet.ErrorEventArgs e)
        {
            switch ((int)e.ErrorCode)
            {
                case 2104:
                case 2106:
                    _Context.FeedbackService.AddStatusText(e.ErrorMsg, MessageType.Information);
                    break;
                case 502:
                    _Context.FeedbackService.AddStatusText(SR.ConnectionFailed, MessageType.Error);
                    Connected = false;
                    break;
                case 200: //No security definition has been found for the request
                    // Looks up the pending request to name its local symbol in the message.
                    Request failed;
                    lock (_RequestLock)
                    {
                        _Requests.TryGetValue(e.TickerId, out failed);
                    }
                    _Context.FeedbackService.AddStatusText(string.Format(SR.TickerError, e.ErrorMsg, failed != null ? failed.Contract.LocalSymbol : e.TickerId.ToString()), MessageType.Error);
                    break;
                case 2105:
                default:
                    _Context.FeedbackService.AddStatusText(e.ErrorCode + ": " + e.ErrorMsg + ". requestId = " + e.TickerId, MessageType.Error);
                    break;
            }

            //Remove failed ticker symbols
            if (e.TickerId > 0)
            {
                lock (_RequestLock)
                {
                    _Requests.Remove(e.TickerId);
                }
            }
        }

        private void _IbClient_HistoricalData(object sender, Krs.Ats.IBNet.HistoricalDataEventArgs e)
        {
            try
            {
                // Each bar becomes a price at the element's own bar size and is appended to its
                // instrument's price list.
                HistoricalPrice price = new HistoricalPrice(e.Date, _RequestIDDownloadElements[e.RequestId].Size, e.Open, e.Close, e.High, e.Low, e.Volume);
                _RequestIDDownloadElements[e.RequestId].Instrument.HistoricalPrices.Add(price);
                UpdateProgress(e);

                // The element is marked Downloaded on the first bar whose request id differs from
                // the previous bar's id.
                if (_lastRequestID != e.RequestId)
                {
                    _RequestIDDownloadElements[e.RequestId].State = DownloadElement.Status.Downloaded;
                    _lastRequestID = e.RequestId;
                }
            }
            catch (Exception exceptoin)
            {
                _Context.FeedbackService.AddStatusText(exceptoin.Message, MessageType.Error);
            }
        }
        /// <summary>
        /// Steps back at least one day from the clamped date, then past the weekend. Monday, Sunday
        /// and Saturday all resolve to the preceding Friday, and Tuesday resolves to Monday.
        /// </summary>
        private DateTime GetEndDate(DateTime date)
        {
            if (date > DateTime.Now)
            {
                date = DateTime.Now;
            }

            DateTime result = date.AddDays(-1);
            while (result.DayOfWeek == DayOfWeek.Saturday || result.DayOfWeek == DayOfWeek.Sunday)
                result = result.AddDays(-1);

            return result;
        }
        /// <summary>
        /// Any option type other than call or put maps to Undefined, which is also what non-option
        /// instruments pass.
        /// </summary>
        private Krs.Ats.IBNet.RightType OptionTypeToRightType(OptType optionType)
        {
            switch (optionType)
            {
                case OptType.Call:
                    return Krs.Ats.IBNet.RightType.Call;
                case OptType.Put:
                    return Krs.Ats.IBNet.RightType.Put;
                default:
                    return Krs.Ats.IBNet.RightType.Undefined;
            }
        }
        /// <summary>
        /// Divides a 1000-bar limit by the bars per day. With 24 hours this gives 3 days for
        /// 5-minute bars (288 per day), 10 days for 15-minute bars, 20 days for 30-minute bars and
        /// 41 days (1000 / 24) for Minut1. Daily bars get 999 days, and other sizes use the
        /// 5-minute result.
        /// </summary>
        private TimeSpan GetTimeSpanForBarSize(BarSize size, int tradingHours)
        {
            int startDays;
            int itemLimit = 1000;
            switch (size)
            {
                case BarSize.Minut5:
                    startDays = itemLimit / (tradingHours * 60 / 5);
                    return new TimeSpan(startDays, 0, 0, 0);
                case BarSize.Minut15:
                    startDays = itemLimit / (tradingHours * 60 / 15);
                    return new TimeSpan(startDays, 0, 0, 0);
                case BarSize.Minut30:
                    startDays = itemLimit / (tradingHours * 60 / 30);
                    return new TimeSpan(startDays, 0, 0, 0);
                case BarSize.Minut1:
                    startDays = itemLimit / (tradingHours);
                    return new TimeSpan(startDays, 0, 0, 0);
                case BarSize.Day:
                    return new TimeSpan(itemLimit-1, 0, 0, 0);
                default:
                    startDays = itemLimit / (tradingHours * 60 / 5);
                    return new TimeSpan(startDays, 0, 0, 0);
            }
        }
        /// <summary>
        /// Integer division by the bar length in ticks truncates the span to whole bar lengths.
        /// 10,000,000 ticks make one second.
        /// </summary>
        private TimeSpan ChopTimeSpan(BarSize size, TimeSpan span)
        {
            long tick = GetSecondsForHistoricalBarSize(size) * 10000000;
            long chopTicks = (span.Ticks / tick) * tick;
            return new TimeSpan(chopTicks);
        }
        /// <summary>
        /// Returns the seconds value that ChopTimeSpan rounds to. Day and unknown sizes both give
        /// 86,400.
        /// </summary>
        private static long GetSecondsForHistoricalBarSize(BarSize barSize)
        {
            switch (barSize)
            {
                case BarSize.Day:
                    return 24 * 3600;
                case BarSize.Minut1:
                    return 60;
                case BarSize.Minut30:
                    return 30;
                case BarSize.Minut15:
                    return 15;
                case BarSize.Minut5:
                    return 5;
                default:
                    return 24 * 3600;
            }
        }
        /// <summary>
        /// Instrument types without a case here throw ArgumentException.
        /// </summary>
        private static SecurityType TradeTypeToSecurityType(TradeType tradeType)
        {
            switch (tradeType)
            {
                case TradeType.Equity:
                    return SecurityType.Stock;
                case TradeType.Forex:
                    return SecurityType.Cash;
                case TradeType.Future:
                    return SecurityType.Future;
                case TradeType.FutureOption:
                    return SecurityType.FutureOption;
                case TradeType.Options:
                    return SecurityType.Option;
                case TradeType.Bond:
                    return SecurityType.Bond;
                case TradeType.Index:
                    return SecurityType.Index;
                default:
                    throw new ArgumentException();
            }
        }
        /// <summary>
        /// Converts the journal's bar size into the broker library's bar size for the request,
        /// falling back to daily bars.
        /// </summary>
        private static Krs.Ats.IBNet.BarSize BarSizetoHistoricalBarSize(PriraTor.Plugin.HistoricalData.BarSize barSize)
        {
            switch (barSize)
            {
                case PriraTor.Plugin.HistoricalData.BarSize.Day:
                    return Krs.Ats.IBNet.BarSize.OneDay;
                case PriraTor.Plugin.HistoricalData.BarSize.Minut1:
                    return Krs.Ats.IBNet.BarSize.OneHour;
                case PriraTor.Plugin.HistoricalData.BarSize.Minut30:
                    return Krs.Ats.IBNet.BarSize.ThirtyMinutes;
                case PriraTor.Plugin.HistoricalData.BarSize.Minut15:
                    return Krs.Ats.IBNet.BarSize.FifteenMinutes;
                case  PriraTor.Plugin.HistoricalData.BarSize.Minut5:
                    return Krs.Ats.IBNet.BarSize.FiveMinutes;
                default:
                    return Krs.Ats.IBNet.BarSize.OneDay;
            }
        }
        /// <summary>
        /// Maps the broker library's sizes back to the journal's, the reverse of the table above.
        /// Any other size maps to Day.
        /// </summary>
        private static PriraTor.Plugin.HistoricalData.BarSize HistoricalBarSizeToBarSize(Krs.Ats.IBNet.BarSize size)
        {
            switch (size)
            {
                case Krs.Ats.IBNet.BarSize.FiveMinutes:
                    return PriraTor.Plugin.HistoricalData.BarSize.Minut5;
                case Krs.Ats.IBNet.BarSize.FifteenMinutes:
                    return PriraTor.Plugin.HistoricalData.BarSize.Minut15;
                case Krs.Ats.IBNet.BarSize.OneHour:
                    return PriraTor.Plugin.HistoricalData.BarSize.Minut1;
                case Krs.Ats.IBNet.BarSize.ThirtyMinutes:
                    return PriraTor.Plugin.HistoricalData.BarSize.Minut30;
                default:
                    return PriraTor.Plugin.HistoricalData.BarSize.Day;
            }
        }

        public IRealTimeConnection GetConnection()
        {
            // Returns a new connection object on every call.
            return new IBRealTimeConnection();
        }

        public bool SupportTrading
        {
            get { return true; }
        }

        public PriraTorPlugins.ITradePlugin TradingInterface()
        {
            throw new NotSupportedException();
        }

        public bool IsConnected
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Holds the arguments of one historical-data call, kept in the pending table until data
        /// finishes or an error arrives.
        /// </summary>
        public class Request
        {
            public int ID { get; set; }
            public Krs.Ats.IBNet.Contract Contract { get; set; }
            public TimeSpan Duration { get; set; }
            public DateTime EndDateTime { get; set; }
            public Krs.Ats.IBNet.BarSize Size { get; set; }
            public HistoricalDataType Type { get; set; }
        }
        #endregion
    }
}
