/*
 * Imports TradeStation order-history rows pasted from the clipboard, rather than read from a file,
 * into one statement. DoImport converts the clipboard text to tables and passes each table that
 * has the required headers to ProcessDataTable. ProcessDataTable walks the rows from the bottom
 * up. It collects strategy leg rows, which have no price, status or commission, in a list until
 * the next filled order row. A filled row is resolved as a futures contract from the embedded
 * contract list, then as an option, then as a stock. When a filled option order follows collected
 * legs, the legs are added as zero-price trades and grouped with it into a complex position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Utils;


namespace ExcelBasedImporters
{
    public class TradeStation : ExcelImporterBaseClass
    {
        /// <summary>
        /// Matches word characters, then a month-code letter, then digits. For "ESH24" the ticker
        /// is "ES", the month code "H" and the year "24". Stock symbols can match too, so a match
        /// counts only if the contract lookup succeeds.
        /// </summary>
        readonly Regex _FuturesPattern = new Regex(@"(?<ticker>\w+)(?<monthCode>[FGHJKMNQUVXZ]{1})(?<year>\d+)");
        /// <summary>
        /// Matches a ticker up to the first space that is followed by six expiry digits, a p or c
        /// in any case, and a strike with an optional decimal part, as in "...C45.5".
        /// </summary>
        readonly Regex _OptionsPattern = new Regex(@"(?<ticker>.*?)\s(?<expiry>\d{6})(?<pc>[pcPC]{1})(?<strike>\d+([.]\d+)?)");
        /// <summary>
        /// Captures everything before the last parenthesised part of a symbol, so that text is
        /// dropped from stock tickers.
        /// </summary>
        readonly Regex _StockPattern = new Regex(@"(?<ticker>.*)\(.*\)");

        #region ColumnNames
        /// <summary>
        /// Header texts of the pasted table. ColumnsAreOK requires every one of these except
        /// Spread.
        /// </summary>
        class ColumnNames
        {
            public const string Filled     = "Filled/Canceled";

            public const string Symbol     = "Symbol";
            public const string Type       = "Type";
            public const string Quantity   = "Qty Filled";
            
            public const string Price      = "Filled Price";

            public const string OrderStatus = "Order Status";
            
            public const string OrderID    = "Order#";
            
            public const string Commission = "Commission";
            public const string Spread     = "Spread";
            public const string ExpirationDate = "Contract Exp Date";
        }
        #endregion

        public TradeStation()
        {
            _ShortDescription = "TradeStation Copy Paste"; 
            _ID = "TradeStation_CP_ID"; 
            _FirstButtonText = "Paste TradeStation data from clipboard";
        }

        /// <summary>
        /// Returns an empty list when the clipboard holds no text or no table passes ColumnsAreOK.
        /// </summary>
        public override List<PriraTor.Plugin.Model.Statement> DoImport(ImportContext services, ImportButton buttonClicked)
        {
            List<PriraTor.Plugin.Model.Statement> statements = new List<Statement>();

            // Clipboard access is marshalled to the UI thread, because Windows Forms clipboard
            // calls need an STA thread.
            string clip = services.FeedbackService.MarhsallToUIThreadSync(() => { return Clipboard.GetText(); });

            if (string.IsNullOrWhiteSpace(clip)) return statements;

            // Tabs in the pasted text are turned into ';' so the CSV reader can split it with a
            // ';' separator.
            CSVReader csv = new CSVReader(clip.Replace('\t', ';'));
            csv.ListSeparator = ";";
            DataSet ds = new DataSet();
            ds.Tables.AddRange(csv.GetDataTables(this._TableStarts));

            foreach (DataTable table in ds.Tables)
            {
                if (!ColumnsAreOK(table))
                    continue;

                _ImportContext.FeedbackService.AddStatusText(SR.EI_ProcessingStatement, Feedback.MessageType.Trace);
                
                statements.AddRange(ProcessDataTable(table,false));
            }

            return statements;

        }

        /// <summary>
        /// Supplies the futures contract list from the CSV embedded in this assembly under the
        /// resource name shown. The FuturesContracts lookup below reads contract details from it.
        /// </summary>
        protected override FutureContracts CreateFuturesContracts()
        {
            return new FutureContracts(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"ExcelBasedImporters.TradeStationFuturesContractsData.csv"));
        }

        #region IHistoricalInstrumentLoader impl
        /// <summary>
        /// The checks stop at the first missing column, and a table that fails is skipped by
        /// DoImport.
        /// </summary>
        protected override bool ColumnsAreOK(DataTable table)
        {
            if (!Utils.CheckColumn(ColumnNames.Filled, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.OrderID, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Symbol, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Type, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Quantity, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Price, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.OrderStatus, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.Commission, table, Feedback.MessageType.Warning, _ImportContext)) return false;
            if (!Utils.CheckColumn(ColumnNames.ExpirationDate, table, Feedback.MessageType.Warning, _ImportContext)) return false;

            return true;
        }

        /// <summary>
        /// One strategy leg held back until the filled order row it belongs to is reached.
        /// </summary>
        struct StrategyLine
        {
            public string Symbol;
            public decimal Quantity;
            public DateTime? ExpirationDate;
        }

        /// <summary>
        /// Returns a list with one statement. Legs collected in lines carry over between
        /// iterations, so rows must be handled in this reversed order.
        /// </summary>
        protected override List<Statement> ProcessDataTable(System.Data.DataTable table, bool xlsx)
        {
            Statement statement = new Statement();

            var currRes = this._ImportContext.DatabaseService.GetBaseCurrency();
            statement.BaseCurrency = currRes;
            
            var lines = new List<StrategyLine>();

            //we go through the table in reverse since trade station has the most recent trades at the bottom
            foreach (DataRow row in table.Rows.Cast<DataRow>().Reverse())
            {
                string orderID = string.Empty;

                try
                {
                    bool parseOK = true;
                    DateTime filled = DateTime.MinValue;
                    DateTime? expirationDate = null;

                    DateTime tryExpDate;
                    // The expiry column is optional and must be in "dd-MMM-yy" form.
                    // GetOptionsInstrument prefers this value over the expiry in the symbol.
                    if (TryParseDateFormat(ColumnNames.ExpirationDate, row, "dd-MMM-yy", out tryExpDate))
                    {
                        expirationDate = tryExpDate;
                    }
                    
                    //here we grab the buy/sell, the ticker, and the quantity, they're the same for each of the strategy lines
                    string type = string.Empty;
                    parseOK = parseOK && TryParseString(ColumnNames.Type, row, out type);

                    string symbol = string.Empty;
                    parseOK = parseOK && TryParseString(ColumnNames.Symbol, row, out symbol);

                    decimal quantity = decimal.Zero;
                    parseOK = parseOK && TryParseDecimal(ColumnNames.Quantity, row, out quantity);
                    
                    // Any Type containing "sell" in any case makes the quantity negative.
                    if (type.ToLower().Contains("sell"))
                    {
                        quantity *= -1;
                    }

                    //if the order status isn't parseable, and the filled price isn't parseable - we assume this is a strategy one
                    //not a single leg one. So we just add the line to our internal list.
                    if (    string.IsNullOrWhiteSpace((string)row[ColumnNames.Price]) 
                        &&  string.IsNullOrWhiteSpace((string)row[ColumnNames.OrderStatus])
                        &&  string.IsNullOrWhiteSpace((string)row[ColumnNames.Commission])
                        &&  quantity != decimal.Zero)
                    {
                        // A row is taken as a leg when price, status and commission are all blank
                        // and the quantity is nonzero. Its symbol, signed quantity and expiry are
                        // stored, and the row creates no trade by itself.
                        lines.Add(new StrategyLine(){ExpirationDate = expirationDate, Quantity = quantity, Symbol = symbol});
                        continue;
                    }

                    //We must skip all non-filled orders, which seems to sometimes be a cancelled order
                    string orderStatus = string.Empty;
                    parseOK = parseOK && TryParseString(ColumnNames.OrderStatus, row, out orderStatus);
                    
                    // A non-empty status without "Fill", such as a cancelled order, discards the
                    // legs collected so far. A row with an empty status is skipped and keeps them.
                    if (!orderStatus.Contains("Fill"))
                    {
                        if (!string.IsNullOrEmpty(orderStatus))
                        {
                            lines.Clear();
                        }

                        continue;
                    }
                       
                    // The fill time is required, and any earlier required field that failed also
                    // lands in this warning.
                    parseOK = parseOK && TryParseDate(ColumnNames.Filled, row, out filled);
                    
                    if (!parseOK)
                    {
                        _ImportContext.FeedbackService.AddStatusText("Unable to parse date: " + row[ColumnNames.Filled], Feedback.MessageType.Warning);
                        continue;
                    }

                    decimal price = decimal.Zero;
                    // A row with an unreadable price is skipped without a message.
                    if (!TryParseDecimal(ColumnNames.Price, row, out price)) continue;

                    orderID = (string)row[ColumnNames.OrderID];

                    decimal commission = decimal.Zero;
                    // A commission that does not parse is only warned about, and the trade is
                    // still created.
                    if (!TryParseDecimal(ColumnNames.Commission, row, out commission))
                    {
                        _ImportContext.FeedbackService.AddStatusText("Unable to parse commission: " + row[ColumnNames.Commission], Feedback.MessageType.Warning);
                    }

                    Match matchFutures = _FuturesPattern.Match(symbol);
                    InstrumentType type2 = InstrumentType.Stocks;

                    IHistoricalInstrument inst = null;

                    // A symbol is treated as futures only when its ticker part has an exact entry
                    // in the contract list. That entry then supplies the description, currency,
                    // multiplier and exchange.
                    if (matchFutures.Success)
                    {
                        type2 = InstrumentType.Futures;

                        FutureContracts.Contract contract = FuturesContracts.GetContractInformationExactMatch(matchFutures.Groups["ticker"].Value);

                        if (contract != null)
                        {
                            inst = _ImportContext.DatabaseService.EnsureInstrument(symbol, contract.Description, contract.Currency, type2, OptionType.Unknown, expirationDate, contract.Multiplier, 0m, contract.Ticker, contract.Exchange);
                        }
                    }

                    // Symbols that are not futures are tried as options next. A symbol that is not
                    // an option, or an option with no known expiry, falls through to a stock.
                    if(inst == null)
                    {
                        inst = GetOptionsInstrument(symbol, expirationDate);
                    }

                    if (inst == null)
                    {
                        Match matchStock = _StockPattern.Match(symbol);

                        if (matchStock.Success)
                        {
                            symbol = matchStock.Groups["ticker"].Value;
                        }

                        // Stocks are USD with a multiplier of 1, keyed by the symbol with its
                        // parenthesised part removed.
                        inst = _ImportContext.DatabaseService.EnsureInstrument(symbol, symbol, "USD", InstrumentType.Stocks, OptionType.Unknown, null, 1m, 0m, symbol, "");
                    }
                                        
                    var trade = new Statement.Trade(inst, filled, quantity, price, commission, "", orderID);
                    statement.Add(trade);
                    // A fill in a currency other than the base currency requests a conversion rate
                    // for that currency at the fill time.
                    if (inst.Currency != this._ImportContext.DatabaseService.GetBaseCurrency())
                    {
                        statement.AddConversionRateDownloadCandidate(inst.Currency, filled);
                    }

                    // Collected legs are attached only when the filled row is an option. After any
                    // other instrument they stay in the list for the next filled row.
                    if (lines.Any() && inst.Type == InstrumentType.Options)
                    {
                        //we have found a strategy - add the complex position trade and all the pieces
                        Statement.ComplexPosition strategy = new Statement.ComplexPosition();
                        strategy.AddComponenentID(trade.TransactionID);
                        
                        // i numbers the legs from 1 and counts unresolved legs too. If leg 1 is
                        // not an option, the only leg trade gets the identifier orderID_2.
                        int i = 0;

                        foreach (StrategyLine line in lines)
                        {
                            i++;

                            var instOption = GetOptionsInstrument(line.Symbol, line.ExpirationDate);
                            
                            if (instOption != null)
                            {
                                // Each leg is booked at the parent's fill time with zero price and
                                // zero commission, so the parent trade carries the cost.
                                Statement.Trade tOption = new Statement.Trade(instOption, filled, line.Quantity, decimal.Zero, decimal.Zero, "", String.Format("{0}_{1}", orderID, i.ToString()));
                                statement.Add(tOption);

                                strategy.AddComponenentID(tOption.TransactionID);
                            }
                        }

                        // The complex position is added only when at least one leg resolved, so
                        // that it has more than the parent as a component.
                        if(strategy.ComponentIDs.Count() > 1)
                        {
                            statement.Add(strategy);
                        }

                        // The legs are cleared once used, so they never attach to a later order.
                        lines.Clear();
                    }
                }
                catch (Exception ex)
                {
                    // orderID is still empty if the failure came before it was read, so the
                    // message may show no identifier.
                    _ImportContext.FeedbackService.AddStatusText(String.Format("Unable to parse line: {0}  message: {1}", orderID, ex.Message), Feedback.MessageType.Error);   
                }
            }

            return new List<Statement>() { statement };
        }

        /// <summary>
        /// Returns null when the ticker does not match the option pattern or when no expiry can be
        /// found. Callers then fall back to another instrument type.
        /// </summary>
        IHistoricalInstrument GetOptionsInstrument(string ticker, DateTime? expirationDate)
        {
            Match optionsMatch = _OptionsPattern.Match(ticker);

            if (optionsMatch.Success)
            {
                DateTime expDate;

                string underlying = optionsMatch.Groups["ticker"].Value;
                string pc = optionsMatch.Groups["pc"].Value;

                decimal strikePrice = decimal.Zero;

                // A strike that does not parse leaves strikePrice at zero, and the instrument is
                // still created.
                decimal.TryParse(optionsMatch.Groups["strike"].Value, out strikePrice);

                // The six expiry digits in the symbol are read as ddMMyy, and only when no expiry
                // was passed in.
                if (!expirationDate.HasValue && DateTime.TryParseExact(optionsMatch.Groups["expiry"].Value, @"ddMMyy", this._Culture, System.Globalization.DateTimeStyles.None, out expDate))
                {
                    expirationDate = expDate;
                }

                // A "p" in either case gives a Put and a "c" gives a Call. Options are always USD
                // with a multiplier of 100, and the ticker serves as both identifier and name.
                if (expirationDate.HasValue)
                {
                    return _ImportContext.DatabaseService.EnsureInstrument(ticker, ticker, "USD", InstrumentType.Options, (pc.ToLower() == "p" ? OptionType.Put : OptionType.Call), expirationDate, 100m, strikePrice, underlying, "");
                }
            }

            return null;
        }
        #endregion
    }
}
