/*
 * Imports broker spreadsheets in two layouts and turns them into a single Statement of trades and
 * cash transactions. ProcessDataTable and ColumnsAreOK both pick the layout by column count: ten
 * or fewer columns is an activity export handled by ProcessActivity, and more is a trade export
 * handled by ProcessTrades. ProcessTrades classifies each row's symbol with the option and stock
 * regexes, derives a contract multiplier from principal, price and quantity, and registers the
 * instrument through the import context's database service before adding the trade.
 * ProcessActivity turns money movements into cash transactions and option position adjustments
 * into trades. Rows that fail to parse, or throw inside the per-row try block, are reported
 * through the feedback service and skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    public class ApexClearing : ExcelImporterBaseClass
    {
        /// <summary>
        /// Header texts looked up in the DataTable. The trade layout uses run-together names such
        /// as TradeDate, while the activity layout uses spaced headers, which is why Trade Date and
        /// Net Amount get their own constants with an A suffix. A constant's name and its header
        /// text can differ in case, as CurrencyCode does.
        /// </summary>
        private class ColumnNames
        {
            public const string AccountNumber = "AccountNumber";
            public const string AccountTypeDescription = "AccountTypeDescription";
            public const string OfficeCode = "OfficeCode";
            public const string RegisteredRepCode = "RegisteredRepCode";
            public const string TradeDate = "TradeDate";
            public const string ExecutionTime = "ExecutionTime";
            public const string SettlementDate = "SettlementDate";
            public const string OriginalTradeNumber = "OriginalTradeNumber";
            public const string TradeNumber = "TradeNumber";
            public const string BuySellCode = "BuySellCode";
            public const string Symbol = "Symbol";
            public const string CUSIP = "CUSIP";
            public const string Quantity = "Quantity";
            public const string Price = "Price";
            public const string PrincipalAmount = "PrincipalAmount";
            public const string CommissionGrossCalculated = "CommissionGrossCalculated";
            public const string OtherCommission = "OtherCommission";
            public const string NetAmount = "NetAmount";
            public const string ExecutingBrokerBack = "ExecutingBrokerBack";
            public const string EntryDate = "EntryDate";
            public const string ProcessDate = "ProcessDate";
            public const string CurrencyCode = "Currencycode";
            public const string Trailer = "Trailer";
            public const string Type = "Type";
            public const string SettleDate = "SettleDate";
            public const string Description = "Description";
            public const string TradeAction = "TradeAction";
            public const string Qty = "Qty";
            public const string TradeDateA = "Trade Date";
            public const string NetAmountA = "Net Amount";
        }

        /// <summary>
        /// Matches option descriptions of the form ' - &lt;underlying&gt; &lt;Mon&gt;
        /// '&lt;two-digit year&gt; @ &lt;strike&gt; PUT|CALL'. For example, ' - XYZ Mar '&lt;yy&gt;
        /// @ 12.5 PUT' yields underlyingSymbol XYZ, month Mar, strike 12.5 and pc PUT. The whole
        /// text after the dash is captured as ticker and is later kept as the description.
        /// </summary>
        private readonly Regex _OptionsPattern = new Regex(@"\s?-\s?(?<ticker>(?<underlyingSymbol>.*)\s(?<month>Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)\s'(?<year>\d+)\s@\s(?<strike>.*)\s(?<pc>PUT|CALL))");
        /// <summary>
        /// Matches "TICKER - description" stock symbols. An option symbol can match this too, so it
        /// is tried after the option pattern, and the option pattern wins when both match.
        /// </summary>
        private readonly Regex _StockPattern = new Regex(@"(?<ticker>.*)\s-\s(?<description>.*)");
        /// <summary>
        /// Matches position-adjustment option symbols: the underlying, whitespace, a run of digits
        /// read as yyyyMMdd, P or C, whitespace, then a strike with optional decimals. 'XYZ
        /// &lt;yyyyMMdd&gt;C 12.5' gives underlying XYZ, a call and strike 12.5. The greedy .* lets
        /// the underlying take everything up to the last such group.
        /// </summary>
        private readonly Regex _OptionExpiryPattern = new Regex(@"(?<underlyingSymbol>.*)\s+(?<expiry>\d+)(?<pc>P|C)\s+(?<strike>\d+(\.\d+)?)");
        /// <summary>
        /// A fixed en-US culture for English month abbreviations and dot-decimal strikes, separate
        /// from the base class's _Culture, which parses the trade date.
        /// </summary>
        private readonly CultureInfo _UsCulture = new CultureInfo("en-US");

        public ApexClearing() : base()
        {
            _ShortDescription = "Apex Clearing";
            _ID = "LightSpeed_ID";
            _FirstButtonText = "Apex Clearing Excel file";
        }

        /// <summary>
        /// Picks the parser by column count, with the same ten-column threshold as ColumnsAreOK, so
        /// the columns that were validated are the ones the chosen parser reads.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            if (table.Columns.Count <= 10)
            {
                return ProcessActivity(table);
            }

            return ProcessTrades(table);
        }

        /// <summary>
        /// Builds one Statement in the database base currency from the trade layout. For each
        /// non-empty row it reads the text fields, combines trade date and execution time, reads
        /// the numbers and classifies the symbol as option, shares or futures. It then ensures the
        /// instrument exists and adds the trade.
        /// </summary>
        private List<Statement> ProcessTrades(DataTable table)
        {
            Statement statement = new Statement()
            {
                BaseCurrency = _ImportContext.DatabaseService.GetBaseCurrency()
            };

            foreach (DataRow row in table.Rows)
            {
                string content = PriraTor.Plugin.Utils.ExcelReader.RowToString(row, false);
                // A row whose RowToString is empty is skipped without any message.
                if (!string.IsNullOrEmpty(content))
                    try
                    {
                        bool ok = true;

                        string tradedate = string.Empty;
                        string executiontime = string.Empty;
                        string ticker = string.Empty;
                        string description = string.Empty;
                        string tradenumber = string.Empty;
                        string currency = string.Empty;
                        string underlyingSymbol = string.Empty;
                        string symbol = string.Empty;
                        decimal quantity = decimal.Zero;
                        decimal price = decimal.Zero;
                        decimal exchangeComm = decimal.Zero;
                        decimal otherComm = decimal.Zero;
                        decimal principalamount = decimal.One;
                        decimal multiplier = decimal.One;

                        // The && chain stops at the first field that fails, so the later variables
                        // keep string.Empty. ok records the failure, but the date and time parsing
                        // below still runs.
                        ok = ok && TryParseString(ColumnNames.TradeDate, row, out tradedate, true) &&
                        TryParseString(ColumnNames.ExecutionTime, row, out executiontime, true) &&
                        TryParseString(ColumnNames.TradeNumber, row, out tradenumber, true) &&
                        TryParseString(ColumnNames.CurrencyCode, row, out currency, true) &&
                        TryParseString(ColumnNames.Symbol, row, out symbol, true);

                        // Trade date and execution time are combined before ok is checked. If
                        // either cannot be parsed, the exception sends the row to the catch as a
                        // warning rather than to the Parse error branch.
                        DateTime time = DateTime.Parse(tradedate, _Culture);
                        // Execution time is a digit string hhmmss, or hmmss when the hour has one
                        // digit. '93015' has length 5, so add is 1 and the hour, minute and second
                        // are 9, 30 and 15. '143015' gives 14, 30 and 15. Other lengths can throw,
                        // which ends in the catch.
                        int add = 2;
                        if (executiontime.Length == 5)
                        {
                            add = 1;
                        }
                        time = time.AddHours(int.Parse(executiontime.Substring(0, add)));
                        time = time.AddMinutes(int.Parse(executiontime.Substring(add, 2)));
                        time = time.AddSeconds(int.Parse(executiontime.Substring(2 + add, 2)));

                        // Quantity, price, both commissions and principal are all required. Any
                        // failure here sends the row to the Parse error branch, which logs a
                        // message and the full row as critical.
                        ok = ok && TryParseDecimal(ColumnNames.Quantity, row, out quantity) &&
                        TryParseDecimal(ColumnNames.Price, row, out price) &&
                        TryParseDecimal(ColumnNames.CommissionGrossCalculated, row, out exchangeComm) &&
                        TryParseDecimal(ColumnNames.OtherCommission, row, out otherComm) &&
                        TryParseDecimal(ColumnNames.PrincipalAmount, row, out principalamount);

                        if (ok)
                        {
                            // Multiplier is the contract size implied by the amounts: principal
                            // 1500 at price 1.5 for quantity 10 gives 1500 / 15 = 100. A zero
                            // price or quantity throws DivideByZeroException, which the catch
                            // reports as a warning.
                            multiplier = principalamount / (price * quantity);

                            // Futures is the fallback when neither pattern matches, and only in
                            // that case is the multiplier kept unrounded.
                            InstrumentType type = InstrumentType.Futures;
                            OptionType opttype = OptionType.Unknown;
                            DateTime? expiry = null;
                            decimal strike = decimal.Zero;
                            // Option symbols are tried first. On a match, the instrument type,
                            // option type, strike, expiry and generated code are all set here.
                            Match m = _OptionsPattern.Match(symbol);
                            if (m.Success)
                            {
                                ticker = m.Groups["ticker"].Value;
                                underlyingSymbol = m.Groups["underlyingSymbol"].Value;
                                description = ticker;
                                string month = m.Groups["month"].Value;
                                string yearStr = m.Groups["year"].Value;
                                // This TryParse uses the current culture, and its result is
                                // overwritten by the en-US parse below, which alone decides the
                                // strike.
                                decimal.TryParse(m.Groups["strike"].Value, out strike);


                                opttype = m.Groups["pc"].Value == "PUT" ? OptionType.Put : OptionType.Call;
                                int monthInt = DateTime.ParseExact(month, "MMM", _UsCulture).Month;
                                // The two-digit year becomes 2000 plus its value. The first day of
                                // the contract month is passed to GetExpirationDateUsOption, which
                                // derives the expiry from it.
                                int yearInt = 2000 + int.Parse(yearStr);
                                strike = decimal.Parse(m.Groups["strike"].Value, _UsCulture);
                                expiry = PriraTor.Plugin.Import.Utils.GetExpirationDateUsOption(new DateTime(yearInt, monthInt, 1));

                                type = InstrumentType.Option;
                                // Rounds the derived multiplier to a whole number, so 99.97 coming
                                // from rounded amounts becomes 100.
                                multiplier = decimal.Round(multiplier, 0);
                                // The stored ticker becomes the generated option code, while
                                // description keeps the full matched text set above.
                                ticker = PriraTor.Plugin.Import.Utils.GetOptionCode(underlyingSymbol, expiry.Value, opttype, strike);
                            }


                            // This check runs even after an option match, but it only sets the
                            // instrument type, ticker and description when no option matched.
                            m = _StockPattern.Match(symbol);
                            if (m.Success && type != InstrumentType.Option)
                            {
                                // Splits 'XYZ - XYZ CORP' into ticker XYZ and description XYZ
                                // CORP. Because of greedy matching, 'A - B - C' gives ticker 'A -
                                // B' and description 'C'.
                                type = InstrumentType.Shares;
                                ticker = m.Groups["ticker"].Value;
                                description = m.Groups["description"].Value;
                                underlyingSymbol = ticker;
                                multiplier = decimal.Round(multiplier, 0);
                            }

                            // Underlying is the option's underlying or, for shares, the ticker
                            // itself.
                            IHistoricalInstrument instrument = _ImportContext.DatabaseService.EnsureInstrument(ticker, description, currency, type, opttype, expiry, multiplier, strike, underlyingSymbol, "");
                            // For a trade in a currency other than the base currency, the currency
                            // and the trade time are queued as a conversion-rate download
                            // candidate.
                            if (_ImportContext.DatabaseService.GetBaseCurrency() != currency)
                                statement.AddConversionRateDownloadCandidate(currency, time);
                            // The trade's commission is gross calculated plus other commission,
                            // and the trade number becomes its identifier.
                            Statement.Trade trade = new Statement.Trade(instrument, time, quantity, price, exchangeComm + otherComm, "", tradenumber);
                            statement.Add(trade);
                        }
                        else
                        {
                            _ImportContext.FeedbackService.AddStatusText("Parse error", MessageType.Critical);
                            _ImportContext.FeedbackService.AddStatusText(Utils.RowToString(row), MessageType.Critical);
                        }
                    }
                    catch (Exception ex)
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", content, ex.Message), MessageType.Warning);
                    }
            }

            // All rows go into one statement, returned as a single-element list.
            return new List<Statement>() { statement };
        }

        /// <summary>
        /// Handles the activity layout. Every row needs Type, Symbol, Description, Net Amount and
        /// Trade Date. Only MONEY_MOVEMENTS and POSITION_ADJUSTMENTS rows produce entries; rows of
        /// other types are dropped without a message.
        /// </summary>
        private List<Statement> ProcessActivity(DataTable table)
        {
            Statement statement = new Statement()
            {
                BaseCurrency = _ImportContext.DatabaseService.GetBaseCurrency()
            };

            foreach (DataRow row in table.Rows)
            {
                string content = PriraTor.Plugin.Utils.ExcelReader.RowToString(row, false);
                if (!string.IsNullOrEmpty(content))
                    try
                    {
                        bool ok = true;

                        string type = string.Empty;
                        string symbol = string.Empty;
                        string description = string.Empty;
                        decimal qty = decimal.Zero;
                        decimal amount = decimal.Zero;
                        DateTime tradedate = DateTime.Now;

                        // Each field is parsed only while ok is still true. After one failure the
                        // rest keep their initial values, and tradedate keeps the current time.
                        ok = ok && TryParseString(ColumnNames.Type, row, out type, true);
                        ok = ok && TryParseString(ColumnNames.Symbol, row, out symbol, true);
                        ok = ok && TryParseString(ColumnNames.Description, row, out description, true);
                        ok = ok && TryParseDecimal(ColumnNames.NetAmountA, row, out amount);
                        ok = ok && TryParseDate(ColumnNames.TradeDateA, row, out tradedate);

                        // A row whose Net Amount or Trade Date failed to parse is reported and
                        // not recorded.
                        if (type == "MONEY_MOVEMENTS")
                        {
                            // Description keywords pick the cash type with a case-sensitive
                            // Contains, and DISBURSEMENT is tested before DEPOSIT. Anything else
                            // is OtherCash. The amount is booked with the sign it has in Net
                            // Amount.
                            CashTransactionType ct = CashTransactionType.OtherCash;
                            if (description.Contains("DISBURSEMENT"))
                                ct = CashTransactionType.WithdrawCashNonTrading;
                            else if (description.Contains("DEPOSIT"))
                                ct = CashTransactionType.DepositCashNonTrading;

                            // Cash transactions are always booked in USD, and no conversion-rate
                            // candidate is queued for them.
                            if (ok)
                                statement.Add(new Statement.CashTransaction(tradedate, amount, ct, description, "USD", null));
                            else
                                _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}", content), MessageType.Warning);
                        }
                        else if (type == "POSITION_ADJUSTMENTS")
                        {
                            // Qty is read only for adjustments; money movement rows ignore it.
                            ok = ok && TryParseDecimal(ColumnNames.Qty, row, out qty);

                            Match m = _OptionExpiryPattern.Match(symbol);
                            // Symbols that do not match the expiry pattern produce nothing and no
                            // message, even when ok is true.
                            if (m.Success)
                            {
                                string underlyingSymbol = m.Groups["underlyingSymbol"].Value;
                                // The digit group must be exactly yyyyMMdd; otherwise ParseExact
                                // throws and the catch reports the row.
                                DateTime expiry = DateTime.ParseExact(m.Groups["expiry"].Value, "yyyyMMdd", _UsCulture);
                                OptionType op = OptionType.Call;
                                if (m.Groups["pc"].Value == "P") op = OptionType.Put;
                                decimal strike = decimal.Parse(m.Groups["strike"].Value, _UsCulture);
                                string ticker = PriraTor.Plugin.Import.Utils.GetOptionCode(underlyingSymbol, expiry, op, strike);

                                // Adjusted options are always USD options with a fixed multiplier
                                // of 100, and the raw symbol is kept as their description.
                                IHistoricalInstrument instrument = _ImportContext.DatabaseService.EnsureInstrument(ticker, symbol, "USD", InstrumentType.Option, op, expiry, 100, strike, underlyingSymbol, "");

                                // A file without a Price column records adjustments at price 0.
                                decimal price = decimal.Zero;
                                if (row.Table.Columns.Contains(ColumnNames.Price))
                                    ok = ok && TryParseDecimal(ColumnNames.Price, row, out price);

                                if (ok)
                                    statement.Add(new Statement.Trade(instrument, tradedate, qty, price, decimal.Zero, "", content));
                                else
                                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}", content), MessageType.Warning);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", content, ex.Message), MessageType.Warning);
                    }
            }

            return new List<Statement>() { statement };
        }

        /// <summary>
        /// Checks the columns of the layout that ProcessDataTable will choose, stopping at the
        /// first header CheckColumn rejects. Price is not required for the activity layout, which
        /// matches the optional read in ProcessActivity.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (table.Columns.Count <= 10)
            {
                if (!Utils.CheckColumn(ColumnNames.Type, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.TradeDateA, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.Symbol, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.Description, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.NetAmountA, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.Qty, table, MessageType.Error, _ImportContext)) return false;
            }
            else
            {
                if (!Utils.CheckColumn(ColumnNames.TradeDate, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.ExecutionTime, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.TradeNumber, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.Price, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.Quantity, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.PrincipalAmount, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.CurrencyCode, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.CommissionGrossCalculated, table, MessageType.Error, _ImportContext)) return false;
                if (!Utils.CheckColumn(ColumnNames.OtherCommission, table, MessageType.Error, _ImportContext)) return false;
            }
            return true;
        }
    }
}
