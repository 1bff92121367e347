/*
 * Imports brokerage account history CSV files chosen by the user, producing one Statement per
 * file. DoImport stores the import context, asks for files and passes each to LoadFile, which
 * checks that the file can be opened and then hands it to ParseFile. ParseFile reads rows one by
 * one and routes each row, by its action column, to the interest, expired-option or general trade
 * parser. The trade parser relies on the symbol and date from the previous trade row, kept in
 * instance fields, to order same-day trades. Any exception from a row is reported with the row
 * text, and parsing moves on to the next row.
 */
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Common;
using System.IO;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ScotiaITrade
{
    public class ScotiaITradeImporter : IImportPlugin
    {
        /// <summary>
        /// Dialog filter pairs, label then pattern: CSV files first, with all files as a fallback.
        /// </summary>
        const string _CSVDialogFilter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";

        /// <summary>
        /// Set on every DoImport call and used by the parse methods, so parsing only works after
        /// DoImport has stored the context.
        /// </summary>
        ImportContext _TDServices;

        /// <summary>
        /// Matches option symbols of the form ticker, two-digit date parts, whole-number strike,
        /// then option type, all separated by single whitespace.
        /// </summary>
        System.Text.RegularExpressions.Regex _SymbolPattern = new Regex(@"(?<ticker>\S+)\s(?<date>\d{2}/\d{2}/\d{2})\s(?<strike>\d+)\s(?<optionType>\S+)");
        /// <summary>
        /// Matches a description holding PUT or CALL, a three-letter month and a whole-number
        /// strike followed by four asterisks. It has no ticker or date group, so the expiry always
        /// comes from the month.
        /// </summary>
        System.Text.RegularExpressions.Regex _MiddlePattern = new Regex(@"(?<optionType>PUT|CALL)\s.*?(?<month>JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|NOV|DEC)\s(?<strike>\d+)\s\*\*\*\*");
        /// <summary>
        /// Matches descriptions with the option type, a signed multiplier, the ticker and then
        /// month@strike. The month is any three word characters, so it may miss the month table.
        /// </summary>
        System.Text.RegularExpressions.Regex _OldSymbolPattern = new Regex(@"(?<optionType>PUT|CALL)\s?(?<multiplier>-?\d+)\s?(?<ticker>.*?)\s(?<month>\w{3})@(?<strike>\d+)");
        /// <summary>
        /// Any letter in the price column marks a row that is not a priced trade.
        /// </summary>
        System.Text.RegularExpressions.Regex _StringPattern = new Regex(@"[A-Za-z]");

        /// <summary>
        /// Day and symbol of the latest trade row. They are not reset between files or imports, so
        /// a file whose first row matches the previous row's day and symbol is shifted as well.
        /// </summary>
        DateTime _LastDate = DateTime.MinValue;
        string _LastSymbol = "";

        /// <summary>
        /// Keys are upper case, and lookups upper-case the month first. A month that is not in this
        /// table throws KeyNotFoundException, which ParseFile reports as a parse error for that
        /// row.
        /// </summary>
        Dictionary<string, int> _MonthCodes = new Dictionary<string, int>()
        {
            { "JAN", 1 }, { "FEB", 2 }, { "MAR", 3 }, { "APR", 4 },
            { "MAY", 5 }, { "JUN", 6 }, { "JUL", 7 }, { "AUG", 8 },
            { "SEP", 9 }, { "OCT", 10 }, { "NOV", 11 }, { "DEC", 12 }
        };

        ImportContext _Services;
        void IImportPlugin.Initialize(ImportContext services)
        {
            _Services = services;
        }

        void IImportPlugin.Destruct()
        { }

        string IImportPlugin.ShortDestription
        {
            get { return "Scotia iTrade"; }
        }

        string IImportPlugin.ID
        {
            get { return "Scotia iTrade"; }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return "Import"; }
        }

        string IImportPlugin.SecondButtonText
        {
            get { return ""; }
        }

        string IImportPlugin.ThirdButtonText
        {
            get { return ""; }
        }

        bool IImportPlugin.FirstButtonEnabled
        {
            get { return true; }
        }

        bool IImportPlugin.SecondButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.ThirdButtonEnabled
        {
            get { return false; }
        }

        #region Opening and Closing
        bool IImportPlugin.HasSetup
        {
            get { return false; }
        }

        void IImportPlugin.ShowSetup()
        { }

        /// <summary>
        /// Returns one Statement per selected file, in the dialog's order. If the dialog is
        /// cancelled, the list is empty.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
        {
            _TDServices = services;
            List<Statement> output = new List<Statement>();
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Multiselect = true;
                dlg.Filter = _CSVDialogFilter;
                if (services.FeedbackService.ShowDialog(dlg) == DialogResult.OK)
                {
                    foreach (string file in dlg.FileNames)
                    {
                        output.Add(LoadFile(file));
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// If the user cancels the retry prompt, an empty Statement is returned, and DoImport still
        /// adds it to the output.
        /// </summary>
        Statement LoadFile(string fileName)
        {
            Statement output = new Statement();

            bool tryAgain;
            do
            {
                tryAgain = false;
                try
                {
                    // Opening a reader is only a check that the file can be read. The reader is
                    // not used, and parsing opens the file again.
                    new StreamReader(fileName).Dispose();
                }
                catch (IOException)
                {
                    if (MessageBox.Show(null, "Unable to open file.", "",
                        MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                    {
                        tryAgain = true;
                    }
                    else
                    {
                        return output;
                    }
                }

            } while (tryAgain);

            ParseFile(fileName, output);

            return output;
        }

        void ParseFile(string fileName, Statement statement)
        {
            CSVReader reader = new CSVReader(new System.IO.FileInfo(fileName));
            List<string> elements = reader.ReadRow();
            while (elements != null)
            {
                try
                {
                    // Rows whose first field starts with "Transaction" are header rows and are
                    // skipped.
                    if (!elements[0].StartsWith("Transaction"))
                    {
                        string action = elements[5];
                        if (action == "MARKTOMKT" ||
                            action == "JOURNAL" ||
                            action == "EXCHADJ")
                        { continue; }
                        else if (action == "INTEREST")
                        {
                            Statement.CashTransaction cash = ParseInterest(elements);
                            if (cash != null)
                                statement.CashTransactions.Add(cash);
                        }
                        else if (action == "EXPIRED")
                        {
                            Statement.Trade trade = ParseExpiredOption(elements);
                            if (trade != null)
                                statement.Trades.Add(trade);
                        }
                        else
                        {
                            // Every action not listed above, including buys and sells, is handled
                            // as a trade row.
                            Statement.Trade trade = ParseLine(elements, statement);
                            if (trade != null)
                                statement.Trades.Add(trade);
                        }
                    }
                }
                catch (Exception exc)
                {
                    _TDServices.FeedbackService.AddStatusText("Parse error: " + exc.Message, MessageType.error);
                    _TDServices.FeedbackService.AddStatusText("Row: " + CSVReader.PrintOutList(elements), MessageType.error);
                }
                finally
                {
                    elements = reader.ReadRow();
                }
            }
        }

        /// <summary>
        /// Column layout as used here: 0 trade date, 1 settlement date, 2 quantity, 3 description,
        /// 4 symbol, 5 price (the same column ParseFile reads as the action), 6 net amount.
        /// </summary>
        Statement.Trade ParseLine(List<string> elements, Statement statement)
        {
            string symbol = elements[4];

            DateTime date = DateTime.Parse(elements[0]);
            // Same-day trades in the same symbol after the first get 11:00 minus one tick.
            // _LastDate keeps the first row's time, so every later row on that day gets the same
            // shifted time.
            date = date.AddHours(11); //set trade time to 11am
            if (_LastDate.Year == date.Year && _LastDate.Month == date.Month &&
                _LastDate.Day == date.Day && _LastSymbol == symbol)
            {
                date = date.AddTicks(-1);
            }
            else
            {
                _LastDate = date;
            }
            _LastSymbol = symbol;

            DateTime sDate = DateTime.Parse(elements[1]);
            // NumberStyles.Number accepts thousands separators and a leading or trailing sign.
            Decimal quantity = Decimal.Parse(elements[2], NumberStyles.Number);
            string description = elements[3];
            Match match = _StringPattern.Match(elements[5]);
            // An unhandled text action such as a transfer ends up here. It becomes a warning and
            // the row is dropped rather than raised as an error.
            if (match.Success)
            {
                _TDServices.FeedbackService.AddStatusText("Unable to parse line: " + CSVReader.PrintOutList(elements), MessageType.warning);
                return null;
            }

            decimal price = 0;
            if (!Decimal.TryParse(elements[5], NumberStyles.Number, Application.CurrentCulture, out price))
            { throw new Exception("Unable to parse Price column"); }

            decimal netAmount = 0;
            // If the whole field fails to parse, it is parsed again without its last character. An
            // empty field makes Remove throw, and ParseFile reports the row.
            if (!Decimal.TryParse(elements[6], out netAmount) &&
                !Decimal.TryParse(elements[6].Remove(elements[6].Length - 1), out netAmount))
            { throw new Exception("Unable to parse Net Amount column"); }

            Statement.InstrumentBase.OptType oType = Statement.InstrumentBase.OptType.None;
            Statement.InstrumentBase.TradeType tType = Statement.InstrumentBase.TradeType.Stock;
            decimal multiplier = 1;
            decimal strikePrice = 0;
            DateTime expDate = DateTime.MinValue;

            Match optionMatch = _SymbolPattern.Match(symbol);
            Match optionMatchMiddle = _MiddlePattern.Match(description);

            // Match priority is the symbol pattern first, then the asterisk description form, then
            // the older description form.
            if (optionMatch.Success)
            {
                match = optionMatch;
            }
            else if (optionMatchMiddle.Success)
            {
                match = optionMatchMiddle;
            }
            else
            {
                match = _OldSymbolPattern.Match(description);
            }

            if (match.Success)
            {
                string underlyingTicker = match.Groups["ticker"].Value;
                Decimal.TryParse(match.Groups["strike"].Value, out strikePrice);
                // With no date group, TryParse fails and expDate becomes DateTime.MinValue. The
                // date is read with the current culture.
                DateTime.TryParse(match.Groups["date"].Value, out expDate);

                if (match.Groups["optionType"].Value.ToLower() == "put")
                { oType = Statement.InstrumentBase.OptType.PUT; }
                if (match.Groups["optionType"].Value.ToLower() == "call")
                { oType = Statement.InstrumentBase.OptType.CALL; }
                multiplier = 100;
                tType = Statement.InstrumentBase.TradeType.Option;

                //another option - grab expiration date
                string monthCode = match.Groups["month"].Value;
                // A month group replaces any parsed date with that month's third Friday.
                if (monthCode != string.Empty)
                {
                    expDate = GetOldExpirationDate(date, monthCode);
                }
            }

            // Commission is the gap between the net amount and the gross value, always zero or
            // negative. For example, 5 contracts × 100 × 2.10 = 1050, and a net of -1059.95 gives
            // -9.95.
            decimal commision = Math.Abs(Math.Abs(netAmount) - Math.Abs(quantity * multiplier * price)) * -1;

            decimal currencyRate = 1;
            string currency = _TDServices.DatabaseService.GetBaseCurrency();

            if (symbol == string.Empty)
                { symbol = description; }
            if (Math.Round(currencyRate, 2) != 1)
            {
                currency = "USD";
            }

            // The raw row text is stored on the trade.
            string text = CSVReader.PrintOutList(elements);
            if (currency != statement.BaseCurrency)
            {
                statement.SetCurrencyRate(date, currency, currencyRate);
            }

            return new Statement.Trade(date, symbol, description, quantity, multiplier, price, currency, tType, "",
                commision, "", expDate, oType, strikePrice, text);
        }

        DateTime GetOldExpirationDate(DateTime date, string month)
        {
            // Uses the trade's year first. If that month's third Friday falls before the trade
            // day, the next year's is used, so a January code on a November trade resolves to the
            // following January.
            int monthCode = _MonthCodes[month.ToUpper()];

            DateTime expDate = ThDayOfWeek(date.Year, monthCode, 3, DayOfWeek.Friday);
            if (expDate < date.Date)
            {
                expDate = ThDayOfWeek(date.Year + 1, monthCode, 3, DayOfWeek.Friday);
            }
            return expDate;
        }

        /// <summary>
        /// Nth day of week in a month
        /// ie 3rd friday in January 2005.
        /// </summary>
        private static DateTime ThDayOfWeek(int year, int monthCode, int weekCount, DayOfWeek dayOfWeek)
        {
            DateTime NthDayOfWeek = DateTime.MaxValue;
            // Scans days 1 to 7 for the first matching weekday, then adds whole weeks. For a month
            // starting on a Wednesday, the first Friday is day 3 and the third Friday is day 17.
            int dayCounter = 1;
            while (true)
            {
                NthDayOfWeek = new DateTime(year, monthCode, dayCounter);
                if (NthDayOfWeek.DayOfWeek == dayOfWeek)
                {
                    // If weekCount passes the end of the month, the DateTime constructor throws
                    // ArgumentOutOfRangeException.
                    NthDayOfWeek = new DateTime(year, monthCode, dayCounter + (weekCount - 1) * 7);
                    break;
                }
                dayCounter++;
            }
            return (NthDayOfWeek);
        }

        Statement.CashTransaction ParseInterest(List<string> elements)
        {
            DateTime date = DateTime.Parse(elements[0]);
            decimal netAmount = 0;
            // Uses the same two-step parse of the net amount as ParseLine.
            if (!Decimal.TryParse(elements[6], out netAmount) && !Decimal.TryParse(elements[6].Remove(elements[6].Length - 1), out netAmount))
            { throw new Exception("Unable to parse Net Amount column"); }

            Statement.CashTransaction.Type type = Statement.CashTransaction.Type.Interest;
            // A positive amount is recorded as a dividend, and zero or negative as interest. For
            // example, 12.50 is a dividend and -3.00 is interest.
            if (netAmount > 0)
            {
                type = Statement.CashTransaction.Type.Dividend;
            }

            // The description becomes the entry's text, and the amount is recorded in the database
            // base currency.
            return new Statement.CashTransaction(date, netAmount, type,
                elements[3], _TDServices.DatabaseService.GetBaseCurrency(),1);
        }

        Statement.Trade ParseExpiredOption(List<string> elements)
        {
            return null;
        }
        #endregion
    }
}
