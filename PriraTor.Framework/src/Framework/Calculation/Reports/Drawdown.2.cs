/*
 * Computes a relative drawdown series for each account. Calculate groups equities and deposit or
 * withdrawal transactions by account. It then builds a value curve for each account, either from
 * equity records adjusted by net cash flow or, when basedOnClosedPositions is set, by replaying
 * position profits on top of the earliest equity. Each point of that curve becomes its fractional
 * distance below the running peak. The profit replay starts one price-history task per position,
 * collects report results into shared lists under locks and waits for every task before summing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PluginSystem.Addin;
using PriraTor.Framework.PluginSystem.Manager;
using PriraTor.Framework.ServiceModel;
using PriraTor.ModelExtension;
using PriraTor.ModelExtension.Positions;
using PriraTor.ModelExtension.PriceHistory;
using PriraTor.ServiceModel;

namespace PriraTor.Framework.Calculation.Reports
{
    public class Drawdown : IDrawdown
    {
        readonly IPositionSnapshotService positionSnapshotService;
        readonly ICurrencyRateSeachService currencyRateService;
        readonly IAccountDatabaseService accountDatabaseService;

        readonly IDatabaseCalculationService databaseCalculationService;
        readonly IPriceHistoryWorkingContext priceHistoryWorkingContext;
        readonly ISettingsService settingsService;

        public Drawdown(IPositionSnapshotService positionSnapshotService, ICurrencyRateSeachService erwc,
            IAccountDatabaseService accountDatabaseService,
            IDatabaseCalculationService databaseCalculationService, ISettingsService settingsService,
            IPriceHistoryWorkingContext priceHistoryWorkingContext)
        {
            currencyRateService = erwc;
            this.positionSnapshotService = positionSnapshotService;
            this.accountDatabaseService = accountDatabaseService;

            this.databaseCalculationService = databaseCalculationService;
            this.settingsService = settingsService;
            this.priceHistoryWorkingContext = priceHistoryWorkingContext;
        }

        public Dictionary<AccountExt, List<DateAndValue>> Calculate(IEnumerable<PositionExt> positions,
            IEnumerable<IEquity> equities,
            IEnumerable<CashTransactionExt> cashTransactions,
            Dictionary<long, AccountExt> accountLookup, bool basedOnClosedPositions, DateTime filterDateStart,
            DateTime filterDateEnd, bool intraday)
        {
            var result = new Dictionary<AccountExt, List<DateAndValue>>();
            // All work runs inside the scope returned by StartCalculation, and the using block
            // disposes it on return or on an exception.
            using (databaseCalculationService.StartCalculation())
            {
                // Only accounts with at least one equity record get an entry in the result, and
                // their equities are sorted by date so the curve runs forward in time.
                Dictionary<long, IEquity[]> accountEquities = equities.GroupBy(e => e.AccountID).ToDictionary(
                    g => g.Key,
                    g => g.OrderBy(e => e.Date).ToArray());
                // Other transaction types are dropped here, so they never change the cash-adjusted
                // curve.
                Dictionary<long, CashTransactionExt[]> accountCashTransactions = cashTransactions
                    .Where(
                        e =>
                            e.Type == CashTransactionType.Deposit ||
                            e.Type == CashTransactionType.Withdrawal)
                    .GroupBy(e => e.AccountID).
                    ToDictionary(g => g.Key, g => g.OrderBy(e => e.Date).ToArray());

                foreach (var accountEquityPair in accountEquities)
                {
                    // The Dictionary indexer throws KeyNotFoundException if an equity's account is
                    // missing from accountLookup.
                    var account = accountLookup[accountEquityPair.Key];
                    result[account] = new List<DateAndValue>();

                    var equitiesForAccount = accountEquityPair.Value;
                    CashTransactionExt[] cashTransactionsForAccount;
                    accountCashTransactions.TryGetValue(accountEquityPair.Key, out cashTransactionsForAccount);

                    if (cashTransactionsForAccount == null)
                        cashTransactionsForAccount = new CashTransactionExt[0];
                    // The transactions are sorted by date, so this picks the earliest withdrawal.
                    CashTransactionExt firstCashTransaction =
                        cashTransactionsForAccount.FirstOrDefault(e => e.Type == CashTransactionType.Withdrawal);

                    IEquity firstEquity = equitiesForAccount.FirstOrDefault();
                    // If the earliest withdrawal falls on or before the first equity date, every
                    // transaction up to and including that date is dropped, deposits too. For
                    // example, a withdrawal on the 1st and a first equity on the 5th keep only
                    // transactions after the 5th.
                    if (firstCashTransaction != null && firstEquity != null && firstEquity.Date >= firstCashTransaction.Date)
                    {
                        cashTransactionsForAccount = cashTransactionsForAccount.Where(e => e.Date > firstEquity.Date).ToArray();
                    }

                    List<DateAndValue> dates;
                    // Closed-position mode ignores cash transactions and starts from the earliest
                    // equity value, using only this account's positions.
                    if (basedOnClosedPositions)
                        dates = new List<DateAndValue>(Calculate(account, accountEquityPair.Value.First(),
                            positions.Where(e => e.AccountID == accountEquityPair.Key).ToArray(),
                            filterDateStart, filterDateEnd, intraday));
                    else
                        dates = CalculateDrawdown(equitiesForAccount, cashTransactionsForAccount);

                    decimal max = decimal.MinValue;
                    decimal dd;
                    DateTime start = DateTime.MinValue;

                    decimal lastDd = decimal.Zero;
                    decimal maxDd = decimal.MinValue;

                    foreach (var dateAndValue in dates)
                    {
                        if (start == DateTime.MinValue)
                            start = dateAndValue.Date;

                        // The max value starts at decimal.MinValue, so the first point always
                        // becomes the peak and gets a drawdown of zero.
                        if (dateAndValue.Value > max)
                        {
                            max = dateAndValue.Value;
                        }

                        var ddAbsolut = max - dateAndValue.Value;
                        // A zero peak would cause division by zero, so its drawdown is taken as
                        // zero. Otherwise values 100, 120, 90 give a peak of 120 and a drawdown of
                        // 30/120 = 0.25 at the third point.
                        if (max == 0)
                            dd = 0;
                        else
                            dd = ddAbsolut/max;

                        if (dd == decimal.Zero && lastDd != decimal.Zero)
                        {
                            start = dateAndValue.Date;
                            maxDd = decimal.Zero;
                        }
                        
                        lastDd = dd;
                        if (dd > maxDd)
                        {
                            maxDd = dd;
                        }

                        // Every input point gives exactly one output point, in the same order,
                        // holding the drawdown as a fraction (0 at a new peak).
                        result[account].Add(new DateAndValue(dateAndValue.Date, dd));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the running net cash flow to each equity value. Deposits add their absolute base
        /// value and withdrawals subtract theirs, and the sum carries over to later days. For
        /// example, equity 1000 on a day with a 200 deposit gives 1200, and equity 900 the next day
        /// gives 1100.
        /// </summary>
        List<DateAndValue> CalculateDrawdown(IEnumerable<IEquity> equitiesForAccount, IEnumerable<CashTransactionExt> cashTransactionsForAccount)
        {
            var list = new List<DateAndValue>();
            decimal cashValue = 0;
            foreach (var equity in equitiesForAccount)
            {
                foreach (var cashTransactionExt in cashTransactionsForAccount)
                {
                    // Matching is by calendar day only, ignoring time of day. A transaction on a
                    // day with no equity record is never counted.
                    if (cashTransactionExt.Date.Year == equity.Date.Year &&
                        cashTransactionExt.Date.Month == equity.Date.Month &&
                        cashTransactionExt.Date.Day == equity.Date.Day)
                    {
                        if (cashTransactionExt.Type == CashTransactionType.Withdrawal)
                            cashValue += -1 * Math.Abs(cashTransactionExt.ValueInBase);
                        if (cashTransactionExt.Type == CashTransactionType.Deposit)
                            cashValue += Math.Abs(cashTransactionExt.ValueInBase);
                    }
                }
                list.Add(new DateAndValue(equity.Date, equity.Value + cashValue));
            }
            return list;
        }


        /// <summary>
        /// Rebuilds an equity curve from trade results. It starts at firstEquity's value and adds
        /// each profit, stamping the point with its exit date. Points on or before a later recorded
        /// entry date are replaced by the starting equity point.
        /// </summary>
        IEnumerable<DateAndValue> Calculate(AccountExt account, IEquity firstEquity, PositionExt[] positions,
            DateTime start, DateTime end, bool intraday)
        {
            var profits = new List<ProfitInfo>();

            var tasks = new List<Task>();

            var stopEntries = new List<DateTime>();

            foreach (var positionExt in positions)
            {
                var position = positionExt;

                // Intraday mode loads minute bars and otherwise daily bars. The fifth argument is
                // true only when no start filter was given.
                var task = priceHistoryWorkingContext.CreateTask(new CancellationToken(), account,
                    positionExt.Instrument, intraday ? BarSize.Minute : BarSize.Day, start == DateTime.MinValue,
                    history =>
                    {
                        // A position with no price history adds nothing to the shared lists.
                        if (history.Count == 0)
                            return;

                        Dictionary<string, IInstrument> lookupInstrument;

                        using (var calculationDatabaseService = accountDatabaseService.CreateCalculationDatabase(position.Account))
                        {
                            lookupInstrument = calculationDatabaseService.InstrumentSnapshotService.LookupInstruments(null,null);
                        }

                        var report = position.CreatePerformanceReport(
                            TradingSystemProviderPluginStore.Instance.GetTradingSystemProviders(),
                            position, currencyRateService, accountDatabaseService,
                           history, lookupInstrument, null, false, intraday);
                        foreach (var profitInfo in report.ClosedProfits)
                        {
                            // Closed profits count only if they exit within the inclusive start
                            // and end range. Open profits are all added without a date check.
                            if (profitInfo.ExitDate >= start && profitInfo.ExitDate <= end)
                            {
                                // The callbacks belong to separate tasks, so every addition to a
                                // shared list is locked.
                                lock (profits) profits.Add(profitInfo);
                            }
                        }

                        foreach (var profitInfo in report.OpenProfits)
                        {
                            lock (profits) profits.Add(profitInfo);
                        }

                        // Entry dates are recorded only when a start filter is set; otherwise
                        // stopEntries stays empty and no point is filtered out below.
                        if (start != DateTime.MinValue)
                            foreach (var tradingPosition in report.Positions)
                            {
                                if (tradingPosition.EntryDate >= start)
                                    lock (stopEntries) stopEntries.Add(tradingPosition.EntryDate);
                            }
                    });
                tasks.Add(task);
            }

            // Blocks until all tasks finish. A faulted task makes WaitAll throw an
            // AggregateException.
            Task.WaitAll(tasks.ToArray());

            decimal equity = firstEquity.Value;
            DateAndValue[] result = new DateAndValue[profits.Count];
            // The sort is by entry date but points carry exit dates, so result may be out of date
            // order until the final OrderBy. List.Sort is not stable, so profits with equal entry
            // dates can land in any order.
            profits.Sort(CompareEntryDate);
            for (int index = 0; index < profits.Count; index++)
            {
                var profit = profits[index];
                // The running sum gives, for example, 10000 followed by profits of +200 and -50
                // the values 10200 and 10150.
                equity += profit.ProfitBase;
                result[index] = new DateAndValue(profit.ExitDate, equity);
            }

            // FirstOrDefault returns default(DateTime) when no entry date is on or after a point.
            // So profit points are kept only if no entry follows them, and the starting equity
            // point is kept only if some entry does.
            return (from a in result let stopEntryDate = stopEntries.FirstOrDefault(e => e >= a.Date)
                        where stopEntryDate == default(DateTime)
                        select a).Concat(from a in CalculateDrawdown(new[] { firstEquity }, new CashTransactionExt[0])
                              let stopEntryDate = stopEntries.FirstOrDefault(e => e >= a.Date)
                              where stopEntryDate != default(DateTime)
                              select a).OrderBy(e => e.Date);
        }

        /// <summary>
        /// Orders profits by ascending entry date for List.Sort.
        /// </summary>
        static int CompareEntryDate(ProfitInfo first, ProfitInfo second)
        {
            return first.EntryDate.CompareTo(second.EntryDate);
        }
    }
}
