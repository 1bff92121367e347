/*
 * Caches price history per instrument and bar size. It supports bulk adds that return an array,
 * reads of all bars or one bar size, the closest and last elements, the min and max dates, and
 * clearing one instrument or the whole cache.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;

namespace PriraTor.ServiceModel
{
    public interface IQuoteFeedCache
    {
        IPriceHistory[] AddBulk(IEnumerable<IPriceHistory> elements);
        void Clear(long instrumentId);
        void ClearAll();
        IPriceHistory[] GetAll(long instrumentId);
        IPriceHistory[] GetAll(long instrumentId, BarSize barSize);
        IPriceHistory GetClosestElement(long instrumentId, BarSize barSize, DateTime date);
        DateTime Max(long instrumentId, BarSize barSize);
        DateTime Min(long instrumentId, BarSize barSize);
        IPriceHistory GetLastElement(long instrumentID, BarSize barSize);
    }
}
