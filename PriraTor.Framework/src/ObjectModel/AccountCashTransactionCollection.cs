/*
 * Loads the owning account's cash movements through CashTransaction, keyed by its ID.
 */
namespace PriraTor.ObjectModel
{
	public class AccountCashTransactionCollection : EntityCollection<Account, ICashTransaction>
	{
		protected override ICashTransaction[] GetCollection()
		{
			return CashTransaction.GetByAccountID(_Owner.ID);
		}
	}
}
