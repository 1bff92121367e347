/*
 * Unit tests of the two Interactive Brokers statement readers on inline input. The Flex XML reader
 * gets hand-built activity statements, and the trade-log importer gets single pipe-separated lines
 * through ParseLine. No journal is involved: each test builds a fresh PluginServices and inspects
 * the Statement objects returned or filled.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using InteractiveBrokers;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class InteractiveBrokersTests
    {
        /// <summary>
        /// A one-account Flex activity statement with one stock trade, one dividend and one equity
        /// summary row. The other sections are present but empty, which the reader needs, as the
        /// refusal test below shows.
        /// </summary>
        private const string Flex =
            "<FlexQueryResponse queryName=\"Activity\" type=\"AF\"><FlexStatements count=\"1\">\n" +
            "<FlexStatement accountId=\"U1234567\" fromDate=\"20210301\" toDate=\"20210331\">\n" +
            "<AccountInformation accountId=\"U1234567\" currency=\"USD\" />\n" +
            "<EquitySummaryInBase><EquitySummaryByReportDateInBase reportDate=\"20210331\" total=\"10500.25\" /></EquitySummaryInBase>\n" +
            "<Trades><Trade accountId=\"U1234567\" assetCategory=\"STK\" symbol=\"MSFT\" description=\"MICROSOFT CORP\" conid=\"272093\" currency=\"USD\" " +
            "tradeID=\"111\" tradeDate=\"20210302\" tradeTime=\"153000\" quantity=\"10\" tradePrice=\"230.5\" multiplier=\"1\" exchange=\"NASDAQ\" " +
            "ibCommission=\"-1\" ibCommissionCurrency=\"USD\" notes=\"\" openCloseIndicator=\"O\" closePrice=\"\" levelOfDetail=\"EXECUTION\" /></Trades>\n" +
            "<OpenPositions />\n" +
            "<CashTransactions><CashTransaction dateTime=\"20210315\" currency=\"USD\" description=\"MSFT CASH DIVIDEND\" type=\"Dividends\" amount=\"5.6\" tradeID=\"\" /></CashTransactions>\n" +
            "<PriorPeriodPositions />\n" +
            "</FlexStatement></FlexStatements></FlexQueryResponse>";

        [Fact]
        public void FlexActivityStatementGivesAccountTradeDividendAndEquity()
        {
            var services = new PluginServices();
            // The raw bytes go through IBStream.ConvertToMemoryStream before the longer Read
            // overload, unlike the refusal test, which hands the bare stream to the short
            // overload.
            var stream = IBStream.ConvertToMemoryStream(new MemoryStream(Encoding.ASCII.GetBytes(Flex)));

            var statement = Assert.Single(new InteractiveBrokersXMLReader(services.Context()).Read(stream, true, services, false, "", false, false));

            Assert.Equal("U1234567", statement.AccountID);
            Assert.Equal("USD", statement.BaseCurrency);
            var trade = Assert.Single(statement.Trades);
            Assert.Equal("MSFT", trade.Ticker);
            // tradeDate 20210302 and tradeTime 153000 combine into 2021-03-02 15:30:00.
            Assert.Equal(new DateTime(2021, 3, 2, 15, 30, 0), trade.Date);
            Assert.Equal(10m, trade.Quantity);
            Assert.Equal(230.5m, trade.OriginalPrice);
            // ibCommission −1 comes through unchanged, sign kept, as CommissionInBaseCurrency;
            // commission and account currency are both USD here.
            Assert.Equal(-1m, trade.CommissionInBaseCurrency);
            Assert.Equal("111", trade.TransactionID);
            var dividend = Assert.Single(statement.CashTransactions);
            // The Flex type "Dividends" maps to CashTransactionType.Dividend.
            Assert.Equal(CashTransactionType.Dividend, dividend.TransactionType);
            Assert.Equal(5.6m, dividend.Value);
            Assert.Equal(10500.25m, Assert.Single(statement.TotalEquity).Value);
        }

        [Fact]
        public void CancelledTradeLeavesAnEarlierAccountOfAFlexFile()
        {
            // Local builders. Trade emits one MSFT Trade element, varying account, id, quantity
            // and extra attributes. Account wraps trades in a FlexStatement whose other sections
            // are all present but empty.
            string Trade(string account, string id, string qty, string extra) =>
                "<Trade accountId=\"" + account + "\" assetCategory=\"STK\" symbol=\"MSFT\" description=\"MICROSOFT CORP\" conid=\"272093\" currency=\"USD\" " +
                "tradeID=\"" + id + "\" tradeDate=\"20210302\" tradeTime=\"153000\" quantity=\"" + qty + "\" tradePrice=\"230.5\" multiplier=\"1\" exchange=\"NASDAQ\" " +
                "ibCommission=\"-1\" ibCommissionCurrency=\"USD\" notes=\"\" openCloseIndicator=\"O\" closePrice=\"\" levelOfDetail=\"EXECUTION\" " + extra + "/>";
            string Account(string account, string trades) =>
                "<FlexStatement accountId=\"" + account + "\" fromDate=\"20210301\" toDate=\"20210331\"><AccountInformation accountId=\"" + account + "\" currency=\"USD\" />" +
                "<EquitySummaryInBase /><Trades>" + trades + "</Trades><OpenPositions /><CashTransactions /><PriorPeriodPositions /></FlexStatement>";
            var flex = "<FlexQueryResponse queryName=\"Activity\" type=\"AF\"><FlexStatements count=\"2\">" +
                Account("U1", Trade("U1", "111", "10", "") + Trade("U1", "112", "-10", "transactionType=\"TradeCancel\" origTradeID=\"111\" ")) +
                Account("U2", Trade("U2", "211", "5", "")) + "</FlexStatements></FlexQueryResponse>";
            var services = new PluginServices();
            var stream = IBStream.ConvertToMemoryStream(new MemoryStream(Encoding.ASCII.GetBytes(flex)));

            var statements = new InteractiveBrokersXMLReader(services.Context()).Read(stream, true, services, false, "", false, false);

            // The cancel removes both the original and itself from U1, leaving it with no trades.
            // U2 keeps its trade, and the accounts stay in file order.
            Assert.Equal(new[] { "U1", "U2" }, statements.Select(s => s.AccountID));
            Assert.Empty(statements[0].Trades);
            Assert.Equal("211", Assert.Single(statements[1].Trades).TransactionID);
        }

        [Fact]
        public void FlexStatementWithoutItsSectionsIsRefused()
        {
            var services = new PluginServices();
            // A FlexStatement with none of its sections, as a self-closing element.
            var stream = new MemoryStream(Encoding.ASCII.GetBytes("<FlexQueryResponse type=\"AF\"><FlexStatement accountId=\"U1\" fromDate=\"20210301\" toDate=\"20210331\" /></FlexQueryResponse>"));

            var error = Assert.Throws<PriraTor.Plugin.Import.ImportException>(() => new InteractiveBrokersXMLReader(services.Context()).Read(stream, services));

            // The refusal message names the missing Trades section.
            Assert.Contains("Trades", error.Message);
        }

        [Fact]
        public void TradeLogFileGivesAccountAndTradesAndReportsUnknownRows()
        {
            var plugin = new InteractiveBrokersTradelogImporter();
            var services = new PluginServices();
            ((PriraTor.Plugin.Import.IImportPlugin)plugin).Initialize(services.Context());
            var statement = new Statement();

            // The ACT_INF line sets the statement's account id from its second field.
            plugin.ParseLine("ACT_INF|U7654321|Test Account|Individual", statement);
            // In this STK_TRD line, 20210302 and 10:15:30 give the trade date, 100 the quantity,
            // 120.50 the price and −1.00 the commission.
            plugin.ParseLine("STK_TRD|U7654321|AAPL|APPLE INC|NASDAQ|BUY|LMT|20210302|10:15:30|USD|100|1|120.50|-12050.00|-1.00|1.0", statement);

            Assert.Equal("U7654321", statement.AccountID);
            var trade = Assert.Single(statement.Trades);
            Assert.Equal("AAPL", trade.Ticker);
            Assert.Equal(new DateTime(2021, 3, 2, 10, 15, 30), trade.Date);
            Assert.Equal(100m, trade.Quantity);
            Assert.Equal(120.50m, trade.OriginalPrice);
            Assert.Equal(-1.00m, trade.CommissionInBaseCurrency);
            Assert.Equal("USD", trade.Currency);
            // Only a non-empty TransactionID is required; the test does not fix its value.
            Assert.False(string.IsNullOrEmpty(trade.TransactionID));
            // A BOND_TRD line is not handled: it raises IBException instead of being skipped.
            Assert.Throws<IBException>(() => plugin.ParseLine("BOND_TRD|U7654321|BUY|X|X|X|LMT|20210302|10:15:30|USD|1|1|0|1|1|1.0", statement));
        }

        [Fact]
        public void OptionWithDayInItsDateTokenExpiresOnThatDay()
        {
            var plugin = new InteractiveBrokersTradelogImporter();
            var services = new PluginServices();
            ((PriraTor.Plugin.Import.IImportPlugin)plugin).Initialize(services.Context());
            var statement = new Statement();

            // The description's date token 19MAR21 is read as 19 March 2021 for the expiry, and
            // 125 as the strike.
            plugin.ParseLine("OPT_TRD|U7654321|AAPL|AAPL 19MAR21 125 C|CBOE|BUY|LMT|20210302|10:15:30|USD|1|100|2.50|-250.00|-1.00|1.0", statement);

            var option = Assert.Single(statement.Trades);
            Assert.Equal(new DateTime(2021, 3, 19), option.ExpirationDate);
            Assert.Equal(125m, option.Strike);
        }
    }
}
