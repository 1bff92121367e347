/*
 * Represents one dated value in a backward-linked chain, where each unit points to its predecessor
 * and computes its period return from that predecessor's value plus an offset. Downside deviations
 * against a minimum acceptable return, the risk-free rate and zero are derived from that return.
 * Date, value, offset and predecessor are fixed at construction; only the two rates can be changed
 * later.
 */
using System;
using System.Diagnostics;

namespace PriraTor.Calculations
{
    [DebuggerDisplay("Date: {Date}, Value:{CurrentValue}, Return: {Return}")]
    public class MeasurementUnitSimple
    {
        private decimal riskFreeRate;
        private decimal minimumAcceptableReturn;
        private decimal offset;
        private MeasurementUnitSimple previousUnit;
        private DateTime date;
        private decimal currentValue;

        public MeasurementUnitSimple(DateTime date, decimal value, MeasurementUnitSimple previousUnit, decimal offset, decimal rfr, decimal mar)
        {
            SetDate(date);
            SetCurrentValue(value);
            SetPreviousUnit(previousUnit);
            RiskFreeRate = rfr;
            MinimumAcceptableReturn = mar;
            SetOffset(offset);
        }

        public decimal RiskFreeRate
        {
            get
            {
                return riskFreeRate;
            }
            set
            {
                riskFreeRate = value;
            }
        }

        public decimal MinimumAcceptableReturn
        {
            get
            {
                return minimumAcceptableReturn;
            }
            set
            {
                minimumAcceptableReturn = value;
            }
        }

        public decimal Offset
        {
            get
            {
                return offset;
            }
        }

        private void SetOffset(decimal value)
        {
            offset = value;
        }

        public MeasurementUnitSimple PreviousUnit
        {
            get
            {
                return previousUnit;
            }
        }

        private void SetPreviousUnit(MeasurementUnitSimple value)
        {
            previousUnit = value;
        }

        public DateTime Date
        {
            get
            {
                return date;
            }
        }

        private void SetDate(DateTime value)
        {
            date = value;
        }

        public decimal CurrentValue
        {
            get
            {
                return currentValue;
            }
        }

        private void SetCurrentValue(decimal value)
        {
            currentValue = value;
        }

        /// <summary>
        /// Example: previous 100, current 105 and offset 2 give (105 - 100 + 2) / 100 = 0.07. With
        /// no predecessor, or one whose value is zero, the return is zero rather than a division
        /// error.
        /// </summary>
        public decimal Return
        {
            get
            {
                if (PreviousUnit == null)
                    return System.Decimal.Zero;
                if (PreviousUnit.CurrentValue == System.Decimal.Zero)
                    return System.Decimal.Zero;
                return System.Decimal.Divide(CurrentValue - PreviousUnit.CurrentValue + Offset, PreviousUnit.CurrentValue);
            }
        }

        /// <summary>
        /// Growth factor for chaining returns; a return of 0.07 gives 1.07.
        /// </summary>
        public decimal ReturnMultiple
        {
            get
            {
                var num = System.Decimal.One;
                return num + Return;
            }
        }

        /// <summary>
        /// Keeps only the shortfall below the threshold: a return of 0.03 against an MAR of 0.05
        /// gives -0.02, while any return at or above the MAR gives zero.
        /// </summary>
        public decimal LossDeviationMAR
        {
            get
            {
                return Return - MinimumAcceptableReturn > System.Decimal.Zero ? System.Decimal.Zero : Return - MinimumAcceptableReturn;
            }
        }

        public decimal LossDeviationRFR
        {
            get
            {
                return Return - RiskFreeRate > System.Decimal.Zero ? System.Decimal.Zero : Return - RiskFreeRate;
            }
        }

        /// <summary>
        /// Same rule with a threshold of zero, so only negative returns survive.
        /// </summary>
        public decimal LossDeviationZero
        {
            get
            {
                return Return - System.Decimal.Zero > System.Decimal.Zero ? System.Decimal.Zero : Return;
            }
        }
    }
}
