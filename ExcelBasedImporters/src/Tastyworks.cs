/*
 * Turns the rows of a Tastyworks export into one Statement of cash transactions and trades. Rows
 * are read from the last table row to the first. Rows of type Money Movement become cash
 * transactions. All other rows become trades whose instrument is ensured through the database
 * service, or built from the futures contract table when the instrument type mentions futures. A
 * row that fails to parse, lacks an instrument or throws is reported as a warning and skipped, and
 * the other rows are still imported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;
using static PriraTor.Plugin.Model.Statement;
using Trade = PriraTor.Plugin.Model.Statement.Trade;

namespace ExcelBasedImporters
{
    public class Tastyworks : ExcelImporterBaseClass
    {
        /// <summary>
        /// Example: "/ESZ3" gives ticker "ES", code "Z" and year "3"; the greedy ticker group gives
        /// back only the last word character and digit.
        /// </summary>
        private readonly Regex _FuturesPattern = new Regex(@"/(?<ticker>.*)(?<code>\w{1})(?<year>\d{1})");
        /// <summary>
        /// Takes the number after the last " @ " in the description. Example: "Bought 1 /ESZ3 @
        /// 4500.25" gives price "4500.25".
        /// </summary>
        private readonly Regex _FuturesDescriptionPattern = new Regex(@".*\s@\s+(?<price>\d+([\.0-9]*))");

        /// <summary>
        /// Sets only the texts and the id that the base class shows for this importer.
        /// </summary>
        public Tastyworks()
        {
            _FirstButtonText = "Tastyworks Excel";
            _ShortDescription = "Tastyworks";
            _ID = "Tastyworks_ID";
        }

        /// <summary>
        /// Header texts that must match the export's column names exactly; rows are indexed by
        /// these strings.
        /// </summary>
        private class ColumnNames
        {
            public const string Date = "Date";
            public const string Type = "Type";
            public const string Action = "Action";
            public const string Symbol = "Symbol";
            public const string InstrumentType = "Instrument Type";
            public const string Description = "Description";
            public const string Value = "Value";
            public const string Quantity = "Quantity";
            public const string AveragePrice = "Average Price";
            public const string Commissions = "Commissions";
            public const string Fees = "Fees";
            public const string Multiplier = "Multiplier";
            public const string UnderlyingSymbol = "Underlying Symbol";
            public const string ExpirationDate = "Expiration Date";
            public const string StrikePrice = "Strike Price";
            public const string CallorPut = "Call or Put";
        }

        /// <summary>
        /// Only these five columns are required; the rest are parsed per row, and a failure there
        /// affects just that row.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Date, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.Type, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.Action, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.Symbol, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            if (!Utils.CheckColumn(ColumnNames.Quantity, table, Common.Feedback.MessageType.Error, _ImportContext))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Values compared with the Type column of each row.
        /// </summary>
        private const string MONEY_MOVEMENT = @"Money Movement";
        private const string TRADE = @"Trade";
        private const string RECEIVE_DELIVER = @"Receive Deliver";

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            int counter = 1;
            var statements = new List<Statement>();
            Statement statement = new Statement();
            string primaryCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            // Reversed, so the last row of the table is processed first and trades are added in
            // that order.
            foreach (DataRow row in table.Rows.Cast<DataRow>().Reverse())
            {
                // The row rendered as text is used in warnings and is stored as the trade's raw
                // information.
                string importedLine = PriraTor.Plugin.Utils.ExcelReader.RowToString(row, false);

                // Skips blank rows and rows whose second cell is empty or whitespace.
                if (string.IsNullOrEmpty(importedLine) || string.IsNullOrWhiteSpace(Convert.ToString(row[1])))
                {
                    continue;
                }

                try
                {
                    IHistoricalInstrument instrument = null;
                    bool ok = true;

                    string type = string.Empty;
                    string action = string.Empty;
                    string symbol = string.Empty;
                    string underlyingSymbol = string.Empty;
                    string description = string.Empty;
                    string instrumentType = string.Empty;
                    string callorPut = string.Empty;

                    string currency = "USD";
                    decimal value = 0m;
                    decimal quantity = 0m;
                    decimal averagePrice = 0m;
                    decimal commissions = 0m;
                    decimal fees = 0m;
                    decimal multiplier = 1m;
                    decimal strikePrice = 0m;
                    DateTime date = DateTime.Now;
                    DateTime? expirationDate = DateTime.Now;

                    // Each step runs only while ok is still true, so the first failed field stops
                    // the parsing of the rest of the row.
                    ok = ok && TryParseDateFormat(ColumnNames.Date, row, "yyyy-MM-ddTHH:mm:ss", out date);
                    ok = ok && TryParseString(ColumnNames.Type, row, out type, false);
                    ok = ok && TryParseString(ColumnNames.Action, row, out action, false);
                    ok = ok && TryParseString(ColumnNames.Symbol, row, out symbol, false);
                    ok = ok && TryParseString(ColumnNames.UnderlyingSymbol, row, out underlyingSymbol, false);
                    ok = ok && TryParseString(ColumnNames.InstrumentType, row, out instrumentType, false);
                    ok = ok && TryParseString(ColumnNames.Description, row, out description, false);
                    ok = ok && TryParseDecimal(ColumnNames.Value, row, out value);
                    if (!ok)
                    {
                        _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {importedLine}", Common.Feedback.MessageType.Warning);
                        continue;
                    }

                    // currency is fixed to "USD" above, so a rate download is requested only when
                    // the base currency is something else.
                    if (primaryCurrency != currency)
                        statement.AddConversionRateDownloadCandidate(currency, date);

                    // Matched without regard to case. Example: "Wire Funds" with value 1000 is a
                    // Deposit and with -1000 a Withdrawal. A description with neither "wire" nor
                    // "interest" keeps the default Interest type.
                    if (type.Equals(MONEY_MOVEMENT, StringComparison.InvariantCultureIgnoreCase))
                    {
                        CashTransactionType cashTransactionType = CashTransactionType.Interest;
                        if (description.ToLower().Contains("wire"))
                            cashTransactionType = value > 0 ? CashTransactionType.Deposit : CashTransactionType.Withdrawal;
                        else if (description.ToLower().Contains("interest"))
                            cashTransactionType = value > 0 ? CashTransactionType.Interest : CashTransactionType.InterestPaid;

                        statement.Add(new CashTransaction(date, value, cashTransactionType, description, currency, counter));
                        continue;
                    }

                    // These fields are needed only for trades, so cash rows have already left the
                    // loop before this point.
                    ok = ok && TryParseDecimal(ColumnNames.Quantity, row, out quantity);
                    ok = ok && TryParseDecimal(ColumnNames.AveragePrice, row, out averagePrice);
                    ok = ok && TryParseDecimal(ColumnNames.Multiplier, row, out multiplier);

                    ok = ok && TryParseString(ColumnNames.CallorPut, row, out callorPut, false);
                    if (!ok)
                    {
                        _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {importedLine}", Common.Feedback.MessageType.Warning);
                        continue;
                    }
                    // Optional fields; their results are ignored, so a row still imports when they
                    // fail.
                    TryParseDecimal(ColumnNames.Commissions, row, out commissions);
                    TryParseDecimal(ColumnNames.Fees, row, out fees);
                    TryParseDecimal(ColumnNames.StrikePrice, row, out strikePrice);

                    // A missing expiration date, or one not in MM/dd/yyyy form, leaves the
                    // instrument without an expiration.
                    if (!TryParseDateFormat(ColumnNames.ExpirationDate, row, "MM/dd/yyyy", out DateTime expirationDateDate))
                    {
                        expirationDate = null;
                    }
                    else
                    {
                        expirationDate = expirationDateDate;

                    }
                    // Trimmed and compared without case; any other text leaves the type as
                    // Underlying.
                    OptionType optionType = OptionType.Underlying;
                    if (callorPut.ToLowerInvariant().Trim() == "call")
                    {
                        optionType = OptionType.Call;
                    }
                    else if (callorPut.ToLowerInvariant().Trim() == "put")
                    {
                        optionType = OptionType.Put;
                    }
                    // "equity option" is tested first because it also contains "equity". Stocks
                    // have their multiplier forced to 1 whatever the column held.
                    InstrumentType instrumentCategoryType = InstrumentType.Other;
                    if (instrumentType.ToLowerInvariant().Contains("equity option"))
                    {
                        instrumentCategoryType = InstrumentType.Option;
                    }
                    else if (instrumentType.ToLowerInvariant().Contains("equity"))
                    {
                        instrumentCategoryType = InstrumentType.Stock;
                        multiplier = 1;
                    }

                    // Sells are negated, and so is a Receive Deliver row unless its action is a buy.
                    if (action.ToLowerInvariant().Contains("sell") || (type.ToLowerInvariant().Contains("deliver") && !action.ToLowerInvariant().Contains("buy")))
                    {
                        // Example: a sell of 5 becomes -5.
                        quantity = quantity * -1;
                    }

                    // A "future" instrument type overrides the category chosen above. The
                    // contract's multiplier replaces the column value, and the price after " @ "
                    // in the description replaces the average price.
                    if (instrumentType.ToLowerInvariant().Contains("future"))
                    {
                        instrumentCategoryType = InstrumentType.Future;

                        FutureContracts.Contract contract;
                        instrument = CreateFuturesInstrument(symbol, out contract);
                        if (contract != null)
                            multiplier = contract.Multiplier;
                        Match match = _FuturesDescriptionPattern.Match(description);
                        if (match.Success)
                        {
                            averagePrice = decimal.Parse(match.Groups["price"].Value, _Culture);
                        }
                    }
                    else
                    {
                        // The price comes from the row value, not the Average Price column.
                        // Example: value -1500, multiplier 100 and quantity 1 give 15, and a stock
                        // with value -1500 and quantity 10 gives 150. A zero quantity throws, and
                        // the catch drops the row.
                        averagePrice = Math.Abs(value / (multiplier * quantity));
                        // The symbol is passed as both the instrument symbol and its name.
                        instrument = _ImportContext.DatabaseService.EnsureInstrument(symbol, symbol, currency, instrumentCategoryType, optionType, underlyingSymbol: underlyingSymbol, expiration: expirationDate,
                            strikePrice: strikePrice, multiplier: multiplier);
                    }

                    // Null when the futures symbol does not fit the pattern or no contract is
                    // known for it.
                    if (instrument is null)
                    {
                        _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {importedLine}", Common.Feedback.MessageType.Warning);
                        continue;
                    }


                    // Commissions and fees are combined into one cost on the trade.
                    statement.Add(new Trade(instrument, date, quantity, averagePrice, commissions + fees, rawInformation: importedLine));
                }
                catch (Exception ex)
                {
                    // Any exception is reported with the row text, and the loop moves on to the
                    // next row.
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {importedLine}  message: {ex.Message}", Common.Feedback.MessageType.Warning);
                }

            }
            // The result always holds exactly one statement.
            statements.Add(statement);

            return statements;

        }

        /// <summary>
        /// Builds a futures instrument from a symbol such as "/ESZ3", and also returns the contract
        /// data so the caller can take its multiplier. It returns null, with contract also null,
        /// when the pattern fails. When the ticker has no contract it returns null with contract
        /// null. The stored symbol drops the first character, so "/ESZ3" is stored as "ESZ3" with
        /// "ES" as the underlying. Its expiration comes from FutureContracts.GetExpirationDate,
        /// using the contract's expiration method.
        /// </summary>
        private IHistoricalInstrument CreateFuturesInstrument(string symbol, out FutureContracts.Contract contract)
        {
            Match match = _FuturesPattern.Match(symbol);
            contract = null;
            if (match.Success)
            {
                string symbolWOfirstSymbol = symbol.Remove(0, 1);
                string ticker = match.Groups["ticker"].Value;
                contract = FuturesContracts.GetContractInformation(ticker);
                if (contract != null)
                {
                    DateTime expirationDate = FutureContracts.GetExpirationDate(symbolWOfirstSymbol, contract.ExpirationMethod);
                    return _ImportContext.DatabaseService.EnsureInstrument(symbol: symbolWOfirstSymbol, instrumentName : contract.Description, currency : contract.Currency, (InstrumentType.Future), expiration : expirationDate,
                        multiplier : contract.Multiplier, underlyingSymbol : ticker, exchange : contract.Exchange);
                }
            }

            return null;
        }
    }
}
