/*
 * Turns a transaction export into one statement of trades and cash transfers. Each row's action
 * picks the path: journal rows become transfer cash transactions, and every other action becomes a
 * trade whose symbol text is matched against equity and option patterns for ticker, underlying,
 * strike, put or call and expiration. Trade times are built per ticker from a dictionary holding
 * the last trade seen, so same-day trades of one ticker get one-minute steps and distinct ids.
 * Rows that throw are reported and skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class SpeedTraderNew : ExcelImporterBaseClass
    {
        private class ColumnNames
        {
            public const string Action = "action";
            public const string Amount = "amount";
            public const string Commission = "commission";
            public const string Customer = "customer";
            public const string Description = "description";
            public const string Fees = "fees";
            public const string Currency = "held_currency_code";
            public const string Price = "price";
            public const string Quantity = "quantity";
            public const string SecurityType = "security_type";
            public const string Symbol = "Symbol";
            public const string TransactionDate = "transaction_date";
            public const string Principal = "principal";
        }


        /// <summary>
        /// After "OPTION " captures a greedy ticker, six digits read later as MMddyy, P or C, and a
        /// strike of digits with an optional dot and at most one decimal digit; symbol holds all of
        /// it.
        /// </summary>
        private Regex _OptionPattern = new Regex(@"OPTION\s(?<symbol>(?<ticker>.*)(?<date>\d{6})(?<pc>[P|C])(?<strike>\d+[.]?\d?))");
        /// <summary>
        /// Everything after "EQUITY " becomes the ticker.
        /// </summary>
        private Regex _EquityPattern = new Regex(@"EQUITY\s(?<ticker>.*)");

        public SpeedTraderNew() : base()
        {
            _ShortDescription = "SpeedTrader New";
            _ID = "SpeedTraderNew_ID";
            _FirstButtonText = "SpeedTrader Excel file";
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            int rowNumber = 1;
            // Holds the last trade built for each ticker; later rows read it to place their time
            // after it.
            Dictionary<string, PriraTor.Plugin.Model.Statement.Trade> openByTicker = new Dictionary<string, Statement.Trade>();

            Statement statement = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = baseCurrency;

            foreach (DataRow row in table.Rows)
            {
                string textLine = ExcelReader.RowToString(row, false);
                try
                {
                    // Stays the raw row text for journal rows; trades replace it with a
                    // ticker-and-ticks id.
                    string tradeID = textLine;

                    // Journal rows may leave quantity and price empty; these read as zero then.
                    decimal.TryParse(Convert.ToString(row[ColumnNames.Quantity]), NumberStyles.Any, _Culture, out decimal size);
                    decimal.TryParse(Convert.ToString(row[ColumnNames.Price]), NumberStyles.Any, _Culture, out decimal price);
                    // Unlike quantity and price, these four cells must be readable numbers on
                    // every row, journal rows included; an empty or non-text cell throws and the
                    // whole row is reported.
                    decimal commission = decimal.Parse((string)row[ColumnNames.Commission], NumberStyles.Any, _Culture);
                    decimal fees = decimal.Parse((string)row[ColumnNames.Fees], NumberStyles.Any, _Culture);
                    decimal principal = decimal.Parse((string)row[ColumnNames.Principal], NumberStyles.Any, _Culture);
                    decimal amount = decimal.Parse((string)row[ColumnNames.Amount], NumberStyles.Any, _Culture);

                    string transactionDate = (string)row[ColumnNames.TransactionDate];
                    // Drops the last three characters before parsing in the importer's culture;
                    // text shorter than three characters throws and the row is reported.
                    DateTime creationDate = (DateTime.Parse(transactionDate.Remove(transactionDate.Count() - 3), _Culture));
                    string currency = (string)row[ColumnNames.Currency];
                    string symbol = (string)row[ColumnNames.Symbol];
                    string description = (string)row[ColumnNames.Description];

                    // Holds the ticker handed to the trade, not an exchange; it stays empty when
                    // neither pattern matches.
                    string exchange = string.Empty;

                    decimal strikePrice = new decimal();

                    string action = ((string)row[ColumnNames.Action]).ToLower();
                    OptionType optionType = OptionType.None;
                    InstrumentType instrumentType = InstrumentType.Equity;
                    DateTime expirationDate = DateTime.MaxValue;

                    // check if it is an Equity or an Option
                    Match mEq = _EquityPattern.Match(symbol);
                    Match mOpt = _OptionPattern.Match(symbol);
                    string underlyingSymbol = string.Empty;

                    // Any action other than "journal" is treated as a trade.
                    if (action != "journal")
                    {
                        // Recovers the contract multiplier from the cash amount. For example,
                        // principal −1500 at price 15 for 1 contract gives −1500 / (15 × 1 × −1) =
                        // 100. A zero, empty or unreadable price or quantity throws
                        // DivideByZeroException, and the row is reported.
                        decimal priceRead = principal / (price * size * -1);


                        if (mEq.Success)
                        {
                            exchange = mEq.Groups["ticker"].Value;
                            underlyingSymbol = exchange;
                        }
                        // Checked after the equity match, so option values win if both patterns
                        // match.
                        if (mOpt.Success)
                        {
                            instrumentType = InstrumentType.Option;
                            exchange = mOpt.Groups["symbol"].Value;
                            underlyingSymbol = mOpt.Groups["ticker"].Value;
                            // Parsed with _Culture, so the dot in the strike is read by that
                            // culture's rules.
                            strikePrice = decimal.Parse(mOpt.Groups["strike"].Value, _Culture);
                            if (mOpt.Groups["pc"].Value.ToLower() == "p")
                                optionType = OptionType.Put;
                            else
                                optionType = OptionType.Call;
                            // The six digits are month, day and two-digit year.
                            expirationDate = DateTime.ParseExact(mOpt.Groups["date"].Value, "MMddyy", _Culture);
                        }

                        Statement.Trade currentTrade = null;

                        if (openByTicker.ContainsKey(exchange))
                        {
                            currentTrade = openByTicker[exchange];
                        }
                        // Compares only the calendar day, so same-day rows of one ticker chain:
                        // three rows parsed at midnight become 10:00, 10:01 and 10:02.
                        if (currentTrade != null && currentTrade.Ticker == exchange && currentTrade.Date.Year == creationDate.Year &&
                            currentTrade.Date.Month == creationDate.Month && currentTrade.Date.Day == creationDate.Day)
                        {
                            creationDate = currentTrade.Date;
                            creationDate = creationDate.AddMinutes(1);
                        }
                        else
                        {
                            // The first trade of a ticker on a new day is placed ten hours after
                            // its parsed time.
                            creationDate = creationDate.AddHours(10);
                        }

                        // The one-minute step keeps same-day ids of one ticker apart.
                        tradeID = string.Format("{0}_{1}", exchange, creationDate.Ticks.ToString());


                        // priceRead goes in as the multiplier and commission plus fees as the
                        // cost; equities keep MaxValue expiry, OptionType.None and a zero strike.
                        Statement.Trade trade = new Statement.Trade(creationDate, exchange, description, size,
                            priceRead, price, currency, instrumentType, "", commission + fees, "", expirationDate, optionType, strikePrice, tradeID);

                        trade.UnderlyingSymbol = underlyingSymbol;
                        statement.Trades.Add(trade);
                        // Replaces the earlier entry so the next row of this ticker chains from
                        // this trade.
                        openByTicker[exchange] = trade;
                    }
                    else if (action == "journal")
                    {
                        // Journal rows keep the unshifted parsed date and record the amount column
                        // as a transfer; rowNumber is passed as it stands.
                        Statement.CashTransaction ct = new Statement.CashTransaction(creationDate, amount, CashTransactionType.Transfer, description, currency, rowNumber);
                        statement.CashTransactions.Add(ct);
                    }
                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}",
                        textLine, ex.Message), PriraTor.Common.Feedback.MessageType.Error);
                }
            }


            return new List<Statement>() { statement };
        }





        /// <summary>
        /// Checks twelve headers in order, passing Warning as the message type, and returns false
        /// at the first failed check.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Action, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Amount, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Commission, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Customer, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Fees, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Currency, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Price, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Quantity, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.SecurityType, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Symbol, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.TransactionDate, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;

            if (!Utils.CheckColumn(ColumnNames.Principal, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            return true;
        }

    }
}
