/*
 * Turns a trade-execution spreadsheet into one statement after ColumnsAreOK confirms the needed
 * headers. Every row becomes one USD equity trade with contract size 1, signed by side, carrying
 * the ECN fee as commission and the order id as trade id. A row whose cells can't be read is
 * reported and skipped while the rest still import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class SpeedTrader : ExcelImporterBaseClass
    {
        private class ColumnNames
        {
            public const string Account = "Account";
            public const string Side = "Side";
            public const string OrderID = "Order ID";
            public const string Size = "Size";
            public const string Price = "Price";
            public const string Symbol = "Symbol";
            public const string Exchange = "Exchange";
            public const string EcnFee = "ECN Fee";
            public const string ExecutionTime = "Execution Time";
        }

        private class ColumnNamesNew
        {
           
        }

        public SpeedTrader()
            : base()
        {
            _ShortDescription = "SpeedTrader";
            _ID = "SpeedTrader_ID";
            _FirstButtonText = "SpeedTrader Excel file";
        }


        protected override List<PriraTor.Plugin.Model.Statement> ProcessDataTable(DataTable table, bool xlsx)
        {

            Statement statement = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = baseCurrency;


            foreach (DataRow row in table.Rows)
            {
                string textLine = ExcelReader.RowToString(row, false);
                try
                {
                    // Each cell is cast to string, so a DBNull or non-text cell throws
                    // InvalidCastException and sends the row to the catch block.
                    string tradeID = (string)row[ColumnNames.OrderID];

                    // NumberStyles.Any in the importer's culture accepts thousands separators,
                    // currency symbols and parentheses.
                    decimal size = decimal.Parse((string)row[ColumnNames.Size], NumberStyles.Any, _Culture);
                    decimal price = decimal.Parse((string)row[ColumnNames.Price], NumberStyles.Any, _Culture);
                    string symbol = (string)row[ColumnNames.Symbol];
                    // The fee is passed on with whatever sign it has in the file.
                    decimal commission = decimal.Parse((string)row[ColumnNames.EcnFee], NumberStyles.Any, _Culture);
                    // Parsed as it stands, so the time zone and format come from the text and
                    // _Culture.
                    DateTime creationDate = DateTime.Parse((string)row[ColumnNames.ExecutionTime], _Culture);
                    decimal contractSize = 1;
                    string exchange = (string)row[ColumnNames.Exchange];



                    // Only the exact text "Sell" negates the size; any other casing or value stays
                    // positive, so 100 sold becomes −100.
                    if ((string)row[ColumnNames.Side] == "Sell")
                    {
                        size = size * (-1);
                    }


                    Statement.Trade trade = new Statement.Trade(creationDate, symbol, symbol, size, contractSize,
                        price, "USD", InstrumentType.Equity, exchange, commission, "", tradeID);

                    statement.Trades.Add(trade);


                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}",
                        textLine, ex.Message), PriraTor.Common.Feedback.MessageType.Error);
                }

            }


            // One statement is returned even when every row failed.
            return new List<Statement>() { statement };
        }





        /// <summary>
        /// Checks eight headers in order, passing Warning as the message type, and returns false at
        /// the first failed check; Account is neither checked nor read.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Side, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.OrderID, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Size, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Price, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Symbol, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.EcnFee, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.ExecutionTime, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Exchange, table, PriraTor.Common.Feedback.MessageType.Warning, _ImportContext))
                return false;

            return true;
        }

    }
}
