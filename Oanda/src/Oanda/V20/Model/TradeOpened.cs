/*
 * Holds the trade opened by a fill, with all values as strings; ParseTrade takes the opening
 * branch whenever this object is present.
 */
namespace Oanda.V20.Model
{
    public class TradeOpened
    {
        public string price { get; set; }

        public string tradeID { get; set; }

        public string units { get; set; }

        public string guaranteedExecutionFee { get; set; }

        public string halfSpreadCost { get; set; }

        public string initialMarginRequired { get; set; }
    }
}
