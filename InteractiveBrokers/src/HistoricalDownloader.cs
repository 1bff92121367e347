/*
 * Historical-data feed plugin that turns download commands into Interactive Brokers
 * historical-data requests through a single IBClient connection. Initialize must run first: it
 * stores the context and channels and subscribes Download to incoming commands. Connect, and every
 * other method that reads _Context, depends on it. Download builds a contract and clamps the time
 * span, then records the request under a new ID in _Requests and _RequestIDDownloadElements and
 * sends it. The client's events then flow back through _IbClient_HistoricalData, which publishes
 * time-shifted bars and clears finished requests, and _IbClient_Error, which reports failures as
 * SKIP_DATA statuses. _Requests is guarded by _RequestLock because these events and Download touch
 * it.
 */
using Krs.Ats.IBNet;
using Krs.Ats.IBNet.Contracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using BarSize = PriraTor.Common.BarSize;
using Contract = Krs.Ats.IBNet.Contract;

namespace InteractiveBrokers
{
    public class HistoricalDownloader : IDataFeedPlugin
    {
        private IDataFeedChannels _Channels;
        private ImportContext _Context;
        /// <summary>
        /// Keys under which the host, TWS port and gateway port are kept in the context's
        /// SecureContainer; ShowSetup writes them and Connect reads them.
        /// </summary>
        private const string _IPAddressTag = "IBH_IPAddress";
        private const string _PortNameTag = "IBH_PortName";
        private const string _GatewayPortNameTag = "IBH_GatewayPort";
        /// <summary>
        /// Set before each connection attempt so that a failed TWS attempt retries once through the
        /// gateway, and a failed gateway attempt does not retry again.
        /// </summary>
        private bool _TryGateway;
        private IDisposable _DownloadSubscription;
        private IDisposable _RealTimeSubscription;

        private bool Connected { get; set; }
        private bool Abort { get; set; }
        /// <summary>
        /// Pending requests by request ID, removed on the last bar or on any request error; read
        /// and written only inside _RequestLock.
        /// </summary>
        private readonly Dictionary<int, Request> _Requests = new Dictionary<int, Request>();
        private readonly IBClient _IbClient = new IBClient();
        /// <summary>
        /// Incremented before each use in Download, so the first request sent has ID 2; IDs stay
        /// above 0, which _IbClient_Error relies on to tell request errors from connection
        /// messages.
        /// </summary>
        private int _RequestId = 1;
        /// <summary>
        /// Static, so it is shared by all instances; it maps a calendar date to its
        /// local-minus-Eastern offset so time-zone lookups run once per date.
        /// </summary>
        private readonly static Dictionary<DateTime, TimeSpan> _TimeOffsetCache = new Dictionary<DateTime, TimeSpan>();

        /// <summary>
        /// ConcurrentDictionary with RequestID and DownloadCommand object.
        /// </summary>
        private ConcurrentDictionary<int, DownloadCommand> _RequestIDDownloadElements = new ConcurrentDictionary<int, DownloadCommand>();

        /// <summary>
        /// Locking object for requests.
        /// </summary>
        private object _RequestLock = new object();

        public HistoricalDownloader()
        {
        }


        /// <summary>
        /// Must be called before Connect or ShowSetup, which both read _Context; the subscriptions
        /// made here are disposed by Disconnect.
        /// </summary>
        public void Initialize(ImportContext services, IDataFeedChannels channels)
        {
            _Context = services;
            _Channels = channels;

            _DownloadSubscription = _Channels.DownloadElements.Subscribe(Download);
            _RealTimeSubscription = _Channels.RealTimeSubscriptions.Subscribe(SubscriptionChanged);
        }

        public bool SupportsRealTime => true;

        public bool Connect()
        {
            return Connect(false);
        }

        public bool Hidden => false;

