/*
 * Financing for one instrument, with its per-trade breakdown as a list of OpenTradeFinancing
 * entries.
 */
using Oanda.V20.Communication;
using System.Collections.Generic;

namespace Oanda.V20.Model
{
    public class PositionFinancing
    {
        public string instrument { get; set; }

        public string financing { get; set; }

        public List<OpenTradeFinancing> openTradeFinancings { get; set; }
    }
}
