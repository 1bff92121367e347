/*
 * Turns HTML account reports into a Statement. Portfolio tables give total equity, deposits,
 * withdrawals and currency conversion rates. Position tables give opening and closing FX spot
 * trades, swap cash transactions and current prices, and trade-log tables give stop and
 * take-profit orders. Each report is loaded with HtmlAgilityPack, its tables are collected by
 * FindTables, and ConvertHTMLTable keeps those whose rows have the expected number of cells. Call
 * order matters: portfolio rows must be read first because GetConversionRate looks up the rates
 * they add, and positions must precede the trade log because orders are kept only for position IDs
 * the positions step recorded. Parse problems go to the feedback service and the affected row is
 * skipped.
 */
using System;
using System.IO;
using HtmlAgilityPack;
using PriraTor.Plugin.Model;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using System.Data;
using System.Linq;
using PriraTor.Plugin.Import;
using System.Web;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;

namespace Dukascopy
{
    public class Importer
    {
        /// <summary>
        /// Picks which rows the portfolio processing methods keep: PAMM_Trader skips all undated
        /// cash rows, and only Regular and PAMM_Trader record total equity from dated rows.
        /// </summary>
        enum PortfolioStatementType
        {
            Regular,
            PAMM_Trader,
            PAMM_Client
        }

        /// <summary>
        /// Gives access to the database, feedback and currency rate services; set by ParseStreams
        /// or Initialize and needed before any Read or Process method runs.
        /// </summary>
        private ImportContext _Services;
        private Dictionary<DateTime, decimal> exchangeRates = new Dictionary<DateTime, decimal>();
        /// <summary>
        /// Result being filled; each ParseStreams call replaces it with a fresh instance, while
        /// ReadTestFile keeps adding to the current one.
        /// </summary>
        private Statement _Statement = new Statement();
        /// <summary>
        /// Matched as a substring, so any header that merely contains this word is taken as the
        /// commission column.
        /// </summary>
        private const string CommissionColumnName = "Commission";
        private Dictionary<string, List<Statement.ConversionRate>> _ConversionRateCache = new Dictionary<string, List<Statement.ConversionRate>>();
        Dictionary<int, List<string>> _PositionIDCache = new Dictionary<int, List<string>>();
        /// <summary>
        /// Lazy matches pull two '#'-prefixed digit runs out of the trade-log ID cell, the first as
        /// order ID and the second as position ID.
        /// </summary>
        private Regex positionIDPattern = new Regex(".*?\\#(?<orderID>\\d+).*?\\#(?<positionID>\\d+)");
        /// <summary>
        /// The greedy middle part means Price is whatever follows the last whitespace, so "SL bid
        /// &lt; 1.2345" gives Target "SL" and Price "1.2345".
        /// </summary>
        private Regex sltpPattern = new Regex("(?<Target>SL|TP).*\\s(?<Price>[0-9\\.]*)");
        /// <summary>
        /// Filled by ProcessPositionsStatement and read by ProcessTradeLogStatement to decide which
        /// orders are kept; neither ParseStreams overload clears it, so IDs carry over between
        /// calls.
        /// </summary>
        private Dictionary<string, string> _ValidPositionIDs = new Dictionary<string, string>();
        /// <summary>
        /// Numbers are parsed with '.' as decimal separator and ',' as group separator; spaces are
        /// stripped beforehand by the callers.
        /// </summary>
        private CultureInfo _Culture = new CultureInfo("en-US");

        /// <summary>
        /// Returns the statement built by the most recent ParseStreams call, or the one
        /// ReadTestFile has been adding to.
        /// </summary>
        public Statement Statement
        {
            get
            {
                return _Statement;
            }
        }

        /// <summary>
        /// Resets the per-run state, then reads the portfolio first so its conversion rates exist
        /// before positions are priced, then positions, then the optional trade log. In pamm mode
        /// the master stream is read as a 5-column trader statement and every client stream as a
        /// 9-column client statement.
        /// </summary>
        public Statement ParseStreams(ImportContext services, 
            Stream masterPortfolioStream,
            Stream[] clientPortfolioStreams,
            Stream positionsStream, 
            Stream tradelogStream,
            bool pamm)
        {
            _PositionIDCache.Clear();
            _ConversionRateCache.Clear();
            this._Services = services;
            _Statement = new Statement();
            // Base currency decides which rows need a conversion rate: amounts already in it get a
            // rate of one.
            _Statement.BaseCurrency = services.DatabaseService.GetBaseCurrency();

            if (pamm)
            {
                this.ReadPortfolioStatementPAMMTrader(ReadStream(masterPortfolioStream));

                foreach (var clientPortfolioStream in clientPortfolioStreams)
                {
                    this.ReadPortfolioStatementPAMMClient(ReadStream(clientPortfolioStream));
                }
            }
            else
            {
                this.ReadPortfolioStatement(ReadStream(masterPortfolioStream));
            }
            // A null or empty positions stream gives a null document, which ReadPositionsStatement
            // ignores.
            this.ReadPositionsStatement(ReadStream(positionsStream));
            if (tradelogStream != null)
            {
                this.ReadTradeLogStatement(ReadStream(tradelogStream));
            }
            return _Statement;
        }

        /// <summary>
        /// Same pipeline as the stream overload, but from HTML strings and always treating the
        /// portfolio as a regular statement; blank text turns into a null document.
        /// </summary>
        public Statement ParseStreams(ImportContext services,
           string masterPortfolioStream,
           string positionsStream,
           string tradelogStream)
        {
            _PositionIDCache.Clear();
            _ConversionRateCache.Clear();
            this._Services = services;
            _Statement = new Statement();
            _Statement.BaseCurrency = services.DatabaseService.GetBaseCurrency();
            this.ReadPortfolioStatement(ReadText(masterPortfolioStream));
            this.ReadPositionsStatement(ReadText(positionsStream));
            if (tradelogStream != null)
            {
                this.ReadTradeLogStatement(ReadText(tradelogStream));
            }
            return _Statement;
        }

