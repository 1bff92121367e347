using System;
using System.Collections.Generic;
using System.Diagnostics;

using PriraTor.Common;

namespace PriraTor.Plugin.Model
{
	/// <summary>
	/// Holds everything read from one account statement. Statements order by EndDate alone, so two
	/// statements ending on the same date compare as equal.
	/// </summary>
	public class Statement : IComparable<Statement>
	{
		private List<DateAndValue> _TotalEquityList;
		private decimal _Margin;
		private List<Trade> _Trades;
		private List<OpenPosition> _OpenPositions;
		private List<ConversionRate> _ConversionRates;
		private List<CashTransaction> _CashTransactions;
		/// <summary>
		/// Keyed by instrument type. Each type appears at most once, because the dictionary keys
		/// are unique.
		/// </summary>
		private Dictionary<InstrumentType, bool> _OpenPositionsSync;
		private List<Order> _Orders;
		private List<InstrumentPrice> _ProductPrices;
		private List<Transfer> _Transfers;
		private List<string> _BadLines;
		/// <summary>
		/// Readonly and created here, so both constructors leave it empty. Entries arrive only
		/// through Add(ComplexPosition).
		/// </summary>
		private readonly List<ComplexPosition> _ComplexPositions = new List<ComplexPosition>();
		public string BaseCurrency { get; set; }
		public bool HasFXTrades { get; set; }
		public bool PrimaryAccount { get; set; }
		/// <summary>
		/// Readonly and never replaced. Callers fill it through the PriceHistory property, which
		/// returns this same list.
		/// </summary>
		private readonly List<HistoricalInstrument> _PriceHistory = new List<HistoricalInstrument>();

		/// <summary>
		/// Maps a currency to the set of dates whose rates still have to be fetched. The HashSet
		/// stores each date only once per currency.
		/// </summary>
		private Dictionary<string, HashSet<DateTime>> _ConversionRateDownloadCandidates = new Dictionary<string, HashSet<DateTime>>();

		/// <summary>
		/// Every collection starts empty rather than null, so the Add methods and SetCurrencyRate
		/// work on a fresh instance. Start and end dates start at DateTime.MinValue.
		/// </summary>
		public Statement()
		{
			_AccountID = "";
			_StartDate = DateTime.MinValue;
			_EndDate = DateTime.MinValue;
			_TotalEquityList = new List<DateAndValue>();
			_Margin = 0;
			_Trades = new List<Trade>();
			_OpenPositions = new List<OpenPosition>();
			_ConversionRates = new List<ConversionRate>();
			_CashTransactions = new List<CashTransaction>();
			_OpenPositionsSync = new Dictionary<InstrumentType, bool>();
			_Orders = new List<Order>();
			_BadLines = new List<string>();
			_ProductPrices = new List<InstrumentPrice>();
			SettledInstruments = new List<Trade>();
			_Transfers = new List<Transfer>();
		}

		/// <summary>
		/// The lists and the dictionary are kept as the same references the caller passed in, not
		/// copies. Changes made through this statement show up in the caller's collections, and a
		/// null argument stays null, so the matching Add call would then throw. SettledInstruments
		/// always starts as a new empty list.
		/// </summary>
		public Statement(string accountId, DateTime startDate, DateTime endDate,
						string baseCurrency, List<DateAndValue> totalEquityList,
						decimal margin, List<Trade> trades,
						List<OpenPosition> openPositions, List<ConversionRate> conversionRates,
						List<Order> orders, List<InstrumentPrice> productPrices,
						List<CashTransaction> cashTransactions, Dictionary<InstrumentType, bool> openPositionsSync,
						List<string> badLines, List<Transfer> transfers)
		{
			_AccountID = accountId;
			_StartDate = startDate;
			_EndDate = endDate;
			_TotalEquityList = totalEquityList;
			_Margin = margin;
			_Trades = trades;
			BaseCurrency = baseCurrency;
			_OpenPositions = openPositions;
			_ConversionRates = conversionRates;
			_Orders = orders;
			_ProductPrices = productPrices;
			_CashTransactions = cashTransactions;
			_OpenPositionsSync = openPositionsSync;
			_BadLines = badLines;
			_Transfers = transfers;
			SettledInstruments = new List<Trade>();
		}

		#region property getters & setters

		private string _AccountID;

		public string AccountID
		{
			get { return _AccountID; }
			set { _AccountID = value; }
		}

		public string AccountName { get; set; }

		private DateTime _StartDate;

		public DateTime StartDate
		{
			get { return _StartDate; }
			set { _StartDate = value; }
		}

