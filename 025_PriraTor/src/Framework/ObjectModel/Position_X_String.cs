/*
 * Stores string values tied to an open trade and a PositionCustomField as rows of
 * Position_X_Strings, with the EntityBase helpers doing the database work. Writes go through the
 * static Create and Update, which bind parameters named after the Metadata.Columns strings into
 * the Metadata.CommandTexts SQL. Load, GetAll and LoadByOpenTradeID each hand every row to Fill,
 * which sets the private fields directly. SetValueForPosition builds an insert-or-update on top of
 * LoadByOpenTradeID, Create and Update.
 */
using System.Data.Common;
using System.Linq;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.ObjectModel;

namespace PriraTor.Framework.ObjectModel
{
  [System.Diagnostics.DebuggerDisplay("Position_X_String OpenTradeID={_OpenTradeID}, ID={_ID}")]
  [System.Reflection.Obfuscation(Feature = "properties renaming")]
  public class Position_X_String : EntityBase
  {
    /// <summary>
    /// Set only by Fill; with no setter, an instance keeps the trade it was loaded with, and the
    /// instance Update writes that value back.
    /// </summary>
    private long _OpenTradeID;
    private string _Value;
    private PositionCustomField _FieldNumber;

    public long OpenTradeID
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get { return _OpenTradeID; }
    }

    public string Value
    {
      [System.Diagnostics.DebuggerStepThrough()]
      get { return _Value; }
      [System.Diagnostics.DebuggerStepThrough()]
      set { _Value = value; }
    }

    public PositionCustomField Field
    {
      get { return _FieldNumber; }
      set { _FieldNumber = value; }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    protected Position_X_String(long id) : base(id)
    {

    }

    /// <summary>
    /// Inserts a row and returns it reloaded by the ID from CreateEntity, so the result holds the
    /// stored values, or null when that reload finds no row; the enum is stored as its int value.
    /// </summary>
    public static Position_X_String Create(long openTradeID, PositionCustomField fieldNumber, string value)
    {
      return Load(CreateEntity(Metadata.CommandTexts.Insert, cmd =>
      {
        DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
        DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
        DALHelper.AddParam(cmd, Metadata.Columns.FieldNumber, (int)fieldNumber);
      }));
    }

    /// <summary>
    /// Overwrites every column of the row with this id, so a caller changing one value must pass
    /// the current values of the others.
    /// </summary>
    public static void Update(long id, long openTradeID, PositionCustomField fieldNumber, string value)
    {
      UpdateEntity(Metadata.CommandTexts.Update, cmd =>
      {
        DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
        DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
        DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
        DALHelper.AddParam(cmd, Metadata.Columns.FieldNumber, (int)fieldNumber);
      });
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public override void Update()
    {
      Update(ID, _OpenTradeID, _FieldNumber, _Value);
    }

    public static Position_X_String Load(long id)
    {
      var item = new Position_X_String(id);

      bool valid = LoadEntity<Position_X_String>(Metadata.CommandTexts.Load, item, (entity, reader) =>
      {
        Fill(entity, reader);
      });

      // LoadEntity reporting no matching row gives null here rather than an exception.
      return valid ? item : null;
    }

    /// <summary>
    /// FieldNumber is read as its stored int value and mapped to PositionCustomField.
    /// </summary>
    static void Fill(Position_X_String entity, DbDataReader reader)
    {
      entity._OpenTradeID = DALHelper.GetInt64(reader, Metadata.Columns.OpenTradeID);
      entity._Value = DALHelper.GetString(reader, Metadata.Columns.Value);
      // A stored number with no matching enum member still casts without error and keeps that
      // number.
      entity._FieldNumber = (PositionCustomField)System.Convert.ToInt32(reader[Metadata.Columns.FieldNumber]);
    }

    [System.Diagnostics.DebuggerStepThrough()]
    public override void Delete()
    {
      DeleteEntity(Metadata.CommandTexts.Delete);
    }

    public static Position_X_String[] GetAll()
    {
      var entities = GetAll<Position_X_String>(Metadata.CommandTexts.GetAll, id => new Position_X_String(id), Fill);

      return entities;
    }

    public static Position_X_String[] LoadByOpenTradeID(long openTradeID)
    {
      var entities = GetByID<Position_X_String>(openTradeID, Metadata.CommandTexts.LoadByOpenTradeID, Metadata.Columns.OpenTradeID,
                                           p => new Position_X_String(p), Fill);
      return entities;
    }

    /// <summary>
    /// Each row is deleted on its own by its ID; a null array or null entries are skipped.
    /// </summary>
    public static void DeleteByOpenTradeID(long openTradeID)
    {
      var entities = LoadByOpenTradeID(openTradeID);

      if(entities != null)
      {
        foreach(var entity in entities)
        {
          if(entity != null)
          {
            entity.Delete();
          }
        }
      }
    }

    /// <summary>
    /// If several rows share the field, only the first one returned is changed; if none exists, a
    /// row is inserted. Example: setting field F for trade 7 twice inserts on the first call and
    /// updates that row on the second.
    /// </summary>
    public static void SetValueForPosition(string value, long openTradeID, PositionCustomField fieldNumber)
    {
      // Matches on _FieldNumber, which Fill reads from the stored row.
      var fieldValue = LoadByOpenTradeID(openTradeID).Where(x => x._FieldNumber == fieldNumber).FirstOrDefault();

      if(fieldValue == null)
      {
        Create(openTradeID, fieldNumber, value);
      }
      else
      {
        fieldValue.Value = value;
        fieldValue._FieldNumber = fieldNumber;
        fieldValue.Update();
      }
    }

    /// <summary>
    /// nameof yields the bare identifier, such as "OpenTradeID"; each name serves as a reader
    /// column key in Fill and as the parameter name for the matching @-placeholder below.
    /// </summary>
    protected static class Metadata
    {
      public static class Columns
      {
        public static readonly string OpenTradeID = nameof(OpenTradeID);
        public static readonly string Value = nameof(Value);
        public static readonly string FieldNumber = nameof(FieldNumber);
      }

      public static class CommandTexts
      {
        public static readonly string Load = "SELECT * FROM Position_X_Strings WHERE ID=@ID";

        public static readonly string Delete = "DELETE FROM Position_X_Strings WHERE ID=@ID";
        public static readonly string Update = "UPDATE Position_X_Strings SET OpenTradeID=@OpenTradeID, Value=@Value, FieldNumber=@FieldNumber WHERE ID=@ID";
        public static readonly string Insert = "INSERT INTO Position_X_Strings (OpenTradeID, Value, FieldNumber) VALUES (@OpenTradeID, @Value, @FieldNumber)";

        public static readonly string GetAll = $"SELECT * FROM Position_X_Strings";
        public static readonly string LoadByOpenTradeID = $"SELECT * FROM Position_X_Strings WHERE OpenTradeID=@OpenTradeID";
      }
    }
  }
}
