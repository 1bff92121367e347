/*
 * Forwards secure-data operations to the static SecureData methods. Each record is identified by a
 * name within an account ID. Create takes the value as a string, while both Update overloads pass
 * byte content. Ensure and LoadByKey both look records up by name and account.
 */
using System;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ObjectModel;

namespace PriraTor.Framework.DbServices
{
    public class SecureDataDatabaseService : ISecureDataDatabaseService
    {
        public ISecureData Create(String name, String value, long accountID)
        {
            return PriraTor.ObjectModel.SecureData.Create(name, value, accountID);
        }

        public void Update(long id, String name, byte[] content, long accountID)
        {
            PriraTor.ObjectModel.SecureData.Update(id, name, content, accountID);
        }

        /// <summary>
        /// Takes only a name and an account, with no value, unlike Create.
        /// </summary>
        public ISecureData Ensure(String name, long accountID)
        {
            return PriraTor.ObjectModel.SecureData.Ensure(name, accountID);
        }

        public ISecureData LoadByKey(string name, long accountID)
        {
            return PriraTor.ObjectModel.SecureData.LoadByKey(name, accountID);
        }

        public ISecureData[] GetByAccountID(long accountID)
        {
            return PriraTor.ObjectModel.SecureData.GetByAccountID(accountID);
        }

        /// <summary>
        /// Passes the whole record to SecureData.Delete, where the other wrappers pass IDs or
        /// fields.
        /// </summary>
        public void Delete(ISecureData data)
        {
            PriraTor.ObjectModel.SecureData.Delete(data);
        }

        public void Update(ISecureData data)
        {
            // Sends the record's current ID, Name, Content and AccountID through the same static
            // Update as the overload above.
            PriraTor.ObjectModel.SecureData.Update(data.ID, data.Name, data.Content, data.AccountID);
        }
    }
}
