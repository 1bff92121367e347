/*
 * Represents one broker account: plain settings kept in fields, a set of AccountFlag bits exposed
 * both whole and as boolean properties, and related data fetched on demand. The trade, position,
 * order, cash transaction and equity properties hold nothing themselves. Each read asks the
 * injected service for the rows with this account's ID, so every access queries again and sees
 * current data. The secure dictionary is created once in the constructor and bound to the same ID.
 * Two instances count as equal when their IDs match, whatever their other settings, which lets
 * them serve as keys in hash-based collections.
 */
namespace PriraTor.Framework.ModelExtension
{
    using System;
    using System.Collections.Generic;

    using Database.Extensibility.Enums;
    using Database.Extensibility.Extensions;
    using Database.Extensibility.Model;
    using Database.Extensibility.Services;

    using DbServices;

    using Utils;

    public class AccountExt
    {
        /// <summary>
        /// These services are kept only to run the per-account lookups in the collection properties
        /// below; none of their results are stored.
        /// </summary>
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly ICashTransactionDatabaseService _cashTransactionDatabaseService;
        private readonly IPositionDatabaseService _positionDatabaseService;
        private readonly IOrderDatabaseService _orderDatabaseService;
        private readonly IEquityDatabaseService _equityDatabaseService;
        /// <summary>
        /// Built from the account ID, so its entries are looked up for this account alone.
        /// </summary>
        private readonly ISecureDictionary _dictionary;

        /// <summary>
        /// The only value used by Equals, GetHashCode and every lookup; apart from the constructor,
        /// only the private ID setter writes it.
        /// </summary>
        private long _id;
        private string _accountId;
        private ForexPositionSortingMethod _method;
        private string _baseCurrency;
        private string _brokerCompany;
        private DateTime _createdOn;
        private string _historicalDataModule;
        private string _holderName;
        private string _importerModule;
        /// <summary>
        /// Nullable, so the field can also hold no date at all.
        /// </summary>
        private DateTime? _lastImported;
        private string _name;
        private string _realTimeTradingModule;
        /// <summary>
        /// Holds every flag at once; the boolean properties below read and rewrite this single
        /// value rather than keeping their own state.
        /// </summary>
        private AccountFlag _flag;

        /// <summary>
        /// Creates a new instance of the <see cref="AccountExt"/> class.
        /// </summary>
        /// <param name="id">The ID of the account</param>
        /// <param name="tradeDatabaseService">The injected instance of <see cref="ITradeDatabaseService"/> class.</param>
        /// <param name="cashTransactionDatabaseService">The injected instance of <see cref="ICashTransactionDatabaseService"/> class.</param>
        /// <param name="positionDatabaseService">The injected instance of <see cref="IPositionDatabaseService"/> class.</param>
        /// <param name="orderDatabaseService">The injected instance of <see cref="IOrderDatabaseService"/> class.</param>
        /// <param name="equityDatabaseService">The injected instance of <see cref="IEquityDatabaseService"/> class.</param>
        /// <param name="secureDataDatabaseService">The injected instance of <see cref="ISecureDataDatabaseService"/> class.</param>
        public AccountExt(long id, ITradeDatabaseService tradeDatabaseService, ICashTransactionDatabaseService cashTransactionDatabaseService, IPositionDatabaseService positionDatabaseService, IOrderDatabaseService orderDatabaseService, IEquityDatabaseService equityDatabaseService, ISecureDataDatabaseService secureDataDatabaseService)
        {
            _id = id;
            _tradeDatabaseService = tradeDatabaseService;
            _positionDatabaseService = positionDatabaseService;
            _cashTransactionDatabaseService = cashTransactionDatabaseService;
            _orderDatabaseService = orderDatabaseService;
            _equityDatabaseService = equityDatabaseService;
            // The dictionary receives the raw id argument together with the service, so it is tied
            // to this account from creation and is never replaced.
            _dictionary = new SecureDictionaryExt(id, secureDataDatabaseService);
        }

        /// <summary>
        /// Gets the ID of the account.
        /// </summary>
        public long ID { get { return _id; } private set { _id = value; } }

        /// <summary>
        /// Gets or sets the account ID.
        /// </summary>
        public string AccountID { get { return _accountId; } set { _accountId = value; } }

        /// <summary>
        /// Gets or sets the assginging method for forex positions.
        /// </summary>
        public ForexPositionSortingMethod AssigningMethod { get { return _method; } set { _method = value; } }

        /// <summary>
        /// Gets or sets the base currency.
        /// </summary>
        public string BaseCurrency { get { return _baseCurrency; } set { _baseCurrency = value; } }

        /// <summary>
        /// Gets or sets the broker company.
        /// </summary>
        public string BrokerCompany { get { return _brokerCompany; } set { _brokerCompany = value; } }

        /// <summary>
        /// Gets the all cash transactions related to this account.
        /// </summary>
        public IEnumerable<CashTransactionExt> CashTransactions { get { return _cashTransactionDatabaseService.GetByAccountID(ID); } }