        /// <summary>
        /// Only stores the services; ReadTestFile depends on this having been called, since it does
        /// not receive them itself.
        /// </summary>
        public void Initialize(ImportContext services)
        {
            this._Services = services;
        }

        private void CreateConversionRateCache()
        {
            foreach (var cr in _Statement.ConversionRates)
            {
                if (!_ConversionRateCache.ContainsKey(cr.Currency))
                {
                    _ConversionRateCache[cr.Currency] = new List<Statement.ConversionRate>();
                }
                _ConversionRateCache[cr.Currency].Add(cr);
            }
        }

        /// <summary>
        /// Parses one report file of the named kind ("Portfolio", "Positions" or "TradeLog") into
        /// the current statement without resetting it. Unlike ReadStream, it strips line breaks and
        /// HTML-decodes the whole text before loading it. Any other type string throws, and an
        /// empty file does nothing.
        /// </summary>
        public void ReadTestFile(string fileName, string type)
        {
            _Statement.BaseCurrency = _Services.DatabaseService.GetBaseCurrency();
            string s;
            using (StreamReader reader = new StreamReader(fileName))
            {
                s = reader.ReadToEnd();
            }
            if (s != string.Empty)
            {
                HtmlAgilityPack.HtmlDocument document = new HtmlDocument();
                string text = HttpUtility.HtmlDecode(s.Replace("\n", "").Replace("\r", ""));
                document.LoadHtml(text);

                if (type == "Portfolio")
                {
                    ReadPortfolioStatement(document);
                }
                else if (type == "Positions")
                {
                    ReadPositionsStatement(document);
                }
                else if (type == "TradeLog")
                {
                    this.ReadTradeLogStatement(document);
                }
                else
                {
                    throw new Exception("Unknown type");
                }
            }
        }

        /// <summary>
        /// Returns null for null or whitespace input, so callers get no document rather than an
        /// empty one.
        /// </summary>
        private HtmlDocument ReadText(string data)
        {
            if (!string.IsNullOrWhiteSpace(data))
            {
                HtmlDocument document = new HtmlDocument();
                // A bare "<" after "SL bid" would be read by the parser as the start of a tag, so
                // it is escaped as "&lt" first.
                document.LoadHtml(data.Replace("SL bid <", "SL bid &lt"));
                return document;
            }
            return null;
        }

        /// <summary>
        /// Copies the stream into memory and rewinds it before reading, so the source stream is
        /// read only once from its current position; empty content gives null.
        /// </summary>
        private HtmlDocument ReadStream(Stream stream)
        {
            string s;
            var memoryStream = new System.IO.MemoryStream();
            StreamHelper.CopyStream(stream, memoryStream);
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
            using (StreamReader reader = new StreamReader(memoryStream))
            {
                s = reader.ReadToEnd();
            }
            if (s != string.Empty)
            {
                HtmlAgilityPack.HtmlDocument document = new HtmlDocument();                
                document.LoadHtml(s.Replace("SL bid <", "SL bid &lt"));
                return document;
            }            
            return null;
        }

        /// <summary>
        /// Columns are named from the fixed list rather than from the table's own header row, so
        /// ProcessTradeLogStatement can rely on names such as Price1. Each 9-wide table found is
        /// processed in turn.
        /// </summary>
        private void ReadTradeLogStatement(HtmlDocument _WebBrowser)
        {
            List<HtmlNode> l = new List<HtmlNode>();
            DataTable data = null;
            FindTables(_WebBrowser.DocumentNode, l);
            List<string> t = new List<string>();
            t.Add("Date");
            t.Add("Time");
            t.Add("ID");
            t.Add("Side");
            t.Add("Trade");
            t.Add("Instrument");
            t.Add("Price1");
            t.Add("Price2");
            t.Add("State");
            
            foreach (HtmlNode n in l)
            {
                data = ConvertHTMLTable(n, 9, t);
                if (data != null)
                {
                    this.ProcessTradeLogStatement(data);
                }
            }
        }

        /// <summary>
        /// Every table is tried at the widths 17, 13 and 15, and every match is processed, unlike
        /// the portfolio readers, which keep only the last match.
        /// </summary>
        private void ReadPositionsStatement(HtmlDocument _WebBrowser)
        {
            if (_WebBrowser == null)
            {
                return;
            }
            List<HtmlNode> l = new List<HtmlNode>();
            DataTable data = null;
            FindTables(_WebBrowser.DocumentNode, l);
            foreach (HtmlNode n in l)
            {
                // Seventeen columns carry a separate swaps currency column; the 13 and 15 column
                // layouts put value and currency into one tab-separated cell.
                data = ConvertHTMLTable(n, 17);
                if (data != null)
                {
                    this.ProcessPositionsStatement(data);
                }
                data = ConvertHTMLTable(n, 13);
                if (data != null)
                {
                    this.ProcessPositionsStatement(data);
                }
                data = ConvertHTMLTable(n, 15);
                if (data != null)
                {
                    this.ProcessPositionsStatement(data);
                }
            }
        }

