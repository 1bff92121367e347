// The program's filter rule that lives outside the forms: a filter applied to positions.
using System;
using PriraTor.DomainModel;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class FilterSettingsTests
    {
        /// <summary>
        /// Sets only StartDate, the given number of days before the current time, so the positions
        /// in a test differ only in how long ago they were opened.
        /// </summary>
        private static PositionExt OpenedDaysAgo(int days)
        {
            return new PositionExt(1, null, null, null, null, null, null) { StartDate = DateTime.Now.AddDays(-days) };
        }

        /// <summary>
        /// Builds a duration range from whole days, with both bounds passed to SetFrom and SetTo as
        /// TimeSpans.
        /// </summary>
        private static FilterSettings.DurationFilterSettings.Duration Days(int from, int to)
        {
            var duration = new FilterSettings.DurationFilterSettings.Duration();
            duration.SetFrom(TimeSpan.FromDays(from));
            duration.SetTo(TimeSpan.FromDays(to));
            return duration;
        }

        [Fact]
        public void DurationFilterKeepsPositionsInItsRangeAndExclusionWins()
        {
            var filter = new FilterSettings(null, null, null, null, null);
            filter.DurationSettings.Include.SetEnabled(true);
            filter.DurationSettings.Include.GetItems().Add(Days(1, 10));

            // Five days lies inside the 1..10 day range and is kept; twenty days lies past its
            // upper bound and is dropped.
            Assert.True(filter.IsMatch(OpenedDaysAgo(5)));
            Assert.False(filter.IsMatch(OpenedDaysAgo(20)));

            filter.DurationSettings.Exclude.SetEnabled(true);
            filter.DurationSettings.Exclude.GetItems().Add(Days(4, 6));

            // With include 1..10 and exclude 4..6, five days falls in both ranges and is rejected,
            // so exclusion wins; eight days is only in the include range and is kept.
            Assert.False(filter.IsMatch(OpenedDaysAgo(5)));
            Assert.True(filter.IsMatch(OpenedDaysAgo(8)));
        }

        [Fact]
        public void DurationFilterKeepsAPositionHeldExactlyItsLowerBound()
        {
            var filter = new FilterSettings(null, null, null, null, null);
            filter.DurationSettings.Include.SetEnabled(true);
            filter.DurationSettings.Include.GetItems().Add(Days(1, 10));

            // Fixed dates keep the held duration from depending on the current time.
            var start = new DateTime(2020, 1, 6);
            // EndDate is one day after StartDate, so the position is held exactly one day, equal
            // to the lower bound of Days(1, 10); the assert shows that bound is inclusive.
            var heldOneDay = new PositionExt(1, null, null, null, null, null, null) { StartDate = start, EndDate = start.AddDays(1) };

            Assert.True(filter.IsMatch(heldOneDay));
        }
    }
}
