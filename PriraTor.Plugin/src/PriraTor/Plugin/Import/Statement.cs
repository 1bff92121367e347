/*
 * Holds everything one broker statement import produced: a Statement owns lists of trades, open
 * positions, orders, instrument prices, conversion rates, cash transactions and equity points,
 * along with account, period and margin data. Trade, InstrumentPrice, OpenPosition and Order all
 * inherit InstrumentBase, which carries the instrument description and builds a composite identity
 * string from it. An importer fills a Statement either through the full constructor or by setting
 * list properties after the parameterless one. SetCurrencyRate updates an existing rate in place
 * rather than adding a duplicate. Statements sort by end date, rates sort by date, and
 * Trade.CompareTo serves as a field-by-field match test.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PriraTor.Plugin.Import
{
	/// <summary>
	/// Represent all transactions that could have been imported from a given statement file.
	/// </summary>
	/// <exclude/>
	public class Statement : IComparable<Statement>
	{
		#region Inner class
		/// <summary>
		/// Represent a general instrument
		/// </summary>
		/// <exclude/>
		public class InstrumentBase
		{
			/// <summary>
			/// Stock is pinned to 0 and the rest follow in order, so CFD is 7; inserting a member
			/// in the middle renumbers every later one.
			/// </summary>
			public enum TradeType
			{
				Stock = 0,
				Futures,
				FuturesOption,
				Option,
				Forex,
				Bond,
				Warrant,
				CFD,
			}
			/// <summary>
			/// NA is also the field default and the value every constructor without an option-type
			/// parameter passes.
			/// </summary>
			public enum OptType
			{
				Put,
				Call,
				NA
				//Undefined for none options, but future options
				//options, warrants especially should have one defined
			}
			protected DateTime _Date;
			protected string _Ticker;
			protected string _Name;
			protected decimal _Multiplier;
			/// <summary>
			/// This default only survives the parameterless constructor; the other constructors
			/// overwrite it with an upper-cased currency.
			/// </summary>
			protected string _Currency = "USD";
			protected TradeType _Type;
			/// <summary>
			/// MinValue stands for no expiration and is what the shorter constructors pass.
			/// </summary>
			protected DateTime _ExpirationDate = DateTime.MinValue;
			protected OptType _OptionType = OptType.NA;
			protected decimal _Strike = 0.0m;
			protected string _TransactionID = string.Empty;
			/// <summary>
			/// Free-form per-instrument storage; it is created here and has no setter, so callers
			/// add entries to this same dictionary.
			/// </summary>
			protected Dictionary<string, object> _Container = new Dictionary<string, object>();
			protected string _UnderlyingSymbol = string.Empty;
			protected string _DownloadSymbol = string.Empty;

			/// <summary>
			/// Every other parameterized InstrumentBase constructor chains here. currency must not
			/// be null because ToUpper is called on it, and the upper-casing uses the current
			/// culture.
			/// </summary>
			public InstrumentBase(DateTime date, string ticker, string name, decimal multiplier,
				string currency, TradeType type, DateTime expirationDate, OptType optionType, decimal strike, string transactionID)
			{
				_Date = date;
				_Ticker = ticker;
				_Name = name;
				_Multiplier = multiplier;
				_Currency = currency.ToUpper();
				_Type = type;
				_ExpirationDate = expirationDate; //expiration of Options, futures
				_OptionType = optionType; //either call or put
				_Strike = strike; //striking price of Options
				_TransactionID = transactionID; //TWS OrderID
			}
			/// <summary>
			/// For instruments with no expiry or option data: passes MinValue, OptType.NA and a
			/// strike of 0.
			/// </summary>
			public InstrumentBase(DateTime date, string ticker, string name, decimal multiplier,
				string currency, TradeType type, string transactionID) :
				this(date, ticker, name, multiplier, currency, type, DateTime.MinValue, OptType.NA, 0.0m, transactionID)
			{ }

			/// <summary>
			/// Keeps the expiry but passes OptType.NA and a strike of 0.
			/// </summary>
			public InstrumentBase(DateTime date, string ticker, string name, decimal multiplier,
				string currency, TradeType type, DateTime expirationDate, string transactionID) :
				this(date, ticker, name, multiplier, currency, type, expirationDate, OptType.NA, 0.0m, transactionID)
			{ }

			/// <summary>
			/// Empty construct (for serialization)
			/// </summary>
			public InstrumentBase()
			{
			}

			public DateTime Date
			{
				get { return _Date; }
				set { _Date = value; }
			}
			public string Ticker
			{
				get { return _Ticker; }
				set { _Ticker = value; }
			}
			public string Name
			{
				get { return _Name; }
				set { _Name = value; }
			}
			public decimal Multiplier
			{
				get { return _Multiplier; }
				set { _Multiplier = value; }
			}
			/// <summary>
			/// The setter stores the value as given, without the upper-casing the constructor
			/// applies, so "usd" set here and "USD" from a constructor give different
			/// UniqueTickerID values.
			/// </summary>
			public string Currency
			{
				get { return _Currency; }
				set { _Currency = value; }
			}
			public TradeType Type
			{
				get { return _Type; }
				set { _Type = value; }
			}
			public DateTime ExpirationDate
			{
				get { return _ExpirationDate; }
				set { _ExpirationDate = value; }
			}
			public OptType OptionType
			{
				get { return _OptionType; }
				set { _OptionType = value; }
			}
			public decimal Strike
			{
				get { return _Strike; }
				set { _Strike = value; }
			}
			public string TransactionID
			{
				get { return _TransactionID; }
				set { _TransactionID = value; }
			}
			/// <summary>
			/// Concatenates ticker, currency, multiplier, type, expiry, option type and strike with
			/// no separators; date, name and transaction ID are left out, so trades of one
			/// instrument on different days share the key. For ticker "ES", currency "USD",
			/// multiplier 50, Futures, no option and strike 0, the text runs "ESUSD50.00Futures",
			/// then the expiry, then "NA0.00".
			/// </summary>
			public string UniqueTickerID
			{
				get
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(_Ticker);
					sb.Append(Currency);
					// "N2" uses the current culture's separators, so a multiplier of 1000 becomes
					// "1,000.00" under US English formatting and may differ elsewhere.
					sb.Append(_Multiplier.ToString("N2"));
					// An enum appends its member name, not its number.
					sb.Append(_Type);
					// The DateTime is appended through its current-culture ToString, so the key
					// text depends on the machine's culture settings.
					sb.Append(ExpirationDate);
					sb.Append(_OptionType);
					sb.Append(_Strike.ToString("N2"));
					return sb.ToString();
				}
			}
			public Dictionary<string, object> Container
			{
				get { return _Container; }
			}

			/// <summary>
			/// If set, it represents the underlying Ticker. i.e. for warrants the issuing company, or MSCIEMEA if the _Ticker is MSAF.
			/// </summary>
			public string UnderlyingSymbol
			{
				set { _UnderlyingSymbol = value; }
				get { return _UnderlyingSymbol; }
			}

			/// <summary>
			/// If set, it represents the Download Symbol of the instrument. i.e. MSAF -> MSCIEMEA to get EOD data
			/// </summary>
			public string DownloadSymbol
			{
				set { _DownloadSymbol = value; }
				get
				{
					// An empty value falls back to Ticker; a null set through the setter is not
					// equal to string.Empty and is returned as null.
					if (_DownloadSymbol == string.Empty)
					{
						return Ticker;
					}
					return _DownloadSymbol;
				}
			}
		}
		/// <summary>
		/// Represent a trade (and instrument)
		/// </summary>
		/// <exclude/>
		public class Trade : InstrumentBase, IComparable<Trade>
		{
			/// <summary>
			/// NA is the field default for trades built without an indicator.
			/// </summary>
			public enum OpenClose
			{
				Open = 1,
				Close = 2,
				NA = 3
			}

			private decimal _Quantity;
			private decimal _OriginalPrice;
			private string _Exchange;
			private decimal _ComissionInBaseCurrency;
			private string _Note;
			/// <summary>
			/// Every Trade constructor creates this list and Tags has no setter, so it is never
			/// null.
			/// </summary>
			private List<string> _Tags;
			private OpenClose _OpenCloseIndicator = OpenClose.NA;
			private string _OpenTransactionID;
			private bool _Temporary;
			private decimal _InitialStop;
			private decimal _InitialTarget;

			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal originalPrice,
				string currency, TradeType type, string exchange, decimal comissionInBaseCurrency, string note, DateTime expirationDate,
				OptType optionType, decimal strike, string transactionID, OpenClose openCloseIndicator, string openTransactionID,
				bool temporary, decimal initialStop, decimal initialTarget) :
				this(date, ticker, name, quantity, multiplier, originalPrice, currency, type, exchange, comissionInBaseCurrency,
					note, expirationDate, optionType, strike, transactionID, openCloseIndicator, openTransactionID, temporary)
			{
				// Only this constructor sets stop and target; trades built any other way keep 0
				// for both.
				_InitialStop = initialStop;
				_InitialTarget = initialTarget;
			}

			/// <summary>
			/// The only constructor that stores openTransactionID and temporary; the others leave
			/// OpenTransactionID null and Temporary false.
			/// </summary>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal originalPrice,
				string currency, TradeType type, string exchange, decimal comissionInBaseCurrency, string note, DateTime expirationDate,
				OptType optionType, decimal strike, string transactionID, OpenClose openCloseIndicator, string openTransactionID, bool temporary) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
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
			/// Stores the open/close indicator, while OpenTransactionID stays null.
			/// </summary>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal originalPrice,
				string currency, TradeType type, string exchange, decimal comissionInBaseCurrency, string note, DateTime expirationDate,
				OptType optionType, decimal strike, string transactionID, OpenClose openCloseIndicator) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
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
			/// Keeps full option data but leaves the indicator at NA.
			/// </summary>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal originalPrice,
				string currency, TradeType type, string exchange, decimal comissionInBaseCurrency, string note, DateTime expirationDate,
				OptType optionType, decimal strike, string transactionID) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Quantity = quantity;
				_OriginalPrice = originalPrice;
				_Exchange = exchange;
				_ComissionInBaseCurrency = comissionInBaseCurrency;
				_Note = note;
				_Tags = new List<string>();
			}

			/// <summary>
			/// Passes the expiry to the base, which sets the option type to NA and the strike to 0.
			/// </summary>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal originalPrice,
				string currency, TradeType type, string exchange, decimal comissionInBaseCurrency, string note, DateTime expirationDate,
				string transactionID) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, transactionID)
			{
				_Quantity = quantity;
				_OriginalPrice = originalPrice;
				_Exchange = exchange;
				_ComissionInBaseCurrency = comissionInBaseCurrency;
				_Note = note;
				_Tags = new List<string>();
			}

			/// <summary>
			/// Shortest form: no expiry, option type NA, strike 0, indicator NA.
			/// </summary>
			public Trade(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal originalPrice,
				string currency, TradeType type, string exchange, decimal comissionInBaseCurrency, string note,
				string transactionID) :
				base(date, ticker, name, multiplier, currency, type, transactionID)
			{
				_Quantity = quantity;
				_OriginalPrice = originalPrice;
				_Exchange = exchange;
				_ComissionInBaseCurrency = comissionInBaseCurrency;
				_Note = note;
				_Tags = new List<string>();
			}

			/// <summary>
			/// Null means no rate was supplied; no constructor sets it, only the property.
			/// </summary>
			private decimal? _ConversionRate = null;

			public decimal Quantity
			{
				get { return _Quantity; }
				set { _Quantity = value; }
			}
			public decimal OriginalPrice
			{
				get { return _OriginalPrice; }
				set { _OriginalPrice = value; }
			}
			public string Exchange
			{
				get { return _Exchange; }
				set { _Exchange = value; }
			}
			public decimal CommissionInBaseCurrency
			{
				get { return _ComissionInBaseCurrency; }
				set { _ComissionInBaseCurrency = value; }
			}
			public string Note
			{
				get { return _Note; }
				set { _Note = value; }
			}
			public List<string> Tags
			{
				get { return _Tags; }
			}
			public OpenClose OpencloseIndicator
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
			public decimal? ConversionRate
			{
				get { return _ConversionRate; }
				set { _ConversionRate = value; }
			}

			/// <summary>
			/// Orders by date, original price, multiplier, ticker, transaction ID, quantity,
			/// exchange, expiry and currency, and returns 0 when all of them agree. Commission,
			/// note, type, option type and strike are not compared, so two trades differing only
			/// there count as a match. A null argument throws NullReferenceException.
			/// </summary>
			public int CompareTo(Trade trade)
			{
				int c = Cmp(this.Date, trade._Date);
				if (c == 0) c = Cmp(this.OriginalPrice, trade.OriginalPrice);
				if (c == 0) c = Cmp(this.Multiplier, trade.Multiplier);
				if (c == 0) c = string.CompareOrdinal(this.Ticker, trade.Ticker);
				if (c == 0) c = string.CompareOrdinal(this.TransactionID, trade.TransactionID);
				if (c == 0) c = Cmp(this.Quantity, trade.Quantity);
				if (c == 0) c = string.CompareOrdinal(this.Exchange, trade.Exchange);
				if (c == 0) c = Cmp(this.ExpirationDate, trade.ExpirationDate);
				if (c == 0) c = string.CompareOrdinal(this.Currency, trade.Currency);
				return c;
			}

			private static int Cmp<T>(T a, T b)
			{
				return Comparer<T>.Default.Compare(a, b);
			}
		}
		/// <summary>
		/// A price bar for one instrument on one date, with the conversion rate the statement gave
		/// for it.
		/// </summary>
		public class InstrumentPrice : InstrumentBase
		{
			private decimal _High;
			private decimal _Low;
			private decimal _Open;
			private decimal _Close;
			private decimal _ConversionRate;

			public InstrumentPrice(DateTime date, string ticker, string name, decimal multiplier,
				string currency, TradeType type, DateTime expirationDate, OptType optionType, decimal strike,
				string transactionID, decimal price, decimal conversionRate) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				// A single price fills all four fields, which makes OnlyClose true.
				_Close = _Open = _High = _Low = price;
				_ConversionRate = conversionRate;
			}

			/// <summary>
			/// All four prices are stored as given; nothing checks that high is the largest or low
			/// the smallest.
			/// </summary>
			public InstrumentPrice(DateTime date, string ticker, string name, decimal multiplier,
				string currency, TradeType type, DateTime expirationDate, OptType optionType, decimal strike,
				string transactionID, decimal open, decimal close, decimal high, decimal low, decimal conversionRate) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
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
			/// True when open, high, low and close are all equal, which covers bars built from one
			/// price but also any flat bar given four equal values. For example 10/10/10/10 gives
			/// true, while open 10, close 10, high 11 gives false.
			/// </summary>
			public bool OnlyClose
			{
				get
				{
					if (_Close == _Low && _Close == _High && _Close == _Open)
					{
						return true;
					}

					return false;
				}
			}
		}
		/// <summary>
		/// Position-specific values are readonly and exposed without setters, so they cannot change
		/// after construction.
		/// </summary>
		public class OpenPosition : InstrumentBase
		{
			private readonly decimal _Quantity;
			private readonly decimal _OpenPrice;
			private readonly decimal _LastPrice;
			private readonly decimal _ConversionRate;

			public OpenPosition(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal openPrice,
				decimal lastPrice, decimal conversionRate, string currency, TradeType type, DateTime expirationDate,
				OptType optionType, decimal strike, string transactionID) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Quantity = quantity;
				_OpenPrice = openPrice;
				_LastPrice = lastPrice;
				_ConversionRate = conversionRate;
			}

			public OpenPosition(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal openPrice,
				decimal lastPrice, decimal conversionRate, string currency, TradeType type, DateTime expirationDate, string transactionID) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, transactionID)
			{
				_Quantity = quantity;
				_OpenPrice = openPrice;
				_LastPrice = lastPrice;
				_ConversionRate = conversionRate;
			}

			public OpenPosition(DateTime date, string ticker, string name, decimal quantity, decimal multiplier, decimal openPrice,
				decimal lastPrice, decimal conversionRate, string currency, TradeType type,
				string transactionID) :
				base(date, ticker, name, multiplier, currency, type, transactionID)
			{
				_Quantity = quantity;
				_OpenPrice = openPrice;
				_LastPrice = lastPrice;
				_ConversionRate = conversionRate;
			}

			public decimal Quantity
			{
				get { return _Quantity; }
			}
			public decimal OpenPrice
			{
				get { return _OpenPrice; }
			}
			public decimal LastPrice
			{
				get { return _LastPrice; }
			}
			public decimal ConversionRate
			{
				get { return _ConversionRate; }
			}
		}
		/// <summary>
		/// Expected go have currency as base currency (including report currency)
		/// </summary>
		/// <exclude/>
		public class ConversionRate : IComparable<ConversionRate>
		{
			/// <summary>
			/// Currency and date have no setters; only Value can change, which SetCurrencyRate
			/// relies on to update a rate in place.
			/// </summary>
			private string _Currency;
			private DateTime _Date;
			private decimal _Value;

			public ConversionRate(string currency, DateTime date, decimal value)
			{
				_Currency = currency;
				_Date = date;
				_Value = value;
			}

			public string Currency
			{
				get { return _Currency; }
			}
			public DateTime Date
			{
				get { return _Date; }
			}
			public decimal Value
			{
				get { return _Value; }
				set { _Value = value; }
			}

			/// <summary>
			/// Orders by date only, so rates for different currencies on the same date compare as
			/// equal. A null argument throws NullReferenceException.
			/// </summary>
			public int CompareTo(ConversionRate y)
			{
				return this.Date.CompareTo(y.Date);
			}
		}
		public class Order : InstrumentBase
		{
			/// <summary>
			/// The values are explicit, 1 and 3, and 2 has no name; any stored number must use
			/// these values.
			/// </summary>
			public enum OrdrType
			{
				Stop = 1,
				Target = 3
			}

			private decimal _Price;
			private OrdrType _OrderType;
			/// <summary>
			/// Separate from the inherited ExpirationDate, which is the instrument's expiry.
			/// </summary>
			private DateTime _OrderExpirationDate;
			private string _OpenTradeTransactionID;

			public Order(DateTime date, string ticker, string name, decimal quantity, decimal multiplier,
				string currency, TradeType type, string exchange, DateTime expirationDate, OptType optionType, decimal strike,
				string transactionID, OrdrType orderType, decimal price, DateTime orderExpirationDate, string openTradeTransactionID) :
				base(date, ticker, name, multiplier, currency, type, expirationDate, optionType, strike, transactionID)
			{
				_Price = price;
				_OrderType = orderType;
				_OrderExpirationDate = orderExpirationDate;
				_OpenTradeTransactionID = openTradeTransactionID;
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
		}
		/// <summary>
		/// An immutable date and amount pair; Statement.TotalEquity holds a list of these.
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
		public class CashTransaction
		{
			/// <summary>
			/// Options 5 and 6 are dividends from Interactive Brokers
			/// </summary>
			public enum Type
			{
				/// <summary>
				/// The numbers are explicit and 1 has no member, so a stored value must keep these
				/// numbers; they also differ from the order in which the members are listed only by
				/// that gap.
				/// </summary>
				Deposit = 0,
				Withdraw = 2,
				InterestPaid = 3,
				InterestReceived = 4,
				Dividend = 5,
				PaymentInLieuDividend = 6,
				OtherFee = 7,
				Tax = 8,
				Swap = 9,
				Bonus = 10,
				Adjustment = 11,
			}
			private Type _Type;
			private string _Description = string.Empty;
			private DateTime _Date;
			private decimal _Value;
			/// <summary>
			/// Fixed for every instance: no constructor or setter changes it, and it becomes part
			/// of the TransactionID built when none was supplied.
			/// </summary>
			private int _LCID = 0x0409;
			/// <summary>
			/// Every constructor overwrites this default with the conversionRate argument.
			/// </summary>
			private decimal _ConversionRate = 1.0m;
			private bool _Temporary;
			private string _BindingProduct = string.Empty;
			private DateTime _BindingDate = DateTime.MinValue;
			private string _BindingOpenTradeTransactionID = string.Empty;
			private string _TransactionID = string.Empty;

			/// <summary>
			/// Stored as given, with no upper-casing, unlike the currency of an InstrumentBase.
			/// </summary>
			public string Currency { get; set; }

			/// <summary>
			/// Every other CashTransaction constructor chains here.
			/// </summary>
			public CashTransaction(DateTime date, decimal value, Type type, string description, string currency,
				decimal conversionRate, bool temporary, string bindingProduct, DateTime bindingDate,
				string bindingOpenTradeTransactionID, string transactionID)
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

			public CashTransaction(DateTime date, decimal value, Type type, string description, string currency, decimal conversionRate,
				bool temporary, string bindingProduct, DateTime bindingDate, string bindingOpenTradeTransactionID) :
				this(date, value, type, description, currency, conversionRate, temporary, bindingProduct,
						bindingDate, bindingOpenTradeTransactionID, string.Empty)
			{ }

			/// <summary>
			/// No binding data: empty product and trade ID, MinValue binding date, and an empty
			/// transaction ID that TransactionID later replaces with a built value.
			/// </summary>
			public CashTransaction(DateTime date, decimal value, Type type, string description, string currency, decimal conversionRate,
				bool temporary) :
				this(date, value, type, description, currency, conversionRate, temporary,
					string.Empty, DateTime.MinValue, string.Empty, string.Empty)
			{ }

			/// <summary>
			/// Shortest form, which always creates a non-temporary transaction.
			/// </summary>
			public CashTransaction(DateTime date, decimal value, Type type, string description, string currency, decimal conversionRate) :
				this(date, value, type, description, currency, conversionRate, false)
			{ }

			public Type TransactionType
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
			public int LCID
			{
				get { return _LCID; }
			}
			public decimal ConversionRate
			{
				get { return _ConversionRate; }
			}
			public bool Temporary
			{
				get { return _Temporary; }
			}
			public string BindgingProduct
			{
				get { return _BindingProduct; }
			}
			public DateTime BindingDate
			{
				get { return _BindingDate; }
			}
			public string BindingOpenTransactionID
			{
				get { return _BindingOpenTradeTransactionID; }
			}
			/// <summary>
			/// When no ID was supplied it is built from the date's ToBinary value, the LCID digits
			/// and the type name. Two transactions of the same type at the same DateTime therefore
			/// get the same ID whatever their value, currency or description. A null ID passed to
			/// the constructor is returned as null.
			/// </summary>
			public string TransactionID
			{
				get
				{
					if (_TransactionID == string.Empty)
					{
						StringBuilder sb = new StringBuilder();
						// ToBinary also encodes the DateTime Kind, so the same clock time with a
						// different Kind produces a different ID.
						sb.Append(_Date.ToBinary().ToString());
						sb.Append(_LCID.ToString());
						sb.Append(_Type.ToString());
						return sb.ToString();
					}
					return _TransactionID;
				}
			}
		}
		#endregion

		private string _AccountID = "";
		private DateTime _StartDate = DateTime.MinValue;
		private DateTime _EndDate = DateTime.MinValue;
		private List<DateAndValue> _TotalEquityList = new List<DateAndValue>();
		private decimal _Margin = 0.0m;
		private List<Trade> _Trades = new List<Trade>();
		private List<OpenPosition> _OpenPositions = new List<OpenPosition>();
		private List<ConversionRate> _ConversionRates = new List<ConversionRate>();
		private List<CashTransaction> _CashTransactions = new List<CashTransaction>();
		/// <summary>
		/// One flag per TradeType; a type with no entry has no flag at all.
		/// </summary>
		private Dictionary<InstrumentBase.TradeType, bool> _OpenPositionsSync = new Dictionary<InstrumentBase.TradeType, bool>();
		private List<Order> _Orders = new List<Order>();
		private List<InstrumentPrice> _ProductPrices = new List<InstrumentPrice>();
		private List<string> _BadLines = new List<string>();

		/// <summary>
		/// All lists start empty and BaseCurrency stays null until it is set.
		/// </summary>
		public Statement()
		{
			SettledInstruments = new List<Trade>();
		}

		/// <summary>
		/// Stores the caller's list and dictionary instances without copying them, so later changes
		/// made by the caller show up in the statement. Null arguments are stored as null.
		/// SettledInstruments always starts as a new empty list.
		/// </summary>
		public Statement(string accountId, DateTime startDate, DateTime endDate, string baseCurrency,
			List<DateAndValue> totalEquityList, decimal margin, List<Trade> trades, List<OpenPosition> openPositions,
			List<ConversionRate> conversionRates, List<Order> orders, List<InstrumentPrice> productPrices,
			List<CashTransaction> cashTransactions, Dictionary<InstrumentBase.TradeType, bool> openPositionsSync, List<string> badLines)
		{
			_AccountID = accountId;
			_StartDate = startDate;
			_EndDate = endDate;
			_TotalEquityList = totalEquityList;
			_Margin = margin;
			_Trades = trades;
			this.BaseCurrency = baseCurrency;
			_OpenPositions = openPositions;
			_ConversionRates = conversionRates;
			_Orders = orders;
			_ProductPrices = productPrices;
			_CashTransactions = cashTransactions;
			_OpenPositionsSync = openPositionsSync;
			_BadLines = badLines;
			SettledInstruments = new List<Trade>();
		}

		public string AccountID
		{
			get { return _AccountID; }
			set { _AccountID = value; }
		}
		public DateTime StartDate
		{
			get { return _StartDate; }
			set { _StartDate = value; }
		}
		public DateTime EndDate
		{
			get { return _EndDate; }
			set { _EndDate = value; }
		}
		public string BaseCurrency
		{
			get;
			set;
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
		/// <summary>
		/// Neither constructor takes this list; it starts empty and is filled by callers.
		/// </summary>
		public List<Trade> SettledInstruments { get; set; }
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
		public List<CashTransaction> CashTransactions
		{
			get { return _CashTransactions; }
			set { _CashTransactions = value; }
		}
		public Dictionary<InstrumentBase.TradeType, bool> OpenPositionsSync
		{
			get { return _OpenPositionsSync; }
			set { _OpenPositionsSync = value; }
		}
		public List<string> BadLines
		{
			get { return _BadLines; }
			set { _BadLines = value; }
		}

		/// <summary>
		/// Scans ConversionRates linearly for an exact date match, including the time of day, and a
		/// case-sensitive currency match. It updates the first match and returns; otherwise it
		/// appends a new rate. Calling twice with the same date and "EUR" leaves one entry with the
		/// second value, while "eur" would add a separate one. New rates go at the end, so the list
		/// is not kept sorted by date.
		/// </summary>
		public void SetCurrencyRate(DateTime date, string currency, decimal value)
		{
			foreach (ConversionRate rate in ConversionRates)
			{
				if (rate.Date == date && rate.Currency == currency)
				{
					rate.Value = value;
					return;
				}
			}

			ConversionRates.Add(new ConversionRate(currency, date, value));
		}

		/// <summary>
		/// Orders by EndDate only, so statements with the same end date compare as equal. A null
		/// argument throws NullReferenceException.
		/// </summary>
		public int CompareTo(Statement y)
		{
			return this.EndDate.CompareTo(y.EndDate);
		}
	}
}
