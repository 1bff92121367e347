using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class QuestradeImporterTests : IDisposable
    {
        // A local stand-in of the broker's REST server; the plugin reaches it through its stored API server address.
        private readonly HttpListener _Server = new HttpListener();
        private readonly Dictionary<string, string> _Replies = new Dictionary<string, string>();
        private readonly List<string> _Asked = new List<string>();
        private readonly PluginServices _Services = new PluginServices();

        public QuestradeImporterTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _Server.Prefixes.Add($"http://127.0.0.1:{port}/");
            _Server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            _Services.AddData("Questrade_Server_Address", $"http://127.0.0.1:{port}/");
            _Services.AddData("Questrade_Access_Token", "token1");
            _Services.AddData("Questrade_Bearer", "Bearer");
            _Replies["/v1/symbols/8049"] = "{\"symbols\":[{\"symbol\":\"AAPL\",\"symbolId\":8049,\"description\":\"Apple Inc.\",\"securityType\":\"Stock\",\"listingExchange\":\"NASDAQ\",\"currency\":\"USD\",\"tradeUnit\":1,\"optionContractDeliverables\":{\"underlyings\":[]}}]}";
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    var context = _Server.GetContext();
                    lock (_Asked) _Asked.Add(context.Request.Url.PathAndQuery + " " + context.Request.Headers["Authorization"]);
                    var found = _Replies.TryGetValue(context.Request.Url.AbsolutePath, out var reply);
                    context.Response.StatusCode = found ? 200 : 404;
                    var body = Encoding.UTF8.GetBytes(found ? reply : "{\"code\":1001,\"message\":\"Not found\"}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        }

        public void Dispose() => _Server.Close();

        [Fact]
        public void ImportsTheExecutionsOfEachAccountMarkedForImport()
        {
            _Services.AddData("Questrade_Account_View_JSON", "[{\"Number\":26598145,\"IsPrimary\":true,\"Import\":true},{\"Number\":1,\"Import\":false}]");
            _Replies["/v1/accounts/26598145/executions"] = "{\"executions\":[{\"symbol\":\"AAPL\",\"symbolId\":8049,\"quantity\":10,\"side\":\"Sell\",\"price\":120.25,\"id\":53817310,\"orderId\":177106005," +
                "\"timestamp\":\"2021-03-01T10:38:29.000000-05:00\",\"commission\":4.95,\"executionFee\":0.01,\"secFee\":0.02,\"canadianExecutionFee\":0.0035}]}";
            var importer = new Questrade.QuestradeImporter();
            importer.Initialize(_Services.Context());

            var statement = Assert.Single(importer.DoImport(_Services.Context(), ImportButton.First));

            Assert.Equal("26598145", statement.AccountID);
            Assert.True(statement.PrimaryAccount);
            var trade = Assert.Single(statement.Trades);
            Assert.Equal("AAPL", trade.Ticker);
            Assert.Equal(-10m, trade.Quantity);
            Assert.Equal(120.25m, trade.OriginalPrice);
            Assert.Equal(4.9835m, trade.CommissionInBaseCurrency);
            Assert.Equal("177106005", trade.TransactionID);
            Assert.Contains(_Asked, a => a.StartsWith("/v1/accounts/26598145/executions?startTime=2000-01-01T00") && a.EndsWith(" Bearer token1"));
        }

        [Fact]
        public void DownloadsCandlesOfTheSearchedSymbol()
        {
            _Replies["/v1/symbols/search"] = "{\"symbols\":[{\"symbol\":\"AAPL.TO\",\"symbolId\":1},{\"symbol\":\"AAPL\",\"symbolId\":8049}]}";
            _Replies["/v1/markets/candles/8049"] = "{\"candles\":[{\"start\":\"2021-03-01T00:00:00.000000-05:00\",\"end\":\"2021-03-02T00:00:00.000000-05:00\",\"low\":118,\"high\":122,\"open\":119,\"close\":121.5,\"volume\":1000}," +
                "{\"start\":\"2021-03-02T00:00:00.000000-05:00\",\"end\":\"2021-03-03T00:00:00.000000-05:00\",\"low\":120,\"high\":124,\"open\":121.5,\"close\":123,\"volume\":2000}]}";
            var feed = new Questrade.QuestradeImporter();
            feed.Initialize(_Services.Context(), _Services);

            _Services.DownloadElements.OnNext(new DownloadCommand { Instrument = new Instrument { ID = 5, Ticker = "AAPL" }, StartDate = new DateTime(2021, 3, 1), EndDate = new DateTime(2021, 3, 3), BarSize = BarSize.OneDay });

            Assert.Equal(2, _Services.Prices.Count);
            var last = (HistoricalPrice)_Services.Prices[1];
            Assert.Equal(5, last.InstrumentID);
            Assert.Equal(123m, last.Close);
            Assert.Equal(124m, last.High);
            Assert.True(last.LastElement);
            Assert.Contains(_Asked, a => a.StartsWith("/v1/markets/candles/8049?") && a.Contains("interval=OneDay"));
        }
    }
}
