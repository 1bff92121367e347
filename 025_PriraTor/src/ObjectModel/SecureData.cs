/*
 * Stores named secrets per account in the SecureContainer table, holding each secret as encrypted
 * text kept in a byte array. Value encrypts and decrypts through Security with the class key PWD.
 * EncryptedValue converts between that encrypted text and the UTF-8 bytes in _Content, and
 * _Content is what is read from and written to the Content column. Create, LoadByKey, Ensure and
 * the list loaders return entities filled by Fill, and Update writes the current fields back by
 * ID. Name and AccountID together form the lookup key used by LoadByKey and Ensure.
 */
using System.Text;
using System.Data.Common;
using System.Collections.Generic;
using System.Reflection;
using PriraTor.Utils;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    [System.Diagnostics.DebuggerDisplay("SecureData Name={_Name}, Value={_Value}, ID={_ID}")]
    public class SecureData : EntityBase, ISecureData
    {
        #region Members

        private string _Name;
        /// <summary>
        /// Holds the UTF-8 bytes of the encrypted text, never the plain value; Update writes these
        /// bytes unchanged to the Content column.
        /// </summary>
        private byte[] _Content;
        private long _AccountID;

        #endregion  // Members

        #region Properties

        /// <summary>
        /// Read-only here; the account is set at creation and can only be changed through the
        /// static Update.
        /// </summary>
        public long AccountID
        {
            get { return _AccountID; }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
            }
        }

        public byte[] Content
        {
            get { return _Content; }
        }

        /// <summary>
        /// Each read decrypts afresh and each write re-encrypts, so setting Value changes only
        /// _Content in memory until Update is called.
        /// </summary>
        public string Value
        {
            get { return Security.Decrypt(EncryptedValue, PWD); }
            set {
                EncryptedValue = Security.Encrypt(value, PWD);
            }
        }

        /// <summary>
        /// Round trip: setting this to an encrypted string stores its UTF-8 bytes in _Content, and
        /// reading turns those bytes back into the same string.
        /// </summary>
        public string EncryptedValue
        {
            get { return System.Text.Encoding.UTF8.GetString(_Content); }
            set { _Content = System.Text.Encoding.UTF8.GetBytes(value); }
        }
        #endregion  // Properties
        
        protected SecureData (long id)
            : base (id)
        {
        }
        #region Methods

        #region Static methods
        
        /// <summary>
        /// Encrypts first, then inserts the UTF-8 bytes of the encrypted text, the same form
        /// EncryptedValue produces; the new row is read back through Load, so if the load fails the
        /// caller gets null instead of an object.
        /// </summary>
        public static ISecureData Create(string name, string value, long accountID)
        {
            // The parameter is reassigned here, so the plain value is no longer used after this
            // line.
            value = Security.Encrypt(value, PWD);

            return Load(CreateEntity(Metadata.CommandTexts.Insert,
                delegate (DbCommand cmd) {                   
                    DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                    DALHelper.AddParam(cmd, Metadata.Columns.Content, System.Text.Encoding.UTF8.GetBytes(value));
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
               }
            ));
        }

        /// <summary>
        /// Takes the content as raw bytes, so callers pass already-encrypted bytes such as
        /// _Content, because Value decrypts whatever this column holds.
        /// </summary>
        public static void Update(long id, string name, byte[] content, long accountID)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                delegate (DbCommand cmd) {
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                    DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
               }
            );
        }

        public override void Update()
        {
            Update(ID, _Name, _Content, _AccountID);
        }

        /// <summary>
        /// Private; returns null when LoadEntity reports no row for the ID.
        /// </summary>
        private static ISecureData Load(long id)
        {
            SecureData entity = new SecureData(id);

            if (!LoadEntity<SecureData>(Metadata.CommandTexts.Load, entity, Fill))
            {
                return null;
            }

            return entity;
        }
        
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes by the ID of the given object, which may be any ISecureData implementation; the
        /// argument must not be null, because its ID is read directly.
        /// </summary>
        public static void Delete(ISecureData data)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, data.ID);
        }

        /// <summary>
        /// Returns the existing secret for this name and account, or creates one holding the
        /// encrypted empty string, so the new entry has encrypted content instead of a null
        /// Content.
        /// </summary>
        public static ISecureData Ensure(string name, long accountID)
        {
            return LoadByKey(name, accountID) ?? Create(name, "", accountID);
        }

        public static ISecureData LoadByKey(string name, long accountID)
        {
            // Builds the command directly instead of going through an EntityBase helper, and binds
            // both key parts so the WHERE clause matches name and account together.
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.LoadByKey);
            DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);

            using (DbDataReader reader = DALHelper.ExecuteReader(cmd))
            {
                // The loop body returns on the first row, so at most one entity is produced: if
                // several rows share the key, only the first one the reader returns is used, and
                // no rows gives null.
                while (reader.Read())
                {
                    SecureData entity = new SecureData(DALHelper.GetInt64(reader, ObjectModel.EntityBase.Metadata.Columns.ID));
                    Fill(entity, reader);
                    return entity;
                }

                return null;
            }
        }

        /// <summary>
        /// Loads every secret for every account; each row's ID is read from EntityBase's ID column
        /// before Fill sets the remaining fields.
        /// </summary>
        public static ISecureData[] GetAll()
        {
            List<SecureData> list = new List<SecureData>();

            using (DbDataReader reader = DALHelper.CreateReader(Metadata.CommandTexts.GetAll))
            {
                while (reader.Read())
                {
                    SecureData entity = new SecureData(DALHelper.GetInt64(reader, ObjectModel.EntityBase.Metadata.Columns.ID));
                    Fill(entity, reader);
                    list.Add(entity);
                }
            }

            return list.ToArray();
        }

        static void Fill(SecureData entity, DbDataReader reader)
        {
            entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
            // The nullable reader variant lets a NULL Content column load as well as a filled one.
            entity._Content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
            entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
        }

        public static ISecureData[] GetByAccountID(long accountID)
        {
            List<SecureData> list = new List<SecureData>();

            using (DbDataReader reader = DALHelper.CreateReader(Metadata.CommandTexts.GetByAccountID, Metadata.Columns.AccountID, accountID))
            {
                while (reader.Read())
                {
                    SecureData entity = new SecureData(DALHelper.GetInt64(reader, ObjectModel.EntityBase.Metadata.Columns.ID));
                    Fill(entity, reader);
                    list.Add(entity);
                }
            }

            return list.ToArray();
        }

        #endregion  // Static methods

        #endregion	// Methods
        
        /// <summary>
        /// The key passed to Security.Encrypt and Security.Decrypt by both Value and Create, so
        /// both paths use the same key.
        /// </summary>
        static readonly string PWD = "ENCRYPTION-PASSWORD-PLACEHOLDER";

        protected static class Metadata
        {
            public static class Columns
            {
                #region Column constants

                public static readonly string Name = "Name";
                public static readonly string Content = "Content";                
                public static readonly string AccountID = "AccountID";               

                #endregion
            }

            public static class CommandTexts
            {
                public static readonly string Load  = "SELECT * FROM SecureContainer WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM SecureContainer WHERE ID=@ID";
                public static readonly string Update = "UPDATE SecureContainer SET Name=@Name, AccountID=@AccountID, Content=@Content WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO SecureContainer (Name, AccountID, Content) VALUES (@Name, @AccountID, @Content)";
                public static readonly string GetAll = "SELECT * FROM SecureContainer";
                public static readonly string GetByAccountID = "SELECT * FROM SecureContainer WHERE AccountID=@AccountID";
                public static readonly string LoadByKey = "SELECT * FROM SecureContainer WHERE Name=@Name AND AccountID=@AccountID";
            }
        }
    }
}
