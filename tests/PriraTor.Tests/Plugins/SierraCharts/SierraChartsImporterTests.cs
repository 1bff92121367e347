using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class SierraChartsImporterTests
    {
        // DoImport opens its own file dialog: the file goes to ParseFile, which DoImport calls for each chosen file.
        [Fact]
        public void ImportsFilledFuturesOrdersOfATradeActivityFile()
        {
            var file = "DateTime,Symbol,BuySell,OpenClose,FilledQuantity,FillPrice,OrderStatus\n" +
                "2015-11-02 09:30:00,[Sim]ESZ5-CME,Buy,Open,2,2075.25,Filled\n" +
                "2015-11-02 09:45:00,[Sim]ESZ5-CME,Sell,Open,1,2078.00,Canceled\n" +
                "2015-11-02 10:00:00,ESZ5-CME,Sell,Close,2,2080.50,Filled\n";

            var statement = Assert.Single(ImportTestContext.Parse<List<Statement>>(new SierraCharts.SierraChartsImporter(), "ParseFile", file, ".csv"));

            Assert.Collection(statement.Trades,
                open =>
                {
                    Assert.Equal("ESZ5", open.Ticker);
                    Assert.Equal("ES", open.UnderlyingSymbol);
                    Assert.Equal(InstrumentType.Future, open.Type);
                    Assert.Equal(50m, open.Multiplier);
                    Assert.Equal("CME", open.Exchange);
                    Assert.Equal(new DateTime(2015, 11, 2, 9, 30, 0), open.Date);
                    Assert.Equal(2m, open.Quantity);
                    Assert.Equal(2075.25m, open.OriginalPrice);
                    Assert.Equal(Statement.Trade.OpenClose.Open, open.OpenCloseIndicator);
                },
                close =>
                {
                    Assert.Equal("ESZ5", close.Ticker);
                    Assert.Equal(-2m, close.Quantity);
                    Assert.Equal(Statement.Trade.OpenClose.Close, close.OpenCloseIndicator);
                });
        }
    }
}
