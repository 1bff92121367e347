/*
 * Computes a daily leverage ratio per account: for each date with a non-zero equity record, the
 * absolute open amounts in base of all overnight positions are summed from position snapshots and
 * divided by that day's equity. When a virtual account is passed, only that account is calculated,
 * and a virtual account takes positions from all accounts. Results come back as one list per
 * account, left empty when nothing could be computed.
 */
using PriraTor.View;
namespace PriraTor.Framework.Calculation.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common;
    using Database.Extensibility.Model;
    using Database.Extensibility.Services;
    using Framework.ServiceModel;
    using ModelExtension;
    using ObjectModel;
    using PriraTor.ServiceModel;
    using PriraTor.Framework.Utils;

    /// <summary>
    /// Class LeverageCalculator
    /// </summary>
    public class LeverageCalculator : ILeverageCalculator
    {
        /// <summary>
        /// Calculates the daily leverage rate using position snapshot as following formula:
        /// Open Position in base / Daily total equity
        /// </summary>
        public Dictionary<AccountExt, List<DateAndValue>> Calculate(IEnumerable<PositionExt> positionList, IEquity[] totalEquityList, AccountExt virtualAccount)
        {
            var result = new Dictionary<AccountExt, List<DateAndValue>>();

            using (this.databaseCalculationService.StartCalculation())
            {
                var accountList = this.accountDatabaseService.GetAll().ToDictionary(e => e.ID);
                foreach (var accountID in accountList.Keys)
                {
                    // A non-null virtual account limits the loop to the account with its ID; every
                    // other account is skipped and gets no entry in the result.
                    if (virtualAccount != null && accountID != virtualAccount.ID)
                        continue;

                    result[accountList[accountID]] = new List<DateAndValue>();

                    var dict = new Dictionary<DateTime, decimal>();
                    // Zero-equity dates are dropped here and again before dividing, so the divisor
                    // at the end is never zero.
                    var dates = totalEquityList
                        .Where(e => e.AccountID == accountID && e.Value != 0)
                        .Select(e => e.Date).Distinct().ToArray();

                    foreach (var date in dates)
                        dict[date] = 0;

                    PositionExt[] posList;
                    // Virtual accounts gather every account's positions; ordinary accounts take
                    // only their own.
                    if (accountList[accountID].Virtual)
                        posList = positionList.ToArray();
                    else
                        posList = positionList
                        .Where(e => e.AccountID == accountID).ToArray();

                    foreach (var pos in posList)
                    {
                        //does not process Day Trade
                        if (pos.DayTrade(this.settingsService.GeneralSettings.MarketCloseTime))
                            continue;

                        // A position counts on a date from its start date on, up to its end date,
                        // or with no end when EndDate is null.
                        var effectiveDates = dates.Where(e => pos.StartDate <= e && (pos.EndDate == null || pos.EndDate >= e)).ToArray();

                        // Each snapshot is taken against the position's own account, so that
                        // account's ID must be in the account list or the dictionary indexer
                        // throws.
                        foreach (var snapshot in
                            this.positionSnapshotService.GetSnapshots(
                            accountList[pos.AccountID],
                            pos,
                            effectiveDates,
                            true, QuantityModifier.Create(this.accountDatabaseService.LoadVirtualPositionByOpenTradeID(accountID, pos.OpenTradeID))))
                        {
                            if (!dict.ContainsKey(snapshot.Date))
                                dict[snapshot.Date] = 0;

                            // Long and short amounts both add as absolute values: a long of
                            // 100,000 and a short of 50,000 give 150,000.
                            if (snapshot.OpenAmountInBase != 0)
                                dict[snapshot.Date] += Math.Abs(snapshot.OpenAmountInBase);
                        }
                    }
                    if (dict.Count > 0)
                    {
                        foreach (var equity in totalEquityList.Where(e => e.AccountID == accountID && e.Value != 0))
                        {
                            // Every non-zero equity date was seeded into the dictionary, so the
                            // lookup finds its key; with 150,000 open and equity of 50,000 the
                            // ratio is 3. Two equity records on one date each add a point with the
                            // same sum.
                            decimal leverageRatio = dict[equity.Date] / equity.Value;
                            result[accountList[accountID]].Add(new DateAndValue(equity.Date, leverageRatio));
                        }
                    }
                }
            }
            return result;
        }
        readonly IAccountDatabaseService accountDatabaseService;
        readonly IPriceHistoryWorkingContext priceHistoryWorkingContext;
        readonly IPositionSnapshotService positionSnapshotService;
        readonly IDatabaseCalculationService databaseCalculationService;
        readonly ISettingsService settingsService;

        /// <summary>Initializes a new instance of the <see cref="LeverageCalculator" /> class.
        /// </summary>
        public LeverageCalculator(IAccountDatabaseService accountDatabaseService,
            IPriceHistoryWorkingContext priceHistoryWorkingContext, IDatabaseCalculationService databaseCalculationService,
            ISettingsService settingsService, IPositionSnapshotService positionSnapshotService)
        {
            this.accountDatabaseService = accountDatabaseService;
            this.priceHistoryWorkingContext = priceHistoryWorkingContext;
            this.positionSnapshotService = positionSnapshotService;
            this.databaseCalculationService = databaseCalculationService;
            this.settingsService = settingsService;
        }
    }
}
