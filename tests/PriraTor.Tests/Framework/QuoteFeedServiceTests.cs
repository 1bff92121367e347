// A data feed's downloaded bars, published as the plugins publish them, reach the journal's price history; after a
// switch of the quote module only the new module downloads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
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
            // The batch's last write is the instrument's update date, announced as a change of the instrument.
            var written = new ManualResetEvent(false);
            c.Resolve<IUpdateService>().InstrumentsChanged += (s, e) => written.Set();
            channels.PublishHistorical(new HistoricalPrice(new DateTime(2025, 12, 1), BarSize.OneDay, 10m, 11m, 12m, 9m, 100m) { InstrumentID = instrument.ID, LastElement = true });

            var prices = c.Resolve<IPriceHistoryDatabaseService>();
            written.WaitOne(10000);
            Assert.Equal(11m, prices.GetByInstrumentID(instrument.ID).Single().Close);
        }

        // Downloaded bars for an instrument whose stored days the cache has not read yet: a stored day is not new, and
        // the stored days stay in the cache beside the new one.
        [Fact]
        public void DownloadedBarsJoinTheStoredDaysInTheCache()
        {
            var c = _journal.Container;
            var instrument = c.Resolve<IInstrumentDatabaseService>().Create("QFC", "QFC", "QFC", "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m);
            Func<int, IPriceHistory> day = d => new HistoricalPrice(new DateTime(2025, 12, d), BarSize.OneDay, 10m, 11m, 12m, 9m, 100m) { InstrumentID = instrument.ID };
            var prices = c.Resolve<IPriceHistoryDatabaseService>();
            prices.CreateBulk(new[] { day(1) });
            var cache = new QuoteFeedCache(prices);

            Assert.Equal(new DateTime(2025, 12, 2), Assert.Single(cache.AddBulk(new[] { day(1), day(2) })).Date);
            Assert.Equal(2, cache.GetAll(instrument.ID, BarSize.OneDay).Length);
        }

        // Quotes > Select quotes import module, then Update price history, against the price stand-ins (stubs/start.sh):
        // Stooq, plugged in as Program registers the Plugins folder, updates AAPL; after Google Finance is chosen, MSFT's
        // days come from Google alone.
        [Fact]
        public void AfterTheQuoteModuleIsSwitchedOnlyTheNewModuleDownloads()
        {
            using (var scope = _journal.Container.BeginLifetimeScope(b => b.RegisterAssemblyTypes(typeof(Stooq.Stooqdownloader).Assembly, typeof(YahooEOD.SetupXtraForm).Assembly)
                .Where(t => t.GetInterfaces().Any(i => i.Name == "IDataFeedPlugin")).As(t => t.GetInterfaces().First(i => i.Name == "IDataFeedPlugin"))))
            {
                scope.Resolve<IAccountDatabaseService>().Create("Master", "", "Master", "", "", "", null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
                var instruments = scope.Resolve<IInstrumentDatabaseService>();
                Func<string, InstrumentExt[]> stock = t => new[] { instruments.Create(t, t, t, "USD", InstrumentType.Stock, 1, null, OptionType.None, 0, null, 0, "", 0.01m) };
                var feed = scope.Resolve<IQuoteFeedService>();
                var bars = new List<IPriceHistory>();
                ((PriraTor.Common.Interfaces.IStockChartDataProvider)feed).HistoricalDataStream.Subscribe(bars.Add);

                feed.SetHistoricalPlugin("Stooq_EOD");
                feed.StartDownload(stock("AAPL"), false, false);
                feed.SetHistoricalPlugin("GOOGLE_FINANCE");
                var msft = stock("MSFT");
                feed.StartDownload(msft, false, false);

                var days = bars.Where(p => p.InstrumentID == msft[0].ID).Select(p => p.Date).ToArray();
                Assert.NotEmpty(days);
                Assert.Equal(days.Distinct().Count(), days.Length);
            }
        }
    }
}
