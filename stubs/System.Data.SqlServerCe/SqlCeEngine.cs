// Stands in for SQL Server Compact 4.0: the engine's file operations (create, compact, upgrade) on a SQLite journal file.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        public SqlCeEngine(string connectionString) { LocalConnectionString = connectionString; }

        public string LocalConnectionString { get; set; }

        string FilePath { get { return SqlCeConnection.PathOf(LocalConnectionString); } }

        public void CreateDatabase()
        {
            if (File.Exists(FilePath)) throw new SqlCeException("The database file already exists. [ " + FilePath + " ]");
            SqliteConnection.CreateFile(FilePath);
        }

        // Rewrites the file without free pages: in place, or into the file the other connection string names.
        public void Compact(string destConnectionString)
        {
            string dest = string.IsNullOrEmpty(destConnectionString) ? FilePath : SqlCeConnection.PathOf(destConnectionString);
            bool inPlace = Path.GetFullPath(dest) == Path.GetFullPath(FilePath);
            if (!inPlace && File.Exists(dest)) throw new SqlCeException("The destination file already exists. [ " + dest + " ]");
            Run(inPlace ? "VACUUM" : "VACUUM INTO '" + dest.Replace("'", "''") + "'");
        }

        // A SQLite journal has no older format to convert; what is left to do is to find the file sound.
        public void Upgrade()
        {
            string result = Run("PRAGMA quick_check");
            if (result != "ok") throw new SqlCeException("The database file is damaged: " + result + " [ " + FilePath + " ]");
        }

        string Run(string sql)
        {
            using (var cn = SqlCeConnection.OpenFile(FilePath))
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = sql;
                try { return Convert.ToString(cmd.ExecuteScalar()); }
                catch (SqliteException e) { throw new SqlCeException(e.Message + " [ " + FilePath + " ]", e); }
            }
        }

        public void Dispose() { }
    }
}
