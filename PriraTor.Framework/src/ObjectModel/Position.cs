/*
 * Keeps one trading position row together with its joined instrument and account name, and works
 * out its money figures from orders, trades, cash transactions, equity history and the last price.
 * The static CRUD methods build SQL from the Metadata strings and send every result row through
 * LoadWithInstrument, which fills all fields and a fresh Instrument from that same row. The
 * Calculate methods only change fields in memory, so a caller must call Update afterwards to store
 * them. RecalculateAll runs the order-based values first, then offsets, and only then points and
 * NetPLToEquity, because those two read NetProfit and NetProfitInBase, which include the offsets.
 * RolloverFutures walks each account's futures positions per underlying symbol in start order and
 * folds a closed contract into the next one through RolloverFuturesPair, which moves the trades,
 * merges the figures, saves the later row and deletes the earlier one.
 */
using MathNet.Numerics.Distributions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reactive.Linq;
using PriraTor.Common;
using PriraTor.Framework;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.Utils;
using PriraTor.Framework.Utils.DAL;
using PriraTor.Framework.Utils.DAL.Model;
using PriraTor.Framework.Utils.Logging;
using PriraTor.ServiceModel;

namespace PriraTor.ObjectModel
{
    [System.Diagnostics.DebuggerDisplay("Position Type={_Instrument.SpreadType_} StartDate={_StartDate}, EndDate={_EndDate}, Shares={_Shares}, Commission={_Commission}, Profit={_Profit}")]
    public partial class Position : EntityBase
    {
        #region Private Members

        /// <summary>
        /// Filled only by LoadWithInstrument from the joined instrument columns; Update,
        /// ProfitPercentage, CalculatePoints and the risk methods all dereference it.
        /// </summary>
        private Instrument _Instrument;
        private long _AccountID;
        private DateTime _StartDate;
        /// <summary>
        /// A null end date is what marks the position as open; IsClosed, RMultiple,
        /// CalculateNetPLToEquity and CalculateCurrentRiskStd all branch on it.
        /// </summary>
        private DateTime? _EndDate = null;
        /// <summary>
        /// Kept as the raw integer read from the LongOrShort column and cast to PositionDirection
        /// only in the property.
        /// </summary>
        private int _LongOrShort;
        private string _AccountName;
        /// <summary>
        /// ProfitPercentage treats Shares minus ActualShares as the quantity behind Profit, while
        /// CalculateCurrentRiskStd multiplies by ActualShares alone; the InBase fields hold the
        /// same figures in the account's base currency.
        /// </summary>
        private decimal _Commission, _CommissionInBase, _Shares, _ActualShares, _Profit, _ProfitInBase;
        private DateTime _LastTradeDate;
        /// <summary>
        /// While the open average is 0, ProfitPercentage returns 0 instead of dividing by it.
        /// </summary>
        private decimal _AveragePrice = 0, _AverageClosePrice = 0;
        private decimal? _InitialRisk;
        private decimal? _InitialRiskPercent;
        private decimal? _CurrentRisk;
        private decimal? _CurrentRiskPercent;
        private decimal? _MAE;
        private decimal? _MFE;
        private decimal? _MAETradeCcy;
        private decimal? _MFETradeCcy;
        /// <summary>
        /// Rebuilt by CalculateOffsets as the sum of the position's cash transactions and added
        /// into NetProfit and NetProfitInBase.
        /// </summary>
        private decimal _Offset = 0, _OffsetInBase = 0;
        private decimal? _Stop;
        private decimal? _Target;
        private long _OpenTradeID;
        private decimal? _Points;
        private decimal? _RiskReward;
        private Special _Special = Special.None;
        private decimal? _NetPLToEquity;
        /// <summary>
        /// When set, Assign binds orders and cash transactions through this ID instead of
        /// OpenTradeID.
        /// </summary>
        private long? _SplitPositionID;
        /// <summary>
        /// Bit set stored as one integer in the Flags column; only MAE_MFE_Finished reads or writes
        /// it.
        /// </summary>
        private FlagType _Flags = FlagType.None;

        /// <summary>
        /// The Flags attribute lets values combine bitwise; the Add and Remove helpers set or clear
        /// single bits without touching the others.
        /// </summary>
        [Flags]
        public enum FlagType
        {
            /// <summary>
            /// Each member must be a distinct power of two, because the stored integer is tested
            /// bit by bit.
            /// </summary>
            MAE_MFE_Finished = 1
        }

        #endregion Private Members

        #region Public Access Members

        /// <summary>
        /// Browsable(false) keeps this property out of designer and property grid views.
        /// </summary>
        [Browsable(false)]
        public Instrument Instrument { get { return _Instrument; } }
        /// <summary>
        /// Builds a new collection bound to this position on every read, so a caller that loops it
        /// several times gets a separate collection each time.
        /// </summary>
        public PositionPTradeCollection Trades { get { return new PositionPTradeCollection(this); } }

        public long AccountID { get { return _AccountID; } set { _AccountID = value; } }

        public DateTime StartDate { get { return _StartDate; } set { _StartDate = value; } }
        public DateTime? EndDate { get { return _EndDate; } set { _EndDate = value; } }
        /// <summary>
        /// Like Trades, a new collection is built on every access; cache the result when it is
        /// needed more than once.
        /// </summary>
        public PositionOrderCollection Orders { get { return new PositionOrderCollection(this); } }
        public PositionCashTransactionCollection CashTransactions { get { return new PositionCashTransactionCollection(this); } }

        /// <summary>
        /// Depends only on EndDate; shares or profit play no part in whether a position counts as
        /// closed.
        /// </summary>
        public bool IsClosed { get { return _EndDate.HasValue; } }
        public DateTime LastTradeDate { get { return _LastTradeDate; } internal set { _LastTradeDate = value; } }

        public decimal AverageOpenPrice { get { return _AveragePrice; } internal set { _AveragePrice = value; } }
        public decimal AverageClosePrice { get { return _AverageClosePrice; } internal set { _AverageClosePrice = value; } }
        public decimal UnrealizedProfit { get { return 0; } }

        public decimal Shares { get { return _Shares; } internal set { _Shares = value; } }
        public decimal ActualShares { get { return _ActualShares; } internal set { _ActualShares = value; } }

        public decimal Profit { get { return _Profit; } internal set { _Profit = value; } }
        public decimal ProfitInBase { get { return _ProfitInBase; } set { _ProfitInBase = value; } }

        /// <summary>
        /// Profit as a fraction of the capital behind it, using the shares that are no longer open.
        /// </summary>
        public decimal ProfitPercentage
        {
            get
            {
                // Guards both divisors, so a position with no open price or no closed quantity
                // reports 0 rather than throwing DivideByZeroException.
                if (AverageOpenPrice == 0 || Shares - ActualShares == 0) return 0;
                // Example: Profit 500, Shares 100, ActualShares 0, open price 50, multiplier 1
                // gives 500 / (100 × 50 × 1) = 0.1; Abs keeps the sign of Profit for short
                // positions with negative shares.
                return Profit / (Math.Abs((Shares - ActualShares) * AverageOpenPrice * Instrument.Multiplier));
            }
        }

