/*
 * Stores named position filters as rows of the PositionFilters table, where each row is keyed by
 * ID and holds a Name. Create inserts a row and reads it back through Load. Load and GetAll both
 * fill the name through the same column mapper, while Update and Delete act on the row with the
 * object's ID. Setting Name changes only the object, so Update must be called to save it.
 */
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;

namespace PriraTor.ObjectModel
{
	public class PositionFilter:EntityBase
	{
		private string _Name;
		public string Name
		{
			get { return _Name; }
			set
			{
				_Name = value;
			}
		}

		public static PositionFilter Create(string name)
		{
			// The value that CreateEntity returns is passed to Load, so the caller gets the row as
			// the store holds it, or null if that read finds nothing.
			return Load(EntityBase.CreateEntity(Metadata.CommandTexts.Insert, 
			            (command) => 
			            {
							command.AddParam(Metadata.Columns.Name, name);
						}));
		}

		private void _update(long id, string name)
		{
            EntityBase.UpdateEntity(Metadata.CommandTexts.Update,
                        (command) =>
                        {
						command.AddParam(EntityBase.Metadata.Columns.ID, id);
                            command.AddParam(Metadata.Columns.Name, name);
						});
		}

		public override void Update()
		{
			_update(this.ID, this.Name);
		}

        public static PositionFilter Load(long id)
		{
			PositionFilter entity = new PositionFilter(id);
            // Returns null when LoadEntity reports that no row matched the ID.
            if (!EntityBase.LoadEntity<PositionFilter>(Metadata.CommandTexts.Load, entity, _MapColumns))
				return null;
			return entity;
		}

		public override void Delete()
		{
			this.DeleteEntity(Metadata.CommandTexts.Delete);
		}

		public static PositionFilter[] GetAll()
		{
			PositionFilter Entity=null;
			List<PositionFilter> result = new List<PositionFilter>();
            using (DbDataReader reader = DALHelper.CreateReader(Metadata.CommandTexts.GetAll))
			{
				while (reader.Read())
				{
                    // The ID comes from the row itself, and the mapper fills only Name.
                    Entity = new PositionFilter(DALHelper.GetInt64(reader, EntityBase.Metadata.Columns.ID));
					_MapColumns(Entity, reader);
					result.Add(Entity);
				}
			}
			return result.ToArray();
		}

		private static void _MapColumns(PositionFilter obj, DbDataReader reader)
		{
			// Writes the backing field directly, so loading does not go through the Name setter.
			obj._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
		}

		protected static class Metadata
		{
			public static class Columns
			{
				public static readonly string Name = "Name";
            }

			public static class CommandTexts
			{
				public static readonly string Load = "SELECT * FROM PositionFilters WHERE ID=@ID";
				public static readonly string Delete = "DELETE FROM PositionFilters WHERE ID=@ID";
				public static readonly string Update =
                    "UPDATE PositionFilters SET Name=@Name WHERE ID=@ID";
                public static readonly string Insert =
                    "INSERT INTO PositionFilters (Name) VALUES (@Name)";
                public static readonly string GetAll =
                    "SELECT * FROM PositionFilters";
            }
		}
    }
}