		private DateTime _EndDate;

		public DateTime EndDate
		{
			get { return _EndDate; }
			set { _EndDate = value; }
		}

		public List<DateAndValue> TotalEquity
		{
			get { return _TotalEquityList; }
			set { _TotalEquityList = value; }
		}

		public decimal Margin
		{
			get { return _Margin; }
			set { _Margin = value; }
		}

		public List<Trade> Trades
		{
			get { return _Trades; }
			set { _Trades = value; }
		}

		public List<OpenPosition> OpenPositions
		{
			get { return _OpenPositions; }
			set { _OpenPositions = value; }
		}

		public List<ConversionRate> ConversionRates
		{
			get { return _ConversionRates; }
			set { _ConversionRates = value; }
		}

		public List<Order> Orders
		{
			get { return _Orders; }
			set { _Orders = value; }
		}

		public List<InstrumentPrice> InstrumentPrices
		{
			get { return _ProductPrices; }
			set { _ProductPrices = value; }
		}

		/// <summary>
		/// Records that a rate for the currency on the date is needed. Adding the same pair twice
		/// leaves one entry. For example, adding ("EUR", 1 March) twice and then ("EUR", 2 March)
		/// gives EUR → {1 March, 2 March}.
		/// </summary>
		public void AddConversionRateDownloadCandidate(string currency, DateTime date)
		{
			if (!_ConversionRateDownloadCandidates.ContainsKey(currency))
			{
				_ConversionRateDownloadCandidates[currency] = new HashSet<DateTime>() { date };
			}
			else
			{
				_ConversionRateDownloadCandidates[currency].Add(date);
			}
		}

		public List<CashTransaction> CashTransactions
		{
			get { return _CashTransactions; }
			set { _CashTransactions = value; }
		}
		/// <summary>
		/// Appends to the current CashTransactions list. If that list was set to null, this call
		/// throws.
		/// </summary>
		public void Add(CashTransaction ct)
		{
			_CashTransactions.Add(ct);
		}

		/// <summary>
		/// Opens position which remain open at the end of the statement period indexed by type
		/// </summary>
		public Dictionary<InstrumentType, bool> OpenPositionsSync
		{
			get { return _OpenPositionsSync; }
			set { _OpenPositionsSync = value; }
		}

		public List<string> BadLines
		{
			get { return _BadLines; }
			set { _BadLines = value; }
		}

		public List<Transfer> Transfers
		{
			get { return _Transfers; }
			set { _Transfers = value; }
		}
		#endregion

		public List<Trade> SettledInstruments { get; set; }

		/// <summary>
		/// Exposes the readonly list itself, so callers add to it directly. There is no setter.
		/// </summary>
		public List<HistoricalInstrument> PriceHistory => _PriceHistory;


		/// <summary>
		/// Adds a trade to the Statement
		/// </summary>
		/// <param name="trade"></param>
		public void Add(Trade trade)
		{
			_Trades.Add(trade);
		}

		public void Add(ComplexPosition cp)
		{
			_ComplexPositions.Add(cp);
		}

		/// <summary>
		/// Adds an entry in the Equity list
		/// </summary>
		/// <param name="equity"></param>
		public void Add(DateAndValue equity)
		{
			_TotalEquityList.Add(equity);
		}
		/// <summary>
		/// Sets the conversion rate for a particular currency and date
		/// </summary>
		/// <param name="currency"></param>
		/// <param name="value"></param>
		public void SetCurrencyRate(DateTime date, string currency, decimal value)
		{
			foreach (ConversionRate c in ConversionRates)
			{
				if (c.Date == date && c.Currency == currency)
				{
					c.Value = value;
					return;
				}
			}

			ConversionRates.Add(new ConversionRate(currency, date, value));
		}

		public int CompareTo(Statement y)
		{
			return EndDate.CompareTo(y.EndDate);
		}

		/// <summary>
		/// Read-only view of the internal list. New positions go through Add(ComplexPosition).
		/// </summary>
		public IEnumerable<ComplexPosition> ComplexPositions => _ComplexPositions;

		public Dictionary<string, HashSet<DateTime>> ConversionRateDownloadCandidates => _ConversionRateDownloadCandidates;

