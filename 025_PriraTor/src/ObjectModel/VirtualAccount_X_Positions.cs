/*
 * Links an OpenTradeID to an AccountID with a decimal Percentage, one row of
 * VirtualAccount_X_Positions per link. Writes use the static Create and Update with parameters
 * named after Metadata.Columns. Load, GetAll, LoadByOpenTradeID and LoadByAccountID all pass rows
 * to Fill. The public methods return IVirtualAccount_X_Positions, and Create returns the row
 * reloaded by its new ID.
 */
using System.Data.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
  [System.Diagnostics.DebuggerDisplay("Tag OpenTradeID={_OpenTradeID}, ID={_ID}")]
  [System.Reflection.Obfuscation(Feature = "properties renaming")]
  public class VirtualAccount_X_Positions : EntityBase, IVirtualAccount_X_Positions
  {
    /// <summary>
    /// Set only by Fill; with no setter, the instance Update writes the loaded value back.
    /// </summary>
    private long _OpenTradeID;
    private long _AccountID;
    /// <summary>
    /// Read and written as given; this class applies no range to it.
    /// </summary>
    private decimal _Percentage;

    public long OpenTradeID
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get { return _OpenTradeID; }
    }

    public long AccountID
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get { return _AccountID; }
      private set { _AccountID = value; }
    }

    public decimal Percentage
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get { return _Percentage; }
      [System.Diagnostics.DebuggerStepThrough()]
      set { _Percentage = value; }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    protected VirtualAccount_X_Positions(long id) : base(id)
    {

    }

    /// <summary>
    /// Inserts, then reloads by the ID CreateEntity returns, so the result reflects stored values,
    /// or is null if that reload finds no row.
    /// </summary>
    public static IVirtualAccount_X_Positions Create(long openTradeID, long accountID, decimal percentage)
    {
      return Load(CreateEntity(Metadata.CommandTexts.Insert, cmd =>
      {
        DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
        DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
        DALHelper.AddParam(cmd, Metadata.Columns.Percentage, percentage);
      }));
    }

    /// <summary>
    /// Rewrites all three columns of row id; callers must pass the current values for the columns
    /// they keep.
    /// </summary>
    public static void Update(long id, long openTradeID, long accountID, decimal percentage)
    {
      UpdateEntity(Metadata.CommandTexts.Update, cmd =>
      {
        DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
        DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
        DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
        DALHelper.AddParam(cmd, Metadata.Columns.Percentage, percentage);
      });
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public override void Update()
    {
      Update(ID, _OpenTradeID, _AccountID, _Percentage);
    }

    public static IVirtualAccount_X_Positions Load(long id)
    {
      var item = new VirtualAccount_X_Positions(id);

      bool valid = LoadEntity<VirtualAccount_X_Positions>(Metadata.CommandTexts.Load, item, (VirtualAccount_X_Positions entity, DbDataReader reader) =>
      {
        Fill(entity, reader);
      });

      // Null when LoadEntity finds no row with this ID.
      return valid ? item : null;
    }

    /// <summary>
    /// Shared row reader for every load path; it sets the fields directly, bypassing the property
    /// setters.
    /// </summary>
    static void Fill(VirtualAccount_X_Positions entity, DbDataReader reader)
    {
      entity._OpenTradeID = DALHelper.GetInt64(reader, Metadata.Columns.OpenTradeID);
      entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
      entity._Percentage = DALHelper.GetDecimal(reader, Metadata.Columns.Percentage);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public override void Delete()
    {
      DeleteEntity(Metadata.CommandTexts.Delete);
    }

    /// <summary>
    /// Deletes by the given ID without loading the row, while the instance Delete uses this
    /// object's own ID.
    /// </summary>
    public static void Delete(long id)
    {
      DeleteEntity(Metadata.CommandTexts.Delete, id);
    }

    public static IVirtualAccount_X_Positions[] GetAll()
    {
      var entities = GetAll<VirtualAccount_X_Positions>(Metadata.CommandTexts.GetAll, (id) => new VirtualAccount_X_Positions(id), Fill);

      return entities;
    }

    /// <summary>
    /// Returns every link row for the trade: a trade linked to two accounts at 60 and 40 yields two
    /// entries.
    /// </summary>
    public static IVirtualAccount_X_Positions[] LoadByOpenTradeID(long openTradeID)
    {
      var entities = GetByID<VirtualAccount_X_Positions>(openTradeID, Metadata.CommandTexts.LoadByOpenTradeID, Metadata.Columns.OpenTradeID,
                                           (p) => new VirtualAccount_X_Positions(p), Fill);
      return entities;
    }

    /// <summary>
    /// Same shape as LoadByOpenTradeID but keyed on AccountID, with that column name as the
    /// parameter name.
    /// </summary>
    public static IVirtualAccount_X_Positions[] LoadByAccountID(long accountID)
    {
      var entities = GetByID<VirtualAccount_X_Positions>(accountID, Metadata.CommandTexts.LoadByAccountID, Metadata.Columns.AccountID,
                                           (p) => new VirtualAccount_X_Positions(p), Fill);
      return entities;
    }

    public static void DeleteByOpenTradeID(long openTradeID)
    {
    }

    /// <summary>
    /// nameof yields the bare identifier, such as "AccountID", which serves both as a reader column
    /// key and as the name for the matching @-placeholder below.
    /// </summary>
    protected static class Metadata
    {
      public static class Columns
      {
        public static readonly string OpenTradeID = nameof(OpenTradeID);
        public static readonly string AccountID = nameof(AccountID);
        public static readonly string Percentage = nameof(Percentage);
      }

      public static class CommandTexts
      {
        public static readonly string Load = "SELECT * FROM VirtualAccount_X_Positions WHERE ID=@ID";

        public static readonly string Delete = "DELETE FROM VirtualAccount_X_Positions WHERE ID=@ID";
        /// <summary>
        /// The static Update binds ID as its own parameter, using the base class column name.
        /// </summary>
        public static readonly string Update = "UPDATE VirtualAccount_X_Positions SET OpenTradeID=@OpenTradeID, AccountID=@AccountID, Percentage=@Percentage  WHERE ID=@ID";
        public static readonly string Insert = "INSERT INTO VirtualAccount_X_Positions (OpenTradeID, AccountID, Percentage) VALUES (@OpenTradeID, @AccountID, @Percentage)";

        public static readonly string GetAll = $"SELECT * FROM VirtualAccount_X_Positions";
        public static readonly string LoadByOpenTradeID = $"SELECT * FROM VirtualAccount_X_Positions WHERE OpenTradeID=@OpenTradeID";
        public static readonly string LoadByAccountID = $"SELECT * FROM VirtualAccount_X_Positions WHERE AccountID=@AccountID";
        public static readonly string LoadByOpenTradeIDAndAccountID = $"SELECT * FROM VirtualAccount_X_Positions WHERE AccountID=@AccountID AND OpenTradeID=@OpenTradeID";
      }
    }
  }
}
