/*
 * Gives entities a read-only numeric identity and static helpers that turn a SQL routine name and
 * a parameter callback into a DALHelper command, then either read rows or run the command for its
 * effect. Reading helpers build each entity from the row's ID column through a create callback and
 * then pass the same reader row to a fill callback, so derived classes supply only construction
 * and column mapping. Writing helpers go through ExecuteNonQuery; CreateEntity reads the new
 * identity right after its insert.
 */
namespace PriraTor.ObjectModel
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Data.Common;

	using PriraTor.Database.Extensibility.Model;

	/// <summary>
	/// Base class for entities with internal identifiers.
	/// </summary>
	public abstract class EntityBase : IEntityBase
	{
		/// <summary>
		/// Metadata class for database stored procedures parameters and commands.
		/// </summary>
		protected static class Metadata
		{
			/// <summary>
			/// Metadata class for database stored procedures parameters.
			/// </summary>
			public static class Columns
			{
				/// <summary>
				/// Entity identifier column name.
				/// </summary>
				public static readonly string ID                = "ID";
			}
		}

		/// <summary>
		/// Fixed at construction; LoadEntity binds it to the ID parameter, and the instance
		/// DeleteEntity deletes by it.
		/// </summary>
		private readonly long _ID;

		/// <summary>
		/// Entity identifier.
		/// </summary>
		public long ID
		{
			get { return _ID; }
		}

		/// <summary>
		/// Abstract method for entity removal.
		/// </summary>
		public abstract void Delete();

		/// <summary>
		/// Abstract method for entity updates into data store.
		/// </summary>
		public abstract void Update();

		/// <summary>
		/// Constructor receiving entity identifier.
		/// </summary>
		/// <param name="id">Entity identifier</param>
		protected EntityBase(long id)
		{
			this._ID = id;
		}

		/// <summary>
		/// Loads single entity using specified SQL subroutine and call-back function for entity mapping.
		/// </summary>
		protected static bool LoadEntity<T>(string sql, T entity, Action<T, DbDataReader> loadEntity)
			where T : EntityBase
		{
			bool result = false;
			// The reader is bound to this entity's own identifier under the ID parameter name, so
			// the routine must accept a parameter of that name.
			using (DbDataReader reader = DALHelper.CreateReader(sql, Metadata.Columns.ID, entity._ID))
			{
				// Every returned row is mapped onto the same instance, so with several rows the
				// last one wins; true means at least one row was read, and false means nothing
				// matched.
				while (reader.Read())
				{
					loadEntity(entity, reader);
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Loads single entity using specified SQL subroutine and call-back function for entity mapping.
		/// </summary>
		protected static T LoadSingleByParams<T>(string sql, Func<long, T> create, Action<T, DbDataReader> fill, Action<DbCommand> addParams)
		{
			T result = default(T);
			DbCommand command = DALHelper.CreateSqlCommand(sql);
			// Unlike the other helpers, addParams is called without a null check here, so callers
			// must pass a callback.
			addParams(command);

			using (DbDataReader reader = DALHelper.ExecuteReader(command))
			{
				while (reader.Read())
				{
					result = create(DALHelper.GetInt64(reader, Metadata.Columns.ID));
					fill(result, reader);

					// Returns after the first row and ignores any further rows; with no rows, the
					// result is default(T), which is null for reference types.
					return result;
				}
			}

			return default(T);
		}

		/// <summary>
		/// Loads multiple entities using specified SQL subroutine and call-back function for entity mapping.
		/// </summary>
		protected static T[] LoadMultipleByParams<T>(string sql, Func<long, T> create, Action<T, DbDataReader> fill, Action<DbCommand> addParams)
		{
			DbCommand command = DALHelper.CreateSqlCommand(sql);
			// A null callback is allowed and leaves the command without parameters.
			if (addParams != null) addParams(command);
			var result = new System.Collections.Generic.List<T>();

			using (DbDataReader reader = DALHelper.ExecuteReader(command))
			{
				while (reader.Read())
				{
					// Each row must contain an ID column; its value goes to create, and fill then
					// reads the rest of the same row.
					T item = create(DALHelper.GetInt64(reader, Metadata.Columns.ID));
					fill(item, reader);

					result.Add(item);
				}
			}

			// An empty result set gives an empty array, never null.
			return result.ToArray();
		}

		/// <summary>
		/// Executes logic defined in SQL subroutine, updating entity available parameters.
		/// </summary>
		/// <param name="sql">SQL subroutine to execute</param>
		/// <param name="addParams">Callback function for adding parameters to database command</param>
		protected static int ExecuteNonQuery(string sql, Action<DbCommand> addParams)
		{
			DbCommand command = DALHelper.CreateSqlCommand(sql);
			if (addParams != null) addParams(command);
			return DALHelper.ExecuteNonQuery(command);
		}

		/// <summary>
		/// Executes logic defined in SQL subroutine, updating entity available parameters.
		/// </summary>
		/// <param name="sql">SQL subroutine to execute</param>
		/// <param name="addUpdateParams">Callback function for adding parameters to database command</param>
		protected static int UpdateEntity(string sql, Action<DbCommand> addUpdateParams)
		{
			return ExecuteNonQuery(sql, addUpdateParams);
		}

		/// <summary>
		/// Creates new entity.
		/// </summary>
		/// <param name="sql">SQL subroutine to execute.</param>
		/// <param name="addCreateParams">Callback function for adding parameters to database command</param>
		/// <returns>Identifier of the new record</returns>
		protected static long CreateEntity(string sql, Action<DbCommand> addCreateParams)
		{
			DbCommand command = DALHelper.CreateSqlCommand(sql);
			addCreateParams(command);
			// The affected-row count is discarded, and the returned value is whatever GetIdentity
			// reports right after this insert runs.
			DALHelper.ExecuteNonQuery(command);

			return DALHelper.GetIdentity();
		}

		/// <summary>
		/// Deletes current instance of entity using specified SQL subroutine.
		/// </summary>
		protected void DeleteEntity(string sql)
		{
			// Uses the identifier fixed at construction.
			DeleteEntity(sql, _ID);
		}

		/// <summary>
		/// Deletes entity entity using specified SQL subroutine and identifier.
		/// </summary>
		protected static void DeleteEntity(string sql, long id)
		{
			ExecuteNonQuery(sql, command => DALHelper.AddParam(command, Metadata.Columns.ID, id));
		}

		/// <summary>
		/// Retrieves entities with set criteria from database.
		/// </summary>
		protected static T[] GetByID<T>(long byID, string sql, string column, Func<long, T> create, Action<T, DbDataReader> fill) where T : EntityBase
		{
			T result = default(T);
			var items = new System.Collections.Generic.List<T>();

			// Unlike LoadEntity, the filter column comes from the caller, so records can be
			// matched on any column the routine accepts, such as an owner's identifier.
			using (DbDataReader reader = DALHelper.CreateReader(sql, column, byID))
			{
				while (reader.Read())
				{
					result = create(DALHelper.GetInt64(reader, Metadata.Columns.ID));
					fill(result, reader);
					items.Add(result);
				}
			}

			return items.ToArray();
		}

		/// <summary>
		/// Retrieves all entities from database.
		/// </summary>
		protected static T[] GetAll<T>(string sql, Func<long, T> create, Action<T, DbDataReader> fill) where T : EntityBase
		{
			// Passes an empty callback instead of null, so the routine runs with no parameters.
			return LoadMultipleByParams(sql, create, fill, command => { });
		}

		/// <summary>
		/// Executes logic defined in SQL subroutine.
		/// </summary>
		/// <param name="sql">SQL subroutine to execute</param>
		/// <param name="addParams">Callback function for adding parameters to database command</param>
		protected static object ExecuteScalar(string sql, Action<DbCommand> addParams)
		{
			DbCommand command = DALHelper.CreateSqlCommand(sql);
			if (addParams != null) addParams(command);
			return DALHelper.ExecuteScalar(command);
		}

		/// <summary>
		/// Verifies that the date is not really old in order to prevent any database errors on save.
		/// </summary>
		public static bool IsDateTimeOk(DateTime date)
		{
			// The comparison is strict: the cutoff moment itself returns false, and any later
			// value, even by one tick, returns true. DateTime.MinValue, the value of an unset
			// DateTime, fails.
			return date > new DateTime(1753, 1, 1);
		}
	}
}
