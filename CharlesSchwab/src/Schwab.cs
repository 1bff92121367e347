/*
 * Imports broker transaction workbooks as trading-diary statements. DoImport opens the workbooks
 * through the reader created in Initialize, turns every worksheet into a DataTable and hands each
 * one to ProcessDataTable, which returns one statement per sheet. ProcessDataTable walks the rows
 * from last to first and sorts each row by its Action text, or by its Description when Action is
 * empty, into a cash transaction or a stock or option trade. A row it cannot parse is logged as a
 * warning and does not stop the import. Trade times come from _LastInsertedTrades, a per-ticker
 * map held on the instance, so it carries over between sheets and between DoImport calls.
 * Initialize must run before DoImport, because only Initialize creates the reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using DTG.Spreadsheet;
using PriraTor.Common;
using Plugin = PriraTor.Plugin;
using Model = PriraTor.Plugin.Model;
using Statement = PriraTor.Plugin.Model.Statement;
using Import = PriraTor.Plugin.Import;
using PriraTor.Plugin.Utils;

namespace CharlesSchwab
{
    public class Schwab : Import.IImportPlugin
    {
        const string _XLSDialogFilter = @"Excel files (*.xls;*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*";

        private Plugin.Import.ImportContext _Services;

        private const string CurrencyKey = "Currency";
        private PriraTor.Plugin.Utils.ExcelReader _ExcelReader;

        /// <summary>
        /// One fixed culture is used for every date and number parse, so results don't follow the
        /// machine's regional settings.
        /// </summary>
        private CultureInfo _Culture = new CultureInfo(1033);

        /// <summary>
        /// Holds the most recently created trade for each ticker and is used to space same-day
        /// trades of that ticker one minute apart. It is never cleared here, so it persists across
        /// sheets and imports.
        /// </summary>
        Dictionary<string, Statement.Trade> _LastInsertedTrades = new Dictionary<string, Statement.Trade>();

        /// <summary>
        /// Keeps the text before " as" in dates such as "03/15/2020 as of 03/14/2020", which yields
        /// "03/15/2020".
        /// </summary>
        Regex datePattern = new Regex(@"(?<date>.*)\sas.*");

        /// <summary>
        /// Splits option symbols such as "ABC 01/17/2020 50.00 C" into underlying "ABC", expiry
        /// "01/17/2020", strike "50.00" and letter "C". Symbols that don't match are treated as
        /// stocks.
        /// </summary>
        Regex _optionsPattern = new Regex(@"(?<underlying>.*)\s(?<exp>\d{2}/\d{2}/\d{4})\s(?<strike>.*)\s(?<pc>[P|C])");

        /// <summary>
        /// Stores the services and builds the workbook reader that DoImport depends on.
        /// </summary>
        public void Initialize(Plugin.Import.ImportContext services)
        {
            _Services = services;
            _ExcelReader = new PriraTor.Plugin.Utils.ExcelReader(_Services);
        }

        public void Destruct() { }

        public string ShortDescription { get { return "Charles Schwab"; } }

        public string ID { get { return "Charles Schwab XLS"; } }

        public string FirstButtonText { get { return "Transactions"; } }

        public string SecondButtonText { get { throw new NotImplementedException(); } }

        public string ThirdButtonText { get { throw new NotImplementedException(); } }

        public bool FirstButtonEnabled
        {
            get { return true; }
        }

        public bool SecondButtonEnabled
        {
            get { return false; }
        }

        public bool ThirdButtonEnabled
        {
            get { return false; }
        }

        public bool HasSetup
        {
            get { return false; }
        }

        bool Plugin.Import.IImportPlugin.Hidden { get { return false; } }

        /// <summary>
        /// HasSetup returns false, and calling this throws.
        /// </summary>
        public void ShowSetup()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns one statement per worksheet, in workbook order and then sheet order. The list is
        /// empty if Open yields no workbooks.
        /// </summary>
        public List<Statement> DoImport(Import.ImportContext services, Import.ImportButton buttonClicked)
        {
            // ProcessDataTable uses these newer services, while _ExcelReader keeps the services it
            // was built with in Initialize.
            _Services = services;

            List<Statement> result = new List<Statement>();
            var books = _ExcelReader.Open();
            foreach (ExcelWorkbook book in books)
            {
                for (int index = 0; index < book.Worksheets.Count; index++)
                {
                    // A first cell containing "Transactions" marks a title row, and passing 1
                    // makes the table start after it.
                    int skippedRows = ((book.Worksheets[index].Rows[0].Cells[0].Value as string)?.Contains("Transactions") == true ? 1 : 0);
                    
                    var sheetTable = ExcelReader.WorkSheetToDataTable(book.Worksheets[index], skippedRows);
                    result.Add(ProcessDataTable(sheetTable));
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one statement from a sheet's rows, adding a cash transaction or a trade for each
        /// row and setting EndDate from the first row.
        /// </summary>
        private Statement ProcessDataTable(DataTable table)
        {
            // Every cash line is given this same priority value.
            const int priority = 1;

            Statement statement = new Statement();
            // Trades are priced in USD, like the cash lines.
            string baseCurrency = _Services.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = baseCurrency;

            // Looked up once per sheet. The result is empty when no column name contains "Comm",
            // and the trade branch checks for that before reading a fee.
            string commissionColumnName = GetCommissionColumnName(table);
            // Rows are read bottom to top, so the bottom row of a ticker's trades on one day gets
            // the earliest time.
            for (int index = table.Rows.Count - 1; index >= 0; index--)
            {
                DataRow row = table.Rows[index];

                // Built before the try block so that both warnings and each trade can carry the
                // raw row text.
                string rowAsString = ExcelReader.RowToString(row, false);

                try
                {
                    DateTime date;
                    // Plain dates parse directly, then the "as of" form is tried. A row matching
                    // neither is skipped with a warning.
                    if (!DateTime.TryParse((string)row[ColumnNames.Date], _Culture, DateTimeStyles.None, out date))
                    {
                        Match dateMatch = datePattern.Match((string)row[ColumnNames.Date]);
                        if (dateMatch.Success)
                        {
                            date = DateTime.Parse(dateMatch.Groups["date"].Value, _Culture);
                        }
                        else
                        {
                            _Services.FeedbackService.AddStatusText(
                                $"Unable to parse line: {rowAsString}  message: unknown date pattern", Plugin.Import.MessageType.Warning);
                            continue;
                        }
                    }

                    string ticker = (string)row[ColumnNames.Symbol];
                    string action = (string)row[ColumnNames.Action];
                    action = action.ToLower().Trim();
                    string description = (string)row[ColumnNames.Description];
                    decimal amount;
                    // A blank or unparsable amount leaves 0, which every sign test below treats as
                    // not positive. Currency style accepts thousands separators and parentheses,
                    // so "(12.00)" reads as -12.
                    decimal.TryParse((string)row[ColumnNames.Amount], NumberStyles.Currency, _Culture, out amount);

                    // With no action, Description keywords decide the type. Each later match
                    // overrides earlier ones, so a description with both "DIV" and "INTEREST"
                    // becomes interest, and any "BORROW" ends as Interest. With no keyword the row
                    // stays a Deposit.
                    if (action == string.Empty)
                    {
                        CashTransactionType cashTransactionType = CashTransactionType.Deposit;
                        if (description.Contains("ADJ"))
                        {
                            cashTransactionType = CashTransactionType.Adjustment;
                        }

                        if (description.Contains("DIV"))
                        {
                            // A positive amount counts as IncomingDividend, and zero or negative
                            // as Dividend.
                            if (amount > 0)
                            {
                                cashTransactionType = CashTransactionType.IncomingDividend;
                            }
                            else
                            {
                                cashTransactionType = CashTransactionType.Dividend;
                            }
                        }

                        if (description.Contains("JOURNAL FRM"))
                        {
                            cashTransactionType = CashTransactionType.Deposit;
                        }

                        if (description.Contains("JOURNAL TO"))
                        {
                            cashTransactionType = CashTransactionType.Withdrawal;
                        }

                        if (description.Contains("CHECK"))
                        {
                            // For example, a "CHECK" line of -500 becomes a Withdrawal and one of
                            // +500 a Deposit.
                            cashTransactionType = amount > 0 ? CashTransactionType.Deposit :
                                CashTransactionType.Withdrawal;
                        }

                        if (description.Contains("INTEREST"))
                        {
                            cashTransactionType = amount > 0 ?
                                CashTransactionType.IncomingInterest :
                                CashTransactionType.Interest;
                        }

                        if (description.Contains("BORROW"))
                        {
                            cashTransactionType = CashTransactionType.Interest;
                        }

                        Statement.CashTransaction cash = new Statement.CashTransaction(date, amount, cashTransactionType, description, "USD", priority);
                        statement.CashTransactions.Add(cash);
                    }
                    else if (action.Contains("interest"))
                    {
                        // Action branches are tried in order and the first match wins. For
                        // example, an action containing both "fee" and "div" is recorded as a Fee.
                        Statement.CashTransaction cash = new Statement.CashTransaction(date, amount, amount > 0 ?
                             CashTransactionType.IncomingInterest :
                             CashTransactionType.Interest,  description, "USD", priority);

                        statement.CashTransactions.Add(cash);
                    }
                    else if (action == "wire funds" || action.Contains("journal"))
                    {
                        // "wire funds" must match exactly, while "journal" may appear anywhere.
                        // The sign sets the direction: +1000 is a Deposit and -1000 a Withdrawal.
                        Statement.CashTransaction cash = new Statement.CashTransaction(date, amount, amount > 0 ?
                            CashTransactionType.Deposit :
                            CashTransactionType.Withdrawal, description, "USD", priority);

                        statement.CashTransactions.Add(cash);
                    }
                    else if (action.Contains("fee"))
                    {
                        Statement.CashTransaction cash = new Statement.CashTransaction(
                            date, amount, CashTransactionType.Fee, description, "USD", priority);

                        statement.CashTransactions.Add(cash);
                    }
                    else if (action == "misc cash entry" || action.Contains("adj"))
                    {
                        // Matches "misc cash entry" exactly or any action containing "adj".
                        Statement.CashTransaction cash = new Statement.CashTransaction(
                            date, amount, CashTransactionType.Adjustment, description, "USD", priority);

                        statement.CashTransactions.Add(cash);
                    }
                    else if (action.Contains("div"))
                    {
                        Statement.CashTransaction cash = new Statement.CashTransaction(
                            date,
                            amount, amount > 0 ? CashTransactionType.IncomingDividend :
                            CashTransactionType.Dividend, description, "USD", priority);

                        statement.CashTransactions.Add(cash);
                    }
                    else
                    {
                        // Every action not matched above becomes a trade, including buys, sells,
                        // expirations and assignments.
                        InstrumentType instrumentType = InstrumentType.Stock;
                        decimal multiplier = 1;

                        decimal fee = 0;
                        // The fee stays 0 when the column is absent or its cell doesn't parse.
                        if (commissionColumnName != "")  // optional
                            decimal.TryParse((string)row[commissionColumnName], NumberStyles.Currency, _Culture, out fee);

                        // Expired and assigned rows get price 0 without reading Price. Any other
                        // row with an unparsable price throws here, and the catch below skips it
                        // with a warning.
                        decimal price = (action == "expired" || action == "assigned" ? 0 : decimal.Parse((string)row[ColumnNames.Price], NumberStyles.Currency, _Culture));

                        decimal quantity = decimal.Parse((string)row[ColumnNames.Quantity], _Culture);

                        // Sells are stored with negative quantity, so "sell to close" with 5
                        // becomes -5.
                        if (action.ToLower().Contains(Constants.SELL))
                        {
                            quantity *= -1;
                        }

                        Statement.Trade lastTrade = null;
                        if (_LastInsertedTrades.ContainsKey(ticker))
                        {
                            lastTrade = _LastInsertedTrades[ticker];
                        }

                        // If the ticker's last trade falls on the same calendar day, this trade
                        // goes one minute after it. Otherwise ten hours are added to the parsed
                        // date. Three same-day rows for one ticker therefore get 10:00, 10:01 and
                        // 10:02.
                        if (lastTrade != null &&
                            lastTrade.Ticker == ticker &&
                            lastTrade.Date.Year == date.Year &&
                            lastTrade.Date.Month == date.Month &&
                            lastTrade.Date.Day == date.Day)
                        {
                            date = lastTrade.Date;
                            date = date.AddMinutes(1);
                        }
                        else
                        {
                            date = date.AddHours(10);
                        }
                        
                        // The Symbol text decides between option and stock.
                        Match optionsMatch = _optionsPattern.Match(ticker);
                        Statement.Trade trade = null;
                        if (optionsMatch.Success)
                        {
                            instrumentType = InstrumentType.Option;

                            decimal strike = 0;
                            // A strike that fails to parse stays 0, and an expiry that fails to
                            // parse stays DateTime.MinValue.
                            decimal.TryParse(optionsMatch.Groups["strike"].Value, NumberStyles.Number, _Culture, out strike);
                            string underlying = optionsMatch.Groups["underlying"].Value;
                            DateTime exp = DateTime.MinValue;
                            DateTime.TryParseExact(optionsMatch.Groups["exp"].Value, "MM/dd/yyyy", _Culture, DateTimeStyles.None, out exp);
                            OptionType optionType = optionsMatch.Groups["pc"].Value == "P" ?
                                OptionType.Put : OptionType.Call;

                            // Options use 100 as the multiplier, while stocks use the 1 set above.
                            const decimal contractSize = 100;

                            trade = new Statement.Trade(date, ticker, description, quantity, contractSize, price, "USD", instrumentType,
                                                            "", fee, "", exp, optionType, strike, rowAsString);
                            trade.UnderlyingSymbol = underlying;
                        }
                        else
                        {                        
                            trade = new Statement.Trade(date, ticker, description, quantity, multiplier, price, "USD", 
                                instrumentType, "", fee, "", rowAsString);
                        }

                        statement.Trades.Add(trade);

                        // Overwrites any earlier entry, so the next same-day trade for this ticker
                        // steps one minute from this one.
                        _LastInsertedTrades[ticker] = trade;
                    }
                }
                catch (Exception exception)
                {
                    // Any exception in a row, such as a missing column or an unparsable quantity,
                    // drops only that row.
                    _Services.FeedbackService.AddStatusText(
                        string.Format("Unable to parse line: {0}  message: {1}", rowAsString, exception.Message), Plugin.Import.MessageType.Warning);
                }
            }

            try
            {
                // The end date comes from the first table row's Date. An "as of" value, another
                // unparsable date or an empty table throws here and leaves EndDate unset.
                string last_date = (string)table.Rows[0]["Date"];
                statement.EndDate = DateTime.Parse(last_date, _Culture);
               
            }
            catch
            {
                // end date is irrelevant if parsing it did not work
            }
            return statement;
        }

        /// <summary>
        /// Returns the first column whose name contains "Comm" (case-sensitive), such as "Fees
        /// &amp; Comm", or "" if there is none.
        /// </summary>
        private string GetCommissionColumnName(DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                if (column.ColumnName.Contains("Comm"))
                {
                    return column.ColumnName;
                }
            }

            return "";
        }

        /// <summary>
        /// Checks the eight columns in a fixed order and stops at the first missing one, which
        /// CheckColumn reports as an error.
        /// </summary>
        private bool ColumnsAreOK(DataTable table)
        {
            if (!CheckColumn(ColumnNames.Date, table, Plugin.Import.MessageType.Error))
            {
                return false;
            }

            if (!CheckColumn(ColumnNames.Symbol, table, Plugin.Import.MessageType.Error))
            {
                return false;
            }

            if (!CheckColumn(ColumnNames.Quantity, table, Plugin.Import.MessageType.Error))
            {
                return false;
            }

            if (!CheckColumn(ColumnNames.Action, table, Plugin.Import.MessageType.Error))
            {
                return false;
            }

            if (!CheckColumn(ColumnNames.Description, table, Plugin.Import.MessageType.Error))
            {
                return false;
            }

            if (!CheckColumn(ColumnNames.Price, table, Plugin.Import.MessageType.Error))
            {
                return false;
            }

            if (!CheckColumn(ColumnNames.Amount, table, Plugin.Import.MessageType.Error))
            {
                return false;
            }

            if (!CheckColumn(ColumnNames.Commission, table, Plugin.Import.MessageType.Error))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports a missing column with the given severity and returns whether the column exists.
        /// </summary>
        private bool CheckColumn(string columnName, DataTable table, Plugin.Import.MessageType message)
        {
            bool found = table.Columns.Contains(columnName);

            if (!found)
            {
                _Services.FeedbackService.AddStatusText(columnName + " column is missing", message);
            }

            return found;
        }

        /// <summary>
        /// Header names used to index row fields. Indexing by a name the table lacks throws, and
        /// ProcessDataTable then skips that row with a warning.
        /// </summary>
        private class ColumnNames
        {
            public const string Date = "Date";

            public const string Symbol = "Symbol";

            public const string Quantity = "Quantity";

            public const string Action = "Action";

            public const string Description = "Description";

            public const string Price = "Price";

            public const string Amount = "Amount";

            public const string Commission = "Commission";

            public const string SettlementDate = "Settlement Date";
        }

        /// <summary>
        /// Lower-case action keywords, matched as substrings of the lower-cased Action text.
        /// </summary>
        private class Constants
        {
            public const string SELL = "sell";

            public const string BUY = "buy";
        }
    }
}
