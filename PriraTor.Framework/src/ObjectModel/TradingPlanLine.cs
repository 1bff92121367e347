/*
 * Records, for each open trade, which trading plan line definitions have been met, as rows of
 * OpenTradeID, TradingPlanLineDefinitionID and FulFilled in TradingPlanLines. The three properties
 * are read-only and are set only by Populate when a row is read, so a changed state is written
 * through the static Update or by creating or deleting rows. SetConnection and RemoveConnection
 * form a toggle: marking a line inserts a row with FulFilled set to true, and unmarking finds the
 * row for the trade and definition pair and deletes it. Loading by trade returns every row for
 * that trade, while the pair lookup returns at most one.
 */
using System.Data.Common;
using System.Linq;

namespace PriraTor.ObjectModel
{
    public partial class TradingPlanLine : EntityBase
    {
        #region Constants
        /// <summary>
        /// Parameter names in these SQL texts must match the Columns strings, because
        /// DALHelper.AddParam binds by those names.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string OpenTradeID;
                public static readonly string TradingPlanLineDefinitionID;
                public static readonly string FulFilled;

                static Columns()
                {
                    OpenTradeID = "OpenTradeID";
                    TradingPlanLineDefinitionID = "TradingPlanLineDefinitionID";
                    FulFilled = "FulFilled";
                }
            }

            public static class CommandTexts
            {
                public static readonly string Load;
                public static readonly string Delete;
                public static readonly string Update;
                public static readonly string Insert;
                public static readonly string GetAll;
                public static readonly string LoadByOpenTradeID;
                public static readonly string LoadByOpenTradeIDAndLineDefinitionID;

