/*
 * Lists the tags attached to one position by asking the tag database service for them by the
 * owning position's ID each time the collection is enumerated, so no tag list is cached.
 */
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ModelExtensionCollections
{
	public class PositionTagCollectionExt : EntityCollectionExt<PositionExt, TagExt>
	{
		private readonly ITagDatabaseService _Service;

		public PositionTagCollectionExt(PositionExt owner, ITagDatabaseService tagDatabaseService) :base(owner)
		{
			this._Service = tagDatabaseService;
		}

		protected override TagExt[] GetCollection()
		{
			return this._Service.GetByPositionID(this._Owner.ID);
		}
	}
}
