/*
 * Maps rows of the SplitPTrades table onto SplitPTrade objects, each row tying a trade to a split
 * position with a share amount. Static methods build SQL commands from the texts in Metadata, bind
 * parameters through DALHelper and pass the commands to the EntityBase helpers. Fill copies one
 * reader row into an instance made by the protected constructor. Property changes stay in memory
 * until the instance Update writes all three columns back under the entity's ID. GetCountByTradeID
 * returns a summed Shares figure for one trade rather than entities.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    public class SplitPTrade : EntityBase, ISplitPTrade
    {
        /// <summary>
        /// Fill writes these backing fields directly, without going through the setters, and the
        /// instance Update reads them back.
        /// </summary>
        private long _SplitPositionID;

        private long _TradeID;

        private decimal _Shares;

        public long SplitPositionID
        {
            get { return _SplitPositionID; }
            set { _SplitPositionID = value; }
        }

        public long TradeID
        {
            get { return _TradeID; }
            set { _TradeID = value; }
        }

        public decimal Shares
        {
            get { return _Shares; }
            set { _Shares = value; }
        }

        /// <summary>
        /// The constructor is protected, so instances come only from Create or the loaders. It
        /// fixes the ID, and Fill supplies the other values.
        /// </summary>
        protected SplitPTrade(long id) : base(id)
        {
        }

        #region Static methods

        /// <summary>
        /// Inserts a row, then builds the returned object from the arguments and the ID that
        /// CreateEntity returns, without reading the row back. The properties hold exactly the
        /// values passed in.
        /// </summary>
        public static ISplitPTrade Create(long splitPositionID, long tradeID, decimal shares)
        {
            var id = CreateEntity(Metadata.CommandTexts.Insert, cmd =>
                                                                     {
                                                                         DALHelper.AddParam(cmd, Metadata.Columns.SplitPositionID, splitPositionID);
                                                                         DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
                                                                         DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
                                                                     });

            return new SplitPTrade(id)
            {
                SplitPositionID = splitPositionID,
                TradeID = tradeID,
                Shares = shares
            };
        }

        /// <summary>
        /// Writes all three columns for the given ID in one statement. Every column is overwritten,
        /// so callers must pass current values even for fields they do not mean to change.
        /// </summary>
        public static void Update(long id, long splitPositionID, long TradeID, decimal shares)
        {
            UpdateEntity(Metadata.CommandTexts.Update, cmd =>
                                                           {
                                                               DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                                                               DALHelper.AddParam(cmd, Metadata.Columns.SplitPositionID, splitPositionID);
                                                               DALHelper.AddParam(cmd, Metadata.Columns.TradeID, TradeID);
                                                               DALHelper.AddParam(cmd, Metadata.Columns.Shares, shares);
                                                           });
        }

        /// <summary>
        /// Persists the in-memory field values. The property setters by themselves never reach the
        /// database.
        /// </summary>
        public override void Update()
        {
            Update(ID, _SplitPositionID, _TradeID, _Shares);
        }

        /// <summary>
        /// Reads the three columns by name from the current reader row. The ID is not read here,
        /// because the factory lambda passed to each loader has already supplied it.
        /// </summary>
        private static void Fill(SplitPTrade entity, DbDataReader reader)
        {
            entity._SplitPositionID = DALHelper.GetInt64(reader, Metadata.Columns.SplitPositionID);
            entity._TradeID = DALHelper.GetInt64(reader, Metadata.Columns.TradeID);
            entity._Shares = DALHelper.GetDecimal(reader, Metadata.Columns.Shares);
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        #endregion

        #region Load methods

        /// <summary>
        /// Returns the rows whose SplitPositionID equals the argument. It builds them with the same
        /// factory and Fill as the other loader.
        /// </summary>
        public static IEnumerable<ISplitPTrade> GetBySplitPositionID(long splitPositionID)
        {
            return GetByID<SplitPTrade>(splitPositionID, Metadata.CommandTexts.LoadBySplitPositionID, Metadata.Columns.SplitPositionID, (id) => new SplitPTrade(id), Fill);
        }

        /// <summary>
        /// Selects through a subquery: first the SplitPositions IDs for the instrument and account,
        /// then every SplitPTrades row that points at one of them. The two values are bound from
        /// Params, not Columns, because they filter the SplitPositions table.
        /// </summary>
        public static IEnumerable<ISplitPTrade> GetByInstrumentAndAccountID(long instrumentID, long accountID)
        {
            return LoadMultipleByParams<SplitPTrade>(
                Metadata.CommandTexts.LoadByInstrumentAndAccountID, (id) => new SplitPTrade(id), Fill,
                cmd =>
                    {
                        DALHelper.AddParam(cmd, Metadata.Params.InstrumentID, instrumentID);
                        DALHelper.AddParam(cmd, Metadata.Params.AccountID, accountID);
                    });
        }

        /// <summary>
        /// The query is SUM(Shares), so despite the name the result is the total share amount
        /// across the trade's rows. For example, rows of 40 and 60 give 100.
        /// </summary>
        public static decimal GetCountByTradeID(long tradeID)
        {
            var result = ExecuteScalar(Metadata.CommandTexts.GetCountByTradeID, cmd =>
                                                                                    {
                                                                                        DALHelper.AddParam(cmd, Metadata.Columns.TradeID, tradeID);
                                                                                    });
            // SUM over no matching rows yields SQL NULL, which arrives as DBNull. Both that case
            // and a null result are reported as zero shares.
            if (result == null || result == DBNull.Value)
            {
                return Decimal.Zero;
            }

            // A value that cannot be converted to decimal also yields zero, instead of passing the
            // cast error to the caller.
            try
            {
                return Convert.ToDecimal(result);
            }
            catch (InvalidCastException)
            {
                return Decimal.Zero;
            }
        }

        #endregion

        #region Metadata

        /// <summary>
        /// The Columns names are reused as the @-parameter names in the command texts, so renaming
        /// one side without the other breaks the binding.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string SplitPositionID = "SplitPositionID";
                public static readonly string TradeID = "TradeID";
                public static readonly string Shares = "Shares";
            }

            /// <summary>
            /// Parameter names for the subquery filter. They match columns of SplitPositions, not
            /// of SplitPTrades.
            /// </summary>
            public static class Params
            {
                public static readonly string InstrumentID = "InstrumentID";
                public static readonly string AccountID = "AccountID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM SplitPTrades WHERE ID=@ID";

                public static readonly string LoadBySplitPositionID = "SELECT * FROM SplitPTrades WHERE SplitPositionID=@SplitPositionID";

                public static readonly string LoadByInstrumentAndAccountID =
                    "SELECT * FROM SplitPTrades WHERE SplitPositionID IN (SELECT ID FROM SplitPositions WHERE InstrumentID=@InstrumentID AND AccountId=@AccountID)";

                public static readonly string Delete = "DELETE FROM SplitPTrades WHERE ID=@ID";

                public static readonly string DeleteByTradeID = "DELETE FROM SplitPTrades WHERE TradeID=@TradeID";

                public static readonly string Update = "UPDATE SplitPTrades " +
                                                       "SET SplitPositionID=@SplitPositionID, " +
                                                       "TradeID=@TradeID, " +
                                                       "Shares=@Shares " +
                                                       "WHERE ID=@ID";

                public static readonly string Insert = "INSERT INTO SplitPTrades (SplitPositionID, TradeID, Shares) " +
                                                       "VALUES (@SplitPositionID, @TradeID, @Shares)";

                public static readonly string GetAll = "SELECT * FROM SplitPTrade";

                public static readonly string GetCountByTradeID = "SELECT SUM(Shares) FROM SplitPTrades WHERE TradeID=@TradeID";
            }
        }

        #endregion
    }
}
