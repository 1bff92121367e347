/*
 * Estimates an internal rate of return over the span of an equity series, treating the first and
 * last equity values and the dated cash transactions as flows. The constructor trims leading zero
 * values, records the start date and day count, and derives two starting rates from simple
 * returns. Calculate then narrows the gap between those rates, scoring each with NetPresentValue
 * until they agree to four decimal places. Too little data makes Calculate return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Calculations
{
    public class InternalRateOfReturn
    {
        private readonly int totalDays;
        private readonly DateTime startDate;
        private decimal profitReturn;
        private decimal compensationReturn;
        private readonly IEquity[] equities;
        private readonly ICashTransaction[] cashTransactions;
        private bool insufficientData;

        public InternalRateOfReturn(IEquity[] totalEquityList, ICashTransaction[] cashTransactions)
        {
            // Fewer than two points leaves every other field unset; Calculate then returns null
            // without touching them.
            insufficientData = totalEquityList.Count() < 2;
            if (insufficientData)
                return;
            equities = SkipLeadingZeros(totalEquityList).ToArray();
            // If stripping leaves under two points, fields stay unset and insufficientData is set
            // to true.
            if (equities.Count() < 2)
            {
                insufficientData = true;
                return;
            }
            this.cashTransactions = cashTransactions;
            startDate = equities[0].Date;
            DateTime date = equities[(equities.Count() - 1)].Date;
            totalDays = (date - startDate).Days;
            CalculateBounds();
        }

        /// <summary>
        /// Drops values up to the first nonzero one and keeps everything after it, zeros included:
        /// 0, 0, 50, 0, 60 yields 50, 0, 60.
        /// </summary>
        private IEnumerable<IEquity> SkipLeadingZeros(IEquity[] equityList)
        {
            bool started = false;
            foreach (IEquity equity in equityList)
            {
                if (started)
                {
                    yield return equity;
                }
                else if (equity.Value != System.Decimal.Zero)
                {
                    started = true;
                    yield return equity;
                }
            }
        }

        /// <summary>
        /// The first value is nonzero after trimming, so the divisions are defined. Example: first
        /// 100, last 120, a profit of 5 and a compensation of 10 give profitReturn (125 - 100) /
        /// 100 = 0.25 and compensationReturn (110 - 100) / 100 = 0.10. Absolute values are used, so
        /// the sign stored on a transaction does not matter.
        /// </summary>
        private void CalculateBounds()
        {
            decimal num1 = equities[0].Value;
            decimal num2 = equities[equities.Count() - 1].Value;
            foreach (ICashTransaction cashTransaction in cashTransactions)
            {
                if (cashTransaction.Type == CashTransactionType.Profit)
                    num2 += System.Math.Abs(cashTransaction.Value);
            }
            profitReturn = (num2 - num1) / num1;
            decimal num3 = equities[equities.Count() - 1].Value;
            foreach (ICashTransaction cashTransaction in cashTransactions)
            {
                if (cashTransaction.Type == CashTransactionType.Compensation)
                    num3 -= System.Math.Abs(cashTransaction.Value);
            }
            compensationReturn = (num3 - num1) / num1;
        }

        public decimal? Calculate()
        {
            if (insufficientData)
                return new decimal?();
            var otherRate = compensationReturn;
            var rate = profitReturn;
            int num = 0;
            decimal? npv = NetPresentValue(rate);
            // A null NPV leaves the starting score at a fixed fallback so the loop can still run.
            decimal num1 = npv.HasValue ? npv.GetValueOrDefault() : new decimal(-1, -1, -1, false, (byte)0);
            npv = NetPresentValue(otherRate);
            decimal num2 = npv.HasValue ? npv.GetValueOrDefault() : System.Decimal.MinusOne;
            do
            {
                ++num;
                if (Math.Round(rate, 4) == Math.Round(otherRate, 4))
                    return new decimal?(rate);
                // The rate whose NPV is farther from zero is replaced by the midpoint of the two
                // rates and then rescored; a null NPV keeps its previous score.
                if (System.Math.Abs(num1) < System.Math.Abs(num2))
                {
                    otherRate = (rate + otherRate) / new decimal(2);
                    npv = NetPresentValue(otherRate);
                    if (npv.HasValue)
                        num2 = npv.GetValueOrDefault();
                }
                else
                {
                    rate = (rate + otherRate) / new decimal(2);
                    npv = NetPresentValue(rate);
                    if (npv.HasValue)
                        num1 = npv.GetValueOrDefault();
                }
            }
            while (num < 10000);
            // After 10000 rounds without agreement, the latest rate is returned even though it has
            // not converged.
            return new decimal?(rate);
        }

        /// <summary>
        /// Returns null when the series covers zero days or any discount factor is missing or zero.
        /// </summary>
        private decimal? NetPresentValue(decimal rate)
        {
            decimal val1 = new decimal();
            if (totalDays == 0)
                return new decimal?();
            decimal num = equities[0].Value;
            decimal? nullable1 = DecimalExtensions.Power(System.Decimal.One + rate, System.Decimal.Zero / totalDays);
            decimal? nullable2;
            if (!nullable1.HasValue)
            {
                nullable2 = new decimal?();
            }
            else
            {
                decimal valueOrDefault = nullable1.GetValueOrDefault();
                nullable2 = new decimal?(num / valueOrDefault);
            }
            decimal? nullable3 = nullable2;
            if (!nullable3.HasValue)
                return new decimal?();
            val1 += nullable3.Value;
            decimal? nullable4 = DecimalExtensions.Power(System.Decimal.One + rate, totalDays / totalDays);
            if (!nullable4.HasValue || nullable4.Value == new decimal())
                return new decimal?();
            num = equities[equities.Count() - 1].Value;
            decimal? nullable5 = nullable4;
            decimal? nullable6;
            if (!nullable5.HasValue)
            {
                nullable6 = new decimal?();
            }
            else
            {
                decimal valueOrDefault = nullable5.GetValueOrDefault();
                nullable6 = valueOrDefault == new decimal() ? new decimal?() : new decimal?(num / valueOrDefault);
            }
            nullable3 = nullable6;
            val1 -= nullable3.Value;
            // Each transaction is discounted by its fraction of the whole period: with 365 total
            // days, one dated 73 days after the start uses exponent 0.2, and its value is divided
            // by (1 + rate) raised to that power.
            foreach (ICashTransaction cashTransaction in cashTransactions)
            {
                int num2 = (cashTransaction.Date - startDate).Days;
                decimal? nullable7 = DecimalExtensions.Power(System.Decimal.One + rate, num2 / (decimal)totalDays);
                if (!nullable7.HasValue || nullable7.Value == new decimal())
                    return new decimal?();
                nullable3 = new decimal?(cashTransaction.Value / nullable7.Value);
                val1 += nullable3.Value;
            }
            return new decimal?(val1);
        }
    }
}
