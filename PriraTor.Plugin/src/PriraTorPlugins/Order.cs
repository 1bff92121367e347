/*
 * A plain order request that ties an instrument to its type, side, direction, size, prices and
 * date, with no checks between the fields.
 */
using System;

namespace PriraTorPlugins
{
    public class Order
    {
        public Instrument Instrument { get; set; }

        public OrderType OrderType { get; set; }
        public Side Side { get; set; }
        public OrderDirection Direction { get; set; }

        public decimal Shares { get; set; }
        public decimal Price { get; set; }

        public decimal StopPrice { get; set; }
        public decimal TargetPrice { get; set; }

        public int Slippage { get; set; }
        public string TransactionID { get; set; }
        public DateTime OrderDate { get; set; }
    }
}
