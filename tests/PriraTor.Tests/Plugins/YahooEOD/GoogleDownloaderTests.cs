/*
 * Runs the GoogleDownloader feed for one daily request and checks what it publishes. The feed is
 * built by reflection from the YahooEOD assembly, with non-public constructors allowed, and gets
 * its request through services.DownloadElements. The assertions read services.Prices right after
 * OnNext, so the bars are expected to be published by then.
 */
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // Against the Google prices stand-in (stubs/WebServices/Prices, started by stubs/start.sh), which answers from its bar store.
    public class GoogleDownloaderTests
    {
        [Fact]
        public void AsksForTheListingExchangeAndPublishesTheStoredDailyBars()
        {
            var services = new PluginServices();
            var downloader = (IDataFeedPlugin)Activator.CreateInstance(typeof(YahooEOD.SetupXtraForm).Assembly.GetType("YahooEOD.GoogleDownloader"), true);
            downloader.Initialize(services.Context(), services);
            services.DownloadElements.OnNext(new DownloadCommand
            {
                Instrument = new Instrument { ID = 3, Ticker = "AAPL", Currency = "USD", Type = InstrumentType.Stock },
                StartDate = new DateTime(2025, 12, 1), EndDate = new DateTime(2025, 12, 5), BarSize = BarSize.Day
            });

            var prices = services.Prices.Cast<HistoricalPrice>().ToArray();
            // Five weekday bars, December 1 to 5, come newest first. Each carries the requested
            // instrument ID 3, and the last one published, the 1st, is flagged LastElement. An
            // empty Statuses list means no error was reported.
            Assert.Equal(new[] { 5, 4, 3, 2, 1 }, prices.Select(p => p.Date.Day));
            Assert.All(prices, p => Assert.Equal(3, p.InstrumentID));
            Assert.Equal(new decimal?[] { 338.27m, 337.43m, 61223576m }, new[] { prices[0].Close, prices[0].Open, prices[0].Volume });
            Assert.True(prices[4].LastElement);
            Assert.Empty(services.Statuses);
        }
    }
}
