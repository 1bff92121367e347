/*
 * Derives risk and performance figures for a journal position and writes them onto the PositionExt
 * it is given, drawing orders, trades, equity, prices and currency rates from the injected
 * database services. Each Calculate method sets only its own fields. OrdersChanged runs initial
 * risk, current risk, and stop and target from one snapshot of the orders, and RecalculateAll
 * follows that with offsets, points and net profit to equity. RolloverFutures walks an account's
 * futures positions per underlying symbol in start-date order and hands each qualifying
 * consecutive pair to RolloverFuturesPair, which moves trades and figures onto the later position
 * and deletes the earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ServiceModel
{
    /// <summary>
    /// Keeps no state beyond the injected services, so every result lives on the positions passed
    /// in.
    /// </summary>
    public class PositionCalculationService : IPositionCalculationService
    {
        private readonly IAccountDatabaseService accountDatabaseService;
        private readonly IEquityDatabaseService equityDatabaseService;
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly ILastAssignedCloseTradeDatabaseService lastAssignedCloseTradeDatabaseService;
        private readonly ITradeDatabaseService tradeDatabaseService;
        private readonly IOptionsRiskCalculatorService optionsRiskCalculatorService;
        private readonly ICurrencyRateDatabaseService currencyRateDatabaseService;
        private readonly IPriceHistoryDatabaseService priceHistoryDatabaseService;

        public PositionCalculationService(
          IAccountDatabaseService accountDatabaseService,
          IEquityDatabaseService equityDatabaseService,
          IPositionDatabaseService positionDatabaseService,
          ITradeDatabaseService tradeDatabaseService,
          IOptionsRiskCalculatorService optionsRiskCalculatorService,
          ICurrencyRateDatabaseService currencyRateDatabaseService,
          IPriceHistoryDatabaseService priceHistoryDatabaseService,
          ILastAssignedCloseTradeDatabaseService lastAssignedCloseTradeDatabaseService)
        {
            this.accountDatabaseService = accountDatabaseService;
            this.equityDatabaseService = equityDatabaseService;
            this.positionDatabaseService = positionDatabaseService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.lastAssignedCloseTradeDatabaseService = lastAssignedCloseTradeDatabaseService;
            this.optionsRiskCalculatorService = optionsRiskCalculatorService;
            this.currencyRateDatabaseService = currencyRateDatabaseService;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Options and future options take risk from the P&amp;L curve or from the first stop.
        /// Every other instrument sums per-trade risk against stops and also sets RiskReward. In
        /// the option branch, fields are left as they were when no rule applies.
        /// </summary>
        public void CalculateInitialRisk(PositionExt pos)
        {
            if (pos.Instrument.Type == InstrumentType.Option ||
                pos.Instrument.Type == InstrumentType.FutureOption)
            {
                OptionsRisk[] pnlCurve =
                    this.optionsRiskCalculatorService.GetPnLCurve(pos).ToArray();
                IOrder[] orders =
                    pos.Orders
                    .OrderBy(e => e.Date).ToArray();
                // With two points or fewer the edge checks below cannot run, so nothing is set.
                if (pnlCurve.Count() > 2)
                {
                    decimal minPnL = pnlCurve.Select(e => e.PnL).Min();
                    // Leaves the position untouched when the lowest P&L sits at either end of the
                    // curve and its neighbour is higher, so the curve is still falling at its edge
                    // and shows no bounded worst case.
                    if (((minPnL == pnlCurve[0].PnL) && (minPnL != pnlCurve[1].PnL)) ||
                        ((minPnL == pnlCurve[pnlCurve.Count() - 1].PnL) &&
                        (minPnL != pnlCurve[pnlCurve.Count() - 2].PnL)))
                        return;
                    if (orders.Count() > 0)
                    {
                        // A stop dated on or after the position start takes priority over the
                        // curve. For example, average open 2.50, stop 1.50, 3 contracts and
                        // multiplier 100 give 300. If orders exist but none is such a stop,
                        // InitialRisk keeps its prior value.
                        IOrder stopOrder = orders.FirstOrDefault(e =>
                                (e.OrderType == OrdrType.Stop) &&
                                    (e.Date >= pos.StartDate));
                        if (stopOrder != null)
                        {
                            pos.InitialRisk =
                                new decimal?(Math.Abs((pos.AverageOpenPrice -
                                stopOrder.Price) * pos.Shares * pos.Instrument.Multiplier));
                        }
                    }
                    else if (minPnL < 0M)
                    {
                        pos.InitialRisk = new decimal?(Math.Abs(minPnL));
                    }
                    // The percentage uses equity on the start date and is skipped when that equity
                    // is missing or zero.
                    IEquity equity = this.equityDatabaseService.GetByDate(pos.StartDate, pos.AccountID);
                    if (equity != null && equity.Value != 0M)
                    {
                        decimal? initialRisk = pos.InitialRisk;
                        if (initialRisk.HasValue)
                        {
                            pos.InitialRiskPercent =
                                new decimal?(pos.InitialRisk.Value / equity.Value);
                        }
                    }
                }
            }
            else
            {
                IOrder[] orders =
                    pos.Orders
                    .OrderBy(e => e.Date).ToArray();
                // With no orders at all, this branch changes nothing, so earlier values survive.
                if (orders.Count() != 0)
                {
                    // Both figures restart at zero so that repeated calls recompute rather than
                    // accumulate.
                    pos.InitialRisk = new decimal?(0M);
                    pos.InitialRiskPercent = new decimal?(0M);
                    IOrder stopOrder = orders.FirstOrDefault(e =>
                            (e.OrderType == OrdrType.Stop) &&
                                (e.Date >= pos.StartDate));
                    IOrder targetOrder = orders.FirstOrDefault(e =>
                            (e.OrderType == OrdrType.Target1) &&
                                (e.Date >= pos.StartDate));
                    foreach (IPTrade pTrade in this.tradeDatabaseService
                       .GetPTradesByPositionID(pos.ID))
                    {
                        // Keeps only trades that add in the position's direction: zero or more
                        // shares for a long, zero or fewer for a short. Closing trades carry the
                        // opposite sign and are skipped.
                        if ((pos.LongOrShort != PositionDirection.Long ||
                            pTrade.Shares >= 0M) &&
                            !(pos.LongOrShort == PositionDirection.Short &&
                            pTrade.Shares > 0M))
                        {
                            TradeExt tradeExt = this.tradeDatabaseService
                                .GetTradeByID(pTrade.TradeID);
                            // Each entry is matched to the first stop dated on or after the trade,
                            // falling back to the first stop overall when every stop predates it.
                            // The orders are already sorted by date.
                            IOrder tradeStopOrder = orders
                                .FirstOrDefault(e =>
                                    (e.OrderType == OrdrType.Stop) &&
                                        (e.Date >= tradeExt.Date));
                            if (tradeStopOrder == null)
                            {
                                tradeStopOrder = orders
                                    .FirstOrDefault(e => e.OrderType == OrdrType.Stop);
                            }
                            if (tradeStopOrder != null)
                            {
                                IEquity tradeEquity = this.equityDatabaseService.GetByDate(tradeExt.Date,
                                    pos.AccountID);
                                // The sign works for both sides. Long 100 at 50 with stop 48 gives
                                // (50 − 48) × 100 = 200, and short −100 at 50 with stop 52 gives
                                // (50 − 52) × −100 = 200, each then scaled by the trade's exchange
                                // rate and multiplier.
                                decimal risk = (tradeExt.Price - tradeStopOrder.Price) *
                                    pTrade.Shares * tradeExt.ExchangeRateToBase *
                                    tradeExt.Instrument.Multiplier;
                                if (!pos.InitialRisk.HasValue)
                                {
                                    pos.InitialRisk = new decimal?(0M);
                                }
                                pos.InitialRisk = pos.InitialRisk + risk;
                                // Each trade's risk is measured against equity on its own trade
                                // date, and the results are summed. A trade with missing or zero
                                // equity adds money risk but no percentage.
                                if ((tradeEquity != null) && (tradeEquity.Value != 0M))
                                {
                                    if (!pos.InitialRiskPercent.HasValue)
                                    {
                                        pos.InitialRiskPercent = new decimal?(0M);
                                    }
                                    pos.InitialRiskPercent =
                                        pos.InitialRiskPercent + risk / tradeEquity.Value;
                                }
                            }
                        }
                    }
                    // Risk/reward compares distances from the average open price: open 50, stop 48
                    // and target 56 give 6 / 2 = 3. A zero distance leaves RiskReward unchanged.
                    if ((stopOrder != null) && (targetOrder != null))
                    {
                        decimal riskDistance = Math.Abs(pos.AverageOpenPrice -
                            stopOrder.Price);
                        decimal rewardDistance = Math.Abs(targetOrder.Price -
                            pos.AverageOpenPrice);
                        if ((riskDistance != 0M) && (rewardDistance != 0M))
                        {
                            pos.RiskReward = new decimal?(rewardDistance / riskDistance);
                        }
                    }
                    // A percentage that ended at zero, for instance when no trade found a stop or
                    // equity, is cleared to null. InitialRisk itself stays at zero.
                    decimal? initialRiskPercent = pos.InitialRiskPercent;
                    if ((initialRiskPercent.GetValueOrDefault() == 0M) && initialRiskPercent.HasValue)
                    {
                        pos.InitialRiskPercent = new decimal?();
                    }
                }
            }
        }

        public void CalculateCurrentRisk(PositionExt pos)
        {
            this.ApplyCurrentRisk(pos, pos.Orders.ToArray());
        }

        /// <summary>
        /// Takes the orders separately so that OrdersChanged can share one snapshot. Closed
        /// positions carry zero risk. An open position keeps its previous values when there is no
        /// last price or no stop.
        /// </summary>
        private void ApplyCurrentRisk(PositionExt position, IOrder[] orders)
        {
            if (position.IsClosed)
            {
                decimal zero = 0M;
                position.CurrentRisk = new decimal?(zero);
                position.CurrentRiskPercent = new decimal?(zero);
            }
            else
            {
                ILastPrice lastPrice = this.priceHistoryDatabaseService.GetLastPrice(position.Instrument.ID);
                if (lastPrice != null)
                {
                    // Takes the last stop in the array's order, which is the order pos.Orders
                    // yields, not a date sort.
                    IOrder stopOrder = orders
                        .LastOrDefault(o => o.OrderType == OrdrType.Stop);
                    if (stopOrder != null)
                    {
                        // The rate stays 1 when the account's base currency matches the
                        // instrument's, and also when no rate is stored for a foreign currency.
                        decimal rate = 1M;
                        if
                            (this.accountDatabaseService.Load(position.AccountID).BaseCurrency !=
                            position.Instrument.ISOCurrencySymbol)
                        {
                            ICurrencyRate lastRate =
                                this.currencyRateDatabaseService.GetLastRate(position.Instrument.ISOCurrencySymbol,
                                position.AccountID);
                            if (lastRate != null)
                            {
                                rate = lastRate.Value;
                            }
                        }
                        // This is the signed distance from the latest close to the stop. Long 10
                        // at a close of 105 with stop 100 and multiplier 1 gives 50. A stop beyond
                        // the close on the profitable side gives a negative value.
                        position.CurrentRisk =
                            (lastPrice.Close - stopOrder.Price) * position.ActualShares *
                            position.Instrument.Multiplier * rate;
                        // The percentage is measured against equity dated now, not at the
                        // position's start.
                        IEquity equity = this.equityDatabaseService.GetByDate(DateTime.Now, position.AccountID);
                        if ((equity != null) && (equity.Value != 0M))
                        {
                            position.CurrentRiskPercent =
                                position.CurrentRisk.Value / equity.Value;
                        }
                    }
                }
            }
        }

        public void CalculateOffsets(PositionExt pos)
        {
            // Resets before summing so that a second call does not double the totals.
            pos.Offset = 0M;
            pos.OffsetInBase = 0M;
            foreach (CashTransactionExt cashTransaction in pos.CashTransactions)
            {
                pos.Offset += cashTransaction.Value;
                pos.OffsetInBase += cashTransaction.ValueInBase;
            }
        }

        public void CalculatePoints(PositionExt pos)
        {
            // Guards each divisor; when any of them is zero, Points keeps its prior value.
            if ((pos.Shares != 0M) && (pos.Instrument.TickSize != 0M) &&
                (pos.Instrument.Multiplier != 0M))
            {
                // Gives net profit per unit of exposure in ticks. Profit 500, multiplier 50, 2
                // contracts and tick 0.25 give 500 / 100 = 5, then 5 / 0.25 = 20.
                pos.Points = new decimal?(pos.NetProfit / (pos.Instrument.Multiplier
                    * Math.Abs(pos.Shares)) / pos.Instrument.TickSize);
            }
        }

        public void CalculateStopAndTarget(PositionExt pos)
        {
            this.ApplyStopAndTarget(pos, pos.Orders.ToArray());
        }

        private void ApplyStopAndTarget(PositionExt position, IOrder[] orders)
        {
            // Sorting by date first matters because grouping keeps source order inside each group,
            // so Last() picks the latest stop and the latest Target1. An order type with no orders
            // leaves Stop or Target unchanged.
            foreach (IOrder order in orders
                .OrderBy(o => o.Date)
                .GroupBy(o => o.OrderType)
                .Select(g => g.Last()))
            {
                if (order.OrderType == OrdrType.Stop)
                {
                    position.Stop = new decimal?(order.Price);
                }
                if (order.OrderType == OrdrType.Target1)
                {
                    position.Target = new decimal?(order.Price);
                }
            }
        }

        public void OrdersChanged(PositionExt pos)
        {
            // CalculateInitialRisk reads pos.Orders itself; this snapshot feeds the other two
            // steps.
            IOrder[] orders = pos.Orders.ToArray();
            this.CalculateInitialRisk(pos);
            this.ApplyCurrentRisk(pos, orders);
            this.ApplyStopAndTarget(pos, orders);
        }

        public void CalculateNetPLToEquity(PositionExt pos)
        {
            // Only closed positions get a value. EndDate.Value throws if a closed position has no
            // end date.
            if (pos.IsClosed)
            {
                IEquity equity = this.equityDatabaseService.GetByDate
                    (pos.EndDate.Value, pos.AccountID);
                if (equity != null && equity.Value != 0M)
                {
                    pos.NetPLToEquity =
                        new decimal?(pos.NetProfitInBase / equity.Value);
                }
            }
        }

        public void RecalculateAll(PositionExt pos)
        {
            // Recomputes every derived figure on pos. None of these steps saves the position.
            this.OrdersChanged(pos);
            this.CalculateOffsets(pos);
            this.CalculatePoints(pos);
            this.CalculateNetPLToEquity(pos);
        }

        public void RolloverFutures(AccountExt account)
        {
            // Does nothing unless the account has rollover enabled.
            if (!account.RolloverFutures)
                return;
            PositionExt previous = null;
            TimeSpan oneDay = new TimeSpan(24, 0, 0);
            // Groups futures positions by underlying symbol with the oldest start first, so each
            // contract chain is walked in time order.
            Dictionary<string, PositionExt[]> positionsBySymbol =
                this.positionDatabaseService.GetFuturesAccountID(account.ID)
                    .ToArray().GroupBy(e => e.Instrument.UnderlyingSymbol)
                    .ToDictionary(e => e.Key,
                        e => e
                            .OrderBy(e2 => e2.StartDate)
                            .ToArray());
            foreach (string key in positionsBySymbol.Keys)
            {
                // Each symbol starts a fresh chain.
                previous = null;
                foreach (PositionExt current in positionsBySymbol[key])
                {
                    if (previous == null)
                    {
                        previous = current;
                    }
                    else
                    {
                        DateTime? previousExpiration =
                            previous.Instrument.ExpirationDate;
                        if (previousExpiration.HasValue)
                        {
                            DateTime? expirationDate =
                                current.Instrument.ExpirationDate;
                            if (expirationDate.HasValue)
                            {
                                expirationDate = previous.Instrument.ExpirationDate;
                                DateTime previousDate = expirationDate.Value;
                                expirationDate = current.Instrument.ExpirationDate;
                                // A pair qualifies only when all of these hold: the earlier
                                // contract expires first, the earlier position has an end date,
                                // the later one starts within 24 hours of that end on either side
                                // (Duration drops the sign), and both hold the same signed share
                                // count.
                                if (previousDate < expirationDate.Value)
                                {
                                    expirationDate = previous.EndDate;
                                    if (expirationDate.HasValue)
                                    {
                                        DateTime startDate = current.StartDate;
                                        expirationDate = previous.EndDate;
                                        if ((startDate - expirationDate.Value).Duration() < oneDay &&
                                            previous.Shares == current.Shares)
                                        {
                                            this.RolloverFuturesPair(previous, current);
                                        }
                                    }
                                }
                            }
                        }
                        // The later position becomes the reference even after a merge, so a chain
                        // of rolls from A to B to C folds into C step by step.
                        previous = current;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the trades and figures of from onto to, then deletes from. When to is still open,
        /// the last-assigned close trade marker for the instrument of from is rewound first.
        /// </summary>
        public void RolloverFuturesPair(PositionExt from, PositionExt to)
        {
            if (!to.IsClosed)
            {
                ILastAssignedCloseTrade lastAssignedCloseTrade =
                    this.lastAssignedCloseTradeDatabaseService.LoadByAccountAndInstrumentID(from.AccountID,
                        from.Instrument.ID);
                if (lastAssignedCloseTrade != null)
                {
                    IPTrade firstPTrade = from.Trades.First();
                    TradeExt firstTrade = tradeDatabaseService.Load(firstPTrade.TradeID);
                    // If the first trade was split across positions, the marker is cleared.
                    // Otherwise it points to the last trade in the instrument's list dated before
                    // that opening trade, or is cleared when there is none. from.Trades.First()
                    // throws if from has no trades.
                    if (firstPTrade.Shares != firstTrade.Shares)
                    {
                        lastAssignedCloseTrade.TradeID = new long?();
                        this.lastAssignedCloseTradeDatabaseService.Update(lastAssignedCloseTrade);
                    }
                    else
                    {
                        TradeExt tradeExt = from.Instrument.Trades
                            .Where(e => e.Date < firstTrade.Date)
                            .LastOrDefault();
                        if (tradeExt != null)
                        {
                            lastAssignedCloseTrade.TradeID = new long?(tradeExt.ID);
                            this.lastAssignedCloseTradeDatabaseService.Update(lastAssignedCloseTrade);
                        }
                        else
                        {
                            lastAssignedCloseTrade.TradeID = new long?();
                            this.lastAssignedCloseTradeDatabaseService.Update(lastAssignedCloseTrade);
                        }
                    }
                }
            }
            // Reassigns every trade link to the surviving position before from is deleted.
            foreach (IPTrade pTrade in this.tradeDatabaseService
                .GetPTradesByPositionID(from.ID))
            {
                pTrade.PositionID = to.ID;
                this.tradeDatabaseService.UpdatePTrade(pTrade);
            }
            to.StartDate = from.StartDate;
            // Carries the roll spread into the entry price: from opened at 100 and closed at 105,
            // and to opened at 106, giving 100 − (105 − 106) = 101.
            to.AverageOpenPrice = from.AverageOpenPrice -
                (from.AverageClosePrice - to.AverageOpenPrice);
            to.Commission = to.Commission + from.Commission;
            to.CommissionInBase = to.CommissionInBase + from.CommissionInBase;
            // Risk comes from the original entry and replaces whatever to held.
            to.InitialRisk = from.InitialRisk;
            to.InitialRiskPercent = from.InitialRiskPercent;
            to.OpenTradeID = from.OpenTradeID;
            to.SpecialType = Special.Rollover;
            // Profits are combined only when to is closed; an open position's profit is not
            // touched.
            if (to.IsClosed)
            {
                to.Profit = to.Profit + from.Profit;
                to.ProfitInBase = to.ProfitInBase + from.ProfitInBase;
            }
            // Update runs before Delete, so the surviving record is saved before the earlier one
            // is removed.
            this.positionDatabaseService.Update(to);
            this.positionDatabaseService.Delete(from);
        }
    }
}
