/*
 * Turns a spreadsheet table into one Statement holding trades, equity points, cash transactions or
 * orders. ColumnsAreOK accepts or rejects a table by its sheet name or its columns.
 * ProcessDataTable then sends the table to one row parser, chosen by which columns are present.
 * Each parser walks the rows, reads cells through the TryParse helpers of the base class, and
 * appends what it builds to the matching list of the Statement. Rows that fail are reported as
 * warnings through the feedback service. ParseAssetCategory and ParseOptionType are shared by the
 * trade and order parsers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PriraTor.Plugin.Model;
using PriraTor.Common;
using static PriraTor.Plugin.Model.Statement;
using Excel;
using Order = PriraTor.Plugin.Model.Statement.Order;

namespace ExcelBasedImporters
{
    public class Excel : ExcelImporterBaseClass
    {
        /// <summary>
        /// Each value must match a header cell of the sheet. Several contain spaces, and
        /// AssetExpirationDate contains a backtick, so the header must be written exactly the same
        /// way.
        /// </summary>
        private class ColumnNames
        {
            public const string TransactionID = "TransactionID";
            public const string DateTime = "DateTime";
            public const string Ticker = "Ticker";
            public const string Description = "Description";
            public const string Quantity = "Quantity";
            public const string Price = "Price";
            public const string Commission = "Commission";
            public const string AssetCategory = "Asset Category";
            public const string Multiplier = "Multiplier";
            public const string Currency = "Currency";
            public const string ConversionRate = "Conversion Rate";
            public const string ExpirationDate = "Expiration Date";
            public const string CallOrPut = "Call or Put";
            public const string Strike = "Strike";
            public const string Note = "Note";
            public const string Exchange = "Exchange";
            public const string Tags = "Tags";
            public const string UnderlyingSymbol = "Underlying Symbol";
            // Equity
            public const string Date = "Date";
            public const string Value = "Value";
            public const string TransactionType = "Transaction Type";
            public const string StopOrTarget = "Stop or Target";
            public const string AssetExpirationDate = "Asset`s Expiration Date";
        }

        /// <summary>
        /// Sets the inherited description, ID and first-button text fields.
        /// </summary>
        public Excel()
        {
            _ShortDescription = "Excel V2 (csv, xls, xlsx)";
            _ID = "ExcelV2_ID";
            _FirstButtonText = "Excel file";
        }

        /// <summary>
        /// The xlsx flag is not read here. The branches are tested in order, and at most one parser
        /// runs per table. A table that matches no branch still gives a one-element list whose
        /// Statement holds only the base currency.
        /// </summary>
        override protected List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            var result = new Statement();

            // Every Statement gets the database base currency, whatever its table holds.
            var baseCur = _ImportContext.DatabaseService.GetBaseCurrency();
            result.BaseCurrency = baseCur;

            // 1) Trades
            if (table.Columns.Contains(ColumnNames.TransactionID))
            {
                ParseTrades(result, table);
            }
            // 2) Equity
            else if (table.Columns.Contains(ColumnNames.Date) && table.Columns.Count < 4)
            {
                ParseEquity(result, table);
            }
            // 3) CashTransactions
            else if (table.Columns.Contains(ColumnNames.Date))
            {
                ParseCashTransactions(result, table);
            }
            // 4) Orders
            else if (table.Columns.Contains(ColumnNames.StopOrTarget))
            {
                ParseOrders(result, table);
            }

            return new List<Statement>() { result };
        }

        /// <summary>
        /// The tests run in order and the first that matches decides. For example, a two-column
        /// sheet named "cash transactions" is checked against the equity rule. Unlike
        /// ProcessDataTable, the cash and orders rules need the sheet name to contain "cash
        /// transactions" or "orders". Any other sheet returns false.
        /// </summary>
        override protected bool ColumnsAreOK(DataTable table)
        {
            if (table.TableName.ToLower() == "transactions" || table.Columns.Contains(ColumnNames.TransactionID))
            {
                return table.Columns.Contains(ColumnNames.Quantity) &&
                        table.Columns.Contains(ColumnNames.Price) &&
                        table.Columns.Contains(ColumnNames.Ticker) &&
                        table.Columns.Contains(ColumnNames.Commission) &&
                        table.Columns.Contains(ColumnNames.DateTime);
            }
            else if (table.TableName.ToLower().Contains("equity") || table.Columns.Count == 2) // worksheet containing Equity or 2 columns
            {
                return table.Columns.Contains(ColumnNames.Date) &&
                    table.Columns.Contains(ColumnNames.Value);
            }
            else if (table.TableName.ToLower().Contains("cash transactions"))
            {
                return table.Columns.Contains(ColumnNames.Date) &&
                    table.Columns.Contains(ColumnNames.Value) &&
                    table.Columns.Contains(ColumnNames.TransactionType) &&
                    table.Columns.Contains(ColumnNames.Description) &&
                    table.Columns.Contains(ColumnNames.Currency) &&
                    table.Columns.Contains(ColumnNames.ConversionRate);
            }
            else if (table.TableName.ToLower().Contains("orders"))
            {
                return table.Columns.Contains(ColumnNames.DateTime) &&
                        table.Columns.Contains(ColumnNames.Ticker) &&
                        table.Columns.Contains(ColumnNames.StopOrTarget) &&
                        table.Columns.Contains(ColumnNames.Price) &&
                        table.Columns.Contains(ColumnNames.Currency);
            }
            return false;
        }

        /// <summary>
        /// For each non-blank row, Quantity, Price, Ticker, Commission, DateTime, Multiplier and
        /// Exchange must all parse. Multiplier and Exchange are in this required chain even though
        /// ColumnsAreOK does not check for those columns. Asset category, option data, currency,
        /// expiration, conversion rate, tags and underlying symbol are optional.
        /// </summary>
        private void ParseTrades(Statement statement, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                // Computed before the try block so the catch can include the row text in its
                // warning.
                var cleanRow = PriraTor.Plugin.Utils.ExcelReader.RowToString(row, true);
                try
                {
                    var parsed = true;

                    if (string.IsNullOrWhiteSpace(cleanRow))
                    {
                        continue;
                    }

                    string transactionID = row[ColumnNames.TransactionID].ToString();
                    // A row without an ID uses its whole row text as the ID, so two identical rows
                    // get the same ID.
                    if (string.IsNullOrWhiteSpace(transactionID))
                    {
                        transactionID = cleanRow;
                    }
                    decimal qty = 0;
                    decimal multiplier = 0;
                    decimal price = 0;
                    decimal commission = 0;
                    string ticker = string.Empty;
                    string exchange = "";
                    // The && chain stops at the first field that fails, and the parse calls after
                    // it are skipped.
                    parsed = parsed && TryParseDecimal(ColumnNames.Quantity, row, out qty);
                    parsed = parsed && TryParseDecimal(ColumnNames.Price, row, out price);
                    parsed = parsed && TryParseString(ColumnNames.Ticker, row, out ticker);
                    parsed = parsed && TryParseDecimal(ColumnNames.Commission, row, out commission);
                    DateTime date = DateTime.Now;
                    parsed = parsed && TryParseDate(ColumnNames.DateTime, row, out date);
                    multiplier = 1.0m;
                    parsed = parsed && TryParseDecimal(ColumnNames.Multiplier, row, out multiplier);
                    exchange = "";
                    parsed = parsed && TryParseString(ColumnNames.Exchange, row, out exchange);
                    InstrumentType ac = InstrumentType.Stock;
                    string acc = "";
                    // A row with a missing or unparsable required field is logged and skipped. It
                    // does not stop the rest of the sheet.
                    if (parsed == false)
                    {
                        _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {cleanRow}", PriraTor.Common.Feedback.MessageType.Warning);
                        continue;
                    }
                    // When the category is absent, the instrument stays a Stock.
                    // ParseAssetCategory also maps unknown text to Stock.
                    if (TryParseString(ColumnNames.AssetCategory, row, out acc))
                    {
                        ac = ParseAssetCategory(acc);
                    }

                    OptionType ot = OptionType.NoOption;
                    string otString = "";
                    decimal strike = 0;
                    // Only options, future options and warrants read Call or Put. Strike is read
                    // only when Call or Put parses. Any other instrument keeps NoOption and a
                    // strike of 0.
                    if (ac == InstrumentType.FutureOption || ac == InstrumentType.Option || ac == InstrumentType.Warrant)
                    {
                        if (TryParseString(ColumnNames.CallOrPut, row, out otString))
                        {
                            ot = ParseOptionType(otString);
                            TryParseDecimal(ColumnNames.Strike, row, out strike);
                        }
                    }
                    string currency = "USD";
                    TryParseString(ColumnNames.Currency, row, out currency);

                    var expDt = DateTime.MaxValue;
                    TryParseDate(ColumnNames.ExpirationDate, row, out expDt);

                    decimal conversionRate = 1.0m;
                    // An out argument is always written by the callee, so the initial 1.0 does not
                    // survive the call. It is set again here when the parse fails.
                    if (!TryParseDecimal(ColumnNames.ConversionRate, row, out conversionRate))
                    {
                        conversionRate = 1.0m;
                    }

                    // The ticker is passed for two of the constructor's arguments. The transaction
                    // ID goes last.
                    var tr = new Trade(date, ticker,
                            ticker, qty, multiplier, price, currency, ac, exchange, commission,
                            "", expDt, ot, strike, transactionID);

                    List<string> tags = new List<string>();
                    string tagsString = string.Empty;
                    if (TryParseString(ColumnNames.Tags, row, out tagsString))
                    {
                        try
                        {
                            // Tags are separated by ';'. For example, "swing;earnings" gives two
                            // tags. Empty entries are kept, so "a;;b" gives "a", "" and "b".
                            tags.AddRange(tagsString.Split(new char[] { ';' }));
                        }
                        catch
                        {
                            tags.Add(tagsString);
                        }
                    }
                    // Conversion rate and tags are not constructor arguments, so they are set on
                    // the finished Trade.
                    tr.ConversionRate = conversionRate;
                    tr.Tags.AddRange(tags);

                    string underlyingSymbol = string.Empty;
                    TryParseString(ColumnNames.UnderlyingSymbol, row, out underlyingSymbol);
                    // Blank text leaves the Trade's own UnderlyingSymbol unchanged.
                    if (string.IsNullOrWhiteSpace(underlyingSymbol) == false)
                    {
                        tr.UnderlyingSymbol = underlyingSymbol;
                    }

                    statement.Trades.Add(tr);
                }
                catch (Exception ex)
                {
                    // Any exception while building this row is logged with its message, and the
                    // loop goes on to the next row.
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {cleanRow}  message: {ex.Message}", PriraTor.Common.Feedback.MessageType.Warning);
                }
            }
        }

        /// <summary>
        /// A row becomes an equity point only when Value parses. The result of the date parse is
        /// not checked. This loop has no blank-row skip and no per-row catch.
        /// </summary>
        private void ParseEquity(Statement statement, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                DateTime date = DateTime.Now;
                TryParseDate(ColumnNames.Date, row, out date);
                decimal value = 0;
                if (TryParseDecimal(ColumnNames.Value, row, out value))
                {
                    statement.TotalEquity.Add(new DateAndValue(date, value));
                }
            }
        }

        /// <summary>
        /// The Value parse result is not checked, so each non-blank row gives a CashTransaction.
        /// There is no per-row catch, so an exception here ends the whole table.
        /// </summary>
        private void ParseCashTransactions(Statement statement, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                // Rows that are entirely blank, as at the end of a sheet, are skipped.
                if (string.IsNullOrWhiteSpace(PriraTor.Plugin.Utils.ExcelReader.RowToString(row, true)))
                {
                    continue;
                }
                DateTime date = DateTime.Now;
                TryParseDate(ColumnNames.Date, row, out date);
                decimal value = 0;
                TryParseDecimal(ColumnNames.Value, row, out value);
                CashTransactionType type = CashTransactionType.Other;
                // The Transaction Type column must exist, because indexing a missing column
                // throws. The text is lowercased and its spaces removed. For example, "Interest
                // Received" becomes "interestreceived", which maps to InterestReceived. Text that
                // matches no case keeps the Other type.
                switch (row[ColumnNames.TransactionType].ToString().ToLower().Replace(" ", ""))
                {
                    case "deposit":
                        type = CashTransactionType.Deposit;
                        break;
                    case "withdraw":
                    case "withdrawal":
                        type = CashTransactionType.Withdrawal;
                        break;
                    case "interest":
                    case "interests":
                    case "interestpaid":
                        type = CashTransactionType.Interest;
                        break;
                    case "interestreceived":
                    case "interestsreceived":
                        type = CashTransactionType.InterestReceived;
                        break;
                    case "tax":
                        type = CashTransactionType.Tax;
                        break;
                    case "swap":
                        type = CashTransactionType.Swap;
                        break;
                    case "dividend":
                        type = CashTransactionType.Dividend;
                        break;
                    case "paymentinlieudividend":
                        type = CashTransactionType.PaymentInLieuDividend;
                        break;
                    case "otherfee":
                    case "otherfees":
                        type = CashTransactionType.Other;
                        break;
                }

                string currency = _ImportContext.DatabaseService.GetBaseCurrency();
                TryParseString(ColumnNames.Currency, row, out currency);

                decimal conversionRate = 1.0m;
                if (!TryParseDecimal(ColumnNames.ConversionRate, row, out conversionRate))
                {
                    conversionRate = 1.0m;
                }

                string description = string.Empty;
                TryParseString(ColumnNames.Description, row, out description);
                var ct = new CashTransaction(date, value, type, description, currency, conversionRate);
                statement.CashTransactions.Add(ct);
            }
        }

        /// <summary>
        /// Works like ParseTrades, but each row becomes an Order. The Stop or Target text sets the
        /// order type, and the quantity is fixed at 1.
        /// </summary>
        private void ParseOrders(Statement statement, DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                // The row text is built with the flag set to false, unlike ParseTrades. The same
                // text is later passed into the Order.
                var cleanRow = PriraTor.Plugin.Utils.ExcelReader.RowToString(row, false);
                try
                {
                    bool parseResult = true;

                    if (string.IsNullOrWhiteSpace(cleanRow))
                    {
                        continue;
                    }

                    string ticker = string.Empty;
                    decimal price = 0;
                    parseResult = parseResult && TryParseDecimal(ColumnNames.Price, row, out price);
                    parseResult = parseResult && TryParseString(ColumnNames.Ticker, row, out ticker);
                    DateTime dateTime = DateTime.Now;
                    parseResult = parseResult && TryParseDate(ColumnNames.DateTime, row, out dateTime);
                    decimal multiplier = decimal.One;
                    parseResult = parseResult && TryParseDecimal(ColumnNames.Multiplier, row, out multiplier);
                    string ordrt = string.Empty;
                    parseResult = parseResult && TryParseString(ColumnNames.StopOrTarget, row, out ordrt);

                    Order.OrdrType ordrType;
                    // This runs before the parseResult check. When an earlier field fails and this
                    // parse is skipped, ordrt is still empty. The throw then reports the row
                    // through the catch as "Unknown order type: ".
                    switch (ordrt.ToLower().Replace(" ", ""))
                    {
                        case "stop":
                        case "s":
                            ordrType = Order.OrdrType.Stop;
                            break;
                        case "target":
                        case "t":
                            ordrType = Order.OrdrType.Target;
                            break;
                        default:
                            throw new Exception("Unknown order type: " + ordrt);
                    }

                    InstrumentType ac = InstrumentType.Stock;
                    string acc = "";

                    if (parseResult == false)
                    {
                        _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {cleanRow}", PriraTor.Common.Feedback.MessageType.Warning);
                        continue;
                    }
                    if (TryParseString(ColumnNames.AssetCategory, row, out acc))
                    {
                        ac = ParseAssetCategory(acc);
                    }

                    OptionType ot = OptionType.NoOption;
                    string otString = "";
                    decimal strike = 0;
                    if (ac == InstrumentType.FutureOption || ac == InstrumentType.Option || ac == InstrumentType.Warrant)
                    {
                        if (TryParseString(ColumnNames.CallOrPut, row, out otString))
                        {
                            ot = ParseOptionType(otString);
                            TryParseDecimal(ColumnNames.Strike, row, out strike);
                        }
                    }
                    string currency = "USD";
                    TryParseString(ColumnNames.Currency, row, out currency);

                    var expDt = DateTime.MaxValue;
                    // Orders read the "Asset`s Expiration Date" column, not the "Expiration Date"
                    // column that trades use.
                    TryParseDate(ColumnNames.AssetExpirationDate, row, out expDt);

                    // The quantity is fixed at 1 and the exchange is empty. The last two arguments
                    // are DateTime.MaxValue and an empty string.
                    var order = new Order(dateTime, ticker, ticker, 1, multiplier, currency, ac, string.Empty, expDt, ot, strike, cleanRow, ordrType, price, DateTime.MaxValue, string.Empty);

                    statement.Orders.Add(order);
                }
                catch (Exception ex)
                {
                    _ImportContext.FeedbackService.AddStatusText($"Unable to parse line: {cleanRow}  message: {ex.Message}", PriraTor.Common.Feedback.MessageType.Warning);
                }
            }
        }

        /// <summary>
        /// Ignores case and spaces. For example, "Futures Option" becomes "futuresoption", which
        /// maps to FutureOption. Text that matches no case, such as "index", maps to Stock.
        /// </summary>
        private InstrumentType ParseAssetCategory(string category)
        {
            InstrumentType ac = InstrumentType.Stock;
            switch (category.ToLower().Replace(" ", ""))
            {
                case "stock":
                    ac = InstrumentType.Stock;
                    break;
                case "futures":
                case "future":
                    ac = InstrumentType.Future;
                    break;
                case "futuresoption":
                case "futuresoptions":
                case "futureoption":
                case "futureoptions":
                    ac = InstrumentType.FutureOption;
                    break;
                case "option":
                case "options":
                    ac = InstrumentType.Option;
                    break;
                case "forex":
                    ac = InstrumentType.Forex;
                    break;
                case "bond":
                    ac = InstrumentType.Bond;
                    break;
                case "warrant":
                    {
                        ac = InstrumentType.Warrant;
                        break;
                    }
                case "cfd":
                    {
                        ac = InstrumentType.CFD;
                        break;
                    }
                default:
                    ac = InstrumentType.Stock;
                    break;
            }

            return ac;
        }

        /// <summary>
        /// Only case is ignored. "C" and "call" give Call, and "P" and "put" give Put. Spaces are
        /// not trimmed, so " call" gives NoOption.
        /// </summary>
        private OptionType ParseOptionType(string value)
        {
            OptionType ot;
            if (value.ToLower() == "call" || value.ToLower() == "c")
            { ot = OptionType.Call; }
            else if (value.ToLower() == "put" || value.ToLower() == "p")
            { ot = OptionType.Put; }
            else
            { ot = OptionType.NoOption; }

            return ot;
        }
    }
}
