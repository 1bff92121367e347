/*
 * Maps rows of the Equities table, each a dated decimal value for one account, to Equity objects.
 * Create, Update, Load and Delete go through the EntityBase helpers using the SQL texts in
 * Metadata. Each query path uses Fill to copy columns into the fields. Query results are ordered
 * by Date, and GetByDate picks the latest row on or before a given date. CreateBulk skips the
 * command helpers and writes rows straight into the table through a SQL Server Compact updatable
 * record.
 */
using PriraTor.Database.Extensibility.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;
using PriraTor.Database.Extensibility.Skeletons;
using System.Data.SqlServerCe;

namespace PriraTor.ObjectModel
{
    [global::System.Reflection.Obfuscation(Feature = "properties renaming")]
    [System.Diagnostics.DebuggerDisplay("Equity Date={_Date}, Value={_Value}, ID={_ID}")]
    public class Equity : EntityBase, IEquity
    {
        #region Metadata

        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Date = "Date";
                public static readonly string Value = "Value";
                public static readonly string AccountID = "AccountID";
                /// <summary>
                /// StartDate and EndDate serve only as parameter names for the date range query;
                /// Fill never reads them from a row.
                /// </summary>
                public static readonly string StartDate = "StartDate";
                public static readonly string EndDate = "EndDate";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Equities WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM Equities WHERE ID=@ID";
                public static readonly string Update = "UPDATE Equities SET Date=@Date, Value=@Value, AccountID=@AccountID WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO Equities (Date, Value, AccountID) VALUES (@Date, @Value, @AccountID)";

                public static readonly string GetAll = "SELECT * FROM Equities ORDER BY Date";
                public static readonly string GetByAccountID = "SELECT * FROM Equities WHERE AccountID=@AccountID ORDER BY Date";
                /// <summary>
                /// Both bounds are inclusive.
                /// </summary>
                public static readonly string GetByAccountIDOnDate = "SELECT * FROM Equities WHERE AccountID=@AccountID AND Date>=@StartDate AND Date<=@EndDate ORDER BY Date";
                public static readonly string GetByDate = "SELECT TOP(1) * FROM Equities WHERE Date<=@Date AND AccountID=@AccountID ORDER BY Date DESC";
                public static readonly string DeleteByAccountID = "DELETE FROM Equities WHERE AccountID=@AccountID";
            }
        }

        #endregion

        #region Fields

        DateTime _Date;
        decimal _Value;
        long _AccountID;

        #endregion

        #region Properties

        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        public decimal Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public long AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }

        #endregion

        #region Constructors

        protected Equity(long id)
            : base(id)
        { }

        #endregion

        #region Create / Update / Load / Delete

        /// <summary>
        /// Unlike Document.Create, this does not reload the row. The object is built from the
        /// returned identity and the arguments, so no second query runs.
        /// </summary>
        public static IEquity Create(DateTime date, decimal value, long accountID)
        {
            return new Equity(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                }))
            { Date = date, Value = value, AccountID = accountID};
        }

        /// <summary>
        /// The affected-row count from UpdateEntity is discarded.
        /// </summary>
        internal static void Update(long id, DateTime date, decimal value, long accountID)
        {
            UpdateEntity(Metadata.CommandTexts.Update, cmd =>
                {
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                });
        }

        public override void Update()
        {
            Update(ID, _Date, _Value, _AccountID);
        }

        /// <summary>
        /// Fills the fields inline with the same mapping Fill uses. It returns null when no row has
        /// that id.
        /// </summary>
        public static IEquity Load(long id)
        {
            var entity = new Equity(id);
            
            if (LoadEntity<Equity>(Metadata.CommandTexts.Load, entity, (e, reader) =>
                                                                           {
                                                                               e._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                                                                               e._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
                                                                               e._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                                                                           }))
            {
                return entity;
            }

            return null;
        }

        public override void Delete()
        {
            this.DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes by id without loading an object first.
        /// </summary>
        public static void Delete(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        /// <summary>
        /// Builds and runs the command directly rather than through DeleteEntity, because the
        /// parameter here is named AccountID, not ID.
        /// </summary>
        internal static void DeleteByAccountID(long accountId)
        {
            var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByAccountID);
            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountId);
            DALHelper.ExecuteNonQuery(cmd);
        }

        internal static IEquity[] GetAll()
        {
            var collection = GetAll<Equity>(Metadata.CommandTexts.GetAll, (id) => new Equity(id), (entity, reader) => Fill(entity, reader));
            return collection;
        }

        internal static IEquity[] GetByAccountID(long accountID)
        {
            var collection = GetByID<Equity>(accountID, Metadata.CommandTexts.GetByAccountID, Metadata.Columns.AccountID, (id) => new Equity(id), (entity, reader) => Fill(entity, reader));
            return collection;
        }

        /// <summary>
        /// Example: if the account has rows dated on days 1, 5 and 10, a date of day 7 returns the
        /// day 5 row. A date before day 1 returns null from LoadSingleByParams.
        /// </summary>
        internal static IEquity GetByDate(DateTime date, long accountID)
        {
            var equity = LoadSingleByParams<Equity>(Metadata.CommandTexts.GetByDate, (id) => new Equity(id), (e, reader) => Fill(e, reader), cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                });
            return equity;
        }

        /// <summary>
        /// Returns rows where startDate &lt;= Date &lt;= endDate for the account, in ascending date
        /// order; the result is an empty array when none match.
        /// </summary>
        internal static IEquity[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID)
        {
            var equity = LoadMultipleByParams<Equity>(Metadata.CommandTexts.GetByAccountIDOnDate, (id) => new Equity(id), (e, reader) => Fill(e, reader), cmd =>
            {
                DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
                DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
            });
            return equity;
        }

        /// <summary>
        /// Inserts through DALHelper.CreateTableDirect rather than one INSERT command per row, so
        /// no IDs are returned and no Equity objects are created.
        /// </summary>
        public static void CreateBulk(IEnumerable<EquitySkeleton> equityList)
        {
            DALHelper.CreateTableDirect("Equities", set =>
                {
                    // A single record is reused for every item: each pass overwrites the same
                    // three fields before calling Insert.
                    SqlCeUpdatableRecord updRec = set.CreateRecord();
                    var cnt = updRec.FieldCount;

                    foreach (var equity in equityList)
                    {
                        // Ordinals are positions in the table, so this relies on Date, Value and
                        // AccountID being its second to fourth columns; ordinal 0 is never set
                        // here.
                        updRec.SetValue(1, equity.Date);
                        updRec.SetValue(2, equity.Value);
                        updRec.SetValue(3, equity.AccountID);
                        set.Insert(updRec);
                    }
                });
        }

        /// <summary>
        /// Reads the columns by name; AccountID, Date and Value are all read as required values.
        /// </summary>
        private static void Fill(Equity entity, DbDataReader reader)
        {
            entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
            entity._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
            entity._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
        }

        #endregion
    }
}
