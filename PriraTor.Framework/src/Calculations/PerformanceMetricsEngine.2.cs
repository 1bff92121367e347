/*
 * Computes performance figures for a set of trading accounts from positions, equity points and
 * cash transactions. The public Calculate builds a Result in two steps. First, for each account it
 * derives deposits, withdrawals, net profit, IRR and TWR returns with their annualized forms, and
 * cash-flow category totals. Second, it turns positions into views through the view factory and
 * totals the realized profit of the closed ones. A private overload builds per-direction
 * statistics (counts, holding times, expectation, profit factor, risk and R-multiples) from the
 * public helpers further down, and those helpers classify each position by the sign of
 * NetProfitInBase. The class keeps no state beyond its injected services, so its methods can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Utils;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.Framework.ViewDataModel;
using PriraTor.View;

namespace PriraTor.Calculations
{
    public class PerformanceMetricsEngine : IPerformanceMetricsEngine
    {
        private readonly IPositionCalculationService _positionCalculationService;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly IAccountDatabaseService _accountDatabaseService;
        private readonly IViewFactory _viewFactory;

        /// <summary>
        /// Stores the injected services as given; nothing is checked or called at construction
        /// time.
        /// </summary>
        public PerformanceMetricsEngine(IPositionCalculationService positionCalculationService, ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IViewFactory viewFactory)
        {
            _positionCalculationService = positionCalculationService;
            _tradeDatabaseService = tradeDatabaseService;
            _accountDatabaseService = accountDatabaseService;
            _viewFactory = viewFactory;
        }

        /// <summary>
        /// Keys for the per-direction dictionaries in PositionResultDetailed. The detailed
        /// calculation fills only Total, Long and Short, so looking up Spread in those dictionaries
        /// throws KeyNotFoundException.
        /// </summary>
        public enum ResultType
        {
            Total,
            Long,
            Short,
            Spread
        }

        /// <summary>
        /// Figures for one account's equity curve, taken from its first to its last equity point.
        /// Percentages are fractions (0.10 means ten percent), and they stay null when the IRR or
        /// TWR calculator returns null or the span is shorter than one whole day.
        /// </summary>
        public class EquityResult
        {
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            /// <summary>
            /// Deposits leaves out an opening deposit that already funded the first equity point
            /// (see GetDeposits); Withdrawals is always a non-negative magnitude.
            /// </summary>
            public decimal Deposits { get; set; }
            public decimal Withdrawals { get; set; }
            public decimal NetProfit { get; set; }
            public decimal? NetProfitPercentageIRR { get; set; }
            public decimal? AnnualizedGainIRR { get; set; }
            public decimal? NetProfitPercentageTWR { get; set; }
            public decimal? AnnualizedGainTWR { get; set; }
            /// <summary>
            /// These category totals keep the sign stored in ValueInBase; unlike Deposits and
            /// Withdrawals, they are not turned into magnitudes.
            /// </summary>
            public decimal Dividends { get; set; }
            public decimal Interest { get; set; }
            public decimal Swap { get; set; }
            public decimal Tax { get; set; }
            public decimal OtherFees { get; set; }
            public decimal BondInterest { get; set; }
            public decimal AdvisorFees { get; set; }
        }

        /// <summary>
        /// Container returned by the public Calculate. EquityResult is keyed by account name and
        /// filled only when the inputs involve more than one account; PositionDetailed is not set
        /// by Calculate.
        /// </summary>
        public class Result
        {
            public Dictionary<string, EquityResult> EquityResult { get; set; }
            public PositionResultSummary PositionSummary { get; set; }
            public PositionResultDetailed PositionDetailed { get; set; }
        }

        /// <summary>
        /// Realized totals in base currency over closed position views. The two percentages divide
        /// by the value of the equity point passed in, and they are null when that point is missing
        /// or zero.
        /// </summary>
        public class PositionResultSummary
        {
            public decimal RealizedProfit { get; set; }
            public decimal? RealizedProfitPercentage { get; set; }
            public decimal RealizedNetProfit { get; set; }
            public decimal? RealizedNetProfitPercentage { get; set; }
            public decimal Commission { get; set; }
        }

        /// <summary>
        /// Per-direction statistics over closed positions. The private detailed Calculate sets only
        /// NumberOfPositions, the holding times, Expectation, ExpectationPercentage, ProfitFactor,
        /// the two initial-risk averages, RMultipleCumulative and WinningPositions; every other
        /// dictionary stays null.
        /// </summary>
        public class PositionResultDetailed
        {
            public Dictionary<ResultType, int> NumberOfPositions { get; set; }
            public Dictionary<ResultType, TimeSpan> LongestPositionHoldingTime { get; set; }
            public Dictionary<ResultType, TimeSpan> AveragePositionHoldingTime { get; set; }
            public Dictionary<ResultType, decimal> Expectation { get; set; }
            public Dictionary<ResultType, decimal> ExpectationPercentage { get; set; }
            public Dictionary<ResultType, decimal> ProfitFactor { get; set; }
            public Dictionary<ResultType, decimal> AverageInitialRisk { get; set; }
            public Dictionary<ResultType, decimal> AverageInitialRiskPercentage { get; set; }
            public Dictionary<ResultType, decimal> RMultipleCumulative { get; set; }
            public Dictionary<ResultType, decimal> WinningPositions { get; set; }
            public Dictionary<ResultType, decimal> WinningPercentage { get; set; }
            public Dictionary<ResultType, decimal> GrossProfit { get; set; }
            public Dictionary<ResultType, decimal> AverageProfit { get; set; }
            public Dictionary<ResultType, decimal> WinningMaxConsecutive { get; set; }
            public Dictionary<ResultType, decimal> WinningAverageRMultiple { get; set; }
            public Dictionary<ResultType, decimal> LosingPositions { get; set; }
            public Dictionary<ResultType, decimal> LosingPercentage { get; set; }
            public Dictionary<ResultType, decimal> GrossLoss { get; set; }
            public Dictionary<ResultType, decimal> AverageLoss { get; set; }
            public Dictionary<ResultType, decimal> LosingMaxConsecutive { get; set; }
            public Dictionary<ResultType, decimal> LosingAverageRMultiple { get; set; }
        }

        /// <summary>
        /// Entry point. Per-account equity results come from the private equity overload, and the
        /// realized summary comes from closed position views. The filter dates and the all-dates
        /// flag are accepted but not read in this method.
        /// </summary>
        public Result Calculate(PositionExt[] positions, IEquity[] equities,
            CashTransactionExt[] cashTransactions, AccountExt virtualAccount, DateTime filterDateStart, DateTime filterDateEnd, bool allDateSelected)
        {
            // Equity points with a zero value are dropped here only to decide which accounts count
            // as used; the per-account calculation below still receives every point of the
            // account.
            var selectedEquity = equities.Where(e => e.Value != 0).ToArray();

            // Union already removes duplicates, and it is lazy, so Count() and the foreach below
            // each enumerate it again.
            var accountIdListUsedInEquity = positions.Select(e => e.AccountID).Distinct()
                .Union(selectedEquity.Select(e => e.AccountID).Distinct());
            var result = new Result();
            result.EquityResult = new Dictionary<string, EquityResult>();
            // With a single account no per-account breakdown is produced, and EquityResult stays
            // an empty dictionary.
            if (accountIdListUsedInEquity.Count() > 1)
            {
                // Every account is loaded and keyed by ID so each result can be stored under the
                // account's Name. An account ID missing from this dictionary makes the indexer
                // throw, and two accounts that share a name overwrite each other's entry.
                var accounts = _accountDatabaseService.GetAll().ToDictionary(e => e.ID);

                foreach (var accountId in accountIdListUsedInEquity)
                {
                    // The per-account calculation calls First() and Last(), so an account that has
                    // positions but no equity point is skipped.
                    var accountEquities = equities.Where(e => e.AccountID == accountId).ToArray();
                    if (accountEquities.Length == 0)
                        continue;
                    result.EquityResult[accounts[accountId].Name] = Calculate(accountEquities,
                        cashTransactions.Where(e => e.AccountID == accountId).ToArray());
                }
            }

            // Views are built against the current time. The virtual account's ID is passed when
            // one is given, otherwise -1.
            var positionViews = virtualAccount == null ?
                _viewFactory.CreatePositionView(positions, DateTime.Now, false, -1).ToArray() :
                _viewFactory.CreatePositionView(positions, DateTime.Now, false, virtualAccount.ID).ToArray();

            // The summary uses only closed views. Its base is the first element of the unfiltered
            // equities array in the order received, so a zero-valued or missing first point yields
            // null percentages.
            result.PositionSummary = Calculate(positionViews.Where(e => e.IsClosed).ToArray(), equities.FirstOrDefault());

            return result;
        }

        /// <summary>
        /// Builds the equity figures for one account. The equity array must be non-empty, because
        /// First() and Last() throw otherwise, and it must be in date order, because the first and
        /// last elements are taken as the start and the end.
        /// </summary>
        private EquityResult Calculate(IEquity[] allEquity, CashTransactionExt[] allCashTransactions)
        {
            var firstElement = allEquity.First();
            var lastElement = allEquity.Last();
            var equityResult = new EquityResult();
            equityResult.StartDate = firstElement.Date;
            equityResult.EndDate = lastElement.Date;
            // GetDeposits removes a first deposit that is already part of the first equity value,
            // so the same money is not counted twice in NetProfit.
            equityResult.Deposits = GetDeposits(allCashTransactions, firstElement);
            // Each withdrawal is taken as an absolute value before summing, so withdrawals count
            // as positive however their sign is stored.
            equityResult.Withdrawals = Math.Abs(allCashTransactions.Where(e => e.Type == CashTransactionType.Withdraw).Select(e => Math.Abs(e.ValueInBase)).Sum());

            // Growth not explained by money moving in or out. Example: start 10000, end 12500,
            // deposits 2000, withdrawals 500 gives 12500 − 10000 − 2000 + 500 = 1000.
            equityResult.NetProfit =
                lastElement.Value - firstElement.Value - equityResult.Deposits + equityResult.Withdrawals;

            // Each rate calculator receives its own array copy of the inputs.
            var allEquityList = allEquity.ToArray();
            var allCashTransList = allCashTransactions.ToArray();

            {
                // The braces only scope the locals of each return method. The calculator returns a
                // fraction or null, and null leaves both IRR fields null.
                var irrCalculator = new InternalRateOfReturn(allEquityList, allCashTransList);
                var netProfitPercentageIRR = irrCalculator.Calculate();
                decimal? AnnualizedGainIRR = null;
                if (netProfitPercentageIRR != null)
                {
                    // The fraction becomes a growth factor before annualizing. Example: 0.21 over
                    // 730 days gives 1.21 raised to round(365/730, 2) = 0.5, which is 1.10, minus
                    // 1, so 0.10.
                    AnnualizedGainIRR = GetAnnualizedGain(netProfitPercentageIRR.Value + 1, firstElement.Date, lastElement.Date);
                }

                equityResult.NetProfitPercentageIRR = netProfitPercentageIRR;
                equityResult.AnnualizedGainIRR = AnnualizedGainIRR;
            }

            {
                // Same pattern as the IRR block, with the time-weighted calculator receiving the
                // same arrays.
                var twrCalculator = new TimeWeightedRateOfReturn(allEquityList, allCashTransList);
                var netProfitPercentageTWR = twrCalculator.Calculate();
                decimal? AnnualizedGainTWR = null;
                if (netProfitPercentageTWR != null)
                {
                    AnnualizedGainTWR = GetAnnualizedGain(netProfitPercentageTWR.Value + 1, firstElement.Date, lastElement.Date);
                }

                equityResult.NetProfitPercentageTWR = netProfitPercentageTWR;
                equityResult.AnnualizedGainTWR = AnnualizedGainTWR;
            }

            // Paid and received dividends are summed together with their stored signs, so payments
            // cancel receipts when they are stored as negatives.
            equityResult.Dividends = allCashTransactions.Where(e => e.Type == CashTransactionType.Dividends || e.Type == CashTransactionType.DividendsPaid)
                .Select(e => e.ValueInBase).Sum();
            equityResult.Swap = allCashTransactions.Where(e => e.Type == CashTransactionType.AccountSwap)
                .Select(e => e.ValueInBase).Sum();
            equityResult.Tax = allCashTransactions.Where(e => e.Type == CashTransactionType.AccountTax).
                Select(e => e.ValueInBase).Sum();

            equityResult.OtherFees = allCashTransactions.Where(e => e.Type == CashTransactionType.AccountFees)
                .Select(e => e.ValueInBase).Sum();
            equityResult.Interest = allCashTransactions.Where(e => e.Type == CashTransactionType.Interest || e.Type == CashTransactionType.InterestPaid)
                .Select(e => e.ValueInBase).Sum();
            // Early bond redemptions are counted together with bond interest.
            equityResult.BondInterest = allCashTransactions.Where(e => e.Type == CashTransactionType.BondInterest ||
                e.Type == CashTransactionType.BondEarlyRedemption).Select(e => e.ValueInBase).Sum();
            equityResult.AdvisorFees = allCashTransactions.Where(e => e.Type == CashTransactionType.IBAdvisorFee).Select(e => e.ValueInBase).Sum();
            return equityResult;
        }

        /// <summary>
        /// Sums realized figures over the views it receives. The public Calculate passes closed
        /// views only, and direction plays no part here.
        /// </summary>
        private PositionResultSummary Calculate(IPositionView[] positions, IEquity firstEquity)
        {            
            var result = new PositionResultSummary();

            result.RealizedProfit = positions.Select(e => e.ProfitInBase).Sum();
            result.Commission = positions.Select(e => e.CommissionInBase).Sum();
            result.RealizedNetProfit = positions.Select(e => e.NetProfitInBase).Sum();
            // The zero check prevents a DivideByZeroException, and a missing base gives null
            // percentages instead of zero.
            if (firstEquity != null && firstEquity.Value != 0)
            {
                result.RealizedProfitPercentage = result.RealizedProfit / firstEquity.Value;
                result.RealizedNetProfitPercentage = result.RealizedNetProfit / firstEquity.Value;
            }
            else
            {
                result.RealizedProfitPercentage = null;
                result.RealizedNetProfitPercentage = null;
            }

            return result;
        }

        /// <summary>
        /// Builds per-direction statistics. Counts, expectation, profit factor, risk and
        /// R-multiples use closed positions only, while both holding-time helpers receive every
        /// position, open ones included. For open positions the end of the measurement is the
        /// current time when alldate is set, otherwise `to`.
        /// </summary>
        private PositionResultDetailed Calculate(IPositionView[] totalPositions, DateTime start, DateTime to, bool alldate)
        {
            var positions = totalPositions.Where(e => e.IsClosed).ToArray();

            PositionResultDetailed result = new PositionResultDetailed();

            // Only Long and Short are split out; Spread positions count in none of the
            // per-direction totals below.
            var longs = positions.Where(e => e.LongOrShort == PositionDirection.Long).ToArray();
            var shorts = positions.Where(e => e.LongOrShort == PositionDirection.Short).ToArray();

            var longProfitTotal = longs.Where(e => e.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();
            var shortProfitTotal = shorts.Where(e => e.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();
            var longLossTotal = longs.Where(e => e.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();
            var shortLossTotal = shorts.Where(e => e.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();

            var profitTotal = longProfitTotal + shortProfitTotal;
            var lossTotal = longLossTotal + shortLossTotal;

            // Ties (zero net profit) are counted separately here, so a position count includes
            // wins, ties and losses.
            var longWin = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase > 0);
            var longTie = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase == 0);
            var longLoss = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase < 0);

            var shortWin = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase > 0);
            var shortTie = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase == 0);
            var shortLoss = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase < 0);

            var longCount = longLoss + longTie + longWin;
            var shortCount = shortLoss + shortTie + shortWin;

            // Total is the sum of Long and Short, so spread positions among the closed ones are
            // not counted.
            result.NumberOfPositions = new Dictionary<ResultType, int>()
            {
                [ResultType.Total] = longCount + shortCount,
                [ResultType.Long] = longCount,
                [ResultType.Short] = shortCount
            };

            // The helper also returns a spread value, which this method does not store. A
            // direction with no positions comes back as TimeSpan.MinValue.
            GetLongestPositionHoldingTime(out var longestPositionHoldingTime, out var longestLongPositionHoldingTime, out var longestShortPositionHoldingTime,
                out var longestSpreadPositionHoldingTime, totalPositions, alldate, to);

            result.LongestPositionHoldingTime = new Dictionary<ResultType, TimeSpan>()
            {
                [ResultType.Total] = longestPositionHoldingTime,
                [ResultType.Long] = longestLongPositionHoldingTime,
                [ResultType.Short] = longestShortPositionHoldingTime
            };

            // A direction with no positions comes back as TimeSpan.Zero. Open positions contribute
            // their time up to `to` or up to now.
            GetAveragePositionHoldingTime(out var averagePositionHoldingTime, out var averageLongPositionHoldingTime, out var averageShortPositionHoldingTime,
                out var averageSpreadPositionHoldingTime, totalPositions, alldate, to);

            result.AveragePositionHoldingTime = new Dictionary<ResultType, TimeSpan>()
            {
                [ResultType.Total] = averagePositionHoldingTime,
                [ResultType.Long] = averageLongPositionHoldingTime,
                [ResultType.Short] = averageShortPositionHoldingTime
            };

            // Expectation and the other helpers are called on the whole closed set and on each
            // direction. The Total entry therefore can include spread positions wherever a helper
            // counts them.
            var expectation = Expectation(positions);
            var longPositions = positions.Where(e => e.LongOrShort == PositionDirection.Long).ToArray();
            var shortPositions = positions.Where(e => e.LongOrShort == PositionDirection.Short).ToArray();

            var longExpectation = Expectation(longPositions);
            var shortExpectation = Expectation(shortPositions);

            result.Expectation = new Dictionary<ResultType, decimal>()
            {
                [ResultType.Total] = expectation,
                [ResultType.Long] = longExpectation,
                [ResultType.Short] = shortExpectation
            };

            var expectationPercentage = ExpectationPercentage(positions);
            var longExpectationPercentage = ExpectationPercentage(longPositions);
            var shortExpectationPercentage = ExpectationPercentage(shortPositions);

            result.ExpectationPercentage = new Dictionary<ResultType, decimal>()
            {
                [ResultType.Total] = expectationPercentage,
                [ResultType.Long] = longExpectationPercentage,
                [ResultType.Short] = shortExpectationPercentage
            };

            var profitFactor = ProfitFactor(positions);
            var longProfitFactor = ProfitFactor(longPositions);
            var shortProfitFactor = ProfitFactor(shortPositions);

            result.ProfitFactor = new Dictionary<ResultType, decimal>()
            {
                [ResultType.Total] = profitFactor,
                [ResultType.Long] = longProfitFactor,
                [ResultType.Short] = shortProfitFactor
            };

            // Positions without an initial risk are skipped rather than averaged in as zero.
            var averageInitialRisk =
                positions.Where(e => e.InitialRisk != null).Select(e => e.InitialRisk.Value).SafeAverage();
            var longAverageInitialRisk =
                longPositions.Where(e => e.InitialRisk != null).Select(e => e.InitialRisk.Value).SafeAverage();
            var shortAverageInitialRisk =
                shortPositions.Where(e => e.InitialRisk != null).Select(e => e.InitialRisk.Value).SafeAverage();

            result.AverageInitialRisk = new Dictionary<ResultType, decimal>()
            {
                [ResultType.Total] = averageInitialRisk,
                [ResultType.Long] = longAverageInitialRisk,
                [ResultType.Short] = shortAverageInitialRisk
            };

            var averageInitialRiskPercentage = positions.Where(e => e.InitialRiskPercent != null).Select(e => e.InitialRiskPercent.Value).SafeAverage();
            var averageLongInitialRiskPercentage = longPositions.Where(e => e.InitialRiskPercent != null).Select(e => e.InitialRiskPercent.Value).SafeAverage();
            var averageShortInitialRiskPercentage = shortPositions.Where(e => e.InitialRiskPercent != null).Select(e => e.InitialRiskPercent.Value).SafeAverage();

            result.AverageInitialRiskPercentage = new Dictionary<ResultType, decimal>()
            {
                [ResultType.Total] = averageInitialRiskPercentage,
                [ResultType.Long] = averageLongInitialRiskPercentage,
                [ResultType.Short] = averageShortInitialRiskPercentage
            };

            // Total is the sum of the long and short cumulative R-multiples, so spread positions
            // are left out; positions with a null R-multiple add nothing.
            var rMultipleCumulativeLong = longPositions.Where(e => e.RMultiple != null).
                Select(e => e.RMultiple.Value).Sum();
            var rMultipleCumulativeShort = shortPositions.Where(e => e.RMultiple != null).
                Select(e => e.RMultiple.Value).Sum();

            result.RMultipleCumulative = new Dictionary<ResultType, decimal>()
            {
                [ResultType.Total] = rMultipleCumulativeLong + rMultipleCumulativeShort,
                [ResultType.Long] = rMultipleCumulativeLong,
                [ResultType.Short] = rMultipleCumulativeShort
            };

            // A win means positive net profit. Every other position, ties included, goes into the
            // loss average.
            var winMultiple = positions.Where(e => e.NetProfitInBase > 0 && e.RMultiple != null).Select(e => e.RMultiple.Value).SafeAverage();
            var winMultipleLong = longPositions.Where(e => e.NetProfitInBase > 0 && e.RMultiple != null).Select(e => e.RMultiple.Value).SafeAverage();
            var winMultipleShort = shortPositions.Where(e => e.NetProfitInBase > 0 && e.RMultiple != null).Select(e => e.RMultiple.Value).SafeAverage();

            var lossMultiple = positions.Where(e => e.NetProfitInBase <= 0 && e.RMultiple != null).Select(e => e.RMultiple.Value).SafeAverage();
            var lossMultipleLong = longPositions.Where(e => e.NetProfitInBase <= 0 && e.RMultiple != null).Select(e => e.RMultiple.Value).SafeAverage();
            var lossMultipleShort = shortPositions.Where(e => e.NetProfitInBase <= 0 && e.RMultiple != null).Select(e => e.RMultiple.Value).SafeAverage();

            // WinningPositions stores counts as decimals, and ties are excluded from both wins and
            // losses here.
            result.WinningPositions = new Dictionary<ResultType, decimal>()
            {
                [ResultType.Total] = longWin + shortWin,
                [ResultType.Long] = longWin,
                [ResultType.Short] = shortWin
            };

            return result;
        }



        /// <summary>
        /// Sums deposit amounts as magnitudes. The earliest deposit is left out when it matches the
        /// opening equity value, which means it is already part of the curve's starting point.
        /// </summary>
        public decimal GetDeposits(IEnumerable<CashTransactionExt> cashTransactions, IEquity firstElement)
        {
            var deposits = cashTransactions.Where(e => e.Type == CashTransactionType.Deposit);
            // OrderBy is a stable sort, so among deposits on the same date the first one in input
            // order counts as the earliest.
            var sortedDeposits = deposits.OrderBy(e => e.Date).ToList();

            if (sortedDeposits.Count == 0)
            {
                return 0;
            }

            var firstDeposit = sortedDeposits.First();

            // Days truncates toward zero; a deposit a day or more after the first equity point
            // gives a negative difference and is summed.
            var days = (firstElement.Date - firstDeposit.Date).Days;
            // Only the earliest deposit is considered, and it must equal the first equity value
            // exactly. Example: a deposit of 10000 recorded one day before a first equity point of
            // 10000 gives days = 1 and is removed; the same deposit three days earlier is kept and
            // summed.
            if (days >= 0 && days < 2 && firstDeposit.ValueInBase == firstElement.Value)
            {
                sortedDeposits.Remove(firstDeposit);
            }

            // Math.Abs makes every deposit add positively, whatever sign is stored.
            return sortedDeposits.Sum(e => Math.Abs(e.ValueInBase));
        }

        /// <summary>
        /// Finds the longest run of consecutive matching positions in enumeration order, once over
        /// all positions and once each for long, short and spread. With wins true a match is Profit
        /// &gt; 0, and with wins false a match is Profit ≤ 0. The sequence is enumerated four
        /// times, so it must give the same order each time.
        /// </summary>
        public void MaxConsecutiveWins(out int maxConsecutive, out int maxLongConsecutive,
            out int maxShortConsecutive, out int maxSpreadConsecutive,
            IEnumerable<IPositionView> positions, bool wins)
        {
            maxConsecutive = 0;
            maxLongConsecutive = 0;
            maxShortConsecutive = 0;
            maxSpreadConsecutive = 0;

            var tempMaxConsecutive = 0;
            var tempMaxLongConsecutive = 0;
            var tempMaxShortConsecutive = 0;
            var tempMaxSpreadConsecutive = 0;

            var lastRecordedTotalWinState = false;
            var lastRecordedLongWinState = false;
            var lastRecordedShortWinState = false;
            var lastRecordedSpreadWinState = false;

            // Positions that fail IsPartlyClosed are skipped without ending the current run.
            // Example: W W L W W W yields 3 when counting wins.
            foreach (var position in positions)
            {
                //calc if has closed part
                if (!position.IsPartlyClosed())
                {
                    continue;
                }

                //calc max consecutive
                if (IsMatchCondition(position.Profit > 0, wins))
                {
                    if (lastRecordedTotalWinState)
                    {
                        tempMaxConsecutive++;
                    }
                    else
                    {
                        lastRecordedTotalWinState = true;
                        tempMaxConsecutive++;
                    }
                }
                else
                {
                    // A non-matching position ends the run, and the run is kept if it is the
                    // longest so far.
                    lastRecordedTotalWinState = false;
                    if (tempMaxConsecutive > maxConsecutive)
                    {
                        maxConsecutive = tempMaxConsecutive;
                    }
                    tempMaxConsecutive = 0;
                }
            }

            // A run that lasts to the end of the sequence is never closed inside the loop, so it
            // is compared here.
            if (tempMaxConsecutive > maxConsecutive)
            {
                maxConsecutive = tempMaxConsecutive;
            }

            // calc max long consecutive
            foreach (var position in positions)
            {
                // Same run logic, restricted to long positions. Each direction has its own counter
                // and flag, so a run never carries across directions.
                if (position.LongOrShort != PositionDirection.Long || !position.IsPartlyClosed())
                {
                    continue;
                }

                //calc max consecutive
                if (IsMatchCondition(position.Profit > 0, wins))
                {
                    if (lastRecordedLongWinState)
                    {
                        tempMaxLongConsecutive++;
                    }
                    else
                    {
                        lastRecordedLongWinState = true;
                        tempMaxLongConsecutive++;
                    }
                }
                else
                {
                    lastRecordedLongWinState = false;
                    if (tempMaxLongConsecutive > maxLongConsecutive)
                    {
                        maxLongConsecutive = tempMaxLongConsecutive;
                    }

                    tempMaxLongConsecutive = 0;
                }
            }

            // Closes a long run that reaches the end of the sequence.
            if (tempMaxLongConsecutive > maxLongConsecutive)
            {
                maxLongConsecutive = tempMaxLongConsecutive;
            }

            //calc max short consecutive
            foreach (var position in positions)
            {
                // Same run logic for short positions only.
                if (position.LongOrShort != PositionDirection.Short || !position.IsPartlyClosed())
                {
                    continue;
                }

                //calc max consecutive
                if(IsMatchCondition(position.Profit>0,wins))
                {
                    if (lastRecordedShortWinState)
                    {
                        tempMaxShortConsecutive++;
                    }
                    else
                    {
                        lastRecordedShortWinState = true;
                        tempMaxShortConsecutive++;
                    }
                }
                else
                {
                    lastRecordedShortWinState = false;
                    if (tempMaxShortConsecutive > maxShortConsecutive)
                    {
                        maxShortConsecutive = tempMaxShortConsecutive;
                    }

                    tempMaxShortConsecutive = 0;
                }
            }

            // Closes a short run that reaches the end of the sequence.
            if (tempMaxShortConsecutive > maxShortConsecutive)
            {
                maxShortConsecutive = tempMaxShortConsecutive;
            }

            //calc max spread consecutive
            foreach (var position in positions)
            {
                // Same run logic for spread positions only.
                if (position.LongOrShort != PositionDirection.Spread || !position.IsPartlyClosed())
                {
                    continue;
                }

                //calc max consecutive
                if (IsMatchCondition(position.Profit>0,wins))
                {
                    if (lastRecordedSpreadWinState)
                    {
                        tempMaxSpreadConsecutive++;
                    }
                    else
                    {
                        lastRecordedSpreadWinState = true;
                        tempMaxSpreadConsecutive++;
                    }
                }
                else
                {
                    lastRecordedSpreadWinState = false;
                    if (tempMaxSpreadConsecutive > maxSpreadConsecutive)
                    {
                        maxSpreadConsecutive = tempMaxSpreadConsecutive;
                    }

                    tempMaxSpreadConsecutive = 0;
                }
            }

            // Closes a spread run that reaches the end of the sequence.
            if (tempMaxSpreadConsecutive > maxSpreadConsecutive)
            {
                maxSpreadConsecutive = tempMaxSpreadConsecutive;
            }
        }

        /// <summary>
        /// Returns true exactly when both flags are equal: a win when counting wins, or a non-win
        /// when counting losses.
        /// </summary>
        private bool IsMatchCondition(bool stateAcomplished, bool wins)
        {
            if (stateAcomplished && wins)
            {
                return true;
            }
            if (!stateAcomplished && !wins)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports the longest holding time overall and per direction. A closed position is
        /// measured to its EndDate. An open one is measured to now when all dates are selected,
        /// otherwise to `to`.
        /// </summary>
        public void GetLongestPositionHoldingTime(out TimeSpan all, out TimeSpan longT, 
            out TimeSpan shortT, out TimeSpan spreadT,
            IEnumerable<IPositionView> positions, bool isAllDateSelected, DateTime to)
        {
            // MinValue means any measured span replaces it, so a direction with no positions
            // returns TimeSpan.MinValue, not zero.
            all = TimeSpan.MinValue;
            longT = TimeSpan.MinValue;
            shortT = TimeSpan.MinValue;
            spreadT = TimeSpan.MinValue;

            foreach (var position in positions)
            {
                TimeSpan diff;
                if (position.EndDate != null)
                {
                    diff = position.EndDate.Value - position.StartDate;
                }
                else if (isAllDateSelected)
                {
                    diff = DateTime.Now - position.StartDate;
                }
                else
                {
                    diff = to - position.StartDate;
                }

                // The overall maximum covers every direction, while each per-direction maximum
                // updates only for positions of that direction.
                if (diff > all)
                {
                    all = diff;
                }
                if (diff > longT && position.LongOrShort == PositionDirection.Long)
                {
                    longT = diff;
                }
                if (diff > shortT && position.LongOrShort == PositionDirection.Short)
                {
                    shortT = diff;
                }
                if (diff > spreadT && position.LongOrShort == PositionDirection.Spread)
                {
                    spreadT = diff;
                }
            }
        }

        /// <summary>
        /// Averages holding time overall and per direction, measuring open positions the same way
        /// as GetLongestPositionHoldingTime. A direction with no positions returns TimeSpan.Zero.
        /// </summary>
        public void GetAveragePositionHoldingTime(out TimeSpan all, out TimeSpan longT,
            out TimeSpan shortT, out TimeSpan spreadT,
            IEnumerable<IPositionView> positions, bool isAllDateSelected, DateTime to)
        {
            all = TimeSpan.Zero;
            longT = TimeSpan.Zero;
            shortT = TimeSpan.Zero;
            spreadT = TimeSpan.Zero;

            int longCount = 0;
            int shortCount = 0;
            int spreadCount = 0;
            int allCount = 0;

            foreach (var position in positions)
            {
                TimeSpan diff;
                if (position.EndDate != null)
                {
                    diff = position.EndDate.Value - position.StartDate;
                }
                else if (isAllDateSelected)
                {
                    diff = DateTime.Now - position.StartDate;
                }
                else
                {
                    diff = to - position.StartDate;
                }

                // Spans are summed as TimeSpans before dividing; a very large total could overflow
                // TimeSpan range.
                all += diff;
                allCount++;

                if (position.LongOrShort == PositionDirection.Long)
                {
                    longCount++;
                    longT += diff;
                }

                if (position.LongOrShort == PositionDirection.Short)
                {
                    shortCount++;
                    shortT += diff;
                }

                if (position.LongOrShort == PositionDirection.Spread)
                {
                    spreadCount++;
                    spreadT += diff;
                }

            }

            // Ticks are divided as integers, so the result truncates to whole ticks. Example: 2
            // days and 3 days average to 2.5 days.
            if (allCount != 0)
            {
                all = new TimeSpan(all.Ticks / allCount);
            }

            if (longCount != 0)
            {
                longT = new TimeSpan(longT.Ticks / longCount);
            }

            if (shortCount != 0)
            {
                shortT = new TimeSpan(shortT.Ticks / shortCount);
            }

            if (spreadCount != 0)
            {
                spreadT = new TimeSpan(spreadT.Ticks / spreadCount);
            }
        }   

        /// <summary>
        /// Annualizes the growth from the first to the last equity point, with a correction added
        /// to the end value for money moved in or out. The array is taken in its given order, so it
        /// must be sorted by date.
        /// </summary>
        public decimal? GetAnnualizedGain(IEquity[] totalEquityList, decimal depositAndWithdrawCorrection)
        {
            decimal growthFactor;

            // An empty list or a zero starting value would leave no base to divide by, so null is
            // returned.
            if (totalEquityList.Length == 0 || totalEquityList[0].Value == 0)
            {
                return null;
            }

            var baseValue = totalEquityList[0].Value;
            var endValue = totalEquityList[totalEquityList.Length - 1].Value + depositAndWithdrawCorrection;
            var cagrDateRange = totalEquityList[totalEquityList.Length - 1].Date - totalEquityList[0].Date;

            // The growth factor is rounded to two decimals before it is raised to a power.
            // Example: 10000 to 11000 with no correction gives 1.10.
            growthFactor = Math.Round((endValue / baseValue), 2);

            TimeSpan cagrDateRange2 = cagrDateRange;
            // Days counts whole days only, so a span shorter than one day returns null and no
            // division by zero occurs.
            if (cagrDateRange2.Days == 0)
            {
                return null;
            }

            // The exponent is also rounded to two decimals. Example: 365 days gives 1.00, so 1.10
            // annualizes to 0.10; 730 days gives 0.50.
            var cagr = Math.Round(365.0m / cagrDateRange2.Days, 2);

            if (cagrDateRange2.Days != 0)
            {
                // The power is taken of the magnitude and the sign is put back afterwards, so a
                // negative growth factor gives a negative power. A null from Pow makes the method
                // return null.
                var result = Math.Abs(growthFactor).Pow(cagr);
                if (result != null)
                {
                    return (Math.Sign(growthFactor) * result.Value) - 1;
                }
            }

            return null;
        }

        /// <summary>
        /// Annualizes a growth factor that is already computed (1 plus the fraction) over the given
        /// dates. It works like the equity-list overload, except that the factor is not rounded; a
        /// span under one day or a null power gives null.
        /// </summary>
        public decimal? GetAnnualizedGain(decimal gain, DateTime startDate, DateTime endDate)
        {
            var cagrDateRange = endDate - startDate;

            var growthFactor = gain;

            if (cagrDateRange.Days == 0)
            {
                return null;
            }

            decimal? result = null;

            var cagr = Math.Round(365.0m / cagrDateRange.Days, 2);

            if (cagrDateRange.Days != 0)
            {
                var sign = Math.Sign(growthFactor);
                var rooted = Math.Abs(growthFactor).Pow(cagr);
                // The sign is applied after the power, as in the other overload; the 1 subtracted
                // next turns the factor back into a fraction.
                decimal? pow = rooted == null ? (decimal?)null : (sign * rooted.Value);
                var decimalValue = (long)1;
                result = pow == null ? (decimal?)null : (pow.GetValueOrDefault() - decimalValue);
            }

            return result;
        }

        /// <summary>
        /// Gross profit divided by gross loss over long and short positions; spread positions and
        /// ties add to neither side. Example: wins 300 and 200 and losses −100 and −150 give 500 /
        /// 250 = 2.
        /// </summary>
        public decimal ProfitFactor(IEnumerable<IPositionView> positions)
        {
            var totalPositiveProfitLong = positions.Where(x => x.LongOrShort == PositionDirection.Long && x.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();
            var totalPositiveProfitShort = positions.Where(x => x.LongOrShort == PositionDirection.Short && x.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();
            var totalNegativeProfitLong = positions.Where(x => x.LongOrShort == PositionDirection.Long && x.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();
            var totalNegativeProfitShort = positions.Where(x => x.LongOrShort == PositionDirection.Short && x.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();

            var grossProfit = totalPositiveProfitLong + totalPositiveProfitShort;
            var grossLoss = Math.Abs(totalNegativeProfitShort + totalNegativeProfitLong);

            decimal result;
            // With no losing long or short position, decimal.MinValue is returned, so callers must
            // check for it instead of dividing.
            if (grossLoss == 0)
            {
                result = decimal.MinValue;
            }
            else
            {
                result = grossProfit / grossLoss;
            }

            return result;
        }

        /// <summary>
        /// Average winning amount divided by the absolute average losing amount over long and short
        /// positions. Spread positions are left out, and ties count on the losing side in the
        /// denominator.
        /// </summary>
        public decimal PayoffRatio(IEnumerable<IPositionView> positions)
        {
            var totalPositiveProfitLong = positions.Where(x => x.LongOrShort == PositionDirection.Long && x.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();
            var totalPositiveProfitShort = positions.Where(x => x.LongOrShort == PositionDirection.Short && x.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();
            var totalNegativeProfitLong = positions.Where(x => x.LongOrShort == PositionDirection.Long && x.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();
            var totalNegativeProfitShort = positions.Where(x => x.LongOrShort == PositionDirection.Short && x.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();

            var totalPositiveProfit = totalPositiveProfitLong + totalPositiveProfitShort;
            var totalNegativeProfit = totalNegativeProfitShort + totalNegativeProfitLong;

            var winCountLongPosition = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase > 0);
            var tiedCountLongPosition = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase == 0);
            var loseCountLongPosition = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase < 0);
            var winCountShortPosition = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase > 0);
            var tiedCountShortPosition = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase == 0);
            var loseCountShortPosition = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase < 0);

            var winCount = winCountLongPosition + winCountShortPosition;
            // Ties are counted with losses, so they lower the average loss. Example: wins 300 and
            // 200 (average 250), plus one loss of −100 and one tie, give a loss average of −50 and
            // a ratio of 5.
            var lossCount = tiedCountLongPosition + loseCountLongPosition + tiedCountShortPosition + loseCountShortPosition;

            var result = (decimal)0;

            // When either side has no positions the result stays 0.
            if (winCount != 0 && lossCount != 0)
            {
                var winAverage = totalPositiveProfit / winCount;
                var lossAverage = totalNegativeProfit / lossCount;

                // The loss average is zero when every non-winner is a tie; decimal.MaxValue is
                // returned then.
                if (lossAverage == 0)
                {
                    result = decimal.MaxValue;
                }
                else
                {
                    result = Math.Abs(winAverage / lossAverage);
                }
            }

            return result;
        }

        /// <summary>
        /// Splits positions into a winning fraction and a losing fraction that includes ties.
        /// Unlike PayoffRatio, spread positions are counted here. When there are positions, the two
        /// fractions add up to 1.
        /// </summary>
        private void CalcWinningTieLoss(out decimal winningPositionPercentage, out decimal lossingPositionPercentage, IEnumerable<IPositionView> positions)
        {
            var winCountLongPosition = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase > 0);
            var tiedCountLongPosition = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase == 0);
            var loseCountLongPosition = positions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase < 0);
            var winCountShortPosition = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase > 0);
            var tiedCountShortPosition = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase == 0);
            var loseCountShortPosition = positions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase < 0);
            var winCountSpreadPosition = positions.Count(e => e.LongOrShort == PositionDirection.Spread && e.NetProfitInBase > 0);
            var tiedCountSpreadPosition = positions.Count(e => e.LongOrShort == PositionDirection.Spread && e.NetProfitInBase == 0);
            var loseCountSpreadPosition = positions.Count(e => e.LongOrShort == PositionDirection.Spread && e.NetProfitInBase < 0);

            var winningPositionCount = (decimal)(winCountLongPosition + winCountShortPosition + winCountSpreadPosition);
            var lossingPositionCount = (decimal)(loseCountShortPosition + tiedCountShortPosition + tiedCountLongPosition + loseCountLongPosition
                + loseCountSpreadPosition + tiedCountSpreadPosition);

            // No long, short or spread positions means both fractions are set to 0, so nothing is
            // divided by zero.
            if (winningPositionCount + lossingPositionCount == 0)
            {
                winningPositionPercentage = 0;
                lossingPositionPercentage = 0;
            }
            else
            {
                winningPositionPercentage = winningPositionCount / (winningPositionCount + lossingPositionCount);
                lossingPositionPercentage = lossingPositionCount / (winningPositionCount + lossingPositionCount);
            }

        }

        /// <summary>
        /// Expectation as a multiple of the average loss: winning fraction × payoff ratio − losing
        /// fraction. Example: 60% winners with a payoff ratio of 2 give 0.6 × 2 − 0.4 = 0.8.
        /// </summary>
        public decimal ExpectationPercentage(IEnumerable<IPositionView> positions)
        {
            var result = (decimal)0;

            // The input is copied only to count it; the original sequence is enumerated again by
            // both helpers, so it must be re-enumerable.
            var posList = new List<IPositionView>(positions);

            if (posList.Count == 0)
            {
                return result;
            }

            CalcWinningTieLoss(out var winningPositionPercentage, out var lossingPositionPercentage, positions);
            var payoffRatio = PayoffRatio(positions);

            // The two fractions and the payoff ratio can come from different sets, because the
            // fractions include spread positions and the payoff ratio does not.
            result = winningPositionPercentage * payoffRatio - lossingPositionPercentage;
            return result;
        }

        /// <summary>
        /// Expected net profit per position in base currency: winning fraction × average win −
        /// |losing fraction × average loss|. Example: 3 wins averaging 200 and 2 losses averaging
        /// −100 give 0.6 × 200 − 0.4 × 100 = 80.
        /// </summary>
        public decimal Expectation(IEnumerable<IPositionView> positions)
        {
            decimal amount;
            decimal lossingPositionPercentage;

            // The winning fraction is returned into a local named amount, and the losing fraction
            // includes ties.
            CalcWinningTieLoss(out amount, out lossingPositionPercentage, positions);

            decimal averageLoss;

            try
            {
                // The loss average covers every position with net profit ≤ 0, ties and all
                // directions included, unlike the fractions, which count only long, short and
                // spread.
                averageLoss = positions
                .Where(e => e.NetProfitInBase <= 0).Select(e => e.NetProfitInBase).SafeAverage();
            }
            catch (DivideByZeroException)
            {
                // If averaging throws DivideByZeroException, −1 is used for that average instead.
                averageLoss = -1;
            }

            decimal averageProfit;

            try
            {
                averageProfit = positions.Where(e => e.NetProfitInBase > 0)
                .Select(e => e.NetProfitInBase).SafeAverage();
            }
            catch (DivideByZeroException)
            {
                averageProfit = -1;
            }

            decimal result;
            try
            {
                // Taking the absolute value of the loss term makes it always reduce the result,
                // whatever the sign of the average loss.
                result = (amount * averageProfit) - Math.Abs((lossingPositionPercentage * averageLoss));
            }
            catch (DivideByZeroException)
            {
                result = -1;
            }

            return result;
        }
    }
}
