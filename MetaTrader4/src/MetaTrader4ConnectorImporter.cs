/*
 * Imports an account statement straight from a running MetaTrader 4 terminal through an MtApi
 * client, instead of from an exported report. Initialize loads the stored broker choice and the
 * user's CFD table, and DoImport then makes sure setup has run, connects, and fills one Statement.
 * Account data comes first, then closed history orders are turned into open/close trade pairs,
 * cash movements and stop/limit orders, and live orders into open positions. The static helpers
 * shared by both trade parsers decide the currency, instrument type, contract size, ticker and
 * conversion rate. They rely on the SBroker, CFDConfig and BrokerDefinitions state that Initialize
 * sets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MetaTrader4;
using MT4_Connector;
using MtApi;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using static PriraTor.Plugin.Model.Statement;
using Order = PriraTor.Plugin.Model.Statement.Order;

namespace PriraTor.MetaTrader4
{
    /// <summary>
    /// Import plugin whose single enabled button runs a live import. The instance keeps the import
    /// context and broker settings between Initialize and DoImport.
    /// </summary>
    public class MetaTrader4ConnectorImporter : IImportPlugin
    {
        #region Member Variables

        /// <summary>
        /// Set by Initialize and replaced again by DoImport. The parsers use it for feedback
        /// messages, and the helpers use it for database lookups of base currency and conversion
        /// rates.
        /// </summary>
        protected ImportContext _ImportContext;

        #endregion

        #region Destruct

        public void Destruct()
        {
        }

        #endregion

        #region IImportPlugin

        public string ShortDescription => "MetaTrader4 Direct Connector";

        public string ID => "MT4DirectConn";

        /// <summary>
        /// Shows the configured broker's enum name as the button label when a supported broker is
        /// stored, otherwise a generic label.
        /// </summary>
        public string FirstButtonText => SBroker != SupportedBroker.Unsupported ? SBroker.ToString() : "MetaTrader 4";

        public string SecondButtonText => "";

        public string ThirdButtonText => "";

        public bool FirstButtonEnabled => true;

        public bool SecondButtonEnabled => false;

        public bool ThirdButtonEnabled => false;

        public bool HasSetup => true;

        bool IImportPlugin.Hidden => false;

        public void ShowSetup()
        {
            // Opens the connector's setup dialog, which works against the same secure container
            // that Initialize and DoImport read from.
            MT4Connector.Setup(_ImportContext);
        }

        /// <summary>
        /// Must run before DoImport so that CFDConfig, SBroker and BrokerDefinitions are filled.
        /// Any failure while reading or parsing the stored broker falls back to Unsupported.
        /// </summary>
        public void Initialize(ImportContext importContext)
        {
            _ImportContext = importContext;
            // User-defined CFD table; GetCFDDefinitionByTicker consults it only when the broker is
            // Unsupported.
            CFDConfig = MT4Connector.DeserializeCFDs(importContext);

            try
            {
                // The stored value is an enum name or number in text form; an empty or blank value
                // means no supported broker was chosen.
                var brokerInt = _ImportContext.SecureContainer.GetData("MT4_N_Supported_Broker");
                if (string.IsNullOrWhiteSpace(brokerInt))
                    SBroker = SupportedBroker.Unsupported;
                else
                {
                    // Enum.Parse throws on an unknown name, which the catch below turns into
                    // Unsupported. The embedded per-broker tables are loaded only for a known
                    // broker and replace the static dictionary shared by all instances.
                    SBroker = (SupportedBroker)Enum.Parse(typeof(SupportedBroker), brokerInt);
                    BrokerDefinitions = LoadBrokerDefinitions();
                }
            }
            catch
            {
                SBroker = SupportedBroker.Unsupported;
            }
        }

        /// <summary>
        /// Returns an empty list when setup is declined or the terminal cannot be reached,
        /// otherwise a list holding exactly one Statement.
        /// </summary>
        public List<Statement> DoImport(ImportContext importContext, ImportButton button)
        {
            var res = importContext.SecureContainer.GetData("MT4_N_SetupFinished_Once");
            var result = false;
            // A missing or unparsable flag leaves result false, so the first import always goes
            // through setup.
            bool.TryParse(res, out result);

            _ImportContext = importContext;

            var statementList = new List<Statement>();

            if (!result)
            {
                _ImportContext.FeedbackService.ShowMessage(SR.RunSetupFirst);
                // The setup result replaces the flag, so a cancelled setup ends the import with no
                // statement.
                result = MT4Connector.Setup(_ImportContext);
            }

            if (result)
            {
                var statement = new Statement { HasFXTrades = true };
                // HasFXTrades is set before any order is read, so the statement is marked as
                // holding FX trades even if the account has none.
                var mt4 = MT4Connector.GetMT4(importContext);

                if (mt4 == null || mt4.ConnectionState == MtConnectionState.Failed)
                {
                    _ImportContext.FeedbackService.AddStatusText(SR.UnableToConnect, MessageType.Error);
                    return statementList;
                }

                // Polls at most four times, 500 ms apart, so about two seconds. If the terminal is
                // still not connected after that, the import carries on anyway.
                for (var i = 0; i < 4; i++)
                {
                    // hold off until connected
                    if (mt4.ConnectionState == MtConnectionState.Connected)
                    {
                        break;
                    }

                    Thread.Sleep(500);
                }

                if (mt4 != null)
                {
                    // Account data must load first: the trade parsers read BaseCurrency and
                    // EndDate from the statement.
                    LoadAccountInformation(statement, mt4);
                    LoadClosedTransactionsPart(statement, mt4);
                    statementList.Add(statement);
                }
            }

            return statementList;
        }

        private void LoadAccountInformation(Statement statement, MtApiClient mt4)
        {
            // The account currency becomes the statement's base currency. Every trade whose
            // derived currency differs from it gets a currency rate recorded.
            statement.BaseCurrency = mt4.AccountCurrency();
            statement.AccountID = mt4.AccountNumber().ToString();
            statement.EndDate = DateTime.Now;
            // Equity is taken once, at the moment of import, as a single point dated EndDate.
            statement.TotalEquity.Add(new DateAndValue(statement.EndDate, (decimal)mt4.AccountEquity()));
        }

        /// <summary>
        /// Reads two order lists from the terminal: the history pool first, then the live trade
        /// pool. Closed trades are converted before balance entries, and both before open
        /// positions.
        /// </summary>
        private void LoadClosedTransactionsPart(Statement statement, MtApiClient mt4)
        {
            var transactions = new List<Transaction>();

            var ordersCount = mt4.OrdersHistoryTotal();
            for (var i = 0; i < ordersCount; i++)
            {
                // A position that fails to select is retried up to three times with 500 ms pauses.
                // After three failures it is skipped with no message.
                for (int ii = 0; ii < 3; ii++)
                {
                    if (mt4.OrderSelect(i, OrderSelectMode.SELECT_BY_POS, OrderSelectSource.MODE_HISTORY))
                    {
                        // The order is read again by position after a successful select, so
                        // OrderSelect acts only as a readiness check.
                        var mtOrder = mt4.GetOrder(i, OrderSelectMode.SELECT_BY_POS, OrderSelectSource.MODE_HISTORY);
                        try
                        {
                            var t = new Transaction
                            {
                                Ticket = mtOrder.Ticket,
                                OpenDateTime = mtOrder.OpenTime,
                                CloseDateTime = mtOrder.CloseTime,
                                Type = mtOrder.Operation,
                                Size = (decimal)mtOrder.Lots,
                                Item = mtOrder.Symbol,
                                OpenPrice = (decimal)mtOrder.OpenPrice,
                                SL = (decimal)mtOrder.StopLoss,
                                TP = (decimal)mtOrder.TakeProfit,
                                ClosePrice = (decimal)mtOrder.ClosePrice,
                                Commission = (decimal)mtOrder.Commission,
                                Profit = (decimal)mtOrder.Profit,
                                Swap = (decimal)mtOrder.Swap,
                                Note = mtOrder.Comment,
                                MagicNumer = mtOrder.MagicNumber
                            };

                            // Orders whose comment contains "cancelled" are dropped. The break
                            // leaves the retry loop, so the order is neither added nor retried.
                            if (t.Note.Contains("cancelled"))
                                break;

                            transactions.Add(t);
                        }
                        catch (Exception e)
                        {
                            // A mapping failure costs only this order and is reported as a
                            // warning; the loop goes on with the next position.
                            _ImportContext.FeedbackService.AddStatusText(
                                string.Format(SR.UnableToParseLine, e.Message),
                                MessageType.Warning);
                        }
                        break;
                    }
                    Thread.Sleep(500);
                }
            }

            // Both market and pending buy/sell types count as closed trades. Any other operation
            // type is ignored here unless it is balance or credit.
            foreach (var closedT in transactions.Where(closedT =>
                  closedT.Type == TradeOperation.OP_BUY || closedT.Type == TradeOperation.OP_BUYLIMIT
               || closedT.Type == TradeOperation.OP_BUYSTOP || closedT.Type == TradeOperation.OP_SELL
               || closedT.Type == TradeOperation.OP_SELLLIMIT || closedT.Type == TradeOperation.OP_SELLSTOP))
            {
                ParseClosedTradeLine(statement, closedT);
            }

            // Balance and credit operations carry their amount in Profit and become cash
            // transactions.
            foreach (var closedT in transactions.Where(closedT =>
                closedT.Type == TradeOperation.OP_BALANCE || closedT.Type == TradeOperation.OP_CREDIT))
            {
                ParseBalanceLine(statement, closedT);
            }

            var openTransactions = new List<Transaction>();

            ordersCount = mt4.OrdersTotal();
            for (var i = 0; i < ordersCount; i++)
            {
                for (var ii = 0; ii < 3; ii++)
                {
                    // Same three-attempt retry as for history, but selecting from the live trade
                    // pool.
                    if (mt4.OrderSelect(i, OrderSelectMode.SELECT_BY_POS))
                    {
                        var mtOrder = mt4.GetOrder(i, OrderSelectMode.SELECT_BY_POS, OrderSelectSource.MODE_TRADES);
                        try
                        {
                            var t = new Transaction
                            {
                                Ticket = mtOrder.Ticket,
                                OpenDateTime = mtOrder.OpenTime,
                                CloseDateTime = mtOrder.CloseTime,
                                Type = mtOrder.Operation,
                                Size = (decimal)mtOrder.Lots,
                                Item = mtOrder.Symbol,
                                OpenPrice = (decimal)mtOrder.OpenPrice,
                                SL = (decimal)mtOrder.StopLoss,
                                TP = (decimal)mtOrder.TakeProfit,
                                ClosePrice = (decimal)mtOrder.ClosePrice,
                                Commission = (decimal)mtOrder.Commission,
                                Profit = (decimal)mtOrder.Profit,
                                Swap = (decimal)mtOrder.Swap,
                                Note = mtOrder.Comment,
                                MagicNumer = mtOrder.MagicNumber
                            };

                            if (t.Note.Contains("cancelled"))
                                break;

                            openTransactions.Add(t);
                        }
                        catch (Exception e)
                        {
                            _ImportContext.FeedbackService.AddStatusText(
                                string.Format(SR.UnableToParseLine, e.Message),
                                MessageType.Warning);
                        }
                        break;
                    }
                    Thread.Sleep(500);
                }
            }

            // Only filled market positions become open trades; pending buy/sell orders in the live
            // pool are read but not converted.
            foreach (var openT in openTransactions.Where(openT =>
                  openT.Type == TradeOperation.OP_BUY || openT.Type == TradeOperation.OP_SELL))
            {
                ParseOpenTradeLine(statement, openT);
            }
        }

        /// <summary>
        /// Turns one closed MT4 order into an opening trade, a closing trade and, where present, a
        /// swap cash entry, a tax cash entry, a stop order and a target order. Any exception drops
        /// the whole order and reports it as an error.
        /// </summary>
        private void ParseClosedTradeLine(Statement statement, Transaction transaction)
        {
            try
            {
                var multiplier = 1m;
                var tags = new List<string>();

                var ticket = transaction.Ticket.ToString();

                var note = transaction.Note;
                // A comment wrapped in brackets is treated as a tag list separated by semicolons,
                // without its brackets, and is not kept as a note.
                if (note != string.Empty && note.StartsWith("[") && note.EndsWith("]"))
                {
                    // Example: "[scalp;news]" gives the tags "scalp" and "news". Trim removes
                    // every leading and trailing bracket character.
                    tags.AddRange(note.Trim('[', ']').Split(';'));
                    note = string.Empty;
                }

                var openDateTime = transaction.OpenDateTime;
                // Default contract size for FX: one lot counts as 100000 units unless a CFD
                // definition or the price-derived factor below replaces it.
                var multiplierMT = 100000m;

                var quantity = transaction.Size;
                // Sell-side types make the quantity negative, so the sign of quantity carries the
                // trade direction from here on.
                if (transaction.Type == TradeOperation.OP_SELL ||
                    transaction.Type == TradeOperation.OP_SELLLIMIT ||
                    transaction.Type == TradeOperation.OP_SELLSTOP)
                    quantity = -quantity;

                var ticker = transaction.Item;

                if (SBroker == SupportedBroker.Unsupported)
                {
                    // For an unsupported broker one trailing "." and then one trailing "#" are
                    // removed, in that order. Example: "EURUSD#." becomes "EURUSD#" and then
                    // "EURUSD".
                    if (ticker.EndsWith("."))
                        ticker = ticker.Remove(ticker.Length - 1);

                    if (ticker.EndsWith("#"))
                        ticker = ticker.Remove(ticker.Length - 1);
                }

                // Brokers with a registered formatter rewrite the ticker before the CFD lookup, so
                // definitions must use the formatted form.
                if (BrokerDefinitionHandler.TickerFormatter.TryGetValue(SBroker, out var formatter))
                {
                    ticker = formatter(ticker);
                }

                var currency = statement.BaseCurrency;
                var tradeType = InstrumentType.FX;

                // A matching CFD definition fixes the currency and multiplier, and sets the lot
                // factor to 1, so quantity stays in raw lots.
                if (GetCFDDefinitionByTicker(ticker, SBroker, CFDConfig, out var cfd))
                {
                    currency = cfd.Currency;
                    multiplier = cfd.Multiplier;
                    tradeType = InstrumentType.CFD;
                    multiplierMT = 1;
                }
                else
                {
                    // Without a definition the currency and the FX/CFD type are guessed from the
                    // ticker's letters, and the multiplier stays 1.
                    currency = GetCurrency(ticker, statement.BaseCurrency);
                    tradeType = GetTradeType(ticker);
                    multiplier = 1m;
                }

                var entryPrice = transaction.OpenPrice;
                var stopPrice = transaction.SL;
                var targetPrice = transaction.TP;

                var exitTime = transaction.CloseDateTime;
                var exitPrice = transaction.ClosePrice;

                var commission = transaction.Commission;
                var taxes = transaction.Taxes;

                var swaps = transaction.Swap;
                var profit = transaction.Profit;

                // Price move of the trade, used both to derive a contract size and in the
                // conversion rate.
                var symbol = exitPrice - entryPrice;

                // Only non-FX symbols with no CFD definition get a contract size derived from the
                // result. Example: profit 200 over a move from 100 to 110 gives a factor of 20.
                if (symbol != decimal.Zero && tradeType != InstrumentType.FX && !GetCFDDefinitionByTicker(ticker, SBroker, CFDConfig, out cfd))
                {
                    multiplierMT = Math.Abs(profit / symbol);
                }

                // Example: 0.5 lots of a sold FX pair become -0.5 × 100000 = -50000 units.
                quantity *= multiplierMT;

                // Runs after the CFD lookup and currency guess, so those still see the full ticker
                // even if this shortens a nine-letter symbol.
                ticker = GetTicker(ticker, _ImportContext);

                // Derived from this trade's own profit so that the recorded P/L matches MT4. See
                // CalculateConversionRate for the formula and a worked example.
                var conversionRate = CalculateConversionRate(entryPrice, exitPrice, profit, quantity, currency, multiplier, _ImportContext);

                if (currency != statement.BaseCurrency)
                {
                    // Conversion rate for this trade
                    statement.SetCurrencyRate(openDateTime, currency, conversionRate);
                }

                // The opening leg takes half the commission and the closing leg the other half.
                // The transaction ID is the ticket plus "_buy" or "_sell" from the sign of the
                // quantity, so the two legs of one ticket get different IDs.
                var trade1 = new Trade(openDateTime, ticker, ticker, quantity, multiplier,
                    entryPrice, currency, tradeType, "OTC", commission / 2, note, ticket + (quantity > decimal.Zero ? "_buy" : "_sell"))
                {
                    DownloadSymbol = transaction.Item,
                    InitialStop = stopPrice,
                    InitialTarget = targetPrice
                };

                trade1.Tags.AddRange(tags);
                trade1.OpenCloseIndicator = Trade.OpenClose.OpenTrade;
                trade1.Temporary = false;
                trade1.ConversionRate = conversionRate;

                // A non-zero magic number, which identifies the expert advisor in MT4, is kept as
                // an extra tag on the opening trade only.
                if (transaction.MagicNumer != 0)
                {
                    trade1.Tags.Add(transaction.MagicNumer.ToString());
                }

                // Add one second to closetimeof transaction to prevent errors
                if (openDateTime == exitTime)
                    exitTime = exitTime.AddSeconds(1);

                if (currency != statement.BaseCurrency)
                {
                    // Conversion rate for this trade
                    statement.SetCurrencyRate(exitTime, currency, conversionRate);
                }

                // The closing leg has the opposite quantity and is tied to the opening leg through
                // OpenTransactionID. It carries no stop or target.
                var trade2 = new Trade(exitTime, ticker, ticker, quantity * decimal.MinusOne, multiplier,
                    exitPrice, currency, tradeType, "OTC", commission / 2, note, ticket + (quantity * decimal.MinusOne > decimal.Zero ? "_buy" : "_sell"))
                {
                    DownloadSymbol = transaction.Item
                };
                trade2.Tags.AddRange(tags);
                trade2.OpenTransactionID = trade1.TransactionID;
                trade2.OpenCloseIndicator = Trade.OpenClose.CloseTrade;
                trade2.Temporary = false;
                trade2.ConversionRate = conversionRate;

                statement.Trades.Add(trade1);
                statement.Trades.Add(trade2);

                if (swaps != decimal.Zero)
                {
                    // Swap is booked on the exit date as a dividend-type cash entry. It is divided
                    // by the rate to turn the account-currency amount into the trade currency, and
                    // it is linked to the opening trade one tick after that trade's date.
                    var cashTransaction = new CashTransaction(exitTime, swaps / conversionRate,
                        CashTransactionType.Dividend, "Swap: " + ticker,
                        currency, conversionRate, false, trade1.UniqueTickerID, trade1.Date.AddTicks(1), trade1.TransactionID);
                    statement.CashTransactions.Add(cashTransaction);
                }

                if (taxes != decimal.Zero)
                {
                    // Taxes follow the same conversion and linking as swaps, but as a Tax entry.
                    var cashTransaction = new CashTransaction(exitTime, taxes / conversionRate,
                        CashTransactionType.Tax, "Tax: " + ticker, currency, conversionRate, false,
                        trade1.UniqueTickerID, trade1.Date.AddTicks(1), trade1.TransactionID);
                    statement.CashTransactions.Add(cashTransaction);
                }

                if (stopPrice != decimal.Zero)
                {
                    // A non-zero stop loss becomes a stop order sized like the opening trade. It
                    // is valid until the exit time and linked to the opening trade.
                    var order = new Order(openDateTime, ticker, ticker, quantity, multiplier, currency,
                        tradeType, "OTC", DateTime.MinValue, OptionType.Unknown,
                        decimal.Zero, ticket + "_stop", Order.OrdrType.Stop, stopPrice, exitTime, trade1.TransactionID);
                    statement.Orders.Add(order);
                }

                if (targetPrice != decimal.Zero)
                {
                    // A non-zero take profit becomes a limit order with the same sizing, expiry
                    // and link as the stop order.
                    var order = new Order(openDateTime, ticker, ticker, quantity, multiplier, currency,
                        tradeType, "OTC", DateTime.MinValue, OptionType.Unknown,
                        decimal.Zero, ticket + "_target", Order.OrdrType.Limit, targetPrice, exitTime, trade1.TransactionID);
                    statement.Orders.Add(order);
                }
            }
            catch (Exception e)
            {
                // The exception text is reported separately from the generic parse message, which
                // gets an empty line reference here.
                _ImportContext.FeedbackService.AddStatusText(String.Format(SR.UnableToParseLine, ""), MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(String.Format(SR.Message, e.Message), MessageType.Error);
            }
        }

        /// <summary>
        /// Turns a balance or credit operation into a cash transaction in the base currency at a
        /// fixed rate of 1. Errors are reported with the ticket number.
        /// </summary>
        private void ParseBalanceLine(Statement statement, Transaction transaction)
        {
            var conversionRate = 1;

            try
            {
                var ticket = transaction.Ticket.ToString();
                var openDateTime = transaction.OpenDateTime;
                var value = transaction.Profit;

                var type = CashTransactionType.Deposit;

                if (transaction.Type == TradeOperation.OP_BALANCE)
                {
                    // A zero amount is not positive and so is booked as a withdrawal.
                    if (value > decimal.Zero)
                    {
                        type = CashTransactionType.Deposit;
                    }
                    else
                    {
                        type = CashTransactionType.Withdrawal;
                    }

                    var cashTransaction = new CashTransaction(openDateTime, value, type, "", statement.BaseCurrency, conversionRate);
                    statement.CashTransactions.Add(cashTransaction);
                }

                if (transaction.Type == TradeOperation.OP_CREDIT)
                {
                    // Credit operations are always credit-facility entries, whatever the sign of
                    // the amount.
                    type = CashTransactionType.CreditFacility;
                    var cashTransaction = new CashTransaction(openDateTime, value, type, "", statement.BaseCurrency, conversionRate);
                    statement.CashTransactions.Add(cashTransaction);
                }
            }
            catch
            {
                _ImportContext.FeedbackService.AddStatusText(String.Format(SR.UnableToParseLine, transaction.Ticket), MessageType.Error);
            }
        }

        /// <summary>
        /// Follows the same steps as ParseClosedTradeLine for tags, ticker, currency, contract size
        /// and conversion rate, but produces only a temporary opening trade plus a price point. Any
        /// failure drops the position and reports its ticket.
        /// </summary>
        private void ParseOpenTradeLine(Statement statement, Transaction transaction)
        {
            try
            {
                var multiplier = 1m;
                var tags = new List<string>();

                var ticket = transaction.Ticket.ToString();

                var note = transaction.Note;
                if (note != string.Empty && note.StartsWith("[") && note.EndsWith("]"))
                {
                    tags.AddRange(note.Trim('[', ']').Split(';'));
                    note = string.Empty;
                }

                var openDateTime = transaction.OpenDateTime;
                var multiplierMT = 100000m;

                var quantity = transaction.Size;
                if (transaction.Type == TradeOperation.OP_SELL ||
                    transaction.Type == TradeOperation.OP_SELLLIMIT ||
                    transaction.Type == TradeOperation.OP_SELLSTOP)
                    quantity = -quantity;

                var ticker = transaction.Item;

                if (SBroker == SupportedBroker.Unsupported)
                {
                    if (ticker.EndsWith("."))
                        ticker = ticker.Remove(ticker.Length - 1);

                    if (ticker.EndsWith("#"))
                        ticker = ticker.Remove(ticker.Length - 1);
                }

                if (BrokerDefinitionHandler.TickerFormatter.TryGetValue(SBroker, out var formatter))
                    ticker = formatter(ticker);

                var currency = statement.BaseCurrency;
                var tradeType = InstrumentType.FX;

                CFD cfd = null;
                if (GetCFDDefinitionByTicker(ticker, SBroker, CFDConfig, out cfd))
                {
                    currency = cfd.Currency;
                    multiplier = cfd.Multiplier;
                    tradeType = InstrumentType.CFD;
                    multiplierMT = 1;
                }
                else
                {
                    currency = GetCurrency(ticker, statement.BaseCurrency);
                    tradeType = GetTradeType(ticker);
                    multiplier = 1m;
                }

                var entryPrice = transaction.OpenPrice;
                var stopPrice = transaction.SL;
                var targetPrice = transaction.TP;

                var exitPrice = transaction.ClosePrice;

                var commission = transaction.Commission;
                var taxes = transaction.Taxes;

                var swaps = transaction.Swap;
                var profit = transaction.Profit;

                // Price move from entry to the order's close price; it feeds the contract-size
                // factor and the conversion rate just as for closed trades.
                var symbol = exitPrice - entryPrice;

                if (symbol != decimal.Zero && tradeType != InstrumentType.FX && !GetCFDDefinitionByTicker(ticker, SBroker, CFDConfig, out cfd))
                {
                    multiplierMT = Math.Abs(profit / symbol);
                }

                quantity *= multiplierMT;

                ticker = GetTicker(ticker, _ImportContext);

                var conversionRate = CalculateConversionRate(entryPrice, exitPrice, profit, quantity, currency, multiplier, _ImportContext);

                if (currency != statement.BaseCurrency)
                {
                    // Conversion rate for this trade
                    statement.SetCurrencyRate(openDateTime, currency, conversionRate);
                }

                // The full commission goes on this one trade, because there is no closing leg to
                // share it with.
                var trade1 = new Trade(openDateTime, ticker, ticker, quantity, multiplier,
                    entryPrice, currency, tradeType, "OTC", commission, note, ticket + (quantity > decimal.Zero ? "_buy" : "_sell"));

                trade1.InitialStop = stopPrice;
                trade1.InitialTarget = targetPrice;

                trade1.Tags.AddRange(tags);
                // Marked temporary, unlike closed-trade legs, since the position is still open at
                // import time.
                trade1.Temporary = true;
                trade1.ConversionRate = conversionRate;
                if (transaction.MagicNumer != 0)
                {
                    trade1.Tags.Add(transaction.MagicNumer.ToString());
                }

                statement.Trades.Add(trade1);

                // Records the order's close price as the instrument's price at the statement end
                // date, under the ticket number, with the same conversion rate.
                var instrumentPrice = new InstrumentPrice(statement.EndDate, ticker, ticker, multiplier, currency, tradeType, DateTime.MinValue, OptionType.Unknown, decimal.Zero, ticket, exitPrice, conversionRate, ticker);
                statement.InstrumentPrices.Add(instrumentPrice);

                if (swaps != decimal.Zero)
                {
                    // Swap and tax entries for open positions are dated at the statement end date
                    // rather than an exit time, and they pass true where closed trades pass false.
                    var cashTransaction = new CashTransaction(statement.EndDate, swaps / conversionRate,
                        CashTransactionType.Dividend, "Swap: " + ticker,
                        currency, conversionRate, true, trade1.UniqueTickerID, trade1.Date.AddTicks(1), trade1.TransactionID);
                    statement.CashTransactions.Add(cashTransaction);
                }

                if (taxes != decimal.Zero)
                {
                    var cashTransaction = new CashTransaction(statement.EndDate, taxes / conversionRate,
                        CashTransactionType.Tax, "Tax: " + ticker, currency, conversionRate, true,
                        trade1.UniqueTickerID, trade1.Date.AddTicks(1), trade1.TransactionID);
                    statement.CashTransactions.Add(cashTransaction);
                }

                if (stopPrice != decimal.Zero)
                {
                    // Stop and target orders of open positions never expire: their end time is
                    // DateTime.MaxValue.
                    var order = new Order(openDateTime, ticker, ticker, quantity, multiplier, currency,
                        tradeType, "OTC", DateTime.MinValue, OptionType.Unknown,
                        decimal.Zero, ticket + "_stop", Order.OrdrType.Stop, stopPrice, DateTime.MaxValue, trade1.TransactionID);
                    statement.Orders.Add(order);
                }

                if (targetPrice != decimal.Zero)
                {
                    var order = new Order(openDateTime, ticker, ticker, quantity, multiplier, currency,
                        tradeType, "OTC", DateTime.MinValue, OptionType.Unknown,
                        decimal.Zero, ticket + "_target", Order.OrdrType.Limit, targetPrice, DateTime.MaxValue, trade1.TransactionID);
                    statement.Orders.Add(order);
                }
            }
            catch
            {
                _ImportContext.FeedbackService.AddStatusText(String.Format(SR.UnableToParseLine, transaction.Ticket.ToString()), MessageType.Error);
            }
        }

        /// <summary>
        /// Reads equity and margin from an HTML table row four siblings after the given node,
        /// parsing in en-US format after removing spaces. Any failure reports a summary parse
        /// error.
        /// </summary>
        private void ParseSummary(Statement statement, HtmlAgilityPack.HtmlNode position)
        {
            try
            {
                var node = position.NextSibling.NextSibling.NextSibling.NextSibling;
                // Equity
                var value = decimal.Parse(node.ChildNodes[7].InnerText.Replace(" ", ""), _CultureUS);
                statement.TotalEquity.Add(new DateAndValue(statement.EndDate, value));

                // Margin
                var margin = decimal.Parse(node.ChildNodes[11].InnerText.Replace(" ", ""), _CultureUS);
                // The statement's Margin field is set to equity minus the parsed margin cell.
                statement.Margin = value - margin;
            }
            catch
            {
                _ImportContext.FeedbackService.AddStatusText(
                    SR.ErrorDuringParsingSummary,
                    MessageType.Error);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Six-letter tickers take letters 4–6 as the currency. Nine-letter tickers take letters
        /// 4–6 and ignore the rest. The letters are used only if they form a known ISO currency
        /// code, and any other length or unknown code gives the base currency. Example: "eurusd"
        /// gives "USD".
        /// </summary>
        internal static string GetCurrency(string ticker, string baseCurrency)
        {
            if (ticker.Length == 6)
            {
                var currency = ticker.Substring(3).ToUpper();
                var region = Services.GetCultureInfoByISOCurrencySymbol(currency);

                if (region != null)
                {
                    return currency;
                }

                return baseCurrency;
            }
            if (ticker.Length == 9)
            {
                var currency = ticker.Substring(3, 3).ToUpper();

                var region = Services.GetCultureInfoByISOCurrencySymbol(currency);

                if (region != null)
                {
                    return currency;
                }

                return baseCurrency;
            }
            return baseCurrency;
        }

        /// <summary>
        /// For a nine-letter ticker whose last three letters match the ISO currency of the database
        /// base currency, returns the first six letters. Example: "EURUSDCHF" with base CHF gives
        /// "EURUSD". Any other case, or any exception, returns the ticker unchanged.
        /// </summary>
        internal static string GetTicker(string ticker, ImportContext importContext)
        {
            try
            {
                if (ticker.Length == 9)
                {
                    var targetCurrency = ticker.Substring(6, 3).ToUpper();

                    var region = new RegionInfo(importContext.DatabaseService.GetBaseCurrency());

                    if (region != null && region.ISOCurrencySymbol.ToUpper() == targetCurrency)
                        return ticker.Substring(0, 6);
                }
            }
            catch (Exception)
            {
            }

            return ticker;
        }

        /// <summary>
        /// Builds a fresh map from each supported broker to its CFD table read from embedded CSV
        /// resources. A missing resource stores null for that broker.
        /// </summary>
        internal static Dictionary<SupportedBroker, List<CFD>> LoadBrokerDefinitions()
        {
            var definitions = new Dictionary<SupportedBroker, List<CFD>>();

            definitions.Add(SupportedBroker.ActivTrades, LoadBrokerDefinition(@"MetaTrader4.BrokerTickerDefinitions.ActivTrades.csv"));
            definitions.Add(SupportedBroker.AxiTrader, LoadBrokerDefinition(@"MetaTrader4.BrokerTickerDefinitions.AxiTrader.csv"));
            definitions.Add(SupportedBroker.IronFX, LoadBrokerDefinition(@"MetaTrader4.BrokerTickerDefinitions.IronFX.csv"));
            definitions.Add(SupportedBroker.Hantec, LoadBrokerDefinition(@"MetaTrader4.BrokerTickerDefinitions.Hantec.csv"));
            definitions.Add(SupportedBroker.IBFX_AU, LoadBrokerDefinition(@"MetaTrader4.BrokerTickerDefinitions.IBFX_AU.csv"));
            definitions.Add(SupportedBroker.MidasFX, LoadBrokerDefinition(@"MetaTrader4.BrokerTickerDefinitions.MidasFX.csv"));
            definitions.Add(SupportedBroker.VBFX, LoadBrokerDefinition(@"MetaTrader4.BrokerTickerDefinitions.VBFX.csv"));
            definitions.Add(SupportedBroker.GbeBroker, LoadBrokerDefinition(@"MetaTrader4.BrokerTickerDefinitions.GbeBrokers.csv"));

            return definitions;
        }

        /// <summary>
        /// The resource is a CSV with a header line, and each later row reads ticker, multiplier,
        /// currency, match mode. Match mode "startswith", in any case, means prefix matching;
        /// anything else means exact matching. Blank lines are skipped.
        /// </summary>
        internal static List<CFD> LoadBrokerDefinition(string fileName)
        {
            var tickerIdentification = TickerHandling.Equal;
            var definition = new List<CFD>();
            var myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName);

            if (myStream == null)
                return null;

            using (var sr = new StreamReader(myStream))
            {
                sr.ReadLine();
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line != string.Empty)
                    {
                        var content = line.Split(',');
                        // Reset on every row so that one prefix row does not carry over to the
                        // rows after it.
                        tickerIdentification = TickerHandling.Equal;
                        if (content[3].ToLower() == "startswith")
                        {
                            tickerIdentification = TickerHandling.StartsWith;
                        }

                        definition.Add(new CFD
                        {
                            Ticker = content[0],
                            Multiplier = decimal.Parse(content[1]),
                            Currency = content[2],
                            TickerIdentification = tickerIdentification
                        });
                    }
                }
            }

            return definition;
        }

        /// <summary>
        /// Classifies by the first three letters: a known ISO currency code means FX, otherwise
        /// CFD. A ticker shorter than three characters throws inside Substring and is treated as
        /// FX.
        /// </summary>
        internal static InstrumentType GetTradeType(string ticker)
        {
            try
            {
                var currency = ticker.Substring(0, 3);
                var region = Services.GetCultureInfoByISOCurrencySymbol(currency);

                if (region == null)
                {
                    return InstrumentType.CFD;
                }
                else
                {
                    return InstrumentType.FX;
                }
            }
            catch
            {
                return InstrumentType.FX;
            }
        }

        /// <summary>
        /// With zero profit nothing can be derived, so the database rate for the currency is used.
        /// Otherwise the rate is profit ÷ (price move × quantity × multiplier). Example: a 1-lot
        /// buy (quantity 100000) from 1.1000 to 1.1100 with profit 900 gives 900 ÷ (0.01 × 100000 ×
        /// 1) = 0.9.
        /// </summary>
        internal static decimal CalculateConversionRate(decimal openPrice, decimal closePrice, decimal profit, decimal quantity, string currency, decimal multiplier, ImportContext importContext)
        {
            if (profit == decimal.Zero)
            {
                return importContext.DatabaseService.GetConversionRate(currency);
            }
            else
            {
                return profit / ((closePrice - openPrice) * quantity * multiplier);
            }
        }

        /// <summary>
        /// For an unsupported broker only the user's table is searched, by case-insensitive exact
        /// match. For any other broker the embedded table is searched. In both, the first match
        /// wins.
        /// </summary>
        internal static bool GetCFDDefinitionByTicker(string ticker, SupportedBroker supportedBroker, BindingList<CFD> cfdConfig, out CFD cfd)
        {
            if (supportedBroker == SupportedBroker.Unsupported)
            {
                if (cfdConfig != null)
                {
                    foreach (var cfdDef in cfdConfig)
                    {
                        if (cfdDef.Ticker.ToLower() == ticker.ToLower())
                        {
                            cfd = cfdDef;
                            return true;
                        }
                    }
                }
            }
            else
            {
                return GetSupportedBrokerCFDDefinition(supportedBroker, ticker, out cfd);
            }

            cfd = null;
            return false;
        }

        /// <summary>
        /// Depends on Initialize having filled BrokerDefinitions for this broker; a broker with no
        /// entry makes the indexer throw. Rows are checked in file order, so an early prefix row
        /// can shadow a later exact row.
        /// </summary>
        internal static bool GetSupportedBrokerCFDDefinition(SupportedBroker supportedBroker, string ticker, out CFD cfd)
        {
            foreach (var cfdDef in BrokerDefinitions[supportedBroker])
            {
                if (cfdDef.TickerIdentification == TickerHandling.Equal)
                {
                    if (ticker.ToLower() == cfdDef.Ticker.ToLower())
                    {
                        cfd = cfdDef;
                        return true;
                    }
                }
                else if (cfdDef.TickerIdentification == TickerHandling.StartsWith)
                {
                    if (ticker.ToLower().StartsWith(cfdDef.Ticker.ToLower()))
                    {
                        cfd = cfdDef;
                        return true;
                    }
                }
            }

            cfd = null;
            return false;
        }

        /// <summary>
        /// Every branch returns the upper-cased ticker; for ActivTrades non-FX instruments that
        /// goes through the broker-specific helper.
        /// </summary>
        internal static string GetDownloadSymbol(SupportedBroker supportedBroker, InstrumentBase instrument, CFD cfd)
        {
            if (instrument.Type != InstrumentType.FX)
            {
                if (supportedBroker == SupportedBroker.ActivTrades)
                    return GetActiveTradesDownloadSymbol(instrument.Ticker, cfd);

                return instrument.Ticker.ToUpper();
            }
            return instrument.Ticker.ToUpper();
        }

        internal static string GetActiveTradesDownloadSymbol(string ticker, CFD cfd)
        {
            return ticker.ToUpper();
        }

        #endregion

        #region Member Variables
        /// <summary>
        /// Fixed en-US culture so that ParseSummary's number parsing does not depend on the
        /// machine's locale.
        /// </summary>
        private CultureInfo _CultureUS = new CultureInfo("en-US");
        /// <summary>
        /// User CFD definitions filled by Initialize; they matter only while SBroker is
        /// Unsupported.
        /// </summary>
        private BindingList<CFD> CFDConfig = new BindingList<CFD>();

        /// <summary>
        /// Broker chosen in setup. It decides which CFD table is searched, whether ticker suffixes
        /// are stripped, and which ticker formatter applies.
        /// </summary>
        private SupportedBroker SBroker = SupportedBroker.Unsupported;
        /// <summary>
        /// Static, so every instance shares one map, and each Initialize for a supported broker
        /// replaces it with freshly loaded tables.
        /// </summary>
        internal static Dictionary<SupportedBroker, List<CFD>> BrokerDefinitions = new Dictionary<SupportedBroker, List<CFD>>();

        #endregion
    }
}
