// Stands in for SQL Server Compact 4.0: the updatable table-direct result set, inserting records by column ordinal into a SQLite table.
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// SQL CE's result set is also a data reader that can scroll through and update rows; this one
    /// can only insert new rows.
    /// </summary>
    public sealed class SqlCeResultSet : IDisposable
    {
        readonly SqlCeCommand _command;
        readonly string _table;
        readonly List<string> _columns = new List<string>();
        SqliteTransaction _ownTransaction;
        SqliteCommand _insert;
        string _insertColumns;

        internal SqlCeResultSet(SqlCeCommand command, string table)
        {
            _command = command;
            _table = table.Trim().Trim('[', ']');
            using (var cmd = command.NewInner("PRAGMA table_info([" + _table + "])"))
            using (var r = cmd.ExecuteReader())
                while (r.Read()) _columns.Add(r.GetString(1));
            if (_columns.Count == 0) throw new SqlCeException("The specified table does not exist. [ " + _table + " ]");
        }

        public SqlCeUpdatableRecord CreateRecord() { return new SqlCeUpdatableRecord(_columns.Count); }

        // Writes the columns the record has values for; the others (the identity among them) take their defaults.
        public void Insert(SqlCeUpdatableRecord record)
        {
            var set = Enumerable.Range(0, _columns.Count).Where(i => record.IsSet[i]).ToList();
            string key = string.Join(",", set);
            try
            {
                if (_insert == null || key != _insertColumns)
                {
                    if (_insert != null) _insert.Dispose();
                    // Outside a transaction SQL CE commits each row; one transaction up to Dispose keeps the same rows and spares a disk flush per row.
                    if (_ownTransaction == null && _command.Transaction == null)
                        _ownTransaction = ((SqlCeConnection)_command.Connection).Inner.BeginTransaction();
                    _insert = _command.NewInner("INSERT INTO [" + _table + "] (" + string.Join(", ", set.Select(i => "[" + _columns[i] + "]")) +
                        ") VALUES (" + string.Join(", ", set.Select(i => "@p" + i)) + ")");
                    if (_ownTransaction != null) _insert.Transaction = _ownTransaction;
                    foreach (int i in set) _insert.Parameters.Add(new SqliteParameter("@p" + i));
                    _insertColumns = key;
                }
                foreach (int i in set) _insert.Parameters["@p" + i].Value = SqlDialect.ToDb(record.Values[i]);
                _insert.ExecuteNonQuery();
            }
            catch (SqliteException e) { throw new SqlCeException(e.Message, e); }
        }

        public void Dispose()
        {
            if (_insert != null) _insert.Dispose();
            if (_ownTransaction != null) { _ownTransaction.Commit(); _ownTransaction = null; }
        }
    }

    /// <summary>
    /// Holds only the values to be written: there are no getters, and of the typed setters only
    /// these four exist, where SQL CE's record has one for each type.
    /// </summary>
    public sealed class SqlCeUpdatableRecord
    {
        internal readonly object[] Values;
        internal readonly bool[] IsSet;

        internal SqlCeUpdatableRecord(int fieldCount)
        {
            Values = new object[fieldCount];
            IsSet = new bool[fieldCount];
        }

        public int FieldCount { get { return Values.Length; } }

        public void SetValue(int ordinal, object value) { Values[ordinal] = value; IsSet[ordinal] = true; }
        public void SetInt64(int ordinal, long value) { SetValue(ordinal, value); }
        public void SetString(int ordinal, string value) { SetValue(ordinal, value); }
        public void SetDecimal(int ordinal, decimal value) { SetValue(ordinal, value); }
        public void SetDateTime(int ordinal, DateTime value) { SetValue(ordinal, value); }
    }
}
