/*
 * Reads a table whose columns are found by the header names in ColumnNames and turns each row into
 * a stock trade, grouped into one Statement per account. ColumnsAreOK accepts any table, so column
 * problems only surface while rows are processed. A row becomes a trade only when every field
 * reads. Rows that throw are reported as warnings and the loop moves on.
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
    public class SureTrader : ExcelImporterBaseClass
    {
        /// <summary>
        /// Header texts expected in the table; each one is the column name given to the parse
        /// helpers.
        /// </summary>
        private class ColumnNames
        {
            public const string Account = "Account";
            public const string TradeDate = "Trade Date";
            public const string AcctType = "Acct Type";
            public const string BS = "B/S";
            public const string Symbol = "Symbol";
            public const string Quantity = "Quantity";
            public const string Price = "Price";
            public const string ExecTime = "Exec Time";
            public const string Commission = "Commission";
            public const string TradeFee1 = "Trade Fee 1";
            public const string TradeFee2 = "Trade Fee 2";
            public const string TradeFee3 = "Trade Fee 3";
            public const string ExecBroker = "Exec Broker";
            public const string Currency = "Currency";
            public const string Note = "Note";
        }

        public SureTrader()
        {
            _ShortDescription = "SureTrader";
            _ID = "SureTrader_ID";
            _FirstButtonText = "SureTrader Excel file";
        }

        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        /// <summary>
        /// Statements are keyed by the Account cell text; the xlsx flag is not used.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            Dictionary<string, Statement> result = new Dictionary<string, Statement>();

            foreach ( DataRow row in table.Rows.Cast<DataRow>() )
            {
                string sourceColumnString = ExcelReader.RowToString( row, false );
                string foundStatementAccountID = string.Empty;
                try
                {


                    TryParseString( ColumnNames.Account, row, out foundStatementAccountID, false );

                    // The statement for an account is created before the rest of the row is
                    // checked, so an account whose rows all fail still yields an empty Statement
                    // carrying the base currency.
                    Statement currentStatement;
                    if ( !result.TryGetValue( foundStatementAccountID, out currentStatement ) )
                    {
                        currentStatement = new Statement();
                        currentStatement.BaseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
                        currentStatement.AccountID = foundStatementAccountID;
                        result[ foundStatementAccountID ] = currentStatement;
                    }

                    bool foundData = true;

                    DateTime tradeDate = DateTime.Now;
                    foundData = foundData && TryParseDate( ColumnNames.TradeDate, row, out tradeDate );

                    string sideTraded = string.Empty;
                    string tradedSymbol = string.Empty;
                    string currencyUsed = string.Empty;

                    // foundData records whether parsing failed; the trade is added only when
                    // every field could be read.
                    foundData = foundData &&
                                TryParseString( ColumnNames.BS, row, out sideTraded, false ) &&
                                TryParseString( ColumnNames.Symbol, row, out tradedSymbol, false ) &&
                                TryParseString( ColumnNames.Currency, row, out currencyUsed, false );

                    decimal quantity = 0;
                    decimal price = 0;
                    decimal commission = 0;
                    decimal tradeFee1 = 0;
                    decimal tradeFee2 = 0;
                    decimal tradeFee3 = 0;
                    // Because of the && chain, parsing stops at the first failure and later values
                    // keep their 0 defaults; the row is then skipped at the continue below.
                    foundData = foundData &&
                                TryParseDecimal( ColumnNames.Quantity, row, out quantity ) &&
                                TryParseDecimal( ColumnNames.Price, row, out price ) &&
                                TryParseDecimal( ColumnNames.Commission, row, out commission ) &&
                                TryParseDecimal( ColumnNames.TradeFee1, row, out tradeFee1 ) &&
                                TryParseDecimal( ColumnNames.TradeFee2, row, out tradeFee2 ) &&
                                TryParseDecimal( ColumnNames.TradeFee3, row, out tradeFee3 );

                    // Side text that contains "sell" in any case makes the quantity negative;
                    // anything else counts as a buy.
                    if ( sideTraded.ToLower().Contains( "sell" ) )
                    {
                        quantity *= -1;
                    }

                    // The three trade fees are folded into the commission, e.g. commission 1.00
                    // with fees 0.02, 0.01 and 0 gives 1.03.
                    commission += tradeFee1 + tradeFee2 + tradeFee3;

                    DateTime execDate = tradeDate;
                    // Exec Time is parsed as a time of day on its own; only its hour, minute and
                    // second are used below.
                    foundData = foundData && TryParseDateFormat( ColumnNames.ExecTime, row, "HH:mm:ss", out execDate );
                    if ( !foundData )
                    {
                        continue;
                    }

                    // Adds the execution time to the trade date, so a date read at midnight with
                    // exec time 14:05:30 gives that day at 14:05:30; any time already in the trade
                    // date is added on top.
                    DateTime fillTime = tradeDate.AddHours( execDate.Hour ).AddMinutes( execDate.Minute ).AddSeconds( execDate.Second );

                    // The instrument is ensured as InstrumentType.Stock in the row's currency,
                    // with the symbol passed for each name argument, and the raw row text is the
                    // trade's last argument.
                    Statement.Trade localTrade = new Statement.Trade( 
                        _ImportContext.DatabaseService.EnsureInstrument(tradedSymbol, tradedSymbol, currencyUsed, InstrumentType.Stock, default(OptionType), null, 1m, 0m, tradedSymbol, ""), 
                        fillTime, quantity, price, commission, "", sourceColumnString );

                    currentStatement.Add( localTrade );
                }
                catch ( Exception ex )
                {
                    // Includes the raw row text so the failing line can be found in the file.
                    _ImportContext.FeedbackService.AddStatusText( string.Format( "Unable to parse line: {0}  message: {1}", sourceColumnString, ex.Message ), MessageType.Warning );
                }
            }

            // One Statement for each distinct Account value seen, including accounts without a
            // valid trade.
            return result.Values.ToList();
        }
    }
}
