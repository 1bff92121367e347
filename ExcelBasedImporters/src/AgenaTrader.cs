/*
 * Converts AgenaTrader round-trip rows into an opening and a closing trade each, grouped into one
 * Statement per value of the Account column. Each row describes one position with an entry and an
 * exit. ProcessFile reads cells through IColumnNames using the English ColumnNames set and derives
 * the asset type from the start of the Type cell. The currency comes from FuturesContracts for
 * futures and from the pair text for currencies. For stocks and CFDs it comes from GetCurrency,
 * which caches its choice per symbol in _SymbolCurrency. When the exit currency differs from the
 * trade currency, a conversion rate is derived from the two profit figures and stored in the
 * statement at both the entry and exit times.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PriraTor.Plugin.Utils;
using PriraTor.Plugin.Model;
using static PriraTor.Plugin.Import.FutureContracts;
using PriraTor.Common;

namespace ExcelBasedImporters
{
    public class AgenaTrader : ExcelImporterBaseClass
    {
        #region Column Names

        /// <summary>
        /// Header texts of a German-language export for the same fields. ProcessFile reads only
        /// through IColumnNames, so using this set would only change which instance it creates.
        /// </summary>
        private class ColumnNamesDE : IColumnNames
        {
            public string SequenceNumber => "Seq. No";

            public string Account => "Konto";

            public string Exchange => "Exchange";

            public string AssetCategory => "Typ";

            public string Instrument => "Instrument Name";

            public string Symbol => "Symbol";

            public string Direction => "Richtung";

            public string TimeFrame => "Zeiteinheit";

            public string EntryTime => "Einstiegszeit";

            public string EntryReason => "Einstiegsgrund";

            public string EntryPrice => "Einstiegspreis";

            public string AveragePrice => "Durchschn. Preis";

            public string Quantity => "Volumen offen";

            public string ExitTime => "Ausstiegszeit";

            public string ExitReason => "Ausstiegsgrund";

            public string ExitPrice => "Ausstiegspreis";

            public string Volume => "Volumen geschl.";

            public string ExitCurrency => "Ausstiegswährung";

            public string PnL => "G&V";

            public string Commission => "Gebühren";

            public string Swap => "Swap";

            public string Comment => "Kommentar";

            public string Snapshot => "Schnapschuß";
        }

        /// <summary>
        /// English header texts; this is the set ProcessFile instantiates.
        /// </summary>
        public class ColumnNames : IColumnNames
        {
            public string SequenceNumber => "Seq. No";

            public string Account => "Account";

            public string Exchange => "Exchange";

            public string AssetCategory => "Type";

            public string Instrument => "Instrument Name";

            public string Symbol => "Symbol";

            public string Direction => "Direction";

            public string TimeFrame => "Time Frame";

            public string EntryTime => "Entry Time";

            public string EntryReason => "Entry Reason";

            public string EntryPrice => "Entry Price";

            public string AveragePrice => "Avg. Price";

            public string Quantity => "Quantity";

            public string ExitTime => "Exit Time";

            public string ExitReason => "Exit Reason";

            public string ExitPrice => "Exit Price";

            public string Volume => "Volume";

            public string ExitCurrency => "Exit Currency";

            public string PnL => "P&L";

            public string Commission => "Commissions";

            public string Swap => "Swap";

            public string Comment => "Comment";

            public string Snapshot => "Schnapschuß";
        }
        #endregion

        private class Constants
        {
            public const string SELL = "sell";
            public const string BUY = "buy";
            public const string SETTLED_DEPOSIT = "Settled ACH Deposit";
            public const string CASH_DIVIDEND = "Cash Dividend";
            public const string SHORT_BORROW_FEES = "SHORT BORROW FEES";

        }

        /// <summary>
        /// Caches the currency GetCurrency picks for each symbol. The first decision for a symbol
        /// is reused for every later row of that symbol handled by this importer instance.
        /// </summary>
        private Dictionary<string, string> _SymbolCurrency = new Dictionary<string, string>();

        public AgenaTrader()
        {
            _FirstButtonText = "Agena Trader";
            _ID = "AgenaTrader_ID";
            _ShortDescription = "Agena Trader";
        }

        /// <summary>
        /// Accepts any table; a missing column shows up as per-row errors instead of rejecting the
        /// file.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
           return true;
        }

        /// <summary>
        /// Returns one Statement for each distinct Account value that ProcessFile meets.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            var statements = new Dictionary<string, Statement>();
            var currentStatement = new Statement();
            var baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            currentStatement.BaseCurrency = baseCurrency;
            ProcessFile(statements, table);
            return statements.Values.ToList();
        }

        private void ProcessFile(Dictionary<string, Statement> statements, DataTable table )
        {
            // Only the English header names are used to read cells.
            IColumnNames c = new ColumnNames();
            foreach (DataRow iRow in table.Rows)
            {
                var line = ExcelReader.RowToString(iRow, false);
                try
                {
                    bool success = true;

                    string sequenceNumber;
                    if (iRow.Table.Columns.Contains(c.SequenceNumber))
                    {
                        sequenceNumber = iRow[c.SequenceNumber].ToString();
                    }
                    else
                    {
                        line = ExcelReader.RowToString(iRow, false);
                    }

                    // The account cell is read directly by name; if the Account column is missing,
                    // DataRow throws and the catch below reports the row.
                    var accountId = iRow[c.Account].ToString();

                    // The first row of an account creates its statement, using the account value
                    // as both ID and name.
                    if (!statements.ContainsKey(accountId))
                    {
                        statements[accountId] = new Statement();
                        statements[accountId].BaseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
                        statements[accountId].AccountID = accountId;
                        statements[accountId].AccountName = accountId;
                    }

                    var statement = statements[accountId];
                    var exchange = string.Empty;
                    
                    success = success && TryParseString(c.Exchange, iRow, out exchange, false);
                    
                    // Forex is the default. The asset type is set by checking the lower-cased Type
                    // cell's prefix, so "Futures…" becomes Future and "Stocks…" becomes Stock. A
                    // value matching no prefix stays Forex with the base currency and multiplier
                    // 1.
                    var assetCategory = InstrumentType.Forex;
                    var strAssetCategory = string.Empty;
                    success = success && TryParseString(c.AssetCategory, iRow, out strAssetCategory, false);
                    var multiplier = 1m;
                    var currency = statement.BaseCurrency;
                    decimal conversionRate = 1m;
                    string symbol = string.Empty;
                    string strInstrument = string.Empty;
                    string strDirection = string.Empty;
                    string exitCurrency = string.Empty;
                    success = success && TryParseString(c.Symbol, iRow, out symbol, false);
                    success = success && TryParseString(c.Instrument, iRow, out strInstrument, false);
                    success = success && TryParseString(c.Direction, iRow, out strDirection, false);
                    success = success && TryParseString(c.ExitCurrency, iRow, out exitCurrency, false);

                    if (strAssetCategory.ToLower().StartsWith("future"))
                    {
                        assetCategory = InstrumentType.Future;
                        // If no contract is found, the currency stays the base currency and the
                        // multiplier stays 1.
                        var contract = FuturesContracts.GetContractInformation(symbol);
                        if (contract != null)
                        {
                            currency = contract.Currency;
                            multiplier = contract.Multiplier;
                        }
                    }
                    if (strAssetCategory.ToLower().StartsWith("stock"))
                    {
                        assetCategory = InstrumentType.Stock;
                    }
                    if (strAssetCategory.ToLower().StartsWith("cfd"))
                    {
                        assetCategory = InstrumentType.CFD;
                    }
                    if (strAssetCategory.ToLower().StartsWith("currency"))
                    {
                        assetCategory = InstrumentType.Forex;

                        // symbol is USD/CHF - currency is the second split 
                        var toks = strInstrument.Split('/');
                        // With anything other than exactly one slash, the currency stays the base
                        // currency. For example, "EUR/USD" gives USD.
                        if (toks.Length == 2)
                        {
                            currency = toks[1];
                        }
                    }

                    var openPositionReason = string.Empty;
                    var closePositionReason = string.Empty;

                    DateTime openTime = DateTime.UtcNow;
                    DateTime endTime = DateTime.UtcNow;
                    decimal openPrice = 0m, closePrice = 0m;
                    decimal volume = 0m;
                    decimal commission = 0m;
                    decimal profit = 0;

                    success = success && TryParseDate(c.EntryTime, iRow, out openTime);
                    success = success && TryParseDate(c.ExitTime, iRow, out endTime);
                    success = success && TryParseDecimal(c.EntryPrice, iRow, out openPrice);
                    success = success && TryParseDecimal(c.ExitPrice, iRow, out closePrice);
                    success = success && TryParseDecimal(c.Volume, iRow, out volume);
                    
                    // "short" anywhere in the direction, in any case, negates the volume. A short
                    // of 3 becomes -3, so the opening trade sells 3 and the closing trade buys 3.
                    if (strDirection.ToLower().Contains("short"))
                    {
                        volume = -1 * volume;
                    }
                    success = success && TryParseDecimal(c.Commission, iRow, out commission);
                    success = success && TryParseDecimal(c.PnL, iRow, out profit);

                    success = success && TryParseString(c.EntryReason, iRow, out openPositionReason, false);
                    success = success && TryParseString(c.ExitReason, iRow, out closePositionReason, false);

                    // Only a row that parsed decides the symbol's currency, which is kept for its later rows.
                    if (success && (assetCategory == InstrumentType.CFD || assetCategory == InstrumentType.Stock))
                    {
                        // Double the currency magic: This Q&D solution calculates PnL in the exit currency. If both pnls are matching we assume
                        // the PnL is in the account currency for the srategy, otherwise we asume it's in the exit currency.
                        decimal profitInExitCurrency = (closePrice - openPrice) * multiplier * volume;

                        // For example, entry 100, exit 110, multiplier 1 and volume 5 give 50 in
                        // the exit currency. If the P&L column also reads 50.00, the exit currency
                        // is taken.
                        currency = GetCurrency(symbol, exitCurrency, profit, profitInExitCurrency);
                        
                    }

                    // Try to calculate the current conversion rate.
                    if (exitCurrency != currency)
                    {
                        // The rate is the reported profit divided by the profit computed in the
                        // exit currency. For example, 45 / 50 gives 0.9, stored for the trade
                        // currency at both the exit and entry times. It is skipped when either
                        // figure is zero, which also avoids dividing by zero.
                        decimal profitInExitCurrency = (closePrice - openPrice) * multiplier * volume;
                        if (profit != 0 && profitInExitCurrency != 0)
                        {
                            conversionRate = profit / profitInExitCurrency;
                            statement.SetCurrencyRate(endTime,currency,conversionRate);
                            statement.SetCurrencyRate(openTime, currency, conversionRate);
                        }
                    }

                    // A row with any failed field is reported and produces no trades.
                    if (!success)
                    {
                        _ImportContext.FeedbackService.AddStatusText(
                            string.Format("Unable to parse line: {0}", line),
                            PriraTor.Common.Feedback.MessageType.Error);
                        continue;
                    }
                    // The opening trade uses the entry time and signed volume and carries half of
                    // the commission, so a commission of 4 gives 2 on each side. It has no
                    // expiration, no option type and a strike of 0.
                    var openTrade = new Statement.Trade(openTime, symbol, strInstrument, volume, multiplier,
                        openPrice, currency, assetCategory, exchange, commission/2, "", DateTime.MinValue,
                        OptionType.None, 0m, line, Statement.Trade.OpenClose.Open);

                    if (!string.IsNullOrWhiteSpace(openPositionReason))
                    {
                        openTrade.Tags.Add(openPositionReason);
                    }

                    // The closing trade reverses the sign of the volume, so the pair nets to zero;
                    // it carries the other half of the commission.
                    var closeTrade = new Statement.Trade(endTime, symbol, strInstrument, volume * -1, multiplier,
                        closePrice, currency, assetCategory, exchange, commission / 2, "", DateTime.MinValue,
                        OptionType.None, 0m, line, Statement.Trade.OpenClose.Close);

                    if (!string.IsNullOrWhiteSpace(closePositionReason))
                    {
                        closeTrade.Tags.Add(closePositionReason);
                    }

                    // Both trades go to the row's account statement, the opening trade first.
                    statement.Trades.Add(openTrade);
                    statement.Trades.Add(closeTrade);
                }
                catch (Exception e)
                {
                    // Unexpected exceptions, for example a missing column, are reported with their
                    // message and the row text, and the loop continues.
                    _ImportContext.FeedbackService.AddStatusText(
                        string.Format("Unable to parse line. {0}: {1}", e.Message, line),
                        PriraTor.Common.Feedback.MessageType.Error);
                }
            }
        }

        /// <summary>
        /// Picks the trade currency for a stock or CFD symbol. A cached symbol returns its stored
        /// currency at once, whatever the exit currency now is. Otherwise both profits are rounded
        /// to two decimals: if they match, the exit currency is kept. If they differ, EUR becomes
        /// USD, USD becomes EUR, and anything else becomes USD. For example, 45.00 against 50.00
        /// with exit EUR gives USD. The result is then cached for the symbol.
        /// </summary>
        private string GetCurrency(string symbol, string exitCurrency, decimal pnl, decimal pnlInTradeCurrency)
        {
            string currency = exitCurrency;
            if (_SymbolCurrency.ContainsKey(symbol))
            {
                return _SymbolCurrency[symbol];
            }
            else
            {
                if (Math.Round(pnl,2) != Math.Round(pnlInTradeCurrency,2))
                {
                    // Now let's assume we are in EUR <-> USD world. :-(
                    if (exitCurrency == "EUR")
                    {
                        currency = "USD";
                    }
                    else if (exitCurrency == "USD")
                    {
                        currency = "EUR";
                    }
                    else
                    {
                        currency = "USD";
                    }
                }

                _SymbolCurrency[symbol] = currency;
            }

            return currency;
        }
        #region Helper Classes
        /// <summary>
        /// The set of header names that both column-name classes supply, so ProcessFile can read
        /// cells without knowing the export's language.
        /// </summary>
        public interface IColumnNames
        {
            string Account { get; }
            string AssetCategory { get; }
            string AveragePrice { get; }
            string Comment { get; }
            string Commission { get; }
            string Direction { get; }
            string EntryPrice { get; }
            string EntryReason { get; }
            string EntryTime { get; }
            string Exchange { get; }
            string ExitCurrency { get; }
            string ExitPrice { get; }
            string ExitReason { get; }
            string ExitTime { get; }
            string Instrument { get; }
            string PnL { get; }
            string Quantity { get; }
            string SequenceNumber { get; }
            string Snapshot { get; }
            string Swap { get; }
            string Symbol { get; }
            string TimeFrame { get; }
            string Volume { get; }
        }
        #endregion
    }
}
