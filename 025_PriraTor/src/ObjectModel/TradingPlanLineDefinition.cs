/*
 * Persists line definitions of a trading plan: a description, a Completeness integer, the owning
 * plan's ID and an OrderID for sequencing. Create, Load, Update and Delete go through EntityBase
 * helpers with SQL from Metadata, and Fill copies the four columns from a reader into the private
 * fields. LoadByTradingPlan returns all definitions of one plan and is what the plan's line
 * collection enumerates. GetHighestOrderID queries the largest OrderID within a plan and returns
 * -1 when the plan has none.
 */
using System;
using System.Data.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
  public class TradingPlanLineDefinition : EntityBase, ITradingPlanLineDefinition
  {
    private string _Description;
    private int _Completeness;
    private long _TradingPlanID;
    private int _OrderID;

    public string Description
    {
      get => _Description;
      set => _Description = value;
    }

    public int Completeness
    {
      get => _Completeness;
      set => _Completeness = value;
    }

    /// <summary>
    /// Read-only after loading: the owning plan is fixed by Create, and the instance Update writes
    /// back the loaded value unchanged.
    /// </summary>
    public long TradingPlanID => _TradingPlanID;

    public int OrderID
    {
      get => _OrderID;
      set => _OrderID = value;
    }

    public override string ToString()
    {
      return Description;
    }

    protected TradingPlanLineDefinition(long id)
        : base(id)
    {
    }

    public static TradingPlanLineDefinition Create(string description, int completeness, long tradingPlanID, int orderID)
    {
      // Reloads by the value CreateEntity returns, so the result reflects what the table stored;
      // it is null if no row is found.
      return Load(
          CreateEntity(Metadata.CommandTexts.Insert, cmd => {
                                                              DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                                                              DALHelper.AddParam(cmd, Metadata.Columns.Completeness, completeness);
                                                              DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
                                                              DALHelper.AddParam(cmd, Metadata.Columns.OrderID, orderID);
                                                            }));
    }

    public static void Update(long id, string description, int completeness, long tradingPlanID, int orderID)
    {
      UpdateEntity(Metadata.CommandTexts.Update,
                   cmd =>
                   {
                     DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                     DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                     DALHelper.AddParam(cmd, Metadata.Columns.Completeness, completeness);
                     DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
                     DALHelper.AddParam(cmd, Metadata.Columns.OrderID, orderID);
                   });
    }

    public override void Update()
    {
      // Sends the in-memory values, so edits to Description, Completeness and OrderID made through
      // the setters are persisted here, together with the unchanged TradingPlanID.
      Update(ID, _Description, _Completeness, _TradingPlanID, _OrderID);
    }

    public static TradingPlanLineDefinition Load(long id)
    {
      var loaded = new TradingPlanLineDefinition(id);
      return LoadEntity(Metadata.CommandTexts.Load,
                                  loaded,
                                  (entity, reader) => Fill(entity, reader))
        ? loaded : null;
    }

    public static TradingPlanLineDefinition[] LoadByTradingPlan(long tradingPlanID)
    {
      // Binds tradingPlanID to the TradingPlanID parameter and builds one entity per matching row.
      // The query has no ORDER BY, so rows come back in whatever order the database returns.
      return GetByID<TradingPlanLineDefinition>(
        id: tradingPlanID,
        commandText: Metadata.CommandTexts.LoadByTradingPlanID,
        idParamName: Metadata.Columns.TradingPlanID,
        createIObject: id => new TradingPlanLineDefinition(id),
        init: (entity, reader) => Fill(entity, reader));
    }

    public static int GetHighestOrderID(long tradingPlanID)
    {
      var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.GetMaxOrderID);
      DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
      var r = DALHelper.ExecuteScalar(cmd);
      // MAX over zero matching rows yields SQL NULL, which arrives as DBNull.Value; the null check
      // also covers a provider returning no value. Example: OrderIDs 0, 1 and 4 give 4, and a plan
      // with no lines gives -1.
      if (r != null && r != DBNull.Value)
      {
        // The unboxing cast succeeds only if the provider returns the scalar as an Int32.
        return (int)r;
      }
      else
      {
        return -1;
      }
    }

    private static void Fill(TradingPlanLineDefinition entity, DbDataReader reader)
    {
      entity._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
      // Completeness and OrderID are read as 32-bit values to match the int fields, while
      // TradingPlanID is read as 64-bit.
      entity._Completeness = DALHelper.GetInt32(reader, Metadata.Columns.Completeness);
      entity._TradingPlanID = DALHelper.GetInt64(reader, Metadata.Columns.TradingPlanID);
      entity._OrderID = DALHelper.GetInt32(reader, Metadata.Columns.OrderID);
    }

    public static void Delete(long id)
    {
      DeleteEntity(Metadata.CommandTexts.Delete, id);
    }

    public override void Delete()
    {
      this.DeleteEntity(Metadata.CommandTexts.Delete);
    }


    protected static class Metadata
    {
      public static class Columns
      {
        public static readonly string Description = "Description";
        public static readonly string Completeness = "Completeness";
        public static readonly string TradingPlanID = "TradingPlanID";
        public static readonly string OrderID = "OrderID";
      }
      public static class CommandTexts
      {
        public static readonly string Load = "SELECT * FROM TradingPlanLineDefinitions WHERE ID=@ID";
        public static readonly string Delete = "DELETE FROM TradingPlanLineDefinitions WHERE ID=@ID";
        public static readonly string Update = "UPDATE TradingPlanLineDefinitions SET Description=@Description, Completeness=@Completeness, TradingPlanID=@TradingPlanID, OrderID=@OrderID WHERE ID=@ID";
        public static readonly string Insert = "INSERT INTO TradingPlanLineDefinitions (Description, Completeness, TradingPlanID, OrderID) VALUES (@Description, @Completeness, @TradingPlanID, @OrderID)";
        public static readonly string GetAll = "SELECT * FROM TradingPlanLineDefinitions";
        public static readonly string LoadByTradingPlanID = "SELECT * FROM TradingPlanLineDefinitions WHERE TradingPlanID=@TradingPlanID";
        /// <summary>
        /// Scoped to one plan, so OrderID values are compared only among that plan's definitions.
        /// </summary>
        public static readonly string GetMaxOrderID = "SELECT MAX(OrderID) FROM TradingPlanLineDefinitions WHERE TradingPlanID=@TradingPlanID";
      }
    }
  }
}
