/*
 * Reports the open positions at a date, one result per account or one for all accounts combined.
 * Each result lists, for every ticker, its net base-currency value, that value divided by the
 * account's equity, and its absolute value divided by the total absolute value of the group.
 * Calculate turns positions into views through snapshots and groups them by account. It reads each
 * account's equity for the date, and GetValues groups each account's views by ticker. The lazy
 * sequences are materialized with ToArray before the calculation scope opened by StartCalculation
 * is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.Framework.Calculation.Reports
{
    public class PositionsToTotalEquity : IPositionsToTotalEquity
    {
        private readonly IPositionCalculationService _positionCalculationService;
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly IEquityDatabaseService _equityDatabaseService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly IPositionSnapshotService _positionSnapshotService;
        private readonly IDatabaseCalculationService _databaseCalculationService;
        private readonly IViewFactory _viewFactory;

        public PositionsToTotalEquity
        (
            IAccountDatabaseService accountDatabaseService, 
            IPositionCalculationService positionCalculationService, 
            IEquityDatabaseService equityDatabaseService, 
            ITradeDatabaseService tradeDatabaseService, 
            IPositionSnapshotService positionSnapshotService,
            IDatabaseCalculationService databaseCalculationService,
            IViewFactory viewFactory
        ) 
        {
            _positionCalculationService = positionCalculationService;
            _accountDatabaseService = accountDatabaseService;
            _equityDatabaseService = equityDatabaseService;
            _tradeDatabaseService = tradeDatabaseService;
            _databaseCalculationService = databaseCalculationService;
            _viewFactory = viewFactory;
            _positionSnapshotService = positionSnapshotService;
        }

        public Result[] Calculate(PositionExt[] openPositions, DateTime endDate, AccountExt virtualAccount, bool combineAccounts = false)
        {
            using(_databaseCalculationService.StartCalculation())
            {
                // all accounts
                Dictionary<long, AccountExt> accounts = _accountDatabaseService
                    .GetAll()
                    .Where(e => !e.Virtual)
                    .ToDictionary(e => e.ID, e => e);

                // in case of view on a particular account
                if(virtualAccount != null)
                {
                    // With a virtual account, only its name is needed, and every view is grouped
                    // under its ID whatever the view's own AccountID. Its ID also keys the
                    // quantity modifier; without one, -1 is passed.
                    accounts = new Dictionary<long, AccountExt>
                        {{virtualAccount.ID, virtualAccount}};
                }

                // group by accounts first
                var positions = virtualAccount == null
                    ? GetOpenPositionViews(openPositions, endDate, -1).GroupBy(e => e.AccountID)
                    : GetOpenPositionViews(openPositions, endDate, virtualAccount.ID).GroupBy(e => virtualAccount.ID);

                // combine accounts if available
                if(combineAccounts && virtualAccount == null)
                {
                    // Equity is summed only over accounts that have open positions. For example,
                    // equities of 10000 and 5000 give 15000, and an account with no positions adds
                    // nothing.
                    var equity = positions.Sum(e => GetEquity(endDate, e.Key));
                    var allPositions = positions.SelectMany(e => e);

                    return new[]
                    {
                        new Result()
                        {
                            // The combined result belongs to no single account, so it has no name.
                            AccountName = string.Empty,
                            Equity = equity,
                            Elements = GetValues(allPositions, equity, allPositions.Sum(e => Math.Abs(e.OpenAmountInBase))).ToArray()
                        }
                    };
                }

                // Each group key must be the ID of a non-virtual account, or of the virtual
                // account, or the dictionary lookup throws.
                return positions
                    .Select(e => new {grouping = e, equity = GetEquity(endDate, e.Key)})
                    .Select
                    (
                        e => new Result()
                        {
                            AccountName = accounts[e.grouping.Key].Name,
                            Equity = e.equity,
                            Elements = GetValues(e.grouping, e.equity, e.grouping.Sum(bs => Math.Abs(bs.OpenAmountInBase))).ToArray()
                        }
                    )
                    .ToArray();
            }
        }

        /// <summary>
        /// An account with no equity entry for the date gets zero, so GetValues returns no elements
        /// for it.
        /// </summary>
        private decimal GetEquity(DateTime entryDate, long accountId)
        {
            IEquity entry = _equityDatabaseService.GetByDate(entryDate, accountId);

            return entry == null ? decimal.Zero : entry.Value;
        }

        /// <summary>
        /// Values of the same ticker are netted by sign. With equity 10000, A at 2000 and B at
        /// -1000 give absSum 3000. PercentageToEquity is then 0.2 for A and -0.1 for B.
        /// PercentageToEachOther is about 0.667 for A and 0.333 for B.
        /// </summary>
        private IEnumerable<PositionNumbers> GetValues(IEnumerable<OpenPositionView> positions, decimal equity, decimal absSum)
        {
            foreach (var group in positions.GroupBy(e => e.Ticker))
            {
                // The check is inside the loop, so zero equity or a zero absolute total yields an
                // empty sequence rather than a decimal divide-by-zero.
                if(equity == 0 || absSum == 0)
                    continue;

                yield return new PositionNumbers()
                {
                    Ticker = group.Key,
                    PercentageToEquity = group.Sum(e => e.OpenAmountInBase) / equity,
                    ValueInBase = group.Sum(e => e.OpenAmountInBase),
                    PercentageToEachOther = group.Sum(e => Math.Abs(e.OpenAmountInBase)) / absSum
                };
            }
        }

        private IEnumerable<OpenPositionView> GetOpenPositionViews(PositionExt[] openPositions, DateTime endDate, long accountId)
        {
            foreach (var position in openPositions)
            {
                // The snapshot uses the position's own account, plus the modifier found for the
                // given accountId and the opening trade. Positions without a snapshot at endDate
                // are left out.
                var snapshot = _positionSnapshotService.GetSnapshot(_accountDatabaseService.Load(position.AccountID), position, endDate, _accountDatabaseService.GetQuantityModifier(accountId, position.OpenTradeID));
                if (snapshot == null)
                    continue;
                
                // The modifier is given only to the snapshot; the view always receives
                // QuantityModifier.One.
                yield return _viewFactory.CreateOpenPositionView(position, snapshot, QuantityModifier.One, _accountDatabaseService.Load(position.AccountID), null);
            }
        }

        public class PositionNumbers
        {
            public string Ticker { get; set; }
            public decimal ValueInBase { get; set; }

            public decimal ValueInBaseAbs
            {
                get => Math.Abs(ValueInBase);
            }

            /// <summary>
            /// This is a fraction, not a percent: 0.2 means a fifth of equity, and it is negative
            /// for a net short value.
            /// </summary>
            public decimal PercentageToEquity { get; set; }

            /// <summary>
            /// Fractions in one result sum to 1, since each ticker's absolute value is divided by
            /// the sum of absolute values.
            /// </summary>
            public decimal PercentageToEachOther { get; set; }

        }
        
        /// <summary>
        /// Results are one per account group, or a single one when accounts are combined.
        /// </summary>
        public class Result
        {
            public string AccountName { get; set;}

            public decimal Equity { get; set; }

            public PositionNumbers[] Elements { get; set; }
        }
    }
}
