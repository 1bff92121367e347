/*
 * Maps rows of the CashTransactions table to objects and back, using the SQL text and names held
 * in the nested Metadata class. Static methods insert, load and query rows through the EntityBase
 * and DALHelper helpers. Each passes one delegate that binds command parameters and another that
 * copies reader columns straight into the private fields of a new instance. Instances change or
 * remove their own row through Update and Delete, while static methods delete by trade, by account
 * or by the Temporary flag. Create runs the insert and then reloads the row by its new id.
 * BulkSave skips the SQL text and writes Skeleton values into the table by column position.
 */
using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Security.Cryptography;
using System.Text;
using PriraTor.Common;

namespace PriraTor.ObjectModel
{
    /// <summary>
    /// Shows the raw fields only, so the debugger display leaves out ValueInBase.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("CashTransaction Date={_Date}, Value={_Value}, Type={_Type}, ID={_ID}")]
    public class CashTransaction : EntityBase, ICashTransaction, IEntityBase
    {
        protected static class Metadata
        {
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
                /// <summary>
                /// StartDate and EndDate name only the parameters of GetByAccountIDOnDate, not
                /// columns of the table.
                /// </summary>
                public static readonly string StartDate = "StartDate";
                public static readonly string EndDate = "EndDate";
                public static readonly string TransactionID = "TransactionID";
                public static readonly string BindSplitPositionID = "BindSplitPositionID";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM CashTransactions WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM CashTransactions WHERE ID=@ID";
                /// <summary>
                /// Takes no parameters, which is why DeleteTemporaryAll passes an empty binding
                /// delegate.
                /// </summary>
                public static readonly string DeleteTemporary = "DELETE FROM CashTransactions WHERE Temporary='True'";
                public static readonly string DeleteByBindOpenTradeID = "DELETE FROM CashTransactions WHERE BindOpenTradeID=@BindOpenTradeID";
                public static readonly string DeleteByAccountID = "DELETE FROM CashTransactions WHERE AccountID=@ID";
                /// <summary>
                /// Writes every column except ID, including BindSplitPositionID, which the insert
                /// always sets to null.
                /// </summary>
                public static readonly string Update = "UPDATE CashTransactions SET Date=@Date, Value=@Value, AccountID=@AccountID, Type=@Type, Description=@Description, " +
                                                       "ISOCurrencySymbol=@ISOCurrencySymbol, BindOpenTradeID=@BindOpenTradeID, Temporary=@Temporary, ExchangeRate=@ExchangeRate, " +
                                                       "TransactionID=@TransactionID, BindSplitPositionID=@BindSplitPositionID WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO CashTransactions (Date, Value, Type, AccountID, " +
                                                       "Description, ISOCurrencySymbol, BindOpenTradeID, Temporary, ExchangeRate, TransactionID, BindSplitPositionID) " +
                                                       "VALUES (@Date, @Value, @Type, @AccountID, @Description, @ISOCurrencySymbol, @BindOpenTradeID, @Temporary, @ExchangeRate, @TransactionID, @BindSplitPositionID)";

                public static readonly string GetAll = "SELECT * FROM CashTransactions ORDER BY Date";
                public static readonly string GetByAccountID = "SELECT * FROM CashTransactions WHERE AccountID=@AccountID ORDER BY Date";
                /// <summary>
                /// Both bounds are strict, so rows stamped exactly at StartDate or EndDate are left
                /// out.
                /// </summary>
                public static readonly string GetByAccountIDOnDate = "SELECT * FROM CashTransactions WHERE AccountID=@AccountID AND Date>@StartDate AND Date<@EndDate ORDER BY Date";
                /// <summary>
                /// Walks from a position through PTrades to its trades, then to the cash rows whose
                /// BindOpenTradeID is one of those trades. Cash rows tied only through
                /// BindSplitPositionID are not reached by this join.
                /// </summary>
                public static readonly string GetByPositionID =
                    "SELECT        CashTransactions.*\r\n" +
                    "    FROM            Positions INNER JOIN\r\n" +
                    "                         PTrades ON Positions.ID = PTrades.PositionID INNER JOIN\r\n" +
                    "                         Trades ON PTrades.TradeID = Trades.ID INNER JOIN\r\n" +
                    "                         CashTransactions ON Trades.ID = CashTransactions.BindOpenTradeID\r\n" +
                    "    WHERE        (Positions.ID = @PositionID) ORDER BY Date";

