/*
 * Collects the trades of one position, from its opening trade until it nets back to zero, and
 * replays them to produce per-trade adjusted cost base rows. AddTrade takes its direction from the
 * first trade. It trims a trade that would cross zero down to the amount that closes the position
 * and returns the remainder for the caller to place elsewhere. GetACBElements walks the trades in
 * date order, keeping a running average cost and share count. It yields one
 * AdjustedCostBaseElement per trade, with short option and warrant positions taking a separate
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Tax
{
    public class AdjustedCostBaseGroup
    {
        private InstrumentExt instrument;
        private readonly IExchangeRateProvider exchangeRateProvider;
        private List<ExtendedTrade> trades = new List<ExtendedTrade>();
        private TradeDirection tradeDirection;
        private decimal averageCost;
        private decimal sharesHold;

        public AdjustedCostBaseGroup(IExchangeRateProvider exchangeRateProvider = null)
        {
            this.exchangeRateProvider = exchangeRateProvider;
        }

        public InstrumentExt Instrument
        {
            get { return instrument; }
            set { instrument = value; }
        }

        /// <summary>
        /// Signed quantities must sum to exactly zero, and an empty group never counts as closed.
        /// </summary>
        public bool Closed => trades.Any() && trades.Sum(e => e.Quantity) == decimal.Zero;

        public bool IsShortSale => tradeDirection == TradeDirection.Sell;

        /// <summary>
        /// Returns the shares left over when this trade crosses zero. Example: holding 100 and
        /// selling 150 adds -100 and returns 100 + (-150) = -50; the caller handles the rest.
        /// </summary>
        public decimal AddTrade(TradeExt trade)
        {
            // The first trade fixes the direction for the group's lifetime. GetACBElements relies
            // on it to tell opening trades from closing ones.
            if (!this.trades.Any())
                this.tradeDirection = trade.TradeDirection;

            var temp = this.trades.Sum(e => e.Quantity);
            // A trade is split only when it opposes the net position (product not positive) and is
            // larger than it. Trades that add to the position or only partly reduce it are kept
            // whole. On a group already netted to zero, temp is 0, so a zero-quantity entry is
            // added and all shares are returned.
            if (this.trades.Any() && (temp * trade.Shares <= decimal.Zero) && Math.Abs(temp) < Math.Abs(trade.Shares))
            {
                this.trades.Add(new ExtendedTrade(trade, decimal.MinusOne * temp, this.exchangeRateProvider));
                return temp + trade.Shares;
            }

            this.trades.Add(new ExtendedTrade(trade, trade.Shares, this.exchangeRateProvider));
            return decimal.Zero;
        }

        /// <summary>
        /// Takes the quantity as given, with no crossing check, and does not set the group's
        /// direction even when this is the first trade.
        /// </summary>
        public void AddTrade(TradeExt trade, decimal quantity)
        {
            this.trades.Add(new ExtendedTrade(trade, quantity, this.exchangeRateProvider));
        }

        public void AddSuperficialRuleOffset()
        {
        }

        public IEnumerable<AdjustedCostBaseElement> GetACBElements()
        {
            // These locals start at zero on every enumeration, so each call recomputes from the
            // full trade list.
            decimal averageCost = decimal.Zero;
            decimal sharesHold = decimal.Zero;
            // Results are produced lazily in date order, and trades with the same date keep the
            // order they were added in.
            foreach (var trade in trades.OrderBy(e => e.Trade.Date))
            {
                var shortSale = this.tradeDirection == TradeDirection.Sell;
                // Short option and warrant trades yield a row with zero ACB. Their gain is simply
                // -AmountInBase + CommissionInBase, e.g. 500 and 10 give -490.
                if (shortSale && ((trade.Trade.Instrument.Type == PriraTor.Common.InstrumentType.Warrant) ||
                    (trade.Trade.Instrument.Type == PriraTor.Common.InstrumentType.Option)))
                {
                    sharesHold = sharesHold + trade.Quantity;
                    yield return new AdjustedCostBaseElement(trade, this.exchangeRateProvider)
                        {
                            ACB = 0,
                            Shares = sharesHold,
                            CapitalGainLoss = decimal.MinusOne * trade.AmountInBase + trade.CommissionInBase,
                            ShortSale = shortSale
                        };
                    continue;
                }

                decimal capitalGainLoss = decimal.Zero;
                if (trade.Trade.TradeDirection == this.tradeDirection)
                {
                    // Weighted average cost per share, e.g. holding 100 at 10 and adding 50 with
                    // AmountInBase 600 and no commission gives (1000 + 600) / 150 = 10.67.
                    averageCost = (averageCost * sharesHold + trade.AmountInBase - trade.CommissionInBase) / (sharesHold + trade.Quantity);
                    sharesHold = sharesHold + trade.Quantity;
                }
                else
                {
                    // Average cost stays unchanged on a reducing trade. For example, average 10,
                    // quantity -50, AmountInBase -600 and no commission give -500 - (-600) = 100.
                    capitalGainLoss = averageCost * trade.Quantity - (trade.AmountInBase - trade.CommissionInBase);
                    sharesHold = sharesHold + trade.Quantity;
                }

                // OpenTrade marks trades in the group's own direction. Short groups report zero
                // ACB and zero gain on these rows.
                yield return new AdjustedCostBaseElement(trade, this.exchangeRateProvider)
                {
                    ACB = !shortSale ? averageCost * sharesHold : decimal.Zero,
                    Shares = sharesHold,
                    CapitalGainLoss = !shortSale ? capitalGainLoss : decimal.Zero,
                    ShortSale = shortSale,
                    OpenTrade = trade.Trade.TradeDirection == this.tradeDirection
                };
            }
        }
    }
}
