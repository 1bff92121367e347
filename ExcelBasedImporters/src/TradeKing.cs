/*
 * Imports a TradeKing activity export into a single statement of trades and cash transactions.
 * ColumnsAreOK requires nine named columns. ProcessDataTable then walks the rows from last to
 * first and splits them by the Activity text. Rows containing bought, sold or expired become stock
 * or option trades, with options recognised from the Description. Bookkeeping and interest rows
 * become cash transactions, and other activities are reported as unknown. Same-day trades of one
 * symbol get successive one-minute timestamps through the shared _LastInsertedTrades map, so the
 * order in which rows are processed sets their times.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class TradeKing : ExcelImporterBaseClass
    {
        readonly Regex _OptionSymbolPattern = new Regex(@"(?<ticker>.*)\s(Put|Call)");
        /// <summary>
        /// Matches descriptions of the form ticker, three-letter month, day of one or two digits,
        /// year of two or four digits, strike and a put/call word, all separated by single spaces.
        /// The ticker group is greedy and takes everything before those five trailing parts.
        /// </summary>
        readonly Regex _OptionDescriptionPattern = new Regex(@"(?<ticker>.*)\s(?<month>\w{3})\s(?<day>\d{1,2})\s(?<year>\d{2,4})\s(?<strike>[0-9.]+)\s(?<pc>\w+)");
        
        #region ColumnNames
        /// <summary>
        /// Header texts the rows are read by. ColumnsAreOK requires each of them.
        /// </summary>
        class ColumnNames
        {
            public const String Date = "Date";
            public const String Activity = "Activity";
            public const String Quantity = "Quantity";
            public const String Symbol = "Symbol";
            public const String Description = "Description";
            public const String Price = "Price";
            public const String Comm = "Comm.";
            public const String Fees = "Fees";
            public const String Amount = "Amount";
            
        }
        #endregion

        #region IHistoricalInstrumentLoader impl
        /// <summary>
        /// Sets the button text, identifier and short description that the base class inherits for
        /// this importer.
        /// </summary>
        public TradeKing()
        {
            _FirstButtonText = "TradeKing excel file";
            _ID = "TradeKingExcel_ID";
            _ShortDescription = "Trade King";
        }

        /// <summary>
        /// The checks run in the order shown and stop at the first column that fails, so at most
        /// one missing column is checked per call.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Date, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Activity, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Quantity, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Symbol, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Description, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Price, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Comm, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Fees, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Amount, table, Feedback.MessageType.Warning, _ImportContext)) return false;

            return true;
        }

        /// <summary>
        /// Returns a list with exactly one statement, whose currency is the database's base
        /// currency. Every cash transaction is booked in USD regardless.
        /// </summary>
        protected override List<Statement> ProcessDataTable(System.Data.DataTable table, bool xlsx)
        {
            // i stays 1 and is passed as the last argument of every cash transaction.
            int i = 1;
            Statement statement = new Statement();

            var resBCCurr = this._ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = resBCCurr;

            // Holds the previous trade for the current row's symbol. It is reset on each trade row
            // before the lookup.
            Statement.Trade lastTrade = null;

            //Read from the bottom up
            for (int x = table.Rows.Count - 1; x >= 0; x--)
            {
                DataRow row = table.Rows[x];

                try
                {
                    decimal strikePrice = decimal.Zero;
                    decimal contractMultiple = 1;
                    OptionType pc = OptionType.Unknown;
                    // The first eight cells joined by spaces. This text is used for the blank-row
                    // test and as the trade's identifier text below.
                    string unparsedLine = String.Format("{0} {1} {2} {3} {4} {5} {6} {7}"
                        , row[0]
                        , row[1]
                        , row[2]
                        , row[3]
                        , row[4]
                        , row[5]
                        , row[6]
                        , row[7]
                        );


                    // A row of empty cells still yields seven separating spaces, so TrimEnd is
                    // needed for the blank test to catch it.
                    if (string.IsNullOrWhiteSpace(unparsedLine.TrimEnd()))
                    {
                        continue;
                    }

                    bool parseOK = true;
                    DateTime date = DateTime.Now;
                    string activity = string.Empty;
                    string description = string.Empty;
                    string symbol = string.Empty;
                    string underlyingSymbol = string.Empty;

                    decimal quantity = decimal.Zero;
                    decimal price = decimal.Zero;
                    decimal fees = decimal.Zero;
                    decimal commission = decimal.Zero;
                    decimal amount = decimal.Zero;

                    // Date, Activity and Description are required on every row. The activity is
                    // lowercased so that all later keyword tests ignore letter case.
                    parseOK = parseOK && TryParseDate(ColumnNames.Date, row, out date);
                    parseOK = parseOK && TryParseString(ColumnNames.Activity, row, out activity);
                    parseOK = parseOK && TryParseString(ColumnNames.Description, row, out description);

                    activity = activity.ToLower();

                    // Trade rows need Quantity and Symbol. The quantity's sign is taken as it
                    // stands in the sheet.
                    if (activity.Contains("bought") || activity.Contains("sold") || activity.Contains("expired"))
                    {
                        parseOK = parseOK && TryParseDecimal(ColumnNames.Quantity, row, out quantity);
                        parseOK = parseOK && TryParseString(ColumnNames.Symbol, row, out symbol);

                        Statement.Trade.OpenClose openC = Statement.Trade.OpenClose.NA;

                        // Expiry rows read no price, commission, fees or amount, so they are
                        // booked at zero price and zero cost, marked as closing.
                        if (activity.Contains("expired"))
                        {
                            openC = Statement.Trade.OpenClose.Close;
                        }
                        else
                        {

                            parseOK = parseOK && TryParseDecimal(ColumnNames.Price, row, out price);
                            parseOK = parseOK && TryParseDecimal(ColumnNames.Comm, row, out commission);
                            // Fees are optional, but price, commission and amount are required on
                            // bought and sold rows.
                            TryParseDecimal(ColumnNames.Fees, row, out fees);
                            parseOK = parseOK && TryParseDecimal(ColumnNames.Amount, row, out amount);
                        }

                        if (!parseOK)
                        {
                            _ImportContext.FeedbackService.AddStatusText(String.Format("Unable to parse line: {0}", Utils.RowToString(row)), Feedback.MessageType.Error);
                            continue;
                        }

                        IHistoricalInstrument inst = null;
                        
                        // An activity text containing "close" or "open" sets the indicator and
                        // overrides the Close set for expiry rows. Otherwise the indicator stays
                        // NA, or Close for an expiry.
                        if (activity.Contains("close"))
                        {
                            openC = Statement.Trade.OpenClose.Close;
                        }
                        else if (activity.Contains("open"))
                        {
                            openC = Statement.Trade.OpenClose.Open;
                        }

                        InstrumentType type = InstrumentType.Stocks;
                        underlyingSymbol = symbol;

                        // Whether the row is an option is decided only by the Description matching
                        // the pattern. The Symbol column is not inspected for this.
                        Match match = _OptionDescriptionPattern.Match(description);

                        if (match.Success)
                        {
                            type = InstrumentType.Options;

                            underlyingSymbol = match.Groups["ticker"].Value;

                            // The expiry is rebuilt as "month day year" and parsed with _Culture
                            // against both a two-digit and a four-digit year form. A text that
                            // fits neither throws, and the row is reported by the catch below.
                            DateTime expirationDate = DateTime.ParseExact(match.Groups["month"].Value + " " + match.Groups["day"].Value + " " + match.Groups["year"].Value, new[] { "MMM d yy", "MMM d yyyy" }, _Culture, System.Globalization.DateTimeStyles.None);

                            strikePrice = decimal.Parse(match.Groups["strike"].Value, _Culture);
                            // A put/call word starting with "c" in any case gives Call. Every
                            // other word gives Put.
                            pc = match.Groups["pc"].Value.ToLower().StartsWith("c") ? OptionType.Call : OptionType.Put;

                            string tdproid = Utils.Create2010OptionSymbologyTicker(underlyingSymbol, expirationDate, pc, strikePrice);

                            // The instrument is keyed by the standard OCC-style option ticker, not
                            // by the broker's symbol. The multiplier passed here is the contract size.
                            inst = _ImportContext.DatabaseService.EnsureInstrument(tdproid, description, "USD", InstrumentType.Options, pc, expirationDate, 100m, strikePrice, underlyingSymbol, "");
                            
                        }
                        else
                        {
                            // Instruments that are not options are keyed by the Symbol column,
                            // with the description as name, USD currency and a multiplier of 1.
                            inst = _ImportContext.DatabaseService.EnsureInstrument(symbol, description, "USD", type, OptionType.Unknown, null, contractMultiple, strikePrice, underlyingSymbol, "");
                        }

                        // Previous trades are looked up by the raw Symbol column rather than by
                        // the resolved instrument.
                        lastTrade = null;
                        if (_LastInsertedTrades.ContainsKey(symbol))
                        {
                            lastTrade = _LastInsertedTrades[symbol];
                        }

                        // The second and later trades of one symbol on the same calendar day are
                        // placed one minute after the previous one. The first gets 10 hours added.
                        // For a date with no time part, that gives 10:00, then 10:01, then 10:02.
                        if (    lastTrade != null
                            && (lastTrade.Date.Year == date.Year)
                            && (lastTrade.Date.Month == date.Month)
                            && (lastTrade.Date.Day == date.Day))
                        {
                            date = lastTrade.Date;
                            date = date.AddMinutes(1);
                        }
                        else
                        {
                            date = date.AddHours(10);
                        }

                        // The cost is commission plus fees, and expiry rows get the description
                        // "expired". The map is updated right away so the next row of this symbol
                        // continues the minute sequence.
                        var ttrade = new Statement.Trade(inst, date, quantity, price, commission + fees, (activity.ToLower().Contains("expired") ? "expired" : ""), unparsedLine);
                        _LastInsertedTrades[symbol] = ttrade;
                        ttrade.OpenCloseIndicator = openC;
                        ttrade.UnderlyingSymbol = underlyingSymbol;
                        statement.Trades.Add(ttrade);
                    }
                    else
                    {
                        // Rows that are not trades need only Amount beyond the common Date,
                        // Activity and Description.
                        parseOK = parseOK && TryParseDecimal(ColumnNames.Amount, row, out amount);

                        if (!parseOK)
                        {
                            _ImportContext.FeedbackService.AddStatusText(String.Format("Unable to parse line: {0}", Utils.RowToString(row)), Feedback.MessageType.Error);
                            continue;
                        }

                        // Bookkeeping rows become foreign-currency cash transactions. Interest
                        // rows become Dividend when the amount is above zero and Interest when it
                        // is zero or negative.
                        if (activity.Contains("bookkeeping"))
                        {
                            statement.CashTransactions.Add(new Statement.CashTransaction(date,amount,CashTransactionType.ForeignCurr,description,"USD",i));
                        }
                        else if (activity.Contains("interest"))
                        {
                            statement.CashTransactions.Add(new Statement.CashTransaction(date, amount, amount > 0m ? CashTransactionType.Dividend : CashTransactionType.Interest, description, "USD", i));
                        }
                        else
                        {
                            // Unrecognised activities are reported and dropped. They add nothing
                            // to the statement.
                            _ImportContext.FeedbackService.AddStatusText(String.Format("Unknown transaction please contact support: {0}", Utils.RowToString(row)), Feedback.MessageType.Error);   
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in a row, such as an expiry that does not parse, is reported
                    // with the row text and the message, and processing moves on to the next row.
                    _ImportContext.FeedbackService.AddStatusText(String.Format("Unable to parse line: {0}  message: {1}", Utils.RowToString(row), ex.Message), Feedback.MessageType.Error);   
                }
            }

            return new List<Statement>() { statement };
        }
        #endregion
    }
}
