/*
 * Builds sample prices for a profit-and-loss curve and values every trade of a position at each
 * one. GetPnLCurve groups the trades with GetTradesByInstrument and sets the price range from
 * option strikes and share trade prices. It picks one step from GetStepSize using the lower bound,
 * then sums GetPostionValue over the kept trades at each sample. The only shared state is the
 * injected database service, which is asked again for the trade on every use. Results are yielded
 * lazily, so these lookups run only while the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.Calculation
{
    /// <summary>
    /// Calculates the profit and loss of a position, made of the underlying and its options,
    /// over a range of underlying prices.
    /// </summary>
    public class OptionsRiskCalculatorService : IOptionsRiskCalculatorService
    {
        /// <summary>
        /// Resolves a trade ID to its trade price and instrument; nothing here caches the result.
        /// </summary>
        private readonly ITradeDatabaseService _tradeDatabaseService;
        
        public OptionsRiskCalculatorService(ITradeDatabaseService tradeDatabaseService)
        {
            _tradeDatabaseService = tradeDatabaseService;
        }

        // Return size is subject to step size
        // 1. Step 20 items below min
        // 2. Step 20 items above max
        // 3. Adds the prices of the underlying trades and the strikes of the options
        public IEnumerable<OptionsRisk> GetPnLCurve(PositionExt position)
        {
            // Trades whose share sign differs from the first trade of their instrument are dropped
            // here. They then count toward neither the price range nor the profit and loss.
            var tradesByInstrument = GetTradesByInstrument(position);

            // A deferred query, so each later pass over it walks the grouped lists again.
            var prices = tradesByInstrument.Values.SelectMany(s => s);
            decimal? optionMin = null;
            decimal? optionMax = null;
            decimal? underlyingMin = null;
            decimal? underlyingMax = null;

            // find max and min curvature sample steps
            if (tradesByInstrument.Keys.Any(a => a.OptType != OptionType.NONE))
            {
                // The option range comes from instrument strikes, while the share range below
                // comes from the prices at which trades were done.
                optionMin = tradesByInstrument.Keys.Where(a => a.OptType != OptionType.NONE)
                    .Select(s => s.Strike).Min();
                optionMax = tradesByInstrument.Keys.Where(a => a.OptType != OptionType.NONE)
                    .Select(s => s.Strike).Max();
            }

            if (tradesByInstrument.Keys.Any(a => a.OptType == OptionType.NONE))
            {
                // Both the filter and the selector look up the same trade, so each share trade is
                // fetched twice per pass.
                underlyingMin = prices.Where(s => _tradeDatabaseService.GetTradeByID(s.TradeID).Instrument.OptType == OptionType.NONE)
                    .Select(s => _tradeDatabaseService.GetTradeByID(s.TradeID).Price).Min();
                underlyingMax = prices.Where(s => _tradeDatabaseService.GetTradeByID(s.TradeID).Instrument.OptType == OptionType.NONE)
                    .Select(s => _tradeDatabaseService.GetTradeByID(s.TradeID).Price).Max();
            }

            decimal step;
            decimal min;
            decimal max;

            // choose the lower extreme values
            if (underlyingMin.HasValue && optionMin.HasValue)
            {
                // The step depends only on the lower bound. With a range from 5 to 300, the step
                // is 0.1 across the whole curve, even where prices are above 200.
                min = optionMin.Value < underlyingMin.Value ? optionMin.Value : underlyingMin.Value;
                step = GetStepSize(min);
            }
            else if (underlyingMin.HasValue)
            {
                step = GetStepSize(underlyingMin.Value);
                min = underlyingMin.Value;
            }
            else if (optionMin.HasValue)
            {
                step = GetStepSize(optionMin.Value);
                min = optionMin.Value;
            }
            else
            {
                // no price range is defined
                yield break;
            }

            // choose the higher extreme values
            if (underlyingMax.HasValue && optionMax.HasValue)
                max = optionMax.Value > underlyingMax.Value ? optionMax.Value : underlyingMax.Value;
            else if (underlyingMax.HasValue)
                max = underlyingMax.Value;
            else if (optionMax.HasValue)
                max = optionMax.Value;
            else
                yield break;

            // Trade prices and strikes are seeded first so the curve passes exactly through these
            // break points, even when they fall off the grid.
            var stepSize = new List<decimal>(prices.Where(s => _tradeDatabaseService.GetTradeByID(s.TradeID).Instrument.OptType == OptionType.NONE)
                .Select(s => _tradeDatabaseService.GetTradeByID(s.TradeID).Price));
            stepSize.AddRange(prices.Where(s => _tradeDatabaseService.GetTradeByID(s.TradeID).Instrument.OptType != OptionType.NONE)
                .Select(s => _tradeDatabaseService.GetTradeByID(s.TradeID).Instrument.Strike));

            // With min 95, max 105 and step 0.5, sampling starts at 85 and stops after 115, which
            // gives 61 grid points.
            var i = min - 20*step;
            // Because this is a do-while loop, at least one point is always added.
            do
            {
                stepSize.Add(i);
                i += step;
            } while (i <= (max + 20*step));

            // Distinct removes grid points that coincide with a strike or trade price, and sorting
            // gives ascending stock prices.
            foreach (var price in stepSize.Distinct().OrderBy(s => s))
            {
                decimal val = 0;
                foreach (var item in prices)
                    val += GetPostionValue(item.Shares, price,
                        _tradeDatabaseService.GetTradeByID(item.TradeID).Price, _tradeDatabaseService.GetTradeByID(item.TradeID).Instrument);
                // The currency is taken from the position's instrument, not from each trade's
                // instrument.
                yield return new OptionsRisk { PnL = val, StockPrice = price, Currency = position.Instrument.ISOCurrencySymbol };
            }
        }

        /// <summary>
        /// Returns a map containing (instrument, trades over that instrument). 
        /// A position can be made by buying and selling instruments for the underlying
        /// </summary>
        /// <remarks>Only trades whose shares have the same sign as the first trade of the instrument are considered.</remarks>
        private Dictionary<InstrumentExt, List<IPTrade>> GetTradesByInstrument(PositionExt position)
        {
            // The comparer decides which instruments count as the same key, and therefore which
            // trades share a sign check.
            var result = new Dictionary<InstrumentExt, List<IPTrade>>(new InstrumentExtComparer());
            foreach (var trade in position.Trades)
            {
                var instrument = _tradeDatabaseService.GetTradeByID(trade.TradeID).Instrument;
                if (result.ContainsKey(instrument))
                {
                    // If the first trade bought 100 shares and a later trade sells 50, the sale
                    // fails this test and is silently left out.
                    if (Math.Sign(result[instrument].First().Shares) == Math.Sign(trade.Shares))
                        result[instrument].Add(trade);
                }
                else
                {
                    // The first trade of an instrument is always kept, and its sign becomes the
                    // reference for that instrument.
                    result[instrument] = new List<IPTrade>();
                    result[instrument].Add(trade);
                }
            }

            return result;
        }

        // Stock price <$2 : $.001 interval 	
        //  $2-$9.99 : $.10 interval 	
        //  $10-$199.99 : $.50 interval 	
        //  $200-$499.99 : $1 interval 	
        // $500 and greater : $5  interval
        private static decimal GetStepSize(decimal price)
        {
            // The checks are strict less-than, so a price of exactly 2 gets a step of 0.1 and
            // exactly 500 gets 5.
            if (price < 2)
                return .001M;

            if (price < 10)
                return 0.1M;

            if (price < 200)
                return 0.5M;

            if (price < 500)
                return 1M;

            return 5M;
        }

        /// <summary>
        /// Returns payoff through simulation
        /// </summary>
        private static decimal GetPostionValue(decimal shares, decimal price, decimal opstrike, InstrumentExt instrument)
        {
            //underlying
            if (instrument.OptType == OptionType.NONE)
                return (price - opstrike) * shares * instrument.Multiplier;

            //call
            if (instrument.OptType == OptionType.CALL)
            {
                // Below the strike, the call is worth only the premium paid, which arrives as
                // opstrike and is the trade price. With strike 100, premium 3, one share and
                // multiplier 100, price 90 gives -300 and price 110 gives (110-100-3)*100 = 700.
                if (price < instrument.Strike)
                    return -1 * opstrike * shares * instrument.Multiplier;
                else
                    return (price - instrument.Strike - opstrike) * shares * instrument.Multiplier;
            }

            //put
            return instrument.OptType == OptionType.PUT ? (price < instrument.Strike ? (instrument.Strike - opstrike - price) : -1 * opstrike) * shares * instrument.Multiplier : (price - opstrike) * shares * instrument.Multiplier;
        }
    }
}
