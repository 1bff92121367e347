/*
 * Parses hand-built XML statements with BrimeTra's non-public ParseXml through
 * ImportTestContext.Parse, and checks how stock, future and option rows become trades. Row gives
 * every record the same trade date, commissions, currency and buy code, so only its arguments vary
 * between rows.
 */
using System;
using System.IO;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class BrimeTraTests
    {
        /// <summary>
        /// Every row carries CommissionGrossCalculated 1 and OtherCommission 0.5. Together they
        /// give the −1.5 expected as the stock's commission in base currency.
        /// </summary>
        private static string Row(string account, string symbol, string time, string description, string qty, string price, string net, string number) =>
            "<NewRow><AccountTypeDescription>" + account + "</AccountTypeDescription><CUSIPSymbol>" + symbol + "</CUSIPSymbol>" +
            "<TradeDate>03/15/2021</TradeDate><ExecutionTime>" + time + "</ExecutionTime><ShortDescription>" + description + "</ShortDescription>" +
            "<Quantity>" + qty + "</Quantity><Price>" + price + "</Price><CommissionGrossCalculated>1</CommissionGrossCalculated>" +
            "<OtherCommission>0.5</OtherCommission><CurrencyCode>USD</CurrencyCode><TradeNumber>" + number + "</TradeNumber>" +
            "<NetAmount>" + net + "</NetAmount><BuySellCode>B</BuySellCode></NewRow>";

        [Fact]
        public void ImportsStockAndFuturesRowsOfTheXmlFile()
        {
            var file = "<root>" +
                Row("Cash", "AAPL", "093000", "APPLE INC", "10", "120.5", "-1206.5", "T1") +
                Row("Futures", "ESH1", "1015", "E-MINI S&amp;P", "1", "3900", "-1.5", "T2") +
                "</root>";

            var statement = ImportTestContext.Parse<Statement>(new BrimeTra.BrimeTra(), "ParseXml", file, ".xml", File.OpenRead);

            Assert.Collection(statement.Trades,
                stock =>
                {
                    Assert.Equal("AAPL", stock.Ticker);
                    // ExecutionTime 093000 is read as hours, minutes and seconds. The future's
                    // four-digit 1015 gives 10:15, so both lengths are accepted.
                    Assert.Equal(new DateTime(2021, 3, 15, 9, 30, 0), stock.Date);
                    Assert.Equal(InstrumentType.Stock, stock.Type);
                    Assert.Equal(1m, stock.Multiplier);
                    Assert.Equal(-1.5m, stock.CommissionInBaseCurrency);
                    Assert.Equal("T1", stock.TransactionID);
                },
                future =>
                {
                    Assert.Equal(new DateTime(2021, 3, 15, 10, 15, 0), future.Date);
                    Assert.Equal(InstrumentType.Future, future.Type);
                    // The multiplier of a future comes from the embedded contract table.
                    Assert.Equal(50m, future.Multiplier);
                });
        }

        [Fact]
        public void OptionRowTakesItsCallOrPut()
        {
            // The option is recognised from its description alone: the date gives the expiry, C
            // gives the call type, and the number after @ gives the strike.
            var file = "<root>" + Row("Cash", "AAPL", "093000", "AAPL 2021 Mar 19 C @ 125", "1", "2.5", "-251.5", "T3") + "</root>";

            var statement = ImportTestContext.Parse<Statement>(new BrimeTra.BrimeTra(), "ParseXml", file, ".xml", File.OpenRead);

            var option = Assert.Single(statement.Trades);
            Assert.Equal(InstrumentType.Option, option.Type);
            Assert.Equal(OptionType.Call, option.OptionType);
            Assert.Equal(new DateTime(2021, 3, 19), option.ExpirationDate);
            Assert.Equal(125m, option.Strike);
        }
    }
}
