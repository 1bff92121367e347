/*
 * Maps one price bar of an instrument to a row of the PriceHistory table and offers static
 * data-access methods over that table. Writes go either row by row through parameterized INSERT,
 * UPDATE and DELETE commands, or in bulk through an updatable result set that fills columns by
 * ordinal position. Reads build each object from its ID through a factory lambda and fill the
 * private fields straight from the reader, so loaded objects bypass the property setters. All SQL
 * text and column and parameter names live in the nested Metadata class, and every query here
 * depends on those names matching the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Plugin.Model;

namespace PriraTor.ObjectModel
{
    [System.Diagnostics.DebuggerDisplay("PriceHistory Date={_Date}, ID={_ID}")]
    public partial class PriceHistory : EntityBase, IDbPriceHistory
    {

        #region Public Properties
        private long _InstrumentID;
        private DateTime _Date;
        /// <summary>
        /// Kept as the enum in memory but written to and read from the database as its integer
        /// value.
        /// </summary>
        private BarSize _BarSize;
        private decimal? _Open;
        private decimal? _Close;
        /// <summary>
        /// _Min and _Max hold the bar's low and high; the read-only Low and High properties return
        /// them.
        /// </summary>
        private decimal? _Min;
        private decimal? _Max;
        private decimal? _Volume;
        /// <summary>
        /// No query, insert, update or bulk load in this class reads or writes this flag, so its
        /// value lives only in memory.
        /// </summary>
        private bool _LastElement;

        /// <summary>
        /// The value comes from _Date, which the reader lambdas below fill when a bar is loaded.
        /// </summary>
        public DateTime Date
        {
            set
            {
            }
            get
            {
                return _Date;
            }
        }

        public decimal? Open
        {
            set
            {
                _Open = value;
            }
            get
            {
                return _Open;
            }
        }

        public decimal? Close
        {
            set
            {
                _Close = value;
            }
            get
            {
                return _Close;
            }
        }

        /// <summary>
        /// Read-only alias of Max, so High and Max always agree.
        /// </summary>
        public decimal? High
        {
            get
            {
                return Max;
            }
        }

        /// <summary>
        /// Read-only alias of Min, so Low and Min always agree.
        /// </summary>
        public decimal? Low
        {
            get
            {
                return Min;
            }
        }

        public decimal? Min
        {
            set
            {
                _Min = value;
            }
            get
            {
                return _Min;
            }
        }

        public decimal? Max
        {
            set
            {
                _Max = value;
            }
            get
            {
                return _Max;
            }
        }

        public decimal? Volume
        {
            set
            {
                _Volume = value;
            }
            get
            {
                return _Volume;
            }
        }

        public BarSize BarSize
        {
            set
            {
                _BarSize = value;
            }
            get
            {
                return _BarSize;
            }
        }
        public long InstrumentID
        {
            set
            {
                _InstrumentID = value;
            }
            get
            {
                return _InstrumentID;
            }
        }

        public bool LastElement
        {
            set
            {
                _LastElement = value;
            }
            get
            {
                return _LastElement;
            }
        }

        /// <summary>
        /// Every bar reports DataSource.Remote, whatever it was loaded from.
        /// </summary>
        public DataSource Source
        {
            set
            {
            }
            get
            {
                return DataSource.Remote;
            }
        }
        #endregion

        #region Public Class Methods

        /// <summary>
        /// Bulk-inserts bars from HistoricalPrice items, tagging every row with the given
        /// instrumentID instead of anything carried by the bar.
        /// </summary>
        public static void CreateBulk(long instrumentID, IEnumerable<HistoricalPrice> source)
        {
            // CreateTableDirect hands the lambda an updatable result set on the PriceHistory
            // table, and rows are added through it instead of through the Insert SQL text.
            DALHelper.CreateTableDirect("PriceHistory", (resultSet) =>
            {
                // One record is reused for every bar; fields 1 to 8 are overwritten on each pass,
                // so no value from an earlier bar carries over into a later row.
                var record = resultSet.CreateRecord();
                var fieldCount = record.FieldCount;
                foreach (var bar in source)
                {
                    // Ordinals follow the table's column order: 1 Open, 2 Close, 3 Min, 4 Max, 5
                    // InstrumentID, 6 Date, 7 BarSize, 8 Volume; ordinal 0 is never set here, so a
                    // change to the table's column order must be mirrored in all three bulk
                    // methods.
                    record.SetValue(
                        1,
                        bar.Open);

                    record.SetValue(
                        2,
                        bar.Close);

                    // Low goes to the Min column (3) and High to the Max column (4), the same
                    // slots the other overloads fill from Min and Max.
                    record.SetValue(
                        3,
                        bar.Low);

                    record.SetValue(
                        4,
                        bar.High);

                    record.SetValue(
                        5,
                        instrumentID);

                    record.SetValue(
                        6,
                        bar.Date);

                    record.SetValue(
                        7,
                        bar.BarSize);

                    record.SetValue(
                        8,
                        bar.Volume);

                    // Adds a row from the record's current values; an empty source adds no rows.
                    resultSet.Insert(record);
                }
            }
            );
        }

        /// <summary>
        /// Same column layout as the HistoricalPrice overload, but reads PriceHistory objects; each
        /// object's own InstrumentID is ignored in favour of the instrumentID argument.
        /// </summary>
        public static void CreateBulk(long instrumentID, IEnumerable<PriceHistory> source)
        {
            DALHelper.CreateTableDirect("PriceHistory", (resultSet) =>
            {
                var record = resultSet.CreateRecord();
                var fieldCount = record.FieldCount;
                foreach (var bar in source)
                {
                    record.SetValue(
                        1,
                        bar.Open);

                    record.SetValue(
                        2,
                        bar.Close);

                    // Min and Max land in ordinals 3 and 4, matching Low and High in the overload
                    // above.
                    record.SetValue(
                        3,
                        bar.Min);

                    record.SetValue(
                        4,
                        bar.Max);

                    record.SetValue(
                        5,
                        instrumentID);

                    record.SetValue(
                        6,
                        bar.Date);

                    record.SetValue(
                        7,
                        bar.BarSize);

                    record.SetValue(
                        8,
                        bar.Volume);

                    resultSet.Insert(record);
                }
            }
            );
        }

        /// <summary>
        /// Bulk creates a record
        /// </summary>
        public static void CreateBulk(IEnumerable<IPriceHistory> source)
        {
            // Unlike the other bulk overloads, the instrument ID comes from each item, so one call
            // can load bars of several instruments.
            DALHelper.CreateTableDirect("PriceHistory", (resultSet) =>
            {
                var record = resultSet.CreateRecord();

                var fieldCount = record.FieldCount;

                foreach (var data in source)
                {
                    record.SetValue(
                        1,
                        data.Open);

                    // Close and Date are read through a cast to ILastPrice, so every item must
                    // also implement ILastPrice or the cast throws InvalidCastException at that
                    // item.
                    record.SetValue(
                        2,
                        ((ILastPrice)data).Close
                    );

                    record.SetValue(
                        3,
                        data.Min);

                    record.SetValue(
                        4,
                        data.Max);

                    // Taken from the item itself; bars of different instruments in one source end
                    // up under their own IDs.
                    record.SetValue(
                        5,
                        data.InstrumentID);

                    record.SetValue(
                        6,
                        ((ILastPrice)data).Date);

                    record.SetValue(
                        7,
                        data.BarSize);

                    record.SetValue(
                        8,
                        data.Volume);

                    resultSet.Insert(record);
                }
            }
            );
        }

        /// <summary>
        /// Passes owner.ID on; a null owner throws NullReferenceException before the database is
        /// touched.
        /// </summary>
        public static IDbPriceHistory Create(Instrument owner, DateTime date, decimal? open, decimal? close, decimal? min, decimal? max, BarSize barSize, decimal? volume)
        {
            return Create(owner.ID, date, open, close, min, max, barSize, volume);
        }

        /// <summary>
        /// Inserts one bar and returns it reloaded: the value from CreateEntity is handed to
        /// LoadSingle as the new row's ID, so the result holds the values as the database stored
        /// them, or null when no row with that ID loads.
        /// </summary>
        public static IDbPriceHistory Create(long instrumentID, DateTime date, decimal? open, decimal? close, decimal? min, decimal? max, BarSize barSize, decimal? volume)
        {
            return LoadSingle(CreateEntity(Metadata.CommandTexts.Insert,
            (insertCmd) =>
            {
                // Parameter names come from Metadata.Columns and must match the @-names in the
                // Insert text.
                DALHelper.AddParam(insertCmd, Metadata.Columns.Date, date);

                // The five price and volume values may be null and go through AddNullableParam,
                // while Date, BarSize and InstrumentID are always supplied.
                DALHelper.AddNullableParam(insertCmd, Metadata.Columns.Open, open);
                DALHelper.AddNullableParam(insertCmd, Metadata.Columns.Close, close);
                DALHelper.AddNullableParam(insertCmd, Metadata.Columns.Min, min);
                DALHelper.AddNullableParam(insertCmd, Metadata.Columns.Max, max);
                // Stored as the enum's integer; a bar size whose numeric value is 6 is written as
                // 6, which the daily-only queries then match.
                DALHelper.AddParam(insertCmd, Metadata.Columns.BarSize, (int)barSize);
                DALHelper.AddNullableParam(insertCmd, Metadata.Columns.Volume, volume);
                DALHelper.AddParam(insertCmd, Metadata.Columns.InstrumentID, instrumentID);
            })
            );
        }

        /// <summary>
        /// Parameter order differs from Create: the bar size comes right after the date, before the
        /// prices.
        /// </summary>
        public static void Update(long id, long instrumentID, DateTime date, BarSize size, decimal? open, decimal? close, decimal? min, decimal? max, decimal? volume)
        {
            // Rewrites every column of the row with this ID, including InstrumentID, Date and
            // BarSize; an ID with no row makes the UPDATE match nothing.
            UpdateEntity(Metadata.CommandTexts.Update, (cmd) =>
            {
                // The ID parameter uses the base class column name, which must match @ID in the
                // Update text.
                DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);

                DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (int)size);

                DALHelper.AddNullableParam(cmd, Metadata.Columns.Open, open);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.Close, close);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.Min, min);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.Max, max);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.Volume, volume);
            });
        }

        /// <summary>
        /// Writes the object's current field values back to its own row, so properties set in
        /// memory reach the database only through this call.
        /// </summary>
        public override void Update()
        {
            Update(ID, _InstrumentID, _Date, _BarSize, _Open, _Close, _Min, _Max, _Volume);
        }

        /// <summary>
        /// Returns null when LoadEntity reports that no row was read; otherwise the new object
        /// carries the ID and the fields filled by the lambda.
        /// </summary>
        private static PriceHistory LoadSingle(long id)
        {
            var pHistory = new PriceHistory(id);

            if (!LoadEntity<PriceHistory>(Metadata.CommandTexts.Load, pHistory,
                    (a, r) =>
                    {
                        // Every reader lambda in this class repeats this same mapping, so a new
                        // column has to be added to each of them as well as to the insert, update
                        // and bulk methods.
                        a._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
                        a._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
                        a._Open = DALHelper.GetNullableDecimal(r, Metadata.Columns.Open);
                        a._Close = DALHelper.GetNullableDecimal(r, Metadata.Columns.Close);
                        a._Min = DALHelper.GetNullableDecimal(r, Metadata.Columns.Min);
                        a._Max = DALHelper.GetNullableDecimal(r, Metadata.Columns.Max);
                        // The stored integer is cast back to BarSize without checking it against
                        // the enum's defined values.
                        a._BarSize = (BarSize)DALHelper.GetInt32(r, Metadata.Columns.BarSize);
                        a._Volume = DALHelper.GetNullableDecimal(r, Metadata.Columns.Volume);
                    }
                ))
                return null;

            return pHistory;
        }

        /// <summary>
        /// Removes a single bar by its primary key.
        /// </summary>
        public static void DeleteByID(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        /// <summary>
        /// Instance counterpart of DeleteByID, running the same Delete command.
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Although it shares a name with the instance Delete, this takes an instrument ID and
        /// removes every bar of that instrument, of all bar sizes; DeleteByID(long) removes only
        /// one row.
        /// </summary>
        public static void Delete(long instrumentID)
        {
            var command = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByInstrumentID);
            DALHelper.AddParam(command, Metadata.Columns.InstrumentID, instrumentID);
            // An instrument with no bars simply deletes nothing.
            DALHelper.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Returns every bar of the instrument, all bar sizes mixed, oldest first; GetByID binds
        /// instrumentID to the InstrumentID parameter.
        /// </summary>
        public static IDbPriceHistory[] GetByInstrumentID(long instrumentID)
        {
            return GetByID(instrumentID, Metadata.CommandTexts.GetByInstrumentID, Metadata.Columns.InstrumentID, (id) => new PriceHistory(id), (a, r) =>
            {
                a._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
                a._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
                a._Open = DALHelper.GetNullableDecimal(r, Metadata.Columns.Open);
                a._Close = DALHelper.GetNullableDecimal(r, Metadata.Columns.Close);
                a._Min = DALHelper.GetNullableDecimal(r, Metadata.Columns.Min);
                a._Max = DALHelper.GetNullableDecimal(r, Metadata.Columns.Max);
                a._BarSize = (BarSize)DALHelper.GetInt32(r, Metadata.Columns.BarSize);
                a._Volume = DALHelper.GetNullableDecimal(r, Metadata.Columns.Volume);
            });
        }
        /// <summary>
        /// Limits the result to one bar size, still ordered by date ascending.
        /// </summary>
        public static IDbPriceHistory[] GetByInstrumentIDAndBarSize(long instrumentID, BarSize barSize)
        {
            var results = LoadMultipleByParams<PriceHistory>(
                Metadata.CommandTexts.GetByInstrumentIDByBars,
                (id) => new PriceHistory(id), (a, r) =>
                {
                    a._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
                    a._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
                    a._Open = DALHelper.GetNullableDecimal(r, Metadata.Columns.Open);
                    a._Close = DALHelper.GetNullableDecimal(r, Metadata.Columns.Close);
                    a._Min = DALHelper.GetNullableDecimal(r, Metadata.Columns.Min);
                    a._Max = DALHelper.GetNullableDecimal(r, Metadata.Columns.Max);
                    a._BarSize = (BarSize)DALHelper.GetInt32(r, Metadata.Columns.BarSize);
                    a._Volume = DALHelper.GetNullableDecimal(r, Metadata.Columns.Volume);
                }
                , (cmd) =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                    // Cast to int so it compares with the integer stored by Create and Update.
                    DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (int)barSize);
                }
                );
            return results;
        }

        /// <summary>
        /// Retrieves a Daily only bar history for a specific instrument
        /// </summary>
        /// <param name="instrumentID">ID to query</param>
        public static PriceHistory[] GetByInstrumentIDDailyBarsOnly(long instrumentID)
        {
            // Returns only rows whose BarSize is 0 or 6, oldest first, typed as PriceHistory
            // rather than the interface.
            return GetByID(instrumentID, Metadata.CommandTexts.GetByInstrumentIDDailyBarsOnly, Metadata.Columns.InstrumentID, (id) => new PriceHistory(id), (a, r) =>
            {
                a._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
                a._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
                a._Open = DALHelper.GetNullableDecimal(r, Metadata.Columns.Open);
                a._Close = DALHelper.GetNullableDecimal(r, Metadata.Columns.Close);
                a._Min = DALHelper.GetNullableDecimal(r, Metadata.Columns.Min);
                a._Max = DALHelper.GetNullableDecimal(r, Metadata.Columns.Max);
                a._BarSize = (BarSize)DALHelper.GetInt32(r, Metadata.Columns.BarSize);
                a._Volume = DALHelper.GetNullableDecimal(r, Metadata.Columns.Volume);
            });
        }

        /// <summary>
        /// Retrieves the last price for the specified ins trument ID
        /// </summary>
        public static IDbPriceHistory GetLastPrice(long instrumentID)
        {
            // Uses the local current time as the cutoff, so bars dated later than now are left
            // out.
            return GetLastPrice(instrumentID, DateTime.Now);
        }

        /// <summary>
        /// Retrieves the last price for the specified ins trument ID on or before the provided date
        /// </summary>
        public static IDbPriceHistory GetLastPrice(long instrumentID, DateTime date)
        {
            // When IsDateTimeOk rejects the date, the cutoff becomes 2 January 1753, one day after
            // the lowest value SQL Server datetime can hold, so the query then matches only bars
            // on or before that day and usually finds none.
            if(!IsDateTimeOk(date))
            {
                date = new DateTime(1753, 1, 2);
            }
            // TOP(1) with ORDER BY Date DESC takes the newest bar at or before the cutoff, of any
            // bar size: with bars on 3, 5 and 9 March and date 7 March, the 5 March bar is
            // returned.
            return LoadSingleByParams<PriceHistory>(Metadata.CommandTexts.GetLastPriceByInstrementID,
                (id) => new PriceHistory(id), (a, r) =>
            {
                a._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
                a._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
                a._Open = DALHelper.GetNullableDecimal(r, Metadata.Columns.Open);
                a._Close = DALHelper.GetNullableDecimal(r, Metadata.Columns.Close);
                a._Min = DALHelper.GetNullableDecimal(r, Metadata.Columns.Min);
                a._Max = DALHelper.GetNullableDecimal(r, Metadata.Columns.Max);
                a._BarSize = (BarSize)DALHelper.GetInt32(r, Metadata.Columns.BarSize);
                a._Volume = DALHelper.GetNullableDecimal(r, Metadata.Columns.Volume);
            }, (cmd) =>
            {
                DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                // The full DateTime is compared, so a cutoff at midnight excludes intraday bars
                // later that same day.
                DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
            });
        }

        /// <summary>
        /// Retrieves a bar history for a specific instrument that falls on or between the provided dates
        /// </summary>
        /// <param name="instrumentID">ID to query</param>
        /// <param name="startDate">Start date (inclusive)</param>
        /// <param name="endDate">End date (inclusive)</param>
        public static IDbPriceHistory[] GetByInstrumentIDOnDateRange(long instrumentID, DateTime startDate, DateTime endDate)
        {
            // Both bounds are inclusive: with endDate at midnight of 10 March, a bar stamped
            // exactly then is included but a 10:30 bar that day is not; startDate after endDate
            // gives an empty result.
            var results = LoadMultipleByParams<PriceHistory>(
                Metadata.CommandTexts.GetByInstrumentIDOnDateRange,
                (id) => new PriceHistory(id), (a, r) =>
                {
                    a._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
                    a._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
                    a._Open = DALHelper.GetNullableDecimal(r, Metadata.Columns.Open);
                    a._Close = DALHelper.GetNullableDecimal(r, Metadata.Columns.Close);
                    a._Min = DALHelper.GetNullableDecimal(r, Metadata.Columns.Min);
                    a._Max = DALHelper.GetNullableDecimal(r, Metadata.Columns.Max);
                    a._BarSize = (BarSize)DALHelper.GetInt32(r, Metadata.Columns.BarSize);
                    a._Volume = DALHelper.GetNullableDecimal(r, Metadata.Columns.Volume);
                }
                , (cmd) =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
                    DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
                }
                );
            return results;
        }

        /// <summary>
        /// Retrieves a bar history for a specific instrument that falls on or between the provided dates, for Daily only
        /// </summary>
        /// <param name="instrumentID">ID to query</param>
        /// <param name="startDate">Start date (inclusive)</param>
        /// <param name="endDate">End date (inclusive)</param>
        public static IDbPriceHistory[] GetByInstrumentIDOnDateRangeDailyOnly(long instrumentID, DateTime startDate, DateTime endDate)
        {
            // Same inclusive range as above, further limited to BarSize 0 or 6.
            var results = LoadMultipleByParams<PriceHistory>(
                Metadata.CommandTexts.GetByInstrumentIDOnDateRangeDailyBarsOnly,
                (id) => new PriceHistory(id), (a, r) =>
                {
                    a._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
                    a._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
                    a._Open = DALHelper.GetNullableDecimal(r, Metadata.Columns.Open);
                    a._Close = DALHelper.GetNullableDecimal(r, Metadata.Columns.Close);
                    a._Min = DALHelper.GetNullableDecimal(r, Metadata.Columns.Min);
                    a._Max = DALHelper.GetNullableDecimal(r, Metadata.Columns.Max);
                    a._BarSize = (BarSize)DALHelper.GetInt32(r, Metadata.Columns.BarSize);
                    a._Volume = DALHelper.GetNullableDecimal(r, Metadata.Columns.Volume);
                }
                , (cmd) =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
                    DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
                }
                );
            return results;
        }

        /// <summary>
        /// Retrieves a bar history for a specific instrument that falls on or between the provided dates, for intraday only
        /// </summary>
        /// <param name="instrumentID">ID to query</param>
        /// <param name="startDate">Start date (inclusive)</param>
        /// <param name="endDate">End date (inclusive)</param>
        public static IDbPriceHistory[] GetByInstrumentIDOnDateRangeIntradayOnly(long instrumentID, DateTime startDate, DateTime endDate)
        {
            // Exact complement of the daily-only query: BarSize 0 and 6 are excluded, so both
            // queries together return every bar in the range.
            var results = LoadMultipleByParams<PriceHistory>(
                Metadata.CommandTexts.GetByInstrumentIDOnDateRangeIntradayBarsOnly,
                (id) => new PriceHistory(id), (a, r) =>
                {
                    a._Date = DALHelper.GetDateTime(r, Metadata.Columns.Date);
                    a._InstrumentID = DALHelper.GetInt64(r, Metadata.Columns.InstrumentID);
                    a._Open = DALHelper.GetNullableDecimal(r, Metadata.Columns.Open);
                    a._Close = DALHelper.GetNullableDecimal(r, Metadata.Columns.Close);
                    a._Min = DALHelper.GetNullableDecimal(r, Metadata.Columns.Min);
                    a._Max = DALHelper.GetNullableDecimal(r, Metadata.Columns.Max);
                    a._BarSize = (BarSize)DALHelper.GetInt32(r, Metadata.Columns.BarSize);
                    a._Volume = DALHelper.GetNullableDecimal(r, Metadata.Columns.Volume);
                }
                , (cmd) =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
                    DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
                }
                );
            return results;
        }

        /// <summary>
        /// Loads every row of the table; the SQL has no ORDER BY, so row order is not guaranteed.
        /// </summary>
        public static PriceHistory[] GetAll()
        {
            var results = GetAll<PriceHistory>(Metadata.CommandTexts.GetAll, (id) => new PriceHistory(id), (e, o) =>
            {
                e._Date = DALHelper.GetDateTime(o, Metadata.Columns.Date);
                e._InstrumentID = DALHelper.GetInt64(o, Metadata.Columns.InstrumentID);
                e._Open = DALHelper.GetNullableDecimal(o, Metadata.Columns.Open);
                e._Close = DALHelper.GetNullableDecimal(o, Metadata.Columns.Close);
                e._Min = DALHelper.GetNullableDecimal(o, Metadata.Columns.Min);
                e._Max = DALHelper.GetNullableDecimal(o, Metadata.Columns.Max);
                e._BarSize = (BarSize)DALHelper.GetInt32(o, Metadata.Columns.BarSize);
                e._Volume = DALHelper.GetNullableDecimal(o, Metadata.Columns.Volume);
            });
            return results;
        }
        #endregion

        /// <summary>
        /// Holds the column and parameter names and the SQL text used by every method above.
        /// </summary>
        protected static class Metadata
        {
            /// <summary>
            /// Each name serves both as a column name when reading and as a parameter name,
            /// matching an @-name in the SQL; StartDate and EndDate appear only as parameters.
            /// </summary>
            public static class Columns
            {
                public static readonly string Date;
                public static readonly string Min;
                public static readonly string Max;
                public static readonly string Open;
                public static readonly string Close;
                public static readonly string BarSize;
                public static readonly string Volume;
                public static readonly string InstrumentID;
                public static readonly string StartDate;
                public static readonly string EndDate;


                /// <summary>
                /// Renaming a value here also requires changing every SQL text that uses it as a
                /// column or @-parameter.
                /// </summary>
                static Columns()
                {
                    Date = "Date";
                    Min = "Min";
                    Max = "Max";
                    Open = "Open";
                    Close = "Close";
                    BarSize = "BarSize";
                    Volume = "Volume";
                    InstrumentID = "InstrumentID";
                    StartDate = "StartDate";
                    EndDate = "EndDate";
                }
            }

            /// <summary>
            /// SQL statements; parameters are bound by name from Columns and EntityBase's ID
            /// column.
            /// </summary>
            public static class CommandTexts
            {
                public static readonly string Load;
                public static readonly string LoadByKey;
                public static readonly string Delete;
                public static readonly string DeleteByInstrumentID;
                public static readonly string DeleteByInstrumentIDFrom;
                public static readonly string Update;
                public static readonly string UpdateByKey;
                public static readonly string Insert;
                public static readonly string GetAll;
                public static readonly string GetByInstrumentID;
                public static readonly string GetByInstrumentIDDailyBarsOnly;
                public static readonly string GetByInstrumentIDByBars;
                public static readonly string GetByInstrumentIDOnDateRange;
                public static readonly string GetByInstrumentIDOnDateRangeDailyBarsOnly;
                public static readonly string GetByInstrumentIDOnDateRangeIntradayBarsOnly;
                public static readonly string GetLastPriceByInstrementID;
                public static readonly string GetLastPriceByBarSize;
                public static readonly string GetFirstPriceByBarSize;

                static CommandTexts()
                {
                    Load = "SELECT * FROM PriceHistory WHERE ID=@ID";
                    // LoadByKey and UpdateByKey identify a bar by the combination of Date, BarSize
                    // and InstrumentID rather than by ID.
                    LoadByKey = "SELECT * FROM PriceHistory WHERE Date=@Date AND BarSize=@BarSize AND InstrumentID=@InstrumentID";
                    Delete = "DELETE FROM PriceHistory WHERE ID=@ID";
                    DeleteByInstrumentID = "DELETE FROM PriceHistory WHERE InstrumentID=@InstrumentID";
                    // Removes the instrument's bars dated at or after @Date, of all bar sizes.
                    DeleteByInstrumentIDFrom = "DELETE FROM PriceHistory WHERE Date >= @Date AND InstrumentID=@InstrumentID";
                    // Open and Close are bracketed because they are reserved words in SQL.
                    Update = "UPDATE PriceHistory SET [Open]=@Open, [Close]=@Close, Min=@Min, Max=@Max, Volume=@Volume, Date=@Date, BarSize=@BarSize, InstrumentID=@InstrumentID WHERE ID=@ID";
                    UpdateByKey = "UPDATE PriceHistory SET [Open]=@Open, [Close]=@Close, Min=@Min, Max=@Max, Volume=@Volume WHERE Date=@Date AND BarSize=@BarSize AND InstrumentID=@InstrumentID";
                    Insert = "INSERT INTO PriceHistory (Date, InstrumentID, [Open], [Close], Min, Max, BarSize, Volume) VALUES (@Date, @InstrumentID, @Open, @Close, @Min, @Max, @BarSize, @Volume)";
                    GetAll = "SELECT * FROM PriceHistory";
                    GetByInstrumentID = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID ORDER BY Date";
                    // The literals '0' and '6' decide which bars count as daily here and in the
                    // two range queries below; all three must use the same values to stay
                    // consistent.
                    GetByInstrumentIDDailyBarsOnly = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND (BarSize='0' OR BarSize='6') ORDER BY Date";
                    GetByInstrumentIDByBars = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND BarSize=@BarSize ORDER BY Date";
                    GetByInstrumentIDOnDateRange = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND Date >= @StartDate AND Date <= @EndDate ORDER BY Date";
                    GetByInstrumentIDOnDateRangeDailyBarsOnly = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND Date>=@StartDate AND Date<=@EndDate AND (BarSize='0' OR BarSize='6') ORDER BY Date";
                    GetByInstrumentIDOnDateRangeIntradayBarsOnly = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND Date>=@StartDate AND Date<=@EndDate AND BarSize!='0' AND BarSize!='6' ORDER BY Date";
                    // No BarSize filter, so the newest bar of any size at or before @Date wins.
                    GetLastPriceByInstrementID = "SELECT TOP(1) * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND Date<=@Date ORDER BY Date DESC";
                    // Newest bar of one bar size, with no date bound.
                    GetLastPriceByBarSize = "SELECT TOP(1) * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND BarSize=@BarSize ORDER BY Date DESC";
                    // Oldest bar of one bar size, the mirror of the query above.
                    GetFirstPriceByBarSize = "SELECT TOP(1) * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND BarSize=@BarSize ORDER BY Date ASC";
                }

            }
        }
    }
}
