/*
 * Reads a table of executed stock trades into a single Statement in the database's base currency,
 * walking the rows from last to first. Date and time, ticker, side, price and quantity must parse
 * for each row. The SEC, NASD, NYSE and commission cells are read leniently and summed into one
 * commission. A row that throws is reported through the feedback service and skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class HoldBrothers : ExcelImporterBaseClass
    {
        /// <summary>
        /// Header names the rows are read by; a missing column makes the row indexer throw, and the
        /// per-row catch reports it.
        /// </summary>
        private class ColumnNames
        {
            public const string Date = "Date";
            public const string Time = "Time";
            public const string Stock = "Stock";
            public const string OA = "OA";
            public const string Price = "Price";
            public const string Quantity = "Qty";
            public const string MMID = "MMID";
            public const string SEC = "SEC";
            public const string NASD = "NASD";
            public const string NYSE = "NYSE";
            public const string Comm = "Comm.";
        }

        public HoldBrothers()
        {
            _FirstButtonText = "Hold Brothers Excel";
            _ID = "Hold_Brothers_ID";
            _ShortDescription = "Hold Brothers";
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // all trades belong to a single account
            Statement statement = new Statement();
            // currency
            string currency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = currency;

            // process all rows
            for (int index = table.Rows.Count - 1; index >= 0; --index)
            {
                DataRow row = table.Rows[index];
                string rowStr = ExcelReader.RowToString(row, false);
                try
                {
                    // The Date and Time cells are joined with a space and parsed together with
                    // _Culture; a non-string cell fails the cast and drops the row.
                    var date = DateTime.Parse($"{(string)row[ColumnNames.Date]} {(string)row[ColumnNames.Time]}", _Culture);
                    var ticker = (string)row[ColumnNames.Stock];
                    var side = (string)row[ColumnNames.OA];
                    // Price accepts currency formatting such as a currency symbol or thousands
                    // separators, while quantity uses the default number style.
                    decimal price = decimal.Parse((string)row[ColumnNames.Price], System.Globalization.NumberStyles.Currency, _Culture);
                    decimal quantity = decimal.Parse((string)row[ColumnNames.Quantity], _Culture);
                    decimal sec;
                    decimal nasd;
                    decimal nyse;
                    decimal commissions;
                    // Fee cells are read with as string and TryParse, so an empty, non-string or
                    // unreadable cell counts as 0 instead of failing the row.
                    decimal.TryParse(row[ColumnNames.SEC] as string, System.Globalization.NumberStyles.Currency, _Culture, out sec);
                    decimal.TryParse(row[ColumnNames.NASD] as string, System.Globalization.NumberStyles.Currency, _Culture, out nasd);
                    decimal.TryParse(row[ColumnNames.NYSE] as string, System.Globalization.NumberStyles.Currency, _Culture, out nyse);
                    decimal.TryParse(row[ColumnNames.Comm] as string, System.Globalization.NumberStyles.Currency, _Culture, out commissions);

                    // Only "s" in either case marks a sale and negates quantity, so 200 becomes
                    // -200; any other side value stays positive.
                    if (side.ToLower() == "s")
                        quantity *= -1;

                    // Every ticker becomes a stock in the base currency, and the fees are folded
                    // into commission; for example 1.00 + 0.02 SEC + 0.01 NASD + 0 NYSE = 1.03.
                    statement.Add(new Statement.Trade(_ImportContext.DatabaseService.EnsureInstrument(ticker, ticker, currency, InstrumentType.Stock, default(OptionType), null, 1, 0, ticker, ""), date, quantity, price, commissions + sec + nasd + nyse, "", rowStr));
                }
                catch (Exception e)
                {
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowStr}  message: {e.Message}");
                }
            }
            // return result
            return new List<Statement> { statement };
        }


        /// <summary>
        /// Accepts any layout; bad or missing columns only show up as per-row errors.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }
    }
}