                /// <summary>
                /// Has no ORDER BY, so rows come back in whatever order the database returns them.
                /// </summary>
                public static readonly string LoadByBindSplitPositionID = "SELECT * FROM CashTransactions WHERE BindSplitPositionID=@BindSplitPositionID";
                /// <summary>
                /// Matches the stored text exactly, so IDs of 95 or more characters are found only
                /// in their hashed form.
                /// </summary>
                public static readonly string GetByTransactionID = "SELECT * FROM CashTRansactions WHERE TransactionID=@TransactionID";
            }

            public static class Params
            {
                /// <summary>
                /// Parameter name for GetByPositionID. It names no column of CashTransactions, so
                /// it is kept apart from Columns.
                /// </summary>
                public static readonly string PositionID = "PositionID";
            }
        }

        /// <summary>
        /// Plain value holder for BulkSave. BulkSave reads every member except ValueInBase. There
        /// is no member for BindSplitPositionID, so bulk-saved rows get no value written for it.
        /// </summary>
        public class Skeleton
        {
            public DateTime Date { get; set; }
            public decimal Value { get; set; }
            public decimal ValueInBase { get; set; }
            public CashTransactionType Type { get; set; }
            public string Description { get; set; }
            public string ISOCurrencySymbol { get; set; }
            public long? BindOpenTradeID { get; set; }
            public bool Temporary { get; set; }
            public decimal ExchangeRate { get; set; }
            public string TransactionID { get; set; }
            public long AccountID { get; set; }
        }


        private DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        
        private decimal _Value;
        public decimal Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Computed on each read from Value and ExchangeRate; for example, Value 100 at rate 1.25
        /// gives 125.
        /// </summary>
        public decimal ValueInBase
        {
            get { return _Value * _ExchangeRate; }
        }
        
        private CashTransactionType _Type;
        public CashTransactionType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
               
        private string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        
        private string _ISOCurrencySymbol;
        public string ISOCurrencySymbol
        {
            get { return _ISOCurrencySymbol; }
            set { _ISOCurrencySymbol = value; }
        }
               
        /// <summary>
        /// Id of the trade this cash row belongs to, or null. DeleteByTrade and the GetByPositionID
        /// join both go through this column.
        /// </summary>
        private Nullable<long> _BindOpenTradeID;
        public Nullable<long> BindOpenTradeID
        {
            get { return _BindOpenTradeID; }
            set { _BindOpenTradeID = value; }
        }
        
        /// <summary>
        /// All rows flagged true are removed together by DeleteTemporaryAll.
        /// </summary>
        private bool _Temporary;
        public bool Temporary
        {
            get { return _Temporary; }
            set { _Temporary = value; }
        }

        /// <summary>
        /// Starts at 1, so ValueInBase equals Value until a rate is set. Every load path overwrites
        /// it from the row.
        /// </summary>
        private decimal _ExchangeRate = 1;
        public decimal ExchangeRate
        {
            get { return _ExchangeRate; }
            set { _ExchangeRate = value; }
        }

        /// <summary>
        /// Holds the stored form, which Create hashes for IDs of 95 or more characters.
        /// </summary>
        private string _TransactionID;
        public string TransactionID
        {
            get { return _TransactionID; }
            set { _TransactionID = value; }
        }
        
