/*
 * Converts one trading account's transaction history, fetched through RestServiceV2, into a
 * Statement of cash transactions, trades, stop and take-profit orders, conversion rates and daily
 * price history. ParseAnAccount is the entry point and fixes the order of work. It checks the base
 * currency, loads the account's instruments, loads the full or incremental transaction list, and
 * dispatches each transaction by type. It then downloads daily candles for the traded and
 * open-position instruments, and finally daily exchange rates. The per-parse dictionaries are
 * cleared at the start of each ParseAnAccount call. _MarketOrders is filled while the list is
 * walked and read by later fills, so list order matters.
 */
namespace Oanda.V20
{
    using Oanda.Common;
    using Oanda.V20.Communication;
    using Oanda.V20.Model;
    using Oanda.V20.Service;
    using Oanda.V20.View;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using PriraTor.Common;
    using PriraTor.Common.Feedback;
    using PriraTor.Plugin.Import;
    using PriraTor.Plugin.Model;
    using Trade = PriraTor.Plugin.Model.Statement.Trade;

    /// <summary>
    /// The Account parser.
    /// </summary>
    /// <remarks>This is the main class. This class gets the raw text from the plugin host, and converts into Model classes.</remarks>
    internal class AccountParserV2
    {
        // costant for the transaction types
        private const string DAILY_FINANCING = "DAILY_FINANCING";
        private const string TRANSFER_FUNDS = "TRANSFER_FUNDS";
        private const string ORDER_FILL = "ORDER_FILL";
        /// <summary>
        /// MARKET_ORDER transactions never become statement entries; they are only remembered so
        /// that a later ORDER_FILL can find the stop-loss and take-profit attached to its order.
        /// </summary>
        private const string MARKET_ORDER = "MARKET_ORDER";

        /// <summary>
        /// Market orders keyed by transaction id; ParseTrade looks them up by a fill's orderID, so
        /// a fill only finds its order if that order came earlier in the same transaction list.
        /// </summary>
        private readonly Dictionary<string, Transaction> _MarketOrders = new Dictionary<string, Transaction>();
        private readonly ImportContext _ImportContext;
        private readonly RestServiceV2 _RestService;
        /// <summary>
        /// A fixed en-US culture makes amounts such as "1234.56" parse with '.' as the decimal
        /// separator, whatever the machine's culture is.
        /// </summary>
        private CultureInfo _CultureInfo = new CultureInfo("en-US");
        /// <summary>
        /// Instrument lists keyed by account id; ParseAnAccount replaces the entry for its account
        /// before parsing, and UpdateExchangeRates searches it for currency pairs by name.
        /// </summary>
        private readonly Dictionary<string, IList<Model.Instrument>> _Instruments = new Dictionary<string, IList<Model.Instrument>>();
        private readonly Dictionary<string, Dictionary<long, Transaction>> _TransactionsCache = new Dictionary<string, Dictionary<long, Transaction>>();
        /// <summary>
        /// Currency code mapped to the first date from which UpdateExchangeRates downloads daily
        /// rates for it; cleared at the start of each ParseAnAccount call.
        /// </summary>
        private readonly Dictionary<string, DateTime> _ConversionRatesToDownload = new Dictionary<string, DateTime>();

        public AccountParserV2(ImportContext context, RestServiceV2 restService)
        {
            _ImportContext = context;
            _RestService = restService;
        }

