/*
 * Imports an order-history spreadsheet into one Statement of trades. A row counts only if every
 * required field parses. Its multiplier is then derived from traded value, quantity and fill
 * price, and the instrument is classified as CFD or forex. ColumnsAreOK validates nothing up
 * front, so any missing column is only met while rows are parsed, and exceptions from that are
 * reported through the feedback service.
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
    public class LMAX : ExcelImporterBaseClass
    {
        private class ColumnNames
        {
            public const string Orderdate = "Order date";
            public const string OrderID = "Order ID";
            public const string InstructionID = "Instruction ID";
            public const string Instrument = "Instrument";
            public const string Currency = "Currency";
            public const string Orderdirection = "Order direction";
            public const string Ordertype = "Order type";
            public const string Tradedvalue = "Traded value";
            public const string Commission = "Commission";
            public const string Executionvenue = "Execution venue";
            public const string Status = "Status";
            public const string Orderquantity = "Order quantity";
            public const string Price = "Price";
            public const string Averagefillprice = "Average fill price";
            public const string RealisedPL = "Realised P/L";
            public const string Notes = "Notes";
            public const string UserPlacingOrder = "User Placing Order";
            public const string CommissionFP = "Commission (full precision)";
            public const string RealisedPLFP = "Realised P/L (full precision)";
        }

        public LMAX() : base()
        {
            _ShortDescription = "LMAX";
            _ID = "LMAX_ID";
            _FirstButtonText = "LMAX Order History";
        }

        /// <summary>
        /// Accepts every table; all checking happens row by row in ProcessDataTable.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<Statement> statements = new List<Statement>();
            Statement statement = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            foreach (DataRow row in table.Rows)
            {
                string content = ExcelReader.RowToString(row, false);
                // Rows with an empty second column are skipped.
                if (!string.IsNullOrEmpty(content) && !string.IsNullOrWhiteSpace(Convert.ToString(row[1])))
                    try
                    {
                        bool ok = true;

                        DateTime orderdate = DateTime.Now;
                        string orderid = string.Empty;
                        string instrument = string.Empty;
                        string currency = string.Empty;
                        string ordertype = string.Empty;
                        string orderdirection = string.Empty;
                        string status = string.Empty;
                        decimal commissionfp = decimal.Zero;
                        decimal orderquantity = decimal.Zero;
                        decimal averagefillprice = decimal.Zero;
                        decimal tradedvalue = decimal.Zero;

                        // Order date must match MM/dd/yyyy hh:mm:ss tt, a 12-hour clock with
                        // AM/PM. The chain stops at the first failure, and a row that fails this
                        // way is skipped without any message; only thrown exceptions are reported.
                        ok = ok && TryParseDateFormat(ColumnNames.Orderdate, row, "MM/dd/yyyy hh:mm:ss tt", out orderdate) &&
                            TryParseString(ColumnNames.Currency, row, out currency, false) &&
                            TryParseString(ColumnNames.OrderID, row, out orderid, false) &&
                            TryParseString(ColumnNames.Instrument, row, out instrument, false) &&
                            TryParseString(ColumnNames.Orderdirection, row, out orderdirection, false) &&
                            TryParseString(ColumnNames.Status, row, out status, false) &&
                            TryParseDecimal(ColumnNames.CommissionFP, row, out commissionfp) &&
                            TryParseDecimal(ColumnNames.Orderquantity, row, out orderquantity) &&
                            TryParseDecimal(ColumnNames.Averagefillprice, row, out averagefillprice) &&
                            TryParseDecimal(ColumnNames.Tradedvalue, row, out tradedvalue);

                        // The rate candidate is queued only for rows that parse.
                        if (ok && baseCurrency != currency)
                            statement.AddConversionRateDownloadCandidate(currency, orderdate);


                        if (ok)
                        {
                            decimal multiplier = decimal.One;
                            // Multiplier is traded value per unit of quantity times price: traded
                            // value 5000 for quantity -2 at 250 gives 5000 / (2 × 250) = 10.
                            // Math.Abs keeps the order direction out of it, and it stays 1 when
                            // price or quantity is zero.
                            if (averagefillprice != decimal.Zero && orderquantity != decimal.Zero)
                                multiplier = tradedvalue / (Math.Abs(orderquantity) * averagefillprice);
                            InstrumentType type = InstrumentType.CFD;
                            // A seven-character name containing a slash, such as EUR/USD, is
                            // treated as forex. The multiplier is folded into the quantity, so
                            // quantity 1 with multiplier 10000 becomes 10000 units at multiplier
                            // 1.
                            if (instrument.Contains("/") && instrument.Length == 7)
                            {
                                type = InstrumentType.Forex;
                                orderquantity *= multiplier;
                                multiplier = decimal.One;
                            }

                            // The instrument name serves as ticker, description and underlying.
                            // Commission comes from the full-precision column, and the order ID
                            // identifies the trade.
                            IHistoricalInstrument inst = _ImportContext.DatabaseService.EnsureInstrument(instrument, instrument, currency, type, OptionType.Unknown, null, multiplier, 0, instrument, ordertype);
                            statement.Trades.Add(new Statement.Trade(inst, orderdate, orderquantity, averagefillprice, commissionfp, "", orderid));
                        }
                    }
                    catch (Exception ex)
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", content, ex.Message), MessageType.Warning);
                    }
            }
            statements.Add(statement);

            return statements;
        }
    }
}
