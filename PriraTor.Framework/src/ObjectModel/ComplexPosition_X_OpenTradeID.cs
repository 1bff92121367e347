/*
 * Keeps the link rows in ComplexPositions_X_OpenTradeID that assign an open trade to a complex
 * position, mapping each row to an instance through FillInstanceFromReader. Lookups run by row id,
 * by open trade or by complex position through EntityBase helpers, and Create reloads the inserted
 * row by its new id. SetTradingPlanToPosition moves a trade to a position by reusing the trade's
 * existing link when there is one and inserting only otherwise, so the code expects at most one
 * link per open trade.
 */
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using PriraTor.ObjectModel.BusinessLayer;

namespace PriraTor.ObjectModel
{
	public partial class ComplexPosition_X_OpenTradeID : EntityBase
	{
		#region Metadata

		protected static class Metadata
		{
			public static class Columns
			{
				public static readonly string OpenTradeID = "OpenTradeID";
				public static readonly string ComplexPositionID = "ComplexPositionID";
			}

			public static class CommandTexts
			{
				public static readonly string Load 		    = @"SELECT * FROM ComplexPositions_X_OpenTradeID WHERE ID=@ID";
				public static readonly string Delete 		= @"DELETE FROM ComplexPositions_X_OpenTradeID WHERE ID=@ID";
				public static readonly string Update		= @"UPDATE ComplexPositions_X_OpenTradeID SET OpenTradeID=@OpenTradeID, ComplexPositionID=@ComplexPositionID  WHERE ID=@ID";
				public static readonly string Insert	    = @"INSERT INTO ComplexPositions_X_OpenTradeID (OpenTradeID, ComplexPositionID) VALUES (@OpenTradeID, @ComplexPositionID)";
                public static readonly string GetAll        = @"SELECT * FROM ComplexPositions_X_OpenTradeID";

				public static readonly string LoadByOpenTradeID = @"SELECT * FROM ComplexPositions_X_OpenTradeID WHERE OpenTradeID=@OpenTradeID";
				public static readonly string LoadByComplexPositionID = @"SELECT * FROM ComplexPositions_X_OpenTradeID WHERE ComplexPositionID=@ComplexPositionID";
				public static readonly string DeleteByComplexPositionID = @"DELETE FROM ComplexPositions_X_OpenTradeID WHERE ComplexPositionID=@ComplexPositionID";
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set only by FillInstanceFromReader; OpenTradeID has no setter, so a loaded link keeps
		/// its trade.
		/// </summary>
		private long _openTradeID;
		private long _complexPositionID;

		public long OpenTradeID
		{
			get { return _openTradeID; }
		}

		/// <summary>
		/// The private setter lets SetTradingPlanToPosition repoint an existing link before saving
		/// it.
		/// </summary>
		public long ComplexPositionID
		{
			get { return _complexPositionID; }
			private set { _complexPositionID = value; }
		}

		#endregion
		
		#region Methods 

        /// <summary>
        /// Inserts the link and reloads it by the id that CreateEntity returns.
        /// </summary>
        public static ComplexPosition_X_OpenTradeID Create(long openTradeID, long ComplexPositionID)
        {
            return Load(EntityBase.CreateEntity(
                Metadata.CommandTexts.Insert,
                delegate (DbCommand cmd)
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                    DALHelper.AddParam(cmd, Metadata.Columns.ComplexPositionID, ComplexPositionID);
                }
                ));
        }

		public static void Update(long id, long openTradeID, long ComplexPositionID)
		{
			EntityBase.UpdateEntity(Metadata.CommandTexts.Update,
				delegate(DbCommand cmd)
				{
					DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
					DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
					DALHelper.AddParam(cmd, Metadata.Columns.ComplexPositionID, ComplexPositionID);
				}
			);
		}

		/// <summary>
		/// Writes both columns back for this row's id.
		/// </summary>
		public override void Update()
		{
			Update(ID, OpenTradeID, ComplexPositionID);
		}

		public static ComplexPosition_X_OpenTradeID Load(long id)
		{
			var result = new ComplexPosition_X_OpenTradeID(id);
			if (!EntityBase.LoadEntity(Metadata.CommandTexts.Load, result, FillInstanceFromReader))
			{
				return null;
			}
			return result;
		}

		public override void Delete()
		{
			this.DeleteEntity(Metadata.CommandTexts.Delete);
		}

        public static ComplexPosition_X_OpenTradeID[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, id => new ComplexPosition_X_OpenTradeID(id), FillInstanceFromReader);
        }

        public static ComplexPosition_X_OpenTradeID[] LoadByOpenTradeID(long openTradeID)
		{
			return EntityBase.GetByID(openTradeID, 
									  Metadata.CommandTexts.LoadByOpenTradeID, 
			                          Metadata.Columns.OpenTradeID, 
			                          id => new ComplexPosition_X_OpenTradeID(id), 
			                          FillInstanceFromReader);
		}

        public static ComplexPosition_X_OpenTradeID[] LoadByComplexPositionID(long complexPositionID)
		{
			return EntityBase.GetByID(complexPositionID, 
									  Metadata.CommandTexts.LoadByComplexPositionID, 
			                          Metadata.Columns.ComplexPositionID, 
			                          id => new ComplexPosition_X_OpenTradeID(id), 
			                          FillInstanceFromReader);
		}

        public static ComplexPosition_X_OpenTradeID[] DeleteByComplexPositionID(long complexPositionID)
		{
			return EntityBase.GetByID(complexPositionID, 
									  Metadata.CommandTexts.DeleteByComplexPositionID, 
			                          Metadata.Columns.ComplexPositionID, 
			                          id => new ComplexPosition_X_OpenTradeID(id), 
			                          FillInstanceFromReader);
		}

		#endregion
		
		#region Helpers 

		private static void FillInstanceFromReader(ComplexPosition_X_OpenTradeID instance, DbDataReader reader)
		{
			instance._openTradeID = DALHelper.GetInt64(reader, Metadata.Columns.OpenTradeID);
			instance._complexPositionID = DALHelper.GetInt64(reader, Metadata.Columns.ComplexPositionID);
		}

		#endregion

        /// <summary>
        /// Loads the trade's links and deletes them one at a time, one DELETE by row id each; with
        /// no links nothing runs.
        /// </summary>
        public static void DeleteByOpenTradeID(long openTradeID)
        {
            var items = LoadByOpenTradeID(openTradeID);
            foreach (var item in items)
            {
                item.Delete();
            }
        }

		/// <summary>
		/// Parameters come in the order position, then trade, which is the reverse of Create.
		/// SingleOrDefault throws if the trade already has more than one link. For example, trade 7
		/// with no link gets a new row (7, 3) for position 3; if it is linked to position 2, that
		/// row is changed to 3 and updated in place.
		/// </summary>
		public static void SetTradingPlanToPosition(long ComplexPositionID, long openTradeID)
		{
			var item = LoadByOpenTradeID(openTradeID).SingleOrDefault();
			
			if (item == null)
			{
				Create(openTradeID, ComplexPositionID);
			}
			else
			{
				item.ComplexPositionID = ComplexPositionID;
				item.Update();
			}
		}
	}
}
