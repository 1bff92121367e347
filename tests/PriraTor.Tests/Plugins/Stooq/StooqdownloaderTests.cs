/*
 * Drives the Stooq downloader through PluginServices. After Initialize, each DownloadCommand
 * pushed into DownloadElements is answered before OnNext returns, and the results are read from
 * the collected prices, statuses and status texts. One test requests five days of a known symbol
 * and then an unknown one; the other reruns a single day under de-DE.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // Against the Stooq stand-in (stubs/WebServices/Prices, started by stubs/start.sh), which answers from its bar store.
    public class StooqdownloaderTests
    {
        [Fact]
        public void PublishesTheStoredDailyBarsOfTheDaysAskedAndReportsAnUnknownSymbol()
        {
            var services = new PluginServices();
            var downloader = new Stooq.Stooqdownloader();
            downloader.Initialize(services.Context(), services);
            // 1 to 5 December 2025 runs Monday to Friday, so five bars are expected.
            services.DownloadElements.OnNext(new DownloadCommand
            {
                Instrument = new Instrument { ID = 7, Ticker = "OTP", Exchange = "BET", Type = InstrumentType.Stock },
                StartDate = new DateTime(2025, 12, 1), EndDate = new DateTime(2025, 12, 5), BarSize = BarSize.OneDay
            });

            var prices = services.Prices.Cast<HistoricalPrice>().ToArray();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, prices.Select(p => p.Date.Day));
            Assert.All(prices, p => Assert.Equal(7, p.InstrumentID));
            // Spot values fix the parsed columns: close and volume of 5 December, and low of 4
            // December.
            Assert.Equal(new decimal?[] { 24519m, 24181m, 453094m }, new[] { prices[4].Close, prices[3].Low, prices[4].Volume });
            // Only the final bar of the request is flagged LastElement.
            Assert.Equal(new[] { false, false, false, false, true }, prices.Select(p => p.LastElement));
            // A successful download publishes no status message.
            Assert.Empty(services.Statuses);

            services.DownloadElements.OnNext(new DownloadCommand
            {
                Instrument = new Instrument { ID = 8, Ticker = "NOSUCH", Exchange = "US", Type = InstrumentType.Stock },
                StartDate = new DateTime(2025, 12, 1), EndDate = new DateTime(2025, 12, 5), BarSize = BarSize.OneDay
            });
            // The unknown symbol adds no prices, so the count stays at the five from before.
            Assert.Equal(5, services.Prices.Count);
            // The failure is reported twice: as a NotFound status for instrument 8 and as a status
            // text naming the ticker.
            Assert.Equal(ErrorStatus.NotFound, services.Statuses.Single(s => s.InstrumentId == 8).Status);
            Assert.Contains(services.StatusTexts, t => t.Contains("NOSUCH"));
        }

        // The site's dot-decimal prices read the same under a culture with a decimal comma.
        [Fact]
        public void ReadsTheSitesDecimalPricesUnderACommaCulture()
        {
            var services = new PluginServices();
            var downloader = new Stooq.Stooqdownloader();
            downloader.Initialize(services.Context(), services);
            var culture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the dot is a group separator, so 337.43 read with the thread culture would
            // come out as 33743.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                services.DownloadElements.OnNext(new DownloadCommand
                {
                    Instrument = new Instrument { ID = 9, Ticker = "AAPL", Exchange = "US", Type = InstrumentType.Stock },
                    StartDate = new DateTime(2025, 12, 5), EndDate = new DateTime(2025, 12, 5), BarSize = BarSize.OneDay
                });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // StartDate equals EndDate, so exactly one bar is expected.
            var price = (HistoricalPrice)Assert.Single(services.Prices);
            Assert.Equal(new decimal?[] { 337.43m, 340.34m, 335.47m, 338.27m }, new[] { price.Open, price.High, price.Low, price.Close });
        }
    }
}
