/*
 * Checks the ThinkOrSwim importers by building small statement CSV text from sections, writing it
 * to a temporary file and reading it back under the en-US culture. The ThinkOrSwimImporter and
 * TOSForTDAImporter tests go through Import, which hands the file name and a language setting to
 * the importer through PluginServices and calls DoImport. The new-layout tests call
 * TOSImporter.ParseFile directly on a path from Write. Each test restores the thread culture and
 * deletes its file in a finally block, so a failed assertion leaves neither behind. The shared
 * Title, TradeHistory and Summary sections supply the account, the AAPL fill and the closing
 * equity.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class ThinkOrSwimTests
    {
        /// <summary>
        /// The account ID and the period end, 3/31/21, come from this line, and the equity tests
        /// expect their total on that end date.
        /// </summary>
        private const string Title = "Account Statement for 12345ABC (Individual) since 3/1/21 through 3/31/21\r\n\r\n";
        /// <summary>
        /// One stock fill, order 1234567 at 10:15:30 on 3/2/21, whose time and order ID match the
        /// TRD cash rows the tests add; it ends with an empty line, as each section here does.
        /// </summary>
        private const string TradeHistory = "Account Trade History\r\n" +
            ",Exec Time,Spread,Side,Qty,Pos Effect,Symbol,Exp,Strike,Type,Price,Net Price,Order Type,Order ID\r\n" +
            ",3/2/21 10:15:30,STOCK,BUY,+100,TO OPEN,AAPL,,,STOCK,120.50,120.50,LMT,1234567\r\n\r\n";
        /// <summary>
        /// The quoted total carries a dollar sign and a thousands comma, and the tests expect it
        /// read as 10500.
        /// </summary>
        private const string Summary = "Account Summary\r\nNet Liquidating Value,\"$10,500.00\"\r\n";

        [Fact]
        public void ThinkOrSwimFileGivesTradesWithTheirCashRowCommissionFeesAndEquity()
        {
            // The TRD row's commission is fees plus commissions: -0.05 + -6.95 = -7.00. The
            // balance follows from it: 10,000.00 - 12,050.00 - 7.00 = -2,057.00, and the ADR FEE
            // row then takes 1.50 more, down to -2,058.50. In this layout the REF # is written as
            // ="1234567".
            var statement = Import(new ThinkOrSwim.ThinkOrSwimImporter(), "TOS_Language",
                "Cash Balance\r\nDATE,TIME,TYPE,REF #,DESCRIPTION,FEES,COMMISSIONS,AMOUNT,BALANCE\r\n" +
                "3/1/21,09:00:00,BAL,,Cash balance at the start of business day,,,,\"10,000.00\"\r\n" +
                "3/2/21,10:15:30,TRD,=\"1234567\",BOT +100 AAPL @120.50,-0.05,-6.95,\"-12,050.00\",\"-2,057.00\"\r\n" +
                "3/3/21,00:00:00,FND,,ADR FEE,,,-1.50,\"-2,058.50\"\r\n\r\n");

            Assert.Equal("12345ABC", statement.AccountID);
            var trade = Assert.Single(statement.Trades);
            Assert.Equal("AAPL", trade.Ticker);
            Assert.Equal(new DateTime(2021, 3, 2, 10, 15, 30), trade.Date);
            Assert.Equal(100m, trade.Quantity);
            Assert.Equal(120.50m, trade.OriginalPrice);
            Assert.Equal(-7.00m, trade.CommissionInBaseCurrency);
            // Only the FND row is expected as a cash transaction; the TRD row feeds the trade's
            // commission instead.
            var fee = Assert.Single(statement.CashTransactions);
            Assert.Equal(CashTransactionType.Fee, fee.TransactionType);
            Assert.Equal(-1.50m, fee.Value);
            var equity = Assert.Single(statement.TotalEquity);
            // The equity is dated by the title's period end, not by any row date.
            Assert.Equal(new DateTime(2021, 3, 31), equity.Date);
            Assert.Equal(10500m, equity.Value);
        }

        [Fact]
        public void TdaFileReadsCashRowsWithoutFeeColumns()
        {
            // This layout has a single COMMISSIONS column and no FEES, so the expected commission
            // is -6.95 alone. The REF # is empty, yet the row shares the fill's time, 10:15:30.
            var statement = Import(new ThinkOrSwim.TOSForTDAImporter(), "TDA_Language",
                "Cash Balance\r\nDATE,TIME,TYPE,REF #,DESCRIPTION,COMMISSIONS,AMOUNT,BALANCE\r\n" +
                "3/2/21,10:15:30,TRD,,BOT +100 AAPL @120.50,-6.95,\"-12,050.00\",\"-2,050.00\"\r\n\r\n");

            var trade = Assert.Single(statement.Trades);
            Assert.Equal(100m, trade.Quantity);
            Assert.Equal(-6.95m, trade.CommissionInBaseCurrency);
        }

        [Fact]
        public void OrderHistoryStopOrderBecomesAStatementOrder()
        {
            // The order section has two leading empty columns and an unnamed column between PRICE
            // and TIF that holds the order type; STP there is expected to give a Stop order at
            // 115.00.
            var statement = Import(new ThinkOrSwim.ThinkOrSwimImporter(), "TOS_Language",
                "Account Order History\r\n,,Time Placed,Spread,Side,Qty,Pos Effect,Symbol,Exp,Strike,Type,PRICE,,TIF,Status\r\n" +
                ",,3/2/21 10:16:00,STOCK,SELL,-100,TO CLOSE,AAPL,,,STOCK,115.00,STP,GTC,WORKING\r\n\r\n");

            var order = Assert.Single(statement.Orders);
            Assert.Equal("AAPL", order.Ticker);
            Assert.Equal(Statement.Order.OrdrType.Stop, order.OrderType);
            Assert.Equal(115.00m, order.Price);
        }

        [Fact]
        public void FuturesExpiriesFollowTheContractTableRule()
        {
            // Each Exp value gives the contract month and a two-digit year, MAR 12 and MAR 09, and
            // the two expected expiries follow different rules for NG and ES.
            var statement = Import(new ThinkOrSwim.ThinkOrSwimImporter(), "TOS_Language",
                "Account Trade History\r\n,Exec Time,Spread,Side,Qty,Pos Effect,Symbol,Exp,Strike,Type,Price,Net Price,Order Type,Order ID\r\n" +
                ",3/2/21 11:00:00,SINGLE,BUY,+1,TO OPEN,/NGH2,MAR 12,,FUTURE,2.50,2.50,MKT,1234570\r\n" +
                ",3/2/21 11:05:00,SINGLE,BUY,+1,TO OPEN,/ESH9,MAR 09,,FUTURE,750.00,750.00,MKT,1234571\r\n\r\n");

            // Four weekdays back from the end of February 2012 (a leap year), and the third Friday of March 2009.
            Assert.Equal(new DateTime(2012, 2, 24), statement.Trades.Single(t => t.Ticker == "/NGH2").ExpirationDate);
            // March 2009 starts on a Sunday, so its Fridays fall on the 6th, 13th and 20th.
            Assert.Equal(new DateTime(2009, 3, 20), statement.Trades.Single(t => t.Ticker == "/ESH9").ExpirationDate);
        }

        [Fact]
        public void NewThinkOrSwimFileMatchesCashRowsByOrderId()
        {
            var services = new PluginServices();
            // The new layout has four-digit years, a plain REF # equal to the fill's order ID, and
            // Misc Fees and Commissions & Fees columns. A second fill, a two-contract /ESH1 sale,
            // is spliced into the trade history by trimming the section's trailing empty lines and
            // appending a row.
            var path = Write(Title +
                "Cash Balance\r\nDATE,TIME,TYPE,REF #,DESCRIPTION,Misc Fees,Commissions & Fees,AMOUNT,BALANCE\r\n" +
                "3/2/2021,10:15:30,TRD,1234567,BOT +100 AAPL @120.50,-0.05,-6.95,\"-12,050.00\",\"-2,057.00\"\r\n" +
                "3/3/2021,00:00:00,FND,,ADR FEE,,,-1.50,\"-2,058.50\"\r\n\r\n" + TradeHistory.TrimEnd() +
                "\r\n,3/4/21 11:00:00,SINGLE,SELL,-2,TO OPEN,/ESH1,MAR 11,,FUTURE,3900.25,3900.25,MKT,1234568\r\n\r\n" + Summary);
            // ParseFile is called directly here, so the test sets and restores the culture itself,
            // as Import does.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var importer = new ThinkOrSwim.TOSImporter();
                importer.Initialize(services.Context());
                var statement = importer.ParseFile(path);

                Assert.Equal("12345ABC", statement.AccountName);
                Assert.Equal(2, statement.Trades.Count);
                var trade = statement.Trades[0];
                Assert.Equal("AAPL", trade.Instrument.Ticker);
                Assert.Equal(100m, trade.Quantity);
                Assert.Equal(-7.00m, trade.CommissionInBaseCurrency);
                // The TransactionID is the order ID that both the cash row and the fill carry.
                Assert.Equal("1234567", trade.TransactionID);
                // A futures row takes multiplier and expiry from the SDK's contract table.
                var future = statement.Trades[1].Instrument;
                Assert.Equal(InstrumentType.Future, future.Type);
                Assert.Equal(50m, future.Multiplier);
                // March 2011 starts on a Tuesday, so its third Friday is the 18th.
                Assert.Equal(new DateTime(2011, 3, 18), future.ExpirationDate);
                Assert.Equal(-1.50m, Assert.Single(statement.CashTransactions).Value);
                Assert.Equal(10500m, Assert.Single(statement.TotalEquity).Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void NewThinkOrSwimFileChargesOneCashRowOfAMinuteToOneTradeOnly()
        {
            // The only cash row has REF # 999, which matches neither fill's order ID. It books BOT
            // +200 at 120.50 (-24,100.00) for two 100-share fills that lie 20 seconds apart.
            var path = Write(Title +
                "Cash Balance\r\nDATE,TIME,TYPE,REF #,DESCRIPTION,Misc Fees,Commissions & Fees,AMOUNT,BALANCE\r\n" +
                "3/2/2021,10:15:30,TRD,999,BOT +200 AAPL @120.50,-0.05,-6.95,\"-24,100.00\",\"-14,107.00\"\r\n\r\n" + TradeHistory.TrimEnd() +
                "\r\n,3/2/21 10:15:50,STOCK,BUY,+100,TO OPEN,AAPL,,,STOCK,120.50,120.50,LMT,1234600\r\n\r\n" + Summary);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var importer = new ThinkOrSwim.TOSImporter();
                importer.Initialize(new PluginServices().Context());
                var statement = importer.ParseFile(path);

                // The first fill takes the whole -7.00, and the second, within the same minute,
                // gets 0 rather than a second copy of the charge.
                Assert.Equal(new[] { -7.00m, 0m }, statement.Trades.Select(t => t.CommissionInBaseCurrency));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        /// <summary>
        /// Builds a complete file around the given cash section, so each test states only what
        /// differs. Before Initialize runs, the language value is stored under the key the test
        /// passes, TOS_Language or TDA_Language. DoImport with ImportButton.First must yield
        /// exactly one statement, which Assert.Single returns.
        /// </summary>
        private static Statement Import(IImportPlugin importer, string languageKey, string cashBalance)
        {
            var services = new PluginServices();
            services.AddData(languageKey, "en-US");
            services.FileName = Write(Title + cashBalance + TradeHistory + Summary);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                importer.Initialize(services.Context());
                return Assert.Single(importer.DoImport(services.Context(), ImportButton.First));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(services.FileName);
            }
        }

        private static string Write(string text)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets its own file
            // name.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, text);
            return path;
        }
    }
}
