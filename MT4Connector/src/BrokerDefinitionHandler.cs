/*
 * Maps each supported broker to a function that strips its ticker suffix and returns any other
 * ticker unchanged.
 */
using System;
using System.Collections.Generic;

namespace MT4_Connector
{
    public static class BrokerDefinitionHandler
    {
        public static Dictionary<SupportedBroker, Func<string, string>> TickerFormatter = new Dictionary<SupportedBroker, Func<string, string>>()
        {
            { SupportedBroker.VBFX, (ticker ) => ticker.EndsWith(".vbb") ? ticker.Replace(".vbb", "") : ticker },
            { SupportedBroker.GbeBroker, (ticker ) => ticker.Length == 7 && ticker.EndsWith("c") ? ticker.Replace("c", "") : ticker }
        };
    }
}
