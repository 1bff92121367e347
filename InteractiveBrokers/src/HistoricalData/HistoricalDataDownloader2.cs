/*
 * Fetches historical price bars from an IB TWS or gateway socket for download commands arriving on
 * a channel, and publishes the bars back to that channel. Initialize subscribes Download to the
 * commands, and Connect opens the socket plus a background thread that drives the EWrapper
 * callbacks below. Every request is tracked by id in a concurrent dictionary of holders. Commands
 * carrying a contract id first resolve it through reqContractDetails, whose callback re-registers
 * the holder under a new id and calls RequestData. historicalData collects bars into the holder,
 * historicalDataEnd removes it and publishes them, and error publishes a skip or failure status.
 * Initialize must run before Connect or any download, because both read _Context and _Channels.
 */
using IBApi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using InteractiveBrokers.HistoricalData.Utils;
using Subscriptionstate = PriraTor.Plugin.Model.SubscriptionState;

namespace InteractiveBrokers.HistoricalData
{
    public class HistoricalDataDownloader2 : DefaultEWrapper, IDataFeedPlugin
    {
        /// <summary>
        /// Per-request state: the command, the IB contract once known, and the bars received so
        /// far.
        /// </summary>
        private class Holder
        {
            public Contract Contract { get; set; }
            public DownloadCommand Command { get; set; }
            public List<HistoricalPrice> Data { get; private set; } = new List<HistoricalPrice>();
        }

        #region IDataFeedPlugin Implementation

        private ImportContext _Context;
        private IDataFeedChannels _Channels;
        /// <summary>
        /// historicalData chooses a parse pattern by string length, so this 18-character pattern
        /// with its two spaces must match the reply text exactly.
        /// </summary>
        private string fullDatePattern = "yyyyMMdd  HH:mm:ss"; //yyyyMMdd {"  "} HH:mm:ss
        private string yearMonthDayPattern = "yyyyMMdd";

        private const string _IPAddressTag = "IBH_IPAddress";
        private const string _PortNameTag = "IBH_PortName";
        private const string _GatewayPortNameTag = "IBH_GatewayPort";
        /// <summary>
        /// Set by each Connect call before it tries the socket; the catch block reads them to
        /// choose the next fallback.
        /// </summary>
        private bool _TryGateway = false;
        private bool _TryTest = false;

        private IDisposable _DownloadSubscription;
        private IDisposable _RealTimeSubscription;
        private EClientSocket _ClientSocket;

        public string ShortDescription { get { return "Interactive Brokers V2 (experimental)"; } }
        public string ID { get { return "IB API_NEW"; } }
        public bool HasSetup { get { return true; } }
        public IList<PriraTor.Common.BarSize> SupportedMethods => new List<PriraTor.Common.BarSize>
        {
            PriraTor.Common.BarSize.Day, PriraTor.Common.BarSize.Hour, PriraTor.Common.BarSize.FifteenMinutes, PriraTor.Common.BarSize.FiveMinutes, PriraTor.Common.BarSize.ThirtyMinutes
        };
        public IList<PriraTor.Common.InstrumentType> SupportedAssetCategories => new List<PriraTor.Common.InstrumentType>
        {
            InstrumentType.Stock, InstrumentType.Option, InstrumentType.Forex, InstrumentType.Futures, InstrumentType.FuturesOption, InstrumentType.Index, InstrumentType.CFD
        };
        public bool SupportsRealTime { get { return true; } }

