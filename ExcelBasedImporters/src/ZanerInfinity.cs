/*
 * Imports futures trades from Zaner/Infinity spreadsheets whose header row can sit below other
 * lines. The sheet is read with no header row, and ConvertDataTable then finds the row starting
 * with "Date", uses its cells as column names and copies only the rows after it. ParseRow maps
 * each copied row through the FutureContracts lookup to one futures trade on a single USD
 * statement. ColumnsAreOK accepts every table, so a missing column shows up only as a per-row
 * exception turned into a warning.
 */
using System;

using System.Data;
using System.Net.Http;
using PriraTor.Common.Feedback;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using PriraTor.Plugin.Utils;

using PriraTor.Plugin.Model;

using PriraTor.Plugin.Import;

using IETFLanguages = System.Collections.Generic.Dictionary<string, string>;
using System.Net.Http.Formatting;
using PriraTor.Common;

namespace ExcelBasedImporters
{
    public class ZanerInfinity : ExcelImporterBaseClass
    {
        public ZanerInfinity()
        {
            _ShortDescription = "Zaner/Infinity V2";
            _ID = "Zaner_Infinity_V2_ID";
            _FirstButtonText = "Zaner/Infinity Excel file";
            // Rows arrive raw, including any lines above the real header, so ConvertDataTable can
            // locate the header itself.
            _IsFirstRowAsColumnNames = false;
        }

        private class ColumnNames
        {
            public const string Date = "Date";
            public const string Time = "Time";
            public const string BuySell = "Buy/Sell";
            public const string Longshort = "Long/Short";
            public const string Ticker = "Ticker";
            public const string Shares = "Shares";
            public const string Price = "Price";
            public const string Commission = "Comm";
            public const string Amount = "Amount";
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<Statement> res = new List<Statement>();

            DataTable modified = ConvertDataTable(table);
            Statement statement = new Statement();
            statement.BaseCurrency = "USD";
            foreach (DataRow row in modified.Rows)
            {
                ParseRow(row, statement);
            }
            res.Add(statement);
            return res;
        }

        private void ParseRow(DataRow row, Statement statement)
        {
            try
            {
                bool valid = true;
                // The SHA-1 of the row's text is the trade id, so importing an identical row again
                // gives the same id.
                string sha1 = Utils.GetStringSha1Hash(Utils.RowToString(row));
                // Date and Time are joined with a space and must match exactly: two-digit month,
                // day and year, then 24-hour time with seconds; anything else is reported and
                // skipped.
                string datetimeS = string.Format("{0} {1}", (string)row[ColumnNames.Date], (string)row[ColumnNames.Time]);
                DateTime datetimeT;
                if (!DateTime.TryParseExact(datetimeS, "MM/dd/yy HH:mm:ss", _Culture, System.Globalization.DateTimeStyles.None, out datetimeT))
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse datetime: {0}", datetimeS), MessageType.Warning);
                    return;
                }

                string ticker = row[ColumnNames.Ticker].ToString();
                // A ticker with no contract information is reported and skipped, since multiplier,
                // description and currency all come from the contract.
                var contract = FuturesContracts.GetContractInformation(ticker);
                if (contract == null)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unknown contract: {0}", ticker), MessageType.Warning);
                    return;
                }

                decimal shares = decimal.Zero;
                decimal price = decimal.Zero;
                decimal comm = decimal.Zero;

                valid = valid && TryParseDecimal(ColumnNames.Shares, row, out shares);
                // "sell" in any case negates shares; this runs before the price and commission are
                // parsed.
                if (row[ColumnNames.BuySell].ToString().ToLower() == "sell")
                    shares *= decimal.MinusOne;
                valid = valid && TryParseDecimal(ColumnNames.Price, row, out price);
                valid = valid && TryParseDecimal(ColumnNames.Commission, row, out comm);

                if (!valid)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}", Utils.RowToString(row)), MessageType.Warning);
                    return;
                }

                // The raw ticker is the symbol and the contract description the name; multiplier
                // and currency come from the contract and the commission from the Comm column.
                Statement.Trade trade = new Statement.Trade(datetimeT, ticker, contract.Description, shares, contract.Multiplier, price, contract.Currency, InstrumentType.Future, "", comm, "", sha1);
                statement.Add(trade);
            }
            catch (Exception ex)
            {
                _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}, ex:{1}", Utils.RowToString(row), ex.Message), MessageType.Warning);
            }
        }

        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        /// <summary>
        /// Rows before the first row whose first cell is "Date" are dropped. That row's cells
        /// become column names through AddColumnHandleDuplicate, and later rows are copied by
        /// position. With no such row, the result has no columns or rows and the statement stays
        /// empty.
        /// </summary>
        private DataTable ConvertDataTable(DataTable table)
        {
            bool firstFound = false;
            DataTable datatable = new DataTable();
            foreach (DataRow row in table.Rows)
            {
                if (firstFound || row[0].ToString() == ColumnNames.Date)
                {
                    if (!firstFound)
                    {
                        foreach (var item in row.ItemArray)
                        {
                            AddColumnHandleDuplicate(datatable, item.ToString());
                        }
                        firstFound = true;
                    }
                    else
                    {
                        datatable.Rows.Add(row.ItemArray);
                    }
                }
            }
            return datatable;
        }
    }
}
