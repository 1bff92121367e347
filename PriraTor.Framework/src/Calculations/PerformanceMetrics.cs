/*
 * Derives trading-journal statistics from positions, cash transactions and equity points through
 * static methods that share no state. The ratio metrics count a position as a win when its
 * NetProfitInBase is above zero, and put zero or negative results among the non-wins. Streak and
 * holding-time methods return overall, long and short figures through out parameters. The ratio
 * methods return a single value and use -1, decimal.MaxValue, 0 or null where a divisor or period
 * is zero. The expectation methods build on the private hit-ratio helper and PayoffRatio, and most
 * methods enumerate their position sequence several times, so that sequence must yield the same
 * items on every pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.Utils;
using PriraTor.ObjectModel;

namespace PriraTor.Calculations
{
    public partial class PerformanceMetrics
    {
        public static decimal GetDeposits(IEnumerable<CashTransaction> cashTransactions, Equity firstElement)
        {
            // Only deposits count, and they are sorted by date so the earliest can be compared
            // with the first equity point.
            var list = cashTransactions.Where(e => e.Type == CashTransaction.CashTransactionType.Deposit).OrderBy(e => e.Date).ToList();

            if (list.Count == 0)
            {
                return 0;
            }

            var first = list.First();

            // Only a deposit less than two whole days before the equity point matches; one a day
            // or more after it is summed. For example, a deposit of 1000
            // on day 1 with a first equity value of 1000 on day 2 is dropped, so only later
            // deposits are summed.
            var days = (firstElement.Date - first.Date).Days;
            if (days >= 0 && days < 2)
            {
                // The match must be exact; a deposit differing by any amount from the first equity
                // value stays in the sum.
                if (first.ValueInBase == firstElement.Value)
                {
                    list.Remove(first);
                }
            }

            // Absolute values make the total independent of the sign in which deposits are stored.
            return list.Sum(e => Math.Abs(e.ValueInBase));
        }

        /// <summary>
        /// Finds the longest run of winning positions (wins true) or of non-winning positions (wins
        /// false) in enumeration order, once over all positions and once each for long and short.
        /// Profit of zero breaks a winning run and extends a losing one, so the sequence W W L W W
        /// W gives 3 for wins and 1 for losses.
        /// </summary>
        public static void MaxConsecutiveWins(out int maxConsecutive, out int maxLongConsecutive, out int maxShortConsecutive,
            IEnumerable<Position> positions, bool wins)
        {
            maxConsecutive = 0;
            maxLongConsecutive = 0;
            maxShortConsecutive = 0;
            int consecutive = 0, longCons = 0, shortCons = 0;
            bool first = false, firstLong = false, firstShort = false;

            foreach (var position in positions)
            {
                // Positions for which IsPartlyClosed() returns false are skipped without ending
                // the current run.
                if (!position.IsPartlyClosed()) continue;

                if (IsSameOutcome(position.Profit > 0, wins))
                {
                    if (first) consecutive++;
                    else
                    {
                        first = true;
                        consecutive++;
                    }
                }
                else
                {
                    first = false;
                    // The run is only compared with the maximum when it breaks, so the check after
                    // the loop is needed for a run that lasts to the last position.
                    if (consecutive > maxConsecutive)
                        maxConsecutive = consecutive;
                    consecutive = 0;
                }
            }
            if (consecutive > maxConsecutive) maxConsecutive = consecutive;

            // Each direction gets its own pass, so a short position between two long wins does not
            // break the long run.
            foreach (var position in positions)
            {
                if (position.LongOrShort != Position.PositionDirection.Long) continue;
                if (!position.IsPartlyClosed()) continue;
                if (IsSameOutcome(position.Profit > 0, wins))
                {
                    if (firstLong)
                        longCons++;
                    else
                    {
                        firstLong = true;
                        longCons++;
                    }
                }
                else
                {
                    firstLong = false;
                    if (longCons > maxLongConsecutive)
                        maxLongConsecutive = longCons;
                    longCons = 0;
                }
            }
            if (longCons > maxLongConsecutive) maxLongConsecutive = longCons;

            foreach (var position in positions)
            {
                if (position.LongOrShort != Position.PositionDirection.Short) continue;
                if (!position.IsPartlyClosed()) continue;
                if (IsSameOutcome(position.Profit > 0, wins))
                {
                    if (firstShort)
                        shortCons++;
                    else
                    {
                        firstShort = true;
                        shortCons++;
                    }
                }
                else
                {
                    firstShort = false;
                    if (shortCons > maxShortConsecutive)
                        maxShortConsecutive = shortCons;
                    shortCons = 0;
                }
            }
            if (shortCons > maxShortConsecutive) maxShortConsecutive = shortCons;
        }

        /// <summary>
        /// True when the profitability matches the outcome being counted, i.e. profit for win
        /// streaks and no profit for loss streaks.
        /// </summary>
        private static bool IsSameOutcome(bool isProfitable, bool wins)
        {
            return (isProfitable && wins) || (!isProfitable && !wins);
        }

        /// <summary>
        /// Reports the longest holding time overall and per direction; with no positions, or none
        /// in a direction, that output stays TimeSpan.MinValue.
        /// </summary>
        public static void GetLongestPositionHoldingTime(out TimeSpan all, out TimeSpan longT, out TimeSpan shortT,
            IEnumerable<Position> positions, bool isAllDateSelected, DateTime to)
        {
            all = TimeSpan.MinValue;
            longT = TimeSpan.MinValue;
            shortT = TimeSpan.MinValue;
            TimeSpan tempTime = TimeSpan.MinValue;
            foreach (Position position in positions)
            {
                // Closed positions use their own end date; open ones are measured to the current
                // time when all dates are selected, otherwise to the end of the chosen range.
                if (position.IsClosed)
                    tempTime = (TimeSpan)(position.EndDate - position.StartDate);
                else if (isAllDateSelected)
                    tempTime = DateTime.Now - position.StartDate;
                else
                    tempTime = to - position.StartDate;

                if (tempTime > all)
                    all = tempTime;
                if (tempTime > longT && position.LongOrShort == Position.PositionDirection.Long)
                    longT = tempTime;
                if (tempTime > shortT && position.LongOrShort == Position.PositionDirection.Short)
                    shortT = tempTime;
            }
        }

        /// <summary>
        /// Averages holding times with the same duration rules as the longest-time method; an empty
        /// group keeps TimeSpan.Zero.
        /// </summary>
        public static void GetAveragePositionHoldingTime(out TimeSpan all, out TimeSpan longT, out TimeSpan shortT,
            IEnumerable<Position> positions, bool isAllDateSelected, DateTime to)
        {
            all = TimeSpan.Zero; longT = TimeSpan.Zero; shortT = TimeSpan.Zero;
            int countAll = 0, countLong = 0, countShort = 0;
            TimeSpan tempTime = TimeSpan.Zero;
            foreach (Position position in positions)
            {
                if (position.IsClosed)
                    tempTime = (TimeSpan)(position.EndDate - position.StartDate);
                else if (isAllDateSelected)
                    tempTime = DateTime.Now - position.StartDate;
                else
                    tempTime = to - position.StartDate;

                all += tempTime;
                ++countAll;
                if (position.LongOrShort == Position.PositionDirection.Long)
                {
                    ++countLong;
                    longT += tempTime;
                }
                if (position.LongOrShort == Position.PositionDirection.Short)
                {
                    ++countShort;
                    shortT += tempTime;
                }
            }
            // Integer division of ticks truncates: durations of 1, 2 and 4 days average to 7/3
            // days, that is 2 days 8 hours.
            if (countAll != 0)
                all = new TimeSpan(all.Ticks / countAll);
            if (countLong != 0)
                longT = new TimeSpan(longT.Ticks / countLong);
            if (countShort != 0)
                shortT = new TimeSpan(shortT.Ticks / countShort);
        }

        /// <summary>
        /// Returns null for an empty list, a zero starting value or a span of less than one whole
        /// day. The result is a fraction, not a percentage.
        /// </summary>
        public static decimal? GetAnnualizedGain(Equity[] totalEquityList, decimal depositAndWithdrawCorrection)
        {
            decimal? result = null;
            if (totalEquityList.Length > 0 && totalEquityList[0].Value != 0)
            {
                var startEquity = totalEquityList[0].Value;
                // The correction is added to the final value only, so deposits and withdrawals in
                // the span can be offset before the ratio is taken.
                var endEquity = totalEquityList[totalEquityList.Length - 1].Value + depositAndWithdrawCorrection;
                var period = totalEquityList[totalEquityList.Length - 1].Date - totalEquityList[0].Date;

                // Both the growth ratio and the exponent are rounded to two places before
                // compounding. Starting at 100 and ending at 110 after 730 days gives gain 1.10
                // and d 0.5, so the result is about 1.0488 - 1 = 0.0488.
                var gain = Math.Round((endEquity) / startEquity, 2);
                if (period.Days == 0) return null;
                var d = Math.Round(365 / (decimal)period.Days, 2);
                if (period.Days != 0)
                    result = (System.Math.Sign(gain)) * Power(Math.Abs(gain), d) - 1;
            }
            return result;
        }

        /// <summary>
        /// Takes the growth multiplier directly rather than deriving it from equity points: a gain
        /// of 1.21 over 730 days gives 1.21^0.5 - 1 = 0.1.
        /// </summary>
        public static decimal? GetAnnualizedGain(decimal gain, DateTime startDate, DateTime endDate)
        {
            decimal? result= null;
            var period = endDate - startDate;
            decimal value = gain;
            
            if (period.Days == 0) return null;
            var d = Math.Round(365 / (decimal)period.Days, 2);
            if (period.Days != 0)
                result = (System.Math.Sign(value)) * Power(Math.Abs(value), d) - 1;
            return result;
        }

        /// <summary>
        /// Gross profit divided by gross loss over long and short positions, in base currency;
        /// positions with zero net profit count in neither sum. Profits of 300 and 100 against a
        /// loss of -200 give 2.
        /// </summary>
        public static decimal ProfitFactor(IEnumerable<Position> positions)
        {
            decimal result = 0;

            decimal sumOfLongSameDirectionPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();
            decimal sumOfShortSameDirectionPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();

            decimal sumOfLongOpositeDirectionPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();
            decimal sumOfShortOpositeDirectionPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();

            var positiveSumOfSameDirection = sumOfLongSameDirectionPositions + sumOfShortSameDirectionPositions;
            var positiveSumOfOpositeDirection = System.Math.Abs(sumOfLongOpositeDirectionPositions + sumOfShortOpositeDirectionPositions);

            // No losing positions, including an empty input, yields -1 instead of a division by
            // zero.
            if (positiveSumOfOpositeDirection == 0)
                result = -1; //infinity, because we do not want to deal with it on UI, we set it to -1
            else
                result = positiveSumOfSameDirection/positiveSumOfOpositeDirection;
            
            return result;
        }

        /// <summary>
        /// =Average Size of Profitable Positions / Average Size of Not-Profitable Positions
        /// </summary>
        public static decimal PayoffRatio(IEnumerable<Position> positions)
        {
            // Averages profit over winning positions and loss over all non-winning ones, so
            // zero-profit positions lower the average loss. Wins of 300 and 100 against -100 and 0
            // give 200 / 50 = 4.
            decimal result = 0;
            decimal sumOfLongSameDirectionPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();
            decimal sumOfShortSameDirectionPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase > 0).Select(e => e.NetProfitInBase).Sum();

            decimal sumOfLongOpositeDirectionPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();
            decimal sumOfShortOpositeDirectionPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase < 0).Select(e => e.NetProfitInBase).Sum();

            decimal positiveSumOfSameDirection = sumOfLongSameDirectionPositions + sumOfShortSameDirectionPositions;
            decimal positiveSumOfOpositeDirection = System.Math.Abs(sumOfLongOpositeDirectionPositions + sumOfShortOpositeDirectionPositions);

            var countOfLongProfitablePositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase > 0).Count();
            var countOfLongZeroPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase == 0).Count();
            var countOfLongLossPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase < 0).Count();
            var countOfShortProfitablePositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase > 0).Count();
            var countOfShortZeroPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase == 0).Count();
            var countOfShortLossPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase < 0).Count();

            // Without at least one winner and one non-winner the result stays 0.
            if (countOfLongProfitablePositions + countOfShortProfitablePositions != 0)
            {
                if (countOfLongZeroPositions + countOfLongLossPositions + countOfShortZeroPositions + countOfShortLossPositions != 0)
                {
                    decimal averageSizeOfProifitablePositions = positiveSumOfSameDirection / (countOfLongProfitablePositions + countOfShortProfitablePositions);
                    decimal averageSizeOfNotProifitablePositions = positiveSumOfOpositeDirection / (countOfLongZeroPositions + countOfLongLossPositions + countOfShortZeroPositions + countOfShortLossPositions);
                    
                    // When every non-winner broke even, the average loss is zero and
                    // decimal.MaxValue is returned.
                    if (averageSizeOfNotProifitablePositions == 0)
                        result = decimal.MaxValue; //infinity, because we do not want to deal with it on UI, we set it to decimal.MaxValue
                    else
                        result = System.Math.Abs(averageSizeOfProifitablePositions / averageSizeOfNotProifitablePositions);
                }
            }
                
            return result;
        }

        /// <summary>
        /// Hit ratio: share of profitable positions and share of non-profitable positions
        /// </summary>
        private static void ProbabilityOfWinPositions(out decimal probabilityOfWin, out decimal probabilityOfLoss, IEnumerable<Position> positions)
        {
            var countOfLongProfitablePositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase > 0).Count();
            var countOfLongZeroPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase == 0).Count();
            var countOfLongLossPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Long && e.NetProfitInBase < 0).Count();
            var countOfShortProfitablePositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase > 0).Count();
            var countOfShortZeroPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase == 0).Count();
            var countOfShortLossPositions = positions.Where(e => e.LongOrShort == Position.PositionDirection.Short && e.NetProfitInBase < 0).Count();

            // Zero-profit positions join the losses here, so the two shares add up to 1 whenever
            // any long or short position exists.
            decimal sumOfPositive = countOfLongProfitablePositions + countOfShortProfitablePositions;
            decimal sumOfNegative = countOfShortLossPositions + countOfShortZeroPositions + countOfLongZeroPositions + countOfLongLossPositions;
            // No long or short positions gives both shares as 0 instead of dividing by zero.
            if (sumOfPositive + sumOfNegative == 0)
            {
                probabilityOfWin = 0;
                probabilityOfLoss = 0;
            }
            else
            {
                probabilityOfWin = sumOfPositive / (sumOfPositive + sumOfNegative);
                probabilityOfLoss = sumOfNegative / (sumOfPositive + sumOfNegative);
            }
        }       

        /// <summary>
        /// Expected result per position expressed in units of the average loss: win share times
        /// payoff ratio minus loss share. Equal shares with a payoff ratio of 4 give 0.5 × 4 - 0.5
        /// = 1.5.
        /// </summary>
        public static decimal ExpectationPercentage(IEnumerable<Position> positions)
        {
            decimal result = 0;
            // The copy is used only to detect an empty input; the helpers below enumerate the
            // original sequence again.
            var list = new List<Position>(positions);

            if (list.Count == 0)
            {
                return result;
            }

            decimal probabilityOfWin; decimal probabilityOfLoss;
            ProbabilityOfWinPositions(out probabilityOfWin, out probabilityOfLoss, positions);

            result = probabilityOfWin * PayoffRatio(positions) - probabilityOfLoss;

            return result;
        }

        /// <summary>
        /// Expected profit per position in base currency. Win and loss shares come only from long
        /// and short positions, while the two averages below take every position. Equal shares with
        /// an average win of 200 and an average loss of -50 give 100 - 25 = 75.
        /// </summary>
        public static decimal Expectation(IEnumerable<Position> positions)
        {
            try
            {
                decimal probabilityOfWin = 0;
                decimal probabilityOfLoss = 0;

                ProbabilityOfWinPositions(out probabilityOfWin, out probabilityOfLoss, positions);

                decimal averageSizeOfProfitablePositions = positions.Where(e => e.NetProfitInBase > 0).Select(e => e.NetProfitInBase).SafeAverage();

                // Uses <= 0 so that break-even positions are averaged with the losses, matching
                // how they are counted in the loss share.
                decimal averageSizeOfLossPositions = positions.Where(e => e.NetProfitInBase <= 0).Select(e => e.NetProfitInBase).SafeAverage();

                return probabilityOfWin * averageSizeOfProfitablePositions - System.Math.Abs(probabilityOfLoss * averageSizeOfLossPositions);
            }
            catch (DivideByZeroException)
            {
                // A DivideByZeroException raised during the calculation is reported as -1 instead
                // of being passed to the caller.
                return -1;
            }
        }
    }
}
