/*
 * Imports Zaner/Infinity futures CSV files as statements of trades for the host import framework.
 * When an import starts, a file dialog runs on the UI thread, and each chosen file is checked for
 * readability. The first row of each file becomes a column-name-to-index map, and every later row
 * that is not "Canceled" becomes one trade. Each trade gets a date, a contract looked up from an
 * embedded definitions table, an expiration date computed from that contract's rule, a price, a
 * signed quantity and a per-contract commission. The commission is kept in the framework's secure
 * container and can be edited through the setup form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Utils;
using PriraTor.Common.Feedback;
using PriraTor.Common;

namespace Zaner
{
    /// <summary>
    /// Keeps per-import state in fields: the import context, the header map of the file being
    /// parsed, and the commission. ParseFile must set _Header before ParseLine reads it.
    /// </summary>
    public class Zaner : IImportPlugin
    {
        /// <summary>
        /// Open-dialog filter: CSV files first, with an all-files fallback.
        /// </summary>
        private const string _CSVDialogFilter = @"CSV files (*.csv)|*.csv|All files (*.*)|*.*";
        private ImportContext _ImportContext;
        /// <summary>
        /// Maps column names from the file's first row to their indexes; it is replaced for each
        /// file parsed.
        /// </summary>
        private Dictionary<string, int> _Header;
        /// <summary>
        /// Fixed en-US culture for every number and date parsed from file content, so the result
        /// does not depend on the machine's locale.
        /// </summary>
        private readonly CultureInfo _Culture = new CultureInfo("en-US");

        /// <summary>
        /// Matches a FilledTime whose year part is a bare "0". Such values are not parsed directly;
        /// ParseLine builds the day from fallbacks instead.
        /// </summary>
        private Regex _BadDate = new Regex(@"(?<month>\d{2})/(?<day>\d{2})/0/\s\d{2}:\d{2}:\d{2}");
        /// <summary>
        /// Finds a dash-separated M-D-YYYY date in the file name. ParseFile parses it with the
        /// en-US culture, so the first number is the month.
        /// </summary>
        private Regex _FileDateFilter = new Regex(@"(?<date>\d{1,2}-\d{1,2}-\d{4})");


        /// <summary>
        /// Key under which the commission is stored in the secure container.
        /// </summary>
        private const string _CommissionKey = @"ZanerCommission";
        decimal _Commission;
        bool _FirstButtonEnabled;


        /// <summary>
        /// Per-contract commission charged on each trade. ParseLine makes it a negative fee of
        /// |quantity × Commission|.
        /// </summary>
        private decimal Commission
        {
            get
            {
                return _Commission;
            }
            set
            {
                // Writes to the secure container only when the value changes. _ImportContext must
                // already be set, which is why Initialize assigns it before setting this property.
                if (_Commission != value)
                {
                    _Commission = value;
                    _ImportContext.SecureContainer.AddData(_CommissionKey, value.ToString());
                }
            }
        }

        #region IImportPlugin Members
        /// <summary>
        /// Restores the stored commission, or falls back to 2.14 when the stored value is missing
        /// or does not parse. _Commission starts at 0, so either nonzero value counts as a change
        /// and is written back to the container.
        /// </summary>
        void IImportPlugin.Initialize(ImportContext services)
        {
            // Must come before the Commission assignments below, because the setter uses
            // _ImportContext.
            _ImportContext = services;
            decimal commission = 2.14m;
            if (Decimal.TryParse(services.SecureContainer.GetData(_CommissionKey), out commission))
            {
                Commission = commission;
                _FirstButtonEnabled = true;
            }
            else
            {
                _FirstButtonEnabled = true;
                Commission = 2.14m;
            }
        }

        void IImportPlugin.Destruct()
        {
        }

        string IImportPlugin.ShortDescription
        {
            get { return "Zaner/Infinity futures"; }
        }

        string IImportPlugin.ID
        {
            get { return "Zaner"; }
        }

        string IImportPlugin.FirstButtonText
        {
            get { return "Zaner/Infinity CSV file"; }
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
            get { return _FirstButtonEnabled; }
        }

        bool IImportPlugin.SecondButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.ThirdButtonEnabled
        {
            get { return false; }
        }

        bool IImportPlugin.HasSetup
        {
            get { return true; }
        }

        bool IImportPlugin.Hidden
        {
            get { return false; }
        }

        /// <summary>
        /// Shows the setup form preloaded with the current commission and keeps the edited value
        /// only when the dialog returns OK.
        /// </summary>
        void IImportPlugin.ShowSetup()
        {
            using (var setupForm = new SetupXtraForm())
            {
                setupForm.Commission = Commission;
                if (setupForm.ShowDialog() == DialogResult.OK)
                {
                    Commission = setupForm.Commission;
                    _FirstButtonEnabled = true;
                }
            }
        }

        /// <summary>
        /// Returns one Statement per chosen file. A file that the user declines to retry still adds
        /// an empty Statement, and a cancelled dialog gives an empty list.
        /// </summary>
        List<Statement> IImportPlugin.DoImport(ImportContext importContext, ImportButton button)
        {
            // Replaces the context from Initialize, so feedback calls during this import go to the
            // service passed in here.
            _ImportContext = importContext;
            List<Statement> importedStatements = new List<Statement>();

            string[] fileNames = null;
            // The open-file dialog is a WinForms control, so it is shown through the feedback
            // service's UI-thread marshalling. The chosen names come back through the captured
            // fileNames variable.
            importContext.FeedbackService.MarshallToUIThread(
                delegate
                {
                    using (var ofd = new OpenFileDialog())
                    {
                        ofd.Multiselect = true;
                        ofd.Filter = _CSVDialogFilter;
                        if (ofd.ShowDialog() == DialogResult.OK)
                            fileNames = ofd.FileNames;
                    }
                });

            // fileNames stays null when the dialog was not confirmed, and then no file is loaded.
            if(fileNames!=null)
            {
                foreach(var fn in fileNames)
                {
                    importedStatements.Add(LoadFile(fn));
                }
            }
            return importedStatements;
        }
        #endregion

        /// <summary>
        /// Checks that the file can be opened before parsing it. An IOException, such as the file
        /// being locked, offers Retry or Cancel. Cancel returns the still-empty statement, and
        /// Retry tries to open the file again.
        /// </summary>
        public Statement LoadFile(string fileName)
        {
            Statement statement = new Statement();
            bool retry;
            do
            {
                try
                {
                    // Opens and disposes a reader at once, only to test whether the file is
                    // readable. Parsing opens it again through CSVReader.
                    using (new StreamReader(fileName))
                    {
                    }
                    retry = false;
                }
                catch (IOException)
                {
                    if (_ImportContext.FeedbackService.ShowMessage("Unable to open file. Please check that the file is not locked by another application", "",
                                                MessageBoxButtonsEx.RetryCancel, MessageBoxIconEx.Warning) == DialogResultEx.Retry)
                    {
                        retry = true;
                    }
                    else
                    {
                        return statement;
                    }
                }
            } while (retry);

            ParseFile(fileName, statement);
            return statement;
        }

        /// <summary>
        /// Reads the header row, then each data row, adding the trades that ParseLine returns to
        /// the statement. Errors are reported to the feedback service instead of being thrown. A
        /// header failure stops the file with no trades, and a row failure skips only that row.
        /// </summary>
        private void ParseFile(string fileName, Statement statement)
        {

            // Stays DateTime.MinValue when the file name has no date or the date does not parse.
            // ParseLine treats MinValue as "no file date".
            DateTime fileDate = DateTime.MinValue;
            var match = _FileDateFilter.Match(fileName);
            if (match.Success)
                DateTime.TryParse(match.Groups["date"].Value, _Culture, DateTimeStyles.None, out fileDate);

            CSVReader rdr = new CSVReader(new FileInfo(fileName));
            List<string> row = rdr.ReadRow();

            // 1-based number of the data row. ParseLine uses it for the minute offset and the UID.
            // Canceled rows still advance it, so numbering follows the file rather than the
            // imported trades.
            int count = 0;
            try
            {
                _Header = ParseHeader(row);
            }
            catch (Exception e)
            {
                _ImportContext.FeedbackService.AddStatusText("Parse error: " + e.Message, MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText("Unable to parse header: " + CSVReader.PrintOutList(row), MessageType.Error);
                return;
            }

            // The loop ends when ReadRow returns null.
            row = rdr.ReadRow();
            while (row != null)
            {
                // The next row is read in the finally block, so the "continue" for canceled
                // orders, a thrown row error and the normal path all advance to the next row.
                count++;
                try
                {
                    //check for cancelled orders
                    if (row[_Header["Status"]] == "Canceled")
                        continue;

                    // A null trade (zero price) is skipped without any message.
                    Statement.Trade trade = ParseLine(row, count, fileDate);
                    if (trade != null)
                        statement.Trades.Add(trade);
                }
                catch (Exception e)
                {
                    _ImportContext.FeedbackService.AddStatusText("Parse error: " + e.Message, MessageType.Error);
                    _ImportContext.FeedbackService.AddStatusText("Row: " + CSVReader.PrintOutList(row), MessageType.Error);
                }
                finally
                {
                    row = rdr.ReadRow();
                }
            }
        }

        /// <summary>
        /// Builds one trade from a data row using the _Header column map. Missing columns,
        /// unparseable numbers and unknown tickers throw exceptions, which ParseFile catches and
        /// logs per row.
        /// </summary>
        private Statement.Trade ParseLine(List<string> row, int lineNumber, DateTime fileDate)
        {
            //date
            DateTime dt;
            var match = _BadDate.Match(row[_Header["FilledTime"]]);
            // For a FilledTime with year "0", the day is taken first from the file-name date, then
            // from the row's ExpirationDate, and last from the matched month and day in the
            // current or previous year.
            if (match.Success)
            {
                if (fileDate != DateTime.MinValue)
                {
                    dt = fileDate;
                }
                else
                {
                    DateTime dtExp;
                    if (DateTime.TryParse(row[_Header["ExpirationDate"]], _Culture, DateTimeStyles.None, out dtExp))
                    {
                        dt = dtExp.Date;
                    }
                    else
                    {
                        // Uses the current year unless that would put the date in the future. For
                        // example, a row with month 12 and day 20, read early in a year, falls in
                        // the current December, which is later than now, so the previous year's
                        // December is used.
                        dt = new DateTime(DateTime.Now.Year, int.Parse(match.Groups["month"].Value), int.Parse(match.Groups["day"].Value));
                        if (dt > DateTime.Now)
                        {
                            dt = new DateTime(DateTime.Now.Year - 1, int.Parse(match.Groups["month"].Value), int.Parse(match.Groups["day"].Value));
                        }
                    }
                }

                dt = dt.AddHours(9); //just so it's after the 0:00:0 0 line and before the other time entries
                // Adds one minute per row number. Row 3, for example, lands at 09:03 on its day.
                dt = dt.AddMinutes(lineNumber); //to get it in order
            }
            else
            {
                // A FilledTime that does not match _BadDate is parsed with the en-US culture and
                // throws if it is not a valid date.
                dt = DateTime.Parse(row[_Header["FilledTime"]], _Culture);
            }
            
            //symbol + name (+ expiration?)
            string symbol = row[_Header["Symbol"]];
            // Resolves the contract by ticker prefix; this throws for a ticker with no matching
            // definition.
            var cdi = FutureContracts.GetContractInformation(symbol);
            int month = int.Parse(row[_Header["Month"]], _Culture);
            int year = int.Parse(row[_Header["Year"]], _Culture);
            // The contract month and year come from their own columns. For the Na method, the
            // result is DateTime.MaxValue.
            var expDate = FutureContracts.GetExpirationDate(symbol, month, year, cdi.ExpirationMethod);

            //price
            string price = row[_Header["FilledPrice"]];
            decimal parsedPrice;
            // A BondQuote other than 1 means the price holds a fractional part in units of
            // 1/BondQuote instead of a decimal fraction.
            if (cdi.BondQuote != 1)
            {
                parsedPrice = CalculateBondPrice(price, cdi.BondQuote);
            }
            else
            {
                parsedPrice = decimal.Parse(price, _Culture);
            }
                 

            //quantity
            var quantity = decimal.Parse(row[_Header["FilledQuantity"]], _Culture);
            // Any IsBuy value other than "S" leaves the quantity positive.
            if (row[_Header["IsBuy"]] == "S")
                quantity = -1 * quantity; 

            //UID
            var UID = $"{row[_Header["OrderID"]]}_{lineNumber}_{dt.ToBinary()}";

            // The commission is negated and made absolute, so buys and sells both pay a fee. For
            // example, 3 contracts at 2.14 give -6.42.
            if (parsedPrice != 0)
            {
                return new Statement.Trade(dt, symbol, cdi.Description, quantity, cdi.Multiplier, parsedPrice, "USD", InstrumentType.Future,
                                            cdi.Exchange, -1 * Math.Abs(quantity * Commission), "", expDate, UID);
            }
            return null;
        }

        /// <summary>
        /// Splits at the first dot and divides the part after it by bondQuote. With bondQuote 32,
        /// "112.16" gives 112 + 16/32 = 112.5. A part larger than bondQuote is first divided by 10,
        /// so "112.165" gives 112 + 16.5/32 = 112.515625. A price with no dot is parsed as a plain
        /// decimal.
        /// </summary>
        private decimal CalculateBondPrice(string priceStr, int bondQuote)
        {
            decimal priceVal = 0;
            var priceArr = priceStr.Split('.');
            if (priceArr.Length > 1)
            {
                priceVal = decimal.Parse(priceArr[0], _Culture);
                decimal subP = decimal.Parse(priceArr[1], _Culture);
                // Only one division by 10 is applied, so the part after the dot is expected to be
                // at most one digit longer than a value up to bondQuote.
                if (subP > bondQuote)
                {
                    subP /= 10;
                }
                priceVal += (subP/bondQuote);
            }
            else
            {
                priceVal = decimal.Parse(priceStr, _Culture);
            }
            return priceVal;
        }

        /// <summary>
        /// Maps each column name to its index. If a name repeats, the later column's index
        /// overwrites the earlier one.
        /// </summary>
        private Dictionary<string, int> ParseHeader(List<string> row)
        {
            Dictionary<string, int> header = new Dictionary<string, int>();
            for (int i = 0; i < row.Count; i++)
            {
                header[row[i]] = i;
            }
            return header;
        }



        public static class Utils
        {
            /// <summary>
            /// Splits a line on the separator while keeping separators inside quotes. For example,
            /// a,"b,c",d gives "a", "b,c" and "d". A quote opens a quoted part only when it comes
            /// right after a separator, and the quote characters themselves are dropped.
            /// </summary>
            public static string[] Split(string line, char separator)
            {
                bool bProcess = false;
                List<string> ret = new List<string>();
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                var chars = line.ToCharArray();
                // '\0' as the starting previous character means a quote at the very start of the
                // line is not treated as opening a quoted part, unless the separator itself is
                // '\0'.
                char prev = '\0';
                foreach (char c in chars)
                {
                    if (c == '\"' && prev == separator)
                    {
                        bProcess = true;
                        prev = c;
                        continue;
                    }
                    if (c == '\"' && bProcess)
                    {
                        bProcess = false;
                        prev = c;
                        continue;
                    }

                    if (c == separator && bProcess == false)
                    {
                        ret.Add(sb.ToString());
                        sb = new System.Text.StringBuilder();
                    }
                    else
                    {
                        sb.Append(c);
                    }

                    prev = c;
                }
                // An empty last field, as in "a,b,", is not added to the result.
                if (sb.Length != 0)
                    ret.Add(sb.ToString());
                return ret.ToArray();
            }

            //US expirations pattern is MMM yy
            public static DateTime GetExpirationDateUsOption(string description, CultureInfo _Culture)
            {
                // Parses "yy-MMM" or "MMM yy" to the 1st of the month, then steps day by day until
                // three Fridays have been counted, the 1st included. If the 1st is a Friday, the
                // result is the 15th. A parse failure or any exception returns DateTime.MinValue.
                try
                {
                    DateTime expirationDate;
                    if (DateTime.TryParseExact(description, "yy-MMM", _Culture, DateTimeStyles.AdjustToUniversal, out expirationDate) ||
                        DateTime.TryParseExact(description, "MMM yy", _Culture, DateTimeStyles.AdjustToUniversal, out expirationDate))
                    {
                        int fridayCount = 0;
                        if (expirationDate.DayOfWeek == DayOfWeek.Friday)
                            fridayCount++;

                        do
                        {
                            expirationDate = expirationDate.AddDays(1);
                            if (expirationDate.DayOfWeek == DayOfWeek.Friday)
                                fridayCount++;

                        } while (fridayCount != 3);

                        return expirationDate;
                    }
                    return DateTime.MinValue;
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }
        }

        public static class FutureContracts
        {
            /// <summary>
            /// Expiration rules for contracts. Na covers a contract with an empty method, and
            /// GetExpirationDate returns DateTime.MaxValue for it.
            /// </summary>
            public enum ExpCalcMethod
            {
                ThreeDaysBefore = 1,
                SecondMonday = 2,
                PriorFifthTeen = 3,
                ThirdFriday = 4,
                ThirdThursday = 5,
                SecondsTuesday = 6,
                PriorMonth4DaysBefore = 7,
                PriorMonthLastTradingDay = 8,
                PriorMonth3DaysBefore25 = 9,
                ElevenBusinessDaysPriorLastBD = 10,
                EightBusinessDaysPriorLastBD = 11,
                SeventeenBusinessDaysPriorLastBD = 12,
                FourteenBusinessDaysPriorLastBD = 13,
                FirstBusinessDayPrior16 = 14,
                LastThurday = 15,
                TenthBusinessDay = 16,
                LastBusinessDay = 17,
                TwoDaysBeforeThirdWednesday = 18,
                Na = 100  //special cases
            }

            /// <summary>
            /// One row of the embedded contract definitions. Ticker is matched as a prefix of the
            /// traded symbol, and BondQuote is the divisor for fractional prices (1 means a plain
            /// decimal).
            /// </summary>
            public class Contract
            {
                public string Ticker { get; set; }
                public decimal Multiplier { get; set; }
                public string Description { get; set; }
                public string Exchange { get; set; }

                /// <summary>
                /// Translates the Method text from the definitions file into an ExpCalcMethod. An
                /// empty text gives Na, and any other text not listed throws, which surfaces as a
                /// row parse error.
                /// </summary>
                public ExpCalcMethod ExpirationMethod
                {
                    get
                    {
                        if (Method != String.Empty)
                        {
                            switch (Method)
                            {
                                case @"3_DAYS_BEFORE":
                                    return ExpCalcMethod.ThreeDaysBefore;
                                case @"SECOND_MONDAY":
                                    return ExpCalcMethod.SecondMonday;
                                case @"PRIOR_FIFTHTEEN":
                                    return ExpCalcMethod.PriorFifthTeen;
                                case @"THIRD_FRIDAY":
                                    return ExpCalcMethod.ThirdFriday;
                                case @"THIRD_THURSDAY":
                                    return ExpCalcMethod.ThirdThursday;
                                case @"SECOND_TUESDAY":
                                    return ExpCalcMethod.SecondsTuesday;
                                case @"PRIOR_MONTH_4_DAYS_BEFORE":
                                    return ExpCalcMethod.PriorMonth4DaysBefore;
                                case @"PRIOR_MONTH_LAST_TRADING_DAY":
                                    return ExpCalcMethod.PriorMonthLastTradingDay;
                                case @"PRIOR_MONTH_3_DAYS_BEFORE_25":
                                    return ExpCalcMethod.PriorMonth3DaysBefore25;
                                case @"11_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.ElevenBusinessDaysPriorLastBD;
                                case @"8_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.EightBusinessDaysPriorLastBD;
                                case @"17_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.SeventeenBusinessDaysPriorLastBD;
                                case @"14_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.FourteenBusinessDaysPriorLastBD;
                                case @"FIRST_BUSINESS_DAY_PRIOR_16":
                                    return ExpCalcMethod.FirstBusinessDayPrior16;
                                case @"LAST_THURSDAY":
                                    return ExpCalcMethod.LastThurday;
                                case @"TENTH_BUSINESS_DAY":
                                    return ExpCalcMethod.TenthBusinessDay;
                                case @"LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.LastBusinessDay;
                                case @"2_DAYS_BEFORE_THIRD_WEDNESDAY":
                                    return ExpCalcMethod.TwoDaysBeforeThirdWednesday;
                                default:
                                    throw new Exception(@"Unknown expiration date pattern");
                            }
                        }
                        return ExpCalcMethod.Na;
                    }
                }

                public string Method { get; set; }

                public int BondQuote
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Definitions are loaded once, on first lookup, and shared by all plugin instances.
            /// </summary>
            private static List<Contract> _contracts = null;
            private static readonly CultureInfo _Culture = new CultureInfo("en-US");

            /// <summary>
            /// Returns the first definition in file order whose Ticker is a prefix of the symbol,
            /// so a shorter ticker listed earlier wins over a longer one that also matches.
            /// </summary>
            public static Contract GetContractInformation(string ticker)
            {
                if (_contracts == null)
                {
                    LoadConstractDefinitions();
                }

                foreach (var cntr in _contracts)
                {
                    if (ticker.StartsWith(cntr.Ticker))
                        return cntr;
                }

                throw new Exception(@"Unknown ticker: " + ticker);
            }


            /// <summary>
            /// Reads the embedded FuturesContractsData.csv, skipping its header line and blank
            /// lines. Fields are split on plain commas, with no quote handling: ticker, multiplier,
            /// description, exchange, method and an optional bond quote.
            /// </summary>
            private static void LoadConstractDefinitions()
            {
                _contracts = new List<Contract>();

                Assembly _assembly = Assembly.GetExecutingAssembly();
                Stream st = _assembly.GetManifestResourceStream("Zaner.FuturesContractsData.csv");
                // Without the resource, the list is left empty but not null. It is not reloaded,
                // and every lookup then throws "Unknown ticker".
                if (st == null)
                {
                    return;
                }

                using (var reader = new StreamReader(st))
                {
                    //skip first header line
                    reader.ReadLine();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line != String.Empty)
                        {
                            var fields = line.Split(',');
                            Contract cntr = new Contract
                            {
                                Ticker = fields[0],
                                Multiplier = decimal.Parse(fields[1], _Culture),
                                Description = fields[2],
                                Exchange = fields[3],
                                Method = fields[4],
                                BondQuote = 1
                            };
                            // Only rows with exactly six fields get a parsed BondQuote; all other
                            // rows keep the default of 1.
                            if (fields.Length == 6)
                            {
                                int bondQuote = 1;
                                int.TryParse(fields[5], out bondQuote);
                                cntr.BondQuote = bondQuote;
                            }

                            _contracts.Add(cntr);
                        }
                    }
                }
            }

            /// <summary>
            /// Dispatches to the weekday-based helpers. None of them checks holidays; they only
            /// skip Saturdays and Sundays. Any exception, such as a month outside 1–12, is rethrown
            /// with the ticker in the message. A method with no case, including Na, returns
            /// DateTime.MaxValue.
            /// </summary>
            public static DateTime GetExpirationDate(string ticker, int month, int year, ExpCalcMethod calcMethod)
            {
                try
                {
                    switch (calcMethod)
                    {
                        case ExpCalcMethod.ThreeDaysBefore:
                            return DaysBeforeMethod(year, month, false, 3);
                        case ExpCalcMethod.SecondMonday:
                            return ThDayOfWeek(year, month, 2, DayOfWeek.Monday);
                        case ExpCalcMethod.PriorFifthTeen:
                            return PriorFifthTeen(year, month);
                        case ExpCalcMethod.ThirdFriday:
                            return ThDayOfWeek(year, month, 3, DayOfWeek.Friday);
                        case ExpCalcMethod.ThirdThursday:
                            return ThDayOfWeek(year, month, 3, DayOfWeek.Thursday);
                        case ExpCalcMethod.SecondsTuesday:
                            return ThDayOfWeek(year, month, 2, DayOfWeek.Tuesday);
                        case ExpCalcMethod.PriorMonth4DaysBefore:
                            return DaysBeforeMethod(year, month, true, 4);
                        case ExpCalcMethod.PriorMonthLastTradingDay:
                            return DaysBeforeMethod(year, month, true, 1);
                        case ExpCalcMethod.PriorMonth3DaysBefore25:
                            return ThirdBusinessDayPrior25(year, month);
                        case ExpCalcMethod.ElevenBusinessDaysPriorLastBD:
                            return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 11);
                        case ExpCalcMethod.EightBusinessDaysPriorLastBD:
                            return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 8);
                        case ExpCalcMethod.SeventeenBusinessDaysPriorLastBD:
                            return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 17);
                        case ExpCalcMethod.FourteenBusinessDaysPriorLastBD:
                            return ThBusinessDaysPriorMonthLastBusinessDay(year, month, 14);
                        case ExpCalcMethod.FirstBusinessDayPrior16:
                            return FirstBusinessDayPrior16(year, month);
                        case ExpCalcMethod.LastThurday:
                            return LastThursday(year, month);
                        case ExpCalcMethod.TenthBusinessDay:
                            return TenthBusinessDay(year, month);
                        case ExpCalcMethod.LastBusinessDay:
                            return DaysBeforeMethod(year, month, false, 1);
                        case ExpCalcMethod.TwoDaysBeforeThirdWednesday:
                            // Goes back two calendar days from the third Wednesday, which is
                            // always the Monday of that week.
                            return ThDayOfWeek(year, month, 3, DayOfWeek.Wednesday).AddDays(-2);
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Unable to get expiration date for ticker: " + ticker + " reason: " + e.Message);
                }
                return DateTime.MaxValue;
            }

            /// <summary>
            /// Walks forward from the 1st, counting weekdays, and returns the tenth one.
            /// </summary>
            private static DateTime TenthBusinessDay(int year, int month)
            {
                int day = 1;
                int count = 0;
                DateTime exp;
                do
                {
                    exp = new DateTime(year, month, day);
                    day++;
                    if (exp.DayOfWeek != DayOfWeek.Saturday && exp.DayOfWeek != DayOfWeek.Sunday)
                    {
                        count++;
                    }

                } while (count != 10);
                return exp;
            }

            /// <summary>
            /// This walks back from the last day of the month and counts weekdays until it reaches
            /// dayBefore. A dayBefore of 1 gives the last weekday. When priorMonth is set, the walk
            /// starts from the last day of the month before.
            /// </summary>
            private static DateTime DaysBeforeMethod(int year, int monthCode, bool priorMonth, int dayBefore)
            {
                DateTime expirationDate = DateTime.MaxValue;

                // With priorMonth set, AddMonths also crosses the year boundary, so a January
                // contract walks back from December 31 of the previous year.
                int add_month = 0;
                if (priorMonth)
                    add_month = -1;
                // Starts on the 1st and moves by whole months, so months of any length are handled
                // before the last day is taken.
                DateTime baseMonth = new DateTime(year, monthCode, 1).AddMonths(add_month);
                int day = DateTime.DaysInMonth(baseMonth.Year, baseMonth.Month);

                int before_count = 0;
                DateTime tmp;
                do
                {
                    tmp = new DateTime(baseMonth.Year, baseMonth.Month, day);
                    if (tmp.DayOfWeek != DayOfWeek.Saturday && tmp.DayOfWeek != DayOfWeek.Sunday)
                        before_count++;
                    day--;
                } while (before_count != dayBefore);
                expirationDate = tmp;
                return expirationDate;
            }

            /// <summary>
            /// Finds the first matching weekday of the month, then adds whole weeks. If the 1st is
            /// a Wednesday, the first Friday is the 3rd and the third Friday is the 17th. A
            /// weekCount that pushes past the month's end throws from the DateTime constructor.
            /// </summary>
            private static DateTime ThDayOfWeek(int year, int monthCode, int weekCount, DayOfWeek dayOfWeek)
            {
                DateTime expirationDate = DateTime.MaxValue;

                int day = 1;
                while (true)
                {
                    expirationDate = new DateTime(year, monthCode, day);
                    if (expirationDate.DayOfWeek == dayOfWeek)
                    {
                        expirationDate = new DateTime(year, monthCode, day + (weekCount - 1) * 7);
                        break;
                    }
                    day++;
                }

                return expirationDate;
            }

            /// <summary>
            /// Scans every day of the month and keeps the last Thursday seen.
            /// </summary>
            private static DateTime LastThursday(int year, int month)
            {
                DateTime expirationDate = DateTime.MaxValue;
                for (int day = 1; day <= DateTime.DaysInMonth(year, month); day++)
                {
                    DateTime tmp = new DateTime(year, month, day);
                    if (tmp.DayOfWeek == DayOfWeek.Thursday)
                    {
                        expirationDate = tmp;
                    }
                }

                return expirationDate;
            }

            /// <summary>
            /// Starts at the 14th and walks back to the nearest weekday. It returns the 14th itself
            /// when that is a weekday, otherwise the Friday before it.
            /// </summary>
            private static DateTime PriorFifthTeen(int year, int monthCode)
            {
                DateTime expirationDate = DateTime.MaxValue;

                int day = 14;
                while (true)
                {
                    expirationDate = new DateTime(year, monthCode, day);
                    if (expirationDate.DayOfWeek != DayOfWeek.Saturday &&
                        expirationDate.DayOfWeek != DayOfWeek.Sunday)
                    {
                        break;
                    }
                    day--;

                }

                return expirationDate;
            }

            /// <summary>
            /// Works in the month before the contract month. Each date is built in the contract
            /// month and then shifted back one month, walking down from the 25th. It stops at the
            /// fourth weekday counted, the 25th included when it is a weekday.
            /// </summary>
            private static DateTime ThirdBusinessDayPrior25(int year, int monthCode)
            {
                DateTime expirationDate = DateTime.MaxValue;

                int day = 25;
                int count = 0;

                while (true)
                {
                    expirationDate = new DateTime(year, monthCode, day).AddMonths(-1);
                    if (expirationDate.DayOfWeek != DayOfWeek.Saturday &&
                        expirationDate.DayOfWeek != DayOfWeek.Sunday)
                    {
                        count++;
                    }

                    if (count == 4)
                        break;

                    day--;
                }

                return expirationDate;
            }

            /// <summary>
            /// Walks back from the 15th and returns the first weekday found, so this is the 15th
            /// itself when it is a weekday.
            /// </summary>
            private static DateTime FirstBusinessDayPrior16(int year, int monthCode)
            {
                DateTime expirationDate = DateTime.MaxValue;

                int day = 15;
                int count = 0;

                while (true)
                {
                    expirationDate = new DateTime(year, monthCode, day);
                    if (expirationDate.DayOfWeek != DayOfWeek.Saturday &&
                        expirationDate.DayOfWeek != DayOfWeek.Sunday)
                    {
                        count++;
                    }

                    if (count == 1)
                        break;

                    day--;
                }

                return expirationDate;
            }

            /// <summary>
            /// Finds the last weekday of the month, then steps back until dayCount more weekdays
            /// have been passed. The last weekday itself is not counted.
            /// </summary>
            private static DateTime ThBusinessDaysPriorMonthLastBusinessDay(int year, int month, int dayCount)
            {
                DateTime expirationDate = new DateTime(year, month, DateTime.DaysInMonth(year, month));

                while (true)
                {
                    if (expirationDate.DayOfWeek != DayOfWeek.Saturday &&
                        expirationDate.DayOfWeek != DayOfWeek.Sunday)
                        break;
                    expirationDate = expirationDate.AddDays(-1);
                }

                int count = 0;
                do
                {
                    expirationDate = expirationDate.AddDays(-1);
                    if (expirationDate.DayOfWeek != DayOfWeek.Saturday &&
                        expirationDate.DayOfWeek != DayOfWeek.Sunday)
                        count++;
                } while (count != dayCount);

                return expirationDate;
            }
        }
    }
}
