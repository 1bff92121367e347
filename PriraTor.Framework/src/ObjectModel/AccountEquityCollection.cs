/*
 * Loads the owning account's equity entries through Equity, keyed by its ID.
 */
namespace PriraTor.ObjectModel
{
	public class AccountEquityCollection : EntityCollection<Account, IEquity>
	{
		protected override IEquity[] GetCollection()
		{
			return Equity.GetByAccountID(_Owner.ID);
		}
	}
}
