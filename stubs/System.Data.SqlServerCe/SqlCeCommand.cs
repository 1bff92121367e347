// Stands in for SQL Server Compact 4.0: commands; the SQL CE text is carried into SQLite when it runs (see SqlDialect).
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum ResultSetOptions
    {
        None = 0,
        Updatable = 1
    }

    public sealed class SqlCeCommand : DbCommand
    {
        readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new SqlCeParameter(); }

        // A SQLite command on this command's connection and transaction.
        internal SqliteCommand NewInner(string text)
        {
            var cn = DbConnection as SqlCeConnection;
            if (cn == null || cn.State != ConnectionState.Open) throw new InvalidOperationException("The command needs an open connection.");
            var cmd = cn.Inner.CreateCommand();
            cmd.CommandText = text;
            if (DbTransaction != null) cmd.Transaction = ((SqlCeTransaction)DbTransaction).Inner;
            return cmd;
        }

        SqliteCommand Build()
        {
            if (CommandType != CommandType.Text) throw new NotSupportedException("CommandType " + CommandType + " runs through ExecuteResultSet only.");
            var cmd = NewInner(SqlDialect.Translate(CommandText));
            foreach (DbParameter p in _parameters)
            {
                string name = p.ParameterName.Length > 0 && "@:$".IndexOf(p.ParameterName[0]) >= 0 ? p.ParameterName : "@" + p.ParameterName;
                cmd.Parameters.Add(new SqliteParameter(name, SqlDialect.ToDb(p.Value)));
            }
            return cmd;
        }

        public override int ExecuteNonQuery()
        {
            try
            {
                if (SqlDialect.Emulate(this)) return 0;
                using (var cmd = Build()) return cmd.ExecuteNonQuery();
            }
            catch (SqliteException e) { throw new SqlCeException(e.Message, e); }
        }

        public override object ExecuteScalar()
        {
            using (var r = ExecuteDbDataReader(CommandBehavior.Default))
                return r.Read() ? r.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            SqliteCommand cmd = null;
            try
            {
                cmd = SqlDialect.Emulate(this) ? NewInner("SELECT 0 WHERE 0") : Build();
                return new SqlCeDataReader(cmd.ExecuteReader(behavior), cmd);
            }
            catch (SqliteException e)
            {
                if (cmd != null) cmd.Dispose();
                throw new SqlCeException(e.Message, e);
            }
        }

        // CommandType.TableDirect: CommandText names the table that the result set inserts into.
        public SqlCeResultSet ExecuteResultSet(ResultSetOptions options)
        {
            if (CommandType != CommandType.TableDirect) throw new NotSupportedException("ExecuteResultSet needs CommandType.TableDirect.");
            return new SqlCeResultSet(this, CommandText);
        }
    }
}
