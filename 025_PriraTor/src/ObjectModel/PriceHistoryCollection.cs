/*
 * Lists every price bar of one instrument, of all bar sizes and in date order, fetched from
 * PriceHistory by the owning instrument's ID.
 */
using Autofac;
using log4net;

using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Database.Extensibility.Model;


namespace PriraTor.ObjectModel
{
  public class PriceHistoryCollection : EntityCollection<Instrument, IDbPriceHistory>
  {
    public PriceHistoryCollection(Instrument owner)
      : base(owner)
    {
    }

    protected override IDbPriceHistory[] GetCollection()
    {
      return PriceHistory.GetByInstrumentID(_Owner.ID);
    }
  }
}
