/*
 * Records split events in the SplitEvents table, where each row links an instrument and a date to
 * From and To amounts and a Fired flag. Static methods insert, update, load, delete and list the
 * events for an instrument, using the SQL in Metadata and the EntityBase helpers. Instances write
 * themselves back or remove themselves. Every property is settable, so edits stay in memory until
 * Update is called.
 */
using System;
using System.Data.Common;

namespace PriraTor.ObjectModel
{
    public class SplitEvent : EntityBase, ISplitEvent
    {
        private long _InstrumentID;
        private decimal _From;
        private decimal _To;
        private DateTime _Date;
        /// <summary>
        /// Stored in the Fired column. It is always false on insert and changes only when a caller
        /// sets the property or calls the static Update.
        /// </summary>
        private bool _Fired;

        public long InstrumentID {
            get {
                return this._InstrumentID;
            }
            set {
                this._InstrumentID = value;
            }
        }

        public DateTime Date {
            get {
                return this._Date;
            }
            set {
                this._Date = value;
            }
        }

        public decimal From
        {
            get
            {
                return this._From;
            }
            set
            {
                this._From = value;
            }
        }

        public decimal To
        {
            get
            {
                return this._To;
            }
            set
            {
                this._To = value;
            }
        }

        public bool Fired
        {
            get
            {
                return this._Fired;
            }
            set
            {
                this._Fired = value;
            }
        }

        /// <summary>
        /// Inserts the event with Fired forced to false, then reloads it by the returned ID. For
        /// example, Create(7, date, 1m, 2m) returns an event for instrument 7 with From 1, To 2 and
        /// Fired false, or null if the reload finds no row.
        /// </summary>
        public static ISplitEvent Create(long instrumentID, DateTime date, decimal from, decimal to)
        {
            return Load(CreateEntity(Metadata.CommandTexts.Insert, delegate (DbCommand command)
            {
                DALHelper.AddParam(command, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(command, Metadata.Columns.Date, date);
                DALHelper.AddParam(command, Metadata.Columns.From, from);
                DALHelper.AddParam(command, Metadata.Columns.To, to);
                DALHelper.AddParam(command, Metadata.Columns.Fired, false);
            }));
        }

        /// <summary>
        /// Overwrites every column of the row, including Fired, so callers must pass the current
        /// values of any fields they do not mean to change.
        /// </summary>
        public static void Update(long id, long instrumentID, DateTime date, decimal from, decimal to, bool fired)
        {
            UpdateEntity(Metadata.CommandTexts.Update, delegate (DbCommand command)
            {
                DALHelper.AddParam(command, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(command, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(command, Metadata.Columns.Date, date);
                DALHelper.AddParam(command, Metadata.Columns.From, from);
                DALHelper.AddParam(command, Metadata.Columns.To, to);
                DALHelper.AddParam(command, Metadata.Columns.Fired, fired);
            });
        }

        /// <summary>
        /// Sends all the in-memory fields, so a change to Fired made through the property is
        /// persisted here.
        /// </summary>
        public override void Update()
        {
            Update(ID, _InstrumentID, _Date, _From, _To, _Fired);
        }

        /// <summary>
        /// Returns null when no row has this ID. GetByInstrumentID repeats the same column mapping,
        /// so the two must be changed together.
        /// </summary>
        static ISplitEvent Load(long id)
        {
            var prices = new SplitEvent(id);
            if (!LoadEntity(Metadata.CommandTexts.Load, prices, delegate (SplitEvent obj, DbDataReader reader)
            {
                obj._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
                obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                obj._From = DALHelper.GetDecimal(reader, Metadata.Columns.From);
                obj._To = DALHelper.GetDecimal(reader, Metadata.Columns.To);
                obj._Fired = DALHelper.GetBoolean(reader, Metadata.Columns.Fired);
            }))
            {
                return null;
            }

            return prices;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Removes a row by its ID without needing a loaded instance.
        /// </summary>
        public static void Delete(long splitEventID)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, splitEventID);
        }

        /// <summary>
        /// Lists every event for one instrument, creating each object with the factory and filling
        /// it from its row with the delegate. The query has no ORDER BY, so the array comes back in
        /// whatever order the database returns.
        /// </summary>
        public static ISplitEvent[] GetByInstrumentID(long instrumentID)
        {
            return GetByID<SplitEvent>(instrumentID, Metadata.CommandTexts.GetByInstrumentID, Metadata.Columns.InstrumentID, e => new SplitEvent(e),
                (obj, reader) =>
                {
                    obj._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
                    obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                    obj._From = DALHelper.GetDecimal(reader, Metadata.Columns.From);
                    obj._To = DALHelper.GetDecimal(reader, Metadata.Columns.To);
                    obj._Fired = DALHelper.GetBoolean(reader, Metadata.Columns.Fired);
                });
        }

        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string InstrumentID = "InstrumentID";
                public static readonly string Date = "Date";
                public static readonly string From = "From";
                public static readonly string To = "To";
                public static readonly string Fired = "Fired";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM SplitEvents WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM SplitEvents WHERE ID=@ID";
                public static readonly string DeleteForInstrument = "DELETE FROM SplitEvents WHERE InstrumentID=@InstrumentID";
                /// <summary>
                /// From and To are bracketed because both are reserved words in SQL, and the
                /// statement would not parse without the brackets; the parameter names after the @
                /// need no brackets.
                /// </summary>
                public static readonly string Update = @"UPDATE SplitEvents SET " +
                    Columns.Date + "=@" + Columns.Date + ", " +
                    Columns.InstrumentID + "=@" + Columns.InstrumentID + ", " +
                    "[" + Columns.From + "]=@" + Columns.From + ", " +
                    "[" + Columns.To + "]=@" + Columns.To + ", " +
                    Columns.Fired + "=@" + Columns.Fired +
                    " WHERE ID=@ID";
                /// <summary>
                /// The brackets again protect From and To. VALUES is matched by position, so the
                /// column list and the parameter list must keep the same order.
                /// </summary>
                public static readonly string Insert = "INSERT INTO SplitEvents (" +
                    Columns.Date + ", " + Columns.InstrumentID + ", " +
                    "[" + Columns.From + "], " + "[" + Columns.To + "], " +
                    Columns.Fired + ") VALUES (@" +
                    Columns.Date + ", @" + Columns.InstrumentID + ", @" +
                    Columns.From + ", @" + Columns.To + ", @" +
                    Columns.Fired + ")";
                public static readonly string GetAll = "SELECT * FROM SplitEvents";
                /// <summary>
                /// GetByInstrumentID passes Columns.InstrumentID to GetByID along with this text,
                /// and the parameter in this query is named after that column.
                /// </summary>
                public static readonly string GetByInstrumentID = "SELECT * FROM SplitEvents WHERE " + Columns.InstrumentID + "=@" + Columns.InstrumentID;
            }
        }
    }
}
