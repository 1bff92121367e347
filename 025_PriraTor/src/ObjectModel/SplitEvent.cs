/*
 * Stores split events in the SplitEvents table, each with an instrument ID, a date, From and To
 * decimals and a Fired flag. Create inserts a row with Fired set to false and then reads it back
 * through Load. Update writes all fields by ID, and GetByInstrumentID lists the events for one
 * instrument. Fill maps each column by name onto the private fields, and the instance Update and
 * Delete act on the loaded object's ID.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.ObjectModel
{
   [Obfuscation (Feature = "properties renaming")]
   public class SplitEvent : EntityBase, ISplitEvent
   {
      private long _InstrumentID;
      private decimal _From;
      private decimal _To;
      private DateTime _Date;
      private bool _Fired;
                  
      public long InstrumentID { get { return _InstrumentID;  } set { _InstrumentID = value; } }
      public DateTime Date { get { return _Date; } set { _Date = value; } }
      public decimal From { get { return _From; } set { _From = value; } }
      public decimal To { get { return _To; } set { _To = value; } }
      /// <summary>
      /// Setting Fired changes only memory; Update must run for the flag to reach the database.
      /// </summary>
      public bool Fired { get { return _Fired; } set { _Fired = value; } }

      protected SplitEvent(long id)
          : base(id)
      { }

      /// <summary>
      /// New events always start unfired, whatever the caller holds; the inserted row is reloaded
      /// so the returned object reflects the stored values, or is null if the load fails.
      /// </summary>
      public static ISplitEvent Create(long instrumentID, DateTime date, decimal from, decimal to)
      {
         return Load(CreateEntity(Metadata.CommandTexts.Insert,
            delegate (DbCommand cmd) {
               DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
               DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
               DALHelper.AddParam(cmd, Metadata.Columns.From, from);
               DALHelper.AddParam(cmd, Metadata.Columns.To, to);
               // Fired is fixed to false here rather than taken from a parameter.
               DALHelper.AddParam(cmd, Metadata.Columns.Fired, false);
            }
         ));
      }

      /// <summary>
      /// Rewrites every column of the row with this ID, including Fired, so this is the path that
      /// marks an event as fired.
      /// </summary>
      public static void Update(long id, long instrumentID, DateTime date, decimal from, decimal to, bool fired)
      {
         UpdateEntity(Metadata.CommandTexts.Update,
            delegate (DbCommand cmd) {
               DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
               DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
               DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
               DALHelper.AddParam(cmd, Metadata.Columns.From, from);
               DALHelper.AddParam(cmd, Metadata.Columns.To, to);
               DALHelper.AddParam(cmd, Metadata.Columns.Fired, fired);
            }
         );
      }

      public override void Update()
      {
         Update(ID, _InstrumentID, _Date, _From, _To, _Fired);
      }

      /// <summary>
      /// Private; Create uses it to read back the row it has just inserted.
      /// </summary>
      private static ISplitEvent Load(long id)
      {
         SplitEvent entity = new SplitEvent(id);

         if (!LoadEntity<SplitEvent>(Metadata.CommandTexts.Load, entity, Fill))
         {
            return null;
         }

         return entity;
      }

      public override void Delete()
      {
         DeleteEntity(Metadata.CommandTexts.Delete);
      }

      /// <summary>
      /// Deletes by ID without needing a loaded object; an ID with no matching row deletes nothing.
      /// </summary>
      public static void Delete(long splitEventID)
      {
         DeleteEntity(Metadata.CommandTexts.Delete, splitEventID);
      }
      
      /// <summary>
      /// Returns the events whose InstrumentID matches; instrumentID is bound to the InstrumentID
      /// column parameter, not to the row ID.
      /// </summary>
      public static ISplitEvent[] GetByInstrumentID(long instrumentID)
      {
         ISplitEvent[] list = GetByID<SplitEvent>(instrumentID, Metadata.CommandTexts.GetByInstrumentID, Metadata.Columns.InstrumentID,
            delegate (long id) {
               return new SplitEvent(id);
            },
            Fill);

         return list;
      }      

      private static void Fill(SplitEvent entity, DbDataReader reader)
      {
         entity._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
         entity._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
         // From and To are read as decimals, so fractional values such as 1.5 survive the round
         // trip.
         entity._From = DALHelper.GetDecimal(reader, Metadata.Columns.From);
         entity._To = DALHelper.GetDecimal(reader, Metadata.Columns.To);
         entity._Fired = DALHelper.GetBoolean(reader, Metadata.Columns.Fired);         
      }

      protected static class Metadata
      {
         public static class Columns
         {
            #region Column constants

            public static readonly string InstrumentID = "InstrumentID";
            public static readonly string Date = "Date";
            public static readonly string From = "From";
            public static readonly string To = "To";
            public static readonly string Fired = "Fired";
            #endregion
         }

         public static class CommandTexts
         {
            public static readonly string Load = "SELECT * FROM SplitEvents WHERE ID=@ID";
            public static readonly string Delete = "DELETE FROM SplitEvents WHERE ID=@ID";
            public static readonly string DeleteForInstrument = "DELETE FROM SplitEvents WHERE InstrumentID=@InstrumentID";
            /// <summary>
            /// From and To are bracketed because both are SQL keywords; without the brackets the
            /// statement would not parse.
            /// </summary>
            public static readonly string Update = "UPDATE SplitEvents SET Date=@Date, InstrumentID=@InstrumentID, [From]=@From, [To]=@To, Fired=@Fired WHERE ID=@ID";
            public static readonly string Insert = "INSERT INTO SplitEvents (Date, InstrumentID, [From], [To], Fired) VALUES (@Date, @InstrumentID, @From, @To, @Fired)";
            public static readonly string GetAll = "SELECT * FROM SplitEvents";
            public static readonly string GetByInstrumentID = "SELECT * FROM SplitEvents WHERE InstrumentID=@InstrumentID";
         }
      }
   }
}