        private long _AccountID;
        public long AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }
        
        /// <summary>
        /// Create always inserts null here. A value reaches the row only through this setter
        /// followed by Update.
        /// </summary>
        private long? _BindSplitPositionID;
        public long? BindSplitPositionID
        {
            get { return _BindSplitPositionID; }
            set { _BindSplitPositionID = value; }
        }

        /// <summary>
        /// Only the static load and query methods build instances. They pass the row id here, and
        /// the reader delegates then fill the fields directly.
        /// </summary>
        protected CashTransaction(long id)
            : base(id)
        {
        }

        /// <summary>
        /// Inserts a row and returns it read back through Load. The result therefore carries the
        /// database id and the TransactionID as stored, which may be the hashed form from
        /// GetRealTransactionID. Type is stored as its int value. If the reload finds no row, Load
        /// returns null and so does this method.
        /// </summary>
        public static ICashTransaction Create(DateTime date, decimal value, CashTransactionType type, 
            long accountID, string description, string currency, long? bindOpenTradeID, bool temporary, decimal exchangeRate, string transactionID)
        {
            return Load(EntityBase.CreateEntity( Metadata.CommandTexts.Insert, delegate(DbCommand cmd)
            {
                DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                DALHelper.AddParam(cmd, Metadata.Columns.Type, (int) type);
                DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                DALHelper.AddParam(cmd, Metadata.Columns.ISOCurrencySymbol, currency);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.BindOpenTradeID, bindOpenTradeID);
                DALHelper.AddParam(cmd, Metadata.Columns.Temporary, temporary);
                DALHelper.AddParam(cmd, Metadata.Columns.ExchangeRate, exchangeRate);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.TransactionID, GetRealTransactionID(transactionID));
                DALHelper.AddNullableParam(cmd, Metadata.Columns.BindSplitPositionID, null as long?);
            }));
        }

        /// <summary>
        /// Null and strings shorter than 95 characters come back unchanged. A string of 95
        /// characters or more is replaced by the Base64 text of its SHA-1 hash.
        /// </summary>
        public static string GetRealTransactionID(string transactionID)
        {
            if (transactionID == null || transactionID.Length < 95) return transactionID;
            // SHA-1 yields 20 bytes, which Base64 turns into 28 characters; for example, a
            // 120-character ID is stored as a 28-character string. The same input always gives the
            // same output, so a long ID maps to one stored value every time.
            using (var sha = new SHA1CryptoServiceProvider())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(transactionID)));
        }

        /// <summary>
        /// Binds every field for the Update statement, keyed on id. TransactionID is written as
        /// passed, without going through GetRealTransactionID.
        /// </summary>
        private static void UpdateOverride(long id, DateTime date, decimal value, CashTransactionType type, 
            long accountID, string description, string ISOCurrencySymbol, long? bindOpenTradeID, bool temporary, decimal exchangeRate, string transactionID, long? bindSplitPositionID)
        {
            EntityBase.UpdateEntity(Metadata.CommandTexts.Update, delegate(DbCommand cmd)
            {
                DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(cmd, Metadata.Columns.Date, date);
                DALHelper.AddParam(cmd, Metadata.Columns.Value, value);
                DALHelper.AddParam(cmd, Metadata.Columns.Type, (int) type);
                DALHelper.AddParam(cmd, Metadata.Columns.Description, description);
                DALHelper.AddParam(cmd, Metadata.Columns.ISOCurrencySymbol, ISOCurrencySymbol);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.BindOpenTradeID, bindOpenTradeID);
                DALHelper.AddParam(cmd, Metadata.Columns.Temporary, temporary);
                DALHelper.AddParam(cmd, Metadata.Columns.ExchangeRate, exchangeRate);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.TransactionID, transactionID);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.BindSplitPositionID, bindSplitPositionID);
            });
        }
        /// <summary>
        /// Sends the current field values. Temporary, ExchangeRate and TransactionID are read
        /// through their properties, which return the same fields.
        /// </summary>
        public override void Update()
        {
            UpdateOverride(this.ID, this._Date, this._Value, this._Type, this._AccountID, this._Description, this._ISOCurrencySymbol, 
                this._BindOpenTradeID, this.Temporary, this.ExchangeRate, this.TransactionID, this._BindSplitPositionID);
        }

        /// <summary>
        /// Builds the object first and lets LoadEntity fill it through the delegate. When
        /// LoadEntity returns false, the object is dropped and null is returned instead.
        /// </summary>
        public static ICashTransaction Load(long id)
        {
            CashTransaction ct = new CashTransaction(id);
            if (!LoadEntity<CashTransaction>( Metadata.CommandTexts.Load, ct, delegate(CashTransaction obj, DbDataReader reader)
            {
                // This column-to-field mapping is repeated in every query method below, so a new
                // or renamed column has to be changed in all seven copies.
                obj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                // Type is stored as an int and cast back. An int with no matching enum member is
                // kept as that raw value without error.
                obj._Type = (CashTransactionType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
                obj._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
                obj._ISOCurrencySymbol = DALHelper.GetString(reader, Metadata.Columns.ISOCurrencySymbol);
                obj._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
                obj._BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
                obj._Temporary = DALHelper.GetBoolean(reader, Metadata.Columns.Temporary);
                obj._ExchangeRate = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
                obj._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
                obj._BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
            }))
            {
                return null;
            }
            return ct;
        }
                       
        /// <summary>
        /// Removes only this row, matched by its ID.
        /// </summary>
        public override void Delete()
        {
            this.DeleteEntity(Metadata.CommandTexts.Delete);
        }

        /// <summary>
        /// Removes every cash row whose BindOpenTradeID equals the trade's ID. A trade with no such
        /// rows deletes nothing.
        /// </summary>
        public static void DeleteByTrade(Trade trade)
        {
            var cmd = DALHelper.CreateSqlCommand(Metadata.CommandTexts.DeleteByBindOpenTradeID);
            DALHelper.AddParam(cmd, Metadata.Columns.BindOpenTradeID, trade.ID);
            DALHelper.ExecuteNonQuery(cmd);
        }

        public static void DeleteByAccountID(long accountID)
        {
            EntityBase.DeleteEntity(Metadata.CommandTexts.DeleteByAccountID, accountID);
        }

        /// <summary>
        /// Runs the parameterless statement, so the binding delegate adds nothing.
        /// </summary>
        public static void DeleteTemporaryAll()
        {
            EntityBase.ExecuteNonQuery(Metadata.CommandTexts.DeleteTemporary, (e) => { });
        }

        /// <summary>
        /// Returns every row ordered by Date. Each row is built through the id factory delegate and
        /// then filled by the reader delegate.
        /// </summary>
        public static ICashTransaction[] GetAll()
        {
            return EntityBase.GetAll<CashTransaction>( Metadata.CommandTexts.GetAll, delegate(long id)
            {
                return new CashTransaction(id);
            },
            delegate(CashTransaction obj, DbDataReader reader)
            {
                obj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                obj._Type = (CashTransactionType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
                obj._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
                obj._ISOCurrencySymbol = DALHelper.GetString(reader, Metadata.Columns.ISOCurrencySymbol);
                obj._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
                obj._BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
                obj._Temporary = DALHelper.GetBoolean(reader, Metadata.Columns.Temporary);
                obj._ExchangeRate = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
                obj._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
                obj._BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
            });
        }

        public static ICashTransaction[] GetByAccountID(long accountID)
        {
            return EntityBase.GetByID<CashTransaction>(accountID, Metadata.CommandTexts.GetByAccountID, Metadata.Columns.AccountID, delegate(long id)
            {
                return new CashTransaction(id);
            },
            delegate(CashTransaction obj, DbDataReader reader)
            {
                obj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                obj._Type = (CashTransactionType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
                obj._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
                obj._ISOCurrencySymbol = DALHelper.GetString(reader, Metadata.Columns.ISOCurrencySymbol);
                obj._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
                obj._BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
                obj._Temporary = DALHelper.GetBoolean(reader, Metadata.Columns.Temporary);
                obj._ExchangeRate = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
                obj._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
                obj._BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
            });
        }

        public static ICashTransaction[] GetByPositionID(long accountID)
        {
            return EntityBase.GetByID<CashTransaction>(accountID, Metadata.CommandTexts.GetByPositionID, Metadata.Params.PositionID, delegate(long id)
            {
                return new CashTransaction(id);
            },
            delegate(CashTransaction obj, DbDataReader reader)
            {
                obj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                obj._Type = (CashTransactionType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
                obj._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
                obj._ISOCurrencySymbol = DALHelper.GetString(reader, Metadata.Columns.ISOCurrencySymbol);
                obj._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
                obj._BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
                obj._Temporary = DALHelper.GetBoolean(reader, Metadata.Columns.Temporary);
                obj._ExchangeRate = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
                obj._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
                obj._BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
            });
        }

        /// <summary>
        /// Returns the account's rows strictly between the two bounds, ordered by Date. For
        /// example, with startDate at midnight of one day and endDate at midnight of the next, a
        /// row stamped exactly at either midnight is excluded, and everything in between is
        /// included.
        /// </summary>
        public static ICashTransaction[] GetByAccountIDOnDate(DateTime startDate, DateTime endDate, long accountID)
        {
            return LoadMultipleByParams<CashTransaction>(Metadata.CommandTexts.GetByAccountIDOnDate, delegate(long id)
            {
                return new CashTransaction(id);
            },
            delegate(CashTransaction obj, DbDataReader reader)
            {
                obj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                obj._Type = (CashTransactionType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
                obj._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
                obj._ISOCurrencySymbol = DALHelper.GetString(reader, Metadata.Columns.ISOCurrencySymbol);
                obj._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
                obj._BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
                obj._Temporary = DALHelper.GetBoolean(reader, Metadata.Columns.Temporary);
                obj._ExchangeRate = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
                obj._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
                obj._BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
            },
            delegate(DbCommand cmd)
            {
                DALHelper.AddParam(cmd, Metadata.Columns.StartDate, startDate);
                DALHelper.AddParam(cmd, Metadata.Columns.EndDate, endDate);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountID);
            });
        }

        /// <summary>
        /// Returns the rows bound to the split position, in no set order, since the query has no
        /// ORDER BY.
        /// </summary>
        public static ICashTransaction[] GetByBindSplitPositionID(long bindSplitPositionID)
        {
            return EntityBase.GetByID<CashTransaction>(bindSplitPositionID, Metadata.CommandTexts.LoadByBindSplitPositionID, Metadata.Columns.BindSplitPositionID, delegate(long id)
            {
                return new CashTransaction(id);
            },
            delegate(CashTransaction obj, DbDataReader reader)
            {
                obj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                obj._Type = (CashTransactionType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
                obj._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
                obj._ISOCurrencySymbol = DALHelper.GetString(reader, Metadata.Columns.ISOCurrencySymbol);
                obj._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
                obj._BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
                obj._Temporary = DALHelper.GetBoolean(reader, Metadata.Columns.Temporary);
                obj._ExchangeRate = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
                obj._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
                obj._BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
            });
        }

        /// <summary>
        /// Returns the first matching row, or null when none match. The argument is compared as
        /// given, so a long ID must be passed in the form GetRealTransactionID produced for it.
        /// </summary>
        public static ICashTransaction LoadByTransactionID(string transactionID)
        {
            var cts = LoadMultipleByParams<CashTransaction>(Metadata.CommandTexts.GetByTransactionID, delegate(long id)
            {
                return new CashTransaction(id);
            },
            delegate(CashTransaction obj, DbDataReader reader)
            {
                obj._AccountID = DALHelper.GetInt64(reader, Metadata.Columns.AccountID);
                obj._Date = DALHelper.GetDateTime(reader, Metadata.Columns.Date);
                obj._Type = (CashTransactionType)DALHelper.GetInt32(reader, Metadata.Columns.Type);
                obj._Description = DALHelper.GetString(reader, Metadata.Columns.Description);
                obj._ISOCurrencySymbol = DALHelper.GetString(reader, Metadata.Columns.ISOCurrencySymbol);
                obj._Value = DALHelper.GetDecimal(reader, Metadata.Columns.Value);
                obj._BindOpenTradeID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindOpenTradeID);
                obj._Temporary = DALHelper.GetBoolean(reader, Metadata.Columns.Temporary);
                obj._ExchangeRate = DALHelper.GetDecimal(reader, Metadata.Columns.ExchangeRate);
                obj._TransactionID = DALHelper.GetNullableString(reader, Metadata.Columns.TransactionID);
                obj._BindSplitPositionID = DALHelper.GetNullableInt64(reader, Metadata.Columns.BindSplitPositionID);
            },
            delegate(DbCommand cmd)
            {
                DALHelper.AddParam(cmd, Metadata.Columns.TransactionID, transactionID);
            });

            // If several rows share the ID, only the first one the reader returned is kept.
            if (cts.Length > 0) return cts[0];
            else return null;
        }

        /// <summary>
        /// Writes the skeletons straight into the table through a SQL Server Compact result set,
        /// without SQL text or reloading. The inserted rows are never read back, so no objects or
        /// ids are returned.
        /// </summary>
        public static void BulkSave(System.Collections.Generic.IEnumerable<Skeleton> cashTransactions)
        {
            DALHelper.CreateTableDirect("CashTransactions", delegate(SqlCeResultSet entity)
            {
                // One record buffer is reused. Each Insert stores the values held at that moment,
                // and the next pass overwrites all ten fields, so no values carry over between
                // items.
                var rs = entity.CreateRecord();
                var count = rs.FieldCount;
                foreach (var obj in cashTransactions)
                {
                    // Fields are set by ordinal, so 1 to 10 must follow the table's column order.
                    // Ordinal 0 is never set here.
                    rs.SetValue(1, obj.Date);
                    rs.SetValue(2, obj.Value);
                    rs.SetValue(3, (int) obj.Type);
                    rs.SetValue(4, obj.AccountID);
                    rs.SetValue(5, obj.Description);
                    rs.SetValue(6, obj.ISOCurrencySymbol);
                    rs.SetValue(7, obj.BindOpenTradeID);
                    rs.SetValue(8, obj.Temporary);
                    rs.SetValue(9, obj.ExchangeRate);
                    // TransactionID is written as given, without going through
                    // GetRealTransactionID as Create does.
                    rs.SetValue(10, obj.TransactionID);
                    entity.Insert(rs);
                }
            });
        }
    }
}
