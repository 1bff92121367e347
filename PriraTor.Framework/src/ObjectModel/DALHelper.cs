/*
 * Provides static data access over a SQL Server Compact file. LoadDatabase sets the connection
 * settings that every later call depends on, and GetConnection gives each managed thread its own
 * lazily opened connection. CreateSqlCommand then builds or reuses a cached command on that
 * connection and enlists it in the thread's transaction when Transaction has started one. Callers
 * attach typed parameters, run the command through the Execute methods, which log failures before
 * rethrowing, and read typed results with the Get methods. The connection map, command cache and
 * transaction map are shared static state keyed by thread id or connection, and idle connections
 * are pruned whenever a new one is created. Backup, compaction and reload close every connection
 * first and then reopen one for the calling thread.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
namespace PriraTor.ObjectModel
{
    /// <summary>
    /// All state is static, so there is one database per process. LoadDatabase must run before any
    /// member that reaches GetConnection, because connectionSettings is null until then.
    /// </summary>
    public static class DALHelper
    {
        #region Fields
        private static readonly ILog logger = LogManager.GetLogger("DALHelper");
        /// <summary>
        /// Command cache: for each connection, the commands built by CreateSqlCommand, keyed by
        /// their exact SQL text. The outer map is guarded by locking this dictionary itself.
        /// </summary>
        private static Dictionary<DbConnection, Dictionary<string, DbCommand>> cmds = new Dictionary<DbConnection, Dictionary<string, DbCommand>>();
        /// <summary>
        /// One wrapped connection per managed thread id. Guarded by sync in GetConnection and
        /// CloseAllConnections.
        /// </summary>
        static Dictionary<int, ConnectionWrapper> conections = new Dictionary<int, ConnectionWrapper>();
        /// <summary>
        /// Set only by LoadDatabase. Until then it is null, and any call that needs a connection
        /// fails with a NullReferenceException.
        /// </summary>
        private static ConnectionStringSettings connectionSettings;
        /// <summary>
        /// Lock object for the per-thread connection map.
        /// </summary>
        private static readonly object sync = new object();
        /// <summary>
        /// Backing field for DisableCaching. False means commands are cached and reused.
        /// </summary>
        private static bool caching = false;
        /// <summary>
        /// Active transaction of each thread, keyed by managed thread id. An entry exists from
        /// Transaction until the wrapper it returned is disposed.
        /// </summary>
        private static ConcurrentDictionary<int, DbTransaction> transactions = new ConcurrentDictionary<int, DbTransaction>();
        /// <summary>
        /// Transactions in which a command failed; their wrapper rolls them back on Dispose.
        /// </summary>
        private static ConcurrentDictionary<DbTransaction, bool> failedTransactions = new ConcurrentDictionary<DbTransaction, bool>();
        #endregion

        /// <summary>
        /// Leaves command caching on by default.
        /// </summary>
        static DALHelper()
        {
            DisableCaching = false;
        }

        /// <summary>
        /// When true, CreateSqlCommand neither reuses nor stores commands, so every call gets a
        /// fresh command object.
        /// </summary>
        public static bool DisableCaching
        {
            get { return caching; }
            set { caching = value; }
        }

        /// <summary>
        /// Starts a serializable transaction on the calling thread's connection, or joins the one
        /// already running on this thread. Only the outermost call gets a wrapper that commits (or,
        /// after a failed command, rolls back) on Dispose; nested calls get a no-op. So in
        /// using(Transaction()){ using(Transaction()){...} } the commit happens once, when the
        /// outer block ends. The result must be disposed on the same thread, because the wrapper
        /// finds its entry by the current thread id.
        /// </summary>
        public static IDisposable Transaction()
        {
            DbConnection conn;
            DbTransaction t;

            if (!IsTransactionPresent(out conn, out t))
            {
                conn = GetConnection();
                t = conn.BeginTransaction(IsolationLevel.Serializable);
                // Recording the transaction here is what makes CreateSqlCommand and
                // CreateTableDirect enlist this thread's later commands in it.
                transactions[Thread.CurrentThread.ManagedThreadId] = t;
                return new TransactionWrapper(t, transactions);
            }
            else
                return new EmptyTransaction();
        }

        /// <summary>
        /// Reports whether this thread has a running transaction and yields that transaction's
        /// connection. When there is none, it still yields the thread's own connection, opened if
        /// needed, with t left null.
        /// </summary>
        private static bool IsTransactionPresent(out DbConnection conn, out DbTransaction t)
        {
            t = null;
            int id = Thread.CurrentThread.ManagedThreadId;
            if (transactions.TryGetValue(id, out t))
            {
                conn = t.Connection;
                return true;
            }
            else
            {
                conn = GetConnection();
            }
            return false;
        }

        /// <summary>
        /// Opens the named table directly, without SQL, as an updatable result set and passes it to
        /// save, which can insert or edit rows through it. The result set and command are disposed
        /// as soon as save returns, so save must not keep them.
        /// </summary>
        public static void CreateTableDirect(string tableName, Action<SqlCeResultSet> save)
        {
            bool inTransaction = IsTransactionPresent(out DbConnection conn, out DbTransaction t);
            using (var cmd = (SqlCeCommand)conn.CreateCommand())
            {
                // In TableDirect mode the command text is the table name, not a query.
                cmd.CommandText = tableName;
                cmd.CommandType = CommandType.TableDirect;
                // Enlisting makes rows written through the result set part of the thread's running
                // transaction.
                if (inTransaction)
                {
                    cmd.Transaction = (SqlCeTransaction)t;
                }
                using (var v = cmd.ExecuteResultSet(ResultSetOptions.Updatable))
                {
                    save(v);
                }
            }
        }

        #region Connections
        /// <summary>
        /// Returns the calling thread's connection, creating it from connectionSettings on first
        /// use and opening it when it is not open. Threads never share a connection, which is why
        /// the command cache can be keyed by connection. The whole method runs under sync, so
        /// creation and pruning never interleave with CloseAllConnections.
        /// </summary>
        private static DbConnection GetConnection()
        {
            lock (sync)
            {
                var threadId = Thread.CurrentThread.ManagedThreadId;
                if (!conections.ContainsKey(threadId))
                {
                    var c = DbProviderFactories.GetFactory(connectionSettings.ProviderName).CreateConnection();
                    c.ConnectionString = connectionSettings.ConnectionString;
                    conections[threadId] = new ConnectionWrapper(c);
                    // Pruning runs only when a connection is added, so idle ones stay until some
                    // thread first asks for a connection. The new connection was just stamped with
                    // the current time, so this call never prunes it.
                    CleanUpConnections();
                }

                var connection = conections[threadId].Connection;
                OpenConnectionIfClosed(connection);

                return connection;
            }
        }

        /// <summary>
        /// Closes and disposes connections that CanBeRemoved reports as idle, together with every
        /// command cached on them, and drops them from both maps. Keys are gathered first and
        /// removed afterwards because a dictionary cannot change while it is being enumerated. The
        /// caller already holds sync; cmds is also locked because CreateSqlCommand touches it
        /// without sync.
        /// </summary>
        private static void CleanUpConnections()
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var remove = new List<int>();
            lock (cmds)
            {
                foreach (var kvp in conections)
                {
                    if (kvp.Value.CanBeRemoved() && !transactions.ContainsKey(kvp.Key))
                        remove.Add(kvp.Key);
                }
                foreach (int i in remove)
                {
                    // Commands cached on a removed connection are disposed and their map entry
                    // dropped along with the connection.
                    if (cmds.ContainsKey(conections[i].Connection))
                    {
                        foreach (var kvp2 in cmds[conections[i].Connection])
                        {
                            kvp2.Value.Dispose();
                        }
                        cmds.Remove(conections[i].Connection);
                    }

                    conections[i].Connection.Close();
                    conections[i].Connection.Dispose();
                    conections.Remove(i);
                }
            }

            stopWatch.Stop();
        }

        /// <summary>
        /// Closes every connection so the file is not held open, then compacts the database named
        /// by the current settings. A SqlCeException from compaction is logged and swallowed; any
        /// other exception propagates. Either way, the finally block opens a fresh connection for
        /// the calling thread.
        /// </summary>
        public static void TryCompactDB()
        {
            try
            {
                CloseAllConnections();
                using (var db = new SqlCeEngine(connectionSettings.ConnectionString))
                {
                    db.Compact(connectionSettings.ConnectionString);
                }
            }
            catch (SqlCeException ex)
            {
                logger.Error("TryCompactDb:", ex);
            }
            finally
            {
                // we have to open the connection to throw an exception if the connection is locked
                var c = GetConnection();
            }
        }

        /// <summary>
        /// Copies the database file to another path after closing every connection so the file is
        /// not in use. An existing target is deleted first. If the copy fails, the exception
        /// propagates, but only after the finally block has reopened a connection. fileName is
        /// taken as given and is not compared with the loaded database.
        /// </summary>
        public static void BackupDB(string fileName, string to)
        {
            try
            {
                // An exact string comparison, so two different spellings of the same path are not
                // caught. The early return still runs the finally block, which reopens a
                // connection.
                if (fileName == to)
                    return;
                if (File.Exists(to))
                {
                    File.Delete(to);
                }
                CloseAllConnections();
                File.Copy(fileName, to, true);
            }
            finally
            {
                // we have to open the connection to throw an exception if the connection is locked
                var c = GetConnection();
            }
        }

        /// <summary>
        /// Closes all connections and empties the command cache, but only when at least one
        /// connection exists. With none open, the command cache is left as it is.
        /// </summary>
        public static void CloseDatabase()
        {
            if (conections.Keys.Count > 0)
            {
                CloseAllConnections();
                lock (cmds)
                {
                    cmds.Clear();
                }
            }
        }

        /// <summary>
        /// Points the helper at a new database file. It closes the current one, builds SQL Server
        /// Compact 4.0 settings for the given path and tries a read of the version value. Any
        /// exception from that read is treated as an outdated file: a copy is kept at fileName plus
        /// .old, overwriting an earlier copy, the file is upgraded in place and the settings are
        /// rebuilt with the same values. If the upgrade itself throws, the exception leaves this
        /// method with connectionSettings already pointing at the new file.
        /// </summary>
        public static void LoadDatabase(string fileName)
        {
            CloseDatabase();

            //To, avoid that the open connection also opens other procceses with the same
            //connection string we have to create a new connection string
            string mc = "Data Source=" + fileName + ";Max Database Size=4000;Max Buffer Size=8192";
            // The settings name is the file path. The connection string also sets the maximum
            // database size and buffer size.
            var dssNew = new ConnectionStringSettings(fileName, mc, "System.Data.SqlServerCe.4.0");

            connectionSettings = dssNew;
            var factory = DbProviderFactories.GetFactory(dssNew.ProviderName);

            //Make a test
            try
            {
                // Only whether this call throws matters; its return value is ignored.
                DBValues.Get("__DBVersion");
            }
            catch (Exception)
            {
                //We know that there are some V1 databases with a corrupted table
                //So, we will copy the old to .old and upgrade it
                File.Copy(fileName, fileName + ".old", true);
                using (var sce = new SqlCeEngine(connectionSettings.ConnectionString))
                {
                    // Upgrade converts the file in place. The .old copy taken just before is the
                    // only earlier form that is kept.
                    sce.Upgrade();
                }
                factory = DbProviderFactories.GetFactory((connectionSettings = new ConnectionStringSettings(fileName, mc, "System.Data.SqlServerCe.4.0")).ProviderName);
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Gets the cached command for text on this thread's connection, binds one Int64 parameter
        /// and executes it. The returned reader should be closed before the same text is requested
        /// again on this thread, because both uses share one command object.
        /// </summary>
        public static DbDataReader CreateReader(string text, string paramName, long paramValue)
        {
            DbCommand cmd = CreateSqlCommand(text);
            AddParam(cmd, paramName, paramValue);
            return ExecuteReader(cmd);
        }

        /// <summary>
        /// Same as the Int64 overload, but with a string parameter. A null value is bound as
        /// DBNull.
        /// </summary>
        public static DbDataReader CreateReader(string text, string paramName, string paramValue)
        {
            DbCommand cmd = CreateSqlCommand(text);
            AddParam(cmd, paramName, paramValue);
            return ExecuteReader(cmd);
        }

        /// <summary>
        /// Variant with no parameters; any parameters left on a cached command were already cleared
        /// by CreateSqlCommand.
        /// </summary>
        public static DbDataReader CreateReader(string text)
        {
            return ExecuteReader(CreateSqlCommand(text));
        }

        /// <summary>
        /// Writes the thread id, the command text and each parameter as name: value to Trace before
        /// running. On failure it logs the command text with the exception and rethrows the
        /// original exception unchanged.
        /// </summary>
        public static int ExecuteNonQuery(DbCommand cmd)
        {
            try
            {
                Trace.WriteLine("ExecuteNonQuery: (" + Thread.CurrentThread.ManagedThreadId + ")" + cmd.CommandText + " " +
                                    string.Join(", ", cmd.Parameters.Cast<DbParameter>().Select(e => e.ParameterName + ": " + e.Value).ToArray()));
                return cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logger.Error("ExecuteNonQuery, cmd.CommandText:" + cmd.CommandText, e);
                if (cmd.Transaction != null) failedTransactions[cmd.Transaction] = true;
                throw;
            }
        }

        /// <summary>
        /// Logs and rethrows like ExecuteNonQuery, but traces only the command text, not the
        /// parameters.
        /// </summary>
        public static object ExecuteScalar(DbCommand cmd)
        {
            try
            {
                Trace.WriteLine("ExecuteScalar: " + cmd.CommandText);
                return cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                logger.Error("ExecuteScalar, cmd.CommandText:" + cmd.CommandText, e);
                if (cmd.Transaction != null) failedTransactions[cmd.Transaction] = true;
                throw;
            }
        }

        /// <summary>
        /// Logs and rethrows like ExecuteNonQuery and traces only the command text. The reader
        /// stays tied to the command, so the command should not be reused while the reader is open.
        /// </summary>
        public static DbDataReader ExecuteReader(DbCommand cmd, CommandBehavior behavior)
        {
            try
            {
                Trace.WriteLine("ExecuteReader: " + cmd.CommandText);
                return cmd.ExecuteReader(behavior);
            }
            catch (Exception e)
            {
                logger.Error("ExecuteReader, cmd.CommandText:" + cmd.CommandText, e);
                if (cmd.Transaction != null) failedTransactions[cmd.Transaction] = true;
                throw;
            }
        }

        /// <summary>
        /// Default behavior leaves the thread's shared connection open when the reader is closed.
        /// </summary>
        public static DbDataReader ExecuteReader(DbCommand cmd)
        {
            return ExecuteReader(cmd, CommandBehavior.Default);
        }

        /// <summary>
        /// Returns a text command on the connection of the thread's transaction, or on the thread's
        /// own connection when there is none. With caching on, commands are kept per connection and
        /// per exact SQL text. A second request for the same text on the same thread returns the
        /// same object with its parameters cleared, so a caller must finish with the first use,
        /// including any open reader, before asking again. Text that differs only in whitespace or
        /// case gets a separate entry.
        /// </summary>
        public static DbCommand CreateSqlCommand(string text)
        {
            DbCommand cmd;

            DbConnection conn;
            DbTransaction t;
            int id = Thread.CurrentThread.ManagedThreadId;
            t = null;
            if (transactions.TryGetValue(id, out t))
            {
                conn = t.Connection;
            }
            else
                conn = GetConnection();
            // The lock covers only finding or creating this connection's map; the map itself is
            // then read and written outside the lock.
            Dictionary<string, DbCommand> dict;
            lock (cmds)
            {
                if (!cmds.ContainsKey(conn))
                {
                    cmds[conn] = new Dictionary<string, DbCommand>();
                }
                dict = cmds[conn];
            }


            if (dict.ContainsKey(text) && !DisableCaching)
            {
                cmd = dict[text];
                // Clearing is needed because the AddParam methods append. Without it, parameters
                // from the previous use would stay ahead of the new ones.
                cmd.Parameters.Clear();
            }
            else
            {
                cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = text;

                if (!DisableCaching)
                {
                    dict[text] = cmd;
                }
            }
            // Assigned on both paths, so a cached command never keeps a transaction that has since
            // been committed or rolled back; without one, it is set to null.
            cmd.Transaction = t;
            return cmd;
        }
        #endregion
        #region Add Parameters

        #region NON Nullable Types
        /// <summary>
        /// Adds a string input parameter. A null string is sent as DBNull, so the column receives
        /// NULL.
        /// </summary>
        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, string value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.String;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Wraps the stream in SqlBytes and sends it as VarBinary. A null stream becomes DBNull.
        /// </summary>
        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, Stream value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Binary;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : new SqlBytes(value);
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Binds a byte array as an Image value through the SQL Server Compact parameter type, so
        /// cmd must come from a SQL Server Compact connection. A null array becomes DBNull.
        /// </summary>
        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, byte[] value)
        {
            var parameter = cmd.CreateParameter() as SqlCeParameter;
            parameter.SqlDbType = SqlDbType.Image;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Behaves exactly like AddParam with a string.
        /// </summary>
        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, string value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.String;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Each nullable overload sets the DbType matching its C# type. It sends DBNull when the
        /// value has none and the unwrapped value otherwise, e.g. an int? of 7 is bound as Int32 7.
        /// </summary>
        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, int? value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Int32;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, float? value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Single;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, long? value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Int64;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, double? value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Double;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, decimal? value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Decimal;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, bool? value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Boolean;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// The only overload that also marks the parameter as nullable. Unlike the DateTime
        /// AddParam, it applies no lower year limit, so dates before 1753 pass through unchanged.
        /// </summary>
        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, DateTime? value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.IsNullable = true;
            parameter.DbType = DbType.DateTime;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddNullableParam(DbCommand cmd,
                                                   string name, Guid? value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Guid;
            parameter.ParameterName = name;
            parameter.Value = (value == null) ? (object)DBNull.Value : value.Value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }
        #endregion

        #region Nullable Types

        /// <summary>
        /// The overloads from here on bind the value as is, with the DbType matching its C# type.
        /// </summary>
        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, long value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Int64;
            parameter.ParameterName = name;
            parameter.Value = value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, float value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Single;
            parameter.ParameterName = name;
            parameter.Value = value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, double value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Double;
            parameter.ParameterName = name;
            parameter.Value = value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, decimal value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Decimal;
            parameter.ParameterName = name;
            parameter.Value = value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, int value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Int32;
            parameter.ParameterName = name;
            parameter.Value = value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, Guid value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Guid;
            parameter.ParameterName = name;
            parameter.Value = value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddParam(DbCommand cmd,
                                                   string name, bool value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Boolean;
            parameter.ParameterName = name;
            parameter.Value = value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Adds Sql Parameter with a date time value.
        /// </summary>
        /// <param name="cmd">SQL command.</param>
        /// <param name="name">Name of the parameter.</param>
        /// <param name="value">The given parameter value.</param>
        /// <returns>The newly created SQL parameter.</returns>
        public static DbParameter AddParam(DbCommand cmd, string name, DateTime value)
        {
            // Dates before 1753 are replaced by 1 January 1753 at midnight, the earliest value the
            // SQL datetime type holds. For example, DateTime.MinValue and 1600-05-10 14:30 both
            // become 1753-01-01 00:00, losing their time of day as well. Later dates pass
            // unchanged.
            if (value.Year < 1753)
            {
                value = new DateTime(1753, 1, 1);
            }

            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.DateTime;
            parameter.ParameterName = name;
            parameter.Value = value;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        public static DbParameter AddOutParamInt64(DbCommand cmd, string name)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Int64;
            parameter.Direction = ParameterDirection.Output;
            parameter.ParameterName = name;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Declares an output parameter, so the value the command writes can be read back with
        /// GetCommandInt32 after execution.
        /// </summary>
        public static DbParameter AddOutParamInt32(DbCommand cmd, string name)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Int32;
            parameter.Direction = ParameterDirection.Output;
            parameter.ParameterName = name;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Output parameter for a date and time; its value can be read back by parameter position
        /// with GetCommandDateTime.
        /// </summary>
        public static DbParameter AddOutParamDateTime(DbCommand cmd, string name)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.DateTime;
            parameter.Direction = ParameterDirection.Output;
            parameter.ParameterName = name;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Output binary parameter sized to 8 bytes.
        /// </summary>
        public static DbParameter AddOutParamTimestamp(DbCommand cmd, string name)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.Binary;
            parameter.Direction = ParameterDirection.Output;
            parameter.Size = 8;
            parameter.ParameterName = name;
            cmd.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Output string parameter. A Size of 400 caps how many characters the command can return
        /// in it.
        /// </summary>
        public static DbParameter AddOutParamString(DbCommand cmd, string name)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.DbType = DbType.String;
            parameter.Direction = ParameterDirection.Output;
            parameter.Size = 400;
            parameter.ParameterName = name;
            cmd.Parameters.Add(parameter);
            return parameter;
        }
        #endregion

        #endregion

        #region Parse Output

        #region DbReader

        /// <summary>
        /// The column-name readers below look up the ordinal by name and delegate to the
        /// ordinal-based versions further down. GetOrdinal throws if the name is not in the result.
        /// </summary>
        public static string GetNullableString(DbDataReader reader, string column)
        {
            return GetNullableString(reader, reader.GetOrdinal(column));
        }

        public static string GetString(DbDataReader reader, string column)
        {
            return GetString(reader, reader.GetOrdinal(column));
        }

        public static long? GetNullableInt64(DbDataReader reader, string column)
        {
            return GetNullableInt64(reader, reader.GetOrdinal(column));
        }

        public static long GetInt64(DbDataReader reader, string column)
        {
            return GetInt64(reader, reader.GetOrdinal(column));
        }

        public static int GetInt32(DbDataReader reader, string column)
        {
            return GetInt32(reader, reader.GetOrdinal(column));
        }

        public static byte[] GetByteArray(DbDataReader reader, string column)
        {
            return GetByteArray(reader, reader.GetOrdinal(column));
        }

        public static byte[] GetNullableByteArray(DbDataReader reader, string column)
        {
            return GetNullableByteArray(reader, reader.GetOrdinal(column));
        }

        public static DateTime GetDateTime(DbDataReader reader, string column)
        {
            return GetDateTime(reader, reader.GetOrdinal(column));
        }

        public static bool GetBoolean(DbDataReader reader, string column)
        {
            return GetBoolean(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// Parse a column of the current reader row as a nullable boolean.
        /// </summary>
        /// <param name="reader">Current reader.</param>
        /// <param name="column">Column name.</param>
        /// <returns>Parsed nullable boolean.</returns>
        public static bool? GetNullableBoolean(DbDataReader reader, string column)
        {
            return GetNullableBoolean(reader, reader.GetOrdinal(column));
        }
        /// <summary>
        /// Reads the column by name twice through the indexer. NULL gives null; otherwise the
        /// stored value must be a boxed int, because unboxing to int? does not convert other
        /// numeric types.
        /// </summary>
        public static int? GetNullableInt32(DbDataReader reader, string field)
        {
            if (reader[field] is DBNull)
                return null;
            return (int?)reader[field];
        }

        /// <summary>
        /// Reads the value once; NULL gives null, and any other value must be a boxed DateTime.
        /// </summary>
        public static DateTime? GetNullableDateTime(DbDataReader reader, string field)
        {
            var o = reader[field];
            if (o is DBNull)
                return null;
            return (DateTime?)o;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Reads the value of the given command parameter as an Int64.
        /// </summary>
        /// <param name="cmd">SQL command.</param>
        /// <param name="field">Parameter name.</param>
        /// <returns>Parsed long value.</returns>
        public static long GetCommandInt64(DbCommand cmd, string field)
        {
            // The cast unboxes directly, so a DBNull or differently typed value throws
            // InvalidCastException.
            return (long)cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Reads the value of the given command parameter as an int.
        /// </summary>
        /// <param name="cmd">SQL command.</param>
        /// <param name="field">Parameter name.</param>
        /// <returns>Parsed int value.</returns>
        public static int GetCommandInt32(DbCommand cmd, string field)
        {
            return (int)cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Reads the value of the given command parameter as a string.
        /// </summary>
        /// <param name="cmd">SQL command.</param>
        /// <param name="field">Parameter name.</param>
        /// <returns>Parsed string.</returns>
        public static string GetCommandString(DbCommand cmd, string field)
        {
            return (string)cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Reads the value of the given command parameter as a boolean.
        /// </summary>
        /// <param name="cmd">SQL command.</param>
        /// <param name="field">Parameter name.</param>
        /// <returns>Parsed boolean.</returns>
        public static bool GetCommandBool(DbCommand cmd, string field)
        {
            return (bool)cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Reads the value of the given command parameter as a byte array.
        /// </summary>
        /// <param name="cmd">SQL command.</param>
        /// <param name="field">Parameter name.</param>
        /// <returns>Parsed byte array.</returns>
        public static byte[] GetCommandByteArray(DbCommand cmd, string field)
        {
            // The provider hands binary output values back as byte[].
            return (byte[])cmd.Parameters[field].Value;
        }
        #endregion

        /// <summary>
        /// Name-based double, decimal and Guid readers resolve the ordinal and delegate in the same
        /// way as those above.
        /// </summary>
        public static double? GetNullableDouble(DbDataReader reader, string field)
        {
            return GetNullableDouble(reader, reader.GetOrdinal(field));
        }

        public static double GetDouble(DbDataReader reader, string field)
        {
            return GetDouble(reader, reader.GetOrdinal(field));
        }

        public static decimal GetDecimal(DbDataReader reader, string field)
        {
            return GetDecimal(reader, reader.GetOrdinal(field));
        }

        public static decimal? GetNullableDecimal(DbDataReader reader, string field)
        {
            return GetNullableDecimal(reader, reader.GetOrdinal(field));
        }

        public static Guid GetGuid(DbDataReader reader, string field)
        {
            return GetGuid(reader, reader.GetOrdinal(field));
        }

        /// <summary>
        /// Opens unless the connection is already open or still connecting; a connection in any
        /// other state, such as Closed, gets Open called.
        /// </summary>
        private static void OpenConnectionIfClosed(DbConnection conn)
        {
            if (conn.State != ConnectionState.Open && conn.State != ConnectionState.Connecting)
            {
                conn.Open();
            }
        }

        public static bool IsDBInitialized()
        {
            return true;
        }

        /// <summary>
        /// Runs on the calling thread's connection through CreateSqlCommand, so it reports the
        /// identity most recently generated on that connection, enlisted in any running
        /// transaction. The bigint conversion makes the result unbox as long. If no identity
        /// exists, the result is NULL and the cast throws. It bypasses the logging ExecuteScalar
        /// wrapper.
        /// </summary>
        public static long GetIdentity()
        {
            var cmd = DALHelper.CreateSqlCommand("SELECT convert(bigint, @@IDENTITY)");
            var id = cmd.ExecuteScalar();
            return (long)id;
        }

        /// <summary>
        /// The nullable ordinal readers map DBNull to null and otherwise unbox, so the stored type
        /// must match exactly; for example, GetNullableInt64 cannot read a boxed int. The
        /// non-nullable readers call the typed reader method, which throws on NULL.
        /// </summary>
        private static string GetNullableString(DbDataReader reader, int ordinal)
        {
            object o = reader.GetValue(ordinal);
            if (o is DBNull) return null;
            return (string)o;
        }

        internal static string GetString(DbDataReader reader, int getOrdinal)
        {
            return reader.GetString(getOrdinal);
        }

        private static long? GetNullableInt64(DbDataReader reader, int ordinal)
        {
            object o = reader.GetValue(ordinal);
            if (o is DBNull) return null;
            return (long?)o;
        }

        private static long GetInt64(DbDataReader reader, int ordinal)
        {
            var temp = reader.GetInt64(ordinal);
            return temp;
        }

        internal static int GetInt32(DbDataReader reader, int ordinal)
        {
            return reader.GetInt32(ordinal);
        }

        private static byte[] GetByteArray(DbDataReader reader, int ordinal)
        {
            return (byte[])reader.GetValue(ordinal);
        }

        private static DateTime GetDateTime(DbDataReader reader, int ordinal)
        {
            return reader.GetDateTime(ordinal);
        }

        private static bool GetBoolean(DbDataReader reader, int ordinal)
        {
            return reader.GetBoolean(ordinal);
        }

        private static int? GetNullableInt32(DbDataReader reader, int ordinal)
        {
            var o = reader.GetValue(ordinal);
            if (o is DBNull) return null;
            return (int?)o;
        }

        private static bool? GetNullableBoolean(DbDataReader reader, int ordinal)
        {
            var o = reader.GetValue(ordinal);
            if (o is DBNull) return null;
            return (bool?)o;
        }

        private static byte[] GetNullableByteArray(DbDataReader reader, int ordinal)
        {
            object o = reader.GetValue(ordinal);
            if (o is DBNull) return null;
            return (byte[])o;
        }

        private static decimal? GetNullableDecimal(DbDataReader reader, int ordinal)
        {
            var o = reader.GetValue(ordinal);
            if (o is DBNull) return null;
            return (decimal?)o;
        }

        /// <summary>
        /// After the null check, this reader and the nullable DateTime and double ones below use
        /// the reader's typed getter instead of unboxing.
        /// </summary>
        private static float? GetNullableFloat(DbDataReader reader, int ordinal)
        {
            if (reader.GetValue(ordinal) is DBNull) return null;
            else return reader.GetFloat(ordinal);
        }

        internal static DateTime? GetNullableDateTime(DbDataReader reader, int ordinal)
        {
            if (reader.GetValue(ordinal) is DBNull) return null;
            else return reader.GetDateTime(ordinal);
        }

        /// <summary>
        /// Ordinal parameter readers index the Parameters collection by position, which follows the
        /// order of the Add calls.
        /// </summary>
        private static long GetCommandInt64(DbCommand cmd, int ordinal)
        {
            return (long)cmd.Parameters[ordinal].Value;
        }

        private static DateTime GetCommandDateTime(DbCommand cmd, int ordinal)
        {
            return (DateTime)cmd.Parameters[ordinal].Value;
        }

        private static double? GetNullableDouble(DbDataReader reader, int ordinal)
        {
            if (reader.GetValue(ordinal) is DBNull) return null;
            else return reader.GetDouble(ordinal);
        }

        private static double GetDouble(DbDataReader reader, int ordinal)
        {
            return reader.GetDouble(ordinal);
        }

        private static decimal GetDecimal(DbDataReader reader, int ordinal)
        {
            return reader.GetDecimal(ordinal);
        }

        private static Guid GetGuid(DbDataReader reader, int ordinal)
        {
            return reader.GetGuid(ordinal);
        }

        #endregion

        /// <summary>
        /// Closes every connection in the map, waiting in 10 ms steps while one is executing or
        /// fetching, then empties the map so each thread's next GetConnection creates a new
        /// connection. Connections are closed and disposed here, and the command cache entries
        /// for them are removed; the commands are not disposed, because a thread may still be
        /// running one. A connection that stays busy holds this loop, and with it sync, so
        /// GetConnection calls on other threads wait.
        /// </summary>
        private static void CloseAllConnections()
        {
            lock (sync)
            {
                foreach (ConnectionWrapper cw in conections.Values)
                {
                    var conn = cw.Connection;
                    while (conn.State == ConnectionState.Executing || conn.State == ConnectionState.Fetching)
                    {
                        Thread.Sleep(10);
                    }
                    conn.Close();
                    lock (cmds)
                    {
                        cmds.Remove(conn);
                    }
                    conn.Dispose();
                }
                conections.Clear();
            }
        }

        /// <summary>
        /// Returned for a nested Transaction call; disposing it leaves the outer transaction
        /// running.
        /// </summary>
        private sealed class EmptyTransaction : IDisposable
        {
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Commits a thread's outermost transaction when disposed, or rolls it back when a command
        /// run in it failed, and disposes it.
        /// </summary>
        private sealed class TransactionWrapper : IDisposable
        {
            private DbTransaction transaction;
            System.Collections.Concurrent.ConcurrentDictionary<int, DbTransaction> transactions;

            public TransactionWrapper(DbTransaction transaction, System.Collections.Concurrent.ConcurrentDictionary<int, DbTransaction> transactions)
            {
                this.transactions = transactions;
                this.transaction = transaction;
            }

            public void Dispose()
            {
                // The map entry is removed before committing. Even if Commit throws, the thread no
                // longer sees the transaction, and its next Transaction call starts a new one.
                transactions.TryRemove(Thread.CurrentThread.ManagedThreadId, out DbTransaction t);
                try
                {
                    if (failedTransactions.TryRemove(transaction, out bool failed)) transaction.Rollback(); else transaction.Commit();
                }
                finally
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Holds a thread's connection together with the time it was last handed out;
        /// CleanUpConnections uses that time to prune.
        /// </summary>
        private class ConnectionWrapper
        {
            private readonly DbConnection connection;
            DateTime lastUsed;

            public ConnectionWrapper(DbConnection conn)
            {
                connection = conn;
                lastUsed = DateTime.UtcNow;
            }
            /// <summary>
            /// A connection untouched for more than two minutes becomes a candidate for pruning.
            /// </summary>
            static TimeSpan MAX_TOM_IDLE_TIME = TimeSpan.FromMinutes(2);

            /// <summary>
            /// Every read of Connection counts as use and restarts the idle clock, including reads
            /// made by the cleanup and close code.
            /// </summary>
            internal DbConnection Connection
            {
                get
                {
                    lastUsed = DateTime.UtcNow;
                    return connection;
                }
            }

            /// <summary>
            /// Removable only when idle past the limit and not connecting, executing or fetching.
            /// Example: last used at 10:00:00 UTC and checked at 10:02:30, it has been idle 2.5
            /// minutes, so it is removable if open or closed; checked at 10:01:59, it is kept.
            /// </summary>
            internal bool CanBeRemoved()
            {
                DateTime now = DateTime.UtcNow;
                return now - lastUsed > MAX_TOM_IDLE_TIME
                    && connection.State != ConnectionState.Connecting
                    && connection.State != ConnectionState.Executing
                    && connection.State != ConnectionState.Fetching;
            }
        }
    }
}
