/*
 * Persists named settings as raw byte values in the Settings table. Static methods insert, update,
 * load, look up by name and make sure a row exists, using the SQL in Metadata and the EntityBase
 * helpers. Instances can write themselves back through Update and remove themselves through
 * Delete. Text given to Create is stored as ASCII bytes.
 */
namespace PriraTor.ObjectModel
{
    using System.Data.Common;
    using System.Text;
    using PriraTor.Database.Extensibility.Model;
	using PriraTor.Database.Extensibility.Extensions;

	[System.Diagnostics.DebuggerDisplay("Setting Name={_Name}, Value={_Value}, ID={_ID}")]
    public class Setting : EntityBase, ISetting
    {
        private string _Name;
        private byte[] _Value;

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }

        public byte[] Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }

        /// <summary>
        /// A null asciiValue is stored as null rather than as an empty value. Otherwise each
        /// character becomes one ASCII byte, so "on" becomes {111, 110}, and characters outside
        /// ASCII are replaced by question marks.
        /// </summary>
        public static Setting Create(string name, string asciiValue)
        {
            return _Create(name, (null == asciiValue) ? null : Encoding.ASCII.GetBytes(asciiValue));
        }

        /// <summary>
        /// Does not reload the row after inserting it. The returned object is built from the ID
        /// that CreateEntity returns and filled from the arguments, so it matches the database only
        /// as long as the insert stored those arguments unchanged.
        /// </summary>
        private static Setting _Create(string name, byte[] value)
        {
            return new Setting(CreateEntity(Metadata.CommandTexts.Insert, delegate (DbCommand command)
            {
                DALHelper.AddParam(command, Metadata.Columns.Name, name);
                DALHelper.AddParam(command, Metadata.Columns.Value, value);
            }))
            {
                Name = name,
                Value = value
            };
        }

        /// <summary>
        /// Replaces both the name and the value of the row with this ID; a null value is passed
        /// through unchanged.
        /// </summary>
        public static void Update(long id, string name, byte[] value)
        {
            UpdateEntity(Metadata.CommandTexts.Update, delegate (DbCommand command)
            {
                DALHelper.AddParam(command, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(command, Metadata.Columns.Name, name);
                DALHelper.AddParam(command, Metadata.Columns.Value, value);
            });
        }

        public override void Update()
        {
            Update(ID, _Name, _Value);
        }

        /// <summary>
        /// Returns null when no row has this ID.
        /// </summary>
        public static Setting Load(long id)
        {
            var setting = new Setting(id);
            if (!LoadEntity(Metadata.CommandTexts.Load, setting, delegate (Setting settingObj, DbDataReader reader)
            {
                settingObj._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
                settingObj._Value = DALHelper.GetByteArray(reader, Metadata.Columns.Value);
            }))
            {
                return null;
            }

            return setting;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Builds the Setting with the factory and fills it from the row that LoadSingleByParams
        /// reads. Ensure depends on this method returning null when no row matches the name.
        /// </summary>
        public static Setting GetByName(string name)
        {
            return LoadSingleByParams(Metadata.CommandTexts.GetByName, e => new Setting(e), delegate (Setting settingObj, DbDataReader reader)
            {
                settingObj._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
                settingObj._Value = DALHelper.GetByteArray(reader, Metadata.Columns.Value);
            }, delegate (DbCommand command)
            {
				DALHelper.AddParam(command, Metadata.Columns.Name, name);
            });
        }

		/// <summary>
		/// Creates a missing setting with an empty byte array rather than null, so a newly ensured
		/// setting has a zero-length Value.
		/// </summary>
		public static Setting Ensure(string name)
		{
			var setting = Setting.GetByName(name);
			if (null == setting)
			{
				setting = _Create(name, new byte[]{});
			}

			return setting;
		}

		protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Name = "Name";
                public static readonly string Value = "Value";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Settings WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM Settings WHERE ID=@ID";
                public static readonly string Update = "UPDATE Settings SET " +
                                        Columns.Name + "=@" + Columns.Name + ", " +
                                        Columns.Value + "=@" + Columns.Value +
                                        " WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO Settings (" + Columns.Name + ", " + Columns.Value + ") VALUES (@" + Columns.Name + ", @" + Columns.Value + ")";
                public static readonly string GetAll = "SELECT * FROM Settings";
                /// <summary>
                /// Filters by name alone; unlike SecureData, settings are not scoped to an account.
                /// </summary>
                public static readonly string GetByName = "SELECT * FROM Settings WHERE Name=@Name";
            }
        }
    }
}
