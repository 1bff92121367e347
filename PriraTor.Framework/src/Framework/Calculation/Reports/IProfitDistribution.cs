/*
 * Builds profit distribution data from positions as plain points, as profit-and-value pairs, and
 * as an R-multiple distribution.
 */
using System.Collections.Generic;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public interface IProfitDistribution
    {
        List<DateAndValue> CalculateDistributionPoints(IEnumerable<PositionExt> positionList, 
            bool useNetPnL, bool mergeProfits, bool inPips, AccountExt virtualAccount);
        List<ProfitDistribution.ProfitAndValue> CalculateProfitDistribution(
            IEnumerable<PositionExt> positionList, 
            bool useNetPnL, bool mergeProfits, bool inPips, 
            AccountExt virtualAccount);
        /// <summary>
        /// Unlike the other two methods, this one takes no net, merge, pips or virtual-account
        /// options.
        /// </summary>
        List<ProfitDistribution.ProfitAndValue> CalculateRDistribution(IEnumerable<PositionExt> positionList);
    }
}
