/*
 * Reports an order's outcome: the Order it refers to, a success flag and message, identifiers, and
 * a free-form Tag.
 */
namespace PriraTor.Plugin.Model
{
    public class OrderResult
    {
        public Order Order { get; set; }

        public bool Success { get; set; }
        public string Message { get; set; }
        
        public string OrderID { get; set; }
        public string TransactionID { get; set; }
        public object Tag { get; set; }

        public OrderResult()
        {
        }
    }
}
