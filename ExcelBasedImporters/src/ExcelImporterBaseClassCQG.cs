/*
 * Maps the symbols in an imported table to contract definitions that carry a multiplier and
 * currency. PrecheckContracts loads the known contracts once into the shared _Contracts
 * dictionary. It then cleans each symbol with CleanupTicker, cuts a futures code down to its
 * underlying with the two futures regexes, and looks the underlying up. Contracts that lack data
 * are filled from stored instruments through CheckExistingInstruments where possible. The rest are
 * shown in a dialog on the UI thread and enter the result only if the user confirms.
 */
using ExcelBasedImporters.Multicharts;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using PriraTor.Common;
using System.Windows.Forms;

namespace ExcelBasedImporters
{
    public abstract class ExcelImporterBaseClassCQG : ExcelImporterBaseClass
    {
        /// <summary>
        /// Splits a futures code into underlying, month letter and two-digit year; for example
        /// ESZ24 gives underlying ES, month Z and year 24. This form is tried before the one-digit
        /// form below.
        /// </summary>
        protected static readonly Regex FuturesPattern = new Regex("(?<underlying>.*)(?<month>[F|G|H|J|K|M|N|Q|U|V|X|Z]{1})(?<year>\\d{2})");
        /// <summary>
        /// Fallback for a one-digit year, so ESZ4 gives underlying ES.
        /// </summary>
        protected static readonly Regex FuturesPattern1 = new Regex("(?<underlying>.*)(?<month>[F|G|H|J|K|M|N|Q|U|V|X|Z]{1})(?<year>\\d{1})");
        /// <summary>
        /// The greedy prefix makes ticker the text after the last dot, once at least two dots are
        /// present, so X.Y.ESZ24 yields ESZ24; symbols with fewer than two dots do not match.
        /// </summary>
        protected static readonly Regex TickerPattern = new Regex(".*\\..*\\.(?<ticker>.*)");

        /// <summary>
        /// Contracts by symbol, loaded on the first PrecheckContracts call and reused by later
        /// calls on this instance.
        /// </summary>
        protected Dictionary<string, ExtendedContractDefinition> _Contracts;

        protected Dictionary<string, ContractDefinition> PrecheckContracts(DataTable table, string symbolColumnName)
        {
            if (_Contracts == null)
            {
                // Grouping by symbol keeps only the first definition of a repeated symbol, so
                // ToDictionary never sees a duplicate key.
                _Contracts = ExtendedContractDefinition.LoadContracts().GroupBy(x => x.Symbol).ToDictionary(x => x.Key, y => y.ToArray().First());
            }

            var result = new Dictionary<string, ContractDefinition>();

            // Each distinct raw symbol is handled once, but the result is keyed by the cleaned
            // name, so two raw symbols that clean to the same name share one entry.
            var inputNames = table.Rows.Cast<DataRow>().Select(x => System.Convert.ToString(x[symbolColumnName])).Distinct().ToArray();

            var dataMissingCandidates = new List<ContractDefinition>();
            var missingByName = new Dictionary<string, ContractDefinition>();
            foreach (var name in inputNames.Select(x => CleanupTicker(x)))
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    var underlying = name;
                    var m = FuturesPattern.Match(name);
                    if (!m.Success)
                    {
                        m = FuturesPattern1.Match(name);
                    }
                    // When neither pattern matches, the whole cleaned name is used as the
                    // underlying.
                    if (m.Success)
                    {
                        underlying = m.Groups["underlying"].Value;
                    }

                    if (_Contracts.ContainsKey(underlying))
                    {
                        var contract = _Contracts[underlying];
                        // A known contract is accepted directly only when it has both a multiplier
                        // and a currency; otherwise it goes to the instrument lookup and then to
                        // the dialog.
                        if (!contract.Multiplier.HasValue || string.IsNullOrWhiteSpace(contract.Currency))
                        {
                            var instrumentsMatched = CheckExistingInstruments(underlying, contract);
                            if (instrumentsMatched != null)
                            {
                                result[name] = instrumentsMatched;
                                continue;
                            }
                            dataMissingCandidates.Add(contract);
                            missingByName[name] = contract;
                        }
                        else
                        {
                            result[name] = contract;
                        }
                    }
                    else
                    {
                        // For an unknown underlying, a stored instrument supplies a complete
                        // definition; failing that, a bare definition holding only the symbol is
                        // queued for the user to complete.
                        var instrumentsMatched = CheckExistingInstruments(underlying, null);
                        if (instrumentsMatched != null)
                        {
                            result[name] = instrumentsMatched;
                            continue;
                        }

                        var candidate = new ContractDefinition() { Symbol = underlying };
                        dataMissingCandidates.Add(candidate);
                        missingByName[name] = candidate;
                    }
                }
            }

            if (dataMissingCandidates.Any())
            {
                // Queued names stay out of the result unless the dialog closes with OK, so a
                // cancelled dialog leaves them unmapped.
                _ImportContext.FeedbackService.MarshallToUIThread(() =>
                {
                    using (var dialog = new FuturesMultiplierForm())
                    {
                        dialog.DataSource = dataMissingCandidates;
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // These are keyed by the cleaned name, like the other entries.
                            foreach (var kv in missingByName) { result[kv.Key] = kv.Value; }
                        }
                    }
                });
            }

            return result;
        }

        protected ExtendedContractDefinition CheckExistingInstruments(string underlying, ExtendedContractDefinition contractDefinition)
        {
            // When several instruments share the underlying, the last one returned supplies the
            // values.
            var instruments = _ImportContext.DatabaseService.GetInstrumentsByUnderlyingSymbol(underlying);
            if (instruments.Any())
            {
                var instrument = instruments.Last();
                // When a contract is passed in, the instrument's currency and multiplier are
                // copied into it and null is returned, so the caller still queues it for the
                // dialog, now prefilled.
                if (contractDefinition != null)
                {
                    contractDefinition.Currency = instrument.Currency;
                    contractDefinition.Multiplier = instrument.Multiplier;
                }
                else
                {
                    return new ExtendedContractDefinition()
                    {
                        Currency = instrument.Currency,
                        Symbol = instrument.UnderlyingSymbol,
                        Multiplier = instrument.Multiplier,
                        Exchange = instrument.Exchange
                    };
                }
            }

            return null;
        }

        protected virtual string CleanupTicker(string symbol)
        {
            var m = TickerPattern.Match(symbol);
            if (m.Success)
            {
                return m.Groups["ticker"].Value;
            }
            return symbol;
        }
    }
}