        /// <summary>
        /// Does nothing and returns true when already connected. Otherwise it tries the TWS port
        /// first (stored value, or 7496 if missing or unparsable) and then, from the catch, the
        /// gateway port (stored value, or 4001). A missing or blank host becomes 127.0.0.1.
        /// </summary>
        public bool Connect(bool gateway = false)
        {
            if (!Connected)
            {
                try
                {
                    // Retrieve the PORT and the HOST information from secure container.
                    int port;
                    if (gateway)
                    {
                        _TryGateway = false;
                        if (!int.TryParse(_Context.SecureContainer.GetData(_GatewayPortNameTag), out port))
                            port = 4001;
                    }
                    else
                    {
                        _TryGateway = true;
                        if (!int.TryParse(_Context.SecureContainer.GetData(_PortNameTag), out port))
                            port = 7496;
                    }

                    var ipaddress = _Context.SecureContainer.GetData(_IPAddressTag);
                    if (string.IsNullOrWhiteSpace(ipaddress))
                        ipaddress = "127.0.0.1";

                    _IbClient.Connect(ipaddress, port, 3);

                    _Context.FeedbackService.AddStatusText(SR.ConnectedToTWS, MessageType.INFORMATION);
                    // Handlers are removed before being added so that reconnecting after a 502
                    // error does not attach them twice and publish every bar twice.
                    _IbClient.HistoricalData -= _IbClient_HistoricalData;
                    _IbClient.RealTimeBar -= IbClientRealTimeBar;
                    _IbClient.Error -= _IbClient_Error;
                    _IbClient.HistoricalData += _IbClient_HistoricalData;
                    _IbClient.RealTimeBar += IbClientRealTimeBar;
                    _IbClient.Error += _IbClient_Error;
                    Connected = true;
                }
                catch (Exception)
                {
                    // On the first failure _TryGateway is true, so the gateway is tried once; that
                    // nested call sets _TryGateway to false, so a second failure ends here and
                    // every command recorded so far is marked skipped.
                    if (_TryGateway)
                    {
                        Connect(true);
                    }
                    else
                    {
                        _Context.FeedbackService.AddStatusText(SR.CouldNotConnectToTWS, MessageType.ERROR);
                        foreach (var pair in _RequestIDDownloadElements)
                        {
                            SendSkipException(pair.Value.Instrument.ID);
                        }
                    }
                }
            }
            // Reflects the nested gateway attempt too, since that call sets Connected itself.
            return Connected;
        }

        private void IbClientRealTimeBar(object sender, RealTimeBarEventArgs e)
        {

        }

        /// <summary>
        /// Acts only on the last record of a request. It posts "symbol_currency@exchange" as a
        /// success for the matching request and then drops it from _Requests.
        /// </summary>
        private void UpdateProgress(HistoricalDataEventArgs e)
        {
            if (e.RecordNumber == e.RecordTotal - 1)
            {
                int percent = 1;
                lock (_RequestLock)
                {
                    foreach (var req in _Requests.Values)
                    {
                        if (req.ID == e.RequestId)
                        {
                            _Context.FeedbackService.AddStatusText(
                                $"{req.Contract.Symbol}_{req.Contract.Currency}@{req.Contract.Exchange}",
                                MessageType.SUCCESS);

                            break;
                        }
                        percent++;
                    }
                    _Requests.Remove(e.RequestId);
                }
            }
        }

        /// <summary>
        /// Disposing the subscriptions here means no further download commands are received after
        /// disconnecting, even if Connect is called again.
        /// </summary>
        public void Disconnect()
        {
            if (Connected)
            {
                _IbClient.Disconnect();
                _Context.FeedbackService.AddStatusText(SR.DisconnectedFromTWS, MessageType.INFORMATION);

                if (_DownloadSubscription != null)
                    _DownloadSubscription.Dispose();

                if (_RealTimeSubscription != null)
                    _RealTimeSubscription.Dispose();

                Connected = false;
            }
        }

        public void CancelOperation()
        {
            Abort = true;
        }

        // <summary>
        // Plugin name
        // </summary>
        public string ShortDescription => "Interactive Brokers";

