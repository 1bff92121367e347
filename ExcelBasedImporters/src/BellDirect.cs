/*
 * Turns a Bell Direct CSV export into one AUD statement of ASX stock trades, with any GST added as
 * separate commission cash entries. The base class calls IsHeader to find the heading row and
 * ColumnsAreOK to confirm the required columns, then ProcessDataTable walks the rows. Rows that
 * are not completed or that miss a required value are skipped without a message. Brokerage goes
 * with each trade, while GST becomes a cash transaction linked to that trade's local ID.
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
    public class BellDirect : ExcelImporterBaseClass
    {
        #region ColumnNames

        /// <summary>
        /// Cells are looked up by these heading strings, so each one must match the export's
        /// heading text exactly, including spaces and symbols.
        /// </summary>
        public class ColumnNames
        {
            public const string DateCreated = "Date Created";

            public const string DateTransacted = "Date Transacted";

            public const string OrderID = "Order ID";

            public const string Description = "Description";

            public const string BuySell = "Buy/Sell";

            public const string Code = "Code";

            public const string Qty = "Qty";

            public const string QtyBooked = "Qty Booked";

            public const string QtyFilled = "Qty Filled";

            public const string OrderPrice = "Order Price $";

            public const string TradeValue = "Trade Value (exc. Brokerage)";

            public const string Brokerage = "Brokerage";

            public const string ASXClearFee = "ASX Clear Fee";

            public const string OptionExerciseFee = "Option Exercise Fee";

            public const string GST = "GST";

            public const string TotalAmount = "Total Amount";

            public const string AverageTransactedPrice = "Average Transacted Price";

            public const string Status = "Status";

            public const string ContractDetails = "Contract Details";
        }

        #endregion ColumnNames

        /// <summary>
        /// Only fills the inherited display and identity fields; no parsing state is set up here.
        /// </summary>
        public BellDirect()
        {
            _FirstButtonText = "Bell Direct csv";
            _ID = "BellDirectNew_ID";
            _ShortDescription = "Bell Direct";
        }

        /// <summary>
        /// The check is exact and case-sensitive, so a heading row whose first cell has extra
        /// spaces or different casing is not recognised.
        /// </summary>
        protected override bool IsHeader(string[] row)
        {
            return row[0] == ColumnNames.DateCreated;
        }

        /// <summary>
        /// Checks the seven columns ProcessDataTable treats as required and stops at the first
        /// missing one, so later columns go unchecked. Description, Order ID, Contract Details, GST
        /// and ASX Clear Fee are left out here because the row loop treats them as optional.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.DateTransacted, table, MessageType.Error, _ImportContext))
                return false;

            if (!Utils.CheckColumn(ColumnNames.BuySell, table, MessageType.Error, _ImportContext))
                return false;

            if (!Utils.CheckColumn(ColumnNames.Code, table, MessageType.Error, _ImportContext))
                return false;

            if (!Utils.CheckColumn(ColumnNames.QtyFilled, table, MessageType.Error, _ImportContext))
                return false;

            if (!Utils.CheckColumn(ColumnNames.AverageTransactedPrice, table, MessageType.Error, _ImportContext))
                return false;

            if (!Utils.CheckColumn(ColumnNames.Status, table, MessageType.Error, _ImportContext))
                return false;

            if (!Utils.CheckColumn(ColumnNames.Brokerage, table, MessageType.Error, _ImportContext))
                return false;

            return true;
        }

        /// <summary>
        /// Always returns a list holding one statement, even when no row imports; an empty table
        /// gives one statement with no trades.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            int linenum = 1;
            var listOfStatements = new List<Statement>();
            var statement = new Statement();
            // The currency is fixed to AUD rather than read from the file or the database.
            statement.BaseCurrency = "AUD";
            //rows are in reverse order!
            foreach (DataRow row in table.Rows.Cast<DataRow>().Reverse())
            {
                // parsing the values
                DateTime transactionDate = DateTime.Now;
                // The required parses are chained with &&, so once one fails, the later ones are never
                // called and their variables keep their initial values. If the date fails, status
                // stays empty and the row is skipped by the status check below.
                var success = true;
                success = success && TryParseDate(ColumnNames.DateTransacted, row, out transactionDate);

                string description = string.Empty;
                string code = string.Empty;
                string status = string.Empty;
                string buySell = string.Empty;
                string contractDetails = string.Empty;
                string reference = string.Empty;
                success = success && TryParseString(ColumnNames.Status, row, out status, false);
                // The match ignores case, so "Completed" and "COMPLETED" both pass. This check
                // runs before the success test, so every non-completed row is skipped whatever its
                // other values.
                if (status.ToLower() != "completed")
                    continue;

                // Description, Contract Details and Order ID do not feed success, so a row still
                // imports when any of them fails to parse.
                TryParseString(ColumnNames.Description, row, out description, false);
                success = success && TryParseString(ColumnNames.Code, row, out code, false);
                success = success && TryParseString(ColumnNames.BuySell, row, out buySell, false);
                TryParseString(ColumnNames.ContractDetails, row, out contractDetails, false);

                TryParseString(ColumnNames.OrderID, row, out reference, false);
                decimal qtyFilled = 0;
                decimal price = 0;
                decimal brokerage = 0;
                decimal gst = 0;
                decimal asxClear = 0;

                success = success && TryParseDecimal(ColumnNames.QtyFilled, row, out qtyFilled);
                success = success && TryParseDecimal(ColumnNames.AverageTransactedPrice, row, out price);
                success = success && TryParseDecimal(ColumnNames.Brokerage, row, out brokerage);
                // GST and ASX Clear Fee are optional in the same way; a failed GST parse does not
                // stop the trade from importing.
                TryParseDecimal(ColumnNames.GST, row, out gst);
                TryParseDecimal(ColumnNames.ASXClearFee, row, out asxClear);

                if (!success)
                    continue;

                // Sells are stored as negative quantities, for example a filled quantity of 100 on
                // a "Sell" row becomes -100.
                if (buySell.ToLower() == "sell")
                    qtyFilled *= -1;

                // open trade
                string localId = string.Format("{0}_{1}", reference, contractDetails);
                // localId joins the order ID and contract details with an underscore, so "123" and
                // "C9" give "123_C9". It becomes the trade's ID and links the GST entry below to
                // this trade. The instrument comes from EnsureInstrument with the code, AUD, stock
                // type and ASX.
                var trade = new Statement.Trade(_ImportContext.DatabaseService.EnsureInstrument(code, code, "AUD", InstrumentType.Stock, default(OptionType), null, 1, 0, code, "ASX"), transactionDate, qtyFilled, price, brokerage, "", localId);
                //asx symbol
                trade.DownloadSymbol = code + ".AX";

                statement.Add(trade);

                // gst
                if (gst != 0)
                {
                    // Only a non-zero GST creates an entry, for example 1.50 becomes a 1.50
                    // commission in AUD that carries the row's description.
                    var commission = new Statement.CashTransaction(transactionDate, gst, CashTransactionType.Commission, description, "AUD", linenum)
                    {
                        BindingOpenTransactionID = localId
                    };

                    statement.Add(commission);
                }
            }
            // Every imported row from the file ends up in this single statement.
            listOfStatements.Add(statement);

            return listOfStatements;
            }
    }
}