        /// <summary>
        /// Commission is subtracted as a magnitude, so it lowers the result whether it is stored as
        /// a positive or a negative number.
        /// </summary>
        public decimal NetProfit
        {
            // Example: Profit 1000, Commission -12, Offset 5 gives 1000 - 12 + 5 = 993.
            get { return Profit - Math.Abs(Commission) + _Offset; }
        }

        /// <summary>
        /// Same formula as NetProfit, applied to the base-currency fields; RMultiple and
        /// NetPLToEquity use this one.
        /// </summary>
        public decimal NetProfitInBase
        {
            get { return ProfitInBase - Math.Abs(CommissionInBase) + _OffsetInBase; }
        }

        /// <summary>
        /// The cast does not check the value, so any integer read from the database comes through
        /// as a PositionDirection.
        /// </summary>
        public PositionDirection LongOrShort { get { return (PositionDirection)_LongOrShort; } internal set { _LongOrShort = (int)value; } }
        public decimal Commission { get { return _Commission; } set { _Commission = value; } }
        public decimal CommissionInBase { get { return _CommissionInBase; } set { _CommissionInBase = value; } }
        public string AccountName { get { return _AccountName; } }
        public decimal? InitialRisk { get { return _InitialRisk; } internal set { _InitialRisk = value; } }
        public decimal? InitialRiskPercent { get { return _InitialRiskPercent; } internal set { _InitialRiskPercent = value; } }
        public decimal? CurrentRisk { get { return _CurrentRisk; } }
        public decimal? CurrentRiskPercent { get { return _CurrentRiskPercent; } }
        public decimal? MAE { get { return _MAE; } set { _MAE = value; } }
        public decimal? MFE { get { return _MFE; } set { _MFE = value; } }
        public decimal? MAETradeCcy { get { return _MAETradeCcy; } set { _MAETradeCcy = value; } }
        public decimal? MFETradeCcy { get { return _MFETradeCcy; } set { _MFETradeCcy = value; } }
        private FlagType Flags { get { return _Flags; } set { _Flags = value; } }
        /// <summary>
        /// Reads and writes one bit of the private Flags value; Update must be called for the
        /// change to reach the Flags column.
        /// </summary>
        public bool MAE_MFE_Finished
        {
            get { return (Flags & FlagType.MAE_MFE_Finished) == FlagType.MAE_MFE_Finished; }
            // Setting true adds the bit and setting false removes it, leaving any other bits as
            // they were.
            set { Flags = (value) ? Flags.Add(FlagType.MAE_MFE_Finished) : Flags.Remove(FlagType.MAE_MFE_Finished); }
        }
        /// <summary>
        /// The private setters here mean only code in this class changes these values,
        /// CalculateOffsets and CalculateStopAndTarget among it.
        /// </summary>
        public decimal Offset { get { return _Offset; } private set { _Offset = value; } }
        public decimal OffsetInBase { get { return _OffsetInBase; } private set { _OffsetInBase = value; } }
        public decimal? Stop { get { return _Stop; } private set { _Stop = value; } }
        public decimal? Target { get { return _Target; } private set { _Target = value; } }
        /// <summary>
        /// Links the position to its trade group; Doc, Assign and the complex-position and
        /// virtual-account queries all join or look up through this ID.
        /// </summary>
        public long OpenTradeID { get { return _OpenTradeID; } internal set { _OpenTradeID = value; } }
        public decimal? Points { get { return _Points; } }
        public decimal? RiskReward { get { return _RiskReward; } }
        public Special SpecialType { get { return _Special; } set { _Special = value; } }

        /// <summary>
        /// Gets a document describing the position.
        /// </summary>
        public IDocument Doc { get { return Document.Load(OpenTradeID); } }

        /// <summary>
        /// PnL Divided by Initial Risk
        /// </summary>
        public decimal? RMultiple
        {
            // Only a closed position with a nonzero initial risk gets a value; open positions and
            // positions without risk return null.
            get
            {
                if (IsClosed)
                {
                    // Example: NetProfitInBase 300 and InitialRisk 150 give an R multiple of 2,
                    // and a loss of 150 gives -1.
                    if (InitialRisk.HasValue && InitialRisk.Value != 0)
                        return NetProfitInBase / InitialRisk.Value;
                }
                return null;
            }
        }

        /// <summary>
        /// Net P&L relative to Account Value at close of trade.
        /// </summary>
        public decimal? NetPLToEquity { get { return _NetPLToEquity; } internal set { _NetPLToEquity = value; } }

        /// <summary>
        /// Nullable: null means the position is bound through OpenTradeID; IsSplitPosition tests
        /// exactly this.
        /// </summary>
        public long? SplitPositionID { get { return _SplitPositionID; } set { _SplitPositionID = value; } }
        public bool IsSplitPosition { get { return _SplitPositionID != null; } }

        public PTagCollection Tags { get { return new PTagCollection(this); } }
        /// <summary>
        /// Reads the Tags collection afresh and keeps just the names, in the collection's order.
        /// </summary>
        public string[] TagsAsArray { get { return Tags.Select(e => e.Name).ToArray(); } }

        #endregion Public Access Members

        #region CRUD

