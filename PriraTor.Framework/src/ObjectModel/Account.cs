/*
 * Maps one row of the Accounts table to an Account object and back, using the EntityBase helpers
 * with the column names and SQL texts kept in the nested Metadata class. Create inserts a row and
 * then reads it back through Load, so the returned object holds what the database stored. Load and
 * GetAll fill the private fields straight from a data reader. Update writes every editable column,
 * while CreatedOn and BaseCurrency are written only when the row is inserted. Deleting an account
 * first removes its records in several related tables and only then removes the account row.
 * Equality and hashing depend on the ID alone.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using PriraTor.Common.ObjectModel;
using PriraTor.Database;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Interfaces.DomainClasses;

namespace PriraTor.ObjectModel
{
    /// <summary>Represents a PriraTor account</summary>
    [DebuggerDisplay("Account Name={_Name}, HolderName={_HolderName}, AccountID={_AccountID}, BrokerCompany={_BrokerCompany}, ImporterModule={_ImporterModule}, HistoricalDataModule={_HistoricalDataModule}, ID={_ID}")]
    public partial class Account:EntityBase,IAccount
    {
        #region Private members

        private string _Name;
        private string _HolderName;
        private string _AccountID;
        private string _BrokerCompany;
        private string _ImporterModule;
        private string _HistoricalDataModule;
        /// <summary>
        /// Nullable; written with AddNullableParam and read with GetNullableDateTime, so a null
        /// survives the round trip.
        /// </summary>
        private DateTime? _LastImportDate;
        /// <summary>
        /// Set only from the database; Create stores DateTime.UtcNow, so the value is in UTC.
        /// </summary>
        private DateTime _CreatedOn;
        /// <summary>
        /// Written only by Create; the Update SQL leaves this column out, so this class cannot
        /// change it after creation.
        /// </summary>
        private string _BaseCurrency;
        /// <summary>
        /// Create always stores 0; only the static Update can write another value, and it is stored
        /// as an int.
        /// </summary>
        private AccountFlag _Flags;
        /// <summary>
        /// Stored in the database as its integer value and cast back on load.
        /// </summary>
        private ForexPositionSortingMethod _AssigningMethod;
        private string _RealTimeTradingModule;

        #endregion

        #region Public properties

        /// <summary>Sets or returns the name of the account</summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>Sets or returns the account holders name</summary>
        public string HolderName
        {
            get { return _HolderName; }
            set { _HolderName = value; }
        }

        /// <summary>Sets or returns the account ID at the broker company</summary>
        public string AccountID
        {
            get { return _AccountID; }
            set { _AccountID = value; }
        }

        /// <summary>Sets or returns the name of the broker company</summary>
        public string BrokerCompany
        {
            get { return _BrokerCompany; }
            set { _BrokerCompany = value; }
        }

        /// <summary>Sets or returns the name of the importer module</summary>
        public string ImporterModule
        {
            get { return _ImporterModule; }
            set { _ImporterModule = value; }
        }
        /// <summary>Sets or returns the name of the Historical Data Module</summary>
        public string HistoricalDataModule
        {
            get { return _HistoricalDataModule; }
            set { _HistoricalDataModule = value; }
        }

        /// <summary>
        /// Nullable column, stored and read in the same way as HistoricalDataModule.
        /// </summary>
        public string RealTimeTradingModule
        {
            get { return _RealTimeTradingModule; }
            set { _RealTimeTradingModule = value; }
        }

        /// <summary>Last import date.</summary>
        public DateTime? LastImportDate
        {
            get { return _LastImportDate; }
            set { _LastImportDate = value; }
        }

        /// <summary>
        /// No setter, because the stored value never changes after Create.
        /// </summary>
        public string BaseCurrency
        {
            get { return _BaseCurrency; }
        }

        /// <summary>Sets or returns the method of assigning positions</summary>
        public ForexPositionSortingMethod AssigningMethod
        {
            get { return _AssigningMethod; }
            set { _AssigningMethod = value; }
        }

        /// <summary>
        /// No setter; the value comes from the row and was fixed at insert time.
        /// </summary>
        public DateTime CreatedOn
        {
            get { return _CreatedOn; }
        }

        /// <summary>
        /// No setter on the object; a new value must be passed through the static Update.
        /// </summary>
        public AccountFlag Flags
        {
            get { return _Flags; }
        }
        #endregion

     

        #region Public static methods

        /// <summary>Creates a new account (with default flags)</summary>
        public static Account Create(string name, string holderName, string accountId, string brokerCompany, string importerModule, 
            string historicalDataModule, DateTime? lastImportDate, string baseCurrency, ForexPositionSortingMethod assigningMethod, string realTimeTradingModule)
        {
            // The delegate fills the insert parameters; CreateEntity runs Insert and returns the
            // new row's ID, which is then used for the reload.
            long entityID = CreateEntity(Metadata.CommandTexts.Insert, delegate(DbCommand cmd)
            {
                DALHelper.AddParam(cmd, Metadata.Columns.Name, name);
                DALHelper.AddParam(cmd, Metadata.Columns.AccountID, accountId);
                DALHelper.AddParam(cmd, Metadata.Columns.HolderName, holderName);
                DALHelper.AddParam(cmd, Metadata.Columns.BrokerCompany, brokerCompany);
                DALHelper.AddParam(cmd, Metadata.Columns.ImporterModule, importerModule);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.LastImportDate, lastImportDate);
                // The timestamp is taken here in UTC rather than passed in by the caller.
                DALHelper.AddParam(cmd, Metadata.Columns.CreatedOn, DateTime.UtcNow);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.HistoricalDataModule, historicalDataModule);
                DALHelper.AddParam(cmd, Metadata.Columns.BaseCurrency, baseCurrency);
                // Every new account starts with no flags set.
                DALHelper.AddParam(cmd, Metadata.Columns.Flags, (int)0);
                DALHelper.AddParam(cmd, Metadata.Columns.AssigningMethod, (int)assigningMethod);
                DALHelper.AddNullableParam(cmd, Metadata.Columns.RealTimeTradingModule, realTimeTradingModule);
            });

            // Reloading returns the row as it was stored, including CreatedOn; if the row cannot
            // be read, Load returns null.
            return Load(entityID);
        }

        /// <summary>Updates an entity</summary>
        /// <param name="id">Entity's ID</param>
        /// <param name="name">New name</param>
        /// <param name="holderName">New holder's name</param>
        /// <param name="accountId">New account id at the broker company</param>
        /// <param name="brokerCompany">New broker company name</param>
        /// <param name="importerModule">New importer module name</param>
        public static void  Update(long id, string name, string holderName, string accountId, string brokerCompany, string importerModule, 
            string historicalDataModule, DateTime? lastImportDate, AccountFlag flags, ForexPositionSortingMethod assigningMethod, string realTimeTradingModule)
        {

            // Overwrites all editable columns at once, so callers must pass the current values of
            // the fields they are not changing; the ID parameter picks the row.
            UpdateEntity(Metadata.CommandTexts.Update, delegate(DbCommand cmd)
            {
                DALHelper.AddParam(cmd, EntityBase.Metadata.Columns.ID, id);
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
       
        /// <summary>Update entity specified for the class</summary>
        public override void Update()
        {
            // Sends this object's fields, so the row ends up matching this instance; Flags cannot
            // be set on the object, so the loaded value is written back.
            Update(ID, _Name, _HolderName, _AccountID, _BrokerCompany, _ImporterModule, _HistoricalDataModule, 
                _LastImportDate, _Flags, _AssigningMethod, RealTimeTradingModule);
        }
        /// <summary>Loads an entity</summary>
        /// <param name="id">Entity's ID</param>
        public static Account Load(long id)
        {
            // The object is created with the ID before the read, and the reader delegate then
            // fills its fields.
            Account retVal = new Account(id);
            // When LoadEntity reports failure, null is returned instead of a partly filled object.
            if (!LoadEntity(Metadata.CommandTexts.Load, retVal, delegate(Account entity, DbDataReader reader)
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

                // Stored integers are cast straight back to the enums; no range check is done.
                entity._Flags = (AccountFlag)DALHelper.GetInt32(reader, Metadata.Columns.Flags);
                entity._AssigningMethod = (ForexPositionSortingMethod)DALHelper.GetInt32(reader, Metadata.Columns.AssigningMethod);
                entity._RealTimeTradingModule = DALHelper.GetNullableString(reader, Metadata.Columns.RealTimeTradingModule);
            }))
                return null;

            return retVal;
        }

        /// <summary>
        /// Loads the account and then deletes its positions, alerts, filters, optimizations,
        /// templates and trading data, removing the Accounts row last.
        /// </summary>
        public static void Delete(long accountID)
        {
            Account acc = Load(accountID);
            if (acc == null)
                return;

            ForexPosition.DeleteAllFromAccount(acc.ID);
            Alert.DeleteFromAccount(acc.ID);
            CommonFilter.DeleteFromAccount(acc.ID);
            Optimization.DeleteFromAccount(acc.ID);
            
            // Templates are deleted one at a time through their own Delete, unlike the per-account
            // bulk deletes above.
            foreach (FilterTemplate filter in FilterTemplate.GetAll(acc.ID))
                filter.Delete();

            foreach (SizingTemplate sTemp in SizingTemplate.GetAll(acc.ID))
                sTemp.Delete();

            Trading.DeleteFromAccount(acc.ID);

            DeleteEntity(Metadata.CommandTexts.Delete, acc.ID);   
        }

        /// <summary>Delete entity specified for the class</summary>
        public override void Delete()
        {
            // Same order as the static Delete; if a new kind of related data is added, both
            // methods need the same step.
            ForexPosition.DeleteAllFromAccount(ID);
            Alert.DeleteFromAccount(ID);
            CommonFilter.DeleteFromAccount(ID);
            Optimization.DeleteFromAccount(ID);


            foreach (FilterTemplate filter in FilterTemplate.GetAll(ID))
                filter.Delete();

            foreach (SizingTemplate sTemp in SizingTemplate.GetAll(ID))
                sTemp.Delete();

            Trading.DeleteFromAccount(ID);

            // The account row goes last, after everything linked to its ID.
            this.DeleteEntity(Metadata.CommandTexts.Delete);   
        }

        /// <summary>Returns all accounts in an array</summary>
        public static Account[] GetAll()
        {
            // The first delegate builds each Account from the row's ID, and the second fills it
            // with the same column reads as Load; keep the two lists in step when adding a column.
            return GetAll(Metadata.CommandTexts.GetAll, delegate(long entityID) { return new Account(entityID); }, 
                delegate(Account entity, DbDataReader reader)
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
                entity._RealTimeTradingModule = DALHelper.GetNullableString(reader, Metadata.Columns.RealTimeTradingModule);

                entity._Flags = (AccountFlag)DALHelper.GetInt32(reader, Metadata.Columns.Flags);
                entity._AssigningMethod = (ForexPositionSortingMethod)DALHelper.GetInt32(reader, Metadata.Columns.AssigningMethod);
            });

        }
        #endregion

        #region Metadata definition
        /// <summary>Class contains static properties about columns and certain commands of database</summary>
        protected static class Metadata
        {
            /// <summary>
            /// Names used both for command parameters and for reader columns; the SQL texts below
            /// use @ followed by these same strings.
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
                public static readonly string BaseCurrency = "BaseCurrency";
                public static readonly string Flags = "Flags";
                public static readonly string AssigningMethod = "AssigningMethod";
                public static readonly string RealTimeTradingModule = "RealTimeTradingModule";
            }

            public static class CommandTexts
            {
                public static readonly string Load = "SELECT * FROM Accounts WHERE ID=@ID";
                public static readonly string Delete = "DELETE FROM Accounts WHERE ID=@ID";
                /// <summary>
                /// CreatedOn and BaseCurrency are left out, so they keep their inserted values.
                /// </summary>
                public static readonly string Update = "UPDATE Accounts SET Name=@Name, HolderName=@HolderName, AccountID=@AccountID, BrokerCompany=@BrokerCompany, ImporterModule=@ImporterModule, HistoricalDataModule=@HistoricalDataModule, LastImportDate=@LastImportDate, Flags=@Flags, AssigningMethod=@AssigningMethod, RealTimeTradingModule=@RealTimeTradingModule WHERE ID=@ID";
                /// <summary>
                /// The column list and the @ parameters must match those Create adds, one for each
                /// column.
                /// </summary>
                public static readonly string Insert = "INSERT INTO Accounts (Name, HolderName, AccountID, BrokerCompany, ImporterModule, HistoricalDataModule, LastImportDate, CreatedOn, BaseCurrency, Flags, AssigningMethod, RealTimeTradingModule) VALUES (@Name, @HolderName, @AccountID, @BrokerCompany, @ImporterModule, @HistoricalDataModule, @LastImportDate, @CreatedOn, @BaseCurrency, @Flags, @AssigningMethod, @RealTimeTradingModule)";
                public static readonly string GetAll = "SELECT * FROM Accounts";
            }
        }
        #endregion

        /// <summary>
        /// Convert.ToInt32 throws OverflowException for an ID above Int32.MaxValue, such as
        /// 2147483648; IDs in range hash to themselves, so 42 gives 42.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(this.ID);
        }

        /// <summary>
        /// Two separately loaded instances with the same ID are equal, which matches GetHashCode;
        /// non-Account objects and null are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            Account newAcc = obj as Account;
            if (newAcc != null)
                return newAcc.ID == this.ID;
            return false;
        }
    }
}
