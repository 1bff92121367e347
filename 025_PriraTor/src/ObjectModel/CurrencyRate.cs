/*
 * Maps rows of the CurrencyRates table to CurrencyRate objects and back. Static factories take SQL
 * text from Metadata, bind parameters through DALHelper and hand each reader row to Fill, which is
 * the single place where columns are copied into the private fields. Create, Ensure, Update and
 * the Delete methods write, while the Get methods return rates ordered by date. Ensure pairs
 * LoadByKey with Create or Update, so a rate for one date, currency and account is changed in
 * place instead of being inserted again. CreateBulk skips SQL and inserts rows through direct
 * table access at fixed column positions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Skeletons;

namespace PriraTor.ObjectModel
{
    [Obfuscation(Feature = "properties renaming")]
    [DebuggerDisplay("{Date} {ISOCurrencySymbol} {Value}")]
    public class CurrencyRate : EntityBase, ICurrencyRate
    {
        /// <summary>
        /// Holds the column names and SQL text that every query and write in this class relies on.
        /// </summary>
        protected static class Metadata
        {
            public static class Columns
            {
                public static readonly string Date = "Date";
                public static readonly string Currency = "Currency";
                public static readonly string AccountID = "AccountID";
                public static readonly string Value = "Value";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM CurrencyRates WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM CurrencyRates WHERE ID=@ID";
                /// <summary>
                /// The account id is bound under the ID parameter name, which is how
                /// DeleteByAccountID can reuse the DeleteEntity overload that takes one id.
                /// </summary>
                public static readonly string DeleteByAccountID = "DELETE FROM CurrencyRates WHERE AccountID=@ID";
                /// <summary>
                /// AccountID is not in the SET list, so a changed AccountID on a loaded rate is not
                /// written by Update.
                /// </summary>
                public static readonly string Update = "UPDATE CurrencyRates SET Date=@Date, Currency=@Currency, Value=@Value WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO CurrencyRates (Date, Currency, AccountID, Value) VALUES (@Date, @Currency, @AccountID, @Value)";
                public static readonly string GetAll = "SELECT * FROM CurrencyRates ORDER BY Date";
                public static readonly string GetByAccountID = "SELECT * FROM CurrencyRates WHERE AccountID=@AccountID ORDER BY Date";
                public static readonly string GetByCurrency = "SELECT * FROM CurrencyRates WHERE Currency=@Currency AND AccountID=@AccountID ORDER BY Date";
                /// <summary>
                /// Date, currency and account together form the lookup key Ensure uses to find an
                /// existing rate.
                /// </summary>
                public static readonly string LoadByKey = "Select * FROM currencyRates WHERE Currency=@Currency AND Date=@Date AND AccountID=@AccountID";
                /// <summary>
                /// Descending date order with TOP(1) picks the most recent rate, for example 2
                /// March over 1 March for the same currency and account.
                /// </summary>
                public static readonly string GetLastRate = @"SELECT TOP(1) * FROM CurrencyRates WHERE Currency=@Currency AND AccountID=@AccountID ORDER BY Date DESC";
            }
        }

        DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }

        long _AccountID;
        public long AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }

        string _ISOCurrencySymbol;
        public string ISOCurrencySymbol
        {
            get { return _ISOCurrencySymbol; }
            set { _ISOCurrencySymbol = value; }
        }

        decimal _Value;
        public decimal Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Protected, so instances come only from the static factories, each of which fills the
        /// fields from a reader row.
        /// </summary>
        protected CurrencyRate(long id)
             :base(id)
        {
        }

        /// <summary>
        /// Inserts the row, then reads it back by the id CreateEntity returns, so the result holds
        /// exactly what the database stored.
        /// </summary>
        internal static ICurrencyRate Create(DateTime date, string currency, long accountID, decimal value)
        {
            var id = CreateEntity(Metadata.CommandTexts.Insert,
                                  cmd =>
                                  {
                                      DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                                      DALHelper.AddParam(cmd, Metadata.Columns.Currency, currency);
                                      DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                                      DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                                  });

            // Returns null when no row with that id can be loaded.
            return Load(id);
        }

        /// <summary>
        /// With a date, currency and account, either inserts a new rate or brings the stored value
        /// up to date; if the stored value already equals the given one, no write happens and the
        /// loaded rate is returned.
        /// </summary>
        internal static ICurrencyRate Ensure(DateTime date, string currency, long accountID, decimal value)
        {
            var cr = LoadByKey(date, currency, accountID);

            if(cr == null)
            { 
                return Create(date, currency, accountID, value);
            }
            else
            {
                if (cr.Value == value)
                    return cr;

                cr.Value = value;
                cr.Update();

                return cr;
            }
        }

        /// <summary>
        /// Returns the first matching row as a rate, or null when no row matches the key.
        /// </summary>
        private static CurrencyRate LoadByKey(DateTime date, string currency, long accountID)
        {
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.LoadByKey);

            DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
            DALHelper.AddParam(cmd, Metadata.Columns.Currency, currency);
            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);

            using (var r = DALHelper.ExecuteReader(cmd))
            {
                // The return inside the loop means any later rows with the same key are ignored.
                while (r.Read())
                {
                    var e = new CurrencyRate(DALHelper.GetInt64(r, EntityBase.Metadata.Columns.ID));

                    Fill(e, r);

                    return e;
                }
                return null;
            }
        }

        /// <summary>
        /// Writes date, currency and value for the row with this id; the account is left as stored.
        /// </summary>
        internal static void Update(long id, DateTime date, string currency, decimal value)
        {
            UpdateEntity(Metadata.CommandTexts.Update,
                         cmd =>
                         {
                             DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                             DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                             DALHelper.AddParam(cmd, Metadata.Columns.Currency, currency);
                             DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                         });
        }

        /// <summary>
        /// Persists the current field values of this instance under its own ID.
        /// </summary>
        public override void Update()
        {
            Update(ID, _Date, _ISOCurrencySymbol, _Value);
        }

        /// <summary>
        /// Returns null instead of an empty entity when LoadEntity reports that no row was read.
        /// </summary>
        private static ICurrencyRate Load(long id)
        {
            var e = new CurrencyRate(id);

            if (!LoadEntity(Metadata.CommandTexts.Load, e, Fill))
                return null;

            return e; 
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        public static void Delete(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        /// <summary>
        /// Removes every rate of one account in a single statement.
        /// </summary>
        public static void DeleteByAccountID(long accountID)
        {
            DeleteEntity(Metadata.CommandTexts.DeleteByAccountID, accountID);
        }

        internal static ICurrencyRate[] GetAll()
        {
            ICurrencyRate[] ret = GetAll(Metadata.CommandTexts.GetAll, id => new CurrencyRate(id), Fill);

            return ret;
        }

        /// <summary>
        /// Reads every rate of one account, oldest date first; an account with no rates gives an
        /// empty array.
        /// </summary>
        internal static ICurrencyRate[] GetByAccountID(long accountID)
        {
            var entityList = new List<CurrencyRate>();
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.GetByAccountID);

            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);

            using (var r = DALHelper.ExecuteReader(cmd))
            {
                while (r.Read())
                {
                    var e = new CurrencyRate(DALHelper.GetInt64(r, EntityBase.Metadata.Columns.ID));

                    Fill(e, r);

                    entityList.Add(e);
                }
            }

            ICurrencyRate[] ret = entityList.ToArray();
            return ret;
        }

        /// <summary>
        /// Like GetByAccountID, but also narrowed to one currency code, still in ascending date
        /// order.
        /// </summary>
        internal static ICurrencyRate[] GetByIsoCurrencySymbol(string isoCurrencySymbol, long accountID)
        {
            var entityList = new List<CurrencyRate>();
            DbCommand cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.GetByCurrency);

            DALHelper.AddParam(cmd, Metadata.Columns.Currency, isoCurrencySymbol);
            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);

            using (var r = DALHelper.ExecuteReader(cmd))
            {
                while (r.Read())
                {
                    var e = new CurrencyRate(DALHelper.GetInt64(r, EntityBase.Metadata.Columns.ID));

                    Fill(e, r);

                    entityList.Add(e);
                }
            }

            ICurrencyRate[] ret = entityList.ToArray();
            return ret;
        }

        /// <summary>
        /// Gives the newest rate for one currency within one account, as chosen by the GetLastRate
        /// text.
        /// </summary>
        public static ICurrencyRate GetLastRate(string isoCurrencySymbol, long accountID)
        {
            var ret = (ICurrencyRate)LoadSingleByParams(Metadata.CommandTexts.GetLastRate,
                                                        id => { return new CurrencyRate(id); },
                                                        Fill,
                                                        cmd =>
                                                        {
                                                            DALHelper.AddParam(cmd, Metadata.Columns.Currency, isoCurrencySymbol);
                                                            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                                                        });

            return ret;
        }

        /// <summary>
        /// Inserts all skeletons for one account through the table opened by CreateTableDirect
        /// instead of one SQL insert per rate; one record object is refilled for each skeleton
        /// before it is inserted.
        /// </summary>
        public static void CreateBulk(long accountID, IEnumerable<CurrencyRateSkeleton> source)
        {
            DALHelper.CreateTableDirect("CurrencyRates",
                                        set =>
                                        {
                                            var rec = set.CreateRecord();
                                            var count = rec.FieldCount;

                                            foreach (var currencyRateSkeleton in source)
                                            {
                                                // Fields are set by position, not name: 0 is Date, 1
                                                // AccountID, 2 Value and 3 Currency. These positions
                                                // must match the table layout seen through the
                                                // record, which differs from the column order in the
                                                // Insert text.
                                                rec.SetDateTime(0, currencyRateSkeleton.Date);
                                                rec.SetInt64(1, accountID);
                                                rec.SetDecimal(2, currencyRateSkeleton.Value);
                                                rec.SetString(3, currencyRateSkeleton.Currency);

                                                set.Insert(rec);
                                            }
                                        });
        }

        /// <summary>
        /// Copies one reader row into the private fields, bypassing the property setters; every
        /// query in this class uses it so the column mapping is kept in one place.
        /// </summary>
        private static void Fill(CurrencyRate entity, DbDataReader reader)
        {
            entity._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
            // Interning makes rates that share a currency code, such as many rows of one currency,
            // hold the same string instance.
            entity._ISOCurrencySymbol = string.Intern(DALHelper.GetString(reader, Metadata.Columns.Currency));
            entity._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
            entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
        }
    }
}
