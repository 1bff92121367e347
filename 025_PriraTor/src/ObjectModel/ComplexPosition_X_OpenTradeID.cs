/*
 * Maps rows of the ComplexPositions_X_OpenTradeID table, each linking one open trade ID to one
 * complex position ID. Create inserts a link and reloads it by the returned ID. LoadByOpenTradeID
 * and LoadByComplexPositionID read all links that match one side through GetByID, with Fill as the
 * row mapper. DeleteByComplexPositionID sends its DELETE text through that same GetByID path. Both
 * link IDs are set only from database rows, so the instance Update writes back the pair that was
 * loaded.
 */
using System.Data.Common;
using System.Reflection;
using PriraTor.Database.Extensibility.Model;
using PriraTor.ObjectModel;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    public class ComplexPosition_X_OpenTradeID 
        : EntityBase
        , IComplexPosition_X_OpenTradeID
    {
        private long _OpenTradeID;

        private long _ComplexPositionID;

        public long OpenTradeID
        {
            get
            {
                return _OpenTradeID;
            }
        }

        public long ComplexPositionID
        {
            get
            {
                return _ComplexPositionID;
            }
            private set
            {
                _ComplexPositionID = value;
            }
        }

        protected ComplexPosition_X_OpenTradeID(long id)
            : base(id)
        {
        }

        /// <summary>
        /// Inserts the link, then reads it back by the ID that CreateEntity returns. Returns null
        /// when that row cannot be loaded.
        /// </summary>
        public static ComplexPosition_X_OpenTradeID Create(long openTradeID, long ComplexPositionID)
        {
            var entity = CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                    DALHelper.AddParam(cmd, Metadata.Columns.ComplexPositionID, ComplexPositionID);
                });
            return Load(entity);
        }

        /// <summary>
        /// Private, so other code changes a link only through the instance Update, which passes the
        /// loaded values.
        /// </summary>
        private static void Update(long id, long openTradeID, long ComplexPositionID)
        {
            UpdateEntity(
                Metadata.CommandTexts.Update,
                cmd =>
                {
                    // EntityBase.Metadata is named in full because the nested Metadata here hides
                    // it and has no ID column.
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                    DALHelper.AddParam(cmd, Metadata.Columns.ComplexPositionID, ComplexPositionID);
                });
        }

        public override void Update()
        {
            Update(ID, _OpenTradeID, _ComplexPositionID);
        }

        /// <summary>
        /// Fills a new instance from the row with this ID. Returns null when LoadEntity reports
        /// failure.
        /// </summary>
        private static ComplexPosition_X_OpenTradeID Load(long id)
        {
            var entity = new ComplexPosition_X_OpenTradeID(id);
            bool success = LoadEntity(Metadata.CommandTexts.Load, entity,
                (e, reader) =>
                {
                    Fill(e, reader);
                });
            if (!success)
            {
                return null;
            }
            return entity;
        }

        /// <summary>
        /// Shared mapper for Load and the GetByID queries. It reads the two IDs by column name from
        /// the SELECT * result.
        /// </summary>
        private static void Fill(ComplexPosition_X_OpenTradeID entity, DbDataReader reader)
        {
            entity._OpenTradeID = DALHelper.GetInt64(reader, Metadata.Columns.OpenTradeID);
            entity._ComplexPositionID = DALHelper.GetInt64(reader, Metadata.Columns.ComplexPositionID);
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Returns one entry for each link row with this trade ID, each built by the lambda and
        /// filled by Fill.
        /// </summary>
        public static ComplexPosition_X_OpenTradeID[] LoadByOpenTradeID(long openTradeID)
        {
            var entities = GetByID<ComplexPosition_X_OpenTradeID>(openTradeID, Metadata.CommandTexts.LoadByOpenTradeID,
                Metadata.Columns.OpenTradeID,
                (p) => new ComplexPosition_X_OpenTradeID(p),
                Fill);
            return entities;
        }

        /// <summary>
        /// Returns one entry for each link row with this complex position ID, mapped in the same
        /// way as LoadByOpenTradeID.
        /// </summary>
        public static ComplexPosition_X_OpenTradeID[] LoadByComplexPositionID(long complexPositionID)
        {
            var entities = GetByID<ComplexPosition_X_OpenTradeID>(complexPositionID, Metadata.CommandTexts.LoadByComplexPositionID,
                Metadata.Columns.ComplexPositionID,
                (p) => new ComplexPosition_X_OpenTradeID(p),
                Fill);
            return entities;
        }

        public static ComplexPosition_X_OpenTradeID[] DeleteByComplexPositionID(long complexPositionID)
        {
            var entities = GetByID<ComplexPosition_X_OpenTradeID>(complexPositionID, Metadata.CommandTexts.DeleteByComplexPositionID,
                Metadata.Columns.ComplexPositionID,
                (p) => new ComplexPosition_X_OpenTradeID(p),
                Fill);
            return entities;
        }

        /// <summary>
        /// The column names also serve as the AddParam parameter names behind the @ placeholders
        /// below.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string OpenTradeID = "OpenTradeID";

                public static readonly string ComplexPositionID = "ComplexPositionID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM ComplexPositions_X_OpenTradeID WHERE ID=@ID";

                public static readonly string Delete = "DELETE FROM ComplexPositions_X_OpenTradeID WHERE ID=@ID";

                /// <summary>
                /// The two literals are concatenated, which leaves a double space before WHERE; SQL
                /// ignores it.
                /// </summary>
                public static readonly string Update = "UPDATE ComplexPositions_X_OpenTradeID SET OpenTradeID=@OpenTradeID, ComplexPositionID=@ComplexPositionID " +
                                                       " WHERE ID=@ID";

                public static readonly string Insert = "INSERT INTO ComplexPositions_X_OpenTradeID (OpenTradeID, ComplexPositionID) VALUES (@OpenTradeID, @ComplexPositionID)";

                public static readonly string GetAll = "SELECT * FROM ComplexPositions_X_OpenTradeID";

                public static readonly string LoadByOpenTradeID = "SELECT * FROM ComplexPositions_X_OpenTradeID WHERE OpenTradeID=@OpenTradeID";

                public static readonly string LoadByComplexPositionID = "SELECT * FROM ComplexPositions_X_OpenTradeID WHERE ComplexPositionID=@ComplexPositionID";

                public static readonly string DeleteByComplexPositionID = "DELETE FROM ComplexPositions_X_OpenTradeID WHERE ComplexPositionID=@ComplexPositionID";
            }
        }
    }
}
