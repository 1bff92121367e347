/*
 * Builds three HTML reports in memory (a portfolio statement, a position report and a trade log)
 * and hands them as streams to Dukascopy.Importer.ParseStreams. The first test checks the equity,
 * deposit, swap, opening and closing trades and stop order that come out of them. The second
 * checks that a balance table followed by another table still yields the equity.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class DukascopyImporterTests
    {
        /// <summary>
        /// Plain cells are wrapped in &lt;td&gt;. A cell that already starts with &lt;td is kept as
        /// is, which lets a header carry colspan attributes.
        /// </summary>
        private static string Row(params string[] cells) => "<tr>" + string.Concat(cells.Select(c => c.StartsWith("<td") ? c : "<td>" + c + "</td>")) + "</tr>\n";

        /// <summary>
        /// Each report is a title in an h1 followed by one table, returned as a UTF-8 memory
        /// stream.
        /// </summary>
        private static Stream Page(string title, params string[] rows) =>
            new MemoryStream(Encoding.UTF8.GetBytes("<html><body><h1>" + title + "</h1><table>\n" + string.Concat(rows) + "</table></body></html>"));

        // The three saved reports DukasCopyFileImporter.DoImport recognises and hands to Importer.ParseStreams.
        [Fact]
        public void ImportsEquityDepositsClosedPositionsAndStopOrders()
        {
            var portfolio = Page("Portfolio statement",
                Row("Date", "Description", "<td colspan=\"2\">Balance Change</td>", "<td colspan=\"2\">Balance Change</td>", "<td colspan=\"2\">Balance</td>", "Comment"),
                Row("04.01.2021", "Day end", "", "", "", "", "10 000.00", "USD", ""),
                Row("", "Deposit via wire", "10 000.00", "USD", "10 000.00", "USD", "10 000.00", "USD", ""));
            var positions = Page("Position Report",
                Row("Position ID", "Instrument", "Amount", "Open Date", "Open Price", "Close Date", "Close Price", "Swaps", "Commission USD", "P/L", "Side", "Pips", "Comment"),
                Row("1001", "EUR/USD", "10 000", "05.01.2021 10:00:00", "1.2000", "06.01.2021 11:00:00", "1.2100", "-1.50\tUSD", "-2.00", "100.00", "BUY", "100", ""));
            var tradeLog = Page("Trade Log",
                Row("Date", "Time", "ID", "Side", "Trade", "Instrument", "Price", "Price", "State"),
                Row("05.01.2021", "10:00:05", "Order #2001 Position #1001", "BUY", "10 000", "EUR/USD", "SL 1.1900", "", "Done"),
                Row("05.01.2021", "10:00:06", "Order #2002 Position #9999", "BUY", "10 000", "EUR/USD", "SL 1.1800", "", "Done"));

            var services = new PluginServices();
            // The second stream argument is null and the last flag false; only the three reports
            // are supplied.
            var statement = new Dukascopy.Importer().ParseStreams(services.Context(), portfolio, null, positions, tradeLog, false);

            var equity = Assert.Single(statement.TotalEquity);
            Assert.Equal(new DateTime(2021, 1, 4), equity.Date);
            Assert.Equal(10000m, equity.Value);
            var deposit = Assert.Single(statement.CashTransactions, c => c.TransactionType == CashTransactionType.Deposit);
            Assert.Equal(10000m, deposit.Value);
            Assert.Equal(new DateTime(2021, 1, 4), deposit.Date);
            // The swap cell's −1.50 becomes a SwapInOut cash transaction of −1.5.
            var swap = Assert.Single(statement.CashTransactions, c => c.TransactionType == CashTransactionType.SwapInOut);
            Assert.Equal(-1.5m, swap.Value);
            Assert.Collection(statement.Trades,
                open =>
                {
                    Assert.Equal("EUR/USD", open.Ticker);
                    Assert.Equal(new DateTime(2021, 1, 5, 10, 0, 0), open.Date);
                    Assert.Equal(10000m, open.Quantity);
                    Assert.Equal(1.2m, open.OriginalPrice);
                    // The open trade's id is the position id with _OPEN appended. The closing
                    // trade refers back to it through OpenTransactionID and carries the opposite
                    // sign, −10000.
                    Assert.Equal("1001_OPEN", open.TransactionID);
                },
                close =>
                {
                    Assert.Equal(-10000m, close.Quantity);
                    Assert.Equal(1.21m, close.OriginalPrice);
                    Assert.Equal("1001_OPEN", close.OpenTransactionID);
                });
            // Only the order of a position in the positions report is kept.
            var stop = Assert.Single(statement.Orders);
            Assert.Equal(Statement.Order.OrdrType.Stop, stop.OrderType);
            // SL 1.1900 in the trade log gives a stop at 1.19, tied to 1001_OPEN.
            Assert.Equal(1.19m, stop.Price);
            Assert.Equal("1001_OPEN", stop.OpenTradeTransactionID);
        }

        [Fact]
        public void BalanceTableFollowedByAnotherTableStillGivesTheEquity()
        {
            // This page has no h1 title and a second table follows the balance table. The position
            // report below has only its header, and the trade log stream is null.
            var portfolio = new MemoryStream(Encoding.UTF8.GetBytes("<html><body><table>\n" +
                Row("Date", "Description", "<td colspan=\"2\">Balance Change</td>", "<td colspan=\"2\">Balance Change</td>", "<td colspan=\"2\">Balance</td>", "Comment") +
                Row("04.01.2021", "Day end", "", "", "", "", "10 000.00", "USD", "") +
                "</table><table>\n" + Row("Generated", "05.01.2021") + "</table></body></html>"));
            var positions = Page("Position Report", Row("Position ID", "Instrument", "Amount", "Open Date", "Open Price", "Close Date", "Close Price", "Swaps", "Commission USD", "P/L", "Side", "Pips", "Comment"));

            var statement = new Dukascopy.Importer().ParseStreams(new PluginServices().Context(), portfolio, null, positions, null, false);

            Assert.Equal(10000m, Assert.Single(statement.TotalEquity).Value);
        }
    }
}
