/*
 * Holds a single string property, Pian, with no other state or behaviour.
 */
using PriraTor.Framework.DbServices;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

namespace PriraTor.Framework.Calculation
{
  public class MarketToMarket
  {
    public string Pian { get; set; }
  }
}
