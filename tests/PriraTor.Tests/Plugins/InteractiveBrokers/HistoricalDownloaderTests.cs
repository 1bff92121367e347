/*
 * Checks both historical downloaders by pushing DownloadCommands into the PluginServices subject
 * and then reading what they publish. Await polls until an instrument has a closing bar or a
 * status, and AssertTheYearUpToYesterday checks the span of the bars and where LastElement sits.
 * Each test builds its own PluginServices and downloader, so published prices and statuses don't
 * carry over between tests.
 */
using System;
using System.Linq;
using System.Threading;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // Both historical downloaders against the trading workstation stand-in (stubs/WebServices/Prices, started by
    // stubs/start.sh) at the default host and port, which answers daily bars from its bar store.
    public class HistoricalDownloaderTests
    {
        /// <summary>
        /// StartDate is only one month back, yet AssertTheYearUpToYesterday expects close to a year
        /// of bars, so the command's start does not bound what gets published.
        /// </summary>
        private static DownloadCommand Command(Instrument instrument, BarSize barSize)
            => new DownloadCommand { Instrument = instrument, StartDate = DateTime.Today.AddMonths(-1), EndDate = DateTime.Now, BarSize = barSize };

        private static HistoricalPrice[] Await(PluginServices services, long instrumentId)
        {
            // Polls at most 100 times at 50 ms, about five seconds. It stops early once the
            // instrument has a bar flagged LastElement or any status. On timeout it returns
            // whatever has arrived, so a slow downloader shows up as a failed assertion rather
            // than a hang.
            for (int i = 0; i < 100 && !services.Prices.Any(p => p.InstrumentID == instrumentId && p.LastElement) && !services.Statuses.Any(s => s.InstrumentId == instrumentId); i++)
                Thread.Sleep(50);
            return services.Prices.Where(p => p.InstrumentID == instrumentId).Cast<HistoricalPrice>().ToArray();
        }

        // The last day asked for is the weekday before today; the downloaders ask for no more than the last year.
        private static void AssertTheYearUpToYesterday(HistoricalPrice[] prices)
        {
            // Example: run on a Monday, yesterday is Sunday, so the loop steps back through
            // Saturday to Friday.
            var end = DateTime.Today.AddDays(-1);
            while (end.DayOfWeek == DayOfWeek.Saturday || end.DayOfWeek == DayOfWeek.Sunday)
                end = end.AddDays(-1);
            Assert.Equal(end, prices.Last().Date.Date);
            // The first bar must fall between one year and eleven months ago, so a window trimmed
            // by a few weeks still passes.
            Assert.InRange(prices.First().Date, DateTime.Today.AddYears(-1), DateTime.Today.AddMonths(-11));
            // Exactly one bar, the last one, carries LastElement.
            Assert.Equal(prices.Length - 1, prices.Count(p => !p.LastElement));
            Assert.True(prices.Last().LastElement);
        }

        [Fact]
        public void KrtsDownloaderPublishesTheDailyBarsOfTheLastYearAndSkipsAnUnknownSymbol()
        {
            var services = new PluginServices();
            var downloader = new InteractiveBrokers.HistoricalDownloader();
            downloader.Initialize(services.Context(), services);
            Assert.True(downloader.Connect());
            services.DownloadElements.OnNext(Command(new Instrument { ID = 5, Ticker = "MSFT", Currency = "USD", Exchange = "NASDAQ", Type = InstrumentType.Stock, Multiplier = 1 }, BarSize.Daily));
            services.DownloadElements.OnNext(Command(new Instrument { ID = 6, Ticker = "NOSUCH", Currency = "USD", Exchange = "NASDAQ", Type = InstrumentType.Stock, Multiplier = 1 }, BarSize.Daily));

            AssertTheYearUpToYesterday(Await(services, 5));
            // The unknown symbol yields no bars; Await returns for it as soon as its status
            // appears.
            Assert.Empty(Await(services, 6));
            Assert.Equal(ErrorStatus.SKIP_DATA, services.Statuses.Single(s => s.InstrumentId == 6).Status);
            Assert.Contains(services.StatusTexts, t => t.Contains("NOSUCH"));
            downloader.Disconnect();
        }

        [Fact]
        public void ApiDownloaderAsksTheContractOfAKnownIdAndPublishesItsDailyBars()
        {
            var services = new PluginServices();
            var downloader = new InteractiveBrokers.HistoricalData.HistoricalDataDownloader2();
            downloader.Initialize(services.Context(), services);
            downloader.Connect();
            // The instrument carries a ConId and uses BarSize.Day, so this path asks the contract
            // by id.
            services.DownloadElements.OnNext(Command(new Instrument { ID = 9, Ticker = "AAPL", ConId = 1001, Currency = "USD", Exchange = "NASDAQ", Type = InstrumentType.Stock, Multiplier = 1 }, BarSize.Day));

            var prices = Await(services, 9);
            AssertTheYearUpToYesterday(prices);
            // No status at all means the request completed without a skip or an error.
            Assert.Empty(services.Statuses);
            downloader.Disconnect();
        }

        [Fact]
        public void ApiDownloaderSkipsBarsEndingWithinOneStepOfItsWindow()
        {
            var services = new PluginServices();
            var downloader = new InteractiveBrokers.HistoricalData.HistoricalDataDownloader2();
            downloader.Initialize(services.Context(), services);
            // The window ends one year and ten days ago plus 30 seconds and spans one month of
            // hourly bars. Connect is never called here.
            var end = DateTime.Now.AddYears(-1).AddDays(10).AddSeconds(30);
            services.DownloadElements.OnNext(new DownloadCommand { Instrument = new Instrument { ID = 10, Ticker = "AAPL", Currency = "USD", Exchange = "NASDAQ", Type = InstrumentType.Stock, Multiplier = 1 }, StartDate = end.AddMonths(-1), EndDate = end, BarSize = BarSize.Hour });

            // Statuses is read right after OnNext with no Await, so the skip is expected to be
            // reported synchronously.
            Assert.Equal(ErrorStatus.SKIP_DATA, services.Statuses.Single(s => s.InstrumentId == 10).Status);
        }
    }
}
