using System;

namespace PriraTor.Plugin.Utils
{
    public static class HelperFunctions
    {
        /// <summary>
        /// Calculate the bond price using integer plus /32 remainder
        /// </summary>
        /// <param name="priceStr">The price string given as XX'YY</param>
        /// <param name="bondQuote">The quote used for calculation Ex 32 dec</param>
        /// <returns></returns>
        public static decimal CalculateBondPrice(string priceStr, int bondQuote)
        {
            decimal bondPrice = default(decimal);
            // "99'16" with bondQuote 32 gives 99 + 16/32 = 99.5.
            var priceParts = priceStr.Split(new[] { '\'' });
            if (priceParts.Length > 1)
            {
                bondPrice = decimal.Parse(priceParts[0]);
                decimal remainder = decimal.Parse(priceParts[1]);
                // A remainder above the quote is taken as having an extra digit: "99'165" gives
                // 16.5/32, so 99.515625.
                if (remainder > bondQuote)
                    remainder /= 10;

                bondPrice += remainder / bondQuote;
            }
            else
                bondPrice = decimal.Parse(priceStr);

            return bondPrice;
        }

        public static decimal CalculateBondPrice(string priceStr)
        {
            return CalculateBondPrice(priceStr, 32);
        }
    }
}
