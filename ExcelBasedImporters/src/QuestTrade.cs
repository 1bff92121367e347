/*
 * Reads a Questrade activity export into one Statement per account number, creating each statement
 * the first time its account appears. ColumnsAreOK checks the required columns, then
 * ProcessDataTable walks the rows in table order and skips blank rows and the Other activity type.
 * Rows in a foreign currency get a rate from the currency service, or from the database if that
 * lookup fails, and the rate is stored on the statement. Trades whose symbol matches the option
 * pattern become option trades; other rows are sorted by ActivityType into stock trades, deposits,
 * fees, withdrawals and interest. Dates parse with the en-CA culture set in the constructor, and a
 * bad row is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    internal class QuestTrade : ExcelImporterBaseClass
    {
        #region Private Fields

        /// <summary>
        /// Splits a compact option symbol into a ticker, a one- or two-digit expiry day, a
        /// three-letter month, a two-digit year, P or C, and a strike. The lazy ticker ends at the
        /// first digits that are followed by this layout.
        /// </summary>
        private Regex _OptionsPattern = new Regex(@"(?<ticker>\w+?)(?<day>\d{1,2})(?<month>\w{3})(?<year>\d{2})(?<pc>[PC])(?<strike>[0-9\.]+)");

        #endregion Private Fields
        #region Private Classes

        /// <summary>
        /// Values compared with the ActivityType column. Trades, Fees, Deposits and Other must
        /// match exactly, while Withdraw and Interest are matched as prefixes.
        /// </summary>
        private class ActivityType
        {
            public const string Trades = "Trades";
            public const string Fees = "Fees and rebates";
            public const string Deposits = "Deposits";
            public const string Withdrawal = "Withdraw";
            public const string Other = "Other";
            public const string Interest = "Interest";
        }

        private class ColumnNames
        {
            public const string TransactionDate = "TransactionDate";
            public const string Action = "Action";
            public const string Symbol = "Symbol";
            public const string Description = "Description";
            public const string Quantity = "Quantity";
            public const string Price = "Price";
            public const string Commission = "Commission";
            public const string CurrencyDisplay = "CurrencyDisplay";
            public const string AccountNumber = "AccountNumber";
            public const string ActivityType = "ActivityType";
            public const string NetAmount = "NetAmount";
            public const string GrossAmount = "GrossAmount";
        }

        #endregion Private Classes
        #region Public Constructors

        public QuestTrade()
        {
            _ShortDescription = "Questrade Excel";
            _ID = "QuestTrade_ID";
            _FirstButtonText = "QuestTrade Excel file";

            // DateTime.Parse below reads transaction dates with this culture.
            _Culture = new CultureInfo("en-CA");
        }

        #endregion Public Constructors
        #region Protected Methods

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // Grows through GetStatement, one entry per distinct account number.
            List<Statement> statements = new List<Statement>();

            foreach (DataRow dataRow in table.Rows)
            {
                string row = dataRow.RowToString(false);
                // A row whose text is empty is treated as blank and skipped.
                if (string.IsNullOrEmpty(row))
                    continue;

                try
                {
                    bool succeeded = true;

                    var activityType = dataRow[ColumnNames.ActivityType].ToString();
                    // Other rows are skipped before any parsing, currency lookup or statement
                    // creation.
                    if (activityType == ActivityType.Other) continue;

                    var symbol = dataRow[ColumnNames.Symbol].ToString();
                    // A trailing ".TO" in any case is cut off, so "XYZ.TO" becomes "XYZ".
                    if (symbol.ToUpper().EndsWith(".TO"))
                        symbol = symbol.Remove(symbol.Length - 3);

                    // Not an exact-format parse; a date that will not parse throws, and the catch
                    // below reports the row.
                    var date = DateTime.Parse((string)dataRow[ColumnNames.TransactionDate], _Culture);

                    var action = dataRow[ColumnNames.Action].ToString();

                    var description = dataRow[ColumnNames.Description].ToString();

                    decimal quantity = 0m;
                    // The && chain stops at the first failure. The flag is checked only after the
                    // option or cash branch is chosen, so a failed row still reaches the statement
                    // lookup and the rate step.
                    succeeded = succeeded && TryParseDecimal(ColumnNames.Quantity, dataRow, out quantity);

                    decimal price = 0m;
                    succeeded = succeeded && TryParseDecimal(ColumnNames.Price, dataRow, out price);

                    decimal commission = 0m;
                    succeeded = succeeded && TryParseDecimal(ColumnNames.Commission, dataRow, out commission);

                    var currency = dataRow[ColumnNames.CurrencyDisplay].ToString();
                    var accountNumber = dataRow[ColumnNames.AccountNumber].ToString();
                    // Fetched before the rate step because the base currency to convert into comes
                    // from the statement.
                    Statement statement = GetStatement(statements, accountNumber);

                    decimal netCashAmount = 0m;
                    succeeded = succeeded && TryParseDecimal(ColumnNames.NetAmount, dataRow, out netCashAmount);

                    decimal currencyRate = 1m;

                    // Only a currency that differs from the base gets a rate; otherwise it stays
                    // 1. The rate is stored on the statement for that date and currency. The same
                    // rate scales trade commissions and tags cash transactions below.
                    if (currency != statement.BaseCurrency)
                    {
                        _ImportContext.FeedbackService.AddStatusText("Downloading exchange rate for: " + currency + "@" + date.ToShortDateString(), MessageType.Info);
                        var rateResult = _ImportContext.CurrencyRateService.GetCurrencyRate(date, currency, statement.BaseCurrency);
                        // An Error or NotFound result falls back to the database's stored
                        // conversion rate with a warning; any other result uses the downloaded
                        // value.
                        if (rateResult.Message == CurrencyQueryResult.Error)
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to download rate for: " + currency + ". Db Error", MessageType.Warning);
                            currencyRate = _ImportContext.DatabaseService.GetConversionRate(currency);
                        }
                        else if (rateResult.Message == CurrencyQueryResult.NotFound)
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unknown currency: " + currency, MessageType.Warning);
                            currencyRate = _ImportContext.DatabaseService.GetConversionRate(currency);
                        }
                        else
                        {
                            currencyRate = rateResult.Value;
                        }
                        statement.SetCurrencyRate(date, currency, currencyRate);
                    }

                    // The pattern is tried on every symbol, but only Trades rows take the option
                    // path; a matching non-trade row falls through to the cash branches.
                    Match m = _OptionsPattern.Match(symbol);

                    if (m.Success && activityType == ActivityType.Trades)
                    {
                        symbol = m.Groups["ticker"].Value;
                        int day = int.Parse(m.Groups["day"].Value);
                        // The three-letter month is upper-cased before lookup in the inherited
                        // _MonthCodes table.
                        int month = _MonthCodes[m.Groups["month"].Value.ToUpper()];
                        // The two-digit year is placed in the 2000s, so 25 gives 2025.
                        int year = int.Parse(m.Groups["year"].Value) + 2000;

                        OptionType type = OptionType.Put;
                        if (m.Groups["pc"].Value.ToUpper() == "C")
                            type = OptionType.Call;

                        // Invariant culture keeps '.' as the decimal point regardless of _Culture.
                        decimal strike = decimal.Parse(m.Groups["strike"].Value, CultureInfo.InvariantCulture);
                        // An impossible day for the month throws here, and the row is then
                        // reported by the catch.
                        DateTime expDate = new DateTime(year, month, day);

                        decimal grossAmount = 0m;
                        succeeded = succeeded && TryParseDecimal(ColumnNames.GrossAmount, dataRow, out grossAmount);

                        // For example, a buy of 2 at 1.50 with a gross amount of -300 gives |-300
                        // / (-1 × 2 × 1.50)| = 100. This runs before the success check, so a zero
                        // quantity or price throws DivideByZeroException, which the catch reports
                        // as an unparsable line.
                        decimal multiplier = Math.Abs(grossAmount / (-1 * quantity * price));

                        if (!succeeded)
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to parse row: " + row, MessageType.Warning);
                            continue;
                        }

                        // Commission is converted into the base currency by the rate, while price
                        // stays in the trade's own currency.
                        Statement.Trade trade = new Statement.Trade(date, symbol, description,
                        quantity, multiplier, price, currency, InstrumentType.Option, "", currencyRate * commission, "",
                        expDate, type, strike, row);

                        statement.Trades.Add(trade);
                    }
                    else
                    {
                        // Any failed field parse stops every non-option row here, including cash
                        // rows that do not use quantity or price.
                        if (!succeeded)
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to parse row: " + row, MessageType.Warning);
                            continue;
                        }

                        // Stock commission, like option commission above, is converted by the
                        // currency rate into the base currency.
                        if (activityType == ActivityType.Trades)
                        {
                            Statement.Trade trade = new Statement.Trade(date, symbol, description,
                            quantity, 1, price, currency, InstrumentType.Stock, "", currencyRate * commission, "", row);

                            statement.Trades.Add(trade);
                        }
                        else if (activityType == ActivityType.Deposits)
                        {
                            // Deposit, fee and withdrawal rows keep NetAmount as read, tagged with
                            // the row currency and its rate.
                            Statement.CashTransaction cashTransaction = new Statement.CashTransaction(date, netCashAmount,
                            CashTransactionType.Deposit, description, currency, currencyRate);
                            statement.CashTransactions.Add(cashTransaction);
                        }
                        else if (activityType == ActivityType.Fees)
                        {
                            Statement.CashTransaction cashTransaction = new Statement.CashTransaction(date, netCashAmount,
                            CashTransactionType.Fees, description, currency, currencyRate);
                            statement.CashTransactions.Add(cashTransaction);
                        }
                        else if (activityType.StartsWith(ActivityType.Withdrawal))
                        {
                            // A prefix test, so any activity type beginning with "Withdraw" is
                            // booked as a withdrawal.
                            Statement.CashTransaction cashTransaction = new Statement.CashTransaction(date, netCashAmount,
                            CashTransactionType.Withdrawal, description, currency, currencyRate);
                            statement.CashTransactions.Add(cashTransaction);
                        }
                        else if (activityType.StartsWith(ActivityType.Interest))
                        {
                            // A positive net amount is interest received; zero or a negative
                            // amount is interest paid.
                            Statement.CashTransaction cashTransaction = new Statement.CashTransaction(date, netCashAmount,
                            netCashAmount > 0 ? CashTransactionType.InterestReceived : CashTransactionType.Interest, description, currency, currencyRate);
                            statement.CashTransactions.Add(cashTransaction);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception on a row is logged together with the row text, and the loop
                    // continues.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", row, ex.Message), MessageType.Warning);
                }
            }

            // Holds one statement per account reached by GetStatement, including accounts whose
            // rows all failed later parsing; the list is empty if no row got that far.
            return statements;
        }

        private string CreateTransactionID(DateTime date, string side, decimal quantity, decimal price, decimal commission, string currency, string account)
        {
            return string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}", date.ToBinary().ToString(), side, quantity.ToString(), price.ToString(), commission.ToString(), currency, account);
        }

        /// <summary>
        /// Stops at the first missing column with an error-level message. NetAmount and GrossAmount
        /// are not in the list and are read per row.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.TransactionDate, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Action, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Symbol, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Price, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Symbol, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Description, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Quantity, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Price, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.Commission, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.CurrencyDisplay, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.AccountNumber, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.ActivityType, table, MessageType.Error, _ImportContext))
            { return false; }

            return true;
        }

        /// <summary>
        /// Linear search by account ID. A new statement is appended to the caller's list, so later
        /// rows of that account reuse it, and it takes its base currency from the database when
        /// created.
        /// </summary>
        private Statement GetStatement(List<Statement> statements, string accountNumber)
        {
            foreach (Statement statement in statements)
            {
                if (statement.AccountID == accountNumber)
                {
                    return statement;
                }
            }

            Statement newStatement = new Statement();
            newStatement.AccountID = accountNumber;
            statements.Add(newStatement);
            newStatement.BaseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            return newStatement;
        }

        #endregion Protected Methods
    }
}
