/*
 * Turns a trading-journal spreadsheet, in which each row is one position with an entry and an
 * optional exit, into statements grouped by the Account column. ProcessDataTable calls
 * GetTableType once to pick a single instrument type for the whole sheet from its header names. It
 * then reads each row with the base class's TryParse helpers, resolves the instrument through the
 * database service, and adds an entry trade, plus an exit trade when the row has an exit date.
 * CreateTradeIdentifier builds each trade's identifier. A row that fails is reported through the
 * feedback service and skipped, and the rows after it are still read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils; // Statement

namespace ExcelBasedImporters
{
    public class TJS : ExcelImporterBaseClass
    {
        #region ColumnNames
        /// <summary>
        /// Header texts the rows are read by. A cell is looked up by the exact header string, so a
        /// renamed column in the sheet no longer parses under these names.
        /// </summary>
        class ColumnNames
        {
            public const String Account = "Account";
            public const String Class = "Class";

            public const String Symbol = "Symbol";
            public const String SymbolCode = "Symbol (Code)"; //futures

            public const string LongShort      = "Long / Short";
            public const string DebitCredit    = "Debit / Credit";
            
            public const string ContractMultiplier = "Contract Multiplier";
            public const string StrikePrice = "Strike Price (info)";
            public const string ExpiryDate = "Expiry Date";

            public const string EntryDate = "Entry Date";
            public const string EntryTime = "Entry Time (Optional)";
            public const string ENTRYQTY = "ENTRY QTY";
            public const string ENTRYPrice = "ENTRY Price";

            public const string StopPrice = "Stop Price (Optional)";
            public const string TargetPrice = "Target Price (Optional)";

            public const string EXITPrice = "EXIT Price";
            public const string EXITQTY = "EXIT QTY";
            public const string ExitDate = "Exit Date";

            public const string GrossPnL       = "Gross P&L";
                                               
            public const string ExitTime       = "Exit Time (Optional)";
            public const string Tags           = "Tag(s) (optional)";

            public const string Fees     = "Fees (-)";
            public const string Credit   = "Credit (+)";
            public const string Commission     = "Com-mission";


            public const string CurrencyPair   = "Currency Pair";
        }
        #endregion
        /// <summary>
        /// Direction of one row. Every row starts as Long and becomes Short only from the Debit /
        /// Credit or Long / Short column.
        /// </summary>
        enum LS { Long, Short }
        #region Impl
        /// <summary>
        /// Sets the description, identifier and button text that the base class inherits for this
        /// importer.
        /// </summary>
        public TJS()
        {
            _ShortDescription = "Trading journal spreadsheets (xls, xlsx)";
            _ID = "ExcelTJS_ID";
            _FirstButtonText = "TJS Excel file";
            
        }

        /// <summary>
        /// Accepts every table without checking its headers. A row whose required values do not
        /// parse is reported and skipped inside ProcessDataTable instead.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            return true;
        }

        /// <summary>
        /// Returns one statement per distinct account text. Each statement is created on the first
        /// row for that account and reused by every later row with the same text.
        /// </summary>
        protected override List<Statement> ProcessDataTable(System.Data.DataTable table, bool xlsx) 
        {
            
            Statement statement = new Statement();
            
            Dictionary<string, Statement> statements = new Dictionary<string, Statement>();

            // The instrument type is fixed for the whole table here; only the
            // Stocks-to-Certificate switch below varies it per row.
            InstrumentType tableType = GetTableType(table.Columns);

            foreach (DataRow row in table.Rows)
            {
                // Rows that render as empty text are skipped silently rather than reported as
                // parse errors.
                if (string.IsNullOrEmpty(ExcelReader.RowToString(row, false))) continue;
                
                try
                {
                    // Defaults for cells that are absent or fail to parse. A contract multiple of
                    // 1 stays for stocks and currency sheets.
                    LS ls = LS.Long;

                    DateTime? expirationDate = null;
                    DateTime entryDate = DateTime.Now;
                    DateTime exitDate = DateTime.Now;
                    DateTime entryTime = DateTime.Now;
                    DateTime exitTime = DateTime.Now;
                    decimal entryPrice = 0;
                    decimal exitPrice = 0;
                    decimal strikePrice = 0;
                    decimal entryQty = 0;
                    decimal exitQty = 0;
                    decimal contractMultiple = 1;
                    decimal fees = 0;
                    decimal stopPrice = 0;
                    decimal targetPrice = 0;
                    bool parseOK = true;
                    string account = string.Empty;

                    // Rows whose Account cells hold the same text share one statement. The base
                    // currency is fetched only when a new account text is first seen.
                    TryParseString( ColumnNames.Account, row, out account);

                    if (!statements.ContainsKey(account))
                    {
                        statement = new Statement();
                        
                        var resBCCurr = this._ImportContext.DatabaseService.GetBaseCurrency();
                        statement.BaseCurrency = resBCCurr;

                        statement.AccountID = account;
                        statement.AccountName = account;

                        statements[account] = statement;
                    }

                    statement = statements[account];

                    // parseOK is built up here and checked before the trades are created, so
                    // a failed parse of a required column stops the row.
                    parseOK = parseOK && TryParseDate(ColumnNames.EntryDate, row, out entryDate);
                    // isClosed is true only when Exit Date parses. It decides whether an exit
                    // trade is added, whether fees are split and which date the currency
                    // conversion rate is requested for.
                    bool isClosed = TryParseDate(ColumnNames.ExitDate, row, out exitDate);

                    // Only the hour, minute and second of the time cell are added to the parsed
                    // date. For example, a time of 14:05:30 moves an entry date at midnight to
                    // 14:05:30.
                    if (TryParseDate(ColumnNames.EntryTime, row, out entryTime))
                    {
                        entryDate = entryDate.AddHours(entryTime.Hour);
                        entryDate = entryDate.AddMinutes(entryTime.Minute);
                        entryDate = entryDate.AddSeconds(entryTime.Second);
                    }

                    if (TryParseDate(ColumnNames.ExitTime, row, out exitTime))
                    {
                        exitDate = exitDate.AddHours(exitTime.Hour);
                        exitDate = exitDate.AddMinutes(exitTime.Minute);
                        exitDate = exitDate.AddSeconds(exitTime.Second);
                    }

                    parseOK = parseOK && TryParseDecimal(ColumnNames.ENTRYPrice, row, out entryPrice);
                    parseOK = parseOK && TryParseDecimal(ColumnNames.ENTRYQTY, row, out entryQty);

                    // A missing exit quantity means the whole entry quantity was closed. For
                    // example, ENTRY QTY 200 with an empty EXIT QTY gives an exit of 200 before
                    // the sign is applied.
                    if (!TryParseDecimal(ColumnNames.EXITQTY, row, out exitQty))
                    {
                        exitQty = entryQty;
                    }
                    
                    // These columns are optional. A failed parse leaves the value without
                    // affecting parseOK.
                    TryParseDecimal(ColumnNames.Fees, row, out fees);
                    TryParseDecimal(ColumnNames.StopPrice, row, out stopPrice);
                    TryParseDecimal(ColumnNames.TargetPrice, row, out targetPrice);

                    TryParseDecimal(ColumnNames.EXITPrice, row, out exitPrice);
                    TryParseDecimal(ColumnNames.StrikePrice, row, out strikePrice);

                    // Copy of the sheet type that a Stocks row may change to Certificate. The
                    // instrument and the trade identifiers use this copy, while the column choices
                    // use tableType.
                    InstrumentType localTableType = tableType;

                    var symbol = string.Empty;

                    // The symbol comes from a different required column per sheet type: Currency
                    // Pair for currency sheets, Symbol (Code) for futures, and Symbol for stocks
                    // and options.
                    if (tableType == InstrumentType.Currency)
                    {
                        parseOK = parseOK && TryParseString(ColumnNames.CurrencyPair, row, out symbol);
                    }
                    else if (tableType == InstrumentType.Futures)
                    {
                        parseOK = parseOK && TryParseString(ColumnNames.SymbolCode, row, out symbol);
                        
                    }
                    else
                    {
                        parseOK = parseOK && TryParseString(ColumnNames.Symbol, row, out symbol);
                    }

                    // In a stocks sheet, a Class of "index" or "cfd" (any letter case) makes the
                    // row a Certificate instrument.
                    if (tableType == InstrumentType.Stocks)
                    {
                        string optionClass = string.Empty;
                        TryParseString(ColumnNames.Class, row, out optionClass);

                        if (optionClass.ToLower() == "index" || optionClass.ToLower() == "cfd")
                        {
                            localTableType = InstrumentType.Certificate;
                        }
                    }

                    // Options sheets take the direction from Debit / Credit, where "credit" means
                    // short. All other sheets read Long / Short, where "short" means short. Any
                    // other text keeps the row long.
                    if (tableType == InstrumentType.Options)
                    {
                        string debitCredit = string.Empty;

                        TryParseString(ColumnNames.DebitCredit, row, out debitCredit);
                        
                        if (debitCredit.ToLower() == "credit")
                        {
                            ls = LS.Short;
                        }

                        DateTime expiry;
                        if (TryParseDate(ColumnNames.ExpiryDate, row, out expiry))
                        {
                            expirationDate = expiry;
                        }
                    }
                    else
                    {
                        string lShort = string.Empty;

                        TryParseString(ColumnNames.LongShort, row, out lShort);

                        if (lShort.ToLower() == "short")
                        {
                            ls = LS.Short;
                        }
                    }

                    // The contract multiple is required only for futures. Options always use 100,
                    // and stock and currency rows keep 1.
                    if (tableType == InstrumentType.Futures)
                    {
                        parseOK = parseOK && TryParseDecimal(ColumnNames.ContractMultiplier, row, out contractMultiple);
                    }
                    else if (tableType == InstrumentType.Options)
                    {
                        contractMultiple = 100m;
                    }

                    string tags = string.Empty;
                    TryParseString(ColumnNames.Tags, row, out tags,true);

                    if (!parseOK)
                    {
                        throw new Exception("A required column is missing or could not be read.");
                    }

                    // The instrument currency defaults to the statement's base currency. Only a
                    // currency pair with exactly one '/' replaces it.
                    string currency = statement.BaseCurrency;

                    if (tableType == InstrumentType.Currency)
                    {
                        // For "EUR/USD", the quote side USD becomes the instrument currency, and a
                        // conversion rate for EUR is requested at the exit date, or at the entry
                        // date for an open row. Any symbol that
                        // does not split into exactly two parts keeps the base currency.
                        string[] splitSymbol = symbol.Split('/');

                        if (splitSymbol.Length == 2)
                        {
                            currency = splitSymbol[1].Trim();
                            statement.AddConversionRateDownloadCandidate(splitSymbol[0].Trim(), isClosed ? exitDate : entryDate);
                        }
                    }

                    // The symbol serves as the instrument's identifier, its name and its
                    // underlying. The option type is Unknown even on options sheets, and the
                    // strike passed is zero.
                    var inst = _ImportContext.DatabaseService.EnsureInstrument(symbol, symbol, currency, localTableType, OptionType.Unknown, expirationDate, contractMultiple, decimal.Zero, symbol, "");
                    
                    // An open row books all fees on the entry trade. A closed row splits them
                    // evenly, so fees of 5 give 2.5 on entry and 2.5 on exit.
                    decimal entryFees = fees;
                    decimal exitFees = 0;

                    if (isClosed)
                    {
                        entryFees = fees / 2;
                        exitFees = fees / 2;
                    }

                    // Signs follow the direction. A long row of 100 in and 100 out becomes +100
                    // then -100, and a short row becomes -100 then +100. Because the sign is part
                    // of the identifier, the two trades get different identifiers.
                    if (ls == LS.Long)
                    {
                        exitQty*=-1;
                    }
                    else
                    {
                        entryQty *= -1;
                    }

                    // The entry trade gets the row's tags. The exit trade below carries none.
                    var ttrade =    new Statement.Trade(inst, entryDate, entryQty, entryPrice, entryFees, "",this.CreateTradeIdentifier(localTableType, symbol, entryDate, entryQty, entryPrice));
                    
                    if (!string.IsNullOrWhiteSpace(tags))
                    {
                        ttrade.Tags.Add(tags);
                    }

                    statement.Add(ttrade);

                    if (isClosed)
                    {
                        var ctrade =    new Statement.Trade(inst, exitDate, exitQty, exitPrice, exitFees, "", this.CreateTradeIdentifier(localTableType, symbol, exitDate, exitQty, exitPrice));
                        
                        statement.Add(ctrade);

                    }
                }
                catch (Exception ex)
                {
                    this._ImportContext.FeedbackService.AddStatusText("Error: " + ex.Message, Feedback.MessageType.Error);
                    this._ImportContext.FeedbackService.AddStatusText("Unable to parse line: " + ExcelReader.RowToString(row, false), Feedback.MessageType.Error);
                }
            }

            // Statements come back in the dictionary's enumeration order, one per account text.
            return statements.Values.ToList();
        }

        /// <summary>
        /// The first column whose lowercase name contains "strike", "currency" or "multiplier"
        /// decides the type, checked column by column in table order. For example, a sheet with a
        /// "Strike Price (info)" column is Options. A sheet with none of these words is Stocks.
        /// </summary>
        InstrumentType GetTableType(DataColumnCollection columns)
        {
            foreach (DataColumn column in columns)
            {
                if (column.ColumnName.ToLower().Contains("strike"))
                {
                    return InstrumentType.Options;
                }
                else if (column.ColumnName.ToLower().Contains("currency"))
                {
                    return InstrumentType.Currency;
                }
                else if (column.ColumnName.ToLower().Contains("multiplier"))
                {
                    return InstrumentType.Futures;
                }
            }
            return InstrumentType.Stocks;
        }
        /// <summary>
        /// Builds "Type_Symbol_yyyyMMdd-HH:mm:ss_Quantity_Price". Quantity and price are formatted
        /// with the current culture, and the signed quantity keeps the entry and exit identifiers
        /// of one row apart.
        /// </summary>
        private string CreateTradeIdentifier(InstrumentType type, string symbol, DateTime date, decimal quantity, decimal price)
        {
            return string.Format("{0}_{1}_{2}_{3}_{4}",
                type.ToString(),
                symbol,
                date.ToString("yyyyMMdd-HH:mm:ss"),
                quantity.ToString(),
                price);
        }

        #endregion
    }
}
