/*
 * Imports trades from XML statement files into the host's Statement model, and supplies futures
 * contract data with rules for expiration dates. DoImport asks the user for one or more files on
 * the UI thread and passes each file's stream to ParseXml, which hands every NewRow element to
 * ParseTrade and keeps the trades it returns, one Statement per file. ParseTrade turns a row's
 * child elements into a map from name to text, then builds a stock, option or futures trade.
 * Futures take their multiplier from FutureContracts, which loads an embedded CSV of contract
 * definitions on the first lookup. The expiry helpers in FutureContracts turn a month and year
 * into a date by walking days and skipping Saturdays and Sundays. Initialize must run before an
 * import, because row failures are reported through the services it stores.
 */
namespace BrimeTra
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml;
    using PriraTor.Common;
    using PriraTor.Common.Feedback;
    using PriraTor.Plugin.Import;
    using PriraTor.Plugin.Model;

    /// <summary>
    /// The host reads the button and setup properties and calls DoImport; only the first button is
    /// enabled, and there is no setup screen.
    /// </summary>
    public class BrimeTra : IImportPlugin
    {
        /// <summary>
        /// Thrown when no loaded contract's ticker is a prefix of the symbol being looked up;
        /// ParseTrade catches it on its own so the row is skipped with a warning rather than an
        /// error.
        /// </summary>
        public class UnknownTickerException : Exception
        {
            public UnknownTickerException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// Holds futures contract definitions read from an embedded CSV, plus the rules that
        /// compute a contract month's expiration date; all of its state is static and shared by
        /// every caller.
        /// </summary>
        public static class FutureContracts
        {
            /// <summary>
            /// One CSV row: ticker prefix, contract multiplier, description, exchange, expiration
            /// rule text and an optional bond quote value.
            /// </summary>
            public class Contract
            {
                /// <summary>
                /// Matched as a prefix of the symbol being looked up, not by equality.
                /// </summary>
                public string Ticker { get; set; }

                public decimal Multiplier { get; set; }

                public string Description { get; set; }

                public string Exchange { get; set; }

                /// <summary>
                /// Maps the CSV rule text to an ExpCalcMethod; an empty Method gives Na, and any
                /// text not listed throws, so a new rule name in the CSV needs a case here and one
                /// in GetExpirationDate.
                /// </summary>
                public ExpCalcMethod ExpirationMethod
                {
                    get
                    {
                        if (this.Method != string.Empty)
                        {
                            switch (this.Method)
                            {
                                case "3_DAYS_BEFORE":
                                    return ExpCalcMethod.ThreeDaysBefore;
                                case "SECOND_MONDAY":
                                    return ExpCalcMethod.SecondMonday;
                                case "PRIOR_FIFTHTEEN":
                                    return ExpCalcMethod.PriorFifthTeen;
                                case "THIRD_FRIDAY":
                                    return ExpCalcMethod.ThirdFriday;
                                case "THIRD_THURSDAY":
                                    return ExpCalcMethod.ThirdThursday;
                                case "SECOND_TUESDAY":
                                    return ExpCalcMethod.SecondsTuesday;
                                case "PRIOR_MONTH_4_DAYS_BEFORE":
                                    return ExpCalcMethod.PriorMonth4DaysBefore;
                                case "PRIOR_MONTH_LAST_TRADING_DAY":
                                    return ExpCalcMethod.PriorMonthLastTradingDay;
                                case "PRIOR_MONTH_3_DAYS_BEFORE_25":
                                    return ExpCalcMethod.PriorMonth3DaysBefore25;
                                case "11_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.ElevenBusinessDaysPriorLastBD;
                                case "8_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.EightBusinessDaysPriorLastBD;
                                case "17_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.SeventeenBusinessDaysPriorLastBD;
                                case "14_BUSINESS_DAYS_PRIOR_TO_LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.FourteenBusinessDaysPriorLastBD;
                                case "FIRST_BUSINESS_DAY_PRIOR_16":
                                    return ExpCalcMethod.FirstBusinessDayPrior16;
                                case "LAST_THURSDAY":
                                    return ExpCalcMethod.LastThurday;
                                case "TENTH_BUSINESS_DAY":
                                    return ExpCalcMethod.TenthBusinessDay;
                                case "LAST_BUSINESS_DAY":
                                    return ExpCalcMethod.LastBusinessDay;
                                case "2_DAYS_BEFORE_THIRD_WEDNESDAY":
                                    return ExpCalcMethod.TwoDaysBeforeThirdWednesday;
                                default:
                                    // Thrown on each read of the property, not while the CSV
                                    // loads, so a bad rule name shows up only when
                                    // ExpirationMethod is used.
                                    throw new Exception("Unknown expiration date pattern");
                            }
                        }

                        return ExpCalcMethod.Na;
                    }
                }

                public string Method { get; set; }

                /// <summary>
                /// Stays 1 for rows with five columns; a sixth column that fails to parse as an int
                /// gives 0, because int.TryParse overwrites the initial value on failure.
                /// </summary>
                public int BondQuote { get; set; }
            }

            /// <summary>
            /// Values are explicit; Na (100) comes from an empty rule column and makes
            /// GetExpirationDate return DateTime.MaxValue.
            /// </summary>
            public enum ExpCalcMethod
            {
                /// <summary>
                ///     The three days before.
                /// </summary>
                ThreeDaysBefore = 1,

                /// <summary>
                ///     The second monday.
                /// </summary>
                SecondMonday = 2,

                /// <summary>
                ///     The prior fifth teen.
                /// </summary>
                PriorFifthTeen = 3,

                /// <summary>
                ///     The third friday.
                /// </summary>
                ThirdFriday = 4,

                /// <summary>
                ///     The third thursday.
                /// </summary>
                ThirdThursday = 5,

                /// <summary>
                ///     The second Tuesday
                /// </summary>
                SecondsTuesday = 6,

                /// <summary>
                ///     The prior month's fourth day before.
                /// </summary>
                PriorMonth4DaysBefore = 7,

                /// <summary>
                ///     The prior month's last trading day
                /// </summary>
                PriorMonthLastTradingDay = 8,

                /// <summary>
                ///     The prior month's third day before the 25th
                /// </summary>
                PriorMonth3DaysBefore25 = 9,

                /// <summary>
                /// The 11 business days prior last business day.
                /// </summary>
                ElevenBusinessDaysPriorLastBD = 10,

                /// <summary>
                /// The 8 business days prior last business day.
                /// </summary>
                EightBusinessDaysPriorLastBD = 11,

                /// <summary>
                /// The 17 business days prior last business day.
                /// </summary>
                SeventeenBusinessDaysPriorLastBD = 12,

                /// <summary>
                /// The 14 business days prior last business day.
                /// </summary>
                FourteenBusinessDaysPriorLastBD = 13,

                /// <summary>
                /// First business day prior 16.
                /// </summary>
                FirstBusinessDayPrior16 = 14,

                /// <summary>
                /// Last thursday.
                /// </summary>
                LastThurday = 15,

                /// <summary>
                /// The tenth business day.
                /// </summary>
                TenthBusinessDay = 16,

                /// <summary>
                /// The last business day.
                /// </summary>
                LastBusinessDay = 17,

                /// <summary>
                /// 2 days before third wednesday.
                /// </summary>
                TwoDaysBeforeThirdWednesday = 18,

                /// <summary>
                ///     Not needed
                /// </summary>
                Na = 100
            }

            /// <summary>
            /// Null until the first lookup; once LoadConstractDefinitions has assigned it, the list
            /// is never reloaded, even when it is empty.
            /// </summary>
            private static List<Contract> _contracts = null;

            /// <summary>
            /// Fixed en-US culture, so CSV multipliers parse with a period as the decimal separator
            /// whatever the machine's locale.
            /// </summary>
            private static readonly CultureInfo _Culture = new CultureInfo("en-US");

            /// <summary>
            /// Returns the first definition, in CSV order, whose Ticker is a prefix of the
            /// argument. With definitions "AB" then "ABC", the symbol "ABCD" returns "AB", so a
            /// longer prefix must come earlier in the file to be reachable.
            /// </summary>
            public static Contract GetContractInformation(string ticker)
            {
                if (_contracts == null)
                {
                    LoadConstractDefinitions();
                }

                foreach (var c in _contracts)
                {
                    if (ticker.StartsWith(c.Ticker))
                    {
                        return c;
                    }
                }

                // Also thrown for every symbol when the embedded resource is absent, because the
                // list then stays empty.
                throw new UnknownTickerException($"Unknown ticker: {ticker}");
            }

            /// <summary>
            /// Reads the CSV embedded in this assembly under a fixed resource name; a missing
            /// resource leaves an empty list rather than throwing.
            /// </summary>
            private static void LoadConstractDefinitions()
            {
                // Assigned before reading, so if a row throws part way (too few columns or a bad
                // multiplier), the rows read so far remain and later lookups do not retry the
                // load.
                _contracts = new List<Contract>();

                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                var appDataStream = asm.GetManifestResourceStream("BrimeTra.FuturesContractsData.csv");

                if (appDataStream != null)
                {
                    using (var streamReader = new StreamReader(appDataStream))
                    {
                        // The first line is always discarded as the header.
                        streamReader.ReadLine(); // Header
                        string line;
                        while ((line = streamReader.ReadLine()) != null)
                        {
                            // Blank lines are skipped; any other line needs at least five columns,
                            // or the indexing below throws.
                            if (line != string.Empty)
                            {
                                // A plain comma split with no quote handling, so no column value
                                // may itself contain a comma.
                                var lineData = line.Split(',');
                                var newContract = new Contract
                                {
                                    Ticker = lineData[0],
                                    Multiplier = decimal.Parse(lineData[1], _Culture),
                                    Description = lineData[2],
                                    Exchange = lineData[3],
                                    Method = lineData[4],
                                    BondQuote = 1
                                };

                                // The bond quote is read only when there are exactly six columns;
                                // a row with seven keeps the default of 1.
                                if (lineData.Length == 6)
                                {
                                    var bondQuote = 1;
                                    int.TryParse(lineData[5], out bondQuote);
                                    newContract.BondQuote = bondQuote;
                                }

                                _contracts.Add(newContract);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Dispatches to the helper for calcMethod; month and year name the contract month, and
            /// ticker appears only in the error text. Na, or any value without a case, falls
            /// through to DateTime.MaxValue.
            /// </summary>
            public static DateTime GetExpirationDate(string ticker, int month, int year, ExpCalcMethod calcMethod)
            {
                try
                {
                    switch (calcMethod)
                    {
                            case ExpCalcMethod.ThreeDaysBefore:
                                // Third weekday counting back from the contract month's last day,
                                // with that day included.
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
                            // Fourth weekday counting back from the last day of the month before
                            // the contract month.
                            return DaysBeforeMethod(year, month, true, 4);
                        case ExpCalcMethod.PriorMonthLastTradingDay:
                            // The last weekday of the previous month.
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
                            // The same walk as ThreeDaysBefore with a count of 1, which gives the
                            // month's last weekday.
                            return DaysBeforeMethod(year, month, false, 1);
                        case ExpCalcMethod.TwoDaysBeforeThirdWednesday:
                            // Two days before the third Wednesday is the Monday of that week; a
                            // third Wednesday on the 15th gives the 13th.
                            return ThDayOfWeek(year, month, 3, DayOfWeek.Wednesday).AddDays(-2);
                    }
                }
                catch (Exception ex)
                {
                    // Wraps any helper failure, such as a date out of range, in a new exception
                    // that carries only the ticker and the original message.
                    throw new Exception($"Unable to get expiration date for ticker: {ticker} reason: {ex.Message}");
                }

                return DateTime.MaxValue;
            }

            /// <summary>
            /// Counts weekdays forward from the 1st and returns the tenth, skipping only Saturday
            /// and Sunday. If the 1st is a Saturday, the 3rd to 7th and the 10th to 14th are
            /// counted, giving the 14th.
            /// </summary>
            private static DateTime TenthBusinessDay(int year, int month)
            {
                var i = 1; // get the starting point
                var j = 0;
                DateTime date;
                do
                {
                    date = new DateTime(year, month, i);
                    i++;

                    if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                    {
                        j++;
                    }
                }
                while (j != 10); // starting of business days

                return date;
            }

            /// <summary>
            /// Returns the dayBefore-th weekday counting back from the month's last day, with that
            /// day included. For a month ending on Wednesday the 31st with dayBefore 3, the walk
            /// counts the 31st, 30th and 29th and returns the 29th.
            /// </summary>
            private static DateTime DaysBeforeMethod(int year, int monthCode, bool priorMonth, int dayBefore)
            {
                var monthexpiration = DateTime.MaxValue;
                // numOfDays serves only as a step counter: its first value makes the day offset
                // -1, and each decrement moves the candidate one more day back.
                var numOfDays = DateTime.DaysInMonth(year, monthCode);
                var pMonth = 0;
                if (priorMonth)
                {
                    // With -1 the AddMonths step is zero, so the walk starts one day before the
                    // 1st; for January that lands in December of the year before.
                    pMonth = -1;
                }

                var i = 0;
                DateTime day;
                do
                {
                    // The walk counts back from the last day of the month, counting weekdays only.
                    // dayBefore 1 gives the last weekday: if the month ends on a Sunday the 31st,
                    // the result is Friday the 29th. With priorMonth, the walk runs back from the
                    // last day of the previous month instead.
                    day = new DateTime(year, monthCode, 1).AddMonths(pMonth + 1).AddDays(numOfDays - DateTime.DaysInMonth(year, monthCode) - 1);
                    if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)
                    {
                        i++;
                    }

                    numOfDays--;
                } 
                while (i != dayBefore);

                monthexpiration = day;
                return monthexpiration;
            }

            /// <summary>
            /// Finds the first dayOfWeek from the 1st, then adds (weekCount - 1) whole weeks. If
            /// the 1st is a Wednesday, the third Friday is 3 + 14, the 17th.
            /// </summary>
            private static DateTime ThDayOfWeek(int year, int monthCode, int weekCount, DayOfWeek dayOfWeek)
            {
                var monthexpiration = DateTime.MaxValue;
                var day = 1;
                while (true)
                {
                    monthexpiration = new DateTime(year, monthCode, day);
                    if (monthexpiration.DayOfWeek == dayOfWeek)
                    {
                        // Building the date directly throws ArgumentOutOfRangeException if the
                        // weeks run past the month's end; callers here pass at most 3, whose
                        // latest result is the 21st.
                        monthexpiration = new DateTime(year, monthCode, day + ((weekCount - 1) * 7));
                        break;
                    }

                    day++;
                }
             
                return monthexpiration;
            }

            /// <summary>
            /// Overwrites the result with each Thursday in the month, so the last one found wins;
            /// every month has a Thursday, so MaxValue is never returned.
            /// </summary>
            private static DateTime LastThursday(int year, int month)
            {
                var monthexpiration = DateTime.MaxValue;
                for (var day = 1; day <= DateTime.DaysInMonth(year, month); day++)
                {
                    var temp = new DateTime(year, month, day);
                    if (temp.DayOfWeek == DayOfWeek.Thursday)
                    {
                        monthexpiration = temp;
                    }
                }

                return monthexpiration;
            }

            /// <summary>
            /// Returns the 14th if it is a weekday, otherwise walks back; a Sunday 14th steps to
            /// Saturday the 13th and then returns Friday the 12th.
            /// </summary>
            private static DateTime PriorFifthTeen(int year, int monthCode)
            {
                var monthexpiration = DateTime.MaxValue;
                var day = 14;
                while (true)
                {
                    monthexpiration = new DateTime(year, monthCode, day);
                    if (monthexpiration.DayOfWeek != DayOfWeek.Saturday && monthexpiration.DayOfWeek != DayOfWeek.Sunday)
                    {
                        break;
                    }

                    day--;
                }

                return monthexpiration;
            }

            /// <summary>
            /// Works in the month before the given one, counting weekdays back from its 25th (the
            /// 25th included) and stopping at the fourth. A Wednesday 25th counts the 25th, 24th,
            /// 23rd and then, past the weekend, the 20th, which is returned; a Saturday 25th counts
            /// the 24th to the 21st and returns the 21st.
            /// </summary>
            private static DateTime ThirdBusinessDayPrior25(int year, int monthCode)
            {
                var monthexpiration = DateTime.MaxValue;

                var day = 25;
                var i = 0; // business day
                while (true)
                {
                    // The day never falls below the 20th, which every month has, so the date is
                    // valid before AddMonths moves it into the prior month; for January that
                    // becomes December of the year before.
                    monthexpiration = new DateTime(year, monthCode, day).AddMonths(-1);
                    if (monthexpiration.DayOfWeek != DayOfWeek.Saturday && monthexpiration.DayOfWeek != DayOfWeek.Sunday)
                    {
                        i++;
                    }

                    if (i == 4)
                    {
                        break;
                    }

                    day--;
                }

                return monthexpiration;
                }

            /// <summary>
            /// Returns the 15th if it is a weekday, otherwise the nearest weekday before it; a
            /// Saturday 15th gives Friday the 14th.
            /// </summary>
            private static DateTime FirstBusinessDayPrior16(int year, int monthCode)
            {
                var monthexpiration = DateTime.MaxValue;
                var day = 15;
                var i = 0; // business day
                while (true)
                {
                    monthexpiration = new DateTime(year, monthCode, day);
                    if (monthexpiration.DayOfWeek != DayOfWeek.Saturday && monthexpiration.DayOfWeek != DayOfWeek.Sunday)
                    {
                        i++;
                    }
                     
                    if (i == 1)
                    {
                        break;
                    }

                    day--;
                }

                return monthexpiration;
            }

            /// <summary>
            /// Steps back from the month's last calendar day to its last weekday, then counts
            /// dayCount more weekdays back, without counting that last weekday. With the last
            /// weekday on Friday the 30th and dayCount 8, the count runs from the 29th to the 26th,
            /// skips the weekend, then runs from the 23rd to the 20th and returns Tuesday the 20th.
            /// </summary>
            private static DateTime ThBusinessDaysPriorMonthLastBusinessDay(int year, int month, int dayCount)
            {
                var date = new DateTime(year, month, DateTime.DaysInMonth(year, month));
                while (true)
                {
                    if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                    {
                        break;
                    }

                    date = date.AddDays(-1);
                }
            
                var businessDays = 0;
                do
                {
                    // Stepping back before the test keeps the last weekday itself out of the
                    // count.
                    date = date.AddDays(-1);
                    if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                    {
                        businessDays++;
                    }
                }
                while (businessDays != dayCount);

                return date;
            }
        }

        /// <summary>
        /// Pairs of display text and pattern; the XML entry comes first, so it is the dialog's
        /// default choice.
        /// </summary>
        private const string _XmlDialogFilter = "Xml files (*.xml)|*.xml|All files (*.*)|*.*";

        /// <summary>
        /// Matches option descriptions made of a ticker, a four-digit year, a word, a day number, C
        /// or P, then "@" and the strike, such as "ABC 2021 Mar 19 C @ 125"; a description that
        /// does not match leaves the row a stock.
        /// </summary>
        private Regex _OptionPattern = new Regex(@"(?<ticker>\w+)\s(?<expirationDate>\d{4}\s\w+\s\d+)\s(?<CP>C|P)\s@\s(?<strike>\S+)");

        /// <summary>
        /// Fixed en-US culture for the timestamps, amounts and option dates read from the XML,
        /// whatever the machine's locale.
        /// </summary>
        private CultureInfo _Culture = new CultureInfo("en-US");

        /// <summary>
        /// Set by Initialize and used only to report failed rows; DoImport works with its own
        /// importContext argument.
        /// </summary>
        private ImportContext _Services;

        /// <summary>
        /// Must run before DoImport, since ParseTrade's catch blocks report through the context
        /// stored here.
        /// </summary>
        public void Initialize(ImportContext services)
        {
            _Services = services;
        }

        public void Destruct()
        {
        }

        public string ShortDescription => "BrimeTra";

        public string ID => "BrimeTra";

        public string FirstButtonText => "Import XML";

        public string SecondButtonText => "";

        public string ThirdButtonText => "";

        public bool FirstButtonEnabled => true;

        public bool SecondButtonEnabled => false;

        public bool ThirdButtonEnabled => false;

        public bool HasSetup => false;

        /// <summary>
        /// Explicit interface implementation, so it can be reached only through an IImportPlugin
        /// reference.
        /// </summary>
        bool IImportPlugin.Hidden => false;

        public void ShowSetup()
        {
        }

        /// <summary>
        /// buttonClicked is not consulted, so any button runs the same XML import. Returns an empty
        /// list if the dialog is cancelled, and otherwise one Statement per chosen file, in the
        /// dialog's order.
        /// </summary>
        public List<Statement> DoImport(ImportContext importContext, ImportButton buttonClicked)
        {
            var importedStatements = new List<Statement>();

            // let user select files
            string[] fileNames = null;
            // fileNames is captured by the lambda and read below; it is set only when the user
            // confirms the dialog.
            importContext.FeedbackService.MarshallToUIThread(
                () =>
                {
                    using (var openFileDialog = new OpenFileDialog())
                    {
                        openFileDialog.Multiselect = true;
                        openFileDialog.Filter = _XmlDialogFilter;

                        if (openFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            fileNames = openFileDialog.FileNames;
                        }
                    }
                });

            if (fileNames != null)
            {
                foreach (var f in fileNames)
                {
                    // The reader only opens the file: its BaseStream is parsed directly, and
                    // disposing the reader closes the file. A file that cannot be opened throws
                    // out of DoImport, since no catch surrounds this loop.
                    using (var sr = new StreamReader(f))
                    {
                        importedStatements.Add(this.ParseXml(sr.BaseStream));
                    }
                }
            }

            return importedStatements;
        }

        /// <summary>
        /// Looks for NewRow elements at any depth; ParseTrade consumes each row up to its end tag,
        /// so this loop resumes after the row. Rows that fail give null and are left out, so a
        /// statement can hold fewer trades than rows.
        /// </summary>
        private Statement ParseXml(Stream stream)
        {
            var statement = new Statement();

            var xmlReader = new XmlTextReader(stream);
            // With a null resolver the reader does not fetch external DTDs or entities.
            xmlReader.XmlResolver = null;

            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "NewRow")
                {
                    var trade = this.ParseTrade(xmlReader);
                    if (trade != null)
                    {
                        statement.Trades.Add(trade);
                    }
                }
            }

            return statement;
        }

        /// <summary>
        /// Collects the row's fields, then builds the trade; any failure is reported and returns
        /// null, so one bad row does not stop the file.
        /// </summary>
        private Statement.Trade ParseTrade(XmlTextReader xmlReader)
        {
            try
            {
                var dataMembers = new Dictionary<string, string>();

                var currentNode = string.Empty;
                // Reads up to the row's closing tag, storing each text node under the name of the
                // latest element opened, and a repeated name keeps its last value. An element with
                // no text gets no entry, so a later lookup of it throws KeyNotFoundException and
                // the row is reported as an import problem.
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        currentNode = xmlReader.Name;
                    }

                    if (xmlReader.NodeType == XmlNodeType.Text)
                    {
                        dataMembers[currentNode] = xmlReader.Value;
                    }

                    if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "NewRow")
                    {
                        break;
                    }
                }

                var instrumentType = InstrumentType.Stock;
                // Any other account type starts as a stock and may become an option below.
                if (dataMembers["AccountTypeDescription"] == "Futures")
                {
                    instrumentType = InstrumentType.Future;
                }

                var optionType = OptionType.None;
                var strike = 0.0m;
                var expDate = DateTime.MaxValue;
                var ticker = dataMembers["CUSIPSymbol"]; 
                // The date and time are joined with a space; "03/15/2021" and "093015" give
                // "03/15/2021 093015", which the first format reads as 09:30:15.
                var orderTime =  dataMembers["TradeDate"] + " " + dataMembers["ExecutionTime"];
                DateTime.TryParseExact(
                    orderTime,
                    "MM/dd/yyyy HHmmss",
                    _Culture,
                    DateTimeStyles.NoCurrentDateDefault,
                    out var timestamp);

                // A failed TryParseExact leaves DateTime.MinValue, which triggers the retry
                // without seconds, so "0930" parses as 09:30. If both fail, the trade still
                // carries MinValue.
                if (timestamp == DateTime.MinValue)
                {
                    DateTime.TryParseExact(
                        orderTime,
                        "MM/dd/yyyy HHmm",
                        _Culture,
                        DateTimeStyles.NoCurrentDateDefault,
                        out timestamp);
                }

                var description = dataMembers["ShortDescription"];
                
                // These parses use the en-US number format, like the timestamp parse.
                var qty = decimal.Parse(dataMembers["Quantity"], _Culture);
                // Parse throws on malformed text, unlike TryParse, so a bad amount drops the row
                // with an error.
                var price = decimal.Parse(dataMembers["Price"], _Culture);
                var comm = decimal.Parse(dataMembers["CommissionGrossCalculated"], _Culture);
                var mfee = decimal.Parse(dataMembers["OtherCommission"], _Culture);
                // The value is discarded, but the lookup still fails the row if CurrencyCode is
                // absent; the trade's currency is fixed to USD below.
                _ = dataMembers["CurrencyCode"];
                var refNumber = dataMembers["TradeNumber"];
                var netAmt = decimal.Parse(dataMembers["NetAmount"], _Culture);

                var multiplier = decimal.One;
                var transactionType = dataMembers["BuySellCode"];

                if (instrumentType != InstrumentType.Future)
                {
                    // Derives the multiplier from the amounts: if net amount plus the two fee
                    // fields totals -300 for 2 units at 1.50, the result is 300 / 3 = 100. A zero
                    // quantity or price throws DivideByZeroException, and the row is dropped with
                    // an error.
                    multiplier = Math.Abs((netAmt + comm + mfee) / (qty * price));

                    var match = _OptionPattern.Match(description);
                    if (match.Success)
                    {
                        instrumentType = InstrumentType.Option;
                        optionType = match.Groups["CP"].Value == "C" ? OptionType.Call : OptionType.Put;

                        // A failed parse leaves expDate at DateTime.MinValue and strike at 0
                        // rather than throwing; the row is still an option.
                        DateTime.TryParse(match.Groups["expirationDate"].Value, _Culture, DateTimeStyles.None, out expDate);
                        decimal.TryParse(match.Groups["strike"].Value, NumberStyles.Number, _Culture, out strike);
                    }
                }
                else
                {
                    // The symbol's last two characters are removed before the prefix lookup, so
                    // "ABCD12" is looked up as "ABCD". A symbol shorter than two characters throws
                    // and is reported as an error; an unmatched prefix raises
                    // UnknownTickerException.
                    multiplier = FutureContracts.GetContractInformation(ticker.Remove(ticker.Length - 2)).Multiplier;
                }

                // Commission and the other fee are summed, then stored as a non-positive amount
                // whatever their signs in the file; the multiplier is also made non-negative.
                return new Statement.Trade(
                    timestamp,
                    ticker,
                    description,
                    qty,
                    Math.Abs(multiplier),
                    price,
                    "USD",
                    instrumentType,
                    string.Empty,
                    Math.Abs(comm + mfee) * decimal.MinusOne,
                    transactionType,
                    expDate,
                    optionType,
                    strike,
                    refNumber);
            }
            catch (UnknownTickerException ex)
            {
                // Unknown futures symbols are reported as warnings, and the row is skipped.
                _Services.FeedbackService.AddStatusText(ex.Message, MessageType.Warning);
                return null;
            }
            catch (Exception ex)
            {
                // Any other failure is reported as an error; both catch branches use _Services, so
                // Initialize must have run.
                _Services.FeedbackService.AddStatusText($"Import problem: {ex.Message}", MessageType.Error);
                return null;
            }
        }
    }
}
