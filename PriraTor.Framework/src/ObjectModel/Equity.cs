/*
 * Stores dated equity values per account in the Equities table. Single values are created,
 * updated, loaded and deleted through the EntityBase helpers. The finders return an account's
 * values in date order: all of them, those within an inclusive date range, or the latest one on or
 * before a date. CreateBulk does not use the SQL commands; it inserts many Skeleton items through
 * a SQL Server Compact result set, one record at a time. SQL text and column names are kept in the
 * nested Metadata class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Diagnostics;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Business representation of Equity database entity
    /// </summary>
    [DebuggerDisplay("Equity Date={_Date}, Value={_Value}, ID={_ID}")]
    public class Equity : EntityBase, IEquity
    {
        #region static constructors

        /// <summary>
        /// Create new instance of Equity and insert it's data to database
        /// </summary>
        public static IEquity Create(DateTime date, decimal value, long accountID)
        {
            // Unlike Document.Create, the row is not read back. The new id from CreateEntity goes
            // to the constructor and the fields are set from the arguments, so the instance holds
            // the values exactly as passed.
            return new Equity(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);

                }))
            {
                Date = date,
                Value = value,
                AccountID = accountID,
            };
        }

        /// <summary>
        /// Helper method for updating an exisiting Equity in the Equities table don't require creation of an instance of this class
        /// </summary>
        public static void Update(long id, DateTime date, decimal value, long accountID)
        {
            // Public, so a row can be changed by id without loading it first. Date, Value and
            // AccountID are always all overwritten.
            UpdateEntity(Metadata.CommandTexts.Update,
                cmd =>
                {
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                });
        }

        #endregion

        #region Members

        private DateTime _Date;
        /// <summary>
        /// Gets or sets the Date
        /// </summary>
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        private decimal _Value;
        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        public decimal Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        private long _AccountID;
        /// <summary>
        /// Gets or sets the AccountID
        /// </summary>
        public long AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }


        #endregion

        #region IEntityBase Members

        /// <summary>
        /// Writes the instance's current fields through the static Update. Equities keep no
        /// modification time, so nothing on the instance changes afterwards.
        /// </summary>
        public override void Update()
        {
            Update(ID, _Date, _Value, _AccountID);
        }

        #endregion

        #region Static finders

        /// <summary>
        /// finds a Equity with the given identifier
        /// </summary>
        /// <param name="id">identifier of the required Equity</param>
        /// <returns>Load the Equity with given ID.
        /// If such Equity exists will return its instance
        /// otherwise will return null</returns>
        public static IEquity Load(long id)
        {
            // The id is set first; LoadEntity returns false when no row has it, and null is
            // returned in that case.
            Equity result = new Equity(id);

            if (!LoadEntity(Metadata.CommandTexts.Load, result,
                (equity, record) =>
                {
                    // This three-field reader is repeated in GetAll, GetByAccountID, GetByDate and
                    // GetByAccountIDOnDate, so a column change must be made in every copy.
                    // AccountID is read as a non-nullable Int64, matching Create and Update, which
                    // always supply it.
                    equity._Date = DALHelper.GetDateTime(record, Metadata.Columns.Date);
                    equity._Value = DALHelper.GetDecimal(record, Metadata.Columns.Value);
                    equity._AccountID = DALHelper.GetInt64(record, Metadata.Columns.AccountID);

                }))
                return null;

            return result;
        }

        #endregion

        #region IEntityBase implementation

        /// <summary>
        /// Delete the current Equity
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes all the account equities
        /// </summary>
        /// <param name="account">An account to delete its equities.</param>
        public static void DeleteByAccountID(Account account)
        {
            // account must not be null, since account.ID is read before the command runs. The
            // command is built and executed directly through DALHelper, binding the account's ID
            // to @AccountID; an account with no equities deletes nothing.
            DbCommand cmd;
            cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByAccountID);
            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, account.ID);
            DALHelper.ExecuteNonQuery(cmd);
        }

        #endregion

        #region Metadata class

        /// <summary>
        /// Represents the dbml metadata for the Equity class.
        /// </summary>
        protected static class Metadata
        {
            #region Columns

            /// <summary>
            /// Represents the column and parameter names of the Equities table
            /// </summary>
            public static class Columns
            {
                /// <summary>
                /// Date, Value and AccountID are real columns. StartDate and EndDate exist only as
                /// parameter names for the range query in GetByAccountIDOnDate.
                /// </summary>
                public static readonly string Date = "Date";
                public static readonly string Value = "Value";
                public static readonly string AccountID = "AccountID";
                public static readonly string StartDate = "StartDate";
                public static readonly string EndDate = "EndDate";
            }

            #endregion

            #region CommomnTexts

            /// <summary>
            /// Represents the CommandTexts for the database access
            /// </summary>
            public static class CommandTexts
            {
                public static readonly String Load = "SELECT * FROM Equities WHERE ID=@ID";
                public static readonly String Delete = "DELETE FROM Equities WHERE ID=@ID";
                public static readonly String Update = "UPDATE Equities SET Date=@Date, Value=@Value, AccountID=@AccountID WHERE ID=@ID";
                public static readonly String Insert = "INSERT INTO Equities (Date, Value, AccountID) VALUES (@Date, @Value, @AccountID)";
                /// <summary>
                /// GetAll sorts only by Date, so values from different accounts are interleaved in
                /// the result.
                /// </summary>
                public static readonly String GetAll = "SELECT * FROM Equities ORDER BY Date";
                public static readonly String GetByAccountID = "SELECT * FROM Equities WHERE AccountID=@AccountID ORDER BY Date";
                /// <summary>
                /// Both bounds are inclusive and compare full date-time values. If stored dates
                /// carry a time of day, an endDate at midnight leaves out later entries on that
                /// day.
                /// </summary>
                public static readonly String GetByAccountIDOnDate = "SELECT * FROM Equities WHERE AccountID=@AccountID AND Date>=@StartDate AND Date<=@EndDate ORDER BY Date";
                public static readonly String GetByDate = "SELECT TOP(1) * FROM Equities WHERE Date<=@Date AND AccountID=@AccountID ORDER BY Date DESC";
                public static readonly String DeleteByAccountID = "DELETE FROM Equities WHERE AccountID=@AccountID";
            }

            #endregion
        }
        #endregion

        /// <summary>
        /// Gets all the equities ordered by date
        /// </summary>
        /// <returns>All equities in the database</returns>
        public static IEquity[] GetAll()
        {
            // Returns rows for every account, ordered only by date.
            return GetAll<Equity>(Metadata.CommandTexts.GetAll,
                id => new Equity(id), (equity, record) =>
                {
                    equity._AccountID = DALHelper.GetInt64(record, Metadata.Columns.AccountID);
                    equity._Date = DALHelper.GetDateTime(record, Metadata.Columns.Date);
                    equity._Value = DALHelper.GetDecimal(record, Metadata.Columns.Value);
                });
        }

        /// <summary>
        /// Gets all the given account's equities
        /// </summary>
        /// <param name="accountID">The id of the account</param>
        /// <returns>The account's equities ordered by date</returns>
        public static IEquity[] GetByAccountID(long accountID)
        {
            // The account id is bound under the AccountID name used by the GetByAccountID text,
            // which already orders rows by date.
            return GetByID<Equity>(accountID, Metadata.CommandTexts.GetByAccountID, Metadata.Columns.AccountID,
                id => new Equity(id), (equity, record) =>
                    {
                        equity._AccountID = DALHelper.GetInt64(record, Metadata.Columns.AccountID);
                        equity._Date = DALHelper.GetDateTime(record, Metadata.Columns.Date);
                        equity._Value = DALHelper.GetDecimal(record, Metadata.Columns.Value);
                    });
        }

        /// <summary>
        /// Gets the account's latest equity on or before the given date
        /// </summary>
        /// <param name="date">The date of the required equity</param>
        /// <param name="accountID">The id of the account</param>
        /// <returns>The equity, or null if there is none</returns>
        public static IEquity GetByDate(DateTime date, long accountID)
        {
            // The SQL returns at most one row, so this single-row load returns either the nearest
            // earlier-or-equal entry or nothing.
            return LoadSingleByParams<Equity>(Metadata.CommandTexts.GetByDate, id => new Equity(id),
                (equity, record) =>
                    {
                        equity._AccountID = DALHelper.GetInt64(record, Metadata.Columns.AccountID);
                        equity._Date = DALHelper.GetDateTime(record, Metadata.Columns.Date);
                        equity._Value = DALHelper.GetDecimal(record, Metadata.Columns.Value);
                    },
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                }
            );
        }

        /// <summary>
        /// Gets all the given account's equities in the given date range
        /// </summary>
        /// <param name="startDate">The first date of the range</param>
        /// <param name="endDate">The last date of the range</param>
        /// <param name="accountID">The id of the account</param>
        /// <returns>The account's equities in the range ordered by date</returns>
        public static IEquity[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID)
        {
            // A startDate later than endDate matches no rows, because no Date can satisfy both
            // comparisons.
            return LoadMultipleByParams<Equity>(Metadata.CommandTexts.GetByAccountIDOnDate, id => new Equity(id),
                (equity, record) =>
                    {
                        equity._AccountID = DALHelper.GetInt64(record, Metadata.Columns.AccountID);
                        equity._Date = DALHelper.GetDateTime(record, Metadata.Columns.Date);
                        equity._Value = DALHelper.GetDecimal(record, Metadata.Columns.Value);
                    },
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
                    DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);

                }
            );
        }

        /// <summary>
        /// A class that represents an equity that doesn't have the sql identity fields
        /// </summary>
        public class Skeleton
        {
            /// <summary>
            /// Skeleton holds only the three data fields and no id, so items can be built in memory
            /// and handed to CreateBulk, which writes them straight into the table.
            /// </summary>
            private DateTime _Date;
            /// <summary>
            /// Gets or sets the Date
            /// </summary>
            public DateTime Date
            {
                get { return _Date; }
                set { _Date = value; }
            }

            private decimal _Value;
            /// <summary>
            /// Gets or sets the Value
            /// </summary>
            public decimal Value
            {
                get { return _Value; }
                set { _Value = value; }
            }

            private long _AccountID;
            /// <summary>
            /// Gets or sets the AccountID
            /// </summary>
            public long AccountID
            {
                get { return _AccountID; }
                set { _AccountID = value; }
            }
        }

        /// <summary>
        /// Fills the Equity table by the given collection
        /// </summary>
        /// <param name="equityList">Equities that should be inserted bulky by the method</param>
        public static void CreateBulk(IEnumerable<Skeleton> equityList)
        {
            // The Equities table is opened by name and written record by record inside this
            // callback, instead of running one INSERT command per item.
            DALHelper.CreateTableDirect("Equities",
                (SqlCeResultSet table) =>
                    {
                        Skeleton skeleton = default(Skeleton);
                        // One record buffer is created and reused. Its values are overwritten for
                        // every item, and Insert adds a row from the current values, so no new
                        // record is allocated per item.
                        var record = table.CreateRecord();
                        // The sequence is enumerated once, inside the callback. An empty sequence
                        // inserts nothing, and a null one throws when the foreach starts.
                        foreach (var item in equityList)
                        {
                            skeleton = item;
                            // Values are set by ordinal, not by name, so ordinals 1, 2 and 3 must
                            // be Date, Value and AccountID in the table's column order. Ordinal 0
                            // is never written because Skeleton carries no id.
                            record.SetValue(1, skeleton.Date);
                            record.SetValue(2, skeleton.Value);
                            record.SetValue(3, skeleton.AccountID);
                            table.Insert(record);
                        }
                    }
            );
        }
    }
}
