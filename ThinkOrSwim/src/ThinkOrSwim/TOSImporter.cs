/*
 * Turns a sectioned account-statement CSV export into a Plugin.Model.Statement of trades, cash
 * transactions, total equity and one-day price bars. DoImport asks for files through a dialog run
 * on the UI thread and calls ParseFile once per chosen file. ParseFile reads the same stream three
 * times: once to guess the list separator, once for the account number, end date and net
 * liquidating value, and once to split the text into one DataTable per known section header. After
 * the columns are checked, the Cash Balance rows are parsed first, because LoadTrades looks up
 * fees and commissions in the cached cash balances. Trades are parsed next, then the Futures,
 * Options and Equities position sections. The caches and the chosen separator are instance fields
 * that every parse method shares, so one instance must not parse two files at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using Plugin = PriraTor.Plugin;

namespace ThinkOrSwim {
  /// <summary>
  /// Host plugin for the import framework. The per-file caches below are cleared at the start of
  /// each ParseFile, so nothing carries over from one file to the next except the lazily built
  /// FutureContracts and the current context.
  /// </summary>
  public class TOSImporter : IImportPlugin {
    /// <summary>
    /// Holds one row of the Equities section. LoadTrades uses its Description as the instrument
    /// name of a stock trade when the symbol is found in _Equities.
    /// </summary>
    private class Equity {
      public string Symbol { get; set; }
      public string Description { get; set; }
      public decimal Mark { get; set; }
    }

    /// <summary>
    /// Holds one row of the Futures section. ParseFutures stores it in _Futures under the raw
    /// symbol, which still has its leading character.
    /// </summary>
    private class Future : Equity {
      public string UnderlyingSymbol { get; set; }
      public DateTime ExpirationDate { get; set; }
      public decimal Multiplier { get; set; }
    }

    /// <summary>
    /// Holds one row of the Options section, as collected by ParseOptions into _Options.
    /// </summary>
    private class Options {
      public string Symbol { get; set; }
      public string OptionCode { get; set; }
      public DateTime ExpirationDate { get; set; }
      public decimal Strike { get; set; }
      public OptionType OptionType { get; set; }
      public decimal Mark { get; set; }
    }

    /// <summary>
    /// Holds one Cash Balance row that has a non-blank REF #. Used is set when a trade or an expiry
    /// consumes the row. GetCashBalance then refuses it only when it is the single entry in its
    /// minute.
    /// </summary>
    private class CashBalance {
      public string Ref { get; set; }
      public decimal Fee { get; set; }
      public decimal Commission { get; set; }
      public string Type { get; set; }
      public string Description { get; set; }
      public decimal Amount { get; set; }
      public bool Used { get; set; }
      public DateTime Date { get; set; }
    }

    /// <summary>
    /// Section header names. ContainsSection compares a header line to these exactly, except that
    /// the two history sections match by prefix only.
    /// </summary>
    private const string CASH_BALANCE = "Cash Balance";
    private const string _CSVDialogFilter = "ThinkOrSwim CSV files (*.csv)|*.csv";

    private const string FUTURES_STATEMENTS = "Futures Statements";
    private const string FOREX_STATEMENTS = "Forex Statements";
    private const string ACCOUNT_ORDER_HISTORY = "Account Order History";
    private const string ACCOUNT_TRADE_HISTORY = "Account Trade History";
    private const string EQUITIES = "Equities";
    private const string FUTURES = "Futures";
    private const string FUTURES_OPTIONS = "Futures Options";
    private const string PROFIT_AND_LOSSES = "Profits and Losses";
    private const string IN_CONVERSION = "In Conversion";
    private const string OPTIONS = "Options";

    /// <summary>
    /// Column headers looked up in the section tables. CheckTableColumns requires most of the
    /// trade-history ones before any parsing starts.
    /// </summary>
    private const string EXEC_TIME = "Exec Time";
    private const string SPREAD = "Spread";
    private const string QTY = "Qty";
    private const string SYMBOL = "Symbol";
    private const string EXP = "Exp";
    private const string STRIKE = "Strike";
    private const string TYPE = "Type";
    private const string PRICE = "Price";
    private const string ORDER_ID = "Order ID";
    private const string STOCK = "STOCK";
    private const string PUT = "PUT";
    private const string CALL = "CALL";
    private const string FUTURE = "FUTURE";
    private const string OPTION_CODE = "Option Code";
    /// <summary>
    /// Exact expiration format, for example "3/5/2021" or "12/17/2021". TryParseDateFormat falls
    /// back to a general parse when this format does not match.
    /// </summary>
    private const string EXPIRATION_DATE_FORMAT = "M/d/yyyy";
    private const string MARK = "Mark";
    private const string DESCRIPTION = "Description";

    /// <summary>
    /// Cash Balance columns. Fees and commissions each have two header spellings, and
    /// ParseCashBalance tries the upper-case one first and then the statement form.
    /// </summary>
    private const string SPC = "SPC";
    private const string REF_HASH = "REF #";
    private const string FEES = "FEES";
    private const string MISC_FEES = "Misc Fees"; // from statement
    private const string COMMISSION_FEES = "Commissions & Fees"; // from statement
    private const string COMMISSIONS = "COMMISSIONS";
    private const string AMOUNT = "AMOUNT";

    /// <summary>
    /// SFEE and FND are values of the Cash Balance Type column, which ParseCashBalance turns into
    /// cash transactions. FOREX is matched against the Spread column in LoadTrades.
    /// </summary>
    private const string SFEE = "SFEE";
    private const string FND = "FND";
    private const string FOREX = "FOREX";
    private const string POS_EFFECT = "Pos Effect";
    private const string FOREX_ST = "Forex";

    /// <summary>
    /// Set by Initialize and again by DoImport. ParseFile uses it for messages and instrument
    /// lookups, so one of those two methods must run before ParseFile is called directly.
    /// </summary>
    private ImportContext _Context;

    private FutureContracts _FuturesContracts;

    /// <summary>
    /// Created on first access and then kept for the life of the importer, across all files.
    /// </summary>
    protected FutureContracts FuturesContracts {
      get {
        if (_FuturesContracts == null) {
          _FuturesContracts = new FutureContracts();
        }

        return _FuturesContracts;
      }
    }

    /// <summary>
    /// Candidate delimiters. DetermineListSeparator picks whichever of them occurs most often in
    /// the file.
    /// </summary>
    private static HashSet<char> _PossibleSeparators = new HashSet<char>() {
      '\t',
      ';',
      ','
    };

    /// <summary>
    /// Header lines that open a table in ParseDataTables. Apart from the two history prefixes, a
    /// header must equal one of these exactly after trailing separators are trimmed.
    /// </summary>
    private readonly HashSet<string> _Sections = new HashSet<string> {
      CASH_BALANCE,
      FUTURES_STATEMENTS,
      FUTURES_OPTIONS,
      FOREX_STATEMENTS,
      ACCOUNT_ORDER_HISTORY,
      ACCOUNT_TRADE_HISTORY,
      EQUITIES,
      FUTURES,
      PROFIT_AND_LOSSES,
      IN_CONVERSION,
      OPTIONS,
      FOREX_ST
    };

    /// <summary>
    /// Maps lower-cased en-US abbreviated month names ("jan" through "dec") to 1 through 12.
    /// LoadTrades uses it to read the month word in futures-option symbols.
    /// </summary>
    private readonly Dictionary<string, int> _MonthCodes = new Dictionary<string, int>();

    /// <summary>
    /// Fixed en-US culture, so that number and date parsing with it does not depend on the
    /// machine's locale.
    /// </summary>
    private readonly CultureInfo _Culture = new CultureInfo("en-US");

    private readonly Dictionary<string, Equity> _Equities = new Dictionary<string, Equity>();

    private readonly Dictionary<string, Future> _Futures = new Dictionary<string, Future>();

    private readonly List<Options> _Options = new List<Options>();

    /// <summary>
    /// Keyed by REF #. A later row with the same ref replaces the earlier one.
    /// </summary>
    private readonly Dictionary<string, CashBalance> _CashBalances = new Dictionary<string, CashBalance>();

    /// <summary>
    /// Example: "/ESZ1" gives ticker "ES", code "Z" and year "1". The ticker is greedy, so the last
    /// two characters become code and year. The match may start at any '/' in the text.
    /// </summary>
    private readonly Regex _FuturesPattern = new Regex("/(?<ticker>.*)(?<code>\\w{1})(?<year>\\d{1})");

    /// <summary>
    /// Example: "Account Statement for ABC123 since 1/1/21 through 1/31/21" gives accountNumber
    /// "ABC123" (text up to the next space) and endDate "1/31/21".
    /// </summary>
    private readonly Regex _AccountPattern = new Regex("Account.*for\\s(?<accountNumber>.*?)\\s.*through\\s(?<endDate>\\d+/\\d+/\\d+)");

    /// <summary>
    /// Allows one optional '.' or ',' and then exactly one more character before the '$'. For "Net
    /// Liquidating Value,$12,345.67" the optional part matches nothing, and value is "12,345.67"
    /// with its group separators kept.
    /// </summary>
    private readonly Regex _TotalEquityPattern = new Regex("Net Liquidating Value[.,]?.{1}\\$(?<value>[0-9.,]+)");

    /// <summary>
    /// Example: "/ESZ21 1/50 DEC 21 EOM" gives ticker "/ESZ21", multiplier "50", month "DEC", year
    /// "21" and fop " EOM". An empty fop means no suffix.
    /// </summary>
    private readonly Regex _FuturesOptionsPattern = new Regex("(?<ticker>/.*?)\\s\\d{1}/(?<multiplier>.*?)\\s(?<month>\\w+)\\s(?<year>\\d+)(?<fop>(.*)?)");

    //Matches Bought 10 /UGHQ20 due 02/21/20 item
    private readonly Regex _OptionExpirationPattern = new Regex("(?<bs>Bought|Sold)\\s(?<quantity>\\d+(\\.\\d+)?)\\s(?<ticker>.*?)\\sdue");

    /// <summary>
    /// Default delimiter. ParseFile replaces it for each file before any table is read.
    /// </summary>
    private char _ListSeparator = ',';

    /// <summary>
    /// Builds _MonthCodes. The keys are lower-cased so that lookups can use a lower-cased month
    /// word from a symbol.
    /// </summary>
    public TOSImporter() {
      var monthNumbers = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

      foreach (var monthNumber in monthNumbers) {
        _MonthCodes[_Culture.DateTimeFormat.GetAbbreviatedMonthName(monthNumber).ToLower()] = monthNumber;
      }
    }

    /// <summary>
    /// Only the first import button is enabled. The text getters of the second and third buttons
    /// throw NotImplementedException.
    /// </summary>
    public bool FirstButtonEnabled {
      get { return true; }
    }

    public string FirstButtonText {
      get { return "TOS CSV File"; }
    }

    /// <summary>
    /// There is no setup dialog: HasSetup is false and ShowSetup throws.
    /// </summary>
    public bool HasSetup {
      get { return false; }
    }

    public string ID {
      get { return "TOS_NEW_ID"; }
    }

    public bool SecondButtonEnabled {
      get { return false; }
    }

    public string SecondButtonText {
      get { throw new NotImplementedException(); }
    }

    public string ShortDescription {
      get { return "ThinkOrSwim"; }
    }

    public bool ThirdButtonEnabled {
      get { return false; }
    }

    public string ThirdButtonText {
      get { throw new NotImplementedException(); }
    }

    public void Destruct() {
    }

    bool IImportPlugin.Hidden {
      get { return false; }
    }

    public void Initialize(ImportContext services) {
      _Context = services;
    }

    public void ShowSetup() {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Returns one Statement per selected file, in the order the dialog returns them. If the dialog
    /// is cancelled, fileNames stays null and the list comes back empty.
    /// </summary>
    public List<Plugin.Model.Statement> DoImport(ImportContext services, ImportButton buttonClicked) {
      _Context = services;
      var statements = new List<Plugin.Model.Statement>();

      string[] fileNames = null;
      // Show the open file dialog on the UI thread to avoid threading problems
      services.FeedbackService.MarshallToUIThread(() => {
        using (OpenFileDialog f = new OpenFileDialog()) {
          f.Multiselect = true;
          f.Filter = _CSVDialogFilter;

          if (f.ShowDialog() == DialogResult.OK)
            fileNames = f.FileNames;
        }
      });

      if (fileNames != null) {
        foreach (var fileName in fileNames)
          statements.Add(ParseFile(fileName));
      }

      return statements;
    }

    /// <summary>
    /// Parses one export into a Statement whose base currency is USD. If the user cancels the
    /// locked-file prompt, the empty statement is returned.
    /// </summary>
    public Plugin.Model.Statement ParseFile(string fileName) {
      // These caches are filled by the section parsers and read by LoadTrades, so they are reset
      // here to keep data from an earlier file out of this one.
      _Equities.Clear();
      _Futures.Clear();
      _Options.Clear();
      _CashBalances.Clear();
      Plugin.Model.Statement statement = new Plugin.Model.Statement {
        BaseCurrency = "USD"
      };

      StreamReader reader = null;
      bool wait = false;
      // Retries opening the file for as long as the user picks Retry after an IOException. Any
      // other exception from the StreamReader constructor is not caught here.
      do {
        try {
          reader = new StreamReader(fileName);
          wait = false;
        }
        catch (System.IO.IOException) {
          if (_Context.FeedbackService.ShowMessage("Unable to open file. Please check that the file is not locked by another application", "",
            MessageBoxButtonsEx.RetryCancel, MessageBoxIconEx.Exclamation) == DialogResultEx.Retry) {
            wait = true;
            continue;
          }
          else {
            return statement;
          }
        }
      } while (wait);

      // The stream is read three times. Each read after the first rewinds BaseStream to the start,
      // because both DetermineListSeparator and ReadStatementEndDate leave the reader at the end
      // of the file.
      try {
      _ListSeparator = DetermineListSeparator(reader);
      reader.BaseStream.Seek(0, SeekOrigin.Begin);

      ReadStatementEndDate(reader, statement);
      reader.BaseStream.Seek(0, SeekOrigin.Begin);

      Dictionary<string, DataTable> tables = ParseDataTables(reader);

      // Nothing is parsed unless the required columns exist. ParseCashBalance must run before
      // LoadTrades, because trades take their fees from _CashBalances and the Used flags it sets.
      if (CheckTableColumns(tables)) {
        ParseCashBalance(tables[CASH_BALANCE], statement);
        LoadTrades(tables, statement);

        if (tables.ContainsKey(FUTURES)) {
          ParseFutures(tables[FUTURES], statement);
        }

        if (tables.ContainsKey(OPTIONS)) {
          ParseOptions(tables[OPTIONS], statement);
        }

        if (tables.ContainsKey(EQUITIES)) {
          ParseEquities(tables[EQUITIES], statement);
        }
      }

      }
      finally {
        // Runs even when parsing throws, so the file handle is released before the exception
        // leaves ParseFile.
        reader.Close();
        reader.Dispose();
      }

      return statement;
    }

    /// <summary>
    /// Scans every line. The first line that matches the account pattern sets AccountName and, when
    /// "M/d/yy" parses, EndDate (for example "1/31/21" gives 31 January 2021). Each later Net
    /// Liquidating Value line whose amount parses adds a TotalEquity entry dated EndDate.
    /// </summary>
    private void ReadStatementEndDate(StreamReader reader, Plugin.Model.Statement statement) {
      bool accountMatched = false;
      do {
        // ReadLine returns null only at the end of the stream; null is turned into an empty string
        // so that the matching code below needs no null check.
        string line = reader.ReadLine() ?? string.Empty;
        if (!accountMatched) {
          Match accountMatch = _AccountPattern.Match(line);
          if (accountMatch.Success) {
            statement.AccountName = accountMatch.Groups["accountNumber"].Value;

            DateTime endDate = DateTime.MinValue;
            if (DateTime.TryParseExact(accountMatch.Groups["endDate"].Value, "M/d/yy", _Culture, DateTimeStyles.None, out endDate)) {
              statement.EndDate = endDate;
            }
            accountMatched = true;
          }
        }

        if (line.Contains("Net Liquidating Value")) {
          Match match = _TotalEquityPattern.Match(line);
          decimal totalEquity;
          // A Net Liquidating Value line that appears before the account line is ignored, since no
          // end date is known yet to date it.
          if (match.Success && accountMatched && decimal.TryParse(match.Groups["value"].Value, out totalEquity)) {
            statement.TotalEquity.Add(new Plugin.Model.Statement.DateAndValue(statement.EndDate, totalEquity));
          }
        }

      } while (!reader.EndOfStream);
    }

    /// <summary>
    /// Counts each candidate delimiter over the whole remaining text and returns the most frequent
    /// one. For example, 40 commas, 3 semicolons and no tabs give ','.
    /// </summary>
    private char DetermineListSeparator(StreamReader reader) {
      string restOfFile = reader.ReadToEnd();
      Dictionary<char, int> counts = new Dictionary<char, int>();
      foreach (var separator in _PossibleSeparators) {
        counts[separator] = restOfFile.Where(f => f == separator).Count();
      }

      return counts.OrderBy(x => x.Value).Select(x => x.Key).Last();
    }

    /// <summary>
    /// Splits the file into named tables. A header line opens a table, the lines after it are
    /// collected, and the first blank line hands the collected text to CSVReader with the detected
    /// separator. A table still open at the end of the file is not added, and a second section with
    /// a name already present makes tables.Add throw.
    /// </summary>
    private Dictionary<string, DataTable> ParseDataTables(StreamReader reader) {
      Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();

      StringBuilder tableText = new StringBuilder();
      bool tableActive = false;
      string name = string.Empty;

      do {
        string line = reader.ReadLine() ?? string.Empty;
        // Trimming trailing separators makes a line like ",,,," count as blank. The check runs
        // before the append below, so the closing blank line is never part of the table text.
        if (tableActive && string.IsNullOrWhiteSpace(line.TrimEnd(_ListSeparator))) {
          tableActive = false;
          CSVReader fileReader = new CSVReader(tableText.ToString());

          fileReader.ListSeparator = _ListSeparator.ToString();
          tables.Add(name, fileReader.GetDataTable(true));
        }

        // The header line is not appended, because tableActive becomes true only in the section
        // check further down, after this step.
        if (tableActive) {
          tableText.Append(line);
          tableText.Append("\r\n");
        }

        string section;
        if (ContainsSection(line.TrimEnd(_ListSeparator), out section)) {
          tableActive = true;
          name = section;
          tableText.Clear();
        }

      } while (!reader.EndOfStream);

      return tables;
    }

    /// <summary>
    /// Returns true and the section name when the line is a header. The two history sections match
    /// by prefix, so a header with text after the name still counts; every other section needs an
    /// exact match.
    /// </summary>
    private bool ContainsSection(string line, out string section) {
      if (line.StartsWith(ACCOUNT_ORDER_HISTORY)) {
        section = ACCOUNT_ORDER_HISTORY;
        return true;
      }
      if(line.StartsWith(ACCOUNT_TRADE_HISTORY)) {
        section = ACCOUNT_TRADE_HISTORY;
        return true;
      }
      foreach (var key in _Sections) {
        if (line == key) {
          section = key;
          return true;
        }
      }

      section = string.Empty;
      return false;
    }

    /// <summary>
    /// Builds trades from Account Trade History. A multi-leg order shows its Exec Time, Spread and
    /// Order ID only on the first leg. Later legs have a blank Exec Time and borrow the time and
    /// order id from rootRow. Legs are grouped in a ComplexPosition, which is added to the
    /// statement when the next spread starts, when a SINGLE, future, stock, forex or other row
    /// arrives, or after the last row.
    /// </summary>
    private void LoadTrades(Dictionary<string, DataTable> tables, Plugin.Model.Statement statement) {
      if (!tables.ContainsKey(ACCOUNT_TRADE_HISTORY)) return;

      DataTable table = tables[ACCOUNT_TRADE_HISTORY];

      DataRow rootRow = null;
      Plugin.Model.Statement.ComplexPosition complex = null;

      // Groups cash balances by time with the whole seconds removed, for example 10:31:47 becomes
      // 10:31:00. GetCashBalance looks up a trade's execution time in the same way.
      var dateTimeCashBalanceLookup = _CashBalances.Values.GroupBy(x => {
        //round down to the nearest minute
        return x.Date.AddSeconds(-1 * x.Date.Second);
      }).ToDictionary(z => z.Key, y => y.ToList());

      foreach (DataRow row in table.Rows) {
        try {
          bool validRowParse = true;
          DateTime executionTime = DateTime.MinValue;

          string spread = string.Empty;
          string orderId = string.Empty;

          string type = string.Empty;
          decimal quantity = 0;
          decimal price = 0;
          decimal strike = 0;

          DateTime expDate = DateTime.MaxValue;
          OptionType optionType = OptionType.Put;

          // A blank Exec Time marks a continuation leg. Spread is not read for such a leg, so it
          // stays empty and the leg joins the open complex without being charged a commission.
          if (string.IsNullOrWhiteSpace((string)row[EXEC_TIME]) && rootRow != null) {
            validRowParse = validRowParse && TryParseDate(EXEC_TIME, rootRow, out executionTime);
            validRowParse = validRowParse && TryParseString(ORDER_ID, rootRow, out orderId);
          }
          else {
            validRowParse = validRowParse && TryParseDate(EXEC_TIME, row, out executionTime);
            validRowParse = validRowParse && TryParseString(SPREAD, row, out spread);
            validRowParse = validRowParse && TryParseString(ORDER_ID, row, out orderId);

            rootRow = null;
          }

          // Each step runs only while every earlier step succeeded; after the first failure the
          // remaining values keep their defaults.
          validRowParse = validRowParse && TryParseDecimal(QTY, row, out quantity);
          string symbol = string.Empty;
          validRowParse = validRowParse && TryParseString(SYMBOL, row, out symbol);
          validRowParse = validRowParse && TryParseString(TYPE, row, out type);
          validRowParse = validRowParse && TryParseDecimal(PRICE, row, out price);

          //Get corresponding cash balance
          CashBalance cashBalance = null;
          // Matches first on order id equal to REF #. If that fails, GetCashBalance tries a cash
          // balance from the same minute.
          _CashBalances.TryGetValue(orderId, out cashBalance);

          //If cash balance is not found, try looking up via datetimes
          if (cashBalance != null) {
            cashBalance.Used = true;
          } else {
            cashBalance = GetCashBalance(dateTimeCashBalanceLookup, executionTime, orderId);
            if (cashBalance != null) {
              cashBalance.Used = true;
            }
          }

          // Pos Effect is optional. "TO OPEN" and "TO CLOSE" set the indicator, and anything else,
          // including a missing column, leaves NoChange.
          string posEffect = string.Empty;
          TryParseString(POS_EFFECT, row, out posEffect);

          Plugin.Model.Statement.Trade.OpenClose openClose = Plugin.Model.Statement.Trade.OpenClose.NoChange;

          if (posEffect == "TO OPEN") {
            openClose = Plugin.Model.Statement.Trade.OpenClose.Open;
          }
          else if (posEffect == "TO CLOSE") {
            openClose = Plugin.Model.Statement.Trade.OpenClose.Close;
          }

          if (type == PUT || type == CALL) {
            validRowParse = validRowParse && TryParseDecimal(STRIKE, row, out strike);

            // A symbol that matches the futures-option pattern is treated as an option on a
            // future. Any other PUT or CALL row is handled as an equity option in the else branch.
            Match foptMatch = _FuturesOptionsPattern.Match(symbol);
            optionType = type == PUT ? OptionType.Put : OptionType.Call;

            if (foptMatch.Success) {
              IHistoricalInstrument historicalInstrument = CreateFuturesInstrument(foptMatch.Groups["ticker"].Value,
                out FutureContracts.Contract contract);
              string legExpiration = string.Empty;

              validRowParse = validRowParse && TryParseString(EXP, row, out legExpiration);
              // When the Exp cell equals the ticker, the option takes the expiration of the
              // underlying future. Otherwise the date comes from the symbol, for example "DEC 21"
              // gives month 12 and year 2021. A blank suffix uses the contract's own method, "eom"
              // gives the last day of the month (31 December 2021), and any other suffix uses
              // FifthWednesdayRule.
              if (legExpiration == foptMatch.Groups["ticker"].Value) {
                expDate = historicalInstrument.ExpirationDate.Value;
              }
              else {
                string month = foptMatch.Groups["month"].Value.ToLower();
                int monthNumber = _MonthCodes[month];
                int year = int.Parse(foptMatch.Groups["year"].Value, _Culture) + 2000;
                string option = foptMatch.Groups["fop"].Value;

                if (string.IsNullOrWhiteSpace(option)) {
                  expDate = FutureContracts.GetExpirationDate(symbol, monthNumber, year, contract.ExpirationMethod);
                }
                else if (option.ToLower().Contains("eom")) {
                  expDate = new DateTime(year, monthNumber, DateTime.DaysInMonth(year, monthNumber));
                }
                else {
                  expDate = FutureContracts.GetExpirationDate(symbol, monthNumber, year, FutureContracts.ExpCalcMethod.FifthWednesdayRule);
                }

                symbol.Remove(0, 1);
              }

              // The instrument name is the Exp text, then P or C, then the strike. For example,
              // Exp "/ESZ21" on a call with strike 4500 gives "/ESZ21C4500".
              if (validRowParse && contract != null) {
                string contractName = string.Format("{0}{1}{2}", legExpiration, (optionType == OptionType.Put ? "P" : "C"), strike);
                IHistoricalInstrument instrument = _Context.DatabaseService.EnsureInstrument(contractName, symbol, contract.Currency,
                  InstrumentType.FuturesOption, optionType, expDate, historicalInstrument.Multiplier, strike, historicalInstrument.Ticker, historicalInstrument.ID, "");

                // The _FOP suffix keeps this id apart from an equity-option id built from the same
                // order, strike, type and date. The date part uses the current culture's short
                // date format.
                string transactionID = string.Format("{0}_{1}_{2}_{3}_FOP", orderId, strike, optionType.ToString(), expDate.ToShortDateString());
                decimal commission = 0m;

                // A non-blank spread other than SINGLE starts a new group. The group open so far
                // is added first, this row becomes the root for the legs that follow, and the
                // whole matched fee plus commission is charged to this first leg.
                if (spread != "SINGLE" && !string.IsNullOrWhiteSpace(spread)) {
                  if (complex != null) {
                    statement.Add(complex);
                  }

                  rootRow = row;

                  complex = new Plugin.Model.Statement.ComplexPosition();

                  if (cashBalance != null) {
                    commission = cashBalance.Fee + cashBalance.Commission;
                  }
                }

                // A single-leg order ends any open group and is charged the matched fee plus
                // commission by itself.
                if (spread == "SINGLE") {
                  rootRow = null;

                  if (complex != null) {
                    statement.Add(complex);
                    complex = null;
                  }

                  if (cashBalance != null) {
                    commission = cashBalance.Fee + cashBalance.Commission;
                  }
                }

                // Adds the id only while a group is open, so trades from SINGLE rows are never
                // part of a complex.
                complex?.AddComponenentID(transactionID);

                Plugin.Model.Statement.Trade trade = new Plugin.Model.Statement.Trade(instrument, executionTime, quantity, price, commission, "", transactionID) {
                  OpenCloseIndicator = openClose
                };
                statement.Trades.Add(trade);
              }
            }
            else {
              // Equity-option branch: the same grouping rules as above, with Exp parsed as
              // "M/d/yyyy" and the standard multiplier of 100.
              validRowParse = validRowParse && TryParseDateFormat(EXP, row, EXPIRATION_DATE_FORMAT, out expDate);

              string transactionID = string.Format("{0}_{1}_{2}_{3}", orderId, strike, optionType.ToString(), expDate.ToShortDateString());
              decimal commission = 0m;

              if (spread != "SINGLE" && !string.IsNullOrWhiteSpace(spread)) {
                if (complex != null) {
                  statement.Add(complex);
                }

                rootRow = row;

                complex = new Plugin.Model.Statement.ComplexPosition();

                if (cashBalance != null) {
                  commission = cashBalance.Fee + cashBalance.Commission;
                }
              }

              if (spread == "SINGLE") {
                rootRow = null;

                if (complex != null) {
                  statement.Add(complex);
                  complex = null;
                }

                if (cashBalance != null) {
                  commission = cashBalance.Fee + cashBalance.Commission;
                }
              }

              complex?.AddComponenentID(transactionID);

              // Two name forms are built. For SPY expiring 5 March 2021 as a put at strike 390,
              // they are "SPY2135P390" and, zero-padded, "SPY210305P390". An existing instrument
              // under the unpadded name is reused; otherwise the padded name is used.
              string contractName = string.Format("{0}{1}{2}{3}{4}{5}", symbol, expDate.Year - 2000, expDate.Month,
                expDate.Day, optionType == OptionType.Put ? "P" : "C", strike);

              string WatchContractName = string.Format("{0}{1:D2}{2:D2}{3:D2}{4}{5}", symbol, expDate.Year - 2000, expDate.Month
                  , expDate.Day, optionType == OptionType.Put ? "P" : "C", strike);

              IHistoricalInstrument instrument;
              if (_Context.DatabaseService.DoesInstrumentExist(contractName, contractName, "USD", InstrumentType.Option, optionType,
                expDate, 100, strike, symbol, "")) {

                instrument = _Context.DatabaseService.EnsureInstrument(contractName, contractName, "USD",
                  InstrumentType.Option, optionType, expDate, 100, strike, symbol, "");
              }
              else {
                instrument = _Context.DatabaseService.EnsureInstrument(WatchContractName, WatchContractName, "USD",
                  InstrumentType.Option, optionType, expDate, 100, strike, symbol, "");
              }

              Plugin.Model.Statement.Trade trade = new Plugin.Model.Statement.Trade(instrument, executionTime, quantity, price, commission, "", transactionID) {
                OpenCloseIndicator = openClose,
              };
              statement.Trades.Add(trade);
            }
          }
          else if (type == FUTURE) {
            rootRow = null;

            if (complex != null) {
              statement.Add(complex);
              complex = null;
            }

            FutureContracts.Contract contract;
            IHistoricalInstrument instrument = CreateFuturesInstrument(symbol, out contract);
            if (instrument != null) {
              Plugin.Model.Statement.Trade trade = new Plugin.Model.Statement.Trade(instrument, executionTime, quantity, price, cashBalance == null ? 0m : cashBalance.Fee + cashBalance.Commission, "", orderId) {
                OpenCloseIndicator = openClose,
              };
              statement.Trades.Add(trade);
            }
          }
          else if (spread == STOCK) {
            rootRow = null;

            if (complex != null) {
              statement.Add(complex);
              complex = null;
            }

            Equity equity;
            string equityDescription = symbol;
            if (_Equities.TryGetValue(symbol, out equity)) {
              equityDescription = equity.Description;
            }

            Plugin.Model.Statement.Trade trade = new Plugin.Model.Statement.Trade(
              _Context.DatabaseService.EnsureInstrument(symbol, equityDescription, "USD", InstrumentType.Stock, default(OptionType),
                null, 1, 0, string.Empty, string.Empty), executionTime, quantity, price, cashBalance == null ? 0m : cashBalance.Fee + cashBalance.Commission, "", orderId) {
              OpenCloseIndicator = openClose,
            };

            statement.Trades.Add(trade);
          }
          else if (spread == FOREX) {
            rootRow = null;

            if (complex != null) {
              statement.Add(complex);
              complex = null;
            }
            
            // The text after the first '/' becomes the quote currency, for example "EUR/USD" gives
            // "USD". A symbol without '/' throws here, and the catch below reports the row.
            string ccyTradedAgainst = symbol.Split('/')[1];
            _Context.DatabaseService.EnsureInstrument(symbol, symbol, ccyTradedAgainst, InstrumentType.Forex, default(OptionType),
                null, 1, 0, string.Empty, string.Empty);

            // Forex trades are created without a commission, even when a matching cash balance was
            // found and marked Used above.
            Plugin.Model.Statement.Trade trade = new Plugin.Model.Statement.Trade(executionTime, symbol, symbol, quantity, 1, price, ccyTradedAgainst,
            InstrumentType.Forex, "", 0m, "", orderId) {
              OpenCloseIndicator = openClose,
            };

            statement.Trades.Add(trade);
          }
          else {
            rootRow = null;

            if (complex != null) {
              statement.Add(complex);
              complex = null;
            }
          }
        }
        catch (Exception e) {
          _Context.FeedbackService.AddStatusText("Unable to parse line of Account Trade History: " +
            string.Join(",", row.ItemArray.Cast<string>().ToArray()), MessageType.Warning);
          _Context.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Warning);
          continue;
        }
      }

      // Adds the last group, which no later row closed.
      if (complex != null) {
        statement.Add(complex);
        complex = null;
      }
    }

    /// <summary>
    /// Gets a cash balance record
    /// </summary>
    /// <param name="dateTimeCashBalanceLookup">List of cash balance grouped by executiontime rounded down to the nearest minute</param>
    /// <param name="executionTime">Execution time in Trades section</param>
    /// <param name="orderID">OrderID</param>
    /// <returns>Cash balance or null if not found</returns>
    private CashBalance GetCashBalance(Dictionary<DateTime, List<CashBalance>> dateTimeCashBalanceLookup, DateTime executionTime, string orderID) {
      List<CashBalance> cashBalances = null;

      // Takes the seconds off the execution time to find the trade's minute, using the same key as
      // the lookup built in LoadTrades.
      if (dateTimeCashBalanceLookup.TryGetValue(executionTime.AddSeconds(-1 * executionTime.Second), out cashBalances)) {
        if (cashBalances.Count == 1) {
          //Only one cash balance exists for the given execution time. Use that one if not used yet.
          return cashBalances[0].Used ? null : cashBalances[0];
        }

        //Find cash balance with closest offset ($orderNumber +/- 2 orders)
        foreach (var cashBalance in cashBalances) {
          // With more than one candidate in the minute, refs near a numeric order id are tried in
          // this order: +1, -1, +2, -2. For order 1000 that is 1001, 999, 1002 and 998. The first
          // match is returned whether or not it is already Used, and a non-numeric order id gives
          // null.
          long targetOrderNumber = 0;
          if (long.TryParse(orderID, out targetOrderNumber)) {
            for (int offset = +1; offset < 3; offset++) {
              string currCashBalanceRef = (targetOrderNumber + offset).ToString();
              string subCashBalanceRef = (targetOrderNumber - offset).ToString();

              foreach (var cashBalanceRow in cashBalances) {
                if (cashBalanceRow.Ref == currCashBalanceRef) {
                  return cashBalanceRow;
                }

                if (cashBalanceRow.Ref == subCashBalanceRef) {
                  return cashBalanceRow;
                }
              }
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Returns null unless the symbol matches the futures pattern and the ticker is a known
    /// contract. For "/ESZ1", the instrument is "ESZ1" with ticker "ES", and its expiration is
    /// computed from "ESZ1" using the contract's method.
    /// </summary>
    private IHistoricalInstrument CreateFuturesInstrument(string symbol, out FutureContracts.Contract contract) {
      Match mo = _FuturesPattern.Match(symbol);
      contract = null;

      if (mo.Success) {
        var futureStock = symbol.Remove(0, 1);
        var ticker = mo.Groups["ticker"].Value;

        contract = FuturesContracts.GetContractInformation(ticker);

        if (contract != null) {
          DateTime expirationDate = FutureContracts.GetExpirationDate(futureStock, contract.ExpirationMethod);
          return _Context.DatabaseService.EnsureInstrument(futureStock, contract.Description, contract.Currency, InstrumentType.Future, default(OptionType),
            expirationDate, contract.Multiplier, 0m, ticker, contract.Exchange);
        }
      }

      return null;
    }

    /// <summary>
    /// Records every Options row in _Options. For rows that have a Mark, it also adds a single
    /// 24-hour bar dated at the statement end date, with open, high, low and close all equal to the
    /// mark, under an instrument named by Option Code. The missing-mark warning is shown once per
    /// call.
    /// </summary>
    private void ParseOptions(DataTable table, Plugin.Model.Statement statement) {
      bool warningIssued = false;

      foreach (DataRow row in table.Rows) {
        try {
          var symbol = string.Empty;
          var optionCode = string.Empty;
          decimal strike = 0;
          decimal mark = 0;
          var type = string.Empty;
          DateTime expDate = DateTime.MaxValue;

          OptionType optionType = OptionType.Call;

          bool validRowParse = true;
          validRowParse = validRowParse && TryParseString(SYMBOL, row, out symbol);
          validRowParse = validRowParse && TryParseString(OPTION_CODE, row, out optionCode);

          validRowParse = validRowParse && TryParseDecimal(STRIKE, row, out strike);
          validRowParse = validRowParse && TryParseDateFormat(EXP, row, EXPIRATION_DATE_FORMAT, out expDate);
          validRowParse = validRowParse && TryParseString(TYPE, row, out type);

          bool hasMarkValue = TryParseDecimal(MARK, row, out mark);
          optionType = type == PUT ? OptionType.Put : OptionType.Call;

          Options currentOption = new Options {
            Symbol = symbol,
            OptionCode = optionCode,
            Strike = strike,
            ExpirationDate = expDate,
            OptionType = optionType,
          };

          _Options.Add(currentOption);

          if (!hasMarkValue && !warningIssued) {
            warningIssued = true;
            _Context.FeedbackService.AddStatusText("Mark is missing from Options section.", MessageType.Warning);
            _Context.FeedbackService.AddStatusText("If you would like to have EOD prices please add Mark column", MessageType.Warning);
          }

          if (hasMarkValue) {
            var historicalInstrument = new HistoricalInstrument(_Context.DatabaseService.EnsureInstrument(optionCode, optionCode, "USD",
              InstrumentType.Option, optionType, expDate, 100, strike, symbol, ""));

            //Add historical price
            historicalInstrument.HistoricalPrices.Enqueue(new HistoricalPrice {
              BarSize = BarSize.TwentyFourHours,
              Close = mark,
              Open = mark,
              Low = mark,
              High = mark,
              Date = statement.EndDate
            });

            statement.PriceHistory.Add(historicalInstrument);
          }
        }
        catch (Exception e) {
          _Context.FeedbackService.AddStatusText("Unable to parse line of Options: " +
            string.Join(",", row.ItemArray.Cast<string>().ToArray()), MessageType.Warning);
          _Context.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Warning);
          continue;
        }
      }
    }

    /// <summary>
    /// Reads a futures-options table, where the Exp cell holds the underlying future's symbol. Only
    /// a row with a Mark, every field read and a known future gets a one-day bar; the option
    /// instrument takes the future's multiplier and expiration.
    /// </summary>
    private void ParseFuturesOptions(DataTable table, Plugin.Model.Statement statement) {

      foreach (DataRow row in table.Rows) {
        try {
          var symbol = string.Empty;
          var optionCode = string.Empty;
          decimal strike = 0;
          decimal mark = 0;
          var type = string.Empty;
          var expDateStr = string.Empty;
          DateTime expDate = DateTime.MaxValue;

          OptionType optionType = OptionType.Call;

          bool validRowParse = true;
          validRowParse = validRowParse && TryParseString(SYMBOL, row, out symbol);
          validRowParse = validRowParse && TryParseString(OPTION_CODE, row, out optionCode);

          validRowParse = validRowParse && TryParseDecimal(STRIKE, row, out strike);
          validRowParse = validRowParse && TryParseString(EXP, row, out expDateStr);
          validRowParse = validRowParse && TryParseString(TYPE, row, out type);

          bool hasMarkValue = TryParseDecimal(MARK, row, out mark);

          FutureContracts.Contract contract;
          var futureInstrument = CreateFuturesInstrument(expDateStr, out contract);
          optionType = type == PUT ? OptionType.Put : OptionType.Call;

          if (hasMarkValue && validRowParse && futureInstrument != null) {
            var om = futureInstrument.Multiplier;
            var historicalInstrument = new HistoricalInstrument(_Context.DatabaseService.EnsureInstrument(optionCode, optionCode, "USD",
              InstrumentType.FuturesOption, optionType, futureInstrument.ExpirationDate, om, strike, futureInstrument.Ticker, ""));

            //Add historical price
            historicalInstrument.HistoricalPrices.Enqueue(new HistoricalPrice {
              BarSize = BarSize.TwentyFourHours,
              Close = mark,
              Open = mark,
              Low = mark,
              High = mark,
              Date = statement.EndDate
            });

            statement.PriceHistory.Add(historicalInstrument);
          }
        }
        catch (Exception e) {
          _Context.FeedbackService.AddStatusText("Unable to parse line of Options: " +
            string.Join(",", row.ItemArray.Cast<string>().ToArray()), MessageType.Warning);
          _Context.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Warning);
          continue;
        }
      }
    }

    /// <summary>
    /// Reads futures positions. Rows with a blank symbol are skipped without a message. An SPC of
    /// "1/50" sets the multiplier to 50, and one without '/' leaves it at 1. A failed parse is
    /// raised as "Parse error" so that it reaches the common warning in the catch.
    /// </summary>
    private void ParseFutures(DataTable table, Plugin.Model.Statement statement) {
      bool warningIssued = false;

      foreach (DataRow row in table.Rows) {
        try {
          var symbol = string.Empty;
          var description = string.Empty;
          decimal mark = 0;
          DateTime expDate = DateTime.MaxValue;

          var spc = string.Empty;
          var futureStock = string.Empty;
          decimal om = 1;

          bool validRowParse = true;
          validRowParse = validRowParse && TryParseString(SYMBOL, row, out symbol);

          if (string.IsNullOrWhiteSpace(symbol))
            continue;

          validRowParse = validRowParse && TryParseString(DESCRIPTION, row, out description);
          validRowParse = validRowParse && TryParseDateFormat(EXP, row, EXPIRATION_DATE_FORMAT, out expDate);

          validRowParse = validRowParse && TryParseString(SPC, row, out spc);
          if (spc.Split('/').Count() > 1) {
            validRowParse = validRowParse && decimal.TryParse(spc.Split('/')[1], out om);
          }

          bool hasMarkValue = TryParseDecimal(MARK, row, out mark);
          if (!hasMarkValue && !warningIssued) {
            warningIssued = true;
            _Context.FeedbackService.AddStatusText("Mark is missing from Futures section.", MessageType.Warning);
            _Context.FeedbackService.AddStatusText("If you would like to have EOD prices please add Mark column", MessageType.Warning);
          }

          if (validRowParse) {
            // For "/ESZ21", futureStock is "ESZ21" and UnderlyingSymbol is "ESZ", with the last
            // two characters removed. A symbol shorter than three characters makes Remove throw,
            // which is reported.
            futureStock = symbol.Remove(0, 1);
            var currentFuture = new Future {
              Symbol = futureStock,
              Description = description,
              ExpirationDate = expDate,
              Multiplier = om,
              UnderlyingSymbol = futureStock.Remove(futureStock.Length - 2)
            };
            // Uses Add, so a second row with the same symbol throws and is reported. The price bar
            // for that repeated row is then not added.
            _Futures.Add(symbol, currentFuture);

            if (hasMarkValue) {
              var contractInstrument = _Context.DatabaseService.EnsureInstrument(futureStock, description, "USD",
                  InstrumentType.Future, default(OptionType), expDate, om, 0, symbol, "");

              if (contractInstrument != null) {
                HistoricalInstrument historicalInstrument = new HistoricalInstrument(contractInstrument);

                //Add historical price
                historicalInstrument.HistoricalPrices.Enqueue(new HistoricalPrice {
                  BarSize = BarSize.TwentyFourHours,
                  Close = mark,
                  Open = mark,
                  Low = mark,
                  High = mark,
                  Date = statement.EndDate
                });

                statement.PriceHistory.Add(historicalInstrument);
              }
            }
          }
          else {
            throw new Exception("Parse error");
          }
        }
        catch (Exception e) {
          _Context.FeedbackService.AddStatusText("Unable to parse line of Futures: " +
            string.Join(",", row.ItemArray.Cast<string>().ToArray()), MessageType.Warning);
          _Context.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Warning);
          continue;
        }
      }
    }

    /// <summary>
    /// Reads equity positions. The Mark check runs before the symbol is read, so the one-time
    /// warning can come from any row. A row with a Mark gets a one-day bar at the statement end
    /// date.
    /// </summary>
    private void ParseEquities(DataTable table, Plugin.Model.Statement statement) {
      bool warningIssued = false;

      foreach (DataRow row in table.Rows) {
        try {
          var symbol = string.Empty;
          var description = string.Empty;
          decimal mark = 0;

          bool hasMarkValue = TryParseDecimal(MARK, row, out mark);
          if (!hasMarkValue && !warningIssued) {
            warningIssued = true;
            _Context.FeedbackService.AddStatusText("Mark is missing from Equities section.", MessageType.Warning);
            _Context.FeedbackService.AddStatusText("If you would like to have EOD prices please add Mark column", MessageType.Warning);
          }

          bool validRowParse = true;
          validRowParse = validRowParse && TryParseString(SYMBOL, row, out symbol);
          validRowParse = validRowParse && TryParseString(DESCRIPTION, row, out description);

          if (validRowParse) {
            if (hasMarkValue) {
              Plugin.Model.HistoricalInstrument historicalInstrument = new HistoricalInstrument(_Context.DatabaseService.EnsureInstrument(symbol, description, "USD",
                InstrumentType.Stock, default(OptionType), null, 1, 0, symbol, ""));

              //Add historical price
              historicalInstrument.HistoricalPrices.Enqueue(new HistoricalPrice {
                BarSize = BarSize.TwentyFourHours,
                Close = mark,
                Open = mark,
                Low = mark,
                High = mark,
                Date = statement.EndDate
              });

              statement.PriceHistory.Add(historicalInstrument);
            }

            Equity currentEquity = new Equity() {
              Symbol = symbol,
              Description = description,
            };

            // Add throws on a repeated symbol, after that row's price bar has already been added.
            // The exception is reported by the catch below.
            _Equities.Add(symbol, currentEquity);
          }
        }
        catch (Exception e) {
          _Context.FeedbackService.AddStatusText("Unable to parse line of Equities: " +
            string.Join(",", row.ItemArray.Cast<string>().ToArray()), MessageType.Warning);
          _Context.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Warning);
          continue;
        }
      }
    }

    /// <summary>
    /// Reads Cash Balance rows. Each row with a REF # is stored for fee matching. EXP rows whose
    /// description parses become trades, and FND and SFEE rows become cash transactions, provided
    /// DATE and TIME parse as "M/d/yyyy H:mm:ss", for example "3/5/2021" with "14:07:09".
    /// </summary>
    private void ParseCashBalance(DataTable table, Plugin.Model.Statement statement) {
      int currency = 1; // 1 - USD in TD

      foreach (DataRow row in table.Rows) {
        try {
          var type = string.Empty;
          var reported = string.Empty;
          decimal commission = 0;
          decimal fees = 0;
          decimal amount = 0;
          DateTime date = DateTime.MinValue;
          var description = string.Empty;

          bool validRowParse = true;
          validRowParse = validRowParse && TryParseString(TYPE, row, out type);

          validRowParse = validRowParse && TryParseString(DESCRIPTION, row, out description);

          validRowParse = validRowParse && TryParseString(REF_HASH, row, out reported);
          if (!TryParseDecimal(FEES, row, out fees)) {
           TryParseDecimal(MISC_FEES, row, out fees);
          }
          if (!TryParseDecimal(COMMISSIONS, row, out commission)) {
            TryParseDecimal(COMMISSION_FEES, row, out commission);
          }

          TryParseDecimal(AMOUNT, row, out amount);
          // A failed parse leaves date at MinValue. The row is still stored for fee matching, but
          // it is excluded from the EXP, FND and SFEE handling below. A missing DATE or TIME
          // column throws and is reported.
          DateTime.TryParseExact((string)row["DATE"] + " " + (string)row["TIME"], "M/d/yyyy H:mm:ss", _Culture, DateTimeStyles.None, out date);
          
          if (!string.IsNullOrWhiteSpace(reported)) {
            CashBalance cashBalancesData = new CashBalance() {
              Type = type,
              Fee = fees,
              Commission = commission,
              Ref = reported,
              Amount = amount,
              Description = description,
              Used = false,
              Date = date
            };

            _CashBalances[reported] = cashBalancesData;
          }

          if (type == "EXP" && date != DateTime.MinValue) {
            Match mo = _OptionExpirationPattern.Match(description);
            if (mo.Success) {
              var ticker = mo.Groups["ticker"].Value;

              decimal quantity = 0;
              if (decimal.TryParse(mo.Groups["quantity"].Value, out quantity)) {

                //If the option was sold, then the quantity should be negative
                if(mo.Groups["bs"].Value.ToLower() == "sold") {
                  quantity = Math.Abs(quantity) * -1;
                }
                if (quantity != 0) {
                  // The price is the amount divided by the signed quantity and negated. For
                  // example, "Sold 2" with amount 300 gives quantity -2 and price 300 / -2 * -1 =
                  // 150.
                  var price = amount / quantity * -1;
                  var instrument = _Context.DatabaseService.EnsureInstrument(ticker, ticker, "USD", InstrumentType.Stock, default(OptionType),
                    null, 1, 0, ticker, "");
                  statement.Add(new Plugin.Model.Statement.Trade(instrument, date, quantity, price, commission, "", reported));
                  // This relies on the entry stored above for this REF #. A blank ref means no
                  // such entry, so this line throws and the row is reported.
                  _CashBalances[reported].Used = true;
                }
              }
            }
          }

          // Both FND and SFEE rows are recorded as CashTransactionType.Fnd, with the amount taken
          // as it stands.
          if (type == FND && date != DateTime.MinValue) {
            Plugin.Model.Statement.CashTransaction cashTransaction = new Plugin.Model.Statement.CashTransaction(
              date, amount, CashTransactionType.Fnd, description, "USD", currency);

            statement.CashTransactions.Add(cashTransaction);
          }

          if (type == SFEE && date != DateTime.MinValue) {
            Plugin.Model.Statement.CashTransaction cashTransaction = new Plugin.Model.Statement.CashTransaction(
              date, amount, CashTransactionType.Fnd, description, "USD", currency);

            statement.CashTransactions.Add(cashTransaction);
          }
        }
        catch (Exception e) {
          _Context.FeedbackService.AddStatusText("Unable to parse line of Cash Balance: " +
            string.Join(",", row.ItemArray.Cast<string>().ToArray()), MessageType.Warning);
          _Context.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Warning);
          continue;
        }
      }
    }

    /// <summary>
    /// Reads the Type and REF # of each Forex Statements row, but stores nothing and returns
    /// nothing.
    /// </summary>
    private void ParseForexStatements(DataTable table, Plugin.Model.Statement statement) {
      foreach (DataRow row in table.Rows) {
        try {
          var type = string.Empty;
          var reported = string.Empty;

          bool validRowParse = true;
          validRowParse = validRowParse && TryParseString(TYPE, row, out type);
          validRowParse = validRowParse && TryParseString(REF_HASH, row, out reported);
        }
        catch(Exception e) {
          _Context.FeedbackService.AddStatusText("Unable to parse line of Forex Statements: " +
            string.Join(",", row.ItemArray.Cast<string>().ToArray()), MessageType.Warning);
          _Context.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Warning);
          continue;
        }
      }
    }

    /// <summary>
    /// Returns false and reports an error if there is no Cash Balance section. Otherwise, each
    /// present section must have its listed columns. Because the checks are chained with
    /// &amp;&amp;, only the first missing column is reported. Cash Balance passes with either the
    /// FEES and COMMISSIONS pair (checked without messages) or the Misc Fees and Commissions &amp;
    /// Fees pair, together with REF # and Type.
    /// </summary>
    private bool CheckTableColumns(Dictionary<string, DataTable> tables) {
      bool result = true;

      if (tables.ContainsKey(ACCOUNT_TRADE_HISTORY)) {
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], EXEC_TIME, ACCOUNT_TRADE_HISTORY);
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], SPREAD, ACCOUNT_TRADE_HISTORY);
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], QTY, ACCOUNT_TRADE_HISTORY);
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], SYMBOL, ACCOUNT_TRADE_HISTORY);
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], EXP, ACCOUNT_TRADE_HISTORY);
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], STRIKE, ACCOUNT_TRADE_HISTORY);
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], TYPE, ACCOUNT_TRADE_HISTORY);
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], PRICE, ACCOUNT_TRADE_HISTORY);
        result = result && CheckColumnExistence(tables[ACCOUNT_TRADE_HISTORY], ORDER_ID, ACCOUNT_TRADE_HISTORY);
      }

      if (tables.ContainsKey(FUTURES)) {
        result = result && CheckColumnExistence(tables[FUTURES], SYMBOL, FUTURES);
        result = result && CheckColumnExistence(tables[FUTURES], DESCRIPTION, FUTURES);
        result = result && CheckColumnExistence(tables[FUTURES], SPC, FUTURES);
        result = result && CheckColumnExistence(tables[FUTURES], QTY, FUTURES);
        result = result && CheckColumnExistence(tables[FUTURES], EXP, FUTURES);
      }

      if(tables.ContainsKey(CASH_BALANCE)) {
        result = result 
            && CheckColumnExistence(tables[CASH_BALANCE], REF_HASH, CASH_BALANCE)
            && ((CheckColumnExistence(tables[CASH_BALANCE], FEES, CASH_BALANCE, false) 
            && CheckColumnExistence(tables[CASH_BALANCE], COMMISSIONS, CASH_BALANCE, false))
            || CheckColumnExistence(tables[CASH_BALANCE], MISC_FEES, CASH_BALANCE)
            && CheckColumnExistence(tables[CASH_BALANCE], COMMISSION_FEES, CASH_BALANCE))

            && CheckColumnExistence(tables[CASH_BALANCE], TYPE, CASH_BALANCE);
      }
      else {
        _Context.FeedbackService.AddStatusText(string.Format("Missing {0} section", CASH_BALANCE), MessageType.Error);
        return false;
      }

      return result;
    }

    /// <summary>
    /// Reports the missing column only when reportError is true. This lets CheckTableColumns test
    /// the first fee-column pair silently before falling back to the other pair.
    /// </summary>
    private bool CheckColumnExistence(DataTable table, string columnName, string section, bool reportError = true) {
      if (!table.Columns.Contains(columnName)) {
        if (reportError) {
          _Context.FeedbackService.AddStatusText(string.Format("Column {0} in section {1} does not exist. Please add it!", columnName, section), MessageType.Error);
        }
        return false;
      }

      return true;
    }

    /// <summary>
    /// Text containing an apostrophe is passed to HelperFunctions.CalculateBondPrice. Other text is
    /// parsed with NumberStyles.Any in en-US, so "$1,234.50" gives 1234.50 and "(12.00)" gives
    /// -12.00. Double and decimal cells are converted directly. A missing column, DBNull or
    /// unparsable text gives 0 and false.
    /// </summary>
    protected bool TryParseDecimal(String columnName, DataRow row, out decimal value) {
      if (row.Table.Columns.Contains(columnName)) {
        object cellValue = row[columnName];
        if (cellValue is String) {
          String valueString = (String)cellValue;

          //It's treasunity
          if(valueString.Contains("\'")) {
            value = HelperFunctions.CalculateBondPrice(valueString);
            return true;
          }

          return decimal.TryParse(valueString, NumberStyles.Any, _Culture, out value);
        }
        else if(cellValue is Double) {
          value = Convert.ToDecimal((Double)cellValue);
          return true;
        }
        else if (cellValue is Decimal) {
          value = (Decimal)cellValue;
          return true;
        }
      }


      value = 0;
      return false;
    }

    /// <summary>
    /// Returns false only when the column is absent. DBNull becomes an empty string and any other
    /// non-string cell becomes its ToString() text, both with true.
    /// </summary>
    protected bool TryParseString(String columnName, DataRow row, out String value) {
      if (row.Table.Columns.Contains(columnName)) {
        Object cellValue = row[columnName];
        if (cellValue is String) {
          value = (String)cellValue;
          return true;
        }
        else if (cellValue is DBNull) {
          value = String.Empty;
          return true;
        }
        else {
          value = cellValue.ToString();
          return true;
        }
      }

      value = String.Empty;
      return false;
    }

    /// <summary>
    /// The cell is read without checking that the column exists, so a missing column throws here
    /// instead of returning false. A string cell is tried against the exact format first, and
    /// anything else goes to TryParseDate.
    /// </summary>
    protected bool TryParseDateFormat(String columnName, DataRow row, string format, out DateTime date) {
      Object cellValue = row[columnName];
      if (cellValue is String) {
        bool parsed = DateTime.TryParseExact((String)cellValue, format, _Culture, DateTimeStyles.None, out date);
        if (parsed) return parsed;                
      }

      return TryParseDate(columnName, row, out date);
    }

    /// <summary>
    /// A string that parses as a number is read as an OLE Automation date, for example "44197"
    /// gives 1 January 2021. Other strings go through DateTime.TryParse in en-US, and DateTime
    /// cells are returned as they are. That numeric parse uses the current culture.
    /// </summary>
    protected bool TryParseDate(String columnName, DataRow row, out DateTime date) {
      if (row.Table.Columns.Contains(columnName)) {
        Object cellValue = row[columnName];
        if (cellValue is DateTime) {
          date = (DateTime)cellValue;
          return true;
        }
        else if (cellValue is String) {
          Double opDate = 0;
          // Try parsing OADate
          if (Double.TryParse((string)cellValue, out opDate)) {
            date = DateTime.FromOADate(opDate);
            return true;
          }
          else {
            return DateTime.TryParse((String)row[columnName], _Culture, DateTimeStyles.None, out date);
          }
        }
      }

      date = DateTime.MinValue;
      return false;
    }
  }
}
