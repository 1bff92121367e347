/*
 * A private helper takes a window of two equally indexed series and divides the summed products of
 * both series' deviations from their means by the summed squared deviations of X.
 */
using System.Collections.Generic;
using System.Linq;

using PriraTor.Framework.ModelExtension;
using PriraTor.Database.Extensibility;
using PriraTor.Common;

namespace PriraTor.Framework.Calculation
{
    public class BetaCalculator
    {
        public decimal CalculateBeta(InstrumentExt benchmark, InstrumentExt betaOf)
        {
           return 0;
        }
        
        #region Core

        private double CalculateCovariance(List<double> Y, List<double> X, int observationPeriodLength, int TimePeriodInPast)
        {
            // Start index of the window, counted back from the end. With Y.Count 10,
            // TimePeriodInPast 2 and observationPeriodLength 5 it is 3, so items 3 through 7 of
            // both lists are used. A negative start makes Skip skip nothing.
            int dataSizeForProcess = Y.Count - TimePeriodInPast - observationPeriodLength;
            var currentX = X.Skip(dataSizeForProcess).Take(observationPeriodLength);
            var currentY = Y.Skip(dataSizeForProcess).Take(observationPeriodLength);
            var curveDifferenceBenchkMinusStock =
                currentX.Zip(currentY, (curveBenchMark, curveDependsFrom) => new { curveBenchMark, curveDependsFrom }); ;
            // Average throws InvalidOperationException on an empty window, and a constant X window
            // makes the divisor zero, giving NaN or infinity.
            double averageInstrumentCurveAverage = currentX.Average();
            double averageBenchmarkCurveAverage = currentY.Average();
            return curveDifferenceBenchkMinusStock.Sum(item => (item.curveBenchMark - averageInstrumentCurveAverage) * (item.curveDependsFrom - averageBenchmarkCurveAverage)) /
                    currentX.Sum(item => (item - averageInstrumentCurveAverage) * (item - averageInstrumentCurveAverage));
        }
        #endregion
    }
}
