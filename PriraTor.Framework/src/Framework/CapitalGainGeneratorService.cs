/*
 * Computes realized capital gains for positions by pairing their trades, and separately applies
 * wash-sale adjustments to finished gains. CalculateForPositions walks each position,
 * CalculateForAPosition loads each trade from the database service and splits it into
 * per-instrument runs that last until quantities net to zero, and CalculateForState pairs the two
 * sides of each run into CapitalGain objects. WashSaleAdjustment groups gains by underlying symbol
 * and shifts losses onto later same-direction gains, changing the objects in place. The gain
 * calculators are iterators, so database reads and matching happen only while the result is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using Enums = PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Tax;

namespace PriraTor.Framework
{
    internal sealed class CapitalGainGeneratorService : ICapitalGainGeneratorService
    {
        /// <summary>
        /// Supplies the full trade record; CalculateForAPosition uses only TradeID and Shares from
        /// each position trade entry and reads everything else from here.
        /// </summary>
        private readonly ITradeDatabaseService _tradeDatabaseService;

        public CapitalGainGeneratorService(ITradeDatabaseService database)
        {
            _tradeDatabaseService = database;
        }

        /// <summary>
        /// calculating gains and losses of positions using their trades
        /// </summary>
        public IEnumerable<CapitalGain> CalculateForPositions(ICapitalGainsConfiguration configuration,
            IEnumerable<PositionExt> positions,
            DateTime fromDate, DateTime toDate,
            IExchangeRateProvider exchangeRateProvider = null)
        {
            // Nothing here runs until enumeration; each new enumeration reloads trades and creates
            // new CapitalGain objects.
            foreach (PositionExt position in positions)
            {
                // Matching covers all of the position's trades, and the date filter is applied
                // only afterwards, so trades outside the window still consume quantity.
                IEnumerable<CapitalGain> capitalGains = CalculateForAPosition(configuration, position, exchangeRateProvider);
                foreach (CapitalGain capitalGain in capitalGains)
                {
                    // Only gains whose OpenDate lies between fromDate and toDate are
                    // returned. Gains on either boundary are included.
                    if (capitalGain.OpenDate >= fromDate && capitalGain.OpenDate <= toDate)
                        yield return capitalGain;
                }
            }
        }

        /// <summary>
        /// One trade's share of a position. Its quantity and commission are mutable because partial
        /// matches in CalculateForState shrink them to the unmatched remainder.
        /// </summary>
        private sealed class SingleItemDataHolder
        {
            private DateTime date;
            private decimal quantity;
            private decimal openCost;
            private decimal multiplier;
            private decimal exchangeRate;
            private string exchangeName;
            private decimal commission;
            private bool openDirection;

            /// <summary>
            /// Commission is zeroed here and then overwritten by the public constructor;
            /// exchangeName and the direction flag keep their defaults until set.
            /// </summary>
            private SingleItemDataHolder(DateTime date, decimal quantity, decimal openCost, decimal multiplier, decimal exchangeRate)
            {
                SetCommission(0);

                this.date = date;
                this.quantity = quantity;
                this.openCost = openCost;
                this.multiplier = multiplier;
                this.exchangeRate = exchangeRate;
            }

            public SingleItemDataHolder(DateTime date, decimal quantity, decimal openCost, decimal multiplier, decimal exchangeRate, decimal commission, string exchangeName) :
                this(date, quantity, openCost, multiplier, exchangeRate)
            {
                SetCommission(commission);
                this.exchangeName = exchangeName;
            }

            public DateTime GetDate()
            {
                return date;
            }

            public decimal GetQuantity()
            {
                return quantity;
            }

            public void SetQuantity(decimal quantity)
            {
                this.quantity = quantity;
            }

            public decimal GetOpenCost()
            {
                // Price times current quantity times multiplier, e.g. price 2.5, quantity 100,
                // multiplier 10 gives 2500; the sign follows the quantity and the value shrinks
                // after partial matches.
                return openCost * quantity * multiplier;
            }

            public decimal GetOpenCostInBase()
            {
                return GetOpenCost() * exchangeRate;
            }

            /// <summary>
            /// Returns the raw per-unit price given to the constructor, not scaled by quantity or
            /// multiplier.
            /// </summary>
            public decimal GetOpenCostInOriginal()
            {
                return openCost;
            }

            public decimal GetExchangeRate()
            {
                return exchangeRate;
            }

            public string GetExchangeName()
            {
                return exchangeName;
            }

            public void SetCommission(decimal commission)
            {
                this.commission = commission;
            }

            public decimal GetCommission()
            {
                return commission;
            }

            public decimal GetCommissionInBase()
            {
                // The commission is converted with the same rate as the cost, the trade's own rate
                // or the provider's override.
                return GetCommission() * GetExchangeRate();
            }

            /// <summary>
            /// True for trades in the same direction as the first trade of their run; only the
            /// average-cost branch reads it.
            /// </summary>
            public bool IsOpenPosition()
            {
                return openDirection;
            }

            public void SetIsOpenPosition(bool flag)
            {
                openDirection = flag;
            }
        }

        /// <summary>
        /// One run of trades for a single instrument. Despite the names, closePosition holds trades
        /// in the run's own direction and openPosition holds the opposite-direction trades.
        /// </summary>
        private sealed class States
        {
            public List<SingleItemDataHolder> closePosition = new List<SingleItemDataHolder>();
            public List<SingleItemDataHolder> openPosition = new List<SingleItemDataHolder>();
            private Enums.TradeDirection openDirection;
            private InstrumentExt positionInstrument;

            public Enums.TradeDirection positionOpenDirection()
            {
                return openDirection;
            }

            public void setDirection(Enums.TradeDirection direction)
            {
                openDirection = direction;
            }

            public InstrumentExt positionInstrume()
            {
                return positionInstrument;
            }

            public void setInstrument(InstrumentExt instrument)
            {
                positionInstrument = instrument;
            }

            /// <summary>
            /// Any trade direction other than long_ or short_ maps to Unknown.
            /// </summary>
            public PositionDirection positionDirection()
            {
                if (positionOpenDirection() == Enums.TradeDirection.long_)
                    return PositionDirection.Long;
                if (positionOpenDirection() == Enums.TradeDirection.short_)
                    return PositionDirection.Short;
                return PositionDirection.Unknown;
            }
        }

        public IEnumerable<CapitalGain> CalculateForAPosition(ICapitalGainsConfiguration configuration, PositionExt position, IExchangeRateProvider exchangeRateProvider)
        {
            // Keyed by instrument ID; each list holds successive runs, and a new run starts only
            // when every earlier run has netted to zero.
            var statesMap = new Dictionary<long, List<States>>();
            
            foreach (var trade in position.Trades)
            {
                // One database lookup per trade, repeated on every enumeration.
                var curTrade = _tradeDatabaseService.GetTradeByID(trade.TradeID);

                if (!statesMap.ContainsKey(curTrade.Instrument.ID))
                {
                    statesMap[curTrade.Instrument.ID] = new List<States>();
                }

                States curSingleMergeHolder;
                // A run counts as flat when its signed quantities sum to zero, e.g. +100 then
                // -100; if all runs are flat, the trade starts a new run, otherwise it joins the
                // first non-flat one.
                if(!statesMap[curTrade.Instrument.ID].Any(s => s.closePosition.Sum(h => h.GetQuantity()) + s.openPosition.Sum(h => h.GetQuantity()) != decimal.Zero))
                {
                    curSingleMergeHolder = new States();
                    statesMap[curTrade.Instrument.ID].Add(curSingleMergeHolder);
                    // The first trade of a run fixes the run's direction, which decides how every
                    // later trade in it is routed.
                    curSingleMergeHolder.setDirection(curTrade.TradeDirection);
                    curSingleMergeHolder.setInstrument(curTrade.Instrument);
                }
                else
                {
                    curSingleMergeHolder = statesMap[curTrade.Instrument.ID].First(s => s.closePosition.Sum(h => h.GetQuantity()) + s.openPosition.Sum(h => h.GetQuantity()) != decimal.Zero);
                }


                // The trade's own rate applies unless a provider is given and returns a value for
                // the instrument's currency on the trade date.
                var exchangeRate = curTrade.ExchangeRateToBase;
                if (exchangeRateProvider != null)
                {
                    decimal? customRate = exchangeRateProvider.GetRate(curTrade.Instrument.ISOCurrencySymbol, curTrade.Date);
                    if (customRate.HasValue)
                        exchangeRate = customRate.Value;
                }

                // The date is shifted by the configuration's offset for that date. Commission is
                // pro-rated to the position's share of the trade, e.g. commission 10 on a
                // 200-share trade, of which the position holds 50, gives 2.5.
                SingleItemDataHolder holder = new SingleItemDataHolder(curTrade.Date + configuration.Offset(curTrade.Date), trade.Shares, curTrade.Price, curTrade.Instrument.Multiplier,
                    exchangeRate, curTrade.Commission * Math.Abs(trade.Shares / curTrade.Shares), curTrade.Exchange);

                // Same-direction trades go to closePosition with the flag set; opposite-direction
                // trades go to openPosition with it cleared.
                if (curSingleMergeHolder.positionOpenDirection() == curTrade.TradeDirection)
                {
                    holder.SetIsOpenPosition(true);
                    curSingleMergeHolder.closePosition.Add(holder);
                }
                else
                {
                    holder.SetIsOpenPosition(false);
                    curSingleMergeHolder.openPosition.Add(holder);
                }
            }


            // All grouping finishes before any matching, which matters because matching changes
            // the holder quantities that the netting test reads.
            foreach (List<States> singleMergeHolders in statesMap.Values)
            {
                foreach (States merger in singleMergeHolders)
                {
                    foreach (CapitalGain capitalGain in CalculateForState(configuration, merger))
                        yield return capitalGain;
                }
            }
        }

        private IEnumerable<CapitalGain> CalculateForState(ICapitalGainsConfiguration configuration, States merger)
        {
            // Lifo reverses the opposite-direction list in place so its latest item is matched
            // first; same-direction items are always taken in trade order.
            if (configuration.Method == CalculationMethod.Lifo)
                merger.openPosition.Reverse();
            // Without opposite-direction items nothing is realized. This check precedes the method
            // test, so an unknown method with no such items yields nothing instead of throwing; it
            // also ensures index 0 exists below.
            if (merger.openPosition.Count == 0)
                yield break;

            SingleItemDataHolder openSingleMergeHolder, closedSingleMergeHolder;
            if (configuration.Method == CalculationMethod.Fifo || configuration.Method == CalculationMethod.Lifo)
            {
                #region add row for FIFO Lifo
                do
                {
                    // Each opposite-direction item consumes same-direction items from the front of
                    // closePosition until its quantity reaches zero.
                    openSingleMergeHolder = merger.openPosition[0];
                    do
                    {
                        closedSingleMergeHolder = merger.closePosition[0];
                        // Equal sizes: both items are used up, the gain takes the same-direction
                        // item's quantity and both full commissions.
                        if (Math.Abs(openSingleMergeHolder.GetQuantity()) == Math.Abs(closedSingleMergeHolder.GetQuantity()))
                        {
                            CapitalGain aCapitalGain = new CapitalGain(
                                configuration,
                                merger.positionInstrume(),
                                closedSingleMergeHolder.GetDate(), openSingleMergeHolder.GetDate(),
                                closedSingleMergeHolder.GetOpenCostInOriginal(), openSingleMergeHolder.GetOpenCostInOriginal(),
                                closedSingleMergeHolder.GetQuantity(),
                                closedSingleMergeHolder.GetCommission(), openSingleMergeHolder.GetCommission(),
                                closedSingleMergeHolder.GetExchangeRate(), openSingleMergeHolder.GetExchangeRate(),
                                merger.positionDirection(),
                                openSingleMergeHolder.GetExchangeName());
                            yield return aCapitalGain;
                            merger.closePosition.Remove(closedSingleMergeHolder);
                            openSingleMergeHolder.SetQuantity(decimal.Zero);
                            break;
                        }
                        else if (Math.Abs(openSingleMergeHolder.GetQuantity()) < Math.Abs(closedSingleMergeHolder.GetQuantity()))
                        {
                            // The opposite-direction item is smaller, so only part of the
                            // same-direction item is used. Its commission is pro-rated: 40 against
                            // 100 with commission 10 gives -(-40)/100*10 = 4.
                            CapitalGain aCapitalGain = new CapitalGain(
                                configuration,
                                merger.positionInstrume(),
                                closedSingleMergeHolder.GetDate(), openSingleMergeHolder.GetDate(),
                                closedSingleMergeHolder.GetOpenCostInOriginal(), openSingleMergeHolder.GetOpenCostInOriginal(),
                                openSingleMergeHolder.GetQuantity() * -1,
                                -1 * openSingleMergeHolder.GetQuantity() / closedSingleMergeHolder.GetQuantity() * closedSingleMergeHolder.GetCommission(),
                                openSingleMergeHolder.GetCommission(),
                                closedSingleMergeHolder.GetExchangeRate(), openSingleMergeHolder.GetExchangeRate(),
                                merger.positionDirection(),
                                openSingleMergeHolder.GetExchangeName());
                            yield return aCapitalGain;
                            // Continuing the example, the same-direction item keeps 100 - 40 = 60
                            // shares, and its commission is reduced by the gain's
                            // EntryCommissionInOriginal.
                            closedSingleMergeHolder.SetQuantity(closedSingleMergeHolder.GetQuantity() - openSingleMergeHolder.GetQuantity() * -1);
                            closedSingleMergeHolder.SetCommission(closedSingleMergeHolder.GetCommission() - aCapitalGain.EntryCommissionInOriginal);
                            openSingleMergeHolder.SetQuantity(decimal.Zero);
                            break;
                        }
                        else if (Math.Abs(openSingleMergeHolder.GetQuantity()) > Math.Abs(closedSingleMergeHolder.GetQuantity()))
                        {
                            // The opposite-direction item is larger: the same-direction item is
                            // used up, and the opposite side's commission is pro-rated by the
                            // closed share.
                            CapitalGain aCapitalGain = new CapitalGain(
                                configuration,
                                merger.positionInstrume(),
                                closedSingleMergeHolder.GetDate(), openSingleMergeHolder.GetDate(),
                                closedSingleMergeHolder.GetOpenCostInOriginal(), openSingleMergeHolder.GetOpenCostInOriginal(),
                                closedSingleMergeHolder.GetQuantity(),
                                closedSingleMergeHolder.GetCommission(),
                                -1 * closedSingleMergeHolder.GetQuantity() /
                                openSingleMergeHolder.GetQuantity() * openSingleMergeHolder.GetCommission(),
                                closedSingleMergeHolder.GetExchangeRate(), openSingleMergeHolder.GetExchangeRate(),
                                merger.positionDirection(),
                                openSingleMergeHolder.GetExchangeName());

                            yield return aCapitalGain;
                            // E.g. -100 against +40 leaves -100 - (40 * -1) = -60; the inner loop
                            // then continues with the next same-direction item.
                            openSingleMergeHolder.SetQuantity(openSingleMergeHolder.GetQuantity() - closedSingleMergeHolder.GetQuantity() * -1);
                            openSingleMergeHolder.SetCommission(openSingleMergeHolder.GetCommission() - aCapitalGain.ExitCommissionInOriginal);
                            merger.closePosition.Remove(closedSingleMergeHolder);
                        }
                    } while (openSingleMergeHolder.GetQuantity() != decimal.Zero);

                    // The fully matched item is dropped. Same-direction items still left when
                    // openPosition empties produce no gain.
                    merger.openPosition.Remove(openSingleMergeHolder);

                    openSingleMergeHolder = null;
                } while (merger.openPosition.Any());
                #endregion
            }
            else if (configuration.Method == CalculationMethod.AverageCostBase)
            {
                #region add row for AverageCost
                decimal openedQuantity = 0, openCostInBase = 0;

                // Union merges the two lists of distinct holder objects; OrderBy is stable, so
                // items on the same date keep trade order.
                List <SingleItemDataHolder> mergedTradeItemList = merger.closePosition.Union(merger.openPosition).OrderBy(m => m.GetDate()).ToList();
                do
                {
                    openSingleMergeHolder = mergedTradeItemList[0];
                    // Only same-direction items add to the running quantity and to the base cost
                    // plus commission; opposite-direction items are just removed.
                    if (openSingleMergeHolder.IsOpenPosition())
                    {
                        openedQuantity += openSingleMergeHolder.GetQuantity();
                        openCostInBase += openSingleMergeHolder.GetOpenCostInBase() + openSingleMergeHolder.GetCommissionInBase();
                    }
                    mergedTradeItemList.Remove(openSingleMergeHolder);
                } while (mergedTradeItemList.Count != 0);
                #endregion
            }
            else
            {
                // Because this is an iterator, the exception surfaces on enumeration, not when the
                // method is called.
                throw new Exception("Unknown calculation method");
            }
        }

        public void WashSaleAdjustment(IEnumerable<CapitalGain> capitalGains)
        {
            // Gains sharing an UnderlyingSymbol are adjusted together; a null symbol makes
            // ToDictionary throw. The CapitalGain objects are changed in place, so the caller must
            // keep the same objects it passed, not re-enumerate a lazy source.
            Dictionary<string, List<CapitalGain>> gainMap = capitalGains.GroupBy(g => g.InstrumentInfo.UnderlyingSymbol).ToDictionary(group => group.Key, group => group.ToList());
            foreach (var symbol in gainMap.Keys)
            {
                SingleSymbolWashSaleAdjustment(gainMap[symbol]);
            }
        }

        private void SingleSymbolWashSaleAdjustment(IEnumerable<CapitalGain> capitalGains)
        {
            // A sorted copy makes losses be handled oldest first; the candidate search below still
            // runs over the unsorted group.
            List<CapitalGain> loseGains = capitalGains.ToList();
            loseGains.Sort((gain1, gain2) => gain1.OpenDate.CompareTo(gain2.OpenDate));

            foreach (CapitalGain lostGain in loseGains)
            {
                // The current value is tested, including earlier adjustments. Lots that received a
                // loss open later, so they are visited later and are treated as losses themselves
                // if pushed below zero.
                if (lostGain.GainOrLoss >= 0)
                    continue;

                // find wash sale lots
                var washSaleLots = capitalGains.Where((gain) =>
                {
                    if (gain == lostGain)
                        return false;
                    // TimeSpan.Days truncates, so 30 days and 23 hours still counts as 30 and
                    // stays inside the window. The window runs from the loss's OpenDate to the
                    // candidate's CloseDate in either direction.
                    if (Math.Abs((lostGain.OpenDate - gain.CloseDate).Days) > 30)
                        return false;
                    if (gain.Direction != lostGain.Direction)
                        return false;
                    // Only gains opened strictly after the loss qualify.
                    return lostGain.OpenDate < gain.OpenDate;
                });
                if (!washSaleLots.Any())
                {// this lost is not wash sale
                    lostGain.IsWashSale = false;
                    continue;
                }
                // Where is lazy, so Any and ToArray each run the filter; candidates keep the
                // group's original order.
                DoWashSaleAdjustment(lostGain, washSaleLots.ToArray());
            }
        }

        private void DoWashSaleAdjustment(CapitalGain lostGain, CapitalGain[] washSaleLos)
        {
            // Shares of the loss still to be placed on candidate lots.
            decimal notAdjustedLostShares = ShareToLots(lostGain);

            foreach (CapitalGain curWashSaleLot in washSaleLos)
            {
                // Capacity left on this lot after losses already placed on it by earlier calls.
                decimal curLotShares = ShareToLots(curWashSaleLot) - curWashSaleLot.WashSaleAdjustedShares;
                if (curLotShares >= notAdjustedLostShares)
                {
                    // The lot can absorb all remaining shares, so the whole remaining loss moves
                    // to it and the loss drops to zero.
                    decimal adjustedAmount = lostGain.GainOrLoss;
                    curWashSaleLot.GainOrLoss += adjustedAmount;
                    lostGain.GainOrLoss -= adjustedAmount;

                    curWashSaleLot.WashSaleAdjustedShares += notAdjustedLostShares;
                    notAdjustedLostShares = decimal.Zero;
                }
                else
                {
                    // Partial transfer: a loss of -300 over 100 shares against 40 free shares
                    // moves -120, leaving -180 over 60 shares for the next lot.
                    decimal adjustedAmount = lostGain.GainOrLoss * curLotShares / notAdjustedLostShares;
                    curWashSaleLot.GainOrLoss += adjustedAmount;
                    lostGain.GainOrLoss -= adjustedAmount;

                    curWashSaleLot.WashSaleAdjustedShares += curLotShares;
                    notAdjustedLostShares -= curLotShares;
                }
                // If the candidates run out first, the rest of the loss stays on lostGain.
                if (notAdjustedLostShares == decimal.Zero)
                    break;
            }
        }

        /// <summary>
        /// Mutual instruments count quantity times multiplier, e.g. 10 with multiplier 100 gives
        /// 1000; all others use the quantity as is.
        /// </summary>
        private decimal ShareToLots(CapitalGain gain)
        {
            decimal lotInShares = gain.Quantity;
            if (gain.InstrumentInfo.Type == PriraTor.Common.InstrumentType.Mutual)
            {
                lotInShares = gain.Quantity * gain.InstrumentInfo.Multiplier;
            }
            return lotInShares;
        }
    }
}
