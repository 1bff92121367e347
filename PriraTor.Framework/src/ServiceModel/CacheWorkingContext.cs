/*
 * Caches an account's trades, cash transactions and equity points, plus all orders and
 * instruments, loading each on first property access and reusing it afterwards. EnsureInstrument
 * searches the cached instruments and, when none matches, creates one through Instrument.Ensure
 * and appends it to the cache. Callers invoke UpdateTrades after changing the account's trades so
 * that the next read reloads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PriraTor.ObjectModel;

namespace PriraTor.ServiceModel
{
	/// <summary>
	/// Caches objects during import from valid file.
	/// Cache contains objects that were already imported or parsed from data file.
	/// </summary>
	public class CacheWorkingContext
	{
		/// <summary>
		/// Source of the trade, cash and equity collections; orders and instruments are read for
		/// the whole system instead.
		/// </summary>
		private readonly Account _Account;

		private Trade[] _Trades;
		private CashTransaction[] _Transactions;
		private Equity[] _Equities;

		private List<Instrument> _Instruments;
		private Order[] _Orders;

		public CacheWorkingContext(Account account)
		{
			_Account = account;
		}
		
		/// <summary>
		/// All trades from database for current working account
		/// </summary>
		public Trade[] Trades
		{
			get
			{
				// A null field means not yet loaded; ToArray takes a snapshot, so later changes to
				// the account stay unseen until the field is reset to null.
				if(_Trades == null)
				{
					_Trades = _Account.Trades.ToArray();
				}
				return _Trades;
			}
		}

		/// <summary>
		/// All transactions from database for current working account
		/// </summary>
		public CashTransaction[] CashTransactions
		{
			get
			{
				if(_Transactions == null)
				{
					_Transactions = _Account.CashTransactions.ToArray();
				}
				return _Transactions;
			}
		}
		
		/// <summary>
		/// All equities from database for current working account
		/// </summary>
		public Equity[] Equities
		{
			get
			{
				if(_Equities == null)
				{
					_Equities = _Account.EquityList.ToArray();
				}
				return _Equities;
			}
		}

		/// <summary>
		/// All orders in the system
		/// </summary>
		public Order[] Orders
		{
			get
			{
				if(_Orders == null)
				{
					_Orders = Order.GetAll();
				}
				return _Orders;
			}
		}

		/// <summary>
		/// All instruments in the system
		/// </summary>
		public List<Instrument> Instruments
		{
			get
			{
				if(_Instruments == null)
				{
					_Instruments = new List<Instrument>();
					_Instruments.AddRange(Instrument.GetAll());
				}
				return _Instruments;
			}
		}

		/// <summary>
		/// Getting all neccessary fields guaranteed by DB constraints make building and searching for equal instruments very easy
		/// </summary>
		public Instrument EnsureInstrument(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, Instrument.InstrumentType type, decimal multiplier, DateTime? expirationDate,
			Instrument.OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange)
		{
			Instrument instr;
			DateTime? nullableExpirationDate;
			// A candidate matches only if ticker, currency, instrument type, option type,
			// expiration, multiplier and strike are all equal; name, underlying and exchange are
			// ignored, and the first match in list order wins.
			foreach (Instrument candidate in Instruments)
			{
				instr = candidate;
				if (instr.Ticker != ticker)
				{
					continue;
				}
				if (isoCurrencySymbol == instr.ISOCurrencySymbol && instr.Type == type && instr.OptType == optType)
				{
					nullableExpirationDate = instr.ExpirationDate;
					DateTime? nullable = expirationDate;
					bool expirationMatches;
					// Expirations match when both are null or both hold the same date; for
					// example, a candidate with no expiration never matches a supplied date.
					if (nullableExpirationDate.HasValue != nullable.HasValue)
					{
						expirationMatches = false;
					}
					else if (nullableExpirationDate.HasValue)
					{
						expirationMatches = nullableExpirationDate.GetValueOrDefault() == nullable.GetValueOrDefault();
					}
					else
					{
						expirationMatches = true;
					}
					if (expirationMatches && instr.Multiplier == multiplier && instr.Strike == strike)
					{
						return instr;
					}
				}
			}

			Instrument instrument = Instrument.Ensure(ticker, name, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID, exchange);
			instrument.Benchmark = false;
			// Caching the new instance lets a repeat call with the same attributes return it
			// without calling Instrument.Ensure again.
			Instruments.Add(instrument);
			return instrument;
		}

		public Trade GetTradeByTransactionID(string transactionID)
		{
			foreach (Trade trade in Trades)
			{
				if (trade.TransactionID == transactionID)
				{
					return trade;
				}
			}
			// Returns null when no cached trade has this ID; with duplicate IDs, the first trade
			// in array order is returned.
			return null;
		}

		public void UpdateTrades()
		{
			_Trades = null;
		}
	}
}
