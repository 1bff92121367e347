/*
 * Holds one open position per instrument, with a nested Position for each of the long and short
 * sides. The @ prefix lets the C# keywords long and short be used as property names.
 * InstrumentsToDownload reads only instrument from it.
 */
namespace Oanda.V20.Model
{
    using System.Collections.Generic;

    public class OpenPosition
    {
        public class Position
        {
            public string averagePrice { get; set; }

            public string pl { get; set; }

            public string resettablePL { get; set; }

            public List<string> tradeIDs { get; set; }

            public string units { get; set; }

            public string unrealizedPL { get; set; }
        }

        public string instrument { get; set; }

        public Position @long { get; set; }

        public string pl { get; set; }

        public string resettablePL { get; set; }

        public Position @short { get; set; }

        public string unrealizedPL { get; set; }
    }
}
