/*
 * Turns each row of an old-style TradeStation table into a trade and groups the trades into one
 * statement per account number. Rows are read from last to first. For every row the account's
 * statement is found or created, the fields are read through the base class parsers, sells are
 * made negative, and rows with an underlying symbol become option trades in contracts of 100.
 * Trade times are spread out through the shared _LastInsertedTrades map, which remembers the
 * latest trade per ticker so that later trades on the same day get one more minute. A row that
 * fails to parse or throws is reported through the feedback service and skipped, and the import
 * goes on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ExcelBasedImporters;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class TradeStationOldFormat : ExcelImporterBaseClass
    {
        /// <summary>
        /// Header texts passed to the base class parsers to find each field in a row.
        /// </summary>
        private class ColumnNames
        {
            public const string AccountNumber = "Account Number";
            public const string Type = "Type";
            public const string TradeInd = "TradeInd";
            public const string Transaction = "Transaction";
            public const string Quantity = "Quantity";
            public const string Cusip = "Cusip";
            public const string ADP = "ADP";
            public const string Symbol = "Symbol";
            public const string CallPut = "CallPut";
            public const string UnderlyingSymbol = "UnderlyingSymbol";
            public const string ExpireDate = "ExpireDate";
            public const string StrikePrice = "StrikePrice";
            public const string TD = "TD";
            public const string SD = "SD";
            public const string ActivityDate = "Activity Date";
            public const string Price = "Price";
            public const string Amount = "Amount";
            public const string CurrencyCode = "CurrencyCode";
            public const string Commission = "Commission";
            public const string Description = "Description";
            public const string ActivityTime = "Activity Time";
            public const string OrderID = "Order ID";
        }

        public TradeStationOldFormat()
        {
            _Hidden = true;

            _ShortDescription = "TradeStation Old Format";
            _ID = "TradeStation_Old_ID";
            _FirstButtonText = "TradeStation old style csv file";
        }

        /// <summary>
        /// Accepts every table as it is; no header is checked here.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // One statement per account number, keyed by the raw account text.
            Dictionary<string, Statement> statements = new Dictionary<string, Statement>();
            Statement statement = null;
            // Rows are visited from last to first, so _LastInsertedTrades, and with it the minute
            // spacing below, follows that reversed order.
            foreach (DataRow row in table.Rows.Cast<DataRow>().Reverse())
            {
                // The row text is built before parsing so that every error message can quote the
                // whole line.
                string line = Utils.RowToString(row);
                try
                {
                    var instrumentType = InstrumentType.Stock;
                    var optionType = default(OptionType);
                    var contractSize = 1.0m;
                    DateTime? expiration = null;
                    var tradedDate = DateTime.Now;
                    var parsedOk = true;
                    var accountName = string.Empty;
                    var transactionCode = string.Empty;
                    var ticker = string.Empty;
                    var currencyCode = string.Empty;
                    var instrumentName = string.Empty;
                    var underlying = string.Empty;
                    var callPut = string.Empty;
                    var order_ID = string.Empty;
                    var quantity = 0.0m;
                    var strike = 0.0m;
                    var price = 0.0m;
                    var amount = 0.0m;
                    var tradedCommission = 0.0m;

                    parsedOk = parsedOk && TryParseString(ColumnNames.AccountNumber, row, out accountName, false);

                    // The statement is created as soon as the account is read, before the date
                    // check below, and it uses the account number as both name and ID.
                    if (!statements.TryGetValue(accountName, out statement))
                    {
                        statement = new Statement();
                        statements[accountName] = statement;
                        statement.AccountName = accountName;
                        statement.AccountID = accountName;
                    }

                    parsedOk = parsedOk && TryParseDate(ColumnNames.ActivityTime, row, out tradedDate);
                    // Up to here only the account number and the activity time decide whether the
                    // row is kept; failing either one logs the line and moves on to the next row.
                    if (!parsedOk)
                    {
                        _ImportContext.FeedbackService.AddStatusText("Unable to parse line: " + line, MessageType.Error);
                        continue;
                    }
                    parsedOk = parsedOk && TryParseString(ColumnNames.Transaction, row, out transactionCode, false);
                    parsedOk = parsedOk && TryParseString(ColumnNames.Symbol, row, out ticker, false);
                    parsedOk = parsedOk && TryParseString(ColumnNames.UnderlyingSymbol, row, out underlying, false);
                    parsedOk = parsedOk && TryParseString(ColumnNames.CurrencyCode, row, out currencyCode, false);
                    parsedOk = parsedOk && TryParseString(ColumnNames.Description, row, out instrumentName, false);
                    parsedOk = parsedOk && TryParseString(ColumnNames.OrderID, row, out order_ID, false);


                    parsedOk = parsedOk && TryParseDecimal(ColumnNames.Quantity, row, out quantity);
                    parsedOk = parsedOk && TryParseDecimal(ColumnNames.Price, row, out price);
                    parsedOk = parsedOk && TryParseDecimal(ColumnNames.Amount, row, out amount);
                    parsedOk = parsedOk && TryParseDecimal(ColumnNames.Commission, row, out tradedCommission);
                    // Sell rows are stored with a negative quantity, and the comparison ignores
                    // case through ToLower; for example, "SELL" of 300 becomes -300.
                    if (transactionCode.ToLower() == "sell")
                    {
                        quantity *= -1;
                    }

                    // A non-blank underlying symbol is what marks the row as an option; the Symbol
                    // column then holds the option's own ticker.
                    if (!string.IsNullOrWhiteSpace(underlying))
                    {
                        //OPTIONS
                        parsedOk = parsedOk && TryParseDecimal(ColumnNames.StrikePrice, row, out strike);
                        parsedOk = parsedOk && TryParseString(ColumnNames.CallPut, row, out callPut, false);
                        contractSize = 100;
                        // The quantity is given in shares and turned into contracts of 100; for
                        // example, a sell of 300 becomes -300 and then -3 contracts.
                        quantity /= 100;
                        var expirationParsed = DateTime.Now;
                        parsedOk = parsedOk && TryParseDate(ColumnNames.ExpireDate, row, out expirationParsed);
                        // parsedOk here also carries every earlier string and decimal parse, so a
                        // failure in any of them skips an option row at this point.
                        if (parsedOk)
                        {
                            expiration = expirationParsed;
                        }
                        else
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to parse line: " + line, MessageType.Error);
                            continue;
                        }
                        // Only the first letter counts, so "Call", "C" and "call" all map to a
                        // call; any other text leaves optionType at its default value.
                        if (callPut.ToLower().StartsWith("c"))
                        {
                            optionType = OptionType.Call;
                        }
                        else if (callPut.ToLower().StartsWith("p"))
                        {
                            optionType = OptionType.Put;
                        }
                        instrumentType = InstrumentType.Option;
                    }
                    else
                    {
                        // Stocks use their own ticker as the underlying, so the trade's
                        // UnderlyingSymbol is filled for them too.
                        underlying = ticker;
                    }

                    Statement.Trade trade = null;
                    // _LastInsertedTrades holds the latest trade per ticker and, as a base class
                    // member, carries entries from earlier rows of this loop.
                    if (_LastInsertedTrades.ContainsKey(ticker))
                    {
                        trade = _LastInsertedTrades[ticker];
                    }
                    bool sameDay = false;
                    if (trade != null && trade.Ticker == ticker)
                    {
                        // On the same calendar day the new trade takes the previous trade's time
                        // plus one minute, whatever the row's own time of day. For example, after
                        // a trade at 10:00, a second trade in that ticker gets 10:01 and a third
                        // gets 10:02.
                        if (trade.Date.Year == tradedDate.Year && trade.Date.Month == tradedDate.Month && trade.Date.Day == tradedDate.Day)
                        {
                            tradedDate = trade.Date;
                            tradedDate = tradedDate.AddMinutes(1);
                            sameDay = true;
                        }
                    }
                    // The first trade of a ticker on a day is placed at 10:00 when the activity
                    // time has no time of day; a parsed time of day is kept.
                    if (!sameDay && tradedDate.TimeOfDay == TimeSpan.Zero)
                    {
                        tradedDate = tradedDate.AddHours(10);
                    }
                    // The instrument is looked up or created with all option attributes; for
                    // stocks the strike is 0, the expiration is null and the contract size is 1.
                    var instrument = _ImportContext.DatabaseService.EnsureInstrument(ticker, instrumentName, currencyCode, instrumentType, optionType, expiration, contractSize, strike, underlying);
                    var newTrade = new Statement.Trade(instrument, tradedDate, quantity, price, tradedCommission, "", order_ID);

                    // Trades in a currency other than the base currency register their date so the
                    // statement can fetch a conversion rate for it.
                    if (instrument.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
                    {
                        statement.AddConversionRateDownloadCandidate(newTrade.Currency, tradedDate);
                    }
                    newTrade.UnderlyingSymbol = underlying;

                    statement.Add(newTrade);
                    // Remembering the trade here is what lets the next row with the same ticker on
                    // the same day be placed one minute later.
                    _LastInsertedTrades[ticker] = newTrade;
                }
                catch (Exception e)
                {
                    // Any exception in a row is reported with its message and the row text, and
                    // the loop continues with the next row.
                    _ImportContext.FeedbackService.AddStatusText("Error: " + e.Message, MessageType.Error);
                    _ImportContext.FeedbackService.AddStatusText("Unable to parse line: " + line, MessageType.Error);
                }
            }
            return statements.Values.ToList();
        }
    }
}
