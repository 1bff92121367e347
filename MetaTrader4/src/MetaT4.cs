/*
 * Acts as a MetaTrader 4 data feed and trading plugin on top of an MtApi client. Initialize must
 * run first: it subscribes to download commands, loads CFD settings and picks the broker. Connect
 * then creates the client that the download, order and instrument methods use. Each download
 * command is turned into a chart period, and the terminal's price arrays are read, retrying while
 * they are empty, before each bar is published to the channels. Orders are sent as new tickets or
 * closed by ticket number, and the instrument list comes from the terminal's symbols.sel file for
 * the current server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PriraTor.Plugin.Model;
using PriraTor.Plugin.Import;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Common.Import;

using System.Reactive;
using System.Reactive.Linq;

using System.ComponentModel;
using MT4_Connector;
using SR = MetaTrader4.SR;


namespace PriraTor.MetaTrader4
{
    public class MetaT4 : IDataFeedPlugin
    {
        private ImportContext _ImportContext;
        private IDataFeedChannels _Channels;
        /// <summary>
        /// Stays null until Connect succeeds in calling MT4Connector.GetMT4, so IsConnected and
        /// GetInstrumentList check it first.
        /// </summary>
        MtApi.MtApiClient _MT;
        /// <summary>
        /// Milliseconds to wait between retries in UpdatePriceOfInstrument while the terminal
        /// returns an empty high array.
        /// </summary>
        private const int _RefreshTime = 500;

        /// <summary>
        /// Replaced in Initialize by the deserialized CFD list, which SymbolToInstrument passes to
        /// the CFD lookup.
        /// </summary>
        private BindingList<CFD> CFDConfig = new BindingList<CFD>();
        private System.IDisposable _DownloadSubscription;
        /// <summary>
        /// Stays at this value unless Initialize reads a broker name from the secure container and
        /// loads the broker definitions without error.
        /// </summary>
        private SupportedBroker SBroker = SupportedBroker.I_Do_Not_Use_Any_Of_Supported_Brokers;


        private bool _IsRunning;
        

        private Dictionary<int, int> _PendingTickets = new Dictionary<int, int>();
        private Dictionary<int, int> _OpenPositionsTickets = new Dictionary<int, int>();

        public event EventHandler<EventArgs> PendingOrdersChanged;

        public event EventHandler<EventArgs> OpenPositionsChanged;

        public MetaT4()
        {
        }


        public void Initialize(ImportContext importContext, IDataFeedChannels channels)
        {

            _IsRunning = true;

            _ImportContext = importContext;
            _Channels = channels;

            // The subscription is created before the CFD list and broker are loaded, so a command
            // that arrives at once may find them still at their defaults.
            this._DownloadSubscription = _Channels.DownloadElements
                .Subscribe(OnNextDownloadCommand);

            CFDConfig = MT4Connector.DeserializeCFDs(importContext);

            try
            {
                // Enum.Parse throws on a missing or unknown name, and the catch below then keeps
                // the default broker.
                this.SBroker = (SupportedBroker)Enum.Parse(typeof(SupportedBroker), _ImportContext.SecureContainer.GetData("MT4_N_Supported_Broker"));
                // This load is inside the same try, so if it throws, the broker is reset to the
                // default even when the parse above succeeded.
                MetaTrader4ConnectorImporter.BrokerDefinitions = MetaTrader4ConnectorImporter.LoadBrokerDefinitions();
            }
            catch
            {
                SBroker = SupportedBroker.I_Do_Not_Use_Any_Of_Supported_Brokers;
            }

        }

        public bool SupportsRealTime
        {
            get
            {
                return true;
            }
        }

        public bool Hidden
        {
            get
            {
                return false;
            }
        }

        public bool Connect()
        {
            try
            {
                // The client is stored even if the connection check below returns false, so
                // IsConnected can later report the live state.
                _MT = MT4Connector.GetMT4(_ImportContext);

                return MT4Connector.Connected(_ImportContext);

            }
            catch (Exception ex)
            {
                _ImportContext.FeedbackService.AddStatusText(SR.UnableToConnect, MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(string.Format(SR.ErrorMessage, ex.Message), MessageType.Error);

                return false;

            }
        }

        public void Disconnect()
        {
            // The null check covers Disconnect being called without Initialize having run.
            if (_DownloadSubscription != null)
                _DownloadSubscription.Dispose();

            _IsRunning = false;

        }

        public void CancelOperation()
        {
          
        }

        public string ShortDescription => "MetaTrader 4";

        public string ID => "MetaTrader_4 History";

        public IList<BarSize> SupportedMethods {
            get
            {
                // A new list is built on every get, so callers cannot change the plugin's set of
                // bar sizes.
                return new List<BarSize>
                {
                    BarSize.EOD,
                    BarSize.BarM15,
                    BarSize.BarM5,
                    BarSize.BarH1,
                    BarSize.BarM30,
                    BarSize.BarM1
                };
            }
        }

        public IList<InstrumentType> SupportedAssetCategories
        {
            get
            {
                return new List<InstrumentType>
                {
                    InstrumentType.Stock,
                    InstrumentType.Others,
                    InstrumentType.CFD

                };
            }
        }




        public bool HasSetup
        {
            get
            {
                return true;
            }
        }

        public void ShowSetup()
        {
            MT4Connector.Setup(_ImportContext);
        }

        public void OnNextDownloadCommand(DownloadCommand downloadCommand)
        {
            // Commands that arrive while the terminal is not connected are dropped without any
            // status message.
            if (!MT4Connector.Connected(_ImportContext))
                return;

            try
            {
                int total = UpdatePriceOfInstrument(downloadCommand);
                
                // A count of zero means no bars were published, and it is reported as an error
                // status for that instrument rather than as text.
                if(total > 0)
                    _ImportContext.FeedbackService.AddStatusText(string.Format(SR.ItemsUpdated, downloadCommand.Instrument.Ticker, total), MessageType.Info);
                else
                {
                    var msg = new DataFeedStatusMessage(downloadCommand.Instrument.ID)
                    {
                        Status = ErrorStatus.Error
                    };
                    _Channels.PublishStatus(msg);
                }

            }
            catch (Exception ex)
            {
                _ImportContext.FeedbackService.AddStatusText(string.Format(SR.FailedToUpdateTicker, downloadCommand.Instrument.Ticker), MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);

                // The exception is attached to the status message so that subscribers get the
                // cause as well as the text.
                var msg = new DataFeedStatusMessage(downloadCommand.Instrument.ID, ex.Message, ex)
                {
                    Status = ErrorStatus.Error
                };
                _Channels.PublishStatus(msg);
            }
        }


        private int UpdatePriceOfInstrument(DownloadCommand downloadElement)
        {
            int errorCounter = 0;
            // This starting value is always overwritten by the count below before it is read.
            int total = 1024;

            string symbol = downloadElement.Instrument.Ticker;

            MtApi.ChartPeriod period;

            // Only the six bar sizes listed in SupportedMethods are mapped, and any other size
            // throws, which OnNextDownloadCommand reports as a failure.
            switch (downloadElement.BarSize)
            {
                case BarSize.EOD:
                    period = MtApi.ChartPeriod.PERIOD_D1;
                    break;
                case BarSize.BarM15:
                    period = MtApi.ChartPeriod.PERIOD_M15;
                    break;
                case BarSize.BarM30:
                    period = MtApi.ChartPeriod.PERIOD_M30;
                    break;
                case BarSize.BarH1:
                    period = MtApi.ChartPeriod.PERIOD_H1;
                    break;  
                case BarSize.BarM5:
                    period = MtApi.ChartPeriod.PERIOD_M5;
                    break;
                case BarSize.BarM1:
                    period = MtApi.ChartPeriod.PERIOD_M1;
                    break;
                default:
                    throw new Exception("Unknown bar size");
            }

            var availableTimes = _MT.iTimeArray(symbol, period);


            DateTime? lastAvailableDate = availableTimes.LastOrDefault();

            // Warns when the last time the terminal returns is later than the requested start, and
            // shows that time to the user.
            if (lastAvailableDate.HasValue && lastAvailableDate.Value > downloadElement.StartDate)
            {
                _ImportContext.FeedbackService.AddStatusText(SR.FirstAvailableDate + lastAvailableDate.Value.ToString(), MessageType.Warning);
            }



            // This count only decides the early return: for example, 5 bars with 3 on or after the
            // start give 3, yet the loop below publishes all 5 bars and the method returns 5.
            total = availableTimes.Count(p => p >= downloadElement.StartDate);

            if (total == 0)
            {
                return total;
            }

            List<double> hiArray = new List<double>(_MT.iHighArray(symbol, period));

            // Re-reads the high array while it is empty, for at most 10 rounds counted by
            // errorCounter, sleeping _RefreshTime between rounds.
            while (hiArray.Count == 0 && errorCounter < 10)
            {
                int lastError = _MT.GetLastError();

                // The terminal reports that history is still loading, so the high array is
                // requested again and the round is counted.
                if (lastError == (int)MtApi.MtLastErrors.ERR_HISTORY_WILL_UPDATED)
                {
                    hiArray = new List<double>(_MT.iHighArray(symbol, period)); ;
                    errorCounter++;
                    if (errorCounter > 20)
                        return total;
                }
                else if (lastError == (int)MtApi.MtLastErrors.ERR_SOME_ARRAY_ERROR)
                {
                    // Warns that the symbol looks unknown only after the counter has passed 2, and
                    // this branch does not add to the counter.
                    if (errorCounter > 2)
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format(SR.UnknownTicker, symbol), MessageType.Warning);
                    }
                }
                else
                {
                    // For any other error, the user is told of the failure from the fourth such
                    // round on, and the high array is requested again.
                    errorCounter++;
                    if (errorCounter > 3)
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format(SR.UnableToDownloadData, symbol), MessageType.Error);
                        _ImportContext.FeedbackService.AddStatusText(string.Format(SR.ErrorMessage, _MT.ErrorDescription(lastError)), MessageType.Error);
                        hiArray = new List<double>(_MT.iHighArray(symbol, period)); ;
                    }
                }
                
                System.Threading.Thread.Sleep(_RefreshTime);
            }

            // If no data arrived within the retry limit, the method returns before any bar is published.
            if (hiArray.Count == 0)
                return 0;

            // Every array is indexed by the same i below, so all of them must have at least as
            // many entries as hiArray. Time is read again here rather than reusing availableTimes.
            List<double> lowArray, openArray, closeArray, volumeArray;
            List<DateTime> timeArray;
            // Takes a snapshot of all six arrays and repeats it if the time array has changed by
            // the time the snapshot is compared, so that a new bar arriving mid-read does not mix
            // two states.
            do
            {
                timeArray = new List<DateTime>(_MT.iTimeArray(symbol, period));
                hiArray = new List<double>(_MT.iHighArray(symbol, period));
                lowArray = new List<double>(_MT.iLowArray(symbol, period));
                openArray = new List<double>(_MT.iOpenArray(symbol, period));
                closeArray = new List<double>(_MT.iCloseArray(symbol, period));
                volumeArray = new List<double>(_MT.iVolumeArray(symbol, period));
            } while (!timeArray.SequenceEqual(_MT.iTimeArray(symbol, period)));

            // hiArray sets the count, and the other arrays are read by the same index, so each of
            // them must be at least this long.
            for (int i = 0; i < hiArray.Count; i++)
            {
                HistoricalPrice bar = new HistoricalPrice(timeArray[i],
                                                        downloadElement.BarSize,
                                                        (decimal)openArray[i],
                                                        (decimal)closeArray[i],
                                                        (decimal)hiArray[i],
                                                        (decimal)lowArray[i],
                                                        (decimal)volumeArray[i]
                                                        );

                bar.InstrumentID = downloadElement.Instrument.ID;
                // Only the final bar is flagged: with 3 bars, indices 0 and 1 are false and index
                // 2 is true.
                bar.LastElement = hiArray.Count - 1 == i;

                _Channels.PublishHistorical(bar);
            }

            return hiArray.Count;
        }



        public void Dispose()
        {
            _IsRunning = false;
        }

        public bool IsConnected
        {
            get
            {
                // Returns false before Connect has created the client, instead of calling through
                // a null reference.
                if (_MT == null)
                    return false;

                return _MT.IsConnected();
            }
        }

        public bool SupportTrading
        {
            get
            {
                return true;
            }
        }

        public OrderResult SendOrder(Order order)
        {

            // A New order opens a ticket, and any other direction is treated as closing the ticket
            // held in TransactionID.
            if (order.Direction == OrderDirection.New)
            {

                // Decimal fields are cast to double for the API, and ConverToMT4Op throws
                // NotSupportedException for unmapped sides or types, which is not caught here.
                int ticket = _MT.OrderSend(order.Instrument.Ticker,
                                ConverToMT4Op(order.OrderType, order.Side),
                                (double)order.Shares,
                                (double)order.Price,
                                order.Slippage,
                                (double)order.StopPrice,
                                (double)order.TargetPrice);

                // A ticket of -1 marks failure, and the terminal's last error code is turned into
                // a readable message for the result.
                if (ticket == -1)
                {
                    int lastError = _MT.GetLastError();
                    string message = _MT.ErrorDescription(lastError);

                    OrderResult orderResult = new OrderResult
                    {
                        Success = false,
                        Message = message,
                        Order = order
                    };
                    return orderResult;
                }

                OrderResult orderResultSucc = new OrderResult
                {
                    TransactionID = ticket.ToString(),
                    Success = true,
                    Order = order
                };
                return orderResultSucc;

            }
            else
            {

                int ticket;
                // A TransactionID that is not an integer yields a failed result without calling
                // the terminal.
                if (Int32.TryParse(order.TransactionID, out ticket))
                {

                    // The close uses the order's shares and price, so a share count smaller than
                    // the position asks the terminal to close only that much.
                    if (_MT.OrderClose(ticket, (double)order.Shares, (double)order.Price, order.Slippage))
                    {
                        OrderResult orderResult = new OrderResult
                        {
                            Success = true,
                            Order = order
                        };
                        return orderResult;
                    }
                    else
                    {

                        int lastError = _MT.GetLastError();
                        string message = _MT.ErrorDescription(lastError);

                        OrderResult orderResult = new OrderResult
                        {
                            Success = false,
                            Message = message,
                            Order = order
                        };
                        return orderResult;
                    }

                }
                else
                {

                    OrderResult orderResult = new OrderResult
                    {
                        Success = false,
                        Message = "Unable to parse ticket",
                        Order = order
                    };
                    return orderResult;

                }
            }
        }




        public Instrument[] GetInstrumentList()
        {

            // Returns null, not an empty array, when there is no client or it is not connected.
            if (_MT == null)
            {
                return null;
            }

            if (_MT.IsConnected())
            {
                string path = this._MT.TerminalPath();
                string server = this._MT.AccountServer();
                // Builds <terminal path>/history/<server name>, and LoadInstruments adds
                // symbols.sel to it.
                string filePath = System.IO.Path.Combine(System.IO.Path.Combine(path, "history"), server);

                // ToArray runs the lazy iterator, so the file is read and every symbol is
                // converted here.
                return LoadInstruments(filePath).ToArray();
            }
            return null;
        }



        private MtApi.TradeOperation ConverToMT4Op(OrderType type, Side side)
        {
            // Maps the three supported order types for each side to MT4 operations, and any other
            // type or side throws NotSupportedException.
            if (side == Side.Buy)
            {
                if (type == OrderType.Limit)
                {
                    return MtApi.TradeOperation.OP_BUYLIMIT;
                }
                if (type == OrderType.Market)
                {
                    return MtApi.TradeOperation.OP_BUY;
                }
                if (type == OrderType.Stop)
                {
                    return MtApi.TradeOperation.OP_BUYSTOP;
                }
                throw new NotSupportedException("Not supported order type");
            }
            else if (side == Side.Sell)
            {
                if (type == OrderType.Limit)
                {
                    return MtApi.TradeOperation.OP_SELLLIMIT;
                }
                if (type == OrderType.Market)
                {
                    return MtApi.TradeOperation.OP_SELL;
                }
                if (type == OrderType.Stop)
                {
                    return MtApi.TradeOperation.OP_SELLSTOP;
                }
                throw new NotSupportedException("Not supported order type");
            }

            throw new NotSupportedException("Not supported side");

        }


        /// <summary>
        /// Inverse of ConverToMT4Op for the six pending and market operations, and any other
        /// operation throws.
        /// </summary>
        private void ConvertFromMT4OP(MtApi.TradeOperation op, out OrderType type, out Side side)
        {
            if (op == MtApi.TradeOperation.OP_BUY)
            {
                type = OrderType.Market;
                side = Side.Buy;
                return;
            }
            if (op == MtApi.TradeOperation.OP_BUYLIMIT)
            {
                type = OrderType.Limit;
                side = Side.Buy;
                return;
            }
            if (op == MtApi.TradeOperation.OP_BUYSTOP)
            {
                type = OrderType.Stop;
                side = Side.Buy;
                return;
            }
            if (op == MtApi.TradeOperation.OP_SELL)
            {
                type = OrderType.Market;
                side = Side.Sell;
                return;
            }
            if (op == MtApi.TradeOperation.OP_SELLLIMIT)
            {
                type = OrderType.Limit;
                side = Side.Sell;
                return;
            }
            if (op == MtApi.TradeOperation.OP_SELLSTOP)
            {
                type = OrderType.Stop;
                side = Side.Sell;
                return;
            }
            throw new NotSupportedException();
        }


        private IEnumerable<Instrument> LoadInstruments(string path)
        {

            List<string> instruments = new List<string>();

            int pointer = 0;
            // The whole file is read at once, and a missing file throws from here when the caller
            // enumerates.
            byte[] data = System.IO.File.ReadAllBytes(System.IO.Path.Combine(path, "symbols.sel"));

            // Skips a 4-byte header before the first record.
            pointer += 4;

            // The loop body runs only while records remain after the header.
            while (pointer < data.Length)
            {
                // The symbol name is read from the first 12 bytes of each record as ASCII and cut
                // at the first zero byte.
                string symbolString = System.Text.Encoding.ASCII.GetString(CopyBytes(data, pointer, 12));

                string symbol = symbolString.Substring(0, symbolString.IndexOf("\0"));

                // Each record takes 128 bytes: a 260-byte file gives records at offsets 4 and 132,
                // and the loop stops at 260 after two symbols.
                pointer += 128;

                yield return SymbolToInstrument(symbol);

            }

        }

        /// <summary>
        /// Copies lenght bytes starting at start into a new array, and throws if the range passes
        /// the end of orig.
        /// </summary>
        private byte[] CopyBytes(byte[] orig, int start, int lenght)
        {
            byte[] newBytes = new byte[lenght];

            for (int i = start; i < start + lenght; i++)
            {
                newBytes[i - start] = orig[i];
            }
            return newBytes;
        }

        private Instrument SymbolToInstrument(string symbol)
        {
            // The base currency is read from the database for every symbol and is used only when
            // no CFD definition matches.
            var baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();


            var type = InstrumentType.Others;
            string currency;

            CFD CurrencyInfo;
            decimal contractSize = 1M;

            // A CFD definition found for this ticker, broker and CFD list sets the currency and
            // contract size, and marks the instrument as a CFD.
            if (MetaTrader4ConnectorImporter.GetCFDDefinitionByTicker(symbol, SBroker, CFDConfig, out CurrencyInfo))
            {
                currency = CurrencyInfo.Currency;
                contractSize = CurrencyInfo.Multiplier;
                type = InstrumentType.CFD;
            }
            else
            {
                // Without a CFD match, the currency and instrument type are derived from the
                // symbol, and the multiplier stays 1.
                currency = MetaTrader4ConnectorImporter.GetCurrency(symbol,baseCurrency);
                type = MetaTrader4ConnectorImporter.GetTradeType(symbol);
            }


            // A CFD definition supplies the multiplier, as in the importers; any other symbol gets 1.
            return new Instrument()
            {
                Ticker = symbol,
                Multiplier = contractSize,
                UnderlyingSymbol = symbol,
                Type = type,
                Currency = currency
            };
        }


    }
}
