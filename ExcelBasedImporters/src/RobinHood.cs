/*
 * Reads a RobinHood order sheet row by row and collects every row that parses fully into one
 * statement, returned as the only item of a list. ColumnsAreOK checks that the six columns named
 * in ColumnNames exist. ProcessDataTable reads the date, symbol, side, price, fees and quantity of
 * each row through the base class parse helpers. It then registers the symbol as a US-dollar stock
 * instrument through the database service and adds a trade linked to that instrument. Rows that
 * fail to parse are dropped, and exceptions become warnings without stopping the loop over the
 * remaining rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    /// <summary>
    /// Imports a RobinHood order export as US-dollar stock trades into a single statement.
    /// </summary>
    public class RobinHood : ExcelImporterBaseClass
    {
        #region Private Classes

        /// <summary>
        /// Header names for the six columns that each row is read from and that ColumnsAreOK
        /// requires.
        /// </summary>
        private class ColumnNames
        {
            public const string created = "created";
            public const string symbol = "symbol";
            public const string side = "side";
            public const string quantity = "quantity";
            public const string price = "price";
            public const string fees = "fees";
        } 

        #endregion Private Classes

        #region Public Constructors

        public RobinHood() : base()
        {
            _ShortDescription = "Robin Hood";
            _ID = "RobinHood";
            _FirstButtonText = "Robin Hood";
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Returns false at the first column that CheckColumn rejects, so the columns after it are
        /// not checked.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.created, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.symbol, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.side, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.quantity, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.price, table, MessageType.Error, _ImportContext))
            { return false; }

            if (!Utils.CheckColumn(ColumnNames.fees, table, MessageType.Error, _ImportContext))
            { return false; }

            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<Statement> statements = new List<Statement>();
            // A single statement gathers every row. It is added to the list even when no row
            // produced a trade.
            Statement statement = new Statement();

            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();

            foreach (DataRow dataRow in table.Rows)
            {
                // The row text serves three purposes: the emptiness check, the raw text stored on
                // the trade, and the warning message.
                string row = dataRow.RowToString(false);
                // Rows with an empty second column are skipped as non-order lines.
                if (string.IsNullOrEmpty(row) || string.IsNullOrWhiteSpace(Convert.ToString(dataRow[1])))
                    continue;

                try
                {
                    int i = 1;
                    DateTime date = DateTime.Now;
                    string symbol = string.Empty;
                    string side = string.Empty;
                    decimal quantity = 0m, price = 0m, fees = 0m;
                    // The parses run in order and stop at the first failure. A row where any field
                    // fails is dropped without a warning.
                    if (i != 0 
                        && TryParseDate(ColumnNames.created, dataRow, out date)
                        && TryParseString(ColumnNames.symbol, dataRow, out symbol, false)
                        && TryParseString(ColumnNames.side, dataRow, out side, false)
                        && TryParseDecimal(ColumnNames.price, dataRow, out price)
                        && TryParseDecimal(ColumnNames.fees, dataRow, out fees)
                        && TryParseDecimal(ColumnNames.quantity, dataRow, out quantity))
                    {
                        // Only the side "sell", compared without regard to case, is made negative.
                        if(side.ToLower() == "sell")
                        {
                            quantity *= -1;
                        }

                        // Makes sure the symbol exists as a USD stock instrument with a multiplier
                        // of 1 before the trade is attached to it.
                        IHistoricalInstrument instrument = _ImportContext.DatabaseService.EnsureInstrument(symbol, symbol, "USD", InstrumentType.Stock, OptionType.Undefined, null, 1.0m, 0m, symbol, "");

                        // Price and fees are passed as read, with no sign change, so only the
                        // quantity carries the direction. For example, a sell of 10 at 5 with fees
                        // of 0.02 is stored as quantity -10, price 5 and fees 0.02.
                        statement.Add(new Statement.Trade(instrument, date, quantity, price, fees, "", row));

                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown while parsing the row or creating its instrument skips
                    // only that row.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", row, ex.Message), MessageType.Warning);
                }
            }

            statements.Add(statement);

            return statements;
        }

        #endregion Protected Methods
    }
}
