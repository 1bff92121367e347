/*
 * Maps one row of the PTrades table, which links a trade to a position with a share count. Static
 * methods pass a Metadata command text and a parameter-filling lambda to EntityBase helpers. The
 * instance Update and Delete act on the row with this object's ID. Property setters change only
 * memory until Update is called.
 */
namespace PriraTor.ObjectModel
{
   using System.Data.Common;
   using System.Diagnostics;

   using PriraTor.Database.Extensibility.Model;

   [DebuggerDisplay("PTrade Shares={_Shares}, PositionID={_PositionID}, TradeID={_TradeID}, ID={_ID}")]
   public class PTrade : EntityBase, IPTrade
   {
      protected static class Metadata
      {
         /// <summary>
         /// These strings go to DALHelper both for reading columns and for adding parameters, and
         /// they match the names in CommandTexts, so a rename must touch both.
         /// </summary>
         public static class Columns
         {
            public static readonly string Shares;
            public static readonly string TradeID;
            public static readonly string PositionID;

            static Columns()
            {
               Shares = "Shares";
               TradeID = "TradeID";
               PositionID = "PositionID";
            }
         }

         public static class CommandTexts
         {
            public static readonly string Load;

            public static readonly string Delete;
            public static readonly string DeleteForPosition;
            public static readonly string Update;
            public static readonly string Insert;
            public static readonly string GetAll;
            public static readonly string GetByPositionID;

            static CommandTexts()
            {
               Load = "SELECT * FROM PTrades WHERE ID=@ID";
               Delete = "DELETE FROM PTrades WHERE ID=@ID";
               DeleteForPosition = "DELETE FROM PTrades WHERE PositionID=@PositionID";

               Update =
                  "UPDATE PTrades SET Shares=@Shares, TradeID=@TradeID, PositionID=@PositionID WHERE ID=@ID";

               // Insert leaves out ID, so the database assigns it.
               Insert =
                  "INSERT INTO PTrades (Shares, TradeID, PositionID) VALUES (@Shares, @TradeID, @PositionID)";
               GetAll = "SELECT * FROM PTrades";
               GetByPositionID = "SELECT * FROM PTrades WHERE PositionID=@PositionID";
            }
         }
      }

      private decimal _Shares;
      private long _PositionID;
      private long _TradeID;

      public decimal Shares { get { return _Shares; } set { _Shares = value; } }
      public long PositionID { get { return _PositionID; } set { _PositionID = value; } }
      public long TradeID { get { return _TradeID; } set { _TradeID = value; } }

      /// <summary>
      /// Inserts a row and returns CreateEntity's result without building a PTrade object; nothing
      /// here checks that the position or trade IDs exist.
      /// </summary>
      public static long CreateNoLoad(long positionID, long tradeID, decimal shares)
      {
         return CreateEntity(Metadata.CommandTexts.Insert,
             (cmd) =>
             {
                DALHelper.AddParam(cmd, Metadata.Columns.PositionID, positionID);
                DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
                DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
             });
      }

      public static void Update(long id, long positionID, long tradeID, decimal shares)
      {
         UpdateEntity(Metadata.CommandTexts.Update,
             (cmd) =>
             {
                // PTrade's nested Metadata hides EntityBase.Metadata, so the ID column is named
                // through the base class explicitly.
                DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(cmd, Metadata.Columns.PositionID, positionID);
                DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
                DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
             });
      }

      public override void Update()
      {
         // Writes all current field values, overwriting whatever the row holds.
         Update(_ID, _PositionID, _TradeID, _Shares);
      }

      public override void Delete()
      {
         DeleteEntity(Metadata.CommandTexts.Delete);
      }

      public static PTrade[] GetAll()
      {
         // The lambda creates an entity from its ID, and PopulateEntity fills the other three
         // columns from the same reader row.
         return GetAll<PTrade>(Metadata.CommandTexts.GetAll, (ID) => new PTrade(ID), PopulateEntity);
      }

      public static PTrade[] GetByPositionID(long positionID)
      {
         return GetByID(positionID, Metadata.CommandTexts.GetByPositionID, Metadata.Columns.PositionID, (ID) => new PTrade(ID), PopulateEntity);
      }

      private static void PopulateEntity(PTrade instance, DbDataReader rdr)
      {
         // ID is not read here because the factory has already received it.
         instance._Shares = DALHelper.GetDecimal(rdr, Metadata.Columns.Shares);
         instance._TradeID= DALHelper.GetInt64(rdr, Metadata.Columns.TradeID);
         instance._PositionID = DALHelper.GetInt64(rdr, Metadata.Columns.PositionID);
      }

      public static void DeleteFor(long positionID)
      {
         // Removes every PTrade row of the position in one statement; a position linked to three
         // trades, for example, loses all three links.
         ExecuteNonQuery(Metadata.CommandTexts.DeleteForPosition,
             (cmd) =>
             {
                DALHelper.AddParam(cmd, Metadata.Columns.PositionID, positionID);
             });
      }
   }

}
