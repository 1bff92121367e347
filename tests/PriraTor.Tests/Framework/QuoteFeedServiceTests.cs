// A data feed's downloaded bars, published as the plugins publish them, reach the journal's price history.
using System;
using System.Linq;
using System.Threading;
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Plugin.Model;
using PriraTor.ServiceModel;
using Xunit;

namespace PriraTor.Tests.Framework
{
    public class QuoteFeedServiceTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _journal;

        public QuoteFeedServiceTests(JournalFixture journal) { _journal = journal; }

        [Fact]
        public void PublishedDownloadedBarsAreStored()
        {
            var c = _journal.Container;
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create("QFS", "QFS", "QFS", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            var channels = (IDataFeedChannels)c.Resolve<IQuoteFeedService>();
            channels.PublishHistorical(new HistoricalPrice(new DateTime(2025, 12, 1), BarSize.OneDay, 10m, 11m, 12m, 9m, 100m) { InstrumentID = instrument.ID, LastElement = true });

            var prices = c.Resolve<IPriceHistoryDatabaseService>();
            for (var i = 0; i < 100 && prices.GetByInstrumentID(instrument.ID).Length == 0; i++) Thread.Sleep(100);
            Assert.Equal(11m, prices.GetByInstrumentID(instrument.ID).Single().Close);
        }
    }
}
