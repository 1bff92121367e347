/*
 * Loads the owning account's trades by querying Trade with its ID.
 */
namespace PriraTor.ObjectModel
{
	public class AccountTradeCollection : EntityCollection<Account, Trade>
	{
		protected override Trade[] GetCollection()
		{
			return Trade.GetByAccountID(_Owner.ID);
		}
	}
}
