/*
 * Turns the rows of a broker spreadsheet, handed over as a DataTable, into one statement per
 * firm-office-account key. ProcessDataTable walks the rows in order and routes each one by its
 * PRECID value: trades and expiries go to ProcessST4, cash rows to ProcessST4C and closing prices
 * to ProcessPOSF1. The three handlers share one dictionary of statements keyed by
 * CreateAccountName. The trade and price handlers derive tickers and expirations from PCTYM with
 * the same two helpers, then ask the database service to ensure each instrument. The trade handler
 * also reads and updates the inherited _LastInsertedTrades map, so the times it gives same-day
 * trades depend on row order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;

namespace ExcelBasedImporters
{
    /// <summary>
    /// This imports broker spreadsheet rows into per-account statements. It creates futures and
    /// option instruments as it meets them.
    /// </summary>
    public class FCStone : ExcelImporterBaseClass
    {
        /// <summary>
        /// The short description, the ID and the first button text kept by the base importer are
        /// all set to the same literal. These assignments run after the base constructor has
        /// finished, so they are the values the base class sees from then on.
        /// </summary>
        public FCStone()
            : base()
        {
            _ShortDescription = "FCStone";
            _ID = "FCStone";
            _FirstButtonText = "FCStone";
        }

        /// <summary>
        /// Every column layout is accepted here. A missing column shows up later as a failed parse
        /// or an exception on each row.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }
        
        /// <summary>
        /// This turns the sheet into account statements. Trade, cash and price rows for the same
        /// firm-office-account all land in one statement, in whatever order the rows arrive.
        /// </summary>
        protected override List<Statement> ProcessDataTable(DataTable table, bool xlsx)
        {
            // A new dictionary is made on every call, so statements never carry over from one
            // table to the next. _LastInsertedTrades, used by the trade handler, is not reset here
            // and does carry over between calls.
            Dictionary<string, Statement> Statements = new Dictionary<string, Statement>();

            foreach (DataRow row in table.Rows)
            {
                // The row text is built before the try block so both the unknown-type message and
                // the catch handler can quote the row. It serves only these messages and plays no
                // part in parsing.
                string line = ExcelReader.RowToString(row, false);

                // An exception from any handler is caught here for that row alone, and the loop
                // goes on with the next row. One example is a PCTYM that is too short or not
                // numeric, which the ticker helpers throw on. Anything a handler created before
                // the throw stays in place. In ProcessST4 and ProcessPOSF1 the account statement
                // is created before the ticker is built, so a row that throws there still leaves
                // its statement in the dictionary.
                try
                {
                    string recordType;
                    // Only rows whose PRECID parses are dispatched. "T" and "X" are trades, "C" is
                    // cash and "P" is a closing price.
                    if (TryParseString(ColumnNamesPOS.PRECID, row, out recordType, true))
                    {
                        // The comparisons are ordinal and case-sensitive on whatever string
                        // TryParseString returns. A lowercase "t" therefore falls through to the
                        // unknown-type message rather than being imported as a trade.
                        if (recordType == "T" || recordType == "X")
                        {
                            // Only the row is passed on, not the parsed type. ProcessST4 parses
                            // PRECID again itself to tell an expiry row from a trade row.
                            ProcessST4(Statements, row);
                        }
                        else if (recordType == "C")
                        {
                            ProcessST4C(Statements, row);
                        }
                        else if (recordType == "P")
                        {
                            ProcessPOSF1(Statements, row);
                        }
                        else
                        {
                            // An unknown type is reported with the row text and is not fatal.
                            // Nothing is added for the row, and the loop carries on with the next
                            // one.
                            _ImportContext.FeedbackService.AddStatusText(string.Format("Unknown row type: {0}, row {1}", recordType, line), MessageType.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception's message goes into the status text, next to the row
                    // text. A missing column and a malformed PCTYM show up the same way here, told
                    // apart only by that message.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unable to parse line: {0}  message: {1}", line, ex.Message), MessageType.Error);
                }
            }

            // Statements are returned one per account key, in no order the code sets.
            return Statements.Values.ToList();
        }

        /// <summary>
        /// This imports one trade row ("T") or one expiry row ("X") as a trade. It creates the
        /// account statement and the instrument when they do not exist yet.
        /// </summary>
        private void ProcessST4(Dictionary<string, Statement> statements, DataRow row)
        {
            bool success = true;

            string extID = string.Empty;
            string recordType = string.Empty;
            string firmID = string.Empty;
            string type = string.Empty;
            string account = string.Empty;
            string sbidCusip = string.Empty;
            string putCall = string.Empty;
            string description = string.Empty;
            string currency = string.Empty;
            string firm = string.Empty;
            string office = string.Empty;

            decimal strikePrice = 0;
            decimal tradePrice = 0;
            decimal qty = 0;
            // PBS is parsed as a decimal and later compared with 2. Any decimal equal to 2, such
            // as "2.0" if the parser accepts it, counts as the side that negates the quantity.
            decimal dealCodeSide = 0;
            decimal currencyConValue = 0;
            decimal commissions = 0;
            decimal clearingFees = 0;
            decimal exchangeFees = 0;
            decimal otherTransactionFee = 0;
            // This default is replaced by PMULTF whenever the parse chain gets that far.
            decimal contractSize = 1m;

            // Both dates are used only after the whole parse chain has succeeded. For an "X" row
            // tradeDate is then replaced by expDate. For a futures row expDate is itself replaced
            // by a computed value before EnsureInstrument is called.
            DateTime expDate = DateTime.MinValue;
            DateTime tradeDate = DateTime.MinValue;
            
            // Each parse runs only while every earlier one has succeeded. After the first failure
            // the remaining out values keep their defaults, and the row is reported as a parse
            // error instead of being imported.
            success = success && TryParseString(ColumnNamesST4.PRECID, row, out recordType, true);
            success = success && TryParseString(ColumnNamesST4.PFIRM, row, out firm, true);
            success = success && TryParseString(ColumnNamesST4.POFFIC, row, out office, true);
            success = success && TryParseString(ColumnNamesST4.PACCT, row, out account, true);
            success = success && TryParseString(ColumnNamesST4.PCTYM, row, out sbidCusip, true);
            success = success && TryParseString(ColumnNamesST4.PCURSY, row, out currency, true);
            success = success && TryParseString(ColumnNamesST4.PSTYPE, row, out type, false);
            success = success && TryParseString(ColumnNamesST4.PSUBTY, row, out putCall, false);
            success = success && TryParseDecimal(ColumnNamesST4.PSTRIK, row, out strikePrice);
            success = success && TryParseDateFormat(ColumnNamesST4.PEXPDT, row, "yyyyMMdd", out expDate);
            success = success && TryParseDateFormat(ColumnNamesST4.PTDATE, row, "yyyyMMdd", out tradeDate);
            success = success && TryParseDecimal(ColumnNamesST4.PQTY, row, out qty);
            // "X" rows have no trade price parsed, so the price stays 0. They are dated on the
            // expiration date, and their quantity is negated before the side is applied. For
            // example, with PQTY 3 the quantity is -3 on side 1 and 3 on side 2, because side 2
            // negates it again below.
            if (recordType == "X")
            {
                // This copy happens before the futures branch below recomputes expDate. An
                // expiring futures trade is therefore dated on the file's PEXPDT, while its
                // instrument receives the expiration computed from PCTYM. The PTDATE parsed above
                // is still required to succeed, but its value is discarded for "X" rows.
                tradeDate = expDate;
                qty = -qty;
            }
            else
            {
                // Because this parse is inside the else branch, whether an "X" row succeeds never
                // depends on its PTPRIC column.
                success = success && TryParseDecimal(ColumnNamesST4.PTPRIC, row, out tradePrice);
            }

            // PBS is parsed for both record types after the T/X split, so a PBS that fails to
            // parse rejects expiry rows as well as trades.
            success = success && TryParseDecimal(ColumnNamesST4.PBS, row, out dealCodeSide);

            success = success && TryParseString(ColumnNamesST4.PSDSC1, row, out description, false);
            success = success && TryParseDecimal(ColumnNamesST4.PMULTF, row, out contractSize);
            string sbidVendor = string.Empty;
            success = success && TryParseString(ColumnNamesST4.PFC, row, out sbidVendor, false);

            success = success && TryParseDecimal(ColumnNamesST4.PCOMM, row, out commissions);
            success = success && TryParseDecimal(ColumnNamesST4.PFEE1, row, out clearingFees);
            success = success && TryParseDecimal(ColumnNamesST4.PFEE2, row, out exchangeFees);
            success = success && TryParseDecimal(ColumnNamesST4.PFEE3, row, out otherTransactionFee);

            // This reads the same PBS column as the deal side above.
            success = success && TryParseDecimal(ColumnNamesST4.PBS, row, out currencyConValue);

            success = success && TryParseString(ColumnNamesST4.PRECNO, row, out extID, true);
            success = success && TryParseString(ColumnNamesST4.PCLRID, row, out firmID, true);
            // The deal id joins PRECNO and PCLRID with an underscore. For example, record "123"
            // and clearing id "45" give "123_45".
            string mergedDealId = $"{extID}_{firmID}";

            string acctName = CreateAccountName(firm, office, account);
            // Only a fully parsed row touches shared state. On failure the statement dictionary,
            // the instrument store and _LastInsertedTrades are all left as they were, and only the
            // two status lines below are written.
            if (success)
            {
                Statement dailyStatement;
                // There is one statement per firm-office-account key. The row that creates a
                // statement fixes its base currency, and later rows for that account do not change
                // it.
                if (!statements.TryGetValue(acctName, out dailyStatement))
                {
                    dailyStatement = new Statement();
                    dailyStatement.BaseCurrency = currency;
                    dailyStatement.AccountID = acctName;
                    statements[acctName] = dailyStatement;
                }

                // Both values start as the futures case. Only the non-blank PSUBTY branch below
                // switches them to an option and to a put or call.
                InstrumentType sbidType = InstrumentType.FuturesContract;
                OptionType cp = OptionType.None;
                // A type other than "F" is only reported. The row is still imported as a futures
                // contract, or as an option when PSUBTY is set.
                if (type.ToUpper() != "F")
                {
                    // The message holds only the type value, not the row text or account key, so
                    // several such rows produce identical messages.
                    _ImportContext.FeedbackService.AddStatusText(string.Format("Unknown type: {0}", type), MessageType.Error);
                }

                // The ticker is built from PCTYM and PFC before the option check, because an
                // option uses this futures ticker both as its vendor symbol and as the base of its
                // option code. For example, with PSUBTY "C" the option code starts from this
                // ticker plus a space. An invalid PCTYM throws here, after the statement above may
                // already have been created.
                string ticker = CreateFuturesTicker(sbidCusip, sbidVendor);
                // A non-blank PSUBTY turns the row into an option. "P" and "PUT" in any case mean
                // a put, and every other non-blank value means a call. The futures ticker then
                // takes the place of the vendor symbol passed to EnsureInstrument.
                if (!string.IsNullOrWhiteSpace(putCall))
                {
                    sbidVendor = ticker;
                    if (putCall.ToUpper() == "P" || putCall.ToUpper() == "PUT")
                    {
                        cp = OptionType.Put;
                    }
                    else
                    {
                        cp = OptionType.Call;
                    }
                    sbidType = InstrumentType.Option;
                    // The futures ticker gets a trailing space before the option code is built.
                    // The expiration date and the strike come from the row.
                    ticker = PriraTor.Plugin.Import.Utils.GetOptionCode(ticker + " ", expDate, cp, strikePrice);
                }
                else
                {
                    // For futures, the expiration parsed from PEXPDT is replaced by one computed
                    // from the contract year-month and the ticker. This means EnsureInstrument
                    // receives the computed date, not the file's date.
                    expDate = GetExpirationDate(sbidCusip, ticker);
                }

                // The arguments depend on the branch taken. For options, the file's PEXPDT and the
                // futures ticker as vendor value are passed. For futures, the computed expiration
                // and the raw PFC are passed. In both cases the parsed PSTRIK and PMULTF go along.
                // The returned instrument is what the trade is attached to, while
                // _LastInsertedTrades is keyed by the ticker string.
                IHistoricalInstrument instrument = _ImportContext.DatabaseService.EnsureInstrument(ticker, description, currency, sbidType, cp, expDate, contractSize, strikePrice, sbidVendor, "");

                Statement.Trade t = null;
                // _LastInsertedTrades is keyed by ticker alone, not by account. Same-day trades in
                // different accounts therefore share one minute sequence. The field also outlives
                // a single row, so the sequence carries on across every row this importer handles.
                if (_LastInsertedTrades.ContainsKey(ticker))
                {
                    t = _LastInsertedTrades[ticker];
                }
                // Rows for one instrument on one day carry only a date and no time. Each later row
                // is therefore placed one minute after the trade stored last for that ticker, so
                // the deals stay apart. For example, three same-day rows become 10:00, 10:01 and
                // 10:02.
                if (t != null
                    && t.Instrument.Ticker == ticker
                    && t.Date.Year == tradeDate.Year && t.Date.Month == tradeDate.Month && t.Date.Day == tradeDate.Day)
                {
                    // Records of the same instrument on the same day carry the same date,
                    // so each following deal is shifted by a minute to keep it from overwriting the previous one.
                    tradeDate = t.Date.AddMinutes(1);
                }
                else
                {
                    // The first trade of an instrument on a given day is placed at 10:00 instead
                    // of midnight. Later rows that day step forward from it one minute at a time.
                    tradeDate = tradeDate.AddHours(10);
                }
                
                // A PBS value of 2 flips the sign of the quantity. Any other value, including 0 or
                // 1, leaves it as it is.
                if (dealCodeSide == 2)
                {
                    qty = -qty;
                }

                // The fee passed to the trade is the sum of four columns. For example, 2.50 + 0.30
                // + 1.20 + 0.05 gives 4.05.
                Statement.Trade t2 = new Statement.Trade(instrument, tradeDate, qty, tradePrice, commissions + clearingFees + exchangeFees + otherTransactionFee, "", mergedDealId);
                // The new trade replaces the stored one for its ticker before it is added to the
                // statement. The next same-day row for this ticker measures its offset from this
                // trade's shifted time. For example, after a trade stored at 10:02 the next one is
                // placed at 10:03.
                _LastInsertedTrades[ticker] = t2;

                dailyStatement.Add(t2);
            }
            else
            {
                // A failure is reported as two status lines: a fixed header, then the row text. No
                // statement is created for a row that fails here, unlike the cash handler.
                _ImportContext.FeedbackService.AddStatusText("Parse error! Line:", MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(Utils.RowToString(row), MessageType.Error);
            }
        }

        /// <summary>
        /// This imports one cash row ("C") as a cash transaction on the account's statement.
        /// </summary>
        private void ProcessST4C(Dictionary<string, Statement> statements, DataRow row)
        {
            // This value never changes in the method and is passed unchanged as the last
            // CashTransaction argument, so every cash transaction gets 1.
            int posFileMultiplier = 1;

            bool success = true;

            string recordType = string.Empty;
            string firm = string.Empty;
            string office = string.Empty;
            string firmAccountNumber = string.Empty;
            string currency = string.Empty;
            string paDescription = string.Empty;
            // If a parse fails before PTDATE, the date parse is skipped and this current UTC time
            // stays as the transaction date.
            DateTime tDate = DateTime.UtcNow;
            // The PRECID parse only gates the rest of the chain. Its value is not compared again,
            // since ProcessDataTable has already routed the row here on "C".
            success = success && TryParseString(ColumnNamesST4.PRECID, row, out recordType, true);
            success = success && TryParseString(ColumnNamesST4.PFIRM, row, out firm, true);
            success = success && TryParseString(ColumnNamesST4.POFFIC, row, out office, true);
            success = success && TryParseString(ColumnNamesST4.PACCT, row, out firmAccountNumber, true);
            success = success && TryParseString(ColumnNamesST4.PCURSY, row, out currency, true);
            
            // The key is built whether or not the five parses above succeeded, from whatever
            // values they produced. A row that failed early can still cause a statement to be
            // created under that key just below.
            string account = CreateAccountName(firm, office, firmAccountNumber);
            // The lookup scans the values by AccountID. Since statements are stored under that
            // same key, it finds the same entry a key lookup would.
            var dailyStatement = statements.Values.FirstOrDefault(acc => acc.AccountID == account);
            // The statement is created before the date and amount are parsed. So even a row that
            // fails later still leaves a statement for its account.
            if (dailyStatement == null)
            {
                dailyStatement = new Statement();
                dailyStatement.BaseCurrency = currency;
                dailyStatement.AccountID = account;
                statements[account] = dailyStatement;
            }

            // PTDATE is parsed with the exact yyyyMMdd pattern. Unlike trade dates, no ten-hour
            // offset and no minute step is applied, so cash transactions keep the parsed date as
            // it is.
            success = success && TryParseDateFormat(ColumnNamesST4.PTDATE, row, "yyyyMMdd", out tDate);
            success = success && TryParseString(ColumnNamesST4.PSDSC1, row, out paDescription, false);
            // The amount stays 0 unless PNET parses. Because any failure returns early below, a
            // default 0 never reaches a transaction.
            decimal cTotoalNetInCurrency = 0;
            if (success)
            {
                // PNET is read only when every earlier parse succeeded. Otherwise the amount stays
                // 0.
                success &= TryParseDecimal(ColumnNamesST4.PNET, row, out cTotoalNetInCurrency);
            }

            // The transaction is added only when parsing succeeded. A positive amount is typed as
            // deposit/withdrawal, while zero or a negative amount is typed as interest payable.
            if (!success)
            {
                _ImportContext.FeedbackService.AddStatusText("Parse error! Line:", MessageType.Error);
                _ImportContext.FeedbackService.AddStatusText(Utils.RowToString(row), MessageType.Error);
                return;
            }
            // The amount keeps its parsed sign, and only the type depends on it. For example, PNET
            // 500.00 gives a DepositWithdrawal of 500.00, while -500.00 or 0 gives an
            // InterestPayable with that same amount.
            Statement.CashTransaction cashTransaction = new Statement.CashTransaction(
                    tDate,
                    cTotoalNetInCurrency,
                    cTotoalNetInCurrency > 0 ? CashTransactionType.DepositWithdrawal : CashTransactionType.InterestPayable,
                    paDescription,
                    currency,
                    posFileMultiplier);
            // Each valid cash row adds its own transaction. Two identical rows give two
            // transactions, because nothing here compares a row with the ones before it.
            dailyStatement.Add(cashTransaction);
        }

        /// <summary>
        /// This imports one closing-price row ("P") as an instrument price dated on PPRCDT. It
        /// ensures the instrument exists first, using the same futures and option rules as trade
        /// rows.
        /// </summary>
        private void ProcessPOSF1(Dictionary<string, Statement> statements, DataRow row)
        {
            string extId = string.Empty;
            string firmID = string.Empty;
            string account = string.Empty;
            string sbidCusip = string.Empty;
            string sbidDescription = string.Empty;
            string currency = string.Empty;
            string firm = string.Empty;
            string office = string.Empty;

            // This starts at 0 here but at 1 in ProcessST4. Since only a fully successful parse
            // chain gets past the early return, the value actually used is always the parsed
            // PMULTF.
            decimal strikePrice = 0;
            decimal contractSize = 0;
            decimal posClosingPrice = 0;

            DateTime expDate = DateTime.MinValue;
            DateTime tradeDate = DateTime.MinValue;

            bool success = true;
            // Unlike the trade and cash handlers, this chain does not read PRECID. The row arrives
            // here only because ProcessDataTable found "P" in that column.
            success = success && TryParseString(ColumnNamesST4.PFIRM, row, out firm, true);
            success = success && TryParseString(ColumnNamesST4.POFFIC, row, out office, true);
            success = success && TryParseString(ColumnNamesST4.PACCT, row, out account, true);
            success = success && TryParseString(ColumnNamesST4.PCTYM, row, out sbidCusip, true);
            success = success && TryParseString(ColumnNamesST4.PCURSY, row, out currency, true);
            // PSTYPE goes into extId here and is not used again in this method.
            success = success && TryParseString(ColumnNamesST4.PSTYPE, row, out extId, false);
            // PSUBTY lands in firmID. Its being non-blank is what makes this row an option.
            success = success && TryParseString(ColumnNamesST4.PSUBTY, row, out firmID, false);
            success = success && TryParseDecimal(ColumnNamesST4.PSTRIK, row, out strikePrice);
            success = success && TryParseString(ColumnNamesST4.PSDSC1, row, out sbidDescription, false);
            success = success && TryParseDateFormat(ColumnNamesST4.PEXPDT, row, "yyyyMMdd", out expDate);
            // The price date comes from PPRCDT with no hour offset and no minute sequence. Several
            // price rows for one ticker and date therefore all give prices with the same date on
            // the statement.
            success = success && TryParseDateFormat(ColumnNamesST4.PPRCDT, row, "yyyyMMdd", out tradeDate);
            success = success && TryParseDecimal(ColumnNamesST4.PMULTF, row, out contractSize);
            string sbidVendor = string.Empty;
            success = success && TryParseString(ColumnNamesST4.PFC, row, out sbidVendor, false);
            success = success && TryParseDecimal(ColumnNamesST4.PCLOSE, row, out posClosingPrice);

            InstrumentType sbidType = InstrumentType.FuturesContract;
            OptionType cp = OptionType.None;
            string acctName = CreateAccountName(firm, office, account);
            // A row that fails to parse is dropped without any status message.
            if (!success)
            {
                return;
            }

            Statement dailyStatement;
            // This is the same get-or-create step as in ProcessST4. Whichever row for an account
            // comes first, a trade, cash or price row, fixes that statement's BaseCurrency.
            if (!statements.TryGetValue(acctName, out dailyStatement))
            {
                dailyStatement = new Statement();
                dailyStatement.BaseCurrency = currency;
                dailyStatement.AccountID = acctName;
                statements[acctName] = dailyStatement;
            }

            // From here the ticker, option type and expiration are derived the same way as in
            // ProcessST4. A price row and a trade row for the same PCTYM, PFC, PSUBTY, PEXPDT and
            // PSTRIK therefore produce the same ticker string.
            string ticker = CreateFuturesTicker(sbidCusip, sbidVendor);
            if (!string.IsNullOrWhiteSpace(firmID))
            {
                sbidVendor = ticker;
                if (firmID.ToUpper() == "P" || firmID.ToUpper() == "PUT")
                {
                    cp = OptionType.Put;
                }
                else
                {
                    cp = OptionType.Call;
                }
                sbidType = InstrumentType.Option;
                ticker = PriraTor.Plugin.Import.Utils.GetOptionCode(ticker + " ", expDate, cp, strikePrice);
            }
            else
            {
                expDate = GetExpirationDate(sbidCusip, ticker);
            }

            // The instrument is ensured before the price is recorded, so a price row alone can
            // create a contract.
            _ImportContext.DatabaseService.EnsureInstrument(ticker, sbidDescription, currency, sbidType, cp, expDate, contractSize, strikePrice, sbidVendor, "");

            // The price carries the same ticker, contract size, currency, type, expiration, option
            // type and strike that were just passed to EnsureInstrument. Its vendor value is the
            // futures ticker for options and the raw PFC for futures. The date is PPRCDT and the
            // price is PCLOSE, followed by the fixed 1.0m.
            Statement.InstrumentPrice prc = new Statement.InstrumentPrice(
                tradeDate, 
                ticker, 
                sbidDescription, 
                contractSize, 
                currency, 
                sbidType, 
                expDate, 
                cp, 
                strikePrice, 
                "",
                posClosingPrice, 
                1.0m,
                sbidVendor);

            // Prices go into the statement's InstrumentPrices list, not through Add as trades and
            // cash do.
            dailyStatement.InstrumentPrices.Add(prc);
        }

        /// <summary>
        /// The first four characters of PCTYM are the year and the next two are the month. A
        /// shorter string throws ArgumentOutOfRangeException, and non-digits throw FormatException.
        /// </summary>
        private string CreateFuturesTicker(string contractYearMonth, string symbol)
        {
            // The string is read by position with no check of its length. For example, "202403"
            // gives year 2024 and month 3. Characters after the sixth, as in "20240315", are
            // ignored, and "2403" throws on the month substring.
            int year = int.Parse(contractYearMonth.Substring(0, 4));
            int month = int.Parse(contractYearMonth.Substring(4, 2));
            return FutureContracts.CreateFuturesTicker(symbol, month, year);
        }

        /// <summary>
        /// Account keys join firm, office and account with hyphens. For example, "F1", "O2" and
        /// "1234" give "F1-O2-1234". Trade, cash and price rows must build keys the same way to
        /// meet on one statement.
        /// </summary>
        private string CreateAccountName(string firm, string office, string acct)
        {
            // The parts are joined as they are, with nothing escaped. Parts that contain hyphens
            // can therefore give the same key: "A-B", "C", "D" and "A", "B-C", "D" both give
            // "A-B-C-D". Interpolation turns a null part into an empty segment, so "F1", null,
            // "1234" gives "F1--1234".
            return $"{firm}-{office}-{acct}";
        }

        /// <summary>
        /// This reads PCTYM the same way as CreateFuturesTicker. It then asks FutureContracts for
        /// the expiration using the FCStone calculation method.
        /// </summary>
        private DateTime GetExpirationDate(string contractYearMonth, string symbol)
        {
            // The parsing throws for the same inputs as CreateFuturesTicker. This method is only
            // called for futures rows after that helper has already parsed the same PCTYM, so a
            // bad value throws there first.
            int year = int.Parse(contractYearMonth.Substring(0, 4));
            int month = int.Parse(contractYearMonth.Substring(4, 2));
            // The symbol passed on here is the full futures ticker from CreateFuturesTicker, not
            // the raw PFC value. For example, the trade handler calls GetExpirationDate(PCTYM,
            // ticker).
            return FutureContracts.GetExpirationDate(symbol, month, year, FutureContracts.ExpCalcMethod.FCStone);
        }

        /// <summary>
        /// Nothing in this class refers to this enum.
        /// </summary>
        private enum ImportFileType { ST4, POS }

        /// <summary>
        /// Only PRECID from this set is read, and only to dispatch rows. The field rows themselves
        /// use ColumnNamesST4, which holds the same names.
        /// </summary>
        private class ColumnNamesPOS
        {
            /// <summary>
            /// This is the one column every row needs in order to be routed. If its parse fails,
            /// the row is skipped with no status message at all, unlike a row whose value is
            /// unknown, which is reported.
            /// </summary>
            public const string PRECID = "PRECID";
            public const string PFIRM = "PFIRM";
            public const string POFFIC = "POFFIC";
            public const string PACCT = "PACCT";
            public const string PATYPE = "PATYPE";
            public const string PCUSIP = "PCUSIP";
            public const string PCUSP2 = "PCUSP2";
            public const string PCTYM = "PCTYM";
            public const string PSBCUS = "PSBCUS";
            public const string PSTYPE = "PSTYPE";
            public const string PSUBTY = "PSUBTY";
            public const string PSTYP2 = "PSTYP2";
            public const string PSTRIK = "PSTRIK";
            public const string PEXPDT = "PEXPDT";
            public const string PSUBAC = "PSUBAC";
            public const string PDEAL = "PDEAL";
            public const string PTDATE = "PTDATE";
            public const string PTPRIC = "PTPRIC";
            public const string PBS = "PBS";
            public const string PLOC = "PLOC";
            public const string PBROKR = "PBROKR";
            public const string PSPRED = "PSPRED";
            public const string PTRACE = "PTRACE";
            public const string PICODE = "PICODE";
            public const string PREFNO = "PREFNO";
            public const string PSWAC1 = "PSWAC1";
            public const string PSWAP1 = "PSWAP1";
            public const string PSWAS1 = "PSWAS1";
            public const string PSWAC2 = "PSWAC2";
            public const string PSWAP2 = "PSWAP2";
            public const string PSWAS2 = "PSWAS2";
            public const string PZONE = "PZONE";
            public const string PACNTY = "PACNTY";
            public const string PCLASS = "PCLASS";
            public const string PSUBCL = "PSUBCL";
            public const string PRR = "PRR";
            public const string PRISKG = "PRISKG";
            public const string PMEMBR = "PMEMBR";
            public const string PSNAME = "PSNAME";
            public const string PSRCAC = "PSRCAC";
            public const string PREFOF = "PREFOF";
            public const string PREFRR = "PREFRR";
            public const string POFFFN = "POFFFN";
            public const string POFFOF = "POFFOF";
            public const string POFFAC = "POFFAC";
            public const string POFFAT = "POFFAT";
            public const string PMPGMN = "PMPGMN";
            public const string PSTATA = "PSTATA";
            public const string PSTATB = "PSTATB";
            public const string PSTATC = "PSTATC";
            public const string PSTATD = "PSTATD";
            public const string PSTATE = "PSTATE";
            public const string PSTATF = "PSTATF";
            public const string PSTATG = "PSTATG";
            public const string PSTATH = "PSTATH";
            public const string PSTATJ = "PSTATJ";
            public const string PSTATK = "PSTATK";
            public const string PSTAT1 = "PSTAT1";
            public const string PSTAT2 = "PSTAT2";
            public const string PSTAT3 = "PSTAT3";
            public const string PSTAT4 = "PSTAT4";
            public const string PSTAT5 = "PSTAT5";
            public const string PSTAT6 = "PSTAT6";
            public const string PSTAT7 = "PSTAT7";
            public const string PSTAT8 = "PSTAT8";
            public const string PSTAT9 = "PSTAT9";
            public const string PQTEDT = "PQTEDT";
            public const string PQTY = "PQTY";
            public const string PPRTQ = "PPRTQ";
            public const string PBUSTQ = "PBUSTQ";
            public const string PMAKEQ = "PMAKEQ";
            public const string PLEAVQ = "PLEAVQ";
            public const string PSEGQ = "PSEGQ";
            public const string PTFRQ = "PTFRQ";
            public const string PDLVYQ = "PDLVYQ";
            public const string PDLVYA = "PDLVYA";
            /// <summary>
            /// The identifier leaves out the '#' but the string keeps it, so a lookup through PSDSC
            /// asks for a header literally named "PSDSC#".
            /// </summary>
            public const string PSDSC = "PSDSC#";
            public const string PSDSC1 = "PSDSC1";
            public const string PSDSC2 = "PSDSC2";
            public const string PSDSC3 = "PSDSC3";
            public const string PTDSC = "PTDSC#";
            public const string PTDSC1 = "PTDSC1";
            public const string PTDSC2 = "PTDSC2";
            public const string PTDSC3 = "PTDSC3";
            public const string PMKVAL = "PMKVAL";
            public const string PYSTMV = "PYSTMV";
            public const string PMULTF = "PMULTF";
            public const string PSDATE = "PSDATE";
            public const string PEXRAT = "PEXRAT";
            public const string PRXDAT = "PRXDAT";
            public const string PIAD = "PIAD";
            public const string PYIELD = "PYIELD";
            public const string PDCTCO = "PDCTCO";
            public const string PDELTA = "PDELTA";
            public const string PLTDAT = "PLTDAT";
            public const string PCTLNO = "PCTLNO";
            public const string PPCNTY = "PPCNTY";
            public const string PEXCH = "PEXCH";
            public const string PFC = "PFC";
            public const string PTYPE = "PTYPE";
            public const string PSYMBL = "PSYMBL";
            public const string PPTYPE = "PPTYPE";
            public const string PSUBEX = "PSUBEX";
            public const string PTRDEX = "PTRDEX";
            public const string PMATDT = "PMATDT";
            public const string PPRTPR = "PPRTPR";
            public const string PBASIS = "PBASIS";
            public const string PCLOSE = "PCLOSE";
            public const string PPRCDT = "PPRCDT";
            public const string PPRTCP = "PPRTCP";
            public const string PUNDCP = "PUNDCP";
            public const string PPRTUC = "PPRTUC";
            public const string PPRVCP = "PPRVCP";
            public const string PTRPRC = "PTRPRC";
            public const string PEXPR = "PEXPR";
            public const string PPRICE = "PPRICE";
            public const string PSPEDT = "PSPEDT";
            public const string PTPEDT = "PTPEDT";
            public const string PCURSY = "PCURSY";
            public const string PCURCD = "PCURCD";
            public const string PCALC = "PCALC";
            public const string PCMNT1 = "PCMNT1";
            public const string PCMNT2 = "PCMNT2";
            public const string PCMNT3 = "PCMNT3";
            public const string PLEGND = "PLEGND";
            public const string POMNCD = "POMNCD";
            public const string PRTHT = "PRTHT";
            public const string PSCHDL = "PSCHDL";
            public const string POC = "POC";
            public const string PCOD = "PCOD";
            public const string PUCUSP = "PUCUSP";
            public const string PCVTBL = "PCVTBL";
            public const string PEXBKR = "PEXBKR";
            public const string POPBKR = "POPBKR";
            public const string POPFRM = "POPFRM";
            public const string PGIVIO = "PGIVIO";
            public const string PGIVF = "PGIVF#";
            public const string PIEXNG = "PIEXNG";
            public const string PIEFRM = "PIEFRM";
            public const string PCARD = "PCARD";
            public const string PORDER = "PORDER";
            public const string PCHIT = "PCHIT";
            public const string PFEECL = "PFEECL";
            public const string PFEEEX = "PFEEEX";
            public const string PCTI = "PCTI";
            public const string PORDTY = "PORDTY";
            public const string PORDOR = "PORDOR";
            public const string PTIME = "PTIME";
            public const string PTBKT = "PTBKT";
            public const string PSESSN = "PSESSN";
            public const string PSTINS = "PSTINS";
            public const string PTTYPE = "PTTYPE";
            public const string PBARG1 = "PBARG1";
            public const string PBARG2 = "PBARG2";
            public const string PBARG3 = "PBARG3";
            public const string PBARG4 = "PBARG4";
            public const string PBARG5 = "PBARG5";
            public const string PMTABL = "PMTABL";
            public const string PMINIT = "PMINIT";
            public const string PMVARN = "PMVARN";
            public const string PMUNTL = "PMUNTL";
            public const string PMGNCV = "PMGNCV";
            public const string PREL1F = "PREL1F";
            public const string PREL1O = "PREL1O";
            public const string PREL1A = "PREL1A";
            public const string PREL1T = "PREL1T";
            public const string PREL2F = "PREL2F";
            public const string PREL2O = "PREL2O";
            public const string PREL2A = "PREL2A";
            public const string PREL2T = "PREL2T";
            public const string PREL3F = "PREL3F";
            public const string PREL3O = "PREL3O";
            public const string PREL3A = "PREL3A";
            public const string PREL3T = "PREL3T";
            public const string PCOMM = "PCOMM";
            public const string PFEE1 = "PFEE1";
            public const string PFEE2 = "PFEE2";
            public const string PFEE3 = "PFEE3";
            public const string PFEE4 = "PFEE4";
            public const string PFEE5 = "PFEE5";
            public const string PFEE6 = "PFEE6";
            public const string PFEE7 = "PFEE7";
            public const string PFEE8 = "PFEE8";
            public const string PFEE9 = "PFEE9";
            public const string PGICHG = "PGICHG";
            public const string PBKCHG = "PBKCHG";
            public const string POTHER = "POTHER";
            public const string PGROSS = "PGROSS";
            public const string PNET = "PNET";
            public const string PMBKOF = "PMBKOF";
            public const string PMFLOR = "PMFLOR";
            public const string PMORDR = "PMORDR";
            public const string PMWIRE = "PMWIRE";
            public const string PMOTHR = "PMOTHR";
            public const string PATCOM = "PATCOM";
            public const string PATFE1 = "PATFE1";
            public const string PATFE2 = "PATFE2";
            public const string PATFE3 = "PATFE3";
            public const string PATFE4 = "PATFE4";
            public const string PATFE5 = "PATFE5";
            public const string PATFE6 = "PATFE6";
            public const string PATFE7 = "PATFE7";
            public const string PATFE8 = "PATFE8";
            public const string PATFE9 = "PATFE9";
            public const string PATGIV = "PATGIV";
            public const string PATBKG = "PATBKG";
            public const string PATOTH = "PATOTH";
            public const string PATBKO = "PATBKO";
            public const string PATFLR = "PATFLR";
            public const string PATORD = "PATORD";
            public const string PATWIR = "PATWIR";
            public const string PATALO = "PATALO";
            public const string PFDCOM = "PFDCOM";
            public const string PFDFE1 = "PFDFE1";
            public const string PFDFE2 = "PFDFE2";
            public const string PFDFE3 = "PFDFE3";
            public const string PFDFE4 = "PFDFE4";
            public const string PFDFE5 = "PFDFE5";
            public const string PFDFE6 = "PFDFE6";
            public const string PFDFE7 = "PFDFE7";
            public const string PFDFE8 = "PFDFE8";
            public const string PFDFE9 = "PFDFE9";
            public const string PFDGIV = "PFDGIV";
            public const string PFDBKG = "PFDBKG";
            public const string PFDOTH = "PFDOTH";
            public const string PFDBKO = "PFDBKO";
            public const string PFDFLR = "PFDFLR";
            public const string PFDORD = "PFDORD";
            public const string PFDWIR = "PFDWIR";
            public const string PFDALO = "PFDALO";
            public const string PFUFE1 = "PFUFE1";
            public const string PFUFE2 = "PFUFE2";
            public const string PFUFE3 = "PFUFE3";
            public const string PFUFE4 = "PFUFE4";
            public const string PFUFE5 = "PFUFE5";
            public const string PFUFE6 = "PFUFE6";
            public const string PFUFE7 = "PFUFE7";
            public const string PFUFE8 = "PFUFE8";
            public const string PFUFE9 = "PFUFE9";
            public const string PFUGIV = "PFUGIV";
            public const string PFUBKG = "PFUBKG";
            public const string PFUOTH = "PFUOTH";
            public const string PFUBKO = "PFUBKO";
            public const string PFUFLR = "PFUFLR";
            public const string PFUORD = "PFUORD";
            public const string PFUWIR = "PFUWIR";
            public const string PFUALO = "PFUALO";
            public const string POVNQ = "POVNQ";
            public const string PDAYQ = "PDAYQ";
            public const string PSCRQ = "PSCRQ";
            public const string PSPDQ = "PSPDQ";
            public const string POVNC = "POVNC";
            public const string PDAYC = "PDAYC";
            public const string PSCRC = "PSCRC";
            public const string PSPDC = "PSPDC";
            public const string PSORTK = "PSORTK";
            public const string PLEVEL = "PLEVEL";
            public const string PBATCH = "PBATCH";
            public const string PRECNO = "PRECNO";
            public const string PCLRID = "PCLRID";
            public const string PINPMO = "PINPMO";
            public const string PINPYR = "PINPYR";
            public const string PFBACC = "PFBACC";
            public const string PORIG = "PORIG";
            public const string PCABCD = "PCABCD";
            public const string PSCHOV = "PSCHOV";
            public const string PPGMID = "PPGMID";
            public const string PSCRID = "PSCRID";
            public const string PUSER = "PUSER";
            public const string PWSID = "PWSID";
            public const string PWSTIM = "PWSTIM";
            public const string PDEST = "PDEST";
            public const string PDELET = "PDELET";
            public const string PXTRCT = "PXTRCT";
            public const string PBQTY = "PBQTY";
            public const string PSQTY = "PSQTY";
            public const string PFDAM1 = "PFDAM1";
            public const string PAMT1 = "PAMT1";
            public const string PFDAM2 = "PFDAM2";
            public const string PAMT2 = "PAMT2";
            public const string PROUT1 = "PROUT1";
            public const string PROUT2 = "PROUT2";
            public const string PROUT3 = "PROUT3";
            public const string PCURAC = "PCURAC";
            public const string PCURAT = "PCURAT";
            public const string PCCNTY = "PCCNTY";
        }

        /// <summary>
        /// These are the column headers the parse calls look up by name. Names with '#' must match
        /// the sheet header exactly, including that character.
        /// </summary>
        private class ColumnNamesST4
        {
            /// <summary>
            /// The trade and cash chains begin with this column, and the price chain does not read
            /// it.
            /// </summary>
            public const string PRECID = "PRECID";
            /// <summary>
            /// These three columns, read by every handler, make up the account key in the order
            /// firm, office, account. A change to any one of them changes which statement a row
            /// joins.
            /// </summary>
            public const string PFIRM = "PFIRM";
            public const string POFFIC = "POFFIC";
            public const string PACCT = "PACCT";
            public const string PATYPE = "PATYPE";
            public const string PCUSIP = "PCUSIP";
            public const string PCUSP2 = "PCUSP2";
            /// <summary>
            /// The value must start with a four-digit year and a two-digit month. It feeds the
            /// futures ticker for trade and price rows and, for futures, the computed expiration as
            /// well.
            /// </summary>
            public const string PCTYM = "PCTYM";
            public const string PSBCUS = "PSBCUS";
            /// <summary>
            /// Only trade rows compare this value with "F", ignoring case, and a mismatch only
            /// raises a message. Price rows read it into a local that is not consulted again.
            /// </summary>
            public const string PSTYPE = "PSTYPE";
            /// <summary>
            /// A non-blank value marks an option in both trade and price rows. "P" or "PUT" in any
            /// case means a put, and any other text means a call.
            /// </summary>
            public const string PSUBTY = "PSUBTY";
            public const string PSTYP2 = "PSTYP2";
            /// <summary>
            /// The strike is passed to EnsureInstrument for futures as well as for options. Only
            /// options also fold it into the ticker through GetOptionCode.
            /// </summary>
            public const string PSTRIK = "PSTRIK";
            /// <summary>
            /// The value is parsed as yyyyMMdd. It is used as it is for options and for dating
            /// expiry rows, and for futures instruments it is replaced by a computed date.
            /// </summary>
            public const string PEXPDT = "PEXPDT";
            public const string PSUBAC = "PSUBAC";
            public const string PDEAL = "PDEAL";
            /// <summary>
            /// This is the trade date for "T" rows and the date of cash rows. "X" rows must still
            /// parse it, but they use PEXPDT in its place.
            /// </summary>
            public const string PTDATE = "PTDATE";
            public const string PTPRIC = "PTPRIC";
            /// <summary>
            /// The trade handler parses this column twice. Only the value 2 changes anything: it
            /// negates the quantity.
            /// </summary>
            public const string PBS = "PBS";
            public const string PLOC = "PLOC";
            public const string PBROKR = "PBROKR";
            public const string PSPRED = "PSPRED";
            public const string PTRACE = "PTRACE";
            public const string PICODE = "PICODE";
            public const string PREFNO = "PREFNO";
            public const string PSWAC1 = "PSWAC1";
            public const string PSWAP1 = "PSWAP1";
            public const string PSWAS1 = "PSWAS1";
            public const string PSWAC2 = "PSWAC2";
            public const string PSWAP2 = "PSWAP2";
            public const string PSWAS2 = "PSWAS2";
            public const string PZONE = "PZONE";
            public const string PACNTY = "PACNTY";
            public const string PCLASS = "PCLASS";
            public const string PSUBCL = "PSUBCL";
            public const string PRR = "PRR";
            public const string PRISKG = "PRISKG";
            public const string PMEMBR = "PMEMBR";
            public const string PSNAME = "PSNAME";
            public const string PSRCAC = "PSRCAC";
            public const string PREFOF = "PREFOF";
            public const string PREFRR = "PREFRR";
            public const string POFFFN = "POFFFN";
            public const string POFFOF = "POFFOF";
            public const string POFFAC = "POFFAC";
            public const string POFFAT = "POFFAT";
            public const string PMPGMN = "PMPGMN";
            public const string PSTATA = "PSTATA";
            public const string PSTATB = "PSTATB";
            public const string PSTATC = "PSTATC";
            public const string PSTATD = "PSTATD";
            public const string PSTATE = "PSTATE";
            public const string PSTATF = "PSTATF";
            public const string PSTATG = "PSTATG";
            public const string PSTATH = "PSTATH";
            public const string PSTATJ = "PSTATJ";
            public const string PSTATK = "PSTATK";
            public const string PSTAT1 = "PSTAT1";
            public const string PSTAT2 = "PSTAT2";
            public const string PSTAT3 = "PSTAT3";
            public const string PSTAT4 = "PSTAT4";
            public const string PSTAT5 = "PSTAT5";
            public const string PSTAT6 = "PSTAT6";
            public const string PSTAT7 = "PSTAT7";
            public const string PSTAT8 = "PSTAT8";
            public const string PSTAT9 = "PSTAT9";
            public const string PQTEDT = "PQTEDT";
            /// <summary>
            /// After the sign handling, a "T" row with PQTY 5 and PBS 2 gives -5, and with PBS 1
            /// gives 5. An "X" row gives the opposite signs.
            /// </summary>
            public const string PQTY = "PQTY";
            public const string PPRTQ = "PPRTQ";
            public const string PBUSTQ = "PBUSTQ";
            public const string PMAKEQ = "PMAKEQ";
            public const string PLEAVQ = "PLEAVQ";
            public const string PSEGQ = "PSEGQ";
            public const string PTFRQ = "PTFRQ";
            public const string PDLVYQ = "PDLVYQ";
            public const string PDLVYA = "PDLVYA";
            public const string PSDSC = "PSDSC#";
            /// <summary>
            /// The same description column serves trade instruments, cash transactions and prices,
            /// and it is read with false as the parse flag in every handler.
            /// </summary>
            public const string PSDSC1 = "PSDSC1";
            public const string PSDSC2 = "PSDSC2";
            public const string PSDSC3 = "PSDSC3";
            public const string PTDSC = "PTDSC#";
            public const string PTDSC1 = "PTDSC1";
            public const string PTDSC2 = "PTDSC2";
            public const string PTDSC3 = "PTDSC3";
            public const string PMKVAL = "PMKVAL";
            public const string PYSTMV = "PYSTMV";
            /// <summary>
            /// Trade and price rows send this value to EnsureInstrument as the contract size, and
            /// price rows also copy it into each InstrumentPrice.
            /// </summary>
            public const string PMULTF = "PMULTF";
            public const string PSDATE = "PSDATE";
            public const string PEXRAT = "PEXRAT";
            public const string PRXDAT = "PRXDAT";
            public const string PIAD = "PIAD";
            public const string PYIELD = "PYIELD";
            public const string PDCTCO = "PDCTCO";
            public const string PDELTA = "PDELTA";
            public const string PLTDAT = "PLTDAT";
            public const string PCTLNO = "PCTLNO";
            public const string PPCNTY = "PPCNTY";
            public const string PEXCH = "PEXCH";
            /// <summary>
            /// CreateFuturesTicker combines this symbol with PCTYM. For futures it is also the
            /// vendor value, and for options the futures ticker takes its place.
            /// </summary>
            public const string PFC = "PFC";
            public const string PTYPE = "PTYPE";
            public const string PSYMBL = "PSYMBL";
            public const string PPTYPE = "PPTYPE";
            public const string PSUBEX = "PSUBEX";
            public const string PTRDEX = "PTRDEX";
            public const string PMATDT = "PMATDT";
            public const string PPRTPR = "PPRTPR";
            public const string PBASIS = "PBASIS";
            /// <summary>
            /// This is the closing price stored on each InstrumentPrice, and it must parse or the
            /// whole price row is dropped.
            /// </summary>
            public const string PCLOSE = "PCLOSE";
            /// <summary>
            /// This is the date of a price row, used as parsed with no time shift.
            /// </summary>
            public const string PPRCDT = "PPRCDT";
            public const string PPRTCP = "PPRTCP";
            public const string PUNDCP = "PUNDCP";
            public const string PPRTUC = "PPRTUC";
            public const string PPRVCP = "PPRVCP";
            public const string PTRPRC = "PTRPRC";
            public const string PEXPR = "PEXPR";
            public const string PPRICE = "PPRICE";
            public const string PSPEDT = "PSPEDT";
            public const string PTPEDT = "PTPEDT";
            /// <summary>
            /// This is the currency of instruments, cash transactions and prices. The first row
            /// seen for an account also fixes that statement's BaseCurrency.
            /// </summary>
            public const string PCURSY = "PCURSY";
            public const string PCURCD = "PCURCD";
            public const string PCALC = "PCALC";
            public const string PCMNT1 = "PCMNT1";
            public const string PCMNT2 = "PCMNT2";
            public const string PCMNT3 = "PCMNT3";
            public const string PLEGND = "PLEGND";
            public const string POMNCD = "POMNCD";
            public const string PRTHT = "PRTHT";
            public const string PSCHDL = "PSCHDL";
            public const string POC = "POC";
            public const string PCOD = "PCOD";
            public const string PUCUSP = "PUCUSP";
            public const string PCVTBL = "PCVTBL";
            public const string PEXBKR = "PEXBKR";
            public const string POPBKR = "POPBKR";
            public const string POPFRM = "POPFRM";
            public const string PGIVIO = "PGIVIO";
            public const string PGIVF = "PGIVF#";
            public const string PIEXNG = "PIEXNG";
            public const string PIEFRM = "PIEFRM";
            public const string PCARD = "PCARD";
            public const string PORDER = "PORDER";
            public const string PCHIT = "PCHIT";
            public const string PFEECL = "PFEECL";
            public const string PFEEEX = "PFEEEX";
            public const string PCTI = "PCTI";
            public const string PORDTY = "PORDTY";
            public const string PORDOR = "PORDOR";
            public const string PTIME = "PTIME";
            public const string PTBKT = "PTBKT";
            public const string PSESSN = "PSESSN";
            public const string PSTINS = "PSTINS";
            public const string PTTYPE = "PTTYPE";
            public const string PBARG1 = "PBARG1";
            public const string PBARG2 = "PBARG2";
            public const string PBARG3 = "PBARG3";
            public const string PBARG4 = "PBARG4";
            public const string PBARG5 = "PBARG5";
            public const string PMTABL = "PMTABL";
            public const string PMINIT = "PMINIT";
            public const string PMVARN = "PMVARN";
            public const string PMUNTL = "PMUNTL";
            public const string PMGNCV = "PMGNCV";
            public const string PREL1F = "PREL1F";
            public const string PREL1O = "PREL1O";
            public const string PREL1A = "PREL1A";
            public const string PREL1T = "PREL1T";
            public const string PREL2F = "PREL2F";
            public const string PREL2O = "PREL2O";
            public const string PREL2A = "PREL2A";
            public const string PREL2T = "PREL2T";
            public const string PREL3F = "PREL3F";
            public const string PREL3O = "PREL3O";
            public const string PREL3A = "PREL3A";
            public const string PREL3T = "PREL3T";
            /// <summary>
            /// PCOMM, PFEE1, PFEE2 and PFEE3 are summed into a trade's fee, and PFEE4 to PFEE9 are
            /// not part of that sum. Each of the four must parse for the trade row to be imported.
            /// </summary>
            public const string PCOMM = "PCOMM";
            public const string PFEE1 = "PFEE1";
            public const string PFEE2 = "PFEE2";
            public const string PFEE3 = "PFEE3";
            public const string PFEE4 = "PFEE4";
            public const string PFEE5 = "PFEE5";
            public const string PFEE6 = "PFEE6";
            public const string PFEE7 = "PFEE7";
            public const string PFEE8 = "PFEE8";
            public const string PFEE9 = "PFEE9";
            public const string PGICHG = "PGICHG";
            public const string PBKCHG = "PBKCHG";
            public const string POTHER = "POTHER";
            public const string PGROSS = "PGROSS";
            /// <summary>
            /// This column is read only for "C" rows, and only after every earlier field of that
            /// row has parsed.
            /// </summary>
            public const string PNET = "PNET";
            public const string PMBKOF = "PMBKOF";
            public const string PMFLOR = "PMFLOR";
            public const string PMORDR = "PMORDR";
            public const string PMWIRE = "PMWIRE";
            public const string PMOTHR = "PMOTHR";
            public const string PATCOM = "PATCOM";
            public const string PATFE1 = "PATFE1";
            public const string PATFE2 = "PATFE2";
            public const string PATFE3 = "PATFE3";
            public const string PATFE4 = "PATFE4";
            public const string PATFE5 = "PATFE5";
            public const string PATFE6 = "PATFE6";
            public const string PATFE7 = "PATFE7";
            public const string PATFE8 = "PATFE8";
            public const string PATFE9 = "PATFE9";
            public const string PATGIV = "PATGIV";
            public const string PATBKG = "PATBKG";
            public const string PATOTH = "PATOTH";
            public const string PATBKO = "PATBKO";
            public const string PATFLR = "PATFLR";
            public const string PATORD = "PATORD";
            public const string PATWIR = "PATWIR";
            public const string PATALO = "PATALO";
            public const string PFDCOM = "PFDCOM";
            public const string PFDFE1 = "PFDFE1";
            public const string PFDFE2 = "PFDFE2";
            public const string PFDFE3 = "PFDFE3";
            public const string PFDFE4 = "PFDFE4";
            public const string PFDFE5 = "PFDFE5";
            public const string PFDFE6 = "PFDFE6";
            public const string PFDFE7 = "PFDFE7";
            public const string PFDFE8 = "PFDFE8";
            public const string PFDFE9 = "PFDFE9";
            public const string PFDGIV = "PFDGIV";
            public const string PFDBKG = "PFDBKG";
            public const string PFDOTH = "PFDOTH";
            public const string PFDBKO = "PFDBKO";
            public const string PFDFLR = "PFDFLR";
            public const string PFDORD = "PFDORD";
            public const string PFDWIR = "PFDWIR";
            public const string PFDALO = "PFDALO";
            public const string PFUFE1 = "PFUFE1";
            public const string PFUFE2 = "PFUFE2";
            public const string PFUFE3 = "PFUFE3";
            public const string PFUFE4 = "PFUFE4";
            public const string PFUFE5 = "PFUFE5";
            public const string PFUFE6 = "PFUFE6";
            public const string PFUFE7 = "PFUFE7";
            public const string PFUFE8 = "PFUFE8";
            public const string PFUFE9 = "PFUFE9";
            public const string PFUGIV = "PFUGIV";
            public const string PFUBKG = "PFUBKG";
            public const string PFUOTH = "PFUOTH";
            public const string PFUBKO = "PFUBKO";
            public const string PFUFLR = "PFUFLR";
            public const string PFUORD = "PFUORD";
            public const string PFUWIR = "PFUWIR";
            public const string PFUALO = "PFUALO";
            public const string POVNQ = "POVNQ";
            public const string PDAYQ = "PDAYQ";
            public const string PSCRQ = "PSCRQ";
            public const string PSPDQ = "PSPDQ";
            public const string POVNC = "POVNC";
            public const string PDAYC = "PDAYC";
            public const string PSCRC = "PSCRC";
            public const string PSPDC = "PSPDC";
            public const string PSORTK = "PSORTK";
            public const string PLEVEL = "PLEVEL";
            public const string PBATCH = "PBATCH";
            /// <summary>
            /// PRECNO is joined with PCLRID as PRECNO_PCLRID to form each trade's deal id. Both
            /// must parse, or the trade row is rejected.
            /// </summary>
            public const string PRECNO = "PRECNO";
            public const string PCLRID = "PCLRID";
            public const string PINPMO = "PINPMO";
            public const string PINPYR = "PINPYR";
            public const string PFBACC = "PFBACC";
            public const string PORIG = "PORIG";
            public const string PCABCD = "PCABCD";
            public const string PSCHOV = "PSCHOV";
            public const string PPGMID = "PPGMID";
            public const string PSCRID = "PSCRID";
            public const string PUSER = "PUSER";
            public const string PWSID = "PWSID";
            public const string PWSTIM = "PWSTIM";
            public const string PDEST = "PDEST";
            public const string PDELET = "PDELET";
            public const string PXTRCT = "PXTRCT";
            public const string PBQTY = "PBQTY";
            public const string PSQTY = "PSQTY";
            public const string PFDAM1 = "PFDAM1";
            public const string PAMT1 = "PAMT1";
            public const string PFDAM2 = "PFDAM2";
            public const string PAMT2 = "PAMT2";
            public const string PROUT1 = "PROUT1";
            public const string PROUT2 = "PROUT2";
            public const string PROUT3 = "PROUT3";
            public const string PCURAC = "PCURAC";
            public const string PCURAT = "PCURAT";
            public const string PCCNTY = "PCCNTY";
        }
    }
}
