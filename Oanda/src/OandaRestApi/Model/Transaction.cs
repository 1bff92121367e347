/*
 * One account transaction from the history replies. The leading fields come with every record,
 * while the rest depend on the transaction type.
 */
using System.Reflection;

namespace OandaRestApi.Model
{
    [Obfuscation(Feature = "properties renaming")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class Transaction
    {
        public long id { get; set; }
        public long accountId { get; set; }
        public string time { get; set; }
        public string type { get; set; }
        public string instrument { get; set; }
        public decimal interest { get; set; }
        public decimal amount { get; set; }
        public decimal accountBalance { get; set; }

        /// <summary>
        /// These are nullable so the serializer leaves them null when a transaction's JSON lacks
        /// them, keeping absent values apart from zero.
        /// </summary>
        public long? tradeId { get; set; }
        public long? units { get; set; }
        public string side { get; set; }
        public decimal? price { get; set; }
        public decimal? pl { get; set; }
        public decimal? takeProfitPrice { get; set; }
        public decimal? stopLossPrice { get; set; }
        public decimal? lowerBound { get; set; }
        public decimal? upperBound { get; set; }

        public TradeOpened tradeOpened { get; set; }
        public string reason { get; set; }
    }
}
