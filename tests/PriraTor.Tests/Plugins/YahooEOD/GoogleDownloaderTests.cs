using System;
using System.IO;
using System.Net;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class GoogleDownloaderTests
    {
        // The service is gone and its address is fixed: the host's web client hands the saved reply.
        private class SavedReplyClient : WebClient
        {
            public readonly string File;
            public Uri Asked;
            public SavedReplyClient(string file) { File = file; }
            protected override WebRequest GetWebRequest(Uri address)
            {
                Asked = address;
                return base.GetWebRequest(new Uri(File));
            }
        }

        [Fact]
        public void AsksForTheListingExchangeAndPublishesTheDailyBars()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "Date,Open,High,Low,Close,Volume\n3-Mar-15,128.96,129.52,128.09,129.36,37816283\n2-Mar-15,129.25,130.28,128.30,129.09,48096663\n");
            var client = new SavedReplyClient(path);
            var services = new PluginServices { WebClientFactory = () => client };
            try
            {
                var downloader = (IDataFeedPlugin)Activator.CreateInstance(typeof(YahooEOD.SetupXtraForm).Assembly.GetType("YahooEOD.GoogleDownloader"), true);
                downloader.Initialize(services.Context(), services);
                services.DownloadElements.OnNext(new DownloadCommand
                {
                    Instrument = new Instrument { ID = 3, Ticker = "AAPL", Currency = "USD", Type = InstrumentType.Stock },
                    StartDate = new DateTime(2015, 3, 2), EndDate = new DateTime(2015, 3, 3), BarSize = BarSize.Day
                });

                Assert.Contains("q=NASDAQ:AAPL&startdate=Mar%202,2015&enddate=Mar%203,2015&output=csv", client.Asked.AbsoluteUri);
                Assert.Equal(2, services.Prices.Count);
                var first = (HistoricalPrice)services.Prices[0];
                Assert.Equal(new DateTime(2015, 3, 3), first.Date);
                Assert.Equal(3, first.InstrumentID);
                Assert.Equal(129.36m, first.Close);
                Assert.Equal(128.96m, first.Open);
                Assert.Equal(37816283m, first.Volume);
                Assert.False(first.LastElement);
                Assert.True(((HistoricalPrice)services.Prices[1]).LastElement);
                Assert.Empty(services.Statuses);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
