/*
 * Reports an order's outcome: the order sent, a success flag, a message, identifiers and a
 * free-form tag.
 */
namespace PriraTorPlugins
{
    public class OrderResult
    {
        public Order Order { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public string OrderID { get; set; }
        public string TransactionID { get; set; }
        public object Tag { get; set; }
    }
}
