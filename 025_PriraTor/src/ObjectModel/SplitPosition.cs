/*
 * Tracks per-account positions in an instrument in the SplitPositions table, each with a start
 * date and an optional end date whose presence marks the position closed. Create inserts a row
 * with a NULL end date and returns an in-memory object. Update writes every field back, passing
 * EndDate as a nullable parameter. GetByInstrumentAndAccountID loads all matching rows through
 * Fill. To close a position, set EndDate and call Update.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
   [Obfuscation (Feature = "properties renaming")]   
   [System.Diagnostics.DebuggerDisplay("SplitPosition InstrumentID={_InstrumentID}")]
   public class SplitPosition : EntityBase, ISplitPosition
   {
      private long _InstrumentID;
      private long _AccountID;
      private DateTime _StartDate;
      /// <summary>
      /// Null while the position is open; IsClosed depends only on whether this has a value.
      /// </summary>
      private DateTime? _EndDate;

      public long InstrumentID { get { return _InstrumentID; } set { _InstrumentID = value; } }
      
      /// <summary>
      /// Browsable(false) hides AccountID from property grids and other designers that honor the
      /// attribute.
      /// </summary>
      [Browsable(false)]
      public long AccountID { get { return _AccountID; } set { _AccountID = value; } }

      public DateTime StartDate { get { return _StartDate; } set { _StartDate = value; } }
      public DateTime? EndDate { get { return _EndDate; } set { _EndDate = value; } }
      /// <summary>
      /// Derived, not stored: it becomes true as soon as EndDate is set, even before Update saves
      /// it.
      /// </summary>
      public bool IsClosed
      {
         get { return _EndDate.HasValue; }
      }

      protected SplitPosition(long id)
          : base(id)
      { }

      /// <summary>
      /// Builds the returned object from the arguments instead of reloading it; Insert writes a
      /// literal NULL end date and the object's EndDate stays null, so a new position is open both
      /// in memory and in the database.
      /// </summary>
      public static ISplitPosition Create(long instrumentID, long accountID, DateTime startDate)
      {
         long id = CreateEntity(Metadata.CommandTexts.Insert,
            delegate (DbCommand cmd) {
               DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
               DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
               DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);          
            }
         );

         return new SplitPosition(id) { InstrumentID = instrumentID, AccountID = accountID, StartDate = startDate };
      }

      public static void Update(long id, long instrumentID, long accountID, DateTime startDate, DateTime? endDate)
      {
         UpdateEntity(Metadata.CommandTexts.Update,
            delegate (DbCommand cmd) {
               DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
               DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
               DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
               DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);               
               // EndDate goes through the nullable parameter helper because it is the only
               // nullable column in this table.
               DALHelper.AddNullableParam(cmd, Metadata.Columns.EndDate, endDate);
            }
         );
      }

      public override void Update()
      {
         Update(ID, _InstrumentID, _AccountID, _StartDate, _EndDate);
      }
      
      private static ISplitPosition Load(long id)
      {
         SplitPosition entity = new SplitPosition(id);

         if (!LoadEntity<SplitPosition>(Metadata.CommandTexts.Load, entity, Fill))
         {
            return null;
         }

         return entity;
      }

      private static void Fill(SplitPosition entity, DbDataReader reader)
      {
         entity._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
         entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
         entity._StartDate = DALHelper.GetDateTime(reader, Metadata.Columns.StartDate);
         // EndDate is the only column read with the nullable getter, matching its DateTime? field.
         entity._EndDate = DALHelper.GetNullableDateTime(reader, Metadata.Columns.EndDate);
      }   
      /// <summary>
      /// Binds both IDs, so only rows matching the instrument and the account together are
      /// returned, open and closed positions alike, in no guaranteed order since the query has no
      /// ORDER BY.
      /// </summary>
      public static IEnumerable<ISplitPosition> GetByInstrumentAndAccountID(long instrumentID, long accountID)
      {
         return LoadMultipleByParams<SplitPosition>(Metadata.CommandTexts.LoadByInstrumentAndAccountID,
             delegate (long id)
             {
                return new SplitPosition(id);
             },
             Fill,
             delegate (DbCommand cmd)
             {
                DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
             });
      }
      
      public override void Delete()
      {
         DeleteEntity(Metadata.CommandTexts.Delete);
      }

      /// <summary>
      /// Deletes by ID without loading the position first.
      /// </summary>
      public static void DeleteByID(long splitPositionID)
      {
         DeleteEntity(Metadata.CommandTexts.Delete, splitPositionID);
      }

      protected static class Metadata
      {
         public static class Columns
         {
            #region Column constants

            public static readonly string InstrumentID = "InstrumentID";
            public static readonly string AccountID = "AccountID";
            public static readonly string StartDate = "StartDate";
            public static readonly string EndDate = "EndDate";
            #endregion
         }

         public static class CommandTexts
         {
            public static readonly string Load = "SELECT * FROM SplitPositions WHERE ID=@ID";
            public static readonly string LoadByInstrumentAndAccountID = "SELECT * FROM SplitPositions WHERE InstrumentID=@InstrumentID AND AccountId=@AccountID";
            public static readonly string Delete = "DELETE FROM SplitPositions WHERE ID=@ID";
            public static readonly string Update = "UPDATE SplitPositions SET InstrumentID=@InstrumentID, AccountID=@AccountID, StartDate=@StartDate, EndDate=@EndDate WHERE ID=@ID";
            /// <summary>
            /// EndDate is written as a literal NULL rather than as a parameter, so every inserted
            /// position starts open.
            /// </summary>
            public static readonly string Insert = "INSERT INTO SplitPositions (InstrumentID, AccountID, StartDate, EndDate) VALUES (@InstrumentID, @AccountID, @StartDate, NULL)";            
            public static readonly string GetAll = "SELECT * FROM SplitPositions";
         }
      }
   }
}
