/*
 * Keeps one row per account and instrument in the LastAssignedCloseTrades table, holding the ID of
 * the closing trade assigned last, which may be null. Each operation pairs a SQL text from the
 * nested metadata with a lambda that binds parameters by column name, and passes both to
 * EntityBase helpers that run the command. Every read goes through the shared LoadEntity routine,
 * which copies the three columns into the fields, so a column change must be made in the SQL, the
 * binding lambdas and LoadEntity together. Account and instrument are set only on create or load;
 * only the trade ID can be changed in memory before Update writes the row back by ID.
 */
using System.Data;


namespace PriraTor.ObjectModel
{
    public partial class LastAssignedCloseTrade : EntityBase
    {
        #region Metadata
        /// <summary>
        /// The column names also serve as the parameter names that the lambdas bind, so the @
        /// placeholders in CommandTexts must stay in step with these strings.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string InstrumentID = "InstrumentID";
                public static readonly string AccountID = "AccountID";
                public static readonly string LastAssignedCloseTradeID = "LastAssignedCloseTradeID";
            }
            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM LastAssignedCloseTrades WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM LastAssignedCloseTrades WHERE ID=@ID";
                /// <summary>
                /// Every column of the row chosen by ID is rewritten, so callers must pass the
                /// current account and instrument even when only the trade ID changes.
                /// </summary>
                public static readonly string Update = "UPDATE LastAssignedCloseTrades SET InstrumentID=@InstrumentID, AccountID=@AccountID, LastAssignedCloseTradeID=@LastAssignedCloseTradeID WHERE ID=@ID";
                /// <summary>
                /// No ID column is supplied here, so the new entity's ID is whatever
                /// EntityBase.CreateEntity returns.
                /// </summary>
                public static readonly string Insert = "INSERT INTO LastAssignedCloseTrades (InstrumentID, AccountID, LastAssignedCloseTradeID) VALUES (@InstrumentID, @AccountID, @LastAssignedCloseTradeID)";
                public static readonly string GetAll = "SELECT * FROM LastAssignedCloseTrades";
                public static readonly string LoadByInstrumentID = "SELECT * FROM LastAssignedCloseTrades WHERE InstrumentID=@InstrumentID";
                public static readonly string LoadByAccountID = "SELECT * FROM LastAssignedCloseTrades WHERE AccountID=@AccountID";
                public static readonly string DeleteByAccountID = "DELETE FROM LastAssignedCloseTrades WHERE AccountID=@AccountID";
                public static readonly string DeleteByInstrumentID = "DELETE FROM LastAssignedCloseTrades WHERE InstrumentID=@InstrumentID";
                public static readonly string LoadByAccountAndInstrumentID = "SELECT * FROM LastAssignedCloseTrades WHERE AccountID=@AccountID AND InstrumentID=@InstrumentID";
                public static readonly string DeleteByComplexInstrumentID = "DELETE FROM LastAssignedCloseTrades WHERe InstrumentID IN (SELECT InstrumentID FROM ComplexInstruments WHERE ComplexInstrumentID=@ComplexInstrumentID)";
            }
            public static class Params
            {
                public static readonly string ComplexInstrumentID = "ComplexInstrumentID";
            }
        }
        #endregion

        #region Fields
        private long accountID;
        private long instrumentID;
        /// <summary>
        /// Nullable, and written and read through the nullable helpers AddNullableParam and
        /// GetNullableInt64.
        /// </summary>
        private long? lastAssignedCloseTradeID;
        #endregion

        #region Properties
        public long AccountID
        {
            get { return accountID; }
        }
        /// <summary>
        /// Private, so account and instrument are set only by Create; LoadEntity writes the fields
        /// directly.
        /// </summary>
        private void SetAccountID(long value)
        {
            accountID = value;
        }

        public long InstrumentID
        {
            get { return instrumentID; }
        }
        private void SetInstrumentID(long value)
        {
            instrumentID = value;
        }

        /// <summary>
        /// The only public setter; a new value stays in memory until Update() is called.
        /// </summary>
        public long? TradeID
        {
            get { return lastAssignedCloseTradeID; }
            set { lastAssignedCloseTradeID = value; }
        }
        #endregion

        #region Create Operations
        /// <summary>
        /// Inserts the row first, then fills the fields from the arguments instead of re-reading
        /// the row. Example: Create(3, 7, null) inserts InstrumentID 7, AccountID 3 and NULL, and
        /// returns an entity with AccountID 3, InstrumentID 7 and TradeID null. The argument order
        /// differs from the column order in the SQL, which is harmless because parameters are bound
        /// by name.
        /// </summary>
        public static LastAssignedCloseTrade Create(long accountId, long instrumentID, long? lastAssignedCloseTradeID)
        {
            LastAssignedCloseTrade entity = new LastAssignedCloseTrade(EntityBase.CreateEntity(LastAssignedCloseTrade.Metadata.CommandTexts.Insert,
                (cmd) =>
                {
                    DALHelper.AddParam(cmd, LastAssignedCloseTrade.Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(cmd, LastAssignedCloseTrade.Metadata.Columns.AccountID, accountId);
                    DALHelper.AddNullableParam(cmd, LastAssignedCloseTrade.Metadata.Columns.LastAssignedCloseTradeID, lastAssignedCloseTradeID);
                }));

            entity.SetInstrumentID(instrumentID);
            entity.SetAccountID(accountId);
            entity.lastAssignedCloseTradeID = lastAssignedCloseTradeID;

            return entity;
        }
        #endregion

        #region Load Operations
        public static LastAssignedCloseTrade Load(long id)
        {
            LastAssignedCloseTrade entity = new LastAssignedCloseTrade(id);

            if (!EntityBase.LoadEntity(LastAssignedCloseTrade.Metadata.CommandTexts.Load, entity, (e, reader) => { LoadEntity(e, reader); }))
                return null;

            return entity;
        }

        /// <summary>
        /// Shared by Load, GetAll and the three LoadBy methods; columns are read by name, so any
        /// SELECT feeding it must return all three.
        /// </summary>
        private static void LoadEntity(LastAssignedCloseTrade entity, System.Data.Common.DbDataReader reader)
        {
            entity.accountID = DALHelper.GetInt64(reader, LastAssignedCloseTrade.Metadata.Columns.AccountID);
            entity.instrumentID = DALHelper.GetInt64(reader, LastAssignedCloseTrade.Metadata.Columns.InstrumentID);
            entity.lastAssignedCloseTradeID = DALHelper.GetNullableInt64(reader, LastAssignedCloseTrade.Metadata.Columns.LastAssignedCloseTradeID);
        }
        #endregion

        #region Delete Operations
        public override void Delete()
        {
            this.DeleteEntity(LastAssignedCloseTrade.Metadata.CommandTexts.Delete);
        }
        #endregion

        #region Update Operations
        public static void Update(long id, long accountId, long instrumentID, long? lastAssignedCloseTradeID)
        {
            EntityBase.UpdateEntity(LastAssignedCloseTrade.Metadata.CommandTexts.Update,
                (cmd) =>
                {
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, LastAssignedCloseTrade.Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(cmd, LastAssignedCloseTrade.Metadata.Columns.AccountID, accountId);
                    DALHelper.AddNullableParam(cmd, LastAssignedCloseTrade.Metadata.Columns.LastAssignedCloseTradeID, lastAssignedCloseTradeID);
                });
        }

        /// <summary>
        /// Writes back this entity's ID with its in-memory values, including any TradeID set since
        /// it was loaded or created.
        /// </summary>
        public override void Update()
        {
            LastAssignedCloseTrade.Update(this.ID, this.accountID, this.instrumentID, this.lastAssignedCloseTradeID);
        }
        #endregion

        #region Utility
        /// <summary>
        /// Removes the rows for the account across all instruments.
        /// </summary>
        public static void DeleteByAccountID(long accountID)
        {
            EntityBase.ExecuteNonQuery(LastAssignedCloseTrade.Metadata.CommandTexts.DeleteByAccountID, (command) =>
            {
                DALHelper.AddParam(command, LastAssignedCloseTrade.Metadata.Columns.AccountID, accountID);
            });
        }

        /// <summary>
        /// Removes the rows for this instrument across all accounts; only instrument.ID is read.
        /// </summary>
        public static void Delete(Instrument instrument)
        {
            EntityBase.ExecuteNonQuery(LastAssignedCloseTrade.Metadata.CommandTexts.DeleteByInstrumentID, (command) =>
            {
                DALHelper.AddParam(command, LastAssignedCloseTrade.Metadata.Columns.InstrumentID, instrument.ID);
            });
        }

        /// <summary>
        /// The argument's ID is bound as the complex instrument ID, so rows are removed for the
        /// instruments listed under it in ComplexInstruments, and a row for the argument's own ID
        /// goes only if it is listed under itself.
        /// </summary>
        public static void DeleteByComplexInstrument(Instrument instrument)
        {
            EntityBase.ExecuteNonQuery(LastAssignedCloseTrade.Metadata.CommandTexts.DeleteByComplexInstrumentID, (command) =>
            {
                DALHelper.AddParam(command, LastAssignedCloseTrade.Metadata.Params.ComplexInstrumentID, instrument.ID);
            });
        }

        public static LastAssignedCloseTrade[] GetAll()
        {
            return EntityBase.GetAll(LastAssignedCloseTrade.Metadata.CommandTexts.GetAll, id => new LastAssignedCloseTrade(id), (e, reader) => { LoadEntity(e, reader); });
        }

        /// <summary>
        /// GetByID binds the given ID under the InstrumentID name and returns every matching row,
        /// one per account.
        /// </summary>
        public static LastAssignedCloseTrade[] LoadByInstrumentID(long instrumentID)
        {
            return EntityBase.GetByID(instrumentID, LastAssignedCloseTrade.Metadata.CommandTexts.LoadByInstrumentID, LastAssignedCloseTrade.Metadata.Columns.InstrumentID, id => new LastAssignedCloseTrade(id), (e, reader) => { LoadEntity(e, reader); });
        }

        /// <summary>
        /// Same as LoadByInstrumentID, but matches on AccountID, giving one entity per instrument
        /// of the account.
        /// </summary>
        public static LastAssignedCloseTrade[] LoadByAccountID(long accountID)
        {
            return EntityBase.GetByID(accountID, LastAssignedCloseTrade.Metadata.CommandTexts.LoadByAccountID, LastAssignedCloseTrade.Metadata.Columns.AccountID, id => new LastAssignedCloseTrade(id), (e, reader) => { LoadEntity(e, reader); });
        }

        /// <summary>
        /// Returns a single entity for the pair; both IDs are bound by name, so their order in the
        /// lambda does not matter.
        /// </summary>
        public static LastAssignedCloseTrade LoadByAccountAndInstrumentID(long accountID, long instrumentID)
        {
            return EntityBase.LoadSingleByParams(LastAssignedCloseTrade.Metadata.CommandTexts.LoadByAccountAndInstrumentID, id => new LastAssignedCloseTrade(id),
                (e, reader) => { LoadEntity(e, reader); },
                (cmd) =>
                {
                    DALHelper.AddParam(cmd, LastAssignedCloseTrade.Metadata.Columns.InstrumentID, instrumentID);
                    DALHelper.AddParam(cmd, LastAssignedCloseTrade.Metadata.Columns.AccountID, accountID);
                });
        }
        #endregion
    }
}
