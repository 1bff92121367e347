using System;
using System.IO;
using System.Linq;
using System.Net;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class StooqdownloaderTests
    {
        // The site is not rebuilt and its address is fixed: the host's web client hands the saved reply.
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
        public void PublishesDailyBarsOfTheReplyAndMarksTheLast()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "Date,Open,High,Low,Close,Volume\n2021-03-01,10,12,9,11,1000\n2021-03-02,11,13,10.5,12.5,2000\n");
            var client = new SavedReplyClient(path);
            var services = new PluginServices { WebClientFactory = () => client };
            try
            {
                var downloader = new Stooq.Stooqdownloader();
                downloader.Initialize(services.Context(), services);
                services.DownloadElements.OnNext(new DownloadCommand
                {
                    Instrument = new Instrument { ID = 7, Ticker = "OTP", Exchange = "BET", Type = InstrumentType.Stock },
                    StartDate = new DateTime(2021, 3, 1), EndDate = new DateTime(2021, 3, 2), BarSize = BarSize.OneDay
                });

                Assert.Contains("s=OTP.HU&d1=20210301&d2=20210302", client.Asked.ToString());
                Assert.Equal(2, services.Prices.Count);
                var last = (HistoricalPrice)services.Prices[1];
                Assert.Equal(new DateTime(2021, 3, 2), last.Date);
                Assert.Equal(7, last.InstrumentID);
                Assert.Equal(12.5m, last.Close);
                Assert.Equal(10.5m, last.Low);
                Assert.Equal(2000m, last.Volume);
                Assert.True(last.LastElement);
                Assert.False(((HistoricalPrice)services.Prices[0]).LastElement);
                Assert.Empty(services.Statuses);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