        public string ID => "IB_Historical_KRTS";

        public bool HasSetup => true;

        /// <summary>
        /// Loads the stored host and ports into the dialog; a port that does not parse leaves the
        /// dialog's own default. All three values are written back only when the user confirms with
        /// OK.
        /// </summary>
        public void ShowSetup()
        {
            using (var dialog = new IBSetupXtraForm())
            {
                string host = _Context.SecureContainer.GetData(_IPAddressTag);
                if (host != string.Empty)
                {
                    dialog.IPAddress = host;
                }

                string portAsString = _Context.SecureContainer.GetData(_PortNameTag);
                string gatewayPortAsString = _Context.SecureContainer.GetData(_GatewayPortNameTag);
                int port = 0;
                int gatewayPort = 0;
                if (int.TryParse(portAsString, out port))
                {
                    dialog.Port = port;
                }
                if (int.TryParse(gatewayPortAsString, out gatewayPort))
                {
                    dialog.GatewayPort = gatewayPort;
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _Context.SecureContainer.AddData(_IPAddressTag, dialog.IPAddress);
                    _Context.SecureContainer.AddData(_PortNameTag, dialog.Port.ToString());
                    _Context.SecureContainer.AddData(_GatewayPortNameTag, dialog.GatewayPort.ToString());
                }
            }
        }

        /// <summary>
        /// A new list is built on each access, so callers may change it without affecting the
        /// plugin.
        /// </summary>
        public IList<BarSize> SupportedMethods => new List<BarSize>()
        {
            BarSize.Daily,
            BarSize.Hour,
            BarSize.Min_15,
            BarSize.Min_5,
            BarSize.Min_30
        };

        public IList<InstrumentType> SupportedAssetCategories => new List<InstrumentType>()
        {
            InstrumentType.STOCK,
            InstrumentType.OPTION,
            InstrumentType.FAST_FOREX,
            InstrumentType.FUTURE,
            InstrumentType.FUTURE_OPTION,
            InstrumentType.INDEX,
            InstrumentType.FUND
        };

        /// <summary>
        /// Subscriptions are disposed again here because Disconnect only disposes them while
        /// Connected is true.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
            _DownloadSubscription?.Dispose();
            _RealTimeSubscription?.Dispose();
        }

        private void SubscriptionChanged(SubscriptionChange changeNotification)
        {

        }

