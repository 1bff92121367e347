/*
 * Answers an import plugin's questions about one account, its instruments and its earlier trades.
 * Account values come straight from the AccountExt given at construction, and lookups go to the
 * instrument and trade database services. Instrument creation goes through one
 * ImportCacheWorkingContext built per instance from the same services, so all EnsureInstrument
 * calls on an instance share it.
 */
using System;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using Trade = PriraTor.Plugin.Model.Statement.Trade;

namespace PriraTor.ServiceModel
{
	public class ImportDatabaseService : Plugin.Import.IImportDatabaseService
	{
		#region Initialization

		private readonly AccountExt _account;
		private readonly ImportCacheWorkingContext _workingContext;
		private readonly IInstrumentDatabaseService _instrumentDatabaseService;
		private readonly ITradeDatabaseService _tradeDatabaseService;

		public ImportDatabaseService(AccountExt account, IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService, IPositionDatabaseService positionDatabaseService, IAccountDatabaseService accountDatabaseService, IOrderDatabaseService orderDatabaseService)
		{
			_account = account;
			_instrumentDatabaseService = instrumentDatabaseService;
			_tradeDatabaseService = tradeDatabaseService;
			_workingContext = new ImportCacheWorkingContext(account, _tradeDatabaseService, positionDatabaseService, _instrumentDatabaseService, accountDatabaseService, orderDatabaseService);
		}

		#endregion

		#region Methods

		public decimal GetConversionRate(string currency)
		{
			return 1m;
		}

		/// <summary>
		/// An account never imported before yields DateTime.MinValue, so any statement date
		/// compares as later.
		/// </summary>
		public DateTime GetLastImportDate()
		{
			return _account.LastImportDate ?? DateTime.MinValue;
			
		}

		public string GetBaseCurrency()
		{
			return _account.BaseCurrency;
		}

		public string GetAccountID()
		{
			return _account.AccountID;
		}

		public long GetID()
		{
			return _account.ID;
		}

		public DateTime? GetLastEODPriceDate(IHistoricalInstrument instrument)
		{
			// Goes through Ensure, with no underlying ID and an empty exchange, rather than a
			// plain lookup, then returns the instrument's PriceHistoryLastUpdated, which may be
			// null.
			return _instrumentDatabaseService.Ensure(instrument.Ticker, instrument.Description, instrument.UnderlyingSymbol,
				instrument.Currency, instrument.Type, instrument.Multiplier, instrument.ExpirationDate, instrument.OptionType,
				instrument.Strike, null, "").PriceHistoryLastUpdated;
		}

		public Trade GetTradeByTransactionId(string transactionId)
		{
			var trade = _tradeDatabaseService.GetByTransactionID(transactionId);
			// Maps a stored trade back to the plugin's Trade shape: the instrument type is the
			// stored instrument's, and commission is converted to base currency, e.g.
			// commission 2 at ExchangeRateToBase 1.5 gives 3. Returns null when no trade has this
			// transaction ID.
			return trade!=null?new Trade(trade.Date, trade.Instrument.Ticker, trade.Instrument.Description, trade.Shares, trade.Instrument.Multiplier, trade.Price, trade.Instrument.ISOCurrencySymbol,
				trade.Instrument.Type, "", trade.Commission*trade.ExchangeRateToBase, "", trade.TransactionID):null;
		}

		public IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, string exchange)
		{
			// The working context takes its arguments in another order (underlyingSymbol third,
			// multiplier before expiration), and this overload passes no underlying instrument ID.
			return _workingContext.EnsureInstrument(ticker, description, underlyingSymbol, currency, type, multiplier, expirationDate, optType, strike, null, exchange);
		}

		public IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, long underlyingInstrumentID, string exchange)
		{
			return _workingContext.EnsureInstrument(ticker, description, underlyingSymbol, currency, type, multiplier, expirationDate, optType, strike, underlyingInstrumentID, exchange);
		}

		public IHistoricalInstrument[] GetInstrumentsByUnderlyingSymbol(string symbol)
		{
			return _instrumentDatabaseService.GetUnderlyingsForAnInstrument(symbol);
		}

		public IHistoricalInstrument[] GetInstrumentsWithoutMultiplier(string ticker, string currency, InstrumentType assetCategory)
		{
			return _instrumentDatabaseService.GetInstrumentByTickerCurrencyAssetCategory(ticker, currency, assetCategory);
		}

		public bool DoesInstrumentExist(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate,
			decimal multiplier, decimal strike, string underlyingSymbol, string exchange)
		{
			// Existence depends only on ticker, currency, type, option type, expiration,
			// multiplier and strike with SpreadType.Normal; description, underlyingSymbol and
			// exchange play no part.
			var instrument = _instrumentDatabaseService.LoadByKey(ticker, currency, type, optType, expirationDate, multiplier, strike, SpreadType.Normal);
			return instrument != null;
		}

		#endregion
	}
}
