// One v20 transaction as the REST replies carry it (the model is not in the tree): every transaction kind in one type,
// the values as the raw strings of the reply, fields a kind does not send left null.
using System.Collections.Generic;

namespace Oanda.V20.Model
{
    public class Transaction
    {
        public string id { get; set; }
        public string type { get; set; }
        public string time { get; set; }
        public string instrument { get; set; }
        public string units { get; set; }
        public string price { get; set; }
        public string amount { get; set; }
        public string accountBalance { get; set; }
        public string reason { get; set; }
        public string orderID { get; set; }
        public string gainQuoteHomeConversionFactor { get; set; }
        public string lossQuoteHomeConversionFactor { get; set; }
        public TradeOpened tradeOpened { get; set; }
        public List<TradeClosed> tradesClosed { get; set; }
        public Fill stopLossOnFill { get; set; }
        public Fill takeProfitOnFill { get; set; }
        public List<PositionFinancing> positionFinancings { get; set; }
    }

    public class TradeClosed
    {
        public string tradeID { get; set; }
        public string price { get; set; }
        public string units { get; set; }
        public string realizedPL { get; set; }
    }
}
