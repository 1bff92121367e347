/*
 * Reads a Scottrade export into one Statement, in the database's base currency. Rows are walked
 * from last to first and routed by their RecordType cell. "trade" rows become stock or option
 * trades, with options detected from the Description text and any nonzero Interest also booked as
 * a cash transaction. "financial" rows become cash transactions typed by keywords in ActionNameUS
 * and Description. Trades of one ticker on the same day get times a minute apart through the
 * _LastInsertedTrades map. Rows that throw are reported as warnings and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using PriraTor.Plugin.Model;
using System.Text.RegularExpressions;
using PriraTor.Plugin.Utils;
using PriraTor.Common.Feedback;
using PriraTor.Common;

namespace ExcelBasedImporters
{
    public class Scottrade : ExcelImporterBaseClass
    {
        /// <summary>
        /// Matches descriptions containing "OPTION", a word, a six-digit yyMMdd expiry immediately
        /// followed by C or P, then strike digits with an optional dot and at most one decimal
        /// digit.
        /// </summary>
        Regex _OptionPattern = new Regex(@".*OPTION\s+\w+\s+(?<date>\d{6})(?<pc>[C|P])(?<strike>\d+[.]?\d?)\s+.*");

        private class ColumnNames
        {
            public const string Symbol = "Symbol";
            public const string Quantity = "Quantity";
            public const string Price = "Price";
            public const string ActionNameUS = "ActionNameUS";
            public const string TradeDate = "TradeDate";
            public const string SettledDate = "SettledDate";
            public const string Interest = "Interest";
            public const string Amount = "Amount";
            public const string Commission = "Commission";
            public const string Fees = "Fees";
            public const string CUSIP = "CUSIP";
            public const string Description = "Description";
            public const string ActionId = "ActionId";
            public const string TradeNumber = "TradeNumber";
            public const string RecordType = "RecordType";
            public const string TaxLotNumber = "TaxLotNumber";
        }

        public Scottrade()
        {
            _ShortDescription = "Scottrade";
            _ID = "Scotttrade_ID";
            _FirstButtonText = "Scottrade Excel file";
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // Passed as the last argument of every cash transaction and never changed, so each one
            // receives 1.
            int rowNr = 1;
            var statement = new Statement();
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = baseCurrency;

            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dataRow = table.Rows[i];

                string lineNumber = ExcelReader.RowToString(dataRow, false);

                try
                {
                    // Both cells are cast to string, so a DBNull in either throws and the row is
                    // reported by the catch.
                    string instrumentType = (string)dataRow[ColumnNames.ActionNameUS];
                    DateTime date;

                    string description = (string) dataRow[ColumnNames.Description];

                    // Rows with an unparsable TradeDate are reported and skipped before the record
                    // type is even examined.
                    if (!TryParseDate(ColumnNames.TradeDate, dataRow, out date))
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: unknown date pattern",
                        lineNumber), MessageType.Warning);
                        continue;
                    }


                    // RecordType is compared case-insensitively. Rows that are neither "trade" nor
                    // "financial" produce nothing.
                    if (dataRow[ColumnNames.RecordType].ToString().ToLower() == "trade")
                    {
                        string ticker = dataRow[ColumnNames.Symbol].ToString();

                        decimal quantity = 0;
                        // A failed quantity or price is reported as an error, but the row is not
                        // skipped and the trade is still built.
                        if (!TryParseDecimal(ColumnNames.Quantity, dataRow, out quantity))
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to parse quantity: " + (string)dataRow[ColumnNames.Quantity], MessageType.Error);
                        }

                        decimal price = 0;
                        if (!TryParseDecimal(ColumnNames.Price, dataRow, out price))
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to parse price: " + (string)dataRow[ColumnNames.Price], MessageType.Error);
                        }

                        Statement.Trade lastTrade = null;
                        if (_LastInsertedTrades.ContainsKey(ticker)) lastTrade = _LastInsertedTrades[ticker];

                        // If the previous trade of this ticker fell on the same calendar day, this
                        // trade is placed one minute after it. Otherwise the trade date is shifted
                        // by ten hours.
                        if (lastTrade != null)
                        {
                            if (lastTrade.Ticker == ticker && lastTrade.Date.Year == date.Year && lastTrade.Date.Month == date.Month && lastTrade.Date.Day == date.Day)
                            {
                                date = lastTrade.Date;
                                date = date.AddMinutes(1);
                            }
                            else
                                date = date.AddHours(10);
                        }
                        else
                        {
                            date = date.AddHours(10);
                        }


                        InstrumentType type = InstrumentType.Stock;

                        DateTime expiration = DateTime.MinValue;
                        Match om = _OptionPattern.Match(dataRow[ColumnNames.Description].ToString());
                        OptionType optionType = OptionType.None;
                        decimal strike = 0m;
                        decimal multiplier = 1;

                        if (om.Success)
                        {
                            type = InstrumentType.Option;

                            // ParseExact throws on an invalid six-digit date, which sends the
                            // whole row to the catch.
                            expiration = DateTime.ParseExact(om.Groups["date"].Value, "yyMMdd", _Culture);
                            decimal.TryParse(om.Groups["strike"].Value, out strike);

                            // The captured strike is scaled down by 1000, so "50000" becomes 50.
                            strike = strike / 1000;
                            

                            if (om.Groups["pc"].Value == "C")
                            {
                                optionType = OptionType.Call;
                            }
                            if (om.Groups["pc"].Value == "P")
                            {
                                optionType = OptionType.Put;
                            }

                            // Option trades use a contract multiplier of 100; stocks keep 1.
                            multiplier = 100;
                        }
                      
                        decimal interest = 0;
                        TryParseDecimal(ColumnNames.Interest, dataRow, out interest);
                        // Interest on a trade row is booked as its own cash transaction, using the
                        // already adjusted trade time. A positive value counts as received and a
                        // negative one as paid.
                        if (interest != 0)
                        {
                            var cashTransaction = new Statement.CashTransaction(date, interest, 
                                interest > 0 ? CashTransactionType.InterestReceived : CashTransactionType.Interest, 
                                "", baseCurrency, rowNr);
                            statement.CashTransactions.Add(cashTransaction);
                        }

                        decimal commission = 0m;
                        decimal other = 0;
                        TryParseDecimal(ColumnNames.Commission, dataRow, out commission);
                        TryParseDecimal(ColumnNames.Fees, dataRow, out other);

                        // Commission and fees are summed into the trade's single commission
                        // argument.
                        var trade = new Statement.Trade(date, ticker, description, quantity, multiplier, price, baseCurrency,
                            type, "", commission + other, "", expiration, optionType, strike, lineNumber);

                        _LastInsertedTrades[ticker] = trade;
                        statement.Trades.Add(trade);
                    }

                    if (dataRow[ColumnNames.RecordType].ToString().ToLower() == "financial")
                    {
                        instrumentType = instrumentType.ToLower();
                        
                        CashTransactionType transactionType = CashTransactionType.Deposit;

                        decimal amount = 0;
                        // The amount is parsed with NumberStyles.Any and the importer's culture. A
                        // failure reports an error and skips the row.
                        if (!decimal.TryParse((string)dataRow[ColumnNames.Amount], System.Globalization.NumberStyles.Any, _Culture, out amount))
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to parse amount: " + (string)dataRow[ColumnNames.Amount], MessageType.Error);
                            continue;
                        }

                        // The keyword checks all run in order, and each match overrides the
                        // earlier ones. For example, "dividend in lieu" ends as withholding tax,
                        // and zero-amount interest keeps the earlier type. A deposit is forced
                        // positive and a withdrawal forced negative, so a withdrawal of 200 is
                        // booked as -200.
                        if (instrumentType.Contains("dividend"))
                        {
                            transactionType = CashTransactionType.DividendReceived;
                        }

                        if (instrumentType.Contains("lieu"))
                        {
                            transactionType = CashTransactionType.DividendWithholdingTax;
                        }

                        if (instrumentType.Contains("adjustment") || description.ToLower().Contains("adjustment") || description.ToLower().Contains("comm adj"))
                        {
                            transactionType = CashTransactionType.DateAdjustment;
                        }

                        if (instrumentType.Contains("interest") && amount < 0)
                        {
                            transactionType = CashTransactionType.Interest;
                        }

                        if (instrumentType.Contains("interest") && amount > 0)
                        {
                            transactionType = CashTransactionType.InterestReceived;
                        }

                        if (instrumentType.Contains("deposit") || description.ToLower().Contains("deposit"))
                        {
                            transactionType = CashTransactionType.Deposit;
                            amount = Math.Abs(amount);
                        }

                        if (instrumentType.Contains("withdraw"))
                        {
                            transactionType = CashTransactionType.Withdrawal;
                            amount = Math.Abs(amount) * -1;
                        }

                        var cashTransaction = new Statement.CashTransaction(date, amount, transactionType, description,
                                baseCurrency, rowNr);
                        statement.CashTransactions.Add(cashTransaction);
                    }

                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}",
                        lineNumber, ex.Message), MessageType.Warning);
                    continue;
                }
            }

            return new List<Statement>() { statement };
        }

        /// <summary>
        /// No columns are checked up front, so any table is accepted.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }
    }
}
