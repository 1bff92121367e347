// Stands in for SQL Server Compact 4.0: connection, transaction, provider factory and exception, over a SQLite file (Mono.Data.Sqlite).
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        string _connectionString;
        internal SqliteConnection Inner;

        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; Close(); Inner = null; }
        }
        public override string Database { get { return ""; } }
        public override string DataSource { get { return PathOf(_connectionString); } }
        public override string ServerVersion { get { return "4.0"; } }
        public override ConnectionState State { get { return Inner == null ? ConnectionState.Closed : Inner.State; } }

        // "Data Source=<file>;..." of SQL CE; the other keys (Max Database Size, ...) mean nothing to SQLite.
        internal static string PathOf(string connectionString)
        {
            var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object file;
            if (!b.TryGetValue("Data Source", out file) && !b.TryGetValue("DataSource", out file))
                throw new SqlCeException("The connection string names no Data Source.");
            return Path.DirectorySeparatorChar == '\\' ? (string)file : ((string)file).Replace('\\', Path.DirectorySeparatorChar);
        }

        internal static SqliteConnection OpenFile(string path)
        {
            var b = new SqliteConnectionStringBuilder { DataSource = path, FailIfMissing = true };
            var cn = new SqliteConnection(b.ConnectionString);
            try
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA foreign_keys=ON";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                cn.Dispose();
                throw new SqlCeException(e.Message + " [ Data Source = " + path + " ]", e);
            }
            return cn;
        }

        public override void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
            Inner = OpenFile(DataSource);
        }

        public override void Close()
        {
            if (Inner != null) { Inner.Dispose(); Inner = null; }
        }

        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            try
            {
                return new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel == IsolationLevel.ReadCommitted ? IsolationLevel.ReadCommitted : IsolationLevel.Serializable), isolationLevel);
            }
            catch (SqliteException e) { throw new SqlCeException(e.Message, e); }
        }

        protected override DbCommand CreateDbCommand() { return new SqlCeCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        readonly SqlCeConnection _connection;
        readonly IsolationLevel _level;
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner, IsolationLevel level)
        {
            _connection = connection;
            Inner = inner;
            _level = level;
        }

        protected override DbConnection DbConnection { get { return _connection; } }
        public override IsolationLevel IsolationLevel { get { return _level; } }

        public override void Commit()
        {
            try { Inner.Commit(); }
            catch (SqliteException e) { throw new SqlCeException(e.Message, e); }
        }

        public override void Rollback() { Inner.Rollback(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() { return new SqlCeConnection(); }
        public override DbCommand CreateCommand() { return new SqlCeCommand(); }
        public override DbParameter CreateParameter() { return new SqlCeParameter(); }
    }

    public class SqlCeException : DbException
    {
        public SqlCeException(string message) : base(message) { }
        public SqlCeException(string message, Exception inner) : base(message, inner) { }
    }
}
