/*
 * Imports TT Trader fill exports in one of two layouts and turns each futures fill into a trade.
 * The column count picks the layout: more than 30 columns means the AMP layout, which
 * ProcessDataTableAMP splits into one statement per account. Any other table goes to
 * ProcessDataTableRegular, which puts every fill into a single statement. Both paths join a date
 * cell and a time cell into one timestamp, negate the quantity of sells, and use MonthToInt to
 * derive a dated futures ticker and expiry from a month-and-year code. Rows they cannot use are
 * reported as warnings and the import goes on.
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

namespace ExcelBasedImporters.TT_Trader
{
    public class TT_Trader : ExcelImporterBaseClass
    {
        /// <summary>
        /// Finds three word characters followed by two digits anywhere in the Contract cell, e.g.
        /// "Mar24" gives month "Mar" and year "24".
        /// </summary>
        private readonly Regex _ExpiryPattern = new Regex(@"(?<month>\w{3})(?<year>\d{2})");
        /// <summary>
        /// Splits an AMP contract such as "ES Mar24" into ticker "ES", month "Mar" and year "24";
        /// the ticker is everything before the whitespace that precedes the month code.
        /// </summary>
        private readonly Regex _AmpFuturesPattern = new Regex(@"(?<ticker>.*)\s(?<month>\w{3})(?<year>\d{2})");

        public TT_Trader()
        {
            _FirstButtonText = "TT Trader";
            _ID = "TT_Trader_ID";
            _ShortDescription = "TT Trader";
        }

        #region Implementation of ExcelImporterBaseClass

        /// <summary>
        /// Headers are checked only for the regular layout; a table with more than 30 columns
        /// passes unchecked, which matches the split in ProcessDataTable.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (table.Columns.Count <= 30)
            {
                if (!Utils.CheckColumn(ColumnNames.Product, table, MessageType.Error, _ImportContext))
                    return false;
                if (!Utils.CheckColumn(ColumnNames.ProductType, table, MessageType.Error, _ImportContext))
                    return false;
                if (!Utils.CheckColumn(ColumnNames.BS, table, MessageType.Error, _ImportContext))
                    return false;
                if (!Utils.CheckColumn(ColumnNames.OrderTime, table, MessageType.Error, _ImportContext))
                    return false;
                if (!Utils.CheckColumn(ColumnNames.OrderDate, table, MessageType.Error, _ImportContext))
                    return false;
                if (!Utils.CheckColumn(ColumnNames.Contract, table, MessageType.Error, _ImportContext))
                    return false;
            }

            return true;
        }

        protected override List<PriraTor.Plugin.Model.Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // This threshold must stay equal to the one in ColumnsAreOK, or a table could be
            // checked for one layout and parsed as the other.
            if (table.Columns.Count > 30)
                return ProcessDataTableAMP(table, xlsx);
            else
                return ProcessDataTableRegular(table, xlsx);
        }

        /// <summary>
        /// Every row goes into one statement. A row becomes a trade only when all required cells
        /// parse, the date and time combine, the product type is future and the product has a
        /// contract definition. In every other case a warning is logged.
        /// </summary>
        private List<PriraTor.Plugin.Model.Statement> ProcessDataTableRegular(DataTable table, bool xlxs)
        {
            var allTrades = new Dictionary<string, PriraTor.Plugin.Model.Statement.Trade>();
            List<PriraTor.Plugin.Model.Statement> statements = new List<PriraTor.Plugin.Model.Statement>();
            PriraTor.Plugin.Model.Statement statement = new PriraTor.Plugin.Model.Statement();
            statements.Add(statement);
            foreach (DataRow row in table.Rows)
            {
                var rowText = Utils.RowToString(row);
                try
                {
                    bool success = true;
                    string product = string.Empty;
                    string productType = string.Empty;
                    string tradeDirection = string.Empty;
                    string workstationTime = string.Empty;
                    string orderTime = string.Empty;
                    string orderGW = string.Empty;
                    string contract = string.Empty;
                    success = success && TryParseString(ColumnNames.Product, row, out product);
                    success = success && TryParseString(ColumnNames.ProductType, row, out productType);
                    success = success && TryParseString(ColumnNames.BS, row, out tradeDirection);
                    // The Order Date cell is read into workstationTime and joined with Order Time
                    // below.
                    success = success && TryParseString(ColumnNames.OrderDate, row, out workstationTime);
                    success = success && TryParseString(ColumnNames.OrderTime, row, out orderTime);
                    success = success && TryParseString(ColumnNames.OrderGW, row, out orderGW);
                    // Contract is optional; when it holds no month code, the instrument falls back
                    // to the bare product with no expiry.
                    TryParseString(ColumnNames.Contract, row, out contract);
                    decimal qty = 0, price = 0;
                    success = success && TryParseDecimal(ColumnNames.Price, row, out price);
                    success = success && TryParseDecimal(ColumnNames.Qty, row, out qty);

                    // Only "s", in any case, marks a sell and makes the quantity negative; every
                    // other B/S value keeps it as a buy.
                    if (tradeDirection.ToLower() == "s")
                        qty = -qty;

                    DateTime execTime;
                    // The joined text must match exactly, with exactly three millisecond digits
                    // after a colon, e.g. "05Mar24 14:03:27:512"; the month abbreviation is read
                    // in _Culture.
                    if (success && DateTime.TryParseExact($"{workstationTime} {orderTime}", "ddMMMyy HH:mm:ss:fff", _Culture, DateTimeStyles.NoCurrentDateDefault, out execTime))
                    {
                        // Only futures are handled; any other product type is reported and
                        // skipped.
                        if (productType.ToLower() == "future")
                        {
                            var def = FuturesContracts.GetContractInformation(product);
                            if (def != null)
                            {
                                string ticker = product;
                                DateTime? expiry = null;
                                // Example: product "ES" with contract "Mar24" gives month 3 and
                                // year 24. The ticker is built from the two-digit year, while the
                                // expiry lookup gets 2024 and the contract's expiration method.
                                var m = _ExpiryPattern.Match(contract);
                                if (m.Success)
                                {
                                    var month = MonthToInt(m.Groups["month"].Value);
                                    var year = int.Parse(m.Groups["year"].Value);
                                    ticker = FutureContracts.CreateFuturesTicker(product, month, year);
                                    expiry = FutureContracts.GetExpirationDate(product, month, 2000 + year, def.ExpirationMethod);
                                }
                                // The instrument takes the definition's description, currency and
                                // multiplier, with the root product and the Order GW value as its
                                // last two arguments.
                                var instrument = _ImportContext.DatabaseService.EnsureInstrument(ticker, def.Description, def.Currency, InstrumentType.Future, OptionType.None, expiry, def.Multiplier, 0, product, orderGW);

                                // Commission is passed as 0, and the whole row text is kept with
                                // the trade.
                                var newTrade = new PriraTor.Plugin.Model.Statement.Trade(instrument, execTime, qty, price, 0, "", rowText);
                                // No rate is read in this layout, so a currency other than the
                                // base one always queues a rate download at the fill time.
                                if (instrument.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
                                    statement.AddConversionRateDownloadCandidate(newTrade.Currency, execTime);
                                statement.Add(newTrade);
                            }
                            else
                                _ImportContext.FeedbackService.AddStatusText($"Unknown futures contract: {product}", MessageType.Warning);
                        }

                        else
                        {
                            _ImportContext.FeedbackService.AddStatusText($"Unknown asset category {productType}. Please contact support. Line {rowText}", MessageType.Warning);
                        }



                    }
                    else
                    {
                        _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowText}", MessageType.Warning);
                    }
                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText($"Error: {ex.Message}", MessageType.Warning);
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowText}", MessageType.Warning);
                }
            }


            return statements;
        }
        /// <summary>
        /// Rows are grouped by Account. Each new account number creates a statement named and
        /// identified by that number, and the result holds one statement per account seen. An
        /// account gets its statement as soon as one of its rows has a valid timestamp, even if
        /// none of its rows becomes a trade, so the result can hold empty statements. An empty
        /// table gives an empty list.
        /// </summary>
        private List<PriraTor.Plugin.Model.Statement> ProcessDataTableAMP(DataTable table, bool xlxs)
        {
            var allStatements = new Dictionary<string, PriraTor.Plugin.Model.Statement>();

            foreach (DataRow row in table.Rows)
            {
                var rowText = Utils.RowToString(row);
                try
                {
                    bool success = true;
                    string product = string.Empty;
                    string ticket1 = string.Empty;
                    string ticket2 = string.Empty;
                    string tradeDirection = string.Empty;
                    string execDate = string.Empty;
                    string execTime = string.Empty;
                    string broker = string.Empty;
                    string exchTransID = string.Empty;
                    string acctNumber = string.Empty;
                    decimal price = 0, qty = 0;

                    success = success && TryParseString(ColumnNamesAMP.Account, row, out acctNumber, false);
                    success = success && TryParseString(ColumnNamesAMP.BS, row, out tradeDirection, false);
                    success = success && TryParseString(ColumnNamesAMP.Contract, row, out product);
                    success = success && TryParseString(ColumnNamesAMP.Date, row, out execDate);
                    success = success && TryParseString(ColumnNamesAMP.Time, row, out execTime);
                    success = success && TryParseDecimal(ColumnNamesAMP.Price, row, out price);
                    success = success && TryParseDecimal(ColumnNamesAMP.FillQty, row, out qty);

                    // The two free-text fields and the exchange transaction ID are optional and do
                    // not affect success.
                    TryParseString(ColumnNamesAMP.TextA, row, out ticket1, false);
                    TryParseString(ColumnNamesAMP.TextB, row, out ticket2, false);
                    TryParseString(ColumnNamesAMP.ExchTransID, row, out exchTransID, false);

                    if (tradeDirection.ToLower() == "s")
                        qty = -qty;

                    DateTime execDateWithTime;
                    // Unlike the regular layout, both cells are trimmed before joining, and FFF
                    // accepts fewer than three fraction digits.
                    if (success && DateTime.TryParseExact($"{execDate.Trim()} {execTime.Trim()}", "ddMMMyy HH:mm:ss:FFF", _Culture, DateTimeStyles.NoCurrentDateDefault, out execDateWithTime))
                    {
                        PriraTor.Plugin.Model.Statement statement;
                        if (!allStatements.TryGetValue(acctNumber, out statement))
                        {
                            statement = new PriraTor.Plugin.Model.Statement();
                            allStatements[acctNumber] = statement;
                            statement.AccountName = acctNumber;
                            statement.AccountID = acctNumber;
                        }

                        // A contract without a month-and-year code after whitespace cannot become
                        // a futures ticker, so the row is reported as unreadable.
                        var m = _AmpFuturesPattern.Match(product);
                        if (m.Success)
                        {
                            var ticker = m.Groups["ticker"].Value;
                            var monthName = m.Groups["month"].Value;
                            var year = m.Groups["year"].Value;
                            var def = FuturesContracts.GetContractInformation(ticker);
                            // A ticker with no contract definition is skipped with a warning,
                            // as in the regular layout.
                            if (def != null)
                            {
                                DateTime? expiry = null;

                                var month = MonthToInt(monthName);
                                var yearInt = int.Parse(year);
                                // As in the regular layout, the ticker uses the two-digit year and
                                // the expiry uses 2000 plus it, so "ES Mar24" gives expiry year
                                // 2024.
                                var futuresTicker = PriraTor.Plugin.Import.FutureContracts.CreateFuturesTicker(ticker, month, yearInt);
                                expiry = PriraTor.Plugin.Import.FutureContracts.GetExpirationDate(ticker, month, 2000 + yearInt, def.ExpirationMethod);

                                var instrument = _ImportContext.DatabaseService.EnsureInstrument(futuresTicker, def.Description, def.Currency, InstrumentType.Future, OptionType.None, expiry, def.Multiplier, 0, ticker, broker);

                                // The exchange transaction ID, not the row text, is stored with
                                // the trade, and commission is 0.
                                var newTrade = new PriraTor.Plugin.Model.Statement.Trade(instrument, execDateWithTime, qty, price, 0, "", exchTransID);
                                if (instrument.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
                                    statement.AddConversionRateDownloadCandidate(newTrade.Currency, execDateWithTime);
                                statement.Add(newTrade);

                                // Non-blank TextA and TextB values become tags on the trade, in
                                // that order, after the trade is already in the statement.
                                if (!string.IsNullOrWhiteSpace(ticket1))
                                    newTrade.Tags.Add(ticket1);
                                if (!string.IsNullOrWhiteSpace(ticket2))
                                    newTrade.Tags.Add(ticket2);
                            }
                            else
                                _ImportContext.FeedbackService.AddStatusText($"Unknown futures contract: {ticker}", MessageType.Warning);
                        }
                        else
                        {
                            _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowText}", MessageType.Warning);
                        }



                    }
                    else
                    {
                        _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowText}", MessageType.Warning);
                    }
                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText($"Error: {ex.Message}", MessageType.Warning);
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {rowText}", MessageType.Warning);
                }
            }
            return allStatements.Values.ToList();
        }

        /// <summary>
        /// Looks the abbreviation up in _Culture's abbreviated month names, ignoring case, and
        /// returns its position counted from 1; with English names "mar" gives 3. A name not in the
        /// list gives IndexOf's -1 plus 1, which is 0, and that 0 is passed unchanged to the ticker
        /// and expiry helpers.
        /// </summary>
        public int MonthToInt(string month)
        {
            return Array.IndexOf(_Culture.DateTimeFormat.AbbreviatedMonthNames.Select(x => x.ToLower()).ToArray(), month.ToLower(CultureInfo.CurrentCulture)) + 1;
        }
        #endregion

        /// <summary>
        /// Header texts of the regular layout; ProcessDataTableRegular reads only some of them, and
        /// Order Date with Order Time supplies the timestamp.
        /// </summary>
        private class ColumnNames
        {
            // standard (text)
            public const string WorkstationTime = "Workstation Time";
            public const string OrderGW = "Order GW";
            public const string Product = "Product";
            public const string Contract = "Contract";
            public const string ProductType = "Product Type";
            public const string BS = "B/S";
            public const string OC = "O/C";
            public const string Qty = "Qty";
            public const string Price = "Price";
            public const string OrderType = "Order Type";
            public const string PF = "P/F";
            public const string AccountNumber = "Account Number";
            public const string OrderTag = "Order Tag";
            public const string OrderNumber = "Order Number";
            public const string Username = "Username";
            public const string TransID = "Trans ID";
            public const string Confirmed = "Confirmed";
            public const string OrderDate = "Order Date";
            public const string OrderTime = "Order Time";
        }
        /// <summary>
        /// Header texts of the AMP layout; ProcessDataTableAMP reads Account, B/S, Contract, Date,
        /// Time, Price, FillQty, TextA, TextB and ExchTransID.
        /// </summary>
        private class ColumnNamesAMP
        {
            // standard (text)
            public const string Date = "Date";
            public const string Time = "Time";
            public const string Exchange = "Exchange";
            public const string Contract = "Contract";
            public const string BS = "B/S";
            public const string FillQty = "FillQty";
            public const string Price = "Price";
            public const string PF = "P/F";
            public const string Route = "Route";
            public const string Account = "Account";
            public const string Originator = "Originator";
            public const string CurrentUser = "CurrentUser";
            public const string TTOrderID = "TTOrderID";
            public const string ParentID = "ParentID";
            public const string ManualFill = "ManualFill";
            public const string Type = "Type";
            public const string Modifier = "Modifier";
            public const string OC = "O/C";
            public const string Broker = "Broker";
            public const string AcctType = "AcctType";
            public const string GiveUp = "GiveUp";
            public const string TextA = "TextA";
            public const string TextB = "TextB";
            public const string TextTT = "TextTT";
            public const string OMAOrderID = "OMAOrderID";
            public const string ExchOrderID = "ExchOrderID";
            public const string ExchTransID = "ExchTransID";
            public const string ExchAcct = "ExchAcct";
            public const string ExchDate = "ExchDate";
            public const string ExchTime = "ExchTime";
            public const string PA = "P/A";
        }
    }
}
