/*
 * Computes performance statistics from a list of measurement units: mean, total, compounded and
 * annualized returns, a sample standard deviation, three downside deviations, and Sharpe and
 * Sortino ratios. It also computes a time-weighted return that chains equity growth between
 * deposits and withdrawals. Every property recomputes from the stored list on each read, and the
 * ratio properties build on the annualized, compound and downside properties. A null result means
 * there is too little data or a zero divisor. Period must be Daily, Weekly, Monthly or Yearly, or
 * the annualized properties and everything built on them throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Calculations
{
    /// <summary>
    /// Nothing is cached, so a ratio property walks the series several times per read, because each
    /// property it uses reads the series again.
    /// </summary>
    public class PortfolioSpecificCalculations
    {
        /// <summary>
        /// The caller's list is stored by reference, so changes the caller makes to it later show
        /// up in every later read.
        /// </summary>
        private List<MeasurementUnitSimple> _timeSeries;

        private decimal _rfr;
        private decimal _mar;
        private PMPT.CalculationPeriod _period;

        /// <summary>
        /// The constructor does not check the series for null or emptiness; the properties index
        /// and count it directly.
        /// </summary>
        public PortfolioSpecificCalculations(List<MeasurementUnitSimple> series, decimal rfr, decimal mar,
            PMPT.CalculationPeriod period)
        {
            _timeSeries = series;
            RiskFreeRate = rfr;
            MinimumAcceptableReturn = mar;
            Period = period;
        }

        public decimal RiskFreeRate { get => _rfr; set => _rfr = value; }
        public decimal MinimumAcceptableReturn { get => _mar; set => _mar = value; }
        public PMPT.CalculationPeriod Period { get => _period; set => _period = value; }
        public List<MeasurementUnitSimple> TimeSeries => _timeSeries;
        public decimal MeanReturn
        {
            get
            {
                // This is the arithmetic mean of Return over the units that have a PreviousUnit.
                // For example, returns 0.02 and 0.04 give 0.03. If no unit qualifies, the result
                // is 1.0, not 0.
                var j = 0;
                var sum = 0.0M;

                foreach (var i in TimeSeries)
                {
                    if (i.PreviousUnit == null)
                        continue;

                    sum += i.Return;
                    j++;
                }

                if (j > 0)
                    return sum / j;
                else
                    return 1.0M;
            }
        }

        public decimal TotalReturnMultiple
        {
            get
            {
                // The product covers every unit, including those with no PreviousUnit. An empty
                // list gives 1. For example, multiples 1.1 and 0.9 give 0.99, so TotalReturn is
                // -0.01.
                var product = 1.0M;

                foreach (var i in _timeSeries)
                    product *= i.ReturnMultiple;

                return product;
            }
        }

        public decimal TotalReturn => TotalReturnMultiple - 1.0M;
        /// <summary>
        /// Sample standard deviation (divides by n - 1) over units that have a PreviousUnit. Zero
        /// or one such return yields 0. If MathExtensions.Power gives null for any term, the whole
        /// result is null.
        /// </summary>
        public decimal? StandardDeviation
        {
            get
            {
                var standardDeviation = 0.0;
                var mean = 0.0;
                var sumOfSquares = 0.0;
                var count = 0;
                var sum = 0.0M;

                try
                {
                    foreach (var measurementUnitSimple in _timeSeries)
                    {
                        if (measurementUnitSimple.PreviousUnit == null) continue;

                        sum += measurementUnitSimple.Return;
                        ++count;
                    }

                    if (count == 0 || count == 1) return (decimal)standardDeviation;
                    mean = (double)sum / count;

                    foreach (var measurementUnitSimple in _timeSeries)
                    {
                        if (measurementUnitSimple.PreviousUnit == null) continue;
                        double? square = MathExtensions.Power((double)measurementUnitSimple.Return - mean, 2.0);
                        if (!square.HasValue) return new decimal?();
                        sumOfSquares += (double)square;
                    }

                    // Example: returns 0.01 and 0.03 have mean 0.02 and squared deviations of
                    // 0.0001 each, so the result is sqrt(0.0002 / 1), about 0.01414.
                    standardDeviation = Math.Sqrt(sumOfSquares / (count - 1));
                }
                catch (Exception)
                {
                    throw;
                }

                return (decimal)standardDeviation;
            }
        }

        public decimal? CompoundReturn
        {
            // This is the geometric mean return per period: the (Count - 1)th root of
            // TotalReturnMultiple, minus 1. Count includes every unit. For example, three units
            // with multiples 1.0, 1.1 and 1.21 give 1.331^(1/2), about 1.1537, so the result is
            // about 0.1537.
            get
            {
                if (_timeSeries.Count == 1)
                    return new decimal?();

                var exponent = 1.0M / (_timeSeries.Count - 1);
                // The root is taken of the absolute value and the sign is applied afterwards, so a
                // negative product yields a negative root instead of an invalid power.
                var sign = (decimal)Math.Sign(TotalReturnMultiple);
                var root = MathExtensions.Power(Math.Abs(TotalReturnMultiple), exponent);

                decimal? signedRoot = root.HasValue ? sign * root.GetValueOrDefault() : new decimal?();

                if (!signedRoot.HasValue)
                    return new decimal?();

                return signedRoot.GetValueOrDefault() - 1;
            }
        }

        public decimal? AnnualizedReturn
        {
            // MeanReturn is scaled linearly by the number of periods per year: 252 daily, 52
            // weekly, 12 monthly, 1 yearly. For example, a monthly mean of 0.01 gives 0.12. A
            // one-unit series gives null.
            get
            {
                if (_timeSeries.Count == 1)
                    return new decimal?();

                if (Period == PMPT.CalculationPeriod.Daily)
                    return MeanReturn * new decimal(252);

                if (Period == PMPT.CalculationPeriod.Monthly)
                    return MeanReturn * new decimal(12);

                if (Period == PMPT.CalculationPeriod.Weekly)
                    return MeanReturn * new decimal(52);

                if (Period == PMPT.CalculationPeriod.Yearly)
                    return MeanReturn;

                throw new NotSupportedException("Not supported calculation period");
            }
        }

        public decimal? AnnualizedSD
        {
            // The standard deviation is scaled by the square root of the periods per year. For
            // example, a daily value of 0.01 times sqrt(252) gives about 0.1587. Unlike
            // AnnualizedReturn, this has no one-unit check, and StandardDeviation gives 0 in that
            // case.
            get
            {
                decimal? standardDeviation;
                decimal periodsRoot;
                if (Period == PMPT.CalculationPeriod.Daily)
                {
                    standardDeviation = StandardDeviation;
                    periodsRoot = (decimal)Math.Sqrt(252.0);
                    if (!standardDeviation.HasValue)
                        return new decimal?();
                    return new decimal?(standardDeviation.GetValueOrDefault() * periodsRoot);
                }

                if (Period == PMPT.CalculationPeriod.Monthly)
                {
                    standardDeviation = StandardDeviation;
                    periodsRoot = (decimal)Math.Sqrt(12.0);
                    if (!standardDeviation.HasValue)
                        return new decimal?();
                    return new decimal?(standardDeviation.GetValueOrDefault() * periodsRoot);
                }

                if (Period == PMPT.CalculationPeriod.Weekly)
                {
                    standardDeviation = StandardDeviation;
                    periodsRoot = (decimal)Math.Sqrt(52.0);
                    if (!standardDeviation.HasValue)
                        return new decimal?();
                    return new decimal?(standardDeviation.GetValueOrDefault() * periodsRoot);
                }

                if (Period == PMPT.CalculationPeriod.Yearly)
                    return StandardDeviation;

                throw new NotSupportedException("Not supported calculation period");
            }
        }

        public decimal? ExcessReturnRFR
        {
            get
            {
                // A null annualized return passes straight through; otherwise RiskFreeRate is
                // subtracted.
                var annualizedReturn = AnnualizedReturn;
                if (!annualizedReturn.HasValue)
                    return annualizedReturn;
                return new decimal?((annualizedReturn = AnnualizedReturn).Value - RiskFreeRate);
            }
        }

        public decimal? SharpeRatio
        {
            get
            {
                // A zero annualized deviation gives null instead of dividing by zero, which
                // includes every series with fewer than two returns.
                var nullable = AnnualizedSD;
                if (nullable.GetValueOrDefault() == 0.0M & nullable.HasValue)
                    return new decimal?();
                nullable = ExcessReturnRFR;
                var annualizedSd = AnnualizedSD;
                if (!(nullable.HasValue & annualizedSd.HasValue))
                    return new decimal?();
                // For example, an excess return of 0.08 over an annualized deviation of 0.16 gives
                // 0.5.
                return new decimal?(nullable.GetValueOrDefault() / annualizedSd.GetValueOrDefault());
            }
        }

        public decimal? DownsideDeviationMAR
        {
            // The loss deviations of all units, including the first, are squared and summed, then
            // divided by Count - 1. For example, 0, -0.02 and 0 give sqrt(0.0004 / 2), about
            // 0.01414. A one-unit series gives null.
            get
            {
                var sumOfSquares = 0.0M;

                if (_timeSeries.Count == 1)
                    return new decimal?();

                foreach (var i in _timeSeries)
                    sumOfSquares += (i.LossDeviationMAR * i.LossDeviationMAR);

                // The sum goes through double for Math.Sqrt and the result is converted back to
                // decimal.
                return (decimal?)Math.Sqrt((double)sumOfSquares / (_timeSeries.Count - 1));
            }
        }

        public decimal? DownsideDeviationRFR
        {
            // This follows the same pattern as DownsideDeviationMAR, but uses each unit's
            // LossDeviationRFR.
            get
            {
                var sumOfSquares = 0.0M;

                if (_timeSeries.Count == 1)
                    return new decimal?();

                foreach (var i in _timeSeries)
                    sumOfSquares += (i.LossDeviationRFR * i.LossDeviationRFR);

                return (decimal?)Math.Sqrt((double)sumOfSquares / (_timeSeries.Count - 1));
            }
        }

        public decimal? DownsideDeviationZero
        {
            // This follows the same pattern as DownsideDeviationMAR, but uses each unit's
            // LossDeviationZero.
            get
            {
                var sumOfSquares = 0.0M;

                if (_timeSeries.Count == 1)
                    return new decimal?();

                foreach (var i in _timeSeries)
                    sumOfSquares += (i.LossDeviationZero * i.LossDeviationZero);

                return (decimal?)Math.Sqrt((double)sumOfSquares / (_timeSeries.Count - 1));
            }
        }

        public decimal? SortinoRatioMAR
        {
            // The numerator is the per-period CompoundReturn, not an annualized figure. A missing
            // value or a zero deviation gives null. For example, a compound return of 0.01, a MAR
            // of 0.005 and a deviation of 0.02 give 0.25.
            get
            {
                if (!(DownsideDeviationMAR.HasValue & CompoundReturn.HasValue))
                    return new decimal?();

                var deviation = DownsideDeviationMAR;
                if (deviation.GetValueOrDefault() == 0.0M & deviation.HasValue)
                    return new decimal?();

                decimal? compoundReturn = CompoundReturn;

                decimal? downsideDeviationMar = DownsideDeviationMAR;

                if (!(compoundReturn.HasValue & downsideDeviationMar.HasValue))
                    return new decimal?();

                return new decimal?((compoundReturn.GetValueOrDefault() - MinimumAcceptableReturn) / downsideDeviationMar.GetValueOrDefault());
            }
        }

        public decimal? SortinoRatioRFR
        {
            // This is the same as SortinoRatioMAR, with RiskFreeRate as the target and
            // DownsideDeviationRFR as the divisor.
            get
            {
                if (!(DownsideDeviationRFR.HasValue & CompoundReturn.HasValue))
                    return new decimal?();

                var deviation = DownsideDeviationRFR;
                if (deviation.GetValueOrDefault() == 0.0M & deviation.HasValue)
                    return new decimal?();

                decimal? compoundReturn = CompoundReturn;

                decimal? downsideDeviationRfr = DownsideDeviationRFR;

                if (!(compoundReturn.HasValue & downsideDeviationRfr.HasValue))
                    return new decimal?();

                return new decimal?((compoundReturn.GetValueOrDefault() - RiskFreeRate) / downsideDeviationRfr.GetValueOrDefault());
            }
        }

        public decimal? SortinoRatioZero
        {
            // The target is zero, so the ratio is CompoundReturn divided by DownsideDeviationZero,
            // with null when either is missing or the deviation is zero.
            get
            {
                if (!DownsideDeviationZero.HasValue)
                    return new decimal?();

                var deviation = DownsideDeviationZero;
                if (deviation.GetValueOrDefault() == 0.0M & deviation.HasValue)
                    return new decimal?();

                decimal? compoundReturn = CompoundReturn;

                var downsideDeviationZero = DownsideDeviationZero.Value;

                if (!compoundReturn.HasValue)
                    return new decimal?();

                return new decimal?(compoundReturn.GetValueOrDefault() / downsideDeviationZero);
            }
        }
    }

    /// <summary>
    /// Splits the equity history at deposit and withdrawal dates and multiplies the growth factors
    /// of the sub-periods, so cash flows do not count as growth.
    /// </summary>
    public class TimeWeightedRateOfReturn
    {
        private IEquity[] _totalEquityList;
        private ICashTransaction[] _cashTransactions;

        public TimeWeightedRateOfReturn(IEquity[] totalEquityList, ICashTransaction[] cashTransactions)
        {
            _totalEquityList = totalEquityList;
            _cashTransactions = cashTransactions;
        }
        public decimal? Calculate()
        {
            // The equity list must not be empty. Its first and last array elements are taken as
            // the start and end points, while the lookups below sort by date. Cash transactions
            // are processed in array order.
            var firstEquity = _totalEquityList[0];
            var lastEquity = _totalEquityList[_totalEquityList.Count() - 1];
            var currentBalance = firstEquity;
            var growth = 1.0M;

            foreach (var ct in _cashTransactions)
            {
                // Transactions outside the equity date range are skipped, as are types other than
                // Deposit and Withdrawal.
                if (ct.Date < firstEquity.Date || ct.Date > lastEquity.Date)
                    continue;

                if (ct.Type != CashTransactionType.Deposit && ct.Type != CashTransactionType.Withdrawal)
                    continue;

                // The sub-period ends at the latest equity strictly before the transaction date.
                // If there is none, the last equity closes it instead.
                var eOnDate = _totalEquityList.Where(e => ct.Date > e.Date).OrderBy(e => e.Date).LastOrDefault();

                if (eOnDate != null)
                {
                    // A zero starting balance would divide by zero, so the whole result becomes
                    // null.
                    if (currentBalance.Value == 0) return new decimal?();
                    growth *= eOnDate.Value / currentBalance.Value;
                }
                else
                {
                    if (currentBalance.Value == 0) return new decimal?();
                    growth *= lastEquity.Value / currentBalance.Value;
                }

                // The next sub-period starts at the earliest equity strictly after the
                // transaction. If there is none, the growth so far is returned and any later
                // transactions are ignored.
                var resetPointEquity = _totalEquityList.Where(e => ct.Date < e.Date).OrderBy(e => e.Date).FirstOrDefault();

                if (resetPointEquity == null)
                    return growth - decimal.One;

                currentBalance = resetPointEquity;
            }

            // The final sub-period runs to the last equity. Here a zero balance only skips the
            // factor instead of returning null. Example: equity of 100, then 110, a deposit, then
            // 160 and 176 gives 1.1 × 1.1, so the result is 0.21.
            if (currentBalance.Value != 0)
                growth *= lastEquity.Value / currentBalance.Value;

            return growth - decimal.One;
        }
    }
}
