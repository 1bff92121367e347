/*
 * Records which trading plan is assigned to an open trade, one row per open trade in
 * TradingPlans_X_OpenTradeID. Basic create, load, update, delete and list operations go through
 * EntityBase helpers with SQL from Metadata, and Fill maps the two ID columns onto private fields.
 * LoadByOpenTradeID enforces at most one row per trade. SetTradingPlanToPosition and
 * DeleteByOpenTradeID build on it to assign, reassign or clear the plan of a trade.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Reflection;
using System.Diagnostics;
using PriraTor.Database.Extensibility.Model;


namespace PriraTor.ObjectModel
{
  [DebuggerDisplay("Tag OpenTradeID={_OpenTradeID}, ID={_ID}")]
  [Obfuscation(Feature = "properties renaming")]
  public class TradingPlan_X_OpenTradeID : EntityBase
  {
    private long _OpenTradeID;
    private long _TradingPlanID;

    public long OpenTradeID => _OpenTradeID;

    public long TradingPlanID
    {
      get { return _TradingPlanID; }
      // Only code in this class can reassign the plan; SetTradingPlanToPosition does so before
      // calling Update.
      private set { _TradingPlanID = value; }
    }

    protected TradingPlan_X_OpenTradeID(long id)
        : base(id)
    {
    }

    public static TradingPlan_X_OpenTradeID Create(long openTradeID, long tradingPlanID)
    {
      return Load(
          CreateEntity(Metadata.CommandTexts.Insert, cmd => {
                                                              DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                                                              DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
                                                            }));
    }

    public static void Update(long id, long openTradeID, long tradingPlanID)
    {
      UpdateEntity(Metadata.CommandTexts.Update,
                   cmd =>
                   {
                     DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                     DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                     DALHelper.AddParam(cmd, Metadata.Columns.TradingPlanID, tradingPlanID);
                   });
    }

    public override void Update()
    {
      // Rewrites both columns from the fields, so a TradingPlanID changed through the private
      // setter is saved here.
      Update(ID, _OpenTradeID, _TradingPlanID);
    }

    public static TradingPlan_X_OpenTradeID Load(long id)
    {
      var loaded = new TradingPlan_X_OpenTradeID(id);
      return LoadEntity(Metadata.CommandTexts.Load,
                                  loaded,
                                  (entity, reader) => Fill(entity, reader))
        ? loaded : null;
    }

    private static void Fill(TradingPlan_X_OpenTradeID entity, DbDataReader reader)
    {
      entity._OpenTradeID = DALHelper.GetInt64(reader, Metadata.Columns.OpenTradeID);
      entity._TradingPlanID = DALHelper.GetInt64(reader, Metadata.Columns.TradingPlanID);
    }

    public override void Delete()
    {
      this.DeleteEntity(Metadata.CommandTexts.Delete);
    }

    public static TradingPlan_X_OpenTradeID[] GetAll()
    {
      return GetAll<TradingPlan_X_OpenTradeID>(Metadata.CommandTexts.GetAll,
                          (long id) => new TradingPlan_X_OpenTradeID(id),
                          (entity, reader) => Fill(entity, reader));
    }

    public static TradingPlan_X_OpenTradeID LoadByOpenTradeID(long openTradeID)
    {
      var all = GetByID<TradingPlan_X_OpenTradeID>(
        id: openTradeID,
        commandText: Metadata.CommandTexts.LoadByOpenTradeID,
        idParamName: Metadata.Columns.OpenTradeID,
        createIObject: p => new TradingPlan_X_OpenTradeID(p),
        init: (entity, reader) => Fill(entity, reader));
      
      // Zero rows means the trade has no plan, and one row is returned as-is. Two or more rows for
      // the same trade break the one-plan-per-trade rule and raise an exception instead of picking
      // one.
      if (all.Count() == 0) return null;

      if (all.Count() == 1) return all[0];

      throw new Exception("Db inconsistency");
    }
    
    /// <summary>
    /// The parameter value is bound to TradingPlanID, so this returns every trade link that points
    /// at the given plan.
    /// </summary>
    public static TradingPlan_X_OpenTradeID[] LoadByTradingPlanID(long openTradeID)
    {
      return GetByID<TradingPlan_X_OpenTradeID>(
        id: openTradeID,
        commandText: Metadata.CommandTexts.LoadByTradingPlanID,
        idParamName: Metadata.Columns.TradingPlanID,
        createIObject: p => new TradingPlan_X_OpenTradeID(p),
        init: (entity, reader) => Fill(entity, reader));
    }

    public static void DeleteByOpenTradeID(long openTradeID)
    {
      // Throws, like LoadByOpenTradeID, if the trade has more than one row; with no row it does
      // nothing.
      var e = LoadByOpenTradeID(openTradeID);
      e?.Delete();
    }

    public static void SetTradingPlanToPosition(long tradingPlanID, long openTradeID)
    {
      // Acts as an upsert: a trade without a row gets a new one, and a trade with a row has its
      // plan replaced in place, keeping the row's ID. Example: trade 7 linked to plan 2 and called
      // with plan 5 has that row updated to plan 5, rather than gaining a second row that
      // LoadByOpenTradeID would later reject.
      var e = LoadByOpenTradeID(openTradeID);
      if(e == null)
      {
        Create(openTradeID, tradingPlanID);
      }
      else
      {
        e.TradingPlanID = tradingPlanID;
        e.Update();
      }
    }

    protected static class Metadata
    {
      public static class Columns
      {
        public static readonly string OpenTradeID = "OpenTradeID";
        public static readonly string TradingPlanID = "TradingPlanID";
      }
      public static class CommandTexts
      {
        public static readonly string Load = "SELECT * FROM TradingPlans_X_OpenTradeID WHERE ID=@ID";
        public static readonly string Delete = "DELETE FROM TradingPlans_X_OpenTradeID WHERE ID=@ID";
        public static readonly string Update = "UPDATE TradingPlans_X_OpenTradeID SET OpenTradeID=@OpenTradeID, TradingPlanID=@TradingPlanID " +
          " WHERE ID=@ID";
        public static readonly string Insert = "INSERT INTO TradingPlans_X_OpenTradeID (OpenTradeID, TradingPlanID) VALUES (@OpenTradeID, @TradingPlanID)";
        public static readonly string GetAll = "SELECT * FROM TradingPlans_X_OpenTradeID";

        /// <summary>
        /// This query imposes no uniqueness; LoadByOpenTradeID checks the count of returned rows.
        /// </summary>
        public static readonly string LoadByOpenTradeID = "SELECT * FROM TradingPlans_X_OpenTradeID WHERE OpenTradeID=@OpenTradeID";
        public static readonly string LoadByTradingPlanID = "SELECT * FROM TradingPlans_X_OpenTradeID WHERE TradingPlanID=@TradingPlanID";
      }
    }
  }
}
