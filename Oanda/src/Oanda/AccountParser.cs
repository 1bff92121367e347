/*
 * Converts one Oanda account's transaction history into a Statement for import. ParseAnAccount
 * checks the account currency, loads the account's instruments and its transactions, and sends
 * each transaction by type to parsers that add trades, stop and limit orders, cash transactions
 * and conversion rates to the statement. It then downloads daily mid-price candles for traded and
 * open-position instruments, and daily exchange rates for currencies whose trades carried no
 * realized P/L. ParseTrade fills _ConversionRatesToDownload and UpdateExchangeRates reads it
 * later, so parsing must run before the rate update; ParseAnAccount clears that map for each
 * account. Finally it stores the newest transaction ID on the account view for the next import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OandaRestApi;
using OandaRestApi.Model;
using Oanda.View;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Common.Import;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PM = PriraTor.Plugin.Model;

namespace Oanda
{
    public class AccountParser
    {
        private readonly ImportContext _ImportContext;
        private readonly IRestService _RestService;

        private const string DAILY_INTEREST = "DAILY_INTEREST";
        private const string TAKE_PROFIT_FILLED = "TAKE_PROFIT_FILLED";
        private const string STOP_LOSS_FILLED = "STOP_LOSS_FILLED";
        private const string MARKET_ORDER_CREATE = "MARKET_ORDER_CREATE";
        private const string ORDER_FILLED = "ORDER_FILLED";
        private const string TRADE_CLOSE = "TRADE_CLOSE";
        private const string TRAILING_STOP_FILLED = "TRAILING_STOP_FILLED";
        private const string MIGRATE_TRADE_CLOSE = "MIGRATE_TRADE_CLOSE";
        private const string MIGRATE_TRADE_OPEN = "MIGRATE_TRADE_OPEN";
        private const string TRANSFER_FUNDS = "TRANSFER_FUNDS";

        private const string BUY_SIDE = "buy";
        private const string SELL_SIDE = "sell";

        /// <summary>
        /// Instrument list per account ID, replaced on each ParseAnAccount; UpdateExchangeRates
        /// searches it for a currency pair that converts to the base currency.
        /// </summary>
        private readonly Dictionary<Int64, List<OandaRestApi.Model.Instrument>> _Instruments = new Dictionary<Int64, List<OandaRestApi.Model.Instrument>>();
        private readonly Dictionary<Int64, Dictionary<Int64, Transaction>> _TransactionsCache = new Dictionary<Int64, Dictionary<Int64, Transaction>>();


        public AccountParser(ImportContext context, IRestService restService)
        {
            _ImportContext = context;
            _RestService = restService;
        }

        /// <summary>
        /// Returns null after reporting an error when the account currency differs from the
        /// database base currency. Otherwise it builds the statement and, as a side effect,
        /// advances accountView.LastTransactionID.
        /// </summary>
        public Statement ParseAnAccount(AccountView accountView)
        {
            if (accountView.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
            {
                _ImportContext.FeedbackService.AddStatusText("Account base currency mismatch", MessageType.Error);
                return null;
            }

            _Instruments[accountView.Id] = _RestService.GetInstruments(accountView.Id);
            _TransactionsCache.Clear();
            // Cleared so currencies collected for an earlier account do not cause rate downloads
            // for this one.
            _ConversionRatesToDownload.Clear();

            var statement = new Statement();
            statement.HasFXTrades = true;
            statement.AccountID = accountView.Id.ToString();
            statement.AccountName = accountView.Name;
            statement.BaseCurrency = accountView.Currency;

            _ImportContext.FeedbackService.AddStatusText("Loading transactions...", MessageType.Progress);
            List<Transaction> transactions;
 
            // -1 marks an account with no earlier import, so the full history is fetched;
            // otherwise the stored ID is passed so the history request starts from it.
            if (accountView.LastTransactionID == -1)
            {
                transactions = _RestService.GetAllTransactions(accountView.Id);
            }
            else
            {
                transactions = _RestService.GetTransactionHistory(accountView.Id, accountView.LastTransactionID);
            }
            _ImportContext.FeedbackService.AddStatusText("Done", MessageType.Normal);


            // A null result is replaced by an empty list so parsing and the Count check below
            // still run.
            if (transactions == null)
            {
                _TransactionsCache[accountView.Id] = new Dictionary<Int64, Transaction>();
                transactions = new List<Transaction>();
            }
            else
            {
                _TransactionsCache[accountView.Id] = transactions.ToDictionary(p => p.id);
            }
            _ImportContext.FeedbackService.AddStatusText("Parsing transactions...", MessageType.Progress);
            ParseTransactions(transactions, statement);
            _ImportContext.FeedbackService.AddStatusText("Done", MessageType.Normal);

            _ImportContext.FeedbackService.AddStatusText("Downloading historical data...", MessageType.Progress);
            DownloadHistoricalData(statement, accountView.Id);
            _ImportContext.FeedbackService.AddStatusText("Done", MessageType.Normal);

            _ImportContext.FeedbackService.AddStatusText("Updating exchange rates...", MessageType.Progress);
            UpdateExchangeRates(statement, accountView.Id);
            _ImportContext.FeedbackService.AddStatusText("Done", MessageType.Normal);


            // The ID kept is that of the transaction with the latest time. DateTime.Parse throws
            // on an unreadable time, unlike the TryParse calls elsewhere; among equal times
            // OrderBy is stable, so the one later in the list wins.
            if (transactions.Count > 0)
            {
               accountView.LastTransactionID = transactions.OrderBy(p => DateTime.Parse(p.time)).Last().id;
            }

            return statement;
        }

        /// <summary>
        /// Transaction types not listed in the switch are ignored. Any exception from a parser,
        /// including a null units or price read through .Value, only produces a warning for that
        /// transaction ID, and the loop continues.
        /// </summary>
        private void ParseTransactions(List<Transaction> transactions, Statement statement)
        {
            // Lookup by ID that ParseTrade uses to find the opening transaction of a closed trade;
            // ToDictionary throws on a duplicate ID before any transaction is parsed.
            var transactionCache = transactions.ToDictionary(x => x.id);

            foreach (var transaction in transactions)
            {
                try
                {
                    switch (transaction.type)
                    {
                        case DAILY_INTEREST:
                            ParseEquity(transaction, statement);
                            break;
                        case MARKET_ORDER_CREATE:
                        case STOP_LOSS_FILLED:
                        case TAKE_PROFIT_FILLED:
                        case TRADE_CLOSE:
                        case TRAILING_STOP_FILLED:
                        case MIGRATE_TRADE_CLOSE:
                        case MIGRATE_TRADE_OPEN:
                        case ORDER_FILLED:
                            ParseTrade(transaction, statement, transactionCache);
                            break;
                        case TRANSFER_FUNDS:
                            ParseTransferFunds(transaction, statement);
                            break;
                    }
                }
                catch (Exception)
                {
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse transaction: {transaction.id}", MessageType.Warning);
                }
            }
        }

        /// <summary>
        /// Each transfer becomes a Deposit cash transaction in the database base currency at rate
        /// 1, with the transaction reason as its text; an unreadable time skips it with a warning.
        /// </summary>
        private void ParseTransferFunds(Transaction transaction, Statement statement)
        {
            var currencyRate = 1;
            DateTime time;
            if (!DateTime.TryParse(transaction.time, out time))
            {
                _ImportContext.FeedbackService.AddStatusText($"Unable to parse TRANSFER_FUNDS {transaction.time}:{transaction.amount}", MessageType.Warning);
                return;
            }


            var cashTransaction = new Statement.CashTransaction(time, transaction.amount, CashTransactionType.Deposit, transaction.reason, _ImportContext.DatabaseService.GetBaseCurrency(), currencyRate);
            statement.CashTransactions.Add(cashTransaction);
        }

        /// <summary>
        /// Builds one Forex trade per transaction, with the instrument as ticker and the
        /// transaction ID as ticket. Quantity is signed: a buy keeps units as given, and any other
        /// side negates them, so 1000 units on a "sell" gives -1000. Currency is the quote part of
        /// the instrument, for example "USD" for "EUR_USD".
        /// </summary>
        private void ParseTrade(Transaction transaction, Statement statement, Dictionary<Int64, Transaction> transactionCache)
        {
            DateTime time;
            if (!DateTime.TryParse(transaction.time, out time))
            {
                _ImportContext.FeedbackService.AddStatusText($"Unable to parse time: {transaction.time}", MessageType.Warning);
                return;
            }
            decimal quantityValue = transaction.units.Value;
            quantityValue = transaction.side == BUY_SIDE ? quantityValue : quantityValue * -1;

            var tiketCode = transaction.id.ToString();
            var currency = GetCurrency(transaction.instrument, _ImportContext);
            var trade = new Statement.Trade(time, transaction.instrument, transaction.instrument, quantityValue, 1, transaction.price.Value, currency, InstrumentType.Forex, "Oanda", 0, "", tiketCode);
            // tradeId links this transaction to the trade it acts on and becomes the trade's
            // OpenTransactionID.
            if (transaction.tradeId.HasValue)
            {
                trade.OpenTransactionID = transaction.tradeId.ToString();
            }

            if (transaction.type == STOP_LOSS_FILLED || transaction.type == TAKE_PROFIT_FILLED)
            {
                trade.Tags.Add(transaction.type);
            }

            // With a realized P/L, the rate from quote currency to account currency is worked out
            // from the trade itself. Example: P/L 45, closing price 1.1050, opening price 1.1000,
            // 10000 units gives 45 / (0.0050 × 10000) = 0.9; Abs removes the sign that depends on
            // direction.
            if (transaction.pl.HasValue && transaction.pl.Value != 0)
            {
                var tradeId = transaction.tradeId.Value;
                Transaction tradeTransaction;
                // Looks in the current batch first, then falls back to the database or the REST
                // service; if nothing is found, no rate or interest is recorded.
                if (!transactionCache.TryGetValue(tradeId, out tradeTransaction))
                {
                    tradeTransaction = GetTransactionById(transaction.accountId, tradeId);
                }
                if (tradeTransaction != null)
                {
                    var conversionRateValue = Math.Abs(transaction.pl.Value / ((transaction.price.Value - tradeTransaction.price.Value) * transaction.units.Value));
                    trade.ConversionRate = conversionRateValue;

                    statement.ConversionRates.Add(new Statement.ConversionRate(currency, time, conversionRateValue));

                    // Interest carried on the closing transaction becomes a cash transaction
                    // converted at the same derived rate: positive as Interest, negative as
                    // Margin.
                    if (transaction.interest != 0)
                    {
                        var cashTransaction = new Statement.CashTransaction(
                            time,
                            transaction.interest,
                            transaction.interest > 0 ? CashTransactionType.Interest : CashTransactionType.Margin,
                            transaction.instrument,
                            currency,
                            conversionRateValue
                        );

                        statement.CashTransactions.Add(cashTransaction);
                    }
                }
            }
            else if (currency != _ImportContext.DatabaseService.GetBaseCurrency())
            {
                if (!_ConversionRatesToDownload.ContainsKey(currency) || _ConversionRatesToDownload[currency] > trade.Date)
                {
                    _ConversionRatesToDownload[currency] = trade.Date;
                }
            }

            statement.Trades.Add(trade);

            // A non-zero stop-loss price adds a Stop order with the trade's signed quantity, ID
            // ticket+"Stop", bound to the trade's ticket and with no expiry date.
            if (transaction.stopLossPrice != null)
            {
                if (transaction.stopLossPrice.Value != 0)
                {
                    var order = new Statement.Order(time, transaction.instrument, transaction.instrument, quantityValue, 1, currency, InstrumentType.Forex, "Oanda", DateTime.MaxValue, OptionType.NotApplicable, 0, $"{tiketCode}Stop", Statement.Order.OrdrType.Stop, transaction.stopLossPrice.Value, DateTime.MaxValue, tiketCode);
                    statement.Orders.Add(order);
                }
            }


            // A non-zero take-profit price adds a Limit order in the same way, with ID
            // ticket+"Target".
            if (transaction.takeProfitPrice != null)
            {
                if (transaction.takeProfitPrice.Value != 0)
                {
                    var order = new Statement.Order(time, transaction.instrument, transaction.instrument, quantityValue, 1, currency, InstrumentType.Forex, "Oanda", DateTime.MaxValue, OptionType.NotApplicable, 0, $"{tiketCode}Target", Statement.Order.OrdrType.Limit, transaction.takeProfitPrice.Value, DateTime.MaxValue, tiketCode);
                    statement.Orders.Add(order);
                }
            }
        }

        /// <summary>
        /// Prefers a trade already stored in the database under this transaction ID and returns a
        /// partial Transaction holding only price and units, the two fields the rate calculation
        /// reads; Convert.ToInt64 rounds a fractional quantity to the nearest whole number.
        /// Otherwise the REST service is asked.
        /// </summary>
        private Transaction GetTransactionById(long accountId, long openTradeID)
        {
            var trade = _ImportContext.DatabaseService.GetTradeByTransactionId(openTradeID.ToString());
            if (trade != null)
            {
                return new Transaction
                {
                    price = trade.OriginalPrice,
                    units = Convert.ToInt64(trade.Quantity)
                };
            }
            return _RestService.GetTransactionById(accountId, openTradeID);
        }

        /// <summary>
        /// Non-zero daily interest becomes a cash transaction in the statement base currency at
        /// rate 1, bound to the transaction ID; zero interest adds nothing, and an unreadable time
        /// only produces a warning.
        /// </summary>
        private void ParseEquity(Transaction transaction, Statement statement)
        {
            var currencyRate = 1;
            DateTime time;
            if (DateTime.TryParse(transaction.time, out time))
            {
                if (transaction.interest != 0)
                {
                    var cashTransaction = new Statement.CashTransaction(time, transaction.interest, transaction.interest > 0 ? CashTransactionType.Interest : CashTransactionType.Margin, "", statement.BaseCurrency, currencyRate);
                    cashTransaction.BindingOpenTransactionID = transaction.id.ToString();
                    statement.CashTransactions.Add(cashTransaction);
                }
            }
            else
            {
                _ImportContext.FeedbackService.AddStatusText($"Unable to parse DAILY INTEREST {transaction.time}:{transaction.accountBalance}", MessageType.Warning);
            }
        } 

        /// <summary>
        /// Maps each ticker to the date its price download should start. Tickers traded in this
        /// statement start at their earliest trade date. Open positions not traded here start at
        /// the last stored end-of-day price date, or one year before now if none is stored. Open
        /// positions are requested even when there are no trades.
        /// </summary>
        private Dictionary<string, DateTime> InstrumentsToDownload(Statement statement, long accountID)
        {
            var instruments = new Dictionary<string, DateTime>();
            var openPostions = _RestService.GetOpenPositions(accountID);
            if (statement.Trades.Count != 0)
            {
                instruments = statement.Trades.GroupBy(trade => trade.Ticker).Select(g => new { Ticker = g.First().Ticker, Date = g.Min(t => t.Date) }).ToDictionary(e => e.Ticker, x => x.Date);
            }

            foreach (var pos in openPostions)
            {
                if (!instruments.ContainsKey(pos.instrument))
                {
                    var lastHistoricalDate = _ImportContext.DatabaseService.GetLastEODPriceDate(ConvertToPMInstrument(pos.instrument, _ImportContext));
                    if (lastHistoricalDate != null)
                    {
                        instruments[pos.instrument] = lastHistoricalDate.Value;
                    }
                    else
                    {
                        instruments[pos.instrument] = DateTime.Now.AddYears(-1);
                    }
                }
            }
            return instruments;
        }

        /// <summary>
        /// Downloads daily ("D") candles from each start date up to now and queues their mid open,
        /// close, high and low with volume as end-of-day prices; candles with an unreadable time
        /// are skipped, and an instrument with no data adds no price history.
        /// </summary>
        private void DownloadHistoricalData(Statement statement, long accountID)
        {
            foreach (var keyValue in InstrumentsToDownload(statement, accountID))
            {
                var data = _RestService.GetHistoricalData(keyValue.Key, "D", keyValue.Value, DateTime.Now);

                var historicalInstrument = new PM.HistoricalInstrument(ConvertToPMInstrument(keyValue.Key, _ImportContext));

                if (data != null)
                {
                    foreach (var candle in data.candles)
                    {
                        DateTime time;
                        if (!DateTime.TryParse(candle.time, out time))
                        {
                            _ImportContext.FeedbackService.AddStatusText($"Unable to parse time: {candle.time}", MessageType.Warning);
                            continue;
                        }

                        historicalInstrument.HistoricalPrices.Enqueue(
                            new PM.HistoricalPrice(time, BarSize.EndOfDay, candle.openMid, candle.closeMid, candle.highMid, candle.lowMid, candle.volume)
                            );
                    }

                    statement.PriceHistory.Add(historicalInstrument);
                }
            }
        }

        /// <summary>
        /// Currency to earliest trade date still needing downloaded rates; written by ParseTrade
        /// and read by UpdateExchangeRates.
        /// </summary>
        private readonly Dictionary<string, DateTime> _ConversionRatesToDownload = new Dictionary<string, DateTime>();
        /// <summary>
        /// For each collected currency it looks for the pair CUR_BASE and, failing that, BASE_CUR,
        /// whose daily close is inverted. Example: JPY with base USD finds no JPY_USD, uses
        /// USD_JPY, and a close of 150 gives a rate of 1/150. If neither pair exists, or no data
        /// comes back, that currency gets no rates.
        /// </summary>
        private void UpdateExchangeRates(Statement statement, long accountID)
        {
            var baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            foreach (var currencyPair in _ConversionRatesToDownload)
            {
                var changesNeeded = false;
                var tickerCandidate = $"{currencyPair.Key}_{baseCurrency}";
                // The key exists because ParseAnAccount sets it for this account before this
                // method runs.
                if (_Instruments[accountID] != null)
                {
                    var instrument = _Instruments[accountID].FirstOrDefault(p => p.instrument == tickerCandidate);
                    if (instrument == null)
                    {
                        changesNeeded = true;
                        tickerCandidate = $"{baseCurrency}_{currencyPair.Key}";
                        instrument = _Instruments[accountID].FirstOrDefault(p => p.instrument == tickerCandidate);
                    }

                    if (instrument != null)
                    {
                        var historicalData = _RestService.GetHistoricalData(instrument.instrument, "D", currencyPair.Value, DateTime.Now);
                        if (historicalData == null)
                        {
                            continue;
                        }

                        foreach (var candle in historicalData.candles)
                        {
                            DateTime time;
                            if (!DateTime.TryParse(candle.time, out time))
                            {
                                _ImportContext.FeedbackService.AddStatusText($"Unable to parse time: {candle.time}", MessageType.Warning);
                                continue;
                            }

                            statement.ConversionRates.Add(new Statement.ConversionRate(currencyPair.Key, time, changesNeeded ? 1 / candle.closeMid : candle.closeMid));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Forex instrument with multiplier 1, using the Oanda name as both ticker and
        /// description and the quote currency from GetCurrency.
        /// </summary>
        public static PM.Instrument ConvertToPMInstrument(string instrument, ImportContext context)
        {
            return new PM.Instrument
            {
                Ticker = instrument,
                Description = instrument,
                Type = InstrumentType.Forex,
                OptionType = OptionType.NotApplicable,
                Multiplier = 1,
                Currency = GetCurrency(instrument, context)
            };
        }

        private PM.Instrument ConvertToPMInstrument(OandaRestApi.Model.Instrument instrument, ImportContext context)
        {
            return new PM.Instrument
            {
                Ticker = instrument.instrument,
                Description = instrument.displayName,
                Type = InstrumentType.Forex,
                OptionType = OptionType.NotApplicable,
                Multiplier = 1,
                Currency = GetCurrency(instrument.instrument, context)
            };
        }


        /// <summary>
        /// Returns the part after the first underscore, so "EUR_USD" gives "USD"; a name without an
        /// underscore falls back to the database base currency.
        /// </summary>
        private static string GetCurrency(string instrument, ImportContext context)
        {
            var currencies = instrument.Split('_');
            if (currencies.Length > 1)
            {
                return currencies[1];
            }

            return context.DatabaseService.GetBaseCurrency();
        }
    }
}
