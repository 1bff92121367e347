/*
 * Turns a Charles Schwab transaction export into one Statement of cash transactions and trades,
 * all recorded in USD. ColumnsAreOK requires a fixed set of headers, and TableStartPattern
 * identifies the row that opens the transactions table. ProcessDataTable walks the rows from last
 * to first and classifies each one by its Action text. Rows matching a cash rule become cash
 * transactions, and every other row becomes a stock or option trade. Trades of one ticker on the
 * same calendar day get times a minute apart, tracked through the _LastInsertedTrades map.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using PriraTor.Common;
using PriraTor.Common.Feedback;

namespace ExcelBasedImporters
{
    public class Schwab : ExcelImporterBaseClass
    {
        private const string _XLSDialogFilter = "Excel files (*.xls;*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";
        private const string CurrencyKey = "Currency";

        private class ColumnNames
        {
            public const string Date = "Date";
            public const string Symbol = "Symbol";
            public const string Quantity = "Quantity";
            public const string Action = "Action";
            public const string Description = "Description";
            public const string Price = "Price";
            public const string Amount = "Amount";
            public const string Commission = "Fees & Comm";
            public const string SettlementDate = "Settlement Date";
        }
        private class Constants
        {
            public const string SELL = "sell";
            public const string BUY = "buy";
        }

        public Schwab()
        {
            _ShortDescription = "Charles Schwab";
            _ID = "Charles Schwab XLS";
            _FirstButtonText = "Transactions";
            // Predicate over a row's cells: true when the first cell starts with "Transactions".
            TableStartPattern = row => row[0].StartsWith("Transactions");
        }
        /// <summary>
        /// Fallback for date cells of the form "&lt;date&gt; as of &lt;date&gt;". Because .* is
        /// greedy, the group captures everything before the last whitespace followed by "as".
        /// </summary>
        private Regex datePattern = new Regex(@"(?<date>.*)\sas.*");
        /// <summary>
        /// Matches option tickers made of an underlying, an expiry in MM/dd/yyyy form, a strike,
        /// and a trailing P or C, with single whitespace between the parts.
        /// </summary>
        private Regex _optionsPattern = new Regex(@"(?<underlying>.*)\s(?<exp>\d{2}/\d{2}/\d{4})\s(?<strike>.*)\s(?<pc>[P|C])");

        /// <summary>
        /// The statement's base currency comes from the database, but every entry below is tagged
        /// "USD" regardless.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // rowNr is passed as the conversion rate of the USD cash entries, so each gets rate 1.
            int rowNr = 1;
            Statement statement = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = baseCurrency;

            // The first column whose name contains "Comm" is used for commission. An empty result
            // means commission stays 0 for every trade.
            var commissionColumnName = GetCommissionColumnName(table);

            // Rows are walked bottom-up, so trade times and EndDate follow that reversed order.
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dataRow = table.Rows[i];

                string lineNumber = ExcelReader.RowToString(dataRow, false);

                try
                {
                    DateTime date;

                    // When the normal date parse fails, the regex prefix is parsed with
                    // DateTime.Parse. An unparsable prefix throws and becomes a line warning
                    // through the catch. A cell that does not match the regex is reported and the
                    // row is skipped.
                    if (!TryParseDate(ColumnNames.Date, dataRow, out date))
                    {
                        var dm = datePattern.Match((string)dataRow[ColumnNames.Date]);

                        if (dm.Success)
                        {
                            date = DateTime.Parse(dm.Groups["date"].Value);
                        }
                        else
                        {
                            _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: unknown date pattern",
                            lineNumber), MessageType.Warning);
                            continue;
                        }
                    }

                    string ticker;
                    TryParseString(ColumnNames.Symbol, dataRow, out ticker, false);
                    string action;

                    TryParseString(ColumnNames.Action, dataRow, out action, true);

                    // Casting the cell to string throws for a DBNull cell, and the catch then
                    // reports the row and skips it.
                    string description = (string)dataRow[ColumnNames.Description];

                    decimal amount = 0m;
                    TryParseDecimal(ColumnNames.Amount, dataRow, out amount);

                    // Lowercased once here, so every action test below is case-insensitive.
                    action = action.ToLower();

                    // An empty action is typed from keywords in the description, with Deposit as
                    // the default. The checks all run in order, so a later match overrides an
                    // earlier one: a description containing both "DIV" and "INTEREST" ends as
                    // interest, and "BORROW" overrides everything before it.
                    if (action == "")
                    {
                        CashTransactionType type = CashTransactionType.Deposit;

                        if (description.Contains("ADJ"))
                        {
                            type = CashTransactionType.DateAdjustment;
                        }

                        if (description.Contains("DIV"))
                        {
                            type = amount > 0 ? CashTransactionType.DividendReceived : CashTransactionType.DividendWithholdingTax;
                        }

                        if (description.Contains("JOURNAL FRM"))
                        {
                            type = CashTransactionType.Deposit;
                        }

                        if (description.Contains("JOURNAL TO"))
                        {
                            type = CashTransactionType.Withdrawal;
                        }

                        if (description.Contains("CHECK"))
                        {
                            type = amount > 0 ? CashTransactionType.Deposit : CashTransactionType.Withdrawal;
                        }

                        if (description.Contains("INTEREST"))
                        {
                            type = amount > 0 ? CashTransactionType.InterestReceived : CashTransactionType.Interest;
                        }

                        if (description.Contains("BORROW"))
                        {
                            type = CashTransactionType.Interest;
                        }

                        var cashTransaction = new Statement.CashTransaction(date, amount, type, description, "USD", rowNr);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (action.Contains("interest"))
                    {
                        var cashTransaction = new Statement.CashTransaction(date, amount, amount > 0 ? CashTransactionType.InterestReceived : CashTransactionType.Interest, description, "USD", rowNr);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (action == "wire funds" || action.Contains("journal") || action.ToLower().Contains("transfer"))
                    {
                        var cashTransaction = new Statement.CashTransaction(date, amount, amount > 0 ? CashTransactionType.Deposit : CashTransactionType.Withdrawal, description, "USD", rowNr);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (action.Contains("fee"))
                    {
                        var cashTransaction = new Statement.CashTransaction(date, amount, CashTransactionType.Fee, description, "USD", rowNr);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (action == "misc cash entry" || action.Contains("adj"))
                    {
                        var cashTransaction = new Statement.CashTransaction(date, amount, CashTransactionType.DateAdjustment, description, "USD", rowNr);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (action.Contains("div"))
                    {
                        var cashTransaction = new Statement.CashTransaction(date, amount, amount > 0 ? CashTransactionType.DividendReceived : CashTransactionType.DividendWithholdingTax, description, "USD", rowNr);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else
                    {

                        InstrumentType type = InstrumentType.Stock;
                        decimal multiplier = 1;

                        decimal commission = 0m;
                        // Commission is read from whichever column GetCommissionColumnName found.
                        if (commissionColumnName != "") TryParseDecimal(commissionColumnName, dataRow, out commission);

                        decimal price;
                        // Expired and assigned rows get price 0 regardless of the Price cell.
                        if (action == "expired" || action == "assigned")
                        {
                            price = 0;
                        }
                        else
                        {
                            TryParseDecimal(ColumnNames.Price, dataRow, out price);
                        }

                        decimal quantity = 0;
                        TryParseDecimal(ColumnNames.Quantity, dataRow, out quantity);

                        // Any action containing "sell", such as "sell to open", negates the
                        // quantity.
                        if (action.ToLower().Contains(Constants.SELL))
                            quantity *= -1;

                        Statement.Trade lastTrade = null;
                        if (_LastInsertedTrades.ContainsKey(ticker)) lastTrade = _LastInsertedTrades[ticker];

                        // If the previous trade of this ticker fell on the same calendar day, this
                        // trade is placed one minute after it. Otherwise the parsed date is
                        // shifted by ten hours. For example, three same-day buys with midnight
                        // dates become 10:00, 10:01 and 10:02.
                        if (lastTrade != null)
                        {
                            if (lastTrade.Ticker == ticker && lastTrade.Date.Year == date.Year && lastTrade.Date.Month == date.Month && lastTrade.Date.Day == date.Day)
                            {
                                date = lastTrade.Date;
                                date = date.AddMinutes(1);
                            }
                            else
                                date = date.AddHours(10);
                        }
                        else
                        {
                            date = date.AddHours(10);
                        }

                        // Options are recognised from the ticker text, not from the action or
                        // description.
                        var om = _optionsPattern.Match(ticker);

                        Statement.Trade trade;
                        if (om.Success)
                        {
                            type = InstrumentType.Option;

                            decimal outStrike = 0m;
                            // A strike that does not parse leaves 0.
                            decimal.TryParse(om.Groups["strike"].Value, out outStrike);

                            var underlyingSymbol = om.Groups["underlying"].Value;

                            DateTime xprDate = DateTime.MinValue;
                            // The expiry is read with the importer's culture. A failed parse sets
                            // xprDate to DateTime.MinValue.
                            DateTime.TryParseExact(om.Groups["exp"].Value,
                                "MM/dd/yyyy",
                                _Culture,
                                System.Globalization.DateTimeStyles.None,
                                out xprDate);

                            // Any letter other than "P" is treated as a call.
                            var outPutType = om.Groups["pc"].Value == "P" ? OptionType.Put : OptionType.Call;

                            // Options use a fixed contract multiplier of 100. Trades are priced in
                            // USD, like the cash entries.
                            trade = new Statement.Trade(date, ticker, description, quantity, 100, price, "USD",
                                type, "", commission, "", xprDate, outPutType, outStrike, lineNumber);

                            trade.UnderlyingSymbol = underlyingSymbol;
                        }
                        else
                        {
                            trade = new Statement.Trade(date, ticker, description, quantity, multiplier, price, "USD",
                                type, "", commission, "", lineNumber);
                        }

                        // EndDate is overwritten on every trade, so it ends as the date of the
                        // last trade processed, which is the topmost trade row of the table.
                        statement.EndDate = trade.Date;
                        statement.Trades.Add(trade);

                        // Records this trade as the ticker's latest, for the same-day time spacing
                        // above.
                        _LastInsertedTrades[ticker] = trade;
                    }
                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}",
                        lineNumber, ex.Message), MessageType.Warning);
                    continue;
                }
            }

            return new List<Statement>() { statement };

        }

        /// <summary>
        /// Returns the first column whose name contains "Comm", case-sensitively, or "" if there is
        /// none.
        /// </summary>
        private string GetCommissionColumnName(DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                if (column.ColumnName.Contains("Comm"))
                    return column.ColumnName;
            }

            return "";
        }

        /// <summary>
        /// Checks stop at the first missing column, so only that one is reported. The exact header
        /// "Fees &amp; Comm" is required here, even though processing finds the commission column
        /// by partial name.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!CheckColumn(ColumnNames.Date, table, MessageType.Error))
                return false;
            if (!CheckColumn(ColumnNames.Symbol, table, MessageType.Error))
                return false;

            if (!CheckColumn(ColumnNames.Quantity, table, MessageType.Error))
                return false;

            if (!CheckColumn(ColumnNames.Action, table, MessageType.Error))
                return false;

            if (!CheckColumn(ColumnNames.Description, table, MessageType.Error))
                return false;

            if (!CheckColumn(ColumnNames.Price, table, MessageType.Error))
                return false;

            if (!CheckColumn(ColumnNames.Amount, table, MessageType.Error))
                return false;

            if (!CheckColumn(ColumnNames.Commission, table, MessageType.Error))
                return false;

            return true;
        }
        /// <summary>
        /// Reports a missing column through the feedback service with the given severity, and
        /// returns whether the column is present.
        /// </summary>
        private bool CheckColumn(string columnName, DataTable table, MessageType message)
        {
            bool status = table.Columns.Contains(columnName);
            if (!status)
                _ImportContext.FeedbackService.AddStatusText(columnName + " column is missing", message);
            return status;
        }
    }
}
