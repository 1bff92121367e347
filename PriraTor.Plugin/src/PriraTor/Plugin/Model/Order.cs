/*
 * Carries the parameters of one order request as plain settable properties without validation;
 * numeric fields default to zero, and Instrument and TransactionID stay null until assigned.
 */
using System;

namespace PriraTor.Plugin.Model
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

        public Order()
        {

        }
    }
}
