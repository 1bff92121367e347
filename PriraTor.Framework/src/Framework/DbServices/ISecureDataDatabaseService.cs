/*
 * Declares storage operations for named secure-data records scoped to an account: create, load by
 * name, list per account, update by id or entity, and delete.
 */
namespace PriraTor.Framework.DbServices
{
	using PriraTor.Database.Extensibility.Model;
	using PriraTor.Framework.ModelExtension;

	public interface ISecureDataDatabaseService
	{
		ISecureData Create(string name, string value, long accountID);

		ISecureData Ensure(string name, long accountID);

		ISecureData LoadByKey(string name, long accountID);

		void Update(long id, string name, byte[] content, long accountID);

		ISecureData[] GetByAccountID(long accountID);

		void Delete(ISecureData data);

		void Update(ISecureData data);
	}
}
