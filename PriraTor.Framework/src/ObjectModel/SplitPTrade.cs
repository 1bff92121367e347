/*
 * Stores the records that link a split position to a trade, each with a share amount, in the
 * SplitPTrades table. The static methods build command text and parameters from the nested
 * Metadata names and hand them to the inherited entity helpers for insert, update, delete and
 * loading. LoadFromReader maps one result row back onto an entity and is shared by both multi-row
 * loaders. GetCountByTradeID sums the shares a trade contributes across all split positions. The
 * instance Update and Delete methods act on the current object's ID.
 */
namespace PriraTor.ObjectModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Trade Position for splited position (I mean position linked with splitted trade).
    /// </summary>
    public partial class SplitPTrade : EntityBase, ISplitPTrade
    {
        private decimal _Shares;
        private long _SplitPositionID;
        private long _TradeID;

        #region Public Properties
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
        #endregion

        #region Public Methods
        /// <summary>
        /// Inserts a row and then returns an object that already holds the values given, so callers
        /// need no reload after Create.
        /// </summary>
        public static ISplitPTrade Create(long splitPositionID, long tradeID, decimal shares)
        {
            // The initializer sets SplitPositionID, TradeID and Shares on the object built from
            // CreateEntity's result. The lambda only adds the three insert parameters.
            return new SplitPTrade(CreateEntity(Metadata.CommandTexts.Insert,
                connection =>
                    {
                        DALHelper.AddParam(connection, Metadata.Columns.SplitPositionID, splitPositionID);
                        DALHelper.AddParam(connection, Metadata.Columns.TradeID, tradeID);
                        DALHelper.AddParam(connection, Metadata.Columns.Shares, shares);
                    }))
            {
                SplitPositionID = splitPositionID,
                TradeID = tradeID,
                Shares = shares
            };
        }

        /// <summary>
        /// Adds parameters for the split position, the trade and the shares, which match the
        /// placeholders in the UPDATE text.
        /// </summary>
        public static void Update(long id, long splitPositionID, long TradeID, decimal shares)
        {
            UpdateEntity(Metadata.CommandTexts.Update, connection =>
                        {
                            DALHelper.AddParam(connection, Metadata.Columns.SplitPositionID, splitPositionID);
                            DALHelper.AddParam(connection, Metadata.Columns.TradeID, TradeID);
                            DALHelper.AddParam(connection, Metadata.Columns.Shares, shares);
                            DALHelper.AddParam(connection, "ID", id);
                        });
        }
        public override void Update()
        {
            // Saves the current field values under this object's own ID.
            Update(ID, _SplitPositionID, _TradeID, _Shares);
        }
        /// <summary>
        /// Writes the backing fields directly and reads the three columns by their Metadata names.
        /// </summary>
        static void LoadFromReader(SplitPTrade entity, DbDataReader reader)
        {
            entity._SplitPositionID = DALHelper.GetInt64(reader, Metadata.Columns.SplitPositionID);
            entity._TradeID = DALHelper.GetInt64(reader, Metadata.Columns.TradeID);
            entity._Shares = DALHelper.GetDecimal(reader, Metadata.Columns.Shares);
        }

        /// <summary>
        /// Removes the row with this object's ID.
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Get list of position traders involved in this position split
        /// </summary>
        public static IEnumerable<ISplitPTrade> GetBySplitPositionID(long splitPositionID)
        {
            // Returns every trade link whose SplitPositionID equals the given value, with each row
            // mapped by LoadFromReader.
            return GetByID(splitPositionID,
                Metadata.CommandTexts.LoadBySplitPositionID,
                Metadata.Columns.SplitPositionID,
                splittedPositionId => new SplitPTrade(splittedPositionId), LoadFromReader);
        }

        /// <summary>
        /// Get list of position traders involved in some position split (including trades produced by altering open balance and postponed costs)
        /// </summary>
        public static IEnumerable<ISplitPTrade> GetByInstrumentAndAccountID(long instrumentID, long accountID)
        {
            // The query selects links whose split position belongs to the given instrument and
            // account, through a subquery on SplitPositions.
            return LoadMultipleByParams(Metadata.CommandTexts.LoadByInstrumentAndAccountID,
                splitPositionID => new SplitPTrade(splitPositionID),
                LoadFromReader,
                connection =>
                {
                    DALHelper.AddParam(connection, Metadata.Params.InstrumentID, instrumentID);
                    DALHelper.AddParam(connection, Metadata.Params.AccountID, accountID);
                });
        }

        /// <summary>
        /// Returns the sum of Shares over all rows for the trade, not a row count. For example,
        /// rows holding 100 and 50 shares give 150.
        /// </summary>
        public static decimal GetCountByTradeID(long tradeID)
        {
            object res = ExecuteScalar(Metadata.CommandTexts.GetCountByTradeID,
                connection =>
                {
                    DALHelper.AddParam(connection, Metadata.Columns.TradeID, tradeID);
                });
            // SUM over no matching rows yields NULL, which arrives here as DBNull, so a trade with
            // no links reports 0.
            if (res == null || res == DBNull.Value)
                return 0;
            try
            {
                // A result that cannot be converted to decimal also gives 0 rather than throwing.
                return Convert.ToDecimal(res);
            }
            catch (InvalidCastException)
            {
                return 0;
            }
        }

        #endregion
        #region SQL
        /// <summary>
        /// Contains column, command text and parameter names for our object.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string SplitPositionID = "SplitPositionID";
                public static readonly string TradeID = "TradeID";
                public static readonly string Shares = "Shares";
            }
            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM SplitPTrades WHERE ID=@ID";
                public static readonly string LoadBySplitPositionID = "SELECT * FROM SplitPTrades WHERE SplitPositionID=@SplitPositionID";
                /// <summary>
                /// This subquery ties trade links to accounts and instruments, because SplitPTrades
                /// stores neither value itself.
                /// </summary>
                public static readonly string LoadByInstrumentAndAccountID = "SELECT * FROM SplitPTrades WHERE SplitPositionID IN (SELECT ID FROM SplitPositions WHERE InstrumentID=@InstrumentID AND AccountId=@AccountID)";
                public static readonly string Delete = "DELETE FROM SplitPTrades WHERE ID=@ID";
                public static readonly string DeleteByTradeID = "DELETE FROM SplitPTrades WHERE TradeID=@TradeID";
                public static readonly string Update = "UPDATE SplitPTrades SET SplitPositionID=@SplitPositionID, TradeID=@TradeID, Shares=@Shares WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO SplitPTrades (SplitPositionID, TradeID, Shares) VALUES (@SplitPositionID, @TradeID, @Shares)";
                public static readonly string GetAll = "SELECT * FROM SplitPTrade";
                /// <summary>
                /// Each trade's share total comes from this text, read by GetCountByTradeID.
                /// </summary>
                public static readonly string GetCountByTradeID = "SELECT SUM(Shares) FROM SplitPTrades WHERE TradeID=@TradeID";
            }
            public static class Params
            {
                public static readonly string InstrumentID = "InstrumentID";
                public static readonly string AccountID = "AccountID";
            }
        }
        #endregion
    }
}
