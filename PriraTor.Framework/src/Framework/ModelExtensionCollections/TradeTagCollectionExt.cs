/*
 * Supplies a trade's tags by querying the tag database service with the owning trade's ID on each
 * enumeration; TradeExt creates one of these per trade and exposes it as Tags.
 */
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ModelExtensionCollections
{
	public class TradeTagCollectionExt:EntityCollectionExt<TradeExt, TagExt>
	{
		private readonly ITagDatabaseService _Service;

		public TradeTagCollectionExt(TradeExt owner, ITagDatabaseService tagDatabaseService) 
			:base(owner)
		{
			this._Service = tagDatabaseService;
		}

		protected override TagExt[] GetCollection()
		{
			return this._Service.GetByTradeID(this._Owner.ID);
		}
	}
}
