// Tests of the program's filter and settings jobs whose rule lives outside the forms: a filter applied to positions, the markets page.
using System;
using PriraTor.DomainControls.SettingsEditors;
using PriraTor.DomainModel;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using PriraTor.ServicesAndTools.AppSettings.LookAndFeel;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class FilterSettingsTests
    {
        private static PositionExt OpenedDaysAgo(int days)
        {
            return new PositionExt(1, null, null, null, null, null, null) { StartDate = DateTime.Now.AddDays(-days) };
        }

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

            Assert.True(filter.IsMatch(OpenedDaysAgo(5)));
            Assert.False(filter.IsMatch(OpenedDaysAgo(20)));

            filter.DurationSettings.Exclude.SetEnabled(true);
            filter.DurationSettings.Exclude.GetItems().Add(Days(4, 6));

            Assert.False(filter.IsMatch(OpenedDaysAgo(5)));
            Assert.True(filter.IsMatch(OpenedDaysAgo(8)));
        }
    }

    public class MarketsSettingsTests
    {
        [Fact]
        public void MarketCheckBoxesAddAndRemoveOnlyTheirOwnFlag()
        {
            var settings = new MarketsSettings();
            var model = new TradedMarketModel(settings);

            model.Stocks = false;
            model.Forex = true;

            Assert.Equal(TradedMarkets.Futures | TradedMarkets.Options | TradedMarkets.MultiCurrency | TradedMarkets.Forex, settings.TradedMarkets);
            Assert.False(model.Stocks);
            Assert.True(model.Futures);
        }
    }
}
