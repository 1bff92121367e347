/*
 * Parses hand-built HTML statements with GFTForexParser directly, using a context from
 * PluginServices, and checks the account, period end, trades and deposits. After the account
 * table, the report tables come in a fixed sequence: an empty one, the trades, the cash movements
 * and one more empty one, followed by a rates table inside report-columns. The second test checks
 * that a trade whose symbol is not known is dropped while the rest of its table is still read.
 */
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class GFTForexImporterTests
    {
        private static string Row(params string[] cells) => "<tr>" + string.Concat(cells.Select(c => "<td>" + c + "</td>")) + "</tr>\n";

        /// <summary>
        /// Every report table starts with a Header row ahead of its data rows, so Report() with no
        /// arguments gives a table that holds only that header.
        /// </summary>
        private static string Report(params string[] rows) => "<div class=\"report-table\"><table>\n" + Row("Header") + string.Concat(rows) + "</table></div>\n";

        [Fact]
        public void ImportsOpeningAndClosingTradesAndDeposits()
        {
            var file = "<html>\n<body>\n<div id=\"page\">\n<div id=\"content\">\n" +
                "<table><tbody><tr><td><div>Account: 12345, USD</div><div>Period: 01/01/2021 (00:00) - 01/31/2021 (23:59)</div></td></tr></tbody></table>\n" +
                Report() +
                Report(
                    Row("01/05/2021 10:00", "T100", "", "Buy MSFT", "10 CR", "MSFT.OQ", "220.50", "", "1.00 DB", "10000.00 CR"),
                    Row("01/06/2021 15:00", "", "", "Sell MSFT", "10 DB", "MSFT.OQ", "225.00", "", "1.00 DB", "10043.00 CR")) +
                Report(Row("01/02/2021", "Deposit", "5000.00 CR")) +
                Report() +
                "<div class=\"report-columns\"><div></div><div></div><div><div></div><div><table>\n" + Row("Rates") + "</table></div></div></div>\n" +
                "</div>\n</div>\n</body>\n</html>";

            var statement = new GFTForex.GFTForexParser(new PluginServices().Context()).Parse(file);

            Assert.Equal("12345", statement.AccountID);
            Assert.Equal(new DateTime(2021, 1, 31), statement.EndDate);
            Assert.Collection(statement.Trades,
                open =>
                {
                    Assert.Equal("MSFT.OQ", open.Ticker);
                    // The ticker keeps the .OQ suffix, while the download symbol is expected
                    // without it.
                    Assert.Equal("MSFT", open.DownloadSymbol);
                    Assert.Equal(new DateTime(2021, 1, 5, 10, 0, 0), open.Date);
                    Assert.Equal(10m, open.Quantity);
                    Assert.Equal(220.50m, open.OriginalPrice);
                    Assert.Equal(-1m, open.CommissionInBaseCurrency);
                    Assert.Equal("T100_open", open.TransactionID);
                },
                close =>
                {
                    Assert.Equal(-10m, close.Quantity);
                    // The closing row has an empty ticket cell, yet it is expected as T100_close
                    // and linked to T100_open, so it takes the ticket of the buy before it.
                    Assert.Equal("T100_close", close.TransactionID);
                    Assert.Equal("T100_open", close.OpenTransactionID);
                });
            var deposit = Assert.Single(statement.CashTransactions);
            Assert.Equal(CashTransactionType.Deposit, deposit.TransactionType);
            Assert.Equal(5000m, deposit.Value);
        }

        [Fact]
        public void ATradeOfAnUnlistedSymbolIsSkippedAndTheRestImported()
        {
            var file = "<html>\n<body>\n<div id=\"page\">\n<div id=\"content\">\n" +
                "<table><tbody><tr><td><div>Account: 12345, USD</div><div>Period: 01/01/2021 (00:00) - 01/31/2021 (23:59)</div></td></tr></tbody></table>\n" +
                Report() +
                Report(
                    Row("01/04/2021 09:00", "T099", "", "Buy NOSUCH", "5 CR", "NOSUCH.OQ", "10.00", "", "1.00 DB", "9999.00 CR"),
                    Row("01/05/2021 10:00", "T100", "", "Buy MSFT", "10 CR", "MSFT.OQ", "220.50", "", "1.00 DB", "10000.00 CR")) +
                Report() + Report() +
                "<div class=\"report-columns\"><div></div><div></div><div><div></div><div><table>\n" + Row("Rates") + "</table></div></div></div>\n" +
                "</div>\n</div>\n</body>\n</html>";

            var statement = new GFTForex.GFTForexParser(new PluginServices().Context()).Parse(file);

            Assert.Equal("T100_open", Assert.Single(statement.Trades).TransactionID);
        }
    }
}
