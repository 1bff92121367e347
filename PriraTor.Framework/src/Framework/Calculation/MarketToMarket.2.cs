/*
 * Holds a single string value, Pian, behind a read/write property.
 */
using PriraTor.Framework.DbServices;

namespace PriraTor.Framework.Calculation
{
    public class MarketToMarket
    {
        private string pian;

        public string Pian
        {
            get { return pian; }
            set { pian = value; }
        }
    }
}
