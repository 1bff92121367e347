/*
 * Supplies one instrument's orders to the base collection by querying Order.GetByInstrumentID with
 * the owning instrument's ID.
 */
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    public class InstrumentOrderCollection : EntityCollection<Instrument, IOrder>
    {
        public InstrumentOrderCollection(Instrument owner)
            : base(owner)
        {
        }

        protected override IOrder[] GetCollection()
        {
            return Order.GetByInstrumentID(_Owner.ID);
        }
    }
}
