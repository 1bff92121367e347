/*
 * Persists named trading plans in the TradingPlans table and exposes each plan's line definitions.
 * Static Create, Load, LoadByKey, GetAll, Update and Delete each run one SQL text from Metadata
 * through EntityBase helpers. Fill copies the Name and Description columns from a reader into a
 * fresh instance. The property setters only change the in-memory copy, and nothing reaches the
 * database until the instance Update is called. Ensure combines the name lookup with an insert, so
 * callers get an existing plan or a new one.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using System.Diagnostics;
using PriraTor.Database.Extensibility.Model;


namespace PriraTor.ObjectModel
{
  [DebuggerDisplay("Tag Name={_Name}, ID={_ID}")]
  [Obfuscation(Feature = "properties renaming")]
  public class TradingPlan : EntityBase, ITradingPlan
  {
    private string _Name;
    private string _Description;

    public string Name
    {
      get { return _Name; }
      set { _Name = value; }
    }

    public string Description
    {
      get { return _Description; }
      set { _Description = value; }
    }

    /// <summary>
    /// Builds a new collection on every access. The collection holds only this plan and queries
    /// line definitions by its ID each time it is enumerated, so results reflect the table at that
    /// moment rather than a cached list.
    /// </summary>
    public IEnumerable<ITradingPlanLineDefinition> Lines => new TradingPlanLineDefinitionCollection(this);

    protected TradingPlan(long id)
        : base(id)
    {
    }

    public static ITradingPlan Create(string name, string description)
    {
      // The value returned by CreateEntity is passed to Load as the ID, so the caller gets the row
      // as re-read from the table; if Load finds no row the result is null.
      return Load(
          CreateEntity(Metadata.CommandTexts.Insert, cmd => {
                                                              DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                                                              DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                                                            }));
    }

    public static ITradingPlan Ensure(string name, string description)
    {
      // Looks up by Name first and inserts only when no plan has that name; the description
      // argument is ignored when a match exists.
      return LoadByKey(name) ?? Create(name, description);
    }


    private static ITradingPlan LoadByKey(string name)
    {
      return LoadSingleByParams<TradingPlan>(
        cmdText: Metadata.CommandTexts.LoadByKey,
        creator: id => new TradingPlan(id),
        init: (entity, reader) => Fill(entity, reader),
        pCreator: cmd => DALHelper.AddParam(cmd, Metadata.Columns.Name, name));
    }

    public static void Update(long id, string name, string description)
    {
      UpdateEntity(Metadata.CommandTexts.Update,
                   cmd =>
                   {
                     DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                     DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                     DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                   });
    }

    public override void Update()
    {
      // Writes back the current field values, including any changes made through the Name and
      // Description setters.
      Update(ID, _Name, _Description);
    }

    public static ITradingPlan Load(long id)
    {
      var loaded = new TradingPlan(id);
      // LoadEntity fills the pre-built instance in place, and its boolean result chooses between
      // returning that instance and null for an unknown ID.
      return LoadEntity(Metadata.CommandTexts.Load,
                                  loaded,
                                  (entity, reader) => Fill(entity, reader))
        ? loaded : null;
    }

    private static void Fill(TradingPlan entity, DbDataReader reader)
    {
      entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
      entity._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
    }

    public override void Delete()
    {
      this.DeleteEntity(Metadata.CommandTexts.Delete);
    }

    public static void Delete(long id)
    {
      DeleteEntity(Metadata.CommandTexts.Delete, id);
    }

    public static ITradingPlan[] GetAll()
    {
      var r = GetAll<TradingPlan>(Metadata.CommandTexts.GetAll,
                          (long id) => new TradingPlan(id),
                          (entity, reader) => Fill(entity, reader));
      return r;
    }

    public override string ToString()
    {
      return _Name;
    }

    protected static class Metadata
    {
      public static class Columns
      {
        /// <summary>
        /// These strings serve both as reader column names in Fill and as parameter names matching
        /// the @-placeholders in CommandTexts, so a rename must change both places.
        /// </summary>
        public static readonly string Name = "Name";
        public static readonly string Description = "Description";
      }
      public static class CommandTexts
      {
        public static readonly string Load = "SELECT * FROM TradingPlans WHERE ID=@ID";
        public static readonly string Delete = "DELETE FROM TradingPlans WHERE ID=@ID";
        public static readonly string Update = "UPDATE TradingPlans SET Name=@Name, Description=@Description " +
          " WHERE ID=@ID";
        public static readonly string Insert = "INSERT INTO TradingPlans (Name, Description) VALUES (@Name, @Description)";
        public static readonly string GetAll = "SELECT * FROM TradingPlans";
        public static readonly string LoadByKey = "SELECT * FROM TradingPlans WHERE Name=@Name";
      }
    }
  }
}
