/*
 * Builds a monthly tracker from positions and a setup; the selector supplies each position's
 * value.
 */
using PriraTor.Framework.ModelExtension;
using System;

namespace PriraTor.Framework.Calculation.Reports.MonthlyTracker
{
    public interface IMonthlyTrackerCalculatorService
    {
        MonthlyTracker Calculate(PositionExt[] positions, Setup setup, Func<PositionExt, decimal> selector);
    }
}
