/*
 * Collects the trades of one position and turns them into adjusted cost base records. The first
 * trade fixes the position's direction. AddTrade accepts later trades whole until one would push
 * the signed share sum past zero. It then keeps only the closing part and returns the sum of the
 * running sum and the trade's shares. GetACBElements walks the trades in date order,
 * keeping a running average cost per share and share balance, and yields one
 * AdjustedCostBaseElement per trade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Tax
{
    public class AdjustedCostBaseGroup
    {
        private List<ExtendedTrade> _trades = new List<ExtendedTrade>();
        private InstrumentExt _instrument;
        private readonly IExchangeRateProvider _exchangeRateProvider;

        private TradeDirection _shortSale;

        public AdjustedCostBaseGroup(IExchangeRateProvider exchangeRateProvider = null)
        {
            _exchangeRateProvider = exchangeRateProvider;
        }

        public InstrumentExt Instrument
        {
            get => _instrument;
            set => _instrument = value;
        }

        /// <summary>
        /// An empty group is never closed; otherwise it is closed only when the signed quantities
        /// sum to exactly zero.
        /// </summary>
        public bool Closed
        {
            get
            {
                if (_trades.Any())
                    return _trades.Sum(e => e.Quantity) == 0;

                return false;
            }
        }

        /// <summary>
        /// _shortSale holds the direction of the group's first trade, so a group opened by a sell
        /// counts as a short position.
        /// </summary>
        public bool IsShortSale => _shortSale == TradeDirection.Sell;

        /// <summary>
        /// Adds a trade to the collection
        /// </summary>
        /// <param name="trade"></param>
        /// <returns>Difference</returns>
        public decimal AddTrade(TradeExt trade)
        {
            if (!_trades.Any())
                _shortSale = trade.TradeDirection;

            var tradesContainShares = _trades.Sum(e => e.Quantity);
            // The whole trade is taken when the group is empty, when the trade has the same sign
            // as the running sum, or when the running sum is at least as large, so the trade
            // cannot cross zero.
            if (!_trades.Any() || (tradesContainShares * trade.Shares > 0 || Math.Abs(tradesContainShares) >= Math.Abs(trade.Shares)))
            {
                _trades.Add(new ExtendedTrade(trade, trade.Shares, _exchangeRateProvider));

                return 0;
            }

            // Example: a running sum of 100 and a trade of -150 add an entry of -100, closing the
            // position, and return 100 + (-150) = -50.
            _trades.Add(new ExtendedTrade(trade, -1 * tradesContainShares, _exchangeRateProvider));

            return tradesContainShares + trade.Shares;
        }

        /// <summary>
        /// Adds a trade to the collection with custom quantity
        /// </summary>
        /// <param name="trade"></param>
        /// <param name="quantity"></param>
        public void AddTrade(TradeExt trade, decimal quantity)
        {
            // Skips the reversal check, so Closed and the balances follow whatever quantity is
            // passed.
            _trades.Add(new ExtendedTrade(trade, quantity, _exchangeRateProvider));
        }

        public void AddSuperficialRuleOffset()
        {

        }

        /// <summary>
        /// Generates a collection a ACB records based on internal destinct trades
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AdjustedCostBaseElement> GetACBElements()
        {
            // The running state restarts on every enumeration, because the method is a lazy
            // iterator that recomputes everything each time it is enumerated.
            decimal averageCostPerShare = 0;
            decimal shares = 0;

            // OrderBy is a stable sort, so trades on the same date keep the order in which they
            // were added.
            foreach (var trade in _trades.OrderBy(e => e.Trade.Date))
            {
                // Sell Short sale case
                if (_shortSale == TradeDirection.Sell && (trade.Trade.Instrument.Type == InstrumentType.CallOptions || trade.Trade.Instrument.Type == InstrumentType.PutOptions))
                {
                    shares += trade.Quantity;

                    yield return new AdjustedCostBaseElement(trade, _exchangeRateProvider)
                    {
                        ACB = 0,
                        Shares = shares,
                        CapitalGainLoss = -1 * trade.AmountInBase + trade.CommissionInBase,
                        ShortSale = _shortSale == TradeDirection.Sell
                    };

                    continue;
                }

                decimal capitalGainLoss = 0;

                if (trade.Trade.TradeDirection == _shortSale)
                {
                    // Weighted average. Example: an average of 10 on 100 shares, plus 50 shares
                    // costing 600 with 10 commission, gives (1000 + 600 - 10) / 150 = 10.6.
                    averageCostPerShare = (averageCostPerShare * shares + trade.AmountInBase - trade.CommissionInBase) / (shares+trade.Quantity);
                    shares += trade.Quantity;
                }
                else
                {
                    // A reducing trade leaves the average unchanged and books its proceeds net of
                    // commission against the average cost of its quantity.
                    capitalGainLoss = averageCostPerShare * trade.Quantity - (trade.AmountInBase - trade.CommissionInBase);
                    shares += trade.Quantity;
                }

                yield return new AdjustedCostBaseElement(trade, _exchangeRateProvider)
                {
                    ACB = _shortSale == TradeDirection.Sell ? 0 : averageCostPerShare * shares,
                    Shares = shares,
                    CapitalGainLoss = _shortSale == TradeDirection.Sell ? 0 : capitalGainLoss,
                    ShortSale = _shortSale == TradeDirection.Sell,
                    OpenTrade = trade.Trade.TradeDirection == _shortSale
                };
            }
        }
    }
}
