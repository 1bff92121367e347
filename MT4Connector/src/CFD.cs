/*
 * Serializable settings row holding one CFD's ticker, multiplier, currency and ticker handling.
 */
using System;

namespace MT4_Connector
{
    [Serializable]
    public class CFD
    {
        public string Ticker { get; set; }
        public decimal Multiplier { get; set; } 
        public string Currency { get; set; }
        public TickerHandling TickerIdentification { get; set; }
        public CFD() { }
    }
}
