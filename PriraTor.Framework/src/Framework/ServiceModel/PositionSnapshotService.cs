/*
 * Turns a position's trades into a series of dated snapshots. Each snapshot holds open quantity,
 * commissions, realized profit matched by FIFO and by LIFO, average open and close prices, and
 * unrealized profit, in the instrument currency and in the account's base currency. The public
 * GetSnapshots overloads build TradeInfo records through GetTradeInfos and feed them, with an
 * ordered date sequence, into CalculateLIFO_FIFO_ProfitAndAverageCompletePackage. That method
 * walks both sequences together, keeping lots in lists of TradeLot and settling closing trades
 * through CalculateProfit. Spread positions run that walk once per leg, and option spread legs can
 * be combined per date by MergeSnapshotsOptionSpreads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

using PriraTor.View;
namespace PriraTor.Framework.ServiceModel
{
    /// <summary>
    /// Holds no state between calls except its injected services, so each snapshot run starts from
    /// its own local totals.
    /// </summary>
    public class PositionSnapshotService : IPositionSnapshotService
    {
        /// <summary>
        /// May be null; GetPrice then falls back to the trade's own price instead of reading daily
        /// bars.
        /// </summary>
        private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;

        private readonly ITradeDatabaseService _tradeDatabaseService;

        /// <summary>
        /// BinarySearch on this service returns null or an object whose Value is the rate for a
        /// currency, date and account; every caller keeps a fallback for the null case.
        /// </summary>
        private readonly ICurrencyRateSeachService _currencyRateSeachService;

        private readonly ISettingsService _settingsService;

        public PositionSnapshotService(IPriceHistoryWorkingContext priceHistoryWorkingContext, ITradeDatabaseService tradeDatabaseService, ICurrencyRateSeachService currencyRateSeachService, ISettingsService settingsService)
        {
            _priceHistoryWorkingContext = priceHistoryWorkingContext;
            _tradeDatabaseService = tradeDatabaseService;
            _currencyRateSeachService = currencyRateSeachService;
            _settingsService = settingsService;
        }

        #region Chindividual Stock/Futures/Options/Forex/CFDs.

        /// <summary>
        /// Snapshot dates are the trades' own dates, in the order pTrades is given, so pTrades must
        /// already be sorted by date or the core walk throws. The price function, when given,
        /// replaces GetPrice for every valuation.
        /// </summary>
        public IEnumerable<PositionSnapshot> GetSnapshots(AccountExt account, InstrumentExt instrument, IPTrade[] pTrades, IQuantityModifier quantityModifier, bool openPositionMode, Func<DateTime, TradeInfo, decimal> getPrice = null)
        {
            // Lazy: database lookups and rate searches run only while the core walk enumerates it.
            IEnumerable<TradeInfo> tradeInfo = GetTradeInfos(account, pTrades, quantityModifier);

            IEnumerable<DateTime> snapshotDates;

            // In open-position mode an extra date is appended after the trade dates, so the last
            // snapshot values the still-open quantity at the current price rather than at a trade
            // date.
            if (openPositionMode)
            {
                var dates = pTrades.Select(e => _tradeDatabaseService.GetTradeByID(e.TradeID).Date).ToList();
                // DateTime.Now is later than any past trade date, so it stays in order and yields
                // one trailing snapshot after all trades are used.
                dates.Add(DateTime.Now);
                snapshotDates = dates;
            }
            else
            {
                snapshotDates = pTrades.Select(e => _tradeDatabaseService.GetTradeByID(e.TradeID).Date);
            }

            return CalculateLIFO_FIFO_ProfitAndAverageCompletePackage(account, instrument, tradeInfo.GetEnumerator(), snapshotDates.GetEnumerator(), null, getPrice);
        }

        /// <summary>
        /// Loads the position's trade links and delegates to the array overload below.
        /// </summary>
        private IEnumerable<TradeInfo> GetTradeInfos(AccountExt account, PositionExt position, IQuantityModifier quantityModifier)
        {
            return GetTradeInfos(account, _tradeDatabaseService.GetPTradesByPositionID(position.ID).ToArray(), quantityModifier);
        }

        /// <summary>
        /// Iterator that builds one TradeInfo per trade link, scaled by the quantity modifier and
        /// carrying a rate into base currency. Each link costs one GetTradeByID lookup, plus a rate
        /// search when the stored rate is 1 and the currency differs from the base.
        /// </summary>
        private IEnumerable<TradeInfo> GetTradeInfos(AccountExt account, IPTrade[] trades, IQuantityModifier quantityModifier)
        {
            foreach (var e in trades)
            {
                var trade = _tradeDatabaseService.GetTradeByID(e.TradeID);

                var exchangeRate = 1m;

                // A trade in the account's base currency always gets rate 1.
                if (account.BaseCurrency != trade.Instrument.ISOCurrencySymbol)
                {
                    // A stored rate of exactly 1 on a foreign-currency trade is treated as unset,
                    // and the rate is searched for the trade's date. If the search finds nothing,
                    // the rate stays 1.
                    if (trade.ExchangeRateToBase == 1m)
                    {
                        var currencyRate = _currencyRateSeachService.BinarySearch(trade.Instrument.ISOCurrencySymbol, trade.Date, trade.AccountID);
                        if (currencyRate != null)
                            exchangeRate = currencyRate.Value;
                    }
                    else
                    {
                        exchangeRate = trade.ExchangeRateToBase;
                    }
                }

                // Shares scale by the modifier, and commission is prorated by the link's part of
                // the trade. Example: a 100-share trade with commission 10, a link of 40 shares
                // and Percentage 0.5 give shares 20 and commission 0.5*10*40/100 = 2.
                yield return new TradeInfo(trade.ID, trade.Instrument.Ticker, trade.Date, e.Shares * quantityModifier.Percentage, trade.Price, quantityModifier.Percentage * trade.Commission * e.Shares / trade.Shares, trade.Instrument.ID, trade.Instrument.Type, trade.AccountID, trade.Instrument.ISOCurrencySymbol, exchangeRate, trade.Instrument.Multiplier);
            }
        }

        /// <summary>
        /// Merges the trade stream and the date stream into snapshots. Trades dated on or before
        /// the current date are applied one at a time, and a date is emitted once the next trade
        /// lies after it. Flip-to-flat, reversal and same-day direction changes force extra
        /// snapshots. When positionSnapshot is given, its commission and profit totals and its
        /// average offset seed the run, which lets spread legs continue from the previous leg.
        /// </summary>
        private IEnumerable<PositionSnapshot> CalculateLIFO_FIFO_ProfitAndAverageCompletePackage(AccountExt account, InstrumentExt instrument, IEnumerator<TradeInfo> tradeInfos, IEnumerator<DateTime> snapshotDates, PositionSnapshot positionSnapshot, Func<DateTime, TradeInfo, decimal> getPrice)
        {
            // Both enumerators are advanced once up front, and the loop reads Current from then
            // on.
            var hasDates = snapshotDates.MoveNext();
            var hasTrades = tradeInfos.MoveNext();

            var calculationMethod = GetProfitCalculationMethodBySecType(instrument.Type);

            // Without a caller-supplied price function, GetPrice values each snapshot.
            Func<DateTime, TradeInfo, decimal> fnGetPrice = getPrice ?? new Func<DateTime, TradeInfo, decimal>(GetPrice);

            // Running totals for the current round of the position. They are reset to zero
            // whenever the position goes flat at a snapshot, so every open-to-flat round reports
            // its own commissions and profits.
            var totalShares = 0m;
            var totalLong = 0m;
            var totalCommissionOriginal = 0m;
            var totalCommissionInBase = 0m;
            var fifoProfitOriginal = 0m;
            var fifoProfitInBase = 0m;
            var lifoProfitOriginal = 0m;
            var lifoProfitInBase = 0m;
            var closedCommissionInBase = 0m;
            // averageLongPrice is the share-weighted price of the FIFO-matched open lots and
            // averageShortPrice that of the LIFO-matched open lots. The two close averages come
            // from the recorded non-opening trades.
            var averageLongPrice = 0m;
            var averageShortPrice = 0m;
            var averageClosePriceFifo = 0m;
            var averageClosePriceLifo = 0m;

            // With no dates nothing is yielded, and the trade enumerator is never read.
            if (!hasDates)
                yield break;

            // longHistoryFifo holds open lots consumed from the front, and shortHistoryFifo open
            // lots consumed from the back (CalculateProfit with FIFO false). longHistoryLifo and
            // shortHistoryLifo record every trade after the opening one and are never consumed;
            // they only feed the average close prices.
            var longHistoryFifo = new List<TradeLot>();
            var shortHistoryFifo = new List<TradeLot>();
            var longHistoryLifo = new List<TradeLot>();
            var shortHistoryLifo = new List<TradeLot>();

            // True whenever the next applied trade opens a new position: at the start, and again
            // after a trade brings totalShares to zero.
            var gotFirstTrade = true;

            var firstTradeDirection = tradeInfos.Current.TradeDirection;

            TradeInfo lastTradeInfo = null;

            // Trades applied since the last emitted snapshot; they are attached to that snapshot
            // and then cleared.
            var currentTradeInfos = new List<TradeInfo>();

            // ProfitInfo entries realized since the last snapshot; every emit passes copies and
            // then clears them.
            var fifoProfitInfoList = new List<ProfitInfo>();
            var lifoProfitInfoList = new List<ProfitInfo>();

            // MinValue lets any first date pass the ordering check.
            var prevPackageDate = DateTime.MinValue;

            var averageClosePrice = 0m;

            // Seeding carries the previous leg's totals forward. averageClosePrice becomes an
            // offset, added to the new average open prices and subtracted again when unrealized
            // profit is computed.
            if (positionSnapshot != null)
            {
                totalCommissionOriginal += positionSnapshot.CommissionOriginal;
                totalCommissionInBase += positionSnapshot.CommissionInBase;
                fifoProfitInBase += positionSnapshot.FifoProfitInBase;
                fifoProfitOriginal += positionSnapshot.FifoProfitOriginal;
                lifoProfitInBase += positionSnapshot.LifoProfitInBase;
                lifoProfitOriginal += positionSnapshot.LifoProfitOriginal;
                averageClosePrice = positionSnapshot.FifoAveragePrice - positionSnapshot.FifoAverageClosePrice;
            }

            while (hasDates)
            {
                // Dates may repeat but must never go backwards.
                if (snapshotDates.Current < prevPackageDate)
                    throw new Exception("Dates must be ordered!");

                if (hasTrades)
                {
                    var newTradeInfo = tradeInfos.Current;

                    // When two consecutive trades on the same day have opposite signs, the state
                    // built so far is emitted before the new trade is applied, so each same-day
                    // direction change gets its own snapshot.
                    if (lastTradeInfo != null && Math.Sign(lastTradeInfo.Shares) != Math.Sign(newTradeInfo.Shares) && lastTradeInfo.Date == newTradeInfo.Date)
                    {
                        var settlementDate = snapshotDates.Current;

                        var rate = _currencyRateSeachService.BinarySearch(instrument.ISOCurrencySymbol, settlementDate, newTradeInfo.AccountID);

                        var pSettlement = fnGetPrice(settlementDate, lastTradeInfo);

                        // In original-currency mode, the base commission of the profits being
                        // reported is added to the closed-commission tally.
                        if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency)
                        {
                            if (fifoProfitInfoList.Count > 0)
                                closedCommissionInBase += fifoProfitInfoList.Sum(p => p.CommissionInBase);
                        }

                        yield return new PositionSnapshot(instrument, settlementDate, totalShares, totalCommissionOriginal, totalCommissionInBase, fifoProfitOriginal, fifoProfitInBase, lifoProfitOriginal, lifoProfitInBase, CalculateUnrealizedProfit(totalShares, averageLongPrice - averageClosePrice, pSettlement, instrument.Multiplier), CalculateUnrealizedProfit(totalShares, averageShortPrice - averageClosePrice, pSettlement, instrument.Multiplier), newTradeInfo.AccountID, false, currentTradeInfos.ToArray(), pSettlement, rate?.Value ?? newTradeInfo.ExchangeRateToBase, fifoProfitInfoList.ToList(), lifoProfitInfoList.ToList(), averageLongPrice, averageShortPrice, averageClosePriceFifo, averageClosePriceLifo, totalLong);

                        // Clearing here keeps realized profits and trades from being reported in
                        // two snapshots.
                        fifoProfitInfoList.Clear();
                        lifoProfitInfoList.Clear();

                        currentTradeInfos.Clear();
                    }

                    // Emits the current date when the next trade lies after it. It also emits,
                    // even though dates are equal, when the previous trade on the same day closed
                    // the position to zero with profit pending and a different trade reopens it,
                    // so the closed round is reported before the reopening.
                    if (snapshotDates.Current < newTradeInfo.Date || gotFirstTrade && lastTradeInfo != null && lastTradeInfo.Date == newTradeInfo.Date && lastTradeInfo.ID != newTradeInfo.ID && fifoProfitInfoList.Count != 0)
                    {
                        var snapshotDate = snapshotDates.Current;

                        var lastRate = _currencyRateSeachService.BinarySearch(instrument.ISOCurrencySymbol, snapshotDate, newTradeInfo.AccountID);

                        var pri = fnGetPrice(snapshotDate, lastTradeInfo);

                        if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency)
                        {
                            if (fifoProfitInfoList.Count > 0)
                                closedCommissionInBase += fifoProfitInfoList.Sum(p => p.CommissionInBase);
                        }

                        yield return new PositionSnapshot(instrument, snapshotDate, totalShares, totalCommissionOriginal, totalCommissionInBase, fifoProfitOriginal, fifoProfitInBase, lifoProfitOriginal, lifoProfitInBase, CalculateUnrealizedProfit(totalShares, averageLongPrice - averageClosePrice, pri, instrument.Multiplier), CalculateUnrealizedProfit(totalShares, averageShortPrice - averageClosePrice, pri, instrument.Multiplier), newTradeInfo.AccountID, false, currentTradeInfos.ToArray(), pri, lastRate?.Value ?? newTradeInfo.ExchangeRateToBase, fifoProfitInfoList.ToList(), lifoProfitInfoList.ToList(), averageLongPrice, averageShortPrice, averageClosePriceFifo, averageClosePriceLifo, totalLong);

                        fifoProfitInfoList.Clear();
                        lifoProfitInfoList.Clear();

                        currentTradeInfos.Clear();

                        // A flat position ends the round: totals restart at zero so the next
                        // position does not inherit the closed round's profit and commission.
                        if (totalShares == 0)
                        {
                            totalCommissionInBase = 0;
                            totalCommissionOriginal = 0;

                            fifoProfitOriginal = 0;
                            fifoProfitInBase = 0;

                            lifoProfitOriginal = 0;
                            lifoProfitInBase = 0;

                            totalLong = 0;
                        }

                        // Reopening on the same day applies the new trade here as an opening trade
                        // and advances only the trade stream, so the same date is still current
                        // for later trades.
                        if (gotFirstTrade && lastTradeInfo != null && lastTradeInfo.Date == newTradeInfo.Date && lastTradeInfo.ID != newTradeInfo.ID)
                        {
                            totalCommissionOriginal += newTradeInfo.Commission;
                            totalCommissionInBase += newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase;

                            // totalLong only grows with trades in the opening direction.
                            if (firstTradeDirection == newTradeInfo.TradeDirection) totalLong += newTradeInfo.Shares;

                            totalShares += newTradeInfo.Shares;

                            averageLongPrice = newTradeInfo.Price;
                            averageShortPrice = newTradeInfo.Price;
                            firstTradeDirection = newTradeInfo.TradeDirection;

                            longHistoryFifo.Add(new TradeLot(newTradeInfo.Shares, newTradeInfo.Price, newTradeInfo.PriceInBase, newTradeInfo.Commission, newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date));
                            shortHistoryFifo.Add(new TradeLot(newTradeInfo.Shares, newTradeInfo.Price, newTradeInfo.PriceInBase, newTradeInfo.Commission, newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date));

                            gotFirstTrade = false;

                            lastTradeInfo = tradeInfos.Current;

                            currentTradeInfos.Add(tradeInfos.Current);

                            hasTrades = tradeInfos.MoveNext();
                        }
                        else
                        {
                            // Every trade up to this date has been applied, so the walk moves to
                            // the next date.
                            hasDates = snapshotDates.MoveNext();
                        }
                    }
                    else
                    {
                        // Opening trade: the position, commission and both open-lot lists start
                        // from this single trade, and both average prices equal its price.
                        if (gotFirstTrade)
                        {
                            totalCommissionOriginal += newTradeInfo.Commission;
                            totalCommissionInBase += newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase;

                            totalShares += newTradeInfo.Shares;
                            totalLong += newTradeInfo.Shares;

                            averageLongPrice = newTradeInfo.Price;
                            averageShortPrice = newTradeInfo.Price;
                            firstTradeDirection = newTradeInfo.TradeDirection;

                            longHistoryFifo.Add(new TradeLot(newTradeInfo.Shares, newTradeInfo.Price, newTradeInfo.PriceInBase, newTradeInfo.Commission, newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date));
                            shortHistoryFifo.Add(new TradeLot(newTradeInfo.Shares, newTradeInfo.Price, newTradeInfo.PriceInBase, newTradeInfo.Commission, newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date));

                            gotFirstTrade = false;
                        }
                        else
                        {
                            // Quantity before this trade, needed to detect a reversal and to know
                            // how much of it is closed.
                            var sharesBefore = totalShares;

                            if (firstTradeDirection == newTradeInfo.TradeDirection)
                                totalLong += newTradeInfo.Shares;

                            totalShares += newTradeInfo.Shares;

                            // Reaching exactly zero marks the next trade as an opening trade.
                            if (totalShares == 0) gotFirstTrade = true;

                            // Strict sign change, such as long to short, in a single trade.
                            // Landing exactly on zero is not a reversal and goes through the
                            // ordinary branch below.
                            if (sharesBefore > 0 && totalShares < 0 || sharesBefore < 0 && totalShares > 0)
                            {
                                var commission = newTradeInfo.Commission * ((newTradeInfo.Shares - totalShares) / newTradeInfo.Shares);
                                var commissionInBase = newTradeInfo.Commission * ((newTradeInfo.Shares - totalShares) / newTradeInfo.Shares) * newTradeInfo.ExchangeRateToBase;

                                totalCommissionOriginal += commission;
                                totalCommissionInBase += commissionInBase;

                                var closePrice = fnGetPrice(snapshotDates.Current, newTradeInfo);

                                // Closes exactly the old quantity (-sharesBefore) against the FIFO and
                                // LIFO open-lot lists. ToArray forces the lazy CalculateProfit to
                                // run now, which is when the lists are changed.
                                var fifoProfitInfos = CalculateProfit(newTradeInfo.TradeDirection, -sharesBefore, newTradeInfo.Price, newTradeInfo.PriceInBase, commission, commissionInBase, newTradeInfo.Date, instrument.Multiplier, longHistoryFifo, firstTradeDirection, true, calculationMethod, newTradeInfo.ExchangeRateToBase).ToArray();

                                var lifoProfitInfos = CalculateProfit(newTradeInfo.TradeDirection, -sharesBefore, newTradeInfo.Price, newTradeInfo.PriceInBase, commission, commissionInBase, newTradeInfo.Date, instrument.Multiplier, shortHistoryFifo, firstTradeDirection, false, calculationMethod, newTradeInfo.ExchangeRateToBase).ToArray();

                                // The closing part is recorded with the old position's quantity
                                // for the average close price calculation.
                                longHistoryLifo.Add(new TradeLot(sharesBefore, newTradeInfo.Price, newTradeInfo.PriceInBase, commission, commissionInBase, newTradeInfo.Date));
                                shortHistoryLifo.Add(new TradeLot(sharesBefore, newTradeInfo.Price, newTradeInfo.PriceInBase, commission, commissionInBase, newTradeInfo.Date));

                                fifoProfitOriginal += fifoProfitInfos.Sum(e => e.ProfitInOriginal);
                                fifoProfitInBase += fifoProfitInfos.Sum(e => e.ProfitInBase);

                                lifoProfitOriginal += lifoProfitInfos.Sum(e => e.ProfitInOriginal);
                                lifoProfitInBase += lifoProfitInfos.Sum(e => e.ProfitInBase);

                                fifoProfitInfoList.AddRange(fifoProfitInfos);
                                lifoProfitInfoList.AddRange(lifoProfitInfos);

                                // Rate for the reversal snapshot: 1 for base-currency trades,
                                // otherwise the searched rate for the current date, staying 1 when
                                // none is found.
                                var reversalRate = 1m;

                                if (lastTradeInfo.Currency != account.BaseCurrency)
                                {
                                    if (lastTradeInfo.Date == snapshotDates.Current && reversalRate != 1m)
                                    {
                                        reversalRate = lastTradeInfo.ExchangeRateToBase;
                                    }
                                    else
                                    {
                                        var currencyDate = _currencyRateSeachService.BinarySearch(instrument.ISOCurrencySymbol, snapshotDates.Current, lastTradeInfo.AccountID);
                                        if (currencyDate != null)
                                            reversalRate = currencyDate.Value;
                                    }
                                }

                                // In original-currency mode the reversal snapshot reports as base
                                // commission only the closed commissions gathered so far, not a
                                // conversion of the running total.
                                if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency)
                                {
                                    if (fifoProfitInfoList.Count > 0)
                                    {
                                        closedCommissionInBase += fifoProfitInfoList.Sum(p => p.CommissionInBase);
                                        totalCommissionInBase = closedCommissionInBase;
                                    }
                                }

                                var settlementDate = snapshotDates.Current;

                                // The reversal snapshot reports zero shares, is flagged as closed,
                                // and lists only the reversing trade.
                                yield return new PositionSnapshot(instrument, settlementDate, 0m, totalCommissionOriginal, totalCommissionInBase, fifoProfitOriginal, fifoProfitInBase, lifoProfitOriginal, lifoProfitInBase, CalculateUnrealizedProfit(totalShares, averageLongPrice - averageClosePrice, closePrice, instrument.Multiplier), CalculateUnrealizedProfit(totalShares, averageShortPrice - averageClosePrice, closePrice, instrument.Multiplier), newTradeInfo.AccountID, true, new[] { newTradeInfo }, closePrice, reversalRate, fifoProfitInfoList.ToList(), lifoProfitInfoList.ToList(), averageLongPrice, averageShortPrice, averageClosePriceFifo, averageClosePriceLifo, totalLong);

                                fifoProfitInfoList.Clear();
                                lifoProfitInfoList.Clear();

                                closedCommissionInBase = 0;

                                // After the snapshot the totals restart with the new position,
                                // carrying the rest of the trade's commission (totalShares /
                                // Shares of it) and no realized profit.
                                totalCommissionOriginal = newTradeInfo.Commission * (totalShares / newTradeInfo.Shares);
                                totalCommissionInBase = newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase * (totalShares / newTradeInfo.Shares);

                                fifoProfitOriginal = 0;
                                fifoProfitInBase = 0;

                                lifoProfitOriginal = 0;
                                lifoProfitInBase = 0;

                                firstTradeDirection = newTradeInfo.TradeDirection;

                                // Closing -sharesBefore must have consumed every open lot; a leftover lot
                                // would make the new position's lots inconsistent, so the walk
                                // throws.
                                if (longHistoryFifo.Count != 0)
                                    throw new Exception("Consistency error!");

                                longHistoryFifo.Add(new TradeLot(totalShares, newTradeInfo.Price, newTradeInfo.PriceInBase, totalCommissionOriginal, totalCommissionOriginal * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date));

                                if (shortHistoryFifo.Count != 0)
                                    throw new Exception("Consistency error!");

                                shortHistoryFifo.Add(new TradeLot(totalShares, newTradeInfo.Price, newTradeInfo.PriceInBase, totalCommissionOriginal, totalCommissionOriginal * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date));
                            }
                            else
                            {
                                // Adding to or reducing the position without a reversal.
                                totalCommissionOriginal += newTradeInfo.Commission;

                                // Original-currency mode converts the whole running commission at
                                // this trade's rate. The other mode sums each trade's commission
                                // at that trade's own rate.
                                if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency)
                                {
                                    totalCommissionInBase = totalCommissionOriginal * newTradeInfo.ExchangeRateToBase;
                                }
                                else
                                {
                                    totalCommissionInBase += newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase;
                                }

                                var newTradePrice = newTradeInfo.Price;

                                var newTradePriceInBase = newTradeInfo.PriceInBase;

                                // Same-direction trades just append a lot. Opposite trades consume
                                // lots and yield ProfitInfo, with the FIFO call taking lots from
                                // the front and the LIFO call from the back.
                                var fifoProfitInfos = CalculateProfit(newTradeInfo.TradeDirection, newTradeInfo.Shares, newTradePrice, newTradePriceInBase, newTradeInfo.Commission, newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date, instrument.Multiplier, longHistoryFifo, firstTradeDirection, true, calculationMethod, newTradeInfo.ExchangeRateToBase).ToArray();

                                var lifoProfitInfos = CalculateProfit(newTradeInfo.TradeDirection, newTradeInfo.Shares, newTradePrice, newTradePriceInBase, newTradeInfo.Commission, newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date, instrument.Multiplier, shortHistoryFifo, firstTradeDirection, false, calculationMethod, newTradeInfo.ExchangeRateToBase).ToArray();

                                // Every non-opening trade, whether it adds or reduces, is recorded
                                // for the average close prices.
                                longHistoryLifo.Add(new TradeLot(newTradeInfo.Shares, newTradeInfo.Price, newTradeInfo.PriceInBase, newTradeInfo.Commission, newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date));
                                shortHistoryLifo.Add(new TradeLot(newTradeInfo.Shares, newTradeInfo.Price, newTradeInfo.PriceInBase, newTradeInfo.Commission, newTradeInfo.Commission * newTradeInfo.ExchangeRateToBase, newTradeInfo.Date));

                                fifoProfitOriginal += fifoProfitInfos.Sum(e => e.ProfitInOriginal);
                                fifoProfitInBase += fifoProfitInfos.Sum(e => e.ProfitInBase);

                                lifoProfitOriginal += lifoProfitInfos.Sum(e => e.ProfitInOriginal);
                                lifoProfitInBase += lifoProfitInfos.Sum(e => e.ProfitInBase);

                                fifoProfitInfoList.AddRange(fifoProfitInfos);
                                lifoProfitInfoList.AddRange(lifoProfitInfos);
                            }
                        }

                        // Applied trades are remembered for pricing, for the same-day checks above
                        // and for the next snapshot's trade list.
                        lastTradeInfo = tradeInfos.Current;
                        currentTradeInfos.Add(tradeInfos.Current);

                        hasTrades = tradeInfos.MoveNext();
                    }

                    // Averages are recomputed after every step from whatever lots remain. The
                    // seeded offset is added so that spread legs keep the previous leg's level.
                    if (longHistoryFifo.Count != 0)
                    {
                        averageLongPrice = averageClosePrice + GetPriceFromHistoryWithStatisticValues(longHistoryFifo);
                    }

                    if (shortHistoryFifo.Count != 0)
                    {
                        averageShortPrice = averageClosePrice + GetPriceFromHistoryWithStatisticValues(shortHistoryFifo);
                    }

                    // Both close averages use the non-consumed trade records, so they change
                    // whenever a non-opening trade is added.
                    if (longHistoryLifo.Count != 0)
                    {
                        averageClosePriceFifo = GetPriceFromHistoryWithStatisticValues(longHistoryLifo);
                    }

                    if (shortHistoryLifo.Count != 0)
                    {
                        averageClosePriceLifo = GetPriceFromHistoryWithStatisticValues(shortHistoryLifo);
                    }

                    // Skipped when the date stream just ended, so the last real date stays as the
                    // ordering reference.
                    if (hasDates)
                        prevPackageDate = snapshotDates.Current;

                    continue;
                }

                // No trades remain. A date is emitted only if some trade has been applied since
                // the last cleared snapshot.
                if (currentTradeInfos.Count != 0)
                {
                    var rate = 1m;

                    // Uses the searched rate for this date when one exists, otherwise the last
                    // trade's rate; base-currency positions use 1.
                    if (lastTradeInfo.Currency != account.BaseCurrency)
                    {
                        var currencyDate = _currencyRateSeachService.BinarySearch(instrument.ISOCurrencySymbol, snapshotDates.Current, lastTradeInfo.AccountID);
                        if (currencyDate != null)
                        {
                            rate = currencyDate.Value;
                        }
                        else
                        {
                            rate = lastTradeInfo.ExchangeRateToBase;
                        }
                    }

                    var settlementDate = snapshotDates.Current;

                    var closePrice = fnGetPrice(settlementDate, lastTradeInfo);

                    // In original-currency mode with profits to report, a flat position shows its
                    // closed commissions, and an open one converts its total commission at this
                    // date's rate.
                    if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency && fifoProfitInfoList.Count > 0)
                    {
                        if (totalShares == 0)
                        {
                            closedCommissionInBase += fifoProfitInfoList.Sum(p => p.CommissionInBase);
                            totalCommissionInBase = closedCommissionInBase;
                        }
                        else
                        {
                            totalCommissionInBase = totalCommissionOriginal * rate;
                        }
                    }

                    // currentTradeInfos is not cleared here, so every following date also yields a
                    // snapshot with the same trades, valued at that date's price. This is how the
                    // trailing DateTime.Now date in open-position mode gets a snapshot.
                    yield return new PositionSnapshot(instrument, settlementDate, totalShares, totalCommissionOriginal, totalCommissionInBase, fifoProfitOriginal, fifoProfitInBase, lifoProfitOriginal, lifoProfitInBase, CalculateUnrealizedProfit(totalShares, averageLongPrice - averageClosePrice, closePrice, instrument.Multiplier), CalculateUnrealizedProfit(totalShares, averageShortPrice - averageClosePrice, closePrice, instrument.Multiplier), lastTradeInfo.AccountID, totalShares == 0, currentTradeInfos.ToArray(), closePrice, rate, fifoProfitInfoList.ToList(), lifoProfitInfoList.ToList(), averageLongPrice, averageShortPrice, averageClosePriceFifo, averageClosePriceLifo, totalLong);

                    fifoProfitInfoList.Clear();
                    lifoProfitInfoList.Clear();

                    // Resetting when flat makes later trailing snapshots show zero totals for the
                    // finished round.
                    if (totalShares == 0)
                    {
                        totalCommissionInBase = 0;
                        totalCommissionOriginal = 0;

                        fifoProfitOriginal = 0;
                        fifoProfitInBase = 0;

                        lifoProfitOriginal = 0;
                        lifoProfitInBase = 0;
                    }
                }

                // Dates in this branch advance one by one until the stream ends.
                prevPackageDate = snapshotDates.Current;
                hasDates = snapshotDates.MoveNext();
            }
        }

        /// <summary>
        /// Price used to value a snapshot. It returns 0 without a trade, which makes unrealized
        /// profit 0. It returns the trade's own price on the trade's date, and otherwise the close
        /// of the daily bar nearest the date.
        /// </summary>
        private decimal GetPrice(DateTime snapshotDate, TradeInfo tradeInfo)
        {
            if (tradeInfo == null)
                return decimal.Zero;

            if (snapshotDate == tradeInfo.Date)
                return tradeInfo.Price;

            if (_priceHistoryWorkingContext != null)
            {
                var p = _priceHistoryWorkingContext.GetClosestDate(tradeInfo.InstrumentID, BarSize.Daily, snapshotDate);

                // A missing bar or a zero close falls back to the trade price, so unrealized
                // profit is never computed against a zero price here.
                return p == null || p.Close.Value == 0m ? tradeInfo.Price : p.Close.Value;
            }
            else
            {
                return tradeInfo.Price;
            }
        }

        /// <summary>
        /// Share-weighted average price of the lots. Example: 100 at 10 and 50 at 13 give (1000 +
        /// 650) / 150 = 11. Short lots carry negative shares, so value and shares keep the same
        /// sign. A net of zero shares returns 0.
        /// </summary>
        private decimal GetPriceFromHistoryWithStatisticValues(IEnumerable<TradeLot> history)
        {
            var totalValue = 0m;
            var totalShares = 0m;

            foreach (var item in history)
            {
                totalValue = totalValue + item.Shares * item.Price;
                totalShares += item.Shares;
            }

            return totalShares != 0 ? totalValue / totalShares : decimal.Zero;
        }

        /// <summary>
        /// Example: 100 shares, average 10, last 12, multiplier 1 give 200. -50 shares, average 20,
        /// last 18 give (18 - 20) * -50 = 100. A zero last price is read as no price and gives 0.
        /// </summary>
        public decimal CalculateUnrealizedProfit(decimal shares, decimal averagePrice, decimal lastPrice, decimal multiplier)
        {
            return lastPrice == decimal.Zero ? decimal.Zero : (lastPrice - averagePrice) * shares * multiplier;
        }

        /// <summary>
        /// Lazy iterator: it changes the history list and its lots only while being enumerated, so
        /// callers must enumerate it exactly once, as the ToArray calls do. A trade in the
        /// position's direction only appends a lot and yields nothing. Otherwise it consumes lots
        /// from the front (FIFO) or the back and yields one ProfitInfo per lot touched.
        /// </summary>
        private IEnumerable<ProfitInfo> CalculateProfit(TradeDirection newTradeDirection, decimal newShares, decimal newPrice, decimal newPriceInBase, decimal commission, decimal commissionInBase, DateTime date, decimal multiplier, List<TradeLot> history, TradeDirection positionTradeDirection, bool FIFO, ProfitCalculationOfNonBaseCurrency.CalculationMethod calculationMethod, decimal exchangeRate)
        {
            if (positionTradeDirection == newTradeDirection)
            {
                history.Add(new TradeLot(newShares, newPrice, newPriceInBase, commission, commissionInBase, date));
            }
            else
            {
                var remainingShares = newShares;

                // Stops when the trade is fully matched or no lots remain; any unmatched rest is
                // dropped.
                while (remainingShares != 0 && history.Count != 0)
                {
                    var tri = history[FIFO ? 0 : history.Count - 1];

                    // The price difference is taken newPrice minus lot price on the matched
                    // quantity, then multiplied by -1 when the position direction is Sell and by +1
                    // otherwise.
                    var sign = positionTradeDirection == TradeDirection.Sell ? -1 : 1;

                    var shareDifferenceForTri = (newPrice - tri.Price) * Math.Min(Math.Abs(remainingShares), Math.Abs(tri.Shares)) * sign;

                    // Splits commissions through ref, reducing the closing trade's remaining
                    // commission and the lot's stored commission in place. It must run before the
                    // lot's Shares change below, because it reads the pre-match share counts.
                    var commissionDifference = CalculateCommissionDifferencePerTrade(remainingShares, ref commission, tri.Shares, ref tri.Commission);

                    var shareDifferenceInBase = default(decimal);
                    var commissionDifferenceInBase = default(decimal);

                    // Base-currency result per lot: in currency-trade mode it comes from the base
                    // prices and the separately prorated base commissions; in original-currency
                    // mode it is the original result converted at the closing trade's rate.
                    if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InResultOfCurrencyTrade)
                    {
                        shareDifferenceInBase = (newPriceInBase - tri.PriceInBase) * Math.Min(Math.Abs(remainingShares), Math.Abs(tri.Shares)) * sign;

                        commissionDifferenceInBase = CalculateCommissionDifferencePerTrade(remainingShares, ref commissionInBase, tri.Shares, ref tri.CommissionInBase);
                    }
                    else if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency)
                    {
                        shareDifferenceInBase = shareDifferenceForTri * exchangeRate;

                        commissionDifferenceInBase = commissionDifference * exchangeRate;
                    }
                    else
                    {
                        throw new Exception("Unknown calculation method");
                    }

                    // Partial match shrinks the lot, since the opposite signs reduce its size; a
                    // full match removes it and carries the rest forward. Example: FIFO lots 100
                    // and 50 with a trade of -120 remove the first lot (remaining -20), then leave
                    // the second at 30.
                    if (Math.Abs(tri.Shares) > Math.Abs(remainingShares))
                    {
                        tri.Shares += remainingShares;
                        remainingShares = 0;
                    }
                    else
                    {
                        history.RemoveAt(FIFO ? 0 : history.Count - 1);

                        remainingShares = remainingShares + tri.Shares;
                    }

                    // Profit figures are scaled by the contract multiplier; commissions are not.
                    // The last argument is the lot's share count after the match.
                    var profitInfo = new ProfitInfo(shareDifferenceInBase * multiplier, shareDifferenceForTri * multiplier, commissionDifference, commissionDifferenceInBase, tri.Date, date, tri.Shares); yield return profitInfo;
                }
            }
        }

        /// <summary>
        /// Returns the commission attributable to one match and prorates what is left on the larger
        /// side. Example: a trade of -120 with commission 6 against a lot of 100 with commission 5
        /// gives 5 + 6*100/120 = 10 and leaves the trade 1. Then -20 against a lot of 50 with
        /// commission 2.5 gives 1 + 2.5*20/50 = 2 and leaves the lot 1.5.
        /// </summary>
        private decimal CalculateCommissionDifferencePerTrade(decimal trade, ref decimal commission, decimal position, ref decimal positionCommission)
        {
            if ((Math.Abs(trade) > Math.Abs(position)))
            {
                // The trade outlasts the lot: all of the lot's commission plus the trade's share
                // for the lot's size. The lot is removed afterwards, so its commission is not
                // reduced.
                var commissionDiff = positionCommission + commission * Math.Abs(position / trade);

                commission = commission * (1 - Math.Abs(position / trade));
                return commissionDiff;
            }
            else
            {
                // Equal sizes use up both commissions in full; nothing is left on either side.
                if (Math.Abs(trade) == Math.Abs(position))
                {
                    return commission + positionCommission;
                }
                else
                {
                    // The lot outlasts the trade: all of the trade's commission plus the lot's
                    // share for the trade's size, with the rest staying on the lot.
                    var commissionDiff = commission + positionCommission * Math.Abs(trade / position);
                    positionCommission = positionCommission * (1 - Math.Abs(trade / position));
                    return commissionDiff;
                }
            }
        }

        /// <summary>
        /// Chooses the non-base-currency profit method per instrument type from the general
        /// settings. All option kinds share one setting, and unlisted types use original-currency
        /// conversion.
        /// </summary>
        private ProfitCalculationOfNonBaseCurrency.CalculationMethod GetProfitCalculationMethodBySecType(InstrumentType type)
        {
            var profitSettingsToBase = _settingsService.GeneralSettings.PLCalcOfNonBasecurrency;

            switch (type)
            {
                case InstrumentType.Stock:
                    return profitSettingsToBase.Stock;

                case InstrumentType.Futures:
                    return profitSettingsToBase.Future;

                case InstrumentType.Option:
                case InstrumentType.IndividualFutureOption:
                case InstrumentType.FuturesOption:
                    return profitSettingsToBase.Option;

                case InstrumentType.Forex:
                    return profitSettingsToBase.Forex;

                case InstrumentType.CFD:
                    return profitSettingsToBase.CFD;

                default:
                    return ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency;
            }
        }

        /// <summary>
        /// Single-date lookup with option spread legs merged. It returns the last snapshot
        /// produced, or null when the walk yields none.
        /// </summary>
        public PositionSnapshot GetSnapshot(AccountExt account, PositionExt position, DateTime date, IQuantityModifier quantityModifier = null)
        {
            return GetSnapshots(account, position, new[] { date }, true, quantityModifier).LastOrDefault();
        }

        /// <summary>
        /// Dispatches by the position's special type. enumDate is enumerated once per leg for
        /// spreads, so it must be re-enumerable and in ascending order.
        /// </summary>
        public IEnumerable<PositionSnapshot> GetSnapshots(AccountExt account, PositionExt position, IEnumerable<DateTime> enumDate, bool mergeSnapshots = true, IQuantityModifier quantityModifier = null, Func<DateTime, TradeInfo, decimal> getPrice = null)
        {
            if (quantityModifier == null)
                quantityModifier = OneQuantityModifier.One;

            // Plain spread: legs are processed in the order of their first trade, each seeded with
            // the last snapshot of the previous leg so totals accumulate. Every leg is computed
            // with the position's own instrument.
            if (position.SpecialType == Special.Spread)
            {
                var instruments = position.Trades.OrderBy(e => _tradeDatabaseService.GetTradeByID(e.TradeID).Date).Select(e => _tradeDatabaseService.GetTradeByID(e.TradeID).Instrument.ID).Distinct().ToList();
                var dictTradeInfosPerInstrument = GetTradeInfos(account, position, quantityModifier).GroupBy(e => e.InstrumentID).ToDictionary(e => e.Key, e => e.ToList());

                var result = new List<PositionSnapshot>();

                PositionSnapshot lastSnapshot = null;

                foreach (var instrumentID in instruments)
                {
                    // ToArray runs the lazy walk now, so lastSnapshot is available to seed the
                    // next leg.
                    result.AddRange(CalculateLIFO_FIFO_ProfitAndAverageCompletePackage(account, position.Instrument, dictTradeInfosPerInstrument[instrumentID].GetEnumerator(), enumDate.GetEnumerator(), lastSnapshot, getPrice).ToArray());
                    lastSnapshot = result.LastOrDefault();
                }

                return result;
            }
            else if (position.SpecialType == Special.OptionSpread)
            {
                // Option spread: each leg runs with its own instrument and no seed, and its
                // snapshots are grouped by date.
                var instruments = position.Trades.OrderBy(e => _tradeDatabaseService.GetTradeByID(e.TradeID).Date).Select(e => _tradeDatabaseService.GetTradeByID(e.TradeID).Instrument).Distinct().ToList();

                var dictTradeInfosPerInstrument = GetTradeInfos(account, position, quantityModifier).GroupBy(e => e.InstrumentID).ToDictionary(e => e.Key, e => e.ToList());

                var result = new Dictionary<DateTime, List<PositionSnapshot>>();

                foreach (var ins in instruments)
                {
                    foreach (var positionSnapshot in CalculateLIFO_FIFO_ProfitAndAverageCompletePackage(account, ins, dictTradeInfosPerInstrument[ins.ID].GetEnumerator(), enumDate.GetEnumerator(), null, getPrice).ToArray())
                    {
                        if (!result.ContainsKey(positionSnapshot.Date))
                            result[positionSnapshot.Date] = new List<PositionSnapshot>();

                        result[positionSnapshot.Date].Add(positionSnapshot);
                    }
                }

                // Merging yields one combined snapshot per date; otherwise all leg snapshots are
                // returned grouped by date.
                if (mergeSnapshots)
                    return MergeSnapshotsOptionSpreads(account, position.Instrument, result);
                var list = new List<PositionSnapshot>();
                if (result.Keys.Count != 0) foreach (var kv in result) list.AddRange(kv.Value);
                return list;
            }

            // Ordinary position: one lazy walk over all its trades.
            return CalculateLIFO_FIFO_ProfitAndAverageCompletePackage(account, position.Instrument, GetTradeInfos(account, position, quantityModifier).GetEnumerator(), enumDate.GetEnumerator(), null, getPrice);
        }

        /// <summary>
        /// Combines the legs' snapshots on each date into one. Quantity is the value LCM returns
        /// for the legs' absolute share counts. Commissions, realized and unrealized profits are
        /// summed, and the average prices are the summed leg averages divided by that quantity, or
        /// 0 when it is 0.
        /// </summary>
        public IEnumerable<PositionSnapshot> MergeSnapshotsOptionSpreads(AccountExt account, InstrumentExt instrument, Dictionary<DateTime, List<PositionSnapshot>> snapshotDict)
        {
            // Sorted by date, so the output is chronological whatever order the input dictionary
            // holds.
            var result = new SortedDictionary<DateTime, PositionSnapshot>();

            foreach (var snapshotDate in snapshotDict.Keys)
            {
                var positions = snapshotDict[snapshotDate];

                var normalizer = positions.Select(e => Math.Abs(e.TotalShares)).ToArray().LCM();

                var trades = new List<TradeInfo>();

                var snapshotProfitList = new List<ProfitInfo>();
                var lastSnapshotProfitList = new List<ProfitInfo>();

                foreach (var position in snapshotDict[snapshotDate])
                {
                    trades.AddRange(position.LastTradeInfos);
                    snapshotProfitList.AddRange(position.FifoProfitInfoList);
                    lastSnapshotProfitList.AddRange(position.LifoProfitInfoList);
                }

                // Every date list has at least one snapshot because lists are created on first
                // add, so positions[0] always exists for the exchange rate. The merged price and
                // close averages are 0, and its FIFO and LIFO profit lists are the legs' lists
                // concatenated.
                var lastSnapshot = new PositionSnapshot(instrument, snapshotDate, normalizer,
                                                 positions.Sum(e => e.CommissionOriginal),
                                                 positions.Sum(p => p.CommissionInBase),
                                                 positions.Sum(e => e.FifoProfitOriginal),
                                                 positions.Sum(p => p.FifoProfitInBase),
                                                 positions.Sum(e => e.LifoProfitOriginal),
                                                 positions.Sum(p => p.LifoProfitInBase),
                                                 positions.Sum(p => p.FifoUnrealizedProfit),
                                                 positions.Sum(p => p.LifoUnrealizedProfit),
                                                 account.ID,
                                                 false,
                                                 trades.ToArray(),
                                                 decimal.Zero,
                                                 positions[0]._ExchangeRate,
                                                 snapshotProfitList,
                                                 lastSnapshotProfitList,
                                                 normalizer != 0 ? positions.Sum(p => p.FifoAveragePrice) / normalizer : decimal.Zero,
                                                 normalizer != 0 ? positions.Sum(p => p.LifoAveragePrice) / normalizer : decimal.Zero,
                                                 decimal.Zero, decimal.Zero, normalizer);

                result[snapshotDate] = lastSnapshot;
            }

            return result.Values.ToArray();
        }

        #endregion Chindividual Stock/Futures/Options/Forex/CFDs.

        /// <summary>
        /// Mutable open or trade lot. It is a class with public fields so CalculateProfit can pass
        /// its commission fields by ref and shrink its Shares, changing the entry held in the
        /// history list itself.
        /// </summary>
        private sealed class TradeLot
        {
            public DateTime Date;

            /// <summary>
            /// Signed quantity: positive for long lots, negative for short ones, as the weighted
            /// averages and matching assume.
            /// </summary>
            public decimal Shares;

            public decimal Price;

            public decimal PriceInBase;

            public decimal CommissionInBase;

            public decimal Commission;

            public TradeLot(decimal shares, decimal price, decimal priceInBase, decimal commission, decimal commissionInBase, DateTime date)
            {
                Shares = shares;
                Price = price;
                PriceInBase = priceInBase;
                Commission = commission;
                CommissionInBase = commissionInBase;
                Date = date;
            }
        }
    }
}
