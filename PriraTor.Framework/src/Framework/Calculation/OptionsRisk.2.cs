/*
 * A plain data holder that pairs a stock price with a profit-and-loss amount and a currency
 * string; it has no calculation logic of its own.
 */
using System.Diagnostics;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.Calculation
{
    /// <summary>
    /// The debugger view shows only the price and PnL, for example P:100 PnL:-25, and leaves out
    /// the currency.
    /// </summary>
    [DebuggerDisplay("P:{StockPrice} PnL:{PnL}")]
    public class OptionsRisk
    {
        private decimal pnl;

        public decimal PnL
        {
            get { return pnl; }
            set { pnl = value; }
        }
        private decimal stockPrice;

        public decimal StockPrice
        {
            get { return stockPrice; }
            set { stockPrice = value; }
        }
        private string currency;

        public string Currency
        {
            get { return currency; }
            set { currency = value; }
        }
    }
}
