/*
 * Gives an import plugin a per-account view of the database: account fields, instrument lookups
 * and trades stored under a transaction ID. It is built around one AccountExt and keeps it for its
 * whole life, so every answer concerns that account. Instrument creation goes through an
 * ImportCacheWorkingContext built in the constructor, while the lookup methods call the instrument
 * and trade services directly. ImportService.CreateImportContext makes a new instance each time it
 * builds a context, so the cache lasts as long as that context.
 */
using System;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.Extensions;
using PriraTor.Framework.ModelExtension;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model.Statement;

namespace PriraTor.ServiceModel
{
  public class ImportDatabaseService : IImportDatabaseService
  {
    private readonly AccountExt account;
    private readonly ImportCacheWorkingContext cache;
    private readonly IInstrumentDatabaseService instrumentDatabaseService;
    private readonly ITradeDatabaseService tradeDatabaseService;

    public ImportDatabaseService(AccountExt account, IInstrumentDatabaseService instrumentDatabaseService,
      ITradeDatabaseService tradeDatabaseService, IPositionDatabaseService positionDatabaseService,
      IAccountDatabaseService accountDatabaseService,
      IOrderDatabaseService orderDatabaseService)
    {
      this.account = account;
      this.instrumentDatabaseService = instrumentDatabaseService;
      this.tradeDatabaseService = tradeDatabaseService;
      // The position, account and order services are only handed to this cache; the class keeps no
      // field for them.
      cache = new ImportCacheWorkingContext(account, tradeDatabaseService, positionDatabaseService,
        instrumentDatabaseService, accountDatabaseService, orderDatabaseService);
    }

    public decimal GetConversionRate(string currency)
    {
      return 1;
    }

    public DateTime GetLastImportDate()
    {
      // A missing last import date becomes DateTime.MinValue, so callers always get a date to
      // compare against.
      return account.LastImportDate ?? DateTime.MinValue;
    }

    public string GetBaseCurrency()
    {
      return account.BaseCurrency;
    }

    public string GetAccountID()
    {
      return account.AccountID;
    }

    public long GetID()
    {
      return account.ID;
    }

    public DateTime? GetLastEODPriceDate(IHistoricalInstrument instrument)
    {
      // Looks the instrument up through Ensure with no underlying instrument ID and an empty
      // exchange, and returns its PriceHistoryLastUpdated, which may be null.
      return
        instrumentDatabaseService.Ensure(instrument.Ticker, instrument.Description, instrument.UnderlyingSymbol,
          instrument.Currency, instrument.Type, instrument.Multiplier, instrument.ExpirationDate, instrument.OptionType,
          instrument.Strike, null, "").PriceHistoryLastUpdated;
    }

    public Trade GetTradeByTransactionId(string transactionId)
    {
      // Returns null when no stored trade has this transaction ID; otherwise the stored trade is
      // copied into a plugin-side Trade.
      var existingTrade = this.tradeDatabaseService.GetByTransactionID(transactionId);

      if (existingTrade != null)
      {
        // The instrument type is the stored instrument's and both string fields are empty.
        // Commission is converted to base currency, so a commission of 2 at a rate of 1.5 comes
        // back as 3.
        var mappedTrade = new Trade(
          existingTrade.Date, 
          existingTrade.Instrument.Ticker, 
          existingTrade.Instrument.Description,
          existingTrade.Shares, 
          existingTrade.Instrument.Multiplier,
          existingTrade.Price, 
          existingTrade.Instrument.ISOCurrencySymbol,
          existingTrade.Instrument.Type,
          "",
          existingTrade.Commission * existingTrade.ExchangeRateToBase,
          "", 
          existingTrade.TransactionID);

        return mappedTrade;
      }

      return null;
    }

    public IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency,
      InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike,
      string underlyingSymbol,
      string exchange)
    {
      // Passes null as the underlying instrument ID; the overload below passes the caller's ID in
      // the same position.
      var instrument = cache.EnsureInstrument(ticker, description, underlyingSymbol, currency, type, multiplier,
        expirationDate, optType, strike, null, exchange);
      return instrument;
    }

    public IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type,
      OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol,
      long underlyingInstrumentID,
      string exchange)
    {
      var instrument = cache.EnsureInstrument(ticker, description, underlyingSymbol, currency, type, multiplier,
        expirationDate, optType, strike, underlyingInstrumentID, exchange);
      return instrument;
    }

    public IHistoricalInstrument[] GetInstrumentsByUnderlyingSymbol(string symbol)
    {
      // Reads straight from the instrument service without going through the cache.
      var instruments = instrumentDatabaseService.GetUnderlyingsForAnInstrument(symbol);
      return instruments;
    }

    public IHistoricalInstrument[] GetInstrumentsWithoutMultiplier(string ticker, string currency,
      InstrumentType assetCategory)
    {
      var instruments = instrumentDatabaseService.GetInstrumentByTickerCurrencyAssetCategory(ticker, currency, assetCategory);
      return instruments;
    }

    public bool DoesInstrumentExist(string ticker, string description, string currency, InstrumentType type,
      OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, string exchange)
    {
      // The lookup key is ticker, currency, type, option type, expiration, multiplier and strike,
      // so two calls that differ only in description, underlying symbol or exchange give the same
      // answer.
      var instrument = instrumentDatabaseService.LoadByKey(ticker, currency, type, optType, expirationDate, multiplier, strike);
      
      return instrument != null;
    }
  }
}
