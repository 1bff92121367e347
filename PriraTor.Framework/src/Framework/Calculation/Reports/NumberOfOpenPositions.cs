/*
 * Lazily yields, for each calendar day from startDate through endDate inclusive, the number of
 * positions open on that day.
 */
namespace PriraTor.Framework.Calculation.Reports
{
	using System;
	using System.Collections.Generic;
	using PriraTor.Framework.ModelExtension;

	/// <summary>
	/// Calculates the Number of Open Positions per day
	/// </summary>
	public class NumberOfOpenPositions
	{
		public IEnumerable<DateAndValue> Calculate(PositionExt[] positions, DateTime startDate, DateTime endDate)
		{
			DateTime day = startDate.Date;
			// Because this is a do-while, the start day is always yielded, even when endDate
			// precedes it.
			do
			{
				decimal openCount = 0m;
				foreach (PositionExt position in positions)
				{
					if (position.StartDate.Date <= day)
					{
						// A position closing on this day is not counted: one opened on day 1 and
						// closed on day 3 counts on days 1 and 2 only.
						if (position.EndDate.HasValue && !(position.EndDate.Value.Date > day))
						{
							continue;
						}

						openCount++;
					}
				}

				yield return new DateAndValue { Date = day, Value = openCount };
				day = day.AddDays(1d);
			}
			while (day < endDate.Date.AddDays(1d));
		}
	}
}
