/*
 * Persists rows of TradingPlanLines, each linking an open trade to one line definition with a
 * FulFilled flag. Rows are created, reloaded, updated and deleted through EntityBase helpers using
 * the SQL texts in Metadata, and Fill maps reader columns onto the private fields. SetConnection
 * and RemoveConnection work on the pair of open-trade ID and line-definition ID: the first inserts
 * a fulfilled row, and the second finds a row for the pair and deletes it. All properties are
 * read-only, so the instance Update rewrites the values as they were loaded.
 */
using System.Data.Common;
using PriraTor.Database.Extensibility.Model;


namespace PriraTor.ObjectModel
{
  public class TradingPlanLine : EntityBase, ITradingPlanLine
  {
    private long _OpenTradeID;
    private long _TradingPlanDefinitionID;
    private bool _FulFilled;

    public long OpenTradeID => _OpenTradeID;

    public long TradingPlanLineDefinitionID => _TradingPlanDefinitionID;

    public bool FulFilled => _FulFilled;

    protected TradingPlanLine(long id)
        : base(id)
    {
    }

    public static TradingPlanLine Create(long openTradeId, long tradingPlanDefinitionID, bool completed)
    {
      // The value returned by CreateEntity is used as the ID to reload, so the caller sees the
      // stored row, or null if it cannot be read back.
      return Load(
          CreateEntity(Metadata.CommandTexts.Insert, cmd => {
                                                              DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeId);
                                                              DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanLineDefinitionID, tradingPlanDefinitionID);
                                                              DALHelper.AddParam(cmd, Metadata.Columns.FulFilled, completed);
                                                            }));
    }

    private static void Fill(TradingPlanLine entity, DbDataReader reader)
    {
      entity._OpenTradeID = DALHelper.GetInt64(reader, Metadata.Columns.OpenTradeID);
      entity._TradingPlanDefinitionID = DALHelper.GetInt64(reader, Metadata.Columns.TradingPlanLineDefinitionID);
      entity._FulFilled = DALHelper.GetBoolean(reader, Metadata.Columns.FulFilled);
    }

    public static void Update(long id, long openTradeId, long tradingPlanDefinitionID, bool completed)
    {
      UpdateEntity(Metadata.CommandTexts.Update,
                   cmd =>
                   {
                     DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                     DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeId);
                     DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanLineDefinitionID, tradingPlanDefinitionID);
                     DALHelper.AddParam(cmd, Metadata.Columns.FulFilled, completed);
                   });
    }

    public override void Update()
    {
      // Because the properties have no setters, this rewrites the row with the values last read by
      // Fill.
      Update(ID, OpenTradeID, TradingPlanLineDefinitionID, FulFilled);
    }

    public static TradingPlanLine Load(long id)
    {
      var loaded = new TradingPlanLine(id);
      return LoadEntity(Metadata.CommandTexts.Load,
                                  loaded,
                                  (entity, reader) => Fill(entity, reader))
        ? loaded : null;
    }

    public static TradingPlanLine[] LoadByOpenTradeID(long openTradeID)
    {
      // Returns every line recorded for the open trade, one entity per matching row, with
      // OpenTradeID bound as the query parameter.
      return GetByID<TradingPlanLine>(
        id: openTradeID,
        commandText: Metadata.CommandTexts.LoadByOpenTradeID,
        idParamName: Metadata.Columns.OpenTradeID,
        createIObject: p => new TradingPlanLine(p),
        init: (entity, reader) => Fill(entity, reader));
    }

    public static void SetConnection(long openTradeID, long lineDefinitionID)
    {
      // Inserts a new row with FulFilled set to true on every call. No check is made for an
      // existing row with the same pair, and the created entity is discarded.
      TradingPlanLine.Create(openTradeID, lineDefinitionID, true);
    }

    public static void RemoveConnection(long openTradeID, long lineDefinitionID)
    {
      // When no row matches the pair, e is null and the call does nothing.
      var e = LoadByOpenTradeIDandLineDefinitionID(openTradeID, lineDefinitionID);
      e?.Delete();
    }

    private static TradingPlanLine LoadByOpenTradeIDandLineDefinitionID(long openTradeID, long lineDefinitionID)
    {
      var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.LoadByOpenTradeIDAndLineDefinitionID);
      DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
      DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanLineDefinitionID, lineDefinitionID);

      using (var reader = DALHelper.ExecuteReader(cmd))
      {
        // The loop body returns on the first row, so at most one entity is built even if several
        // rows match. The using block still disposes the reader on that early return, and an empty
        // result falls through to null.
        while (reader.Read())
        {
          // The ID comes from the base class's ID column of the same row, before Fill reads the
          // remaining columns.
          var e = new TradingPlanLine(DALHelper.GetInt64(reader, EntityBase.Metadata.Columns.ID));
          Fill(e, reader);
          return e;
        }
        return null;
      }
    }


    public override void Delete()
    {
      this.DeleteEntity(Metadata.CommandTexts.Delete);
    }


    protected static class Metadata
    {
      public static class Columns
      {
        /// <summary>
        /// Shared as reader column names in Fill and as parameter names for the @-placeholders
        /// below.
        /// </summary>
        public static readonly string OpenTradeID = "OpenTradeID";
        public static readonly string TradingPlanLineDefinitionID = "TradingPlanLineDefinitionID";
        public static readonly string FulFilled = "FulFilled";
      }
      public static class CommandTexts
      {
        public static readonly string Load = "SELECT * FROM TradingPlanLines WHERE ID=@ID";
        public static readonly string Delete = "DELETE FROM TradingPlanLines WHERE ID=@ID";
        public static readonly string Update = "UPDATE TradingPlanLines SET OpenTradeID=@OpenTradeID, TradingPlanLineDefinitionID=@TradingPlanLineDefinitionID, FulFilled=@FulFilled WHERE ID=@ID";
        public static readonly string Insert = "INSERT INTO TradingPlanLines (OpenTradeID, TradingPlanLineDefinitionID, FulFilled) VALUES (@OpenTradeID, @TradingPlanLineDefinitionID, @FulFilled)";
        public static readonly string GetAll = "SELECT * FROM TradingPlanLines";

        public static readonly string LoadByOpenTradeID = "SELECT * FROM TradingPlanLines WHERE OpenTradeID=@OpenTradeID";

        public static readonly string LoadByOpenTradeIDAndLineDefinitionID = "SELECT * FROM TradingPlanLines WHERE OpenTradeID=@OpenTradeID AND TradingPlanLineDefinitionID=@TradingPlanLineDefinitionID";
      }
    }
  }
}