        /// <summary>
        /// The 9-column layout is tried first and the 6-column layout only if it fails. For each
        /// layout data keeps the last table that matches.
        /// </summary>
        private void ReadPortfolioStatement(HtmlDocument _WebBrowser)
        {
            List<HtmlNode> l = new List<HtmlNode>();
            DataTable data = null;
            // Only tables outside other tables are collected, since FindTables does not descend
            // into a table it has found.
            FindTables(_WebBrowser.DocumentNode, l);
            bool found = false;
            foreach (HtmlNode n in l)
            {
                data = ConvertHTMLTable(n, 9) ?? data;
            }
            if (data != null)
            { 
                ProcessPortfolioStatement(data, PortfolioStatementType.Regular);
                found = true;
            }

            if (!found)
            {
                // Reached only when no 9-wide table matched, so data starts this loop as null.
                foreach (HtmlNode n in l)
                {
                    data = ConvertHTMLTable(n, 6) ?? data;
                }
                if (data != null)
                {
                    ProcessPortfolioStatement6(data, PortfolioStatementType.Regular);
                    found = true;
                }
            }
            
            if (!found)
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParsePortfolioStatement, MessageType.Error);
            }
        }

        /// <summary>
        /// PAMM trader reports use a 5-column table. As in ReadPortfolioStatement, the last table
        /// that matches decides.
        /// </summary>
        private void ReadPortfolioStatementPAMMTrader(HtmlDocument _WebBrowser)
        {
            List<HtmlNode> l = new List<HtmlNode>();
            DataTable data = null;
            FindTables(_WebBrowser.DocumentNode, l);
            foreach (HtmlNode n in l)
            {
                data = ConvertHTMLTable(n, 5) ?? data;
            }
            if (data != null)
            {
                ProcessPortfolioStatement(data, PortfolioStatementType.PAMM_Trader);
            }
            else
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParsePortfolioStatement, MessageType.Error);
            }
        }

        /// <summary>
        /// Client statements use the same 9-column layout as regular ones, but
        /// ProcessPortfolioStatement records no total equity for them; several client calls add
        /// their cash rows to the same statement.
        /// </summary>
        private void ReadPortfolioStatementPAMMClient(HtmlDocument _WebBrowser)
        {
            List<HtmlNode> l = new List<HtmlNode>();
            DataTable data = null;
            FindTables(_WebBrowser.DocumentNode, l);
            foreach (HtmlNode n in l)
            {
                data = ConvertHTMLTable(n, 9) ?? data;
            }
            if (data != null)
            {
                this.ProcessPortfolioStatement(data, PortfolioStatementType.PAMM_Client);
            }
            else
            {
                _Services.FeedbackService.AddStatusText(SR.UnableToParsePortfolioStatement, MessageType.Error);
            }
        }

        /// <summary>
        /// Handles the 6-column portfolio layout, where amounts may carry their currency in the
        /// same cell. Dated rows set the current date and record the balance as total equity. The
        /// undated rows that follow are cash movements on that date and yield conversion rates,
        /// deposits and withdrawals.
        /// </summary>
        private void ProcessPortfolioStatement6(DataTable data, PortfolioStatementType statementType)
        {
            DateTime rowDate = DateTime.MinValue;
            foreach (DataRow row in data.Rows)
            {
                string Date = (string)row["Date"];
                string Description = (string)row["Description"];
                decimal Balance_Change = decimal.Zero;
                string Balance_Change_CCY = "USD";
                // The Balance Change cell is accepted either as a plain number, keeping the USD
                // default, or as "value<TAB>CCY" through ParseCurrency. The row is rejected only
                // if both forms fail on a non-blank cell.
                if (!string.IsNullOrWhiteSpace((string)row["Balance Change"]) && !decimal.TryParse(((string)row["Balance Change"]).Replace(" ", ""), NumberStyles.Any, _Culture, out Balance_Change) && !string.IsNullOrEmpty(((string)row["Balance Change"]).Replace(" ", "")) && !this.ParseCurrency((string)row["Balance Change"], out Balance_Change, out Balance_Change_CCY))
                {
                    _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseBalanceChange, (string)row["Balance Change"]), MessageType.Error);
                    continue;
                }
                decimal Balance_Change1 = decimal.Zero;
                string Balance_Change1_CCY;
                if (!string.IsNullOrWhiteSpace((string)row["Balance Change1"]) && !this.ParseCurrency((string)row["Balance Change1"], out Balance_Change1, out Balance_Change1_CCY))
                {
                    _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseBalanceChange, (string)row["Balance Change1"]), MessageType.Error);
                    continue;
                }
                decimal Balance = decimal.Zero;
                if (!string.IsNullOrWhiteSpace((string)row["Balance"]) && !this.ParseCurrency((string)row["Balance"], out Balance, out Balance_Change1_CCY))
                {
                    _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseBalanceField, (string)row["Balance"]), MessageType.Error);
                    continue;
                }
                // An undated row belongs to the last dated row above it, whose date is held in
                // rowDate.
                if (string.IsNullOrWhiteSpace(Date))
                {
                    if (statementType == PortfolioStatementType.PAMM_Trader)
                    {
                        continue;
                    }

                    decimal conversionRate;
                    if (Balance_Change_CCY != _Statement.BaseCurrency)
                    {
                        // A zero amount in a foreign currency gives no usable rate, so the row is
                        // dropped before the division.
                        if (Balance_Change == decimal.Zero)
                        {
                            continue;
                        }
                        // The rate is the base-currency amount over the foreign amount; for
                        // example 100 in the foreign column and 108.5 in Balance Change1 give
                        // 1.08500.
                        conversionRate = decimal.Round(Balance_Change1 / Balance_Change, 5);

                        _Statement.ConversionRates.Add(new Statement.ConversionRate(Balance_Change_CCY, rowDate, conversionRate));
                    }
                    else
                    {
                        conversionRate = decimal.One;
                    }

                    // Rows are classified only by the start of the description; rows that are
                    // neither deposits nor withdrawals still add their conversion rate but no cash
                    // transaction.
                    if (Description.StartsWith("Deposit"))
                    {
                        Statement.CashTransaction ct = new Statement.CashTransaction(rowDate, Balance_Change, CashTransactionType.Deposit, Description, Balance_Change_CCY, conversionRate);
                        _Statement.CashTransactions.Add(ct);
                    }
                    if (Description.StartsWith("Withdraw"))
                    {
                        Statement.CashTransaction ct = new Statement.CashTransaction(rowDate, Balance_Change, CashTransactionType.Withdraw, Description, Balance_Change_CCY, conversionRate);
                        _Statement.CashTransactions.Add(ct);
                    }
                }
                else
                {
                    // Only a date in dd.MM.yyyy format is accepted. A bad date is reported and the
                    // row is skipped, and rowDate keeps no valid value for the rows that follow.
                    if (!DateTime.TryParseExact(Date, "dd.MM.yyyy", _Culture, DateTimeStyles.None, out rowDate))
                    {
                        _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseDate, Date), MessageType.Error);
                        continue;
                    }
                    // PAMM client statements contribute cash rows only, so equity comes from the
                    // regular or trader statement alone.
                    if (statementType == PortfolioStatementType.PAMM_Trader || statementType == PortfolioStatementType.Regular)
                    {
                        Statement.DateAndValue tde = new Statement.DateAndValue(rowDate, Balance);
                        _Statement.TotalEquity.Add(tde);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the 9-column (and PAMM trader 5-column) portfolio layout, in which the currency
        /// sits in its own "Balance Change CCY" column. That column is created by ParseRow from a
        /// header cell spanning two columns. Otherwise the row logic matches
        /// ProcessPortfolioStatement6: dated rows set rowDate and record equity, undated rows add
        /// rates, deposits and withdrawals.
        /// </summary>
        private void ProcessPortfolioStatement(DataTable data, PortfolioStatementType statementType)
        {            
            DateTime rowDate = DateTime.MinValue;
            foreach (DataRow row in data.Rows)
            {
                string Date = (string)row["Date"];
                string Description = (string)row["Description"];
                decimal Balance_Change = decimal.Zero;
                // No default here: the currency is whatever text the CCY column holds, and it is
                // compared with the base currency exactly as written.
                string Balance_Change_CCY = (string)row["Balance Change CCY"];
                // Blank amount cells count as zero; only a non-blank cell that fails to parse
                // rejects the row.
                if (!string.IsNullOrWhiteSpace((string)row["Balance Change"]) && !decimal.TryParse(((string)row["Balance Change"]).Replace(" ", ""), NumberStyles.Any, _Culture, out Balance_Change))
                {
                    _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseBalanceChange, (string)row["Balance Change"]), MessageType.Error);
                    continue;
                }
                decimal Balance_Change1 = decimal.Zero;
                if (!string.IsNullOrWhiteSpace((string)row["Balance Change1"]) && !decimal.TryParse(((string)row["Balance Change1"]).Replace(" ", ""), NumberStyles.Any, _Culture, out Balance_Change1))
                {
                    _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseBalanceChange, (string)row["Balance Change1"]), MessageType.Error);
                    continue;
                }
                decimal Balance = decimal.Zero;
                if (!string.IsNullOrWhiteSpace((string)row["Balance"]) && !decimal.TryParse(((string)row["Balance"]).Replace(" ", ""), NumberStyles.Any, _Culture, out Balance))
                {
                    _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseBalanceField, (string)row["Balance"]), MessageType.Error);
                    continue;
                }
                if (string.IsNullOrWhiteSpace(Date))
                {
                    if (statementType == PortfolioStatementType.PAMM_Trader)
                    {
                        continue;
                    }

                    decimal conversionRate1;
                    if (Balance_Change_CCY != _Statement.BaseCurrency)
                    {
                        if (Balance_Change == decimal.Zero)
                        {
                            continue;
                        }
                        // Rate from the pair of amounts on the same row, rounded to five places,
                        // for example 250 foreign against 231.25 base gives 0.92500; it is dated
                        // with the last dated row.
                        decimal conversionRate = decimal.Round(Balance_Change1 / Balance_Change, 5);
                        _Statement.ConversionRates.Add(new Statement.ConversionRate(Balance_Change_CCY, rowDate, conversionRate));
                        conversionRate1 = conversionRate;
                    }
                    else
                    {
                        conversionRate1 = decimal.One;
                    }

                    if (Description.StartsWith("Deposit"))
                    {
                        Statement.CashTransaction ct = new Statement.CashTransaction(rowDate, Balance_Change, CashTransactionType.Deposit, Description, Balance_Change_CCY, conversionRate1);
                        _Statement.CashTransactions.Add(ct);
                    }
                    if (Description.StartsWith("Withdraw"))
                    {
                        Statement.CashTransaction ct = new Statement.CashTransaction(rowDate, Balance_Change, CashTransactionType.Withdraw, Description, Balance_Change_CCY, conversionRate1);
                        _Statement.CashTransactions.Add(ct);
                    }
                }
                else
                {
                    // Dates are day.month.year with no time; a failure is reported and rowDate
                    // keeps the parser's output for the rows that follow.
                    if (!DateTime.TryParseExact(Date, "dd.MM.yyyy", _Culture, DateTimeStyles.None, out rowDate))
                    {
                        _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseDate, Date), MessageType.Error);
                        continue;
                    }
                    if (statementType == PortfolioStatementType.PAMM_Trader || statementType == PortfolioStatementType.Regular)
                    {
                        Statement.DateAndValue tde = new Statement.DateAndValue(rowDate, Balance);
                        _Statement.TotalEquity.Add(tde);
                    }
                }
            }
        }

        /// <summary>
        /// Converts one positions table into trades. When column index 6 is "Current Price" the
        /// rows are open positions: each gives an opening trade with the full commission, a swap
        /// cash transaction if swaps are non-zero, and a current price. Otherwise the rows are
        /// closed positions: each gives an opening and a closing trade that share the commission,
        /// plus a swap cash transaction at the close.
        /// </summary>
        private void ProcessPositionsStatement(DataTable data)
        {
            string commissionColumn = GetCommissionColumn(data.Columns);
            // In the 13 and 15 column layouts the Swaps cell holds "value<TAB>CCY"; in the 17
            // column layout the currency has its own column.
            bool profile3 = data.Columns.Count == 13 || data.Columns.Count == 15;

            bool clientPortfolioStatement = false;
            if (data.Columns[6].ColumnName.Trim() == "Current Price")
            {
                clientPortfolioStatement = true;
            }

            foreach (DataRow row in data.Rows)
            {
                // The ID is recorded before any field is parsed, so it still counts as valid for
                // trade-log orders even if this row is skipped later.
                string uniqueTickerID = (string)row["Position ID"];
                if (!_ValidPositionIDs.ContainsKey(uniqueTickerID))
                {
                    _ValidPositionIDs[uniqueTickerID] = uniqueTickerID;
                }

                decimal Amount;
                if (!DecimalTryParse(row, "Amount", out Amount)) continue;
                decimal openPrice;
                if (!DecimalTryParse(row, "Open Price", out openPrice)) continue;
                string Swaps_CCY;
                string Swaps = (string)row["Swaps"];                
                decimal XSwaps = decimal.Zero;
                decimal Commission;
                DateTime openDate;
                string Instrument;

                if (profile3)
                {
                    // Exactly two tab-separated parts are required, for example "-1.25<TAB>USD";
                    // anything else skips the row with a warning.
                    string[] parts = Swaps.Split('\t');
                    if (parts.Count() != 2)
                    {
                        _Services.FeedbackService.AddStatusText("Unable to parse swaps: " + Swaps, MessageType.Warning);
                        continue;
                    }
                    Swaps_CCY = parts[1];
                    Swaps = parts[0];                    
                }
                else
                {
                    Swaps_CCY = (string)row["Swaps CCY"];
                }

                // A swaps or commission value that fails to parse drops the row without any
                // message; only a bad open date is reported, by DateTimeTryParse.
                if (decimal.TryParse(Swaps.Replace(" ", ""), NumberStyles.Any, _Culture, out XSwaps))
                {
                    if (decimal.TryParse(((string)row[commissionColumn]).Replace(" ", ""), NumberStyles.Any, _Culture, out Commission))
                    {
                        if (DateTimeTryParse(row, "Open Date", out openDate))
                        {
                            // The swaps currency is also the trade's currency, so a currency code
                            // without a matching culture stops the row.
                            if (Services.GetCultureInfoByISOCurrencySymbol(Swaps_CCY) == null)
                            {
                                _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseCurrency, Swaps_CCY), MessageType.Error);
                                continue;
                            }

                            Instrument = (string)row["Instrument"];
                            if (clientPortfolioStatement)
                            {
                                decimal conversionRate;
                                bool temporary;
                                // A rate found only by falling back sets temporary, which is
                                // copied onto the trade.
                                if (this.GetConversionRate(openDate, Swaps_CCY, out conversionRate, out temporary))
                                {
                                    // The open-date rate is stored on the statement before the
                                    // trade is added.
                                    _Statement.SetCurrencyRate(openDate, Swaps_CCY, conversionRate);
                                    Statement.Trade trade = new Statement.Trade(
                                     openDate,
                                     Instrument,
                                     Instrument,
                                     Amount,
                                     decimal.One,
                                     openPrice,
                                     Swaps_CCY,
                                     InstrumentType.FXSpot,
                                     "Dukascopy",
                                     Commission,
                                     "",
                                     uniqueTickerID + "_OPEN");
                                    trade.Temporary = temporary;

                                    _Statement.Trades.Add(trade);

                                    DateTime currentDate = DateTime.Now;
                                    decimal currentConversionRate;
                                    // Swaps and the current price are recorded only if the current
                                    // date parses and a rate exists for it; the opening trade has
                                    // already been added either way.
                                    if (DateTimeTryParse(row, "Current Date", out currentDate) && GetConversionRate(currentDate, Swaps_CCY, out currentConversionRate, out temporary))
                                    {
                                        // The swap transaction points back to the opening trade's
                                        // ticker and transaction IDs and carries a timestamp just
                                        // after the open.
                                        if (XSwaps != decimal.Zero)
                                        {
                                            Statement.CashTransaction ct = new Statement.CashTransaction(
                                                currentDate,
                                                XSwaps,
                                                CashTransactionType.SwapInOut,
                                                "",
                                                Swaps_CCY,
                                                currentConversionRate,
                                                true,
                                                trade.UniqueTickerID,
                                                openDate.AddTicks(10),
                                                trade.TransactionID);

                                            _Statement.CashTransactions.Add(ct);
                                        }

                                        decimal currentPrice;
                                        // Open positions get their latest price stored together
                                        // with the rate for the current date.
                                        if (DecimalTryParse(row, "Current Price", out currentPrice))
                                        {
                                            Statement.InstrumentPrice ip = new Statement.InstrumentPrice(currentDate, Instrument, Instrument, decimal.One, Swaps_CCY, InstrumentType.FXSpot, DateTime.MinValue, OptionType.None, decimal.Zero, uniqueTickerID, currentPrice, currentConversionRate, Instrument);
                                            _Statement.InstrumentPrices.Add(ip);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                decimal conversionRate;
                                bool temporary;
                                if (this.GetConversionRate(openDate, Swaps_CCY, out conversionRate, out temporary))
                                {
                                    decimal closePrice;
                                    // Closed positions need close price, close date and a
                                    // close-date rate; if any is missing nothing is added for the
                                    // row.
                                    if (DecimalTryParse(row, "Close Price", out closePrice))
                                    {                                  
                                        DateTime closeDate = DateTime.Now;
                                        if (DateTimeTryParse(row, "Close Date", out closeDate))
                                        {
                                            // This open-date rate is stored even when no
                                            // close-date rate is found later and neither trade is
                                            // added.
                                            _Statement.SetCurrencyRate(openDate, Swaps_CCY, conversionRate);

                                            // The commission is split evenly between the two legs,
                                            // for example 7.00 gives 3.50 on the open and 3.50 on
                                            // the close.
                                            Statement.Trade trade = new Statement.Trade(
                                                openDate,
                                                Instrument,
                                                Instrument,
                                                Amount,
                                                decimal.One,
                                                openPrice,
                                                Swaps_CCY,
                                                InstrumentType.FXSpot,
                                                "",
                                                Commission / 2,
                                                "",
                                                uniqueTickerID + "_OPEN");
                                            trade.Temporary = temporary;

                                            decimal closeConversionRate;
                                            // The opening trade is added only once the close-date
                                            // rate is known, so both legs are added or neither is.
                                            if (this.GetConversionRate(closeDate, Swaps_CCY, out closeConversionRate, out temporary))
                                            {
                                                _Statement.Trades.Add(trade);
                                                _Statement.SetCurrencyRate(closeDate, Swaps_CCY, closeConversionRate);

                                                // The closing leg uses the negated amount, for
                                                // example 10000 becomes -10000, and the same ticker
                                                // ID with "_CLOSE" in place of "_OPEN".
                                                Statement.Trade tradeClose = new Statement.Trade(
                                                    closeDate,
                                                    Instrument,
                                                    Instrument,
                                                    Amount * -1,
                                                    decimal.One,
                                                    closePrice,
                                                    Swaps_CCY,
                                                    InstrumentType.FXSpot,
                                                    "",
                                                    Commission / 2,
                                                    "",
                                                    uniqueTickerID + "_CLOSE");
                                                tradeClose.Temporary = temporary;
                                                tradeClose.OpenTransactionID = trade.TransactionID;
                                                _Statement.Trades.Add(tradeClose);

                                                // For closed positions the swap transaction is
                                                // always added, even when the swap amount is zero,
                                                // dated at the close and using the close-date rate.
                                                Statement.CashTransaction ct = new Statement.CashTransaction(
                                                    closeDate,
                                                    XSwaps,
                                                    CashTransactionType.SwapInOut,
                                                    "",
                                                    Swaps_CCY,
                                                    closeConversionRate,
                                                    false,
                                                    trade.UniqueTickerID,
                                                    trade.Date.AddTicks(1),
                                                    trade.TransactionID);
                                                _Statement.CashTransactions.Add(ct);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first column name containing CommissionColumnName, or an empty string when
        /// no column does.
        /// </summary>
        private string GetCommissionColumn(DataColumnCollection columns)
        {
            foreach (DataColumn col in columns)
            {
                if (col.ColumnName.Contains(CommissionColumnName))
                {
                    return col.ColumnName;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Turns trade-log rows into stop and take-profit orders. A row becomes an order only if
        /// its ID holds an order and a position number, its Trade amount parses, and its Price1
        /// cell starts an SL or TP entry with a readable price. Its position must also have
        /// appeared in a positions statement.
        /// </summary>
        private void ProcessTradeLogStatement(DataTable dataTable)
        {
            DateTime result;
            Match match;

            foreach (DataRow row in dataTable.Rows)
            {
                // Date and time come from separate cells and are joined with a space, for example
                // "05.03.2019" style dates plus "14:30:00".
                string Date_Time = (string)row["Date"] + " " + (string)row["Time"];
                if (!DateTime.TryParseExact(Date_Time, "dd.MM.yyyy HH:mm:ss", _Culture, DateTimeStyles.None, out result))
                {
                    _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseDateTime, Date_Time), MessageType.Error);
                    continue;
                }

                // An ID cell such as "Order #123 Position #456" gives orderID "123" and positionID
                // "456"; cells without two '#' numbers are skipped silently.
                match = positionIDPattern.Match((string)row["ID"]);
                if(match.Success)
                {
                    string positionID = match.Groups["positionID"].Value;
                    string orderID = match.Groups["orderID"].Value;

                    decimal trade;
                    if (!DecimalTryParse(row, "Trade", out trade)) continue;
                    // Amounts are stored signed: SELL rows are negated and every other side stays
                    // positive.
                    if ((string)row["Side"] == "SELL")
                    {
                        trade *= -1;
                    }

                    match = sltpPattern.Match((string)row["Price1"]);
                    if (match.Success)
                    {
                        Statement.Order.OrdrType type;
                        // SL entries become Stop_Limit orders and TP entries become Limit orders.
                        if (match.Groups["Target"].Value == "SL")
                        {
                            type = Statement.Order.OrdrType.Stop_Limit;
                        }
                        else
                        {
                            type = Statement.Order.OrdrType.Limit;
                        }

                        string priceText = match.Groups["Price"].Value;
                        decimal price = decimal.Zero;
                        // The Price group can be empty or malformed, for example with trailing
                        // whitespace, in which case the row is skipped with a warning.
                        if (!decimal.TryParse(priceText, NumberStyles.Any, _Culture, out price))
                        {
                            _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParsePrice, priceText), MessageType.Warning);
                            continue;
                        }
                        else
                        {
                            string inst = (string)row["Instrument"];
                            // The quote currency is taken as the instrument's last three
                            // characters, so "EUR/USD" gives "USD".
                            string quote = inst.Substring(inst.Length - 3);

                            if (_ValidPositionIDs.ContainsKey(positionID))
                            {
                                // The order is timestamped just after the log entry, never
                                // expires, and links to the opening trade through positionID +
                                // "_OPEN", the same ID form used for trades from the positions
                                // statement.
                                Statement.Order order = new Statement.Order(
                                    result.AddTicks(10),
                                    inst, 
                                    inst, 
                                    trade, 
                                    decimal.One, 
                                    quote, 
                                    InstrumentType.FXSpot, 
                                    "DUKASCOPY", 
                                    DateTime.MaxValue, 
                                    OptionType.None, 
                                    decimal.Zero, 
                                    orderID, 
                                    type, 
                                    price, 
                                    DateTime.MaxValue,
                                    positionID + "_OPEN");
                                _Statement.Orders.Add(order);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes all spaces before parsing with _Culture, so "1 000.50" parses as 1000.50; a
        /// failure is reported with the field name and the raw text.
        /// </summary>
        private bool DecimalTryParse(DataRow row, string fieldName, out decimal value)
        {
            if (!decimal.TryParse(((string)row[fieldName]).Replace(" ", ""), NumberStyles.Any, _Culture, out value))
            {
                _Services.FeedbackService.AddStatusText("Unable to parse " + fieldName + " field: " + (string)row[fieldName], MessageType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires the exact form day.month.year hours:minutes:seconds with 24-hour time; anything
        /// else is reported and returns false.
        /// </summary>
        private bool DateTimeTryParse(DataRow row, string fieldName, out DateTime value)
        {
            if(!DateTime.TryParseExact((string)row[fieldName], "dd.MM.yyyy HH:mm:ss", _Culture, DateTimeStyles.None, out value))
            {
                _Services.FeedbackService.AddStatusText("Unable to parse " + fieldName + " field: " + (string)row[fieldName], MessageType.Error);
                return false;
            }
            return true;
        }

        private bool ParseCurrencyE(DataRow row, string fieldName, out decimal value, out string currency)
        {
            if (!ParseCurrency((string)row[fieldName], out value, out currency))
            {
                _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToParseField, fieldName, (string)row[fieldName]), MessageType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits "value&lt;TAB&gt;CCY", for example "1 000.50\tEUR" gives 1000.50 and "EUR".
        /// Anything other than exactly two parts fails with USD as the currency. The number is
        /// parsed with _Culture.
        /// </summary>
        private bool ParseCurrency(string balance, out decimal value, out string currency)
        {
            value = decimal.Zero;
            currency = "USD";
            string[] parts = balance.Split('\t');
            if (parts.Count() != 2)
                return false;
            currency = parts[1].Replace(" ", "");
            return decimal.TryParse(parts[0].Replace(" ", ""), NumberStyles.Any, _Culture, out value);
        }

        /// <summary>
        /// Finds the conversion rate from currency to base currency for a timestamp. The base
        /// currency always gives one. Times at or after 21:00 in summer or 22:00 otherwise count
        /// toward the next day, so 21:30 in summer uses the next day while 21:30 in winter keeps
        /// the same day. A rate on that exact day is used first; otherwise the previous business
        /// day is tried and temporary is set.
        /// </summary>
        private bool GetConversionRate(DateTime xdate, string currency, out decimal conversionRate, out bool temporary)
        {
            temporary = false;
            if (currency == _Statement.BaseCurrency)
            {
                conversionRate = decimal.One;
                return true;
            }
            DateTime iDate = xdate;

            int offset;
            if(this.IsDayLightSavingAtSwiss(xdate))
            {
                offset = 21;
            }else
            {
                offset = 22;
            }

            if (iDate.Hour >= offset)
            {
                iDate = xdate.AddDays(1);
            }

            foreach (Statement.ConversionRate it in _Statement.ConversionRates)
            {
                if (it.Currency == currency && it.Date.Year == iDate.Year && it.Date.Month == iDate.Month && it.Date.Day == iDate.Day)
                {
                    conversionRate = it.Value;
                    return true;
                }
            }
            temporary = true;
            // Monday falls back three days to Friday; every other day falls back one day.
            if (iDate.DayOfWeek == DayOfWeek.Monday)
            {
                iDate = iDate.AddDays(-3);
            }else
            {
                iDate = iDate.AddDays(-1);
            }
            foreach (Statement.ConversionRate it in _Statement.ConversionRates)
            {
                if (it.Currency == currency && it.Date.Year == iDate.Year && it.Date.Month == iDate.Month && it.Date.Day == iDate.Day)
                {
                    conversionRate = it.Value;
                    return true;
                }
            }
            // As a last resort the rate service is asked for the rate at the current time rather
            // than at xdate; a result of exactly one is taken as not found and the call fails.
            conversionRate = _Services.CurrencyRateService.GetCurrencyRate(DateTime.Now, currency, _Statement.BaseCurrency).Value;
            if (conversionRate == decimal.One)
            {
                _Services.FeedbackService.AddStatusText(string.Format(SR.UnableToFindConversionRate, currency, iDate), MessageType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Summer time is taken to run from the last Sunday of March to the last Sunday of
        /// October, both at midnight and both excluded. The date is compared without any
        /// time zone conversion.
        /// </summary>
        private bool IsDayLightSavingAtSwiss(DateTime date)
        {
            // Steps back from the 31st to that month's last Sunday; if the 31st is a Wednesday, it
            // moves back three days.
            DateTime sectionOne = new DateTime(date.Year, 3, 31, 0, 0, 0);
            while(sectionOne.DayOfWeek != DayOfWeek.Sunday)
            {
                sectionOne = sectionOne.AddDays(-1);
            }
            DateTime sectionTwo = new DateTime(date.Year, 10, 31, 0, 0, 0);
            while (sectionTwo.DayOfWeek != DayOfWeek.Sunday)
            {
                sectionTwo = sectionTwo.AddDays(-1);
            }
            if(sectionOne < date && date < sectionTwo)
            {
                return true;
            }
            return false;
        }

        private void GetDayLightDaysForAYear(int year)
        {
            DateTime sectionOne = new DateTime(year, 4, 1, 0, 0, 0);
            while (sectionOne.DayOfWeek == DayOfWeek.Sunday)
            {
                sectionOne = sectionOne.AddDays(-1);
            }
            DateTime sectionTwo = new DateTime(year, 11, 1, 0, 0, 0);
            while (sectionTwo.DayOfWeek == DayOfWeek.Sunday)
            {
                sectionTwo = sectionTwo.AddDays(-1);
            }
        }

        /// <summary>
        /// Depth-first walk over the node, its children and its following siblings. A table node is
        /// added and then only its siblings are searched, so tables nested inside a found table are
        /// never collected.
        /// </summary>
        internal static void FindTables(HtmlNode node, List<HtmlNode> result)
        {
            if (node.Name == "table")
            {
                result.Add(node);
                if (node.NextSibling != null)
                    Importer.FindTables(node.NextSibling, result);
                return;
            }
            if (node.FirstChild != null)
                Importer.FindTables(node.FirstChild, result);
            if (node.NextSibling != null)
                Importer.FindTables(node.NextSibling, result);
        }

        private DataTable ConvertHTMLTable(HtmlNode table, int count)
        {
            return ConvertHTMLTable(table, count, null);
        }

        /// <summary>
        /// Builds a string table from the rows of exactly count cells; rows of any other width are
        /// ignored. The first matching row is used only to create the columns, from header if given
        /// or else from its own trimmed cell texts. That first row is never added as data, even
        /// when header is supplied. Rows nested through ParseRow's next chain are read as well, but
        /// only once the table exists.
        /// </summary>
        private DataTable ConvertHTMLTable(HtmlNode table, int count, List<string> header)
        {
            DataTable result = null;
            foreach (HtmlNode row in table.ChildNodes)
            {
                HtmlNode next;
                List<string> values = this.ParseRow(row, out next);
                if (values.Count == count)
                {
                    if (result == null)
                    {
                        result = new DataTable();
                        if (header != null)
                        {
                            foreach (string headerPart in header.Select(x => x.Trim()))
                            {
                                result.Columns.Add(headerPart, typeof(string));
                            }
                        }
                        else
                        {
                            foreach (string columnName in values.Select(x => x.Trim()))
                            {
                                // A repeated header name gets "1" appended, so a second "Balance
                                // Change" column becomes "Balance Change1", the name the portfolio
                                // processors read.
                                if (result.Columns.Contains(columnName))
                                {
                                    result.Columns.Add(columnName + "1", typeof(string));
                                }
                                else
                                {
                                    result.Columns.Add(columnName, typeof(string));
                                }
                            }
                        }
                    }
                    else
                    {
                        result.Rows.Add(values.ToArray());
                    }
                }
                // Follows nested tr elements, one level per step, adding those of the right width
                // as data rows.
                while (next != null && result != null)
                {
                    HtmlNode nestedRow = next;
                    values = this.ParseRow(nestedRow, out next);
                    if (values.Count == count)
                    {
                        result.Rows.Add(values.ToArray());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Collects the cell texts of one row, HTML-decoded and without line breaks. It reports
        /// through next a trailing nested tr for the caller to follow.
        /// </summary>
        private List<string> ParseRow(HtmlNode node, out HtmlNode next)
        {
            List<string> result = new List<string>();

            foreach (var child in node.ChildNodes)
            {
                // A child with several child nodes that is not a row contributes the text of its
                // first child node (the second when that is a link), then its own cells through
                // recursion.
                if (child.ChildNodes.Count > 1 && child.Name != "tr")
                {
                    if (child.ChildNodes.Count > 2 && child.ChildNodes[1].Name.ToLower() == "a")
                    {
                        result.Add(HttpUtility.HtmlDecode(child.ChildNodes[1].InnerText).Replace("\n", "").Replace("\r", ""));
                        result.AddRange(this.ParseRow(child, out var next1));
                    }
                    else
                    {
                        result.Add(HttpUtility.HtmlDecode(child.ChildNodes[0].InnerText).Replace("\n", "").Replace("\r", ""));
                        result.AddRange(this.ParseRow(child, out var next1));
                    }
                }
                else
                {
                    if (child.Name == "td")
                    {
                        result.Add(HttpUtility.HtmlDecode(child.InnerText).Replace("\n", "").Replace("\r", ""));
                        // A header cell spanning two columns adds a second cell named from its
                        // text plus " CCY", which produces the "Balance Change CCY" column.
                        if (child.Attributes.Count == 1 && child.Attributes.Contains("colspan") && child.Attributes[0].Value == "2")
                        {
                            result.Add(string.Format("{0} {1}", child.InnerText, "CCY"));
                        }
                    }
                }
            }

            if (node.LastChild != null && node.LastChild.Name == "tr")
            {
                next = node.LastChild;
            }
            else
            {
                next = null;
            }
            return result;
        }
    }
}
