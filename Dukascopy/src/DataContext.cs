/*
 * Holds the three report texts a web form collects, plus a completion flag.
 */
namespace Dukascopy
{
    public class DataContext
    {
        public bool Finished { get; set; }

        public string PortfolioStatement { get; set; }
        public string TradeLog { get; set; }
        public string PositionReport { get; set; }
    }
}