        public bool Connect()
        {
            return Connect(false, false);
        }
        /// <summary>
        /// Tries ports in a chain through recursive calls from the catch block. When no ports are
        /// stored, the order is 7496, then 7497, then gateway 4001, then 4002, and each failure
        /// moves to the next. When a stored port parses, that call leaves _TryTest unchanged. Every
        /// path returns true, so a failed chain shows up only as status text.
        /// </summary>
        public bool Connect(bool gateway = false, bool test = false)
        {
            try
            {
                int port;
                if (gateway)
                {
                    _TryGateway = false;
                    if (!Int32.TryParse(_Context.SecureContainer.GetData(_GatewayPortNameTag), out port))
                    {
                        if (test)
                        {
                            _TryTest = false;
                            port = 4002;
                        }
                        else
                        {
                            _TryTest = true;
                            port = 4001;
                        }
                    }
                }
                else
                {
                    _TryGateway = true;
                    if (!Int32.TryParse(_Context.SecureContainer.GetData(_PortNameTag), out port))
                    {
                        if (test)
                        {
                            _TryTest = false;
                            port = 7497;
                        }
                        else
                        {
                            _TryTest = true;
                            port = 7496;
                        }
                    }
                }
                // A blank or whitespace stored address falls back to the local loopback.
                string address = _Context.SecureContainer.GetData(_IPAddressTag);
                if (string.IsNullOrWhiteSpace(address))
                {
                    address = "127.0.0.1";
                }
                // The socket, the reader and the loop thread share one signal: the reader issues
                // it when messages arrive, and the thread waits on it.
                _ClientSocket = new EClientSocket(this, _eReaderSignal);
                _ClientSocket.eConnect(address, port, 3);

                var reader = new EReader(_ClientSocket, _eReaderSignal);
                reader.Start();

                // processMsgs runs on this thread and invokes this class's EWrapper overrides
                // here, so the callbacks run off the UI thread. IsBackground keeps the thread from
                // holding the process open.
                new System.Threading.Thread(() =>
                {
                    while (_ClientSocket.IsConnected())
                    {
                        _eReaderSignal.waitForSignal();
                        reader.processMsgs();
                    }
                }) { IsBackground = true }.Start();

            }
            catch (Exception ex)
            {
                // Trace for the default call Connect(false,false) with no stored port: it sets
                // _TryGateway and _TryTest to true and tries 7496. If that fails, this branch
                // calls Connect(false,true), which clears _TryTest and tries 7497. If that fails,
                // _TryGateway selects Connect(true), which clears _TryGateway, sets _TryTest and
                // tries 4001. A further failure reaches Connect(true,true) on 4002, and only after
                // that does the else branch report.
                if (!gateway && !test && _TryTest)
                {
                    // Retries the station on the paper port before moving to the gateway.
                    Connect(false, true);
                }
                else if (_TryGateway)
                {
                    Connect(true);
                }
                else if (_TryTest)
                {
                    Connect(true, true);
                }
                else
                {
                    _Context.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
                    _Context.FeedbackService.AddStatusText(SR.CouldNotConnectToTWS, MessageType.Error);
                }
            }
            return true;
        }

        /// <summary>
        /// Disposing both subscriptions stops further commands from reaching Download. The reader
        /// thread exits its loop the next time it checks IsConnected.
        /// </summary>
        public void Disconnect()
        {
            if (_ClientSocket != null)
            {
                _ClientSocket.eDisconnect();
                _Context.FeedbackService.AddStatusText(SR.DisconnectedFromTWS, MessageType.Information);
            }
            if (_DownloadSubscription != null)
            {
                _DownloadSubscription.Dispose();
            }
            if (_RealTimeSubscription != null)
            {
                _RealTimeSubscription.Dispose();
            }
        }

        /// <summary>
        /// Subscriptions are kept so that Disconnect can dispose them.
        /// </summary>
        public void Initialize(ImportContext services, IDataFeedChannels channels)
        {
            _Context = services;
            _Channels = channels;
            _DownloadSubscription = _Channels.DownloadElements.Subscribe(Download);
            _RealTimeSubscription = _Channels.RealTimeSubscriptions.Subscribe(SubscriptionChanged);
        }

        public bool Hidden { get { return true; } }

        /// <summary>
        /// Runs on the UI thread through the feedback service. Form fields are prefilled only with
        /// stored ports that parse as integers. On OK, all three values are written back, with the
        /// ports stored as text that Connect parses later.
        /// </summary>
        public void ShowSetup()
        {
            _Context.FeedbackService.MarshallToUIThread(() =>
            {
                using (var setupForm = new IBSetupXtraForm())
                {
                    string address = _Context.SecureContainer.GetData(_IPAddressTag);
                    if (address != string.Empty)
                    {
                        setupForm.IPAddress = address;
                    }
                    string portString = _Context.SecureContainer.GetData(_PortNameTag);
                    string gatewayPortString = _Context.SecureContainer.GetData(_GatewayPortNameTag);
                    int port = 0;
                    int gatewayPort = 0;
                    if (Int32.TryParse(portString, out port))
                    {
                        setupForm.Port = port;
                    }
                    if (Int32.TryParse(gatewayPortString, out gatewayPort))
                    {
                        setupForm.GatewayPort = gatewayPort;
                    }
                    if (setupForm.ShowDialog() == DialogResult.OK)
                    {
                        _Context.SecureContainer.AddData(_IPAddressTag, setupForm.IPAddress);
                        _Context.SecureContainer.AddData(_PortNameTag, setupForm.Port.ToString());
                        _Context.SecureContainer.AddData(_GatewayPortNameTag, setupForm.GatewayPort.ToString());
                    }
                }
            });
        }

