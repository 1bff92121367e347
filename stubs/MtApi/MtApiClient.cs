// Stand-in for MtApi.MtApiClient: connects over TCP to the bridge port on this machine and sends each call as one line
// "Name|arg|..." to a local stand-in of the MT4 terminal, which answers with one line: the value, values separated by
// '|' for arrays and orders (dates as yyyy.MM.dd HH:mm:ss), or "!text" for a failure.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace MtApi
{
    public class MtApiClient
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private const string DateFormat = "yyyy.MM.dd HH:mm:ss";
        private TcpClient _Client;
        private StreamReader _Reader;
        private StreamWriter _Writer;

        public MtConnectionState ConnectionState { get; private set; }

        public void BeginConnect(int port)
        {
            ConnectionState = MtConnectionState.Connecting;
            var client = new TcpClient();
            client.BeginConnect(IPAddress.Loopback, port, ar =>
            {
                try
                {
                    client.EndConnect(ar);
                    _Reader = new StreamReader(client.GetStream());
                    _Writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                    _Client = client;
                    ConnectionState = MtConnectionState.Connected;
                }
                catch (Exception)
                {
                    client.Close();
                    ConnectionState = MtConnectionState.Failed;
                }
            }, null);
        }

        public bool IsConnected() => ConnectionState == MtConnectionState.Connected;

        public string AccountCurrency() => Call("AccountCurrency");
        public int AccountNumber() => int.Parse(Call("AccountNumber"), Inv);
        public double AccountEquity() => double.Parse(Call("AccountEquity"), Inv);
        public string AccountServer() => Call("AccountServer");
        public string TerminalPath() => Call("TerminalPath");
        public int OrdersTotal() => int.Parse(Call("OrdersTotal"), Inv);
        public int OrdersHistoryTotal() => int.Parse(Call("OrdersHistoryTotal"), Inv);
        public int GetLastError() => int.Parse(Call("GetLastError"), Inv);
        public string ErrorDescription(int errorCode) => Call("ErrorDescription", errorCode);

        public bool OrderSelect(int index, OrderSelectMode select, OrderSelectSource pool = OrderSelectSource.MODE_TRADES)
            => bool.Parse(Call("OrderSelect", index, select, pool));

        public MtOrder GetOrder(int index, OrderSelectMode select, OrderSelectSource pool)
        {
            var f = Call("GetOrder", index, select, pool).Split('|');
            return new MtOrder
            {
                Ticket = int.Parse(f[0], Inv), Symbol = f[1], Operation = (TradeOperation)int.Parse(f[2], Inv),
                OpenTime = DateTime.ParseExact(f[3], DateFormat, Inv), CloseTime = DateTime.ParseExact(f[4], DateFormat, Inv),
                Lots = double.Parse(f[5], Inv), OpenPrice = double.Parse(f[6], Inv), ClosePrice = double.Parse(f[7], Inv),
                StopLoss = double.Parse(f[8], Inv), TakeProfit = double.Parse(f[9], Inv), Commission = double.Parse(f[10], Inv),
                Swap = double.Parse(f[11], Inv), Profit = double.Parse(f[12], Inv), Comment = f[13], MagicNumber = int.Parse(f[14], Inv)
            };
        }

        public int OrderSend(string symbol, TradeOperation cmd, double volume, double price, int slippage, double stoploss, double takeprofit)
            => int.Parse(Call("OrderSend", symbol, cmd, volume, price, slippage, stoploss, takeprofit), Inv);

        public bool OrderClose(int ticket, double lots, double price, int slippage)
            => bool.Parse(Call("OrderClose", ticket, lots, price, slippage));

        public DateTime[] iTimeArray(string symbol, ChartPeriod timeframe)
            => Values("iTimeArray", symbol, timeframe).Select(v => DateTime.ParseExact(v, DateFormat, Inv)).ToArray();

        public double[] iOpenArray(string symbol, ChartPeriod timeframe) => Numbers("iOpenArray", symbol, timeframe);
        public double[] iHighArray(string symbol, ChartPeriod timeframe) => Numbers("iHighArray", symbol, timeframe);
        public double[] iLowArray(string symbol, ChartPeriod timeframe) => Numbers("iLowArray", symbol, timeframe);
        public double[] iCloseArray(string symbol, ChartPeriod timeframe) => Numbers("iCloseArray", symbol, timeframe);
        public double[] iVolumeArray(string symbol, ChartPeriod timeframe) => Numbers("iVolumeArray", symbol, timeframe);

        private double[] Numbers(params object[] call) => Values(call).Select(v => double.Parse(v, Inv)).ToArray();

        private string[] Values(params object[] call)
        {
            var line = Call(call);
            return line.Length == 0 ? new string[0] : line.Split('|');
        }

        private string Call(params object[] call)
        {
            lock (this)
            {
                if (ConnectionState != MtConnectionState.Connected)
                    throw new InvalidOperationException("Unable to reach the MT4 terminal: not connected");
                string line;
                try
                {
                    _Writer.WriteLine(string.Join("|", call.Select(v => v is Enum ? Convert.ToInt32(v) : v).Select(v => Convert.ToString(v, Inv))));
                    line = _Reader.ReadLine();
                }
                catch (IOException)
                {
                    line = null;
                }
                if (line == null)
                {
                    _Client.Close();
                    ConnectionState = MtConnectionState.Disconnected;
                    throw new InvalidOperationException("Unable to reach the MT4 terminal: connection lost");
                }
                if (line.StartsWith("!"))
                    throw new InvalidOperationException(line.Substring(1));
                return line;
            }
        }
    }
}
