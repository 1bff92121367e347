using System.Collections.Generic;
using System.Linq;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation
{
    /// <summary>
    /// Beta of an instrument against a benchmark from aligned daily return series.
    /// </summary>
    public class BetaCalculator
    {
        public decimal CalculateBeta(InstrumentExt benchmark, InstrumentExt betaOf)
        {
            return decimal.Zero;
        }
        /// <summary>
        /// This calculates the Beta of a given number from the number of given returns
        /// </summary>
        /// <returns></returns>
        private double GetDailyBeta(List<double> benchmarkReturnsList, List<double> instReturnsList, int returnCount, int daysUntilPositionClose)
        {
            // Start index of the window: e.g. 100 returns, 5 days to close, 20 returns gives
            // Skip(75).Take(20), ending 5 before the end.
            var benchmarReturns = benchmarkReturnsList.Count - daysUntilPositionClose - returnCount;
            // Both lists are windowed with the benchmark's offset, so they must be the same length
            // and aligned by date.
            var instrumentReturnsList = instReturnsList.Skip(benchmarReturns).Take(returnCount);
            var benchmarkReturnsLists = benchmarkReturnsList.Skip(benchmarReturns).Take(returnCount);

            var returnsZip = benchmarkReturnsLists.Zip(instrumentReturnsList, (a, b) => new { bRet = a, iRet = b });

            var bAverage = benchmarkReturnsLists.Average();
            var iAverage = instrumentReturnsList.Average();

            // Denominator is the variance sum of the benchmark's returns; if all are equal
            // this is 0 and the double result is NaN or infinity.
            var bottom = benchmarkReturnsLists.Sum(br => (br - bAverage) * (br - bAverage));
            var beta = returnsZip.Sum(a => (a.bRet - bAverage) * (a.iRet - iAverage)) / bottom;
            return beta;
        }
    }
}
