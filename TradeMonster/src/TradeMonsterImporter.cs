/*
 * Reads one or more account-history CSV exports into Statement objects for the host's import
 * plugin interface. DoImport asks for files through a dialog on the UI thread. For each file,
 * ParseFile checks that the file can be opened before Parse walks its rows. Row one gives the
 * account ID, row two the statement date range and row three the header that maps column names to
 * indexes. Every later row is routed by its Type column to trade or cash-transaction parsing. Bad
 * optional fields are reported through the feedback service stored in _Services, while bad
 * required numbers or dates throw and abort the import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using Feedback = PriraTor.Common.Feedback;

namespace TradeMonster
{
    public class TradeMonsterImporter : IImportPlugin
    {
        #region private members

        /// <summary>
        /// One fixed culture is used for every date and number parse, so results do not depend on
        /// the machine's regional settings.
        /// </summary>
        private readonly CultureInfo _Culture = new CultureInfo(1033);
        /// <summary>
        /// Captures the text after "# " up to the last digit that is followed by whitespace; for
        /// "Account # 12345 x" the id is "12345", and a field that ends right after the digits does
        /// not match.
        /// </summary>
        private readonly Regex _AccountIDPattern = new Regex(@".*#\s(?<id>.*\d+)\s");
        /// <summary>
        /// Expects text of the form "...=&lt;start&gt; to &lt;end&gt;", where each part ends in a
        /// four-digit year; the greedy prefix means the last qualifying '=' is used.
        /// </summary>
        private readonly Regex _DateParsePattern = new Regex(@".*=(?<start>.*\d{4})\sto\s(?<end>.*\d{4})");

        /// <summary>
        /// Set by Initialize and replaced on every DoImport; the parse helpers use it only to
        /// report status text, so they need one of those calls first.
        /// </summary>
        private ImportContext _Services;

        /// <summary>
        /// Shows CSV files by default, with an all-files fallback.
        /// </summary>
        private const string _CSVDialogFilter = "Excel files (*.csv)|*.csv|All files (*.*)|*.*";

        private const string CurrencyKey = "Currency";

        #endregion private members

        #region IImportPlugin Members
        public void Initialize(ImportContext services)
        {
            this._Services = services;
        }

        public void Destruct()
        { }

        public string ShortDescription { get { return "TradeMonster"; } }

        public string ID { get { return "TradeMonster CSV"; } }

        public string FirstButtonText { get { return "Account History"; } }

        public string SecondButtonText
        {
            get { throw new NotImplementedException(); }
        }

        public string ThirdButtonText
        {
            get { throw new NotImplementedException(); }
        }

        public bool FirstButtonEnabled { get { return true; } }

        public bool SecondButtonEnabled { get { return false; } }

        public bool ThirdButtonEnabled { get { return false; } }

        public bool HasSetup
        {
            get { return false; }
        }

        bool IImportPlugin.Hidden { get { return false; } }

        public void ShowSetup()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The dialog is shown through MarshallToUIThread because WinForms dialogs belong on the UI
        /// thread; the chosen names reach this method through the captured fileNames variable.
        /// </summary>
        public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            _Services = services;

            List<Statement> statements = new List<Statement>();

            String[] fileNames = null;

            services.FeedbackService.MarshallToUIThread(new Action(() =>
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Multiselect = true;
                    dialog.Filter = _CSVDialogFilter;

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        fileNames = dialog.FileNames;
                    }
                }
                return;
            }));

            // handle the case of multiple selection.
            if (fileNames != null)
            {
                // One Statement per selected file, in selection order; a file the user gives up on
                // still adds an empty Statement.
                foreach (string fileName in fileNames)
                {
                    statements.Add(ParseFile(fileName));
                }
            }

            return statements;
        }

        #endregion IImportPlugin Members

        #region private methods

        /// <summary>
        /// Opens and at once closes the file to probe for an IOException, such as a lock held by
        /// another program, before any parsing starts. The user can retry as often as they like;
        /// choosing Cancel returns the empty Statement unparsed.
        /// </summary>
        public Statement ParseFile(string fileName)
        {
            Statement statement = new Statement();

            bool retry = false;
            do
            {
                try
                {
                    //try to read the file
                    using (Stream s = new StreamReader(fileName).BaseStream) { }
                    retry = false;
                }
                catch (IOException)
                {
                    if (DialogResult.Retry == MessageBox.Show(null,
                        "Unable to open file. It is possible the file is locked by the Microsoft Excel.", "",
                       MessageBoxButtons.RetryCancel))
                    {
                        retry = true; //if the user wants to retry, keep trying
                    }
                    else
                    {
                        return statement; //the user does not want to retry, return.
                    }
                }
            } while (retry);

            // Exceptions raised while parsing are not caught here and propagate out through
            // DoImport.
            Parse(fileName, statement);

            return statement;
        }

        /// <summary>
        /// lineNum is one-based and counts the rows the reader returns. The first three rows must
        /// be the account line, the date-range line and the header, in that order. If the file has
        /// fewer than three rows, no data rows are parsed.
        /// </summary>
        private void Parse(string fileName, Statement statement)
        {
            CSVReader reader = new CSVReader(new FileInfo(fileName));
            List<String> row = reader.ReadRow();
            Dictionary<string, int> header = null;
            int lineNum = 1;
            while (row != null)
            {
                if (lineNum == 1)
                {
                    statement.AccountID = ParseAccountID(row[0]);
                }
                else if (lineNum == 2)
                {
                    ParseDateStartEnd(row[0], statement);
                }
                else if (lineNum == 3)
                {
                    header = ParseHeader(row);
                }
                else
                {
                    ParseLine(statement, row, header);
                }
                row = reader.ReadRow();
                lineNum++;
            }
        }

        /// <summary>
        /// "Trade" must match exactly and case-sensitively, while cash types are found by lowercase
        /// substring, so a type like "Cash Deposit" still counts; rows of any other type are
        /// skipped.
        /// </summary>
        private void ParseLine(Statement statement, List<String> row, Dictionary<string, int> header)
        {
            string transCode = row[header[ColumnNames.Type]];

            if (transCode == "Trade")
            {
                ParseTrade(statement, row, header);
            }

            if (transCode.ToLower().Contains("deposit")
               || transCode.ToLower().Contains("withdraw")
               || transCode.ToLower().Contains("withholding"))
            {
                ParseCashTransaction(statement, row, header);
            }
        }

        /// <summary>
        /// Builds one trade from a row. A sale is stored as a negative quantity, and options get a
        /// contract multiplier of 100. For example, SELL 2 of an Option at 1.50 gives quantity -2,
        /// multiplier 100 and price 1.50. Commission and fee are passed together as one cost.
        /// </summary>
        private void ParseTrade(Statement statement, List<string> row, Dictionary<string, int> header)
        {
            string symbol = row[header[ColumnNames.Symbol]];
            string id = row[header[ColumnNames.TransactionID]];
            // The Date and Time cells are joined with a space and parsed as one value;
            // DateTime.Parse throws a FormatException if they do not form a date.
            DateTime dateTime = DateTime.Parse(
                string.Format("{0} {1}", row[header[ColumnNames.Date]], row[header[ColumnNames.Time]]),
                _Culture);

            // These defaults describe a stock: no expiry (MaxValue), strike 0 and no option type;
            // only an Option row changes them.
            InstrumentType invType = InstrumentType.Stock;
            decimal multiplier = 1;
            decimal strikePrice = 0;
            DateTime expirationDate = DateTime.MaxValue;
            PriraTor.Common.OptionType optionType = PriraTor.Common.OptionType.None;

            Statement.Trade.OpenClose openClose = Statement.Trade.OpenClose.NA;

            // Exact, case-sensitive match; "Equity" and any other value are handled as stock.
            if (row[header[ColumnNames.SecurityType]] == SecurityType.Option)
            {
                multiplier = 100;
                invType = InstrumentType.Options;

                // Unlike the price fields below, expiry and strike are parsed with TryParse
                // and a failure only adds a status message, leaving expiry at
                // DateTime.MaxValue or strike at 0 while the trade is still imported.
                if (DateTime.TryParse(row[header[ColumnNames.ExpirationDate]], _Culture, DateTimeStyles.None, out DateTime parseDateTime))
                {
                    expirationDate = parseDateTime;
                }
                else
                {
                    _Services.FeedbackService.AddStatusText(
                       string.Format("Unable to parse expiration date: {0}", row[header[ColumnNames.ExpirationDate]]),
                       Feedback.MessageType.Error);
                }
                // This column is the second "Type" column of the export, which ParseHeader stores
                // under the OptionType key.
                if (row[header[ColumnNames.OptionType]] == OptionType.CALL)
                {
                    optionType = PriraTor.Common.OptionType.Call;
                }
                else if (row[header[ColumnNames.OptionType]] == OptionType.PUT)
                {
                    optionType = PriraTor.Common.OptionType.Put;
                }
                else
                {
                    _Services.FeedbackService.AddStatusText(
                       string.Format("Unable to parse option type: {0}", row[header[ColumnNames.OptionType]]),
                       Feedback.MessageType.Error);
                }
                // On failure TryParse leaves strikePrice at 0, and the trade is still added.
                if (!decimal.TryParse(row[header[ColumnNames.Strike]], NumberStyles.Number, _Culture, out strikePrice))
                {
                    _Services.FeedbackService.AddStatusText(
                       string.Format("Unable to parse strike: {0}", row[header[ColumnNames.Strike]]),
                       Feedback.MessageType.Error);
                }
            }

            string underlying = row[header[ColumnNames.Underlier]];

            // These fields use Parse, not TryParse, so an empty or non-numeric cell throws and
            // ends the whole import.
            decimal price = decimal.Parse(row[header[ColumnNames.PricePU]], _Culture);
            decimal fee = decimal.Parse(row[header[ColumnNames.Fee]], _Culture);
            decimal commission = decimal.Parse(row[header[ColumnNames.Commission]], _Culture);
            decimal quantity = decimal.Parse(row[header[ColumnNames.Quantity]], _Culture);
            string description = row[header[ColumnNames.SecurityDescription]];

            // Only an exact "SELL" flips the sign; "BUY" or any other value keeps the quantity
            // positive, so 5 sold becomes -5.
            if (row[header[ColumnNames.Side]] == Side.SELL)
            {
                quantity = quantity * -1;
            }

            // Values other than OPEN or CLOSE leave the flag at NA.
            if (row[header[ColumnNames.OpenOrClose]] == OpenClose.OPEN)
            {
                openClose = Statement.Trade.OpenClose.Open;
            }
            else if (row[header[ColumnNames.OpenOrClose]] == OpenClose.CLOSE)
            {
                openClose = Statement.Trade.OpenClose.Close;
            }

            Statement.Trade trade = new Statement.Trade(
                dateTime, symbol, description, quantity, multiplier, price, "USD", invType, "",
                commission + fee, row[header[ColumnNames.Description]], expirationDate, optionType, strikePrice, id, openClose);

            trade.UnderlyingSymbol = underlying;
            statement.Trades.Add(trade);
        }

        /// <summary>
        /// The type checks run in order and a later match overrides an earlier one, so a type
        /// containing both "deposit" and "withholding" ends as Withholding. The amount is taken
        /// with its sign as written in the file.
        /// </summary>
        private void ParseCashTransaction(Statement statement, List<String> row, Dictionary<string, int> header)
        {
            DateTime dateTime = DateTime.Parse(string.Format("{0} {1}",
               row[header[ColumnNames.Date]],
               row[header[ColumnNames.Time]]), _Culture);

            CashTransactionType cashTransType = CashTransactionType.Other;

            string transcode = row[header[ColumnNames.Type]].ToLower();
            string description = row[header[ColumnNames.Description]];

            if (transcode.Contains("deposit"))
            {
                cashTransType = CashTransactionType.Deposit;
            }

            if (transcode.Contains("withdraw"))
            {
                cashTransType = CashTransactionType.Withdrawal;
            }

            if (transcode.Contains("withholding"))
            {
                cashTransType = CashTransactionType.Withholding;
                // Adds the symbol to withholding entries, e.g. "Tax: ABC", so each entry shows
                // which security it belongs to.
                description = string.Format("{0}: {1}", description, row[header[ColumnNames.Symbol]]);
            }

            decimal amount = decimal.Parse(row[header[ColumnNames.Amount]], _Culture);
            CSVReader.PrintOutList(row);

            Statement.CashTransaction transaction = new Statement.CashTransaction(dateTime, amount, cashTransType, description, "USD", 1);
            statement.CashTransactions.Add(transaction);
        }

        /// <summary>
        /// Because of &amp;&amp;, checking stops at the first missing column: only that column gets
        /// a warning, and false is returned. Columns such as Description, Amount and Security Type
        /// are not part of this check.
        /// </summary>
        private bool CheckHeader(Dictionary<string, int> header)
        {
            bool containsRequiredColumns = true;

            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.TransactionID);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Date);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Time);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Type);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Strike);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.OptionType);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Side);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Quantity);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Symbol);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.PricePU);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Underlier);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Fee);
            containsRequiredColumns = containsRequiredColumns && CheckHeadercolumn(header, ColumnNames.Commission);

            return containsRequiredColumns;
        }

        /// <summary>
        /// Logs a warning naming the missing column before returning false.
        /// </summary>
        private bool CheckHeadercolumn(Dictionary<string, int> header, string columnName)
        {
            if (header.ContainsKey(columnName))
            {
                return true;
            }

            _Services.FeedbackService.AddStatusText(string.Format("Missing column: {0}", columnName), Feedback.MessageType.Warning);
            return false;
        }

        /// <summary>
        /// When there is no match, an error is logged and an empty ID is returned; parsing of the
        /// file still goes on.
        /// </summary>
        private string ParseAccountID(string field)
        {
            Match match = _AccountIDPattern.Match(field);
            if (match.Success)
            {
                return match.Groups["id"].Value;
            }

            _Services.FeedbackService.AddStatusText("Unable to parse account id", Feedback.MessageType.Error);
            return string.Empty;
        }

        /// <summary>
        /// Start and end are parsed on their own, so a bad end date still keeps a good start date;
        /// a field that fails leaves that statement property unchanged.
        /// </summary>
        private void ParseDateStartEnd(string field, Statement statement)
        {
            Match match = _DateParsePattern.Match(field);
            if (match.Success)
            {
                if (DateTime.TryParse(match.Groups["start"].Value, _Culture, DateTimeStyles.None, out DateTime startDate))
                {
                    statement.StartDate = startDate;
                }
                else
                {
                    _Services.FeedbackService.AddStatusText(
                       string.Format("Unable to parse start date: {0}", match.Groups["start"].Value),
                       Feedback.MessageType.Error);
                }

                if (DateTime.TryParse(match.Groups["end"].Value, _Culture, DateTimeStyles.None, out DateTime endDate))
                {
                    statement.EndDate = endDate;
                }
                else
                {
                    _Services.FeedbackService.AddStatusText(
                       string.Format("Unable to parse end date: {0}", match.Groups["end"].Value),
                       Feedback.MessageType.Error);
                }
            }
            else
            {
                _Services.FeedbackService.AddStatusText(
                   string.Format("Unable to parse date range: {0}", field),
                   Feedback.MessageType.Error);
            }
        }

        /// <summary>
        /// The export has two columns titled "Type": the first holds the transaction type and is
        /// kept under "Type", the second holds put/call and is stored under OptionType. For a
        /// header like "TransactionID,Date,Time,Type,...,Type", "Type" maps to 3 and OptionType to
        /// the last index. Other duplicate names keep the later index.
        /// </summary>
        private Dictionary<string, int> ParseHeader(List<String> row)
        {
            // Stays true until the first "Type" column is seen.
            bool Instrument = true;

            Dictionary<string, int> header = new Dictionary<string, int>();

            for (int i = 0; i < row.Count; i++)
            {
                // This test uses the raw cell while keys are stored trimmed, so a padded " Type "
                // cell skips the split and is stored under the trimmed key.
                if (row[i] == ColumnNames.Type)
                {
                    if (Instrument)
                    {
                        header[row[i].Trim()] = i;
                        Instrument = false;
                    }
                    else
                    {
                        header[ColumnNames.OptionType] = i;
                    }
                }
                else
                {
                    header[row[i].Trim()] = i;
                }
            }
            return header;
        }

        #endregion private methods

        #region constants used for parsing and sifting

        /// <summary>
        /// Header captions as they appear in row three; a lookup throws KeyNotFoundException when
        /// the export lacks one of the names used.
        /// </summary>
        class ColumnNames
        {
            public const string TransactionID = "TransactionID";
            public const string Date = "Date";
            public const string Time = "Time";
            public const string Type = "Type";
            public const string Description = "Description";
            public const string Strike = "Strike";
            public const string OptionType = "OptionType";
            public const string Side = "Side";
            public const string Quantity = "Quantity";
            public const string Symbol = "Symbol";
            public const string PricePU = "Price per unit";
            public const string Underlier = "Underlier Symbol";
            public const string Fee = "Fee";
            public const string Commission = "Commission";
            public const string Amount = "Amount";
            public const string SecurityType = "Security Type";
            public const string ExpirationDate = "Expiration Date";
            public const string SecurityDescription = "Security Description";
            public const string OpenOrClose = "Open or Close";
            public const string Deliverables = "Deliverables";
            public const string MarketStatistics = "Market Statistics";
            public const string TradingJournalNotes = "Trade Journal notes";
        }
        /// <summary>
        /// Compared exactly with the Security Type cell; only Option changes how a trade is built.
        /// </summary>
        class SecurityType
        {
            public const string Option = "Option";
            public const string Equity = "Equity";
        }

        /// <summary>
        /// Matched against the second Type column, which ParseHeader maps to OptionType.
        /// </summary>
        class OptionType
        {
            public const string PUT = "PUT";
            public const string CALL = "CALL";
        }

        /// <summary>
        /// Matched exactly against the Side column; only SELL changes the sign of the quantity.
        /// </summary>
        class Side
        {
            public const string BUY = "BUY";
            public const string SELL = "SELL";
        }

        /// <summary>
        /// Matched exactly against the "Open or Close" column.
        /// </summary>
        class OpenClose
        {
            public const string OPEN = "OPEN";
            public const string CLOSE = "CLOSE";
        }

        #endregion constants used for parsing and sifting
    }
}
