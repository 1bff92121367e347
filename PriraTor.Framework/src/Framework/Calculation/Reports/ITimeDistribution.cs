/*
 * Spreads position profit and loss over the day of the month, the day of the week, the hour of the
 * day and the month of the year. All four methods take the same arguments: whether to use net P&L,
 * whether to place each position by its entry date, whether to report in pips, and a virtual
 * account.
 */
using System.Collections.Generic;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation.Reports
{
    public interface ITimeDistribution
    {
        List<TimeDistribution.DayOfMonthDistribution> CreateDayOfMonthDistribution(
            IEnumerable<PositionExt> positionList, bool useNetPL, bool useEntryDate, bool inPips, AccountExt virtualAccount);
        List<TimeDistribution.DayOfWeekDistribution> CreateDayOfWeekDistribution(
           IEnumerable<PositionExt> positionList, bool useNetPL, bool useEntryDate, bool inPips, AccountExt virtualAccount);
        List<TimeDistribution.HourOfDayDistribution> CreateHourOfDayDistribution(
            IEnumerable<PositionExt> positionList, bool useNetPL, bool useEntryDate, bool inPips, AccountExt virtualAccount);
        List<TimeDistribution.MonthOfYearDistribution> CreateMonthOfYearDistribution(
            IEnumerable<PositionExt> positionList, bool useNetPL, bool useEntryDate, bool inPips, AccountExt virtualAccount);
    }
}
