// Stands in for SQL Server Compact 4.0: carries the SQL CE dialect the code sends into SQLite, and does the schema changes SQLite's ALTER TABLE lacks.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    internal static class SqlDialect
    {
        // datetime values are stored as text in this form, so that they compare and sort as dates.
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";
        const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        const string Name = @"(\[[^\]]+\]|""[^""]+""|\w+)";

        static readonly ConcurrentDictionary<string, string> _Translated = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// The seed and step inside IDENTITY(...) are dropped, so every such column counts from 1
        /// by 1, whatever values SQL CE would have been given.
        /// </summary>
        static readonly Regex _Identity = new Regex(Name + @"\s+\w+\s+(NOT\s+NULL\s+)?IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?", Opt);
        /// <summary>
        /// Lengths such as nvarchar(50) stay in the declaration, but SQLite does not enforce them,
        /// so longer text is stored whole where SQL CE refuses it.
        /// </summary>
        static readonly Regex _Text = new Regex(@"\b(?>(n?varchar|n?char|ntext)\b(\s*\(\s*(\d+|max)\s*\))?)(?!\s*COLLATE)", Opt);
        static readonly Regex _Top = new Regex(@"^(\s*SELECT\s+(DISTINCT\s+)?)TOP\s*\(?\s*(\d+)\s*\)?\s*(.*?)\s*;?\s*$", Opt);
        static readonly Regex _Convert = new Regex(@"\bconvert\s*\(\s*(\w+)\s*,\s*([^(),]+?)\s*\)", Opt);
        static readonly Regex _DateLiteral = new Regex(@"'(\d{4}[-./]\d{1,2}[-./]\d{1,2}( \d{1,2}:\d{2}(:\d{2}(\.\d+)?)?)?)'", Opt);
        static readonly Regex _CreateIndex = new Regex(@"^(\s*CREATE\s+(UNIQUE\s+)?INDEX\s+)" + Name + @"(\s+ON\s+)" + Name, Opt);
        static readonly Regex _AlterTable = new Regex(@"^\s*ALTER\s+TABLE\s+" + Name + @"\s+(?<op>ADD\s+CONSTRAINT|DROP\s+CONSTRAINT|ALTER\s+COLUMN)\s+" + Name + @"\s*(?<rest>.*?)\s*;?\s*$", Opt);
        static readonly Regex _DropIndex = new Regex(@"^\s*DROP\s+INDEX\s+" + Name + @"\." + Name + @"\s*;?\s*$", Opt);
        static readonly Regex _PrimaryKey = new Regex(@"^PRIMARY\s+KEY\s*\((.*)\)$", Opt);
        static readonly Regex _Default = new Regex(@"\bDEFAULT\s+(\([^)]*\)|'[^']*'|[-+\w.]+)", Opt);

        internal static string Unquote(string name) { return name.Trim().Trim('[', ']', '"'); }

        internal static object ToDb(object value)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            if (value is DateTime) return ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture);
            if (value is bool) return (bool)value ? 1L : 0L;
            if (value is Enum) return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            // Decimals are stored as double here, which keeps about 15 significant digits, where
            // SQL CE's numeric keeps up to 38.
            if (value is decimal) return (double)(decimal)value;
            return value;
        }

        internal static string Translate(string sql) { return _Translated.GetOrAdd(sql, Rewrite); }

        static string Rewrite(string sql)
        {
            bool ddl = Regex.IsMatch(sql, @"^\s*(CREATE\s+TABLE|ALTER\s+TABLE)\b", Opt);
            if (ddl)
            {
                // IDENTITY columns become SQLite's never reused row ids; text compares without case as in SQL CE.
                sql = _Identity.Replace(sql, "$1 INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL");
                sql = _Text.Replace(sql, "$0 COLLATE NOCASE");
            }
            // Index names are per table in SQL CE but per file in SQLite: the table's name goes in front.
            sql = _CreateIndex.Replace(sql, m => m.Groups[1].Value + "[" + Unquote(m.Groups[5].Value) + "_" + Unquote(m.Groups[3].Value) + "]" + m.Groups[4].Value + m.Groups[5].Value);
            // TOP is turned into LIMIT only when it follows the statement's first SELECT (or
            // SELECT DISTINCT); a TOP inside a subquery is left as it is.
            sql = _Top.Replace(sql, "$1$4 LIMIT $3");
            // Only a CONVERT with two arguments whose expression has no parentheses or commas is
            // rewritten, so a style argument or a nested call leaves the CONVERT untouched;
            // CONVERT to datetime just yields the expression itself.
            sql = _Convert.Replace(sql, m => m.Groups[1].Value.ToLowerInvariant() == "datetime" ? m.Groups[2].Value : "CAST(" + m.Groups[2].Value + " AS " + m.Groups[1].Value + ")");
            sql = _DateLiteral.Replace(sql, m => "'" + DateTime.Parse(m.Groups[1].Value.Replace('.', '-').Replace('/', '-'), CultureInfo.InvariantCulture).ToString(DateFormat, CultureInfo.InvariantCulture) + "'");
            sql = Regex.Replace(sql, @"@@IDENTITY\b", "last_insert_rowid()", Opt);
            // A bit column compared with 'True' or 'False', which SQL CE converts to 1 or 0.
            sql = Regex.Replace(sql, @"(=|<>|!=)\s*'(True|False)'", m => m.Groups[1].Value + (m.Groups[2].Value.ToLowerInvariant() == "true" ? "1" : "0"), Opt);
            // GETDATE() here is local time to the whole second, without the fraction of a second
            // SQL CE's datetime carries.
            return Regex.Replace(sql, @"\bGETDATE\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%S','now','localtime')", Opt);
        }

        // Carries out the statements SQLite has no form for; false for all others.
        internal static bool Emulate(SqlCeCommand command)
        {
            string sql = command.CommandText;
            Match m = _DropIndex.Match(sql);
            if (m.Success)
            {
                string table = Unquote(m.Groups[1].Value), index = Unquote(m.Groups[2].Value);
                string name = Scalar(command, "SELECT name FROM sqlite_master WHERE type='index' AND tbl_name=@t COLLATE NOCASE AND name IN (@i, @ti) COLLATE NOCASE", table, index, table + "_" + index);
                if (name == null) throw new SqlCeException("The specified index does not exist. [ " + index + " ]");
                Execute(command, "DROP INDEX [" + name + "]");
                return true;
            }
            m = _AlterTable.Match(sql);
            if (!m.Success) return false;
            string tableName = Unquote(m.Groups[1].Value), op = Regex.Replace(m.Groups["op"].Value.ToUpperInvariant(), @"\s+", " ");
            string target = Unquote(m.Groups[2].Value), rest = m.Groups["rest"].Value;
            if (op == "ADD CONSTRAINT")
            {
                Match pk = _PrimaryKey.Match(rest);
                if (pk.Success)
                {
                    // The IDENTITY column is already the key; a key on other columns is kept by a unique index.
                    var keys = pk.Groups[1].Value.Split(',').Select(Unquote).ToList();
                    string rowid = Scalar(command, "SELECT name FROM pragma_table_info(@t) WHERE pk=1 AND lower(type)='integer'", tableName);
                    if (!(keys.Count == 1 && rowid != null && string.Equals(rowid, keys[0], StringComparison.OrdinalIgnoreCase)))
                        Execute(command, "CREATE UNIQUE INDEX [" + tableName + "_" + target + "] ON [" + tableName + "] (" + pk.Groups[1].Value + ")");
                }
                else
                    ChangeTable(command, tableName, parts => parts.Add("CONSTRAINT [" + target + "] " + rest));
            }
            else if (op == "DROP CONSTRAINT")
                ChangeTable(command, tableName, parts => parts.RemoveAll(p => Regex.IsMatch(p, @"^CONSTRAINT\s+" + Name, Opt) && string.Equals(Unquote(Regex.Split(p, @"\s+")[1]), target, StringComparison.OrdinalIgnoreCase)));
            else
                ChangeTable(command, tableName, parts =>
                {
                    int i = parts.FindIndex(p => !Regex.IsMatch(p, @"^(CONSTRAINT|PRIMARY|FOREIGN|UNIQUE|CHECK)\b", Opt) && string.Equals(Unquote(Regex.Match(p, "^" + Name).Value), target, StringComparison.OrdinalIgnoreCase));
                    if (i < 0) throw new SqlCeException("The column name is not valid. [ " + target + " ]");
                    string def = _Text.Replace(rest, "$0 COLLATE NOCASE");
                    // SQL CE keeps a column's default when ALTER COLUMN changes its type.
                    Match d = _Default.Match(parts[i]);
                    if (d.Success && !_Default.IsMatch(def)) def += " " + d.Value;
                    parts[i] = "[" + target + "] " + def;
                });
            return true;
        }

        // Rewrites the table's definition in the schema. Used for changes that leave the stored rows as they are
        // (constraints, declared types, NULL/NOT NULL), the way SQLite's documentation describes for ALTER TABLE.
        static void ChangeTable(SqlCeCommand command, string table, Action<List<string>> change)
        {
            string sql = Scalar(command, "SELECT sql FROM sqlite_master WHERE type='table' AND name=@t COLLATE NOCASE", table);
            if (sql == null) throw new SqlCeException("The specified table does not exist. [ " + table + " ]");
            int open = sql.IndexOf('('), close = sql.LastIndexOf(')');
            var parts = SplitTopLevel(sql.Substring(open + 1, close - open - 1));
            change(parts);
            string body = "(" + string.Join(", ", parts) + ")";
            // A definition SQLite can't read would leave the file unreadable: try it on a scratch table first.
            Execute(command, "CREATE TEMP TABLE [sqlce_check] " + body);
            Execute(command, "DROP TABLE temp.[sqlce_check]");
            long version = Convert.ToInt64(Scalar(command, "PRAGMA schema_version"));
            Execute(command, "PRAGMA writable_schema=ON");
            try
            {
                using (var cmd = command.NewInner("UPDATE sqlite_master SET sql=@s WHERE type='table' AND name=@t COLLATE NOCASE"))
                {
                    cmd.Parameters.Add(new SqliteParameter("@s", sql.Substring(0, open) + body + sql.Substring(close + 1)));
                    cmd.Parameters.Add(new SqliteParameter("@t", table));
                    cmd.ExecuteNonQuery();
                }
                Execute(command, "PRAGMA schema_version=" + (version + 1));
            }
            finally
            {
                Execute(command, "PRAGMA writable_schema=OFF");
            }
        }

        static List<string> SplitTopLevel(string body)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < body.Length; i++)
            {
                char c = body[i];
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '[') quote = ']';
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ',' && depth == 0) { parts.Add(body.Substring(start, i - start).Trim()); start = i + 1; }
            }
            parts.Add(body.Substring(start).Trim());
            return parts;
        }

        static void Execute(SqlCeCommand command, string sql)
        {
            using (var cmd = command.NewInner(sql)) cmd.ExecuteNonQuery();
        }

        static string Scalar(SqlCeCommand command, string sql, params string[] args)
        {
            using (var cmd = command.NewInner(sql))
            {
                var names = new[] { "@t", "@i", "@ti" };
                for (int i = 0; i < args.Length; i++) cmd.Parameters.Add(new SqliteParameter(names[i], args[i]));
                object v = cmd.ExecuteScalar();
                return v == null || v is DBNull ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }
    }
}
