/*
 * Checks that the NinjaTrader importer turns a round-trip CSV into trades. The test writes a
 * three-row file to a temp path and switches the thread to en-US so that the M/d/yyyy times and
 * dot-decimal prices parse. It then calls the private ParseFile by reflection and inspects the
 * single returned statement. The finally block restores the culture and deletes the file whatever
 * the assertions do.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class NinjaTraderTests
    {
        [Fact]
        public void EachRoundTripRowBecomesAnEntryAndAnExitTrade()
        {
            var services = new PluginServices();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // Each row holds both ends of a trade, so three rows should give six trades, with each
            // entry followed by its exit in file order.
            File.WriteAllText(path,
                "Trade-#,Instrument,Market pos.,Quantity,Entry price,Exit price,Entry time,Exit time,Profit,Commission,Strategy\r\n" +
                "1,AAPL,Long,100,120.50,121.00,3/1/2021 9:30:00 AM,3/1/2021 10:00:00 AM,50.00,2.00,Breakout\r\n" +
                "2,MSFT,Short,10,230.00,228.00,3/2/2021 9:45:00 AM,3/2/2021 11:15:00 AM,20.00,1.00,Fade\r\n" +
                "3,ES 03-21,Long,1,3900.00,3910.00,3/3/2021 9:30:00 AM,3/3/2021 9:45:00 AM,500.00,4.00,Scalp\r\n");
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var importer = new NinjaTrader.NinjaTrader();
                importer.Initialize(services.Context());
                // ParseFile is non-public, so it is reached through reflection after Initialize
                // has handed the importer the PluginServices context.
                var parseFile = typeof(NinjaTrader.NinjaTrader).GetMethod("ParseFile", BindingFlags.Instance | BindingFlags.NonPublic);
                var statement = Assert.Single((List<Statement>)parseFile.Invoke(importer, new object[] { path }));

                Assert.Equal(6, statement.Trades.Count);
                var entry = statement.Trades[0];
                Assert.Equal("AAPL", entry.Ticker);
                Assert.Equal(100m, entry.Quantity);
                Assert.Equal(120.50m, entry.OriginalPrice);
                Assert.Contains("Breakout", entry.Tags);
                // Index 1 is the AAPL exit: the long entry of 100 is closed by -100 at the row's
                // exit time.
                Assert.Equal(-100m, statement.Trades[1].Quantity);
                Assert.Equal(new DateTime(2021, 3, 1, 10, 0, 0), statement.Trades[1].Date);
                // A short round trip opens with a negative quantity.
                Assert.Equal(-10m, statement.Trades[2].Quantity);
                // The MSFT exit reverses the short, so its closing quantity is +10.
                Assert.Equal(10m, statement.Trades[3].Quantity);
                // A futures symbol takes multiplier and exchange from the SDK's contract table.
                Assert.Equal(InstrumentType.Futures, statement.Trades[4].Type);
                Assert.Equal(50m, statement.Trades[4].Multiplier);
                Assert.Equal("CME", statement.Trades[4].Exchange);
                // EndDate follows the latest exit time in the file, which is the 9:45 exit of the
                // ES row.
                Assert.Equal(new DateTime(2021, 3, 3, 9, 45, 0), statement.EndDate);
                // The file is released once it has been read.
                File.Open(path, FileMode.Open, FileAccess.ReadWrite).Dispose();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }
    }
}
