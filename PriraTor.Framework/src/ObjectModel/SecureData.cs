/*
 * Stores named, per-account values in the SecureContainer table in encrypted form. Plain text is
 * encrypted through Security with one class-wide password, and the resulting string is kept as
 * UTF-8 bytes in Content. Static methods insert, update, delete and query rows through DALHelper
 * and the EntityBase helpers, all using the SQL and column names in Metadata. Instances change
 * only in memory through Name and Value; Update must be called to write those changes back.
 */
using System.Data.Common;
using System.Text;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Utils;

namespace PriraTor.ObjectModel
{
    using System.Collections.Generic;

    [System.Diagnostics.DebuggerDisplay("SecureData Name={_Name}, Value={_Value}, ID={_ID}")]
    public class SecureData : EntityBase, ISecureData
    {
        /// <summary>
        /// This one key is passed to every Encrypt and Decrypt call in the class, so changing it
        /// stops Value from returning the original text for rows written with the old key.
        /// </summary>
        private static readonly string _Password = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        private string _Name;
        /// <summary>
        /// Holds the UTF-8 bytes of the encrypted string, never the plain text; these bytes are
        /// what Insert and Update write to the Content column.
        /// </summary>
        private byte[] _Content;
        /// <summary>
        /// Has no public setter, so it comes only from a loaded row.
        /// </summary>
        private long _AccountID;

