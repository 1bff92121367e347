/*
 * Maps rows of the PriceHistory table to PriceHistory objects, one price bar per row, identified
 * by instrument, date and bar size. Static methods build parameterized SQL from the Metadata
 * strings and pass it to EntityBase and DALHelper helpers, and every read path shares Fill to copy
 * columns into the private fields. Create inserts a single row and then reads it back by ID. The
 * CreateBulk overloads write many rows straight into the table through one reused record. Queries
 * select by instrument, with optional date range and bar-size filters, and order by date; the
 * instance Update writes every persisted field back by row ID.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Diagnostics;

using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
  [DebuggerDisplay("PriceHistory Date={_Date}, ID={_ID}")]
  [Obfuscation(Feature = "properties renaming")]
  public class PriceHistory : EntityBase, IDbPriceHistory
  {
    protected static class Metadata
    {
      public static class Columns
      {
        public static readonly String Date = "Date";
        public static readonly String Min = "Min";
        public static readonly String Max = "Max";
        public static readonly String Open = "Open";
        public static readonly String Close = "Close";
        public static readonly String BarSize = "BarSize";
        public static readonly String Volume = "Volume";

        public static readonly String InstrumentID = "InstrumentID";
        public static readonly String StartDate = "StartDate";
        public static readonly String EndDate = "EndDate";
      }

      /// <summary>
      /// Open and Close are bracketed in these SQL texts because both are T-SQL keywords.
      /// </summary>
      public static class CommandTexts
      {
        public static readonly String Load = "SELECT * FROM PriceHistory WHERE ID=@ID";
        /// <summary>
        /// LoadByKey and UpdateByKey identify a bar by instrument, date and bar size instead of by
        /// row ID.
        /// </summary>
        public static readonly String LoadByKey = "SELECT * FROM PriceHistory WHERE Date=@Date AND BarSize=@BarSize AND InstrumentID=@InstrumentID";
        
        public static readonly String Delete = "DELETE FROM PriceHistory WHERE ID=@ID";
        public static readonly String DeleteByInstrumentID = "DELETE FROM PriceHistory WHERE InstrumentID=@InstrumentID";
        /// <summary>
        /// Removes an instrument's bars from the given date onward, with that date included.
        /// </summary>
        public static readonly String DeleteByInstrumentIDFrom = "DELETE FROM PriceHistory WHERE Date >= @Date AND InstrumentID=@InstrumentID";
        
        public static readonly String Update = "UPDATE PriceHistory SET [Open]=@Open, [Close]=@Close, Min=@Min, Max=@Max, Volume=@Volume, Date=@Date, BarSize=@BarSize, InstrumentID=@InstrumentID WHERE ID=@ID";
        public static readonly String UpdateByKey = "UPDATE PriceHistory SET [Open]=@Open, [Close]=@Close, Min=@Min, Max=@Max, Volume=@Volume WHERE Date=@Date AND BarSize=@BarSize AND InstrumentID=@InstrumentID";

        public static readonly String Insert = "INSERT INTO PriceHistory (Date, InstrumentID, [Open], [Close], Min, Max, BarSize, Volume) VALUES (@Date, @InstrumentID, @Open, @Close, @Min, @Max, @BarSize, @Volume)";

        public static readonly String GetAll = "SELECT * FROM PriceHistory";
    
        public static readonly String GetByInstrumentID = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID ORDER BY Date";
        /// <summary>
        /// The stored BarSize is compared against '0' and '6'. The date-range daily query keeps
        /// exactly those rows and the intraday query excludes exactly them, so within one range the
        /// two results together cover every bar.
        /// </summary>
        public static readonly String GetByInstrumentIDDailyBarsOnly = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND (BarSize='0' OR BarSize='6') ORDER BY Date";
        public static readonly String GetByInstrumentIDByBars = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND BarSize=@BarSize ORDER BY Date";
        public static readonly String GetByInstrumentIDOnDateRange = "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND Date >= @StartDate AND Date <= @EndDate ORDER BY Date";
        public static readonly String GetByInstrumentIDOnDateRangeDailyBarsOnly =
          "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND Date>=@StartDate AND" +
          " Date<=@EndDate AND (BarSize='0' OR BarSize='6') ORDER BY Date";
        public static readonly String GetByInstrumentIDOnDateRangeIntradayBarsOnly =
          "SELECT * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND Date>=@StartDate AND" +
          " Date<=@EndDate AND BarSize!='0' AND BarSize!='6' ORDER BY Date";

        public static readonly String GetLastPriceByInstrementID = "SELECT TOP(1) * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND Date<=@Date ORDER BY Date DESC";
        /// <summary>
        /// These two take the newest and the oldest bar of one bar size, with no date bound.
        /// </summary>
        public static readonly String GetLastPriceByBarSize = "SELECT TOP(1) * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND BarSize=@BarSize ORDER BY Date DESC";
        public static readonly String GetFirstPriceByBarSize = "SELECT TOP(1) * FROM PriceHistory WHERE InstrumentID=@InstrumentID AND BarSize=@BarSize ORDER BY Date ASC";
      }
    }

    private Int64 _InstrumentID;
    private DateTime _Date;
    private BarSize _BarSize;
    private Decimal? _Open;
    private Decimal? _Close;
    private Decimal? _Min;
    private Decimal? _Max;
    private Decimal? _Volume;
    /// <summary>
    /// LastElement is neither read by Fill nor written by Update, so its value exists only in
    /// memory.
    /// </summary>
    private Boolean _LastElement;

    public DateTime Date
    {
      get { return _Date; }
      set { }
    }

    public Decimal? Open
    {
      get { return _Open; }
      set { _Open = value; }
    }

    public Decimal? Close
    {
      get { return _Close; }
      set { _Close = value; }
    }

    /// <summary>
    /// High and Low are read-only aliases of Max and Min, so a change made through Max or Min shows
    /// up here too.
    /// </summary>
    public Decimal? High
    {
      get { return this.Max; }
    }

    public Decimal? Low
    {
      get { return this.Min; }
    }

    public Decimal? Min
    {
      get { return _Min; }
      set { _Min = value; }
    }

    public Decimal? Max
    {
      get { return _Max; }
      set { _Max = value; }
    }

    public Decimal? Volume
    {
      get { return _Volume; }
      set { _Volume = value; }
    }

    public BarSize BarSize
    {
      get { return _BarSize; }
      set { _BarSize = value; }
    }

    public Int64 InstrumentID
    {
      get { return _InstrumentID; }
      set { _InstrumentID = value; }
    }

    public Boolean LastElement
    {
      get { return _LastElement; }
      set { _LastElement = value; }
    }

    public DataSource Source
    {
      get { return default(DataSource); }
      set { }
    }

    protected PriceHistory(Int64 id) : base(id) { }

    /// <summary>
    /// Streams bars directly into the table and stamps every row with the given instrumentID,
    /// ignoring each item's own InstrumentID.
    /// </summary>
    public static void CreateBulk(long instrumentID, IEnumerable<PriceHistory> source)
    {
      DALHelper.CreateTableDirect("PriceHistory", set =>
      {
        // A single record is reused for every item, and each ordinal is overwritten before Insert.
        // Any field left unset would therefore carry the previous item's value into the next row.
        // Ordinal 0 is never set here.
        var record = set.CreateRecord();
        var count = record.FieldCount;
        foreach (var item in source)
        {
          //Ordinal(1) = Open
          record.SetValue(1, item.Open);
          //Ordinal(2) = Close
          record.SetValue(2, item.Close);
          //Ordinal(3) = Min
          record.SetValue(3, item.Min);
          //Ordinal(4) = Max
          record.SetValue(4, item.Max);
          //Ordinal(5) = InstrumentID
          record.SetValue(5, instrumentID);
          //Ordinal(6) = Date
          record.SetValue(6, item.Date);
          //Ordinal(7) = BarSize
          record.SetValue(7, item.BarSize);
          //Ordinal(8) = Volume
          record.SetValue(8, item.Volume);
          set.Insert(record);
        }
      });
    }

    /// <summary>
    /// Works like the overload above, except that each row takes its instrument ID from the item
    /// itself.
    /// </summary>
    public static void CreateBulk(IEnumerable<IPriceHistory> source)
    {
      DALHelper.CreateTableDirect("PriceHistory", set =>
      {
        var record = set.CreateRecord();
        var count = record.FieldCount;
        foreach (var item in source)
        {
          //Ordinal(1) = Open
          record.SetValue(1, item.Open);
          //Ordinal(2) = Close
          record.SetValue(2, item.Close);
          //Ordinal(3) = Min
          record.SetValue(3, item.Min);
          //Ordinal(4) = Max
          record.SetValue(4, item.Max);
          //Ordinal(5) = InstrumentID
          record.SetValue(5, item.InstrumentID);
          //Ordinal(6) = Date
          record.SetValue(6, item.Date);
          //Ordinal(7) = BarSize
          record.SetValue(7, item.BarSize);
          //Ordinal(8) = Volume
          record.SetValue(8, item.Volume);
          set.Insert(record);
        }
      });
    }

    /// <summary>
    /// Delegates to the ID overload using the owner's ID.
    /// </summary>
    public static IDbPriceHistory Create(Instrument owner, DateTime date, Decimal? open, Decimal? close,
      Decimal? min, Decimal? max, BarSize barSize, Decimal? volume)
    {
      return PriceHistory.Create(owner.ID, date, open, close, min, max, barSize, volume);
    }

    /// <summary>
    /// Inserts one bar, passing open, close, min, max and volume as nullable parameters. It then
    /// re-reads the row by the new ID, so the result reflects what the database stored, and it is
    /// null if that row cannot be loaded.
    /// </summary>
    public static IDbPriceHistory Create(Int64 instrumentID, DateTime date, Decimal? open, Decimal? close,
      Decimal? min, Decimal? max, BarSize barSize, Decimal? volume)
    {
      var id = EntityBase.CreateEntity(Metadata.CommandTexts.Insert, delegate(DbCommand cmd)
      {
        DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Open, open);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Close, close);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Min, min);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Max, max);
        DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (Int32)barSize);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Volume, volume);
        DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
      });
      return PriceHistory.Load(id);
    }

    /// <summary>
    /// Rewrites every column of the row with this ID, including the instrument, date and bar size
    /// that otherwise identify the bar.
    /// </summary>
    public static void Update(Int64 id, Int64 instrumentID, DateTime date, BarSize size, Decimal? open,
      Decimal? close, Decimal? min, Decimal? max, Decimal? volume)
    {
      EntityBase.UpdateEntity(Metadata.CommandTexts.Update, delegate(DbCommand cmd)
      {
        DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
        DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
        DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
        DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (Int32)size);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Open, open);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Close, close);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Min, min);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Max, max);
        DALHelper.AddNullableParam(cmd, Metadata.Columns.Volume, volume);
      });
    }

    /// <summary>
    /// Passes the in-memory fields back to the static Update. LastElement is not part of the row.
    /// </summary>
    public override void Update()
    {
      PriceHistory.Update(this.ID, _InstrumentID, _Date, _BarSize, _Open, _Close, _Min, _Max, _Volume);
    }

    /// <summary>
    /// Private loader used after an insert. It returns null when no row has the ID, and Fill
    /// populates the entity otherwise.
    /// </summary>
    private static PriceHistory Load(Int64 id)
    {
      PriceHistory theEntity = new PriceHistory(id);
      return EntityBase.LoadEntity<PriceHistory>(Metadata.CommandTexts.Load, theEntity, delegate(PriceHistory entity, DbDataReader reader)
      {
        Fill(entity, reader);
      }) ? theEntity : null;
    }

    /// <summary>
    /// DeleteByID removes one bar by its row ID. The static Delete below takes an instrument ID
    /// instead and removes every bar of that instrument.
    /// </summary>
    public static void DeleteByID(Int64 id)
    {
      EntityBase.DeleteEntity(Metadata.CommandTexts.Delete, id);
    }

    public override void Delete()
    {
      this.DeleteEntity(Metadata.CommandTexts.Delete);
    }

    public static void Delete(Int64 instrumentID)
    {
      DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByInstrumentID);
      DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
      DALHelper.ExecuteNonQuery(cmd);
    }

    /// <summary>
    /// Returns all bars of the instrument, of every bar size, in date order.
    /// </summary>
    public static IDbPriceHistory[] GetByInstrumentID(Int64 instrumentID)
    {
      var result = EntityBase.GetByID<PriceHistory>(instrumentID, Metadata.CommandTexts.GetByInstrumentID, Metadata.Columns.InstrumentID, p => new PriceHistory(p), Fill);
      return result;
    }

    public static IDbPriceHistory[] GetByInstrumentIDAndBarSize(Int64 instrumentID, BarSize barSize)
    {
      var result = EntityBase.LoadMultipleByParams<PriceHistory>(Metadata.CommandTexts.GetByInstrumentIDByBars, id => new PriceHistory(id), Fill,
        delegate(DbCommand cmd)
        {
          DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
          DALHelper.AddParam(cmd, Metadata.Columns.BarSize, (Int32)barSize);
        });
      return result;
    }

    public static PriceHistory[] GetByInstrumentIDDailyBarsOnly(Int64 instrumentID)
    {
      return EntityBase.GetByID<PriceHistory>(instrumentID,
        Metadata.CommandTexts.GetByInstrumentIDDailyBarsOnly, Metadata.Columns.InstrumentID, p => new PriceHistory(p), Fill);
    }

    /// <summary>
    /// Uses the local current time as the upper date bound.
    /// </summary>
    public static IDbPriceHistory GetLastPrice(Int64 instrumentID)
    {
      return GetLastPrice(instrumentID, DateTime.Now);
    }

    public static IDbPriceHistory GetLastPrice(Int64 instrumentID, DateTime date)
    {
      DateTime dt = date;
      // When EntityBase.IsDateTimeOk rejects the date, a fixed early date replaces it, so only
      // bars on or before that date can match.
      if (!EntityBase.IsDateTimeOk(date))
      {
        dt = new DateTime(1753, 1, 2);
      }

      // Expects at most one row, since the query uses TOP(1) and returns the bar with the greatest
      // date not later than dt.
      var result = EntityBase.LoadSingleByParams<PriceHistory>(Metadata.CommandTexts.GetLastPriceByInstrementID, id => new PriceHistory(id), Fill,
        delegate(DbCommand cmd)
        {
          DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
          DALHelper.AddParam(cmd, Metadata.Columns.Date, dt);
        });
      return result;
    }

    /// <summary>
    /// Both bounds are inclusive, so a bar dated exactly at startDate or endDate is returned.
    /// </summary>
    public static IDbPriceHistory[] GetByInstrumentIDOnDateRange(Int64 instrumentID, DateTime startDate, DateTime endDate)
    {
      var result = EntityBase.LoadMultipleByParams<PriceHistory>(Metadata.CommandTexts.GetByInstrumentIDOnDateRange, id => new PriceHistory(id), Fill,
        delegate(DbCommand cmd)
        {
          DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
          DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
          DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
        });
      return result;
    }

    /// <summary>
    /// Covers the same inclusive range as above, restricted to rows whose BarSize is '0' or '6'.
    /// The intraday variant below returns all remaining rows.
    /// </summary>
    public static IDbPriceHistory[] GetByInstrumentIDOnDateRangeDailyOnly(Int64 instrumentID, DateTime startDate, DateTime endDate)
    {
      var result = EntityBase.LoadMultipleByParams<PriceHistory>(
        Metadata.CommandTexts.GetByInstrumentIDOnDateRangeDailyBarsOnly,
        id => new PriceHistory(id), Fill,
        delegate(DbCommand cmd)
        {
          DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
          DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
          DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
        });
      return result;
    }

    /// <summary>
    /// Returns the complement of the daily-only query over the same range, meaning every bar whose
    /// BarSize is neither '0' nor '6'.
    /// </summary>
    public static IDbPriceHistory[] GetByInstrumentIDOnDateRangeIntradayOnly(Int64 instrumentID, DateTime startDate, DateTime endDate)
    {
      var result = EntityBase.LoadMultipleByParams<PriceHistory>(
        Metadata.CommandTexts.GetByInstrumentIDOnDateRangeIntradayBarsOnly,
        id => new PriceHistory(id), Fill,
        delegate(DbCommand cmd)
        {
          DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
          DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
          DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
        });
      return result;
    }

    /// <summary>
    /// Loads the entire table, across every instrument and bar size, with no ORDER BY.
    /// </summary>
    public static PriceHistory[] GetAll()
    {
      return EntityBase.GetAll<PriceHistory>(Metadata.CommandTexts.GetAll, p => new PriceHistory(p), Fill);
    }

    /// <summary>
    /// Row mapper shared by every read path. Nullable price and volume columns map to null, and
    /// BarSize is cast from its stored integer without a range check.
    /// </summary>
    private static void Fill(PriceHistory entity, DbDataReader reader)
    {
      entity._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
      entity._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
      entity._Open = DALHelper.GetNullableDecimal(reader, Metadata.Columns.Open);
      entity._Close = DALHelper.GetNullableDecimal(reader, Metadata.Columns.Close);
      entity._Min = DALHelper.GetNullableDecimal(reader, Metadata.Columns.Min);
      entity._Max = DALHelper.GetNullableDecimal(reader, Metadata.Columns.Max);
      entity._BarSize = (BarSize)DALHelper.GetInt32(reader, Metadata.Columns.BarSize);
      entity._Volume = DALHelper.GetNullableDecimal(reader, Metadata.Columns.Volume);
    }
  }
}
