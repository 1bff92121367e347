/*
 * Imports Zerodha tradebook spreadsheets as stock trades in INR. FirstLinePattern finds the header
 * row by its second and third cells, ColumnsAreOK requires the columns the parser needs, and
 * ProcessDataTable turns each remaining row into a trade. Each row sits in its own try block, and
 * every trade lands in a single returned Statement.
 */
using System;
using System.Linq;
using System.Data;
using System.Net.Http;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;
using Excel;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using PriraTor.Plugin.Utils;

using PriraTor.Plugin.Model;

using PriraTor.Plugin.Import;
using PriraTor.Common.Feedback;

using IETFLanguages = System.Collections.Generic.Dictionary<string, string>;
using System.Net.Http.Formatting;
using PriraTor.Common;

namespace ExcelBasedImporters
{
    public class Zerodha : ExcelImporterBaseClass
    {
        public Zerodha()
        {
            _ShortDescription = "Zerodha";
            _FirstButtonText = "Zerodha Tradebook xlsx";
            _ID = "Zerodhad_ID";
            // Both cells are type-checked before the casts, so numeric or empty cells simply fail
            // the match. The row needs at least three cells for the indexing.
            FirstLinePattern = x => x[1] is string && x[2] is string && (string)x[1] == ColumnNames.Tradedate && (string)x[2] == ColumnNames.Tradetime;
        }
        private class ColumnNames
        {
            public const string Tradedate = "Trade date";
            public const string Tradetime = "Trade time";
            public const string Exchange = "Exchange";
            public const string Symbol = "Symbol";
            public const string Type = "Type";
            public const string Qty = "Qty";
            public const string Rate = "Rate";
            public const string Orderno = "Order no";
            public const string Tradeno = "Trade no";
        }

        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Tradedate, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Tradetime, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Symbol, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Qty, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Rate, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Orderno, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Tradeno, table, MessageType.Error, _ImportContext)) return false;
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<Statement> res = new List<Statement>();
            Statement statement = new Statement();

            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();

            foreach (DataRow row in table.Rows.Cast<DataRow>())
            {
                string rowS = ExcelReader.RowToString(row, false);
                // Rows with no text, or with no string in the second cell (the trade date column
                // in the header layout), are skipped without a warning.
                if (string.IsNullOrEmpty(rowS) || string.IsNullOrWhiteSpace(row[1] as string))
                    continue;

                try
                {
                    string currency = "INR";

                    string date = string.Empty;
                    string time = string.Empty;
                    string exchange = string.Empty;
                    string symbol = string.Empty;
                    string type = string.Empty;
                    string orderno = string.Empty;
                    string tradeno = string.Empty;
                    decimal qty = 0M;
                    decimal rate = 0M;
                    int column = 1;
                    DateTime dateOfTrade = DateTime.Now;


                    // Symbol, date, time, order number and trade number are required; the && chain
                    // stops at the first value that fails.
                    bool valid = (column != 0) && TryParseString(ColumnNames.Symbol, row, out symbol, true) && TryParseString(ColumnNames.Tradedate, row, out date, true) && TryParseString(ColumnNames.Tradetime, row, out time, true) && TryParseString(ColumnNames.Orderno, row, out orderno, true) && TryParseString(ColumnNames.Tradeno, row, out tradeno, true);
                    // Exchange is optional: its result is not checked, so a row without it still
                    // imports with whatever exchange text was obtained.
                    TryParseString(ColumnNames.Exchange, row, out exchange, true);
                    // The time keeps only the text from its first space on, space included, and is
                    // appended to the date to match "dd-MM-yyyy h:mm:ss tt". So "x 9:15:02 AM"
                    // contributes " 9:15:02 AM", while "9:15:02 AM" contributes only " AM" and
                    // fails. A time without any space makes Substring throw, which the catch below
                    // reports.
                    valid = valid &&
                        TryParseString(ColumnNames.Type, row, out type, true) &&
                        TryParseDecimal(ColumnNames.Qty, row, out qty) &&
                        TryParseDecimal(ColumnNames.Rate, row, out rate) &&
                        DateTime.TryParseExact(string.Format("{0}{1}", date, time.Substring(time.IndexOf(" "))), "dd-MM-yyyy h:mm:ss tt", _Culture, System.Globalization.DateTimeStyles.None, out dateOfTrade);

                    if (!valid)
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}", rowS), MessageType.Warning);
                        continue;
                    }

                    // The symbol is used as the name and the lookup code, with multiplier 1 and
                    // the exchange from the optional column.
                    var historicalInstrument = _ImportContext.DatabaseService.EnsureInstrument(symbol, symbol, currency, InstrumentType.Stock, default(OptionType), null, decimal.One, decimal.Zero, symbol, exchange);
                    // Only a Type of exactly "s", in any case, marks a sell and negates the
                    // quantity; every other value stays a buy.
                    if (type.ToLower() == "s")
                        qty = -1 * qty;

                    // Commission is zero, and the reference joins the order number and trade
                    // number with a space.
                    statement.Add(new Statement.Trade(historicalInstrument
                                                , dateOfTrade
                                                , qty
                                                , rate
                                                , 0M
                                                , ""
                                               , string.Format("{0} {1}", orderno, tradeno)));
                }
                catch (Exception ex)
                {
                    // Exceptions from one row, such as the Substring failure above, become a
                    // warning, and the loop continues with the next row.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", rowS, ex.Message), MessageType.Warning);
                }
            }

            res.Add(statement);

            return res;
        }
    }
}
