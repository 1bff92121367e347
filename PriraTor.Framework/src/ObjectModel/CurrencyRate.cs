/*
 * Persists per-account exchange rates in the CurrencyRates table of a SQL Server Compact database
 * and maps rows to CurrencyRate objects. Each query builds a command through DALHelper or an
 * EntityBase helper, binds parameters named after the Metadata column names, and turns rows into
 * instances with FillInstanceFromReader. Create inserts a row and then reloads it by the new id.
 * Ensure builds an insert-or-update on the date, currency and account key on top of that.
 * CreateBulk skips the SQL command texts and writes records straight into the table for imports.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Linq;
using System.Text;
using PriraTor.Plugin.Model.Statement;

namespace PriraTor.ObjectModel
{
	public partial class CurrencyRate : EntityBase
	{
		#region Metadata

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
				public static readonly string Load 		    = @"SELECT * FROM CurrencyRates WHERE ID=@ID";
				public static readonly string Delete 		= @"DELETE FROM CurrencyRates WHERE ID=@ID";
				public static readonly string DeleteByAccountID = @"DELETE FROM CurrencyRates WHERE AccountID=@ID";
				/// <summary>
				/// AccountID is not in the SET list, so updating a rate never moves it to another
				/// account.
				/// </summary>
				public static readonly string Update		= @"UPDATE CurrencyRates SET Date=@Date, Currency=@Currency, Value=@Value WHERE ID=@ID";
				public static readonly string Insert	    = @"INSERT INTO CurrencyRates (Date, Currency, AccountID, Value) VALUES (@Date, @Currency, @AccountID, @Value)";

                public static readonly string GetAll        = @"SELECT * FROM CurrencyRates ORDER BY Date";
                public static readonly string GetByAccountID = @"SELECT * FROM CurrencyRates WHERE AccountID=@AccountID ORDER BY Date";
                public static readonly string GetByCurrency  = @"SELECT * FROM CurrencyRates WHERE Currency=@Currency AND AccountID=@AccountID ORDER BY Date";
                /// <summary>
                /// Date, currency and account together identify a rate; LoadByKey and Ensure rely
                /// on this lookup.
                /// </summary>
                public static readonly string LoadByKey = @"Select * FROM currencyRates WHERE Currency=@Currency AND Date=@Date AND AccountID=@AccountID";
                /// <summary>
                /// Sorting by Date descending and taking one row yields the latest-dated rate for
                /// the currency and account.
                /// </summary>
                public static readonly string GetLastRate = @"SELECT TOP(1) * FROM CurrencyRates WHERE Currency=@Currency AND AccountID=@AccountID ORDER BY Date DESC";
            }
        }

		#endregion

		#region Properties

		public DateTime Date { get; set; }

		public long AccountID { get; set; }

		public string ISOCurrencySymbol { get; set; }

		public decimal Value { get; set; }

		#endregion
		
		#region Methods 

		/// <summary>
		/// Inserts a row and reloads it by the id that CreateEntity returns, so the result holds
		/// what the database stored.
		/// </summary>
		public static CurrencyRate Create(DateTime date, string currency, long accountID, decimal value)
		{
			return Load(EntityBase.CreateEntity(
				Metadata.CommandTexts.Insert,
				delegate(DbCommand cmd)
				{
					DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                    DALHelper.AddParam(cmd, Metadata.Columns.Currency, currency);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
					DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
				}
				));
		}

	    /// <summary>
	    /// Absent keys are created, a row whose value already matches is returned without a write,
	    /// and a differing value is saved. For example, with 1.10 stored, passing 1.10 returns the
	    /// row untouched, while passing 1.12 sets Value and runs Update.
	    /// </summary>
	    public static CurrencyRate Ensure(DateTime date, string currency, long accountID, decimal value)
	    {
	        var rate = LoadByKey(date, currency, accountID);
	        if (rate == null)
	        {
                return Create(date, currency, accountID, value);
	        }
	        else
	        {
	            if (rate.Value == value)
	            {
	                return rate;
	            }
	            else
	            {
                    rate.Value = value;
                    rate.Update();
	                return rate;
	            }
	        }
	    }

        /// <summary>
        /// Returns the first row matching the key, or null when none matches; the break ignores any
        /// further rows.
        /// </summary>
        public static CurrencyRate LoadByKey(DateTime date, string currency, long accountID)
		{
			CurrencyRate result = null;
            var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.LoadByKey);
            DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
            DALHelper.AddParam(cmd, Metadata.Columns.Currency, currency);
            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
            using (DbDataReader dr = DALHelper.ExecuteReader(cmd))
            {
                while (dr.Read())
				{
                    var instance = new CurrencyRate(DALHelper.GetInt64(dr, EntityBase.Metadata.Columns.ID));
                    FillInstanceFromReader(instance, dr);
					result = instance;
					break;
				}
				if (result == null)
				{
					return null;
				}
			}
			return result;
		}

		/// <summary>
		/// Rewrites date, currency and value for the given id; the account stays as stored.
		/// </summary>
		public static void Update(long id, DateTime date, string currency, decimal value)
		{
			EntityBase.UpdateEntity(Metadata.CommandTexts.Update,
				delegate(DbCommand cmd)
				{
					DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
					DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
					DALHelper.AddParam(cmd, Metadata.Columns.Currency, currency);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
				}
			);
		}

		public override void Update()
		{
			Update(ID, Date, ISOCurrencySymbol, Value);
		}

		/// <summary>
		/// Returns null when LoadEntity reports that no row with this id was found.
		/// </summary>
		public static CurrencyRate Load(long id)
		{
			var result = new CurrencyRate(id);
			if (!EntityBase.LoadEntity(Metadata.CommandTexts.Load, result, FillInstanceFromReader))
			{
				return null;
			}
			return result;
		}

		public override void Delete()
		{
			this.DeleteEntity(Metadata.CommandTexts.Delete);
		}

        /// <summary>
        /// Removes every rate of the account in one statement.
        /// </summary>
        public static void DeleteByAccountID(long accountID)
        {
            DeleteEntity(Metadata.CommandTexts.DeleteByAccountID, accountID);
        }

        public static CurrencyRate[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, id => new CurrencyRate(id), FillInstanceFromReader);
        }

		/// <summary>
		/// Returns the account's rates sorted by date ascending, or an empty array when it has
		/// none.
		/// </summary>
		public static CurrencyRate[] GetByAccountID(long accountID)
		{
			var result = new List<CurrencyRate>();
			CurrencyRate instance;
			var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.GetByAccountID);
            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
            using (DbDataReader dr = DALHelper.ExecuteReader(cmd))
            {
                while (dr.Read())
				{
                    instance = new CurrencyRate(DALHelper.GetInt64(dr, EntityBase.Metadata.Columns.ID));
					FillInstanceFromReader(instance, dr);
					result.Add(instance);
				}
			}
			return result.ToArray();
		}


        /// <summary>
        /// Works like GetByAccountID but is narrowed to one currency, still ordered by date.
        /// </summary>
        public static CurrencyRate[] GetByIsoCurrencySymbol(string isoCurrencySymbol, long accountID)
        {
            var result = new List<CurrencyRate>();
            CurrencyRate instance;
            var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.GetByCurrency);
            DALHelper.AddParam(cmd, Metadata.Columns.Currency, isoCurrencySymbol);
            DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);

            using (DbDataReader dr = DALHelper.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    instance = new CurrencyRate(DALHelper.GetInt64(dr, EntityBase.Metadata.Columns.ID));
                    FillInstanceFromReader(instance, dr);
                    result.Add(instance);
                }
            }
            return result.ToArray();
        }

		#endregion

        public static CurrencyRate GetLastRate(string isoCurrencySymbol, long accountID)
        {
            return EntityBase.LoadSingleByParams(Metadata.CommandTexts.GetLastRate, id => new CurrencyRate(id), FillInstanceFromReader, 
                command =>
                {
                    DALHelper.AddParam(command, Metadata.Columns.Currency, isoCurrencySymbol);
                    DALHelper.AddParam(command, Metadata.Columns.AccountID, accountID);
                });
        } 

	    /// <summary>
	    /// Writes one row per ConversionRate, all tagged with account.ID. No key lookup is made as
	    /// in Ensure, so rows already stored for the same date and currency are not merged.
	    /// </summary>
	    public static void CreateBulk(Account account, IEnumerable<ConversionRate> source)
        {
            DALHelper.CreateTableDirect("CurrencyRates", r =>
            {
                // One record object is reused and overwritten for each source item before Insert.
                var record = r.CreateRecord();
                var fc = record.FieldCount;

                foreach (var cashflow in source)
                {
                    // Fields are set by ordinal: 0 Date, 1 AccountID, 2 Value, 3 Currency. This
                    // order must match the record layout that CreateRecord returns for
                    // CurrencyRates.
                    record.SetDateTime(0, cashflow.Date);
                    record.SetInt64(1, account.ID);
                    record.SetDecimal(2, cashflow.Value);
                    record.SetString(3, cashflow.Currency);
                    r.Insert(record);
                }
            });
        }

		#region Helpers 

		private static void FillInstanceFromReader(CurrencyRate instance, DbDataReader reader)
		{
			instance.Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
            // Interning lets the many rows that share a currency code reference one string
            // instance.
            instance.ISOCurrencySymbol = string.Intern(DALHelper.GetString(reader, Metadata.Columns.Currency));
            instance.Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
		    instance.AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
		}

		#endregion
	}
}
