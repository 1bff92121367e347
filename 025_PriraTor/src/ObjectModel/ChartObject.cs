/*
 * Maps rows of the ChartObjects table to ChartObject entities, each tied to an instrument ID and
 * holding byte-array content and a bar size. The static Create, Update, Load, LoadByInstrumentID
 * and Delete methods each take a SQL text from the nested Metadata class and pass it to EntityBase
 * helpers or DALHelper, binding parameters through callbacks. Fill is the one mapping from a
 * reader row to the private fields, and both Load and LoadByInstrumentID use it. Create inserts a
 * row and then reads it back by the returned ID, so callers get the stored values rather than
 * their own arguments.
 */
using System.Data.Common;
using System.Reflection;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.ObjectModel;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    public class ChartObject
        : EntityBase
        , IChartObject
    {
        /// <summary>
        /// Set only by Fill from a database row. There is no setter, so the instance Update writes
        /// back the value that was loaded.
        /// </summary>
        private long _InstrumentID;

        private BarSize _BarSize;

        private byte[] _Content;

        public long InstrumentID
        {
            get { return _InstrumentID; }
        }

        public byte[] Content
        {
            get { return _Content; }
            set { _Content = value; }
        }

        public BarSize BarSize
        {
            get
            {
                return _BarSize;
            }
            set
            {
                _BarSize = value;
            }
        }

        /// <summary>
        /// Protected, so instances come from the static methods, which set the ID here and then
        /// fill the fields from a row.
        /// </summary>
        protected ChartObject(long id)
            : base(id)
        {
        }

        /// <summary>
        /// Inserts a row, then reloads it by the ID that CreateEntity returns, so the result
        /// reflects what the table holds. Returns null if that reload finds no row. The bar size is
        /// stored as its int value, so a BarSize whose underlying value is 3 is written as 3.
        /// </summary>
        public static ChartObject Create(long instrumentID, byte[] content, BarSize barSize = BarSize.Default)
        {
            var entity = CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                    DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (int)barSize);
                });
            var chartObject = Load(entity);
            return chartObject;
        }

        /// <summary>
        /// Overwrites every column of the row with the given ID. If barSize is omitted, it takes
        /// the BarSize.Default value, so a caller that leaves it out resets the stored bar size.
        /// </summary>
        public static void Update(long id, long instrumentID, byte[] content, BarSize barSize = BarSize.Default)
        {
            UpdateEntity(
                Metadata.CommandTexts.Update,
                cmd =>
                {
                    // EntityBase.Metadata is named in full because the nested Metadata class here
                    // hides the base one and defines no ID column.
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                    DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (int)barSize);
                });
        }

        /// <summary>
        /// Writes the current field values back under this entity's ID. InstrumentID has no setter,
        /// so only Content and BarSize can differ from what was loaded.
        /// </summary>
        public override void Update()
        {
            Update(ID, _InstrumentID, _Content, _BarSize);
        }

        /// <summary>
        /// Fills a new instance from the row with this ID. Returns null when LoadEntity reports
        /// failure.
        /// </summary>
        private static ChartObject Load(long id)
        {
            var chartObject = new ChartObject(id);
            bool success = LoadEntity(Metadata.CommandTexts.Load, chartObject,
                (entity, reader) =>
                {
                    Fill(entity, reader);
                });
            if (!success)
            {
                return null;
            }
            return chartObject;
        }

        /// <summary>
        /// Returns one entity for each ChartObjects row with this instrument ID. The lambda builds
        /// each entity and Fill sets its fields.
        /// </summary>
        public static ChartObject[] LoadByInstrumentID(long instrumentID)
        {
            var entities = GetByID<ChartObject>(instrumentID, Metadata.CommandTexts.LoadByInstrumentID,
                Metadata.Columns.InstrumentID, id => new ChartObject(id), Fill);
            return entities;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes by the given object's ID. Passing null throws when ID is read.
        /// </summary>
        public static void Delete(IChartObject chartObject)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, chartObject.ID);
        }

        /// <summary>
        /// Builds and runs the command directly because the match is on InstrumentID rather than on
        /// a row ID. This removes every ChartObjects row for the instrument in one statement. If no
        /// row matches, nothing is deleted.
        /// </summary>
        public static void Delete(Instrument underlying)
        {
            var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByInstrumentID);
            DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, underlying.ID);
            DALHelper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Reads columns by name, relying on the SELECT * texts to return them. The int column is
        /// cast to BarSize without a range check, so a stored 99 becomes (BarSize)99 even if no
        /// member has that value.
        /// </summary>
        private static void Fill(ChartObject entity, DbDataReader reader)
        {
            entity._Content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
            entity._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
            entity._BarSize = (BarSize)DALHelper.GetInt32(reader, Metadata.Columns.BarSize);
        }

        /// <summary>
        /// Holds the SQL texts and column names. The column names are also passed to AddParam as
        /// parameter names, matching the @ placeholders in the texts.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string InstrumentID = "InstrumentID";

                public static readonly string Content = "Content";

                public static readonly string BarSize = "BarSize";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM ChartObjects WHERE ID=@ID";

                public static readonly string LoadByInstrumentID = "SELECT * FROM ChartObjects WHERE InstrumentID=@InstrumentID";

                public static readonly string Insert = "INSERT INTO ChartObjects (InstrumentID, Content, BarSize) VALUES (@InstrumentID, @Content, @BarSize)";

                public static readonly string Update = "UPDATE ChartObjects SET InstrumentID=@InstrumentID, Content=@Content, BarSize=@BarSize WHERE ID=@ID";

                public static readonly string Delete = "DELETE FROM ChartObjects WHERE ID=@ID";

                public static readonly string DeleteByInstrumentID = "DELETE FROM ChartObjects WHERE InstrumentID=@InstrumentID";
            }
        }
    }
}
