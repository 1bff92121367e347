/*
 * Stores split positions in the SplitPositions table, each holding an instrument, an account, a
 * start date and an optional end date. A null end date marks a position as open. An insert always
 * leaves it open, and only an update that passes an end date closes it. The static methods pass
 * command text from Metadata and parameter lambdas to the inherited entity helpers. LoadFromReader
 * maps rows for both the single-row and the multi-row loaders.
 */
namespace PriraTor.ObjectModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;

    [DebuggerDisplay("SplitPosition InstrumentID={_InstrumentID}")]
    public partial class SplitPosition : EntityBase, ISplitPosition
    {
        private long _InstrumentID;
        private long _AccountID;
        private DateTime _StartDate;
        /// <summary>
        /// Null means the position is still open, and IsClosed reads only this field.
        /// </summary>
        private DateTime? _EndDate;

        public long InstrumentID
        {
            get { return _InstrumentID; }
            set { _InstrumentID = value; }
        }

        [Browsable(false)]
        public long AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }

        public DateTime StartDate
        {
            get { return _StartDate; }
            set { _StartDate = value; }
        }

        public DateTime? EndDate
        {
            get { return _EndDate; }
            set { _EndDate = value; }
        }

        /// <summary>
        /// True as soon as any end date is set, whatever its value.
        /// </summary>
        public bool IsClosed
        {
            get { return _EndDate.HasValue; }
        }

        /// <summary>
        /// The returned object has the given instrument, account and start date. Its end date stays
        /// null, which matches the NULL that the Insert text writes, so a newly created position is
        /// always open.
        /// </summary>
        public static ISplitPosition Create(long instrumentID, long accountID, DateTime startDate)
        {
            return new SplitPosition(CreateEntity(Metadata.CommandTexts.Insert,
            connection =>
        {
            DALHelper.AddParam(connection, Metadata.Columns.InstrumentID, instrumentID);
            DALHelper.AddParam(connection, Metadata.Columns.AccountID, accountID);
            DALHelper.AddParam(connection, Metadata.Columns.StartDate, startDate);

        }))
            {
                InstrumentID = instrumentID,
                AccountID = accountID,
                StartDate = startDate,
            };
        }

        /// <summary>
        /// EndDate goes through AddNullableParam, so passing null stores NULL and makes the
        /// position open again.
        /// </summary>
        public static void Update(long id, long instrumentID, long accountID, DateTime startDate, DateTime? endDate)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
            connection =>
            {
                DALHelper.AddParam(connection, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(connection, Metadata.Columns.AccountID, accountID);
                DALHelper.AddParam(connection, Metadata.Columns.StartDate, startDate);
                DALHelper.AddNullableParam(connection, Metadata.Columns.EndDate, endDate);
                DALHelper.AddParam(connection, "ID", id);
            });
        }

        public override void Update()
        {
            // Saves every field under this object's ID, including the current end date, so a
            // closed position stays closed.
            Update(ID, _InstrumentID, _AccountID, _StartDate, _EndDate);
        }

        /// <summary>
        /// Returns null when LoadEntity reports that it found no row, so callers must check for
        /// null.
        /// </summary>
        private static ISplitPosition LoadByID(long id)
        {
            var res = new SplitPosition(id);
            if (!LoadEntity(Metadata.CommandTexts.Load, res, LoadFromReader))
                return null;

            return res;
        }
        private static void LoadFromReader(SplitPosition entity, DbDataReader reader)
        {
            entity._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
            entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
            entity._StartDate = DALHelper.GetDateTime(reader, Metadata.Columns.StartDate);
            // A NULL EndDate column becomes a null value here, which leaves IsClosed false.
            entity._EndDate = DALHelper.GetNullableDateTime(reader, Metadata.Columns.EndDate);
        }

        /// <summary>
        /// Get split position for symbol traded on particular account
        /// </summary>
        public static IEnumerable<ISplitPosition> GetByInstrumentAndAccountID(long instrumentID, long accountID)
        {
            // Loads every split position, open or closed, for the given instrument and account,
            // through LoadFromReader.
            return LoadMultipleByParams(Metadata.CommandTexts.LoadByInstrumentAndAccountID,
                id => new SplitPosition(id),
                LoadFromReader,
                connection =>
                {
                    DALHelper.AddParam(connection, Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(connection, Metadata.Columns.AccountID, accountID);
                });
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes by ID without a loaded object, unlike the instance Delete, which uses this
        /// object's own ID.
        /// </summary>
        public static void DeleteByID(long splitPositionID)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, splitPositionID);
        }

        #region SQL
        /// <summary>
        /// Contains column, command text and parameter names for our object.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string InstrumentID = "InstrumentID";
                public static readonly string AccountID = "AccountID";
                public static readonly string StartDate = "StartDate";
                public static readonly string EndDate = "EndDate";
            }
            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM SplitPositions WHERE ID=@ID";
                /// <summary>
                /// This filter matches the subquery used by SplitPTrade for the same instrument and
                /// account lookup.
                /// </summary>
                public static readonly string LoadByInstrumentAndAccountID = "SELECT * FROM SplitPositions WHERE InstrumentID=@InstrumentID AND AccountId=@AccountID";
                public static readonly string Delete = "DELETE FROM SplitPositions WHERE ID=@ID";
                public static readonly string Update = "UPDATE SplitPositions SET InstrumentID=@InstrumentID, AccountID=@AccountID, StartDate=@StartDate, EndDate=@EndDate WHERE ID=@ID";
                /// <summary>
                /// The EndDate value is fixed at NULL here and has no parameter, so Create cannot
                /// set it.
                /// </summary>
                public static readonly string Insert = "INSERT INTO SplitPositions (InstrumentID, AccountID, StartDate, EndDate) VALUES (@InstrumentID, @AccountID, @StartDate, NULL)";
                public static readonly string GetAll = "SELECT * FROM SplitPositions";
            }
        }
        #endregion
    }
}
