/*
 * Turns each account's history into a drawdown series. For every account that has equity records,
 * Calculate builds a value series, either from the account's positions through GetDrawdown or from
 * equity records shifted by cumulative transfers through CalculateDrawDowns. It then converts each
 * point into its fractional fall from the highest value seen so far. Results are keyed by the
 * AccountExt found in accountLookup, and all of this work runs inside one calculation scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.Calculation.Reports
{
    public partial class Drawdown : IDrawdown
    {
        private readonly ICurrencyRateSeachService _currencyRateSearchService;
        private readonly IPositionSnapshotService _positionSnapshotService;
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly IDatabaseCalculationService _databaseCalculationService;
        private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;
        private readonly ISettingsService _settingsService;

        #region Constructors

        public Drawdown(IPositionSnapshotService positionSnapshotService, ICurrencyRateSeachService currencyRateSearchService,
            IAccountDatabaseService accountDatabaseService, IDatabaseCalculationService databaseCalculationService, ISettingsService settingsService,
            IPriceHistoryWorkingContext priceHistoryWorkingContext)
        {
            _currencyRateSearchService = currencyRateSearchService;
            _positionSnapshotService = positionSnapshotService;
            _accountDatabaseService = accountDatabaseService;
            _databaseCalculationService = databaseCalculationService;
            _settingsService = settingsService;
            _priceHistoryWorkingContext = priceHistoryWorkingContext;
        }

        #endregion

        /// <summary>
        /// Accounts without any equity record get no entry, even when they have positions.
        /// filterDateStart, filterDateEnd and intraday reach only GetDrawdown, so in equity mode
        /// they have no effect.
        /// </summary>
        public Dictionary<AccountExt, List<DateAndValue>> Calculate(IEnumerable<PositionExt> positions,  IEnumerable<IEquity> equities, IEnumerable<CashTransactionExt> cashTransactions,
            Dictionary<long, AccountExt> accountLookup, bool basedOnClosedPositions, DateTime filterDateStart, DateTime filterDateEnd, bool intraday) {

            Dictionary<AccountExt, List<DateAndValue>> returnValue = new Dictionary<AccountExt, List<DateAndValue>>();

            // The scope from StartCalculation is disposed only after every account has been
            // processed, or when an exception leaves the block.
            using (this._databaseCalculationService.StartCalculation()) {

                // Each account's equity records are sorted oldest first, so index 0 is its
                // earliest record.
                var equityPerAccount =
                    equities.GroupBy(e => e.AccountID)
                    .ToDictionary(e => e.Key, e => e.OrderBy(ee => ee.Date).ToArray());

                // Only transfers in and out are kept, so other cash transaction types never affect
                // the series.
                var cashTransactionsPerAccount =
                    cashTransactions
                    .Where(e => e.Type == CashTransactionType.TransferOut || e.Type == CashTransactionType.TransferIn)
                    .GroupBy(e => e.AccountID)
                    .ToDictionary(e => e.Key, e => e.OrderBy(ee => ee.Date).ToArray());

                foreach (KeyValuePair<long, IEquity[]> accountData in equityPerAccount) {
                    
                    // The account ID must be present in accountLookup; otherwise the indexer
                    // throws KeyNotFoundException and the whole calculation stops.
                    var account = accountLookup[accountData.Key];
                    returnValue[account] = new List<DateAndValue>();

                    IEquity[] equity = accountData.Value;

                    cashTransactionsPerAccount.TryGetValue(accountData.Key, out var cashTransactionsForAccount);

                    if (cashTransactionsForAccount == null)
                    {
                        cashTransactionsForAccount = new CashTransactionExt[0];
                    }
                    
                    // Because transfers are sorted by date, this is the account's earliest
                    // transfer out; transfers in play no part in this check.
                    var firstTransfer = cashTransactionsForAccount.FirstOrDefault(e => e.Type == CashTransactionType.TransferOut);

                    // We need to be careful to do this to not screw up the calculations
                    // If for example we start the grabber in the middle of the day then we will get two equity datas
                    // for today. One that is based on older numbers and do not incorporate transfers and one that is based
                    // on a start value for the account. In this case, it doesn't matter if we filter this additional equity
                    // out as the first equity value will still give us the same information albeit from that when we didn't
                    // record that day.
                    var latestEquity = equity.FirstOrDefault();

                    // When the earliest equity record is dated on or after that first transfer
                    // out, only transfers strictly later than that record are kept. For example, a
                    // first equity record on day 5 at 10:00 and a transfer out on day 3 drop every
                    // transfer up to day 5 at 10:00.
                    if (firstTransfer != null && latestEquity != null && latestEquity.Date >= firstTransfer.Date)
                    {
                        cashTransactionsForAccount = cashTransactionsForAccount.Where(e => e.Date > latestEquity.Date).ToArray();
                    }

                    List<DateAndValue> returns;

                    // In positions mode, GetDrawdown receives the account's earliest equity record
                    // and only this account's positions.
                    if (basedOnClosedPositions) {


                        returns = new List<DateAndValue>(GetDrawdown(account, accountData.Value[0],
                            positions.Where(e => e.AccountID == accountData.Key).ToArray(), filterDateStart, filterDateEnd,
                            intraday));
                    }

                    else {
                        returns = this.CalculateDrawDowns(equity, cashTransactionsForAccount);
                    }

                    // Starting at decimal.MinValue makes the first value the initial peak, so the
                    // first point always has zero drawdown.
                    decimal maxValue = decimal.MinValue;
                    DateTime drawDownStart = DateTime.MinValue;
                    decimal max = default(decimal);
                    decimal longestDrawDownDuration = decimal.MinValue;

                    foreach (var point in returns)
                    {
                        if (drawDownStart == DateTime.MinValue)
                        {
                            drawDownStart = point.Date;
                        }

                        if (point.Value > maxValue)
                        {
                            maxValue = point.Value;
                        }

                        // Values 100, 120 and 90 give peaks of 100, 120 and 120 and fractions of
                        // 0, 0 and 0.25, so 0.25 means a 25 percent fall.
                        decimal drawDown = maxValue - point.Value;
                        decimal percentage;

                        // A peak of exactly zero would divide by zero, so such points are reported
                        // as zero drawdown.
                        if (maxValue == decimal.Zero)
                        {
                            percentage = decimal.Zero;
                        }
                        else
                        {
                            percentage = drawDown / maxValue;
                        }

                        if (percentage == decimal.Zero && max != decimal.Zero)
                        {
                            drawDownStart = point.Date;
                            longestDrawDownDuration = decimal.Zero;
                        }

                        max = percentage;

                        if (percentage > longestDrawDownDuration)
                        {
                            longestDrawDownDuration = percentage;
                        }

                        // Every input point produces exactly one output point with the same date,
                        // in input order.
                        returnValue[account].Add(new DateAndValue(point.Date, percentage));
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Adds to each equity value the running sum of transfers dated on that record's calendar
        /// day or on any earlier record's day, so one transfer shifts every later point too.
        /// Transfers on days with no equity record are never counted.
        /// </summary>
        private List<DateAndValue> CalculateDrawDowns(IEnumerable<IEquity> equity, IEnumerable<CashTransactionExt> cashTransactions)
        {
            decimal adjustment = decimal.Zero;

            var returns = new List<DateAndValue>();

            foreach (var e in equity)
            {
                foreach (var ct in cashTransactions)
                {
                    // Only the calendar day is compared and time of day is ignored. If two equity
                    // records share a day, that day's transfers are added once for each record.
                    if (ct.Date.Year == e.Date.Year && ct.Date.Month == e.Date.Month && ct.Date.Day == e.Date.Day)
                    {
                        if (ct.Type == CashTransactionType.TransferOut)
                        {
                            // Math.Abs makes the stored sign irrelevant: a transfer out always
                            // lowers the adjustment and a transfer in always raises it.
                            adjustment += -1 * Math.Abs(ct.ValueInBase);
                        }

                        if (ct.Type == CashTransactionType.TransferIn)
                        {
                            adjustment += Math.Abs(ct.ValueInBase);
                        }
                    }
                }

                // Equity of 1000 with a 200 transfer in that day gives 1200. A next-day equity of
                // 1100 with no transfers gives 1300, since the 200 carries forward.
                returns.Add(new DateAndValue(e.Date, e.Value + adjustment));
            }

            return returns;
        }

        /// <summary>
        /// Orders two ProfitInfo items by EntryDate, earliest first. Its signature fits
        /// Comparison&lt;ProfitInfo&gt;, so it can be passed to List.Sort.
        /// </summary>
        private static int CompareByEntryDate(ProfitInfo first, ProfitInfo second)
        {
            return first.EntryDate.CompareTo(second.EntryDate);
        }
    }
}