        /// <summary>
        /// Builds a contract from the command's instrument, bounds the requested span and sends one
        /// historical-data request. Any exception is turned into a skip status carrying the
        /// exception message.
        /// </summary>
        private void Download(DownloadCommand command)
        {
            try
            {
                DateTime endDate = GetEndDate(command);

                // <---
                // CREATE CONTRACT
                var contractmonth = string.Empty;
                // Contract month is taken as "yyyyMM" from the expiration, e.g. 17 Jan 2020 gives
                // "202001"; it is cleared further down for stocks, forex and indices.
                if (command.Instrument.ExpirationDate != null) contractmonth = command.Instrument.ExpirationDate.Value.ToString("yyyyMM");
                var exchange = command.Instrument.Exchange;
                string downloadExchange;
                // downloadExchange starts equal to the effective exchange and is later passed as
                // the contract's primary-exchange argument.
                if (exchange == null || exchange == "--") exchange = "SMART";
                downloadExchange = exchange;
                var histDataType = HistoricalDataType.Trades;
                var symbol = command.Instrument.Ticker;
                var underlying = command.Instrument.UnderlyingSymbol;


                // SKIP IF :
                if (command.Instrument.Type == InstrumentType.CFD)
                {
                    SendSkipException(command.Instrument.ID);
                    return;
                }

                // CUSTOMIZE CONTRACT SUPPORT IF NECESSARY :
                if (command.Instrument.Type == InstrumentType.FAST_FOREX)
                {
                    histDataType = HistoricalDataType.Midpoint;
                    // A forex ticker keeps only its first three characters as the base currency,
                    // e.g. "EURUSD" becomes "EUR" and the quote currency comes from
                    // Instrument.Currency; a ticker shorter than three characters throws here and
                    // is skipped by the catch.
                    symbol = symbol.Remove(3);
                    underlying = symbol;
                }
                if (command.Instrument.Type == InstrumentType.FUND)
                {
                    histDataType = HistoricalDataType.Midpoint;
                    exchange = "SMART";
                }
                // Daily bars are not requested for options; they are skipped with an informational
                // message.
                if (command.Instrument.Type == InstrumentType.OPTION &&
                    command.BarSize == BarSize.Daily)
                {
                    _Context.FeedbackService.AddStatusText(SR.OptionPriceNotAvailable, MessageType.INFORMATION);
                    SendSkipException(command.Instrument.ID);
                    return;
                }

                // && binds tighter than ||, so this covers all stocks in any currency and only USD
                // options. The instrument's own exchange is kept as the primary exchange while
                // routing goes through SMART.
                if (command.Instrument.Type == InstrumentType.STOCK ||
                    command.Instrument.Type == InstrumentType.OPTION && command.Instrument.Currency == "USD")
                {
                    downloadExchange = exchange;
                    exchange = "SMART";
                }

                if (command.Instrument.Type == InstrumentType.STOCK ||
                    command.Instrument.Type == InstrumentType.FAST_FOREX ||
                    command.Instrument.Type == InstrumentType.INDEX)
                    contractmonth = "";

                Contract contract;

                if (command.Instrument.Type == InstrumentType.FAST_FOREX)
                {
                    contract = new Forex(symbol, command.Instrument.Currency);
                }
                else
                {
                    contract = new Contract(0, underlying, TradeTypeToSecurityType(command.Instrument.Type),
                    contractmonth, (double)command.Instrument.Strike, OptionTypeToRightType(command.Instrument.OptionType),
                    command.Instrument.Multiplier.ToString(), exchange, command.Instrument.Currency, symbol, downloadExchange,
                    SecurityIdType.None, "");
                    // Expired contracts need IncludeExpired or they would not be found.
                    if (command.Instrument.ExpirationDate != null && command.Instrument.ExpirationDate < DateTime.Now)
                    {
                        contract.IncludeExpired = true;
                    }
                }
                // CREATE CONTRACT --->

                var totalSpan = GetTimeSpanForBarSize(command.BarSize, 24);

                // Requests reach back at most one year minus 10 days. An end date earlier than
                // that is skipped as too old, and a span reaching further back is shortened below.
                var minimumStartTime = DateTime.Now.AddYears(-1).AddDays(10); // 10 for overlap
                if (minimumStartTime > endDate)
                {
                    _Context.FeedbackService.AddStatusText(SR.ContractTooOld, MessageType.WARNING);
                    SendSkipException(command.Instrument.ID, SR.ContractTooOld);
                    return;
                }

                // For Daily, the 999-day span from GetTimeSpanForBarSize is always cut down here
                // to under a year.
                var diffSpan = endDate - minimumStartTime;
                if (totalSpan > diffSpan)
                    totalSpan = diffSpan;

                // The command is stored under its ID before the request is sent, so bars and
                // errors arriving for that ID can find it.
                _RequestId++;
                _RequestIDDownloadElements[_RequestId] = command;
                // E.g. a Daily span of 354 days 5 h 12 min is chopped to exactly 354 days.
                var chopSpan = ChopTimeSpan(command.BarSize, totalSpan);
                var size = BarSizetoHistoricalBarSize(command.BarSize);

                // The end time is 23:00 on the end date's day, whatever time of day endDate
                // carries.
                var request = new Request { ID = _RequestId, Contract = contract, Duration = chopSpan, EndDateTime = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 0, 0), Size = size, Type = histDataType };
                lock (_RequestLock)
                {
                    _Requests[_RequestId] = request;
                }
                _IbClient.RequestHistoricalData(request.ID, request.Contract, request.EndDateTime, request.Duration, request.Size, request.Type, 1);
            }
            catch (Exception ex)
            {
                SendSkipException(command.Instrument.ID, ex.Message);
                _Context.FeedbackService.AddStatusText(ex.Message, MessageType.ERROR);
                return;
            }

