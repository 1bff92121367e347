/*
 * Turns a journal's positions, equity snapshots and cash transactions into performance figures.
 * Calculate is the entry point. It groups equity snapshots and cash transactions by account to
 * build one equity result per account name. It then asks the view factory for position views and
 * sums the realized profit of the closed ones against the first equity snapshot. The equity path
 * combines deposit and withdrawal totals with the internal and time-weighted return classes, and
 * GetAnnualizedGain annualizes their growth factors. The position statistics methods (counts,
 * holding times, expectation, profit factor, payoff ratio, streaks) are independent helpers that
 * share no state and split results into long, short and sometimes spread buckets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.Utils;
using PriraTor.View;
using ICashTransaction = PriraTor.Database.Extensibility.Model.ICashTransaction;

namespace PriraTor.Calculations
{
    /// <summary>
    /// Holds only the readonly services set in the constructor, and every calculation works on its
    /// arguments, so one instance can serve repeated calls.
    /// </summary>
    public class PerformanceMetricsEngine : IPerformanceMetricsEngine
    {
        private readonly IPositionCalculationService positionCalculationService;
        private readonly ITradeDatabaseService tradeDatabaseService;
        /// <summary>
        /// Supplies the account list that turns account IDs into display names for the per-account
        /// equity results.
        /// </summary>
        private readonly IAccountDatabaseService accountDatabaseService;
        /// <summary>
        /// Builds the position views whose closed entries feed the realized-profit summary.
        /// </summary>
        private readonly IViewFactory viewFactory;

        public PerformanceMetricsEngine(IPositionCalculationService positionCalculationService, ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService, IViewFactory viewFactory)
        {
            this.positionCalculationService = positionCalculationService;
            this.tradeDatabaseService = tradeDatabaseService;
            this.accountDatabaseService = accountDatabaseService;
            this.viewFactory = viewFactory;
        }

        /// <summary>
        /// Builds the per-account equity results and the realized-profit summary into one Result.
        /// </summary>
        public Result Calculate(PositionExt[] positions, IEquity[] equities, CashTransactionExt[] cashTransactions, AccountExt virtualAccount, DateTime filterDateStart, DateTime filterDateEnd, bool allDateSelected)
        {
            // The equity map starts empty, so a call involving a single account still returns a
            // non-null dictionary.
            var performanceResult = new Result
            {
                EquityResult = new Dictionary<string, EquityResult>()
            };
                
            //Begin Equity Result                
            var equityList = equities.Where(e => e.Value != 0).ToArray();
                            
            // The account set is the union of IDs seen on positions and on non-zero equity
            // snapshots, and Union already drops duplicates. Zero-valued snapshots only decide
            // which accounts appear; they are still passed to the per-account calculation below.
            var accountList = positions.Select(e => e.AccountID).Distinct().Union(equityList.Select(e => e.AccountID).Distinct());
            // Per-account equity results are built only when more than one account is involved;
            // with a single account the EquityResult map stays empty.
            if(accountList.Count() > 1)
                    {
                        // multi
                        var accountDictionary = accountDatabaseService.GetAll().ToDictionary(e => e.ID);
                        foreach (var id in accountList)
                        {
                            // Every ID must exist in the account list, or the dictionary indexer
                            // throws KeyNotFoundException, and two accounts with the same name
                            // overwrite each other. CalculateEquityResult calls First on the
                            // filtered snapshots, so an account that appears only through
                            // positions and has no equity snapshot is skipped.
                            var accountEquities = equities.Where(e=>e.AccountID == id).ToArray();
                            if (accountEquities.Length == 0)
                                continue;
                            performanceResult.EquityResult[accountDictionary[id].Name] = CalculateEquityResult(accountEquities, cashTransactions.Where(e=> e.AccountID == id).ToArray());
                        }
                    }

            //End Equity Result
                    
            //Begin Position Result
            IEnumerable<IPositionView> closedPositions;            
            // When no virtual account is given, -1L is passed as the ID; otherwise the virtual
            // account's ID goes to the view factory.
            if (virtualAccount == null)
            {
                closedPositions = viewFactory.CreatePositionView(positions, DateTime.Now, false, -1L).ToArray();
            }
            else
            {
                closedPositions =  viewFactory.CreatePositionView(positions,  DateTime.Now, false, virtualAccount.ID).ToArray();   
            }

            // Only closed views count toward realized profit. The percentages are taken against
            // the first snapshot of the full, unfiltered equity array; FirstOrDefault yields null
            // on an empty array, and the summary turns that into null percentages.
            performanceResult.PositionSummary = CalculatePositionResultSummary(closedPositions.Where(e => e.IsClosed).ToArray(), equities.FirstOrDefault());
                    
            //End Position Result
            return performanceResult;
        }

        /// <summary>
        /// Expects the snapshots of one account in date order, because the first and last elements
        /// give both the period and the start and end values; an empty array makes First throw.
        /// </summary>
        private EquityResult CalculateEquityResult(IEquity[] equities, CashTransactionExt[] cashTransactions)
        {

            var firstElement = equities.First();
            var lastElement = equities.Last();

            var result = new EquityResult
            {
                StartDate = firstElement.Date,
                EndDate = lastElement.Date
            };

            result.Deposits = GetDeposits(cashTransactions, firstElement);
            // Withdrawals are summed as absolute values, so they count the same whether stored as
            // negative or positive amounts.
            result.Withdrawals = cashTransactions.Where(e => e.Type == CashTransactionType.Withdraw)
                .Select(e => Math.Abs(e.ValueInBase)).Sum();
            // Net profit removes external cash flows from the equity change: first 10000, last
            // 12500, deposits 2000 and withdrawals 500 give 12500 - 10000 - 2000 + 500 = 1000.
            result.NetProfit = lastElement.Value - firstElement.Value - result.Deposits + result.Withdrawals;

            //IRR
            decimal? netProfitPercentageIrr = new InternalRateOfReturn(equities.ToArray(), cashTransactions.ToArray()).Calculate();
                    
            // The IRR result is a fractional return, so adding 1 turns it into a growth factor
            // (0.10 becomes 1.10) before it is annualized over the snapshot period; a null return
            // leaves the annualized figure null.
            decimal? annualizedGainIrr = null;
                 
            if (netProfitPercentageIrr != null)
                annualizedGainIrr = GetAnnualizedGain(netProfitPercentageIrr.Value + 1,firstElement.Date, lastElement.Date);
            //endIRR
                    
            //TWR
            decimal? netProfitPercentageTwr = new TimeWeightedRateOfReturn(equities.ToArray(), cashTransactions.ToArray()).Calculate();
                    
            // Same conversion for the time-weighted return: its fraction plus 1 is annualized over
            // the same first-to-last snapshot period, and null stays null.
            decimal? annualizedGainTwr = null;
            if (netProfitPercentageTwr != null)
                annualizedGainTwr = GetAnnualizedGain(netProfitPercentageTwr.Value + 1,firstElement.Date, lastElement.Date);
            //end TWR

            result.NetProfitPercentageIRR = netProfitPercentageIrr;
            result.NetProfitPercentageTWR = netProfitPercentageTwr;

            result.AnnualizedGainIRR = annualizedGainIrr;
            result.AnnualizedGainTWR = annualizedGainTwr;
                    
            // Dividend, interest and fee totals sum the signed base-currency values, so received
            // and paid entries of one kind net against each other instead of being made absolute.
            result.Dividends = cashTransactions.Where(e => e.Type == CashTransactionType.DividendReceived || e.Type == CashTransactionType.DividendPayed).Select(e => e.ValueInBase).Sum();
            result.Swap = cashTransactions.Where(e => e.Type == CashTransactionType.SwapCharge).Select(e => e.ValueInBase).Sum();
            result.Tax = cashTransactions.Where(e => e.Type == CashTransactionType.Tax).Select(e => e.ValueInBase).Sum();
            result.OtherFees = cashTransactions.Where(e => e.Type == CashTransactionType.OtherFees).Select(e => e.ValueInBase).Sum();
            result.Interest = cashTransactions.Where(e => e.Type == CashTransactionType.InterstReceived || e.Type == CashTransactionType.InterstPayed).Select(e => e.ValueInBase).Sum();
            result.BondInterest = cashTransactions.Where(e => e.Type == CashTransactionType.BondInterestPayed || e.Type == CashTransactionType.BondInterstReceived).Select(e => e.ValueInBase).Sum();
            result.AdvisorFees = cashTransactions.Where(e => e.Type == CashTransactionType.AdvisorFees).Select(e => e.ValueInBase).Sum();
                    
            return result;
        }
                
        private PositionResultSummary CalculatePositionResultSummary(IPositionView[] positions, IEquity equity)
        {

            // Gross profit, net profit and commission are plain sums over the given views; an
            // empty array yields zero for each.
            var realizedProfit = positions.Select(e => e.ProfitInBase).Sum();
            var commission = positions.Select(e => e.CommissionInBase).Sum();

            var positionResultSummary = new PositionResultSummary
            {
                RealizedProfit = realizedProfit,
                Commission = commission,
                RealizedNetProfit = positions.Select(e => e.NetProfitInBase).Sum()
            };

            // Percentages are fractions of the single equity value: realized profit 500 on equity
            // 10000 gives 0.05. A missing or zero equity leaves both percentages null instead of
            // dividing by zero.
            if (equity != null && equity.Value != 0)
            {
                positionResultSummary.RealizedProfitPercentage = (positionResultSummary.RealizedProfit) / equity.Value;
                positionResultSummary.RealizedNetProfitPercentage = (positionResultSummary.RealizedNetProfit) / equity.Value;
            }
            else
            {
                positionResultSummary.RealizedProfitPercentage = null;
                positionResultSummary.RealizedNetProfitPercentage = null;
            }

            return positionResultSummary;
        }
                
        /// <summary>
        /// Builds per-direction statistics keyed by Total, Long and Short, and never fills the
        /// Spread key. Counts, expectations, profit factors, risks and R-multiples use closed views
        /// only, while the holding-time figures use every view passed in, open ones included.
        /// </summary>
        private PositionResultDetailed CalculatePositionResultDetailed(IPositionView[] positions, DateTime filterDateStart, DateTime filterDateEnd, bool allDateSelected)
        {
                    
            var closedPositions = positions.Where(e => e.IsClosed).ToArray();

            // Break-even positions (net profit exactly 0) form their own bucket, so long and short
            // counts include winners, losers and even ones. Spread positions fall into none of
            // these buckets.
            var winningLongCount = closedPositions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase > 0);
            var evenLongCount = closedPositions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase == 0);
            var losingLongCount = closedPositions.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase < 0);
            var winningShortCount = closedPositions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase > 0);
            var evenShortCount = closedPositions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase == 0);
            var losingShortCount = closedPositions.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase < 0);

            var longCount = losingLongCount + evenLongCount + winningLongCount;
            // Because spreads are left out, the Total count here can be smaller than the number of
            // closed views.
            var shortCount = losingShortCount + evenShortCount + winningShortCount;

            var positionResultDetailed = new PositionResultDetailed();

            positionResultDetailed.NumberOfPositions = new Dictionary<ResultType, int>()
            {
                {ResultType.Total, longCount + shortCount},
                {ResultType.Long, longCount},
                {ResultType.Short, shortCount}
            };

            // The holding-time Total includes spread positions, unlike NumberOfPositions, because
            // the helper adds every position into its overall figure.
            GetLongestPositionHoldingTime(out var lpTimeAll, out var lpTimeLong, out var lpTimeShort, out var lpTimeSpread, positions, allDateSelected, filterDateEnd);

            positionResultDetailed.LongestPositionHoldingTime = new Dictionary<ResultType, TimeSpan>()
            {
                {ResultType.Total, lpTimeAll},
                {ResultType.Long, lpTimeLong},
                {ResultType.Short, lpTimeShort}
            };

            GetAveragePositionHoldingTime(out var avgpTimeAll, out var avgpTimeLong, out var avgpTimeShort, out var avgpTimeSpread, positions, allDateSelected, filterDateEnd);

            positionResultDetailed.AveragePositionHoldingTime = new Dictionary<ResultType, TimeSpan>()
            {
                {ResultType.Total, avgpTimeAll},
                {ResultType.Long, avgpTimeLong},
                {ResultType.Short, avgpTimeShort}
            };

            // Total expectation and profit factor run over all closed views, spreads included,
            // while Long and Short use these split arrays.
            var closedLongPositions = closedPositions.Where(e => e.LongOrShort == PositionDirection.Long).ToArray();
            var closedShortPositions = closedPositions.Where(e => e.LongOrShort == PositionDirection.Short).ToArray();

            positionResultDetailed.Expectation = new Dictionary<ResultType, decimal>()
            {
                {ResultType.Total, Expectation(closedPositions)},
                {ResultType.Long, Expectation(closedLongPositions)},
                {ResultType.Short, Expectation(closedShortPositions)}
            };

            positionResultDetailed.ExpectationPercentage = new Dictionary<ResultType, decimal>()
            {
                {ResultType.Total, ExpectationPercentage(closedPositions)},
                {ResultType.Long, ExpectationPercentage(closedLongPositions)},
                {ResultType.Short, ExpectationPercentage(closedShortPositions)}
            };

            // ProfitFactor reports decimal.MinValue for any bucket without a losing position.
            positionResultDetailed.ProfitFactor = new Dictionary<ResultType, decimal>()
            {
                {ResultType.Total, ProfitFactor(closedPositions)},
                {ResultType.Long, ProfitFactor(closedLongPositions)},
                {ResultType.Short, ProfitFactor(closedShortPositions)}
            };

            // Only positions with a recorded initial risk enter the average, so positions without
            // one neither add zero nor raise the count.
            positionResultDetailed.AverageInitialRisk = new Dictionary<ResultType, decimal>()
            {
                {ResultType.Total, PriraTor.Framework.Utils.PositionExtension.SafeAverage(closedPositions.Where(e => e.InitialRisk.HasValue).Select(e => e.InitialRisk.Value))},
                {ResultType.Long, PriraTor.Framework.Utils.PositionExtension.SafeAverage(closedLongPositions.Where(e => e.InitialRisk.HasValue).Select(e => e.InitialRisk.Value))},
                {ResultType.Short, PriraTor.Framework.Utils.PositionExtension.SafeAverage(closedShortPositions.Where(e => e.InitialRisk.HasValue).Select(e => e.InitialRisk.Value))},
            };

            positionResultDetailed.AverageInitialRiskPercentage = new Dictionary<ResultType, decimal>()
            {
                {ResultType.Total, PriraTor.Framework.Utils.PositionExtension.SafeAverage(closedPositions.Where(e => e.InitialRiskPercent.HasValue).Select(e => e.InitialRiskPercent.Value))},
                {ResultType.Long, PriraTor.Framework.Utils.PositionExtension.SafeAverage(closedLongPositions.Where(e => e.InitialRiskPercent.HasValue).Select(e => e.InitialRiskPercent.Value))},
                {ResultType.Short, PriraTor.Framework.Utils.PositionExtension.SafeAverage(closedShortPositions.Where(e => e.InitialRiskPercent.HasValue).Select(e => e.InitialRiskPercent.Value))},
            };

            // Positions without an R-multiple are skipped, and the Total below is long plus short
            // only, so spread R-multiples are left out.
            var cumulativeRMultipleLong = closedLongPositions.Where(e => e.RMultiple.HasValue).Select(e => e.RMultiple.Value).Sum();
                
            var cumulativeRMultipleShort = closedShortPositions.Where(e => e.RMultiple.HasValue).Select(e => e.RMultiple.Value).Sum();

            positionResultDetailed.RMultipleCumulative = new Dictionary<ResultType, decimal>()
            {
                {ResultType.Total, cumulativeRMultipleLong + cumulativeRMultipleShort},
                {ResultType.Long, cumulativeRMultipleLong},
                {ResultType.Short, cumulativeRMultipleShort}
            };

            positionResultDetailed.WinningPositions = new Dictionary<ResultType, decimal>()
            {
                {ResultType.Total, (winningLongCount + winningShortCount)},
                {ResultType.Long, winningLongCount},
                {ResultType.Short, winningShortCount}
            };

            return positionResultDetailed;
        }

        /// <summary>
        /// Sums deposit amounts as absolute values. They are ordered by date so the earliest one
        /// can be checked against the first equity snapshot.
        /// </summary>
        public decimal GetDeposits(IEnumerable<CashTransactionExt> cashTransactions, IEquity firstElement)
        {
            var deposits = cashTransactions.Where(e => e.Type == CashTransactionType.Deposit).ToList();

            var orderedDeposists = deposits.OrderBy(e => e.Date).ToList();               
            // With no deposits the method returns 0 before First is called on an empty list.
            if(orderedDeposists.Count == 0)
                return 0;

            // Remove the "DepositEntry" entry if the first Result element of Performance Metrics is not clear. Otherwise it would double the deposits at the beginning of the Performance Metrics table
            var firstDepositEntryExt = orderedDeposists.First();
            // The earliest deposit is dropped when it equals the first snapshot's value and lies
            // less than two whole days before it; a deposit a day or more after the snapshot gives
            // negative Days and is summed. Example:
            // snapshot 10000 on the 3rd and deposit 10000 on the 2nd give Days 1, so only the
            // later deposits are summed.
            var days = (firstElement.Date - firstDepositEntryExt.Date).Days;
            if ( days >= 0 && days < 2 && firstDepositEntryExt.ValueInBase ==  firstElement.Value)
                    orderedDeposists.Remove(firstDepositEntryExt);
                        
            return orderedDeposists.Sum(e => Math.Abs(e.ValueInBase));
        }

        /// <summary>
        /// Finds the longest run of winning (wins true) or non-winning (wins false) positions in
        /// the order the caller enumerates them, once overall and once per direction. Positions for
        /// which IsPartlyClosed is false are skipped and neither extend nor break a run. The
        /// sequence is enumerated four times, so it must yield the same order each time.
        /// </summary>
        public void MaxConsecutiveWins(out int maxConsecutive, out int maxLongConsecutive, out int maxShortConsecutive, out int maxSpreadConsecutive, IEnumerable<IPositionView> positions, bool wins)
        {
            int counter = 0, longCounter = 0, shortCounter = 0, spreadCounter = 0;
            bool winstreakLong = false, winstreakShort = false, winstreakSpread = false, winstreak = false;
            maxConsecutive = 0;
            maxLongConsecutive = 0;
            maxShortConsecutive = 0;
            maxSpreadConsecutive = 0;
                    
            // Example with wins true and profits +5, +3, -2, +1: the counter reaches 2, the loss
            // stores 2 and resets, the last win leaves 1, and the final check keeps 2.
            foreach (var position in positions)
            {                                        
                if (position.IsPartlyClosed())
                {
                    // Streaks test Profit, not NetProfitInBase. A Profit of exactly 0 counts as a
                    // loss, so it extends a losing run when wins is false.
                    if(TestWinningStreak(position.Profit > 0, wins))
                    {
                        // Both branches increment the counter; the flag only records that a run is
                        // open.
                        if(winstreak)
                        {
                            counter++;
                        }
                        else
                        {
                            winstreak = true;
                            counter++;
                        }
                    }
                    else
                    {
                        winstreak = false;
                                    
                        if(counter > maxConsecutive)
                        {
                            maxConsecutive = counter;
                        }
                        counter = 0;
                    }
                }
            }
            // A run still open after the last position is never closed by a breaking position, so
            // it is compared here.
            if (counter > maxConsecutive)
            {
                maxConsecutive = counter;
            }
                    
            // The long, short and spread passes repeat the same logic for one direction each.
            // Positions of other directions are ignored rather than breaking the run, so a long
            // streak can span short positions in between.
            foreach (var position in positions)
            {
                if (position.LongOrShort == PositionDirection.Long)
                {
                    if (position.IsPartlyClosed())
                    {
                        if (TestWinningStreak(position.Profit > 0, wins))
                        {
                            if (winstreakLong)
                            {
                                longCounter++;
                            }
                            else
                            {
                                winstreakLong = true;
                                longCounter++;
                            }
                        }
                        else
                        {
                            winstreakLong = false;
                            if (longCounter > maxLongConsecutive)
                            {
                                maxLongConsecutive = longCounter;
                            }
                            longCounter = 0;
                        }
                    }
                }
            }
            if (longCounter > maxLongConsecutive)
            {
                maxLongConsecutive = longCounter;
            }

            //--------------------------Shorts

            foreach (var position in positions)
            {
                if (position.LongOrShort == PositionDirection.Short)
                {
                    if (position.IsPartlyClosed())

                    {
                        if (TestWinningStreak(position.Profit > 0, wins))
                        {
                            if (winstreakShort)
                            {
                                shortCounter++;
                            }
                            else
                            {
                                winstreakShort = true;
                                shortCounter++;
                            }
                        }
                        else
                        {
                            winstreakShort = false;
                            if (shortCounter > maxShortConsecutive)
                            {
                                maxShortConsecutive = shortCounter;
                            }
                            shortCounter = 0;
                        }
                    }
                }
            }
            if (shortCounter > maxShortConsecutive)
            {
                maxShortConsecutive = shortCounter;
            }

            foreach (var position in positions)
            {
                if (position.LongOrShort == PositionDirection.Spread)
                {
                    if ( position.IsPartlyClosed())

                    {
                        if (TestWinningStreak(position.Profit > 0, wins))
                        {
                            if (winstreakSpread)
                            {
                                spreadCounter++;
                            }
                            else
                            {
                                winstreakSpread = true;
                                spreadCounter++;
                            }
                        }
                        else
                        {
                            winstreakSpread = false;
                            if (spreadCounter > maxSpreadConsecutive)
                            {
                                maxSpreadConsecutive = spreadCounter;
                            }
                            spreadCounter = 0;
                        }
                    }
                }
            }
            if (spreadCounter > maxSpreadConsecutive)
            {
                maxSpreadConsecutive = spreadCounter;
            }
        }

        /// <summary>
        /// Returns true exactly when the position's result matches the kind of run sought, that is,
        /// when totalResult equals lookingForWins.
        /// </summary>
        private bool TestWinningStreak(bool totalResult, bool lookingForWins)
        {
            if( (totalResult && lookingForWins) || (totalResult == false && lookingForWins == false) )
                return true;

            return false;
        }

        /// <summary>
        /// Reports the longest holding span overall and per direction. Closed views use end minus
        /// start; open ones run to DateTime.Now when all dates are selected, otherwise to the given
        /// end date.
        /// </summary>
        public void GetLongestPositionHoldingTime(out TimeSpan all, out TimeSpan longT, out TimeSpan shortT, out TimeSpan spreadT, IEnumerable<IPositionView> positions, bool isAllDateSelected, DateTime to)
        {
            TimeSpan currentTimeSpan;
            // Starting at TimeSpan.MinValue means a direction with no positions reports MinValue,
            // which callers must read as no data rather than as a duration.
            all = TimeSpan.MinValue;
            longT = all;
            shortT = all;
            spreadT = all;
            foreach (IPositionView item in positions)
            {
                if (item.EndDate.HasValue)
                {
                    currentTimeSpan = item.EndDate.Value - item.StartDate;
                }
                else if (isAllDateSelected)
                {
                    currentTimeSpan = DateTime.Now - item.StartDate;
                }
                else
                {
                    // An open position that started after the given end date yields a negative
                    // span here.
                    currentTimeSpan = to - item.StartDate;
                }
                if (currentTimeSpan > all)
                {
                    all = currentTimeSpan;
                }
                if (currentTimeSpan > longT && item.LongOrShort == PositionDirection.Long)
                {
                    longT = currentTimeSpan;
                }
                if (currentTimeSpan > shortT && item.LongOrShort == PositionDirection.Short)
                {
                    shortT = currentTimeSpan;
                }
                if (currentTimeSpan > spreadT && item.LongOrShort == PositionDirection.Spread)
                {
                    spreadT = currentTimeSpan;
                }
            }
        }

        /// <summary>
        /// Measures spans the same way as the longest-time method, then divides the tick totals by
        /// the per-bucket counts; the overall bucket counts every position, spreads included.
        /// </summary>
        public void GetAveragePositionHoldingTime(out TimeSpan all, out TimeSpan longT, out TimeSpan shortT, out TimeSpan spreadT, IEnumerable<IPositionView> positions, bool isAllDateSelected, DateTime to)
        {
            all = TimeSpan.Zero;
            longT = all;
            shortT = all;
            spreadT = all;
            TimeSpan currentTimeSpan;
            int countLong = 0;
            int countShort = 0;
            int countSpread = 0;
            int countAll = 0;
            foreach (IPositionView item in positions)
            {
                if (item.EndDate.HasValue)
                {
                    currentTimeSpan = item.EndDate.Value - item.StartDate;
                }
                else if (isAllDateSelected)
                {
                    currentTimeSpan = DateTime.Now - item.StartDate;
                }
                else
                {
                    currentTimeSpan = to - item.StartDate;
                }
                all += currentTimeSpan;
                countAll++;
                if (item.LongOrShort == PositionDirection.Long)
                {
                    countLong++;
                    longT += currentTimeSpan;
                }
                if (item.LongOrShort == PositionDirection.Short)
                {
                    countShort++;
                    shortT += currentTimeSpan;
                }
                if (item.LongOrShort == PositionDirection.Spread)
                {
                    countSpread++;
                    spreadT += currentTimeSpan;
                }
            }
            // Integer tick division truncates, and a bucket with no positions stays TimeSpan.Zero
            // instead of dividing by zero. Example: spans of 2 and 3 days give 5 days of ticks / 2
            // = 2.5 days.
            if (countAll != 0)
            {
                all = new TimeSpan(all.Ticks / countAll);
            }
            if (countLong != 0)
            {
                longT = new TimeSpan(longT.Ticks / countLong);
            }
            if (countShort != 0)
            {
                shortT = new TimeSpan(shortT.Ticks / countShort);
            }
            if (countSpread != 0)
            {
                spreadT = new TimeSpan(spreadT.Ticks / countSpread);
            }
        }

        /// <summary>
        /// Annualizes the return between the first and last snapshot after adding a correction to
        /// the end value to cancel external cash flows. Returns null for an empty list, a zero
        /// start value or a period shorter than one whole day.
        /// </summary>
        public decimal? GetAnnualizedGain(IEquity[] totalEquityList, decimal depositAndWithdrawCorrection)
        {
            decimal? annualizedGain = null;

            if (totalEquityList.Length != 0 && totalEquityList[0].Value != decimal.Zero)
            {
                var startValue = totalEquityList[0].Value;
                var endValue = totalEquityList[totalEquityList.Length - 1].Value + depositAndWithdrawCorrection;
                var dateDiff = totalEquityList[totalEquityList.Length - 1].Date - totalEquityList[0].Date;
                // The growth ratio is rounded to two decimals before the power, so 1.0549 becomes
                // 1.05. Example: start 10000, end 11000 and correction -500 give 10500 / 10000 =
                // 1.05; over 365 days the exponent is 1.00 and the result 0.05.
                var netGain = Math.Round((endValue / startValue), 2);
                if (dateDiff.Days != 0)
                {
                    // The exponent 365 / days is also rounded to two decimals: 730 days gives 0.50
                    // and 182 days gives 2.01.
                    var factor = Math.Round(365 / (decimal)dateDiff.Days, 2);
                    // The power takes the absolute ratio and the sign is put back afterwards, so a
                    // negative ratio keeps its sign; a null power leaves the result null.
                    var z = MathExtensions.Power(Math.Abs(netGain), factor);
                    if (z != null)
                        annualizedGain = (Math.Sign(netGain) * z.Value) - 1;
                }
            }
            return annualizedGain;
        }

        /// <summary>
        /// Annualizes a growth factor (1 + return) over the whole days between the dates. Example:
        /// gain 1.10 over 182 days gives exponent 2.01, and 1.10^2.01 is about 1.211, so the result
        /// is about 0.211. A span under one whole day returns null.
        /// </summary>
        public decimal? GetAnnualizedGain(decimal gain, DateTime startDate, DateTime endDate)
        {
            decimal? result = null;

            var dateDiff = endDate - startDate;

            if (dateDiff.Days != 0)
            {
                const decimal oneYear = 365;

                var sign = (decimal)Math.Sign(gain);

                var y = Math.Round(oneYear / dateDiff.Days, 2);
                var z = MathExtensions.Power(Math.Abs(gain), y);

                // If the power returns null, the lifted nullable arithmetic makes the result null
                // too.
                result = sign * z - 1;
            }

            return result;
        }

        /// <summary>
        /// Divides gross profit by gross loss over long and short positions; spread positions are
        /// left out of both sums. Example: net profits 300, 200, -100 and -150 give 500 / 250 = 2.
        /// </summary>
        public decimal ProfitFactor(IEnumerable<IPositionView> positions)
        {

            // Reuses the array when one is passed, so the several Where passes do not re-enumerate
            // a lazy sequence.
            var positionViews = positions as IPositionView[] ?? positions.ToArray();
            var grossProfit = 
                positionViews.Where(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase > 0 )
                .Select(e => e.NetProfitInBase).Sum() + 

                positionViews.Where(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase > 0)
                    .Select(e => e.NetProfitInBase).Sum();

            var grossLoss = 
                Math.Abs(
                        positionViews.Where(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase < 0)
                        .Select(e => e.NetProfitInBase).Sum() +

                        positionViews.Where(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase < 0)
                            .Select(e => e.NetProfitInBase).Sum()
                    );
                
            // With no losing position the ratio is undefined, and decimal.MinValue is returned as
            // a marker; this also covers an empty input.
            if (grossLoss == 0)
            {
                    
                return decimal.MinValue;
            }
                
            return  decimal.Divide(grossProfit, grossLoss);
        }
                
        /// <summary>
        /// Average winning net profit divided by average losing net profit, as an absolute value,
        /// over long and short positions only. Break-even positions count toward the loss count but
        /// add nothing to the loss sum, so they pull the average loss toward zero. Example: wins
        /// 300 and 100 average 200, losses -100 and 0 give -100 / 2 = -50, and the ratio is |200 /
        /// -50| = 4.
        /// </summary>
        public decimal PayoffRatio(IEnumerable<IPositionView> positions)
        {
            var positionViews = positions as IPositionView[] ?? positions.ToArray();
            var positionCountWin = positionViews.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase > 0) +
                                    positionViews.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase > 0);
                                                                            
            var positionCountLoss = positionViews.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase <= 0) +
                                    positionViews.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase <= 0);
                    
            decimal profitAverageWins;
            decimal profitAverageLosses;

            // Unless there is at least one win and at least one loss or break-even position, the
            // ratio is reported as 0.
            if (positionCountWin != 0 && positionCountLoss != 0)
            {
                profitAverageWins = (positionViews.Where(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase > 0)
                    .Select(e => e.NetProfitInBase).Sum() +
                    positionViews.Where(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase > 0)
                        .Select(e => e.NetProfitInBase).Sum()) / positionCountWin;

                profitAverageLosses = ( 
                                        (
                                            positionViews.Where(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase < 0)
                                                .Select(e => e.NetProfitInBase).Sum() +
                                            positionViews.Where(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase < 0)
                                            .Select(e => e.NetProfitInBase).Sum()
                                        )
                            )                                                   
                                                                            / positionCountLoss;
                    
                // When every non-winning position is break-even the average loss is 0, and
                // decimal.MaxValue is returned.
                if (profitAverageLosses == 0)
                {
                     return decimal.MaxValue;
                }
                return Math.Abs(decimal.Divide(profitAverageWins, profitAverageLosses));
            }
                    
            return 0;
        }


        /// <summary>
        /// Returns the shares of winning and non-winning positions among long, short and spread
        /// views, with a net profit of exactly 0 counted as a loss. Example: 3 winners and 1
        /// break-even give 0.75 and 0.25. With no such positions both shares are 0.
        /// </summary>
        private void CalculateStuff(out decimal probabilityWin, out decimal probabilitiesLoss, IEnumerable<IPositionView> positions)
        {
            var positionViews = positions as IPositionView[] ?? positions.ToArray();
            decimal countWin =
                positionViews.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase > 0) +
                positionViews.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase > 0) +
                positionViews.Count(e => e.LongOrShort == PositionDirection.Spread && e.NetProfitInBase > 0);

            decimal countLosses =
                positionViews.Count(e => e.LongOrShort == PositionDirection.Long && e.NetProfitInBase <= 0) +
                positionViews.Count(e => e.LongOrShort == PositionDirection.Short && e.NetProfitInBase <= 0) +
                positionViews.Count(e => e.LongOrShort == PositionDirection.Spread && e.NetProfitInBase <= 0);

            if (countWin != 0 || countLosses != 0)
            {
                probabilityWin = countWin / (countWin + countLosses);
                probabilitiesLoss = countLosses / (countWin + countLosses);
            }
            else
            {
                probabilityWin = 0;
                probabilitiesLoss = 0;
            }
        }

        /// <summary>
        /// Expectation in units of average loss: win probability times payoff ratio minus loss
        /// probability. Example: probabilities 0.5 and 0.5 with payoff ratio 4 give 0.5 × 4 - 0.5 =
        /// 1.5. The probabilities include spread positions, while the payoff ratio does not.
        /// </summary>
        public decimal ExpectationPercentage(IEnumerable<IPositionView> positions)
        {
            decimal profitExpectations;
            profitExpectations = 0;
            // The copy only detects an empty input, which returns 0; the helpers still enumerate
            // the original sequence again.
            var list = new List<IPositionView>(positions);
            if (list.Count == 0)
            {
                return profitExpectations;
            }

            CalculateStuff(out var probabilityWin, out var probabilityLoose, positions);

            // PayoffRatio gives 0 without both winners and losers, so an all-winning input yields
            // 0 and an all-losing one yields -1.
            profitExpectations = (probabilityWin * PayoffRatio(positions) - probabilityLoose);

            return profitExpectations;
        }

        /// <summary>
        /// Expected net profit per position in base currency, over all directions: win probability
        /// times average win, minus the absolute value of loss probability times average loss.
        /// Example: wins 300 and 100 with losses -100 and 0 give 0.5 × 200 - |0.5 × -50| = 75.
        /// </summary>
        public decimal Expectation(IEnumerable<IPositionView> positions)
        {
            try
            {
                decimal probabilityWin, probabilityLoss;

                CalculateStuff(out probabilityWin, out probabilityLoss, positions);

                decimal avgWin =
                        positions.Where(e => e.NetProfitInBase > 0)
                        .Select(e => e.NetProfitInBase)
                        .SafeAverage();
                    
                decimal  avgLoss =
                        positions.Where(e => e.NetProfitInBase <= 0)
                        .Select(e => e.NetProfitInBase)
                        .SafeAverage();

                return (probabilityWin * avgWin - Math.Abs(probabilityLoss * avgLoss));

            }
            catch(DivideByZeroException)
            {
                // A DivideByZeroException anywhere in the calculation makes the method return -0.1
                // instead of propagating.
                return -0.1m;
            }

        }

        /// <summary>
        /// Per-account figures for the period spanned by the snapshots. Money amounts are in base
        /// currency; the IRR, TWR and annualized values are fractions and are null when they could
        /// not be computed.
        /// </summary>
        public class EquityResult
        {
            public DateTime StartDate { get; set; }

            public DateTime EndDate { get; set; }

            /// <summary>
            /// May exclude the opening deposit that matches the first snapshot, as decided by
            /// GetDeposits.
            /// </summary>
            public decimal Deposits { get; set; }

            public decimal Withdrawals { get; set; }

            public decimal NetProfit { get; set; }

            public decimal? NetProfitPercentageIRR { get; set; }

            public decimal? AnnualizedGainIRR { get; set; }

            public decimal? NetProfitPercentageTWR { get; set; }

            public decimal? AnnualizedGainTWR { get; set; }

            /// <summary>
            /// This and the cash totals below keep their signs, so receipts and payments of one
            /// kind net out.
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
        /// Each figure is keyed by ResultType; the detailed calculation fills the Total, Long and
        /// Short keys.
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
        /// The percentages are fractions of one equity value and are null when that value is
        /// missing or zero.
        /// </summary>
        public class PositionResultSummary
        {
            public decimal RealizedProfit { get; set; }

            public decimal? RealizedProfitPercentage { get; set; }

            public decimal RealizedNetProfit { get; set; }

            public decimal? RealizedNetProfitPercentage { get; set; }

            public decimal Commission { get; set; }
        }

        public class Result
        {
            /// <summary>
            /// Keyed by account name, and filled only when the input spans more than one account.
            /// </summary>
            public Dictionary<string, EquityResult> EquityResult { get; set; }

            public PositionResultSummary PositionSummary { get; set; }

            public PositionResultDetailed PositionDetailed { get; set; }
        }

        /// <summary>
        /// Spread exists as a value, though the dictionaries built here use only Total, Long and
        /// Short as keys.
        /// </summary>
        public enum ResultType
        {
            Total = 0,
            Long = 1,
            Short = 2,
            Spread = 3,
        }
    }
}
