/*
 * Loads the owning account's orders by querying Order with its ID.
 */
namespace PriraTor.ObjectModel
{
	public class AccountOrderCollection : EntityCollection<Account, IOrder>
	{
		protected override IOrder[] GetCollection()
		{
			return Order.GetByAccountID(_Owner.ID);
		}
	}
}
