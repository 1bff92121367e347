/*
 * Turns a Scotia summary spreadsheet into one statement of stock trades and cash transactions.
 * ColumnsAreOK rejects the table when a required header is missing. ProcessDataTable then reads
 * the rows in sheet order, turning buy and sell rows into trades and deposit or withdrawal rows
 * into cash transactions. A row it cannot read is reported as a warning and the import goes on.
 * Trades of one symbol on one date get times a minute apart, so the times depend on the order of
 * the rows.
 */
using System;
using System.Collections.Generic;
using System.Data;

using PriraTor.Common;
using PriraTor.Common.Feedback;

namespace ExcelBasedImporters.Scotia
{
    public class Scotia : ExcelImporterBaseClass
    {
        public Scotia()
        {
            _FirstButtonText = "Scotia Summary";
            _ID = "Scotia_Summary_ID";
            _ShortDescription = "Scotia Summary";
        }

        #region Implementation of ExcelImporterBaseClass

        /// <summary>
        /// Checks the headers one at a time and returns false at the first missing one, so only
        /// that header is reported; Settlement Amount, Settlement Date and Gross Amount are read by
        /// ProcessDataTable without being in this list.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Description, table, MessageType.Error, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Symbol, table, MessageType.Error, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.TransactionDate, table, MessageType.Error, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Type, table, MessageType.Error, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Quantity, table, MessageType.Error, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.CurrencyOfPrice, table, MessageType.Error, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Price, table, MessageType.Error, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.Commissions, table, MessageType.Error, _ImportContext))
                return false;
            if (!Utils.CheckColumn(ColumnNames.FXRate, table, MessageType.Error, _ImportContext))
                return false;

            return true;
        }

