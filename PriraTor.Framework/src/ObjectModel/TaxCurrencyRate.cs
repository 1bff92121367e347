/*
 * Maps one row of the TaxCurrencyRates table to an entity holding a date, source and target
 * currency codes and a decimal rate, and offers static create, update, load, delete and query
 * operations. Each operation pairs a fixed SQL text from Metadata with a callback that adds
 * parameters by column name, then hands both to the EntityBase helpers, which run the command.
 * OnObjectLoad maps rows read back into objects and is shared by Load, GetAll and
 * GetByCurrencyFrom. PutAll skips SQL and writes records straight into the table through a SQL
 * Server Compact updatable result set.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;

namespace PriraTor.ObjectModel
{
    public class TaxCurrencyRate : EntityBase
    {
        #region Properties

        /// <summary>
        /// The same constant names both the column that OnObjectLoad reads and the parameter that
        /// AddParam fills, so renaming a column means changing the command texts too.
        /// </summary>
        protected static class Metadata
        {
            /// <summary>
            /// Columns
            /// </summary>
            public static class Columns
            {
                public static readonly string Date = "Date";

                public static readonly string CurrencyFrom = "CurrencyFrom";

                public static readonly string CurrencyTo = "CurrencyTo";

                public static readonly string Value = "Value";
            }


            /// <summary>
            /// CommandTexts
            /// </summary>
            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM TaxCurrencyRates WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM TaxCurrencyRates WHERE ID=@ID";
                public static readonly string DeleteAll = "DELETE FROM TaxCurrencyRates";
                public static readonly string Update = "UPDATE TaxCurrencyRates SET Date=@Date, CurrencyFrom=@CurrencyFrom, CurrencyTo=@CurrencyTo, Value=@Value WHERE ID=@ID";
                /// <summary>
                /// ID is left out, so the table supplies it; Create takes the new ID from the
                /// CreateEntity result.
                /// </summary>
                public static readonly string Insert = "INSERT INTO TaxCurrencyRates (Date, CurrencyFrom, CurrencyTo, Value) VALUES (@Date, @CurrencyFrom, @CurrencyTo, @Value)";
                /// <summary>
                /// Both list queries sort by Date ascending, so callers get rates oldest first.
                /// </summary>
                public static readonly string GetAll = "SELECT * FROM TaxCurrencyRates ORDER BY Date";
                public static readonly string GetByCurrencyFrom = "SELECT * FROM TaxCurrencyRates WHERE CurrencyFrom=@CurrencyFrom ORDER BY Date";
            }
        }

        private DateTime dateValue;

        /// <summary>
        /// Date
        /// </summary>
        public DateTime Date
        {
            get { return dateValue; }
            set { dateValue = value; }
        }

        private string currencyFromValue;

        /// <summary>
        /// CurrencyFrom
        /// </summary>
        public string CurrencyFrom
        {
            get { return currencyFromValue; }
            set { currencyFromValue = value; }
        }

        private string currencyToValue;

        /// <summary>
        /// CurrencyTo
        /// </summary>
        public string CurrencyTo
        {
            get { return currencyToValue; }
            set { currencyToValue = value; }
        }

        private decimal valueValue;

        /// <summary>
        /// Value
        /// </summary>
        public decimal Value
        {
            get { return valueValue; }
            set { valueValue = value; }
        }

        /// <summary>
        /// Inverse rate rounded to five decimals with banker's rounding at midpoints. For example,
        /// Value 1.25 gives 0.8 and Value 3 gives 0.33333. A zero rate returns 0 instead of
        /// throwing DivideByZeroException.
        /// </summary>
        public decimal ReciprocalValue
        {
            get
            {
                if (Value != 0)
                    return Math.Round(1 / Value, 5);

                return 0;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Inserts a row, then reads it back by the new ID, so the result holds the stored values;
        /// it is null if Load finds no row.
        /// </summary>
        public static TaxCurrencyRate Create(DateTime date, string currencyFrom, string currencyTo, decimal value)
        {
            var strSql = Metadata.CommandTexts.Insert;

            Action<DbCommand> onCreateCommand = command =>
            {
                DALHelper.AddParam(command, Metadata.Columns.Date, date);
                DALHelper.AddParam(command, Metadata.Columns.CurrencyFrom, currencyFrom);
                DALHelper.AddParam(command, Metadata.Columns.CurrencyTo, currencyTo);
                DALHelper.AddParam(command, Metadata.Columns.Value, value);
            };

            var id = CreateEntity(strSql, onCreateCommand);

            return Load(id);
        }

        /// <summary>
        /// Overwrites all four columns of the row with the given ID; there is no partial update, so
        /// every value must be passed.
        /// </summary>
        public static void Update(long id, DateTime date, string currencyFrom, string currencyTo, decimal value)
        {
            var strSql = Metadata.CommandTexts.Update;

            Action<DbCommand> onCreateCommand = command =>
            {
                DALHelper.AddParam(command, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(command, Metadata.Columns.Date, date);
                DALHelper.AddParam(command, Metadata.Columns.CurrencyFrom, currencyFrom);
                DALHelper.AddParam(command, Metadata.Columns.CurrencyTo, currencyTo);
                DALHelper.AddParam(command, Metadata.Columns.Value, value);
            };

            UpdateEntity(strSql, onCreateCommand);
        }

        /// <summary>
        /// Implementation of EntityBase.Update
        /// </summary>
        public override void Update()
        {
            // Saves the current property values under this instance's ID.
            Update(ID, Date, CurrencyFrom, CurrencyTo, Value);
        }

        /// <summary>
        /// Loads an instance of TaxCurrencyRate
        /// </summary>
        public static TaxCurrencyRate Load(long id)
        {
            // The constructor sets the ID before LoadEntity fills the other properties through
            // OnObjectLoad; a false result, meaning no matching row, becomes null.
            var obj = new TaxCurrencyRate(id);
            if (!LoadEntity(Metadata.CommandTexts.Load, obj, OnObjectLoad))
                return null;
            return obj;
        }

        /// <summary>
        /// Implementation of EntityBase.Delete
        /// </summary>
        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Deletes all instances of TaxCurrencyRate
        /// </summary>
        public static void DeleteAll()
        {
            // The statement has no parameters, so no parameter callback is passed; it removes
            // every stored rate.
            ExecuteNonQuery(Metadata.CommandTexts.DeleteAll, null);
        }

        /// <summary>
        /// Gets all TaxCurrencyRates in the database
        /// </summary>
        public static TaxCurrencyRate[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, id => new TaxCurrencyRate(id), OnObjectLoad);
        }

        /// <summary>
        /// Gets TaxCurrencyRates by CurrencyFrom
        /// </summary>
        public static TaxCurrencyRate[] GetByCurrencyFrom(string currencyFrom)
        {
            // Same ordering and row mapping as GetAll, limited to rows whose CurrencyFrom equals
            // the argument.
            return LoadMultipleByParams(Metadata.CommandTexts.GetByCurrencyFrom, id => new TaxCurrencyRate(id), OnObjectLoad,
                command => DALHelper.AddParam(command, Metadata.Columns.CurrencyFrom, currencyFrom));
        }

        internal static void PutAll(IEnumerable<TaxCurrencyRate> objList)
        {
            // A single updatable record is reused: it is refilled and inserted once for each item
            // in the sequence.
            DALHelper.CreateTableDirect("TaxCurrencyRates", resultSet =>
            {
                TaxCurrencyRate item;
                SqlCeUpdatableRecord record = resultSet.CreateRecord();
                var columnsCount = record.FieldCount;

                foreach (TaxCurrencyRate taxCurrencyRate in objList)
                {
                    item = taxCurrencyRate;
                    // Values are written by position to ordinals 1 to 4, so this depends on the
                    // table's physical column order being Date, CurrencyFrom, CurrencyTo, Value at
                    // those positions; ordinal 0 is never set here.
                    record.SetValue(1, item.Date);
                    record.SetValue(2, item.CurrencyFrom);
                    record.SetValue(3, item.CurrencyTo);
                    record.SetValue(4, item.Value);

                    // Inserting on each pass is what allows the same record to be overwritten for
                    // the next item.
                    resultSet.Insert(record);
                }
            });
        }

        /// <summary>
        /// Columns are read by name, so their order in the SELECT * result does not matter here,
        /// unlike in PutAll.
        /// </summary>
        private static void OnObjectLoad(TaxCurrencyRate obj, DbDataReader rdr)
        {
            obj.Date = DALHelper.GetDateTime(rdr, Metadata.Columns.Date);
            obj.CurrencyFrom = DALHelper.GetString(rdr, Metadata.Columns.CurrencyFrom);
            obj.CurrencyTo = DALHelper.GetString(rdr, Metadata.Columns.CurrencyTo);
            obj.Value = DALHelper.GetDecimal(rdr, Metadata.Columns.Value);
        }

        #endregion
    }
}
