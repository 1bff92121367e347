/*
 * Turns positions into per-product profit and loss, optionally net, summed by underlying, or in
 * pips.
 */
using System.Collections.Generic;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public interface IInstrumentDistribution
    {
        PLProduct[] ToPLProduct(IEnumerable<PositionExt> positionList, 
            bool useNetPL, bool sumByUnderlying, bool inPips);
    }
}
