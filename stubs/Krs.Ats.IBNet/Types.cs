// Stand-in for the Krs.Ats.IBNet contract, enum and event-argument types that InteractiveBrokers and IBHistoricalDownloaderKrts use.
using System;

namespace Krs.Ats.IBNet
{
    public enum SecurityType { Stock, Option, Future, FutureOption, Index, Cash, Bond, Fund, Warrant, Cfd }
    public enum RightType { Undefined, Put, Call }
    public enum SecurityIdType { None }
    public enum HistoricalDataType { Trades, Midpoint }
    /// <summary>
    /// HistoricalDataType and BarSize hold only a few of the library's values. Their names go onto
    /// the request line as they are.
    /// </summary>
    public enum BarSize { FiveMinutes, FifteenMinutes, ThirtyMinutes, OneHour, OneDay }

    public class Contract
    {
        private readonly object[] _Fields;

        public Contract(int contractId, string symbol, SecurityType securityType, string expiry, double strike, RightType right,
            string multiplier, string exchange, string currency, string localSymbol, string primaryExchange,
            SecurityIdType securityIdType, string securityId)
        {
            // Only Symbol, Exchange, Currency and LocalSymbol are exposed as properties, while the
            // library's Contract exposes every constructor argument. ToLine uses the values saved
            // by the constructor, so changing these four properties later does not change the
            // request line.
            Symbol = symbol;
            Exchange = exchange;
            Currency = currency;
            LocalSymbol = localSymbol;
            _Fields = new object[] { contractId, symbol, securityType, expiry, strike, right, multiplier, exchange, currency, localSymbol, primaryExchange, securityIdType, securityId };
        }

        public string Symbol { get; set; }
        public string Exchange { get; set; }
        public string Currency { get; set; }
        public string LocalSymbol { get; set; }
        public bool IncludeExpired { get; set; }

        internal string ToLine()
        {
            return IBClient.Join(_Fields) + "|" + IncludeExpired;
        }
    }

    public class HistoricalDataEventArgs : EventArgs
    {
        public int RequestId { get; set; }
        public DateTime Date { get; set; }
        public decimal Open { get; set; }
        public decimal High { get; set; }
        public decimal Low { get; set; }
        public decimal Close { get; set; }
        public int Volume { get; set; }
        public int RecordNumber { get; set; }
        public int RecordTotal { get; set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(int tickerId, int errorCode, string errorMsg)
        {
            TickerId = tickerId;
            ErrorCode = errorCode;
            ErrorMsg = errorMsg;
        }

        public int TickerId { get; private set; }
        public int ErrorCode { get; private set; }
        public string ErrorMsg { get; private set; }
    }

    /// <summary>
    /// Empty here, while the library's real-time bar arguments carry the bar's prices and volume.
    /// </summary>
    public class RealTimeBarEventArgs : EventArgs
    {
    }

    public class ExecutionDataEndEventArgs : EventArgs
    {
    }
}

namespace Krs.Ats.IBNet.Contracts
{
    public class Forex : Contract
    {
        public Forex(string symbol, string currency)
            : base(0, symbol, SecurityType.Cash, "", 0, RightType.Undefined, "", "IDEALPRO", currency, "", "", SecurityIdType.None, "")
        {
        }
    }
}
