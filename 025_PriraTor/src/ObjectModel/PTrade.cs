/*
 * Maps rows of the PTrades table onto PTrade objects and back; each row links a position ID and a
 * trade ID with a share quantity. Each static method pairs a Metadata command text with a delegate
 * that adds parameters, then passes both to an EntityBase helper. The instance Update and Delete
 * methods act on the object's own ID. Objects are only built inside the class: the protected
 * constructor is passed to the loaders as a factory delegate, and Fill then sets the fields from a
 * reader.
 */
using System.Data.Common;
using System.Reflection;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
   [Obfuscation (Feature = "properties renaming")]
   [System.Diagnostics.DebuggerDisplay("PTrade Shares={_Shares}, PositionID={_PositionID}, TradeID={_TradeID}, ID={_ID}")]
   public class PTrade : EntityBase, IPTrade
   {
      /// <summary>
      /// These fields live only in memory; a change made through a setter reaches the database only
      /// when Update is called.
      /// </summary>
      private decimal _Shares;
      private long _PositionID;
      private long _TradeID;

      public decimal Shares
      {
         get { return _Shares; }
         set
         {
                _Shares = value;
         }
      }
      public long PositionID
      {
         get { return _PositionID; }
         set
         {
                _PositionID = value;
         }
      }
      public long TradeID
      {
         get { return _TradeID; }
         set
         {
                _TradeID = value;
         }
      }

      /// <summary>
      /// Protected so that instances come only from the loaders below, which pass the row ID here
      /// and then let Fill set the fields.
      /// </summary>
      protected PTrade(long id) : base(id) { }

      /// <summary>
      /// Inserts a row and returns the long that CreateEntity yields as the new ID, without
      /// building a PTrade; a caller who needs the object must load it, for example through
      /// GetByPositionID.
      /// </summary>
      public static long CreateNoLoad(long positionID, long tradeID, decimal shares)
      {
         long id = CreateEntity(Metadata.CommandTexts.Insert,
            delegate (DbCommand cmd) {
               // Each column constant also names its parameter, matching the @ placeholders in
               // Metadata.CommandTexts.Insert.
               DALHelper.AddParam(cmd, Metadata.Columns.PositionID, positionID);
               DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
               DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
               
            }
         );   
         
         return id;
      }
      
      public static void Update(long id, long positionID, long tradeID, decimal shares)
      {
         UpdateEntity(Metadata.CommandTexts.Update,
            delegate (DbCommand cmd) {
               // The ID parameter comes from EntityBase's own Metadata, because this class's
               // Metadata has no ID column; it selects the row in the WHERE clause.
               DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
               DALHelper.AddParam(cmd, Metadata.Columns.PositionID, positionID);
               DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
               DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
               
            }
         );
      }

      /// <summary>
      /// Writes all three current field values back under this object's ID, so every column is
      /// rewritten even if only one property changed.
      /// </summary>
      public override void Update()
      {
         Update(ID, _PositionID, _TradeID, _Shares);
      }

      public override void Delete()
      {
         DeleteEntity(Metadata.CommandTexts.Delete);
      }

      /// <summary>
      /// For each row, the factory delegate supplies a PTrade for the row ID, and Fill then copies
      /// the column values into it.
      /// </summary>
      public static PTrade[] GetAll()
      {
         return GetAll<PTrade>(Metadata.CommandTexts.GetAll,
            delegate (long id) {
                return new PTrade(id);
            },
            Fill
         );
      }
      public static PTrade[] GetByPositionID(long positionID)
      {
         return GetByID<PTrade>(positionID, Metadata.CommandTexts.GetByPositionID, Metadata.Columns.PositionID,
            delegate (long id) {
                return new PTrade(id);
            },
            Fill
         );
      }

      /// <summary>
      /// Reads the three data columns by name; the ID is not set here but by whichever helper
      /// created the entity.
      /// </summary>
      private static void Fill(PTrade entity, DbDataReader reader)
      {
         entity._Shares = DALHelper.GetDecimal(reader, Metadata.Columns.Shares);
         entity._TradeID = DALHelper.GetInt64(reader, Metadata.Columns.TradeID);
         entity._PositionID = DALHelper.GetInt64(reader, Metadata.Columns.PositionID);
      }
      /// <summary>
      /// Removes every PTrade row for the given position in one statement, whatever their IDs; an
      /// unknown positionID deletes nothing.
      /// </summary>
      public static void DeleteFor(long positionID)
      {
         ExecuteNonQuery(Metadata.CommandTexts.DeleteForPosition,
            delegate (DbCommand cmd)
            {
               DALHelper.AddParam(cmd, Metadata.Columns.PositionID, positionID);
            });

      }
      /// <summary>
      /// Keeps column names and SQL texts together so that the parameter names used in the
      /// delegates stay in step with the placeholders in the SQL; renaming one means renaming the
      /// other.
      /// </summary>
      protected static class Metadata
      {
         public static class Columns
         {
            public static readonly string Shares = "Shares";
            public static readonly string TradeID = "TradeID";
            public static readonly string PositionID = "PositionID";
         }
         public static class CommandTexts
         {
            public static readonly string Load = "SELECT * FROM PTrades WHERE ID=@ID";
            public static readonly string Delete = "DELETE FROM PTrades WHERE ID=@ID";
            public static readonly string DeleteForPosition = "DELETE FROM PTrades WHERE PositionID=@PositionID";
            public static readonly string Update = "UPDATE PTrades SET Shares=@Shares, TradeID=@TradeID, PositionID=@PositionID WHERE ID=@ID";
            public static readonly string Insert = "INSERT INTO PTrades (Shares, TradeID, PositionID) VALUES (@Shares, @TradeID, @PositionID)";

            public static readonly string GetAll = "SELECT * FROM PTrades";
            public static readonly string GetByPositionID = "SELECT * FROM PTrades WHERE PositionID=@PositionID";
         }
      }
   }

}
