/*
 * Turns an Options House activity export, already loaded into a DataTable, into a single Statement
 * of cash transactions and stock or option trades. ColumnsAreOK must pass before ProcessDataTable
 * walks the rows from last to first. The walk skips disclaimer and blank rows and sorts each
 * remaining row by its Description text into deposits or withdrawals, dividends, borrow fees and
 * other fees. A row that matches none of these but has a non-zero quantity becomes a trade.
 * IsHeader finds the header row by its date and TransactionID captions. A row that fails to parse
 * is reported through the feedback service and skipped, and the rest of the import carries on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    /// <summary>
    /// Every trade and cash transaction it produces is recorded in USD, and each cash transaction
    /// gets a conversion rate of 1, whatever base currency the database reports.
    /// </summary>
    public class OptionsHouse : ExcelImporterBaseClass
    {
        #region Private Fields

        private Regex _OptionsPattern = new Regex(@"(?<underlying>.*?)\s(?<date>\d{0,2})\s?(?<month>\w{3})\s(?<year>\d+)\s.*?(?<strike>[0-9.]+)\s(?<putCall>\w+)");

        #endregion Private Fields

        #region Private Classes

        /// <summary>
        /// Column captions as they appear in the export header. Amount and NetAmount hold the same
        /// caption; ProcessDataTable reads the cash amount through Amount.
        /// </summary>
        private class ColumnNames
        {
            #region Public Fields

            public const string ActivityDate = "Activity Date";

            public const string Amount = "Amount";
            public const string Date = "Date";
            public const string Quantity = "Quantity";
            public const string Commission = "Commission";
            public const string ExpirationDate = "Expiration Date";
            public const string FillPrice = "Price per unit";
            public const string Fee = "Fee";
            public const string NetAmount = "Amount";
            public const string Description = "Description";
            public const string OptionType = "Type_1";
            public const string Side = "Side";
            public const string Strike = "Strike";
            public const string Symbol = "Symbol";
            public const string SecurityDescription = "Security Description";
            public const string Time = "Time";
            public const string Type = "Type";
            public const string TransactionID = "TransactionID";
            public const string UnderlyingSymbol = "Underlier Symbol";

            #endregion Public Fields

            public ColumnNames()
            {
            }
        }

        /// <summary>
        /// Lower-case keywords matched against the lower-cased Description. ProcessDataTable tests
        /// them in a fixed order and the first match wins, so "short borrow fees" is caught before
        /// the broader "fee" test, which would also match it.
        /// </summary>
        private class Constants
        {
            #region Public Fields

            /// <summary>
            /// The fee
            /// </summary>
            public const string FEE = "fee";

            /// <summary>
            /// The deposit
            /// </summary>
            public const string SETTLED_DEPOSIT = "ach deposit";

            /// <summary>
            /// The buy
            /// </summary>
            public const string BUY = "buy";

            /// <summary>
            /// The sell
            /// </summary>
            public const string SELL = "sell";

            /// <summary>
            /// The cash dividend
            /// </summary>
            public const string CASH_DIVIDEND = "cash dividend";

            /// <summary>
            /// The short borrow fees
            /// </summary>
            public const string SHORT_BORROW_FEES = "short borrow fees"; 

            #endregion Public Fields
        }
        #endregion Private Classes
        #region Public Constructors

        /// <summary>
        /// Sets the captions and identifier that the base class exposes for this importer; _Culture
        /// is left at the base-class default.
        /// </summary>
        public OptionsHouse()
        {
            _FirstButtonText = "Options House Excel";
            _ID = "OptionsHouse_ID";
            _ShortDescription = "Options House";
        } 

        #endregion Public Constructors
        #region Protected Methods

        /// <summary>
        /// Either date caption is accepted because ProcessDataTable later picks whichever of Date
        /// or Activity Date the table actually has.
        /// </summary>
        protected override bool IsHeader(string[] rowS)
        {
            return (rowS.Contains(ColumnNames.ActivityDate) || rowS.Contains(ColumnNames.Date)) &&
                rowS.Contains(ColumnNames.TransactionID);
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // Conversion rate passed to every cash transaction below; amounts are taken as USD at
            // a rate of 1.
            int currency = 1;
            Statement statement = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = baseCurrency;

            // Date is preferred when both captions exist. The same column drives both the skip
            // test below and the date parse.
            string dateColumn = table.Columns.Contains(ColumnNames.Date) ? ColumnNames.Date : ColumnNames.ActivityDate;

            // Rows are read bottom-up, so transactions are added to the statement in the reverse
            // of the table order.
            for (int f = table.Rows.Count - 1; f >= 0; f-- )
            {
                DataRow dataRow = table.Rows[f];
                // The row text is used in warning messages and is also passed as the last argument
                // of each trade.
                string rowString = dataRow.RowToString(false);
                // Footer rows holding the report disclaimer and rows with an empty date cell carry
                // no transaction and are skipped.
                if (((string)(dataRow[dateColumn])).StartsWith("This report does not serve")
                    || ((string)dataRow[dateColumn]).Contains("FINRA, SIPC")
                    || string.IsNullOrEmpty((string)dataRow[dateColumn]))
                {
                    continue;
                }

                string dateString = string.Empty;
                string timeString = string.Empty;

                try
                {
                    bool succeeded = true;

                    string description = (string)dataRow[ColumnNames.Description];
                    string symbol = (string)dataRow[ColumnNames.Symbol];
                    string securityDescription = string.Empty;
                    // Security Description is optional; its result is not checked, and the value
                    // is used only as the name of option trades.
                    TryParseString(ColumnNames.SecurityDescription, dataRow, out securityDescription, false);

                    decimal netAmount = 0m;
                    // A cash amount that will not parse skips the row with a warning before any
                    // date work. NumberStyles.Any accepts currency symbols, thousands separators
                    // and parentheses, so under a US culture "$(1,234.50)" reads as -1234.50.
                    if (!decimal.TryParse((string)dataRow[ColumnNames.Amount], NumberStyles.Any, _Culture, out netAmount))
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse net amount: {0}", rowString), MessageType.Warning);
                        continue;
                    }

                    // The row is skipped whenever the parse chain fails, so this starting value
                    // never reaches a transaction.
                    DateTime date = DateTime.Now;

                    // Each && step runs only if every earlier step succeeded, so the first failure
                    // stops the later parses.
                    succeeded = succeeded && TryParseString(dateColumn, dataRow, out dateString, false);

                    succeeded = succeeded && TryParseString(ColumnNames.Time, dataRow, out timeString, false);

                    // The date and time cells are joined with a space and must match one of two
                    // exact patterns. The first is a one- or two-digit day, a three-letter month,
                    // a two-digit year and an H:mm:ss time. The second is a two-digit day, a
                    // three-letter month, a four-digit year and an HH:mm:ss time. Month names are
                    // read with _Culture.
                    succeeded = succeeded && DateTime.TryParseExact(string.Format("{0} {1}", dateString, timeString), new string[] { "d-MMM-yy H:mm:ss", "dd-MMM-yyyy HH:mm:ss" }, _Culture, DateTimeStyles.None, out date);

                    // These never fail the row: an empty cell gives 0, and an unparsable cell
                    // gives 0 plus a warning.
                    decimal quantity = TryParse(dataRow, ColumnNames.Quantity);
                    decimal fillPrice = TryParse(dataRow, ColumnNames.FillPrice);
                    decimal commission = TryParse(dataRow, ColumnNames.Commission);

                    // Only the string and date parses decide this; quantity, price and commission
                    // problems do not.
                    if (!succeeded)
                    {
                        continue;
                    }

                    // A settled deposit's sign chooses its type: an amount of -500 becomes a
                    // Withdrawal of -500, and 500 a Deposit of 500.
                    if (description.ToLower().Contains(Constants.SETTLED_DEPOSIT))
                    {
                        Statement.CashTransaction cashTransaction = new Statement.CashTransaction(date, netAmount, netAmount > 0 ? CashTransactionType.Deposit : CashTransactionType.Withdrawal, description, "USD", currency);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (description.ToLower().StartsWith(Constants.CASH_DIVIDEND))
                    {
                        Statement.CashTransaction cashTransaction = new Statement.CashTransaction(date, netAmount, CashTransactionType.Dividend, description, "USD", currency);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (description.ToLower().StartsWith(Constants.SHORT_BORROW_FEES))
                    {
                        Statement.CashTransaction cashTransaction = new Statement.CashTransaction(date, netAmount, CashTransactionType.Interest, description, "USD", currency);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (description.ToLower().Contains(Constants.FEE))
                    {
                        // Reached only after the deposit, dividend and borrow-fee tests have
                        // failed, so any other description containing "fee" is booked here as a
                        // fee.
                        Statement.CashTransaction cashTransaction = new Statement.CashTransaction(date, netAmount, CashTransactionType.Fees, description, "USD", currency);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (quantity != 0m)
                    {
                        // A row that matches no cash keyword and has a zero quantity is dropped
                        // without a message; the rest become trades.
                        decimal fee = 0m;

                        string type = string.Empty;
                        string side = string.Empty;
                        string underlyingSymbol = string.Empty;

                        // The option type, side and underlier are read without failing the row,
                        // and fee is added to commission below.
                        TryParseString(ColumnNames.OptionType, dataRow, out type, false);
                        TryParseString(ColumnNames.Side, dataRow, out side, false);
                        TryParseString(ColumnNames.UnderlyingSymbol, dataRow, out underlyingSymbol, false);

                        TryParseDecimal(ColumnNames.Fee, dataRow, out fee);

                        // A Side containing "sell", such as "Sell to Close", negates the quantity,
                        // so 5 becomes -5; any other side keeps the quantity as read.
                        if (side.ToLower().Contains(Constants.SELL))
                        {
                            quantity = -quantity;
                        }

                        // An empty option type marks a stock trade, with the symbol used as both
                        // ticker and description, a multiplier of 1, and commission plus fee as
                        // its cost.
                        if (string.IsNullOrWhiteSpace(type))
                        {
                            Statement.Trade trade = new Statement.Trade(date, symbol, symbol, quantity, 1, fillPrice, "USD", InstrumentType.Stock, "", commission + fee, "", rowString);
                            statement.Trades.Add(trade);
                        }
                        else
                        {
                            decimal strike = 0m;
                            DateTime expirationDate = DateTime.MinValue;

                            // The results of these two parses are not checked, so the row is kept
                            // whether or not the expiration (d-MMM-yy) and strike parse.
                            TryParseDateFormat(ColumnNames.ExpirationDate, dataRow, "d-MMM-yy", out expirationDate);
                            TryParseDecimal(ColumnNames.Strike, dataRow, out strike);

                            // The multiplier is derived from cash. For example, a quantity of 2 at
                            // a price of 1.50, an amount of -305 and costs of 5 give |(-305 + 5) /
                            // (2 × 1.50)| = 100.
                            decimal multiplier = MultiplierCalculator(quantity, netAmount, fillPrice, commission + fee);
                            // Any type other than "call", in any case, is treated as a put.
                            OptionType optionType = type.ToLower() == "call" ? OptionType.Call : OptionType.Put;
                            // The trade's symbol is the ticker built by Utils from underlier,
                            // expiration, type and strike, while the security description becomes
                            // the trade's name.
                            string osiSymbol = Utils.Create2010OptionSymbologyTicker(underlyingSymbol, expirationDate, optionType, strike);

                            Statement.Trade trade = new Statement.Trade(date, osiSymbol, securityDescription, quantity, multiplier, fillPrice, "USD", InstrumentType.Option, "", commission + fee, "", expirationDate, optionType, strike, rowString);

                            trade.UnderlyingSymbol = underlyingSymbol;
                            statement.Trades.Add(trade);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception on a row is logged with its message and the row text, and the
                    // loop continues with the next row.
                    _ImportContext.FeedbackService.AddStatusText("Error: " + ex.Message, MessageType.Warning);
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}", rowString), MessageType.Warning);
                    continue;
                }

            }

            // All rows feed one statement, which is returned even when no row produced a
            // transaction.
            return new List<Statement> { statement };
        }

        /// <summary>
        /// Columns are checked in turn, and the first missing one ends the check with an
        /// error-level message. The date, time and option columns are not among those checked.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.TransactionID, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Description, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Symbol, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Quantity, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.FillPrice, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Amount, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Commission, table, MessageType.Error, _ImportContext))
            { return false; }

            return true;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Callers cannot tell a true zero from an empty cell or a bad value, since all three
        /// return 0; only the bad value also logs a warning.
        /// </summary>
        private decimal TryParse(DataRow row, string columnName)
        {
            decimal tryParse = 0m;
            string value = (string)row[columnName];
            if (!string.IsNullOrEmpty(value))
            {
                if (!decimal.TryParse(value, NumberStyles.Any, _Culture, out tryParse))
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse {0}: {1}", columnName, row.RowToString(false)), MessageType.Warning);
                }
            }
            return tryParse;
        }

        private DateTime GetThirdSaturday(int year, int month)
        {
            int fridayCount = 0;
            DateTime monthFirst = new DateTime(year, month, 1);

            while (true)
            {
                if (monthFirst.DayOfWeek == DayOfWeek.Friday)
                {
                    fridayCount++;
                    if (fridayCount == 3)
                    {
                        return monthFirst.AddDays(1);
                    }
                    else
                    {
                        monthFirst = monthFirst.AddDays(7);
                        continue;
                    }
                }

                monthFirst = monthFirst.AddDays(1);
            }
        }

        /// <summary>
        /// Calculates the multiplier.
        /// </summary>
        /// <param name="quantity">The quantity.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="price">The price.</param>
        /// <param name="commission">The commission.</param>
        /// <returns>System.Decimal.</returns>
        private decimal MultiplierCalculator(decimal quantity, decimal amount, decimal price, decimal commission)
        {
            // A zero quantity or price would divide by zero, so 100, the usual equity option
            // contract size, is returned instead.
            if (quantity * price == 0)
            {
                return 100m;
            }

            return Math.Abs((amount + commission) / (quantity * price));
        } 

        #endregion Private Methods
    }
}