        protected override List<PriraTor.Plugin.Model.Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // Keeps only the latest trade per symbol, so the most recent trade of a symbol decides
            // the time given to the next one.
            var allTrades = new Dictionary<string, PriraTor.Plugin.Model.Statement.Trade>();
            List<PriraTor.Plugin.Model.Statement> statements = new List<PriraTor.Plugin.Model.Statement>();
            // All rows go into this single statement, so the returned list always has exactly one
            // entry, even for an empty table.
            PriraTor.Plugin.Model.Statement statement = new PriraTor.Plugin.Model.Statement();
            statements.Add(statement);
            foreach (DataRow row in table.Rows)
            {
                var rowText = Utils.RowToString(row);
                try
                {
                    // Each parse joined by && runs only while success is still true, so after the
                    // first failure the later fields keep their starting values.
                    bool success = true;

                    string type = string.Empty;
                    string currency = "USD";
                    string description = string.Empty;
                    decimal price = 0;
                    decimal fxrate = 1;
                    decimal settlementAmount = 0;
                    DateTime tradedate = DateTime.MinValue;
                    DateTime settlementdate = DateTime.MinValue;

                    success = success && TryParseString(ColumnNames.Type, row, out type, false);
                    success = success && TryParseDecimal(ColumnNames.SettlementAmount, row, out settlementAmount);
                    // The settlement date is optional: its result does not affect success, and it
                    // is set on a trade only when it differs from DateTime.MinValue.
                    TryParseDateFormat(ColumnNames.SettlementDate, row, "dd-MMM-yy", out settlementdate);
                    success = success && TryParseDateFormat(ColumnNames.TransactionDate, row, "dd-MMM-yy", out tradedate);
                    success = success && TryParseString(ColumnNames.CurrencyOfPrice, row, out currency, false);
                    success = success && TryParseString(ColumnNames.Description, row, out description, false);
                    // A missing or unreadable F/X Rate falls back to 1, and a rate of 1 later
                    // means the rate is downloaded instead of taken from the row.
                    if (!TryParseDecimal(ColumnNames.FXRate, row, out fxrate))
                        fxrate = 1;

                    // Type matching ignores case; rows of any other type are skipped without a
                    // warning.
                    if (type.ToLower() == "buy" || type.ToLower() == "sell")
                    {
                        // Rows whose Price cell contains the lowercase text "total" are dropped
                        // before the trade fields are parsed, with no warning; "Total" with a
                        // capital does not match.
                        if (row[ColumnNames.Price].ToString().Contains("total"))
                            continue;

                        string symbol = "";
                        decimal gross = 0;
                        decimal qty = 0;

                        success = success && TryParseString(ColumnNames.Symbol, row, out symbol, false);
                        success = success && TryParseDecimal(ColumnNames.Quantity, row, out qty);
                        success = success && TryParseDecimal(ColumnNames.Price, row, out price);
                        // Gross Amount only has to parse; its value is not used afterwards.
                        success = success && TryParseDecimal(ColumnNames.GrossAmount, row, out gross);

                        decimal fee = 0;
                        success = success && TryParseDecimal(ColumnNames.Commissions, row, out fee);
                        // This check covers both the shared fields above and the trade fields, so
                        // a rejected row gives one warning.
                        if (!success)
                        {
                            _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowText}", MessageType.Warning);
                            continue;
                        }

                        // Each trade gets a time of day so trades on the same date keep their
                        // order. The first trade of a symbol on a date gets 09:30, and each
                        // following one gets the previous trade's time plus a minute. For example,
                        // three rows of one symbol on the same date become 09:30, 09:31 and 09:32,
                        // and a trade on another date resets to 09:30.
                        if (allTrades.ContainsKey(symbol))
                        {
                            if (allTrades[symbol].Date.Date == tradedate)
                            {
                                tradedate = allTrades[symbol].Date.AddMinutes(1);
                            }
                            else
                            {
                                tradedate = tradedate.AddHours(9).AddMinutes(30);
                            }
                        }
                        else
                        {
                            tradedate = tradedate.AddHours(9).AddMinutes(30);
                        }
                        var instrumentType = InstrumentType.Stock;

                        // The instrument is ensured as a plain stock with multiplier 1. Quantity
                        // and price are passed with the signs they have in the sheet, and the
                        // commission is multiplied by the F/X rate, e.g. 9.99 at rate 1.35 gives
                        // 13.4865.
                        PriraTor.Plugin.Model.Statement.Trade newTrade = new PriraTor.Plugin.Model.Statement.Trade(
                            _ImportContext.DatabaseService.EnsureInstrument(symbol,
                                description,
                                currency,
                                instrumentType,
                                OptionType.None,
                                null,
                                1, 0, symbol, ""), tradedate, qty, price, fee * fxrate, "", rowText);

                        // Stored after the time shift, so the next trade of this symbol on the
                        // same date counts on from this trade's time.
                        allTrades[symbol] = newTrade;

                        if (settlementdate != DateTime.MinValue)
                            newTrade.SettlementDate = settlementdate;
                        statement.Add(newTrade);
                        // For a non-base currency, a rate of 1, including the fallback, queues a
                        // download of the rate at the trade time; any other rate is recorded
                        // directly with the shifted trade time.
                        if (currency != _ImportContext.DatabaseService.GetBaseCurrency())
                        {
                            if (fxrate == 1)
                                statement.AddConversionRateDownloadCandidate(currency, tradedate);
                            else
                                statement.ConversionRates.Add(new PriraTor.Plugin.Model.Statement.ConversionRate(currency, tradedate, fxrate));

                        }
                    }
                    else if (type.ToLower() == "deposit" || type.ToLower().Contains("withdraw"))
                    {
                        // Only the shared fields are checked here, so a deposit or withdrawal row
                        // needs no symbol, quantity or price.
                        if (!success)
                        {
                            _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowText}", MessageType.Warning);
                            continue;
                        }
                        // The sign of Settlement Amount picks the kind: above zero is a deposit,
                        // zero or below is a withdrawal, e.g. -500 gives a withdrawal of -500. The
                        // date keeps midnight because the 09:30 shift applies only to trades.
                        var ct = new PriraTor.Plugin.Model.Statement.CashTransaction(tradedate, settlementAmount, settlementAmount > 0 ? CashTransactionType.Deposit : CashTransactionType.Withdrawal, description, currency, fxrate);
                        statement.Add(ct);
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends only the current row; it is reported together with the row
                    // text and the loop moves on.
                    _ImportContext.FeedbackService.AddStatusText($"Error: {ex.Message}", MessageType.Warning);
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowText}", MessageType.Warning);
                }
            }


            return statements;
        }

        #endregion

        /// <summary>
        /// Header texts as they appear in the sheet; the trailing " *" on three of them is part of
        /// the header name.
        /// </summary>
        private class ColumnNames
        {
            // standard (excel)
            public const string Description = "Description";
            public const string Symbol = "Symbol";
            public const string TransactionDate = "Transaction Date";
            public const string SettlementDate = "Settlement Date";
            public const string AccountCurrency = "Account Currency";
            public const string Type = "Type";
            public const string Quantity = "Quantity";
            public const string CurrencyOfPrice = "Currency of Price";
            public const string Price = "Price";
            public const string SettlementAmount = "Settlement Amount *";
            public const string Commissions = "Commissions *";
            public const string GrossAmount = "Gross Amount *";
            public const string FXRate = "F/X Rate";
        }
    }
}
