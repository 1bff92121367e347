/*
 * Reads each row of an OptionsXpress execution table and turns it into a trade in a single
 * statement that carries the base currency. The action gives the sign of the quantity, and the
 * description chooses the instrument: first the stock pattern, then the option pattern, whose
 * expiry and ticker are built from the month, year, strike and call/put, and otherwise a plain
 * stock named by the whole description. Any row that fails to parse is reported as a warning and
 * skipped. ColumnsAreOK accepts the table only when all nine named columns pass their check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PriraTor.Plugin.Model;
using PriraTor.Common;
using PriraTor.Plugin.Utils;
using System.Text.RegularExpressions;
using System.Globalization;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;

namespace ExcelBasedImporters
{
    /// <summary>
    /// Imports an OptionsXpress execution list into one statement, as the file names no account.
    /// </summary>
    public class OptionsExpress : ExcelImporterBaseClass
    {
        /// <summary>
        /// Matches option descriptions like "XYZ Jan24 50.00 Call": ticker, three-letter month,
        /// two-digit year, strike, then call/put.
        /// </summary>
        Regex _OptionsPattern = new Regex(@"(?<ticker>.*)\s(?<month>\w{3})(?<year>\d{2})\s(?<strike>[0-9\.]+)\s(?<pc>\w+)");
        /// <summary>
        /// Stock descriptions are "TICKER - Company name"; the lazy ticker stops at the first " -
        /// ".
        /// </summary>
        Regex _StockPattern = new Regex(@"(?<ticker>.*?)\s-\s(?<description>.*)");
        public OptionsExpress()
        {
            // Display texts and the importer ID.
            _ShortDescription = "OptionsXpress";
            _ID = "OptionsXpress_ID";
            _FirstButtonText = "OptionsXpress Excel file";
        }

        /// <summary>
        /// Builds the one statement for every row; it returns that statement even when no row could
        /// be parsed.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            //No account specified
            Statement defaultStatement = new Statement();
            // Only the statement gets the base currency; every instrument below is created in USD
            // regardless.
            var baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            defaultStatement.BaseCurrency = baseCurrency;

            // Rows are handled independently, so a bad row costs only that row.
            foreach (DataRow columns in table.Rows)
            {
                // Rendered with the second argument true; this text is also the trade's ID, so
                // repeated identical rows give repeated IDs.
                string row = ExcelReader.RowToString(columns,true);

                // A row that renders as empty is dropped with no warning.
                if (!string.IsNullOrEmpty(row))
                {
                    try
                    {
                        bool valid = true;
                        // This initial value never reaches a trade: any parse failure before the
                        // date leaves valid false, and the row then throws.
                        DateTime date = DateTime.Now;
                        string Action = string.Empty;
                        string Description = string.Empty;
                        valid = valid && TryParseString(ColumnNames.ActionDescription, columns, out Action);

                        decimal Price = 0, Commission = 0, RegFees = 0;

                        // Because && short-circuits, a failed parse earlier in the chain leaves
                        // the later amounts at 0. A row mentioning "conversion" whose Price was
                        // never read is therefore skipped below, not reported.
                        valid = valid && TryParseDecimal(ColumnNames.Price, columns, out Price);
                        valid = valid && TryParseDecimal(ColumnNames.Commission, columns, out Commission);
                        valid = valid && TryParseDecimal(ColumnNames.RegFees, columns, out RegFees);

                        // Conversion rows carrying no price and no commission are bookkeeping
                        // entries with no trade, so they are skipped before the other fields are
                        // required.
                        if (row.ToLower().Contains("conversion") && Price == 0 && Commission == 0)
                        {
                            // Skipped rows produce no message.
                            continue;
                        }

                        decimal Quantity = 0, TotalCost = 0;
                        // These fields are only required once the row is known not to be a
                        // conversion entry.
                        valid = valid && TryParseDecimal(ColumnNames.Quantity, columns, out Quantity);
                        valid = valid && TryParseString(ColumnNames.Description, columns, out Description);
                        valid = valid && TryParseDecimal(ColumnNames.TotalCost, columns, out TotalCost);
                        valid = valid && TryParseDate(ColumnNames.ExecutionDate, columns, out date);

                        // Thrown so the catch below reports the row like any other failure and
                        // continues.
                        if (!valid)
                        {
                            // The message is generic; it does not say which column failed.
                            throw new Exception("Parse error");
                        }

                        // Any action beginning with "sell" (e.g. sell to open, sell to close)
                        // makes the quantity negative.
                        if (Action.ToLower().StartsWith("sell"))
                        {
                            // Example: "Sell to Close" with quantity 5 gives -5; "Buy to Open"
                            // keeps 5.
                            Quantity *= -1;
                        }

                        PriraTor.Common.IHistoricalInstrument inst = null;

                        var m = _StockPattern.Match(Description);
                        // Stocks get a multiplier of 1 and a strike of 0, and the ticker doubles
                        // as the underlying symbol.
                        int shares = 1;
                        if (m.Success)
                        {
                            //No multiplier
                            inst = _ImportContext.DatabaseService.EnsureInstrument(m.Groups["ticker"].Value,
                                m.Groups["description"].Value,
                                "USD",
                                InstrumentType.Stock,
                                OptionType.None,
                                null,
                                shares,
                                0,
                                m.Groups["ticker"].Value);
                        }
                        else
                        {
                            // Tried only when the stock pattern failed, so a description with " -
                            // " is never read as an option.
                            m = _OptionsPattern.Match(Description);
                        }
                        // When the stock pattern failed, m now holds the option match tested here.
                        if (inst == null && m.Success)
                        {
                            var underlying = m.Groups["ticker"].Value;
                            // The two-digit year is read as 20xx and the month abbreviation is
                            // mapped through _MonthCodes after upper-casing. For example, "Jan24"
                            // gives January 1, 2024, the date passed to the expiration helper.
                            var expirationDate = PriraTor.Plugin.Import.Utils.GetExpirationDateUsOption(new DateTime(2000 + int.Parse(m.Groups["year"].Value), _MonthCodes[m.Groups["month"].Value.ToUpper()], 1));
                            // The invariant culture makes "50.00" parse as fifty in every locale.
                            var strike = decimal.Parse(m.Groups["strike"].Value, CultureInfo.InvariantCulture);
                            // Any put/call word starting with "c" is a call; everything else is a
                            // put.
                            var pc = m.Groups["pc"].Value.ToLower().StartsWith("c") ? OptionType.Call : OptionType.Put;
                            // The instrument's ticker is this built symbol, while the raw
                            // description becomes its name.
                            var symbol = Utils.Create2010OptionSymbologyTicker(underlying, expirationDate, pc, strike);

                            // Options are fixed to USD with a multiplier of 100, with the parsed
                            // ticker as underlying.
                            inst = _ImportContext.DatabaseService.EnsureInstrument(symbol,
                                            Description,
                                            "USD",
                                            InstrumentType.Option,
                                            pc,
                                            expirationDate,
                                            100,
                                            strike,
                                            underlying);
                        }

                        // Descriptions matching neither pattern are still imported as a stock
                        // named by the whole description, so the row is not lost.
                        if(inst == null)
                        {
                            // Fallback stocks get an empty underlying symbol, unlike matched
                            // stocks.
                            inst = _ImportContext.DatabaseService.EnsureInstrument(Description,
                                                Description,
                                                "USD",
                                                InstrumentType.Stock,
                                                OptionType.None,
                                                null,
                                                1,
                                                0,
                                                "");
                        }

                        //Entry
                        var trade = new Statement.Trade(inst,
                            date,
                            Quantity,
                            Price,
                            Commission + RegFees,
                            "",
                            row);

                        // The trade's commission is Commission plus RegFees, e.g. 6.95 + 0.02 =
                        // 6.97. Price is passed as read, and the rendered row text is the trade
                        // ID.
                        defaultStatement.Add(trade);

                    }
                    catch (Exception e)
                    {
                        // Both the row text and the exception message are shown, and the loop
                        // moves on to the next row.
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", row, e.Message), MessageType.Warning);
                    }
                }
            }

            // Always a one-element list, since the file carries no account to split by.
            return new List<Statement>() { defaultStatement };
        }

        /// <summary>
        /// The checks run in order and stop at the first column whose check fails, so later columns
        /// are not checked. Order Number is required here too.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.ExecutionDate, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.ActionDescription, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Quantity, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Price, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Description, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Commission, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.OrderNumber, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.RegFees, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.TotalCost, table, MessageType.Error, _ImportContext)) return false;

            return true;
        }

        /// <summary>
        /// Header texts must match the file's column names exactly, because both the column checks
        /// and every TryParse call look columns up by them.
        /// </summary>
        private class ColumnNames
        {
            public const string ExecutionDate = "Execution Date";
            public const string ActionDescription = "Action Description";
            public const string Quantity = "Quantity";
            public const string Description = "Description";
            public const string Price = "Price";
            public const string Commission = "Commission";
            public const string RegFees = "Reg Fees";
            public const string TotalCost = "Total Cost";
            public const string OrderNumber = "Order Number";
        }
    }
}
