/*
 * Reads a NinjaTrader trade list in which each row is one completed round trip, and builds one
 * statement per account that holds an opening trade and a closing trade for each row. ColumnsAreOK
 * rejects the table when a required header is missing. ProcessDataTable then walks the rows and
 * parses each column with the base-class TryParse helpers. It treats an instrument as a future
 * when its name matches a month-year pattern and otherwise keeps stock defaults, then registers
 * the instrument through the database service. Rows that fail validation or throw are reported
 * through the feedback service and skipped, and the remaining rows are still processed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PriraTor.Plugin.Model;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Utils;
using PriraTor.Plugin.Import;
using System.Text.RegularExpressions;

namespace ExcelBasedImporters
{
    public class NinjaTrader : ExcelImporterBaseClass
    {
        /// <summary>
        /// Matches names with a non-space underlying, one space, then a one- or two-digit month, a
        /// dash and a one- or two-digit year. The match is not anchored. The year is later read as
        /// 2000 plus the captured number, so "XX 7-5" gives underlying "XX", month 7 and year 2005.
        /// </summary>
        Regex _FuturesPattern = new Regex(@"(?<underlying>\S+)\s((?<month>\d{1,2})-(?<year>\d{1,2}))");
        /// <summary>
        /// Matches the same shape with a literal "##" in place of both month and year. Such rows
        /// carry no usable contract month, so they are given month 12 of the current year further
        /// down.
        /// </summary>
        Regex _FuturesPatternNinjaBug = new Regex(@"(?<underlying>\S+)\s((?<month>##)-(?<year>##))");

        public NinjaTrader()
        {
            _ShortDescription = "Ninja Trader Trade List";
            _ID = "Ninja2";
            _FirstButtonText = "Ninja Trader Trade List";
        }

        /// <summary>
        /// Stops at the first missing header, so only that one is reported as an error. These ten
        /// columns are the same ones ProcessDataTable requires for a row to be valid. Entry and
        /// exit names, Qty/Quantity, MAE and MFE are read as optional and are not checked here.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Instrument, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Account, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Strategy, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Marketpos, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Entryprice, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Exitprice, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Entrytime, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Exittime, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Commission, table, MessageType.Error, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Profit, table, MessageType.Error, _ImportContext)) return false;
            return true;
        }

        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // Keyed by the raw Account text, so all rows of one account go into the same statement
            // in row order, whatever their position in the sheet.
            Dictionary<string, Statement> statements = new Dictionary<string, Statement>();
            Statement defaultStatement = null;
            // Fetched once and used twice: as every statement's base currency and as the default
            // quoting currency for anything not recognised as a future.
            var baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();
            foreach (DataRow columns in table.Rows)
            {
                // This row text serves three purposes: it detects blank rows, it appears in error
                // messages, and it is the suffix of both trade IDs built below.
                string row = ExcelReader.RowToString(columns);

                if (!string.IsNullOrEmpty(row))
                {
                    try
                    {
                        int bogus = 1;

                        string Instrument = string.Empty;
                        string Account = string.Empty;
                        string Strategy = string.Empty;
                        string MarketPos = string.Empty;
                        string EntryName = string.Empty;
                        string ExitName = string.Empty;

                        decimal EntryPrice = 0, ExitPrice = 0, Qty = 0, Profit = 0, MAE=0, MFE=0, Commission = 0;
                        DateTime EntryTime = DateTime.Now, ExitTime = DateTime.Now;

                        bool valid = bogus == 1;

                        valid = valid && TryParseString(ColumnNames.Account, columns, out Account);

                        // The statement for the account is created or fetched before the other
                        // required columns are checked. A row that later fails validation can
                        // therefore still add its account to the result.
                        if (!statements.ContainsKey(Account))
                        {
                            defaultStatement = new Statement();
                            defaultStatement.BaseCurrency = baseCurrency;
                            statements[Account] = defaultStatement;
                            defaultStatement.HasFXTrades = true;
                        }
                        else
                        {
                            defaultStatement = statements[Account];
                        }


                        valid = valid && TryParseString(ColumnNames.Instrument, columns, out Instrument);
                        valid = valid && TryParseString(ColumnNames.Strategy, columns, out Strategy);
                        valid = valid && TryParseString(ColumnNames.Marketpos, columns, out MarketPos);
                        // The names are optional and their parse results are ignored. They only
                        // become tags when they are non-blank.
                        TryParseString(ColumnNames.Entryname, columns, out EntryName);
                        TryParseString(ColumnNames.Exitname, columns, out ExitName);
                        valid = valid && TryParseDecimal(ColumnNames.Entryprice, columns, out EntryPrice);
                        valid = valid && TryParseDecimal(ColumnNames.Exitprice, columns, out ExitPrice);

                        // Quantity is read from "Qty" and falls back to "Quantity". Quantity is
                        // not part of the validity chain, so a row missing both columns is not
                        // rejected for that reason.
                        if (!TryParseDecimal(ColumnNames.Qty, columns, out Qty))
                        {
                            TryParseDecimal(ColumnNames.Quantity, columns, out Qty);
                        }          
                      
                        valid = valid && TryParseDecimal(ColumnNames.Profit, columns, out Profit);

                        //some brokers dont give us these
                        TryParseDecimal(ColumnNames.MAE, columns, out MAE);
                        TryParseDecimal(ColumnNames.MFE, columns, out MFE);
                        
                        valid = valid && TryParseDecimal(ColumnNames.Commission, columns, out Commission);
                        valid = valid && TryParseDate(ColumnNames.Entrytime, columns, out EntryTime);
                        // Because each step is chained with &&, the first failed parse skips every
                        // later required column for that row.
                        valid = valid && TryParseDate(ColumnNames.Exittime, columns, out ExitTime);

                        //Default
                        InstrumentType type = InstrumentType.Stock;
                        // Defaults for anything that is not a recognised future: a stock with
                        // multiplier 1, described by its raw name and quoted in the base currency.
                        decimal contractSize = 1;
                        var fullDescription = Instrument;
                        var quotingCurrency = baseCurrency;

                        Match m = _FuturesPattern.Match(Instrument);
                        string symbol = Instrument;

                        DateTime? expiryDate = null;

                        if (m.Success)
                        {
                            type = InstrumentType.Future;

                            // The underlying is looked up in the local futures table. The table's
                            // description, multiplier, currency and ticker replace the stock
                            // defaults, and the expiry is computed from the captured month and
                            // year with the contract's expiration method. A null lookup result
                            // would throw on the next line, and the catch below would report the
                            // row.
                            var contract = FuturesContracts.GetContractInformation(m.Groups["underlying"].Value);
                            fullDescription = contract.Description;
                            var exchange = contract.Exchange;
                            contractSize = contract.Multiplier;
                            quotingCurrency = contract.Currency;
                            expiryDate = FutureContracts.GetExpirationDate(Instrument, int.Parse(m.Groups["month"].Value), 2000 + int.Parse(m.Groups["year"].Value), contract.ExpirationMethod);
                            symbol = contract.Ticker;
                        }

                        // The second pattern is tested on every row, including rows that already
                        // matched the first one. If both match, the values from this branch win.
                        m = _FuturesPatternNinjaBug.Match(Instrument);

                        if (m.Success)
                        {
                            type = InstrumentType.Future;

                            var contract = FuturesContracts.GetContractInformation(m.Groups["underlying"].Value);
                            fullDescription = contract.Description;
                            var exchange = contract.Exchange;
                            contractSize = contract.Multiplier;
                            quotingCurrency = contract.Currency;
                            expiryDate = FutureContracts.GetExpirationDate(Instrument, 12, DateTime.Now.Year, contract.ExpirationMethod);
                            symbol = contract.Ticker;
                        }

                        // An invalid row is reported twice at critical level, first with a generic
                        // message and then with the row text, and it produces no trades. The
                        // instrument lookups above have already run for that row.
                        if (!valid)
                        {
                            _ImportContext.FeedbackService.AddStatusText("Parse error", MessageType.Critical);
                            _ImportContext.FeedbackService.AddStatusText(Utils.RowToString(columns), MessageType.Critical);
                            continue;
                        }

                        // Conversion rates are requested only when the quoting currency differs
                        // from the base currency. In practice that is a future quoted in another
                        // currency. Both the entry time and the exit time are added so that each
                        // leg can be converted at its own time.
                        if (baseCurrency != quotingCurrency)
                        {
                            defaultStatement.AddConversionRateDownloadCandidate(quotingCurrency, EntryTime);
                            defaultStatement.AddConversionRateDownloadCandidate(quotingCurrency, ExitTime);
                        }

                        // A "Short" position, compared case-insensitively, flips the sign. For
                        // example, Qty 2 with "Short" gives an entry of -2 and an exit of +2,
                        // while any other value keeps 2 and -2.
                        if (MarketPos.ToLower() == "short")
                        {
                            Qty *= -1;
                        }


                        // Registers or fetches the instrument by its raw sheet name, with no
                        // option type and strike 0. For a future, the contract ticker goes in the
                        // last argument.
                        var inst = _ImportContext.DatabaseService.EnsureInstrument(Instrument,
                            fullDescription,
                            quotingCurrency,
                            type,
                            OptionType.None,
                            expiryDate,
                            contractSize,
                            0,
                            symbol);

                        //Entry
                        var entry = new Statement.Trade(inst,
                            EntryTime,
                            Qty,
                            EntryPrice,
                            Commission / 2,
                            "",
                            "O_" + row);
                        // The commission is split evenly between the two legs, so 4.50 becomes
                        // 2.25 on the entry and 2.25 on the exit. The entry's ID is "O_" plus the
                        // row text. The strategy and the entry name are tagged on the entry only.
                        if (!string.IsNullOrWhiteSpace(Strategy))
                        {
                            entry.Tags.Add(Strategy);
                        }

                        if (!string.IsNullOrWhiteSpace(EntryName))
                        {
                            entry.Tags.Add(EntryName);
                        }

                        defaultStatement.Add(entry);
                        // The exit reverses the signed quantity and takes "C_" plus the row text
                        // as its ID, so two identical rows would produce identical IDs.
                        var exit = new Statement.Trade(inst,
                            ExitTime,
                            Qty * -1,
                            ExitPrice,
                            Commission / 2,
                            "",
                            "C_" + row);
                        // Links the closing leg to the opening leg built just above, pairing the
                        // two trades of the round trip.
                        exit.OpenTransactionID = entry.TransactionID;
                        
                        if (!string.IsNullOrWhiteSpace(ExitName))
                        {
                            exit.Tags.Add(ExitName);
                        }

                        defaultStatement.Add(exit);

                    }
                    catch (Exception exc)
                    {
                        // Any exception in the row, such as a failed contract lookup or a bad
                        // int.Parse, becomes a warning and the loop moves on to the next row.
                        _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", row, exc.Message), MessageType.Warning);
                    }
                }
            }
            // One statement per distinct Account value, in the order the dictionary enumerates
            // them.
            return statements.Values.ToList();
        }

        /// <summary>
        /// Exact header texts used for the checks and lookups above. A column is found only if its
        /// header equals one of these strings.
        /// </summary>
        private class ColumnNames
        {
            public const string Tradenumber = "Trade number";
            public const string Instrument = "Instrument";
            public const string Account = "Account";
            public const string Strategy = "Strategy";
            public const string Marketpos = "Market pos.";
            public const string Qty = "Qty";
            public const string Quantity = "Quantity";
            public const string Entryprice = "Entry price";
            public const string Exitprice = "Exit price";
            public const string Entrytime = "Entry time";
            public const string Exittime = "Exit time";
            public const string Entryname = "Entry name";
            public const string Exitname = "Exit name";
            public const string Profit = "Profit";
            public const string CumNetprofit = "Cum. net profit";
            public const string Commission = "Commission";
            public const string MAE = "MAE";
            public const string MFE = "MFE";
            public const string ETD = "ETD";
            public const string Bars = "Bars";
        }
    }
}
