using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    public class OandaImporterTests
    {
        // The OANDA REST server, on 127.0.0.1: a reply (body, or a Location header when it starts with "Location: ") per path.
        private class LocalServer : IDisposable
        {
            private readonly HttpListener _Listener = new HttpListener();
            public readonly string Address;
            public readonly Dictionary<string, object> Replies = new Dictionary<string, object>();
            public readonly List<string> Asked = new List<string>();
            public readonly List<string> Authorizations = new List<string>();

            public LocalServer()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                _Listener.Prefixes.Add(Address + "/");
                _Listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                while (_Listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _Listener.GetContext(); } catch { return; }
                    lock (Asked)
                    {
                        Asked.Add(context.Request.Url.PathAndQuery);
                        Authorizations.Add(context.Request.Headers["Authorization"]);
                    }
                    Replies.TryGetValue(context.Request.Url.AbsolutePath, out var reply);
                    if (reply is string text && text.StartsWith("Location: "))
                        context.Response.AddHeader("Location", Address + text.Substring(10));
                    var body = reply as byte[] ?? Encoding.UTF8.GetBytes(reply as string ?? "");
                    context.Response.StatusCode = reply == null ? 404 : 200;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }

            public void Dispose() => _Listener.Close();
        }

        private class LocalConfiguration : OandaRestApi.IConfiguration
        {
            public string Bearer { get; set; }
            public string ServerAddress { get; set; }
            public bool Live { get; set; }
            public int ApiVersion { get; set; }
        }

        // Initialize as the host does, then point the plugin's REST client at the local server (its address is fixed in the code).
        private static List<Statement> Import(IImportPlugin plugin, PluginServices services, object restService)
        {
            plugin.Initialize(services.Context());
            plugin.GetType().GetField("_RestService", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(plugin, restService);
            return plugin.DoImport(services.Context(), ImportButton.First);
        }

        private static DateTime Utc(string time) => DateTime.Parse(time);

        [Fact]
        public void V2ImportsTheTransactionPagesOfTheAccountsChosenInSetup()
        {
            using (var server = new LocalServer())
            {
                server.Replies["/v3/accounts"] = "{\"accounts\":[{\"id\":\"001-001\",\"tags\":[]},{\"id\":\"001-002\",\"tags\":[]}]}";
                server.Replies["/v3/accounts/001-001/instruments"] = "{\"instruments\":[{\"name\":\"EUR_USD\",\"type\":\"CURRENCY\"}]}";
                server.Replies["/v3/accounts/001-001/transactions"] = "{\"pages\":[\"" + server.Address + "/page1\"]}";
                server.Replies["/page1"] = "{\"transactions\":[" +
                    "{\"id\":\"2\",\"type\":\"TRANSFER_FUNDS\",\"time\":\"2021-01-04T10:00:00.000000000Z\",\"amount\":\"10000.0000\",\"reason\":\"CLIENT_FUNDING\"}," +
                    "{\"id\":\"3\",\"type\":\"MARKET_ORDER\",\"time\":\"2021-01-05T10:00:00.000000000Z\",\"instrument\":\"EUR_USD\",\"units\":\"10000\",\"stopLossOnFill\":{\"price\":\"1.19000\",\"timeInForce\":\"GTC\"}}," +
                    "{\"id\":\"4\",\"type\":\"ORDER_FILL\",\"time\":\"2021-01-05T10:00:00.000000000Z\",\"orderID\":\"3\",\"instrument\":\"EUR_USD\",\"units\":\"10000\",\"price\":\"1.20000\",\"gainQuoteHomeConversionFactor\":\"1\",\"tradeOpened\":{\"tradeID\":\"4\",\"units\":\"10000\",\"price\":\"1.20000\"}}," +
                    "{\"id\":\"5\",\"type\":\"DAILY_FINANCING\",\"time\":\"2021-01-05T21:00:00.000000000Z\",\"accountBalance\":\"9999.5\",\"positionFinancings\":[{\"instrument\":\"EUR_USD\",\"financing\":\"-0.5\",\"openTradeFinancings\":[{\"tradeID\":\"4\",\"financing\":\"-0.5000\"}]}]}," +
                    "{\"id\":\"6\",\"type\":\"ORDER_FILL\",\"time\":\"2021-01-06T11:00:00.000000000Z\",\"orderID\":\"7\",\"instrument\":\"EUR_USD\",\"units\":\"-10000\",\"price\":\"1.21000\",\"tradesClosed\":[{\"tradeID\":\"4\",\"units\":\"-10000\",\"price\":\"1.21000\",\"realizedPL\":\"100.0000\"}]}]}";
                server.Replies["/v3/accounts/001-001/openPositions"] = "{\"positions\":[]}";
                server.Replies["/v3/instruments/EUR_USD/candles"] = "{\"candles\":[{\"complete\":true,\"mid\":{\"o\":\"1.20000\",\"h\":\"1.21500\",\"l\":\"1.19500\",\"c\":\"1.21000\"},\"time\":\"2021-01-05T22:00:00.000000000Z\",\"volume\":1500}]}";
                var services = new PluginServices();
                services.Settings["OANDAV2_Account_View_JSON"] = "[{\"Id\":\"001-001\",\"Name\":\"Demo\",\"Currency\":\"USD\",\"Import\":true,\"LastTransactionID\":-1},{\"Id\":\"001-002\",\"Name\":\"Other\",\"Currency\":\"USD\",\"Import\":false,\"LastTransactionID\":-1}]";
                var rest = new Oanda.V20.Service.RestServiceV2(new LocalConfiguration { Bearer = "token-1", ServerAddress = server.Address }, false);

                var statement = Assert.Single(Import(new Oanda.OandaOAuthImporterV2(), services, rest));

                Assert.Equal("001-001", statement.AccountID);
                Assert.All(server.Authorizations, a => Assert.Equal("Bearer token-1", a));
                Assert.DoesNotContain(server.Asked, a => a.Contains("001-002"));
                var deposit = Assert.Single(statement.CashTransactions, c => c.TransactionType == CashTransactionType.Deposit);
                Assert.Equal(10000m, deposit.Value);
                Assert.Equal(Utc("2021-01-04T10:00:00Z"), deposit.Date);
                var financing = Assert.Single(statement.CashTransactions, c => c.TransactionType == CashTransactionType.Borrow);
                Assert.Equal(-0.5m, financing.Value);
                Assert.Equal("4", financing.BindingOpenTransactionID);
                Assert.Collection(statement.Trades,
                    open =>
                    {
                        Assert.Equal("EUR_USD", open.Ticker);
                        Assert.Equal(10000m, open.Quantity);
                        Assert.Equal(1.2m, open.OriginalPrice);
                        Assert.Equal(Statement.Trade.OpenClose.Open, open.OpenCloseIndicator);
                    },
                    close =>
                    {
                        Assert.Equal(-10000m, close.Quantity);
                        Assert.Equal(1.21m, close.OriginalPrice);
                        Assert.Equal("6_1", close.TransactionID);
                        Assert.Equal("4", close.OpenTransactionID);
                    });
                var stop = Assert.Single(statement.Orders);
                Assert.Equal(1.19m, stop.Price);
                Assert.Equal("4", stop.OpenTradeTransactionID);
                var prices = Assert.Single(statement.PriceHistory);
                Assert.Equal(1.21m, Assert.Single(prices.HistoricalPrices).Close);
                // The last transaction is remembered: the next import asks only for what came after it.
                Assert.Contains("\"LastTransactionID\":6", services.Settings["OANDAV2_Account_View_JSON"]);
            }
        }

        [Fact]
        public void V1ImportsTheZippedTransactionHistoryOfAnAccount()
        {
            using (var server = new LocalServer())
            {
                var zip = new MemoryStream();
                using (var zipStream = new ZipOutputStream(zip))
                {
                    zipStream.PutNextEntry(new ZipEntry("transactions.json"));
                    var json = Encoding.UTF8.GetBytes("[" +
                        "{\"id\":1,\"accountId\":123,\"time\":\"2015-01-05T10:00:00Z\",\"type\":\"TRANSFER_FUNDS\",\"amount\":5000,\"reason\":\"CLIENT_REQUEST\"}," +
                        "{\"id\":2,\"accountId\":123,\"time\":\"2015-01-06T10:00:00Z\",\"type\":\"MARKET_ORDER_CREATE\",\"instrument\":\"EUR_USD\",\"units\":1000,\"side\":\"buy\",\"price\":1.2,\"stopLossPrice\":1.19}," +
                        "{\"id\":3,\"accountId\":123,\"time\":\"2015-01-07T10:00:00Z\",\"type\":\"TRADE_CLOSE\",\"instrument\":\"EUR_USD\",\"units\":1000,\"side\":\"sell\",\"price\":1.21,\"pl\":10,\"tradeId\":2}]");
                    zipStream.Write(json, 0, json.Length);
                }
                server.Replies["/v1/accounts"] = "{\"accounts\":[{\"accountId\":123,\"accountName\":\"Primary\",\"accountCurrency\":\"USD\"}]}";
                server.Replies["/v1/instruments"] = "{\"instruments\":[{\"instrument\":\"EUR_USD\",\"displayName\":\"EUR/USD\"}]}";
                server.Replies["/v1/accounts/123/alltransactions"] = "Location: /all.zip";
                server.Replies["/all.zip"] = zip.ToArray();
                server.Replies["/v1/accounts/123/positions"] = "{\"positions\":[]}";
                server.Replies["/v1/candles"] = "{\"candles\":[{\"time\":\"2015-01-06T22:00:00Z\",\"openMid\":1.2,\"highMid\":1.215,\"lowMid\":1.195,\"closeMid\":1.21,\"volume\":10}]}";
                var services = new PluginServices();
                services.Settings["OANDA_Account_View_JSON"] = "[{\"Id\":123,\"Name\":\"Primary\",\"Currency\":\"USD\",\"Import\":true,\"LastTransactionID\":-1}]";
                var rest = Activator.CreateInstance(typeof(Oanda.OandaOAuthImporter).Assembly.GetType("OandaRestApi.Service.RestService"), new LocalConfiguration { Bearer = "token-1", ServerAddress = server.Address });

                var statement = Assert.Single(Import(new Oanda.OandaOAuthImporter(), services, rest));

                Assert.Equal("123", statement.AccountID);
                var deposit = Assert.Single(statement.CashTransactions);
                Assert.Equal(5000m, deposit.Value);
                Assert.Equal(CashTransactionType.Deposit, deposit.TransactionType);
                Assert.Collection(statement.Trades,
                    open => Assert.Equal(1000m, open.Quantity),
                    close =>
                    {
                        Assert.Equal(-1000m, close.Quantity);
                        Assert.Equal(1.21m, close.OriginalPrice);
                        Assert.Equal("2", close.OpenTransactionID);
                        Assert.Equal(Utc("2015-01-07T10:00:00Z"), close.Date);
                    });
                var stop = Assert.Single(statement.Orders);
                Assert.Equal(Statement.Order.OrdrType.Stop, stop.OrderType);
                Assert.Equal(1.19m, stop.Price);
                Assert.Single(statement.PriceHistory);
            }
        }
    }
}