        /// <summary>
        /// Two routes lead to the same request. With a contract id, the holder is stored without a
        /// contract and contractDetails completes it later. Without one, the contract is built
        /// locally and data is requested at once.
        /// </summary>
        private void Download(DownloadCommand command)
        {
            var endDate = GetEndDate(command);
            int requestId = GetNextRequestID();

            //The instrument has a contract ID, so first request the contract details for it
            if (command.Instrument.ConId != null)
            {
                // The holder is stored before the request is sent, so the callback can find it by
                // id.
                _RequestIDDownloadElements[requestId] = new Holder
                {
                    Command = command
                };
                // Convert.ToInt32 throws OverflowException for a ConId outside the int range.
                _ClientSocket.reqContractDetails(requestId, new Contract() { ConId = Convert.ToInt32(command.Instrument.ConId.Value), PrimaryExch = command.Instrument.Exchange });
            }
            else
            {
                //There's no ID, so build the contract from the instrument data and request the data directly
                Contract ibContract = CreateContract(command);
                // A null contract means the instrument type was Unknown, and CreateContract has
                // already published the skip.
                if (ibContract != null)
                {
                    _RequestIDDownloadElements[requestId] = new Holder
                    {
                        Command = command,
                        Contract = ibContract
                    };
                    RequestData(command, ibContract, requestId);
                }
            }
        }

        /// <summary>
        /// Clamps the requested span to the bar size's budget and to the window that ends one year
        /// minus 10 days ago. Instruments whose end date lies before that window, or less than one
        /// bar step inside it, are skipped.
        /// </summary>
        private void RequestData(DownloadCommand command, Contract contract, int requestId)
        {
            var endDate = GetEndDate(command);
            // Forex and CFD requests ask for midpoint prices; all other types ask for trades.
            string ibDataMode = "TRADES";
            if (command.Instrument.Type == InstrumentType.Forex || command.Instrument.Type == InstrumentType.CFD)
            {
                ibDataMode = "MIDPOINT";
            }
            //The max timespan for the current barsize
            TimeSpan startTimeSpan = GetTimeSpanForBarSize(command.BarSize, 24);
            // The window starts one year ago plus ten days. For example, today minus 365 days plus
            // 10 days leaves about 355 days back from now.
            DateTime oneYearBackDate = DateTime.Now.AddYears(-1);
            oneYearBackDate = oneYearBackDate.AddDays(10);
            if (oneYearBackDate > endDate)
            {
                _Context.FeedbackService.AddStatusText(SR.ContractTooOld, MessageType.Warning);
                SendSkipException(command.Instrument.ID, SR.ContractTooOld);
                return;
            }
            //The max timespan we can request from the end date minus 10 days (since we need 'last year')
            TimeSpan maxTimeSpan = endDate - oneYearBackDate;
            // Worked case for Hour bars: the budget is 1000/24 = 41 days, which is less than the
            // roughly 355-day window, so it stays at 41 days. For Day bars, the 999-day budget is
            // cut to the window, roughly 354 days when the end is yesterday.
            if (startTimeSpan > maxTimeSpan)
            {
                startTimeSpan = maxTimeSpan;
            }

            //Chop it down to the bar size we're going to request
            TimeSpan timeSpanForActualRequest = ChopTimeSpan(command.BarSize, startTimeSpan);
            // The span is zero when the window holds less than one chop step, for example Day bars
            // whose end date lies less than a whole day inside the window.
            if (timeSpanForActualRequest <= TimeSpan.Zero)
            {
                // The holder is removed because no IB callback will ever arrive for this id.
                _RequestIDDownloadElements.TryRemove(requestId, out var _pending);
                _Context.FeedbackService.AddStatusText(SR.ContractTooOld, MessageType.Warning);
                SendSkipException(command.Instrument.ID, SR.ContractTooOld);
                return;
            }
            // The duration is measured from command.EndDate, but only the span's length matters.
            // Example: 41 days is over 34 days, so it becomes ceil(41/7) = "6 W". Day bars at 354
            // days give ceil(50.6) = "51 W".
            string duration = ConvertPeriodtoIb(command.EndDate.Subtract(timeSpanForActualRequest), command.EndDate);

            // The end time is sent in UTC with a single space and invariant culture, which differs
            // from the double-space pattern used to parse replies.
            string endDateTimeZone = endDate.ToUniversalTime().ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture);

