/*
 * Supplies the shared data-access routines that Document, Equity and Filter build on. Each routine
 * creates a command through DALHelper, lets a caller-supplied delegate bind parameters and runs
 * the command. For queries, it turns each row into an entity by reading the row's ID column,
 * calling a creator and then a fill delegate. Subclasses keep only their SQL texts and column
 * mapping, while identity lives in the readonly ID set at construction.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
    [global::System.Reflection.Obfuscation(Feature = "properties renaming")]
    public abstract class EntityBase : IEntityBase
    {
        #region Metadata

        protected static class Metadata
        {
            public static class Columns
            {
                /// <summary>
                /// This is the key column of every entity table, and also the parameter name that
                /// the load and delete helpers bind.
                /// </summary>
                public static readonly string ID = "ID";
            }
        }

        #endregion

        /// <summary>
        /// The constructor sets this once; every load, update and delete helper uses it as the row
        /// key.
        /// </summary>
        readonly long _ID;

        #region Methods

        protected static bool LoadEntity<T>(string sql, T entity, Action<T, DbDataReader> loadEntity) where T : EntityBase
        {
            using (var reader = DALHelper.CreateReader(sql, Metadata.Columns.ID, entity._ID))
            {
                while (reader.Read())
                {
                    loadEntity(entity, reader);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// pCreator is invoked without a null check, so it is required. The method returns the
        /// entity for the first row, or default(T), which is null for reference types, when the
        /// query yields nothing.
        /// </summary>
        protected static T LoadSingleByParams<T>(string cmdText, Func<long, T> creator, Action<T, DbDataReader> init, Action<DbCommand> pCreator)
        {
            var cmd = DALHelper.CreateSqlCommand(cmdText);
            pCreator(cmd);

            using (var reader = DALHelper.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    var item = creator(DALHelper.GetInt64(reader, Metadata.Columns.ID));
                    init(item, reader);
                    return item;
                }
            }

            return default(T);
        }

        /// <summary>
        /// addParams may be null. Each row becomes one item, in reader order. No rows gives an
        /// empty array, never null.
        /// </summary>
        protected static T[] LoadMultipleByParams<T>(string sql, Func<long, T> create, Action<T, DbDataReader> fill, Action<DbCommand> addParams)
        {
            var cmd = DALHelper.CreateSqlCommand(sql);
            if (addParams != null)
            {
                addParams(cmd);
            }

            var list = new List<T>();

            using (var reader = DALHelper.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    var item = create(DALHelper.GetInt64(reader, Metadata.Columns.ID));
                    fill(item, reader);
                    list.Add(item);
                }
            }

            return list.ToArray();
        }

        protected static int ExecuteNonQuery(string sql, Action<DbCommand> addParams)
        {
            var cmd = DALHelper.CreateSqlCommand(sql);
            if (addParams != null)
            {
                addParams(cmd);
            }
           
            return DALHelper.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Returns whatever DALHelper.ExecuteNonQuery reports; the Update methods of Document,
        /// Equity and Filter ignore it.
        /// </summary>
        protected static int UpdateEntity(string sql, Action<DbCommand> addUpdateParams)
        {
            return ExecuteNonQuery(sql, addUpdateParams);
        }

        /// <summary>
        /// Runs the insert, then returns DALHelper.GetIdentity(), which the Create methods treat as
        /// the new row's ID.
        /// </summary>
        protected static long CreateEntity(string sql, Action<DbCommand> addCreateParams)
        {
            var cmd = DALHelper.CreateSqlCommand(sql);
            addCreateParams(cmd);
            DALHelper.ExecuteNonQuery(cmd);
            return DALHelper.GetIdentity();
        }

        /// <summary>
        /// Deletes by this entity's own ID through the static overload.
        /// </summary>
        protected void DeleteEntity(string sql)
        {
            DeleteEntity(sql, _ID);
        }

        protected static void DeleteEntity(string sql, long id)
        {
            ExecuteNonQuery(sql, cmd => DALHelper.AddParam(cmd, Metadata.Columns.ID, id));
        }

        /// <summary>
        /// Unlike LoadMultipleByParams, this lets the caller choose the parameter name, for
        /// filtering on a foreign key such as TradeID or AccountID. Entities still take their IDs
        /// from each row's ID column.
        /// </summary>
        protected static T[] GetByID<T>(long id, string commandText, string idParamName, Func<long, T> createIObject, Action<T, DbDataReader> init) where T : EntityBase
        {
            List<T> list = new List<T>();

            using (DbDataReader reader = DALHelper.CreateReader(commandText, idParamName, id))
            {
                while (reader.Read())
                {
                    T entity = createIObject(DALHelper.GetInt64(reader, Metadata.Columns.ID));
                    init(entity, reader);
                    list.Add(entity);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Passes an empty binder, so sql must take no parameters.
        /// </summary>
        protected static T[] GetAll<T>(string sql, Func<long, T> create, Action<T, DbDataReader> fill) where T : EntityBase
        {
            var collection = LoadMultipleByParams<T>(sql, create, fill, (p) => { });
            return collection;
        }

        /// <summary>
        /// addParams may be null. The method returns DALHelper.ExecuteScalar's result without
        /// converting it.
        /// </summary>
        protected static object ExecuteScalar(string sql, Action<DbCommand> addParams)
        {
            var cmd = DALHelper.CreateSqlCommand(sql);
            if (addParams != null)
            {
                addParams(cmd);
            }

            return DALHelper.ExecuteScalar(cmd);
        }

        /// <summary>
        /// Returns true only for values strictly later than midnight on 1 January 1753, the lower
        /// bound of the SQL Server datetime type; that exact instant returns false.
        /// </summary>
        public static bool IsDateTimeOk(DateTime date)
        {
            return date > new DateTime(1753, 1, 1);
        }

        #endregion

        #region Properties

        public long ID
        {
            get { return _ID; }
        }

        #endregion

        #region Constructors

        protected EntityBase(long id)
        {
            _ID = id;
        }

        #endregion

        #region Abstracts

        public abstract void Delete();
        public abstract void Update();

        #endregion
    }
}
