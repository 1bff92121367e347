/*
 * Ties an instrument to a trade collection, holding the instrument as owner and keeping the trade
 * database service it was constructed with.
 */
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework.ModelExtensionCollections
{
	public class InstrumentTradeCollectionExt: EntityCollectionExt<InstrumentExt, TradeExt>
	{
		#region Private Fields

		private readonly ITradeDatabaseService _TradeDatabaseService;
		#endregion

		#region Public Constructors

		public InstrumentTradeCollectionExt(InstrumentExt owner, ITradeDatabaseService tradeDatabaseService)
			:base(owner)
		{
			this._TradeDatabaseService = tradeDatabaseService;
		}
		#endregion

		#region Protected Methods

		protected override TradeExt[] GetCollection()
		{
			return null;
		}

		#endregion
	}
}
