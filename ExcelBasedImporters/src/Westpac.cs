/*
 * Imports Westpac CSV trade exports as ASX stocks priced in AUD. It overrides three hooks of
 * ExcelImporterBaseClass: IsHeader spots the header row by its first cell, ColumnsAreOK requires
 * the needed columns, and ProcessDataTable converts rows into trades. Rows are walked from last to
 * first, and each row is parsed inside its own try block, so one bad line only adds a warning. All
 * trades go into a single Statement whose base currency comes from the database.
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
    public class Westpac : ExcelImporterBaseClass
    {
        /// <summary>
        /// These base-class fields supply the button text, the ID and the short description for
        /// this importer.
        /// </summary>
        public Westpac()
        {
            _FirstButtonText = "Westpac";
            _ID = "Westpac_CSV";
            _ShortDescription = "Westpac CSV";
        }

        private class ColumnNames
        {
            public const string Code = "Code";
            public const string Company = "Company";
            public const string Date = "Date";
            public const string Type = "Type";
            public const string Quantity = "Quantity";
            public const string UnitPrice = "Unit Price ($)";
            public const string TradeValue = "Trade Value ($)";
            public const string BrokerageGST = "Brokerage+GST ($)";
            public const string GST = "GST ($)";
            public const string ContractNote = "Contract Note";
            public const string TotalValue = "Total Value ($)";
        }

        /// <summary>
        /// A row counts as the header when its first cell is exactly "Code"; the Any() check keeps
        /// an empty row from indexing past its end.
        /// </summary>
        protected override bool IsHeader(string[] row)
        {
            return row.Any() && row[0] == ColumnNames.Code;
        }

        /// <summary>
        /// Type and Contract Note are read later but are not required here; checks stop at the
        /// first missing column.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Code, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Company, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Date, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Quantity, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.UnitPrice, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.BrokerageGST, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.GST, table, MessageType.Error, _ImportContext)) return false;
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            Statement trades = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            trades.BaseCurrency = baseCurrency;

            // Walking the reversed row list adds trades in the reverse of their file order.
            foreach (DataRow row in table.Rows.Cast<DataRow>().Reverse())
            {
                bool valid = true;

                string rowS = ExcelReader.RowToString(row, false);
                // Blank rows, and rows whose sixth cell (index 5) is blank, are skipped without a
                // warning.
                if (string.IsNullOrWhiteSpace(rowS) || string.IsNullOrWhiteSpace(Convert.ToString(row[5])))
                    continue;

                try
                {
                    string code = string.Empty;
                    string company = string.Empty;
                    string contractNote = string.Empty;
                    // These defaults are only placeholders; each value used later is assigned by
                    // its TryParse call.
                    DateTime dateOfTrade = DateTime.Now;
                    decimal unitPrice = decimal.Zero;
                    decimal quantity = decimal.Zero;
                    decimal brokerageGST = decimal.Zero;

                    // The && chain stops parsing at the first failure. A row with an empty Code is
                    // skipped silently, with no warning.
                    valid = valid && TryParseString(ColumnNames.Code, row, out code, false);
                    if (string.IsNullOrWhiteSpace(code))
                        continue;
                    valid = valid && TryParseString(ColumnNames.Company, row, out company, false);
                    valid = valid && TryParseString(ColumnNames.ContractNote, row, out contractNote, false);
                    valid = valid && TryParseDate(ColumnNames.Date, row, out dateOfTrade);
                    valid = valid && TryParseDecimal(ColumnNames.UnitPrice, row, out unitPrice);
                    valid = valid && TryParseDecimal(ColumnNames.Quantity, row, out quantity);
                    valid = valid && TryParseDecimal(ColumnNames.BrokerageGST, row, out brokerageGST);

                    if (valid)
                    {
                        // Any Type starting with "s" in any case forces a negative quantity
                        // whatever sign it had, so 100 and -100 both become -100; other types keep
                        // the sign as given.
                        if (row[ColumnNames.Type].ToString().ToLower().StartsWith("s"))
                            quantity = -Math.Abs(quantity);
                        // The instrument is ensured with Code as symbol and lookup code, Company
                        // as name, AUD, stock type, multiplier 1 and exchange ASX.
                        var historicalInstrument = _ImportContext.DatabaseService.EnsureInstrument(code, company, "AUD", InstrumentType.Stock, default(OptionType), null, decimal.One, decimal.Zero, code, "ASX");
                        // Brokerage+GST is used as the trade's commission and Contract Note as its
                        // reference.
                        trades.Add(new Statement.Trade(historicalInstrument, dateOfTrade, quantity, unitPrice, brokerageGST, "", contractNote));
                    }
                    else
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}", rowS), MessageType.Warning);
                }
                catch (Exception ex)
                {
                    // Any exception in a row, such as a missing Type column, becomes a warning,
                    // and the loop moves on to the next row.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", rowS, ex.Message), MessageType.Warning);
                }
            }
            return new List<Statement>() { trades };
        }
    }
}
