// Stand-in for the MtApi enums and order type that MetaTrader4 and MT4Connector use; enum values are the MQL4 constants.
using System;

namespace MtApi
{
    public enum MtConnectionState { Disconnected, Connecting, Connected, Failed }

    public enum TradeOperation { OP_BUY = 0, OP_SELL = 1, OP_BUYLIMIT = 2, OP_SELLLIMIT = 3, OP_BUYSTOP = 4, OP_SELLSTOP = 5, OP_BALANCE = 6, OP_CREDIT = 7 }

    public enum ChartPeriod { PERIOD_M1 = 1, PERIOD_M5 = 5, PERIOD_M15 = 15, PERIOD_M30 = 30, PERIOD_H1 = 60, PERIOD_D1 = 1440 }

    public enum OrderSelectMode { SELECT_BY_POS = 0 }

    public enum OrderSelectSource { MODE_TRADES = 0, MODE_HISTORY = 1 }

    public enum MtLastErrors { ERR_SOME_ARRAY_ERROR = 4053, ERR_HISTORY_WILL_UPDATED = 4066 }

    public class MtOrder
    {
        public int Ticket { get; set; }
        public string Symbol { get; set; }
        public TradeOperation Operation { get; set; }
        public DateTime OpenTime { get; set; }
        public DateTime CloseTime { get; set; }
        public double Lots { get; set; }
        public double OpenPrice { get; set; }
        public double ClosePrice { get; set; }
        public double StopLoss { get; set; }
        public double TakeProfit { get; set; }
        public double Commission { get; set; }
        public double Swap { get; set; }
        public double Profit { get; set; }
        public string Comment { get; set; }
        public int MagicNumber { get; set; }
    }
}
