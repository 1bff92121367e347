/*
 * Feeds small CSV texts to the Scotia iTrade importer's LoadFile through ImportTestContext.Parse
 * and checks the resulting statement. The rows cover an ordinary buy, a JOURNAL transfer that must
 * yield nothing, an INTEREST row that becomes a cash expense, and an option whose expiry falls on
 * its trade day.
 */
using System;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class ScotiaITradeImporterTests
    {
        [Fact]
        public void ImportsTradesAndInterestAndSkipsJournalRows()
        {
            // The JOURNAL and INTEREST rows have no symbol and zero quantity, so only the RY row
            // is a trade.
            var file =
                "Transaction Date,Settlement Date,Quantity,Description,Symbol,Price,Net Amount\r\n" +
                "01/15/2021,01/19/2021,100,ROYAL BANK,RY,95.50,-9559.95\r\n" +
                "01/20/2021,01/20/2021,0,TRANSFER,,JOURNAL,100.00\r\n" +
                "01/31/2021,01/31/2021,0,INTEREST PAID,,INTEREST,-2.50\r\n";

            var statement = ImportTestContext.Parse<Statement>(new ScotiaITrade.ScotiaITradeImporter(), "LoadFile", file, ".csv");

            var trade = Assert.Single(statement.Trades);
            Assert.Equal("RY", trade.Ticker);
            // The trade time is set to 11:00 on the transaction day, not midnight.
            Assert.Equal(new DateTime(2021, 1, 15, 11, 0, 0), trade.Date);
            Assert.Equal(100m, trade.Quantity);
            // 100 times 95.50 is 9550.00, and the net amount of -9559.95 goes 9.95 beyond it, so
            // the next check expects a commission of -9.95.
            Assert.Equal(95.50m, trade.OriginalPrice);
            // The fee is the gap between the net amount and quantity times price.
            Assert.Equal(-9.95m, trade.CommissionInBaseCurrency);
            var interest = Assert.Single(statement.CashTransactions);
            Assert.Equal(CashTransactionType.OtherExpense, interest.TransactionType);
            Assert.Equal(-2.50m, interest.Value);
        }

        [Fact]
        public void OptionTradedOnItsExpiryFridayKeepsThatExpiry()
        {
            var file =
                "Transaction Date,Settlement Date,Quantity,Description,Symbol,Price,Net Amount\r\n" +
                "03/19/2021,03/22/2021,1,CALL ROYAL BANK MAR 95 ****,RY,1.00,-109.95\r\n";

            var statement = ImportTestContext.Parse<Statement>(new ScotiaITrade.ScotiaITradeImporter(), "LoadFile", file, ".csv");

            var option = Assert.Single(statement.Trades);
            Assert.Equal(OptionType.Call, option.OptionType);
            // The expiry is the trade date itself, with no time part.
            Assert.Equal(new DateTime(2021, 3, 19), option.ExpirationDate);
        }
    }
}
