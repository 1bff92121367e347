/*
 * Maps rows of the ChartTemplates table to ChartTemplate entities, each carrying a name and
 * byte-array content. The internal static methods pass SQL texts from the nested Metadata class to
 * EntityBase helpers, bind parameters through callbacks, and return the IChartTemplate interface.
 * Fill turns a reader row into the private fields for both Load and GetAll. Create inserts a row
 * and then reloads it by the returned ID.
 */
using System.Data.Common;
using System.Reflection;
using PriraTor.Database.Extensibility.Model;
using PriraTor.ObjectModel;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    public class ChartTemplate
        : EntityBase
        , IChartTemplate
    {
        /// <summary>
        /// Set only by Fill. There is no setter, so the instance Update rewrites the name that was
        /// loaded.
        /// </summary>
        private string _Name;

        private byte[] _Content;

        public string Name
        {
            get { return _Name; }
        }

        public byte[] Content
        {
            get { return _Content; }
            set { _Content = value; }
        }

        protected ChartTemplate(long id)
            : base(id)
        {
        }

        /// <summary>
        /// Inserts the row and reads it back by the ID that CreateEntity returns. Returns null when
        /// that row cannot be loaded.
        /// </summary>
        internal static IChartTemplate Create(string name, byte[] content)
        {
            var entity = CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                    DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                });
            var template = Load(entity);
            return template;
        }

        /// <summary>
        /// Replaces both Name and Content of the row with the given ID. If no row has that ID, the
        /// UPDATE statement matches nothing.
        /// </summary>
        internal static void Update(long id, string name, byte[] content)
        {
            UpdateEntity(
                Metadata.CommandTexts.Update,
                cmd =>
                {
                    // Qualified with EntityBase because this class's own Metadata hides the base
                    // one and has no ID column.
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                    DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
                });
        }

        /// <summary>
        /// Persists the current content together with the loaded name.
        /// </summary>
        public override void Update()
        {
            Update(ID, _Name, _Content);
        }

        /// <summary>
        /// Fills a new instance from the row with this ID. Returns null when LoadEntity reports
        /// failure.
        /// </summary>
        internal static IChartTemplate Load(long id)
        {
            var chartTemplate = new ChartTemplate(id);
            bool success = LoadEntity(Metadata.CommandTexts.Load, chartTemplate,
                (entity, reader) =>
                {
                    Fill(entity, reader);
                });
            if (!success)
            {
                return null;
            }
            return chartTemplate;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes by ID without loading the entity first.
        /// </summary>
        internal static void Delete(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        private static void Fill(ChartTemplate entity, DbDataReader reader)
        {
            entity._Content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
            entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
        }

        /// <summary>
        /// Returns one template for each row in the table. The SELECT has no ORDER BY, so the order
        /// is whatever the database yields.
        /// </summary>
        internal static IChartTemplate[] GetAll()
        {
            var entities = GetAll<ChartTemplate>(Metadata.CommandTexts.GetAll, id => new ChartTemplate(id), Fill);
            return entities;
        }

        /// <summary>
        /// The column names are also the AddParam parameter names, matching the @ placeholders in
        /// the texts below.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Name = "Name";

                public static readonly string Content = "Content";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM ChartTemplates WHERE ID=@ID";

                public static readonly string Insert = "INSERT INTO ChartTemplates (Name, Content) VALUES (@Name, @Content)";

                public static readonly string Update = "UPDATE ChartTemplates SET Name=@Name, Content=@Content WHERE ID=@ID";

                public static readonly string Delete = "DELETE FROM ChartTemplates WHERE ID=@ID";

                public static readonly string GetAll = "SELECT * FROM ChartTemplates";
            }
        }
    }
}
