/*
 * A fill's price and time-in-force, both kept as strings.
 */
using Oanda.V20.Communication;

namespace Oanda.V20.Model
{
    public class Fill
    {
        public string price { get; set; }

        public string timeInForce { get; set; }
    }
}
