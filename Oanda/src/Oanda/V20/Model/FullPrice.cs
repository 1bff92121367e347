/*
 * Price snapshot with closeout bid and ask, a timestamp, and lists of bid and ask levels, all as
 * strings.
 */
using Oanda.V20.Communication;
using System.Collections.Generic;

namespace Oanda.V20.Model
{
    public class FullPrice
    {
        public string closeoutBid { get; set; }

        public string closeoutAsk { get; set; }

        public string timestamp { get; set; }

        public List<Bid> bids { get; set; }

        public List<Ask> asks { get; set; }
    }
}
