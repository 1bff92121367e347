/*
 * Lazily yields, for each calendar day from the start date to the end date inclusive, how many
 * positions are open on that day.
 */
using System;
using System.Collections.Generic;

namespace PriraTor.Framework.Calculation.Reports
{
    public class NumberOfOpenPositions
    {
        public IEnumerable<DateAndValue> Calculate(ModelExtension.PositionExt[] positions, DateTime startDate, DateTime endDate)
        {
            // Both bounds drop their time part, and adding a day makes the end inclusive, so day 1
            // to day 3 yields three values and a start after the end yields none.
            for (var calcDate = startDate.Date; calcDate < endDate.Date.AddDays(1); calcDate = calcDate.AddDays(1))
            {
                decimal numberofPositions = 0;
                foreach (var posi in positions)
                {
                    if (posi.StartDate.Date<=calcDate)
                    {
                        // A position counts from its start day up to, but not on, its end day; one
                        // without an end date counts on every later day.
                        if(!posi.EndDate.HasValue || posi.EndDate.Value.Date>calcDate)
                        {
                           numberofPositions++;
                        }
                    }
                }
                yield return new DateAndValue { Date = calcDate, Value = numberofPositions };
            }

        }
    }
}
