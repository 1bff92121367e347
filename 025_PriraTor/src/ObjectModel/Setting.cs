/*
 * Keeps named byte-array values in the Settings table, read and written through EntityBase helpers
 * with the command texts in Metadata. Create inserts a row and returns an in-memory object without
 * reloading it. GetByName looks a setting up by name, and Ensure combines the two so that a name
 * always resolves to a setting.
 */
using System.Reflection;
using System.Text;
using System.Data.Common;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
   [Obfuscation (Feature = "properties renaming")]
   [System.Diagnostics.DebuggerDisplay("Setting Name={_Name}, Value={_Value}, ID={_ID}")]
   public class Setting : EntityBase, ISetting
   {
      private string _Name;
      private byte[] _Value;

      public string Name { get { return _Name; } set { _Name = value; } }
      public byte[] Value { get { return _Value; } set { _Value = value; } }

      protected Setting(long id) : base(id) {}
      
      /// <summary>
      /// Builds the returned object from the arguments rather than reading the row back, so it
      /// holds exactly what was passed, including a null value.
      /// </summary>
      private static Setting Create(string name, byte[] value)
      {
         long id = CreateEntity(Metadata.CommandTexts.Insert,
            delegate (DbCommand cmd) {
               DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
               DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
            }
         );

         return new Setting(id) { Name = name, Value = value };
      }
      
      public static Setting Create(string name, string asciiValue)
      {
         // A null string becomes a null byte array instead of throwing; otherwise each character
         // becomes one ASCII byte, and Encoding.ASCII replaces characters outside ASCII with '?'.
         return Create(name, asciiValue == null ? null : System.Text.Encoding.ASCII.GetBytes(asciiValue));
      }

      public static void Update(long id, string name, byte[] value)
      {
         UpdateEntity(Metadata.CommandTexts.Update,
            delegate (DbCommand cmd) {
               DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
               DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
               DALHelper.AddParam(cmd, Metadata.Columns.Value, value);               
            }
         );
      }

      public override void Update()
      {
         // Writes both name and value back under this ID, so a changed name is saved along with
         // the value.
         Update(ID, _Name, _Value);
      }

      /// <summary>
      /// Returns null when no row has this ID.
      /// </summary>
      public static Setting Load(long id)
      {
         Setting entity = new Setting(id);
         
         if (!LoadEntity<Setting>(Metadata.CommandTexts.Load, entity, Fill))
         {
            return null;
         }

         return entity;
      }

      public override void Delete()
      {
         DeleteEntity(Metadata.CommandTexts.Delete);
      }

      public static void Delete(long id)
      {
         DeleteEntity(Metadata.CommandTexts.Delete, id);
      }

      /// <summary>
      /// Passes the name as the only parameter; LoadSingleByParams returns one Setting built by the
      /// factory delegate and Fill.
      /// </summary>
      public static Setting GetByName(string name)
      {
         return LoadSingleByParams<Setting>(Metadata.CommandTexts.GetByName,
             delegate (long id)
             {
                return new Setting(id);
             },
             Setting.Fill,
             delegate (DbCommand cmd)
             {
                DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
             });
      }

      private static void Fill(Setting entity, DbDataReader reader)
      {
          entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
          // Unlike SecureData, this uses the non-nullable byte-array getter for the Value column.
          entity._Value = DALHelper.GetByteArray(reader, Metadata.Columns.Value);
      }
      
      /// <summary>
      /// Looks the setting up by name and, only when nothing is found, inserts the name with a
      /// zero-length array instead of null.
      /// </summary>
      public static Setting Ensure(string name)
      {
         Setting setting = GetByName(name);

         if (setting == null)
         {
            setting = Setting.Create(name, new byte[0]);
         }

         return setting;
      }

      protected static class Metadata
      {
         public static class Columns
         {
            #region Column constants
            public static readonly string Name = "Name";
            public static readonly string Value = "Value";
            #endregion
         }
         public static class CommandTexts
         {
            public static readonly string Load = "SELECT * FROM Settings WHERE ID=@ID";
            public static readonly string Delete = "DELETE FROM Settings WHERE ID=@ID";
            public static readonly string Update = "UPDATE Settings SET Name=@Name, Value=@Value WHERE ID=@ID";
            public static readonly string Insert = "INSERT INTO Settings (Name, Value) VALUES (@Name, @Value)";
            public static readonly string GetAll = "SELECT * FROM Settings";
            public static readonly string GetByName = "SELECT * FROM Settings WHERE Name=@Name";
         }
      }
   }
}
