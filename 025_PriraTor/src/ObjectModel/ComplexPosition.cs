/*
 * Maps rows of the ComplexPositions table to ComplexPosition entities, each holding an underlying
 * symbol, a closed flag, and account and instrument IDs. Static methods send SQL texts from the
 * nested Metadata class through EntityBase helpers, with callbacks that bind parameters. Unlike
 * Load, Create does not read the row back; it builds the entity in memory from its arguments and
 * the ID that CreateEntity returns. Load maps columns in its own lambda while Fill does the same
 * mapping for GetByAccountID, so a column change has to be made in both places.
 */
using System.Data.Common;
using System.Reflection;
using PriraTor.Database.Extensibility.Model;
using PriraTor.ObjectModel;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    public class ComplexPosition
        : EntityBase
        , IComplexPosition
    {
        /// <summary>
        /// All four fields have public setters. Changes stay in memory until Update is called.
        /// </summary>
        private string _UnderlyingSymbol;

        private bool _Closed;

        private long _AccountID;

        private long _InstrumentID;

        public string UnderlyingSymbol
        {
            get { return _UnderlyingSymbol; }
            set { _UnderlyingSymbol = value; }
        }

        public bool Closed
        {
            get { return _Closed; }
            set { _Closed = value; }
        }

        public long AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }

        public long InstrumentID
        {
            get { return _InstrumentID; }
            set { _InstrumentID = value; }
        }

        protected ComplexPosition(long id)
            : base(id)
        {
        }

        /// <summary>
        /// The returned object holds the caller's arguments rather than values read back from the
        /// table. It is built with new, so it does not take the null path that Load has for a
        /// missing row.
        /// </summary>
        public static IComplexPosition Create(string underlyingSymbol, bool closed, 
            long accountID, long instrumentID)
        {
            var id = CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
                    DALHelper.AddParam(cmd, Metadata.Columns.Closed, closed);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                    DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                });
            // The initializer goes through the public setters after the constructor has set the
            // ID.
            return new ComplexPosition(id) {
                UnderlyingSymbol = underlyingSymbol,
                Closed = closed,
                AccountID = accountID,
                InstrumentID = instrumentID,
            };
        }

        /// <summary>
        /// Overwrites all four columns of the row with the given ID.
        /// </summary>
        internal static void Update(long id, string underlyingSymbol, bool closed,
            long accountID, long instrumentID)
        {
            UpdateEntity(
                Metadata.CommandTexts.Update,
                cmd =>
                {
                    // Qualified with EntityBase because the nested Metadata here hides the base
                    // one and has no ID column.
                    DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                    DALHelper.AddParam(cmd, Metadata.Columns.UnderlyingSymbol, underlyingSymbol);
                    DALHelper.AddParam(cmd, Metadata.Columns.Closed, closed);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                    DALHelper.AddParam(cmd, Metadata.Columns.InstrumentID, instrumentID);
                });
        }

        /// <summary>
        /// Persists whatever the setters have put into the fields, under this entity's ID.
        /// </summary>
        public override void Update()
        {
            Update(ID, _UnderlyingSymbol, _Closed, _AccountID, _InstrumentID);
        }

        /// <summary>
        /// Returns null when LoadEntity reports failure. The lambda repeats Fill's mapping instead
        /// of calling it, so the two must be kept in step.
        /// </summary>
        internal static IComplexPosition Load(long id)
        {
            var entity = new ComplexPosition(id);
            bool success = LoadEntity(Metadata.CommandTexts.Load, entity,
                (e, reader) =>
                {
                    e._UnderlyingSymbol = DALHelper.GetString(reader, Metadata.Columns.UnderlyingSymbol);
                    e._Closed = DALHelper.GetBoolean(reader, Metadata.Columns.Closed);
                    e._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                    e._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
                });
            if (!success)
            {
                return null;
            }
            return entity;
        }

        /// <summary>
        /// Row mapper used by GetByAccountID, mirroring the lambda in Load. Closed is read with
        /// GetBoolean, matching the bool parameter it is written with.
        /// </summary>
        private static void Fill(ComplexPosition entity, DbDataReader reader)
        {
            entity._UnderlyingSymbol = DALHelper.GetString(reader, Metadata.Columns.UnderlyingSymbol);
            entity._Closed = DALHelper.GetBoolean(reader, Metadata.Columns.Closed);
            entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
            entity._InstrumentID = DALHelper.GetInt64(reader, Metadata.Columns.InstrumentID);
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Returns every position row for the account, open or closed, because the query does not
        /// filter on Closed. Each entity is built by the lambda and filled by Fill.
        /// </summary>
        public static ComplexPosition[] GetByAccountID(long accountID)
        {
            var complexPositions = GetByID<ComplexPosition>(accountID, Metadata.CommandTexts.GetAllByAccountID,
                Metadata.Columns.AccountID,
                id => new ComplexPosition(id),
                Fill);
            return complexPositions;
        }

        /// <summary>
        /// The column names are also passed to AddParam as parameter names, matching the @
        /// placeholders in the command texts.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string UnderlyingSymbol = "UnderlyingSymbol";

                public static readonly string Closed = "Closed";

                public static readonly string AccountID = "AccountID";

                public static readonly string InstrumentID = "InstrumentID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM ComplexPositions WHERE ID=@ID";

                public static readonly string Delete = "DELETE FROM ComplexPositions WHERE ID=@ID";

                public static readonly string Update = "UPDATE ComplexPositions SET UnderlyingSymbol=@UnderlyingSymbol, Closed=@Closed, AccountID=@AccountID, InstrumentID=@InstrumentID WHERE ID=@ID";

                public static readonly string Insert = "INSERT INTO ComplexPositions (UnderlyingSymbol, Closed, AccountID, InstrumentID) VALUES (@UnderlyingSymbol, @Closed, @AccountID, @InstrumentID)";

                public static readonly string GetAllByAccountID = "SELECT * FROM ComplexPositions WHERE AccountID=@AccountID";
            }
        }
    }
}
