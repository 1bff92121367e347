/*
 * Holds one point in a chain of valuations, each linked to the one before it. From that link it
 * derives the period's return and the shortfall of that return below the minimum acceptable
 * return, the risk-free rate and zero. Every derived value is recomputed on each read, so changing
 * either rate changes the deviations immediately.
 */
using System;

namespace PriraTor.Calculations
{
    [System.Diagnostics.DebuggerDisplay("Date: {Date}, Value:{CurrentValue}, Return: {Return}")]
    public class MeasurementUnitSimple
    {
        public MeasurementUnitSimple(DateTime date, decimal value, MeasurementUnitSimple previousUnit, decimal offset,
            decimal rfr, decimal mar)
        {
            Date = date;
            CurrentValue = value;
            PreviousUnit = previousUnit;
            RiskFreeRate = rfr;
            MinimumAcceptableReturn = mar;
            Offset = offset;
        }
        public decimal RiskFreeRate { get; set; }

        public decimal MinimumAcceptableReturn { get; set; }

        public decimal Offset { get; }

        public MeasurementUnitSimple PreviousUnit { get; }

        public DateTime Date { get; }

        public decimal CurrentValue { get; }

        /// <summary>
        /// Adds the offset to the value change before dividing by the previous value: previous
        /// 1000, current 1050 and offset 20 give 0.07. The first unit, or one following a zero
        /// value, returns 0.
        /// </summary>
        public decimal Return
        {
            get
            {
                if (PreviousUnit == null)
                    return 0;
                if (PreviousUnit.CurrentValue == 0)
                    return 0;

                return (CurrentValue - PreviousUnit.CurrentValue + Offset) / PreviousUnit.CurrentValue;
            }
        }

        public decimal ReturnMultiple => 1 + Return;

        /// <summary>
        /// Gives the shortfall as a negative number, or 0 when the return beats the target: a
        /// return of 0.01 against 0.03 gives -0.02.
        /// </summary>
        public decimal LossDeviationMAR
        {
            get
            {
                if (Return - MinimumAcceptableReturn > 0)
                    return 0;
                else
                    return Return - MinimumAcceptableReturn;
            }
        }

        public decimal LossDeviationRFR
        {
            get
            {
                if (Return - RiskFreeRate > 0)
                    return 0;
                else
                    return Return - RiskFreeRate;
            }
        }
        public decimal LossDeviationZero
        {
            get
            {
                if ((Return - 0) > 0)
                    return 0;

                return Return;
            }
        }
    }
}