		/// <summary>
		/// Represents a trade entry in the Statement
		/// </summary>
		[DebuggerDisplay("Date: {Date}, Q: {Quantity}, P:{OriginalPrice}")]
		public class Trade : InstrumentBase, IComparable<Trade>
		{
            /// <summary>
            /// Set only by the constructor that takes an instrument. The other constructors leave
            /// it null and fill the InstrumentBase fields instead.
            /// </summary>
            public IHistoricalInstrument Instrument { get; set; }
			private decimal _Quantity;
			private decimal _OriginalPrice;
			private decimal? _ConversionRate;
			private string _Exchange;
			private decimal _ComissionInBaseCurrency;
			private string _Note;
			private List<string> _Tags;
			private string _OpenTransactionID;
			private bool _Temporary;
			private decimal _InitialStop;
			private decimal _InitialTarget;
			/// <summary>
			/// Only Tags is initialised here. Every other field keeps its default: 0, null, or
			/// OpenClose.NA for the open/close flag.
			/// </summary>
			public Trade()
			{
				_Tags = new List<string>();
			}

			/// <summary>
			/// Represents an instrument trade with all the essential details written in the Statement
			/// </summary>
			/// <param name="date">Date and time when the trade was made</param>
			/// <param name="ticker">Instrument ticker (symbol)</param>
			/// <param name="name">Instrument name</param>
			/// <param name="quantity">Amount of instruments traded</param>
			/// <param name="multiplier">Instrument multiplier</param>
			/// <param name="originalPrice">Original price of the instrument in trader currency</param>
			/// <param name="currency">Tradeer currency</param>
			/// <param name="type">Instrument type</param>
			/// <param name="exchange">Exchange name</param>
			/// <param name="comissionInBaseCurrency">Comission paid in base currency</param>
			/// <param name="note">Trade note</param>
			/// <param name="expirationDate">Expiration date</param>
			/// <param name="optionType">Option type</param>
			/// <param name="strike">Strike</param>
			/// <param name="transactionID">Transaction unique identifier</param>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				decimal originalPrice, string currency, InstrumentType type, string exchange,
				decimal comissionInBaseCurrency, string note, DateTime expirationDate,
				OptionType optionType, decimal strike, string transactionID,
				OpenClose openCloseIndicator, string openTransactionID, bool temporary)
				: base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Quantity = quantity;
				_OriginalPrice = originalPrice;
				_Exchange = exchange;
				_ComissionInBaseCurrency = comissionInBaseCurrency;
				_Note = note;
				_Tags = new List<string>();
				_OpenCloseIndicator = openCloseIndicator;
				_OpenTransactionID = openTransactionID;
				_Temporary = temporary;
			}

