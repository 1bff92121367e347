// Stand-in for MT4API.MT4, the quote link to the MT4 terminal that 015's MetaTrader4Realtime polls. There is no terminal
// here: it reports itself not connected, so the caller takes its reconnect path, and a quote request fails.
using System;

namespace MT4API
{
    public class MT4
    {
        public bool IsConnected()
        {
            return false;
        }

        public Quote GetQuote(string symbol)
        {
            throw new InvalidOperationException("Not connected to the MT4 terminal");
        }
    }

    public class Quote
    {
        public double Bid { get; set; }
        public double Ask { get; set; }
    }
}