            // Reached only after a request is sent; it blocks the thread that delivers download
            // commands for a second before the next one can be handled.
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Publishes a SKIP_DATA status for the instrument; an empty message is used when the
        /// reason has already been shown to the user.
        /// </summary>
        private void SendSkipException(long instrumentId, string message = "")
        {

            var statusMessage = new DataFeedStatusMessage(instrumentId, message);
            statusMessage.Status = ErrorStatus.SKIP_DATA;
            _Channels.PublishStatus(statusMessage);
        }

        /// <summary>
        /// Messages are shown by code first. Then any error tied to a request ID above 0 skips that
        /// request's instrument and forgets the request.
        /// </summary>
        private void _IbClient_Error(object sender, ErrorEventArgs e)
        {
            var errorCode = (int)e.ErrorCode;
            switch (errorCode)
            {
                case 2104:
                case 2106:
                    _Context.FeedbackService.AddStatusText(e.ErrorMsg, MessageType.INFORMATION);
                    break;
                case 502: // Connect failed
                    _Context.FeedbackService.AddStatusText(SR.ConnectionFailed, MessageType.ERROR);
                    // Clearing Connected lets the next Connect call build a new connection instead
                    // of returning early.
                    Connected = false;
                    break;
                case 200: // 200 synbol not found
                    Request failed;
                    lock (_RequestLock)
                    {
                        _Requests.TryGetValue(e.TickerId, out failed);
                    }
                    // Shows the contract's local symbol when the request is still pending, and the
                    // raw request ID otherwise.
                    _Context.FeedbackService.AddStatusText(string.Format(SR.TickerError, e.ErrorMsg, failed != null ? failed.Contract.LocalSymbol : e.TickerId.ToString()), MessageType.ERROR);
                    break;
                default:
                    _Context.FeedbackService.AddStatusText(e.ErrorCode + ": " + e.ErrorMsg + ". requestId = " + e.TickerId, MessageType.ERROR);
                    break;
            }
            // Ids of 0 or below are not request errors. For any request error the request is
            // dropped and the instrument is marked as skipped.
            if (e.TickerId > 0)
            {
                lock (_RequestLock)
                {
                    DownloadCommand command;
                    if (_RequestIDDownloadElements.TryGetValue(e.TickerId, out command))
                    {
                        // Codes 200 and 162 are skipped without a message because one has already
                        // been shown above; other codes pass their message on with the skip
                        // status.
                        if (errorCode == 200 || errorCode == 162)
                        {
                            SendSkipException(command.Instrument.ID);
                        }
                        else
                        {
                            SendSkipException(command.Instrument.ID, e.ErrorMsg);
                        }
                    }
                    _Requests.Remove(e.TickerId);
                }
            }
        }


        /// <summary>
        /// Called by the client for each bar. It looks up the command by request ID for the bar
        /// size and instrument, publishes the bar, and after the last bar UpdateProgress drops the
        /// request. An unknown request ID throws here and is only reported.
        /// </summary>
        private void _IbClient_HistoricalData(object sender, HistoricalDataEventArgs e)
        {
            try
            {
                // Bar times are shifted from the local zone to Eastern time before publishing.
                var quote = new HistoricalPrice(OffsetDateTime(e.Date), _RequestIDDownloadElements[e.RequestId].BarSize, e.Open, e.Close, e.High, e.Low, (decimal)e.Volume);
                quote.InstrumentID = _RequestIDDownloadElements[e.RequestId].Instrument.ID;
                // Marks the final bar of the request, since RecordNumber is zero-based.
                quote.LastElement = (e.RecordNumber == e.RecordTotal - 1);

                _Channels.PublishHistorical(quote);

                UpdateProgress(e);
            }
            catch (Exception ex)
            {
                _Context.FeedbackService.AddStatusText(ex.Message, MessageType.ERROR);
                return;
            }
        }

