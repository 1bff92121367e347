// Stand-in for the IBApi contract, bar and callback types that InteractiveBrokers' HistoricalDataDownloader2 uses.
using System;

namespace IBApi
{
    public class Contract
    {
        public int ConId { get; set; }
        public string Symbol { get; set; }
        public string SecType { get; set; }
        public string LastTradeDateOrContractMonth { get; set; }
        public double Strike { get; set; }
        public string Right { get; set; }
        public string Multiplier { get; set; }
        public string Exchange { get; set; }
        public string PrimaryExch { get; set; }
        public string Currency { get; set; }
        public string LocalSymbol { get; set; }
    }

    public class ContractDetails
    {
        public Contract Summary { get; set; }
    }

    public class Bar
    {
        public string Time { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public long Volume { get; set; }
    }

    /// <summary>
    /// Empty in this stub, while the library's TagValue carries a tag and a value.
    /// </summary>
    public class TagValue
    {
    }

    public interface EReaderSignal
    {
        void issueSignal();
        void waitForSignal();
    }

    /// <summary>
    /// Only these five callbacks exist here; the library's EWrapper declares many more, among them
    /// connectionClosed.
    /// </summary>
    public interface EWrapper
    {
        void error(Exception e);
        void error(int id, int errorCode, string errorMsg);
        void contractDetails(int reqId, ContractDetails contractDetails);
        void historicalData(int reqId, Bar bar);
        void historicalDataEnd(int reqId, string start, string end);
    }

    public class DefaultEWrapper : EWrapper
    {
        public virtual void error(Exception e) { }
        public virtual void error(int id, int errorCode, string errorMsg) { }
        public virtual void contractDetails(int reqId, ContractDetails contractDetails) { }
        public virtual void historicalData(int reqId, Bar bar) { }
        public virtual void historicalDataEnd(int reqId, string start, string end) { }
    }
}
