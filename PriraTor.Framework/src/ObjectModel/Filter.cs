/*
 * Stores named filters in the Filters table, each with an integer type and a raw byte value.
 * Create inserts a row through EntityBase and reloads it by the returned ID, while Load and GetAll
 * both fill instances through the shared Fill method. Name lookups scan the full GetAll result in
 * memory, and Ensure builds on them to return an existing filter or insert an empty one. Column
 * names and SQL texts come from the nested Metadata class.
 */
using System;
using System.Text;
using System.Data.Common;
using System.IO;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Generic filter storage entity.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Filter Name={_Name}, Type={_Type}, Value={_Value}, ID={_ID}")]
	public partial class Filter : EntityBase
	{
		#region Properties

		private string _Name;
		/// <summary>
		/// Gets or sets Name
		/// </summary>
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		private byte[] _Value;
		/// <summary>
		/// Gets or sets Value
		/// </summary>
		public byte[] Value
		{
			get { return _Value; }
			set { _Value = value; }
		}

		private int _Type;
		/// <summary>
		/// Gets or sets Type
		/// </summary>
		public int Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		/// <summary>
		/// Get stream instance
		/// </summary>
		public Stream ValueAsStream
		{
			// Wraps the current array in a MemoryStream, so reads see the stored bytes directly; a
			// null Value makes the MemoryStream constructor throw.
			get { return new MemoryStream(Value); }
		}

		/// <summary>
		/// Gets string value
		/// </summary>
		public string ValueAsString
		{
			// ASCII maps each byte to one character, and setting a string with non-ASCII
			// characters stores '?' for each of them, so "é" does not survive a round trip.
			get { return System.Text.Encoding.ASCII.GetString(Value); }
			set { Value = Encoding.ASCII.GetBytes(value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Create new entity
		/// </summary>
		/// <returns></returns>
		public static Filter Create(string name, int type, byte[] value)
		{
            // CreateEntity runs the insert and yields the new row's ID, which Load then reads
            // back; if that read fails, null is returned instead of a Filter.
            return Load(
                EntityBase.CreateEntity(
                    Metadata.CommandTexts.Insert,
                    delegate(DbCommand cmd)
                    {
                        DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                        DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                        DALHelper.AddParam(cmd, Metadata.Columns.Type, type);
                    }
                )
            );
		}

        public static Filter Create(string name, int type, string value)
        {
            return Create(name, type, System.Text.Encoding.ASCII.GetBytes(value));
        }

		private static void Update(long id, string name, int type, byte[] value)
		{
            EntityBase.UpdateEntity(
                Metadata.CommandTexts.Update, 
                delegate(DbCommand cmd)
                {
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, type);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                }
            );
		}

		public override void Update()
		{
			Update(ID, _Name, _Type, _Value);
		}

		/// <summary>
		/// Load entity using ID
		/// </summary>
		/// <param name="id"></param>
		/// <returns>Instance of Filter</returns>
		public static Filter Load(long id)
		{
			// The instance starts with only its ID; LoadEntity runs the select for that ID and
			// calls Fill, and when it reports false the method returns null.
			Filter item = new Filter(id);

			if (!LoadEntity<Filter>(Metadata.CommandTexts.Load, item, Fill))
				return null;

			return item;
		}

		public override void Delete()
		{
			DeleteEntity(Metadata.CommandTexts.Delete);
		}

		/// <summary>
		/// Returns all items
		/// </summary>
		/// <returns>Array of Filter</returns>
		public static Filter[] GetAll()
		{
            // The factory supplies a new Filter for each row ID and Fill copies the remaining
            // columns, the same path Load uses for a single row.
            return EntityBase.GetAll(
                Metadata.CommandTexts.GetAll,
                delegate(long id) { return new Filter(id); },
                Fill
            );
		}

		/// <summary>
		/// Fills entity by values from DbDataReader 
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="reader"></param>
		public static void Fill(Filter entity, DbDataReader reader)
		{
            entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
            entity._Type = DALHelper.GetInt32(reader, Metadata.Columns.Type);
            entity._Value = DALHelper.GetByteArray(reader, Metadata.Columns.Value);
        }

		/// <summary>
		/// Finds filter by name
		/// </summary>
		/// <param name="name">Name</param>
		/// <returns>Filter object or null</returns>
		public static Filter GetByName(string name)
		{
			// Reads every filter from the database on each call and compares names with ordinal,
			// case-sensitive string equality, returning the first match; "Daily" does not find
			// "daily".
			foreach (Filter filter in Filter.GetAll())
			{
				if (filter.Name == name)
				{
					return filter;
				}
			}
			return null;
		}

		public static Filter Ensure(string name)
		{
			Filter filter = Filter.GetByName(name);

			if (filter == null)
			{
				// A missing name gets a new row with type 0 and an empty value, so the caller
				// receives a filter read back from the database for that name.
				filter = Filter.Create(name, 0, new byte[0]);
			}

			return filter;
		}

        public static bool IsNameExsist(string name)
        {
            return GetByName(name) != null;
        }

        /// <summary>
        /// Provides DB-specific constants
        /// </summary>
        protected static class Metadata
        {
            /// <summary>
            /// DB-specific column names
            /// </summary>
            public static class Columns
            {
                /// <summary>
                /// These names serve both as column names read by Fill and as parameter names added
                /// to the commands below, so each must match the corresponding @ placeholder in
                /// CommandTexts.
                /// </summary>
                public static readonly string Name;
                public static readonly string Value;
                public static readonly string Type;

                static Columns()
                {
                    Name = "Name";
                    Value = "Value";
                    Type = "Type";
                }
            }
            /// <summary>
            /// DB-specific command texts
            /// </summary>
            public static class CommandTexts
            {
                public static readonly string Load;
                public static readonly string Delete;
                public static readonly string Update;
                public static readonly string Insert;
                public static readonly string GetAll;

                static CommandTexts()
                {
                    Load = @"SELECT * FROM Filters WHERE ID=@ID";
                    Delete = @"DELETE FROM Filters WHERE ID=@ID";
                    Update = @"UPDATE Filters SET Name=@Name, Value=@Value, Type=@Type WHERE ID=@ID";
                    Insert = @"INSERT INTO Filters (Name, Value, Type) VALUES (@Name, @Value, @Type)";
                    GetAll = @"SELECT * FROM Filters";
                }
            }
        }

		#endregion
	}
}
