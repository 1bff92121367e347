/*
 * Converts the rows of a Saxo Bank trade export into the trades of a single Statement, and
 * produces no cash transactions. Each row is read column by column through the base-class parsers.
 * A row yields a trade only when every required column parses, it has a Trade ID, and the database
 * service returns an instrument for it. Rows that throw are reported as warnings and skipped, so
 * one bad row never stops the import.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PriraTor.Plugin.Model;
using PriraTor.Common.Feedback;
using PriraTor.Common;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class SaxoTrader : ExcelImporterBaseClass
    {
        /// <summary>
        /// Column header texts used to look up cells in each row.
        /// </summary>
        private class ColumnNames
        {
            public const string Account = "Account";
            public const string Product = "Product";
            public const string Instrument = "Instrument";
            public const string IsinCode = "Isin Code";
            public const string BS = "B/S";
            public const string Amount = "Amount";
            public const string InstrumentCurrency = "Instrument currency";
            public const string OrderType = "Order Type";
            public const string VenueDetail = "[VenueDetail]";
            public const string TradeID = "Trade ID";
            public const string OrderID = "Order ID";
            public const string TradeTime = "Trade Time";
            public const string Price = "Price";
            public const string strike = "Strike";
            public const string ExpiryDate = "Expiry Date";
            public const string FigureSize = "Figure Size";
            public const string TradedValue = "Traded Value";
            public const string BookedAmount = "Booked amount";
            public const string AccountCurrency = "Account currency";
        }

        public SaxoTrader()
        {
            _ShortDescription = "Saxo Bank";
            _ID = "Saxo_Bank_ID";
            _FirstButtonText = "Saxo Bank Excel file";
        }

        /// <summary>
        /// No columns are checked up front, so any table is accepted and problems surface per row
        /// while parsing.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        /// <summary>
        /// The list always holds exactly one statement, even when no row yields a trade.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            List<Statement> lst = new List<Statement>();
            Statement statement = new Statement();
            lst.Add(statement);

            foreach (DataRow row in table.Rows)
            {
                // Text form of the row, kept only for the warning message if the row throws.
                string lineNumber = Utils.RowToString(row);

                try
                {
                    int rowNr = 1;

                    string instrument = string.Empty;
                    string product = string.Empty;
                    DateTime date = DateTime.MinValue;
                    DateTime? expirationDate = DateTime.MinValue;
                    string operation = string.Empty;

                    decimal amount = 0;
                    decimal price = 0;
                    decimal strike = 0;
                    decimal figure = 1;

                    string instrumentCurrency = string.Empty;

                    // The && chain stops at the first failed parse, so later columns are not read
                    // and their variables keep the initial values set above.
                    bool result = rowNr != 0 && TryParseString(ColumnNames.Instrument, row, out instrument, false)
                        && TryParseString(ColumnNames.BS, row, out operation, false)
                        && TryParseDecimal(ColumnNames.Amount, row, out amount);

                    // A "sold" row, in any letter case, is forced negative whatever its sign in
                    // the file, so 50 and -50 both become -50; every other row keeps the sign as
                    // given.
                    if (operation.ToLower() == "sold") { amount = Math.Abs(amount) * -1; }

                    result = result && TryParseString(ColumnNames.InstrumentCurrency, row, out instrumentCurrency, false)
                        && TryParseString(ColumnNames.Product, row, out product, false)
                        && TryParseDate(ColumnNames.TradeTime, row, out date)
                        && TryParseDecimal(ColumnNames.Price, row, out price)
                        && TryParseDecimal(ColumnNames.strike, row, out strike);

                    DateTime expDate = DateTime.MinValue;
                    // The expiry date is optional: a failed parse leaves expirationDate at
                    // DateTime.MinValue and does not clear result.
                    if (result && TryParseDate(ColumnNames.ExpiryDate, row, out expDate))
                        expirationDate = expDate;

                    string venueDetail = string.Empty;
                    result = result && TryParseString(ColumnNames.VenueDetail, row, out venueDetail, false)
                              && TryParseDecimal(ColumnNames.FigureSize, row, out figure);

                    string ID;

                    // A row without a parsable Trade ID is skipped silently, with no warning.
                    if (result && TryParseString(ColumnNames.TradeID, row, out ID, false))
                    {
                        InstrumentType type = InstrumentType.Stock;

                        // A nonzero strike marks an option. Otherwise the product text decides the
                        // type, and any recognised product clears the expiration, while an Unknown
                        // type keeps the parsed expiry date.
                        if (strike != 0)
                        {
                            type = InstrumentType.Option;
                        }
                        else
                        {
                            type = ParseInstrumentType(product);

                            if (type != InstrumentType.Unknown)
                                expirationDate = null; // no exipiration for stock
                        }

                        // The instrument text is passed as several of the identifying arguments. A
                        // null result drops the row's trade without any message.
                        IHistoricalInstrument instrumentExists = _ImportContext.DatabaseService.EnsureInstrument(
                                                instrument, instrument, instrumentCurrency,
                                                type, OptionType.None, expirationDate, figure, strike, instrument, venueDetail
                                                );

                        if (instrumentExists != null)
                        {
                            // The Trade ID from the file is passed as the trade's last argument.
                            var trade = new Statement.Trade(instrumentExists, date, amount, price, 0, "", ID);
                            statement.Trades.Add(trade);
                        }
                    }

                    // cashTransactions remained unsupported in the case of the sample data
                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}",
                        lineNumber, ex.Message), MessageType.Warning);
                    continue;
                }
            }

            return lst;
        }

        /// <summary>
        /// Product text is compared in lower case, and the tests run in order: exactly "shares"
        /// gives Stock, anything containing "cfd" gives CFD, and anything starting with "fx" gives
        /// Currency. Because of that order, "FX CFD" becomes CFD, and "shares cfd" is CFD too
        /// because it is not exactly "shares". Anything else is Unknown.
        /// </summary>
        private InstrumentType ParseInstrumentType(string product)
        {
            string productType = product.ToLower();
            if (productType.Equals("shares"))
            {
                return InstrumentType.Stock;
            }
            else if (productType.Contains("cfd"))
            {
                return InstrumentType.CFD;
            }
            else if (productType.StartsWith("fx"))
            {
                return InstrumentType.Currency;
            }

            return InstrumentType.Unknown;
        }
    }
}
