// Stand-in for Krs.Ats.IBNet.IBClient: connects over TCP to the host and port the caller gives and speaks a plain
// line protocol with a local stand-in of the trading workstation. Out: "connect|clientId",
// "historical|id|contract...|end|seconds|barSize|type|rth". In: "bar|id|yyyyMMdd[ HH:mm:ss]|open|high|low|close|volume",
// "end|id", "error|id|code|text".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Krs.Ats.IBNet
{
    public class IBClient
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private TcpClient _Client;
        private StreamWriter _Writer;
        private readonly Dictionary<int, List<HistoricalDataEventArgs>> _Bars = new Dictionary<int, List<HistoricalDataEventArgs>>();

        public event EventHandler<HistoricalDataEventArgs> HistoricalData;
        /// <summary>
        /// RealTimeBar and ExecutionDataEnd are declared but never raised in this stub, and there
        /// are no requests that would raise them, unlike the library.
        /// </summary>
        public event EventHandler<RealTimeBarEventArgs> RealTimeBar;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<ExecutionDataEndEventArgs> ExecutionDataEnd;

        public bool Connected => _Client != null && _Client.Connected;

        /// <summary>Throws a SocketException when nothing listens on host:port.</summary>
        public void Connect(string host, int port, int clientId)
        {
            var client = new TcpClient(host, port);
            var stream = client.GetStream();
            _Writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
            _Client = client;
            Send(-1, Join("connect", clientId));
            var reader = new StreamReader(stream);
            new Thread(() => Read(client, reader)) { IsBackground = true }.Start();
        }

        public void Disconnect()
        {
            var client = _Client;
            _Client = null;
            if (client != null)
                client.Close();
        }

        public void RequestHistoricalData(int tickerId, Contract contract, DateTime endDateTime, TimeSpan duration, BarSize barSizeSetting, HistoricalDataType whatToShow, int useRth)
        {
            Send(tickerId, Join("historical", tickerId, contract.ToLine(), endDateTime.ToString("yyyyMMdd HH:mm:ss", Inv),
                (long)duration.TotalSeconds, barSizeSetting, whatToShow, useRth));
        }

        internal static string Join(params object[] values)
        {
            return string.Join("|", values.Select(v => Convert.ToString(v, Inv)));
        }

        private void Send(int tickerId, string line)
        {
            try
            {
                if (Connected)
                {
                    lock (_Writer)
                        _Writer.WriteLine(line);
                    return;
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            OnError(tickerId, 504, "Not connected");
        }

        private void Read(TcpClient client, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    Dispatch(line.Split('|'));
            }
            catch (Exception)
            {
            }
            if (_Client == client)
            {
                _Client = null;
                client.Close();
                OnError(-1, 502, "Connection to the trading workstation lost");
            }
        }

        private void Dispatch(string[] f)
        {
            int id = int.Parse(f[1], Inv);
            List<HistoricalDataEventArgs> bars;
            switch (f[0])
            {
                case "bar":
                    lock (_Bars)
                    {
                        if (!_Bars.TryGetValue(id, out bars))
                            _Bars[id] = bars = new List<HistoricalDataEventArgs>();
                        bars.Add(new HistoricalDataEventArgs
                        {
                            RequestId = id,
                            Date = DateTime.ParseExact(f[2], new[] { "yyyyMMdd HH:mm:ss", "yyyyMMdd" }, Inv, DateTimeStyles.None),
                            Open = decimal.Parse(f[3], Inv),
                            High = decimal.Parse(f[4], Inv),
                            Low = decimal.Parse(f[5], Inv),
                            Close = decimal.Parse(f[6], Inv),
                            Volume = int.Parse(f[7], Inv)
                        });
                    }
                    break;
                case "end":
                    lock (_Bars)
                    {
                        _Bars.TryGetValue(id, out bars);
                        _Bars.Remove(id);
                    }
                    for (int i = 0; bars != null && i < bars.Count; i++)
                    {
                        bars[i].RecordNumber = i;
                        bars[i].RecordTotal = bars.Count;
                        HistoricalData?.Invoke(this, bars[i]);
                    }
                    break;
                case "error":
                    OnError(id, int.Parse(f[2], Inv), f[3]);
                    break;
            }
        }

        private void OnError(int tickerId, int errorCode, string message)
        {
            Error?.Invoke(this, new ErrorEventArgs(tickerId, errorCode, message));
        }
    }
}
