/*
 * Stores named protected values for each account by forwarding every call to the SecureData
 * entity, which is aliased to keep its name apart from the interface's. Values are identified by
 * name together with account ID. Creation takes a string, while updates take a byte array.
 */
using PriraTor.Database.Extensibility.Model;

using SecureDataEntity=PriraTor.Database.Extensibility.Entities.SecureData;

namespace PriraTor.Framework.DbServices
{
    public class SecureDataDatabaseService : ISecureDataDatabaseService
    {

        /// <summary>
        /// The value arrives as a string here, but both Update overloads write byte content.
        /// </summary>
        public ISecureData Create(string name, string value, long accountID)
        {
            return SecureDataEntity.Create(name, value, accountID);
        }

        public void Update(long id, string name, byte[] content, long accountID)
        {
            SecureDataEntity.Update(id, name, content, accountID);
        }

        public ISecureData Ensure(string name, long accountID)
        {
            // Forwards the name and account pair unchanged and returns whatever record the entity
            // gives back.
            return SecureDataEntity.Ensure(name, accountID);
        }

        public ISecureData LoadByKey(string name, long accountID)
        {
            return SecureDataEntity.LoadByKey(name, accountID);
        }

        public ISecureData[] GetByAccountID(long accountID)
        {
            return SecureDataEntity.GetByAccountID(accountID);
        }

        public void Delete(ISecureData data)
        {
            SecureDataEntity.Delete(data);
        }

        public void Update(ISecureData data)
        {
            // Rewrites the name, content and account of the record with this ID.
            SecureDataEntity.Update(data.ID, data.Name, data.Content, data.AccountID);
        }
    }
}
