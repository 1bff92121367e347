/*
 * Holds dated exchange rates from one currency code to another in the TaxCurrencyRates table.
 * Single rows go through the usual EntityBase calls: Create inserts and then reloads, the instance
 * Update writes the four fields back, and Fill reads them by column name. Bulk loading takes a
 * different path: CreateBulk writes records straight into the table through
 * DALHelper.CreateTableDirect instead of running one INSERT per rate. Readers get rates ordered by
 * Date, either all of them or filtered by source currency. ReciprocalValue derives the inverse
 * rate.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Reflection;
using PriraTor.Database.Extensibility.Skeletons;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    public class TaxCurrencyRate : EntityBase
    {
        private DateTime _Date;

        private String _CurrencyFrom;

        private String _CurrencyTo;

        private Decimal _Value;

        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        public String CurrencyFrom
        {
            get { return _CurrencyFrom; }
            set { _CurrencyFrom = value; }
        }

        public String CurrencyTo
        {
            get { return _CurrencyTo; }
            set { _CurrencyTo = value; }
        }

        public Decimal Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// The inverse of Value, rounded to five decimals: 0.8 gives 1.25000 and 3 gives 0.33333.
        /// Math.Round with a digit count uses banker's rounding at exact midpoints. A zero Value
        /// returns zero, so the division cannot throw DivideByZeroException.
        /// </summary>
        public decimal ReciprocalValue
        {
            get
            {
                if (Value != decimal.Zero)
                {
                    return Math.Round(1/Value, 5);
                }
                return decimal.Zero;
            }
        }
        
        protected TaxCurrencyRate(Int64 id) : base(id) { }

        #region Static methods


        /// <summary>
        /// Inserts the row, then reloads it by the new ID. The result is null if that reload finds
        /// no row.
        /// </summary>
        public static TaxCurrencyRate Create(DateTime date, String currencyFrom, String currencyTo, Decimal value)
        {
            return Load(CreateEntity(Metadata.CommandTexts.Insert, cmd =>
                                                                       {
                                                                           DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                                                                           DALHelper.AddParam(cmd, Metadata.Columns.CurrencyFrom, currencyFrom);
                                                                           DALHelper.AddParam(cmd, Metadata.Columns.CurrencyTo, currencyTo);
                                                                           DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                                                                       }));
        }

        /// <summary>
        /// Overwrites all four value columns of the row with the given ID.
        /// </summary>
        public static void Update( Int64 id, DateTime date, String currencyFrom, String currencyTo, Decimal value)
        {
            UpdateEntity(Metadata.CommandTexts.Update, cmd =>
                                                                    {
                                                                        DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                                                                        DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                                                                        DALHelper.AddParam(cmd, Metadata.Columns.CurrencyFrom, currencyFrom);
                                                                        DALHelper.AddParam(cmd, Metadata.Columns.CurrencyTo, currencyTo);
                                                                        DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                                                                    });
        }

        public override void Update()
        {
            Update(ID, _Date, _CurrencyFrom, _CurrencyTo, _Value);
        }


        /// <summary>
        /// Returns null, not an unfilled object, when no row matches.
        /// </summary>
        public static TaxCurrencyRate Load(Int64 id)
        {
            var rate = new TaxCurrencyRate(id);
            if (!LoadEntity(Metadata.CommandTexts.Load, rate, (entity, reader) => Fill(entity, reader)))
            {
                return null;
            }

            return rate;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Empties the whole table in one statement. There are no parameters to bind, so the
        /// callback is null.
        /// </summary>
        public static void DeleteAll()
        {
            ExecuteNonQuery(Metadata.CommandTexts.DeleteAll, null);
        }

        public static TaxCurrencyRate[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, p => new TaxCurrencyRate(p), Fill);
        }

        /// <summary>
        /// Matches on CurrencyFrom only. Results come back with the oldest date first.
        /// </summary>
        public static TaxCurrencyRate[] GetByCurrencyFrom(String currencyFrom)
        {
            return LoadMultipleByParams(Metadata.CommandTexts.GetByCurrencyFrom, p => new TaxCurrencyRate(p), Fill, cmd => DALHelper.AddParam(cmd, Metadata.Columns.CurrencyFrom, currencyFrom));
        }

        /// <summary>
        /// Each TaxCurrencySkeleton becomes one row. Values are set by ordinal, 1 to 4 for Date,
        /// CurrencyFrom, CurrencyTo and Rate, so they depend on the table's column order, and
        /// ordinal 0 is left unset. One record object is created, and its four values are
        /// overwritten before each Insert.
        /// </summary>
        internal static void CreateBulk(IEnumerable<TaxCurrencySkeleton> source)
        {
            DALHelper.CreateTableDirect("TaxCurrencyRates", set =>
                                                                              {
                                                                                  var record = set.CreateRecord();

                                                                                  foreach (var curr in source)
                                                                                  {
                                                                                      record.SetValue(1, curr.Date);
                                                                                      record.SetValue(2, curr.CurrencyFrom);
                                                                                      record.SetValue(3, curr.CurrencyTo);
                                                                                      record.SetValue(4, curr.Rate);

                                                                                      set.Insert(record);
                                                                                  }
                                                                              });

        }


        #region Fill

        /// <summary>
        /// Reads the four value columns by name; the ID came in through the constructor.
        /// </summary>
        private static void Fill(TaxCurrencyRate entity, DbDataReader reader)
        {
            entity._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
            entity._CurrencyFrom = DALHelper.GetString(reader, Metadata.Columns.CurrencyFrom);
            entity._CurrencyTo = DALHelper.GetString(reader, Metadata.Columns.CurrencyTo);
            entity._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
        }
        #endregion

        #endregion

        #region Metadata
        /// <summary>
        /// These column names also serve as the @-parameter names in the command texts below.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly String Date = "Date";
                public static readonly String CurrencyFrom = "CurrencyFrom";
                public static readonly String CurrencyTo = "CurrencyTo";
                public static readonly String Value = "Value";
            }

            public static class CommandTexts
            {
                public static readonly String Load = "SELECT * FROM TaxCurrencyRates WHERE ID=@ID";

                public static readonly String Delete = "DELETE FROM TaxCurrencyRates WHERE ID=@ID";

                public static readonly String DeleteAll = "DELETE FROM TaxCurrencyRates";

                public static readonly String Update = "UPDATE TaxCurrencyRates " +
                                                       "SET Date=@Date, " +
                                                       "CurrencyFrom=@CurrencyFrom, " +
                                                       "CurrencyTo=@CurrencyTo, " +
                                                       "Value=@Value " +
                                                       "WHERE ID=@ID";

                public static readonly String Insert = "INSERT INTO TaxCurrencyRates (Date, CurrencyFrom, CurrencyTo, Value) " +
                                                       "VALUES (@Date, @CurrencyFrom, @CurrencyTo, @Value)";

                /// <summary>
                /// Sorted by Date so callers can walk the rates in chronological order.
                /// </summary>
                public static readonly String GetAll = "SELECT * FROM TaxCurrencyRates ORDER BY Date";

                public static readonly String GetByCurrencyFrom = "SELECT * FROM TaxCurrencyRates WHERE CurrencyFrom=@CurrencyFrom ORDER BY Date";

            }
        }
        #endregion
    }
}
