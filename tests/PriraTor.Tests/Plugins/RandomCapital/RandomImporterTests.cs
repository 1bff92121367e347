using System;
using System.Reflection;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class RandomImporterTests
    {
        // The broker's server is not rebuilt and its address is fixed, so the two replies are parsed
        // as the import does after the login: trades and instruments (FORG), then money movements (PFOR).
        [Fact]
        public void ParsesTradesInstrumentsAndMoneyMovementsOfTheReplies()
        {
            var importer = new RandomCapital.RandomImporter();
            importer.Initialize(new PluginServices().Context());
            var statement = new Statement();
            Invoke(importer, "ProcessFORG", statement,
                "<main><ep raz=\"10\" rkaz=\"OTP\" rnev=\"OTP Bank\" kontrszorzo=\"1\" categoryaz=\"1\" lejarat=\"NULL\" zaroar=\"10500\"/>" +
                "<forgpapir raz=\"10\">" +
                "<forgalomelement raz=\"10\" ve=\"0\" jut=\"12.5\" arf=\"10000\" db=\"100\" kotido=\"20210310093000\" mgbsz=\"T1\"/>" +
                "<forgalomelement raz=\"10\" ve=\"1\" jut=\"10\" arf=\"10600\" db=\"50\" kotido=\"20210311100000\" mgbsz=\"T2\"/>" +
                "</forgpapir></main>");
            Invoke(importer, "ProcessPFOR", statement,
                "<main><penzforgelement fizdate=\"20210301\" tip=\"1\" rizsa=\"osztalek OTP\" ossz=\"1500.5\"/>" +
                "<penzforgelement fizdate=\"20210302\" tip=\"1\" rizsa=\"utalas\" ossz=\"100000\"/>" +
                "<penzforgelement fizdate=\"20210303\" tip=\"7\" rizsa=\"zarolas\" ossz=\"1\"/></main>");

            Assert.Equal(2, statement.Trades.Count);
            var buy = statement.Trades[0];
            Assert.Equal("OTP", buy.Ticker);
            Assert.Equal(new DateTime(2021, 3, 10, 9, 30, 0), buy.Date);
            Assert.Equal(100m, buy.Quantity);
            Assert.Equal(10000m, buy.OriginalPrice);
            Assert.Equal("HUF", buy.Currency);
            Assert.Equal(-50m, statement.Trades[1].Quantity);
            Assert.Equal(10500m, Assert.Single(statement.InstrumentPrices).Close);
            // Type 1 splits into dividends and transfers by the description; other types are skipped.
            Assert.Collection(statement.CashTransactions,
                c => { Assert.Equal(CashTransactionType.Dividend, c.TransactionType); Assert.Equal(1500.5m, c.Value); },
                c => Assert.Equal(CashTransactionType.Deposits_Withdrawals, c.TransactionType));
        }

        private static void Invoke(object importer, string method, Statement statement, string xml)
        {
            importer.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(importer, new object[] { statement, xml });
        }
    }
}
