/*
 * Lists the orders of one instrument by asking the order database service for them by the owning
 * instrument's ID each time the collection is enumerated.
 */
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ModelExtensionCollections
{
	public class InstrumentOrderCollectionExt: EntityCollectionExt<InstrumentExt, IOrder>
	{
		#region Private Fields

		private readonly IOrderDatabaseService _TradeDatabaseService;
		#endregion

		public InstrumentOrderCollectionExt(InstrumentExt owner, IOrderDatabaseService tradeDatabaseService)
			:base(owner)
		{
			this._TradeDatabaseService = tradeDatabaseService;
		}

		protected override IOrder[] GetCollection()
		{
			return _TradeDatabaseService.GetByInstrumentID(this._Owner.ID);
		}
	}
}
