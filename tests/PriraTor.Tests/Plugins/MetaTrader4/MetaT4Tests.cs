/*
 * Tests the MetaT4 data feed. One test drives it through Connect and DownloadElements and reads
 * back the published prices and statuses. The other two invoke its private SymbolToInstrument by
 * reflection to see which multiplier a symbol gets from the data stored in the plugin's settings.
 */
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.MetaTrader4;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // The MT4 data feed against the terminal stand-in (stubs/WebServices/Prices, started by stubs/start.sh), which
    // answers the daily series from its bar store.
    public class MetaT4Tests
    {
        [Fact]
        public void PublishesTheTerminalsDailySeriesAndReportsAnUnknownSymbol()
        {
            var services = new PluginServices();
            var feed = new MetaT4();
            feed.Initialize(services.Context(), services);
            Assert.True(feed.Connect());
            services.DownloadElements.OnNext(new DownloadCommand
            {
                Instrument = new Instrument { ID = 4, Ticker = "AAPL", Type = InstrumentType.Stock },
                StartDate = new DateTime(2025, 12, 1), EndDate = new DateTime(2025, 12, 5), BarSize = BarSize.EOD
            });

            // Prices are read straight after OnNext with no waiting, so the feed publishes
            // synchronously. The series comes newest first: Last is the oldest bar and carries
            // LastElement, and First lies within the last four days. That is far outside the
            // requested 1–5 December window.
            var prices = services.Prices.Cast<HistoricalPrice>().ToArray();
            Assert.Equal(new DateTime(2025, 1, 2), prices.Last().Date);
            Assert.True(prices.Last().LastElement);
            Assert.InRange(prices.First().Date, DateTime.Today.AddDays(-4), DateTime.Today);
            Assert.Equal(338.27m, prices.Single(p => p.Date == new DateTime(2025, 12, 5)).Close);
            Assert.Empty(services.Statuses);

            services.DownloadElements.OnNext(new DownloadCommand
            {
                Instrument = new Instrument { ID = 5, Ticker = "NOSUCH", Type = InstrumentType.Stock },
                StartDate = new DateTime(2025, 12, 1), EndDate = new DateTime(2025, 12, 5), BarSize = BarSize.EOD
            });
            // NOSUCH yields exactly one status, an Error, since the AAPL request left none, plus a
            // status text naming the ticker.
            Assert.Equal(ErrorStatus.Error, services.Statuses.Single().Status);
            Assert.Contains("Failed to update NOSUCH", services.StatusTexts);
        }

        [Fact]
        public void ASymbolOfACfdDefinitionTakesItsContractSizeAsMultiplier()
        {
            var services = new PluginServices();
            var stream = new System.IO.MemoryStream();
            // The CFD list is stored as a BinaryFormatter-serialised BindingList, Base64-encoded
            // under Settings_Key, before Initialize runs.
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream,
                new System.ComponentModel.BindingList<MT4_Connector.CFD> { new MT4_Connector.CFD { Ticker = "GER30", Multiplier = 25m, Currency = "EUR" } });
            services.AddData(MT4_Connector.MT4Connector.Settings_Key, Convert.ToBase64String(stream.ToArray()));
            var feed = new MetaT4();
            feed.Initialize(services.Context(), services);

            // SymbolToInstrument is private, so it is called by reflection; GER30 matches the
            // saved CFD and takes its multiplier of 25.
            var instrument = (Instrument)typeof(MetaT4).GetMethod("SymbolToInstrument", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(feed, new object[] { "GER30" });
            Assert.Equal(25m, instrument.Multiplier);
        }

        [Fact]
        public void ASavedBrokerGivesTheFeedItsTickerDefinitions()
        {
            var services = new PluginServices();
            // Only a broker is saved here, with no CFD list under Settings_Key.
            services.AddData(MT4_Connector.MT4Connector.SupportedBroker_Key, "ActivTrades");
            // As on a start where no MT4 statement importer has read the definitions before the feed.
            typeof(MetaTrader4ConnectorImporter).GetField("BrokerDefinitions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, new System.Collections.Generic.Dictionary<MT4_Connector.SupportedBroker, System.Collections.Generic.List<MT4_Connector.CFD>>());
            var feed = new MetaT4();
            feed.Initialize(services.Context(), services);

            var instrument = (Instrument)typeof(MetaT4).GetMethod("SymbolToInstrument", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(feed, new object[] { "GER30" });
            // With only the broker saved and the static definitions emptied, GER30 gets multiplier
            // 1.
            Assert.Equal(1m, instrument.Multiplier);
        }
    }
}