            // useRTH 0 includes data outside regular trading hours. formatDate 1 asks for text
            // dates, which historicalData parses. keepUpToDate false means the request ends with
            // historicalDataEnd.
            _ClientSocket.reqHistoricalData(requestId, contract, endDateTimeZone, duration, ConvertBarSize(command.BarSize), ibDataMode, 0, 1, false, new List<TagValue>());
        }

        /// <summary>
        /// Any bar size not listed here falls back to "1 day".
        /// </summary>
        private static string ConvertBarSize(PriraTor.Common.BarSize barSize)
        {
            switch (barSize)
            {
                case PriraTor.Common.BarSize.Day:
                    return "1 day";
                case PriraTor.Common.BarSize.FifteenMinutes:
                    return "15 mins";
                case PriraTor.Common.BarSize.ThirtyMinutes:
                    return "30 mins";
                case PriraTor.Common.BarSize.FiveMinutes:
                    return "5 mins";
                case PriraTor.Common.BarSize.Hour:
                    return "1 hour";
                case PriraTor.Common.BarSize.Minute:
                    return "1 min";
                default:
                    return "1 day";
            }
        }


        /// <summary>
        /// Rounds the period up to IB duration text. Under one second, it throws. Under one day, it
        /// gives seconds, so 3600 s becomes "3600 S". Up to 34 days it gives days, so 2.1 days
        /// becomes "3 D". Beyond that it gives weeks, and more than 52 weeks throws. Both sides of
        /// each ternary yield the same suffix.
        /// </summary>
        private static string ConvertPeriodtoIb(DateTime StartTime, DateTime EndTime)
        {
            TimeSpan period = EndTime.Subtract(StartTime);
            double totalSeconds = period.TotalSeconds;

            if (totalSeconds < 1)
                throw (new ArgumentOutOfRangeException("Period cannot be less than 1 second."));

            if (totalSeconds < 86400)
            {
                long seconds = (long)Math.Ceiling(totalSeconds);
                return seconds + (seconds > 1 ? " S" : " S");
            }


            double totalDays = totalSeconds / 86400;
            long days = (long)Math.Ceiling(totalDays);

            if (days <= 34)
                return days + (days > 1 ? " D" : " D");

            // weeks then
            long weeks = (long)Math.Ceiling(totalDays / 7);
            if (weeks > 52)
                throw (new ArgumentOutOfRangeException("Period cannot be bigger than 52 weeks."));

            return weeks + (weeks > 1 ? " W" : " W");

        }

