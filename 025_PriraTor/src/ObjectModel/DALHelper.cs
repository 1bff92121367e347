using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace PriraTor.ObjectModel
{
  /// <summary>
  /// Procedures available to connect with various db.
  /// Note that, ADO.NET 2.0 provider model is used here (<see cref="DbProviderFactories"/>)
  /// so this library actually abstracts away on what db to use for access.
  /// <para>
  /// To make own db connection cache, this provider guarantees (but who's listening?)
  /// that each db connection have only ONE active query running, otherwise exception
  /// will be thrown!
  /// </para>
  /// At the center of all these methods is internal private method <see cref="CreateConnection"/>.
  /// </summary>
  public static class DALHelper
  {
      /// <summary>
      /// Returned by Transaction() for the outermost scope on a thread. Disposing it takes the
      /// thread's entry out of the transaction map and then commits, or rolls back when a command
      /// run in the transaction failed, and disposes the transaction.
      /// </summary>
      private class TransactionHelper : IDisposable
      {
          private DbTransaction _Transaction;
          private ConcurrentDictionary<int, DbTransaction> _OngoingDbTransactions;

          public TransactionHelper(DbTransaction transaction, ConcurrentDictionary<int, DbTransaction> ongoingDbTransactions)
          {
              _Transaction = transaction;
              _OngoingDbTransactions = ongoingDbTransactions;
          }

          public void Dispose()
          {
              DbTransaction t;
              // The entry is removed before Commit, so commands created on this thread afterwards
              // no longer attach the finished transaction. If Commit throws, the entry is already
              // gone. The removal is keyed by the current thread id, so Dispose must run on the
              // thread that called Transaction().
              _OngoingDbTransactions.TryRemove(Thread.CurrentThread.ManagedThreadId, out t);
              bool failed;
              try
              {
                  if (_FailedDbTransactions.TryRemove(_Transaction, out failed)) _Transaction.Rollback(); else _Transaction.Commit();
              }
              finally
              {
                  _Transaction.Dispose();
              }
          }
      }//TransactionHelper
      private static readonly ILog _Log = LogManager.GetLogger("DALHelper");
      /// <summary>
      /// Query plan cache. NOTE - if user is running few connections in parallel
      /// (maybe via thread class) then one command object can be used for different
      /// queries. Hence each connection has its own command map here! NOTE -
      /// if there is some use case where Connectionless sql commands are being used,
      /// where connection is set free after execution, there is CleanUpConnections()
      /// method to clean up all this stuff.
      /// </summary>
      private static Dictionary<DbConnection, Dictionary<String, DbCommand>> _QueryPlanCache = new Dictionary<DbConnection, Dictionary<string, DbCommand>>();

      /// <summary>
      /// Disables use of query plan caching. This is important when command text
      /// have to be changed frequently.
      /// </summary>
      public static bool DisableCaching { get; set; } = false;
      /// <summary>
      /// This really is a simplification. It holds at most one connection per thread.
      /// Why? Because normally application does not work in any intensive way with
      /// multithreading so there is no need to make chaos that way.
      /// This ConnectionPool is used for static methods. User can all the time
      /// instantiate DAL class and use it the way he wants, but using static
      /// methods of DALHelper class makes easier and more robust access to db.
      /// </summary>
      static Dictionary<int, ConnectionHolder> _ConnectionPool = new Dictionary<int, DALHelper.ConnectionHolder>();
      /// <summary>
      /// Wraps one pooled connection and tracks when it was last handed out. Cleanup uses this to
      /// decide whether the connection may be closed.
      /// </summary>
      private class ConnectionHolder
      {
          /// <summary>
          /// Idle limit shared by all holders. A connection unused for longer than this becomes
          /// eligible for cleanup.
          /// </summary>
          static TimeSpan _Span = TimeSpan.FromMinutes(2);
          readonly DbConnection _Connection;
          DateTime _LastAccess;

          public ConnectionHolder(DbConnection connection)
          {
              _Connection = connection;
              _LastAccess = DateTime.UtcNow;
          }

          public DbConnection Connection
          {
              get
              {
                  // Every read of Connection counts as use, including reads made by cleanup code
                  // itself.
                  _LastAccess = DateTime.UtcNow;
                  return _Connection;
              }
          }

          public Boolean CanBeDeleted
          {
              get
              {
                  // Eligible only when idle past the limit and not busy. Example: last access at
                  // 10:00:00 makes it removable from 10:02:00 on, unless the state is Connecting,
                  // Executing or Fetching.
                  return ((DateTime.UtcNow) - _LastAccess) > _Span &&
                         _Connection.State != ConnectionState.Connecting &&
                         _Connection.State != ConnectionState.Executing &&
                         _Connection.State != ConnectionState.Fetching;
              }
          }
      }
      private static ConnectionStringSettings _ConnectionString = null;
      /// <summary>
      /// Sync root. Surrounds any dict modification.
      /// </summary>
      static readonly object _CleanLock = new object();
      /// <summary>
      /// Clean up all connections (if they are not used any longer).
      /// </summary>
      private static void CleanUpConnections()
      {
          Stopwatch w = new Stopwatch();
          w.Start();
          // Keys are gathered first and removed afterwards, because removing from a Dictionary
          // while enumerating it throws.
          List<Int32> toKill = new List<Int32>();
          // The caller, CreateConnection, already holds _CleanLock, so this guards both the pool
          // and the command cache during removal.
          lock (_QueryPlanCache)
          {
              foreach (KeyValuePair<Int32, ConnectionHolder> kvp in _ConnectionPool)
              {
                  if (kvp.Value.CanBeDeleted && !_OngoingDbTransactions.ContainsKey(kvp.Key))
                  {
                      toKill.Add(kvp.Key);
                  }
              }
              foreach (Int32 i in toKill)
              {
                  // Cached commands are keyed by connection object, so they are disposed and
                  // dropped together with their connection. Otherwise they would keep a closed
                  // connection alive in the cache.
                  if (_QueryPlanCache.ContainsKey(_ConnectionPool[i].Connection))
                  {
                      foreach (KeyValuePair<String, DbCommand> kvpDbCommand in _QueryPlanCache[_ConnectionPool[i].Connection])
                      {
                          kvpDbCommand.Value.Dispose();
                      }
                      _QueryPlanCache.Remove(_ConnectionPool[i].Connection);
                  }
                  // Close and Dispose happen before the thread id is removed. A later call on that
                  // thread then creates a fresh connection.
                  _ConnectionPool[i].Connection.Close();
                  _ConnectionPool[i].Connection.Dispose();
                  _ConnectionPool.Remove(i);
              }
              w.Stop();
          }
      }

      /// <summary>
      /// The conversion to bigint makes ExecuteScalar return an Int64, which GetIdentity unboxes
      /// directly.
      /// </summary>
      const String _GetIdentitySQL = "SELECT convert(bigint, @@IDENTITY)";

        static ConcurrentDictionary<int, DbTransaction> _OngoingDbTransactions = new ConcurrentDictionary<int, DbTransaction>();
        /// <summary>
        /// Transactions in which a command failed; they roll back when their scope ends.
        /// </summary>
        static ConcurrentDictionary<DbTransaction, bool> _FailedDbTransactions = new ConcurrentDictionary<DbTransaction, bool>();
        /// <summary>
        /// All ongoing transactions ara saved here for specific thread.
        /// </summary>
        /// <returns></returns>
        public static IDisposable Transaction()
        {
            DbConnection connection;
            DbTransaction transaction;
            // Nested calls on the same thread get a no-op disposable. Only the outermost scope
            // commits, and it commits the work of the inner scopes too.
            if (HasOngoingTransaction(out connection, out transaction))
            {
                return new EmptyDisposable();
            }
            // HasOngoingTransaction has already fetched this thread's connection. This call
            // returns the same pooled connection and makes sure it is open.
            connection = CreateConnection();
            transaction = connection.BeginTransaction(IsolationLevel.Serializable);
            // Keyed by managed thread id. Work started on another thread does not see this
            // transaction.
            _OngoingDbTransactions[Thread.CurrentThread.ManagedThreadId] = transaction;
            return new TransactionHelper(transaction, _OngoingDbTransactions);
        }

        private class EmptyDisposable : IDisposable
        {
            public void Dispose()
            {
            }
        }
        /// <summary>
        /// Crates a connection to the database and also checks for any ongoing transactions.
        /// </summary>
        /// <param name="connection">Database connection to be used for any operation.</param>
        /// <param name="transaction">Database transaction to be used for any operation.</param>
        /// <returns>True if there is any ongoing transaction for this thread</returns>
        private static bool HasOngoingTransaction(out DbConnection connection, out DbTransaction transaction)
        {
            // When no transaction exists, this has the side effect of creating or opening the
            // thread's pooled connection.
            var threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            if (_OngoingDbTransactions.TryGetValue(threadId, out transaction))
            {
                connection = transaction.Connection;
                return true;
            }
            else
            {
                connection = CreateConnection();
            }
            return false;
        }
        /// <summary>
        /// Allows direct access to a table through an updatable result set.
        /// </summary>
        /// <param name="tableName">Name of the table that will be updated directly.</param>
        /// <param name="save">Callback to manage content update.</param>
        public static void CreateTableDirect(String tableName, Action<SqlCeResultSet> save)
        {
            // Opens an updatable, table-direct result set on the named table and hands it to the
            // callback. The result set and command are disposed as soon as the callback returns,
            // so the callback must not keep them.
            DbConnection connection;
            DbTransaction transaction;
            var hasOngoingTransaction = HasOngoingTransaction(out connection, out transaction);
            using (var cmdDirectTable = (SqlCeCommand)connection.CreateCommand())
            {
                // With TableDirect the command text is the table name itself, not a SQL statement.
                cmdDirectTable.CommandText = tableName;
                cmdDirectTable.CommandType = System.Data.CommandType.TableDirect;

                // Joins the thread's ongoing transaction when there is one, so direct row changes
                // commit or roll back with it.
                if (hasOngoingTransaction)
                {
                    cmdDirectTable.Transaction = (SqlCeTransaction)transaction;
                }
                using (SqlCeResultSet rs = cmdDirectTable.ExecuteResultSet(ResultSetOptions.Updatable))
                {
                    save(rs);
                }
            }
        }
        private static DbConnection CreateConnection()
        {
            // All pool changes go through _CleanLock. CloseAllconnections takes the same lock, so
            // a connection cannot be created while the pool is being closed.
            lock (_CleanLock)
            {
                var threadID = Thread.CurrentThread.ManagedThreadId;
                if (!_ConnectionPool.ContainsKey(threadID))
                {
                    // A connection is created only the first time a thread asks, or after its
                    // entry was removed by cleanup or closing.
                    DbProviderFactory f = DbProviderFactories.GetFactory(_ConnectionString.ProviderName);
                    DbConnection cn = f.CreateConnection();
                    cn.ConnectionString = _ConnectionString.ConnectionString;
                    _ConnectionPool[threadID] = new ConnectionHolder(cn);
                    // Cleanup runs only when a new connection is added. The entry just added has a
                    // fresh access time, so it is never removed in the same pass.
                    CleanUpConnections();
                }

                var result = _ConnectionPool[threadID].Connection;
                // A pooled connection closed earlier, for example by CloseAllconnections, is
                // reopened here before being returned.
                EnsureOpenConnection(result);
                return result;
            }
        }

        /// <summary>
        /// Try to compact database.
        /// </summary>
        public static void TryCompactDB()
        {
            // Compaction needs the file free, so all pooled connections are closed first. Only
            // SqlCeException is logged and swallowed; any other exception propagates after the
            // finally block.
            try
            {
                CloseAllconnections();
                using (SqlCeEngine engine = new SqlCeEngine(_ConnectionString.ConnectionString))
                {
                    // Passing the same connection string as the destination compacts the file in
                    // place.
                    engine.Compact(_ConnectionString.ConnectionString);
                }
            }
            catch (SqlCeException ex)
            {
                _Log.Error("TryCompactDb:", ex);
            }
            finally
            {
                // Runs even when compaction fails, so the calling thread gets its connection back.
                CreateConnection();
            }
        }
        /// <summary>
        /// Makes backup of the current db and saves it to the specified file.
        /// NOTE - exception is not trapped here so it can be propagated to user.
        /// </summary>
        /// <param name="fileName">Filename for backup file.</param>
        /// <param name="to">Old file</param>
        public static void BackupDB(String fileName, String to)
        {
            // Exceptions are not caught here, but the finally block still reopens this thread's
            // connection.
            try
            {
                // Copying a file onto itself is skipped. The finally block still runs on this
                // early return.
                if (fileName == to)
                {
                    return;
                }
                if (File.Exists(to))
                {
                    File.Delete(to);
                }
                // Connections are closed before copying so the database file is not held open
                // while it is copied.
                CloseAllconnections();
                File.Copy(fileName, to, true);
            }
            finally
            {
                CreateConnection();
            }
        }

        /// <summary>
        /// Close app database connection.
        /// </summary>
        public static void CloseDatabase()
        {
            // Nothing is done when no thread has a pooled connection. The cached commands are
            // cleared only after the connections are closed.
            if (_ConnectionPool.Keys.Count > 0)
            {
                CloseAllconnections();
                lock (_QueryPlanCache)
                { _QueryPlanCache.Clear(); }
            }
        }


        /// <summary>
        /// As noted in db class, here ADO.NET abstraction comes into play. Sql server
        /// compact DB is used here. Give fileName to load db (if file does not exist db
        /// will be created in the current app directory). Choosing connection pool resources,
        /// full Vista compatibility etc.
        /// </summary>
        /// <param name="fileName">Name of db file.</param>
        public static void LoadDatabase(String fileName)
        {
            // Any previously loaded database is closed first, so no pooled connection keeps
            // pointing at the old file.
            CloseDatabase();

            // Example: for "journal.sdf" this gives "Data Source=journal.sdf;Max Database
            // Size=4000;Max Buffer Size=8192".
            String connString = "Data Source=" + fileName + ";Max Database Size=4000;Max Buffer Size=8192";
            var factory = DbProviderFactories.GetFactory((_ConnectionString = new ConnectionStringSettings(fileName, connString, "System.Data.SqlServerCe.4.0")).ProviderName);
            try
            {
                // This read serves as a probe of the file. Any exception it throws is treated as a
                // file that needs upgrading.
                Setting.GetByName("__DBVersion");
            }
            catch (Exception)
            {
                // The file is copied to "<name>.old" before the upgrade, overwriting any earlier
                // copy of that name.
                File.Copy(fileName, fileName + ".old", true);
                using (SqlCeEngine engine = new SqlCeEngine(_ConnectionString.ConnectionString))
                {
                    engine.Upgrade();
                }
                // recreate connection string
                DbProviderFactories.GetFactory((_ConnectionString = new ConnectionStringSettings(fileName, connString, "System.Data.SqlServerCe.4.0")).ProviderName);
            }
        }

        /// <summary>
        /// Creates reader with Type.Text, with one parameter.
        /// </summary>
        /// <param name="text">SQL text.</param>
        /// <param name="paramName">Parameter name.</param>
        /// <param name="paramValue">Parameter value.</param>
        /// <returns>Data reader.</returns>
        public static DbDataReader CreateReader(String text, String paramName, Int64 paramValue)
        {
            // The command may be a cached instance shared by later calls with the same text on
            // this connection. Read the reader to the end before reusing that text on this thread.
            DbCommand cmd = CreateSqlCommand(text);
            AddParam(cmd, paramName, paramValue);
            return ExecuteReader(cmd);
        }

        /// <summary>
        /// Creates reader with Type.Text, with one parameter.
        /// </summary>
        /// <param name="text">SQL text.</param>
        /// <param name="paramName">Parameter name.</param>
        /// <param name="paramValue">Parameter value.</param>
        /// <returns>Data reader.</returns>
        public static DbDataReader CreateReader(String text, String paramName, String paramValue)
        {
            DbCommand cmd = CreateSqlCommand(text);
            AddParam(cmd, paramName, paramValue);
            return ExecuteReader(cmd);
        }

        /// <summary>
        /// Creates reader with Type.Text, without parameters.
        /// </summary>
        /// <param name="text">SQL text.</param>
        /// <returns>Data reader.</returns>
        public static DbDataReader CreateReader(String text)
        {
            return ExecuteReader(CreateSqlCommand(text));
        }

        /// <summary>
        /// Calls DbCommand.ExecuteNonQuery in try-catch block, writing log entry.
        /// </summary>
        /// <param name="cmd">Command object.</param>
        /// <returns>Number of affected rows.</returns>
        public static Int32 ExecuteNonQuery(DbCommand cmd)
        {
            try
            {
                // The trace line includes parameter values as well as the SQL text and the thread
                // id.
                Trace.WriteLine("ExecuteNonQuery: (" + Thread.CurrentThread.ManagedThreadId + ")" + cmd.CommandText + " " + String.Join(", ", cmd.Parameters.Cast<DbParameter>().Select(p => p.ParameterName + ": " + p.Value).ToArray()));
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                _Log.Error("ExecuteNonQuery, cmd.CommandText:" + cmd.CommandText, ex);
                if (cmd.Transaction != null) _FailedDbTransactions[cmd.Transaction] = true;
                // The error is logged and then rethrown with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Calls DbCommand.ExecuteScalar in try-catch block, writing log entry.
        /// </summary>
        /// <param name="cmd">Command object.</param>
        /// <returns>With first cell of table.</returns>
        public static Object ExecuteScalar(DbCommand cmd)
        {
            try
            {
                Trace.WriteLine("ExecuteScalar: " + cmd.CommandText);
                return cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                _Log.Error("ExecuteScalar, cmd.CommandText:" + cmd.CommandText, ex);
                if (cmd.Transaction != null) _FailedDbTransactions[cmd.Transaction] = true;
                throw;
            }
        }

        /// <summary>
        /// Calls DbCommand.ExecuteReader in try-catch block, writing log entry.
        /// </summary>
        /// <param name="cmd">Command object.</param>
        /// <returns>SQL Reader.</returns>
        public static DbDataReader ExecuteReader(DbCommand cmd, CommandBehavior behavior)
        {
            try
            {
                Trace.WriteLine("ExecuteReader: " + cmd.CommandText);
                return cmd.ExecuteReader(behavior);
            }
            catch (Exception ex)
            {
                _Log.Error("ExecuteReader, cmd.CommandText:" + cmd.CommandText, ex);
                if (cmd.Transaction != null) _FailedDbTransactions[cmd.Transaction] = true;
                throw;
            }
        }

        /// <summary>
        /// Calls DbCommand.ExecuteReader in try-catch block, writing log entry.
        /// </summary>
        /// <param name="cmd">Command object.</param>
        /// <returns>SQL Reader.</returns>
        public static DbDataReader ExecuteReader(DbCommand cmd)
        {
            return ExecuteReader(cmd, CommandBehavior.Default);
        }

        /// <summary>
        /// This is very important method. This class, to optimize use of db connections,
        /// makes short living connections. Why? For wide spread of aproaches on what
        /// optimize and etc for "command string cache" or planning to have a lot of
        /// transactions (and most probaly it will fail only on rollback when a lot of
        /// pending work occur).
        /// Hence all methods uses Connection.CreateCommand() method (destroying
        /// it later) and this method, which does not only return new DbCommand object,
        /// it also sets active connection and will handle all those dirty little
        /// things for the users of this class.
        /// </summary>
        /// <param name="text">SQL text.</param>
        /// <returns>SQL Reader.</returns>
        public static DbCommand CreateSqlCommand(String text)
        {
            // An ongoing transaction on this thread decides which connection is used. Otherwise
            // the thread's pooled connection is used.
            var managedThreadId = Thread.CurrentThread.ManagedThreadId;
            DbConnection cn;
            DbTransaction transaction = null;
            if (_OngoingDbTransactions.TryGetValue(managedThreadId, out transaction))
            {
                cn = transaction.Connection;
            }
            else
            {
                cn = CreateConnection();
            }

            Dictionary<String, DbCommand> cachedCommands;
            // The cache map is locked only while the per-connection entry is looked up or added.
            // The inner dictionary belongs to one connection, and each connection belongs to one
            // thread.
            lock (_QueryPlanCache)
            {
                if (!_QueryPlanCache.ContainsKey(cn))
                {
                    _QueryPlanCache[cn] = new Dictionary<string, DbCommand>();
                }
                cachedCommands = _QueryPlanCache[cn];
            }

            DbCommand result;
            // When DisableCaching is on, existing entries are ignored and new commands are not
            // stored.
            if (cachedCommands.ContainsKey(text) && !DisableCaching)
            {
                result = cachedCommands[text];
                // A cached command keeps the parameters from its last use, so they are cleared
                // before callers add new ones.
                result.Parameters.Clear();
            }
            else
            {
                result = cn.CreateCommand();
                result.CommandType = CommandType.Text;
                result.CommandText = text;
                if (!DisableCaching)
                {
                    // Cached commands stay owned by the cache until their connection is cleaned
                    // up. Callers must not dispose them.
                    cachedCommands[text] = result;
                }
            }
            // Always set, so a cached command does not keep a transaction from an earlier use; it
            // is null when there is none.
            result.Transaction = transaction;
            return result;
        }
        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, String value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.String;
            param.ParameterName = name;
            // A null string is stored as DBNull.
            param.Value = value != null ? (Object)value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }
        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, System.IO.Stream value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Binary;
            param.ParameterName = name;
            // A null stream is stored as DBNull. Otherwise the stream is wrapped in SqlBytes.
            param.Value = value != null ? (Object)new System.Data.SqlTypes.SqlBytes(value) : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }
        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, byte[] value)
        {
            SqlCeParameter param = cmd.CreateParameter() as SqlCeParameter;
            // Byte arrays are sent as Image; a null array becomes DBNull.
            param.SqlDbType = System.Data.SqlDbType.Image;
            param.ParameterName = name;
            param.Value = value != null ? (Object)value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, String value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.String;
            param.ParameterName = name;
            param.Value = value == null ? DBNull.Value : (Object)value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, Int32? value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Int32;
            param.ParameterName = name;
            param.Value = value.HasValue ? (Object)value.Value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, Single? value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Single;
            param.ParameterName = name;
            param.Value = value.HasValue ? (Object)value.Value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, Int64? value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Int64;
            param.ParameterName = name;
            param.Value = value.HasValue ? (Object)value.Value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, Double? value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Double;
            param.ParameterName = name;
            param.Value = value.HasValue ? (Object)value.Value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, Decimal? value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Decimal;
            param.ParameterName = name;
            param.Value = value.HasValue ? (Object)value.Value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, Boolean? value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Boolean;
            param.ParameterName = name;
            param.Value = value.HasValue ? (Object)value.Value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, DateTime? value)
        {
            DbParameter param = cmd.CreateParameter();
            // IsNullable is set only for this overload; the value becomes DBNull when empty.
            param.IsNullable = true;
            param.DbType = DbType.DateTime;
            param.ParameterName = name;
            param.Value = value.HasValue ? (Object)value.Value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add nullable param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddNullableParam(this DbCommand cmd, String name, Guid? value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Guid;
            param.ParameterName = name;
            param.Value = value.HasValue ? (Object)value.Value : DBNull.Value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, Int64 value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Int64;
            param.ParameterName = name;
            param.Value = value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, Single value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Single;
            param.ParameterName = name;
            param.Value = value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, Double value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Double;
            param.ParameterName = name;
            param.Value = value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, Decimal value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Decimal;
            param.ParameterName = name;
            param.Value = value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, Int32 value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Int32;
            param.ParameterName = name;
            param.Value = value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, Guid value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Guid;
            param.ParameterName = name;
            param.Value = value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, Boolean value)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Boolean;
            param.ParameterName = name;
            param.Value = value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <param name="value">Value of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddParam(this DbCommand cmd, String name, DateTime value)
        {
            // Dates before year 1753 are raised to 1753-01-01, the lowest value the datetime type
            // accepts. Example: DateTime.MinValue is stored as 1753-01-01 00:00:00.
            if (value.Year < 1753)
            {
                value = new DateTime(1753, 1, 1);
            }

            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.DateTime;
            param.ParameterName = name;
            param.Value = value;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddOutParamInt64(DbCommand cmd, String name)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Int64;
            param.Direction = ParameterDirection.Output;
            param.ParameterName = name;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddOutParamInt32(DbCommand cmd, String name)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Int32;
            param.Direction = ParameterDirection.Output;
            param.ParameterName = name;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddOutParamDateTime(DbCommand cmd, String name)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.DateTime;
            param.Direction = ParameterDirection.Output;
            param.ParameterName = name;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddOutParamTimestamp(DbCommand cmd, String name)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.Binary;
            param.Direction = ParameterDirection.Output;
            // Fixed at 8 bytes for the timestamp value.
            param.Size = 8;
            param.ParameterName = name;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Add param for any command. This method is valid in sense of ADO.NET 2.0 because
        /// it uses CreateParameter() to create a parameter with specific setup for corresponding db.
        /// </summary>
        /// <param name="cmd">Command to execute.</param>
        /// <param name="name">Name of parameter.</param>
        /// <returns></returns>
        public static DbParameter AddOutParamString(DbCommand cmd, String name)
        {
            DbParameter param = cmd.CreateParameter();
            param.DbType = DbType.String;
            param.Direction = ParameterDirection.Output;
            // it does not work without this specified!!!
            param.Size = 400;
            param.ParameterName = name;
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// For given reader get nullable string, specified by column name..
        /// NOTE - caching index would reduce performance! Do not do so!!!
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="column">Column name</param>
        /// <returns></returns>
        public static String GetNullableString(DbDataReader reader, String column)
        {
            // The column name is resolved to an ordinal on every call.
            return GetNullableString(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// For given reader get string, specified by column name..
        /// NOTE - caching index would reduce performance! Do not do so!!!
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="column">Column name</param>
        /// <returns></returns>
        public static String GetString(this DbDataReader reader, String column)
        {
            return GetString(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// For given reader get nullable int64, specified by column name..
        /// NOTE - caching index would reduce performance! Do not do so!!!
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="column">Column name</param>
        /// <returns></returns>
        public static Int64? GetNullableInt64(this DbDataReader reader, String column)
        {
            return GetNullableInt64(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// For given reader get int64, specified by column name..
        /// NOTE - caching index would reduce performance! Do not do so!!!
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="column">Column name</param>
        /// <returns></returns>
        public static Int64 GetInt64(this DbDataReader reader, String column)
        {
            return GetInt64(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// For given reader get int32, specified by column name..
        /// NOTE - caching index would reduce performance! Do not do so!!!
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="column">Column name</param>
        /// <returns></returns>
        public static Int32 GetInt32(this DbDataReader reader, String column)
        {
            return GetInt32(reader, reader.GetOrdinal(column));
        }
        /// <summary>
        /// Returns byte array in result set.
        /// </summary>
        /// <param name="reader">reader to query</param>
        /// <param name="column">column in this reader</param>
        /// <returns>byte array</returns>
        public static byte[] GetByteArray(DbDataReader reader, String column)
        {
            return GetByteArray(reader, reader.GetOrdinal(column));
        }
        public static byte[] GetNullableByteArray(this DbDataReader reader, String column)
        {
            return GetNullableByteArray(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// For given reader get DateTime, specified by column name..
        /// NOTE - caching index would reduce performance! Do not do so!!!
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="column">Column name</param>
        /// <returns></returns>
        public static DateTime GetDateTime(this DbDataReader reader, String column)
        {
            return GetDateTime(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// For given reader get boolean, specified by column name..
        /// NOTE - caching index would reduce performance! Do not do so!!!
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="column">Column name</param>
        /// <returns></returns>
        public static Boolean GetBoolean(DbDataReader reader, String column)
        {
            return GetBoolean(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// For given reader get nullable boolean, specified by column name..
        /// NOTE - caching index would reduce performance! Do not do so!!!
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="column">Column name</param>
        /// <returns></returns>
        public static Boolean? GetNullableBoolean(DbDataReader reader, String column)
        {
            return GetNullableBoolean(reader, reader.GetOrdinal(column));
        }

        /// <summary>
        /// Get nullable int32 for given reader. Using IndexOf applies a word of cost.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="field">Column name.</param>
        /// <returns>Nullable int32.</returns>
        public static Int32? GetNullableInt32(DbDataReader reader, String field)
        {
            // The column is read by name twice. The unboxing cast succeeds only when the stored
            // value is exactly an Int32.
            if (!(reader[field] is DBNull))
            {
                return (Int32?)reader[field];
            }
            return null;
        }

        /// <summary>
        /// Get nullable DateTime for given reader. Using IndexOf applies a word of cost.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="field">Column name.</param>
        /// <returns>Nullable DateTime.</returns>
        public static DateTime? GetNullableDateTime(this DbDataReader reader, String field)
        {
            Object o = reader[field];
            // The unboxing cast requires the value to be a DateTime.
            return (o is DBNull) ? (DateTime?)null : (DateTime?)o;
        }

        /// <summary>
        /// Get Int64 value from command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="field">Column name.</param>
        /// <returns>Int64</returns>
        public static Int64 GetCommandInt64(DbCommand cmd, String field)
        {
            // The output value must be exactly Int64; unboxing another numeric type throws.
            return (Int64)cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Get Int32 value from command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="field">Column name.</param>
        /// <returns>Int32</returns>
        public static Int32 GetCommandInt32(DbCommand cmd, String field)
        {
            return (Int32)cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Get string value from command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="field">Column name.</param>
        /// <returns>string</returns>
        public static String GetCommandString(DbCommand cmd, String field)
        {
            return (String)cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Get bool value from command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="field">Column name.</param>
        /// <returns>bool</returns>
        public static Boolean GetCommandBool(DbCommand cmd, String field)
        {
            return (Boolean)cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Get byte array from command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="field">Column name.</param>
        /// <returns>byte[]</returns>
        public static byte[] GetCommandByteArray(DbCommand cmd, String field)
        {
            // The provider hands binary output values back as byte[].
            return (byte[])cmd.Parameters[field].Value;
        }

        /// <summary>
        /// Get Nullable Double for given reader. Using IndexOf applies a word of cost.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="field">Column name.</param>
        public static Double? GetNullableDouble(DbDataReader reader, String field)
        {
            return GetNullableDouble(reader, reader.GetOrdinal(field));
        }

        /// <summary>
        /// Get Double for given reader. Using IndexOf applies a word of cost.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="field">Column name.</param>
        public static Double GetDouble(DbDataReader reader, String field)
        {
            return GetDouble(reader, reader.GetOrdinal(field));
        }

        /// <summary>
        /// Get Decimal for given reader. Using IndexOf applies a word of cost.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="field">Column name.</param>
        public static Decimal GetDecimal(this DbDataReader reader, String field)
        {
            return GetDecimal(reader, reader.GetOrdinal(field));
        }

        /// <summary>
        /// Get Nullable Decimal for given reader. Using IndexOf applies a word of cost.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="field">Column name.</param>
        public static Decimal? GetNullableDecimal(DbDataReader reader, String field)
        {
            return GetNullableDecimal(reader, reader.GetOrdinal(field));
        }

        /// <summary>
        /// Get Guid for given reader. Using IndexOf applies a word of cost.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="field">Column name.</param>
        public static Guid GetGuid(DbDataReader reader, String field)
        {
            return GetGuid(reader, reader.GetOrdinal(field));
        }


        /// <summary>
        /// If connection is closed it will be opened. 
        /// </summary>
        /// <param name="connection">Db connection.</param>
        private static void EnsureOpenConnection(DbConnection connection)
        {
            // A connection already Connecting is left alone rather than opened a second time.
            if (connection.State != ConnectionState.Open && connection.State != ConnectionState.Connecting)
            {
                connection.Open();
            }
        }

        /// <summary>
        /// True if db is initializied. Always returns true.
        /// </summary>
        public static Boolean IsDBInitialized()
        {
            return true;
        }

        /// <summary>
        /// Get identity, calling SELECT convert(bigint, @@IDENTITY).
        /// Should be called directly after inserting object to db.
        /// </summary>
        /// <returns>Identity.</returns>
        public static Int64 GetIdentity()
        {
            // Runs on the same per-thread connection, or the same transaction, as the preceding
            // insert. Call it on the inserting thread, right after the insert.
            return (Int64)CreateSqlCommand(_GetIdentitySQL).ExecuteScalar();
        }


        /// <summary>
        /// For given reader get nullable string, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static String GetNullableString(DbDataReader reader, Int32 ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                return (String)result;
            }
        }

        /// <summary>
        /// For given reader get string, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        internal static String GetString(DbDataReader reader, Int32 ordinal)
        {
            return reader.GetString(ordinal);
        }

        /// <summary>
        /// For given reader get nullable int64, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static Int64? GetNullableInt64(DbDataReader reader, Int32 ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                // The unboxing cast requires the stored value to be exactly Int64.
                return (Int64?)result;
            }
        }

        /// <summary>
        /// For given reader get int64, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static Int64 GetInt64(DbDataReader reader, Int32 ordinal)
        {
            return reader.GetInt64(ordinal);
        }

        /// <summary>
        /// For given reader get int32, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        internal static Int32 GetInt32(DbDataReader reader, Int32 ordinal)
        {
            return reader.GetInt32(ordinal);
        }

        /// <summary>
        /// For given reader get object, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static byte[] GetByteArray(DbDataReader reader, Int32 ordinal)
        {
            // Extremly tricky.
            return (byte[])reader.GetValue(ordinal);
        }

        /// <summary>
        /// For given reader get DateTime, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static DateTime GetDateTime(DbDataReader reader, Int32 ordinal)
        {
            return reader.GetDateTime(ordinal);
        }

        /// <summary>
        /// For given reader get boolean, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static Boolean GetBoolean(DbDataReader reader, Int32 ordinal)
        {
            return reader.GetBoolean(ordinal);
        }

        /// <summary>
        /// For given reader get nullable int, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static int? GetNullableInt(DbDataReader reader, int ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                return (int?)result;
            }
        }

        /// <summary>
        /// For given reader get nullable boolean, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static Boolean? GetNullableBoolean(DbDataReader reader, Int32 ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                return (Boolean?)result;
            }
        }

        /// <summary>
        /// For given reader get nullable byte array, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static byte[] GetNullableByteArray(DbDataReader reader, Int32 ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                // The cast requires the stored value to be a byte[].
                return (byte[])result;
            }
        }

        /// <summary>
        /// For given reader get nullable decimal, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static Decimal? GetNullableDecimal(DbDataReader reader, Int32 ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                return (Decimal?)result;
            }
        }

        /// <summary>
        /// For given reader get nullable float, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        private static Single? GetNullableFloat(DbDataReader reader, Int32 ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                // GetFloat is called only after the DBNull check.
                return reader.GetFloat(ordinal);
            }
        }

        /// <summary>
        /// For given reader get nullable DateTime, specified by column ordinal.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal</param>
        /// <returns></returns>
        internal static DateTime? GetNullableDateTime(DbDataReader reader, Int32 ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                return reader.GetDateTime(ordinal);
            }
        }

        /// <summary>
        /// Get Int64 value from command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="ordinal">Column ordinal.</param>
        /// <returns>Int64</returns>
        private static Int64 GetCommandInt64(DbCommand cmd, Int32 ordinal)
        {
            return (Int64)cmd.Parameters[ordinal].Value;
        }

        /// <summary>
        /// Get DateTime value from command.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="ordinal">Column ordinal.</param>
        /// <returns>DateTime</returns>
        private static DateTime GetCommandDateTime(DbCommand cmd, Int32 ordinal)
        {
            return (DateTime)cmd.Parameters[ordinal].Value;
        }

        /// <summary>
        /// Get Nullable Double for given reader.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal.</param>
        private static Double? GetNullableDouble(DbDataReader reader, Int32 ordinal)
        {
            Object result = reader.GetValue(ordinal);
            if (result is DBNull)
            {
                return null;
            }
            else
            {
                return reader.GetDouble(ordinal);
            }
        }

        /// <summary>
        /// Get Double for given reader.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal.</param>
        private static Double GetDouble(DbDataReader reader, Int32 ordinal)
        {
            return reader.GetDouble(ordinal);
        }

        /// <summary>
        /// Get Decimal for given reader.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal.</param>
        private static Decimal GetDecimal(DbDataReader reader, Int32 ordinal)
        {
            return reader.GetDecimal(ordinal);
        }

        /// <summary>
        /// Get Guid for given reader.
        /// </summary>
        /// <param name="reader">SQL reader.</param>
        /// <param name="ordinal">Column ordinal.</param>
        private static Guid GetGuid(DbDataReader reader, Int32 ordinal)
        {
            return reader.GetGuid(ordinal);
        }

        /// <summary>
        /// Close all connections if any.
        /// </summary>
        private static void CloseAllconnections()
        {
            // Waits for each busy connection, polling every 10 ms, before closing it. Each
            // connection is disposed and its entry in the command cache removed.
            lock (_CleanLock)
            {
                foreach (ConnectionHolder holder in _ConnectionPool.Values)
                {
                    // Reading Connection here also refreshes the holder's last access time.
                    DbConnection connection = holder.Connection;
                    // wait to finish pending stuff
                    while (connection.State == ConnectionState.Executing ||
                        connection.State == ConnectionState.Fetching)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    connection.Close();
                    // The cached commands are dropped, not disposed, because a thread may still be
                    // running one.
                    lock (_QueryPlanCache)
                    { _QueryPlanCache.Remove(connection); }
                    connection.Dispose();
                }
                // After this, the next call on any thread creates a new connection.
                _ConnectionPool.Clear();
            }
        }
    }
}