			/// <summary>
			/// Represents an instrument trade with all the essential details written in the Statement
			/// </summary>
			/// <param name="date">Date and time when the trade was made</param>
			/// <param name="ticker">Instrument ticker (symbol)</param>
			/// <param name="name">Instrument name</param>
			/// <param name="quantity">Amount of instruments traded</param>
			/// <param name="multiplier">Instrument multiplier</param>
			/// <param name="originalPrice">Original price of the instrument in trader currency</param>
			/// <param name="currency">Tradeer currency</param>
			/// <param name="type">Instrument type</param>
			/// <param name="exchange">Exchange name</param>
			/// <param name="comissionInBaseCurrency">Comission paid in base currency</param>
			/// <param name="note">Trade note</param>
			/// <param name="expirationDate">Expiration date</param>
			/// <param name="optionType">Option type</param>
			/// <param name="strike">Strike</param>
			/// <param name="transactionID">Transaction unique identifier</param>
			/// <param name="openCloseIndicator">Flag that indicates whether the trade is an open or a close one</param>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				decimal originalPrice, string currency, InstrumentType type, string exchange,
				decimal comissionInBaseCurrency, string note, DateTime expirationDate,
				OptionType optionType, decimal strike, string transactionID,
				OpenClose openCloseIndicator)
				: base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Quantity = quantity;
				_OriginalPrice = originalPrice;
				_Exchange = exchange;
				_ComissionInBaseCurrency = comissionInBaseCurrency;
				_Note = note;
				_Tags = new List<string>();
				_OpenCloseIndicator = openCloseIndicator;
			}

			/// <summary>
			/// Represents an instrument trade with all the essential details written in the Statement
			/// </summary>
			/// <param name="date">Date and time when the trade was made</param>
			/// <param name="ticker">Instrument ticker (symbol)</param>
			/// <param name="name">Instrument name</param>
			/// <param name="quantity">Amount of instruments traded</param>
			/// <param name="multiplier">Instrument multiplier</param>
			/// <param name="originalPrice">Original price of the instrument in trader currency</param>
			/// <param name="currency">Tradeer currency</param>
			/// <param name="type">Instrument type</param>
			/// <param name="exchange">Exchange name</param>
			/// <param name="comissionInBaseCurrency">Comission paid in base currency</param>
			/// <param name="note">Trade note</param>
			/// <param name="expirationDate">Expiration date</param>
			/// <param name="optionType">Option type</param>
			/// <param name="strike">Strike</param>
			/// <param name="transactionID">Transaction unique identifier</param>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				decimal originalPrice, string currency, InstrumentType type, string exchange,
				decimal comissionInBaseCurrency, string note, DateTime expirationDate,
				OptionType optionType, decimal strike, string transactionID)
				: base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Quantity = quantity;
				_OriginalPrice = originalPrice;
				_Exchange = exchange;
				_ComissionInBaseCurrency = comissionInBaseCurrency;
				_Note = note;
				_Tags = new List<string>();
			}

			/// <summary>
			/// Represents an future or shares instrument trade with all the essential details written in the Statement
			/// </summary>
			/// <param name="date">Date and time when the trade was made</param>
			/// <param name="ticker">Instrument ticker (symbol)</param>
			/// <param name="name">Instrument name</param>
			/// <param name="quantity">Amount of instruments traded</param>
			/// <param name="multiplier">Instrument multiplier</param>
			/// <param name="originalPrice">Original price of the instrument in trader currency</param>
			/// <param name="currency">Tradeer currency</param>
			/// <param name="type">Instrument type</param>
			/// <param name="exchange">Exchange name</param>
			/// <param name="comissionInBaseCurrency">Comission paid in base currency</param>
			/// <param name="note">Trade note</param>
			/// <param name="expirationDate">Expiration date</param>
			/// <param name="transactionID">Transaction unique identifier</param>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				decimal originalPrice, string currency, InstrumentType type, string exchange,
				decimal comissionInBaseCurrency, string note, DateTime expirationDate, string transactionID)
				: base(date, ticker, name, multiplier, currency, type, expirationDate, transactionID)
			{
				_Quantity = quantity;
				_OriginalPrice = originalPrice;
				_Exchange = exchange;
				_ComissionInBaseCurrency = comissionInBaseCurrency;
				_Note = note;
				_Tags = new List<string>();
			}

			/// <summary>
			/// Represents an instrument trade with all the essential details written in the Statement
			/// </summary>
			/// <param name="date">Date and time when the trade was made</param>
			/// <param name="ticker">Instrument ticker (symbol)</param>
			/// <param name="name">Instrument name</param>
			/// <param name="quantity">Amount of instruments traded</param>
			/// <param name="multiplier">Instrument multiplier</param>
			/// <param name="originalPrice">Original price of the instrument in trader currency</param>
			/// <param name="currency">Tradeer currency</param>
			/// <param name="type">Instrument type</param>
			/// <param name="exchange">Exchange name</param>
			/// <param name="comissionInBaseCurrency">Comission paid in base currency</param>
			/// <param name="note">Trade note</param>
			/// <param name="transactionID">Transaction unique identifier</param>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				decimal originalPrice, string currency, InstrumentType type, string exchange,
				decimal comissionInBaseCurrency, string note, string transactionID)
				: base(date, ticker, name, multiplier, currency, type, transactionID)
			{
				_Quantity = quantity;
				_OriginalPrice = originalPrice;
				_Exchange = exchange;
				_ComissionInBaseCurrency = comissionInBaseCurrency;
				_Note = note;
				_Tags = new List<string>();
			}

            /// <summary>
            /// Takes the currency from the instrument, so a null instrument throws here. Ticker,
            /// multiplier and type on the base class are not set by this constructor.
            /// </summary>
            public Trade(IHistoricalInstrument instrument, DateTime date, decimal quantity, decimal originalPrice, decimal commissionInBaseCurrency, string note,  string transactionID)
            {
                Instrument = instrument;
                this.Date = date;
                this.Quantity = quantity;
                this.OriginalPrice = originalPrice;
                this.CommissionInBaseCurrency = commissionInBaseCurrency;
                this.Note = note;
                this.Currency = instrument.Currency;
                this.TransactionID = transactionID;
                _Tags = new List<string>();
            }

			public Trade(IHistoricalInstrument instrument, DateTime date, decimal quantity, decimal originalPrice, decimal commissionInBaseCurrency, string rawInformation)
				: this(instrument, date, quantity, originalPrice, commissionInBaseCurrency, "", rawInformation)
			{
			}

			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				decimal originalPrice, string currency, InstrumentType type, string exchange, decimal comissionInBaseCurrency, string line)
				: this(date, ticker, name, quantity, multiplier, originalPrice, currency, type, exchange, comissionInBaseCurrency, "", line)
			{
			}

			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal originalPrice, string currency,
				InstrumentType type, decimal commission, DateTime expiration, OptionType optionType, decimal strike, string counter)
				: this(date, ticker, name, quantity, multiplier, originalPrice, currency, type, "", commission, "", expiration, optionType, strike, counter)
			{
			}
            #region peroperty getters & setters

            /// <summary>
            /// Quantity of shares buy/sold in the trade.
            /// </summary>
            public decimal Quantity
			{
				get { return _Quantity; }
				set { _Quantity = value; }
			}

			/// <summary>
			/// Stock price at the time of this trade.
			/// </summary>
			public decimal OriginalPrice
			{
				get { return _OriginalPrice; }
				set { _OriginalPrice = value; }
			}

			/// <summary>
			/// The exchange is described by its 4 character MIC codes, e.g. XNAS for NASDAQ
			/// </summary>
			public string Exchange
			{
				get { return _Exchange; }
				set { _Exchange = value; }
			}

			/// <summary>
			/// Trade commission charged in the broker base currency
			/// </summary>
			public decimal CommissionInBaseCurrency
			{
				get { return _ComissionInBaseCurrency; }
				set { _ComissionInBaseCurrency = value; }
			}

			public CommissionType CommissionType_ { get { return _CommissionType; } set { _CommissionType = value; } }

			public decimal FeeInBaseCurrency { get; set; }

			/// <summary>
			/// Note on this trade
			/// </summary>
			public string Note
			{
				get { return _Note; }
				set { _Note = value; }
			}

			/// <summary>
			/// There is no setter, so the list can never be replaced. Add or remove tags on the
			/// returned list instead.
			/// </summary>
			public List<string> Tags
			{
				get { return _Tags; }
			}

			public OpenClose OpenCloseIndicator
			{
				get { return _OpenCloseIndicator; }
				set { _OpenCloseIndicator = value; }
			}

			public string OpenTransactionID
			{
				get { return _OpenTransactionID; }
				set { _OpenTransactionID = value; }
			}

			public bool Temporary
			{
				get { return _Temporary; }
				set { _Temporary = value; }
			}

			public decimal InitialStop
			{
				get { return _InitialStop; }
				set { _InitialStop = value; }
			}

			public decimal InitialTarget
			{
				get { return _InitialTarget; }
				set { _InitialTarget = value; }
			}

			/// <summary>
			/// Null means no rate was given, unlike OpenPosition and InstrumentPrice, which always
			/// carry a decimal rate.
			/// </summary>
			public decimal? ConversionRate
			{
				get { return _ConversionRate; }
				set { _ConversionRate = value; }
			}

			public DateTime? SettlementDate { get; set; }
			#endregion

			public int CompareTo(Trade trade)
			{
				int c = Cmp(Date, trade._Date);
				if (c == 0) c = Cmp(OriginalPrice, trade.OriginalPrice);
				if (c == 0) c = Cmp(Multiplier, trade.Multiplier);
				if (c == 0) c = string.CompareOrdinal(Ticker, trade.Ticker);
				if (c == 0) c = string.CompareOrdinal(TransactionID, trade.TransactionID);
				if (c == 0) c = Cmp(Quantity, trade.Quantity);
				if (c == 0) c = string.CompareOrdinal(Exchange, trade.Exchange);
				if (c == 0) c = Cmp(ExpirationDate, trade.ExpirationDate);
				if (c == 0) c = string.CompareOrdinal(Currency, trade.Currency);
				return c;
			}

			private static int Cmp<T>(T a, T b)
			{
				return Comparer<T>.Default.Compare(a, b);
			}

			/// <summary>
			/// Default when no open/close flag is supplied to a constructor.
			/// </summary>
			private OpenClose _OpenCloseIndicator = OpenClose.NA;

			/// <summary>
			/// Commission is taken to be in the base currency unless CommissionType_ is set
			/// otherwise.
			/// </summary>
			private CommissionType _CommissionType = CommissionType.InBaseCurrency;

			public enum CommissionType
			{
				/// <summary>
				/// The explicit values start at 1, so the default value 0 matches no named member.
				/// </summary>
				InBaseCurrency = 1,
				InTradeCurrency,
				Relative = InBaseCurrency,
				Absolute = InTradeCurrency
			}

			public enum OpenClose
			{
				/// <summary>
				/// Numbering starts at 1, so default(OpenClose) is 0 and matches no member. That is
				/// why the field above is set to NA explicitly.
				/// </summary>
				Open = 1,
				Close,
				NA,
				openClose_NA = NA,
				OpenTrade = Open,
				CloseTrade = Close,
				Exit = Close,
				NoChange = NA
			}
		}

		/// <summary>
		/// Represents data used for the creation of daily prices
		/// </summary>
		public class InstrumentPrice : InstrumentBase
		{
			/// <summary>
			/// A single price fills open, high, low and close alike, so OnlyClose is true for
			/// prices built this way.
			/// </summary>
			public InstrumentPrice(DateTime date, string ticker, string name, decimal multiplier,
					string currency, InstrumentType type, DateTime expirationDate,
					OptionType optionType, decimal strike, string transactionID, decimal price, decimal conversionRate, string underlyingSymbol)
					: base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Close = _Open = _High = _Low = price;
				_ConversionRate = conversionRate;
				_UnderlyingSymbol = underlyingSymbol;
			}

			/// <summary>
			/// This constructor does not set the underlying symbol.
			/// </summary>
			public InstrumentPrice(DateTime date, string ticker, string name, decimal multiplier,
	string currency, InstrumentType type, DateTime expirationDate,
	OptionType optionType, decimal strike, string transactionID, decimal open, decimal close, decimal high, decimal low,
	decimal conversionRate)
				: base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Open = open;
				_Close = close;
				_High = high;
				_Low = low;
				_ConversionRate = conversionRate;
			}

			public decimal Close
			{
				get { return _Close; }
			}

			public decimal Open
			{
				get { return _Open; }
			}

			public decimal High
			{
				get { return _High; }
			}

			public decimal Low
			{
				get { return _Low; }
			}

			public decimal ConversionRate
			{
				get { return _ConversionRate; }
			}

			/// <summary>
			/// True when all four prices are equal. This is either a single-price entry or a bar
			/// whose price never moved. For example, 10/10/10/10 gives true, and 10/11/9/10 gives
			/// false.
			/// </summary>
			public bool OnlyClose
			{
				get {
					if (_Close == _Low && _Close == _High && _Close == _Open)
					{
						return true;
					};
					return false;
				}
			}

			public bool Daily { get { return _Daily; } set { _Daily = value; } }

			private decimal _High;
			private decimal _Low;
			private decimal _Open;
			private decimal _Close;
			private decimal _ConversionRate;
			private bool _Daily;
		}

		public class OpenPosition : InstrumentBase
		{
			/// <summary>
			/// All fields are readonly, so a position cannot change once built.
			/// </summary>
			public OpenPosition(DateTime date, string ticker, string name, decimal quantity,
				decimal multiplier, decimal openPrice, decimal lastPrice, decimal conversionRate, string currency,
				InstrumentType type, DateTime expirationDate, OptionType optionType, decimal strike,
				string transactionID)
				: base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Quantity = quantity;
				_OpenPrice = openPrice;
				_LastPrice = lastPrice;
				_ConversionRate = conversionRate;
			}

			public OpenPosition(DateTime date, string ticker, string name, decimal quantity,
				decimal multiplier, decimal openPrice, decimal lastPrice, decimal conversionRate, string currency,
				InstrumentType type, DateTime expirationDate, string transactionID)
				: base(date, ticker, name, multiplier, currency, type, expirationDate, transactionID)
			{
				_Quantity = quantity;
				_OpenPrice = openPrice;
				_LastPrice = lastPrice;
				_ConversionRate = conversionRate;
			}

			public OpenPosition(DateTime date, string ticker, string name, decimal quantity,
				decimal multiplier, decimal openPrice, decimal lastPrice, decimal conversionRate, string currency, InstrumentType type,
				string transactionID)
				: base(date, ticker, name, multiplier, currency, type, transactionID)
			{
				_Quantity = quantity;
				_OpenPrice = openPrice;
				_LastPrice = lastPrice;
				_ConversionRate = conversionRate;
			}

			#region property getters
			/// <summary>
			/// Quantity of shares
			/// </summary>
			public decimal Quantity
			{
				get { return _Quantity; }
			}

			public decimal OpenPrice
			{
				get { return _OpenPrice; }
			}

			/// <summary>
			/// Last price of the opened position
			/// </summary>
			public decimal LastPrice
			{
				// Price at the end of the statement, as opposed to OpenPrice, the entry price.
				get { return _LastPrice; }
			}

			public decimal ConversionRate
			{
				get { return _ConversionRate; }
			}
			#endregion

			private readonly decimal _Quantity;
			private readonly decimal _OpenPrice;
			private readonly decimal _LastPrice;
			private readonly decimal _ConversionRate;
		}

		/// <summary>
		/// Represents conversion rate from one currency to another in the Statement
		/// </summary>
		public class ConversionRate : IComparable<ConversionRate>
		{
			/// <summary>
			/// Another currency
			/// </summary>
			public string Currency
			{
				get { return _Currency; }
			}
			/// <summary>
			/// Date of the conversion rate
			/// </summary>
			public DateTime Date
			{
				get { return _Date; }
			}

			/// <summary>
			/// Conversion rate from trader's base currency to the other currency.
			/// </summary>
			public decimal Value
			{
				get { return _Value; }
				set { _Value = value; }
			}

			/// <summary>
			/// The currency and date cannot change after construction. Only Value can be updated,
			/// which SetCurrencyRate relies on.
			/// </summary>
			public ConversionRate(string currency, DateTime date, decimal value)
			{
				_Currency = currency;
				_Date = date;
				_Value = value;
			}

			/// <summary>
			/// Orders rates by date only, so different currencies on the same date compare as
			/// equal.
			/// </summary>
			public int CompareTo(ConversionRate y)
			{
				return Date.CompareTo(y.Date);
			}

			private string _Currency;
			private DateTime _Date;
			private decimal _Value;
		}

		public class Order : InstrumentBase
		{
			public Order(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				string currency, InstrumentType type, string exchange, DateTime expirationDate,
				OptionType optionType, decimal strike, string transactionID,
				OrdrType orderType, decimal price, DateTime orderExpirationDate, string openTradeTransactionID)
				: base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Price = price;
				_OrderType = orderType;
				_OrderExpirationDate = orderExpirationDate;
				_OpenTradeTransactionID = openTradeTransactionID;
			}

			public Order(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				string currency, InstrumentType type, string exchange, DateTime expirationDate,
				OptionType optionType, decimal strike, string brokerId, OrdrType ordrType, decimal stopPrice, string transactionId)
				: this(date, ticker, name, quantity, multiplier, currency, type, exchange, expirationDate, optionType, strike, brokerId, ordrType, stopPrice, DateTime.MinValue, transactionId)
			{
			}

			public decimal Price
			{
				get { return _Price; }
			}

			public OrdrType OrderType
			{
				get { return _OrderType; }
			}

			public DateTime OrderExpirationDate
			{
				get { return _OrderExpirationDate; }
			}

			public string OpenTradeTransactionID
			{
				get { return _OpenTradeTransactionID; }
			}

			private decimal _Price;
			private OrdrType _OrderType;
			private DateTime _OrderExpirationDate;
			private string _OpenTradeTransactionID;

			/// <summary>
			/// Values are 1 and 3 with no 2, so code that casts stored integers must not assume
			/// consecutive numbers.
			/// </summary>
			public enum OrdrType
			{
				Stop = 1,
				Target = 3,
				// The spellings the importers and the host use.
				Default = 0, STP = Stop, Limit = 4, Market = 5, BUY = 6, Stop_Limit = Stop, Gtc = 8
			}
		}

		[DebuggerDisplay("From: {From}, Q: {Quantity}, P: {Price}, T: {TransferType}")]
		public class Transfer
		{
            public IHistoricalInstrument Instrument {get;private set;}   
			public Type TransferType { get; private set; }

			public DateTime Date { get; private set; }

			public string From { get; private set; }

			public decimal Price { get; private set; }

			public decimal ExchangeRate { get; private set; }

			public decimal Quantity { get; private set; }

			public string TransferID { get; private set; }

			public string TransferID2 { get; private set; }

			/// <summary>
			/// Every property has a private setter, so a transfer is fixed once constructed.
			/// </summary>
			public Transfer(IHistoricalInstrument instrument, Type transferType, DateTime date, decimal quantity,
				decimal price, decimal exchangeRate, string from, string transferID, string transferID2)
			{
				Instrument = instrument;
				TransferType = transferType;
				Date = date;
				Quantity = quantity;
				Price = price;
				ExchangeRate = exchangeRate;
				From = from;
				TransferID = transferID;
				TransferID2 = transferID2;
			}

			public enum Type
			{
				In,
				Out,
				IN = In,
				OUT = Out
			}
		}

		/// <summary>
		/// Represents an entries in the statement indexed by time
		/// </summary>
		public class DateAndValue
		{
			private DateTime _Date;
			private decimal _Value;

			public DateAndValue(DateTime date, decimal value)
			{
				_Date = date;
				_Value = value;
			}

			public DateTime Date
			{
				get { return _Date; }
			}

			public decimal Value
			{
				get { return _Value; }
			}
		}

		/// <summary>
		/// Composed of date and data values (eg. pickup, dollar value, etc)
		/// </summary>
		public class CashTransaction
		{
			public string Currency { get; set; }


            
            /// <summary>
            /// Main constructor. The shorter overloads fill the missing bindings with empty strings
            /// and DateTime.MinValue, and the missing ID with an empty string.
            /// </summary>
            public CashTransaction(DateTime date, decimal value, CashTransactionType type, string description, string currency, decimal? conversionRate, bool temporary, string bindingProduct, DateTime bindingDate, string bindingOpenTradeTransactionID, string transactionID) 
			{
				_Description = description;
				_Type = type;
				_Date = date;
				_Value = value;
				Currency = currency;
				_ConversionRate = conversionRate;
				_Temporary = temporary;
				_BindingProduct = bindingProduct;
				_BindingDate = bindingDate;
				_BindingOpenTradeTransactionID = bindingOpenTradeTransactionID;
				_TransactionID = transactionID;
			}

			public CashTransaction(DateTime date, decimal value, CashTransactionType type, string description, string currency, decimal? conversionRate, bool temporary, string bindingProduct, DateTime bindingDate, string bindingOpenTradeTransactionID)
				: this(date, value, type, description, currency, conversionRate, temporary, bindingProduct, bindingDate, bindingOpenTradeTransactionID, "")
			{
			}

			public CashTransaction(DateTime date, decimal value, CashTransactionType type, string description, string currency, decimal? conversionRate, bool temporary, string bindingProduct, DateTime bindingDate)
				: this(date, value, type, description, currency, conversionRate, temporary, bindingProduct, bindingDate, "")
			{
			}

			public CashTransaction(DateTime date, decimal value, CashTransactionType type, string description, string currency, decimal? conversionRate, bool temporary)
				: this(date, value, type, description, currency, conversionRate, temporary, "", DateTime.MinValue, "", "")
			{
			}

			/// <summary>
			/// Sets Temporary to false and leaves the binding fields at their empty defaults.
			/// </summary>
			public CashTransaction(DateTime date, decimal value, CashTransactionType type, string description, string currency, decimal? conversionRate)
				: this(date, value, type, description, currency, conversionRate, false)
			{
			}

			public CashTransactionType TransactionType
			{
				get { return _Type; }
			}

			public string Description
			{
				get { return _Description; }
			}

			public DateTime Date
			{
				get { return _Date; }
			}

			public decimal Value
			{
				get { return _Value; }
			}

			private string _Description = string.Empty;

			private CashTransactionType _Type;

			private DateTime _Date;

			private decimal _Value;

			/// <summary>
			/// Always 1033 here. Nothing in this class changes it.
			/// </summary>
			private int _LCID = 1033;

			public int LCID
			{
				get { return _LCID; }
			}

			private decimal? _ConversionRate;

			public decimal? ConversionRate
			{
				get { return _ConversionRate; }
			}

			private bool _Temporary;

			public bool Temporary
			{
				get { return _Temporary; }
			}

			private string _BindingProduct = string.Empty;

			public string BindgingProduct
			{
				get { return _BindingProduct; }
			}

			private DateTime _BindingDate = DateTime.MinValue;

			public DateTime BindingDate
			{
				get { return _BindingDate; }
			}

			private string _BindingOpenTradeTransactionID = string.Empty;

			public string BindingOpenTransactionID
			{
				get { return _BindingOpenTradeTransactionID; }
				set { _BindingOpenTradeTransactionID = value; }
			}

			private string _TransactionID = string.Empty;

			public string TransactionID
			{
				get
				{
					// When no ID was supplied, one is built from the date's binary form, the
					// currency, the type and the description. Two transactions that match in all
					// four fields get the same ID.
					if (_TransactionID == string.Empty)
					{
						// generate transaction id
						var sb = new System.Text.StringBuilder();
						sb.Append(_Date.ToBinary().ToString());
						sb.Append(Currency.ToString());
						sb.Append(_Type.ToString());
						sb.Append(Description);

						return sb.ToString();
					}
					else
						return _TransactionID;
				}
			}

      public DateTime? ReportDate { get; set; }

      public long? ConID { get; set; }
		}

		public class ComplexPosition
		{
			public string UnderlyingSymbol { get; set; }

			public void AddComponenentID(string id)
			{
				_ComponentIDs.Add(id);
			}
			public IEnumerable<string> ComponentIDs => _ComponentIDs;
			private readonly List<string> _ComponentIDs = new List<string>();

			public string Strategy { get; set; }

			public string Name { get; set; }
		}
	}
}
