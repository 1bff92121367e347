// Own missing code, written from its callers: one MT4 order as MetaTrader4ConnectorImporter reads it from the terminal.
using System;
using MtApi;

namespace PriraTor.MetaTrader4
{
    internal class Transaction
    {
        public int Ticket { get; set; }
        public DateTime OpenDateTime { get; set; }
        public DateTime CloseDateTime { get; set; }
        public TradeOperation Type { get; set; }
        public decimal Size { get; set; }
        public string Item { get; set; }
        public decimal OpenPrice { get; set; }
        public decimal SL { get; set; }
        public decimal TP { get; set; }
        public decimal ClosePrice { get; set; }
        public decimal Commission { get; set; }
        public decimal Taxes { get; set; }
        public decimal Swap { get; set; }
        public decimal Profit { get; set; }
        public string Note { get; set; }
        public int MagicNumer { get; set; }
    }

    /// <summary>The file importer's setup: MT4Connector's MT4 dialog without the port row.</summary>
    internal class SetupXtraForm : MT4_Connector.SetupXtraForm
    {
    }
}
