/*
 * Maps rows of the Presets table to Preset objects, each holding a name, a type, a byte content
 * and flag bits. Static methods build parameterized SQL from the Metadata strings and pass it to
 * EntityBase helpers. Those helpers insert, update and delete, and look rows up by ID, by type, or
 * by type plus name. Every load path runs through Fill, which copies the row's columns into the
 * private fields. Property changes stay in memory until Update writes the whole row back by ID.
 */
using System;
using System.Data.SqlServerCe;
using System.Reflection;
using System.Collections.Generic;
using System.Data.Common;

using Autofac;

using PriraTor;
using PriraTor.Common;
using PriraTor.Framework.Utils;

using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;


namespace PriraTor.ObjectModel
{
  [Obfuscation(Feature = "properties renaming")]
  public class Preset : EntityBase, IPreset
  {
    /// <summary>
    /// Column names serve both as SQL parameter names and as the names read from result rows, so
    /// each must match the placeholders and columns in the command texts below.
    /// </summary>
    protected static class Metadata
    {
      public static class Columns
      {
        public static readonly String Type = "Type";
        public static readonly String Name = "Name";
        public static readonly String Content = "Content";
        public static readonly String Flags = "Flags";
      }

      public static class Params
      {
        public static readonly String PositionID = "PositionID";
      }

      public static class CommandTexts
      {
        public static readonly String Load = "SELECT * FROM Presets WHERE ID=@ID";
        public static readonly String LoadByType = "SELECT * FROM Presets WHERE Type=@Type";
        public static readonly String LoadByTypeAndName = "SELECT * FROM Presets WHERE Type=@Type AND Name=@Name";
        public static readonly String LoadByName = "SELECT * FROM Presets WHERE Name=@Name";
        public static readonly String Insert = "INSERT INTO Presets (Name, Type, Content, Flags) VALUES (@Name, @Type, @Content, @Flags)";
        public static readonly String Update = "UPDATE Presets SET Name=@Name, Type=@Type, Content=@Content, Flags=@Flags WHERE ID=@ID";
        public static readonly String Delete = "DELETE FROM Presets WHERE ID=@ID";
      }
    }

    private PresetType _Type;
    private String _Name;
    private Byte[] _Content;
    private PresetFlagType _Flags;

    protected Preset(Int64 id) : base(id) { }

    public String Name
    {
      get { return _Name; }
      set { _Name = value; }
    }

    public PresetType Type
    {
      get { return _Type; }
      set { _Type = value; }
    }

    public Byte[] Content
    {
      get { return _Content; }
      set { _Content = value; }
    }

    public PresetFlagType Flags
    {
      get { return _Flags; }
      set { _Flags = value; }
    }

    /// <summary>
    /// Predefined and Default are views over Flags. The getter tests one bit, and the setter
    /// rebuilds Flags with that bit added or removed. Nothing reaches the database until Update
    /// runs.
    /// </summary>
    public Boolean Predefined
    {
      get { return this.Flags.Has(PresetFlagType.Predefined); }
      set { this.Flags = value ? Flags.Add(PresetFlagType.Predefined) : Flags.Remove(PresetFlagType.Predefined); }
    }

    public Boolean Default
    {
      get { return this.Flags.Has(PresetFlagType.Default); }
      set { this.Flags = value ? Flags.Add(PresetFlagType.Default) : Flags.Remove(PresetFlagType.Default); }
    }

    /// <summary>
    /// Inserts the row with Flags 0 and returns an object built from the arguments and the new ID,
    /// without reading the row back.
    /// </summary>
    public static IPreset Create(String name, PresetType type, Byte[] content)
    {
      var id = EntityBase.CreateEntity(Metadata.CommandTexts.Insert, delegate(DbCommand cmd)
      {
        DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
        DALHelper.AddParam(cmd, Metadata.Columns.Type, (Int32)type);
        DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
        DALHelper.AddParam(cmd, Metadata.Columns.Flags, 0);
      });

      return new Preset(id) { Name = name, Type = type, Content = content, Flags = PresetFlagType.None };
    }

    /// <summary>
    /// Overwrites every column of the row with the given ID. Flags is taken as the raw integer of
    /// the bits.
    /// </summary>
    public static void Update(Int64 id, String name, PresetType type, Byte[] content, Int32 flags)
    {
      EntityBase.UpdateEntity(Metadata.CommandTexts.Update, delegate(DbCommand cmd)
      {
        DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
        DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
        DALHelper.AddParam(cmd, Metadata.Columns.Type, (Int32)type);
        DALHelper.AddParam(cmd, Metadata.Columns.Content, content);
        DALHelper.AddParam(cmd, Metadata.Columns.Flags, flags);
      });
    }

    /// <summary>
    /// Writes the current field values back in one statement, so every property change made since
    /// loading is persisted together.
    /// </summary>
    public override void Update()
    {
      Preset.Update(this.ID, _Name, _Type, _Content, (Int32)_Flags);
    }

    /// <summary>
    /// Returns null when LoadEntity reports no row for the ID. Otherwise the pre-built entity has
    /// already been filled in place by Fill.
    /// </summary>
    public static IPreset Load(Int64 id)
    {
      var theEntity = new Preset(id);
      return EntityBase.LoadEntity<Preset>(Metadata.CommandTexts.Load, theEntity, delegate(Preset entity, DbDataReader reader)
      {
        Fill(entity, reader);
      }) ? theEntity : null;
    }

    public static IPreset[] LoadByType(PresetType type)
    {
      var result = EntityBase.LoadMultipleByParams<Preset>(Metadata.CommandTexts.LoadByType, id => new Preset(id), Fill, delegate(DbCommand cmd)
      {
        DALHelper.AddParam(cmd, Metadata.Columns.Type, (Int32)type);
      });
      return result;
    }

    /// <summary>
    /// Nothing in the query makes type plus name unique, so this returns every matching row, which
    /// may be none or several.
    /// </summary>
    public static IPreset[] LoadByTypeAndName(PresetType type, String name)
    {
      var result = EntityBase.LoadMultipleByParams<Preset>(Metadata.CommandTexts.LoadByTypeAndName, id => new Preset(id), Fill, delegate(DbCommand cmd)
      {
        DALHelper.AddParam(cmd, Metadata.Columns.Type, (Int32)type);
        DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
      });
      return result;
    }

    /// <summary>
    /// The static form deletes the row with any given ID, while the instance form below deletes
    /// this entity's own row.
    /// </summary>
    public static void Delete(Int64 id)
    {
      EntityBase.DeleteEntity(Metadata.CommandTexts.Delete, id);
    }

    public override void Delete()
    {
      this.DeleteEntity(Metadata.CommandTexts.Delete);
    }

    /// <summary>
    /// Shared row mapper for all loads. Content may come back null, and Type and Flags are cast
    /// from stored integers without range checks.
    /// </summary>
    private static void Fill(Preset entity, DbDataReader reader)
    {
      entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
      entity._Type = (PresetType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
      entity._Content = DALHelper.GetNullableByteArray(reader, Metadata.Columns.Content);
      entity._Flags = (PresetFlagType)DALHelper.GetInt32(reader, Metadata.Columns.Flags);
    }
  }
}
