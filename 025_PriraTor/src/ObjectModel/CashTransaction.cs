/*
 * Stores and queries cash movements on an account, such as deposits and charges, in the
 * CashTransactions table, each with its currency and exchange rate to the account's base currency.
 * Create inserts a row and reloads it by ID. Long external transaction IDs are shortened by
 * GetRealTransactionID before they are stored. Queries select rows by account, by date window, by
 * the trade or split position they are bound to, or by transaction ID, all read through one Fill
 * method. BulkSave instead writes skeleton rows straight into the table by column ordinal, for
 * loading many rows at once. DeleteTemporaryAll clears every row marked Temporary in a single
 * statement.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PriraTor.Common;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Skeletons;


namespace PriraTor.ObjectModel
{
    /// <summary>
    /// One cash transaction row, exposed through ICashTransaction. Instances are produced only by
    /// the load and query methods of this class.
    /// </summary>
    [DebuggerDisplay("CashTransaction Date={_Date}, Value={_Value}, Type={_Type}, ID={_ID}")]
    [Obfuscation(Feature = "properties renaming")]
    public class CashTransaction : EntityBase, ICashTransaction
    {
        DateTime _Date;
        decimal _Value;
        CashTransactionType _Type;
        long _AccountID;
        string _Description;
        string _ISOCurrencySymbol;
        long? _BindOpenTradeID;
        bool _Temporary;
        /// <summary>
        /// Defaults to 1, so an object that has not been filled gives ValueInBase equal to Value.
        /// Fill replaces it with the stored rate.
        /// </summary>
        decimal _ExchangeRateToBase = decimal.One;
        string _TransactionID;
        /// <summary>
        /// Always null on rows made by Create; only Update or BulkSave can set it.
        /// </summary>
        private long? _BindSplitPositionID;
        private DateTime? _ReportDate;

        #region Properties
        public DateTime Date { get { return _Date; } set { _Date = value; } }
        public decimal Value { get { return _Value; } set { _Value = value; } }
        /// <summary>
        /// Converts the amount into the base currency by multiplying by the stored rate. For
        /// example, Value 100 with rate 1.25 gives 125, and with the default rate of 1 it gives
        /// 100.
        /// </summary>
        public decimal ValueInBase => Value * _ExchangeRateToBase;
        public CashTransactionType Type { get { return _Type; } set { _Type = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        public string ISOCurrencySymbol { get { return _ISOCurrencySymbol; } set { _ISOCurrencySymbol = value; } }
        public long? BindOpenTradeID { get { return _BindOpenTradeID; } set { _BindOpenTradeID = value; } }
        public bool Temporary { get { return _Temporary; } set { _Temporary = value; } }
        public decimal ExchangeRate { get { return _ExchangeRateToBase; } set { _ExchangeRateToBase = value; } }
        public string TransactionID { get => _TransactionID; set => _TransactionID = value; }
        public long AccountID { get => _AccountID; set => _AccountID = value; }
        public long? BindSplitPositionID { get => _BindSplitPositionID; set => _BindSplitPositionID = value; }
        public DateTime? ReportDate { get => _ReportDate; set => _ReportDate = value; }



        #endregion Properties

        /// <summary>
        /// Protected so that instances come only from Load, Fill-based queries, or subclasses.
        /// </summary>
        protected CashTransaction(long id) : base(id) { }

        /// <summary>
        /// Inserts a row and returns it as reloaded from the database. The returned object is null
        /// if the reload finds no row.
        /// </summary>
        public static ICashTransaction Create(DateTime date, decimal value, CashTransactionType type, long accountID, string description, string currency, long? bindOpenTradeID, bool temporary, decimal exchangeRate, string transactionID, DateTime? reportDate)
        {
            // A new transaction is never bound to a split position at creation, so this column is
            // always inserted as null.
            long? BindSplitPositionID = null;
            return Load(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                    DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                    DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type);
                    DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                    DALHelper.AddParam(cmd, Metadata.Columns.ISOCurrencySymbol, currency);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.BindOpenTradeID, bindOpenTradeID);
                    DALHelper.AddParam(cmd, Metadata.Columns.Temporary, temporary);
                    DALHelper.AddParam(cmd, Metadata.Columns.ExchangeRate, exchangeRate);
                    // The ID is passed through GetRealTransactionID, so an ID of 95 or more
                    // characters is stored as its hash rather than as given.
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.TransactionID, GetRealTransactionID(transactionID));
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.BindSplitPositionID, BindSplitPositionID);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.ReportDate, reportDate);
                }));
        }

        /// <summary>
        /// Overwrites every column of the row with this ID. Unlike Create, transactionID is stored
        /// exactly as passed, without shortening.
        /// </summary>
        public static void Update(long id, DateTime date, decimal value, CashTransactionType type, long accountID, string description, string currency, long? bindOpenTradeID, bool temporary, decimal exchangeRate, string transactionID, long? bindSplitPositionID, DateTime? reportDate)
        {
            UpdateEntity(Metadata.CommandTexts.Update, cmd =>
            {
                DALHelper.AddParam(cmd, PriraTor.ObjectModel.EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                DALHelper.AddParam(cmd, Metadata.Columns.Type, (int)type);
                DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                DALHelper.AddParam(cmd, Metadata.Columns.ISOCurrencySymbol, currency);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.BindOpenTradeID, bindOpenTradeID);
                DALHelper.AddParam(cmd, Metadata.Columns.Temporary, temporary);
                DALHelper.AddParam(cmd, Metadata.Columns.ExchangeRate, exchangeRate);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.TransactionID, transactionID);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.BindSplitPositionID, bindSplitPositionID);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.ReportDate, reportDate);
            });
        }

        /// <summary>
        /// Writes all current field values of this instance back to its row, including
        /// BindSplitPositionID.
        /// </summary>
        public override void Update()
        {
            Update(ID, _Date, _Value, _Type, _AccountID, _Description, _ISOCurrencySymbol, _BindOpenTradeID, Temporary, ExchangeRate, TransactionID, _BindSplitPositionID, _ReportDate);
        }

        /// <summary>
        /// Private, so outside code gets single transactions only through the query methods. It
        /// returns null when no row has this ID.
        /// </summary>
        private static ICashTransaction Load(long id)
        {
            var cashTransaction = new CashTransaction(id);

            if (!LoadEntity(Metadata.CommandTexts.Load, cashTransaction, Fill))
                return null;
            return cashTransaction;
        }

        public override void Delete()
        {
            DeleteEntity(Metadata.CommandTexts.Delete);
        }

        public static void Delete(long id)
        {
            DeleteEntity(Metadata.CommandTexts.Delete, id);
        }

        public static void DeleteByTrade(long tradeID)
        {
            var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByBindOpenTradeID);
            DALHelper.AddParam(cmd, Metadata.Columns.BindOpenTradeID, tradeID);
            DALHelper.ExecuteNonQuery(cmd);
        }

        public static void DeleteByAccountID(long accountID)
        {
            DeleteEntity(Metadata.CommandTexts.DeleteByAccountID, accountID);
        }

        /// <summary>
        /// Needs no parameters; the SQL itself matches rows whose Temporary column compares equal
        /// to 'True'.
        /// </summary>
        public static void DeleteTemporaryAll()
        {
            ExecuteNonQuery(Metadata.CommandTexts.DeleteTemporary, cmd => { });
        }

        /// <summary>
        /// Returns all rows of all accounts, ordered by Date.
        /// </summary>
        public static ICashTransaction[] GetAll()
        {
            var all = GetAll(Metadata.CommandTexts.GetAll, id => new CashTransaction(id), Fill);
            return all;
        }

        public static ICashTransaction[] GetByAccountID(long accountID)
        {
            var all = GetByID(accountID, Metadata.CommandTexts.GetByAccountID, Metadata.Columns.AccountID, id => new CashTransaction(id), Fill);
            return all;
        }

        public static ICashTransaction[] GetByPositionID(long accountID)
        {
            var all = GetByID(accountID, Metadata.CommandTexts.GetByPositionID, Metadata.Params.PositionID, id => new CashTransaction(id), Fill);
            return all;
        }

        /// <summary>
        /// Both date bounds are exclusive: a row dated exactly at startDate or at endDate is not
        /// returned.
        /// </summary>
        public static ICashTransaction[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID)
        {
            var all = LoadMultipleByParams(Metadata.CommandTexts.GetByAccountIDOnDate, id => new CashTransaction(id), Fill, cmd =>
            {
                DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
                DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
            });
            return all;
        }

        public static ICashTransaction[] GetByBindSplitPositionID(long bindSplitPositionID)
        {
            var all = GetByID(bindSplitPositionID, Metadata.CommandTexts.LoadByBindSplitPositionID, Metadata.Columns.BindSplitPositionID, p => new CashTransaction(p), Fill);
            return all;
        }

        /// <summary>
        /// Returns the first matching row, or null if none matches. The value is compared as given,
        /// so for a long ID the caller must pass the form GetRealTransactionID would store.
        /// </summary>
        public static ICashTransaction LoadByTransactionID(string transactionID)
        {
            var all = LoadMultipleByParams(Metadata.CommandTexts.GetByTransactionID, id => new CashTransaction(id), Fill, cmd => {
                DALHelper.AddParam(cmd, Metadata.Columns.TransactionID, transactionID);
            });
            if (all.Count() > 0)
                return all[0];
            return null;
        }

        /// <summary>
        /// Returns IDs shorter than 95 characters, and null, unchanged. Longer ones become the
        /// Base64 text of their SHA-1 hash: 20 hash bytes encode to 28 characters, so a
        /// 100-character ID is stored as 28 characters.
        /// </summary>
        public static string GetRealTransactionID(string transactionID)
        {
            if (transactionID == null || transactionID.Length < 95)
                return transactionID;
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                // The ID is encoded as ASCII before hashing, so any non-ASCII characters become
                // '?' and can make different IDs hash the same.
                return Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(transactionID)));
            }
        }

        /// <summary>
        /// Writes rows straight into the CashTransactions table through one reusable record. Each
        /// pass overwrites the same ordinals before calling Insert.
        /// </summary>
        public static void BulkSave(IEnumerable<CashTransactionSkeleton> cashTransactions)
        {
            DALHelper.CreateTableDirect("CashTransactions", set => {
                var record = set.CreateRecord();
                int fieldCount = record.FieldCount;
                foreach (var cashTransaction in cashTransactions)
                {
                    // Ordinals 1 to 10 and 12 follow the Insert column order, shifted by one.
                    // Ordinals 0 and 11 are not written in this loop.
                    record.SetValue(1, cashTransaction.Date);
                    record.SetValue(2, cashTransaction.Value);
                    record.SetValue(3, (int) cashTransaction.Type);
                    record.SetValue(4, cashTransaction.AccountID);
                    record.SetValue(5, cashTransaction.Description);
                    record.SetValue(6, cashTransaction.ISOCurrencySymbol);
                    record.SetValue(7, cashTransaction.BindOpenTradeID);
                    record.SetValue(8, cashTransaction.Temporary);
                    record.SetValue(9, cashTransaction.ExchangeRate);
                    // The transaction ID is written as given, without the shortening Create
                    // applies.
                    record.SetValue(10, cashTransaction.TransactionID);
                    record.SetValue(12, cashTransaction.ReportDate);
                    set.Insert(record);
                }
            });
        }
        /// <summary>
        /// Copies one reader row into the private fields, using the nullable getters for the trade,
        /// split position, transaction ID and report date columns.
        /// </summary>
        private static void Fill(CashTransaction entity, DbDataReader reader)
        {
            entity._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
            entity._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
            entity._Type = (CashTransactionType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
            entity._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
            entity._ISOCurrencySymbol = DALHelper.GetString(reader, Metadata.Columns.ISOCurrencySymbol);
            entity._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
            entity._BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
            entity._Temporary = DALHelper.GetBoolean(reader, Metadata.Columns.Temporary);
            entity._ExchangeRateToBase = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
            entity._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
            entity._BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
            entity._ReportDate = DALHelper.GetNullableDateTime(reader, Metadata.Columns.ReportDate);
        }

        /// <summary>
        /// Column names, SQL texts and extra parameter names used by the data methods above.
        /// </summary>
        protected static class Metadata
        {
            /// <summary>
            /// The same names serve as command parameter names and as reader column keys. StartDate
            /// and EndDate appear only as parameters of the date-window query.
            /// </summary>
            public static class Columns
            {
                public static readonly string Date = "Date";
                public static readonly string Value = "Value";
                public static readonly string Type = "Type";
                public static readonly string AccountID = "AccountID";
                public static readonly string Description = "Description";
                public static readonly string ISOCurrencySymbol = "ISOCurrencySymbol";
                public static readonly string BindOpenTradeID = "BindOpenTradeID";
                public static readonly string Temporary = "Temporary";
                public static readonly string ExchangeRate = "ExchangeRate";
                public static readonly string StartDate = "StartDate";
                public static readonly string EndDate = "EndDate";
                public static readonly string TransactionID = "TransactionID";
                public static readonly string BindSplitPositionID = "BindSplitPositionID";
                public static readonly string ReportDate = "ReportDate";
            }
            /// <summary>
            /// Every multi-row query except LoadByBindSplitPositionID and GetByTransactionID orders
            /// its result by Date.
            /// </summary>
            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM CashTransactions WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM CashTransactions WHERE ID=@ID";
                public static readonly string DeleteTemporary = "DELETE FROM CashTransactions WHERE Temporary='True'";
                public static readonly string DeleteByBindOpenTradeID = "DELETE FROM CashTransactions WHERE BindOpenTradeID=@BindOpenTradeID";
                public static readonly string DeleteByAccountID = "DELETE FROM CashTransactions WHERE AccountID=@ID";
                public static readonly string Update = "UPDATE CashTransactions SET Date=@Date, Value=@Value, AccountID=@AccountID, Type=@Type, Description=@Description, ISOCurrencySymbol=@ISOCurrencySymbol, BindOpenTradeID=@BindOpenTradeID, Temporary=@Temporary, ExchangeRate=@ExchangeRate, TransactionID=@TransactionID, BindSplitPositionID=@BindSplitPositionID, ReportDate=@ReportDate WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO CashTransactions (Date, Value, Type, AccountID, Description, ISOCurrencySymbol, BindOpenTradeID, Temporary, ExchangeRate, TransactionID, BindSplitPositionID, ReportDate) VALUES (@Date, @Value, @Type, @AccountID, @Description, @ISOCurrencySymbol, @BindOpenTradeID, @Temporary, @ExchangeRate, @TransactionID, @BindSplitPositionID, @ReportDate)";
                public static readonly string GetAll = "SELECT * FROM CashTransactions ORDER BY Date";
                public static readonly string GetByAccountID = "SELECT * FROM CashTransactions WHERE AccountID=@AccountID ORDER BY Date";
                public static readonly string GetByAccountIDOnDate = "SELECT * FROM CashTransactions WHERE AccountID=@AccountID AND Date>@StartDate AND Date<@EndDate ORDER BY Date";
                public static readonly string GetByPositionID = @"SELECT        CashTransactions.*
    FROM            Positions INNER JOIN
                         PTrades ON Positions.ID = PTrades.PositionID INNER JOIN
                         Trades ON PTrades.TradeID = Trades.ID INNER JOIN
                         CashTransactions ON Trades.ID = CashTransactions.BindOpenTradeID
    WHERE        (Positions.ID = @PositionID) ORDER BY Date";
                public static readonly string LoadByBindSplitPositionID = "SELECT * FROM CashTransactions WHERE BindSplitPositionID=@BindSplitPositionID";
                public static readonly string GetByTransactionID = "SELECT * FROM CashTransactions WHERE TransactionID=@TransactionID";

            }
            /// <summary>
            /// Parameter names that are not columns of CashTransactions.
            /// </summary>
            public static class Params
            {
                public static readonly string PositionID = "PositionID";
            }
        }
    }
}
