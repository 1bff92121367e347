/*
 * Persists rows of LastAssignedCloseTrades, each linking an account and an instrument to a trade
 * ID that may be null. Every static method builds its SQL from the nested Metadata texts and hands
 * it to EntityBase helpers. The query methods construct entities from an ID through a factory
 * lambda, and Fill then copies the reader's columns into the private fields. An instance's account
 * and instrument cannot be changed through its properties, while TradeID can, and the instance
 * Update writes all three fields back through the static Update.
 */
using System.Data.Common;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.ObjectModel
{
    public class LastAssignedCloseTrade : EntityBase, ILastAssignedCloseTrade
    {
        /// <summary>
        /// Fill writes these fields directly; TradeID's backing field carries the column's name,
        /// LastAssignedCloseTradeID.
        /// </summary>
        private long _AccountID;
        private long _InstrumentID;
        private long? _LastAssignedCloseTradeID;

        public long AccountID
        {
            get { return _AccountID; }
            private set { _AccountID = value; }
        }

        public long InstrumentID
        {
            get { return _InstrumentID; }
            private set { _InstrumentID = value; }
        }

        /// <summary>
        /// Null means no trade is recorded for the account and instrument; the value lives in the
        /// LastAssignedCloseTradeID column.
        /// </summary>
        public long? TradeID
        {
            get { return _LastAssignedCloseTradeID; }
            set { _LastAssignedCloseTradeID = value; }
        }

        /// <summary>
        /// Instances come from Create, from the query methods through their factory lambdas, or
        /// from derived types; only the ID is set here and Fill supplies the rest.
        /// </summary>
        protected LastAssignedCloseTrade(long id)
            : base(id)
        {
        }

        #region Specific

        /// <summary>
        /// Inserts the row first, then wraps the ID returned by CreateEntity in an object whose
        /// fields are set from the arguments rather than re-read. Example: Create(3, 7, null)
        /// writes AccountID 3, InstrumentID 7 and a NULL trade ID, and returns an object holding
        /// the same values.
        /// </summary>
        public static LastAssignedCloseTrade Create(long accountId, long instrumentID, long? lastAssignedCloseTradeID)
        {
            return new LastAssignedCloseTrade(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                    {
                        cmd.AddParam(Metadata.Columns.InstrumentID, instrumentID);
                        cmd.AddParam(Metadata.Columns.AccountID, accountId);
                        // The trade ID goes through AddNullableParam because it may be null;
                        // account and instrument always carry a value.
                        cmd.AddNullableParam(Metadata.Columns.LastAssignedCloseTradeID, lastAssignedCloseTradeID);
                    }))
                       {
                           InstrumentID = instrumentID,
                           AccountID = accountId,
                           _LastAssignedCloseTradeID = lastAssignedCloseTradeID,
                       }; ;
        }

        /// <summary>
        /// Reads columns by name, so the column order of SELECT * does not matter; the trade ID is
        /// read as nullable so a NULL column stays null.
        /// </summary>
        private static void Fill(LastAssignedCloseTrade entity, DbDataReader reader)
        {
            entity._AccountID = reader.GetInt64(Metadata.Columns.AccountID);
            entity._InstrumentID = reader.GetInt64(Metadata.Columns.InstrumentID);
            entity._LastAssignedCloseTradeID = reader.GetNullableInt64(Metadata.Columns.LastAssignedCloseTradeID);
        }

        /// <summary>
        /// Removes this instance's row by its own ID.
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes by ID without loading the entity first.
        /// </summary>
        public static void DeleteById(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        /// <summary>
        /// Overwrites all three data columns of the row with the given ID, so every value must be
        /// supplied, not only the changed one.
        /// </summary>
        public static void Update(long id, long accountId, long instrumentID, long? lastAssignedCloseTradeID)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                cmd =>
                {
                    // EntityBase.Metadata is named explicitly because this class's nested Metadata
                    // hides it and declares no ID column.
                    cmd.AddParam(EntityBase.Metadata.Columns.ID, id);
                    cmd.AddParam(Metadata.Columns.InstrumentID, instrumentID);
                    cmd.AddParam(Metadata.Columns.AccountID, accountId);
                    cmd.AddNullableParam(Metadata.Columns.LastAssignedCloseTradeID, lastAssignedCloseTradeID);
                });
        }

        /// <summary>
        /// Persists the current field values; this is how a changed TradeID reaches the database.
        /// </summary>
        public override void Update()
        {
            Update(ID, _AccountID, _InstrumentID, _LastAssignedCloseTradeID);
        }

        /// <summary>
        /// Removes every row of the account, whatever the instrument.
        /// </summary>
        public static void DeleteByAccountID(long accountID)
        {
            ExecuteNonQuery(Metadata.CommandTexts.DeleteByAccountID,
                    cmd => { cmd.AddParam(Metadata.Columns.AccountID, accountID); });
        }

        /// <summary>
        /// Deletes the instrument's rows across all accounts; instrument must not be null because
        /// its ID is read.
        /// </summary>
        public static void Delete(Instrument instrument)
        {
            ExecuteNonQuery(Metadata.CommandTexts.DeleteByInstrumentID,
                 cmd => { cmd.AddParam(Metadata.Columns.InstrumentID, instrument.ID); });
        }

        /// <summary>
        /// Deletes the rows of every instrument listed for this ID in ComplexInstruments; the
        /// parameter name comes from Params because ComplexInstrumentID is not a column of this
        /// table.
        /// </summary>
        public static void DeleteByComplexInstrument(InstrumentExt instrument)
        {
            ExecuteNonQuery(Metadata.CommandTexts.DeleteByComplexInstrumentID,
                 cmd => { cmd.AddParam(Metadata.Params.ComplexInstrumentID, instrument.ID); });
        }

        /// <summary>
        /// Returns every row, each built by the factory and filled by Fill.
        /// </summary>
        public static LastAssignedCloseTrade[] GetAll()
        {
            return GetAll(
                Metadata.CommandTexts.GetAll,
                id => new LastAssignedCloseTrade(id), Fill);
        }

        private static LastAssignedCloseTrade[] LoadByInstrumentID(long instrumentID)
        {
            return GetByID(instrumentID,
                Metadata.CommandTexts.LoadByInstrumentID,
                Metadata.Columns.InstrumentID,
                p => new LastAssignedCloseTrade(p),
                Fill);
        }

        public static LastAssignedCloseTrade[] LoadByAccountID(long accountID)
        {
            return GetByID(accountID,
                Metadata.CommandTexts.LoadByAccountID,
                Metadata.Columns.AccountID,
                p => new LastAssignedCloseTrade(p),
                Fill);
        }

        /// <summary>
        /// Both parameters must be added because the text filters on AccountID and InstrumentID
        /// together.
        /// </summary>
        public static LastAssignedCloseTrade LoadByAccountAndInstrumentID(long accountID, long instrumentID)
        {
            return LoadSingleByParams(
                Metadata.CommandTexts.LoadByAccountAndInstrumentID,
                id => new LastAssignedCloseTrade(id),
                Fill,
                cmd =>
                {
                    cmd.AddParam(Metadata.Columns.InstrumentID, instrumentID);
                    cmd.AddParam(Metadata.Columns.AccountID, accountID);
                });
        }

        #endregion

        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string InstrumentID = "InstrumentID";
                public static readonly string AccountID = "AccountID";
                public static readonly string LastAssignedCloseTradeID = "LastAssignedCloseTradeID";
            }
            public static class Params
            {
                public static readonly string ComplexInstrumentID = "ComplexInstrumentID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = @"SELECT * FROM LastAssignedCloseTrades WHERE ID=@ID";

                public static readonly string Delete = @"DELETE FROM LastAssignedCloseTrades WHERE ID=@ID";

                public static readonly string Update = @"UPDATE LastAssignedCloseTrades SET InstrumentID=@InstrumentID, AccountID=@AccountID, LastAssignedCloseTradeID=@LastAssignedCloseTradeID WHERE ID=@ID";

                public static readonly string Insert = @"INSERT INTO LastAssignedCloseTrades (InstrumentID, AccountID, LastAssignedCloseTradeID) VALUES (@InstrumentID, @AccountID, @LastAssignedCloseTradeID)";

                public static readonly string GetAll = @"SELECT * FROM LastAssignedCloseTrades";

                public static readonly string LoadByInstrumentID = @"SELECT * FROM LastAssignedCloseTrades WHERE InstrumentID=@InstrumentID";

                public static readonly string LoadByAccountID = @"SELECT * FROM LastAssignedCloseTrades WHERE AccountID=@AccountID";

                public static readonly string DeleteByAccountID = @"DELETE FROM LastAssignedCloseTrades WHERE AccountID=@AccountID";

                public static readonly string DeleteByInstrumentID = @"DELETE FROM LastAssignedCloseTrades WHERE InstrumentID=@InstrumentID";

                public static readonly string LoadByAccountAndInstrumentID = @"SELECT * FROM LastAssignedCloseTrades WHERE AccountID=@AccountID AND InstrumentID=@InstrumentID";

                /// <summary>
                /// The subquery turns one ComplexInstrumentID into the set of InstrumentID values
                /// listed for it in ComplexInstruments.
                /// </summary>
                public static readonly string DeleteByComplexInstrumentID = @"DELETE FROM LastAssignedCloseTrades WHERe InstrumentID IN (SELECT InstrumentID FROM ComplexInstruments WHERE ComplexInstrumentID=@ComplexInstrumentID)";
            }
        }
    }
}