        /// <summary>
        /// Returns null after an error status when the account currency differs from the database
        /// base currency; otherwise returns the filled statement and, if any transactions were
        /// loaded, advances accountView's stored last transaction id.
        /// </summary>
        public Statement ParseAnAccount(AccountView accountView)
        {
            _MarketOrders.Clear();
            // Plain string comparison, so it is ordinal and case-sensitive: "usd" does not match
            // "USD".
            if (accountView.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
            {
                _ImportContext.FeedbackService.AddStatusText("Account base currency mismatch", MessageType.Error);
                return null;
            }

            // Loaded before parsing because UpdateExchangeRates later indexes _Instruments by this
            // account id and would throw on a missing key.
            _Instruments[accountView.Id] = _RestService.GetInstruments(accountView.Id);
            _TransactionsCache.Clear();
            _ConversionRatesToDownload.Clear();

            Statement statement = new Statement();
            statement.HasFXTrades = true;
            statement.AccountID = accountView.Id.ToString();
            statement.AccountName = accountView.Name;
            statement.BaseCurrency = accountView.Currency;

            var transactions = new List<Transaction>();
            _ImportContext.FeedbackService.AddStatusText("Loading transactions...");
            // -1 is the value AccountView uses for no earlier import, either from its constructor
            // or from setting ResetTransactionID; then the whole history is fetched, otherwise
            // only transactions after the stored id.
            if (accountView.LastTransactionID == -1)
            {
                transactions.AddRange(_RestService.GetFullTransactionHistory(accountView.Id));
            }
            else
            {
                transactions.AddRange(_RestService.GetTransactionSinceID(accountView.Id, accountView.LastTransactionID.ToString()));
            }

            // Parsing must come before the downloads, because InstrumentsToDownload groups the
            // trades this step adds to the statement.
            ParseTransactions(transactions, statement);

            _ImportContext.FeedbackService.AddStatusText("Downloading historical data...");
            DownloadHistoricalData(statement, accountView.Id);
            _ImportContext.FeedbackService.AddStatusText("Updating exchange rates...");
            UpdateExchangeRates(statement, accountView.Id);
            _ImportContext.FeedbackService.AddStatusText("Done", MessageType.Information);

            if (transactions.Count > 0)
            {
                // The stored id is the one with the latest parsed time, not the largest id;
                // OrderBy is stable, so among equal times the one later in the list wins.
                // SetLastTransactionID ignores ids that are not numeric.
                accountView.SetLastTransactionID(transactions.OrderBy(p => DateTime.Parse(p.time)).Last().id);
            }

            return statement;
        }

        /// <summary>
        /// Handles each transaction on its own: any exception inside a handler is caught and
        /// reported as a warning naming the transaction id, and the loop goes on. Types other than
        /// the four constants are ignored.
        /// </summary>
        private void ParseTransactions(List<Transaction> transactions, Statement statement)
        {
            foreach (var transaction in transactions)
            {
                try
                {
                    switch (transaction.type)
                    {
                        case DAILY_FINANCING:
                            ParseDailyFinancing(transaction, statement);
                            break;

                        case TRANSFER_FUNDS:
                            ParseTransferFunds(transaction, statement);
                            break;

                        case ORDER_FILL:
                            ParseTrade(transaction, statement);
                            break;
                        case MARKET_ORDER:
                            // A repeated id overwrites the earlier entry.
                            _MarketOrders[transaction.id] = transaction; //only way to find it is parsing all transactions before.
                            break;
                    }
                }
                catch (Exception)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse transaction: {0}", transaction.id), MessageType.Warning);
                }
            }
        }

        /// <summary>
        /// Adds one cash transaction with its signed amount: a positive amount is a Deposit, zero
        /// or negative a WithDrawal, so "-250.00" becomes a WithDrawal of -250. An unparseable time
        /// gives a warning; an unparseable amount is skipped without one.
        /// </summary>
        private void ParseTransferFunds(Transaction transaction, Statement statement)
        {
            int LotNumber = 1; //we don't want to group.
            DateTime date;
            if (!DateTime.TryParse(transaction.time, out date))
            {
                _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse TRANSFER_FUNDS {0}:{1}", transaction.time,
                                transaction.amount), MessageType.Warning);
                return;
            }

            decimal amount = default(decimal);

