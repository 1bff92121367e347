// Stands in for SQL Server Compact 4.0: the data reader; each value comes back as the CLR type of its column's declared SQL CE type.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        static readonly Regex _Cast = new Regex(@"^CAST\s*\(.*\s+AS\s+(\w+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        readonly SqliteDataReader _inner;
        readonly SqliteCommand _command;
        Type[] _types;

        internal SqlCeDataReader(SqliteDataReader inner, SqliteCommand command)
        {
            _inner = inner;
            _command = command;
        }

        // The CLR type SQL CE gives a column of this declared type; null for an expression (no declared type).
        internal static Type TypeOf(string declared)
        {
            string t = declared.Split('(')[0].Trim().ToLowerInvariant();
            switch (t)
            {
                case "": return null;
                case "bigint": case "integer": return typeof(long);
                case "int": return typeof(int);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "numeric": case "decimal": case "money": case "smallmoney": return typeof(decimal);
                case "float": return typeof(double);
                case "real": return typeof(float);
                case "datetime": case "date": case "smalldatetime": return typeof(DateTime);
                case "image": case "varbinary": case "binary": case "rowversion": case "timestamp": case "blob": return typeof(byte[]);
                case "uniqueidentifier": return typeof(Guid);
                default: return typeof(string);
            }
        }

        Type ColumnType(int i)
        {
            if (_types == null) _types = new Type[_inner.FieldCount];
            if (_types[i] == null)
            {
                Match m = _Cast.Match(_inner.GetName(i));
                _types[i] = TypeOf(m.Success ? m.Groups[1].Value : _inner.GetDataTypeName(i) ?? "") ?? typeof(object);
            }
            return _types[i];
        }

        public override object GetValue(int ordinal)
        {
            if (_inner.IsDBNull(ordinal)) return DBNull.Value;
            Type t = ColumnType(ordinal);
            if (t == typeof(DateTime)) return DateTime.Parse(_inner.GetString(ordinal), CultureInfo.InvariantCulture);
            object v = _inner.GetValue(ordinal);
            // Every value of an expression that fits in 32 bits comes back as int, and every
            // double comes back as decimal. So MAX of a bigint column gives int and SUM or AVG of
            // a float column gives decimal, where SQL CE keeps bigint and float.
            if (t == typeof(object))
            {
                // Expressions: COUNT and MAX/MIN of int columns are int in SQL CE, SUM of numeric is numeric.
                if (v is long) return (long)v >= int.MinValue && (long)v <= int.MaxValue ? (object)(int)(long)v : v;
                return v is double ? (object)(decimal)(double)v : v;
            }
            if (v.GetType() == t) return v;
            if (t == typeof(byte[])) return v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
            if (t == typeof(Guid)) return v is byte[] ? new Guid((byte[])v) : Guid.Parse(v.ToString());
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        T Get<T>(int ordinal)
        {
            object v = GetValue(ordinal);
            return v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        public override bool GetBoolean(int ordinal) { return Get<bool>(ordinal); }
        public override byte GetByte(int ordinal) { return Get<byte>(ordinal); }
        public override char GetChar(int ordinal) { return Get<char>(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return Get<DateTime>(ordinal); }
        public override decimal GetDecimal(int ordinal) { return Get<decimal>(ordinal); }
        public override double GetDouble(int ordinal) { return Get<double>(ordinal); }
        public override float GetFloat(int ordinal) { return Get<float>(ordinal); }
        public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }
        public override short GetInt16(int ordinal) { return Get<short>(ordinal); }
        public override int GetInt32(int ordinal) { return Get<int>(ordinal); }
        public override long GetInt64(int ordinal) { return Get<long>(ordinal); }
        public override string GetString(int ordinal) { return Get<string>(ordinal); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])GetValue(ordinal);
            if (buffer == null) return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string data = GetString(ordinal);
            if (buffer == null) return data.Length;
            int n = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            data.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override int GetOrdinal(string name)
        {
            int i = _inner.GetOrdinal(name);
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        public override Type GetFieldType(int ordinal) { Type t = ColumnType(ordinal); return t == typeof(object) ? _inner.GetFieldType(ordinal) : t; }
        public override string GetDataTypeName(int ordinal) { return _inner.GetDataTypeName(ordinal); }
        public override string GetName(int ordinal) { return _inner.GetName(ordinal); }
        public override bool IsDBNull(int ordinal) { return _inner.IsDBNull(ordinal); }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int FieldCount { get { return _inner.FieldCount; } }
        public override bool HasRows { get { return _inner.HasRows; } }
        public override bool IsClosed { get { return _inner.IsClosed; } }
        public override int RecordsAffected { get { return _inner.RecordsAffected; } }
        public override int Depth { get { return 0; } }
        public override DataTable GetSchemaTable() { return _inner.GetSchemaTable(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override bool NextResult() { _types = null; return _inner.NextResult(); }

        public override bool Read()
        {
            try { return _inner.Read(); }
            catch (SqliteException e) { throw new SqlCeException(e.Message, e); }
        }

        public override void Close()
        {
            _inner.Close();
            _command.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }
}
