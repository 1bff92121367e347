/*
 * Groups closed positions into profit-and-loss products for the instrument distribution report,
 * keyed by either the instrument's underlying symbol or its ticker, joined with its currency. Open
 * positions are read but left out, and the grouping runs inside a calculation scope opened on the
 * injected service.
 */
namespace PriraTor.Framework.Calculation.Reports
{
    using System.Collections.Generic;
    using System.Linq;
    using ModelExtension;
    using PriraTor.ServiceModel;

    /// <summary>
    /// Class InstrumentDistribution,it provide Instrument distribution report's calculation
    /// </summary>
    public class InstrumentDistribution : IInstrumentDistribution
    {
        public InstrumentDistribution(IDatabaseCalculationService databaseCalculationService)
        {
            m_DatabaseCalculationService = databaseCalculationService;
        }

        public PLProduct[] ToPLProduct(IEnumerable<PositionExt> positionList,
            bool useNetPL, bool sumByUnderlying, bool inPips)
        {
            // Match flag shared across iterations; it is reset after each closed position so that
            // a match for one position cannot stop a new product from being created for the next.
            bool exist = false;
            List<PLProduct> productList;
            string descriptionOfPLProduct;
            string symbol;

            using (m_DatabaseCalculationService.StartCalculation())
            {
                productList = new List<PLProduct>();
                foreach (var position in positionList)
                {
                    //if position is realized
                    descriptionOfPLProduct = string.Empty;
                    // Key example: underlying "ABC" in "USD" gives "ABC_USD", so when summing by
                    // underlying every closed position on ABC in USD lands in the same product.
                    if (sumByUnderlying)
                    {
                        descriptionOfPLProduct = position.Instrument.UnderlyingSymbol + "_" + position.Instrument.ISOCurrencySymbol;
                        symbol = position.Instrument.UnderlyingSymbol;
                    }
                    else
                    {
                        descriptionOfPLProduct = position.Instrument.Ticker + "_" + position.Instrument.ISOCurrencySymbol;
                        symbol = position.Instrument.Ticker;
                    }

                    if (position.IsClosed)
                    {
                        // Linear scan over the products built so far; the first position of a
                        // group creates the product with useNetPL and inPips, and later ones are
                        // only passed to AddPL.
                        foreach (var product in productList)
                        {
                            if (product.GetIdentifier() == descriptionOfPLProduct)
                            {
                                product.AddPL(position);
                                exist = true;
                                break;
                            }
                        }
                        if (!exist)
                        {
                            productList.Add(new PLProduct(symbol, descriptionOfPLProduct, position, useNetPL, inPips));
                        }
                        exist = false;
                    }
                }
            }
            return productList.ToArray();
        }

        IDatabaseCalculationService m_DatabaseCalculationService;
    }
}
