/*
 * Pairs a profit-and-loss amount with a stock price and a currency. The debugger shows the price
 * and the PnL.
 */
using System.Diagnostics;

namespace PriraTor.Framework.Calculation
{
  [DebuggerDisplay("P:{StockPrice} PnL:{PnL}")]
  public class OptionsRisk
  {
    public decimal PnL { get; set; }

    public decimal StockPrice { get; set; }

    public string Currency { get; set; }
  }
}