        /// <summary>
        /// Sizes the request to a budget of about 1000 bars, using integer division in whole days.
        /// With tradingHours 24, Five minutes gives 1000/288 = 3 days, Fifteen gives 1000/96 = 10,
        /// Thirty gives 1000/48 = 20, Hour gives 1000/24 = 41, and Day gives 999 days. Unlisted
        /// sizes use the five-minute rule.
        /// </summary>
        private TimeSpan GetTimeSpanForBarSize(PriraTor.Common.BarSize size, int tradingHours)
        {
            int difference = 1000;

            switch (size)
            {
                case PriraTor.Common.BarSize.FiveMinutes:
                    return new TimeSpan((difference / ((tradingHours * 60) / 5)), 0, 0, 0);

                case PriraTor.Common.BarSize.FifteenMinutes:
                    return new TimeSpan((difference / ((tradingHours * 60) / 15)), 0, 0, 0);

                case PriraTor.Common.BarSize.ThirtyMinutes:
                    return new TimeSpan((difference / ((tradingHours * 60) / 30)), 0, 0, 0);

                case PriraTor.Common.BarSize.Hour:
                    return new TimeSpan((difference / ((tradingHours))), 0, 0, 0);

                case PriraTor.Common.BarSize.Day:
                    return new TimeSpan(difference - 1, 0, 0, 0);

                default:
                    return new TimeSpan((difference / ((tradingHours * 60) / 5)), 0, 0, 0);
            }
        }
        /// <summary>
        /// Rounds the span down to a whole multiple of the step, computed in ticks. For Day, 354.6
        /// days becomes 354 days. For intraday sizes the steps here are a few seconds long, so
        /// whole-day spans pass through unchanged.
        /// </summary>
        private TimeSpan ChopTimeSpan(PriraTor.Common.BarSize size, TimeSpan span)
        {
            long chop = GetSecondsForHistoricalBarSize(size) * TimeSpan.TicksPerSecond;
            return new TimeSpan((span.Ticks / chop) * chop);
        }
        /// <summary>
        /// Supplies the chop step in seconds. Sizes not listed, such as Minute, use 86400.
        /// </summary>
        private static long GetSecondsForHistoricalBarSize(PriraTor.Common.BarSize barSize)
        {
            switch (barSize)
            {
                case PriraTor.Common.BarSize.Day:
                    return 86400;
                case PriraTor.Common.BarSize.Hour:
                    return 60;
                case PriraTor.Common.BarSize.ThirtyMinutes:
                    return 30;
                case PriraTor.Common.BarSize.FifteenMinutes:
                    return 15;
                case PriraTor.Common.BarSize.FiveMinutes:
                    return 5;
                default:
                    return 86400;
            }
        }



        private int _RequestId = 1;
        /// <summary>
        /// The increment is atomic. It is called from the download subscription and from
        /// contractDetails on the reader thread. The first id issued is 2.
        /// </summary>
        private int GetNextRequestID()
        {
            return System.Threading.Interlocked.Increment(ref _RequestId);
        }

        /// <summary>
        /// Builds an IB contract from the instrument fields. For Unknown types it publishes a skip
        /// and returns null instead.
        /// </summary>
        private Contract CreateContract(DownloadCommand command)
        {
            string expiry = string.Empty;
            if (command.Instrument.ExpirationDate.HasValue)
            {
                // The expiry is sent as year and month only, for example "202412".
                expiry = command.Instrument.ExpirationDate.Value.ToString("yyyyMM");
            }
            string exchange = command.Instrument.Exchange;
            // A missing exchange, or the placeholder "--", is routed as SMART.
            if (exchange == null || exchange == "--")
            {
                exchange = "SMART";
            }
            string primaryExchange = exchange;
            string ticker = command.Instrument.Ticker;
            string UnderlyingSymbol = command.Instrument.UnderlyingSymbol;


            if (command.Instrument.Type == InstrumentType.Unknown)
            {
                SendSkipException(command.Instrument.ID);
                return null;
            }
            if (command.Instrument.Type == InstrumentType.Forex)
            {
                // Forex keeps the first three characters of the ticker as the symbol, so "EURUSD"
                // becomes "EUR", while LocalSymbol keeps the full ticker. Remove(3) throws for
                // tickers shorter than three characters.
                ticker = ticker.Remove(3);
                UnderlyingSymbol = ticker;
            }
            if (command.Instrument.Type == InstrumentType.CFD)
            {
                exchange = "SMART";
            }
            // && binds tighter than ||, so this matches any stock, or an option in USD. These go
            // to SMART, with the original exchange kept as the primary.
            if (command.Instrument.Type == InstrumentType.Stock || command.Instrument.Type == InstrumentType.Option && command.Instrument.Currency == "USD")
            {
                primaryExchange = exchange;
                exchange = "SMART";
            }
            // Stocks, forex and indices are sent without an expiry, even when the instrument has
            // one.
            if (command.Instrument.Type == InstrumentType.Stock || command.Instrument.Type == InstrumentType.Forex || command.Instrument.Type == InstrumentType.Index)
            {
                expiry = "";
            }




            // Symbol comes from the underlying symbol. Strike and Multiplier are converted from
            // the instrument's values.
            Contract ibContract = new Contract()
            {
                SecType = ConvertContractType(command.Instrument.Type),
                Symbol = UnderlyingSymbol,
                LocalSymbol = command.Instrument.Ticker,
                Currency = command.Instrument.Currency,
                Exchange = exchange,
                Strike = Convert.ToDouble(command.Instrument.Strike),
                Multiplier = command.Instrument.Multiplier.ToString(),
                LastTradeDateOrContractMonth = expiry,
                PrimaryExch = primaryExchange,
                Right = ConvertOptionType(command.Instrument.OptionType)
            };
            return ibContract;
        }

