/*
 * Financing amount for one trade, keyed by trade ID, as strings.
 */
using Oanda.V20.Communication;

namespace Oanda.V20.Model
{
    public class OpenTradeFinancing
    {
        public string tradeID { get; set; }

        public string financing { get; set; }        
    }
}
