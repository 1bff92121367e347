/*
 * Turns the rows of a TD Ameritrade CSV, already loaded into a DataTable, into one Statement of
 * trades and cash transactions. ProcessDataTable reads the rows in order until it meets an
 * end-of-file marker row. A row whose description starts with bought, sold or removal of option
 * becomes a Trade. Any other row becomes a CashTransaction chosen by keywords in its description,
 * or is skipped. Trades share the inherited _LastInsertedTrades map, keyed by the raw symbol, so
 * that trades of one symbol on one day get increasing times. ColumnsAreOK checks that the required
 * headers are present.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Http.Formatting;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using static PriraTor.Plugin.Model.Statement;

namespace ExcelBasedImporters
{
    public class TDAmeritrade : ExcelImporterBaseClass
    {
        /// <summary>
        /// Not anchored, so it can match anywhere in the symbol text; the lazy ticker group takes
        /// the shortest prefix that is followed by a month-day-year run. Example: "XYZ Jan 15 2021
        /// 100.0 Call" gives ticker "XYZ", date "Jan 15 2021", strike "100.0" and pc "Call".
        /// </summary>
        Regex _OptionPattern = new Regex(@"(?<ticker>.*?)\s(?<date>\w+\s\d{1,2}\s\d{4})\s(?<strike>.*)\s(?<pc>\w+)");
        /// <summary>
        /// Sets only the texts and the id that the base class shows for this importer.
        /// </summary>
        public TDAmeritrade()
        {

            _ShortDescription = "TD Ameritrade csv";
            _ID = "TDAmeritrade_CSV_ID";
            _FirstButtonText = "TDA csv";
        }

        /// <summary>
        /// Header texts that must match the CSV column names exactly, since rows are indexed by
        /// these strings.
        /// </summary>
        private class ColumnNames
        {
            public const string DATE = "DATE";
            public const string TRANSACTIONID = "TRANSACTION ID";
            public const string DESCRIPTION = "DESCRIPTION";
            public const string QUANTITY = "QUANTITY";
            public const string SYMBOL = "SYMBOL";
            public const string PRICE = "PRICE";
            public const string COMMISSION = "COMMISSION";
            public const string AMOUNT = "AMOUNT";
            public const string NET_CASH_BALANCE = "NET CASH BALANCE";
            public const string REG_FEE = "REG FEE";
            public const string CUSIP = "CUSIP";
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            int counter = 1;
            Statement statement = new Statement();
            // The base currency is stored on the statement and is also passed to every trade as
            // its currency.
            string primaryCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = primaryCurrency;
            foreach (DataRow row in table.Rows)
            {
                // Read before the end-of-file check so that every warning below can name the row
                // by its transaction id.
                string transactionId = (string)row[ColumnNames.TRANSACTIONID];
                // A first cell equal to the marker stops the loop, so no row after it is read.
                if ((string)(row[0]) == "***END OF FILE***")
                {
                    break;
                }
                try
                {
                    DateTime date;
                    string description = (string)row[ColumnNames.DESCRIPTION];
                    // Parsed with the importer's culture; a row whose date fails to parse is
                    // reported as a warning and dropped.
                    if (!DateTime.TryParse((string)(row[ColumnNames.DATE]), _Culture, DateTimeStyles.None, out date))
                    {
                        _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {transactionId}  message: unknown date pattern", Common.Feedback.MessageType.Warning);
                        continue;

                    }
                    decimal quantity = 0m;
                    // Digits, a decimal point and thousands separators are accepted; a sign leaves
                    // quantity 0. The direction comes from the description instead.
                    decimal.TryParse((string)(row[ColumnNames.QUANTITY]), NumberStyles.AllowThousands | NumberStyles.AllowDecimalPoint, _Culture, out quantity);
                    decimal price = 0m;
                    // NumberStyles.Number allows a sign, so negative prices, commissions and
                    // amounts keep it; a failed parse leaves 0.
                    decimal.TryParse((string)(row[ColumnNames.PRICE]), NumberStyles.Number, _Culture, out price);
                    decimal commission = 0m;
                    decimal.TryParse((string)(row[ColumnNames.COMMISSION]), NumberStyles.Number, _Culture, out commission);
                    decimal amount = 0m;
                    decimal.TryParse((string)(row[ColumnNames.AMOUNT]), NumberStyles.Number, _Culture, out amount);

                    string tickerSymbol = (string)row[ColumnNames.SYMBOL];

                    // Lowercased once for the keyword checks below; the new-account-funding check
                    // alone uses the original case.
                    string descriptionLower = description.ToLower();

                    // Example: "Sold 10 ..." with quantity 10 becomes -10, so sells and option
                    // removals are stored as negative quantities.
                    if (descriptionLower.StartsWith("sold") || descriptionLower.StartsWith("removal of option"))
                    {
                        quantity *= -1;
                    }

                    if (descriptionLower.StartsWith("bought") || descriptionLower.StartsWith("sold") || descriptionLower.StartsWith("removal of option"))
                    {
                        Statement.Trade recentTrade = null;
                        // Looked up by the raw symbol column, before any option ticker is cut out,
                        // matching the key written after the trade is built.
                        if (_LastInsertedTrades.ContainsKey(tickerSymbol))
                        {
                            recentTrade = _LastInsertedTrades[tickerSymbol];
                        }

                        // Another trade of this symbol on the same calendar day goes one minute
                        // after it, so same-day trades keep their file order. Example: the first
                        // trade gets 10:00, the second 10:01 and the third 10:02.
                        if (null != recentTrade
                            && recentTrade.Date.Year == date.Year
                            && recentTrade.Date.Month == date.Month
                            && recentTrade.Date.Day == date.Day)
                        {
                            date = recentTrade.Date;
                            date = date.AddMinutes(1);
                        }
                        else
                        {
                            // Adds ten hours to the parsed date, which gives 10:00 when the date
                            // column has no time of day.
                            date = date.AddHours(10);
                        }

                        // Defaults for a row whose symbol is not an option; the estimated
                        // multiplier below may still change the type to Future.
                        InstrumentType instrumentType = InstrumentType.Other;
                        DateTime expiration = DateTime.MinValue;
                        Match match = _OptionPattern.Match(tickerSymbol);
                        OptionType optionType = OptionType.Underlying;
                        decimal strike = 0;
                        decimal multiplier = 1;
                        decimal fees = 0;
                        if (match.Success)
                        {
                            instrumentType = InstrumentType.Option;
                            
                            // ParseExact throws when the date group fits neither format; the outer
                            // catch then reports the row and drops it.
                            expiration = DateTime.ParseExact(match.Groups["date"].Value, new string[] { "MMM dd yyyy", "MMM d yyyy" }, _Culture, DateTimeStyles.None);
                            tickerSymbol = match.Groups["ticker"].Value;

                            // This overload uses the current culture rather than _Culture; a
                            // failed parse leaves the strike at 0.
                            decimal.TryParse(match.Groups["strike"].Value, out strike);
                            // Only the exact words "Call" and "Put" are recognised; any other
                            // value leaves the type as Underlying.
                            if (match.Groups["pc"].Value == "Call")
                            {
                                optionType = OptionType.Call;
                            }
                            if (match.Groups["pc"].Value == "Put")
                            {
                                optionType = OptionType.Put;
                            }

                            multiplier = 100m;
                        }
                        else
                        {
                            // Estimate the multiplier from the amount, the price and the quantity.
                            multiplier = (amount + commission) / (price * quantity);
                            // Example: a buy with amount -1505, commission 5, price 15 and
                            // quantity 100 gives -1500 / 1500 = -1, which becomes 1 and stays
                            // Other. A sale of 100 with amount 1495 gives 1500 / -1500, also 1.
                            // With amount -50000, price 1000 and quantity 1 the result is 50, so
                            // the row becomes a Future. A zero price or quantity throws a
                            // divide-by-zero error, and the catch drops the row.
                            multiplier = Math.Abs(Math.Round(multiplier, 4));
                            if (multiplier != 1m)
                            {
                                instrumentType = InstrumentType.Future;
                            }

                        }

                        // The transaction id is passed as the trade's counter, and fees stays 0 on
                        // every path here.
                        Trade trade = new Trade(date, tickerSymbol, description, quantity, multiplier, price, primaryCurrency,
                            instrumentType, commission: commission + fees, expiration: expiration, optionType: optionType, strike: strike, counter: transactionId);

                        // The latest trade per raw symbol is overwritten each time, so the next
                        // same-day trade is timed from this one.
                        _LastInsertedTrades[(string)row[ColumnNames.SYMBOL]] = trade;

                        statement.Trades.Add(trade);
                    }
                    else
                    {
                        // Cash rows with a zero or unparsed amount are dropped before
                        // classification.
                        if (amount == 0) continue;
                        CashTransactionType cashTransactionType;
                        // Checks run in order and the first match wins. Example: a description
                        // holding both "interest" and "fee" is treated as interest. Interest with
                        // a positive amount is income and is otherwise InterestPaid.
                        if (descriptionLower.Contains("interest"))
                        {
                            cashTransactionType = CashTransactionType.InterestPaid;
                            if (amount > 0) cashTransactionType = CashTransactionType.Interest;
                        }
                        else if (descriptionLower.Contains("fee"))
                        {
                            cashTransactionType = CashTransactionType.PayableFee;
                        }
                        else if (descriptionLower.Contains("withholding"))
                        {
                            cashTransactionType = CashTransactionType.WithholdingTax;
                        }
                        else if (descriptionLower.Contains("disbursement"))
                        {
                            cashTransactionType = CashTransactionType.Withdrawal;
                        }
                        else if (description.Contains("ELECTRONIC NEW ACCOUNT FUNDING"))
                        {
                            cashTransactionType = CashTransactionType.Deposit;
                        }
                        else if (descriptionLower.Contains("distribution"))
                        {
                            cashTransactionType = CashTransactionType.OptionDistribution;
                        }
                        else if (descriptionLower.Contains("dividend"))
                        {
                            cashTransactionType = CashTransactionType.DividendPayment;
                        }
                        else if (descriptionLower.Contains("transfer"))
                        {
                            // Example: a transfer of 500 is a Deposit, and one of -500 is a
                            // Withdrawal.
                            cashTransactionType = amount > 0 ? CashTransactionType.Deposit : CashTransactionType.Withdrawal;
                        }
                        else if (descriptionLower.Contains("wire incoming"))
                        {
                            cashTransactionType = CashTransactionType.Deposit;
                        }
                        else if (descriptionLower.Contains("rebate")) 
                        {
                            cashTransactionType = CashTransactionType.IBKRLendingRebate;
                        }
                        else
                        {
                            // A description that matches none of the keywords is skipped without a
                            // warning.
                            continue;
                        }


                        // The currency is fixed to "USD" here, while trades use the base currency
                        // read above.
                        CashTransaction cash = new CashTransaction(date, amount, cashTransactionType, description, "USD", counter);
                        statement.CashTransactions.Add(cash);

                    }
                }
                catch (Exception ex)
                {
                    // Any exception in a row is reported with the transaction id, and the loop
                    // goes on with the next row.
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {transactionId}  message: {ex.Message}", Common.Feedback.MessageType.Warning);
                }
            }

            // The result always holds exactly one statement, even when no row produced anything.
            return new List<Statement>() { statement };
        }

        /// <summary>
        /// Checks six headers in a fixed order and returns false at the first one that is missing.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.DATE, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.TRANSACTIONID, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.SYMBOL, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.PRICE, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.QUANTITY, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.AMOUNT, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            return true;

        }
    }
}
