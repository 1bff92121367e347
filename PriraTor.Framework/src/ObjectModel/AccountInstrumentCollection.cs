/*
 * Loads the owning account's instruments by querying Instrument with its ID.
 */
namespace PriraTor.ObjectModel
{
	public class AccountInstrumentCollection : EntityCollection<Account, Instrument>
	{
		protected override Instrument[] GetCollection()
		{
			return Instrument.GetByAccountID(_Owner.ID);
		}
	}
}
