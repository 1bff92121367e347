/*
 * Builds realized capital-gain records from positions and adjusts them for wash sales.
 * CalculateForAPosition splits a position's trades into opening and closing lists by comparing
 * each trade's direction with the first trade's. It then consumes both lists first-in-first-out,
 * yielding one CapitalGain per matched slice with quantity and commissions prorated.
 * CalculateForPositions runs this lazily over many positions with one shared
 * TradePTradeWorkingContext and keeps gains closed inside a date window. WashSaleAdjustment
 * changes those same objects in place, so pass it a materialized collection; a lazy sequence would
 * build fresh objects and drop the adjustments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PriraTor.ServiceModel;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// One matched slice of an opening and a closing trade. All money values are derived on demand
    /// from the stored prices, rates and the mutable wash-sale adjustment.
    /// </summary>
    public class CapitalGain
    {
        private readonly Instrument instrument;
        /// <summary>
        /// Dates of the opening (entry) and closing (exit) trades in trade order, whatever the
        /// direction; DateAcquired and DateSold map them to buy and sell.
        /// </summary>
        private DateTime entryDate;
        private DateTime exitDate;
        /// <summary>
        /// Per-unit prices in the trade currency, scaled by instrument.Multiplier and the matching
        /// exchange rate whenever a value is computed.
        /// </summary>
        private decimal entryPrice;
        private decimal exitPrice;
        /// <summary>
        /// Signed quantity taken from the opening side: positive for long slices and negative for
        /// short ones, which is why short formulas multiply it by -1.
        /// </summary>
        private decimal quantity;
        /// <summary>
        /// Commissions in the trade currency, already prorated to this slice's quantity by
        /// CalculateForAPosition.
        /// </summary>
        private decimal entryCommission;
        private decimal exitCommission;
        private decimal entryExchangeRate;
        private decimal exitExchangeRate;
        private string washSaleDescription = string.Empty;
        private Position.PositionDirection direction = Position.PositionDirection.Long;
        /// <summary>
        /// Added into CostBasis; wash-sale matching pushes it negative on a loss and positive on
        /// the replacement gain.
        /// </summary>
        private decimal washSaleAdjustment;
        private string exchange = string.Empty;
        /// <summary>
        /// Set when a loss finds no replacement trade inside the 30-day window.
        /// </summary>
        private bool washSaleAdjusted;
        /// <summary>
        /// Quantity of this gain, in the units GetQuantityAdjusted returns, already claimed as a
        /// replacement by earlier losses, so later losses can only claim the rest.
        /// </summary>
        private decimal adjusted;

        public CapitalGain(
            Instrument instrument,
            DateTime entryDate,
            DateTime exitDate,
            decimal entryPrice,
            decimal exitPrice,
            decimal quantity,
            decimal entryCommission,
            decimal exitCommission,
            decimal entryExchangeRate,
            decimal exitExchangeRate,
            Position.PositionDirection direction,
            string exchange)
        {
            this.instrument = instrument;
            this.entryDate = entryDate;
            this.exitDate = exitDate;
            this.entryPrice = entryPrice;
            this.exitPrice = exitPrice;
            this.quantity = quantity;
            this.entryCommission = entryCommission;
            this.exitCommission = exitCommission;
            this.entryExchangeRate = entryExchangeRate;
            this.exitExchangeRate = exitExchangeRate;
            this.direction = direction;
            this.exchange = exchange;
        }

        public Position.PositionDirection Direction => direction;

        /// <summary>
        /// For a short slice, the closing buy counts as the acquisition and the opening sale as the
        /// sale, so the two dates swap.
        /// </summary>
        public DateTime DateAcquired
        {
            get
            {
                if (direction == Position.PositionDirection.Long)
                {
                    return entryDate;
                }
                return exitDate;
            }
        }

        public DateTime DateSold
        {
            get
            {
                if (direction == Position.PositionDirection.Long)
                {
                    return exitDate;
                }
                return entryDate;
            }
        }

        public decimal EntryPrice => entryPrice;

        public decimal ExitPrice => exitPrice;

        public decimal Quantity => quantity;

        /// <summary>
        /// Converted to base currency; the InOriginal variants stay in trade currency for the
        /// remaining-commission bookkeeping in CalculateForAPosition.
        /// </summary>
        public decimal EntryCommission => entryCommission * entryExchangeRate;

        public decimal EntryCommissionInOriginal => entryCommission;

        public decimal ExitCommission => exitCommission * exitExchangeRate;

        public decimal ExitCommissionInOriginal => exitCommission;

        public decimal EntryExchangeRate => entryExchangeRate;

        public decimal ExitExchangeRate => exitExchangeRate;

        public decimal WashSaleAdjusment
        {
            get
            {
                return washSaleAdjustment;
            }
            set
            {
                washSaleAdjustment = value;
            }
        }

        public string WashSaleDescription
        {
            get
            {
                return washSaleDescription;
            }
            set
            {
                washSaleDescription = value;
            }
        }

        public string Description
        {
            get
            {
                decimal q;
                StringBuilder des = new StringBuilder();
                // G29 prints the absolute quantity without trailing decimal zeros, so a short
                // quantity of -100.00 gives "100 (S) " followed by the ticker.
                des.Append((q = Math.Abs(Quantity)).ToString("G29"));
                des.Append(" (");
                if (direction == Position.PositionDirection.Long)
                {
                    des.Append('L');
                } else
                {
                    des.Append('S');
                }

                des.Append(')');
                des.Append(' ');
                des.Append(instrument.Ticker);
                return des.ToString();
            }
        }

        public string DescriptionWithLS
        {
            get
            {
                StringBuilder des = new StringBuilder();
                des.Append(instrument.Description);
                des.Append(" (");
                if (direction == Position.PositionDirection.Long)
                {
                    des.Append('L');
                }
                else
                {
                    des.Append('S');
                }

                des.Append(')');
                return des.ToString();
            }
        }

        public string Ticker => instrument.Ticker;

        public string Exchange => exchange;

        /// <summary>
        /// Commissions are taken as absolute values. Example: long 100 units, multiplier 1, entry
        /// 10, rate 1, commissions 1 and 1 gives 1 + 1 + 1000 + 0 = 1002. For shorts the negated
        /// quantity turns the cover cost positive.
        /// </summary>
        public decimal CostBasis
        {
            get
            {
                if (direction == Position.PositionDirection.Long)
                {
                    return Math.Abs(EntryCommission) + Math.Abs(ExitCommission) + (Quantity * instrument.Multiplier * entryPrice * EntryExchangeRate) + WashSaleAdjusment;
                }
                return Math.Abs(EntryCommission) + Math.Abs(ExitCommission) + ((-1) * Quantity * instrument.Multiplier * exitPrice * ExitExchangeRate) + WashSaleAdjusment;
            }
        }

        /// <summary>
        /// Commission of the buying side in base currency (the opening trade for longs, the cover
        /// for shorts); unlike CostBasis it keeps the commission's sign.
        /// </summary>
        public decimal BuyingCommission
        {
            get
            {
                if (direction == Position.PositionDirection.Long)
                {
                    return entryCommission * entryExchangeRate;
                }
                return exitCommission * exitExchangeRate;
            }
        }

        public decimal SellingCommission
        {
            get
            {
                if (direction == Position.PositionDirection.Long)
                {
                    return exitCommission * exitExchangeRate;
                }
                return entryCommission * entryExchangeRate;
            }
        }

        /// <summary>
        /// Long-term only when the exit falls strictly after the entry date plus one calendar year;
        /// exactly one year to the tick is short-term. It uses trade order, not DateAcquired.
        /// </summary>
        public bool LongTerm
        {
            get
            {
                TimeSpan holdingTime = exitDate - entryDate.AddYears(1);
                
                return holdingTime.Ticks > 0;
            }
        }

        /// <summary>
        /// For shorts the proceeds come from the opening sale: a quantity of -100 at 12 with
        /// multiplier 1 and rate 1 gives 1200.
        /// </summary>
        public decimal SalesPrice
        {
            get
            {
                if (direction == Position.PositionDirection.Long)
                {
                    return Quantity * instrument.Multiplier * exitPrice * ExitExchangeRate;
                }
                return (-1) * Quantity * instrument.Multiplier * entryPrice * EntryExchangeRate;
            }
        }

        /// <summary>
        /// Returned with the opposite sign to SalesPrice: long 100 at 10 gives -1000, and for
        /// shorts the negative quantity makes the cover value negative too.
        /// </summary>
        public decimal BuyingPrice
        {
            get
            {
                if (direction == Position.PositionDirection.Long)
                {
                    return (-1) * Quantity * instrument.Multiplier * entryPrice * EntryExchangeRate;
                }
                return Quantity * instrument.Multiplier * exitPrice * ExitExchangeRate;
            }
        }
        
        /// <summary>
        /// Subtracts the buying and selling commissions from GainOrLoss, whose CostBasis already
        /// includes their absolute values.
        /// </summary>
        public decimal GainOrLossWithoutCommission
        {
            get
            {
                return GainOrLoss - BuyingCommission - SellingCommission;
            }
        }

        /// <summary>
        /// Continuing the CostBasis example with an exit at 12, this gives 1200 - 1002 = 198. Any
        /// wash-sale adjustment moves the result one for one.
        /// </summary>
        public decimal GainOrLoss => SalesPrice - CostBasis;

        /// <summary>
        /// Calculates the trade gain or loss (sells only) for a set of positions, keeping those whose exit date lies
        /// strictly between the start and end dates.  If some shares in a complex position are still open,
        /// only sells on shares that are closed will be included in the calculation
        /// </summary>
        /// <returns>Trade gain or loss (sells only)</returns>
        public static IEnumerable<CapitalGain> CalculateForPositions(
            IEnumerable<Position> positions,
            DateTime startDate,
            DateTime endDate)
        {
            // A single working context serves every position, so trade lookups share whatever
            // state it holds.
            var twc = new TradePTradeWorkingContext();

            foreach (var thePosition in positions)
            {
                var capitalGains = CalculateForAPosition(thePosition, twc);

                foreach (var currentGain in capitalGains)
                {
                    // Both bounds are exclusive and test the closing trade's date for both
                    // directions, not DateSold.
                    if (currentGain.exitDate < endDate &&
                        currentGain.exitDate > startDate)
                    {
                        yield return currentGain;
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the trade gain or loss (sells only) given a position.
        /// </summary>
        /// <returns>Trade gain or loss (sells only)</returns>
        public static IEnumerable<CapitalGain> CalculateForAPosition(Position position, TradePTradeWorkingContext twc)
        {
            List<TransactionDetails> buyList = new List<TransactionDetails>();

            List<TransactionDetails> buyCoverList = new List<TransactionDetails>();

            Instrument targetInstrument = position.Instrument;

            Trade onlyTrade = null;
            // Runs only when the caller starts enumerating. Each PTrade can carry only part of a
            // trade's shares.
            foreach (PTrade trade in position.Trades)
            {
                Trade t = twc.GetTradeByID(trade.TradeID);
                // The first trade fixes the opening direction: trades in the same direction become
                // opening lots, opposite ones become closings.
                if (onlyTrade == null)
                {
                    onlyTrade = t;
                }

                // Prorates the trade commission to this PTrade's share. For example, 30 of a
                // 100-share trade with commission 5 gives 1.5.
                TransactionDetails td = new TransactionDetails(
                    t.Date,
                    trade.Shares,
                    t.Price,
                    targetInstrument.Multiplier,
                    t.ExchangeRateToBase,
                    t.Commission * Math.Abs(trade.Shares / t.Shares),
                    t.Exchange);

                if (onlyTrade.TradeDirection == t.TradeDirection)
                {
                    buyList.Add(td);
                }
                else
                {
                    buyCoverList.Add(td);
                }
            }
            
            // A position with no closing trades yields nothing.
            if (buyCoverList.Count == 0)
            {
                yield break;
            }

            // Matches closings against openings first-in-first-out in the order of
            // position.Trades. The TransactionDetails quantities and commissions are reduced as
            // slices are consumed.
            while (buyCoverList.Count > 0)
            {
                TransactionDetails currentBuySell = buyCoverList[0];
                while (true)
                {
                    // Expects the opening lots to cover every closing quantity, since buyList[0]
                    // is read without a count check.
                    TransactionDetails currentBuy = buyList[0];
                    // Exact match: the whole lot closes and the lot is removed.
                    if (Math.Abs(currentBuySell.Quantity) == Math.Abs(currentBuy.Quantity))
                    {
                        var capitalGain = new CapitalGain(
                            targetInstrument,
                            currentBuy.Date,
                            currentBuySell.Date,
                            currentBuy.Price,
                            currentBuySell.Price,
                            currentBuy.Quantity,
                            currentBuy.Commission,
                            currentBuySell.Commission,
                            currentBuy.ExchangeRate,
                            currentBuySell.ExchangeRate,
                            position.LongOrShort,
                            currentBuySell.Exchange);

                        yield return capitalGain;

                        buyList.Remove(currentBuy);
                        currentBuySell.Quantity = 0;
                    }
                    else if (Math.Abs(currentBuySell.Quantity) < Math.Abs(currentBuy.Quantity))
                    {
                        // Closing is smaller than the lot. Closing -40 against 100 with lot
                        // commission 10 yields a slice of 40 carrying 40/100*10 = 4 of that
                        // commission.
                        var capitalGain = new CapitalGain(
                            targetInstrument,
                            currentBuy.Date,
                            currentBuySell.Date,
                            currentBuy.Price,
                            currentBuySell.Price,
                            (-1) * currentBuySell.Quantity,
                            ((-1) * currentBuySell.Quantity) / currentBuy.Quantity * currentBuy.Commission,
                            currentBuySell.Commission,
                            currentBuy.ExchangeRate,
                            currentBuySell.ExchangeRate,
                            position.LongOrShort,
                            currentBuySell.Exchange);

                        yield return capitalGain;

                        // Adding the negative closing quantity leaves 60 open with commission 6
                        // for the next closing.
                        currentBuy.Quantity = currentBuy.Quantity - currentBuySell.Quantity * (-1);
                        currentBuy.Commission = currentBuy.Commission - capitalGain.EntryCommissionInOriginal;
                        currentBuySell.Quantity = 0;
                    }
                    else if (Math.Abs(currentBuySell.Quantity) > Math.Abs(currentBuy.Quantity))
                    {
                        // Closing is larger than the lot. Closing -150 against 100 with closing
                        // commission 9 yields 100 carrying (-100)/(-150)*9 = 6 of that commission.
                        var capitalGain = new CapitalGain(
                            targetInstrument,
                            currentBuy.Date,
                            currentBuySell.Date,
                            currentBuy.Price,
                            currentBuySell.Price,
                            currentBuy.Quantity,
                            currentBuy.Commission,
                            ((-1) * currentBuy.Quantity) / currentBuySell.Quantity * currentBuySell.Commission,
                            currentBuy.ExchangeRate,
                            currentBuySell.ExchangeRate,
                            position.LongOrShort,
                            currentBuySell.Exchange);

                        yield return capitalGain;

                        // Leaves -50 and commission 3 of the closing to match against the next
                        // lot.
                        currentBuySell.Quantity = currentBuySell.Quantity - currentBuy.Quantity * (-1);
                        currentBuySell.Commission = currentBuySell.Commission - capitalGain.ExitCommissionInOriginal;
                        buyList.Remove(currentBuy);
                    }

                    // Zero means the closing is fully matched; otherwise the inner loop moves on
                    // to the next opening lot.
                    if (currentBuySell.Quantity == 0)
                    {
                        break;
                    }
                }

                buyCoverList.Remove(currentBuySell);
            }
        }

        /// <summary>
        /// Applies wash sale adjustments to a list of capital gains.
        /// </summary>
        /// <param name="capitalGains">Capital gains to be adjusted</param>
        public static void WashSaleAdjustment(IEnumerable<CapitalGain> capitalGains)
        {
            // Grouping by underlying symbol lets options and the stock of the same underlying act
            // as each other's replacements.
            var groupedGains = capitalGains.GroupBy(cg => cg.instrument.UnderlyingSymbol).ToDictionary(g => g.Key, g => g.ToList());

            foreach (string ticker in groupedGains.Keys)
            {
                WashSaleAdjustmentForTicker(groupedGains[ticker]);
            }
        }

        private static void WashSaleAdjustmentForTicker(IEnumerable<CapitalGain> capitalGains)
        {
            List<CapitalGain> sorted = capitalGains.ToList();
            sorted.Sort((x, y) => x.entryDate.CompareTo(y.entryDate));
            List<CapitalGain> sortedByExit = capitalGains.ToList();
            // Losses are processed in exit order, and earlier adjustments change GainOrLoss for
            // later ones, so this order affects results.
            sortedByExit.Sort((x, y) => x.exitDate.CompareTo(y.exitDate));

            foreach (var currentGain in sortedByExit)
            {
                // GainOrLoss includes adjustments already applied, so a gain pushed below zero as
                // an earlier replacement is treated as a loss here.
                if (currentGain.GainOrLoss < 0)
                {
                    // Replacements are other slices of the same direction that close later than
                    // the loss and open within 30 whole days of its exit, before or after.
                    // TimeSpan.Days truncates partial days.
                    var others = sorted.Where(g 
                        => !object.ReferenceEquals(g, currentGain) 
                        && Math.Abs((currentGain.exitDate - g.entryDate).Days) <= 30 
                        && g.Direction == currentGain.Direction
                        && currentGain.exitDate < g.exitDate);
                    // The query is deferred and runs once for Count and again for ToArray.
                    if (others.Count() == 0)
                    {
                        currentGain.washSaleAdjusted = true;
                    }
                    else
                    {
                        ApplyWashSaleAdjusment(currentGain, others.ToArray());
                    }
                }
            }
        }

        private static void ApplyWashSaleAdjusment(CapitalGain loss, params CapitalGain[] gains)
        {
            // The loss quantity still to be matched, in share units for options.
            decimal totalToBeAdjusted = GetQuantityAdjusted(loss);

            foreach (var cg in gains)
            {
                // Only the part of a replacement not claimed by earlier losses is available.
                decimal qty = GetQuantityAdjusted(cg) - cg.adjusted;

                if (qty >= totalToBeAdjusted)
                {
                    // The replacement covers the rest, so the entire remaining loss moves.
                    // Example: a loss of -50 raises the replacement's basis by 50 and lowers the
                    // loss's basis by 50, making the loss zero.
                    decimal adjust = loss.GainOrLoss;
                    cg.washSaleAdjustment = cg.washSaleAdjustment - adjust;
                    loss.washSaleAdjustment = loss.WashSaleAdjusment + adjust;
                    cg.adjusted = cg.adjusted + totalToBeAdjusted;
                    totalToBeAdjusted = 0;
                }
                else
                {
                    // Partial coverage moves a proportional share. With a remaining loss of -50
                    // over 100 units and 40 available, -20 moves and -30 is left over 60 units.
                    // The loss's GainOrLoss shrinks as it goes, so the ratio always applies to
                    // what remains.
                    decimal adjust = loss.GainOrLoss * qty / totalToBeAdjusted;
                    cg.washSaleAdjustment = cg.washSaleAdjustment - adjust;
                    loss.washSaleAdjustment = loss.WashSaleAdjusment + adjust;
                    cg.adjusted = cg.adjusted + qty;
                    totalToBeAdjusted = totalToBeAdjusted - qty;
                }

                if (totalToBeAdjusted == 0)
                {
                    break;
                }
            }
        }

        private static decimal GetQuantityAdjusted(CapitalGain cg)
        {
            // Options are scaled by the multiplier, so 2 contracts at 100 count as 200 and compare
            // with share quantities.
            var quantityAdjusted = cg.Quantity;
            if (cg.instrument.Type == Instrument.InstrumentType.Option)
            {
                quantityAdjusted = cg.Quantity * cg.instrument.Multiplier;
            }

            return Math.Abs(quantityAdjusted);
        }

        /// <summary>
        /// Working copy of one trade's share of a position. Quantity and Commission are mutable so
        /// the matching loop can consume them piece by piece.
        /// </summary>
        private sealed class TransactionDetails
        {
            private DateTime date;
            private decimal quantity;
            private decimal price;
            private decimal multiplier;
            private decimal exchangeRate;
            private string exchange;
            private decimal commission;

            public TransactionDetails(DateTime date, decimal quantity, decimal price, decimal multiplier, decimal exchangeRate)
            {
                // The shorter constructor leaves the commission at zero and the exchange null.
                Commission = 0;
                this.date = date;
                this.quantity = quantity;
                this.price = price;
                this.multiplier = multiplier;
                this.exchangeRate = exchangeRate;
            }

            public TransactionDetails(DateTime date, decimal quantity, decimal price, decimal multiplier, decimal exchangeRate, decimal commission, string exchange)
                : this(date, quantity, price, multiplier, exchangeRate)
            {
                Commission = commission;
                this.exchange = exchange;
            }

            public DateTime Date => date;

            public decimal Quantity
            {
                get
                {
                    return quantity;
                }
                set
                {
                    quantity = value;
                }
            }

            public decimal Value => price * quantity * multiplier;

            public decimal ValueInBase => Value * exchangeRate;

            public decimal Price => price;

            public decimal Commission
            {
                get
                {
                    return commission;
                }
                set
                {
                    commission = value;
                }
            }

            public decimal CommissionInBase => Commission * ExchangeRate;

            public decimal ExchangeRate => exchangeRate;

            public string Exchange => exchange;
        }
    }
}
