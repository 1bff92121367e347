/*
 * Supplies one instrument's trades to the base collection by querying Trade.GetByInstrumentID with
 * the owning instrument's ID.
 */
namespace PriraTor.ObjectModel
{
    public class InstrumentTradeCollection : EntityCollection<Instrument, Trade>
    {
        public InstrumentTradeCollection(Instrument owner)
            : base(owner)
        {
        }

        protected override Trade[] GetCollection()
        {
            return Trade.GetByInstrumentID(_Owner.ID);
        }
    }
}
