/*
 * Converts a Sierra Chart activity export, already read into a DataTable, into trades in one
 * Statement. ProcessDataTable loads the extended contract list once per instance, then resolves
 * each row's symbol through a dictionary built by PrecheckContracts. For each row it keeps only
 * filled order or fill activity, reads price, quantity, symbol, time, side and order id, and turns
 * a matched row into a trade on an instrument from the database service. A row that fails to
 * parse, has an unknown ticker or throws is reported through the feedback service and skipped, so
 * the rest of the import goes on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using PriraTor.Common;

namespace ExcelBasedImporters.Multicharts
{
    public class SierraCQG : ExcelImporterBaseClassCQG
    {
        #region ctor
        /// <summary>
        /// Sets the description, ID and button text that the base importer shows for this format.
        /// </summary>
        public SierraCQG()
        {
            _ShortDescription = "Sierra Chart (CQG)";
            _ID = "SierraChartCQG_ID";
            _FirstButtonText = "Sierra Chart Excel";
        }
        #endregion

        #region ExcelImporterBaseClass
        /// <summary>
        /// Always accepts the table, so headers are not checked up front and a missing column only
        /// shows up when rows are parsed.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            if (_Contracts == null)
            {
                // Grouping by symbol and keeping the first definition avoids a duplicate-key
                // exception from ToDictionary when the contract list repeats a symbol; the null
                // check loads the list only on the first call.
                _Contracts = ExtendedContractDefinition.LoadContracts().GroupBy(x => x.Symbol).ToDictionary(x => x.Key, y => y.ToArray().First());
            }
            List<Statement> results = new List<Statement>();

            // Every trade from every row goes into this single statement.
            Statement result = new Statement();
            bool success = true;
            string actionStr = string.Empty;
            string buySell = string.Empty;
            string instrumentStr = string.Empty;
            string orderId = string.Empty;
            decimal volume = 0m;
            decimal price = 0m;
            DateTime updateDate = DateTime.MinValue;

            Dictionary<string, ContractDefinition> contractDictionary = PrecheckContracts(table, ColumnNames.Symbol);

            foreach (DataRow row in table.Rows)
            {
                // Reset per row; each parse below is ANDed in, so one bad field marks the row
                // unparseable while the remaining fields are still read.
                success = true;
                string rowString = ExcelReader.RowToString(row, false);
                try
                {
                    string actTypeStr = string.Empty;
                    TryParseString(ColumnNames.ActivityType, row, out actTypeStr, true);
                    // Compared after ToLower, so "Fill" and "ORDER" match; any other activity type
                    // is skipped without a message.
                    if (! (actTypeStr.ToLower() == "order" || actTypeStr.ToLower() == "fill"))
                        continue;

                    success &= TryParseString(ColumnNames.OrderStatus, row, out actionStr, false);
                    // Only statuses starting with "fill" produce trades; other statuses are
                    // skipped silently.
                    if (!actionStr.ToLower().StartsWith("fill"))
                        continue;

                    // FillPrice is preferred; when it fails, Price is tried and only that fallback
                    // affects success.
                    if (false == TryParseDecimal(ColumnNames.FillPrice, row, out price))
                        success &= TryParseDecimal(ColumnNames.Price, row, out price);
                    success &= TryParseDecimal(ColumnNames.FilledQuantity, row, out volume);

                    success &= TryParseString(ColumnNames.Symbol, row, out instrumentStr, false);
                    // For "[Sim]" symbols the prefix is removed, and the time column may hold only
                    // a time of day.
                    if (instrumentStr.StartsWith("[Sim]"))
                    {
                        instrumentStr = instrumentStr.Replace("[Sim]", "");
                        if (!TryParseDate(ColumnNames.DateTime, row, out updateDate))
                        {
                            string input = (string)row[ColumnNames.DateTime];
                            // With NoCurrentDateDefault a time-only value gets the date
                            // 0001-01-01.
                            success &= DateTime.TryParseExact(input, "HH:mm.f", _Culture, DateTimeStyles.NoCurrentDateDefault, out updateDate);
                            // Shifts 0001-01-01 to today's UTC date: with today at month 3, day
                            // 15, it adds the current year minus one, then 2 months and 14 days,
                            // giving March 15 with the parsed time.
                            updateDate = updateDate.AddYears(DateTime.UtcNow.Date.Year - 1).AddMonths(DateTime.UtcNow.Date.Month - 1).AddDays(DateTime.UtcNow.Date.Day - 1);
                        }
                    }
                    else
                    {
                        success &= TryParseDate(ColumnNames.DateTime, row, out updateDate);
                    }
                    // The ticker is cleaned after the "[Sim]" prefix is removed and before the
                    // contract lookup, so the lookup uses the cleaned form.
                    instrumentStr = CleanupTicker(instrumentStr);

                    success &= TryParseString(ColumnNames.BuySell, row, out buySell, false);
                    success &= TryParseString(ColumnNames.ServiceOrderID, row, out orderId, false);

                    if (success)
                    {
                        // A side starting with "s", such as "Sell", makes the quantity negative;
                        // any other side stays positive.
                        if (buySell.ToLower().StartsWith("s"))
                        {
                            volume *= -1;
                        }

                        ContractDefinition contractDefinition;
                        // The lookup uses the prechecked dictionary, not _Contracts.
                        if (contractDictionary.TryGetValue(instrumentStr, out contractDefinition))
                        {

                            // Stays Stock for plain contract definitions and for instrument type
                            // strings that no case matches.
                            InstrumentType type = InstrumentType.Stock;
                            string exchange = string.Empty;
                            if (contractDefinition is ExtendedContractDefinition)
                            {
                                var extendedContractDerinition = (ExtendedContractDefinition)contractDefinition;
                                exchange = extendedContractDerinition.Exchange;
                                switch (extendedContractDerinition.InstrumentType)
                                {
                                    case "Equity":
                                        type = InstrumentType.Stock;
                                        break;
                                    case "Cash spot":
                                        type = InstrumentType.Cash;
                                        break;
                                    case "Futures":
                                        type = InstrumentType.Futures;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // A ticker matching FuturesPattern gives a month code and a two-digit
                            // year, for example "07" becomes 2007, and the expiry is computed the
                            // CME way; other tickers get no expiry.
                            var matchFut = FuturesPattern.Match(instrumentStr);
                            DateTime? expInstrument = null;
                            if (matchFut.Success)
                            {
                                var month = FutureContracts.GetMonthByCode(matchFut.Groups["month"].Value[0]);
                                var year = int.Parse(matchFut.Groups["year"].Value) + 2000;
                                expInstrument = FutureContracts.GetExpirationDate(instrumentStr, month, year, FutureContracts.ExpCalcMethod.Cme);
                            }

                            IHistoricalInstrument tdinstrument = _ImportContext.DatabaseService.EnsureInstrument(instrumentStr, contractDefinition.Description, contractDefinition.Currency, type, OptionType.None, expInstrument, contractDefinition.Multiplier.Value, 0m, contractDefinition.Symbol, exchange);
                            var tdTrade = new Statement.Trade(tdinstrument, updateDate, volume, price, 0m, "", orderId);
                            if (type == InstrumentType.Futures)
                            {
                                // Futures trades keep the contract's root symbol as their
                                // underlying.
                                tdTrade.UnderlyingSymbol = contractDefinition.Symbol;
                            }
                            // A trade in a currency other than the base currency requests a
                            // conversion rate for the trade date.
                            if (tdinstrument.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
                            {
                                result.AddConversionRateDownloadCandidate(tdTrade.Currency, updateDate);
                            }
                            result.Add(tdTrade);
                        }
                        else
                        {
                            // The row is dropped but the import continues.
                            _ImportContext.FeedbackService.AddStatusText("Unknown ticker: " + instrumentStr, PriraTor.Common.Feedback.MessageType.Error);
                        }
                    }
                    else
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}", rowString), PriraTor.Common.Feedback.MessageType.Error);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is confined to its row and reported with the row text.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", rowString, ex.Message), PriraTor.Common.Feedback.MessageType.Error);
                }

            }
            // The list always holds this one statement, even when no row produced a trade.
            results.Add(result);

            return results;
        }
        #endregion
        #region Inner classes
        /// <summary>
        /// Column header names looked up in the Sierra Chart export table.
        /// </summary>
        class ColumnNames
        {
            public const string ActivityType = "ActivityType";
            public const string DateTime = "DateTime";
            public const string Symbol = "Symbol";
            public const string OrderActionSource = "OrderActionSource";
            public const string InternalOrderID = "InternalOrderID";
            public const string ServiceOrderID = "ServiceOrderID";
            public const string OrderType = "OrderType";
            public const string Quantity = "Quantity";
            public const string BuySell = "BuySell";
            public const string Price = "Price";
            public const string OrderStatus = "OrderStatus";
            public const string FilledQuantity = "FilledQuantity";
            public const string FillPrice = "FillPrice";
            public const string TradeAccount = "TradeAccount";
        }
        #endregion
    }
}
