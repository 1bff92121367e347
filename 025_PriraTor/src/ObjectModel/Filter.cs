/*
 * Stores named filters in the Filters table, each with an integer type and a byte-array value, and
 * maps them to Filter objects. Create inserts a row and then reloads it, while Update, Load,
 * Delete and GetAll go through the EntityBase helpers, with Fill mapping the columns. Name lookups
 * load the whole table and scan it in memory. Ensure builds on that lookup to return an existing
 * filter or create an empty one.
 */
using System;
using System.Text;
using System.Data.Common;

using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    [global::System.Reflection.Obfuscation(Feature = "properties renaming")]
    [System.Diagnostics.DebuggerDisplay("Filter Name={_Name}, Type={_Type}, Value={_Value}, ID={_ID}")]
    public class Filter : EntityBase, IFilter
    {
        #region Metadata

        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Name = "Name";
                public static readonly string Value = "Value";
                public static readonly string Type = "Type";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Filters WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM Filters WHERE ID=@ID";
                public static readonly string Update = "UPDATE Filters SET Name=@Name, Value=@Value, Type=@Type WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO Filters (Name, Value, Type) VALUES (@Name, @Value, @Type)";

                public static readonly string GetAll = "SELECT * FROM Filters";
            }
        }

        #endregion

        #region Fields

        string _Name;
        byte[] _Value;
        int _Type;

        #endregion

        #region Properties

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public byte[] Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public int Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        #endregion

        #region Constructors

        protected Filter(long id)
            : base(id)
        { }

        #endregion

        #region Create / Update / Load / Delete

        /// <summary>
        /// Inserts the row, then loads it by the returned identity, so the result is null if that
        /// load finds nothing.
        /// </summary>
        public static Filter Create(string name, int type, byte[] value)
        {
            return Load(CreateEntity(Metadata.CommandTexts.Insert,
                cmd => 
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, type);
                }));
        }

        public static void Update(long id, string name, int type, byte[] value)
        {
            UpdateEntity(Metadata.CommandTexts.Update, 
                cmd =>
                {
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, type);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                });
        }

        public override void Update()
        {
            Update(ID, _Name, _Type, _Value);
        }

        /// <summary>
        /// Returns null when no row has that id.
        /// </summary>
        public static Filter Load(long id)
        {
            var filter = new Filter(id);
            if (LoadEntity<Filter>(Metadata.CommandTexts.Load, filter, (e, reader) => Fill(e, reader)))
            {
                return filter;
            }

            return null;
        }

        public override void Delete()
        {
            this.DeleteEntity(Metadata.CommandTexts.Delete);
        }

        public static void Delete(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        public static Filter[] GetAll()
        {
            var collection = GetAll<Filter>(Metadata.CommandTexts.GetAll, (p) => new Filter(p), (entity, reader) => Fill(entity, reader));
            return collection;
        }

        /// <summary>
        /// This is public, unlike the Fill methods of Document and Equity. Value is read with the
        /// non-nullable byte-array getter.
        /// </summary>
        public static void Fill(Filter entity, DbDataReader reader)
        {
            entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
            entity._Type = DALHelper.GetInt32(reader, Metadata.Columns.Type);
            entity._Value = DALHelper.GetByteArray(reader, Metadata.Columns.Value);
        }

        /// <summary>
        /// Reads every filter and returns the first whose name matches under ordinal,
        /// case-sensitive string equality. It returns null when nothing matches.
        /// </summary>
        public static Filter GetByName(string name)
        {
            var filters = GetAll();
            foreach(var filter in filters)
            {
                if (filter.Name == name)
                {
                    return filter;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the existing filter with that name or, if there is none, creates one with type 0
        /// and an empty value. The lookup and the insert run as separate commands.
        /// </summary>
        public static Filter Ensure(string name)
        {
            var filters = GetByName(name);
            if (filters == null)
            {
                filters = Create(name, 0, new byte[0]);
            }

            return filters;
        }

        /// <summary>
        /// Runs the same full-table scan as GetByName and reduces the result to a bool.
        /// </summary>
        public static bool DoesNameExsist(string name)
        {
            return GetByName(name) != null;
        }

        #endregion
    }
}
