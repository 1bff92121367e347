/*
 * Downloads historical price bars from Interactive Brokers through an IBClient and publishes them
 * on the data feed channels. Initialize must run first: it stores the context and subscribes
 * Download to incoming download commands. Connect opens the client and attaches the event
 * handlers. Download turns each command into a contract, an end date and a duration, records it
 * under a new request id in both maps, and sends the request. Bars then arrive in
 * _IbClient_HistoricalData, which shifts their times, publishes them and, on the last record,
 * drops the request through UpdateProgress. _IbClient_Error reports failures and publishes a skip
 * status for the affected instrument.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Forms;
using IBHistoricalDownloaderKrts;
using Krs.Ats.IBNet;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using BarSize = PriraTor.Common.BarSize;
using Contract = Krs.Ats.IBNet.Contract;
using ErrorEventArgs = Krs.Ats.IBNet.ErrorEventArgs;

namespace InteractiveBrokers
{

    public class HistoricalDownloader
    {
        private bool Connected { get; set; }

        private bool Abort { get; set; }

        /// <summary>
        /// Requests sent and not yet finished, keyed by request id and guarded by _RequestLock.
        /// Entries leave when their last bar arrives or when an error names their id.
        /// </summary>
        private Dictionary<int, Request> _Requests = new Dictionary<int, Request>();
        private readonly IBClient _IbClient = new IBClient();
        /// <summary>
        /// Pre-incremented in Download before each use, so the first request sent carries id 2.
        /// </summary>
        private int _RequestId = 1;
        IDataFeedChannels _Channels;

        ImportContext _Context;

        /// <summary>
        /// Keys under which the connection settings are stored in and read from the context's
        /// SecureContainer, by both Connect and ShowSetup.
        /// </summary>
        const string _IPAddressTag = "IBH_IPAddress";
        const string _PortNameTag = "IBH_PortName";
        const string _GatewayPortNameTag = "IBH_GatewayPort";
        /// <summary>
        /// Set to true by a normal-port attempt and to false by a gateway attempt, so a failed
        /// normal connect retries exactly once on the gateway port and a failed gateway connect
        /// ends the chain.
        /// </summary>
        bool _TryGateway;

        /// <summary>
        /// Maps each request id to the command that caused it, so incoming bars and errors can be
        /// traced back to the instrument and bar size. Entries are added in Download and never
        /// removed here.
        /// </summary>
        private ConcurrentDictionary<int, DownloadCommand> _RequestIDDownloadElements = new ConcurrentDictionary<int, DownloadCommand>();

        object _RequestLock = new object();
        IDisposable _DownloadSubscription;
        IDisposable _RealTimeSubscription;

        /// <summary>
        /// Snapshot of the parameters sent for one historical request. UpdateProgress reads its
        /// contract for the status text, and the error handler reads it for code 200.
        /// </summary>
        public class Request
        {
            public int ID { get; set; }
            public Contract Contract { get; set; }
            public TimeSpan Duration { get; set; }
            public DateTime EndDateTime { get; set; }
            public Krs.Ats.IBNet.BarSize Size { get; set; }
            public HistoricalDataType Type { get; set; }
        }

        public HistoricalDownloader()
        {
        }

        /// <summary>
        /// Must be called before Connect, Download or ShowSetup, because they all dereference
        /// _Context or _Channels. Subscribing here means download commands reach Download whether
        /// or not a connection has been made.
        /// </summary>
        public void Initialize(ImportContext services, IDataFeedChannels channels)
        {
            _Context = services;
            _Channels = channels;
            _DownloadSubscription = _Channels.DownloadElements.Subscribe(Download);
            _RealTimeSubscription = _Channels.RealTimeSubscriptions.Subscribe((SubscriptionChanged));
        }

        public bool SupportsRealTime => true;

        public bool Connect()
        {
            return Connect(false);
        }

        public bool Connect(bool gateway = false)
        {
            if (!Connected)
            {
                try
                {
                    int port;
                    if (gateway)
                    {
                        _TryGateway = false;
                        if (!int.TryParse(_Context.SecureContainer.GetData(_GatewayPortNameTag), out port))
                            port = 4001;
                    }
                    else
                    {
                        // Marking the next failure as retryable here means the catch block below
                        // calls Connect(true) instead of reporting.
                        _TryGateway = true;
                        if (!int.TryParse(_Context.SecureContainer.GetData(_PortNameTag), out port))
                            port = 7496;
                    }

                    var ipaddress = _Context.SecureContainer.GetData(_IPAddressTag);
                    if (string.IsNullOrWhiteSpace(ipaddress))
                        ipaddress = "127.0.0.1";

                    _IbClient.Connect(ipaddress, port, 3); // 4001 Gateway
                    _Context.FeedbackService.AddStatusText(SR.ConnectedToTWS, MessageType.Informational);
                    // Removing each handler before adding it keeps a reconnect after Disconnect,
                    // or after error 502 cleared Connected, from attaching the same handler twice.
                    _IbClient.HistoricalData -= _IbClient_HistoricalData;
                    _IbClient.RealTimeBar -= IbClientRealTimeBar;
                    _IbClient.Error -= _IbClient_Error;
                    _IbClient.ExecutionDataEnd -= _IbClient_ExecutionDataEnd;
                    _IbClient.HistoricalData += _IbClient_HistoricalData;
                    _IbClient.RealTimeBar += IbClientRealTimeBar;
                    _IbClient.Error += _IbClient_Error;
                    _IbClient.ExecutionDataEnd += _IbClient_ExecutionDataEnd;

                    // Only set after the client connected and the handlers are attached; any
                    // exception above leaves it false.
                    Connected = true;
                }
                catch (Exception exx)
                {
                    // On the second failure, which is the gateway attempt, every command ever
                    // recorded in _RequestIDDownloadElements gets a skip status carrying the
                    // exception text.
                    if( _TryGateway)
                        Connect(true);
                    else
                    {
                        _Context.FeedbackService.AddStatusText(SR.CouldNotConnectToTWS, MessageType.Critical);
                        foreach (var itm in _RequestIDDownloadElements)
                        {
                            SendSkipException(itm.Value.Instrument.ID, exx.Message, ErrorStatus.Exception);
                        }
                    }
                }
            }

            return Connected;
        }

        private void IbClientRealTimeBar(object sender, RealTimeBarEventArgs e)
        {
        }

        /// <summary>
        /// Runs for every bar, but acts only on the final record of a request. Example: with
        /// RecordTotal 50, record 49 shows the contract as Symbol_Currency@Exchange and removes the
        /// request.
        /// </summary>
        private void UpdateProgress(HistoricalDataEventArgs e)
        {
            if (e.RecordNumber == e.RecordTotal - 1)
            {
                var i = 1;
                lock (_RequestLock)
                {
                    foreach (var itm in _Requests.Values)
                    {
                        if (itm.ID == e.RequestId)
                        {
                            _Context.FeedbackService.AddStatusText($"{itm.Contract.Symbol}_{itm.Contract.Currency}@{itm.Contract.Exchange}");
                            break;
                        }

                        i++;
                    }

                    _Requests.Remove(e.RequestId);
                }
            }
        }

        /// <summary>
        /// Besides closing the client, it disposes both channel subscriptions, so after a
        /// Disconnect no further download commands are handled until Initialize subscribes again.
        /// </summary>
        public void Disconnect()
        {
            if (Connected)
            {
                _IbClient.Disconnect();
                _Context.FeedbackService.AddStatusText(SR.DisconnectedFromTWS, MessageType.Informational);
                _DownloadSubscription?.Dispose();
                _RealTimeSubscription?.Dispose();
                Connected = false;
            }
        }

        public void CancelOperation()
        {
            Abort = true;
        }

        public string ShortDescription => "Interactive Brokers";

        public string ID => "IB_Historical_KRTS";

        public bool HasSetup => true;

        /// <summary>
        /// Pre-fills the form with the stored address and ports. A stored port that does not parse
        /// as an integer leaves the form's own value. The three settings are written back only when
        /// the dialog returns OK.
        /// </summary>
        public void ShowSetup()
        {
            using (var setup = new IBSetupXtraForm
            {
            })
            {
                var ipAddress = _Context.SecureContainer.GetData(_IPAddressTag);
                if (ipAddress != string.Empty)
                    setup.IPAddress = ipAddress;

                var port = _Context.SecureContainer.GetData(_PortNameTag);
                var gateway = _Context.SecureContainer.GetData(_GatewayPortNameTag);
                int p1 = 0, p2 = 0;
                if (int.TryParse(port, out p1))
                    setup.Port = p1;
                if (int.TryParse(gateway, out p2))
                    setup.GatewayPort = p2;

                if (setup.ShowDialog() == DialogResult.OK)
                {
                    _Context.SecureContainer.AddData(_IPAddressTag, setup.IPAddress);
                    _Context.SecureContainer.AddData(_PortNameTag, setup.Port.ToString());
                    _Context.SecureContainer.AddData(_GatewayPortNameTag, setup.GatewayPort.ToString());
                }
            }
        }

        /// <summary>
        /// A new list is built on each access, so callers may change the returned list without
        /// affecting later calls.
        /// </summary>
        public IList<BarSize> SupportedMethods => new List<BarSize>()
        {
            BarSize.Daily,
            BarSize.Hourly,
            BarSize.FifteenMinutes,
            BarSize.FiveMinutes,
            BarSize.ThirtyMinutes
        };

        public IList<InstrumentType> SupportedAssetCategories => new List<InstrumentType>()
        {
            InstrumentType.Stock,
            InstrumentType.Etf,
            InstrumentType.Option,
            InstrumentType.Forex,
            InstrumentType.Future,
            InstrumentType.FutureOption,
            InstrumentType.Index,
            InstrumentType.Cash
        };

        /// <summary>
        /// Releases the subscriptions even when not connected, because Disconnect only disposes
        /// them while Connected is true.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
            _DownloadSubscription?.Dispose();
            _RealTimeSubscription?.Dispose();
        }

        void SubscriptionChanged(SubscriptionChange changeNotification)
        {
            switch (changeNotification.State)
            {
                case AssetSubscriptionState.Unsubscribe:
                case AssetSubscriptionState.Subscribe:
                    break;
            }
        }

        /// <summary>
        /// Runs for each download command from the channel. Any exception, including an unmapped
        /// instrument type from TradeTypeToSecurityType, is caught below and turned into a skip
        /// status and a critical message.
        /// </summary>
        void Download(DownloadCommand command)
        {
            try
            {
                var endDate = GetEndDate(command);
                string exchange;
                string expiration = string.Empty;
                Contract contract;
                string underlyingExchange;
                string tickerToUse;
                string localsymbolToUse;
                HistoricalDataType historicalType = HistoricalDataType.Trades;

                // The expiry is sent as year and month only, for example an expiry in March gives
                // a string ending in 03.
                if (command.Instrument.ExpirationDate != null)
                    expiration = command.Instrument.ExpirationDate.Value.ToString("yyyyMM");

                underlyingExchange = command.Instrument.Exchange;
                // A missing exchange or the placeholder "--" routes the request to SMART.
                if (underlyingExchange == null ||
                    underlyingExchange == "--")
                    underlyingExchange = "SMART";
            
                exchange = underlyingExchange;
                tickerToUse = command.Instrument.Ticker;
                localsymbolToUse = command.Instrument.UnderlyingSymbol;


                // Continuous futures are rejected with an empty error status before any request is
                // built.
                if (command.Instrument.Type == InstrumentType.ContinuousFuture)
                {
                    SendSkipException(command.Instrument.ID, "", ErrorStatus.Error);
                    return;
                }

                // Forex bars use midpoint prices, and the ticker is cut to its first three
                // characters to form the base currency. A ticker shorter than three characters
                // makes Remove throw, which the catch below reports.
                if (command.Instrument.Type == InstrumentType.Forex)
                {
                    historicalType = HistoricalDataType.Midpoint;
                    tickerToUse = tickerToUse.Remove(3);
                    localsymbolToUse = tickerToUse;

                }

                // Cash instruments also use midpoint prices and always route through SMART.
                if (command.Instrument.Type == InstrumentType.Cash)
                {
                    historicalType = HistoricalDataType.Midpoint;
                    underlyingExchange = "SMART";
                }

                // Options with daily bars are refused with an informational message and an empty
                // error status.
                if (command.Instrument.Type == InstrumentType.Option &&
                    command.BarSize == BarSize.Daily)
                {
                    _Context.FeedbackService.AddStatusText(SR.OptionPriceNotAvailable, MessageType.Informational);
                    SendSkipException(command.Instrument.ID, "", ErrorStatus.Error);
                    return;
                }

                // For stocks and USD options, exchange keeps the instrument's own exchange while
                // underlyingExchange becomes SMART, so the contract below carries both values in
                // their separate constructor slots.
                if (command.Instrument.Type == InstrumentType.Stock ||
                    (command.Instrument.Type == InstrumentType.Option && command.Instrument.Currency=="USD"))
                {
                    exchange = underlyingExchange;
                    underlyingExchange = "SMART";
                }

                if (command.Instrument.Type == InstrumentType.Stock ||
                    command.Instrument.Type == InstrumentType.Forex ||
                    command.Instrument.Type == InstrumentType.Index)
                {
                    expiration = "";
                }

                // Try to create the request.
                if(command.Instrument.Type== InstrumentType.Forex)
                    contract = new Krs.Ats.IBNet.Contracts.Forex(tickerToUse, command.Instrument.Currency);
                else
                { 
                    // Argument order matters: underlyingExchange, then the currency and
                    // tickerToUse, then exchange. The symbol comes from the instrument's
                    // UnderlyingSymbol, not its ticker.
                    contract = new Contract(0, 
                        localsymbolToUse, 
                        TradeTypeToSecurityType(command.Instrument.Type),
                        expiration,
                        command.Instrument.Strike,
                        OptionTypeToRightType(command.Instrument.OptionType), 
                        command.Instrument.Multiplier.ToString(),
                        underlyingExchange,
                        command.Instrument.Currency, 
                        tickerToUse,
                        exchange,
                        SecurityIdType.None,
                        string.Empty);
         
                    // A null expiration compares as false, so IncludeExpired is set only for
                    // instruments whose expiry has already passed.
                    if (command.Instrument.ExpirationDate < DateTime.Now)
                        contract.IncludeExpired = true;

                }

                // Starts from a budget of about 1000 bars over 24-hour days, for example 3 days
                // for five-minute bars and 41 days for hourly bars.
                var durationMax = GetTimeSpanForBarSize(command.BarSize, 24);
                // Nothing earlier than one year back, plus ten days, is requested. An end date
                // before that limit skips the instrument as too old.
                var maxStart = DateTime.Now.AddYears(-1).AddDays(10);
                if (maxStart > endDate)
                {
                    _Context.FeedbackService.AddStatusText(SR.ContractTooOld, MessageType.Error);
                    SendSkipException(command.Instrument.ID, SR.ContractTooOld, ErrorStatus.Error);
                    return;
                }

                // Caps the duration so the requested window never starts before maxStart. Example:
                // daily bars start at 999 days, but at most endDate minus maxStart, under a year,
                // is asked for.
                var theoreticalMax = endDate - maxStart;
                if (durationMax > theoreticalMax)
                {
                    durationMax = theoreticalMax;
                }


                // The command is recorded before the request is sent, so bars or errors arriving
                // for this id can already find it.
                _RequestId++;
                _RequestIDDownloadElements[_RequestId] = command;

                // Rounds the duration down to a whole multiple of the bar-size unit, so a daily
                // span of 200.5 days becomes 200 days.
                var duration = ChopTimeSpan(command.BarSize, durationMax);

                var barSize = BarSizetoHistoricalBarSize(command.BarSize);

                // The end time is fixed at 23:00 on the end date, whatever time of day endDate
                // held.
                var request = new Request
                {
                    ID = _RequestId,
                    Contract = contract,
                    Duration = duration,

                    EndDateTime = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 0, 0),
                    Size = barSize,
                    Type = historicalType
                };

                // The lock is needed because UpdateProgress and the error handler remove entries
                // from _Requests while bars and errors arrive.
                lock (_RequestLock)
                {
                    _Requests[_RequestId] = request;
                }

                _IbClient.RequestHistoricalData(
                    request.ID,
                    request.Contract,
                    request.EndDateTime,
                    request.Duration,
                    request.Size,
                    request.Type,
                    1
                );
                
            }
            catch (Exception exx)
            {
                // Returning here also skips the pacing sleep below, so only requests that were
                // actually sent are followed by the one-second wait.
                SendSkipException(command.Instrument.ID, exx.Message);
                _Context.FeedbackService.AddStatusText(exx.Message, MessageType.Critical);
                return;
            }

            // Prevent pacing violation
            System.Threading.Thread.Sleep(1000);
        }

        private void SendSkipException(
            long instrumentId, 
            string message = "", 
            ErrorStatus status= ErrorStatus.Error)
        {
            DataFeedStatusMessage msg=new DataFeedStatusMessage(instrumentId,message);
            msg.Status = status;
            _Channels.PublishStatus(msg);
        }

        private void _IbClient_ExecutionDataEnd(object sender, ExecutionDataEndEventArgs e)
        {
        }


        /// <summary>
        /// Maps IB error codes to status text: 2104 and 2106 are informational, 502 marks the
        /// connection as lost, and 200 names the request's local symbol. Every other code is shown
        /// with its number and request id.
        /// </summary>
        void _IbClient_Error(object sender, ErrorEventArgs e)
        {
            var errorCode = (int)e.ErrorCode;

            switch (errorCode)
            {
                case 2104:
                case 2106:
                    {
                        _Context.FeedbackService.AddStatusText(e.ErrorMsg, MessageType.Informational);
                        break;
                    }
                // Clearing Connected lets the next Connect call try again instead of returning the
                // stale true.
                case 502:
                    {
                        _Context.FeedbackService.AddStatusText(SR.ConnectionFailed, MessageType.Critical);
                        Connected = false;
                        break;
                    }
                case (200):
                    {
                        _Context.FeedbackService.AddStatusText(
                            string.Format(SR.TickerError, e.ErrorMsg, _Requests[e.TickerId].Contract.LocalSymbol), MessageType.Critical);
                        break;
                    }

                default:
                    {
                        _Context.FeedbackService.AddStatusText(e.ErrorCode + ": " + e.ErrorMsg + ". requestId = " + e.TickerId, MessageType.Critical);
                        break;
                    }
            }

            // Error ids of zero or less are connection-wide, not tied to a request, so only
            // positive ids touch the request maps. Any error for a request removes it from
            // _Requests and sends a skip status for the instrument.
            if (e.TickerId > 0)
            {
                lock (_RequestLock)
                {
                    DownloadCommand download;
                    if (_RequestIDDownloadElements.TryGetValue(e.TickerId, out download))
                    {
                        // For code 200 the message was already shown above with the symbol, so the
                        // skip status goes out with empty text.
                        if (errorCode == 200)
                        {
                            SendSkipException(download.Instrument.ID, "", ErrorStatus.Error);
                        }
                        else
                        {
                            SendSkipException(download.Instrument.ID, e.ErrorMsg, ErrorStatus.Error);
                        }
                    }
                    _Requests.Remove(e.TickerId);
                }
            }
        }

        /// <summary>
        /// Converts one incoming bar into a HistoricalPrice under the command's bar size and
        /// instrument id, then publishes it. An unknown request id or any other exception is only
        /// reported as a critical status, and that bar is lost.
        /// </summary>
        private void _IbClient_HistoricalData(object sender, HistoricalDataEventArgs e)
        {
            try
            {
                var price = new PriraTor.Plugin.Model.HistoricalPrice(
                    OffsetDateTime(e.Date),
                    _RequestIDDownloadElements[e.RequestId].BarSize,
                    e.Open,
                    e.Close,
                    e.High,
                    e.Low,
                    e.Volume);

                price.InstrumentID = _RequestIDDownloadElements[e.RequestId].Instrument.ID;
                // Consumers can tell the end of a request from this flag. It uses the same
                // last-record test as UpdateProgress.
                price.LastElement = e.RecordNumber == e.RecordTotal - 1;
                _Channels.PublishHistorical(price);
                UpdateProgress(e);
            }catch(Exception exx)
            {
                _Context.FeedbackService.AddStatusText(exx.Message, MessageType.Critical);
            }
        }

        /// <summary>
        /// Clamps the requested end to now. For daily bars it then steps back one day and keeps
        /// stepping past weekends: a Monday end gives the previous Friday, and a Tuesday end gives
        /// Monday.
        /// </summary>
        private DateTime GetEndDate(DownloadCommand command)
        {
            var endDate = command.EndDate;
            if (endDate > DateTime.Now)
                endDate = DateTime.Now;

            if (command.BarSize == BarSize.Daily)
            {
                var candidate = endDate.AddDays(-1);

                while (candidate.DayOfWeek == DayOfWeek.Saturday ||
                       candidate.DayOfWeek == DayOfWeek.Sunday)
                    candidate = candidate.AddDays(-1);
                return candidate;
            }

            return endDate;
        }

        /// <summary>
        /// Calls and puts map directly, and any other option type is sent as Undefined.
        /// </summary>
        private RightType OptionTypeToRightType(OptionType optionType)
        {
            switch (optionType)
            {
                case OptionType.Call:
                    return RightType.Call;
                case OptionType.Put:
                    return RightType.Put;
                default:
                    return (RightType.Undefined);
            }
        }

        /// <summary>
        /// Days of data that fit about 1000 bars when a day has tradingHours hours of trading,
        /// using integer division. With 24 hours, fifteen-minute bars give 1000/96 = 10 days,
        /// thirty-minute bars 20 days, and daily bars a flat 999 days. Unlisted sizes use the
        /// five-minute figure.
        /// </summary>
        private TimeSpan GetTimeSpanForBarSize(BarSize size, int tradingHours)
        {
            const int maxRecordCount = 1000;
            switch (size)
            {
                case BarSize.FiveMinutes:
                    return new TimeSpan(maxRecordCount / ((tradingHours * 60) / 5), 0, 0, 0);
                case BarSize.FifteenMinutes:
                    return new TimeSpan(maxRecordCount / ((tradingHours * 60) / 15), 0, 0, 0);
                case BarSize.ThirtyMinutes:
                    return new TimeSpan(maxRecordCount / ((tradingHours * 60) / 30), 0, 0, 0);
                case BarSize.Hourly:
                    return new TimeSpan(maxRecordCount / tradingHours, 0, 0, 0);
                case BarSize.Daily:
                    return new TimeSpan(maxRecordCount - 1, 0, 0, 0);
                default:
                    return new TimeSpan(maxRecordCount / ((tradingHours * 60) / 5), 0, 0, 0);
            }
        }

        /// <summary>
        /// Integer division on ticks truncates the span to a multiple of the unit, in seconds, that
        /// GetSecondsForHistoricalBarSize returns. Any remainder is dropped, never rounded up.
        /// </summary>
        private TimeSpan ChopTimeSpan(BarSize size, TimeSpan span)
        {
            var secondsPer = GetSecondsForHistoricalBarSize(size) * TimeSpan.TicksPerSecond;
            return new TimeSpan(span.Ticks / secondsPer * secondsPer);
        }

        /// <summary>
        /// Returns 86400 for daily and unlisted sizes, 60 for hourly, and 30, 15 and 5 for the
        /// minute sizes. ChopTimeSpan uses these values as its rounding unit.
        /// </summary>
        private static long GetSecondsForHistoricalBarSize(BarSize barSize)
        {
            switch (barSize)
            {
                case BarSize.Daily:
                default:
                    return 1 * 60 * 60 * 24;

                case BarSize.Hourly:
                    return 1 * 60;

                case BarSize.ThirtyMinutes:
                    return 30;

                case BarSize.FifteenMinutes:
                    return 15;

                case BarSize.FiveMinutes:
                    return 5;
            }
        }
        /// <summary>
        /// Platform Forex maps to the client's Cash type and platform Cash maps to CFD. Any type
        /// not listed throws ArgumentException, which Download catches and reports.
        /// </summary>
        private static SecurityType TradeTypeToSecurityType(InstrumentType tradeType)
        {
            switch (tradeType)
            {
                case InstrumentType.Stock:
                    return SecurityType.Stock;
                case InstrumentType.Forex:
                    return SecurityType.Cash;
                case InstrumentType.Future:
                    return SecurityType.Future;
                case InstrumentType.FutureOption:
                    return SecurityType.FutureOption;
                case InstrumentType.Option:
                    return SecurityType.Option;
                case InstrumentType.Bond:
                    return SecurityType.Bond;
                case InstrumentType.Index:
                    return SecurityType.Index;
                case InstrumentType.Cash:
                    return SecurityType.Cfd;
                case InstrumentType.Warrant:
                    return SecurityType.Warrant;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Maps the five supported platform bar sizes to the client's sizes and falls back to one
        /// day for any other.
        /// </summary>
        private static Krs.Ats.IBNet.BarSize BarSizetoHistoricalBarSize(BarSize barSize)
        {
            switch (barSize)
            {
                case BarSize.Daily:
                    return Krs.Ats.IBNet.BarSize.OneDay;
                case BarSize.Hourly:
                    return Krs.Ats.IBNet.BarSize.OneHour;
                case BarSize.ThirtyMinutes:
                    return Krs.Ats.IBNet.BarSize.ThirtyMinutes;
                case BarSize.FifteenMinutes:
                    return Krs.Ats.IBNet.BarSize.FifteenMinutes;
                case BarSize.FiveMinutes:
                    return Krs.Ats.IBNet.BarSize.FiveMinutes;
                default:
                    return Krs.Ats.IBNet.BarSize.OneDay;
            }
        }

        /// <summary>
        /// Inverse of BarSizetoHistoricalBarSize, with any size not listed mapped to Daily.
        /// </summary>
        private static PriraTor.Common.BarSize HistoricalBarSizeToBarSize(Krs.Ats.IBNet.BarSize size)
        {
            switch (size)
            {
                case Krs.Ats.IBNet.BarSize.FifteenMinutes:
                    return PriraTor.Common.BarSize.FifteenMinutes;
                case Krs.Ats.IBNet.BarSize.FiveMinutes:
                    return PriraTor.Common.BarSize.FiveMinutes;
                case Krs.Ats.IBNet.BarSize.OneHour:
                    return PriraTor.Common.BarSize.Hourly;
                case Krs.Ats.IBNet.BarSize.ThirtyMinutes:
                    return PriraTor.Common.BarSize.ThirtyMinutes;
                default:
                    return PriraTor.Common.BarSize.Daily;
            }
        }

        //Get Local Offset

        static Dictionary<DateTime, TimeSpan> _TimeOffsetCache = new Dictionary<DateTime, TimeSpan>();
        /// <summary>
        /// Subtracts the difference between local and Eastern time. Example: with local UTC+1 and
        /// Eastern UTC-5 the offset is 6 hours, so a 15:30 bar becomes 09:30.
        /// </summary>
        private static DateTime OffsetDateTime(DateTime datetime)
        {
            return datetime - Offset(datetime);
        }

        private static TimeSpan Offset(DateTime datetime)
        {
            TimeSpan offset;
            // The cache is keyed by calendar date, because daylight-saving rules can change the
            // offset from one date to the next. Each date is computed once and shared by all
            // instances through the static dictionary.
            if (!_TimeOffsetCache.TryGetValue(datetime.Date, out offset))
            {
                try
                {
                    TimeZoneInfo local = TimeZoneInfo.Local;
                    TimeZoneInfo to = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");

                    offset = local.GetUtcOffset(datetime) - to.GetUtcOffset(datetime);
                }
                catch
                {
                    // If either time zone cannot be resolved, the offset is zero and bar times
                    // pass through unchanged. That zero is also cached for the date.
                    offset = TimeSpan.Zero;
                }
                _TimeOffsetCache[datetime.Date] = offset;
            }
            return _TimeOffsetCache[datetime.Date];
        }
    }
}