                static CommandTexts()
                {
                    Load = "SELECT * FROM TradingPlanLines WHERE ID=@ID";
                    Delete = "DELETE FROM TradingPlanLines WHERE ID=@ID";
                    Update = "UPDATE TradingPlanLines SET OpenTradeID=@OpenTradeID, TradingPlanLineDefinitionID=@TradingPlanLineDefinitionID, FulFilled=@FulFilled" +
                        " WHERE ID=@ID";
                    Insert = "INSERT INTO TradingPlanLines (OpenTradeID, TradingPlanLineDefinitionID, FulFilled) " +
                        "VALUES (@OpenTradeID, @TradingPlanLineDefinitionID, @FulFilled)";
                    GetAll = "SELECT * FROM TradingPlanLines";
                    LoadByOpenTradeID = "SELECT * FROM TradingPlanLines WHERE OpenTradeID=@OpenTradeID";
                    LoadByOpenTradeIDAndLineDefinitionID = "SELECT * FROM TradingPlanLines WHERE OpenTradeID=@OpenTradeID AND TradingPlanLineDefinitionID=@TradingPlanLineDefinitionID";
                }
            }
        }
        #endregion

        #region Properties
        private long _OpenTradeID;
        public long OpenTradeID => _OpenTradeID;

        private long _TradingPlanLineDefinitionID;
        public long TradingPlanLineDefinitionID => _TradingPlanLineDefinitionID;

        private bool _FulFilled;
        public bool FulFilled => _FulFilled;
        #endregion

        #region Services methods
        /// <summary>
        /// Creates a trading plan line for the given open trade and line definition.
        /// </summary>
        /// <returns>The new trading plan line</returns>
        public static TradingPlanLine Create(long openTradeId, long tradingPlanDefinitionID, bool completed)
        {
            // The value returned by CreateEntity is used as the new row's ID when the row is
            // reloaded in the return statement.
            var tradingPlanLine = CreateEntity(Metadata.CommandTexts.Insert,
                comm =>
                {
                    DALHelper.AddParam(comm, Metadata.Columns.OpenTradeID, openTradeId);
                    DALHelper.AddParam(comm, Metadata.Columns.TradingPlanLineDefinitionID, tradingPlanDefinitionID);
                    DALHelper.AddParam(comm, Metadata.Columns.FulFilled, completed);
                });

            return Load(tradingPlanLine);
        }

        /// <summary>
        /// Shared by every read path; it expects the reader to be positioned on a row that has all
        /// three columns.
        /// </summary>
        private static void Populate(TradingPlanLine holder, DbDataReader reader)
        {
            holder._OpenTradeID = DALHelper.GetInt64(reader, Metadata.Columns.OpenTradeID);
            holder._TradingPlanLineDefinitionID = DALHelper.GetInt64(reader, Metadata.Columns.TradingPlanLineDefinitionID);
            holder._FulFilled = DALHelper.GetBoolean(reader, Metadata.Columns.FulFilled);
        }

        public static void Update(long id, long openTradeId, long tradingPlanDefinitionID, bool completed)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                comm =>
                {
                    DALHelper.AddParam(comm, EntityBase.Metadata.Columns.ID, id);

                    DALHelper.AddParam(comm, Metadata.Columns.OpenTradeID, openTradeId);
                    DALHelper.AddParam(comm, Metadata.Columns.TradingPlanLineDefinitionID, tradingPlanDefinitionID);
                    DALHelper.AddParam(comm, Metadata.Columns.FulFilled, completed);
                });
        }

        /// <summary>
        /// Update record
        /// </summary>
        public override void Update()
        {
            // Writes back the values as they were last loaded, because the properties have no
            // setters.
            Update(this.ID, OpenTradeID, TradingPlanLineDefinitionID, FulFilled);
        }
        #endregion

        #region EntityBase methods
        /// <summary>
        /// Loads the record with the given id from the database.
        /// </summary>
        /// <param name="id">ID of the entity.</param>
        public static TradingPlanLine Load(long id)
        {
            var agent = new TradingPlanLine(id);

            if (!LoadEntity(Metadata.CommandTexts.Load, agent, Populate))
            {
                return null;
            }

            return agent;
        }

        /// <summary>
        /// GetByID binds openTradeID to the OpenTradeID column and returns one object per matching
        /// row, so a trade with no marked lines gives no objects.
        /// </summary>
        public static TradingPlanLine[] LoadByOpenTradeID(long openTradeID)
        {
            return GetByID(openTradeID, Metadata.CommandTexts.LoadByOpenTradeID, Metadata.Columns.OpenTradeID, id => new TradingPlanLine(id), Populate);
        }

        public static void SetConnection(long openTradeID, long lineDefinitionID)
        {
            // No lookup precedes the insert, so calling this twice for the same pair adds two
            // rows; the returned line is not used.
            var tplr = Create(openTradeID, lineDefinitionID, true);
        }

        public static void RemoveConnection(long openTradeID, long lineDefinitionID)
        {
            // When no row exists for the pair the call does nothing; when several exist, only the
            // first one read is deleted.
            var tplr = LoadByOpenTradeIDandLineDefinitionID(openTradeID, lineDefinitionID);
            if (tplr != null)
            {
                tplr.Delete();
            }
        }

        public static TradingPlanLine LoadByOpenTradeIDandLineDefinitionID(long openTradeID, long lineDefinitionID)
        {
            TradingPlanLine res;

            var command = DALHelper.CreateSqlCommand(Metadata.CommandTexts.LoadByOpenTradeIDAndLineDefinitionID);
            
            DALHelper.AddParam(command, Metadata.Columns.OpenTradeID, openTradeID);
            DALHelper.AddParam(command, Metadata.Columns.TradingPlanLineDefinitionID, lineDefinitionID);

            // The using block disposes the reader whether a row is returned or not.
            using (DbDataReader reader = DALHelper.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // The first row read is returned at once; any further rows for the same pair
                    // are ignored.
                    var tradingPlanLineDef = new TradingPlanLine(DALHelper.GetInt64(reader, EntityBase.Metadata.Columns.ID));
                    Populate(tradingPlanLineDef, reader);

                    return tradingPlanLineDef;
                }

                // Reached only when the query returns no rows, so callers get null for an unknown
                // pair.
                res = null;
            }

            return res;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }
        #endregion
    }
}
