/*
 * Maps rows of the HandledTransfers table to HandledTransfer objects, using EntityBase's general
 * helpers to create, load, update, delete and list rows. Each operation passes a command text from
 * the nested Metadata class plus a delegate. Create and Update use the delegate to add parameters,
 * while Load and GetAll hand each row to Fill, which copies three columns into the private fields.
 * Create inserts a row and then reloads it by its new ID, and the public Update writes the fields
 * back as they currently stand.
 */
using System.Data;
using System.Data.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    public class HandledTransfer : EntityBase, IHandledTransfer
    {
        #region Constructors
        /// <summary>
        /// Protected, so outside callers get instances only through Create or GetAll; the ID comes
        /// from the database and the other fields from Fill.
        /// </summary>
        protected HandledTransfer(long id) : base(id) { }
        #endregion

        #region Properties
        private string _TransferID;
        /// <summary>
        /// There is no setter, so only Fill assigns this and it always holds the stored value.
        /// </summary>
        public string TransferID { get { return _TransferID; } }

        private TransferDirection _Direction;
        public TransferDirection Dir { get { return _Direction; } set { _Direction = value; } }

        private long _AccountID;
        public long AccountID { get { return _AccountID; } set { _AccountID = value; } }
        #endregion

        #region Methods
            #region Create
            public static IHandledTransfer Create(
                string transferID,
                TransferDirection direction,
                long accountID
                )
            {
                // CreateEntity runs the insert with the parameters the delegate adds and returns
                // the new row's ID; Direction is stored as its integer value.
                long id = EntityBase.CreateEntity(
                    Metadata.CommandTexts.Insert,
                    delegate(DbCommand cmd)
                    {
                        DALHelper.AddParam(cmd, Metadata.Columns.TransferID, transferID);
                        DALHelper.AddParam(cmd, Metadata.Columns.Direction, (int)direction);
                        DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                    }
                    );
                // Reloading, rather than building the object from the arguments, means the result
                // carries what the database stored; it is null if no row is found for the ID.
                return Load(id);
            }
            #endregion

            #region Update
            private static void Update(
                long id,
                string transferID,
                TransferDirection direction,
                long accountID
                )
            {
                EntityBase.UpdateEntity(
                    Metadata.CommandTexts.Update,
                    delegate(DbCommand cmd)
                    {
                        DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                        DALHelper.AddParam(cmd, Metadata.Columns.TransferID, transferID);
                        DALHelper.AddParam(cmd, Metadata.Columns.Direction, (int)direction);
                        DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                    }
                    );
            }

            public override void Update()
            {
                // Saves the current field values, including any changes to Dir or AccountID;
                // TransferID is written back unchanged because it cannot be set.
                Update(ID, _TransferID, _Direction, _AccountID);
            }

            #endregion

            #region Load
            private static IHandledTransfer Load(long id)
            {
                var instance = new HandledTransfer(id);
                var loaded = EntityBase.LoadEntity<HandledTransfer>(Metadata.CommandTexts.Load, instance, Fill);
                // LoadEntity reports false when the query finds no row, so callers get null rather
                // than an object with unset fields.
                if (!loaded) return null;
                return instance;
            }

            #endregion

            #region Delete
            public override void Delete()
            {
                DeleteEntity(Metadata.CommandTexts.Delete);
            }
            #endregion

            #region Fill
            private static void Fill(HandledTransfer entity, DbDataReader reader)
            {
                // Casts the stored integer back to the enum, matching the (int) cast on write; an
                // integer with no named member still casts without an error.
                entity._Direction = (TransferDirection)DALHelper.GetInt32(reader, Metadata.Columns.Direction);
                entity._TransferID = DALHelper.GetString(reader, Metadata.Columns.TransferID);
                entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
            }
            #endregion

            #region GetAll
            public static IHandledTransfer[] GetAll()
            {
                // The delegate builds a bare instance for each row ID, and Fill then sets its
                // fields from the same row.
                var items = GetAll<HandledTransfer>(
                    Metadata.CommandTexts.GetAll,
                    delegate(long id)
                    {
                        var instance = new HandledTransfer(id);
                        return instance;
                    },
                    Fill
                    );
                return items;
            }

        #endregion
        #endregion

        #region Nested types

        #region Metadata class
        protected static class Metadata
        {
            public static class Columns
            {
                /// <summary>
                /// These names match both the table columns and the parameter names used in
                /// CommandTexts.
                /// </summary>
                public static readonly string
                    TransferID = "TransferID",
                    Direction = "Direction",
                    AccountID = "AccountID";
            }

            public static class CommandTexts
            {
                public static readonly string
                    Load = "SELECT * FROM HandledTransfers WHERE ID=@ID",
                    LoadByTransferID = "SELECT * FROM HandledTransfers WHERE TransferID=@TransferID AND Direction=@Direction",
                    Insert = "INSERT INTO HandledTransfers (TransferID, Direction, AccountID) VALUES (@TransferID, @Direction, @AccountID)",
                    Update = "UPDATE HandledTransfers SET TransferID=@TransferID, Direction=@Direction, AccountID=@AccountID WHERE ID=@ID",
                    Delete = "DELETE FROM HandledTransfers WHERE ID=@ID",
                    GetAll = "SELECT * FROM HandledTransfers";
            }
        } 
        #endregion

        #endregion
    }
}