        public long AccountID
        {
            get
            {
                return _AccountID;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }

        public byte[] Content
        {
            get
            {
                return _Content;
            }
        }

        /// <summary>
        /// Decrypts on every read and encrypts on every write, going through EncryptedValue so that
        /// Content always holds the encrypted form. Setting it changes only memory until Update is
        /// called.
        /// </summary>
        public string Value
        {
            get
            {
                return Security.Decrypt(EncryptedValue, _Password);
            }
            set
            {
                EncryptedValue = Security.Encrypt(value, _Password);
            }
        }

        /// <summary>
        /// Converts between the encrypted string and the stored bytes with UTF-8 in both
        /// directions. Value is the only member in this class that reads or writes it.
        /// </summary>
        public string EncryptedValue
        {
            get
            {
                return Encoding.UTF8.GetString(_Content);
            }
            set
            {
                _Content = Encoding.UTF8.GetBytes(value);
            }
        }

        /// <summary>
        /// Encrypts the value before inserting it, then reloads the new row by the ID that
        /// CreateEntity returns. The caller therefore gets exactly what was stored, with Content
        /// already holding the encrypted bytes.
        /// </summary>
        public static ISecureData Create(string name, string value, long accountID)
        {
            value = Security.Encrypt(value, _Password);

            return Load(CreateEntity(Metadata.CommandTexts.Insert, delegate (DbCommand command)
            {
                DALHelper.AddParam(command, Metadata.Columns.Name, name);
                DALHelper.AddParam(command, Metadata.Columns.Content, Encoding.UTF8.GetBytes(value));
                DALHelper.AddParam(command, Metadata.Columns.AccountID, accountID);
            }));
        }

        /// <summary>
        /// Writes content exactly as given and does not encrypt it, so callers must pass bytes that
        /// are already in encrypted form, such as an instance's Content.
        /// </summary>
        public static void Update(long id, string name, byte[] content, long accountID)
        {
            UpdateEntity(Metadata.CommandTexts.Update, delegate (DbCommand command)
            {
                DALHelper.AddParam(command, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(command, Metadata.Columns.Name, name);
                DALHelper.AddParam(command, Metadata.Columns.Content, content);
                DALHelper.AddParam(command, Metadata.Columns.AccountID, accountID);
            });
        }

        /// <summary>
        /// Persists the in-memory name, content and account; changes made through the Value setter
        /// reach the database only through this call.
        /// </summary>
        public override void Update()
        {
            Update(ID, _Name, _Content, _AccountID);
        }

        /// <summary>
        /// Returns null when LoadEntity finds no row for the ID.
        /// </summary>
        static ISecureData Load(long id)
        {
            var securedata = new SecureData(id);
            if (!LoadEntity(Metadata.CommandTexts.Load, securedata, delegate (SecureData securedataObj, DbDataReader reader)
            {
                securedataObj._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
                securedataObj._Content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
                securedataObj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
            }))
            {
                return null;
            }

            return securedata;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        public static void Delete(ISecureData data)
        {
            // Deletes the row by the object's ID only; the object itself is left unchanged in
            // memory.
            DeleteEntity(Metadata.CommandTexts.Delete, data.ID);
        }

        /// <summary>
        /// Returns the existing row for this name and account. If there is none, it inserts one
        /// that holds an encrypted empty string, so the caller never gets null from a successful
        /// call.
        /// </summary>
        public static ISecureData Ensure(string name, long accountID)
        {
            var data = LoadByKey(name, accountID);
            if (null == data)
			{
                data = Create(name, "", accountID);
            }

            return data;			
        }

        public static ISecureData LoadByKey(string name, long accountID)
        {
            // Name together with AccountID forms the lookup key, so the same name can exist under
            // different accounts.
            var command = DALHelper.CreateSqlCommand(Metadata.CommandTexts.LoadByKey);
            DALHelper.AddParam(command, Metadata.Columns.Name, name);
            DALHelper.AddParam(command, Metadata.Columns.AccountID, accountID);

            using (var reader = DALHelper.ExecuteReader(command))
            {
                // Returns the first matching row and ignores any others that share the key; if no
                // row matches, the method falls through and returns null.
                while (reader.Read())
                {
                    var data = new SecureData(DALHelper.GetInt64(reader, EntityBase.Metadata.Columns.ID));
                    LoadFromReader(data, reader);
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns rows for all accounts; an empty table gives an empty array rather than null.
        /// </summary>
        public static ISecureData[] GetAll()
        {
            SecureData data;
            var retList = new List<SecureData>();

            using (DbDataReader reader = DALHelper.CreateReader(Metadata.CommandTexts.GetAll))
            {
                while (reader.Read())
                {
                    data = new SecureData(DALHelper.GetInt64(reader, EntityBase.Metadata.Columns.ID));
                    LoadFromReader(data, reader);
                    retList.Add(data);
                }
            }

            return retList.ToArray();
        }

        /// <summary>
        /// Fills the fields from the current reader row after the constructor has set the ID;
        /// LoadByKey, GetAll and GetByAccountID all use it. Load's delegate repeats the same
        /// mapping, so a column change must be made in both places.
        /// </summary>
        static void LoadFromReader(SecureData securedataObj, DbDataReader reader)
        {
            securedataObj._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
            securedataObj._Content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
            securedataObj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
        }

        /// <summary>
        /// Works like GetAll but is filtered to one account; an account with no rows gives an empty
        /// array.
        /// </summary>
        public static ISecureData[] GetByAccountID(long accountID)
        {
            SecureData data;
            var retList = new List<SecureData>();

            using (DbDataReader reader = DALHelper.CreateReader(Metadata.CommandTexts.GetByAccountID, Metadata.Columns.AccountID, accountID))
            {
                while (reader.Read())
                {
                    data = new SecureData(DALHelper.GetInt64(reader, EntityBase.Metadata.Columns.ID));
                    LoadFromReader(data, reader);
                    retList.Add(data);
                }
            }

            return retList.ToArray();
        }

        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Name = "Name";
                public static readonly string Content = "Content";
                public static readonly string AccountID = "AccountID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM SecureContainer WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM SecureContainer WHERE ID=@ID";
                /// <summary>
                /// Parameter names are built from the column names, so the AddParam calls in Update
                /// must use these same Columns fields.
                /// </summary>
                public static readonly string Update = "UPDATE SecureContainer SET " +
                                        Columns.Name + "=@" + Columns.Name + ", " +
                                        Columns.AccountID + "=@" + Columns.AccountID + ", " +
                                        Columns.Content + "=@" + Columns.Content +
                                        " WHERE ID=@ID";
                /// <summary>
                /// Column names also serve as parameter names here, which is why Create passes the
                /// Columns fields to AddParam.
                /// </summary>
                public static readonly string Insert = "INSERT INTO SecureContainer (" +
                                        Columns.Name + ", " + Columns.AccountID + ", " + Columns.Content + ") VALUES (@" +
                                        Columns.Name + ", @" + Columns.AccountID + ", @" + Columns.Content + ")";
                public static readonly string GetAll = "SELECT * FROM SecureContainer";
                public static readonly string GetByAccountID = "SELECT * FROM SecureContainer WHERE AccountID=@AccountID";
                public static readonly string LoadByKey = "SELECT * FROM SecureContainer WHERE Name=@Name AND AccountID=@AccountID";
            }
        }
    }
}
