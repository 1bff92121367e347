/*
 * Derives figures on a position and writes them back onto it: initial and current risk in base
 * currency and as a fraction of account equity, the risk/reward ratio, the latest stop and target,
 * cash offsets, points, and net P/L relative to equity. Orders, trades and cash transactions come
 * from the position, while equity, prices, rates and trade links are loaded through injected
 * database services. OrdersChanged runs initial risk, current risk and stop/target in that order,
 * and RecalculateAll adds offsets, points and net P/L to equity after it. RolloverFutures pairs
 * consecutive futures positions on one underlying and merges each matching pair into the later
 * one. The rollover methods are the only ones here that write through the database services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PositionDirection = PriraTor.Common.PositionDirection;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ServiceModel
{
    public class PositionCalculationService : IPositionCalculationService
    {
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly IEquityDatabaseService _equityDatabaseService;
        private readonly IPositionDatabaseService _positionDatabaseService;
        private readonly ILastAssignedCloseTradeDatabaseService _lastAssignedCloseTradeDatabaseService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly IOptionsRiskCalculatorService _optionsRiskCalculatorService;
        private readonly ICurrencyRateDatabaseService _currencyRateDatabaseService;
        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;

        public PositionCalculationService(IAccountDatabaseService accountDatabaseService, IEquityDatabaseService equityDatabaseService, IPositionDatabaseService positionDatabaseService, ITradeDatabaseService tradeDatabaseService, IOptionsRiskCalculatorService optionsRiskCalculatorService, ICurrencyRateDatabaseService currencyRateDatabaseService, IPriceHistoryDatabaseService priceHistoryDatabaseService, ILastAssignedCloseTradeDatabaseService lastAssignedCloseTradeDatabaseService)
        {
            _accountDatabaseService = accountDatabaseService;
            _equityDatabaseService = equityDatabaseService;
            _positionDatabaseService = positionDatabaseService;
            _tradeDatabaseService = tradeDatabaseService;
            _lastAssignedCloseTradeDatabaseService = lastAssignedCloseTradeDatabaseService;
            _optionsRiskCalculatorService = optionsRiskCalculatorService;
            _currencyRateDatabaseService = currencyRateDatabaseService;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Options and index options take their loss from the P/L curve, and every other instrument
        /// sums stop-based risk per entry trade. Orders are sorted by date ascending, so each
        /// FirstOrDefault below picks the earliest matching order.
        /// </summary>
        public void CalculateInitialRisk(PositionExt pos)
        {
            if (pos.Instrument.Type == InstrumentType.Option || pos.Instrument.Type == InstrumentType.IndexOption)
            {
                CalculatePositionOptionRisk(pos, _optionsRiskCalculatorService.GetPnLCurve(pos).ToArray(), pos.Orders.OrderBy(e => e.Date).ToArray());
                return;
            }
            CalculatePositionRisk(pos, pos.Orders.OrderBy(e => e.Date).ToArray());
        }

        private void CalculatePositionRisk(PositionExt position, IOrder[] orders)
        {
            // With no orders the method returns early, so InitialRisk, InitialRiskPercent and
            // RiskReward keep whatever values they had before.
            if (orders.Count() == 0)
            {
                return;
            }
            position.InitialRisk = 0;
            position.InitialRiskPercent = 0;
            foreach (IPTrade pt in _tradeDatabaseService.GetPTradesByPositionID(position.ID))
            {
                // Trades against the position's direction reduce it, such as sells on a long, so
                // only trades that add to the position contribute risk.
                if (position.LongOrShort == PositionDirection.Long && pt.Shares < 0)
                {
                    continue;
                }
                if (position.LongOrShort == PositionDirection.Short && pt.Shares > 0)
                {
                    continue;
                }
                TradeExt trade = _tradeDatabaseService.GetTradeByID(pt.TradeID);
                // The earliest stop dated on or after the trade is used. Failing that, the
                // earliest stop of any date is used. A trade with no stop at all adds nothing.
                IOrder stop = orders.FirstOrDefault(s => s.OrderType == OrdrType.Stop && s.Date >= trade.Date);
                if (stop == null)
                {
                    stop = orders.FirstOrDefault(ox => ox.OrderType == OrdrType.Stop);
                }
                if (stop == null)
                {
                    continue;
                }
                IEquity equity = _equityDatabaseService.GetByDate(trade.Date, position.AccountID);
                // For a long buy of 100 at 50 with a stop at 48, rate 1 and multiplier 1, the risk
                // is (50-48)*100 = 200. For a short of -100 at 50 with a stop at 52, it is
                // (50-52)*-100 = 200, so both directions come out positive.
                decimal riskValue = (trade.Price - stop.Price) * pt.Shares * trade.ExchangeRateToBase * trade.Instrument.Multiplier;
                position.InitialRisk = (position.InitialRisk ?? 0) + riskValue;
                if (equity != null && equity.Value != 0)
                {
                    // The percentage is summed per trade, each against the equity on that trade's
                    // own date, rather than the total being divided by one equity figure.
                    position.InitialRiskPercent = (position.InitialRiskPercent ?? 0) + riskValue / equity.Value;
                }
            }
            IOrder last1stop = orders.FirstOrDefault(s => s.OrderType == OrdrType.Stop && s.Date >= position.StartDate);
            IOrder last1tg = orders.FirstOrDefault(s => s.OrderType == OrdrType.Target && s.Date >= position.StartDate);

            if (last1stop != null && last1tg != null)
            {
                // Risk/reward uses the first stop and first target dated on or after the start
                // date. For an average open of 100, stop 95 and target 115, it is 15/5 = 3. If
                // either distance is zero, the previous value is kept.
                decimal originalRisk = Math.Abs(position.AverageOpenPrice - last1stop.Price);
                decimal reward = Math.Abs(last1tg.Price - position.AverageOpenPrice);
                if (originalRisk != 0 && reward != 0)
                {
                    position.RiskReward = reward / originalRisk;
                }
            }
            
            // A zero percentage, for example when no equity was found or no trade had a stop, is
            // stored as null.
            if (position.InitialRiskPercent == 0)
            {
                position.InitialRiskPercent = null;
            }
        }

        private void CalculatePositionOptionRisk(PositionExt position, OptionsRisk[] risks, IOrder[] orders)
        {
            // The curve needs at least three points, because the edge checks below read its first
            // two and last two entries.
            if (risks.Count() <= 2)
            {
                return;
            }
            decimal min = risks.Select(m => m.PnL).Min();
            // If the lowest P/L sits only at the first point, or only at the last point, the
            // method returns without setting any risk. A minimum that is flat across both edge
            // points does not trigger this.
            if (risks[0].PnL == min && risks[1].PnL != min)
            {
                return;
            }
            if (risks[risks.Count() - 1].PnL == min && risks[risks.Count() - 2].PnL != min)
            {
                return;
            }
            if (orders.Count() > 0)
            {
                // When orders exist, risk comes from the first stop dated on or after the start
                // date. If there is no such stop, InitialRisk is left unchanged and the curve
                // minimum is not used.
                IOrder s1 = orders.FirstOrDefault(s => s.OrderType == OrdrType.Stop && s.Date >= position.StartDate);
                if (s1 != null)
                {
                    position.InitialRisk = Math.Abs((position.AverageOpenPrice - s1.Price) * position.Shares * position.Instrument.Multiplier);
                }
            }
            else
            {
                // Without orders, the curve's lowest P/L becomes the risk, but only when it is a
                // loss.
                if (min < 0)
                {
                    position.InitialRisk = Math.Abs(min);
                }
            }
            // The percentage is measured against equity at the position's start date. It is not
            // reset when InitialRisk is null or equity is missing.
            IEquity equity = _equityDatabaseService.GetByDate(position.StartDate, position.AccountID);
            if (equity != null && equity.Value != 0)
            {
                if (position.InitialRisk != null)
                {
                    position.InitialRiskPercent = position.InitialRisk / equity.Value;
                }
            }
        }

        public void CalculateCurrentRisk(PositionExt pos)
        {
            CalculateCurrentRisk(pos, pos.Orders.ToArray());
        }

        private void CalculateCurrentRisk(PositionExt position, IOrder[] orders)
        {
            // A closed position carries no current risk, so both values are zeroed.
            if (position.IsClosed)
            {
                position.CurrentRisk = 0;
                position.CurrentRiskPercent = 0;
                return;
            }
            IPriceHistory lastInstrmPrice = _priceHistoryDatabaseService.GetLastPrice(position.Instrument.ID);
            if (lastInstrmPrice != null)
            {
                // The last stop in the collection's own order is used. Unlike the initial-risk
                // path, the orders are not sorted here. Without a last price or a stop, the
                // earlier values remain.
                IOrder stop = orders.LastOrDefault(x => x.OrderType == OrdrType.Stop);
                if (stop != null)
                {
                    // The conversion stays 1 when the instrument trades in the account's base
                    // currency or when no rate is found.
                    decimal baseCurrencyConversion = decimal.One;
                    if (_accountDatabaseService.Load(position.AccountID).BaseCurrency != position.Instrument.ISOCurrencySymbol)
                    {
                        ICurrencyRate rate = _currencyRateDatabaseService.GetLastRate(position.Instrument.ISOCurrencySymbol, position.AccountID);
                        if (rate != null)
                        {
                            baseCurrencyConversion = rate.Value;
                        }
                    }

                    // With a close of 52, a stop of 48, 100 actual shares, multiplier 1 and rate
                    // 1, the result is 400. ActualShares is used rather than Shares.
                    position.CurrentRisk = (lastInstrmPrice.Close - stop.Price)*position.ActualShares*position.Instrument.Multiplier*baseCurrencyConversion;
                    // Current risk percent is measured against the equity looked up for the
                    // current time.
                    IEquity lastEquity = _equityDatabaseService.GetByDate(DateTime.Now, position.AccountID);
                    if (lastEquity != null && lastEquity.Value != 0)
                    {
                        position.CurrentRiskPercent = position.CurrentRisk.Value/lastEquity.Value;
                    }
                }
            }
        }

        public void CalculateOffsets(PositionExt pos)
        {
            // Both totals start at zero, so a position without cash transactions ends with zero
            // offsets.
            pos.Offset = decimal.Zero;
            pos.OffsetInBase = decimal.Zero;
            foreach (CashTransactionExt t in pos.CashTransactions)
            {
                pos.Offset += t.Value;
                pos.OffsetInBase += t.ValueInBase;
            }
        }

        public void CalculatePoints(PositionExt pos)
        {
            // The guard avoids division by zero, and if it fails Points keeps its previous value.
            // With a net profit of 500, multiplier 50, 2 shares and a tick of 0.25, the result is
            // 500/100 = 5, then 5/0.25 = 20 points.
            if (pos.Shares != 0 && pos.Instrument.TickSize != 0 && pos.Instrument.Multiplier != 0)
            {
                pos.Points = (pos.NetProfit/(pos.Instrument.Multiplier*Math.Abs(pos.Shares)))/pos.Instrument.TickSize;
            }
        }

        public void CalculateStopAndTarget(PositionExt pos)
        {
            CalculateStopAndTarget(pos, pos.Orders.ToArray());
        }

        private void CalculateStopAndTarget(PositionExt position, IOrder[] orders)
        {
            // Sorting by date before grouping leaves each group in date order, so Last picks the
            // latest order of each type. Order types other than stop and target are ignored.
            IEnumerable<IOrder> lastOrders = orders.OrderBy(x => x.Date).GroupBy(x => x.OrderType).Select(x => x.Last());
            foreach (IOrder o in lastOrders)
            {
                if (o.OrderType == OrdrType.Stop)
                {
                    position.Stop = o.Price;
                }

                if (o.OrderType == OrdrType.Target)
                {
                    position.Target = o.Price;
                }
            }
        }

        public void OrdersChanged(PositionExt pos)
        {
            // A single array is shared by current risk and stop/target. CalculateInitialRisk reads
            // pos.Orders again and sorts its own copy.
            IOrder[] orders = pos.Orders.ToArray();
            CalculateInitialRisk(pos);
            CalculateCurrentRisk(pos, orders);
            CalculateStopAndTarget(pos, orders);
        }

        public void CalculateNetPLToEquity(PositionExt pos)
        {
            if (pos.IsClosed)
            {
                // Net P/L to equity is set only for closed positions, using the equity on the end
                // date. Otherwise the previous value is kept.
                IEquity eq = _equityDatabaseService.GetByDate(pos.EndDate.Value, pos.AccountID);
                if (eq != null)
                {
                    if (eq.Value != 0)
                    {
                        pos.NetPLToEquity = pos.NetProfitInBase/eq.Value;
                    }
                }
            }
        }

        public void RecalculateAll(PositionExt pos)
        {
            OrdersChanged(pos);
            CalculateOffsets(pos);
            CalculatePoints(pos);
            CalculateNetPLToEquity(pos);
         }

        public void RolloverFutures(AccountExt account)
        {
            if (!account.RolloverFutures)
            {
                return;
            }

            PositionExt[] positions = _positionDatabaseService.GetFuturesAccountID(account.ID).ToArray();
            // Futures are grouped by underlying symbol, and each group is ordered by start date so
            // every position can be compared with the one just before it.
            IDictionary<string, PositionExt[]> dict = positions.GroupBy(e => e.Instrument.UnderlyingSymbol).ToDictionary(x => x.Key, x => x.OrderBy(e => e.StartDate).ToArray());
            TimeSpan oneDay = new TimeSpan(24, 0, 0);
            foreach (string symbol in dict.Keys)
            {
                PositionExt prev = null;
                foreach (PositionExt p in dict[symbol])
                {
                    if (prev == null)
                    {
                        prev = p;
                        continue;
                    }
                    // A pair is rolled when the earlier contract expires first, has ended, the
                    // next one starts within 24 hours of that end in either direction (Duration is
                    // absolute), and both hold the same share count.
                    if (prev.Instrument.ExpirationDate != null && p.Instrument.ExpirationDate != null && prev.Instrument.ExpirationDate.Value < p.Instrument.ExpirationDate.Value)
                    {

                        if (prev.EndDate != null)
                        {
                            if ((p.StartDate - prev.EndDate.Value).Duration() < oneDay)
                            {
                                if (prev.Shares == p.Shares)
                                {
                                    RolloverFuturesPair(prev, p);
                                }
                            }
                        }
                    }
                    // The window moves on after every position, whether or not it was rolled.
                    prev = p;
                }
            }
        }

        public void RolloverFuturesPair(PositionExt @from, PositionExt to)
        {
            // The last-assigned close-trade link for the old contract is adjusted only while the
            // new position is still open.
            if (!to.IsClosed)
            {
                ILastAssignedCloseTrade latTrade = _lastAssignedCloseTradeDatabaseService.LoadByAccountAndInstrumentID(@from.AccountID, @from.Instrument.ID);
                if (latTrade != null)
                {
                    IPTrade pt = @from.Trades.First();
                    TradeExt trd = _tradeDatabaseService.Load(pt.TradeID);
                    // When the first trade link holds only part of its trade's shares, the link is
                    // cleared. Otherwise it points to the instrument's last trade dated before
                    // that trade, taken in Instrument.Trades order, or is cleared when there is
                    // none.
                    if (pt.Shares != trd.Shares)
                    {
                        latTrade.TradeID = null;
                        _lastAssignedCloseTradeDatabaseService.Update(latTrade);
                    }
                    else
                    {
                        TradeExt prev = @from.Instrument.Trades.Where(e => e.Date < trd.Date).LastOrDefault();
                        if (prev != null)
                        {
                            latTrade.TradeID = prev.ID;
                            _lastAssignedCloseTradeDatabaseService.Update(latTrade);
                        }
                        else
                        {
                            latTrade.TradeID = null;
                            _lastAssignedCloseTradeDatabaseService.Update(latTrade);
                        }
                    }
                }
            }

            // Every trade link of the old position is moved to the new one before the old position
            // is deleted below.
            foreach (IPTrade pt in _tradeDatabaseService.GetPTradesByPositionID(@from.ID))
            {
                pt.PositionID = to.ID;
                _tradeDatabaseService.UpdatePTrade(pt);
            }

            // Re-calculate fields
            to.StartDate = @from.StartDate;
            // The new open price is shifted by the gap between the old close and the new open.
            // With an old open of 100, old close 110 and new open 112, it becomes 100 - (110 -
            // 112) = 102.
            to.AverageOpenPrice = @from.AverageOpenPrice -
                                (@from.AverageClosePrice - to.AverageOpenPrice);
            to.Commission = to.Commission + @from.Commission;
            to.CommissionInBase = to.CommissionInBase + @from.CommissionInBase;

            // Initial risk, the opening trade and the start date come from the earlier leg, so the
            // merged position reads as one trade from its first entry.
            to.InitialRisk = @from.InitialRisk;
            to.InitialRiskPercent = @from.InitialRiskPercent;
            to.OpenTradeID = @from.OpenTradeID;
            to.SpecialType = Special.Rollover;
            // Profits are combined only when the new position is already closed.
            if (to.IsClosed)
            {
                to.Profit = to.Profit + @from.Profit;
                to.ProfitInBase = to.ProfitInBase + @from.ProfitInBase;
            }

            // The merged position is saved before the old one is deleted.
            _positionDatabaseService.Update(to);

            // Delete From
            _positionDatabaseService.Delete(@from);
        }
    }
}
