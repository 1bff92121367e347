/*
 * Pools the trades of all given accounts and splits them by whether their instrument names an
 * underlying symbol. Each side is grouped by instrument ID, and each instrument's trades are fed
 * in order to a chain of AdjustedCostBaseGroup objects: when one reports Closed it is kept, a
 * fresh one is started, and any remainder of the closing trade is passed into the new group.
 * Finally every kept group's ACB elements are streamed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Tax
{
    public class AdjustedCostBase
    {
        /// <summary>
        /// This enumeration offsets sales from buys and vica-versa per instrument, so that the
        /// ACB calculation is accurate
        /// </summary>
        public static IEnumerable<AdjustedCostBaseElement> CalculateAdjustedCostBase(IEnumerable<AccountExt> accounts, DateTime startDate, DateTime endDate, IExchangeRateProvider exchangeRateProvider)
        {
            // Groups in the order they were completed, instrument by instrument; this order is the
            // order of the yielded elements.
            List<AdjustedCostBaseGroup> acgroups = new List<AdjustedCostBaseGroup>();

            List<TradeExt> trades = new List<TradeExt>();
            foreach (AccountExt acc in accounts)
            {
                // Trades keep account order and then in-account order, and GroupBy preserves that
                // order within each instrument, so no date sorting happens here.
                trades.AddRange(acc.Trades);
            }
            // split trades into those belonging to an underlying instrument and those that don't need that consideration.

            var tradesWithUnderlyingInstrument = trades.Where((e) => { return !string.IsNullOrWhiteSpace(e.Instrument.UnderlyingSymbol); });
            var tradesWithoutUnderlyingInstrument = trades.Where((e) => { return string.IsNullOrWhiteSpace(e.Instrument.UnderlyingSymbol); });
            // Pass 1/2: group trades by instrument
            var instruments = tradesWithoutUnderlyingInstrument.GroupBy((e) => { return e.Instrument.ID; }).ToDictionary((e) => { return e.Key; }, (e) => { return e.ToArray(); });
            foreach (KeyValuePair<long, TradeExt[]> pair in instruments)
            {
                AdjustedCostBaseGroup acg = new AdjustedCostBaseGroup(exchangeRateProvider);
                foreach (var trade in pair.Value)
                {
                    // The returned remainder matters only when this trade closed the group.
                    var remainder = acg.AddTrade(trade);
                    if (acg.Closed)
                    {
                        acgroups.Add(acg);
                        acg = new AdjustedCostBaseGroup(exchangeRateProvider);
                        // A nonzero remainder re-enters the same trade into the new group with
                        // that amount, so one trade can contribute to two groups.
                        if (remainder != 0)
                        {
                            acg.AddTrade(trade, remainder);
                        }
                    }
                }
                // Groups closed inside the loop were already added; this adds the group still in
                // progress, such as a still-open position.
                if (!acg.Closed)
                {
                    // Add whatever is left.
                    acgroups.Add(acg);
                }
            }

            // Pass 2/2: Second level only cares about underlying asset
            var underlyingInstrumentTrades = tradesWithUnderlyingInstrument.GroupBy((e) => { return e.Instrument.UnderlyingSymbol; }).ToDictionary((e) => { return e.Key; }, (e) => { return e.ToArray(); });

            foreach (KeyValuePair<string, TradeExt[]> pair in underlyingInstrumentTrades)
            {
                var underInst = new Dictionary<long, AdjustedCostBaseGroup>();

                foreach (var trade in pair.Value)
                {
                    if (!underInst.TryGetValue(trade.Instrument.ID, out var acg))
                    {
                        acg = new AdjustedCostBaseGroup(exchangeRateProvider);
                        underInst[trade.Instrument.ID] = acg;
                    }
                }
            }


            // Trades tied to an underlying symbol are chained per own instrument ID exactly like
            // pass 1.
            foreach (KeyValuePair<long, TradeExt[]> pair in tradesWithUnderlyingInstrument.GroupBy((e) => { return e.Instrument.ID; }).ToDictionary((e) => { return e.Key; }, (e) => { return e.ToArray(); }))
            {
                AdjustedCostBaseGroup acg = new AdjustedCostBaseGroup(exchangeRateProvider);
                foreach (var trade in pair.Value)
                {
                    var remainder = acg.AddTrade(trade);
                    if (acg.Closed)
                    {
                        acgroups.Add(acg);
                        acg = new AdjustedCostBaseGroup(exchangeRateProvider);
                        if (remainder != 0)
                        {
                            acg.AddTrade(trade, remainder);
                        }
                    }
                }
                if (!acg.Closed)
                {
                    // Add whatever is left.
                    acgroups.Add(acg);
                }
            }

            // Because the method is an iterator, none of the grouping runs until the result is
            // enumerated, and enumerating it again repeats all of it.
            foreach (var group in acgroups)
            {
                foreach (var elem in group.GetACBElements())
                {
                    yield return elem;

                }
            }

        }

        public void OffsetExercisedOptions(IEnumerable<AdjustedCostBase> acbs)
        {

        }


        public void ApplySuperficialRule(IEnumerable<AdjustedCostBaseElement> acbs)
        {

            // Materialised once so the grouping below does not enumerate the source again.
            AdjustedCostBaseElement[] elems = acbs.ToArray();
            var groupedByUnderlyingSymbol = elems.GroupBy((e) => { return e.Trade.Trade.Instrument.UnderlyingSymbol; }).ToDictionary((e) => { return e.Key; }, (e) => { return e.ToArray(); });
            foreach (var kv in groupedByUnderlyingSymbol)
            {
                var openpos = kv.Value.Where((e) => { return e.OpenTrade; }).ToList();
                // Only closing elements with a capital loss (negative gain) are collected; gains
                // and zero results are excluded.
                var closepos = kv.Value.Where((e) => { return !e.OpenTrade; }).Where((e) => { return e.CapitalGainLoss < 0; }).ToList();
            }
        }

    }

}
