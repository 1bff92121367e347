/*
 * Persists trading accounts to the Accounts table, and reads them back, through the base entity
 * helpers and DALHelper. Create inserts a row and then reloads it by the new ID, so the returned
 * object holds exactly what the database stored. Update writes the editable columns back by ID,
 * and Load and GetAll fill objects through the shared Fill reader. The Metadata names are used
 * both as command parameter names and as reader column keys, so they must match the SQL texts.
 * Delete removes dependent rows of other entity types before removing the account row.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Data;
using System.Data.Common;
using System.Text;
using PriraTor.Database.Extensibility;
using PriraTor.Database.Extensibility.Enums;


namespace PriraTor.ObjectModel
{
    /// <summary>
    /// One account row. The fields mirror the Accounts columns; an object is filled only through
    /// Fill after a load, or set by callers before Update.
    /// </summary>
    [DebuggerDisplay("Account Name={_Name}, HolderName={_HolderName}, AccountID={_AccountID}, BrokerCompany={_BrokerCompany}, ImporterModule={_ImporterModule}, HistoricalDataModule={_HistoricalDataModule}, ID={_ID}")]
    [Obfuscation(Feature="properties renaming")]
    public class Account : EntityBase
    {
        string _Name;
        string _HolderName;
        string _AccountID;
        string _BrokerCompany;
        string _ImporterModule;
        string _HistoricalDataModule;
        /// <summary>
        /// Null while the account has no recorded import; it is written and read through the
        /// nullable DAL helpers.
        /// </summary>
        DateTime? _LastImportDate;
        /// <summary>
        /// Set once at insert from DateTime.UtcNow and never written by Update, so it keeps its
        /// insert value.
        /// </summary>
        DateTime _CreatedOn;
        /// <summary>
        /// Written only at insert; the Update SQL does not include BaseCurrency, so changing it
        /// needs new code.
        /// </summary>
        string _BaseCurrency;
        /// <summary>
        /// Bit set stored as an int. New accounts start with 0, and Update writes the whole value
        /// back.
        /// </summary>
        AccountFlag _Flags;
        ForexPositionSortingMethod _AssigningMethod;
        string _RealTimeTradingModule;

        #region Properties
        public string Name { get { return _Name; } set { _Name = value; } }
        public string HolderName { get { return _HolderName; } set { _HolderName = value; } }
        public string AccountID { get { return _AccountID; } set { _AccountID = value; } }
        public string BrokerCompany { get { return _BrokerCompany; } set { _BrokerCompany = value; } }
        public string ImporterModule { get { return _ImporterModule; } set { _ImporterModule = value; } }
        public string HistoricalDataModule { get { return _HistoricalDataModule; } set { _HistoricalDataModule = value; } }
        public string RealTimeTradingModule { get { return _RealTimeTradingModule; } set { _RealTimeTradingModule = value; } }
        public DateTime? LastImportDate { get { return _LastImportDate; } set { _LastImportDate = value; } }
        /// <summary>
        /// Read-only because no update path writes BaseCurrency.
        /// </summary>
        public string BaseCurrency { get { return _BaseCurrency; } }
        public ForexPositionSortingMethod AssigningMethod { get { return _AssigningMethod; } set { _AssigningMethod = value; } }
        public DateTime CreatedOn { get { return _CreatedOn; } }
        public AccountFlag Flags { get { return _Flags; } }
        /// <summary>
        /// True when the Virtual bit is set in Flags, whatever other bits are present. For example,
        /// Flags = Virtual plus one other bit still gives true.
        /// </summary>
        public bool Virtual { get { return (_Flags & AccountFlag.Virtual) != 0; } }

        #endregion Properties

        /// <summary>
        /// Protected so that outside code gets instances only through Create, Load or GetAll, which
        /// fill them from the database.
        /// </summary>
        protected Account(long id) : base(id) { }

        /// <summary>
        /// Inserts a new row and returns the reloaded Account. If Load finds no row for the new ID,
        /// the result is null.
        /// </summary>
        public static Account Create(string name, string holderName, string accountId, string brokerCompany, string importerModule, string historicalDataModule, DateTime? lastImportDate, string baseCurrency, ForexPositionSortingMethod assigningMethod, string realTimeTradingModule)
        {
            // CreateEntity runs the insert and yields the new ID. Load then reads the row back, so
            // CreatedOn and Flags come from the database.
            return Load(CreateEntity(Metadata.CommandTexts.Insert,
                cmd =>
                {
                    DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                    DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountId);
                    DALHelper.AddParam(cmd, Metadata.Columns.HolderName, holderName);
                    DALHelper.AddParam(cmd, Metadata.Columns.BrokerCompany, brokerCompany);
                    DALHelper.AddParam(cmd, Metadata.Columns.ImporterModule, importerModule);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.LastImportDate, lastImportDate);
                    // The creation time is taken here in UTC rather than passed in, so callers
                    // cannot choose it.
                    DALHelper.AddParam(cmd, Metadata.Columns.CreatedOn, DateTime.UtcNow);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.HistoricalDataModule, historicalDataModule);
                    DALHelper.AddParam(cmd, Metadata.Columns.BaseCurrency, baseCurrency);
                    // Every new account starts with no flags; flags can only be set later through
                    // Update.
                    DALHelper.AddParam(cmd, Metadata.Columns.Flags, 0);
                    DALHelper.AddParam(cmd, Metadata.Columns.AssigningMethod, (int)assigningMethod);
                    DALHelper.AddNullableParam(cmd, Metadata.Columns.RealTimeTradingModule, realTimeTradingModule);
                }));
        }

        /// <summary>
        /// Overwrites every updatable column of the row with this ID. CreatedOn and BaseCurrency
        /// are left unchanged because the SQL does not name them.
        /// </summary>
        public static void Update(long id, string name, string holderName, string accountId, string brokerCompany, string importerModule, string historicalDataModule, DateTime? lastImportDate,
            AccountFlag flags, ForexPositionSortingMethod assigningMethod, string realTimeTradingModule)
        {
            // Nullable values go through AddNullableParam, so that a null is stored as a database
            // null rather than failing.
            UpdateEntity(Metadata.CommandTexts.Update, cmd =>
            {
                DALHelper.AddParam(cmd, PriraTor.ObjectModel.EntityBase.Metadata.Columns.ID, id);
                DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountId);
                DALHelper.AddParam(cmd, Metadata.Columns.HolderName, holderName);
                DALHelper.AddParam(cmd, Metadata.Columns.BrokerCompany, brokerCompany);
                DALHelper.AddParam(cmd, Metadata.Columns.ImporterModule, importerModule);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.LastImportDate, lastImportDate);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.HistoricalDataModule, historicalDataModule);
                DALHelper.AddParam(cmd, Metadata.Columns.Flags, (int)flags);
                DALHelper.AddParam(cmd, Metadata.Columns.AssigningMethod, (int)assigningMethod);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.RealTimeTradingModule, realTimeTradingModule);
            });
        }

        /// <summary>
        /// Writes the current in-memory values of this instance back to its row.
        /// </summary>
        public override void Update()
        {
            Update(ID, _Name, _HolderName, _AccountID, _BrokerCompany, _ImporterModule, _HistoricalDataModule, _LastImportDate, _Flags, _AssigningMethod, RealTimeTradingModule);
        }

        /// <summary>
        /// Returns null when no row has this ID; otherwise it returns an Account filled by Fill.
        /// </summary>
        public static Account Load(long id)
        {
            var account = new Account(id);

            // LoadEntity returns false when the query yields no row, and that is turned into a
            // null result.
            if (!LoadEntity(Metadata.CommandTexts.Load, account, Fill))
                return null;
            return account;
        }

        /// <summary>
        /// Copies one reader row into the entity's private fields. The nullable columns use the
        /// nullable getters, and Flags and AssigningMethod are cast from their stored int values.
        /// </summary>
        private static void Fill(Account entity, DbDataReader reader)
        {
            entity._Name = DALHelper.GetString(reader, Metadata.Columns.Name);
            entity._HolderName = DALHelper.GetString(reader, Metadata.Columns.HolderName);
            entity._BrokerCompany = DALHelper.GetString(reader, Metadata.Columns.BrokerCompany);
            entity._AccountID = DALHelper.GetString(reader, Metadata.Columns.AccountID);
            entity._ImporterModule = DALHelper.GetString(reader, Metadata.Columns.ImporterModule);
            entity._HistoricalDataModule = DALHelper.GetNullableString(reader, Metadata.Columns.HistoricalDataModule);
            entity._CreatedOn = DALHelper.GetDateTime(reader, Metadata.Columns.CreatedOn);
            entity._LastImportDate = DALHelper.GetNullableDateTime(reader, Metadata.Columns.LastImportDate);
            entity._BaseCurrency = DALHelper.GetString(reader, Metadata.Columns.BaseCurrency);
            entity._Flags = (AccountFlag)DALHelper.GetInt32(reader, Metadata.Columns.Flags);
            entity._AssigningMethod = (ForexPositionSortingMethod)DALHelper.GetInt32(reader, Metadata.Columns.AssigningMethod);
            entity._RealTimeTradingModule = DALHelper.GetNullableString(reader, Metadata.Columns.RealTimeTradingModule);
        }

        /// <summary>
        /// Removes the account's dependent rows first and the account row last. This order keeps no
        /// child row pointing at a missing account at any step. Load returns null for an unknown
        /// ID, and then nothing is deleted.
        /// </summary>
        public static void Delete(long accountID)
        {
            var account = Load(accountID);
            if (account == null)
                return;

            // The three statements below remove rows by account ID in one call each.
            CashTransaction.DeleteByAccountID(account.ID);
            CurrencyRate.DeleteByAccountID(account.ID);
            Order.DeleteByAccount(account.ID);
            Equity.DeleteByAccountID(account.ID);
            // Positions and trades are removed one object at a time through each object's own
            // Delete, rather than by a single statement per table.
            foreach (var position in Position.GetByAccountID(account.ID))
            {
                position.Delete();
            }
            foreach (var trade in Trade.GetByAccountID(account.ID))
            {
                trade.Delete();
            }
            LastAssignedCloseTrade.DeleteByAccountID(account.ID);

            // The account row itself goes last, after all the dependent deletes above have run.
            DeleteEntity(Metadata.CommandTexts.Delete, account.ID);
        }

        public override void Delete()
        {
        }


        /// <summary>
        /// Reads every account row, building each object with the protected constructor and filling
        /// it through Fill.
        /// </summary>
        public static Account[] GetAll()
        {
            return GetAll(Metadata.CommandTexts.GetAll, p => new Account(p), Fill);
        }

        /// <summary>
        /// Hashes by ID alone, to agree with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // Convert.ToInt32 throws OverflowException when the ID is outside the Int32 range.
            return Convert.ToInt32(ID);
        }
        /// <summary>
        /// Two accounts are equal when they have the same ID, whatever their other field values
        /// are; null or a non-Account object gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            Account account = obj as Account;
            return account != null && account.ID == ID;
        }

        /// <summary>
        /// Column and SQL texts shared by all the data methods of this class.
        /// </summary>
        protected static class Metadata
        {
            /// <summary>
            /// Each name here is used both as a parameter name when building commands and as a
            /// reader column name in Fill.
            /// </summary>
            public static class Columns
            {
                public static readonly string Name = "Name";
                public static readonly string HolderName = "HolderName";
                public static readonly string AccountID = "AccountID";
                public static readonly string BrokerCompany = "BrokerCompany";
                public static readonly string ImporterModule = "ImporterModule";
                public static readonly string HistoricalDataModule = "HistoricalDataModule";
                public static readonly string LastImportDate = "LastImportDate";
                public static readonly string CreatedOn = "CreatedOn";
                public readonly static string BaseCurrency = "BaseCurrency";
                public readonly static string Flags = "Flags";
                public readonly static string AssigningMethod = "AssigningMethod";
                public readonly static string RealTimeTradingModule = "RealTimeTradingModule";
            }
            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Accounts WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM Accounts WHERE ID=@ID";
                /// <summary>
                /// Flags is updatable here even though Create always inserts 0.
                /// </summary>
                public static readonly string Update = "UPDATE Accounts SET Name=@Name, HolderName=@HolderName, AccountID=@AccountID, BrokerCompany=@BrokerCompany, ImporterModule=@ImporterModule, HistoricalDataModule=@HistoricalDataModule, LastImportDate=@LastImportDate, Flags=@Flags, AssigningMethod=@AssigningMethod, RealTimeTradingModule=@RealTimeTradingModule WHERE ID=@ID";
                public static readonly string Insert = "INSERT INTO Accounts (Name, HolderName, AccountID, BrokerCompany, ImporterModule, HistoricalDataModule, LastImportDate, CreatedOn, BaseCurrency, Flags, AssigningMethod, RealTimeTradingModule) VALUES (@Name, @HolderName, @AccountID, @BrokerCompany, @ImporterModule, @HistoricalDataModule, @LastImportDate, @CreatedOn, @BaseCurrency, @Flags, @AssigningMethod, @RealTimeTradingModule)";
                public static readonly string GetAll = "SELECT * FROM Accounts";
            }
        }
    }
}
