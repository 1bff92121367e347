/*
 * Supplies an instrument's orders by asking OrderCache for those matching the owning instrument's
 * ID.
 */
namespace PriraTor.ObjectModel
{
   using PriraTor.Database.Extensibility.Model;

   public class InstrumentOrderCollection : EntityCollection<Instrument, IOrder>
   {
      protected override IOrder[] GetCollection()
      {
         return OrderCache.GetOrdersForInstrument(_Owner.ID);
      }
   }

}
