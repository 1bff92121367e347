/*
 * Runs CSVImporter's non-public ParseFile on text files that open with a marker row. It then
 * checks that the later rows are sorted into trades, cash transactions and equity values by their
 * field count.
 */
using System;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class CSVImporterTests
    {
        [Fact]
        public void ImportsTradesCashAndEquityRowsByTheirFieldCount()
        {
            // After the marker row, the trade row has 17 fields, the cash row 6 and the equity row
            // 2.
            var file =
                "4日期三4,marker row,,,,,,,,,,,,,,,\r\n" +
                "R1,2024-01-02 10:00,600000,PF Bank,100,10.5,5,gp,,CNY,,,,,,,a;b\r\n" +
                "2024-01-03,1000,转入,Deposit,CNY,\r\n" +
                "2024-01-04,5000\r\n";

            var statement = ImportTestContext.Parse<Statement>(new CSVImporter.CSVImporter(), "ParseFile", file, ".csv");

            var trade = Assert.Single(statement.Trades);
            Assert.Equal("600000", trade.Ticker);
            Assert.Equal(new DateTime(2024, 1, 2, 10, 0, 0), trade.Date);
            Assert.Equal(InstrumentType.Stock, trade.Type);
            Assert.Equal("CNY", trade.Currency);
            Assert.Equal(5m, trade.CommissionInBaseCurrency);
            // The last trade field, a;b, is split on ';' into tags.
            Assert.Equal(new[] { "a", "b" }, trade.Tags);
            var cash = Assert.Single(statement.CashTransactions);
            // The cash row's third field decides the type INCREASE, and its second field gives the
            // value 1000.
            Assert.Equal(CashTransactionType.INCREASE, cash.TransactionType);
            Assert.Equal(1000m, cash.Value);
            Assert.Equal(5000m, Assert.Single(statement.TotalEquity).Value);
        }

        [Fact]
        public void CashRowKeepsItsRateBesideItsCurrency()
        {
            var file =
                "4日期三4,marker row,,,,,,,,,,,,,,,\r\n" +
                "2024-01-03,1000,转入,Deposit,USD,7.1\r\n";

            var statement = ImportTestContext.Parse<Statement>(new CSVImporter.CSVImporter(), "ParseFile", file, ".csv");

            var cash = Assert.Single(statement.CashTransactions);
            Assert.Equal("USD", cash.Currency);
            // A sixth cash field is read as the conversion rate, while the currency stays the
            // fifth field's USD.
            Assert.Equal(7.1m, cash.ConversionRate);
        }
    }
}
