/*
 * Finds the single rate over the whole equity history, from the first non-zero equity to the last,
 * that makes the discounted flows net to zero. The constructor trims leading zero equity, records
 * the start date and the span in days, and derives two starting rates from the cash transactions.
 * Calculate then narrows between those rates by calling the net present value function, which
 * raises 1 + rate to each flow's fraction of the span. The rate therefore covers the whole span,
 * not a year.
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
        private readonly int _days;
        private readonly DateTime _start;
        private decimal _guessLower;
        private decimal _guessUpper;
        private readonly IEquity[] _totalEquityList;
        private readonly ICashTransaction[] _cashTransactions;
        private bool _ValidEquity;


        public InternalRateOfReturn(IEquity[] totalEquityList, ICashTransaction[] cashTransactions)
        {
            // With fewer than two entries this flag is set, nothing else is initialised, and
            // Calculate returns null.
            _ValidEquity = totalEquityList.Count() < 2;
            if (_ValidEquity)
                return;
            // Dropping leading zero values makes the first equity non-zero, and CalcGuessRate
            // divides by it.
            _totalEquityList = GetValidTotalEquity(totalEquityList).ToArray();
            _ValidEquity = _totalEquityList.Count() < 2;
            if (_ValidEquity)
                return;

            _cashTransactions = cashTransactions;
            _start = _totalEquityList[0].Date;
            DateTime end = _totalEquityList[_totalEquityList.Count() - 1].Date;

            _days = (end - _start).Days;

            CalcGuessRate();
        }

        private IEnumerable<IEquity> GetValidTotalEquity(IEquity[] e)
        {
            bool start = false;
            foreach (IEquity equity in e)
            {
                if (start)
                    yield return equity;
                else if (equity.Value != 0)
                {
                    start = true;
                    yield return equity;
                }
            }
        }

        /// <summary>
        /// Brackets the answer: the upper guess counts withdrawals as extra ending value, and the
        /// lower one removes deposits from it. Example: start 1000, end 1200, one deposit of 100
        /// and no withdrawals give upper 0.2 and lower 0.1.
        /// </summary>
        private void CalcGuessRate()
        {
            decimal startValue = _totalEquityList[0].Value;
            decimal endValue = _totalEquityList[_totalEquityList.Count() - 1].Value;

            foreach (ICashTransaction cashTransaction in _cashTransactions)
            {
                if (cashTransaction.Type == CashTransactionType.Withdrawal) //Withdrawal
                    endValue = endValue + Math.Abs(cashTransaction.Value);
            }
            _guessUpper = (endValue - startValue) / startValue;
            endValue = _totalEquityList[_totalEquityList.Count() - 1].Value;
            foreach (ICashTransaction cashTransaction in _cashTransactions)
            {
                if (cashTransaction.Type == CashTransactionType.Deposit) //Deposit
                    endValue = endValue - Math.Abs(cashTransaction.Value);
            }
            _guessLower = (endValue - startValue) / startValue;
        }

        /// <summary>
        /// Each step moves whichever rate has the larger absolute NPV to the midpoint of the two
        /// rates. It ends once both agree to four decimal places or after 10000 steps. A failed NPV
        /// keeps the previous value, and at the start a failure becomes MaxValue for the upper rate
        /// and -1 for the lower, so the first step then moves the upper rate. With no cash
        /// transactions both guesses are equal and are returned at once.
        /// </summary>
        public decimal? Calculate()
        {
            if (_ValidEquity)
                return null;
            decimal guessRate;
            decimal lowerRate = _guessLower;
            guessRate = _guessUpper;
            decimal iterations = 0;
            decimal npv = _NetPresentValue(guessRate) ?? decimal.MaxValue;
            decimal npv_l = _NetPresentValue(lowerRate) ?? -1;
            do
            {
                iterations++;
                if (Math.Round(guessRate, 4) == Math.Round(lowerRate, 4))
                    return guessRate;
                else if (Math.Abs(npv) < Math.Abs(npv_l))
                {
                    lowerRate = (guessRate + lowerRate)/2;
                    npv_l = _NetPresentValue(lowerRate) ?? npv_l;
                }
                else
                {
                    guessRate = (guessRate + lowerRate)/2;
                    npv = _NetPresentValue(guessRate) ?? npv;
                }
            } while (iterations < 10000);

            return guessRate;
        }



        /// <summary>
        /// The start value enters undiscounted (exponent 0), the end value is subtracted at
        /// exponent 1, and each cash transaction is added at its days since start divided by the
        /// span. Returns null when the span is zero days or any power fails or is zero.
        /// </summary>
        private decimal? _NetPresentValue(decimal rate)
        {
            decimal npv = 0;
            decimal? denom;
            if (_days == 0)
                return null;

            decimal startValue = _totalEquityList[0].Value;

            denom = GetDenomination(1 + rate, 0/(_days));

            if (denom == null)
                return null;
            npv = npv + (startValue / denom.Value);
            denom = GetDenomination(1 + rate, (_days/(decimal) _days));
            if (denom == null || denom.Value == 0)
                return null;
            decimal endValue = _totalEquityList[_totalEquityList.Count() - 1].Value;
            decimal presentValue = endValue / denom.Value;
            npv -= presentValue;
            foreach (ICashTransaction cashTransaction in _cashTransactions)
            {
                // A transaction 50 days into a 100-day span uses exponent 0.5.
                int d = cashTransaction.Date.Subtract(_start).Days;
                denom = GetDenomination(1 + rate, d/(decimal) _days);
                if (denom == null || denom.Value == 0)
                    return null;

                presentValue = cashTransaction.Value / denom.Value;
                npv += presentValue;
            }

            return npv;
        }

        /// <summary>
        /// Computes in double and converts back. Any exception, such as a result too large for
        /// decimal or a NaN from a negative base with a fractional exponent, becomes null.
        /// </summary>
        private decimal? GetDenomination(decimal value, decimal exp)
        {
            try
            {
                return Convert.ToDecimal(Math.Pow(Convert.ToDouble(value), Convert.ToDouble(exp)));
            }
            catch
            {
                return null;
            }
        }
    }
}