        /// <summary>
        /// Caps the end date at now. For Daily bars it then steps back to the previous weekday,
        /// e.g. a Monday end date becomes the Friday before, and a Saturday end date also becomes
        /// the Friday.
        /// </summary>
        private DateTime GetEndDate(DownloadCommand command)
        {
            DateTime endDate = command.EndDate;

            if (endDate > DateTime.Now)
            {
                endDate = DateTime.Now;
            }

            if (command.BarSize == BarSize.Daily)
            {
                // We do not want to get the current day daily data
                var finalDate = endDate.AddDays(-1);
                while (finalDate.DayOfWeek == DayOfWeek.Saturday || finalDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    finalDate = finalDate.AddDays(-1);
                }
                return finalDate;
            }
            return endDate;
        }

        private RightType OptionTypeToRightType(OptionType optionType)
        {
            switch (optionType)
            {
                case OptionType.PUT:
                    return RightType.Put;
                case OptionType.CALL:
                    return RightType.Call;
                default:
                    return RightType.Undefined;
            }
        }

        /// <summary>
        /// Timespan according to barSize possibility.
        /// 1000 records is the maximum allowed.
        /// </summary>
        /// <param name="barsize"></param>
        /// <param name="tradingHours"></param>
        /// <returns></returns>
        private TimeSpan GetTimeSpanForBarSize(BarSize size, int tradingHours)
        {
            // Divisions are integer, so with 24 trading hours: Min_5 gives 1000/288 = 3 days,
            // Min_15 gives 1000/96 = 10 days, Min_30 gives 1000/48 = 20 days, Hour gives 1000/24
            // = 41 days and Daily gives 999 days.
            int maximumRows = 1000;

            switch (size)
            {
                case BarSize.Min_5:
                    return new TimeSpan(maximumRows / (tradingHours * 60 / 5), 0, 0, 0);
                case BarSize.Min_15:
                    return new TimeSpan(maximumRows / (tradingHours * 60 / 15), 0, 0, 0);
                case BarSize.Min_30:
                    return new TimeSpan(maximumRows / (tradingHours * 60 / 30), 0, 0, 0);
                case BarSize.Hour:
                    return new TimeSpan(maximumRows / (tradingHours), 0, 0, 0);
                case BarSize.Daily:
                    return new TimeSpan(maximumRows - 1, 0, 0, 0);
                default:
                    return new TimeSpan(maximumRows / (tradingHours * 60 / 5), 0, 0, 0);
            }
        }

        /// <summary>
        /// Returns with the totalSpan rounded according to barsize.
        /// </summary>
        /// <param name="barSize"></param>
        /// <param name="totalSpan"></param>
        /// <returns></returns>
        private TimeSpan ChopTimeSpan(BarSize size, TimeSpan span)
        {
            // The bar size maps to a number of seconds and is multiplied by 10,000,000 ticks per
            // second; integer division then rounds the span down to a whole multiple of it.
            long chopValue = GetSecondsForHistoricalBarSize(size) * 10000000L;
            TimeSpan chopped = new TimeSpan((span.Ticks / chopValue) * chopValue);
            return chopped;
        }


        /// <summary>
        /// Maps BarSize to value of seconds, so the time requests can be divided by the right value.
        /// </summary>
        /// <param name="barSize"></param>
        /// <returns></returns>
        private static long GetSecondsForHistoricalBarSize(BarSize barSize)
        {
            // Daily and any other unlisted size map to 86400; Hour maps to 60, so hourly spans are
            // rounded to whole minutes.
            switch (barSize)
            {
                case BarSize.Daily:
                    return 86400L;
                case BarSize.Hour:
                    return 60L;
                case BarSize.Min_30:
                    return 30L;
                case BarSize.Min_15:
                    return 15L;
                case BarSize.Min_5:
                    return 5L;
                default:
                    return 86400L;
            }
        }