        /// <summary>
        /// Creates a postion only with the required members. The calculated members require a full recalculation.
        /// </summary>
        public static Position Create(long instrumentID, DateTime startDate, long accountID, PositionDirection longorShort, long openTradeID)
        {
            // Inserts only the identifying columns, while the Insert text sets every calculated
            // column to zero or null; the new row is then reloaded by the ID that CreateEntity
            // returns, so the result carries its instrument and account name, and it is null when
            // that reload finds no row.
            return Position.Load(CreateEntity(Metadata.CommandTexts.Insert, delegate(DbCommand cmd)
            {
                DbParameter idParam = DALHelper.AddParam(cmd, Position.Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddParam(cmd, Position.Metadata.Columns.StartDate, startDate);
                DALHelper.AddParam(cmd, Position.Metadata.Columns.AccountID, accountID);
                DALHelper.AddParam(cmd, Position.Metadata.Columns.LongOrShort, (int)longorShort);
                DALHelper.AddParam(cmd, Position.Metadata.Columns.OpenTradeID, openTradeID);
            }));
        }

        static public void Update
        (
            long id,
            DateTime startDate,
            DateTime? endDate,
            long instrumentID,
            int longOrShort,
            decimal commission,
            decimal commissionInBase,
            decimal shares,
            decimal actualShares,
            DateTime lastTradeDate,
            decimal averagePrice,
            decimal averageClosePrice,
            decimal profit,
            decimal profitInBase,
            decimal? initialRisk,
            decimal? initialRiskPercent,
            decimal? currentRisk,
            decimal? currentRiskPercent,
            decimal? mae,
            decimal? mfe,
            decimal? maeTradeCcy,
            decimal? mfeTradeCcy,
            decimal offset,
            decimal offsetInBase,
            decimal? stop,
            decimal? target,
            long accountID,
            long openTradeID,
            decimal? points,
            decimal? riskReward,
            Special special,
            decimal? netPLToEquity,
            long? splitPositionID,
            FlagType flags
        )
        {
            // Nullable values go through AddNullableParam and the rest through AddParam, in step
            // with the nullable fields of the class.
            UpdateEntity(Metadata.CommandTexts.Update, delegate(DbCommand cmd)
            {
                DbParameter idParam = DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
                DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.EndDate, endDate);
                DALHelper.AddParam(cmd, Metadata.Columns.LongOrShort, longOrShort);
                DALHelper.AddParam(cmd, Metadata.Columns.Commission, commission);
                DALHelper.AddParam(cmd, Metadata.Columns.CommissionInBase, commissionInBase);
                DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                DALHelper.AddParam(cmd, Metadata.Columns.ActualShares, actualShares);
                DALHelper.AddParam(cmd, Metadata.Columns.LastTradeDate, lastTradeDate);
                DALHelper.AddParam(cmd, Metadata.Columns.AveragePrice, averagePrice);
                DALHelper.AddParam(cmd, Metadata.Columns.AverageClosePrice, averageClosePrice);
                DALHelper.AddParam(cmd, Metadata.Columns.Profit, profit);
                DALHelper.AddParam(cmd, Metadata.Columns.ProfitInBase, profitInBase);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.InitialRisk, initialRisk);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.InitialRiskPercent, initialRiskPercent);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.CurrentRisk, currentRisk);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.CurrentRiskPercent, currentRiskPercent);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.MAE, mae);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.MFE, mfe);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.MAETradeCcy, maeTradeCcy);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.MFETradeCcy, mfeTradeCcy);
                DALHelper.AddParam(cmd, Metadata.Columns.Offset, offset);
                DALHelper.AddParam(cmd, Metadata.Columns.OffsetInBase, offsetInBase);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.Stop, stop);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.Target, target);
                DALHelper.AddParam(cmd, Metadata.Columns.OpenTradeID, openTradeID);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.Points, points);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.RiskReward, riskReward);
                // Enums are written as their integer values, so the numbering of Special and
                // FlagType must stay fixed once rows exist.
                DALHelper.AddParam(cmd, Metadata.Columns.Special, (int)special);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.NetPLToEquity, netPLToEquity);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.SplitPositionID, splitPositionID);
                DALHelper.AddParam(cmd, Metadata.Columns.Flags, (int)flags);

            });
        }

        /// <summary>
        /// Saves every field, including values the Calculate methods have left unchanged;
        /// _Instrument must be loaded, since its ID is read here.
        /// </summary>
        public override void Update()
        {
            Position.Update
            (
                this.ID,
                this._StartDate,
                this._EndDate,
                this._Instrument.ID,
                this._LongOrShort,
                this._Commission,
                this._CommissionInBase,
                this._Shares,
                this._ActualShares,
                this._LastTradeDate,
                this._AveragePrice,
                this._AverageClosePrice,
                this._Profit,
                this._ProfitInBase,
                this._InitialRisk,
                this._InitialRiskPercent,
                this._CurrentRisk,
                this._CurrentRiskPercent,
                this._MAE,
                this._MFE,
                this._MAETradeCcy,
                this._MFETradeCcy,
                this._Offset,
                this._OffsetInBase,
                this._Stop,
                this._Target,
                this._AccountID,
                this._OpenTradeID,
                this._Points,
                this._RiskReward,
                this._Special,
                this._NetPLToEquity,
                this._SplitPositionID,
                this._Flags
            );
        }

        /// <summary>
        /// Returns null when no Positions row with this ID survives the inner joins to Instruments
        /// and Accounts.
        /// </summary>
        public static Position Load(long id)
        {
            Position objOut = new Position(id);
            if (LoadEntity(Metadata.CommandTexts.LoadWithInstrument, objOut, LoadWithInstrument))
                return objOut;
            return null;
        }

        /// <summary>
        /// Used as the row reader by every query here, so each query's SELECT must supply all the
        /// columns read below, including the AccountName alias and the instrument columns.
        /// </summary>
        private static void LoadWithInstrument(Position obj, DbDataReader reader)
        {
            Int64 instrumentID = DALHelper.GetInt64(reader, Position.Metadata.Columns.InstrumentID);
            // Each loaded position gets its own Instrument object, even when several positions
            // refer to the same instrument.
            obj._Instrument = new Instrument(instrumentID);
            // The instrument is filled from the same reader row, which is why the queries select
            // the instrument columns next to Positions.*.
            Instrument.SetProperties(obj._Instrument, reader);

            obj._StartDate = DALHelper.GetDateTime(reader, Position.Metadata.Columns.StartDate);
            obj._EndDate = DALHelper.GetNullableDateTime(reader, Position.Metadata.Columns.EndDate);
            obj._LongOrShort = DALHelper.GetInt32(reader, Position.Metadata.Columns.LongOrShort);
            obj._Commission = DALHelper.GetDecimal(reader, Position.Metadata.Columns.Commission);
            obj._CommissionInBase = DALHelper.GetDecimal(reader, Position.Metadata.Columns.CommissionInBase);
            obj._Shares = DALHelper.GetDecimal(reader, Position.Metadata.Columns.Shares);
            obj._ActualShares = DALHelper.GetDecimal(reader, Position.Metadata.Columns.ActualShares);
            obj._LastTradeDate = DALHelper.GetDateTime(reader, Position.Metadata.Columns.LastTradeDate);
            obj._AveragePrice = DALHelper.GetDecimal(reader, Position.Metadata.Columns.AveragePrice);
            obj._AverageClosePrice = DALHelper.GetDecimal(reader, Position.Metadata.Columns.AverageClosePrice);
            obj._Profit = DALHelper.GetDecimal(reader, Position.Metadata.Columns.Profit);
            obj._ProfitInBase = DALHelper.GetDecimal(reader, Position.Metadata.Columns.ProfitInBase);
            obj._AccountID = DALHelper.GetInt64(reader, Position.Metadata.Columns.AccountID);
            obj._AccountName = DALHelper.GetString(reader, Position.Metadata.Columns.AccountName);
            obj._InitialRisk = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.InitialRisk);
            obj._InitialRiskPercent = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.InitialRiskPercent);
            obj._CurrentRisk = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.CurrentRisk);
            obj._CurrentRiskPercent = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.CurrentRiskPercent);
            obj._MAE = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.MAE);
            obj._MFE = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.MFE);
            obj._MAETradeCcy = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.MAETradeCcy);
            obj._MFETradeCcy = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.MFETradeCcy);
            obj._Offset = DALHelper.GetDecimal(reader, Position.Metadata.Columns.Offset);
            obj._OffsetInBase = DALHelper.GetDecimal(reader, Position.Metadata.Columns.OffsetInBase);
            obj._Stop = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.Stop);
            obj._Target = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.Target);
            obj._OpenTradeID = DALHelper.GetInt64(reader, Position.Metadata.Columns.OpenTradeID);
            obj._Points = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.Points);
            obj._RiskReward = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.RiskReward);
            // Special and Flags are cast from their stored integers with no range check.
            obj._Special = (Special)DALHelper.GetInt32(reader, Position.Metadata.Columns.Special);
            obj._NetPLToEquity = DALHelper.GetNullableDecimal(reader, Position.Metadata.Columns.NetPLToEquity);
            obj._SplitPositionID = DALHelper.GetNullableInt64(reader, Position.Metadata.Columns.SplitPositionID);
            obj._Flags = (FlagType)DALHelper.GetInt32(reader, Position.Metadata.Columns.Flags);
        }

        /// <summary>
        /// The position's PTrade rows are deleted first and the Positions row after them, so no
        /// trade link is left pointing at a removed position.
        /// </summary>
        public override void Delete()
        {
            PTrade.DeleteFor(this.ID);
            this.DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Unlike Delete, only Positions rows are removed here; PTrade rows are not touched by this
        /// method.
        /// </summary>
        public static void DeleteByInstrument(Instrument instrument)
        {
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByInstrumentID);
            DbParameter idParam = DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrument.ID);

            DALHelper.ExecuteNonQuery(cmd);
        }

        public static Position[] GetAll()
        {
            // No ORDER BY, so the order of the returned array is whatever the database yields.
            return GetAll<Position>(Metadata.CommandTexts.GetAll, position => new Position(position), Position.LoadWithInstrument);
        }

        public static Position[] GetByInstrumentID(Int64 instrumentID)
        {
            // Sorted by StartDate through the query text.
            return GetByID<Position>(instrumentID, Metadata.CommandTexts.GetByInstrumentID, Metadata.Columns.InstrumentID, position => new Position(position), LoadWithInstrument);
        }

        public static Position[] GetByComplexPositionID(Int64 complexPositionID)
        {
            // Matches through the ComplexPositions_X_OpenTradeID link table on OpenTradeID and
            // excludes one instrument type; the results are ordered by start date.
            return GetByID<Position>(complexPositionID, Metadata.CommandTexts.GetByComplexPositionID, Metadata.Params.ComplexPositionID, position => new Position(position), LoadWithInstrument);
        }

        public static Position[] GetAllVirtualizedPositionsForAnAccount(Int64 accountID)
        {
            // Selects positions linked to the given account through VirtualAccount_X_Positions on
            // OpenTradeID, so their own AccountID may point at a different account.
            return GetByID<Position>(accountID, Metadata.CommandTexts.GetAllVirtualizedPositions, Metadata.Columns.AccountID, position => new Position(position), LoadWithInstrument);
        }

        public static Position[] GetByDate(DateTime date)
        {
            // Positions open on the given moment: started at or before it, and either still open
            // or ended at or after it.
            return GetPositionsByDate(Metadata.CommandTexts.GetByDate, date);
        }

        public static Position[] GetAllPositionsAfterADate(DateTime date)
        {
            // Positions that end at or after the date, are still open, or start at or after it.
            return GetPositionsByDate(Metadata.CommandTexts.GetAllPositionsAfterADate, date);
        }

        /// <summary>
        /// Shared reader loop for the two date queries: it takes each row's ID, builds a Position
        /// and fills it from the same row.
        /// </summary>
        private static Position[] GetPositionsByDate(String commandText, DateTime date)
        {
            List<Position> ret = new List<Position>();

            var cmd = DALHelper.CreateSqlCommand(commandText);
            DALHelper.AddParam(cmd, Metadata.Params.Date, date);

            // The using block disposes the reader even when LoadWithInstrument throws partway
            // through.
            using (DbDataReader procedureReader = DALHelper.ExecuteReader(cmd))
            {
                while (procedureReader.Read())
                {
                    Position position = new Position(DALHelper.GetInt64(procedureReader, EntityBase.Metadata.Columns.ID));
                    LoadWithInstrument(position, procedureReader);
                    ret.Add(position);
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Positions whose start falls between startDate and endDate inclusive, where either the
        /// underlying symbol or the ticker matches, so positions in the underlying itself are
        /// returned too.
        /// </summary>
        public static Position[] GetAllPositionsAfterDateForAnUnderlyingSymbol(DateTime startDate, DateTime endDate, string underlyingSymbol)
        {
            return LoadMultipleByParams<Position>(Metadata.CommandTexts.GetPositionByUnderlyingAfterADate, delegate(Int64 id) { return new Position(id); }, LoadWithInstrument,
                delegate(DbCommand cmd)
                {
                    DALHelper.AddParam(cmd, Position.Metadata.Params.StartDate, startDate);
                    DALHelper.AddParam(cmd, Position.Metadata.Params.EndDate, endDate);
                    DALHelper.AddParam(cmd, Position.Metadata.Params.UnderlyingSymbol, underlyingSymbol);
                });
        }

        public static Position[] GetAllStockAndOptionsPositions(Int64 accountID)
        {
            // Filters on two instrument type codes within the given account.
            return GetByID<Position>(accountID, Metadata.CommandTexts.GetAllOptionsPositions, Metadata.Columns.AccountID, position => new Position(position), LoadWithInstrument);
        }

        /// <summary>
        /// Get positions by account ID
        /// </summary>
        public static Position[] GetByAccountID(Int64 accountID)
        {
            return GetByID<Position>(accountID, Metadata.CommandTexts.GetByAccountID, Metadata.Columns.AccountID, position => new Position(position), LoadWithInstrument);
        }

        /// <summary>
        /// Get futures positions by account ID
        /// </summary>
        public static Position[] GetFuturesAccountID(Int64 accountID)
        {
            // Ordered by StartDate; RolloverFutures relies on start order and sorts again inside
            // each group.
            return GetByID<Position>(accountID, Metadata.CommandTexts.GetFuturesByAccountID, Metadata.Columns.AccountID, position => new Position(position), LoadWithInstrument);
        }

        public static void DeleteAllOptionsSpreadPositions(Int64 accountID)
        {
            ExecuteNonQuery(Metadata.CommandTexts.DeleteAllOpenOptionsSpreads, delegate(DbCommand cmd)
                {
                    DbParameter idParam = DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                });
        }

        #endregion CRUD

        /// <summary>
        /// Binds the order to this position, through the split ID when there is one and otherwise
        /// through OpenTradeID, then saves the order at once.
        /// </summary>
        public void Assign(IOrder order)
        {
            if (_SplitPositionID != null)
            {
                order.BindSplitPositionID = _SplitPositionID.Value;
            }
            else
            {
                order.BindOpenTradeID = _OpenTradeID;
            }

            order.Update();
        }

        /// <summary>
        /// Same binding rule as the order overload, applied to a cash transaction, which is saved
        /// immediately.
        /// </summary>
        public void Assign(ICashTransaction cashtransaction)
        {
            if (_SplitPositionID != null)
            {
                cashtransaction.BindSplitPositionID = _SplitPositionID.Value;
            }
            else
            {
                cashtransaction.BindOpenTradeID = _OpenTradeID;
            }

            cashtransaction.Update();
        }

        /// <summary>
        /// Options and options spreads take their risk from the P&amp;L curve; every other type
        /// uses stop orders against opening trades. Both get the orders sorted by ascending date,
        /// so FirstOrDefault in the helpers finds the earliest match.
        /// </summary>
        public void CalculateInitialRisk(TradePTradeWorkingContext pTradecontext)
        {
            if (this._Instrument.Type == InstrumentType.OptionsSpread || this._Instrument.Type == InstrumentType.Options)
            {
                OptionsRisk[] curve = OptionsRisk.GetPnLCurve(this, pTradecontext).ToArray();

                CalculateInitialRiskFromPnLCurve(curve, Orders.OrderBy(e => e.Date).ToArray());
            }
            else
            {
                CalculateInitialRiskStd(Orders.OrderBy(e => e.Date).ToArray());
            }
        }

        /// <summary>
        /// Sums, for every opening trade, (trade price - stop price) × signed shares × exchange
        /// rate × multiplier. Example: long 100 at 50 with stop 48 gives 200, and short -100 at 50
        /// with stop 52 gives (-2) × (-100) = 200, so both come out positive.
        /// </summary>
        void CalculateInitialRiskStd(IOrder[] orders)
        {
            // With no orders the previous risk values are kept, not reset.
            if (orders.Count() == 0) return;

            // Both values start from zero here, so every opening trade adds into a fresh total.
            this._InitialRisk = this._InitialRiskPercent = 0;

            PTrade trade = null;
            IOrder orderToBeTakenForCalc = null;

            foreach (var pTrade in this.Trades)
            {
                trade = pTrade;
                // Trades whose shares point against the position's direction are closing trades
                // and add no risk.
                if (this.LongOrShort == PositionDirection.Long && trade.Shares < 0 || this.LongOrShort == PositionDirection.Short && trade.Shares > 0)
                    continue;

                // Loads the full Trade once and wraps it so that the lambdas below can use its
                // date.
                var takenForCalc = new { trade = pTrade.GetTrade() };
                // Takes the first stop dated at or after the trade and otherwise falls back to the
                // earliest stop of all; because the orders are sorted by date, both picks are the
                // earliest matching order.
                orderToBeTakenForCalc = orders.FirstOrDefault(e => e.OrderType == OrdrType.Stop && e.Date >= takenForCalc.trade.Date)
                    ??
                                        orders.FirstOrDefault(e => e.OrderType == OrdrType.Stop);

                // A trade with no stop order at all adds nothing to the risk.
                if (orderToBeTakenForCalc != null)
                {
                    // Equity is taken on the date of the individual trade, so each trade's share
                    // of the percentage uses the account value on its own day.
                    var equity = Equity
                        .GetByDate(takenForCalc.trade.Date, this.AccountID);

                    var something = (takenForCalc.trade.Price - orderToBeTakenForCalc.Price)
                                       * trade.Shares
                                       * takenForCalc.trade.ExchangeRateToBase * takenForCalc.trade.Instrument.Multiplier;
                    if (!InitialRisk.HasValue)
                        _InitialRisk = 0;

                    this._InitialRisk += something;
                    // Without a nonzero equity value the trade's amount still counts toward
                    // InitialRisk but not toward the percentage.
                    if (equity != null && equity.Value != 0)
                    {
                        if (!InitialRiskPercent.HasValue)
                            _InitialRiskPercent = 0;

                        this._InitialRiskPercent += something
                                                    / equity.Value;
                    }
                }
            }

            // The risk/reward ratio uses the first target and the first stop dated at or after the
            // position's start, measured from the average open price.
            var profitTarget = orders.FirstOrDefault(e => e.OrderType == OrdrType.OrderTarget && e.Date >= this._StartDate);
            var stop = orders.FirstOrDefault(e => e.OrderType == OrdrType.Stop && e.Date >= this._StartDate);

            // Example: open price 50, stop 48 and target 56 give 6 / 2 = 3; when either order is
            // missing or a distance is zero, the previous _RiskReward stays.
            if (profitTarget != null && stop != null)
            {
                var stopDist = Math.Abs(this._AveragePrice - stop.Price);
                var grossPotential = Math.Abs(profitTarget.Price - this._AveragePrice);

                if (stopDist != 0 && grossPotential != 0)
                    this._RiskReward = grossPotential / stopDist;
            }

            // A zero percentage, which comes from no stop or no equity, becomes null, while
            // InitialRisk keeps its zero.
            if (this._InitialRiskPercent == 0)
                this._InitialRiskPercent = null;
        }

        /// <summary>
        /// Calculates the initial risk of an options position from its P&L curve.
        /// </summary>
        void CalculateInitialRiskFromPnLCurve(OptionsRisk[] curve, IOrder[] orders)
        {
            // A curve of two points or fewer leaves the risk values untouched.
            if (curve.Count() <= 2) return;

            decimal maximumLoss = curve.Select(e => e.PnL).Min();

            // When the minimum lies only on the first point, the loss is still growing at the edge
            // of the sampled range, so no bounded maximum loss exists and the earlier values stay.
            if (curve[0].PnL == maximumLoss && curve[1].PnL != maximumLoss) //is the maximum loss at the boundary?
                return;

            // The same test at the last point of the curve.
            if (curve[curve.Count() - 1].PnL == maximumLoss && curve[curve.Count() - 2].PnL != maximumLoss) //is the maximum loss at the boundary?
                return;

            IEquity equity;
            // If a stop was defined, the risk is the loss at the stop price.
            //
            if (orders.Count() > 0)
            {
                // When orders exist, the first stop at or after the start sets the risk; if there
                // is no such stop, the risk stays unchanged and the curve minimum is not used
                // either.
                var stopLossOrder = orders.FirstOrDefault(e => e.OrderType == OrdrType.Stop && e.Date >= this.StartDate);

                if (stopLossOrder != null)
                {
                    // Example: open price 2.50, stop 1.50, 10 contracts, multiplier 100 give |1.00
                    // × 10 × 100| = 1000; no exchange rate is applied here.
                    this._InitialRisk = Math.Abs((this.AverageOpenPrice - stopLossOrder.Price) * this.Shares * this.Instrument.Multiplier);
                }
            }

            // If an order is missing, we take the 'raw' maximum loss of our position
            else if (maximumLoss < 0)
            {
                // Only with no orders at all does the curve's lowest P&L, taken as a positive
                // amount, become the risk.
                this._InitialRisk = Math.Abs(maximumLoss);
            }

            // The percentage uses the equity on the position's start date and is only set when a
            // risk value exists.
            equity = Equity.GetByDate(this.StartDate, this.AccountID);
            if (equity != null && equity.Value != 0 && _InitialRisk != null)
                this._InitialRiskPercent = this._InitialRisk.Value / equity.Value;
        }

        void CalculateMAE_MFE(
            Position position,
            TradePTradeWorkingContext pTradeContext
            )
        {
            var trades = pTradeContext.GetPTradesByPositionID(position.ID).Select(e => e.TradeID);
            var multiplier = trades.Select(e => pTradeContext.GetTradeByID(e).Instrument.Multiplier).Max();
        }


        /// <summary>
        /// Risk calculation based on data provider.
        /// </summary>
        public void CalculateCurrentRisk()
        {
            // Passes the orders in collection order, not sorted by date.
            CalculateCurrentRiskStd(Orders.ToArray());
        }

        /// <summary>
        /// Measures what would be given back if price moved from the last stored close to the stop,
        /// converted to base currency.
        /// </summary>
        void CalculateCurrentRiskStd(IOrder[] orders)
        {
            if (this.IsClosed)
            {
                // A closed position carries no current risk, so both values become zero instead of
                // null.
                this._CurrentRisk = this._CurrentRiskPercent = 0;
                return;
            }

            // With no stored price, both values keep their previous contents.
            var lastPrice = PriceHistory.GetLastPrice(this._Instrument.ID);

            if (lastPrice != null)
            {
                // LastOrDefault picks the last stop in the order the collection yields it, which
                // need not be the latest by date.
                var mainOrder = orders.LastOrDefault(e => e.OrderType == OrdrType.Stop);

                if (mainOrder != null)
                {
                    // Stays 1 when the instrument trades in the account's base currency or when no
                    // rate is found.
                    decimal _DefaultMultiplier = 1;

                    var account = Account.Load(AccountID);

                    if (account.BaseCurrency != this.Instrument.ISOCurrencySymbol)
                    {
                        var rate = CurrencyRate.GetLastRate(this._Instrument.ISOCurrencySymbol, this._AccountID);
                        if (rate != null)
                            _DefaultMultiplier = rate.Value;
                    }

                    // Example: last close 55, stop 50, ActualShares 100, multiplier 1, rate 1 give
                    // 500; a short with close 45, stop 50 and ActualShares -100 also gives 500.
                    this._CurrentRisk = (lastPrice.Close - mainOrder.Price) * this.ActualShares * this._Instrument.Multiplier * _DefaultMultiplier;

                    // Uses the equity on the current clock time, unlike the initial risk, which
                    // uses trade or start dates.
                    IEquity equity = Equity.GetByDate(DateTime.Now, this.AccountID);

                    if (equity != null && equity.Value != 0)
                        this._CurrentRiskPercent = this._CurrentRisk.Value / equity.Value;
                }
            }
        }

        private BarSize GetMaxBarSize(params PriceHistory[] history)
        {
            BarSize max = BarSize.NotSet;

            foreach (PriceHistory priceHistory in history)
            {
                if ((int)priceHistory.BarSize > (int)max && priceHistory.BarSize != BarSize.OneDay)
                    max = priceHistory.BarSize;
            }

            return max;
        }

        /// <summary>
        /// 	Sums Offsets to Commission
        /// </summary>
        public void CalculateOffsets()
        {
            // Both totals restart at zero, so calling this again does not count cash transactions
            // twice.
            _Offset = 0;
            _OffsetInBase = 0;
            // Example: cash transactions of 10 and -3 give an offset of 7, and the same sum in
            // base currency from ValueInBase.
            foreach (CashTransaction c in CashTransactions)
            {
                _Offset += c.Value;
                _OffsetInBase += c.ValueInBase;
            }
        }

        /// <summary>
        /// 	Calculate the P&L's in points
        /// </summary>
        public void CalculatePoints()
        {
            // P&L in ticks per unit. Example: NetProfit 250, multiplier 50, 2 contracts, tick size
            // 0.25 give 250 / 100 / 0.25 = 10; if any divisor is zero, _Points keeps its old
            // value.
            if ((this.Shares != 0) && (this.Instrument.TickSize != 0) && (this.Instrument.Multiplier != 0))
                _Points = this.NetProfit / (this.Instrument.Multiplier * Math.Abs(this.Shares)) / this.Instrument.TickSize;
        }

        /// <summary>
        /// Calculates Stop and Target from the latest stop and target orders.
        /// </summary>
        public void CalculateStopAndTarget()
        {
            // Stop and Target keep their old values for any order type that has no order.
            CalculateStopAndTarget(Orders.ToArray());
        }
        void CalculateStopAndTarget(IOrder[] orders)
        {
            // Sorting by date before grouping makes Last in each group the latest order of that
            // type, since GroupBy keeps the source order inside each group.
            foreach (IOrder order in orders.OrderBy(e => e.Date).GroupBy(e => e.OrderType).Select(id => id.Last()))
            {
                if (order.OrderType == OrdrType.Stop) _Stop = order.Price;
                if (order.OrderType == OrdrType.OrderTarget) _Target = order.Price;
            }
        }

        /// <summary>
        /// Calculates everything related to orders.
        /// This includes:
        /// -Initial Risk
        /// -Initial Risk %
        /// -Risk
        /// -Risk %
        /// -Stop
        /// -Target
        /// </summary>
        public void OrdersChanged(TradePTradeWorkingContext tptwc)
        {
            // This one snapshot feeds current risk and stop/target, while CalculateInitialRisk
            // reads and sorts the Orders collection again on its own.
            var orders = Orders.ToArray();

            CalculateInitialRisk(tptwc);
            CalculateCurrentRiskStd(orders);
            CalculateStopAndTarget(orders);
        }

        /// <summary>
        /// Net P&L relative to Account Value at close of trade.
        /// </summary>
        public void CalculateNetPLToEquity()
        {
            // Only closed positions get a value, using equity on the end date; without equity or
            // with zero equity, the old value stays.
            if (IsClosed)
            {
                IEquity equity = Equity.GetByDate(this.EndDate.Value, this.AccountID);

                if (equity != null)
                {
                    if (equity.Value != 0)
                        this.NetPLToEquity = this.NetProfitInBase / equity.Value;
                }
            }
        }

        /// <summary>
        /// Recalculates everything
        /// </summary>
        public void RecalculateAll(TradePTradeWorkingContext tptwc)
        {
            // Offsets must be recalculated before CalculatePoints and CalculateNetPLToEquity,
            // because both read NetProfit figures that include _Offset.
            this.OrdersChanged(tptwc);
            this.CalculateOffsets();
            this.CalculatePoints();
            this.CalculateNetPLToEquity();
        }

        /// <summary>
        /// Returns the first column of the first row of the count query and throws when the query
        /// gives no row.
        /// </summary>
        public static int GetCount()
        {
            int ret = 0;

            using (DbDataReader reader = DALHelper.CreateReader(Metadata.CommandTexts.GetCount))
            {
                while (reader.Read())
                {
                    var val = DALHelper.GetInt32(reader, 0);
                    
                    ret = val;
                    return ret;
                }
            }

            throw new Exception("DB consystency error");
        }

        /// <summary>
        /// Virtual accounts are skipped, and each real account is handled through its own
        /// RolloverFutures flag.
        /// </summary>
        public static void RolloverFuturesAll()
        {
            foreach (Account account in Account.GetAll().Where(e => !e.Virtual))
            {
                Position.RolloverFutures(account);
            }
        }

        /// <summary>
        /// Merges consecutive futures contracts per underlying symbol when one closes and the next
        /// opens with the same share count.
        /// </summary>
        public static void RolloverFutures(Account account)
        {
            if (!account.RolloverFutures)
                return;

            // The gap allowed between one contract's end and the next one's start.
            TimeSpan timeLimit = new TimeSpan(24, 0, 0);

            var positions = Position.GetFuturesAccountID(account.ID).ToArray();

            // Groups by underlying symbol and sorts each group by start date, so each position is
            // compared only with the one that started just before it.
            var dict = positions.GroupBy(e => e.Instrument.UnderlyingSymbol).ToDictionary(e => e.Key, e => e.OrderBy(t => t.StartDate).ToArray());

            foreach (string underlyingSymbol in dict.Keys)
            {
                Position preferedPosition = null;
                foreach (Position position in dict[underlyingSymbol])
                {
                    if (preferedPosition == null)
                    {
                        preferedPosition = position;
                        continue;
                    }

                    // All must hold: the earlier contract expires first and is closed, the later
                    // one opens within 24 hours of that close (Duration makes the gap count on
                    // either side), and both have equal Shares. Example: a close at 15:59 and an
                    // open at 09:30 the next day are 17.5 hours apart and qualify.
                    if (
                        preferedPosition.Instrument.ExpirationDate != null 
                        && position.Instrument.ExpirationDate != null 
                        && preferedPosition.Instrument.ExpirationDate.Value < position.Instrument.ExpirationDate.Value
                        && preferedPosition.EndDate != null 
                        && (position.StartDate - preferedPosition.EndDate.Value).Duration() < timeLimit 
                        && preferedPosition.Shares == position.Shares                        
                        )
                        Position.RolloverFuturesPair(from:preferedPosition, to:position);

                    // Moves on after every step, so in a chain A, B, C the already merged B is
                    // compared with C using B's in-memory values.
                    preferedPosition = position;
                }
            }
        }

        /// <summary>
        /// Folds the earlier contract into the later one: repairs LastAssignedCloseTrade while the
        /// later one is open, moves the PTrade rows, merges the figures, saves the later row and
        /// deletes the earlier.
        /// </summary>
        public static void RolloverFuturesPair(Position from, Position to)
        {
            // Fix LastAssignedCloseTrade before deleting anything.

            if (!to.IsClosed)
            {
                // Only the earlier contract's record for this account and instrument is looked at.
                var ltrade = LastAssignedCloseTrade.LoadByAccountAndInstrumentID(from.AccountID, from.Instrument.ID);
                // If a last assigned close trade exists we might need to fix it
                //
                if (ltrade != null)
                {
                    // First requires the earlier position to have at least one PTrade; with none
                    // it throws InvalidOperationException.
                    var trade1 = from.Trades.First();
                    var t = Trade.Load(trade1.TradeID);
                    // We check if the first trade was a partial close
                    //
                    if (trade1.Shares != t.Shares)
                    {
                        ltrade.TradeID = null;
                        ltrade.Update();
                    }
                    else
                    {
                        // Otherwise the record points at the last trade of the instrument dated
                        // before the position's first trade, taken in the order the Trades
                        // collection yields.
                        var tr = from.Instrument.Trades.Where(r => r.Date < t.Date).LastOrDefault();

                        // there must always be some trade present since the first trade has to be a
                        // trade that opened the position.
                        if(tr != null)
                        {
                            ltrade.TradeID = tr.ID;
                            ltrade.Update();
                        }
                        // Just to be on the safe side - can't thing of a scenario when this happens
                        // but yet
                        else 
                        {
                            ltrade.TradeID = null;
                            ltrade.Update();
                        }
                    }
                }
            }

            // move the trades of the earlier position to the later one, merge the values
            // into the later position and delete the earlier one
            foreach (var trade in from.Trades)
            {
                // The trades must be moved before from.Delete runs, because Delete removes every
                // PTrade still bound to the earlier position's ID.
                trade.PositionID = to.ID;
                trade.Update();
            }

            // The start moves back to the earlier contract. The next line shifts the open price by
            // the roll gap: earlier open 100, earlier close 105 and later open 107 give 100 - (105
            // - 107) = 102.
            to.StartDate = from.StartDate;

            // It is ok to use the average close price because the sum of the profits of the trades
            // is the same for both positions, regardless of the average price.           
            to.AverageOpenPrice = from.AverageOpenPrice - (from.AverageClosePrice - to.AverageOpenPrice);
            
            // Commissions of both contracts add up, in trade and in base currency.
            to.Commission = to.Commission + from.Commission;
            to.CommissionInBase = to.CommissionInBase + from.CommissionInBase;

            // The later contract takes over the earlier one's initial risk and replaces its own.
            to.InitialRisk = from.InitialRisk;
            to.InitialRiskPercent = from.InitialRiskPercent;

            // Taking the earlier OpenTradeID keeps the document and the orders bound to the first
            // contract attached to the merged position.
            to.OpenTradeID = from.OpenTradeID;

            to.SpecialType = Special.FuturesRollover;

            // Profits are only added when the later contract is closed; for an open one the
            // earlier contract's profit is not carried over here.
            if (to.IsClosed)
            {
                to.Profit = to.Profit + from.Profit;
                to.ProfitInBase = to.ProfitInBase + from.ProfitInBase;
            }

            // The merged row is saved before the earlier row and its remaining trade links are
            // deleted.
            to.Update();
            from.Delete();
        }

        protected static class Metadata
        {
            /// <summary>
            /// Each name is a column of the reader rows and, in Update and Insert, also the
            /// parameter name.
            /// </summary>
            public static class Columns
            {
                public static readonly string InstrumentID = "InstrumentID";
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
            /// Every SELECT joins the same base column list and tables, so LoadWithInstrument can
            /// read any of their rows.
            /// </summary>
            public static class CommandTexts
            {
                /// <summary>
                /// LoadWithInstrument hands the same row to Instrument.SetProperties, so any
                /// instrument column it reads has to be listed here; AccountName is the alias read
                /// into _AccountName.
                /// </summary>
                private static readonly string GetPositionBase = "SELECT Positions.*, Accounts.Name as AccountName,\r\n                    Instruments.Ticker, Instruments.Description, Instruments.ISOCurrencySymbol, Instruments.Type, \r\n                    Instruments.Multiplier, Instruments.ExpirationDate, Instruments.OptionType, Instruments.Strike, \r\n                    Instruments.UnderlyingSymbol, Instruments.UnderlyingInstrumentID, Instruments.PriceHistoryLastUpdated, \r\n                    Instruments.IFlags, Instruments.PrimaryExchange, Instruments.TickSize, Instruments.DownloadSymbol,\r\n                    Instruments.SpreadType, Instruments.ConId, Instruments.PriceHistoryLastUpdatedIntraday";
                /// <summary>
                /// Inner joins: a position whose instrument or account row is missing is never
                /// returned by any query.
                /// </summary>
                private static readonly string PositionAndAccountTables = " FROM Positions INNER JOIN Instruments ON Positions.InstrumentID = Instruments.ID\r\n                                        INNER JOIN Accounts ON Positions.AccountID = Accounts.ID ";

                /// <summary>
                /// Loads one position by its ID, joined with its instrument and account.
                /// </summary>
                public static readonly string LoadWithInstrument = GetPositionBase + PositionAndAccountTables + @" WHERE Positions.ID=@ID";
                public static readonly string GetAll = GetPositionBase + PositionAndAccountTables;
                public static readonly string GetByInstrumentID = GetPositionBase + PositionAndAccountTables + @" WHERE InstrumentID=@InstrumentID ORDER BY StartDate";
                /// <summary>
                /// The appended text needs no leading space, since PositionAndAccountTables already
                /// ends with one.
                /// </summary>
                public static readonly string GetByComplexPositionID = GetPositionBase + PositionAndAccountTables + @"INNER JOIN ComplexPositions_X_OpenTradeID ON ComplexPositions_X_OpenTradeID.OpenTradeID = Positions.OpenTradeID WHERE ComplexPositions_X_OpenTradeID.ComplexPositionID = @ComplexPositionID AND Instruments.Type != '10' ORDER BY Positions.StartDate";
                public static readonly string GetByAccountID = GetPositionBase + PositionAndAccountTables + @" WHERE (Positions.AccountID = @AccountID)";
                public static readonly string GetFuturesByAccountID = GetPositionBase + PositionAndAccountTables + " WHERE Instruments.Type=2 AND Positions.AccountID = @AccountID ORDER BY StartDate";
                /// <summary>
                /// EndDate is null for open positions, so they match any date after their start.
                /// </summary>
                public static readonly string GetByDate = GetPositionBase + PositionAndAccountTables + @" WHERE StartDate<=@Date AND (EndDate>=@Date OR EndDate is null)";
                public static readonly string GetAllPositionsAfterADate = GetPositionBase + PositionAndAccountTables + " WHERE EndDate>=@Date OR EndDate is null OR StartDate>=@Date";
                public static readonly string GetAllOptionsPositions = GetPositionBase + PositionAndAccountTables + " WHERE (Instruments.Type = 4 OR Instruments.Type = 1) AND Positions.AccountID = @AccountID";
                public static readonly string GetPositionByUnderlyingAfterADate = GetPositionBase + PositionAndAccountTables + " WHERE Instruments.Type != 10 AND Positions.StartDate >= @StartDate AND Positions.StartDate <= @EndDate AND (Instruments.UnderlyingSymbol = @UnderlyingSymbol OR Instruments.Ticker = @UnderlyingSymbol)";
                public static readonly string GetAllVirtualizedPositions = GetPositionBase + PositionAndAccountTables + @"INNER JOIN VirtualAccount_X_Positions ON Positions.OpenTradeID = VirtualAccount_X_Positions.OpenTradeID WHERE VirtualAccount_X_Positions.AccountID = @AccountID";
                public static readonly string Delete = @"DELETE FROM Positions WHERE ID=@ID";
                public static readonly string DeleteByInstrumentID = @"DELETE FROM Positions WHERE InstrumentID=@InstrumentID";
                /// <summary>
                /// Offset is bracketed so that it is read as a column name and not as the SQL
                /// keyword.
                /// </summary>
                public static readonly string Update = @"UPDATE Positions SET InstrumentID=@InstrumentID, StartDate=@StartDate, EndDate=@EndDate, LongOrShort=@LongOrShort, Commission=@Commission, CommissionInBase=@CommissionInBase, Shares=@Shares, ActualShares=@ActualShares, LastTradeDate=@LastTradeDate, AveragePrice=@AveragePrice, AverageClosePrice=@AverageClosePrice, Profit=@Profit, ProfitInBase=@ProfitInBase, AccountID=@AccountID, InitialRisk=@InitialRisk, InitialRiskPercent=@InitialRiskPercent, CurrentRisk=@CurrentRisk, CurrentRiskPercent=@CurrentRiskPercent, MAE=@MAE, MFE=@MFE, MAETradeCcy=@MAETradeCcy, MFETradeCcy=@MFETradeCcy, [Offset]=@Offset, OffsetInBase=@OffsetInBase, Stop=@Stop, Target=@Target, OpenTradeID=@OpenTradeID, Points=@Points, RiskReward=@RiskReward, Special=@Special, NetPLToEquity=@NetPLToEquity, SplitPositionID=@SplitPositionID, Flags=@Flags  WHERE ID=@ID";
                /// <summary>
                /// Only the identifying columns come from parameters; every calculated column
                /// starts at zero or null until the first Update.
                /// </summary>
                public static readonly string Insert = @"INSERT INTO Positions (InstrumentID, StartDate, LongOrShort, Commission, CommissionInBase, Shares, ActualShares, AveragePrice, LastTradeDate, Profit, ProfitInBase, AverageClosePrice, AccountID, [Offset], OffsetInBase, OpenTradeID, Points, RiskReward, Special, NetPLToEquity, SplitPositionID, Flags) VALUES (@InstrumentID, @StartDate, @LongOrShort, 0, 0, 0, 0, 0, '1900.1.1', 0, 0, 0, @AccountID, 0, 0, @OpenTradeID, 0, 0, 0, 0, NULL, 0)";
                public static readonly string DeleteAllOpenOptionsSpreads = @"DELETE FROM Positions where special='2' and EndDate is NULL and AccountID=@AccountID";
                /// <summary>
                /// Counts every row in Positions, whatever account or instrument it belongs to.
                /// </summary>
                public static readonly string GetCount = "SELECT Count(*) FROM Positions ";
            }
            /// <summary>
            /// Parameter names for queries that do not match a single column, such as the date
            /// range and symbol filters.
            /// </summary>
            public static class Params
            {
                public static readonly String Date = "Date";
                public static readonly String ComplexPositionID = "ComplexPositionID";
                public static readonly String UnderlyingSymbol = "UnderlyingSymbol";
                public static readonly String StartDate = "StartDate";
                public static readonly String EndDate = "EndDate";
            }
        }

        public enum ProfitOrLoss
        {
            Profit, Loss, Flat
        }

        /// <summary>
        /// Stored as its integer value in the Special column; RolloverFuturesPair sets
        /// FuturesRollover on merged positions.
        /// </summary>
        public enum Special
        {
            None = 0,
            FuturesRollover = 1,
            OptionSpread = 2,
            NoComplexAssign = 3,
            SplitPosition = 4,
            PairTrade = 5
        }
    }
}
