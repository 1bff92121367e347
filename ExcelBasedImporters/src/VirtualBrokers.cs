/*
 * Reads one broker transaction table into a single Statement holding stock and option trades,
 * transfers, dividends and fees. ColumnsAreOK checks the required headers before ProcessDataTable
 * walks the rows. Each row is parsed field by field through base-class helpers, and a row that
 * fails parsing or throws is reported and skipped without stopping the import. The transaction
 * type and security type then choose what to add through independent if blocks, so one row can add
 * entries from more than one block. Cash entries in a currency other than the base currency also
 * register a conversion-rate download candidate for that date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    /// <summary>
    /// Imports one transaction sheet into a single statement; trades, transfers, dividends and fees
    /// are all recognised by the transaction type.
    /// </summary>
    public class VirtualBrokers : ExcelImporterBaseClass
    {
        /// <summary>
        /// Header names used for row lookups; ColumnsAreOK spells the same strings as literals, so
        /// renaming a column means changing both places.
        /// </summary>
        private class ColumnNames
        {
            public const string EffectiveDate = "EffectiveDate";
            public const string AccountNumber = "AccountNumber";
            public const string TransactionID = "TransactionID";
            public const string SubTransactionID = "SubTransactionID";
            public const string Symbol = "Symbol";
            public const string TransactionDesc = "TransactionDesc";
            public const string TransactionType = "TransactionType";
            public const string Quantity = "Quantity";
            public const string Price = "Price";
            public const string Commission = "Commission";
            public const string AmountValue = "AmountValue";
            public const string SecurityType = "SecurityType";
            public const string Currency = "Currency";
        }

        static Regex _OptionsPatterns = new Regex(@"@(?<ticker>.*?)\s(?<expiry>\d{6})(?<pc>[P|C])(?<strike>\d+)");

        /// <summary>
        /// Sets the description, ID and button text the base class uses to present this importer.
        /// </summary>
        public VirtualBrokers()
        {
            _FirstButtonText = "Virtual Brokers Excel";
            _ID = "VirtualBrokers_ID";
            _ShortDescription = "Virtual Brokers";
        }

        /// <summary>
        /// Returns false at the first column that fails Utils.CheckColumn, so later columns are not
        /// checked. Symbol and TransactionDesc, which ProcessDataTable also reads, are not in this
        /// list.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn("EffectiveDate", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("AccountNumber", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("TransactionID", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("SubTransactionID", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("TransactionType", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("Quantity", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("Price", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("Commission", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("AmountValue", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("SecurityType", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            if (!Utils.CheckColumn("Currency", table, MessageType.Warning, _ImportContext))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every accepted row goes into one statement that is created before the loop; no account
        /// ID is set on it, although AccountNumber is parsed for each row.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            int lineNr = 1;
            var result = new List<Statement>();
            var statement = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = baseCurrency;
            foreach (DataRow row in table.Rows)
            {
                try
                {
                    int parseCounter = 1;
                    var dateTime = DateTime.Now;
                    // parseCounter is always 1, so this reduces to the date parse; dates are
                    // yyyyMMdd and are set to 10:00.
                    var parsedOK = parseCounter != 0 && TryParseDateFormat(ColumnNames.EffectiveDate, row, "yyyyMMdd", out dateTime);
                    dateTime = dateTime.AddHours(10);

                    string account = string.Empty;
                    string transactionId = string.Empty;
                    string subtransactionId = string.Empty;
                    string currency = string.Empty;
                    string instrumentName = string.Empty;
                    string description = string.Empty;
                    string transaction = string.Empty;
                    string instrumentType = string.Empty;
                    decimal quantity = 0.0m;
                    decimal commission = 0.0m;
                    decimal cash = 0.0m;
                    decimal instrumentPrice = 0.0m;

                    // These parses short-circuit, so if the account fails, neither id is read and
                    // the row is later skipped.
                    parsedOK = parsedOK && TryParseString(ColumnNames.AccountNumber, row, out account)
                        && TryParseString(ColumnNames.TransactionID, row, out transactionId)
                        && TryParseString(ColumnNames.SubTransactionID, row, out subtransactionId);
                    // Rows without a transaction id use the sub-transaction id.
                    if (string.IsNullOrWhiteSpace(transactionId))
                    {
                        transactionId = subtransactionId;
                    }
                    // Parsing stops at the first field that fails, because each step runs only
                    // while everything before it succeeded.
                    var ok = parsedOK
                        && TryParseString(ColumnNames.Currency, row, out currency)
                        && TryParseString(ColumnNames.Symbol, row, out instrumentName)
                        && TryParseString(ColumnNames.TransactionDesc, row, out description)
                        && TryParseString(ColumnNames.TransactionType, row, out transaction)
                        && TryParseString(ColumnNames.SecurityType, row, out instrumentType)
                        && TryParseDecimal(ColumnNames.Quantity, row, out quantity)
                        && TryParseDecimal(ColumnNames.Commission, row, out commission)
                        && TryParseDecimal(ColumnNames.Price, row, out instrumentPrice)
                        && TryParseDecimal(ColumnNames.AmountValue, row, out cash);
                    // A failed parse is reported and the row is skipped.
                    if (!ok)
                    {
                        _ImportContext.FeedbackService.AddStatusText("Unable to parse line: " + ExcelReader.RowToString(row, false), MessageType.Error);
                        continue;
                    }
                    // lineNr is never incremented, so every base-currency cash entry carries 1;
                    // cash in foreign currency carries no line and asks for a conversion rate.
                    decimal? lineForCash = lineNr;
                    // The currency check is an exact string comparison against the base currency
                    // read from the database service.
                    if (statement.BaseCurrency != currency)
                    {
                        lineForCash = null;
                        statement.AddConversionRateDownloadCandidate(currency, dateTime);
                    }
                    if (transaction == TransactionType.TFR)
                    {
                        // Transfer direction follows the sign: positive cash is a deposit, zero or
                        // negative a withdrawal.
                        var cashTrans = new Statement.CashTransaction(dateTime, cash, cash > 0 ? CashTransactionType.Deposit : CashTransactionType.Withdrawal, description, currency, lineForCash);
                        // The same row can still reach the branches below, since none of these
                        // blocks ends the iteration.
                        statement.Add(cashTrans);
                    }
                    if (transaction == TransactionType.BUY || transaction == TransactionType.SELL)
                    {
                        // Only security type EQ makes a stock trade here; BUY or SELL rows of type
                        // OPT are handled by the option block below, and other types add nothing
                        // for a trade.
                        if (instrumentType == "EQ")
                        {
                            // The stock instrument uses the symbol as its own underlying,
                            // multiplier 1 and strike 0; quantity is used with the sign it has in
                            // the file, and the transaction id becomes the trade id.
                            var trade = new Statement.Trade(_ImportContext.DatabaseService.EnsureInstrument(instrumentName, description, currency, InstrumentType.Stock, default(OptionType), null, 1, 0, instrumentName), dateTime, quantity, instrumentPrice, commission, "", transactionId) { CommissionType_ = Statement.Trade.CommissionType.ObleBexArt };
                            statement.Add(trade);
                        }
                    }
                    // Expirations are handled as option trades even when the security type is not
                    // OPT.
                    if (instrumentType == "OPT" || transaction == TransactionType.EXP)
                    {
                        Match match = _OptionsPatterns.Match(instrumentName);
                        // Names that do not match the pattern are dropped silently: no trade and
                        // no status message.
                        if (match.Success)
                        {
                            OptionType optionType = match.Groups["pc"].Value == "C" ? OptionType.Call : OptionType.Put;
                            // ParseExact and decimal.Parse throw on bad input; the catch below
                            // then reports the row.
                            DateTime experation = DateTime.ParseExact(match.Groups["expiry"].Value, "yyMMdd", _Culture);
                            decimal strike = decimal.Parse(match.Groups["strike"].Value, _Culture);
                            // Strike is stored times 1000 in the symbol, e.g. 125000 gives 125.
                            strike = strike / 1000;
                            // The instrument name drops the leading "@"; contract size is 100 and
                            // the regex ticker is the underlying.
                            var trade = new Statement.Trade(_ImportContext.DatabaseService.EnsureInstrument(instrumentName.Substring(1, instrumentName.Length - 1), description, currency, InstrumentType.Option, optionType, experation, 100, strike, match.Groups["ticker"].Value), dateTime, quantity, instrumentPrice, commission, "", transactionId) { CommissionType_ = Statement.Trade.CommissionType.ObleBexArt };
                            statement.Add(trade);
                        }
                    }
                    if (transaction == TransactionType.DIV)
                    {
                        // Dividends keep the signed cash amount and the symbol, and the row date
                        // serves as both dates passed to the transaction.
                        var cashTrans = new Statement.CashTransaction(dateTime, cash, CashTransactionType.Dividend, description, currency, lineForCash, false, instrumentName, dateTime);
                        statement.Add(cashTrans);
                    }
                    // Both FEE and HST rows are recorded as fees.
                    if (transaction == TransactionType.FEE || transaction == TransactionType.HST)
                    {
                        // The fee amount is taken from AmountValue with its sign unchanged, linked
                        // to the row's symbol.
                        var cashTrans = new Statement.CashTransaction(dateTime, cash, CashTransactionType.Fee, description, currency, lineForCash, false, instrumentName, dateTime);
                        statement.Add(cashTrans);
                    }
                }
                catch (Exception e)
                {
                    // The exception message is written first and then the raw row, so each failed
                    // row gives two error lines.
                    _ImportContext.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Error);
                    _ImportContext.FeedbackService.AddStatusText("Unable to parse line: " + ExcelReader.RowToString(row, false), MessageType.Error);
                }
            }
            // One statement is returned even when no row was accepted, so an empty or fully
            // invalid table gives a single empty statement.
            result.Add(statement);
            return result;
        }
        /// <summary>
        /// Transaction type codes; ADJ is declared but matched by no branch, so such rows add
        /// nothing.
        /// </summary>
        private class TransactionType
        {
            /// <summary>
            /// Type codes are compared with ==, so matching is exact and case-sensitive; a code
            /// like "buy" adds nothing.
            /// </summary>
            public const string TFR = "TFR";
            public const string BUY = "BUY";
            public const string SELL = "SELL";
            public const string ADJ = "ADJ";
            public const string FEE = "FEE";
            public const string DIV = "DIV";
            public const string EXP = "EXP";
            public const string HST = "HST";
        }
    }
}
