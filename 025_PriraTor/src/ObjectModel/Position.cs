/*
 * Maps one row of the Positions table, joined with its instrument and account, to an in-memory
 * position and writes it back. Every loader runs a query built from ProjectionBase and JoinClauses
 * and hands each row to Fill, which also builds the Instrument from that same row. Create inserts
 * a mostly zeroed row and then reloads it by the returned ID. Callers change fields through the
 * properties and persist every column at once with Update(). NetProfit, ProfitPercentage and
 * RMultiple are computed from the stored fields each time they are read, and Update never writes
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Holds the persisted state of one position. Its Instrument is not loaded separately but
    /// filled from the columns the position query already joins in.
    /// </summary>
    [DebuggerDisplay("Position Type={_Instrument.SpreadType_} StartDate={_StartDate}, EndDate={_EndDate}, Shares={_Shares}, Commission={_Commission}, Profit={_Profit}")]
    [Obfuscation(Feature = "properties renaming")]
    public class Position : EntityBase
	{
		// Members
		private Instrument			_Instrument;
        /// <summary>
        /// Both loaders and Update use this value. Every query inner-joins Accounts on it, so a
        /// position whose account row is missing is left out of all result sets.
        /// </summary>
        private long _AccountID;
        public long AccountID { get { return this._AccountID; } set { this._AccountID = value; } }

		private DateTime			_StartDate;
		/// <summary>
		/// A null end date means the position is open. IsClosed and RMultiple test only this field,
		/// so closing a position means setting it and reopening means clearing it.
		/// </summary>
		private DateTime?	_EndDate;
		/// <summary>
		/// Bit set stored as an int column. MAE_MFE_Finished sets and clears one bit of it.
		/// </summary>
		private PositionFlag _Flags;
		
		/// <summary>
		/// Kept as an int so Fill and Update move it straight to and from the LongOrShort column;
		/// the LongOrShort property casts it to PositionDirection.
		/// </summary>
		private int					_LongOrShort;	
        /// <summary>
        /// Comes from the Accounts.Name alias in the projection. Neither Insert nor Update writes
        /// it, so a value set through the public setter lasts only in memory.
        /// </summary>
        private string _AccountName;

		private decimal				_Commission;
		private decimal				_CommissionInBase;
        private decimal _Shares;
		/// <summary>
		/// ProfitPercentage divides by Shares minus ActualShares, so the two must be kept in step
		/// by whatever code sets them.
		/// </summary>
		private decimal				_ActualShares;		
		/// <summary>
		/// Read as a non-nullable DateTime, which is why the Insert text writes a fixed literal
		/// into this column instead of leaving it null.
		/// </summary>
		private DateTime			_LastTradeDate;		
		private decimal				_AverageOpenPrice;
		private decimal				_AverageClosePrice;
        private decimal _Profit;
		private decimal				_ProfitInBase;
        private decimal _Offset;
        /// <summary>
        /// Added, not subtracted, in NetProfitInBase, just as _Offset is in NetProfit.
        /// </summary>
        private decimal _OffsetInBase;
        private decimal? _Stop, _Target;
		private decimal?			_InitialRisk;
		private decimal?			_InitialRiskPercent;

		private decimal?			_CurrentRisk;
		private decimal?			_CurrentRiskPercent;

		private decimal?			_MAE;
		private decimal?			_MFE;

		// сохраняем в трейдинговой валюте позы
		private decimal?			_MAETradeCcy;
		private decimal?			_MFETradeCcy;

		/// <summary>
		/// Key shared with the ComplexPositions_X_OpenTradeID and VirtualAccount_X_Positions joins.
		/// Assign binds orders to it when the position is not a split.
		/// </summary>
		private long		_OpenTradeID;
		
		private decimal?			_Points;
		
		private decimal?			_RiskReward;
        private Special _Special;
        private decimal? _NetPLToEquity;
		/// <summary>
		/// When set, Assign binds orders to this ID instead of OpenTradeID.
		/// </summary>
		private long? _SplitPositionID;
        
        public PositionFlag Flags { get { return this._Flags; } set { this._Flags = value; } }


        // Properties
        [Browsable(false)]
        public Instrument Instrument { get { return this._Instrument; } }

        // position's life time
		public DateTime StartDate { get { return this._StartDate; } set { this._StartDate = value; } }
        public DateTime? EndDate { get { return this._EndDate; } set { this._EndDate = value; } }
        /// <summary>
        /// True as soon as EndDate holds any value, whatever that value is.
        /// </summary>
        public bool IsClosed { get { return this._EndDate.HasValue; } }
        public DateTime LastTradeDate { get { return this._LastTradeDate; } internal set { this._LastTradeDate = value; } }
        
        // used internally for calculations, derived value
        public decimal AverageOpenPrice { get { return this._AverageOpenPrice; } internal set { this._AverageOpenPrice = value; } }
		public decimal AverageClosePrice { get { return this._AverageClosePrice; } internal set { this._AverageClosePrice = value; } }
        // for open positions
		public decimal UnrealizedProfit { get { return decimal.Zero;  } }
        
        // also dereived values, used for representation and calculations
        public decimal Shares { get { return this._Shares; } internal set { this._Shares = value; } }
        public decimal ActualShares { get { return this._ActualShares; } internal set { this._ActualShares = value; } }
        
        // the big values that are dervied from everything above
		public decimal Profit { get { return this._Profit; } internal set { this._Profit = value; } }
		public decimal ProfitInBase { get { return this._ProfitInBase; } set { this._ProfitInBase = value; } }
        public decimal ProfitPercentage
        {
            get
            {
                // Returns zero rather than dividing by zero when the open price is zero or Shares
                // equals ActualShares.
                if (this.AverageOpenPrice == decimal.Zero || this.Shares - this.ActualShares == decimal.Zero)
                    return decimal.Zero;
                // The result is a fraction, not a percentage. Profit 50, Shares 10, ActualShares
                // 0, open price 20, multiplier 1 gives 50 / |10 * 20 * 1| = 0.25. Needs Instrument
                // to be set, which Fill always does.
                return this.Profit / Math.Abs((this.Shares - this.ActualShares) * this.AverageOpenPrice * this.Instrument.Multiplier);
            }
        }
		/// <summary>
		/// Commission is taken as an absolute value, so it lowers profit whichever sign it was
		/// stored with. Profit 100, Commission -4, Offset 2 gives 100 - 4 + 2 = 98.
		/// </summary>
		public decimal NetProfit { get { return this.Profit - Math.Abs(this.Commission) + this._Offset; } }
        /// <summary>
        /// Same sum in base currency. RMultiple divides this value, not NetProfit.
        /// </summary>
        public decimal NetProfitInBase { get { return this.ProfitInBase - Math.Abs(this.CommissionInBase) + this._OffsetInBase; } }

        // position's direction
		public PositionDirection LongOrShort
		{
			// The stored int is cast without a check, so a number that names no PositionDirection
			// member still comes back as that number.
			get { return (PositionDirection)this._LongOrShort; }
			internal set { this._LongOrShort = (int)value; }
		}

		public decimal Commission
		{
			get	{ return this._Commission; }
            set { this._Commission = value; }
		}

		public decimal CommissionInBase
		{
			get	{ return this._CommissionInBase; }
			set { this._CommissionInBase = value; }
		}

        // informative fields
        public string AccountName { get { return this._AccountName; } set { this._AccountName = value; } }

        // risk && stops && targets
		public decimal? InitialRisk
		{
			get { return this._InitialRisk; }
			set { this._InitialRisk = value; }
		}

		public decimal? InitialRiskPercent
		{
			get { return this._InitialRiskPercent; }
			set { this._InitialRiskPercent = value; }
		}

		public decimal? CurrentRisk
		{
			get { return this._CurrentRisk; }
			set { this._CurrentRisk = value; }
		}
		
		public decimal? CurrentRiskPercent
		{ 
			get { return this._CurrentRiskPercent; }
			set { this._CurrentRiskPercent = value; }
		}

		public decimal? MAE
		{
			get { return this._MAE; }
			set { this._MAE = value; }
		}

		public decimal? MFE
		{
			get { return this._MFE; }
			set { this._MFE = value; }
		}

		public decimal? MAETradeCcy
		{
			get { return this._MAETradeCcy; }
			set { this._MAETradeCcy = value; }
		}

		public decimal? MFETradeCcy
		{
			get { return this._MFETradeCcy; }
			set { this._MFETradeCcy = value; }
		}

		public bool MAE_MFE_Finished
		{
			// Reads the MAE_MFE_Finished bit from Flags.
			get { return this.Flags.HasFlag(PositionFlag.MAE_MFE_Finished); }
			// Setting true adds the bit and setting false removes it through the Add and Remove
			// helpers. All other bits in Flags stay as they were.
			set { this.Flags = value ? this.Flags.Add(PositionFlag.MAE_MFE_Finished) : this.Flags.Remove(PositionFlag.MAE_MFE_Finished); }
		}

        // various offset as cash that will increase the current balance of the position
		public decimal Offset
		{
			get { return this._Offset; }
			set { this._Offset = value; }
		}

		public decimal OffsetInBase
		{
			get { return this._OffsetInBase; }
			set { this._OffsetInBase = value; }
		}

        public decimal? Stop { get { return this._Stop; } set { this._Stop = value; } }
        public decimal? Target { get { return this._Target; } set { this._Target = value; } }


		public long OpenTradeID
		{
			get { return this._OpenTradeID; }
			set { this._OpenTradeID = value; }
		}
		
		public decimal? Points
		{
			get { return this._Points; }
			set { this._Points = value; }
		}

		public decimal? RiskReward
		{
			get { return this._RiskReward; }
			set { this._RiskReward = value; }
		}

        public Special SpecialType { get { return this._Special; } set { this._Special = value; } }

        public decimal? RMultiple
        {
            get
            {
                // Null unless the position is closed and InitialRisk is present and nonzero.
                // NetProfitInBase 295 with InitialRisk 100 gives 2.95.
                return (this.IsClosed && this.InitialRisk != null && this.InitialRisk.Value != decimal.Zero) ? this.NetProfitInBase / this.InitialRisk.Value : default(decimal?);  
            }
        }        

        public decimal? NetPLToEquity { get { return this._NetPLToEquity; } internal set { this._NetPLToEquity = value; } }

        // if set, refers to the Position that this one is split version of
        public long? SplitPositionID { get { return this._SplitPositionID; } set { this._SplitPositionID = value; } } // contains the ID
        /// <summary>
        /// True when SplitPositionID holds a value.
        /// </summary>
        public bool IsSplitPosition { get { return this._SplitPositionID != null; } }

		// Constructor
#region Database Access Implementation
		protected Position(long id) : base(id) { }

		/// <summary>
		/// Inserts a new row that carries only these five values and then returns it read back
		/// through Load, so the result has its Instrument and AccountName filled. The result is
		/// null if that read finds no row.
		/// </summary>
		public static Position Create(long instrumentID, DateTime startDate, long accountID, PositionDirection longorShort, long openTradeID)
		{
			// CreateEntity runs the Insert text. Its result is passed to Load as the new row's ID.
			return Position.Load(Position.CreateEntity(Position.Metadata.CommandTexts.Insert, delegate(DbCommand cmd)
				{
					DALHelper.AddParam(cmd, Position.Metadata.Columns.InstrumentID, instrumentID);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.StartDate, startDate);
                    DALHelper.AddParam(cmd, Position.Metadata.Columns.AccountID, accountID);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.LongOrShort, (int)longorShort);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.OpenTradeID, openTradeID);
				}));
		}

        /// <summary>
        /// Writes every column of one row by ID. The statement has no partial form, so a caller
        /// must pass the current value of every field, not only the ones it changed.
        /// </summary>
        public static void Update(long id, DateTime startDate, DateTime? endDate, long instrumentID, int longOrShort, 
				decimal commission, decimal commissionInBase, decimal shares, decimal actualShares, 
				DateTime lastTradeDate, decimal averagePrice, decimal averageClosePrice, 
				decimal profit, decimal profitInBase,
				decimal? initialRisk, decimal? initialRiskPercent, 
				decimal? currentRisk, decimal? currentRiskPercent,
				decimal? mae, decimal? mfe, decimal? maeTradeCcy, decimal? mfeTradeCcy,
				decimal offset, decimal offsetInBase,
				decimal? stop, decimal? target,
				long accountID, long openTradeID,
				decimal? points, decimal? riskReward, Special special, decimal? netPLToEquity,
				long? splitPositionID,
				PositionFlag flags)
		{
			// Each parameter name is a Columns entry matching a placeholder in the Update text, so
			// renaming one side requires renaming the other.
			Position.UpdateEntity(Position.Metadata.CommandTexts.Update, delegate(DbCommand cmd)
				{
					// The row key comes from the base class metadata, not from this class's
					// Columns.
					DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.StartDate, startDate);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.InstrumentID, instrumentID);
					// Nullable values go through AddNullableParam so an open position writes a
					// null EndDate.
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.EndDate, endDate);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.LongOrShort, longOrShort);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.Commission, commission);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.CommissionInBase, commissionInBase);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.Shares, shares);
                    DALHelper.AddParam(cmd, Position.Metadata.Columns.AccountID, accountID);
                    DALHelper.AddParam(cmd, Position.Metadata.Columns.ActualShares, actualShares);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.LastTradeDate, lastTradeDate);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.AveragePrice, averagePrice);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.AverageClosePrice, averageClosePrice);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.Profit, profit);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.ProfitInBase, profitInBase);

                    DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.InitialRisk, initialRisk);
                    DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.InitialRiskPercent, initialRiskPercent);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.CurrentRisk, currentRisk);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.CurrentRiskPercent, currentRiskPercent);

					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.MAE, mae);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.MFE, mfe);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.MAETradeCcy, maeTradeCcy);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.MFETradeCcy, mfeTradeCcy);

					DALHelper.AddParam(cmd, Position.Metadata.Columns.Offset, offset);
					DALHelper.AddParam(cmd, Position.Metadata.Columns.OffsetInBase, offsetInBase);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.Stop, stop);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.Target, target);

					DALHelper.AddParam(cmd, Position.Metadata.Columns.OpenTradeID, openTradeID);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.Points, points);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.RiskReward, riskReward);
					// Special is written as its int value, and Fill casts it back.
					DALHelper.AddParam(cmd, Position.Metadata.Columns.Special, (int)special);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.NetPLToEquity, netPLToEquity);
					DALHelper.AddNullableParam(cmd, Position.Metadata.Columns.SplitPositionID, splitPositionID);
					// Flags is written as an int, so every bit set in memory is saved.
					DALHelper.AddParam(cmd, Position.Metadata.Columns.Flags, (int)flags);
				});
        }

		/// <summary>
		/// Saves from the backing fields, not the properties. It reads _Instrument.ID, so the
		/// instance must have been filled, which all loaders in this class do.
		/// </summary>
		public override void Update()
		{
			Position.Update(this.ID, this._StartDate, this._EndDate, this._Instrument.ID, this._LongOrShort,
				this._Commission, this._CommissionInBase, this._Shares, this._ActualShares,
				this._LastTradeDate, this._AverageOpenPrice, this._AverageClosePrice,
				this._Profit, this._ProfitInBase, this._InitialRisk, this._InitialRiskPercent,
				this._CurrentRisk, this._CurrentRiskPercent,
				this._MAE, this._MFE, this._MAETradeCcy, this._MFETradeCcy,
				this._Offset, this._OffsetInBase,
				this._Stop, this._Target,
				this._AccountID, this._OpenTradeID, this._Points, this._RiskReward, this._Special, this._NetPLToEquity, this._SplitPositionID, this._Flags);
		}

		/// <summary>
		/// Runs LoadWithInstrument for one ID and returns null when no row is found rather than a
		/// half-filled object.
		/// </summary>
		public static Position Load(long id)
		{
            Position entity = new Position(id);
            bool success = LoadEntity(Position.Metadata.CommandTexts.LoadWithInstrument, entity, Position.Fill);
            return success ? entity : null;
		}

		/// <summary>
		/// Copies one projection row into the entity. It reads instrument columns and AccountName
		/// as well as Positions columns, so it only works on rows from the ProjectionBase queries.
		/// </summary>
		private static void Fill(Position entity, DbDataReader reader)
		{
			// fill instrument
			long instrumentID = DALHelper.GetInt64(reader, Position.Metadata.Columns.InstrumentID);
			// The Instrument gets its ID from the position's InstrumentID column, and
			// Instrument.Fill reads its remaining fields from the same reader row.
			entity._Instrument = new Instrument(instrumentID);
			PriraTor.ObjectModel.Instrument.Fill(entity._Instrument, reader);
			
			entity._StartDate = DALHelper.GetDateTime(reader, Position.Metadata.Columns.StartDate);
			entity._EndDate = DALHelper.GetNullableDateTime(reader, Position.Metadata.Columns.EndDate);

			// Read as a raw int into the backing field, with the enum cast left to the LongOrShort
			// property.
			entity._LongOrShort = DALHelper.GetInt32(reader, Position.Metadata.Columns.LongOrShort);

			entity._Commission = DALHelper.GetDecimal(reader, Position.Metadata.Columns.Commission);
			entity._CommissionInBase = DALHelper.GetDecimal(reader, Position.Metadata.Columns.CommissionInBase);
			entity._Shares = DALHelper.GetDecimal(reader, Position.Metadata.Columns.Shares);
			entity._ActualShares = DALHelper.GetDecimal(reader, Position.Metadata.Columns.ActualShares);
			entity._LastTradeDate = DALHelper.GetDateTime(reader, Position.Metadata.Columns.LastTradeDate);
			entity._AverageOpenPrice = DALHelper.GetDecimal(reader, Position.Metadata.Columns.AveragePrice);
			entity._AverageClosePrice = DALHelper.GetDecimal(reader, Position.Metadata.Columns.AverageClosePrice);
			entity._Profit = DALHelper.GetDecimal(reader, Position.Metadata.Columns.Profit);
			entity._ProfitInBase = DALHelper.GetDecimal(reader, Position.Metadata.Columns.ProfitInBase);

            entity._AccountID = DALHelper.GetInt64(reader, Position.Metadata.Columns.AccountID);
			// Filled from the alias that ProjectionBase gives Accounts.Name.
			entity._AccountName = DALHelper.GetString(reader, Position.Metadata.Columns.AccountName);

			entity._InitialRisk = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.InitialRisk);
			entity._InitialRiskPercent = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.InitialRiskPercent);

			entity._CurrentRisk = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.CurrentRisk);
			entity._CurrentRiskPercent = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.CurrentRiskPercent);

			entity._MAE = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.MAE);
			entity._MFE = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.MFE);
			entity._MAETradeCcy = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.MAETradeCcy);
			entity._MFETradeCcy = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.MFETradeCcy);

			entity._Offset = DALHelper.GetDecimal(reader, Position.Metadata.Columns.Offset);
			entity._OffsetInBase = DALHelper.GetDecimal(reader, Position.Metadata.Columns.OffsetInBase);
			entity._Stop = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.Stop);
			entity._Target = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.Target);

			entity._OpenTradeID = DALHelper.GetInt64(reader, Position.Metadata.Columns.OpenTradeID);

			entity._Points = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.Points);
			entity._RiskReward = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.RiskReward);

			// Both enums come back through unchecked casts of the stored ints.
			entity._Special = (Special)DALHelper.GetInt32(reader, Position.Metadata.Columns.Special);
			entity._NetPLToEquity = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.NetPLToEquity);
			entity._SplitPositionID = DALHelper.GetNullableInt64(reader, Position.Metadata.Columns.SplitPositionID);
			entity._Flags = (PositionFlag)DALHelper.GetInt32(reader, Position.Metadata.Columns.Flags);	
		}


		// Entity-Specific Methods
		public override void Delete() //Delete Action
		{
			// Deletes this instance's row by its ID.
			this.DeleteEntity(Position.Metadata.CommandTexts.Delete);
		}

		public static void Delete(PositionExt pos)
		{
			// Deletes by the ID of a PositionExt without loading a Position first.
			Position.DeleteEntity(Position.Metadata.CommandTexts.Delete, pos.ID);
		}

		public static void DeleteByInstrument(long id)
		{
			// Removes every position of one instrument in a single statement, however many rows
			// that is.
			DbCommand cmd = DALHelper.CreateSqlCommand(Position.Metadata.CommandTexts.DeleteByInstrumentID);
			DALHelper.AddParam(cmd, Position.Metadata.Columns.InstrumentID, id);
			DALHelper.ExecuteNonQuery(cmd);
		}
#endregion

#region List Load Methods

        // Published Methods
        public static Position[] GetAll()
		{
			// All positions with their instrument and account, in no stated order.
			return Position.GetAll(Position.Metadata.CommandTexts.GetAll, (id) => new Position(id), Position.Fill);
		}        
		
		public static Position[] GetByInstrumentID(long instrumentID)
		{			
			// Results are ordered by StartDate.
			return Position.GetByID<Position>(instrumentID, Position.Metadata.CommandTexts.GetByInstrumentID, Position.Metadata.Columns.InstrumentID, (id) => new Position(id), Position.Fill);
		}

		public static Position[] GetByComplexPositionID(long complexPositionID)
		{
			// Uses the Params name because the filter is on the link table's ComplexPositionID,
			// not on a Positions column.
			return Position.GetByID<Position>(complexPositionID, Position.Metadata.CommandTexts.GetByComplexPositionID, Position.Metadata.Params.ComplexPositionID, (id) => new Position(id), Position.Fill);
		}
        
        public static Position[] GetAllVirtualizedPositionsForAnAccount(long accountID)
		{
			// Matches positions through VirtualAccount_X_Positions by OpenTradeID. Here AccountID
			// is the link table's account, not the position's own.
			return Position.GetByID<Position>(accountID, Position.Metadata.CommandTexts.GetAllVirtualizedPositions, Position.Metadata.Columns.AccountID, (id) => new Position(id), Position.Fill);
		}

        /// <summary>
        /// Matches positions that are still open, that ended on or after the date, or that started
        /// on or after it.
        /// </summary>
        public static Position[] GetAllPositionsAfterADate(DateTime date) => GetByDateSQL(Position.Metadata.CommandTexts.GetAllPositionsAfterADate, date);

        /// <summary>
        /// Binds the single Date parameter and passes the text on to GetByParams.
        /// </summary>
        static private Position[] GetByDateSQL(string sql, DateTime date)
		{
			return Position.GetByParams(sql, delegate(DbCommand cmd)
				{
					DALHelper.AddParam(cmd, Position.Metadata.Params.Date, date);
				});
		}

		/// <summary>
		/// The caller's action adds the parameters before the command runs. Each row becomes one
		/// Position, kept in query order.
		/// </summary>
		static private Position[] GetByParams(string sql, Action<DbCommand> paramsAction)
		{
			List<Position> positions = new List<Position>();
			DbCommand cmd = DALHelper.CreateSqlCommand(sql);
			paramsAction(cmd);
			using (DbDataReader reader = DALHelper.ExecuteReader(cmd))
			{
				while (reader.Read())
				{
                    // The entity ID comes from the row's ID column before Fill copies the rest.
                    Position position = new Position(DALHelper.GetInt64(reader, EntityBase.Metadata.Columns.ID));
					Position.Fill(position, reader);
					positions.Add(position);
				}
			}

			// Empty array, not null, when no rows match.
			return positions.ToArray();
		}

        public static Position[] GetAllPositionsAfterDateForAnUnderlyingSymbol(DateTime startDate, DateTime endDate, string underlyingSymbol)
        {
            // StartDate must fall between the two bounds, both inclusive. The symbol is matched
            // against either UnderlyingSymbol or Ticker, so positions in the underlying itself are
            // included.
            return LoadMultipleByParams(Position.Metadata.CommandTexts.GetPositionByUnderlyingAfterADate, (p) => new Position(p), Fill, delegate (DbCommand cmd)
			{
					DALHelper.AddParam(cmd, Position.Metadata.Params.StartDate, startDate);
                    DALHelper.AddParam(cmd, Position.Metadata.Params.EndDate, endDate);
                    DALHelper.AddParam(cmd, Position.Metadata.Params.UnderlyingSymbol, underlyingSymbol);
		});
	}


        public static Position[] GetAllStockAndOptionsPositions(long accountID)
        {
            // Filters on two instrument type codes and the position's account.
            return Position.GetByID<Position>(accountID, Position.Metadata.CommandTexts.GetAllOptionsPositions, Position.Metadata.Columns.AccountID, (id) => new Position(id), Position.Fill);
		}
        
        public static Position[] GetByAccountID(long accountID)
		{
			return Position.GetByID<Position>(accountID, Position.Metadata.CommandTexts.GetByAccountID, Position.Metadata.Columns.AccountID, (id) => new Position(id), Position.Fill);
		}

		public static Position[] GetFuturesAccountID(long accountID)
		{
			// Filters on one instrument type code and orders by StartDate.
			return Position.GetByID<Position>(accountID, Position.Metadata.CommandTexts.GetFuturesByAccountID, Position.Metadata.Columns.AccountID, (id) => new Position(id), Position.Fill);
		}

        public static void Assign(PositionExt pos, IOrder order)
        {
            // Exactly one binding is set: the split ID when there is one, otherwise the open trade
            // ID.
            if(pos.SplitPositionID != null)
                order.BindSplitPositionID = pos.SplitPositionID.Value;
            else
                order.BindOpenTradeID = pos.OpenTradeID;

            // The order is saved right away with the new binding.
            Order.Update(order);
        }

        internal static int GetCount()
		{
			// Returns the first column of the first row.
			using (DbDataReader reader = DALHelper.CreateReader(Position.Metadata.CommandTexts.GetCount))
			{
				while (reader.Read())
				{
					return DALHelper.GetInt32(reader, 0);
				}
			}
			// Reached only if the reader yields no row at all.
			throw new Exception("DB consystency error");
		}

#endregion

#region Metadata

		/// <summary>
		/// Holds the SQL texts and column and parameter names used by the methods above. The
		/// Columns strings also serve as parameter names in the Insert and Update texts.
		/// </summary>
		protected static class Metadata
		{
			// Enums
			public static class Columns
			{
				// Table Columns
				public static readonly string InstrumentID = "InstrumentID";
				/// <summary>
				/// Each name here must match a Positions column or a ProjectionBase alias, because
				/// Fill reads by these names.
				/// </summary>
				public static readonly string StartDate = "StartDate";
				public static readonly string EndDate = "EndDate";

				public static readonly string AccountID = "AccountID";
				public static readonly string AccountName = "AccountName";

				public static readonly string Commission = "Commission";
				public static readonly string CommissionInBase = "CommissionInBase";

				public static readonly string LongOrShort = "LongOrShort";
				public static readonly string Shares = "Shares";
				public static readonly string ActualShares = "ActualShares";
				public static readonly string LastTradeDate = "LastTradeDate";

       			public static readonly string AveragePrice = "AveragePrice";
       			public static readonly string AverageClosePrice = "AverageClosePrice";
				public static readonly string Profit = "Profit";
				public static readonly string ProfitInBase = "ProfitInBase";

				public static readonly string Offset = "Offset";
				public static readonly string OffsetInBase = "OffsetInBase";
				
				public static readonly string InitialRisk = "InitialRisk";
				public static readonly string InitialRiskPercent = "InitialRiskPercent";

				public static readonly string CurrentRisk = "CurrentRisk";
				public static readonly string CurrentRiskPercent = "CurrentRiskPercent";

				public static readonly string MAE = "MAE";
				public static readonly string MFE = "MFE";

				public static readonly string MAETradeCcy = "MAETradeCcy";
				public static readonly string MFETradeCcy = "MFETradeCcy";

				public static readonly string Stop = "Stop";
				public static readonly string Target = "Target";

                public static readonly string OpenTradeID = "OpenTradeID";

                public static readonly string Points = "Points";
				public static readonly string RiskReward = "RiskReward";

				public static readonly string Special = "Special";
                public static readonly string NetPLToEquity = "NetPLToEquity";
                public static readonly string SplitPositionID = "SplitPositionID";
                public static readonly string Flags = "Flags";
			}

			/// <summary>
			/// Names for query parameters that are not plain Positions column filters.
			/// </summary>
			public static class Params
			{
				public static readonly string Date = "Date";
				public static readonly string ComplexPositionID = "ComplexPositionID";
				public static readonly string UnderlyingSymbol = "UnderlyingSymbol";
				public static readonly string StartDate = "StartDate";
				public static readonly string EndDate = "EndDate";
			}

			public static class CommandTexts
			{
				// Projection Command Texts
				private static readonly string ProjectionBase = @"SELECT Positions.*, Accounts.Name as AccountName,
                    Instruments.Ticker, Instruments.Description, Instruments.ISOCurrencySymbol, Instruments.Type, 
					Instruments.Multiplier, Instruments.ExpirationDate, Instruments.OptionType, Instruments.Strike, 
					Instruments.UnderlyingSymbol, Instruments.UnderlyingInstrumentID, Instruments.PriceHistoryLastUpdated, 
                    Instruments.IFlags, Instruments.PrimaryExchange, Instruments.TickSize, Instruments.DownloadSymbol,
                    Instruments.SpreadType, Instruments.ConId, Instruments.PriceHistoryLastUpdatedIntraday";
				/// <summary>
				/// Ends with a space, so texts that append an INNER JOIN or WHERE with no leading
				/// space still produce valid SQL.
				/// </summary>
				private static readonly string JoinClauses = @" FROM Positions INNER JOIN Instruments ON Positions.InstrumentID = Instruments.ID
                                        INNER JOIN Accounts ON Positions.AccountID = Accounts.ID ";

				/// <summary>
				/// Single-row form used by Load and, through it, by Create.
				/// </summary>
				public static readonly string LoadWithInstrument = ProjectionBase + JoinClauses + " WHERE Positions.ID=@ID";
				public static readonly string GetAll = ProjectionBase + JoinClauses;
				public static readonly string GetByInstrumentID = ProjectionBase + JoinClauses + " WHERE InstrumentID=@InstrumentID ORDER BY StartDate";
				/// <summary>
				/// Adds a third join on the link table after JoinClauses and excludes one
				/// instrument type code.
				/// </summary>
				public static readonly string GetByComplexPositionID = ProjectionBase + JoinClauses + @"INNER JOIN ComplexPositions_X_OpenTradeID ON ComplexPositions_X_OpenTradeID.OpenTradeID = Positions.OpenTradeID WHERE ComplexPositions_X_OpenTradeID.ComplexPositionID = @ComplexPositionID AND Instruments.Type != '10' ORDER BY Positions.StartDate";
				public static readonly string GetByAccountID = ProjectionBase + JoinClauses + " WHERE (Positions.AccountID = @AccountID)";
				public static readonly string GetFuturesByAccountID = ProjectionBase + JoinClauses + " WHERE Instruments.Type=2 AND Positions.AccountID = @AccountID ORDER BY StartDate";
				public static readonly string GetByDate = ProjectionBase + JoinClauses + " WHERE StartDate<=@Date AND (EndDate>=@Date OR EndDate is null)";
                /// <summary>
                /// The three OR terms match the description on GetAllPositionsAfterADate.
                /// </summary>
                public static readonly string GetAllPositionsAfterADate = ProjectionBase + JoinClauses + " WHERE EndDate>=@Date OR EndDate is null OR StartDate>=@Date";
                public static readonly string GetAllOptionsPositions = ProjectionBase + JoinClauses + " WHERE (Instruments.Type = 4 OR Instruments.Type = 1) AND Positions.AccountID = @AccountID";
                public static readonly string GetPositionByUnderlyingAfterADate = ProjectionBase + JoinClauses + @" WHERE Instruments.Type != 10 AND Positions.StartDate >= @StartDate AND Positions.StartDate <= @EndDate AND (Instruments.UnderlyingSymbol = @UnderlyingSymbol OR Instruments.Ticker = @UnderlyingSymbol)";
                public static readonly string GetAllVirtualizedPositions = ProjectionBase + JoinClauses + @"INNER JOIN VirtualAccount_X_Positions ON Positions.OpenTradeID = VirtualAccount_X_Positions.OpenTradeID WHERE VirtualAccount_X_Positions.AccountID = @AccountID";

                // Action Command Texts
				public static readonly string Delete = "DELETE FROM Positions WHERE ID=@ID";
				public static readonly string DeleteByInstrumentID = @"DELETE FROM Positions WHERE InstrumentID=@InstrumentID";
				/// <summary>
				/// Offset is in brackets so it is read as a column name and not the T-SQL OFFSET
				/// keyword. Each placeholder matches a parameter added in the static Update.
				/// </summary>
				public static readonly string Update = @"UPDATE Positions SET InstrumentID=@InstrumentID, StartDate=@StartDate, EndDate=@EndDate, LongOrShort=@LongOrShort, Commission=@Commission, CommissionInBase=@CommissionInBase, Shares=@Shares, ActualShares=@ActualShares, LastTradeDate=@LastTradeDate, AveragePrice=@AveragePrice, AverageClosePrice=@AverageClosePrice, Profit=@Profit, ProfitInBase=@ProfitInBase, AccountID=@AccountID, InitialRisk=@InitialRisk, InitialRiskPercent=@InitialRiskPercent, CurrentRisk=@CurrentRisk, CurrentRiskPercent=@CurrentRiskPercent, MAE=@MAE, MFE=@MFE, MAETradeCcy=@MAETradeCcy, MFETradeCcy=@MFETradeCcy, [Offset]=@Offset, OffsetInBase=@OffsetInBase, Stop=@Stop, Target=@Target, OpenTradeID=@OpenTradeID, Points=@Points, RiskReward=@RiskReward, Special=@Special, NetPLToEquity=@NetPLToEquity, SplitPositionID=@SplitPositionID, Flags=@Flags  WHERE ID=@ID";
				/// <summary>
				/// Fills most numeric columns with zero, SplitPositionID with NULL, and
				/// LastTradeDate with a literal. EndDate is not listed, so it gets whatever the
				/// table supplies.
				/// </summary>
				public static readonly string Insert = "INSERT INTO Positions (InstrumentID, StartDate, LongOrShort, Commission, CommissionInBase, Shares, ActualShares, AveragePrice, LastTradeDate, Profit, ProfitInBase, AverageClosePrice, AccountID, [Offset], OffsetInBase, OpenTradeID, Points, RiskReward, Special, NetPLToEquity, SplitPositionID, Flags) VALUES (@InstrumentID, @StartDate, @LongOrShort, 0, 0, 0, 0, 0, '1900.1.1', 0, 0, 0, @AccountID, 0, 0, @OpenTradeID, 0, 0, 0, 0, NULL, 0)";

				/// <summary>
				/// Read by GetCount from column 0 of the first row.
				/// </summary>
				public static readonly string GetCount = "SELECT Count(*) FROM Positions ";
			}
		}
#endregion
    }
}
