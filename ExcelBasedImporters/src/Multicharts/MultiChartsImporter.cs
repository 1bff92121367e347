/*
 * Turns a MultiCharts order-history table into one trade statement. ProcessDataTable loads the
 * embedded contract list once per importer. PrecheckContracts then maps each instrument ticker in
 * the table to a definition, taken from that list, from instruments already in the database, or
 * from a dialog where the user enters the missing values. Each row in state Filled is then parsed
 * into a signed trade, which is added only if its ticker was resolved. Foreign-currency trades
 * also queue a rate download.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Excel;
using System.Text.RegularExpressions;
using PriraTor.Plugin.Utils;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin;

namespace ExcelBasedImporters.Multicharts
{
    public class MultiChartsImporter : ExcelImporterBaseClass
    {
        static class ColumnNames
        {
            public const string Generated = "Generated";
            
            public const string FilledCanceled = "Filled\\Canceled";

            public const string Instrument = "Instrument";

            public const string OrderName = "Order Name";

            public const string Type = "Type";

            public const string Category = "Category";

            public const string Action = "Action";

            public const string QtyFilled = "Qty Filled";

            public const string State = "State";

            public const string Stop = "Stop";

            public const string Limit = "Limit";

            public const string Filled = "Filled";

            public const string Account = "Account";

            public const string BrokerOrderId = "Broker Order ID";

            public const string StrategyName = "Strategy Name";
        }

        /// <summary>
        /// Value of the State column that marks an executed order. ColumnNames.Filled has the same
        /// text but names the fill-price column.
        /// </summary>
        private const String Filled = "Filled";

        /// <summary>
        /// Contract list keyed by symbol, loaded on first import and kept for the importer's
        /// lifetime. PrecheckContracts can overwrite currency and multiplier on these cached
        /// objects, so those values carry into later imports on the same instance.
        /// </summary>
        Dictionary<string, ExtendedContractDefinition> _Contracts;        

        public MultiChartsImporter()
        {
            _FirstButtonText = "MultiCarts Order History";
            _ShortDescription = "MultiCharts (CQG)";
            _ID = "Multicharts_CQG";
        }

        /// <summary>
        /// Accepts any table. A missing column only surfaces when a row is indexed by that name,
        /// which throws.
        /// </summary>
        protected override Boolean ColumnsAreOK(DataTable table)
        {
            return true;
        }

        /// <summary>
        /// Splits a futures ticker into underlying, one month-code letter and a two-digit year. The
        /// greedy underlying group makes the match settle on the last month letter that is followed
        /// by two digits, so "ESZ23" gives underlying ES, month Z, year 23. Tickers without such a
        /// tail do not match and are treated as plain symbols.
        /// </summary>
        readonly Regex _FuturesPattern = new Regex(@"(?<underlying>.*)(?<month>[F|G|H|J|K|M|N|Q|U|V|X|Z]{1})(?<year>\d{2})");
        
        protected override List<Statement> ProcessDataTable(DataTable table, Boolean xlsx)
        {
            if (_Contracts == null)
            {
                // Duplicate symbols in the CSV collapse to the first row with that symbol.
                _Contracts = ExtendedContractDefinition.LoadContracts().GroupBy(x => x.Symbol).ToDictionary(x => x.Key, y => y.ToArray().First());
            }
            
            _ImportContext.FeedbackService.AddStatusText("Culture settings: " + _Culture.EnglishName, MessageType.Info, MessageCategory.General);
            Statement stmt = new Statement();
            String baseCcy = _ImportContext.DatabaseService.GetBaseCurrency();
            stmt.BaseCurrency = baseCcy;

            // Resolution runs before the row loop and may show a dialog. The map is keyed by the
            // full ticker, e.g. "ESZ23", not by the underlying.
            Dictionary<string, ContractDefinition> unknownSymbols = PrecheckContracts(table);

            IHistoricalInstrument instrument;

            foreach (DataRow row in table.Rows)
            {
                try
                {
                    Boolean parseOk = true;
                    String state = String.Empty;
                    // The && chain short-circuits: after the first failed parse no further columns
                    // are read, and the row is dropped at the check below.
                    parseOk = parseOk && TryParseString(ColumnNames.State, row, out state);

                    // Only filled orders become trades; rows in any other state are skipped
                    // without a message.
                    if (state == Filled)
                    {

                        DateTime Time = DateTime.Now;

                        Boolean parsedAsOADate = false;

                        // When both the Generated and Filled\Canceled cells are text, they are
                        // joined with a space and parsed as one date-time. Otherwise, or if that
                        // parse fails, the Filled\Canceled cell is parsed on its own.
                        if (row[ColumnNames.FilledCanceled] is String && row[ColumnNames.Generated] is String)
                        {
                            String candidate = String.Format("{0} {1}", (String)row[ColumnNames.Generated], (String)row[ColumnNames.FilledCanceled]);
                            parsedAsOADate = TryParseDate(candidate, out Time);
                        }


                        if (!(parsedAsOADate))
                        {
                            parseOk = parseOk && TryParseDate(ColumnNames.FilledCanceled, row, out Time);
                        }

                        String instrumentName = String.Empty;
                        String action = String.Empty;
                        String account = String.Empty;
                        String brokerOrderId = String.Empty;

                        parseOk = parseOk && TryParseString(ColumnNames.Instrument, row, out instrumentName);
                        parseOk = parseOk && TryParseString(ColumnNames.Action, row, out action);
                        parseOk = parseOk && TryParseString(ColumnNames.Account, row, out account);
                        parseOk = parseOk && TryParseString(ColumnNames.BrokerOrderId, row, out brokerOrderId);

                        Decimal quantity = 0;
                        Decimal price = 0;

                        parseOk = parseOk && TryParseDecimal(ColumnNames.QtyFilled, row, out quantity);
                        parseOk = parseOk && TryParseDecimal(ColumnNames.Filled, row, out price);

                        if (!parseOk)
                        {
                            continue;
                        }

                        // Sells are stored as negative quantities, e.g. a sell of 3 becomes -3.
                        // Any other action text keeps the quantity positive.
                        if (action == "Sell")
                        {
                            quantity *= -1;
                        }

                        ContractDefinition definition;

                        // Only tickers resolved by PrecheckContracts produce trades.
                        if (unknownSymbols.TryGetValue(instrumentName, out definition))
                        {

                            // Type defaults to Stock and exchange to empty. A plain
                            // ContractDefinition entered in the dialog keeps both defaults. An
                            // extended one whose InstrumentType is not one of the three texts
                            // keeps Stock; this includes one built by CheckExistingInstruments,
                            // which sets no type.
                            InstrumentType type = InstrumentType.Stock;
                            string exchange = string.Empty;

                            if (definition is ExtendedContractDefinition)
                            {
                                var extendedDef = (ExtendedContractDefinition)definition;
                                exchange = extendedDef.Exchange;
                                switch (extendedDef.InstrumentType)
                                {
                                    case "Equity":
                                        type = InstrumentType.Stock;
                                        break;
                                    case "Cash spot":
                                        type = InstrumentType.CashSpot;
                                        break;
                                    case "Futures":
                                        type = InstrumentType.Future;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Expiry is computed for any ticker that matches the futures pattern,
                            // whatever type was mapped.
                            Match m = _FuturesPattern.Match(instrumentName);
                            DateTime? expiry = null;

                            if (m.Success)
                            {
                                int month = FutureContracts.GetMonthByCode(m.Groups["month"].Value[0]);
                                // The two-digit year is read as 20xx, e.g. 23 gives 2023.
                                int year = Int32.Parse(m.Groups["year"].Value) + 2000;
                                expiry = FutureContracts.GetExpirationDate(instrumentName, month, year, FutureContracts.ExpCalcMethod.NASD);
                            }

                            instrument = _ImportContext.DatabaseService.EnsureInstrument(instrumentName, definition.Description, definition.Currency, type, OptionType.NotAnOption, expiry, definition.Multiplier.Value, 0, definition.Symbol, exchange);

                            var trade = new Statement.Trade(instrument, Time, quantity, price, 0, String.Empty, brokerOrderId);

                            if (type == InstrumentType.Future)
                            {
                                trade.UnderlyingSymbol = definition.Symbol;
                            }

                            // An instrument in a currency other than the base currency queues a
                            // conversion-rate download for the trade's currency at the fill time.
                            if (instrument.Currency != _ImportContext.DatabaseService.GetBaseCurrency())
                            {
                                stmt.AddConversionRateDownloadCandidate(trade.Currency, Time);
                            }

                            stmt.Add(trade);
                        }
                        else
                        {
                            _ImportContext.FeedbackService.AddStatusText(String.Format("Unknown ticker: {0}", instrumentName), MessageType.Error);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // An exception in one row is logged and the loop moves on to the next row, so
                    // one bad row does not stop the import.
                    _ImportContext.FeedbackService.AddStatusText(String.Format("Unable to parse line: {0}  message: {1}", string.Empty, ex.Message), MessageType.Error);
                }
            }

            return new List<Statement>(new Statement[] { stmt });
        }

        /// <summary>
        /// For each distinct non-blank ticker, strips any futures suffix and looks the underlying
        /// up in the CSV list. A complete entry is used as is, and an incomplete one is completed
        /// from the database. A symbol absent from the list is taken from the database. Whatever is
        /// still unresolved goes to the dialog.
        /// </summary>
        private Dictionary<string, ContractDefinition> PrecheckContracts(DataTable table)
        {
            // Setup Definitions - Precheck Unknown Contracts
            var result = new Dictionary<string, ContractDefinition>();

            // Instrument cells that are not text are skipped. This runs on all rows, not only
            // filled ones, and outside any catch.
            var tickersInLog = table.Rows.Cast<DataRow>().Select(x => x[ColumnNames.Instrument] as string).Distinct().ToArray();
            // These two lists grow in lockstep, so candidate i belongs to ticker i. The dialog's
            // OK branch relies on that pairing.
            var dataMissingCandidates = new List<ContractDefinition>();
            var missingTickers = new List<string>();

            foreach (var ticker in tickersInLog)
            {
                if (String.IsNullOrWhiteSpace(ticker))
                {
                    continue;
                }

                var underlying = ticker;

                var m = _FuturesPattern.Match(ticker);

                if (m.Success)
                {
                    underlying = m.Groups["underlying"].Value;
                }

                if (_Contracts.ContainsKey(underlying))
                {
                    var definition = _Contracts[underlying];

                    if (!definition.Multiplier.HasValue || String.IsNullOrWhiteSpace(definition.Currency))
                    {
                        // The cached definition itself is passed and may be changed in place.
                        var extendedDef = CheckExistingInstruments(underlying, definition);

                        if (extendedDef != null)
                        {
                            result[ticker] = extendedDef;
                        }
                        else
                        {
                            // The shared cached object goes to the dialog, so values the user
                            // enters also stay in _Contracts. Two tickers on one underlying, e.g.
                            // ESZ23 and ESH24, add the same object twice.
                            dataMissingCandidates.Add(definition);
                            missingTickers.Add(ticker);
                        }

                        continue;
                    }
                    else
                    {
                        result[ticker] = definition;
                        continue;
                    }
                }
                
                var existingDef = CheckExistingInstruments(underlying, null);                

                if (existingDef != null)
                {
                    result[ticker] = existingDef;
                    continue;
                }
                else
                {
                    missingTickers.Add(ticker);
                    // Only the underlying is known here; the user supplies the rest. Trades for
                    // this plain ContractDefinition are later classified as Stock.
                    dataMissingCandidates.Add(new ContractDefinition()
                    {
                        Symbol = underlying
                    });
                }
            }

            if (dataMissingCandidates.Any())
            {
                _ImportContext.FeedbackService.MarshallToUIThread(() =>
                {
                    using (var form = new FuturesMultiplierForm())
                    {
                        // The grid binds directly to this list, so edits land in the candidate
                        // objects themselves.
                        form.DataSource = dataMissingCandidates;                      

                        // Entries are added only on OK and are keyed by ticker. On Cancel those
                        // tickers stay unresolved and their rows log "Unknown ticker". Entered
                        // values are not checked here.
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            for (int i = 0; i < dataMissingCandidates.Count; i++) result[missingTickers[i]] = dataMissingCandidates[i];
                        }
                    }
                });
            }

            return result;            
        }

        /// <summary>
        /// Takes the last instrument stored under this underlying as the reference. With a
        /// definition given, it overwrites that definition's currency and multiplier and returns
        /// the same object. Without one, it builds a new definition from the instrument's currency,
        /// underlying symbol, multiplier and exchange, leaving description and type unset. Returns
        /// null when nothing is stored.
        /// </summary>
        private ExtendedContractDefinition CheckExistingInstruments(String underlying, ExtendedContractDefinition contractDefinition)
        {
            var candidates = _ImportContext.DatabaseService.GetInstrumentsByUnderlyingSymbol(underlying);

            if (candidates.Any())
            {
                var last = candidates.Last();
                if (contractDefinition != null)
                {
                    contractDefinition.Currency = last.Currency;
                    contractDefinition.Multiplier = last.Multiplier;
                    return contractDefinition;
                }
                else
                {
                    return new ExtendedContractDefinition
                    {
                        Currency = last.Currency,
                        Symbol = last.UnderlyingSymbol,
                        Multiplier = last.Multiplier,
                        Exchange = last.Exchange,
                    };
                }
            }

            return null;
        }        
    }
}
