/*
 * Turns a Commonwealth Securities CSV export into one statement of confirmed trades in the
 * database's base currency. GetDateFormat first chooses one date format for the whole table, by
 * counting which formats fit the trade and settlement dates and remembering a clear winner in the
 * secure container for later imports. Each row is then parsed in its own try block, so a bad row
 * logs a warning through ParseError and the loop moves on. Each trade's multiplier and instrument
 * type come from comparing units, price and brokerage with net proceeds. Consecutive same-day
 * trades in the same ticker and type are spread out by one minute each.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class CommSec : ExcelImporterBaseClass
    {
        #region ColumnNames

        /// <summary>
        /// The strings must match the export's headings exactly; note that the buy/sell heading has
        /// a space after the slash.
        /// </summary>
        private class ColumnNames
        {
            public const string ConfirmationNumber = "Confirmation Number";

            public const string OrderNumber = "Order Number";

            public const string TradeDate = "Trade Date";

            /// <summary>
            /// Sell, Buy
            /// </summary>
            public const string BuySell = "Buy/ Sell";

            public const string Security = "Security";

            public const string Units = "Units";

            public const string AveragePrice = "Average Price ($)";

            public const string Brokerage = "Brokerage (inc GST.)";

            public const string NetProceeds = "Net Proceeds ($)";

            public const string SettlementDate = "Settlement Date";

            /// <summary>
            /// Confirmed, ?
            /// </summary>
            public const string ConfirmationStatus = "Confirmation Status";
        }

        #endregion ColumnNames

        /// <summary>
        /// Key under which the last clearly detected date format is kept in the import context's
        /// secure container between imports.
        /// </summary>
        private const string DATE_FORMAT_KEY = "ComsecDateFormat";
        /// <summary>
        /// Fallback used by GetDateFormat when no format wins and none was stored before.
        /// </summary>
        private const string DATE_FORMAT = "dd/MM/yyyy";

        public CommSec()
        {
            _ShortDescription = "Commonwealth Securities";
            _ID = "CommSec_CSV_ID";
            _FirstButtonText = "Commonwealth Securities CSV file";
        }

        /// <summary>
        /// No columns are checked up front. A missing column instead shows up per row, either as a
        /// failed TryParse or as an exception from the direct row lookups, which the catch turns
        /// into a warning.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            var listOfStatements = new List<Statement>();
            var statement = new Statement();
            var currencyCode = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = currencyCode;
            // Holds the previous trade that was added, so that same-day trades can be given
            // distinct times. Skipped rows leave it unchanged.
            Statement.Trade lastTrade = null;
            // The format is chosen once for the whole table, so every row's dates are parsed the
            // same way.
            var dateFormatCode = GetDateFormat(table.Rows);
            foreach (DataRow row in table.Rows)
            {

                try
                {
                    // This is read before the status check, so a missing or empty confirmation
                    // number makes even an unconfirmed row throw and log a parse warning.
                    var reference = (string) row[ColumnNames.ConfirmationNumber];
                    // parsing the values
                    DateTime tradeDate;
                    string confirmationStatus;
                    if (!TryParseString(ColumnNames.ConfirmationStatus, row, out confirmationStatus, false))
                    {
                        ParseError(row, ColumnNames.ConfirmationStatus);
                        continue;
                    }
                    // The comparison is exact and case-sensitive; only the text "Confirmed"
                    // imports.
                    if (confirmationStatus != "Confirmed")
                    {
                        // we don't import unconfirmed trades
                        continue;
                    }
                    if (!TryParseDateFormat(ColumnNames.TradeDate, row, dateFormatCode, out tradeDate))
                    {
                        ParseError(row, ColumnNames.TradeDate);
                        continue;
                    }

                    DateTime settlementDate;
                    // A settlement date that is missing or fails to parse falls back to the trade
                    // date rather than skipping the row.
                    if (!TryParseDateFormat(ColumnNames.SettlementDate, row, dateFormatCode, out settlementDate))
                        settlementDate = tradeDate;

                    var code = (string) row[ColumnNames.Security];
                    decimal quantity;
                    if (!TryParseDecimal(ColumnNames.Units, row, out quantity))
                    {
                        ParseError(row, ColumnNames.Units);
                        continue;
                    }

                    decimal tradePrice;
                    if (!TryParseDecimal(ColumnNames.AveragePrice, row, out tradePrice))
                    {
                        ParseError(row, ColumnNames.AveragePrice);
                        continue;
                    }

                    decimal commission;
                    if (!TryParseDecimal(ColumnNames.Brokerage, row, out commission))
                    {
                        ParseError(row, ColumnNames.Brokerage);
                        continue;
                    }

                    decimal netProceeds;
                    string buySell;
                    if (!TryParseString(ColumnNames.BuySell, row, out buySell, false))
                    {
                        ParseError(row, ColumnNames.BuySell);
                        continue;
                    }

                    if (!TryParseDecimal(ColumnNames.NetProceeds, row, out netProceeds))
                    {
                        ParseError(row, ColumnNames.NetProceeds);
                        continue;
                    }

                    decimal multiplier;
                    if (buySell.ToLower().StartsWith("s"))
                    {
                        // For a sell, units times price minus brokerage should equal net proceeds,
                        // giving 1. For example, 100 units at 10 with 20 brokerage and net 980
                        // give (1000-20)/980 = 1. A net proceeds of 0 throws
                        // DivideByZeroException, which the catch below logs.
                        multiplier = (quantity * tradePrice - commission) / netProceeds;
                        // A ratio other than 1 and below 2 is treated as a price mismatch. The
                        // price is rebuilt from net proceeds, for example net 970 and brokerage 20
                        // on 100 units gives (970+20)/100 = 9.90. The multiplier is then reset to
                        // 1.
                        if ((multiplier != 1) && (multiplier < 2))
                        {
                            //fix strategy instrument reductions
                            tradePrice = (netProceeds + commission) / quantity;
                            multiplier = 1;
                        }
                        quantity *= -1;
                    }
                    else
                    {
                        // For a buy, brokerage is added instead. For example, 100 units at 10 with
                        // 20 brokerage and net 1030 give 1020/1030 ≈ 0.99, so the price becomes
                        // (1030-20)/100 = 10.10 and the multiplier becomes 1.
                        multiplier = (quantity * tradePrice + commission) / netProceeds;
                        if ((multiplier != 1) && (multiplier < 2))
                        {
                            //fix strategy instrument reductions
                            tradePrice = (netProceeds - commission) / quantity;
                            multiplier = 1;
                        }
                    }
                    var instrumentType = InstrumentType.Stock;
                    // Only a ratio above 2 marks the row as an option, and the ratio is kept as
                    // the trade's multiplier.
                    if (multiplier > 2)
                        instrumentType = InstrumentType.Option;

                    var trade = new Statement.Trade(tradeDate, code, code, quantity, multiplier, tradePrice, currencyCode, instrumentType, string.Empty, commission, string.Empty, reference);
                    statement.Trades.Add(trade);
                    trade.SettlementDate = settlementDate;
                    
                    // If the previous trade has the same ticker, the same type and the same
                    // calendar day, this trade is set one minute after it. Because lastTrade then
                    // points to the shifted trade, three such rows in a row get t, t+1 min and t+2
                    // min. A different ticker in between breaks the chain.
                    if (lastTrade != null)
                    {
                        if (lastTrade.Ticker == trade.Ticker && lastTrade.Type == trade.Type)
                        {
                            if (lastTrade.Date.Year == trade.Date.Year)
                            {
                                if (lastTrade.Date.Month == trade.Date.Month)
                                {
                                    if (lastTrade.Date.Day == trade.Date.Day)
                                    {
                                        trade.Date = lastTrade.Date.AddMinutes(1);
                                    }
                                }
                            }
                        }
                    }

                    lastTrade = trade;
                }
                catch
                {
                    // Any exception in the row, such as a missing column, a DBNull cell cast to
                    // string, or a division by zero, is reported here with an empty column name.
                    ParseError(row, string.Empty);
                }
            }

            listOfStatements.Add(statement);

            return listOfStatements;
        }

        /// <summary>
        /// Logs a warning rather than an error, naming the column and the full row text, so the
        /// import goes on.
        /// </summary>
        private void ParseError(DataRow row, string columnName)
        {
            _ImportContext.FeedbackService.AddStatusText(
                string.Format("Parse error! Col:{0}, row: {1}", columnName,
                    ExcelReader.RowToString(row, false)), MessageType.Warning);
        }

        /// <summary>
        /// Counts how many trade and settlement date cells fit each candidate format under
        /// _Culture, then keeps the formats with the top count. A single winner is stored under
        /// DATE_FORMAT_KEY and returned. On a tie, the stored format wins if it is among the tied
        /// ones; otherwise the first tied format is returned and nothing is stored. For example, a
        /// 10-10 tie between dd/MM/yyyy and MM/dd/yyyy, with MM/dd/yyyy stored, returns MM/dd/yyyy.
        /// </summary>
        private string GetDateFormat(DataRowCollection rows)
        {
            var counts = DetermineDateFormat(rows, new string[]
            {
                ColumnNames.TradeDate,
                ColumnNames.SettlementDate
            }, _Culture);
            //get format codes with highest counts
            var max = counts.Max(x => x.Value);
            var maxDict = counts.Where(x => x.Value == max).ToArray();
            var oldFormat = _ImportContext.SecureContainer.GetData(DATE_FORMAT_KEY);
            if (maxDict.Count() == 1)
            {
                //found only one
                var result = maxDict.First().Key;
                _ImportContext.SecureContainer.AddData(DATE_FORMAT_KEY, result);
                return result;
            }
            // With nothing tied at the top, the stored format is reused, or dd/MM/yyyy if none is
            // stored or the stored one is blank.
            if (maxDict.Count() == 0)
            {
                //not found anything
                if (string.IsNullOrWhiteSpace(oldFormat))
                {
                    return DATE_FORMAT;
                }
                return oldFormat;
            }
            //more than one
            foreach (var pair in maxDict)
            {
                //try to use the old one
                if (pair.Key == oldFormat)
                    return oldFormat;
            }
            //use the first one
            return maxDict.First().Key;
        }
    }
}
