/*
 * Carries one live quote update for a ticker; the constructor sets only ticker and value, so Type
 * and Date stay at their defaults, and extra data goes in Params.
 */
using System;
using System.Collections.Generic;
using PriraTorPlugins;

namespace PriraTor.Plugin.Online
{
    public class OnlineEventArgs : EventArgs
    {
        public readonly string Ticker;
        public readonly TickerType Type;
        public readonly DateTime Date;
        public readonly decimal Value;
        public readonly IDictionary<string, object> Params = new Dictionary<string, object>();

        public OnlineEventArgs(string ticker, double value)
        {
            Ticker = ticker;
            // The cast throws OverflowException for NaN, infinity or values outside decimal's
            // range.
            Value = (decimal)value;
        }
    }
}
