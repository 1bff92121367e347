/*
 * One bid price level: its price and liquidity, both as strings.
 */
using Oanda.V20.Communication;

namespace Oanda.V20.Model
{
    public class Bid
    {
        public string price { get; set; }

        public string liquidity { get; set; }
    }
}