            if (decimal.TryParse(transaction.amount, NumberStyles.Any, _CultureInfo, out amount))
            {
                // A null reason becomes an empty comment.
                var comment = string.IsNullOrEmpty(transaction.reason) ? string.Empty : transaction.reason;

                // Booked in the database base currency, which ParseAnAccount has already checked
                // equals the account currency.
                Statement.CashTransaction cashTransaction =
                    new Statement.CashTransaction(date, amount, amount > 0 ? CashTransactionType.Deposit : CashTransactionType.WithDrawal, comment,
                                                    _ImportContext.DatabaseService.GetBaseCurrency(), LotNumber);
                statement.CashTransactions.Add(cashTransaction);
            }
        }

        /// <summary>
        /// An ORDER_FILL with tradeOpened becomes one Open trade plus any stop-loss or take-profit
        /// order from its market order. One with tradesClosed becomes one Close trade per closed
        /// trade, and one with neither adds nothing. Parse failures throw to ParseTransactions'
        /// catch.
        /// </summary>
        private void ParseTrade(Transaction transaction, Statement statement)
        {
            DateTime date;
            if (!DateTime.TryParse(transaction.time, out date))
            {
                _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse time: {0}", transaction.time), MessageType.Warning);
                return;
            }

            decimal quantity = decimal.Parse(transaction.units);

            string transactionId = transaction.id.ToString();
            // Quote currency from the instrument name, e.g. "EUR_USD" gives "USD".
            string currency = GetCurrency(transaction.instrument, _ImportContext);
            decimal conversionRate = decimal.One;
            InstrumentType instrumentType = InstrumentType.Forex;
            if (transaction.tradeOpened != null)
            {
                // The quote-to-home factor for the opening fill.
                decimal.TryParse(transaction.gainQuoteHomeConversionFactor, NumberStyles.Any, _CultureInfo, out conversionRate);
                decimal.Parse(transaction.tradeOpened.price, NumberStyles.Any, _CultureInfo);
                // A trade quoted in the base currency needs no conversion, so the factor is forced
                // to one.
                if (currency == _ImportContext.DatabaseService.GetBaseCurrency())
                {
                    conversionRate = decimal.One;
                }

                // The trade uses the fill's own units, price and id, with a multiplier of one.
                Trade trade = new Trade(date, transaction.instrument, transaction.instrument, quantity, decimal.One, decimal.Parse(transaction.price, NumberStyles.Any, _CultureInfo), currency, instrumentType, "Oanda", decimal.Zero, string.Empty, transactionId);

                trade.OpenCloseIndicator = Trade.OpenClose.Open;
                statement.Add(trade);

                // A rate is recorded only when it differs from one, keyed by currency and fill
                // time.
                if (conversionRate != decimal.One)
                {
                    statement.ConversionRates.Add(new Statement.ConversionRate(currency, date, conversionRate));
                }

                if (_MarketOrders.TryGetValue(transaction.orderID, out Transaction marketTransaction))
                {
                    if (marketTransaction.stopLossOnFill != null)
                    {
                        decimal price = default(decimal);
                        if (decimal.TryParse(marketTransaction.stopLossOnFill.price, NumberStyles.Any, _CultureInfo, out price))
                        {
                            // Dated one second after the fill, so the order comes after the
                            // opening trade; it carries the fill quantity, the stop price, a GTC
                            // type, no expiry, and both the market order id and the fill id.
                            Statement.Order stop = new Statement.Order(date.AddSeconds(1), transaction.instrument, transaction.instrument, quantity, decimal.One, currency, instrumentType, string.Empty, DateTime.MaxValue, OptionType.None, decimal.Zero, marketTransaction.id, Statement.Order.OrdrType.Gtc, price, DateTime.MaxValue, transactionId);

                            statement.Orders.Add(stop);
                        }
                    }
                    if (marketTransaction.takeProfitOnFill != null)
                    {
                        decimal price = default(decimal);
                        if (decimal.TryParse(marketTransaction.takeProfitOnFill.price, NumberStyles.Any, _CultureInfo, out price))
                        {
                            // Apart from the price taken from takeProfitOnFill, built exactly like
                            // the stop order above.
                            Statement.Order takeProfit = new Statement.Order(date.AddSeconds(1), transaction.instrument, transaction.instrument, quantity, decimal.One, currency, instrumentType, string.Empty, DateTime.MaxValue, OptionType.None, decimal.Zero, marketTransaction.id, Statement.Order.OrdrType.Gtc, price, DateTime.MaxValue, transactionId);

                            statement.Orders.Add(takeProfit);
                        }
                    }
                }
            }
            else if (transaction.tradesClosed != null)
            {
                // Counter that gives each closed trade its own id: fill "1234" closing two trades
                // yields "1234_1" and "1234_2".
                var closeCopies = 0; // all trade closes have the same trade id, oanda will use that as a unique open order id.
                foreach (var tradesClosed in transaction.tradesClosed)
                {
                    closeCopies += 1;
                    decimal price = decimal.Parse(tradesClosed.price, NumberStyles.Any, _CultureInfo);
                    // conversionRate starts at one, so for base-currency instruments it stays one
                    // in every pass.
                    if (currency == _ImportContext.DatabaseService.GetBaseCurrency())
                    {
                        conversionRate = decimal.One;
                    }

                    string fixedTransactionId = $"{transactionId}_{closeCopies.ToString()}"; // new transaction id for each quote currency close in the set

                    decimal pl = default(decimal);
                    // For a foreign quote currency the factor depends on the sign of the realized
                    // P/L: positive uses the gain factor, zero or unparseable uses the loss
                    // factor.
                    if (currency != _ImportContext.DatabaseService.GetBaseCurrency())
                    {
                        decimal.TryParse(tradesClosed.realizedPL, NumberStyles.Any, _CultureInfo, out pl);
                        if (pl > decimal.Zero)
                        {
                            decimal.TryParse(transaction.gainQuoteHomeConversionFactor, NumberStyles.Any, _CultureInfo, out conversionRate);
                        }
                        else
                        {
                            decimal.TryParse(transaction.lossQuoteHomeConversionFactor, NumberStyles.Any, _CultureInfo, out conversionRate);
                        }
                    }

                    if (conversionRate != decimal.One)
                    {
                        statement.ConversionRates.Add(new Statement.ConversionRate(currency, date, conversionRate));
                    }

                    // Every close uses the per-trade units and price.
                    var trade = new Trade(date, transaction.instrument, transaction.instrument, decimal.Parse(tradesClosed.units, NumberStyles.Any, _CultureInfo), decimal.One, price, currency, InstrumentType.Forex, "Oanda", decimal.Zero, string.Empty, fixedTransactionId);

                    // OpenTransactionID ties this close to the trade it closes through the trade
                    // id in tradesClosed.
                    trade.OpenCloseIndicator = Trade.OpenClose.Close;
                    trade.OpenTransactionID = tradesClosed.tradeID;
                    statement.Add(trade);
                }
            }
        }

        /// <summary>
        /// Adds one cash transaction per open-trade financing entry, in the statement's base
        /// currency and bound to that trade's id. A positive amount is Interest; zero or negative
        /// is Borrow. An unparseable time gives a warning citing the account balance; an
        /// unparseable financing value is skipped.
        /// </summary>
        private void ParseDailyFinancing(Transaction transaction, Statement statement)
        {
            int lotNumber = 1;

            DateTime date;
            if (DateTime.TryParse(transaction.time, out date))
            {
                if (transaction.positionFinancings != null)
                {
                    foreach (var projFinancingTransactionDetail in transaction.positionFinancings)
                    {
                        foreach (var openTradeFinancing in projFinancingTransactionDetail.openTradeFinancings)
                        {
                            decimal dividend = default(decimal);
                            if (decimal.TryParse(openTradeFinancing.financing, NumberStyles.Any, _CultureInfo, out dividend))
                            {
                                Statement.CashTransaction cashTransaction =
                                    new Statement.CashTransaction(date, dividend, dividend > 0 ? CashTransactionType.Interest : CashTransactionType.Borrow, string.Empty, statement.BaseCurrency, lotNumber);
                                cashTransaction.BindingOpenTransactionID = openTradeFinancing.tradeID;
                                statement.CashTransactions.Add(cashTransaction);
                            }
                        }
                    }
                }
            }
            else
            {
                _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse DAILY INTEREST {0}:{1}", transaction.time,
                transaction.accountBalance), MessageType.Warning);
            }
        }

        /// <summary>
        /// Returns the token after the first underscore: "EUR_USD" gives "USD", "A_B_C" gives "B".
        /// A name without an underscore falls back to the database base currency.
        /// </summary>
        private static string GetCurrency(string instrument, ImportContext context)
        {
            string[] tokens = instrument.Split('_');
            if (tokens.Length > 1)
            {
                return tokens[1];
            }

            return context.DatabaseService.GetBaseCurrency();
        }

        /// <summary>
        /// For each instrument, requests daily ("D") candles from its start date to now. It keeps
        /// only the candles ConvertCandle could convert, and adds a price history only when the
        /// response was not null.
        /// </summary>
        private void DownloadHistoricalData(Statement statement, string accountID)
        {
            foreach (var instrument in this.InstrumentsToDownload(statement, accountID))
            {
                var historicalDataBlock = _RestService.GetHistoricalData(instrument.Key, "D", instrument.Value, DateTime.Now);
                var historicalInstrument = new HistoricalInstrument(ConvertToPMInstrument(instrument.Key, _ImportContext));
                if (historicalDataBlock != null)
                {
                    foreach (var candle in historicalDataBlock.candles)
                    {
                        var fxHistoricalPrice = Util.ConvertCandle(_ImportContext, candle, BarSize.OneDay);
                        if (fxHistoricalPrice != null)
                        {
                            historicalInstrument.HistoricalPrices.Enqueue(fxHistoricalPrice);
                        }
                    }
                    statement.PriceHistory.Add(historicalInstrument);
                }
            }
        }

        /// <summary>
        /// For each pending currency it looks for an instrument named currency_base, for example
        /// "JPY_USD" with base USD. If none exists it tries base_currency ("USD_JPY") and sets
        /// direct to true, then stores one over each daily close. A close of 150 then gives a rate
        /// of 1/150. Closes that are missing or zero are skipped, which also avoids dividing by
        /// zero.
        /// </summary>
        private void UpdateExchangeRates(Statement statement, string accountID)
        {
            string currency = _ImportContext.DatabaseService.GetBaseCurrency();
            foreach (var ratePair in _ConversionRatesToDownload)
            {
                bool direct = false;
                var tickerCandidate = $"{ratePair.Key}_{currency}";

                if (_Instruments[accountID] != null)
                {
                    Model.Instrument instrument = _Instruments[accountID].FirstOrDefault(p => p.name == tickerCandidate);
                    //there are some quote currencies with no rates. We need to do inverted rates. 
                    if (instrument == null)
                    {
                        direct = true;
                        tickerCandidate = $"{currency}_{ratePair.Key}"; 
                        instrument = _Instruments[accountID].FirstOrDefault(p => p.name == tickerCandidate);
                    }
                    
                    if (instrument != null)
                    {
                        var historicalDataBlock = _RestService.GetHistoricalData(instrument.name, "D", ratePair.Value, DateTime.Now);
                        foreach (var candle in historicalDataBlock.candles)
                        {
                            HistoricalPrice convertedCandle = Util.ConvertCandle(_ImportContext, candle, BarSize.OneDay);
                            if (convertedCandle != null)
                            {
                                if (convertedCandle.Close.HasValue)
                                {
                                    if (convertedCandle.Close.Value != decimal.Zero)
                                    {
                                        statement.ConversionRates.Add(new Statement.ConversionRate(ratePair.Key, convertedCandle.Date, direct ? decimal.One / convertedCandle.Close.Value : convertedCandle.Close.Value));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps each traded instrument to its earliest trade date in the statement. It then adds
        /// each open-position instrument not already present, starting from the database's last
        /// end-of-day price date for it, or one year back when there is none. A traded instrument
        /// keeps its trade date even if it is also open.
        /// </summary>
        private Dictionary<string, DateTime> InstrumentsToDownload(Statement statement, string accountID)
        {
            Dictionary<string, DateTime> instruments = new Dictionary<string, DateTime>();
            List<OpenPosition> openPosition = _RestService.GetOpenPositions(accountID);

            if (statement.Trades.Count != 0)
            {
                // Keys are the distinct tickers, so ToDictionary cannot meet a duplicate.
                instruments = statement.Trades.GroupBy(trade => trade.Ticker)
                            .Select(g => new { Ticker = g.First().Ticker, Date = g.Min(t => t.Date) })
                            .ToDictionary(e => e.Ticker, x => x.Date);
            }

            // add instruments from the open positions.
            foreach (OpenPosition position in openPosition)
            {
                if (!instruments.ContainsKey(position.instrument))
                {
                    DateTime? downloadDate = _ImportContext.DatabaseService.GetLastEODPriceDate(ConvertToPMInstrument(position.instrument, _ImportContext));
                    if (downloadDate != null)
                    {
                        instruments[position.instrument] = downloadDate.Value;
                    }
                    else // a year of data by default
                    {
                        instruments[position.instrument] = DateTime.Now.AddYears(-1);
                    }
                }
            }

            return instruments;
        }

        /// <summary>
        /// Builds the host's instrument for an Oanda name: ticker and description are the name
        /// itself, type Forex, multiplier one, and the currency is the quote part found by
        /// GetCurrency.
        /// </summary>
        public static PriraTor.Plugin.Model.Instrument ConvertToPMInstrument(string instrument, ImportContext context)
        {
            PriraTor.Plugin.Model.Instrument pmInstrument = new PriraTor.Plugin.Model.Instrument()
            {
                Ticker = instrument,
                Description = instrument,
                Type = InstrumentType.Forex,
                OptionType = OptionType.None,
                Multiplier = decimal.One,
                Currency = GetCurrency(instrument, context),
            };

            return pmInstrument;
        }
    }
}
