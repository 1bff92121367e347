/*
 * Builds a series of R-multiple values dated at each position's end date, skipping positions
 * lacking either value, without checking closure, then sorts it using DateAndValue's own ordering.
 */
using PriraTor.Framework.ModelExtension;
using System;
using System.Collections.Generic;

namespace PriraTor.Framework.Calculation.Reports
{
    public class RMultipleCumulative
    {
        public List<DateAndValue> CreateDailySeries(IEnumerable<PositionExt> positions)
        {
            var list = new List<DateAndValue>();
            foreach (var position in positions)
            {
                if (!position.RMultiple.HasValue) continue;
                if (position.EndDate.HasValue)
                {
                    list.Add(new DateAndValue(position.EndDate.Value, position.RMultiple.Value));
                }
            }
            list.Sort(); 
            return list;
        }
    }
}
