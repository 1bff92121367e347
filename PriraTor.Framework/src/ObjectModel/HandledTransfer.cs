/*
 * Records a transfer that has been handled, with its transfer ID, an In or Out direction and the
 * account it belongs to, in the HandledTransfers table. Create inserts a row and reloads it by the
 * new ID, returning it as IHandledTransfer. Load and GetAll build instances from an ID and
 * complete them with Fill. Update writes the in-memory fields back to the row, and Delete removes
 * the row by ID.
 */
using System.Data.Common;

namespace PriraTor.ObjectModel
{
    public partial class HandledTransfer : EntityBase, IHandledTransfer
    {
        #region Pproperties

        /// <summary>
        /// Has no setter, so outside this class it changes only through Fill when a row is read.
        /// </summary>
        private string _TransferID;
        /// <summary>
        /// Gets transfer ID
        /// </summary>
        public string TransferID { get { return _TransferID; } }


        /// <summary>
        /// Stored as an integer, In as 0 and Out as 1; Fill casts the stored integer back without
        /// checking it, so a value of 2 becomes an unnamed Direction.
        /// </summary>
        public enum Direction { In = 0, Out };
        private Direction _Direction;
        /// <summary>
        /// Gets or sets transfer direction
        /// </summary>
        public Direction Dir { get { return _Direction; } set { _Direction = value; } }


        private long _AccountID;
        /// <summary>
        /// Gets or sets corresponding account ID 
        /// </summary>
        public long AccountID { get { return _AccountID; } set { _AccountID = value; } }
        #endregion

        #region Methods
        public static IHandledTransfer Create(string transferID, Direction direction, long accountID)
        {
            return Load(
                EntityBase.CreateEntity(
                    Metadata.CommandTexts.Insert, 
                    delegate(DbCommand cmd)
                    {
                        DALHelper.AddParam(cmd, Metadata.Columns.TransferID, transferID);
                        // The enum is passed as its integer value to match the integer the column
                        // holds and that Fill reads back.
                        DALHelper.AddParam(cmd, Metadata.Columns.Direction, (int)direction);
                        DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                    }
                )
            );
        }

        private static void Update(long id, string transferID, Direction direction, long accountID)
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
            // Writes all three fields, including the current TransferID and the in-memory
            // AccountID, to the row matching this instance's ID.
            Update(ID, _TransferID, _Direction, _AccountID);
        }

        public static IHandledTransfer Load(long id)
        {
            HandledTransfer item = new HandledTransfer(id);

            // LoadEntity runs the ID select and passes the reader to Fill; when it reports false
            // the method returns null rather than the partly built instance.
            if (!LoadEntity<HandledTransfer>(Metadata.CommandTexts.Load, item, Fill))
                return null;

            return item;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        private static void Fill(HandledTransfer entity, DbDataReader reader)
        {
            entity._Direction = (Direction)DALHelper.GetInt32(reader, Metadata.Columns.Direction);
            entity._TransferID = DALHelper.GetString(reader, Metadata.Columns.TransferID);
            entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
        }

        public static IHandledTransfer[] GetAll()
        {
            // Each row ID gets a fresh HandledTransfer from the factory, then Fill completes it,
            // the same path Load uses for a single row.
            return EntityBase.GetAll(
                Metadata.CommandTexts.GetAll,
                delegate(long id) { return new HandledTransfer(id); },
                Fill
            );
        }

        #region Metadata
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string TransferID;
                public static readonly string Direction;
                public static readonly string AccountID;

                static Columns()
                {
                    TransferID = "TransferID";
                    Direction = "Direction";
                    AccountID = "AccountID";
                }
            }

            public static class CommandTexts
            {
                public static readonly string Load;
                public static readonly string LoadByTransferID;
                public static readonly string Insert;
                public static readonly string Update;
                public static readonly string Delete;
                public static readonly string GetAll;

                static CommandTexts()
                {
                    Load = @"SELECT * FROM HandledTransfers WHERE ID=@ID";
                    LoadByTransferID = @"SELECT * FROM HandledTransfers WHERE TransferID=@TransferID AND Direction=@Direction";
                    Insert = @"INSERT INTO HandledTransfers (TransferID, Direction, AccountID) VALUES (@TransferID, @Direction, @AccountID)";
                    Update = @"UPDATE HandledTransfers SET TransferID=@TransferID, Direction=@Direction, AccountID=@AccountID WHERE ID=@ID";
                    Delete = @"DELETE FROM HandledTransfers WHERE ID=@ID";
                    GetAll = @"SELECT * FROM HandledTransfers";
                }
            }
        }
        #endregion
        #endregion
    }
}