        /// <summary>
        /// Gets the created on date.
        /// </summary>
        public DateTime CreatedOn { get { return _createdOn; } private set { _createdOn = value; } }

        
        /// <summary>
        /// Gets the equity list for this account.
        /// </summary>
        public IEnumerable<IEquity> EquityList { get { return _equityDatabaseService.GetByAccountID(ID); } }

        /// <summary>
        /// Gets or sets the name of historical data module.
        /// </summary>
        public string HistoricalDataModule { get{return _historicalDataModule;} set{_historicalDataModule = value;}}

        /// <summary>
        /// Gets or sets the name of the account holder.
        /// </summary>
        public string HolderName { get{return _holderName;} set{_holderName = value;}}

        /// <summary>
        /// Gets or sets the name of the importing module.
        /// </summary>
        public string ImporterModule { get{return _importerModule;} set{_importerModule = value;}}

        /// <summary>
        /// Gets or sets the date that the account were imported.
        /// </summary>
        public DateTime? LastImportDate { get { return _lastImported; } set { _lastImported = value; } }

        /// <summary>
        /// Gets or sets the name of the account.
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Gets the orders correlated to this account.
        /// </summary>
        public IEnumerable<IOrder> Orders { get { return _orderDatabaseService.GetByAccountID(ID); } }

        /// <summary>
        /// Gets the positions correlated to this account.
        /// </summary>
        public IEnumerable<PositionExt> Positions { get { return _positionDatabaseService.GetByAccountID(ID); } }

        /// <summary>
        /// Gets or sets the name of real time trading module.
        /// </summary>
        public string RealTimeTradingModule { get{return _realTimeTradingModule;} set{_realTimeTradingModule = value;}}

        /// <summary>
        /// Gets the trades correlated to this account.
        /// </summary>
        public IEnumerable<TradeExt> Trades { get { return _tradeDatabaseService.GetByAccountID(ID); } }

        /// <summary>
        /// Gets or sets the flag for the account.
        /// </summary>
        public AccountFlag Flags { get { return _flag; } set { _flag = value; } }

        /// <summary>
        /// Each boolean property reads its bit with Has. On set it replaces the whole Flags value
        /// with the result of Add or Remove for that one flag. For example, setting Master to false
        /// calls Flags.Remove(AccountFlag.Master) and stores what it returns.
        /// </summary>
        public bool Master { get { return Flags.Has(AccountFlag.Master); } set { Flags = value ? Flags.Add(AccountFlag.Master) : Flags.Remove(AccountFlag.Master); } }
        /// <summary>
        /// Because all of these go through Flags, a bit set here is visible at once through Flags
        /// and through any later read of Test.
        /// </summary>
        public bool Test { get { return Flags.Has(AccountFlag.Test); } set { Flags = value ? Flags.Add(AccountFlag.Test) : Flags.Remove(AccountFlag.Test); } }
        public bool Consolidate { get { return Flags.Has(AccountFlag.Consolidate); } set { Flags = value ? Flags.Add(AccountFlag.Consolidate) : Flags.Remove(AccountFlag.Consolidate); } }
        public bool RolloverFutures { get { return Flags.Has(AccountFlag.RolloverFutures); } set { Flags = value ? Flags.Add(AccountFlag.RolloverFutures) : Flags.Remove(AccountFlag.RolloverFutures); } }
        public bool AutoGenerateTotalEquity { get { return Flags.Has(AccountFlag.AutoGenerateTotalEquity); } set { Flags = value ? Flags.Add(AccountFlag.AutoGenerateTotalEquity) : Flags.Remove(AccountFlag.AutoGenerateTotalEquity); } }
        public bool Virtual { get { return Flags.Has(AccountFlag.Virtual); } set { Flags = value ? Flags.Add(AccountFlag.Virtual) : Flags.Remove(AccountFlag.Virtual); } }
        /// <summary>
        /// The property name and the enum member are spelled differently: ExcludeImport reads and
        /// writes AccountFlag.ExludeImport.
        /// </summary>
        public bool ExcludeImport { get { return Flags.Has(AccountFlag.ExludeImport); } set { Flags = value ? Flags.Add(AccountFlag.ExludeImport) : Flags.Remove(AccountFlag.ExludeImport); } }
        /// <summary>
        /// Returns the instance built in the constructor, the same one on every read.
        /// </summary>
        public ISecureDictionary SecureDictionary { get { return _dictionary; } }
        
        /// <summary>
        /// Derived from ID alone so that it agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // Narrows the 64-bit ID to int with overflow checking. An ID of 42 hashes to 42, while
            // an ID above int.MaxValue makes Convert.ToInt32 throw OverflowException.
            return Convert.ToInt32(ID);
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null for null or for any object that is not an AccountExt, and
            // Equals then returns false.
            var x = obj as AccountExt;

            // Equal IDs mean equal accounts even when names, flags or settings differ.
            return x != null && x.ID == ID;
        }
    }
}
