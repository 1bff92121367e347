using System;
using System.Collections.Generic;
using System.Text;
using PriraTor.Common;

namespace PriraTor.Plugin.Model
{
	/// <summary>
	/// Common description of a traded instrument; UniqueTickerID combines the fields that tell two
	/// instruments apart.
	/// </summary>
	public class InstrumentBase
	{
		#region  Class variables

		protected DateTime _Date;
		protected String _Ticker;
		protected string _Name;
		protected decimal _Multiplier;
		protected InstrumentType _Type;
		protected DateTime _ExpirationDate = DateTime.MinValue;
		protected OptionType _OptionType;
		protected Decimal _Strike = 0.0M;
		protected string _TransactionID = "";
		protected Dictionary<string, object> _Container = new Dictionary<string, object>();
		protected string _UnderlyingSymbol = "";
        protected string _DownloadSymbol = "";
        protected long? _ConId = null;
		/// <summary>
		/// Only the parameterless constructor keeps USD; the others upper-case the currency passed
		/// and throw if it is null.
		/// </summary>
		protected string _Currency = "USD";
		#endregion
		/// <summary>
		/// Expiration, option type and strike have no meaning for every instrument type; the
		/// shorter overloads use MinValue, Undefined and 0.
		/// </summary>
		public InstrumentBase(DateTime date, String ticker, string name, decimal multiplier, String currency, 
                              InstrumentType type, DateTime expirationDate, OptionType optionType, decimal strike, string transactionID)
		{
			_Date = date;
			_Ticker = ticker;
			_Name = name;
			_Multiplier = multiplier;
			_Currency = currency.ToUpper();
			_Type = type;
			_ExpirationDate = expirationDate;
			_OptionType = optionType;
			_Strike = strike;
			_TransactionID = transactionID;
		}
		public InstrumentBase(DateTime date, String ticker, string name, decimal multiplier, String currency, 
                              InstrumentType type, string transactionID)
			: this(date, ticker, name, multiplier, currency, type, DateTime.MinValue, OptionType.Undefined, 0, transactionID)
		{
		}
        public InstrumentBase(DateTime date, String ticker, string name, decimal multiplier, String currency, 
                              InstrumentType type, DateTime expirationDate, string transactionID)
			: this(date, ticker, name, multiplier, currency, type, expirationDate, OptionType.Undefined, 0.0M, transactionID)
		{
		}
		public InstrumentBase()
		{
		}

		public DateTime Date
		{
			get
			{
				return _Date;
			}
			set
			{
				_Date = value;
			}
		}

        /// <summary>
        /// The ticker symbol of the instrument. Should be unique
        /// </summary>
		public string Ticker
		{
			get
			{
				return _Ticker;
			}
            set
            {
                _Ticker = value;
            }
		}

        public string Name
		{
			get
			{
				return _Name;
			}
            set
            {
                _Name = value;
            }
		}

        /// <summary>
        /// The multiplier to use when translating from local curreny
        /// </summary>
		public decimal Multiplier
		{
			get
			{
				return _Multiplier;
			}
            set
            {
                _Multiplier = value;
            }
		}

        public string Currency
		{
            get {
                return _Currency;
                }
                // The setter does not upper-case, so values set here can differ from constructor
                // values in UniqueTickerID.
                set {
                    _Currency = value;
                }
		}

        public InstrumentType Type
		{
			get
			{
				return _Type;
			}
            set
            {
                _Type = value;
            }
		}

        public DateTime ExpirationDate
		{
			get
			{
				return _ExpirationDate;
			}
            set
            {
                _ExpirationDate = value;
            }
		}

        public OptionType OptionType
		{
			get
			{
				return _OptionType;
			}
            set
            {
                _OptionType = value;
            }
		}

        public decimal Strike
		{
			get
			{
				return _Strike;
			}
            set
            {
                _Strike = value;
            }
		}

        /// <summary>
        /// Used to uniquely identify the transaction. Could include
        /// trade source information (Interactive Brokers, TWS, etc)
        /// </summary>
        /// <returns></returns>
        public string TransactionID
        {
            get
            {
                return _TransactionID;
            }
            set
            {
                _TransactionID = value;
            }
        }

        /// <summary>
        /// Contract ID, used for identification purposes
        /// </summary>
        public long? ConId
        {
            get
            {
                return _ConId;
            }
            set
            {
                _ConId = value;
            }
        }

        /// <summary>
        /// Gets the unique ticker id.
        /// </summary>
        /// <value>The unique ticker id.</value>
        public String UniqueTickerID
		{
			// Multiplier and strike are rounded to two decimals and formatted with the current
			// culture, so the id depends on culture and 1.234 matches 1.23.
			get
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(_Ticker);
				builder.Append(Currency);
				builder.Append(_Multiplier.ToString("N2"));
				builder.Append(_Type);
				// The expiry date is written in current-culture format including the time, so the
				// id differs between cultures.
				builder.Append(ExpirationDate);
				builder.Append(_OptionType);
				builder.Append(_Strike.ToString("N2"));
				return builder.ToString();
			}
		}

        /// <summary>
        /// A container for saving instrument specific data. Used for instance by the 
        /// database layer to keep track of primary key, and by the live feed client
        /// for client specific data (contract object for instance).
        /// </summary>
        public Dictionary<string, object> Container
        {
            // Callers change this dictionary in place; there is no setter.
            get
            {
                return _Container;
            }
        }

        /// <summary>
        /// Used by futures and options to track which underlying instrument the derivative is related to.
        /// Expressed in ticker form for the moment
        /// </summary>
        public string UnderlyingSymbol
        {
            get
            {
                return _UnderlyingSymbol;
            }
            set
            {
                _UnderlyingSymbol = value;
            }
        }

        /// <summary>
        /// If we need to override the symbol used to track the instrument when 
        /// downloading data, rather than using Ticker, we can set this variable
        /// and use it intstead
        /// </summary>
        public string DownloadSymbol
        {
            get 
            {
                // Only an empty string falls back to Ticker; setting null makes the getter return
                // null.
                if (_DownloadSymbol == String.Empty)
                    return Ticker;

                return _DownloadSymbol;
            }
            set
            {
                _DownloadSymbol = value;
            }
        }
    }
}
