/*
 * Splits an open trade across virtual accounts: each row of VirtualAccount_X_Positions gives one
 * account's share of one trade as a decimal Percentage. Static methods bind the Metadata SQL texts
 * through DALHelper and pass them to the EntityBase helpers, with LoadProcedure copying each row
 * read into the private fields. Results are handed out as IVirtualAccount_X_Positions. Unlike the
 * trading-plan link, a trade may have any number of rows here, so the finders return arrays.
 */
namespace PriraTor.ObjectModel
{
    using System.Data.Common;
    using System.Diagnostics;

    using PriraTor.Database.Extensibility.Model;

    [DebuggerDisplay("Tag OpenTradeID={_OpenTradeID}, ID={_ID}")]
    public partial class VirtualAccount_X_Positions : EntityBase, IVirtualAccount_X_Positions
    {
        private long _OpenTradeID;
        private long _VirtualAccountID;
        /// <summary>
        /// Stored and read back as a decimal without change; nothing here checks its range or that
        /// the shares of one trade reach any total.
        /// </summary>
        private decimal _Percentage;

        public long OpenTradeID { get { return _OpenTradeID; } }

        public long AccountID { get { return _VirtualAccountID; } private set { _VirtualAccountID = value; } }

        /// <summary>
        /// The public setter only changes memory; call Update to write the new share to the
        /// database.
        /// </summary>
        public decimal Percentage { get { return _Percentage; } set { _Percentage = value; } }

        #region Constructors

        /// <summary>
        /// Inserts a row and rereads it through Load with the long returned by CreateEntity, so the
        /// result carries the stored values, or is null if no row with that ID is found.
        /// </summary>
        public static IVirtualAccount_X_Positions Create(long openTradeID, long accountID, decimal percentage)
        {
            return Load(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                    DALHelper.AddParam(cmd, Metadata.Columns.Percentage, percentage);
                }));
        }

        #endregion

        #region Update

        /// <summary>
        /// Overwrites all three columns of row id, so the current trade and account IDs must be
        /// passed along with a changed percentage.
        /// </summary>
        public static void Update(long id, long openTradeID, long accountID, decimal percentage)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                       cmd =>
                       {
                           DALHelper.AddParam(cmd, Metadata.Columns.ID, id);
                           DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                           DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                           DALHelper.AddParam(cmd, Metadata.Columns.Percentage, percentage);
                       });
        }

        public override void Update()
        {
            Update(ID, _OpenTradeID, _VirtualAccountID, _Percentage);
        }
        #endregion

        #region Load

        public static IVirtualAccount_X_Positions Load(long id)
        {
            var item = new VirtualAccount_X_Positions(id);

            // When LoadEntity reads no row for this ID, the object is discarded and null is
            // returned.
            if (LoadEntity(Metadata.CommandTexts.Load, item, (e, reader) => LoadProcedure(e, reader)))
            {
                return item;
            }

            return null;
        }

        private static void LoadProcedure(VirtualAccount_X_Positions e, DbDataReader row)
        {
            e._OpenTradeID = DALHelper.GetInt64(row, Metadata.Columns.OpenTradeID);
            e._VirtualAccountID = DALHelper.GetInt64(row, Metadata.Columns.AccountID);
            e._Percentage = DALHelper.GetDecimal(row, Metadata.Columns.Percentage);
        }

        #endregion

        #region Delete

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes by row ID without loading the entity first, for callers that hold only the ID.
        /// </summary>
        public static void Delete(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        #endregion

        #region Finders

        public static IVirtualAccount_X_Positions[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, i => new VirtualAccount_X_Positions(i), LoadProcedure);
        }
        /// <summary>
        /// Returns one element per account holding a share of the trade, or an empty array when
        /// there is none. For example, a trade split over accounts 1 and 2 gives two entries, each
        /// with its own Percentage.
        /// </summary>
        public static IVirtualAccount_X_Positions[] LoadByOpenTradeID(long openTradeID)
        {
            return GetByID(openTradeID, Metadata.CommandTexts.LoadByOpenTradeID, Metadata.Columns.OpenTradeID,
                i => new VirtualAccount_X_Positions(i), LoadProcedure);
        }
        /// <summary>
        /// Lists every share one account holds across all trades, or an empty array when it holds
        /// none.
        /// </summary>
        public static IVirtualAccount_X_Positions[] LoadByAccountID(long accountID)
        {
            return GetByID(accountID, Metadata.CommandTexts.LoadByAccountID, Metadata.Columns.AccountID,
                i => new VirtualAccount_X_Positions(i), LoadProcedure);
        }
        #endregion


        public static void DeleteByOpenTradeID(long openTradeID)
        {
        }

        #region Metadata

        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string ID = "ID";
                public static readonly string OpenTradeID = "OpenTradeID";
                public static readonly string AccountID = "AccountID";
                public static readonly string Percentage = "Percentage";
            }

            public static class CommandTexts
            {
                public static readonly string Load = @"SELECT * FROM VirtualAccount_X_Positions WHERE ID=@ID";
                public static readonly string Delete = @"DELETE FROM VirtualAccount_X_Positions WHERE ID=@ID";
                public static readonly string Update =
                    @"UPDATE VirtualAccount_X_Positions SET OpenTradeID=@OpenTradeID, AccountID=@AccountID, Percentage=@Percentage  WHERE ID=@ID";
                public static readonly string Insert =
                    @"INSERT INTO VirtualAccount_X_Positions (OpenTradeID, AccountID, Percentage) VALUES (@OpenTradeID, @AccountID, @Percentage)";
                public static readonly string GetAll = @"SELECT * FROM VirtualAccount_X_Positions";
                public static readonly string LoadByOpenTradeID = @"SELECT * FROM VirtualAccount_X_Positions WHERE OpenTradeID=@OpenTradeID";
                public static readonly string LoadByAccountID = @"SELECT * FROM VirtualAccount_X_Positions WHERE AccountID=@AccountID";
                public static readonly string LoadByOpenTradeIDAndAccountID = @"SELECT * FROM VirtualAccount_X_Positions WHERE AccountID=@AccountID AND OpenTradeID=@OpenTradeID";

            }
        }

        #endregion
    }
}
