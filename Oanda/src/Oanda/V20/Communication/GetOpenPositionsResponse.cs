/*
 * Response shape with a concrete list of open positions and the last transaction ID.
 */
using Oanda.V20.Model;
using System.Collections.Generic;

namespace Oanda.V20.Communication
{
    public class GetOpenPositionsResponse
    {
        public string lastTransactionID { get; set; }

        public List<OpenPosition> positions { get; set; }
    }
}