        private string ConvertContractType(PriraTor.Common.InstrumentType instrumentType)
        {
            switch (instrumentType)
            {
                case InstrumentType.Stock:
                    return "STK";
                case InstrumentType.Option:
                    return "OPT";
                case InstrumentType.Futures:
                    return "FUT";
                case InstrumentType.FuturesOption:
                    return "FOP";
                case InstrumentType.Index:
                    return "IND";
                case InstrumentType.Bonds:
                    return "BOND";
                case InstrumentType.Warrent:
                    return "WAR";
                case InstrumentType.Mutual:
                    return "FUND";
                case InstrumentType.Forex:
                    return "CASH";
                case InstrumentType.CFD:
                    return "CFD";
                default:
                    // Other types fall here and are sent as STK.
                    return "STK";
            }
        }

        /// <summary>
        /// Anything other than Put or Call leaves Right empty.
        /// </summary>
        private string ConvertOptionType(OptionType optionType)
        {
            switch (optionType)
            {
                case OptionType.Put:
                    return "P";
                case OptionType.Call:
                    return "C";
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// Entries leave the dictionary in historicalDataEnd, in error, in contractDetails (which
        /// re-adds them under a new id), and on the zero-span skip.
        /// </summary>
        private ConcurrentDictionary<int, Holder> _RequestIDDownloadElements = new ConcurrentDictionary<int, Holder>();
        /// <summary>
        /// A future end date is clamped to now. Day bars then step back to the previous weekday:
        /// Tuesday gives Monday, and Monday or Sunday gives Friday.
        /// </summary>
        private DateTime GetEndDate(DownloadCommand command)
        {
            DateTime endDate = command.EndDate;
            if (endDate > System.DateTime.Now)
            {
                endDate = System.DateTime.Now;
            }
            if (command.BarSize == PriraTor.Common.BarSize.Day)
            {
                var yesterday = endDate.AddDays(-1);
                while (yesterday.DayOfWeek == System.DayOfWeek.Saturday || yesterday.DayOfWeek == System.DayOfWeek.Sunday)
                {
                    yesterday = yesterday.AddDays(-1);
                }
                return yesterday;
            }
            return endDate;
        }

        private void SubscriptionChanged(SubscriptionChange changeNotification)
        {
            switch (changeNotification.State)
            {
                case Subscriptionstate.Subscribe:
                    break;
                case Subscriptionstate.Unsubscribe:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A skip and a failure differ only in the status set on the published message. The message
        /// text defaults to empty.
        /// </summary>
        private void SendSkipException(long instrumentId, string message = "")
        {
            var msg = new DataFeedStatusMessage(instrumentId, message);
            msg.Status = ErrorStatus.Skipped;
            _Channels.PublishStatus(msg);
        }
        private void SendErrorException(long instrumentId, string message = "")
        {
            var msg = new DataFeedStatusMessage(instrumentId, message);
            msg.Status = ErrorStatus.Failed;
            _Channels.PublishStatus(msg);
        }


        #endregion

        #region EWrapper Interface Overrides

        /// <summary>
        /// Exceptions raised by the IB client go straight to the feedback service.
        /// </summary>
        public override void error(Exception e)
        {
            _Context.FeedbackService.ShowExceptionMessage(e);
        }

        /// <summary>
        /// Status text is chosen by code first. After that, any positive id ends its request: a
        /// registered holder gets a skip for codes 200 or 162 and a failure for anything else, and
        /// the entry is removed.
        /// </summary>
        public override void error(int id, int errorCode, string errorMsg)
        {
            switch (errorCode)
            {
                case 2104: //Market data farm connection is OK:* CannedTechnicals on SMART
                case 2106: //HMDS data farm connection is OK:eufarmhmds
                    _Context.FeedbackService.AddStatusText(errorMsg, MessageType.Information);
                    break;
                case 502:
                    _Context.FeedbackService.AddStatusText(SR.ConnectionFailed, MessageType.Error);
                    break;
                case 200: //contractQuery returned no data
                    // The holder can be missing, or can lack a contract while the contract-id
                    // route is still pending. In that case null is formatted as empty text.
                    _RequestIDDownloadElements.TryGetValue(id, out var failedHolder);
                    _Context.FeedbackService.AddStatusText(string.Format(SR.TickerError, errorMsg, failedHolder?.Contract?.LocalSymbol), MessageType.Error);
                    break;
                default:
                    _Context.FeedbackService.AddStatusText(errorCode.ToString() + ": " + errorMsg + ". requestId = " + id, MessageType.Error);
                    break;
            }
            if (id > 0)
            {
                // Lookup, status publishing and removal happen together under the request lock.
                lock (_RequestLock)
                {
                    if (_RequestIDDownloadElements.TryGetValue(id, out var _holder))
                    {
                        if (errorCode == 200 || errorCode == 162)
                        {
                            //200- The security you specified is not on the exchange, or the contract provided is ambiguous.
                            //162- HMDS serverno data returned
                            SendSkipException(_holder.Command.Instrument.ID);
                        }
                        else
                        {
                            //The contract may be wrong or something more serious
                            SendErrorException(_holder.Command.Instrument.ID);
                        }
                    }
                    // The removal runs even when no holder was found, so stale ids are cleared.
                    _RequestIDDownloadElements.TryRemove(id, out var _dummy);
                }
            }
        }

        #endregion

        #region IBAPI //Inbound interface

        /// <summary>
        /// The first reply for a request id removes the holder, so any further detail replies for
        /// that id find nothing and are ignored. A fresh id is used for the data request, so the
        /// two phases never share a dictionary key.
        /// </summary>
        public override void contractDetails(int reqId, ContractDetails contractDetails)
        {
            if (_RequestIDDownloadElements.TryRemove(reqId, out var _holder))
            {
                _holder.Contract = contractDetails.Summary;

                int requestId = GetNextRequestID();
                _RequestIDDownloadElements[requestId] = _holder;
                RequestData(_holder.Command, _holder.Contract, requestId);
            }
        }


        /// <summary>
        /// Bars whose time text matches neither pattern length, fails to parse, or belongs to an
        /// unknown id are dropped. A null provider means parsing uses the current culture.
        /// </summary>
        public override void historicalData(int reqId, Bar bar)
        {
            DateTime date = DateTime.MinValue;
            var success = false;
            if (bar.Time.Length == fullDatePattern.Length)
            {
                success = DateTime.TryParseExact(bar.Time, fullDatePattern, null, DateTimeStyles.None, out date);
            }
            else if (bar.Time.Length == yearMonthDayPattern.Length)
            {
                success = DateTime.TryParseExact(bar.Time, yearMonthDayPattern, null, DateTimeStyles.None, out date);
            }
            if (success && _RequestIDDownloadElements.TryGetValue(reqId, out var _holder))
            {
                //IB sends data from old to new. Early to late
                _holder.Data.Add(new HistoricalPrice
                {
                    Date = date,
                    Open = Convert.ToDecimal(bar.Open),
                    Close = Convert.ToDecimal(bar.Close),
                    High = Convert.ToDecimal(bar.High),
                    Low = Convert.ToDecimal(bar.Low),
                    Volume = Convert.ToDecimal(bar.Volume),
                    Source = DataSource.IB,
                    InstrumentID = _holder.Command.Instrument.ID,
                    BarSize = _holder.Command.BarSize
                });
            }
        }


        /// <summary>
        /// Bars are published in arrival order, and LastElement is set only on the final one. An
        /// empty list publishes nothing.
        /// </summary>
        public override void historicalDataEnd(int reqId, string start, string end)
        {
            if (_RequestIDDownloadElements.TryRemove(reqId, out var _holder))
            {
                int count = 0;
                foreach (var item in _holder.Data)
                {
                    count++;
                    item.LastElement = _holder.Data.Count == count;
                    _Channels.PublishHistorical(item);
                }
            }
        }


        #endregion

        #region Connection Management

        /// <summary>
        /// This one instance is shared by the client socket, the EReader and the message loop
        /// thread.
        /// </summary>
        private readonly EReaderMonitorSignal _eReaderSignal = new EReaderMonitorSignal();
        private object _RequestLock = new object();

        #endregion

    }
}
