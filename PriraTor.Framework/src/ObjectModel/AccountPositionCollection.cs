/*
 * Loads the owning account's positions by querying Position with its ID.
 */
namespace PriraTor.ObjectModel
{
	public class AccountPositionCollection : EntityCollection<Account, Position>
	{
		protected override Position[] GetCollection()
		{
			return Position.GetByAccountID(_Owner.ID);
		}
	}
}
