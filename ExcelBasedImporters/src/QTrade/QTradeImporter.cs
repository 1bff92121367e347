/*
 * Converts a QTrade spreadsheet export, already loaded into a DataTable, into one Statement of
 * trades and cash transactions priced in a user-chosen transaction currency. ShowSetup stores that
 * currency in the secure container under CurrencyKey, and ProcessDataTable reads it back, using
 * CAD when nothing is stored. ColumnsAreOK reports missing headers. ProcessDataTable walks the
 * rows from last to first and sorts each one by its Action cell into a stock or option trade, a
 * cash transaction, or a held-back transfer-in line. Transfer-in lines are shown in a dialog and
 * become trades through AddExcelLineTransactions only if the user confirms. Options are recognized
 * by matching the description against one shared regular expression.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters.QTrade
{
    public class QTradeImporter : ExcelImporterBaseClass
    {
        /// <summary>
        /// Matches option descriptions of the shape "CALL 100 XYZ 6/17/22 50": put or call, a digit
        /// multiplier, a word ticker, a month/day/year date with a two-to-four-digit year, then an
        /// integer strike. The strike group takes digits only, so "50.5" matches with strike 50.
        /// ProcessDataTable, AddExcelLineTransactions and CreateTickerFromDescription all read the
        /// same named groups.
        /// </summary>
        private Regex _OptionPattern = new Regex(@"(?<putcall>PUT|CALL)\s(?<multiplier>\d+)\s(?<ticker>\w+)\s(?<month>\d{1,2})/(?<day>\d{1,2})/(?<year>\d{2,4})\s(?<strike>\d+)");
        /// <summary>
        /// Key under which the chosen transaction currency is stored in the secure container.
        /// ShowSetup writes it, and ProcessDataTable reads it on every import.
        /// </summary>
        public const string CurrencyKey = "Currency";
        /// <summary>
        /// Filter string in the WinForms file dialog format, with display text and wildcard
        /// patterns as pairs separated by "|".
        /// </summary>
        const string _XLSDialogFilter = "Excel files (*.xls;*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";

        /// <summary>
        /// The short description, the ID and the first button text are all set to the same value.
        /// </summary>
        public QTradeImporter()
        {
            _ShortDescription = "QTrade";
            _ID = "QTrade";
            _FirstButtonText = "QTrade";
        }

        public override bool HasSetup
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Opens the currency picker with the stored currency preselected, or CAD when the stored
        /// value is empty. The choice is saved only when the dialog closes with OK, so Cancel
        /// leaves the previous setting in place.
        /// </summary>
        public override void ShowSetup()
        {
            string currency = _ImportContext.SecureContainer.GetData(CurrencyKey);
            using (CurrencySelector currencySelectorForm = new CurrencySelector())
            {
                if (currency != string.Empty)
                {
                    currencySelectorForm.Currency = currency;
                }
                else
                {
                    currencySelectorForm.Currency = "CAD";
                }
                DialogResult result = currencySelectorForm.ShowDialog();
                if (result == DialogResult.OK)
                {
                    _ImportContext.SecureContainer.AddData(CurrencyKey, currencySelectorForm.Currency);
                }
            }
        }

        /// <summary>
        /// Header texts that must appear exactly in the sheet's first row. ColumnsAreOK checks
        /// them, and the row indexers look cells up by them.
        /// </summary>
        private class ColumnNames
        {
            public const string Entry = "Entry Date";
            public const string SettleDate = "Sett. Date";
            public const string Action = "Action";
            public const string Quantity = "Quantity";
            public const string Symbol = "Symbol";
            public const string Description = "Description";
            public const string Price = "Price";
            public const string Commission = "Commission";
            public const string NetAmount = "Net Amount";
        }

        /// <summary>
        /// Action cell values, compared with ==, so a match needs the same case and no extra
        /// spaces.
        /// </summary>
        private class Constants
        {
            public const string SELL = "SELL";
            public const string BUY = "BUY";
            public const string INTEREST = "INTEREST";
            public const string EXPIRY = "EXPIRY";
            public const string WTHLDG_TAX = "WTHLDG TAX";
            public const string DIVIDEND = "DIVIDEND";
        }

        /// <summary>
        /// Builds a single Statement from all rows. Each row is parsed inside its own try block, so
        /// a bad row is reported with its full text and skipped, and the rows after it are still
        /// imported.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<ExcelLine> transfers = new List<ExcelLine>();
            // Date of the last "Downloading conversion rate" status message. It only throttles
            // that message, which appears once for each run of consecutive rows with the same
            // date-time. The rate service is still queried for every row.
            DateTime referenceDate = new DateTime(1900, 1, 1);
            string transactionsCurrency = _ImportContext.SecureContainer.GetData(CurrencyKey);
            if (transactionsCurrency == string.Empty)
            {
                transactionsCurrency = "CAD";
            }
            Statement statement = new Statement();
            // When the base currency equals the transaction currency, every rate below stays at 1
            // and no lookup is made.
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = baseCurrency;
            // Last trade created. Only trade rows update it, so cash and transfer rows in between
            // do not break the same-day chain.
            Statement.Trade currentTrade = null;
            // Rows are read bottom-up, so currentTrade always holds the trade from a row further
            // down the sheet.
            for (int lineIndex = table.Rows.Count - 1; lineIndex >= 0; lineIndex--)
            {
                DataRow dataRow = table.Rows[lineIndex];
                // The full row text serves as the transaction ID and as the text shown in error
                // messages.
                string transactionId = ExcelReader.RowToString(dataRow, false);
                try
                {
                    // The explicit string cast throws on an empty (DBNull) cell, and Parse uses
                    // the current culture. Either failure lands in the catch below and skips the
                    // row.
                    DateTime entrytDate = DateTime.Parse((string)dataRow[ColumnNames.Entry]);
                    // `as string` turns an empty cell into null, so a row with no action is
                    // handled as a trade by the condition below.
                    string action = dataRow[ColumnNames.Action] as string;
                    if (action == Constants.SELL || action == Constants.BUY || action == Constants.EXPIRY || string.IsNullOrEmpty(action) == true)
                    {
                        string symbol = dataRow[ColumnNames.Symbol] as string;
                        bool sameDay = false;
                        // Ties a trade to the previous trade only when both the ticker and the
                        // calendar day match, so their times keep sheet order. Example: three XYZ
                        // rows on 2022-06-17 get 10:00, 10:01 and 10:02. XYZ, then ABC, then XYZ
                        // on the same day gives both XYZ trades 10:00, because only the
                        // immediately previous trade is compared.
                        if (currentTrade != null)
                        {
                            if (currentTrade.Ticker == symbol)
                            {
                                if (currentTrade.Date.Year == entrytDate.Year)
                                {
                                    if (currentTrade.Date.Month == entrytDate.Month)
                                    {
                                        if (currentTrade.Date.Day == entrytDate.Day)
                                        {
                                            // Transaction occured the same day, we need to slightly adjust the time to ensure correct order
                                            entrytDate = currentTrade.Date;
                                            entrytDate = entrytDate.AddMinutes(1);
                                            sameDay = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (!sameDay)
                        {
                            // A trade that starts a new day or ticker is stamped at 10:00 after
                            // the parsed date, and its follow-ups add minutes from there. Cash and
                            // transfer rows keep the parsed date unchanged.
                            entrytDate = entrytDate.AddHours(10);
                        }
                        // Quantity is parsed with default number styles, so a currency symbol or
                        // parentheses make it throw. Price and commission use NumberStyles.Any and
                        // accept them.
                        decimal quantity = decimal.Parse((string)dataRow[ColumnNames.Quantity]);
                        string description = (string)dataRow[ColumnNames.Description];
                        string priceStr = dataRow[ColumnNames.Price] as string;
                        decimal price = 0m;
                        // An empty price or commission cell becomes 0 rather than failing the row.
                        if (priceStr != null && priceStr != string.Empty)
                        {
                            price = decimal.Parse(priceStr, NumberStyles.Any);
                        }
                        string commissionStr = dataRow[ColumnNames.Commission] as string;
                        decimal commission = 0m;
                        if (commissionStr != null && commissionStr != string.Empty)
                        {
                            commission = decimal.Parse(commissionStr, NumberStyles.Any);
                        }
                        string netAmountStr = dataRow[ColumnNames.NetAmount] as string;
                        if (netAmountStr != null && netAmountStr != string.Empty)
                        {
                            decimal.Parse(netAmountStr, NumberStyles.Any);
                        }
                        decimal currencyRate = 1m;
                        bool currencyRateIsTemporary = false;
                        if (baseCurrency != transactionsCurrency)
                        {
                            // Only the status message depends on referenceDate. The rate request
                            // just below runs regardless.
                            if (referenceDate != entrytDate)
                            {
                                _ImportContext.FeedbackService.AddStatusText("Downloading conversion rate for: " + transactionsCurrency + "@" + entrytDate.ToShortDateString(), MessageType.None);
                                referenceDate = entrytDate;
                            }
                            CurrencyMessage currencyRateData = _ImportContext.CurrencyRateService.GetCurrencyRate(entrytDate, transactionsCurrency, baseCurrency);
                            // On a service error or an unknown currency, the importer falls back
                            // to the rate stored in the database. That fallback is not flagged as
                            // temporary.
                            if (currencyRateData.Message == CurrencyQueryResult.Error)
                            {
                                _ImportContext.FeedbackService.AddStatusText("Unable to download conversion rate for: " + transactionsCurrency + ". Db Error", MessageType.Error);
                                currencyRate = _ImportContext.DatabaseService.GetConversionRate(transactionsCurrency);
                            }
                            else if (currencyRateData.Message == CurrencyQueryResult.UnknownCurrency)
                            {
                                _ImportContext.FeedbackService.AddStatusText("Unknown currency: " + transactionsCurrency, MessageType.Error);
                                currencyRate = _ImportContext.DatabaseService.GetConversionRate(transactionsCurrency);
                            }
                            else
                            {
                                currencyRate = currencyRateData.Value;
                                // A rate dated differently from this row's date-time is still
                                // used, but the resulting trade is marked Temporary.
                                if (currencyRateData.Date != entrytDate)
                                {
                                    currencyRateIsTemporary = true;
                                }
                            }
                        }
                        // EXPIRY was let in by the outer condition only so it shares the date and
                        // rate logic. It is handled separately below.
                        if (action == Constants.SELL || action == Constants.BUY || string.IsNullOrEmpty(action) == true)
                        {
                            decimal multiplier = 1m;
                            // A description matching the option pattern makes an option trade.
                            // Anything else is a stock trade with multiplier 1.
                            Match match = _OptionPattern.Match(description);
                            if (match.Success)
                            {
                                decimal strike = 0m;
                                OptionType optionType = OptionType.None;
                                if (match.Groups["putcall"].Value == "PUT")
                                {
                                    optionType = OptionType.Put;
                                }
                                else
                                {
                                    optionType = OptionType.Call;
                                }
                                // The captured groups contain only digits, so these parses
                                // normally succeed. For "PUT 100 XYZ 12/15/23 45", the multiplier
                                // is 100, the strike 45, and the expiry 2023-12-15.
                                decimal.TryParse(match.Groups["multiplier"].Value, out multiplier);
                                decimal.TryParse(match.Groups["strike"].Value, out strike);
                                int year;
                                int month;
                                int day;
                                int.TryParse(match.Groups["year"].Value, out year);
                                int.TryParse(match.Groups["month"].Value, out month);
                                int.TryParse(match.Groups["day"].Value, out day);

                                // A two-digit year from the option description is offset into
                                // the 2000s. For example, "6/17/22" gives 2022-06-17, and
                                // "6/17/2022" the same. A month or day out of range throws here,
                                // and the row is reported as unparsable by the catch below.
                                DateTime expiryD = new DateTime(year < 100 ? 2000 + year : year, month, day);
                                // The rate is registered on the statement for this date-time
                                // before the trade that uses it is added.
                                statement.SetCurrencyRate(entrytDate, transactionsCurrency, currencyRate);
                                Statement.Trade trade = new Statement.Trade(entrytDate, symbol, description, quantity, multiplier, price, transactionsCurrency, InstrumentType.Option, "", commission, "", expiryD, optionType, strike, transactionId);
                                trade.Temporary = currencyRateIsTemporary;
                                statement.Trades.Add(trade);
                                // Becomes the reference for the same-day time adjustment of the
                                // next trade row.
                                currentTrade = trade;
                            }
                            else
                            {
                                statement.SetCurrencyRate(entrytDate, transactionsCurrency, currencyRate);
                                Statement.Trade trade = new Statement.Trade(entrytDate, symbol, description, quantity, multiplier, price, transactionsCurrency, InstrumentType.Stock, "", commission, "", transactionId);
                                trade.Temporary = currencyRateIsTemporary;
                                statement.Trades.Add(trade);
                                currentTrade = trade;
                            }
                        }
                        else if (action == Constants.EXPIRY)
                        {
                            decimal multiplier = 1m;
                            // An EXPIRY row whose description does not match the option pattern
                            // adds nothing and reports nothing.
                            Match match = _OptionPattern.Match(description);
                            if (match.Success)
                            {
                                decimal strike = 0m;
                                OptionType optionType = OptionType.None;
                                if (match.Groups["putcall"].Value == "PUT")
                                {
                                    optionType = OptionType.Put;
                                }
                                else
                                {
                                    optionType = OptionType.Call;
                                }
                                decimal.TryParse(match.Groups["multiplier"].Value, out multiplier);
                                decimal.TryParse(match.Groups["strike"].Value, out strike);
                                int year;
                                int month;
                                int day;
                                int.TryParse(match.Groups["year"].Value, out year);
                                int.TryParse(match.Groups["month"].Value, out month);
                                int.TryParse(match.Groups["day"].Value, out day);
                                // The date is built before the ticker, so a month outside 1–12
                                // throws here and GetOptionChar never sees it.
                                DateTime expiryD = new DateTime(year < 100 ? 2000 + year : year, month, day);
                                // An empty symbol is replaced by one built from the description.
                                // For example, "CALL 100 XYZ 6/17/22 50" gives "XYZ617F50".
                                if (symbol == null || symbol == string.Empty)
                                {
                                    symbol = CreateTickerFromDescription(description);
                                }
                                statement.SetCurrencyRate(entrytDate, transactionsCurrency, currencyRate);
                                Statement.Trade trade = new Statement.Trade(entrytDate, symbol, description, quantity, multiplier, price, transactionsCurrency, InstrumentType.Option, "", commission, "", expiryD, optionType, strike, transactionId);
                                trade.Temporary = currencyRateIsTemporary;
                                statement.Trades.Add(trade);
                                currentTrade = trade;
                            }
                        }
                    }
                    else if (action == Constants.INTEREST || action == Constants.WTHLDG_TAX || action == Constants.DIVIDEND)
                    {
                        // Cash rows leave currentTrade and the entry time untouched. The rate
                        // lookup below therefore works with the date exactly as parsed.
                        string description = (string)dataRow[ColumnNames.Description];
                        string netAmountStr = dataRow[ColumnNames.NetAmount] as string;
                        decimal netAmount = 0m;
                        // An empty net amount becomes 0. For an INTEREST row, that yields credit
                        // interest.
                        if (netAmountStr != null && netAmountStr != string.Empty)
                        {
                            netAmount = decimal.Parse(netAmountStr, NumberStyles.Any);
                        }

                        decimal currencyRate = 1m;
                        bool currencyRateIsTemporary = false;
                        if (baseCurrency != transactionsCurrency)
                        {
                            if (referenceDate != entrytDate)
                            {
                                _ImportContext.FeedbackService.AddStatusText("Downloading conversion rate for: " + transactionsCurrency + "@" + entrytDate.ToShortDateString(), MessageType.None);
                                referenceDate = entrytDate;
                            }
                            CurrencyMessage currencyRateData = _ImportContext.CurrencyRateService.GetCurrencyRate(entrytDate, transactionsCurrency, baseCurrency);
                            if (currencyRateData.Message == CurrencyQueryResult.Error)
                            {
                                _ImportContext.FeedbackService.AddStatusText("Unable to download conversion rate for: " + transactionsCurrency + ". Db Error", MessageType.Error);
                                currencyRate = _ImportContext.DatabaseService.GetConversionRate(transactionsCurrency);
                            }
                            else if (currencyRateData.Message == CurrencyQueryResult.UnknownCurrency)
                            {
                                _ImportContext.FeedbackService.AddStatusText("Unknown currency: " + transactionsCurrency, MessageType.Error);
                                currencyRate = _ImportContext.DatabaseService.GetConversionRate(transactionsCurrency);
                            }
                            else
                            {
                                currencyRate = currencyRateData.Value;
                                if (currencyRateData.Date != entrytDate)
                                {
                                    currencyRateIsTemporary = true;
                                }
                            }
                        }
                        CashTransactionType cashTransactionType;
                        if (action == Constants.INTEREST)
                        {
                            cashTransactionType = CashTransactionType.CreditInterest;
                            // INTEREST rows default to credit interest. A negative net amount
                            // switches the type to debit interest, so the sign in the sheet
                            // decides the type.
                            if (netAmount < 0)
                            {
                                cashTransactionType = CashTransactionType.DebitInterest;
                            }
                        }
                        else if (action == Constants.WTHLDG_TAX)
                        {
                            cashTransactionType = CashTransactionType.Tax;
                        }
                        else if (action == Constants.DIVIDEND)
                        {
                            cashTransactionType = CashTransactionType.CreditDividend;
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                        // The net amount is stored with the sign it has in the sheet. Unlike
                        // trades, the rate and its temporary flag travel inside the cash
                        // transaction instead of through SetCurrencyRate.
                        Statement.CashTransaction cashTransaction = new Statement.CashTransaction(entrytDate, netAmount, cashTransactionType, description, transactionsCurrency, currencyRate, currencyRateIsTemporary);
                        statement.CashTransactions.Add(cashTransaction);
                    }
                    else if (action == "TFR IN")
                    {
                        string symbol = dataRow[ColumnNames.Symbol] as string;
                        string quantityStr = dataRow[ColumnNames.Quantity] as string;
                        // A transfer row missing its symbol or quantity is dropped without any
                        // status message.
                        if (!string.IsNullOrEmpty(symbol) && !string.IsNullOrEmpty(quantityStr))
                        {
                            string description = (string)dataRow[ColumnNames.Description];
                            decimal quantity = decimal.Parse((string)dataRow[ColumnNames.Quantity]);
                            string priceStr = dataRow[ColumnNames.Price] as string;
                            decimal price = 0m;
                            if (priceStr != null && priceStr != string.Empty)
                            {
                                price = decimal.Parse(priceStr, NumberStyles.Any);
                            }
                            string commissionStr = dataRow[ColumnNames.Commission] as string;
                            decimal commission = 0m;
                            if (commissionStr != null && commissionStr != string.Empty)
                            {
                                commission = decimal.Parse(commissionStr, NumberStyles.Any);
                            }

                            // Transfer lines keep the raw parsed date and sheet values. Rates,
                            // option detection and commission sign are applied only after the user
                            // confirms.
                            ExcelLine el = new ExcelLine
                            {
                                Entry = entrytDate,
                                Price = price,
                                Description = description,
                                Quantity = quantity,
                                Symbol = symbol,
                                TransactionID = transactionId,
                                Commission = commission,
                            };
                            transfers.Add(el);
                        }
                    }
                    else
                    {
                        // Any other action value is reported and skipped.
                        _ImportContext.FeedbackService.AddStatusText("Non processed line: " + transactionId, MessageType.Error);
                    }
                }
                catch (Exception x)
                {
                    // Catches every parse or construction failure for this row, including an
                    // invalid expiry date and a missing option character.
                    _ImportContext.FeedbackService.AddStatusText("Unable to parse line: " + transactionId + " message: " + x.Message, MessageType.Error);
                }
            }
            if (transfers.Count > 0)
            {
                // The transfer dialog is shown through MarshallToUIThread because this method may
                // run off the UI thread.
                _ImportContext.FeedbackService.MarshallToUIThread(() =>
                {
                    using (var transferIn = new TransferInForm())
                    {
                        transferIn.DataSource = transfers;
                        if (transferIn.ShowDialog() == DialogResult.OK)
                        {
                            // The same list passed to the dialog is converted, so it is the one
                            // the dialog showed.
                            AddExcelLineTransactions(transactionsCurrency, baseCurrency, transfers, statement);
                        }
                    }
                });
            }
            // Always returns exactly one statement, even when no row was imported.
            return new List<Statement>() { statement };
        }

        /// <summary>
        /// Turns confirmed transfer-in lines into trades, applying the same rate lookup and option
        /// detection as ProcessDataTable. No same-day time adjustment is made. currentTrade is not
        /// involved.
        /// </summary>
        private void AddExcelLineTransactions(string transactionsCurrency, string baseCurrency, List<ExcelLine> excelLines, Statement statement)
        {
            foreach (var el in excelLines)
            {
                bool currencyRateIsTemporary = false;
                // A zero price is reported, and the trade is flagged Temporary even if the
                // currency rate is exact.
                if (el.Price == 0)
                {
                    _ImportContext.FeedbackService.AddStatusText("Price is 0 for " + el.Description, MessageType.Error);
                    currencyRateIsTemporary = true;
                }
                DateTime referenceDate = DateTime.MinValue;
                decimal currencyRate = 1m;
                // The rate is requested for each line. Fallback to the database rate follows the
                // same rules as in ProcessDataTable.
                if (baseCurrency != transactionsCurrency)
                {
                    if (referenceDate != el.Entry)
                    {
                        _ImportContext.FeedbackService.AddStatusText("Downloading conversion rate for: " + transactionsCurrency + "@" + el.Entry.ToShortDateString(), MessageType.None);
                        referenceDate = el.Entry;
                    }
                    CurrencyMessage currencyRateData = _ImportContext.CurrencyRateService.GetCurrencyRate(el.Entry, transactionsCurrency, baseCurrency);
                    if (currencyRateData.Message == CurrencyQueryResult.Error)
                    {
                        _ImportContext.FeedbackService.AddStatusText("Unable to download conversion rate for: " + transactionsCurrency + ". Db Error", MessageType.Error);
                        currencyRate = _ImportContext.DatabaseService.GetConversionRate(transactionsCurrency);
                    }
                    else if (currencyRateData.Message == CurrencyQueryResult.UnknownCurrency)
                    {
                        _ImportContext.FeedbackService.AddStatusText("Unknown currency: " + transactionsCurrency, MessageType.Error);
                        currencyRate = _ImportContext.DatabaseService.GetConversionRate(transactionsCurrency);
                    }
                    else
                    {
                        currencyRate = currencyRateData.Value;
                        if (currencyRateData.Date != el.Entry)
                        {
                            currencyRateIsTemporary = true;
                        }
                    }
                }
                decimal multiplier = 1m;
                // Option detection reuses the shared pattern. A description that does not match
                // becomes a stock trade with multiplier 1.
                Match match = _OptionPattern.Match(el.Description);
                if (match.Success)
                {
                    decimal strike = 0m;
                    OptionType optionType = OptionType.None;
                    if (match.Groups["putcall"].Value == "PUT")
                    {
                        optionType = OptionType.Put;
                    }
                    else
                    {
                        optionType = OptionType.Call;
                    }
                    decimal.TryParse(match.Groups["multiplier"].Value, out multiplier);
                    decimal.TryParse(match.Groups["strike"].Value, out strike);
                    int year;
                    int month;
                    int day;
                    int.TryParse(match.Groups["year"].Value, out year);
                    int.TryParse(match.Groups["month"].Value, out month);
                    int.TryParse(match.Groups["day"].Value, out day);

                    DateTime expiryD = new DateTime(year < 100 ? 2000 + year : year, month, day);
                    statement.SetCurrencyRate(el.Entry, transactionsCurrency, currencyRate);
                    // The commission is always stored as negative whatever its sign in the sheet:
                    // 9.99 and -9.99 both become -9.99. ProcessDataTable, by contrast, keeps the
                    // sheet's sign.
                    Statement.Trade trade = new Statement.Trade(el.Entry, el.Symbol, el.Description, el.Quantity, multiplier, el.Price, transactionsCurrency, InstrumentType.Option, "", decimal.MinusOne * Math.Abs(el.Commission), "", expiryD, optionType, strike, el.TransactionID);
                    trade.Temporary = currencyRateIsTemporary;
                    statement.Trades.Add(trade);
                }
                else
                {
                    statement.SetCurrencyRate(el.Entry, transactionsCurrency, currencyRate);
                    Statement.Trade trade = new Statement.Trade(el.Entry, el.Symbol, el.Description, el.Quantity, multiplier, el.Price, transactionsCurrency, InstrumentType.Stock, "", decimal.MinusOne * Math.Abs(el.Commission), "", el.TransactionID);
                    trade.Temporary = currencyRateIsTemporary;
                    statement.Trades.Add(trade);
                }
            }
        }

        /// <summary>
        /// Builds an option ticker as ticker + month + day + month letter + strike, with month and
        /// day exactly as written. For "PUT 100 XYZ 6/17/22 45", that gives "XYZ617R45". It throws
        /// NotSupportedException when the description does not match.
        /// </summary>
        private string CreateTickerFromDescription(string description)
        {
            Match match = _OptionPattern.Match(description);
            if (match.Success)
            {
                decimal strike = 0m;
                OptionType optionType = OptionType.None;
                if (match.Groups["putcall"].Value == "PUT")
                {
                    optionType = OptionType.Put;
                }
                else
                {
                    optionType = OptionType.Call;
                }
                decimal.TryParse(match.Groups["strike"].Value, out strike);
                int month;
                int.TryParse(match.Groups["month"].Value, out month);
                string ticker = match.Groups["ticker"].Value;
                string optChar = GetOptionChar(optionType, month);
                // The month and day groups are appended as their matched text, so "06/07" stays
                // "0607" and "6/7" gives "67". The strike is the whole-number decimal parsed
                // above.
                return ticker + match.Groups["month"] + match.Groups["day"] + optChar + strike.ToString();
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps a month to one letter: calls use A–L for January to December, and puts use M–X. For
        /// example, a June call is "F" and a June put is "R". Any other option type or month throws
        /// NotSupportedException.
        /// </summary>
        string GetOptionChar(OptionType optionType, int month)
        {
            if (optionType == OptionType.Call)
            {
                switch (month)
                {
                    case 1: return "A";
                    case 2: return "B";
                    case 3: return "C";
                    case 4: return "D";
                    case 5: return "E";
                    case 6: return "F";
                    case 7: return "G";
                    case 8: return "H";
                    case 9: return "I";
                    case 10: return "J";
                    case 11: return "K";
                    case 12: return "L";
                    default: throw new NotSupportedException();
                }
            }
            else if (optionType == OptionType.Put)
            {
                switch (month)
                {
                    case 1: return "M";
                    case 2: return "N";
                    case 3: return "O";
                    case 4: return "P";
                    case 5: return "Q";
                    case 6: return "R";
                    case 7: return "S";
                    case 8: return "T";
                    case 9: return "U";
                    case 10: return "V";
                    case 11: return "W";
                    case 12: return "X";
                    default: throw new NotSupportedException();
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Checks eight required headers in a fixed order and stops at the first missing one, so
        /// only that column is reported even if several are absent. Each missing header is reported
        /// as Critical.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (CheckColumn(ColumnNames.Action, table, MessageType.Critical) == false) { return false; }
            if (CheckColumn(ColumnNames.Commission, table, MessageType.Critical) == false) { return false; }
            if (CheckColumn(ColumnNames.Description, table, MessageType.Critical) == false) { return false; }
            if (CheckColumn(ColumnNames.Entry, table, MessageType.Critical) == false) { return false; }
            if (CheckColumn(ColumnNames.NetAmount, table, MessageType.Critical) == false) { return false; }
            if (CheckColumn(ColumnNames.Price, table, MessageType.Critical) == false) { return false; }
            if (CheckColumn(ColumnNames.Quantity, table, MessageType.Critical) == false) { return false; }
            if (CheckColumn(ColumnNames.Symbol, table, MessageType.Critical) == false) { return false; }
            return true;
        }

        /// <summary>
        /// Returns whether the column exists and, when it does not, adds a status message of the
        /// given severity naming the column.
        /// </summary>
        private bool CheckColumn(string columnName, DataTable table, MessageType message)
        {
            bool result = table.Columns.Contains(columnName);
            if (result == false)
            {
                _ImportContext.FeedbackService.AddStatusText(columnName + " column is missing", message);
            }
            return result;
        }


    }
}
