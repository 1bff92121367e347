using System;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.DomainControls.AddNewStrategy
{
    /// <summary>
    /// One leg row of a strategy being closed or entered: SaveTrades writes a trade for each row marked Close.
    /// </summary>
    public class TradeRow
    {
        public bool Close { get; set; }

        public OptionKind CUP { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public decimal Strike { get; set; }

        public decimal Multiplier { get; set; }

        public decimal Quantity { get; set; }

        public decimal Price { get; set; }

        public decimal Commission { get; set; }

        public DateTime TradeDate { get; set; }

        public InstrumentExt Instrument { get; set; }
    }
}
