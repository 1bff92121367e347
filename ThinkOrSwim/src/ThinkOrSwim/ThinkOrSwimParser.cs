/*
 * Reads a brokerage account-statement CSV section by section and turns it into a Statement holding
 * trades, cash transactions, instrument prices, settled futures, stop orders and total equity.
 * ParseFile opens the file and passes the reader to ParseRawData, a line-driven state machine that
 * switches state on section title lines and parses each data row into a small record class
 * collected in a RawData object. ProcessRawData then runs in a fixed order: commissions, notes and
 * reference ids from trade cash rows are first spread onto the parsed trade rows, and only then
 * are trades and the other records converted into Statement entries. Futures contract sizes,
 * exchanges and expiry rules come from an embedded CSV table that is loaded on first use and kept
 * in static state shared by every parser instance. Most per-line failures are wrapped as
 * ThinkOrSwimException and reported through the import feedback service, and the import goes on
 * with the next line.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Reflection;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Common;
using PriraTor.Common.Feedback;

#endregion

namespace ThinkOrSwim
{
    /// <summary>
    /// Each instance carries FromTDA, the two option flags and the trade-history column map, and
    /// that map survives between files. A caller sets UseOptionCode and CashBalanceToTotalEquityTag
    /// before calling ParseFile, because both are read while the statement is built.
    /// </summary>
    public class ThinkOrSwimParser
    {
        #region ThinkOrSwimParser Class

        /// <summary>
        /// Section of the statement the reader is in, set when a section title line is seen. The
        /// two *Header values last for exactly one non-empty line, which is read as column names
        /// before the state moves on to the matching data state. Unknown, Forex,
        /// ForexAccountSummary, Others and InConversion have no row handler, so rows in those
        /// sections are ignored.
        /// </summary>
        private enum State
        {
            Unknown = 0,
            CashBalance,
            OrderHistory,
            TradeHistory,
            Options,
            ProfitAndLosses,
            Equities,
            Futures,
            Forex,
            ForexAccountSummary,
            AccountSummary,
            Others,
            CashBalanceHeader,
            OrderHistoryHeader,
            TradehistoryHeader,
            InConversion
        }

        /// <summary>
        /// Wraps every parse failure with the offending line in its message, so ParseRawData and
        /// the Process methods can report it and go on to the next row.
        /// </summary>
        public class ThinkOrSwimException : Exception
        {
            public ThinkOrSwimException(string message)
                : base(message)
            {
            }

            public ThinkOrSwimException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }

        /// <summary>
        /// Chooses between two column layouts of the same export. In CashBalance it selects the
        /// exact date format and the absence of fee and reference columns, and in the positional
        /// fallback of OrderHistory it shifts every column after the fourth by one.
        /// </summary>
        private bool FromTDA { get; set; }

        /// <summary>
        /// Maps trade-history column names to token indexes. It starts empty, so
        /// TradeHistory.ParseLine uses its fixed default indexes until a row containing "Exec
        /// Time," replaces the map, and the replacement stays for all later rows, including those
        /// of a later file parsed by the same instance.
        /// </summary>
        private Dictionary<string, int> _TradeHistoryFieldPosition = new Dictionary<string, int>();

        /// <summary>
        /// Pulls the futures ticker and settlement price from a cash-settlement description: for "
        /// Cash Settled Future /ESH1 @ 1300.00" the ticker group is "/ESH1" and the price group is
        /// "1300.00". Whitespace is required right before the slash and on both sides of the @.
        /// </summary>
        private Regex _CashSettledFuture =
            new Regex(@"(.*?)\s(?<ticker>/.*?)\s+@\s+(?<price>[0-9.,]+)");

        /// <summary>
        /// Pulls a futures ticker and mark price from an adjustment description: in "... /ESH1 mark
        /// at 1310.25" the lazy ticker group stops at the whitespace before "mark", and the price
        /// group starts at the first digit, comma or dot after it, giving "1310.25".
        /// </summary>
        private Regex _FuturesPrice = new Regex(@"(?<ticker>/.*?)\s+mark.*?(?<price>[0-9.,]+)");
        
        /// <summary>
        /// One row of the cash balance section; all values are fixed by the constructor and the raw
        /// line is kept so later errors can quote it.
        /// </summary>
        public class CashBalance
        {
            #region BType enum

            /// <summary>
            /// Member names must equal the TYPE column text exactly, since Enum.Parse is called
            /// without ignoreCase; any other text becomes UNKNOWN. Numbering starts at 1, so the
            /// default value 0 is no member.
            /// </summary>
            public enum BType
            {
                BAL = 1,
                TRD = 2,
                FND = 3,
                ADJ = 4,
                SFEE = 5,
                UNKNOWN = 6
            }

            #endregion

            public CashBalance(DateTime date, BType type, string referenceID, string description, decimal fees, decimal commission
                , decimal amount, decimal balance, string line)
            {
                Date = date;
                Type = type;
                ReferenceId = referenceID;
                Description = description;
                Fees = fees;
                Commission = commission;
                Amount = amount;
                Balance = balance;
                Line = line;
            }

            public DateTime Date { get; private set; }
            public BType Type { get; private set; }
            public string ReferenceId { get; private set; }
            public string Description { get; private set; }
            public decimal Fees { get; private set; }
            public decimal Commission { get; private set; }
            public decimal Amount { get; private set; }
            public decimal Balance { get; private set; }
            public string Line { get; private set; }

            /// <summary>
            /// Builds a row from the column map that ParseHeader produced from the section's header
            /// line; a column name missing from that map throws KeyNotFoundException, which ends up
            /// wrapped as ThinkOrSwimException like every other parse failure here.
            /// </summary>
            public static CashBalance ParseLine(string line, bool isFromTDA, Dictionary<string, int> header, CultureInfo culture )
            {
                var tokens = Utils.Split(line, ',');
                if (isFromTDA)
                {
                    // The FromTDA layout needs at least eight tokens; shorter rows are rejected
                    // before any column lookup.
                    if (tokens.Length > 7)
                    {
                        try
                        {
                            var dateTime = tokens[header["DATE"]] + " " + tokens[header["TIME"]];
                            // Date and time are joined and must match the pattern exactly, with
                            // 24-hour time, for example "3/4/11 14:05:00"; a single-digit hour
                            // without a leading zero does not match and throws.
                            var date = DateTime.ParseExact(dateTime, "M/d/yy HH:mm:ss", culture);
                            BType type;
                            try
                            {
                                type = (BType)Enum.Parse(typeof(BType), tokens[header["TYPE"]]);
                            }
                            catch
                            {
                                // A TYPE cell that names no BType member keeps the row as UNKNOWN
                                // instead of rejecting it, so the row is stored but ignored by
                                // every later step that switches on the type.
                                type = BType.UNKNOWN;
                            }
                            var commission = (decimal)0;
                            // Blank numeric cells count as zero; a non-blank cell that does not
                            // parse in the given culture throws and rejects the whole row.
                            if (tokens[header["COMMISSIONS"]] != string.Empty)
                            {
                                commission = decimal.Parse(tokens[header["COMMISSIONS"]], culture);
                            }
                            var amount = (decimal)0;
                            if (tokens[header["AMOUNT"]] != string.Empty)
                            {
                                amount = decimal.Parse(tokens[header["AMOUNT"]], culture);
                            }
                            var balance = (decimal)0;
                            if (tokens[header["BALANCE"]] != string.Empty)
                            {
                                balance = decimal.Parse(tokens[header["BALANCE"]], culture);
                            }
                            // This layout has no fee or reference column, so Fees is zero and
                            // ReferenceId is empty for every row.
                            var balanceObject = new ThinkOrSwimParser.CashBalance(date, type, "", tokens[header["DESCRIPTION"]],
                                0, commission, amount, balance,
                                line);
                            return balanceObject;
                        }
                        catch (Exception e)
                        {
                            throw new ThinkOrSwimParser.ThinkOrSwimException("Unable to parse line: " + line, e);
                        }
                    }
                    else
                    {
                        throw new ThinkOrSwimParser.ThinkOrSwimException("Unable to parse line: " + line);
                    }
                }
                else
                {                    
                    // The other layout needs at least nine tokens, because it also reads the FEES
                    // and REF # columns.
                    if (tokens.Length > 8)
                    {
                        try
                        {
                            var dateTime = tokens[header["DATE"]] + " " + tokens[header["TIME"]];
                            var date = DateTime.Now;
                            // The date text is tried first with the current thread culture and
                            // only then with the statement culture; if both fail, DateTime.Parse
                            // throws and the row is rejected.
                            if (!DateTime.TryParse(dateTime, out date))
                            {
                                date = DateTime.Parse(dateTime, culture);
                            }
                            BType type;
                            try
                            {
                                type = (BType)Enum.Parse(typeof(BType), tokens[header["TYPE"]]);
                            }
                            catch
                            {
                                type = BType.UNKNOWN;
                            }
                            var fees = (decimal)0;
                            if (tokens[header["FEES"]] != string.Empty)
                            {
                                fees = decimal.Parse(tokens[header["FEES"]], culture);
                            }
                            var commission = (decimal)0;
                            if (tokens[header["COMMISSIONS"]] != string.Empty)
                            {
                                commission = decimal.Parse(tokens[header["COMMISSIONS"]], culture);
                            }
                            var amount = (decimal)0;
                            if (tokens[header["AMOUNT"]] != string.Empty)
                            {
                                amount = decimal.Parse(tokens[header["AMOUNT"]], culture);
                            }
                            var balance = (decimal)0;
                            // A balance of "N/A" is stored as zero, as a blank cell is.
                            if (tokens[header["BALANCE"]] != string.Empty && tokens[header["BALANCE"]] != "N/A")
                            {
                                balance = decimal.Parse(tokens[header["BALANCE"]], culture);
                            }
                            // REF # becomes the row's ReferenceId, which
                            // SetCommissionAndReferenceID later copies onto the matching trade
                            // rows.
                            var balanceObject = new ThinkOrSwimParser.CashBalance(date, type, tokens[header["REF #"]], tokens[header["DESCRIPTION"]],
                                fees, commission, amount, balance,
                                line);
                            return balanceObject;
                        }
                        catch (Exception e)
                        {
                            throw new ThinkOrSwimParser.ThinkOrSwimException("Unable to parse line: " + line, e);
                        }
                    }
                    else
                    {
                        throw new ThinkOrSwimParser.ThinkOrSwimException("Unable to parse line: " + line);
                    }
                }
                
            }
        }

        /// <summary>
        /// One fill from the trade history section. Parsed fields are fixed after construction;
        /// Commission, ReferenceID and Note start empty and are filled later by
        /// SetCommissionAndReferenceID.
        /// </summary>
        public class TradeHistory
        {
            private string _Type;
            /// <summary>
            /// Holds the parsed net price; no member of this class reads it.
            /// </summary>
            private decimal _NetPrice;

            public TradeHistory(string tag, DateTime date, string spread, string side, decimal quantity
                                , string ticker, DateTime expirationDate, decimal strike, string type, decimal price, decimal netPrice
                , string line)
            {
                Tag = tag;
                Date = date;
                Spread = spread;
                Side = side;
                Quantity = quantity;
                Ticker = ticker;
                ExpirationDate = expirationDate;
                Strike = strike;
                _Type = type;
                Price = price;
                _NetPrice = netPrice;
                Line = line;
            }

            public string Tag { get; private set; }
            public DateTime Date { get; private set; }
            public string Spread { get; private set; }
            public string Side { get; private set; }
            public decimal Quantity { get; private set; }
            public string Ticker { get; private set; }
            public DateTime ExpirationDate { get; private set; }
            public string Line { get; private set; }
            /// <summary>
            /// Updated with +=, so a trade row matched by several TRD cash rows on the same
            /// timestamp collects the sum of all their charges.
            /// </summary>
            public decimal Commission { get; set; }
            public string ReferenceID { get; set; }
            public string Note { get; set; }
            public decimal Price { get; private set; }

            /// <summary>
            /// Maps the raw type text to a trade type. CALL or PUT on a ticker starting with "/" is
            /// a future option, so "/ESH1" with CALL gives FutureOption while "AAPL" with CALL
            /// gives Option; any text not listed falls back to Stock.
            /// </summary>
            public InstrumentType Type
            {
                get
                {
                    if (_Type == "CALL" || _Type == "PUT")
                    {
                        if (Ticker.StartsWith("/"))
                        {
                            return InstrumentType.FutureOption;
                        }
                        else
                        {
                            return InstrumentType.Option;
                        }
                    }
                    else if (_Type == "FUTURE")
                    {
                        return InstrumentType.Future;
                    }
                    else if (_Type == "STOCK")
                    {
                        return InstrumentType.Stock;
                    }
                    else if (_Type == "FOREX")
                    {
                        return InstrumentType.Currency;
                    }
                    else
                    {
                        return InstrumentType.Stock;
                    }
                }
            }

            /// <summary>
            /// Only CALL and PUT yield an option type; everything else, futures included, gives NA.
            /// GetOptionCode depends on this to tell calls from puts.
            /// </summary>
            public OptionType OptionType
            {
                get
                {
                    if (_Type == "CALL")
                    {
                        return OptionType.Call;
                    }
                    else if (_Type == "PUT")
                    {
                        return OptionType.Put;
                    }
                    else
                    {
                        return OptionType.NA;
                    }
                }
            }

            public decimal Strike { get; private set; }

            /// <summary>
            /// Every field has a fixed default token index that the header map overrides when it
            /// has that column name. previousElement is the row parsed just before, which supplies
            /// values for legs whose time cell is blank. All failures are wrapped with the line.
            /// </summary>
            public static TradeHistory ParseLine(string line, TradeHistory previousElement, Dictionary<string, int> fieldPositions, bool isFromTDA, CultureInfo _Culture)
            {
                var tokens = Utils.Split(line, ',');
                try
                {
                    var date = DateTime.MinValue;
                    // Default position used when no header row has been seen; the same pattern
                    // repeats for each field below.
                    var spread = tokens[2];
                    var fieldPos = 0;
                    if (fieldPositions.TryGetValue("Spread", out fieldPos))
                    {
                        spread = tokens[fieldPos];
                    }
                    var tradeDate = tokens[1];
                    if (fieldPositions.TryGetValue("Exec Time", out fieldPos))
                    {
                        tradeDate = tokens[fieldPos];
                    }
                    // A blank execution time marks a further leg of the same order, so it takes
                    // the previous row's date and spread. The identical timestamp is what lets
                    // SetCommissionAndReferenceID group the legs with one cash row.
                    if (string.IsNullOrEmpty(tradeDate))
                    {
                        date = previousElement.Date;
                        spread = previousElement.Spread;
                    }
                    else if (!DateTime.TryParse(tradeDate, out date))
                    {
                        date = DateTime.Parse(tradeDate, _Culture);
                    }
                    var quantity = (decimal)0;
                    var qty = tokens[4];
                    if (fieldPositions.TryGetValue("Qty", out fieldPos))
                    {
                        qty = tokens[fieldPos];
                    }
                    // Quantity must parse and may carry a sign; the commission split later uses
                    // its absolute value.
                    quantity = decimal.Parse(qty, _Culture);
                    var expirationDate = DateTime.MinValue;
                    var exp = tokens[6];
                    if (fieldPositions.TryGetValue("Exp", out fieldPos))
                    {
                        exp = tokens[fieldPos];
                    }
                    if (exp != string.Empty)
                    {
                        // An expiry text that GetExpirationDateUsOption cannot read gives
                        // DateTime.MinValue rather than an error; a blank cell leaves MinValue as
                        // well.
                        expirationDate = Utils.GetExpirationDateUsOption(exp, _Culture);
                    }
                    var strike = (decimal)0;
                    var strikeToken = tokens[7];
                    if (fieldPositions.TryGetValue("Strike", out fieldPos))
                    {
                        strikeToken = tokens[fieldPos];
                    }
                    if (strikeToken != string.Empty)
                    {
                        strike = decimal.Parse(strikeToken, _Culture);
                    }
                    var price = (decimal)0;
                    var priceToken = string.Empty;
                    // The default price position only exists when the row has at least ten tokens;
                    // otherwise the price stays zero unless the header map names a Price column.
                    if (tokens.Length >= 10)
                    {
                        priceToken = tokens[9];
                    }
                    if (fieldPositions.TryGetValue("Price", out fieldPos))
                    {
                        priceToken = tokens[fieldPos];
                    }
                    if (priceToken != string.Empty)
                    {
                        // A price containing an apostrophe is quoted in 32nds and converted by
                        // CalculateBondPrice, so "98'16" becomes 98.5.
                        if (priceToken.Contains("'"))
                        {
                            price = Utils.CalculateBondPrice(priceToken, 32);
                        }
                        else
                        {
                            price = decimal.Parse(priceToken, _Culture);
                        }
                    }
                    var netPrice = (decimal)0;
                    var netPriceToken = "";
                    // The default net price position is token 10 when present, else token 9, so on
                    // a ten-token row price and net price read the same cell.
                    if (tokens.Length > 10)
                    {
                        netPriceToken = tokens[10];
                    }
                    else if (tokens.Length > 9)
                    {
                        netPriceToken = tokens[9];
                    }
                    if (fieldPositions.TryGetValue("Net Price", out fieldPos))
                    {
                        netPriceToken = tokens[fieldPos];
                    }
                    // A net price that fails to parse is left at zero without rejecting the row,
                    // unlike the price above.
                    try
                    {
                        if (netPriceToken != string.Empty)
                        {
                            if (netPriceToken.Contains("'"))
                            {
                                netPrice = Utils.CalculateBondPrice(netPriceToken, 32);
                            }
                            else
                            {
                                netPrice = decimal.Parse(netPriceToken, _Culture);
                            }
                        }
                    }
                    catch
                    {
                    }
                    var side = tokens[3];
                    if (fieldPositions.TryGetValue("Side", out fieldPos))
                    {
                        side = tokens[fieldPos];
                    }
                    var ticker = tokens[5];
                    if (fieldPositions.TryGetValue("Symbol", out fieldPos))
                    {
                        ticker = tokens[fieldPos];
                    }
                    var type = tokens[8];
                    if (fieldPositions.TryGetValue("Type", out fieldPos))
                    {
                        type = tokens[fieldPos];
                    }
                    // The tag is always empty for rows built here.
                    return new TradeHistory(string.Empty, date, spread, side, quantity, ticker, expirationDate,
                                            strike, type, price, netPrice, line);
                }
                catch (Exception e)
                {
                    throw new ThinkOrSwimException("Unable to parse line: " + line, e);
                }
            }

        }

        /// <summary>
        /// One row of the profit and loss section; only the ticker and description are filled, and
        /// GetDescription uses them to name trades.
        /// </summary>
        public class ProfitsAndLosses
        {
            private decimal _PLOpen;
            private decimal _PLDay;
            private decimal _PLYTD;
            private decimal _BPEffect;
            private decimal _MarkValue;

            private ProfitsAndLosses(string ticker, string description)
            {
                Ticker = ticker;
                Description = description;
            }

            private ProfitsAndLosses(string ticker, string description, decimal plOpen, decimal plDay, decimal plYTD
                                     , decimal bpEffect, decimal marketValue)
            {
                Ticker = ticker;
                Description = description;
                _PLOpen = plOpen;
                _PLDay = plDay;
                _PLYTD = plYTD;
                _BPEffect = bpEffect;
                _MarkValue = marketValue;
            }

            /// <summary>
            /// Rows with fewer than two tokens return null, which ParseRawData skips.
            /// </summary>
            public static ProfitsAndLosses ParseLine(string line)
            {
                var tokens = Utils.Split(line, ',');
                if (tokens.Length >= 2)
                {
                    return new ProfitsAndLosses(tokens[0], tokens[1]);
                }
                return null;
            }

            public string Ticker { get; private set; }

            public string Description { get; private set; }
        }

        /// <summary>
        /// One open option position. The constructor without a market price leaves _MarketPrice at
        /// its -1 default.
        /// </summary>
        public class Options
        {
            /// <summary>
            /// -1 marks a row without a mark column.
            /// </summary>
            private decimal _MarketPrice = -1;
            private OptionType _Type;

            private Options(string ticker, string optionCode, DateTime expirationDate, decimal strike, OptionType type
                            , decimal quantity, decimal tradePrice, string line)
            {
                Ticker = ticker;
                OptionsCode = optionCode;
                ExpirationDate = expirationDate;
                Strike = strike;
                _Type = type;
                Quantity = quantity;
                TradePrice = tradePrice;
                Line = line;
            }

            private Options(string ticker, string optionCode, DateTime expirationDate, decimal strike, OptionType type
                            , decimal quantity, decimal tradePrice, string line, decimal marketPrice)
                : this(ticker, optionCode, expirationDate, strike, type, quantity, tradePrice, line)
            {
                _MarketPrice = marketPrice;
            }

            /// <summary>
            /// Token layout: 0 ticker, 1 option code, 2 expiry text, 3 strike, 4 CALL or PUT, 5
            /// quantity, 6 trade price and, on nine-token rows, 7 mark price. Any other token count
            /// returns null, so the row is dropped silently.
            /// </summary>
            public static Options ParseLine(string line, CultureInfo culture)
            {
                var tokens = Utils.Split(line, ',');
                // A row whose first cell is blank returns null before the token count is checked.
                if (tokens[0] == string.Empty)
                {
                    //Empty line
                    return null;
                }
                if (tokens.Length == 7)
                {
                    OptionType type = OptionType.NA;
                    // Type text other than CALL or PUT keeps the position with OptType.NA.
                    if (tokens[4] == "CALL")
                    {
                        type = OptionType.Call;
                    }
                    else if (tokens[4] == "PUT")
                    {
                        type = OptionType.Put;
                    }
                    return new Options(tokens[0], tokens[1], Utils.GetExpirationDateUsOption(tokens[2], culture), decimal.Parse(tokens[3], culture), type
                                       , decimal.Parse(tokens[5], culture)
                                       , decimal.Parse(tokens[6], culture)
                                       , line);
                }
                // On nine-token rows token 8 is read by nothing.
                if (tokens.Length == 9)
                {
                    OptionType type = OptionType.NA;
                    if (tokens[4] == "CALL")
                    {
                        type = OptionType.Call;
                    }
                    else if (tokens[4] == "PUT")
                    {
                        type = OptionType.Put;
                    }
                    return new Options(tokens[0], tokens[1], Utils.GetExpirationDateUsOption(tokens[2], culture), decimal.Parse(tokens[3], culture)
                                       , type
                                       , decimal.Parse(tokens[5], culture)
                                       , decimal.Parse(tokens[6], culture)
                                       , line
                                       , decimal.Parse(tokens[7], culture));
                }
                return null;
            }

            public string Ticker { get; private set; }
            public string OptionsCode { get; private set; }

            public DateTime ExpirationDate { get; private set; }

            public decimal Strike { get; private set; }

            public OptionType Type
            {
                get { return _Type; }
            }

            public decimal Quantity { get; private set; }

            public decimal TradePrice { get; private set; }

            public string Line { get; private set; }
        }

        /// <summary>
        /// One open stock position; the market price stays -1 when the row has no mark column.
        /// </summary>
        public class Equities
        {
            private string _Ticker;
            private string _Description;

            private decimal _Quantity;
            private decimal _TradePrice;
            private decimal _MarketPrice = -1;
            private string _Line;

            private Equities(string ticker, string description, decimal quantity, decimal tradePrice, string line)
            {
                _Ticker = ticker;
                _Description = description;
                _Quantity = quantity;
                _TradePrice = tradePrice;
                _Line = line;
            }

            private Equities(string ticker, string description, decimal quantity, decimal tradePrice, string line, decimal marketPrice)
                : this(ticker, description, quantity, tradePrice, line)
            {
                _MarketPrice = marketPrice;
            }

            public string Ticker
            {
                get { return _Ticker; }
            }

            public string Description
            {
                get { return _Description; }
            }

            public decimal Quantity
            {
                get { return _Quantity; }
            }

            public decimal TradePrice
            {
                get { return _TradePrice; }
            }

            public decimal MarketPrice
            {
                get { return _MarketPrice; }
            }

            public string Line
            {
                get { return _Line; }
            }

            /// <summary>
            /// Four tokens give ticker, description, quantity and trade price; six tokens add the
            /// mark price at index 4 and token 5 is read by nothing. Any other count returns null
            /// and the row is dropped.
            /// </summary>
            public static Equities ParseLine(string line, CultureInfo culture)
            {
                var tokens = Utils.Split(line, ',');
                if (tokens.Length == 4)
                {
                    return new Equities(tokens[0], tokens[1]
                                        , decimal.Parse(tokens[2], culture)
                                        , decimal.Parse(tokens[3], culture)
                                        , line);
                }
                if (tokens.Length == 6)
                {
                    return new Equities(tokens[0], tokens[1]
                                        , decimal.Parse(tokens[2], culture)
                                        , decimal.Parse(tokens[3], culture)
                        , line
                                        , decimal.Parse(tokens[4], culture));
                }
                return null;
            }
        }

        /// <summary>
        /// One open futures position; the expiry is derived from the ticker when parsed, not read
        /// from the row.
        /// </summary>
        public class Futures
        {
            private string _Ticker;
            private string _Description;
            private string _SPC;
            private DateTime _ExpirationDate;
            private decimal _Quantity;
            private decimal _TradePrice;
            private decimal _MarketPrice = -1;
            private string _Line;

            private Futures(string ticker, string description, string spc, DateTime expirationDate, decimal quantity, decimal tradePrice, string line)
            {
                _Ticker = ticker;
                _Description = description;
                _Quantity = quantity;
                _TradePrice = tradePrice;
                _SPC = spc;
                _ExpirationDate = expirationDate;
                _Line = line;
            }

            private Futures(string ticker, string description, string spc, DateTime expirationDate, decimal quantity, decimal tradePrice, string line,
                            decimal marketPrice)
                : this(ticker, description, spc, expirationDate, quantity, tradePrice, line)
            {
                _MarketPrice = marketPrice;
            }

            public string Ticker
            {
                get { return _Ticker; }
            }

            public string Description
            {
                get { return _Description; }
            }

            public decimal Quantity
            {
                get { return _Quantity; }
            }

            public decimal TradePrice
            {
                get { return _TradePrice; }
            }

            public decimal MarketPrice
            {
                get { return _MarketPrice; }
            }

            public DateTime ExpirationDate
            {
                get { return _ExpirationDate; }
            }

            public string Line
            {
                get { return _Line; }
            }

            /// <summary>
            /// Only eight-token rows are read: 0 ticker, 1 description, 2 the value stored as _SPC,
            /// 4 quantity, 5 trade price, 6 mark price; tokens 3 and 7 are read by nothing. Other
            /// counts return null.
            /// </summary>
            public static Futures ParseLine(string line, CultureInfo culture)
            {
                var tokens = Utils.Split(line, ',');
                if (tokens.Length == 8)
                {
                    // The contract lookup throws ThinkOrSwimException for a ticker matching no
                    // known prefix, and that exception reaches the per-line handler in
                    // ParseRawData, so the position is reported and dropped.
                    var expirationDate = FutureContracts.GetExpirationDate(tokens[0], FutureContracts.GetContractInformation(tokens[0]).ExpirationMethod);

                            return new Futures(tokens[0], tokens[1], tokens[2], expirationDate
                            , decimal.Parse(tokens[4], culture)
                            , decimal.Parse(tokens[5], culture)
                            , line
                            , decimal.Parse(tokens[6], culture));
                }
                return null;
            }
        }

        /// <summary>
        /// One order row; all values are fixed at construction and read through getters.
        /// </summary>
        public class OrderHistory
        {
            private DateTime _Date;
            private string _Spread;
            private string _Side;
            private decimal _Quantity;
            private string _Ticker;
            private DateTime _ExpirationDate;
            private decimal _Strike;
            private string _Type;
            private decimal _Price;
            private string _OrderType;
            private string _TIF;
            private string _Status;

            private OrderHistory(DateTime date, string spread, string side, decimal quantity
                                 , string ticker, DateTime expirationDate, decimal strike
                                 , string type
                                 , decimal price, string orderType, string tif, string status)
            {
                _Date = date;
                _Spread = spread;
                _Side = side;
                _Quantity = quantity;
                _Ticker = ticker;
                _ExpirationDate = expirationDate;
                _Strike = strike;
                _Type = type;
                _Price = price;
                _OrderType = orderType;
                _TIF = tif;
                _Status = status;
            }

            public DateTime Date
            {
                get { return _Date; }
            }

            public string Spread
            {
                get { return _Spread; }
            }

            public string Side
            {
                get { return _Side; }
            }

            public decimal Quantity
            {
                get { return _Quantity; }
            }

            public string Ticker
            {
                get { return _Ticker; }
            }

            public DateTime ExpirationDate
            {
                get { return _ExpirationDate; }
            }

            public decimal Strike
            {
                get { return _Strike; }
            }

            public string Type
            {
                get { return _Type; }
            }

            public decimal Price
            {
                get { return _Price; }
            }

            public string OrderType
            {
                get { return _OrderType; }
            }

            public string TIF
            {
                get { return _TIF; }
            }

            public string Status
            {
                get { return _Status; }
            }

            /// <summary>
            /// Tries a header-based parse first, in which blank cells inherit from previousElement;
            /// any failure there falls through to a positional parse keyed on the token count, with
            /// columns after the fourth shifted by one in the FromTDA layout.
            /// </summary>
            public static OrderHistory ParseLine(string line, OrderHistory previousElement, bool isFromTDA, Dictionary<string, int> header, CultureInfo culture )
            {
                var tokens = Utils.Split(line, ',');
                try
                {
                    //  "Time Placed","Spread","Side","Qty","Symbol","Exp","Strike","Type","PRICE","","TIF","Status"
                    DateTime date;
                    // A row without a placement time and without a previous row gives no order at
                    // all.
                    if (tokens[header["Time Placed"]] == string.Empty)
                    {
                        if (previousElement == null)
                        {
                            return null;
                        }
                        date = previousElement.Date;
                    }
                    else
                    {
                        date = DateTime.Parse(tokens[header["Time Placed"]], culture);
                    }
                    string spread;
                    if (tokens[header["Spread"]] == string.Empty)
                    {
                        // From here on, blank cells copy the previous order's value; when
                        // previousElement is null this throws, and the empty catch below sends the
                        // row to the positional parse.
                        spread = previousElement.Spread;
                    }
                    else
                    {
                        spread = tokens[header["Spread"]];
                    }
                    string side;
                    if (tokens[header["Side"]] == string.Empty)
                    {
                        side = previousElement.Side;
                    }
                    else
                    {
                        side = tokens[header["Side"]];
                    }
                    decimal quantity;
                    if (tokens[header["Qty"]] == string.Empty)
                    {
                        quantity = previousElement.Quantity;
                    }
                    else
                    {
                        quantity = decimal.Parse(tokens[header["Qty"]], culture);
                    }
                    string ticker = tokens[header["Symbol"]];
                    if (ticker == string.Empty)
                    {
                        ticker = previousElement.Ticker;
                    }
                    decimal strike = 0;
                    // A strike that fails to parse leaves zero instead of failing the row, and the
                    // PRICE lookup below does the same.
                    decimal.TryParse(tokens[header["Strike"]], NumberStyles.Number, culture, out strike);
                    // An unreadable or blank expiry gives DateTime.MinValue.
                    DateTime expirationDate = Utils.GetExpirationDateUsOption(tokens[header["Exp"]], culture);
                    string type = tokens[header["Type"]];//Put/Call
                    if (type == string.Empty)
                    {
                        type = previousElement.Type;
                    }
                    decimal price = 0;
                    // NumberStyles.Any also accepts currency symbols, thousands separators and
                    // exponents in the price text.
                    decimal.TryParse(tokens[header["PRICE"]], NumberStyles.Any, culture, out price);
                    // The order type column has an empty header name; ParseHeader keeps the last
                    // empty-named column when several exist.
                    string orderType = tokens[header[""]];
                    string TIF = tokens[header["TIF"]];//DAY
                    string status = string.Empty;
                    // The status is read only when the Status column is the last token of the row;
                    // otherwise it stays empty.
                    if (((tokens.Length - 1) == header["Status"]))
                    {
                        status = tokens[header["Status"]];
                    }
                    var order = new OrderHistory(date, spread, side, quantity
                                , ticker, expirationDate, strike
                                , type
                                , price, orderType, TIF, status);
                    return order;
                }
                catch
                {
                }

                // In the FromTDA layout every column after the fourth sits one position further
                // right.
                var headerOffset = 0;
                if (isFromTDA)
                {
                    headerOffset = 1;
                }
                try
                {
                    // Twelve-token rows are continuation rows of an order, such as trigger notes,
                    // mark lines, price-only lines or extra legs.
                    if (tokens.Length == 12+headerOffset)
                    {
                        // Trigger rows ("TRG BY #") and mark rows carry no order of their own and
                        // are dropped.
                        if (tokens[2].StartsWith("TRG BY #"))
                        {
                            //Completed buying price order, at 1.20 ; Cancel Price -> TRG BY #1
                            return null;
                        }
                        if (tokens[9+ headerOffset].StartsWith("MARK"))
                        {
                            //MARK
                            return null;
                        }
                        // Rows with blank side and quantity only change price and TIF, so they
                        // repeat the previous order with the new price; with no previous order
                        // they are rejected.
                        if (tokens[3] == string.Empty && tokens[4] == string.Empty)
                        {
                            //ONLY PRICE&TIF
                            if (previousElement == null)
                            {
                                throw new ThinkOrSwimException("Unable to parse line: " + line);
                            }
                            decimal price = 0;
                            // "~" or a blank cell stands for no price and leaves zero.
                            if (tokens[9+ headerOffset] != "~" && tokens[9+ headerOffset] != string.Empty)
                            {
                                if (tokens[9+ headerOffset].Contains("'"))
                                {
                                    price = Utils.CalculateBondPrice(tokens[9+ headerOffset], 32);
                                }
                                else
                                {
                                    price = decimal.Parse(tokens[9+ headerOffset], culture);
                                }
                            }
                            return
                                    new OrderHistory(previousElement.Date, previousElement.Spread, previousElement.Side, previousElement.Quantity
                                        , previousElement.Ticker, previousElement.ExpirationDate, previousElement.Strike, previousElement.Type, price
                                        , tokens[10+ headerOffset], tokens[11+ headerOffset], "");
                        }
                        // Extra-leg rows take their own side, quantity, symbol, expiry, strike and
                        // type from the header positions but inherit date and spread from the
                        // previous order; the price is always zero.
                        var quanity = decimal.Parse(tokens[header["Qty"]], culture);
                        var expirationDate = Utils.GetExpirationDateUsOption(tokens[header["Exp"]], culture);
                        var strike = (decimal)0;
                        decimal.TryParse(tokens[header["Strike"]], NumberStyles.Number, culture, out strike);
                        var orderPrice = (decimal)0;
                        return
                                        new OrderHistory(previousElement.Date, previousElement.Spread, tokens[header["Side"]], quanity
                                            , tokens[header["Symbol"]], expirationDate, strike, tokens[header["Type"]], orderPrice
                                            , tokens[10+ headerOffset], tokens[header["TIF"]], "");
                    }
                    // Thirteen-token rows are full orders read by position: time at 1, spread 2,
                    // side 3, quantity 4, then symbol, expiry, strike, type, price, order type,
                    // TIF and status from index 5 plus the offset.
                    if (tokens.Length == 13+ headerOffset)
                    {
                        DateTime date = DateTime.Parse(tokens[1], culture);
                        decimal quantity = decimal.Parse(tokens[4], culture);
                        DateTime expirationDate = Utils.GetExpirationDateUsOption(tokens[6+ headerOffset], culture);
                        decimal strike = 0;
                        if (tokens[7+ headerOffset] != string.Empty)
                        {
                            strike = decimal.Parse(tokens[7+ headerOffset], culture);
                        }
                        decimal price = 0;
                        if (tokens[9 + headerOffset] != "~"  && tokens[9 + headerOffset] != string.Empty)
                        {
                            price = decimal.Parse(tokens[9 + headerOffset], culture);
                        }
                        return new OrderHistory(date,
                        tokens[2], tokens[3], quantity
                        , tokens[5+ headerOffset], expirationDate, strike, tokens[8+ headerOffset], price
                        , tokens[10+ headerOffset], tokens[11+ headerOffset], tokens[12+ headerOffset]);
                    }
                    // Any other token count is rejected with the line in the message.
                    throw new ThinkOrSwimException("Unable to parse line: " + line);
                }
                catch (Exception e)
                {
                    throw new ThinkOrSwimException("Unable to parse line: " + line, e);
                }
            }
        }

        #endregion

        #region Raw data

        /// <summary>
        /// Collects the parsed rows of each section plus the statement header values between the
        /// two passes; every list starts empty so later loops need no null checks.
        /// </summary>
        private class RawData
        {
            public RawData()
            {
                CashBalanceList = new List<CashBalance>();
                TradeHistoryList = new List<TradeHistory>();
                ProfitAndLossList = new List<ProfitsAndLosses>();
                OrderHistoryList = new List<OrderHistory>();
                OptionsList = new List<Options>();
                EquitiesList = new List<Equities>();
                FuturesList = new List<Futures>();
                StartDate = DateTime.MinValue;
                EndDate = DateTime.MinValue;
                AccountId = string.Empty;
            }

            public List<CashBalance> CashBalanceList { get; private set; }

            public List<TradeHistory> TradeHistoryList { get; private set; }

            public List<ProfitsAndLosses> ProfitAndLossList { get; private set; }

            public List<OrderHistory> OrderHistoryList { get; private set; }

            public List<Options> OptionsList { get; private set; }

            public List<Equities> EquitiesList { get; private set; }

            public List<Futures> FuturesList { get; private set; }

            /// <summary>
            /// StartDate and EndDate stay at DateTime.MinValue unless an "Account Statement" line
            /// matches its pattern.
            /// </summary>
            public DateTime StartDate { get; set; }

            public DateTime EndDate { get; set; }

            public string AccountId { get; set; }
            /// <summary>
            /// Remains zero when no "Net Liquidating Value" line is found, and that zero is still
            /// written to TotalEquity unless CashBalanceToTotalEquityTag is set.
            /// </summary>
            public decimal NetAssetValue { get; set; }
        }

        #endregion

        public static class Utils
        {
            /// <summary>
            /// Splits one CSV line, keeping separators inside quoted fields and dropping the quote
            /// characters themselves. For a,"1,000",c the result is a, 1,000 and c. A trailing
            /// empty field is not returned, so "a,b," gives two tokens; the exact token counts
            /// checked by the row parsers depend on this.
            /// </summary>
            public static string[] Split(string line, char separator)
            {
                bool inComma = false;
                var retVal = new List<string>();
                var chars = line.ToCharArray();
                StringBuilder buffer = new StringBuilder();
                var lastChar = '\0';
                foreach (var c in chars)
                {
                    // A quote opens a quoted field only when it directly follows a separator, so a
                    // quote as the very first character of the line is kept as text.
                    if ((c == '"') && lastChar == separator)
                    {
                        inComma = true;
                        lastChar = c;
                        continue;
                    }
                    // Inside a quoted field any quote closes it; the quote is not added to the
                    // field.
                    if ((c == '"') && inComma != false)
                    {
                        inComma = false;
                        lastChar = c;
                        continue;
                    }
                    if (c == separator && inComma == false)
                    {
                        retVal.Add(buffer.ToString());
                        buffer = new StringBuilder();
                        lastChar = c;
                        continue;
                    }
                    buffer.Append(c);
                    lastChar = c;
                }
                // The final field is added only when non-empty.
                if (buffer.Length != 0) retVal.Add(buffer.ToString());
                return retVal.ToArray();
            }

            /// <summary>
            /// Turns expiry text into the expiry Friday of that month. "MAR3 11" selects the third
            /// Friday, and plain "11-MAR" or "MAR 11" defaults to the third. Text that matches none
            /// of these returns DateTime.MinValue, as does any exception.
            /// </summary>
            public static DateTime GetExpirationDateUsOption(string description, CultureInfo _Culture)
            {
                // Matches a month abbreviation, a one-digit week number, a space and a two-digit
                // year, for example "JAN1 11" for the first Friday of January 2011.
                Regex _RegexOption = new Regex(@"(?<month>(JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|NOV|DEC))(?<week>\d{1})\s(?<year>\d{2})");
                try
                {
                    var week = 3;
                    var m = _RegexOption.Match(description);
                    if (m.Success)
                    {
                        // Rewrites the match to "11-JAN" form so the first exact format below
                        // reads it.
                        description = m.Groups["year"].Value + "-" + m.Groups["month"].Value;
                        int.TryParse(m.Groups["week"].Value, out week);
                    }
                    DateTime date;
                    // Month abbreviations are read in the statement culture; the result is the
                    // first day of that month.
                    if (!DateTime.TryParseExact(description, "yy-MMM", _Culture, DateTimeStyles.AdjustToUniversal, out date))
                    {
                        if (!DateTime.TryParseExact(description, "MMM yy", _Culture, DateTimeStyles.AdjustToUniversal, out date))
                        {
                            return DateTime.MinValue;
                        }
                    }
                    //third Friday
                    var count = 0;
                    // Counting includes the first of the month when it is a Friday. For March 2011
                    // the first is a Tuesday, the Fridays are the 4th, 11th and 18th, and week 3
                    // ends the loop on March 18.
                    if (date.DayOfWeek == DayOfWeek.Friday)
                    {
                        count = count + 1;
                    }
                    // The loop advances one day at a time and stops as soon as the Friday count
                    // equals the requested week number.
                    do
                    {
                        date = date.AddDays(1);
                        if (date.DayOfWeek == DayOfWeek.Friday)
                        {
                            count = count + 1;
                        }

                    } while (count != week);
                    return date;
                }
                catch
                {
                }
                return DateTime.MinValue;
            }

            /// <summary>
            /// Converts a price written in fractions, such as "98'16" with bondQuote 32, into 98 +
            /// 16/32 = 98.5; text without an apostrophe is parsed as a plain number.
            /// </summary>
            public static decimal CalculateBondPrice(string priceStr, int bondQuote)
            {
                var price = (decimal)0;
                var priceTokens = priceStr.Split('\'');
                if (priceTokens.Length > 1)
                {
                    // These parses use the current thread culture, not the statement culture.
                    price = decimal.Parse(priceTokens[0]);
                    var qoute = decimal.Parse(priceTokens[1]);
                    // A fraction above the quote base is read as having one decimal digit, so
                    // "98'165" becomes 98 + 16.5/32 = 98.515625.
                    if (qoute > bondQuote)
                    {
                        qoute = qoute / 10;
                    }
                    price = price + qoute / bondQuote;
                }
                else
                {
                    price = decimal.Parse(priceStr);
                }
                return price;
            }
        }

        /// <summary>
        /// Holds the futures contract table and the rules that turn a ticker's month and year code
        /// into an expiry date.
        /// </summary>
        public static class FutureContracts
        {
            /// <summary>
            /// One row of the contract table: ticker prefix, contract multiplier, description,
            /// exchange and the text code of its expiry rule.
            /// </summary>
            public class Contract
            {
                public string Ticker { get; set; }
                public decimal Multiplier { get; set; }
                public string Description { get; set; }
                public string Exchange { get; set; }
                /// <summary>
                /// Translates the table's rule text into ExpCalcMethod each time it is read. An
                /// empty rule gives Na, and unknown text throws a plain Exception rather than
                /// ThinkOrSwimException, so handlers that catch only the latter do not stop it.
                /// </summary>
                public ExpCalcMethod ExpirationMethod
                {
                    get
                    {
                        if (Method != string.Empty)
                        {
                            switch (Method)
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
                                    throw new Exception("Unknown expiration date pattern");
                            }
                        }
                        else
                        {
                            return ExpCalcMethod.Na;
                        }
                    }
                }

                public string Method { get; set; }

            }
            
            /// <summary>
            /// Na is numbered apart from the real rules; GetExpirationDate has no case for it and
            /// returns DateTime.MaxValue.
            /// </summary>
            public enum ExpCalcMethod
            {
                 ThreeDaysBefore=1,
                 SecondMonday,
                 PriorFifthTeen,
                 ThirdFriday,
                 ThirdThursday,
                 SecondsTuesday,
                 PriorMonth4DaysBefore,
                 PriorMonthLastTradingDay,
                 PriorMonth3DaysBefore25,
                 ElevenBusinessDaysPriorLastBD,
                 EightBusinessDaysPriorLastBD,
                 SeventeenBusinessDaysPriorLastBD,
                 FourteenBusinessDaysPriorLastBD,
                 FirstBusinessDayPrior16,
                 LastThurday,
                 TenthBusinessDay,
                 LastBusinessDay,
                 TwoDaysBeforeThirdWednesday,
                 Na=100
                 
            }

            /// <summary>
            /// Null until the first lookup; after loading it is shared by every parser instance and
            /// never reloaded.
            /// </summary>
            private static List<Contract> _contracts = null;

            /// <summary>
            /// The multiplier column is always read in en-US, whatever culture the statement uses.
            /// </summary>
            readonly static CultureInfo _Culture = new CultureInfo("en-US");
            
            /// <summary>
            /// Returns the first contract whose ticker is a prefix of the given ticker, so table
            /// order decides between overlapping prefixes: a shorter prefix listed earlier wins
            /// over a longer one listed later. No match throws ThinkOrSwimException.
            /// </summary>
            public static Contract GetContractInformation(string ticker)
            {
                if (_contracts == null)
                {
                    LoadConstractDefinitions();
                }
                foreach (var contract in _contracts)
                {
                    if (ticker.StartsWith(contract.Ticker))
                    {
                        return contract;
                    }
                }
                throw new ThinkOrSwimException("Unknown ticker: " + ticker);
            }

            /// <summary>
            /// Fills the static table from the embedded CSV; the list is assigned before the stream
            /// is opened, so a missing resource leaves it empty and every later lookup throws
            /// "Unknown ticker".
            /// </summary>
            private static void LoadConstractDefinitions()
            {
                _contracts = new List<Contract>();
                var assembly = Assembly.GetExecutingAssembly();
                var stream = assembly.GetManifestResourceStream("ThinkOrSwim.FuturesContractsData.csv");
                if (stream == null)
                {
                    return;
                }
                using (var reader = new StreamReader(stream))
                {
                    // Skips the table's header row.
                    reader.ReadLine();
                    while (true)
                    {
                        var line = reader.ReadLine();
                        if (line == null)
                        {
                            break;
                        }
                        if (line != string.Empty)
                        {
                            // Plain Split without quote handling, so no cell may contain a comma,
                            // and a row with fewer than five cells throws.
                            var tokens = line.Split(',');
                            var contract = new Contract
                                               {
                                                   Ticker = tokens[0],
                                                   Multiplier = decimal.Parse(tokens[1], _Culture),
                                                   Description = tokens[2],
                                                   Exchange = tokens[3],
                                                   Method = tokens[4]
                                               };
                            _contracts.Add(contract);
                        }
                    }
                }
            }

            /// <summary>
            /// Reads the month code from the second-to-last character and a one-digit year from the
            /// last character of the ticker, then applies the contract's rule. For "/ESH1" with
            /// ThirdFriday: H is month 3, year 2011, and the third Friday of March 2011 is the
            /// 18th.
            /// </summary>
            public static DateTime GetExpirationDate(string ticker, ExpCalcMethod calcMethod)
            {
                // Standard futures month letters F through Z for January through December; any
                // other letter throws KeyNotFoundException, which the catch below wraps.
                var monthCodesDict = new Dictionary<char, int>() { 
                { 'F', 1 }, 
                { 'G' , 2 }, 
                { 'H', 3 },
                { 'J' , 4 }, 
                { 'K' , 5 }, 
                { 'M' , 6 }, 
                { 'N' , 7 }, 
                { 'Q' , 8 },
                { 'U' , 9 }, 
                { 'V' , 10 }, 
                { 'X' , 11 }, 
                { 'Z' , 12 },
            };
                try
                {
                    var monthCode = ticker[ticker.Length - 2];
                    int yearCode = int.Parse(ticker[ticker.Length - 1].ToString());
                    var month = monthCodesDict[monthCode];
                    var year = 2010;
                    // Year digits 0 to 5 map to 2010 to 2015, and 6 to 9 to 2006 to 2009.
                    if (yearCode <= 5)
                    {
                        year = year + yearCode;
                    }
                    else
                    {
                        year = year - 10 + yearCode;
                    }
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
                        case ExpCalcMethod.PriorMonthLastTradingDay://last business day is correct 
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
                            // For March 2011 the third Wednesday is the 16th, so this rule gives
                            // Monday March 14.
                            return ThDayOfWeek(year, month, 3, DayOfWeek.Wednesday).AddDays(-2);
                    }
                }
                catch (Exception e)
                {
                    // Wraps index, format and lookup errors with the ticker; the original
                    // exception's message is kept but not the exception itself.
                    throw new ThinkOrSwimException("Unable to get expiration date for ticker: " + ticker + " reason: " + e.Message);
                }
                // Reached only when no case matches, that is for Na.
                return DateTime.MaxValue;
            }

            /// <summary>
            /// Counts weekdays from the first of the month and returns the tenth; only Saturday and
            /// Sunday are skipped. March 2011 starts on a Tuesday, so the tenth weekday is March
            /// 14.
            /// </summary>
            private static DateTime TenthBusinessDay(int year, int month)
            {
                var days = 1;
                var businessDays = 0;
                DateTime businessDay;
                do
                {
                    businessDay = new DateTime(year, month, days);
                    days++;
                    if (businessDay.DayOfWeek != DayOfWeek.Saturday && businessDay.DayOfWeek != DayOfWeek.Sunday)
                    {
                        businessDays++;
                    }
                } while (businessDays != 10);
                return businessDay;
            }

            /// <summary>
            /// Walks backwards from the last day of the month counting weekdays and returns the day
            /// on which the count reaches dayBefore, so 1 gives the last weekday. For April 2011
            /// the 30th is a Saturday, so 1 gives the 29th and 3 gives the 27th.
            /// </summary>
            private static DateTime DaysBeforeMethod(int year, int monthCode, bool priorMonth, int dayBefore)
            {
                var retVal = DateTime.MaxValue;
                var addMonth = 0;
                if (priorMonth)
                {
                    addMonth = -1;
                }
                var baseMonth = new DateTime(year, monthCode, 1).AddMonths(addMonth);
                var days = DateTime.DaysInMonth(baseMonth.Year, baseMonth.Month);
                var businessDays = 0;
                DateTime result = DateTime.MinValue;
                do
                {
                    result = new DateTime(baseMonth.Year, baseMonth.Month, days);
                    if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
                    {
                        businessDays++;
                    }
                    days--;
                } while (businessDays != dayBefore);

                retVal = result;
                return retVal;
            }

            //BTW, 2 days before the third Wednesday,
            private static DateTime ThDayOfWeek(int year, int monthCode, int weekCount, DayOfWeek dayOfWeek)
            {
                // Finds the first occurrence of the weekday, then adds whole weeks: the third
                // Friday of March 2011 is March 4 plus 14 days, the 18th. A count that runs past
                // the month's end makes the DateTime constructor throw.
                var retVal = DateTime.MaxValue;
                int day = 1;
                DateTime result;
                while (true)
                {
                    result = new DateTime(year, monthCode, day);
                    if (result.DayOfWeek == dayOfWeek)
                    {
                        result = new DateTime(year, monthCode, day + (weekCount - 1) * 7);
                        break;
                    }
                    day++;
                }
                retVal = result;
                return retVal;
            }

            /// <summary>
            /// Scans every day of the month and keeps the last Thursday seen; April 2011 has
            /// Thursdays on the 7th, 14th, 21st and 28th, so it returns the 28th.
            /// </summary>
            private static DateTime LastThursday(int year, int month)
            {
                var retVal = DateTime.MaxValue;
                for (int i = 1; i <= DateTime.DaysInMonth(year, month); i++)
                {
                    var dt = new DateTime(year, month, i);
                    if (dt.DayOfWeek == DayOfWeek.Thursday)
                    {
                        retVal = dt;
                    }
                }
                return retVal;
            }

            /// <summary>
            /// Steps down from the 14th to the first weekday: in May 2011 the 14th is a Saturday,
            /// so the 13th is returned.
            /// </summary>
            private static DateTime PriorFifthTeen(int year, int monthCode)
            {
                var retVal = DateTime.MaxValue;
                int day = 14;
                DateTime result;
                while (true)
                {
                    result = new DateTime(year, monthCode, day);
                    if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
                    {
                        break;
                    }
                    day--;
                }
                retVal = result;
                return retVal;
            }

            /// <summary>
            /// Works in the month before the contract month, counting weekdays downwards from the
            /// 25th inclusive and stopping at the fourth. For a May 2011 contract the 25th of April
            /// is a Monday, then the 22nd, 21st and 20th follow, so April 20 is returned.
            /// </summary>
            private static DateTime ThirdBusinessDayPrior25(int year, int monthCode)
            {
                var retVal = DateTime.MaxValue;
                int day = 25;
                int count = 0;
                DateTime result;
                while (true)
                {
                    result = new DateTime(year, monthCode, day).AddMonths(-1);
                    if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
                    {
                        count++;
                    }
                    if (count == 4)
                    {
                        break;
                    }
                    day--;
                }
                retVal = result;
                return retVal;
            }

            /// <summary>
            /// Steps down from the 15th to the first weekday: in May 2011 the 15th and 14th fall on
            /// a weekend, so the 13th is returned.
            /// </summary>
            private static DateTime FirstBusinessDayPrior16(int year, int monthCode)
            {
                var retVal = DateTime.MaxValue;
                int day = 15;
                int count = 0;
                DateTime result;
                while (true)
                {
                    result = new DateTime(year, monthCode, day);
                    if (result.DayOfWeek != DayOfWeek.Saturday && result.DayOfWeek != DayOfWeek.Sunday)
                    {
                        count++;
                    }
                    if (count == 1)
                    {
                        break;
                    }
                    day--;
                }
                retVal = result;
                return retVal;
            }

            /// <summary>
            /// Finds the last weekday of the same month, then steps back dayCount further weekdays.
            /// For April 2011 with 8, the last weekday is the 29th and eight weekdays back is April
            /// 19.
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
                int count = 0;
                do
                {
                    date = date.AddDays(-1);
                    if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                    {
                        count++;
                    }
                } while (count != dayCount);
                return date;
            }
        }
        /// <summary>
        /// FromTDA is fixed for the life of the instance and chooses the column layout for cash and
        /// order rows.
        /// </summary>
        public ThinkOrSwimParser(bool isFromTda)
        {
            FromTDA = isFromTda;
        }

        private bool _CashBalanceToTotalEquityTag;
        /// <summary>
        /// When set, each BAL cash row adds a dated TotalEquity value and the single net
        /// liquidating value at the statement end date is left out; when clear, only that end value
        /// is added.
        /// </summary>
        public bool CashBalanceToTotalEquityTag
        {
            get { return _CashBalanceToTotalEquityTag; }
            set { _CashBalanceToTotalEquityTag = value; }
        }
        
        private bool _UseOptionCode;
        /// <summary>
        /// When set, option trades and option positions use an option code as ticker instead of the
        /// underlying symbol: positions take the code column from the file, trades get a code built
        /// by GetOptionCode.
        /// </summary>
        public bool UseOptionCode
        {
            get { return _UseOptionCode; }
            set { _UseOptionCode = value; }
        }

        /// <summary>
        /// Returns a statement whose base currency is USD; if the file cannot be opened and the
        /// user cancels the retry prompt, that statement comes back with nothing else filled in.
        /// </summary>
        public Statement ParseFile(string fileName, ImportContext services, CultureInfo culture)
        {
            var statement = new Statement();
            statement.BaseCurrency = "USD";
            var retry = false;
            StreamReader reader = null;
            do
            {
                try
                {
                    reader = new StreamReader(fileName);
                    retry = false;
                }
                catch (IOException)
                {
                    // Only IOException, such as a file locked by another program, leads to the
                    // retry prompt; other open errors propagate to the caller.
                    if (MessageBox.Show(null, "Unable to open file.", "", MessageBoxButtons.RetryCancel) == DialogResult.Retry)
                    {
                        retry = true;
                    }
                    else
                    {
                        return statement;
                    }
                }
            } while (retry);
            // Parsing must finish before processing, because SetCommissionAndReferenceID matches
            // cash rows against the complete trade list.
            var rawData = ParseRawData(reader, services, culture);
            ProcessRawData(rawData, statement, services, culture);
            reader.Close();
            return statement;
        }

        /// <summary>
        /// Reads every line once, switching state on section titles and adding each data row to the
        /// matching list in RawData. A failing line is reported with its line number and the loop
        /// goes on, so one bad row never loses the rest of the file.
        /// </summary>
        private RawData ParseRawData(StreamReader reader, ImportContext services, CultureInfo culture)
        {
            var cashBalanceHeader = new Dictionary<string, int>();
            var orderHistoryHeader = new Dictionary<string, int>();
            // Matches the account id and the date range in the statement title, for example "for
            // 12345ABC ... since 1/1/11 through 3/31/11"; the dates are parsed in the statement
            // culture.
            var AccountIdAndDateRegex = new Regex(@"for\s(?<accountid>\w+).*?since\s(?<dateFrom>\d{1,2}/\d{1,2}/\d{2})\sthrough\s(?<dateTo>\d{1,2}/\d{1,2}/\d{2})");
            RawData rawData = new RawData();
            State state = State.Unknown;
            int lineNum = 0;
            do
            {
                string line = reader.ReadLine();
                lineNum++;
                try
                {
                    if (line.StartsWith("Account Statement"))
                    {
                        var m = AccountIdAndDateRegex.Match(line);
                        if (m.Success)
                        {
                            rawData.StartDate = DateTime.Parse(m.Groups["dateFrom"].Value, culture);
                            rawData.EndDate = DateTime.Parse(m.Groups["dateTo"].Value, culture);
                            rawData.AccountId = m.Groups["accountid"].Value;
                        }
                    }
                    // Title lines switch state and are not parsed as data.
                    if (line.StartsWith("Cash Balance"))
                    {
                        state = State.CashBalanceHeader;
                        continue; //skip header
                    }
                    if (line.StartsWith("Account Order History"))
                    {
                        state = State.OrderHistoryHeader;
                        continue; // skip header
                    }
                    if (line.StartsWith("Account Trade History"))
                    {
                        state = State.TradeHistory;
                        continue;
                    }
                    if (line.StartsWith("Options"))
                    {
                        state = State.Options;
                        continue;
                    }
                    if (line.StartsWith("Profits and Losses"))
                    {
                        state = State.ProfitAndLosses;
                        continue;
                    }
                    if (line.StartsWith("Equities"))
                    {
                        state = State.Equities;
                        continue;
                    }
                    if (line.StartsWith("Futures"))
                    {
                        state = State.Futures;
                        continue;
                    }
                    // This check must come before the plain "Forex" check, because
                    // StartsWith("Forex") also matches this title.
                    if (line.StartsWith("Forex Account Summary"))
                    {
                        state = State.ForexAccountSummary;
                        continue;
                    }
                    if (line.StartsWith("Forex"))
                    {
                        state = State.Forex;
                        continue;
                    }
                    if (line.StartsWith("Account Summary"))
                    {
                        state = State.AccountSummary;
                        continue;
                    }
                    // This title and the next do not skip the line, but no state handles Others or
                    // InConversion, so their lines add nothing.
                    if (line.StartsWith("Others"))
                    {
                        state = State.Others;
                    }
                    if (line.StartsWith("In Conversion"))
                    {
                        state = State.InConversion;
                    }
                    if (line != string.Empty)
                    {
                        // Summary rows beginning with ",OVERALL" are skipped in every section.
                        if (line.StartsWith(",OVERALL"))
                        {
                            continue;
                        }
                        if (state == State.CashBalanceHeader)
                        {                            
                            // The first non-empty line after the cash title becomes the column map
                            // used by every cash row until the next cash title.
                            cashBalanceHeader = ParseHeader(Utils.Split(line, ','));
                            state = State.CashBalance;
                            continue;
                        }
                        if (state == State.CashBalance)
                        {
                            // Repeated header lines, all-blank rows and Notes rows inside the cash
                            // section are skipped rather than parsed.
                            if (line.StartsWith("DATE,TIME"))  
                            {
                                continue;
                            }
                            if (line.StartsWith(",,,,")) //is empty line in cash balance, skip
                            {
                                continue;
                            }                            
                            if (line.StartsWith("Notes")) //for mixed brokers
                            {
                                continue;
                            }
                            rawData.CashBalanceList.Add(CashBalance.ParseLine(line, FromTDA, cashBalanceHeader, culture));
                        }
                        if (state == State.TradeHistory)
                        {
                            // A trade-history header row replaces the column map for all later
                            // trade rows; a duplicate column name makes
                            // CalculateTradeHistoryFieldPositions throw, which is reported and
                            // leaves the previous map in use.
                            if (line.Contains("Exec Time,"))
                            {                                
                                _TradeHistoryFieldPosition = CalculateTradeHistoryFieldPositions(line);
                                continue;
                            }
                            else
                            {
                                // The first trade row has no predecessor; later rows get the last
                                // parsed row so blank-time legs can inherit its date and spread.
                                if (rawData.TradeHistoryList.Count == 0)
                                {
                                    rawData.TradeHistoryList.Add(TradeHistory.ParseLine(line, null, _TradeHistoryFieldPosition, FromTDA, culture));
                                }
                                else
                                {
                                    rawData.TradeHistoryList.Add(TradeHistory.ParseLine(line, rawData.TradeHistoryList[rawData.TradeHistoryList.Count - 1], _TradeHistoryFieldPosition, FromTDA, culture));
                                }
                            }
                        }
                        if (state == State.ProfitAndLosses)
                        {
                            // Rows starting with "Symbol" are the section's column header and are
                            // skipped here and in the position sections below.
                            if (line.StartsWith("Symbol"))
                            {
                                continue;
                            }
                            var pl = ProfitsAndLosses.ParseLine(line);
                            if (pl != null)
                            {
                                rawData.ProfitAndLossList.Add(pl);
                            }
                        }
                        if (state == State.Options)
                        {
                            if (line.StartsWith("Symbol"))
                            {
                                continue;
                            }
                            var option = Options.ParseLine(line, culture);
                            if (option != null)
                            {
                                rawData.OptionsList.Add(option);
                            }
                        }
                        if (state == State.Equities)
                        {
                            if (line.StartsWith("Symbol"))
                            {
                                continue;
                            }
                            var equity = Equities.ParseLine(line, culture);
                            if (equity != null)
                            {
                                rawData.EquitiesList.Add(equity);
                            }
                        }
                        if (state == State.Futures)
                        {
                            if (line.StartsWith("Symbol"))
                            {
                                continue;
                            }
                            var future = Futures.ParseLine(line, culture);
                            if (future != null)
                            {
                                rawData.FuturesList.Add(future);
                            }
                        }
                        if (state == State.OrderHistoryHeader)
                        {
                            orderHistoryHeader = ParseHeader(Utils.Split(line, ','));
                            state = State.OrderHistory;
                            continue;
                        }
                        if (state == State.OrderHistory)
                        {
                            // Each row gets the last parsed order so blank cells can inherit from it;
                            // rows that give no order of their own (trigger and mark rows) return null.
                            var previous = rawData.OrderHistoryList.Count == 0 ? null : rawData.OrderHistoryList[rawData.OrderHistoryList.Count - 1];
                            var order = OrderHistory.ParseLine(line, previous, FromTDA, orderHistoryHeader, culture);
                            if (order != null)
                            {
                                rawData.OrderHistoryList.Add(order);
                            }
                        }
                        if (state == State.AccountSummary)
                        {
                            // Only the "Net Liquidating Value" row of the account summary is read.
                            if (line.StartsWith("Net Liquidating Value"))
                            {
                                var nav = Utils.Split(line, ',');
                                // Drops the first character of the value field before parsing it
                                // in the statement culture.
                                rawData.NetAssetValue = decimal.Parse(nav[1].Substring(1, nav[1].Length - 1), culture);
                            }
                        }
                    }
                }
                catch (ThinkOrSwimException e)
                {
                    services.FeedbackService.AddStatusText("Unable to parse line: " + line + " at: " + lineNum, MessageType.Info);
                    services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);
                }
                catch (Exception e)
                {
                    services.FeedbackService.AddStatusText("Unable to parse line: " + line + " at: " + lineNum, MessageType.Info);
                    services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);
                }

            } while (!reader.EndOfStream);
            return rawData;
        }

        /// <summary>
        /// Maps each header cell to its index; Dictionary.Add throws ArgumentException on a
        /// repeated header name, unlike ParseHeader, where the last duplicate wins.
        /// </summary>
        public static Dictionary<string, int> CalculateTradeHistoryFieldPositions(string line)
        {
            Dictionary<string, int> fieldPositions = new Dictionary<string, int>();
            var tokens = Utils.Split(line, ',');
            for (int i = 0; i < tokens.Length; i++)
            {
                fieldPositions.Add(tokens[i], i);
            }
            return fieldPositions;
        }

        /// <summary>
        /// Statement header values come first; commissions must be spread onto trade rows before
        /// trades are built, since the trades copy Commission, Note and ReferenceID when created.
        /// </summary>
        private void ProcessRawData(RawData rawData, Statement statement, ImportContext services, CultureInfo culture)
        {
            statement.AccountID = rawData.AccountId;
            statement.StartDate = rawData.StartDate;
            statement.EndDate = rawData.EndDate;
            SetCommissionAndReferenceID(rawData);
            ProcessTradeHistory(rawData, statement, services, culture);
            ProcessEquities(rawData, statement, services);
            ProcessFutures(rawData, statement, services);
            ProcessOptions(rawData, statement, services);
            ProcessCashBalance(rawData, statement, services, culture);
            ProcessOrderHistory(rawData, statement, services);
            // Adds the net liquidating value at EndDate; when the flag is set, the BAL rows
            // handled in ProcessCashBalance provide equity instead.
            if (!CashBalanceToTotalEquityTag)
            {
                statement.TotalEquity.Add(new Statement.DateAndValue( rawData.EndDate, rawData.NetAssetValue));
            }            
        }

        /// <summary>
        /// Converts each trade row into a Statement.Trade, deriving multiplier, exchange, expiry
        /// and ticker by trade type. A row that fails is reported and skipped without stopping the
        /// loop.
        /// </summary>
        private void ProcessTradeHistory(RawData rawData, Statement statement, ImportContext services, CultureInfo culture)
        {
            foreach (var historyElement in rawData.TradeHistoryList)
            {
                try
                {
                    decimal multiplier = 1;
                    string exchange = "";
                    string ticker = historyElement.Ticker;
                    DateTime expirationDate = DateTime.MaxValue;
                    // Futures take multiplier, exchange and expiry from the contract table; a
                    // ticker missing from the table skips just this trade.
                    if (historyElement.Type == InstrumentType.Future)
                    {
                        try
                        {
                            var contract = FutureContracts.GetContractInformation(historyElement.Ticker);
                            multiplier = contract.Multiplier;
                            exchange = contract.Exchange;
                            expirationDate = FutureContracts.GetExpirationDate(historyElement.Ticker, contract.ExpirationMethod);
                        }
                        catch (ThinkOrSwimException e)
                        {
                            services.FeedbackService.AddStatusText("Unable to parse line: " + historyElement.Line, MessageType.Info);
                            services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);
                            continue;
                        }
                    }
                    else if (historyElement.Type == InstrumentType.Option)
                    {
                        // Stock options use a fixed multiplier of 100 and the expiry parsed from
                        // the row.
                        multiplier = 100;
                        expirationDate = historyElement.ExpirationDate;
                        ticker = GetOptionCode(historyElement, rawData, culture);
                    }
                    else if (historyElement.Type == InstrumentType.FutureOption)
                    {
                        try
                        {

                            var contract = FutureContracts.GetContractInformation(historyElement.Ticker);
                            multiplier = contract.Multiplier;
                            // A future option ticker holds the underlying future before its first
                            // space, and the expiry is computed from that future's month code with
                            // the contract's rule, not read from the row.
                            var tickerTokens = historyElement.Ticker.Split(' ');
                            expirationDate = FutureContracts.GetExpirationDate(tickerTokens[0], contract.ExpirationMethod);
                            ticker = GetOptionCode(historyElement, rawData, culture);
                        }
                        catch (ThinkOrSwimException e)
                        {
                            services.FeedbackService.AddStatusText("Unable to parse line: " + historyElement.Line, MessageType.Info);
                            services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);

                            continue;
                        }
                    }
                    var referenceID = historyElement.ReferenceID;
                    // Rows that got no reference id from the cash section use their raw line as
                    // reference, so each trade still carries a non-empty reference.
                    if (referenceID == string.Empty || referenceID == null)
                    {
                        referenceID = historyElement.Line;
                    }
                    // The description comes from the profit and loss section, matched on the
                    // underlying ticker.
                    var trade = new Statement.Trade(historyElement.Date, ticker, GetDescription(historyElement.Ticker, rawData), historyElement.Quantity
                        , multiplier, historyElement.Price
                        , "USD", historyElement.Type, exchange, historyElement.Commission
                        , historyElement.Note
                        , expirationDate, historyElement.OptionType, historyElement.Strike, referenceID);
                    // The underlying stays the raw ticker even when the trade ticker was replaced
                    // by an option code.
                    trade.UnderlyingSymbol = historyElement.Ticker;
                    statement.Trades.Add(trade);
                }
                catch (Exception e)
                {
                    services.FeedbackService.AddStatusText("Unable to parse line: " + historyElement.Line, MessageType.Info);
                    services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);
                }
            }
        }

        /// <summary>
        /// Adds each open option as an instrument price dated at the statement end date, with a
        /// multiplier of 100 and the trade price column as price; only ThinkOrSwimException is
        /// caught and reported.
        /// </summary>
        private void ProcessOptions(RawData rawData, Statement statement, ImportContext services)
        {
            foreach (var option in rawData.OptionsList)
            {
                try
                {
                    var optionTicker = option.Ticker;
                    // Takes the code column from the position row rather than building one, unlike
                    // trades.
                    if (UseOptionCode)
                    {
                        optionTicker = option.OptionsCode;
                    }
                    var instrumentPrice = new Statement.InstrumentPrice(statement.EndDate, optionTicker, option.Ticker, 100
                        , "USD", InstrumentType.Option
                        , option.ExpirationDate, option.Type
                        , option.Strike, option.Line, option.TradePrice
                        , 1, null);
                    instrumentPrice.UnderlyingSymbol = option.Ticker;
                    statement.InstrumentPrices.Add(instrumentPrice);
                }
                catch (ThinkOrSwimException e)
                {
                    services.FeedbackService.AddStatusText("Unable to parse line: " + option.Line, MessageType.Info);
                    services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);
                }
            }
        }

        /// <summary>
        /// Adds each open stock as an instrument price at the statement end date with multiplier 1,
        /// priced with the trade price column.
        /// </summary>
        private void ProcessEquities(RawData rawData, Statement statement, ImportContext services)
        {
            foreach (var equity in rawData.EquitiesList)
            {
                try
                {
                    var instrumentPrice = new Statement.InstrumentPrice(statement.EndDate, equity.Ticker, equity.Description
                        , 1, "USD", InstrumentType.Stock, DateTime.MinValue
                        , OptionType.NA, 0, equity.Line, equity.TradePrice
                        , 1, null);
                    instrumentPrice.UnderlyingSymbol = instrumentPrice.Ticker;
                    statement.InstrumentPrices.Add(instrumentPrice);
                }
                catch (ThinkOrSwimException e)
                {
                    services.FeedbackService.AddStatusText("Unable to parse line: " + equity.Line, MessageType.Info);
                    services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);
                }
            }
        }

        /// <summary>
        /// Adds each open future as an instrument price at the statement end date, with the
        /// multiplier from the contract table and the mark price column as price; only
        /// ThinkOrSwimException is caught and reported.
        /// </summary>
        private void ProcessFutures(RawData rawData, Statement statement, ImportContext services)
        {
            foreach (var future in rawData.FuturesList)
            {
                try
                {
                    var instrumentPrice = new Statement.InstrumentPrice(statement.EndDate, future.Ticker, future.Description,
                                                                        FutureContracts.GetContractInformation(future.Ticker).Multiplier
                                                                        , "USD", InstrumentType.Future
                                                                        , future.ExpirationDate, OptionType.NA, 0
                                                                        , future.Line, future.MarketPrice
                                                                        , 1, null);
                    statement.InstrumentPrices.Add(instrumentPrice);
                }
                catch (ThinkOrSwimException e)
                {
                    services.FeedbackService.AddStatusText("Unable to parse line: " + future.Line, MessageType.Info);
                    services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);
                }
            }
        }

        /// <summary>
        /// Turns cash rows into equity points, fee transactions, futures marks and cash-settled
        /// futures according to their type. Only ThinkOrSwimException is caught per row; the plain
        /// Exception from an unknown expiry rule text reaches the caller.
        /// </summary>
        private void ProcessCashBalance(RawData rawData, Statement statement, ImportContext services, CultureInfo culture )
        {
            foreach (var balance in rawData.CashBalanceList)
            {
                try
                {
                    // Balance rows count toward equity only when the flag asks for the cash
                    // balance history.
                    if (balance.Type == CashBalance.BType.BAL)
                    {
                        if (CashBalanceToTotalEquityTag)
                        {
                            var dateBalance = new Statement.DateAndValue(balance.Date, balance.Balance);
                            statement.TotalEquity.Add(dateBalance);
                        }
                    }
                    // Funding rows are recorded with their Amount and type Fee.
                    if (balance.Type == CashBalance.BType.FND)
                    {
                        var cashTrans = new Statement.CashTransaction(balance.Date, balance.Amount, CashTransactionType.Fee
                            , balance.Description, "USD", 1);
                        statement.CashTransactions.Add(cashTrans);
                    }
                    // SFEE rows use the Fees column rather than Amount.
                    if (balance.Type == CashBalance.BType.SFEE)
                    {
                        var cashTrans = new Statement.CashTransaction(balance.Date, balance.Fees, CashTransactionType.Fee
                            , balance.Description, "USD", 1);
                        statement.CashTransactions.Add(cashTrans);
                    }
                    // Adjustment rows whose description carries a futures mark become a futures
                    // price dated at the row's date.
                    if (balance.Type == CashBalance.BType.ADJ)
                    {
                        var match = _FuturesPrice.Match(balance.Description);
                        if (match.Success)
                        {
                            var ticker = match.Groups["ticker"].Value;
                            var price = match.Groups["price"].Value;
                            var fc = FutureContracts.GetContractInformation(ticker);
                            var instrument = new Statement.InstrumentPrice(balance.Date, ticker
                                , ticker
                                , fc.Multiplier, "USD", InstrumentType.Future
                                , FutureContracts.GetExpirationDate(ticker, fc.ExpirationMethod)
                                , OptionType.NA
                                , 0
                                , balance.Line, decimal.Parse(price, culture), 1, null);
                            statement.InstrumentPrices.Add(instrument);
                        }
                    }
                    // The expected description starts with a space before "Cash Settled Future".
                    if (balance.Type == CashBalance.BType.TRD && balance.Description.StartsWith(" Cash Settled Future"))
                    {
                        var cashSettledMatch = _CashSettledFuture.Match(balance.Description);
                        if (cashSettledMatch.Success)
                        {

                            var ticker = cashSettledMatch.Groups["ticker"].Value;
                            var price = cashSettledMatch.Groups["price"].Value;
                            var fc = FutureContracts.GetContractInformation(ticker);
                            // A settlement is recorded with quantity and commission zero, using
                            // the contract's description, multiplier and exchange.
                            var trade = new Statement.Trade(balance.Date, ticker,
                                                                       fc.Description
                                                                       , 0, fc.Multiplier
                                                                       , decimal.Parse(price, culture)
                                                                       , "USD", InstrumentType.Future
                                                                       , fc.Exchange, 0
                                                                       , balance.Description,
                                                                       FutureContracts.GetExpirationDate(ticker,
                                                                                                         fc.
                                                                                                             ExpirationMethod),
                                                                       balance.ReferenceId);
                            statement.SettledInstruments.Add(trade);
                        }
                    }
                }
                catch (ThinkOrSwimException e)
                {
                    services.FeedbackService.AddStatusText("Unable to parse line: " + balance.Line, MessageType.Info);
                    services.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Info);

                }
            }
        }

        /// <summary>
        /// Only stop orders become Statement orders; the multiplier and description depend on the
        /// type text, and other order types are ignored. The id is the placement time text joined
        /// with the ticker.
        /// </summary>
        private void ProcessOrderHistory(RawData rawData, Statement statement, ImportContext services)
        {
            foreach (var orderHistory  in rawData.OrderHistoryList)
            {
                if (orderHistory.OrderType == "STP")
                {
                    //STP - Stop
                    var multiplier = (decimal)100;
                    var futureDescription = orderHistory.Ticker;
                    if (orderHistory.Type == "FUTURE")
                    {
                        var contract = FutureContracts.GetContractInformation(orderHistory.Ticker);
                        multiplier = contract.Multiplier;
                        futureDescription = contract.Description;
                        // Adds one tick to the placement time when building the order.
                        var order = new Statement.Order(orderHistory.Date.AddTicks(1), orderHistory.Ticker, futureDescription,
                                                        orderHistory.Quantity, multiplier, "USD",
                                                        InstrumentType.Future, contract.Exchange,
                                                        orderHistory.ExpirationDate,
                                                        OptionType.NA, 0,
                                                        orderHistory.Date.ToString()+orderHistory.Ticker, Statement.Order.OrdrType.Stop, orderHistory.Price, DateTime.MaxValue, "");
                        statement.Orders.Add(order);
                    }
                    if (orderHistory.Type == "CALL" || orderHistory.Type == "PUT")
                    {
                        multiplier = (decimal)100;
                        var order = new Statement.Order(orderHistory.Date.AddTicks(1), orderHistory.Ticker, futureDescription,
                                                       orderHistory.Quantity, multiplier, "USD",
                                                       InstrumentType.Future, "",
                                                       orderHistory.ExpirationDate,
                                                       OptionType.NA, 0,
                                                       orderHistory.Date.ToString() + orderHistory.Ticker, Statement.Order.OrdrType.Stop, orderHistory.Price, DateTime.MaxValue, "");
                        statement.Orders.Add(order);                        
                    }
                    // Stock and ETF stops use multiplier 1 and the ticker as description.
                    if (orderHistory.Type == "STOCK" || orderHistory.Type == "ETF")
                    {
                        multiplier = (decimal)1;
                        var order = new Statement.Order(orderHistory.Date.AddTicks(1), orderHistory.Ticker, futureDescription,
                                                       orderHistory.Quantity, multiplier, "USD",
                                                       InstrumentType.Stock, "",
                                                       orderHistory.ExpirationDate,
                                                       OptionType.NA, 0,
                                                       orderHistory.Date.ToString() + orderHistory.Ticker, Statement.Order.OrdrType.Stop, orderHistory.Price, DateTime.MaxValue, "");
                        statement.Orders.Add(order);                        
                    }
                }
            }           
        }

        /// <summary>
        /// For each TRD cash row, finds the trade rows with exactly the same timestamp and adds the
        /// row's fees and commission to them. A single match takes the whole charge; several
        /// matches share it by absolute quantity and also get the cash row's description and
        /// reference id. Cash rows with no matching trade add nothing.
        /// </summary>
        private void SetCommissionAndReferenceID(RawData rawData)
        {
            var changeInPositions = new List<TradeHistory>();
            foreach (var cashBalance in rawData.CashBalanceList)
            {
                if (cashBalance.Type == CashBalance.BType.TRD)
                {
                    changeInPositions.Clear();
                    foreach (var transaction in rawData.TradeHistoryList)
                    {
                        // Timestamps must be equal to the tick, so this depends on both sections
                        // giving the same time and on spread legs copying the first leg's time.
                        if (transaction.Date == cashBalance.Date)
                        {
                            changeInPositions.Add(transaction);
                        }
                    }
                    // In the single-match case Note and ReferenceID stay as they are.
                    if (changeInPositions.Count == 1)
                    {
                        changeInPositions[0].Commission += cashBalance.Fees + cashBalance.Commission;
                    }
                    else
                    {
                        // Example: commission 10 and fees 2 over legs of quantity 3 and -1 give a
                        // total of 4, so the legs receive 12 × 3/4 = 9 and 12 × 1/4 = 3.
                        decimal totalQuantity = 0;
                        foreach (var historyElement in changeInPositions)
                        {
                            totalQuantity = totalQuantity + Math.Abs(historyElement.Quantity);
                        }
                        foreach (var historyElement in changeInPositions)
                        {
                            historyElement.Commission += (cashBalance.Commission + cashBalance.Fees) * Math.Abs(historyElement.Quantity) / totalQuantity;
                            historyElement.Note = cashBalance.Description;
                            historyElement.ReferenceID = cashBalance.ReferenceId;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Linear search of the profit and loss rows; the first exact ticker match wins and an
        /// unknown ticker is used as its own description.
        /// </summary>
        private string GetDescription(string ticker, RawData rawData)
        {
            foreach (var element in rawData.ProfitAndLossList)
            {
                if (element.Ticker == ticker)
                {
                    return element.Description;
                }
            }
            return ticker;
        }

        /// <summary>
        /// When UseOptionCode is set, builds ticker, yyMMdd expiry, C or P and the strike as
        /// decimal.ToString() in the current culture; AAPL expiring 2011-03-19 as a call at strike
        /// 348 gives AAPL110319C348. Otherwise returns the ticker unchanged.
        /// </summary>
        private string GetOptionCode(TradeHistory historyElement, RawData rawData, CultureInfo culture  )
        {
            var ticker = historyElement.Ticker;
            if (UseOptionCode)
            {
                StringBuilder tradeCode = new StringBuilder();
                //AAPL110319C00348000
                tradeCode.Append(historyElement.Ticker);
                tradeCode.Append(historyElement.ExpirationDate.ToString("yyMMdd", culture));
                if (historyElement.OptionType == OptionType.Call)
                {
                    tradeCode.Append("C");
                }
                else if (historyElement.OptionType == OptionType.Put)
                {
                    tradeCode.Append("P");
                }
                else
                {
                    // Only Option and FutureOption rows reach this method, and those come only
                    // from CALL or PUT text, so the type is always Call or Put here.
                    throw new Exception("Non option asset category");
                }
                tradeCode.Append(historyElement.Strike.ToString());
                ticker = tradeCode.ToString();
            }
            return ticker;
        }

        /// <summary>
        /// Maps each header cell to its index; a repeated name keeps the index of its last
        /// occurrence.
        /// </summary>
        public static Dictionary<string, int> ParseHeader(string[] row)
        {
            var retVal = new Dictionary<string, int>();
            var i = 0;
            foreach (var field in row)
            {
                retVal[field] = i;
                i++;
            }
            return retVal;
        }
    }
}
