/*
 * Links each open trade to one trading plan, stored as rows of the TradingPlans_X_OpenTradeID
 * table. Static methods bind the SQL texts in Metadata through DALHelper and pass them to the
 * EntityBase helpers. Every row read goes through LoadProcedure, which copies the two ID columns
 * into the private fields. SetTradingPlanToPosition and DeleteByOpenTradeID build on
 * LoadByOpenTradeID, which allows at most one plan row per open trade and throws if it finds more.
 */
namespace PriraTor.ObjectModel
{
    using System.Data.Common;
    using System.Diagnostics;
    using System.Linq;

    [DebuggerDisplay("Tag OpenTradeID={_OpenTradeID}, ID={_ID}")]
    public partial class TradingPlan_X_OpenTradeID : EntityBase
    {
        private long _OpenTradeID;
        private long _TradingPlanID;

        public long OpenTradeID { get { return _OpenTradeID; } }

        /// <summary>
        /// The private setter lets SetTradingPlanToPosition repoint a loaded link before it calls
        /// Update, while outside callers can only read the value.
        /// </summary>
        public long TradingPlanID { get { return _TradingPlanID; } private set { _TradingPlanID = value; } }

        #region Constructors

        /// <summary>
        /// Inserts a row and reads it back: the long returned by CreateEntity is used as the row ID
        /// for Load, so the caller gets the stored values, or null if no row with that ID is found.
        /// </summary>
        public static TradingPlan_X_OpenTradeID Create(long openTradeID, long tradingPlanID)
        {
            return Load(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                    {
                        DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                        DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
                    }));
        }

        #endregion

        #region Update

        /// <summary>
        /// Rewrites both ID columns of row id in one statement, so the current OpenTradeID must be
        /// passed even when only the plan changes.
        /// </summary>
        public static void Update(long id, long openTradeID, long tradingPlanID)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                       cmd =>
                           {
                               DALHelper.AddParam(cmd, Metadata.Columns.ID, id);
                               DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                               DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
                           });
        }

        public override void Update()
        {
            Update(ID, _OpenTradeID, _TradingPlanID);
        }
        #endregion

        #region Load

        public static TradingPlan_X_OpenTradeID Load(long id)
        {
            var item = new TradingPlan_X_OpenTradeID(id);

            // When LoadEntity reads no row for this ID, the partly built object is dropped and
            // null is returned.
            if (LoadEntity(Metadata.CommandTexts.Load, item, (e, reader) => LoadProcedure(e, reader)))
            {
                return item;
            }

            return null;
        }

        private static void LoadProcedure(TradingPlan_X_OpenTradeID e, DbDataReader row)
        {
            e._OpenTradeID = DALHelper.GetInt64(row, Metadata.Columns.OpenTradeID);
            e._TradingPlanID = DALHelper.GetInt64(row, Metadata.Columns.TradingPlanID);
        }

        #endregion

        #region Delete

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        #endregion

        #region Finders

        public static TradingPlan_X_OpenTradeID[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, i => new TradingPlan_X_OpenTradeID(i), LoadProcedure);
        }
        /// <summary>
        /// The count check keeps one plan per open trade: no row gives null, one row gives that
        /// link, and two or more rows for the same trade raise an exception instead of picking one.
        /// </summary>
        public static TradingPlan_X_OpenTradeID LoadByOpenTradeID(long openTradeID)
        {
            var lst = GetByID(openTradeID, Metadata.CommandTexts.LoadByOpenTradeID, Metadata.Columns.OpenTradeID,
                i => new TradingPlan_X_OpenTradeID(i), LoadProcedure);
            if (lst.Count() == 0)
                return null;
            else if (lst.Count() == 1)
                return lst[0];
            else
                throw new System.Exception("Db inconsistency");
        }
        /// <summary>
        /// Despite the parameter name, the value is matched against the TradingPlanID column, so
        /// the result lists every open trade linked to one plan and may be empty.
        /// </summary>
        public static TradingPlan_X_OpenTradeID[] LoadByTradingPlanID(long openTradeID)
        {
            return GetByID(openTradeID, Metadata.CommandTexts.LoadByTradingPlanID, Metadata.Columns.TradingPlanID,
                i => new TradingPlan_X_OpenTradeID(i), LoadProcedure);
        }
        #endregion


        /// <summary>
        /// Does nothing when the trade has no link, and like LoadByOpenTradeID it throws if the
        /// trade has several.
        /// </summary>
        public static void DeleteByOpenTradeID(long openTradeID)
        {
            TradingPlan_X_OpenTradeID obj = LoadByOpenTradeID(openTradeID);
            if (obj != null)
                obj.Delete();
        }

        /// <summary>
        /// Acts as an upsert on the open trade: with no link a row is inserted, otherwise the
        /// single existing row is repointed. For example, trade 42 linked to plan 3 and called with
        /// plan 7 ends with one row 42→7, not two.
        /// </summary>
        public static void SetTradingPlanToPosition(long tradingPlanID, long openTradeID)
        {
            var t_x_o = LoadByOpenTradeID(openTradeID);

            if (t_x_o == null)
                Create(openTradeID, tradingPlanID);
            else
            {
                t_x_o.TradingPlanID = tradingPlanID;
                t_x_o.Update();
            }
        }
        #region Metadata

        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string ID = "ID";
                public static readonly string OpenTradeID = "OpenTradeID";
                public static readonly string TradingPlanID = "TradingPlanID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = @"SELECT * FROM TradingPlans_X_OpenTradeID WHERE ID=@ID";
                public static readonly string Delete = @"DELETE FROM TradingPlans_X_OpenTradeID WHERE ID=@ID";
                public static readonly string Update =
                    @"UPDATE TradingPlans_X_OpenTradeID SET OpenTradeID=@OpenTradeID, TradingPlanID=@TradingPlanID  WHERE ID=@ID";
                public static readonly string Insert =
                    @"INSERT INTO TradingPlans_X_OpenTradeID (OpenTradeID, TradingPlanID) VALUES (@OpenTradeID, @TradingPlanID)";
                public static readonly string GetAll = @"SELECT * FROM TradingPlans_X_OpenTradeID";
                public static readonly string LoadByOpenTradeID = @"SELECT * FROM TradingPlans_X_OpenTradeID WHERE OpenTradeID=@OpenTradeID";
                public static readonly string LoadByTradingPlanID = @"SELECT * FROM TradingPlans_X_OpenTradeID WHERE TradingPlanID=@TradingPlanID";

            }
        }

        #endregion
    }
}
