// Stand-in for IBApi.EClientSocket and IBApi.EReader: a TCP connection to the host and port the caller gives, speaking a
// plain line protocol with a local stand-in of the trading workstation. Out: "connect|clientId",
// "contractdetails|id|contract...", "historical|id|contract...|end|duration|barSize|whatToShow|rth|formatDate|keepUpToDate".
// In: "contract|id|conId|symbol|secType|expiry|strike|right|multiplier|exchange|primaryExch|currency|localSymbol",
// "bar|id|time|open|high|low|close|volume", "end|id|start|end", "error|id|code|text".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace IBApi
{
    public class EClientSocket
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private TcpClient _Client;
        private StreamWriter _Writer;
        internal readonly EWrapper Wrapper;
        internal readonly EReaderSignal Signal;

        public EClientSocket(EWrapper wrapper, EReaderSignal signal)
        {
            Wrapper = wrapper;
            Signal = signal;
        }

        /// <summary>Throws a SocketException when nothing listens on host:port.</summary>
        public void eConnect(string host, int port, int clientId)
        {
            // Unlike IBApi, whose eConnect reports a failed connection through the wrapper's error
            // callbacks, this stub lets the exception reach the caller.
            var client = new TcpClient(host, port);
            _Writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
            _Client = client;
            Send(-1, "connect", clientId);
        }

        public void eDisconnect()
        {
            var client = _Client;
            _Client = null;
            if (client != null)
                client.Close();
            // No connectionClosed callback is made, unlike IBApi's eDisconnect, because this
            // stub's EWrapper declares none.
            Signal.issueSignal();
        }

        public bool IsConnected()
        {
            return _Client != null && _Client.Connected;
        }

        public void reqContractDetails(int reqId, Contract contract)
        {
            Send(reqId, "contractdetails", reqId, Fields(contract));
        }

        public void reqHistoricalData(int tickerId, Contract contract, string endDateTime, string durationStr, string barSizeSetting,
            string whatToShow, int useRTH, int formatDate, bool keepUpToDate, List<TagValue> chartOptions)
        {
            // The chartOptions argument is never sent, while IBApi passes it on with the request.
            Send(tickerId, "historical", tickerId, Fields(contract), endDateTime, durationStr, barSizeSetting, whatToShow, useRTH, formatDate, keepUpToDate);
        }

        private static string Fields(Contract c)
        {
            return Join(c.ConId, c.Symbol, c.SecType, c.LastTradeDateOrContractMonth, c.Strike, c.Right, c.Multiplier,
                c.Exchange, c.PrimaryExch, c.Currency, c.LocalSymbol);
        }

        private static string Join(params object[] values)
        {
            return string.Join("|", values.Select(v => Convert.ToString(v, Inv)));
        }

        private void Send(int id, params object[] values)
        {
            try
            {
                if (IsConnected())
                {
                    lock (_Writer)
                        _Writer.WriteLine(Join(values));
                    return;
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Wrapper.error(id, 504, "Not connected");
        }

        /// <summary>Reads lines until the connection ends; a loss not asked for by eDisconnect is reported as error 502.</summary>
        internal void ReadLines(ConcurrentQueue<string[]> queue)
        {
            var client = _Client;
            try
            {
                var reader = new StreamReader(client.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    queue.Enqueue(line.Split('|'));
                    Signal.issueSignal();
                }
            }
            catch (Exception)
            {
            }
            if (client != null && _Client == client)
            {
                _Client = null;
                client.Close();
                Wrapper.error(-1, 502, "Connection to the trading workstation lost");
            }
            Signal.issueSignal();
        }
    }

    public class EReader
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly EClientSocket _Socket;
        private readonly ConcurrentQueue<string[]> _Queue = new ConcurrentQueue<string[]>();

        public EReader(EClientSocket socket, EReaderSignal signal)
        {
            // The signal argument is ignored: queued lines are signalled through the socket's own
            // EReaderSignal, while IBApi's EReader keeps and uses the signal it is given.
            _Socket = socket;
        }

        public void Start()
        {
            new Thread(() => _Socket.ReadLines(_Queue)) { IsBackground = true }.Start();
        }

        public void processMsgs()
        {
            string[] f;
            while (_Queue.TryDequeue(out f))
            {
                try
                {
                    Dispatch(f, _Socket.Wrapper);
                }
                catch (Exception e)
                {
                    _Socket.Wrapper.error(e);
                }
            }
        }

        private static void Dispatch(string[] f, EWrapper wrapper)
        {
            int id = int.Parse(f[1], Inv);
            switch (f[0])
            {
                case "contract":
                    wrapper.contractDetails(id, new ContractDetails
                    {
                        Summary = new Contract
                        {
                            ConId = int.Parse(f[2], Inv), Symbol = f[3], SecType = f[4], LastTradeDateOrContractMonth = f[5],
                            Strike = double.Parse(f[6], Inv), Right = f[7], Multiplier = f[8], Exchange = f[9],
                            PrimaryExch = f[10], Currency = f[11], LocalSymbol = f[12]
                        }
                    });
                    break;
                case "bar":
                    wrapper.historicalData(id, new Bar
                    {
                        Time = f[2], Open = double.Parse(f[3], Inv), High = double.Parse(f[4], Inv),
                        Low = double.Parse(f[5], Inv), Close = double.Parse(f[6], Inv), Volume = long.Parse(f[7], Inv)
                    });
                    break;
                case "end":
                    wrapper.historicalDataEnd(id, f[2], f[3]);
                    break;
                case "error":
                    wrapper.error(id, int.Parse(f[2], Inv), f[3]);
                    break;
            }
        }
    }
}