        /// <summary>
        /// Convert between the TradeType enum and the IB SecType type.
        /// </summary>
        /// <param name="tradeType"></param>
        /// <returns></returns>
        private static SecurityType TradeTypeToSecurityType(InstrumentType tradeType)
        {
            switch (tradeType)
            {
                case InstrumentType.STOCK:
                    return SecurityType.Stock;
                case InstrumentType.FAST_FOREX:
                    return SecurityType.Cash;
                case InstrumentType.FUTURE:
                    return SecurityType.Future;
                case InstrumentType.FUND:
                    return SecurityType.Fund;
                case InstrumentType.OPTION:
                    return SecurityType.Option;
                case InstrumentType.WARRANT:
                    return SecurityType.Warrant;
                case InstrumentType.FUTURE_OPTION:
                    return SecurityType.FutureOption;
                case InstrumentType.INDEX:
                    return SecurityType.Index;
                case InstrumentType.BOND:
                    return SecurityType.Bond;
                default:
                    // Only the listed types have a mapping; CFD never gets here because Download
                    // skips it first, and any other type throws into Download's catch.
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Convert between the BarSize and IB HistoricalBarSize
        /// </summary>
        /// <param name="barSize"></param>
        /// <returns></returns>
        private static Krs.Ats.IBNet.BarSize BarSizetoHistoricalBarSize(BarSize barSize)
        {
            switch (barSize)
            {
                case BarSize.Daily:
                    return Krs.Ats.IBNet.BarSize.OneDay;
                case BarSize.Hour:
                    return Krs.Ats.IBNet.BarSize.OneHour;
                case BarSize.Min_30:
                    return Krs.Ats.IBNet.BarSize.ThirtyMinutes;
                case BarSize.Min_15:
                    return Krs.Ats.IBNet.BarSize.FifteenMinutes;
                case BarSize.Min_5:
                    return Krs.Ats.IBNet.BarSize.FiveMinutes;
                default:
                    return Krs.Ats.IBNet.BarSize.OneDay;
            }
        }

        /// <summary>
        /// Returns the time offseted by the time differece between the local timezone and Eastern standard time
        /// NOTE: Updating the computer date to DST automatically does not change the clock result here.
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        private static DateTime OffsetDateTime(DateTime datetime)
        {
            // Subtracting the local-minus-Eastern offset turns a local bar time into Eastern time.
            return datetime - Offset(datetime);
        }

        /// <summary>
        /// Calculates the timespan offset according to the offset cache.
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        private static TimeSpan Offset(DateTime datetime)
        {
            TimeSpan offset;
            // Cached by calendar date, so all bars of one day share the offset worked out from the
            // first of them.
            if (!_TimeOffsetCache.TryGetValue(datetime.Date, out offset))
            {
                try
                {
                    var localZone = TimeZoneInfo.Local;
                    var easternZone = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
                    // Positive when local time is ahead of Eastern, e.g. a UTC+1 machine in winter
                    // gets +6 hours, so 16:00 local becomes 10:00 Eastern.
                    offset = localZone.GetUtcOffset(datetime) - easternZone.GetUtcOffset(datetime);
                }
                catch
                {
                    // If the Eastern zone cannot be found or the lookup fails, the zero offset is
                    // cached and that date's bars are published unshifted.
                    offset = TimeSpan.Zero;
                }
                _TimeOffsetCache[datetime.Date] = offset;
            }
            return _TimeOffsetCache[datetime.Date];
        }

        // The request object is used to track requests back to their original parameters.
        public class Request
        {
            public int ID { get; set; }

            public Contract Contract { get; set; }

            public TimeSpan Duration { get; set; }

            public DateTime EndDateTime { get; set; }

            public Krs.Ats.IBNet.BarSize Size { get; set; }

            public HistoricalDataType Type { get; set; }
        }
    }
}
