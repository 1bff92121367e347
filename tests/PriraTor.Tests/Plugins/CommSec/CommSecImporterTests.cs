/*
 * Runs the CommSec importer's full import through ImportTestContext.Import on CSV text. It checks
 * the trades, dates and last-price rows of the statement that comes back.
 */
using System;
using PriraTor.Plugin.Import;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class CommSecImporterTests
    {
        [Fact]
        public void ImportsBuysSellsAndLastPrices()
        {
            var file =
                "Narration,Date,Type,Code,Units,Cost,Brokerage,Amount,Price,Ref\r\n" +
                "CBAU,02/11/2016,BUY,CBA,100,75.00,19.95,7519.95,75.20,1410422\r\n" +
                "CBAU,03/11/2016,SELL,CBA,40,80.00,19.95,3180.05,80.00,1410423\r\n" +
                "CGF,20 Dec,672,AUD,6.72,0,0,0\r\n";

            // Exactly one statement is expected. Its base currency is AUD, though the trade rows
            // name no currency.
            var statement = Assert.Single(ImportTestContext.Import(new CommSec.CommSecImporter(), file, ".csv"));

            Assert.Equal("AUD", statement.BaseCurrency);
            Assert.Collection(statement.Trades,
                buy =>
                {
                    // Codes get the .AX suffix: CBA here, and CGF in the price row.
                    Assert.Equal("CBA.AX", buy.Ticker);
                    Assert.Equal(new DateTime(2016, 11, 2), buy.Date);
                    Assert.Equal(100m, buy.Quantity);
                    Assert.Equal(75.00m, buy.OriginalPrice);
                    Assert.Equal(19.95m, buy.CommissionInBaseCurrency);
                },
                sell => Assert.Equal(-40m, sell.Quantity));
            var price = Assert.Single(statement.InstrumentPrices);
            Assert.Equal("CGF.AX", price.Ticker);
            Assert.Equal(6.72m, price.Close);
        }

        [Fact]
        public void TradeDatedWithOneDigitDayIsImported()
        {
            // A file with no header row and a one-digit day: 2/11/2016 is still read day first, as
            // 2 November.
            var file = "CBAU,2/11/2016,BUY,CBA,100,75.00,19.95,7519.95,75.20,1410422\r\n";

            var statement = Assert.Single(ImportTestContext.Import(new CommSec.CommSecImporter(), file, ".csv"));

            Assert.Equal(new DateTime(2016, 11, 2), Assert.Single(statement.Trades).Date);
        }
    }
}
