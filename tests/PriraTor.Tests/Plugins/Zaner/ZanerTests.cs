/*
 * Checks the Zaner importer on small CSV files whose name, "Zaner M-D-YYYY.csv", carries a date.
 * The first three tests call LoadFile directly and inspect the trades: which fills are kept,
 * futures multipliers, commission, bond prices in 32nds, fill times rebuilt from the file name,
 * and derived expiries. The last two go through Import, which runs StatementImport.Run over the
 * journal container from JournalFixture. They check the instruments and positions the trades end
 * up in, with and without futures rollover. Every test deletes its file in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;
using PriraTor.Plugin.Import;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class ZanerTests : IClassFixture<JournalFixture>
    {
        /// <summary>
        /// The journal container, shared by all tests of the class through the fixture.
        /// </summary>
        private readonly IContainer _c;

        public ZanerTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        [Fact]
        public void LoadsFilledFuturesTradesWithCommissionAndBondPrices()
        {
            var services = new PluginServices();
            var path = Path.Combine(Path.GetTempPath(), "Zaner 3-10-2021.csv");
            File.WriteAllText(path,
                "OrderID,Status,Symbol,Month,Year,IsBuy,FilledQuantity,FilledPrice,FilledTime,ExpirationDate\r\n" +
                "1001,Filled,ES,3,2021,B,2,3900.25,03/10/2021 10:15:00,03/19/2021\r\n" +
                "1002,Canceled,ES,3,2021,S,2,3910.00,03/10/2021 10:20:00,03/19/2021\r\n" +
                "1003,Filled,ZB,6,2021,S,1,160.16,03/10/2021 11:00:00,06/21/2021\r\n");
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // Initialize gives the importer the PluginServices context, where the commission
                // setting checked below is expected to be stored.
                var zaner = new Zaner.Zaner();
                ((IImportPlugin)zaner).Initialize(services.Context());
                var trades = zaner.LoadFile(path).Trades;

                // The Canceled row 1002 is dropped, which leaves the two Filled rows in file
                // order.
                Assert.Equal(2, trades.Count);
                var es = trades[0];
                Assert.Equal("ES", es.Ticker);
                Assert.Equal(new DateTime(2021, 3, 10, 10, 15, 0), es.Date);
                Assert.Equal(2m, es.Quantity);
                Assert.Equal(50m, es.Multiplier);
                Assert.Equal(InstrumentType.Future, es.Type);
                // The default commission of 2.14 a contract, charged as a cost.
                Assert.Equal(-4.28m, es.CommissionInBaseCurrency);
                var zb = trades[1];
                // IsBuy S makes the quantity -1.
                Assert.Equal(-1m, zb.Quantity);
                // Bond futures are quoted in 32nds: 160'16 is 160.5.
                Assert.Equal(160.5m, zb.OriginalPrice);
                // After loading, the default commission is found stored as text under
                // ZanerCommission.
                Assert.Equal("2.14", services.GetData("ZanerCommission"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void AFillWithoutItsYearTakesTheMonthFirstDateOfTheFileNameInADayFirstCulture()
        {
            var path = Path.Combine(Path.GetTempPath(), "Zaner 3-10-2021.csv");
            // The FilledTime, 03/10/0/, has no usable year, so the date must come from the file
            // name. Read day-first, "3-10-2021" would be 3 October, but March 10 is expected.
            File.WriteAllText(path, "OrderID,Status,Symbol,Month,Year,IsBuy,FilledQuantity,FilledPrice,FilledTime,ExpirationDate\r\n" +
                "5001,Filled,ES,3,2021,B,1,3900.25,03/10/0/ 10:15:00,03/19/2021\r\n");
            var culture = Thread.CurrentThread.CurrentCulture;
            // A day-first culture, so a culture-dependent parse of the file name would give the
            // wrong month.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                var zaner = new Zaner.Zaner();
                ((IImportPlugin)zaner).Initialize(new PluginServices().Context());

                // Rebuilt fills sit at 09:00 plus a minute a row on the file name's March 10.
                Assert.Equal(new DateTime(2021, 3, 10, 9, 1, 0), Assert.Single(zaner.LoadFile(path).Trades).Date);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void APriorMonthRuleCountsWeekdaysBackFromThePriorMonthsEnd()
        {
            var path = Path.Combine(Path.GetTempPath(), "Zaner 3-10-2022.csv");
            // The contract is March 2022 NG, and the file's own ExpirationDate matches the date
            // the rule gives; no culture is set in this test.
            File.WriteAllText(path, "OrderID,Status,Symbol,Month,Year,IsBuy,FilledQuantity,FilledPrice,FilledTime,ExpirationDate\r\n" +
                "4001,Filled,NG,3,2022,B,1,4.50,02/10/2022 10:15:00,02/23/2022\r\n");
            try
            {
                var zaner = new Zaner.Zaner();
                ((IImportPlugin)zaner).Initialize(new PluginServices().Context());

                // February 2022 ends on Monday the 28th: the fourth weekday back is the 23rd.
                Assert.Equal(new DateTime(2022, 2, 23), Assert.Single(zaner.LoadFile(path).Trades).ExpirationDate);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Loads rows under en-US through StatementImport.Run, which takes the container, the
        /// plugin, a loader that returns the parsed file and the rollover setting, and returns the
        /// resulting account. Every call writes the same file name and deletes it in finally.
        /// </summary>
        private AccountExt Import(string rows, bool rolloverFutures = false)
        {
            var path = Path.Combine(Path.GetTempPath(), "Zaner 3-10-2021.csv");
            File.WriteAllText(path, "OrderID,Status,Symbol,Month,Year,IsBuy,FilledQuantity,FilledPrice,FilledTime,ExpirationDate\r\n" + rows);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var zaner = new Zaner.Zaner();
                return StatementImport.Run(_c, zaner, context => zaner.LoadFile(path), rolloverFutures);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void TwoExpiriesOfOneFutureLandOnTwoInstruments()
        {
            var account = Import("2001,Filled,ES,3,2021,B,1,3900.25,03/10/2021 10:15:00,03/19/2021\r\n" +
                "2002,Filled,ES,6,2021,B,1,3890.50,03/10/2021 10:20:00,06/18/2021\r\n");

            // The same ticker with two expiry dates must land on two instruments, each with its
            // own position.
            Assert.Equal(new DateTime?[] { new DateTime(2021, 3, 19), new DateTime(2021, 6, 18) },
                account.Trades.OrderBy(t => t.Date).Select(t => t.Instrument.ExpirationDate));
            Assert.Equal(2, account.Positions.Count());
        }

        [Fact]
        public void AnAccountThatRollsFuturesOverJoinsTheClosedContractToTheNextOne()
        {
            // A buy and a sell of the March contract close it at 11:00, and a June buy opens in
            // the same minute. With rollover on, the closed March trades and the June buy are
            // expected to form one FuturesRollover position of all three trades.
            var account = Import("3001,Filled,ES,3,2021,B,1,3900.25,03/10/2021 10:15:00,03/19/2021\r\n" +
                "3002,Filled,ES,3,2021,S,1,3905.00,03/10/2021 11:00:00,03/19/2021\r\n" +
                "3003,Filled,ES,6,2021,B,1,3895.00,03/10/2021 11:00:00,06/18/2021\r\n", true);

            var position = Assert.Single(account.Positions);
            Assert.Equal(Special.FuturesRollover, position.SpecialType);
            Assert.Equal(3, position.Trades.Count());
        }
    }
}
