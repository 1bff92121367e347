/*
 * Serves instruments as InstrumentExt objects mapped by IAutoMapperService from Instrument rows,
 * and keeps an ID-keyed dictionary of every instrument. The dictionary is filled on the first
 * cached read and emptied after any create, ensure, update or delete, so the next cached read
 * reloads the full set. GetAll, GetCount, the ticker and underlying listings and Load read through
 * the cache. Key, underlying, derived and currency lookups query Instrument on every call. Create
 * and Ensure also run EnsureUnderlying, which can ensure a stock for an option's underlying symbol
 * and write the new link back before the cache is cleared.
 */
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.Database.Extensibility.Services;
using System.Collections.Concurrent;

namespace PriraTor.Framework.DbServices
{
  public class InstrumentDatabaseService : CacheSupportedDatabaseService, IInstrumentDatabaseService
  {
    private readonly IAutoMapperService _AutoMapper;
    private readonly IPriceHistoryDatabaseService _PriceHistoryDatabaseService;

    /// <summary>
    /// Maps instrument ID to its mapped object; an empty dictionary means the full set has not been
    /// loaded yet.
    /// </summary>
    private readonly ConcurrentDictionary<long, InstrumentExt> _Cache = new ConcurrentDictionary<long, InstrumentExt>();

    /// <summary>
    /// Serialises filling and clearing of _Cache so a clear cannot run part way through a fill.
    /// </summary>
    private readonly object _CacheLock = new object();

    public InstrumentDatabaseService(IMessagingService messagingService, IPriceHistoryDatabaseService priceHistoryDatabaseService, IAutoMapperService autoMapper)
      : base(messagingService)
    {
      _AutoMapper = autoMapper;
      _PriceHistoryDatabaseService = priceHistoryDatabaseService;
    }


    public int GetCount()
    {
      LoadCache();

      // Counts every cached instrument, including the one with Instrument.DummyTicker, which the
      // ticker and underlying listings leave out.
      return _Cache.Values.Count;
    }


    public string[] GetAllUnderlyingSymbols()
    {
      LoadCache();

      // Example: cached instruments with underlyings "SPY", "SPY" and " " yield just ["SPY"],
      // because blank symbols are skipped and duplicates are removed; the dummy-ticker instrument
      // is excluded first.
      return _Cache.Values.Where(x => x.Ticker != Instrument.DummyTicker)
                          .Where(x => !string.IsNullOrWhiteSpace(x.UnderlyingSymbol))
                          .Select(x => x.UnderlyingSymbol).Distinct().ToArray();
    }

    public string[] GetAllTickers()
    {
      LoadCache();

      return _Cache.Values.Where(x => x.Ticker != Instrument.DummyTicker)
                          .Select(x => x.Ticker).Distinct().ToArray();
    }

    public string[] GetCurrencies()
    {
      // Not served from the cache; each call queries Instrument.
      return Instrument.GetCurrencies();
    }

    public InstrumentExt Create(
      string ticker,
      string description,
      string underlyingSymbol,
      string isoCurrencySymbol,
      InstrumentType type,
      decimal multiplier,
      DateTime? expirationDate,
      OptionType optType,
      decimal strike,
      long? underlyingInstrumentID,
      int flags,
      string primaryExchange,
      decimal tickSize,
      long? conId = null)
    {
      var retval = _AutoMapper.Map<Instrument, InstrumentExt>
        (
          Instrument.Create
          (
            ticker,
            description,
            underlyingSymbol,
            isoCurrencySymbol,
            type,
            multiplier,
            expirationDate,
            optType,
            strike,
            underlyingInstrumentID,
            flags,
            primaryExchange,
            tickSize,
            conId
          )
        );

      // EnsureUnderlying runs before the cache clear; it may itself call Ensure and Update, which
      // clear too, and this final clear also covers instruments that needed no underlying.
      EnsureUnderlying(retval);
      ClearCaches();
      return retval;
    }

    public InstrumentExt Create(
      string ticker,
      string description,
      string underlyingSymbol,
      string isoCurrencySymbol,
      InstrumentType type,
      decimal multiplier,
      DateTime? expirationDate,
      OptionType optType,
      decimal strike,
      long? underlyingInstrumentID,
      int flags,
      string primaryExchange,
      decimal tickSize,
      SpreadType spreadType,
      long? conId,
      DateTime? priceHistoryLastUpdatedIntraday = null)
    {
      // Same flow as the other Create overload, with a spread type and optional intraday
      // price-history time also passed to Instrument.Create.
      var retval = _AutoMapper.Map<Instrument, InstrumentExt>
        (
          Instrument.Create
          (
            ticker,
            description,
            underlyingSymbol,
            isoCurrencySymbol,
            type,
            multiplier,
            expirationDate,
            optType,
            strike,
            underlyingInstrumentID,
            flags,
            primaryExchange,
            tickSize,
            spreadType,
            conId,
            priceHistoryLastUpdatedIntraday
          )
        );

      EnsureUnderlying(retval);
      ClearCaches();
      return retval;
    }

    public InstrumentExt Load(long id)
    {
      LoadCache();
      InstrumentExt retval;

      // On a cache miss, the row is loaded and mapped directly, and that result is not added to
      // the cache.
      return _Cache.TryGetValue(id, out retval) ? retval : _AutoMapper.Map<Instrument, InstrumentExt>(Instrument.Load(id));
    }

    public InstrumentExt LoadByKey(
      string ticker,
      string isoCurrencySymbol,
      InstrumentType type,
      OptionType optType,
      DateTime? expirationDate,
      decimal multiplier,
      decimal? strike,
      SpreadType spreadType)
    {
      // Bypasses the cache; unlike Create, strike is nullable here.
      return _AutoMapper.Map<Instrument, InstrumentExt>(Instrument.LoadByKey(ticker, isoCurrencySymbol, type, optType, expirationDate, multiplier, strike, spreadType));
    }


    public void Delete(InstrumentExt entity)
    {
      // A null entity is ignored and the cache is left intact.
      if (entity != null)
      {
        Instrument.Delete(entity);
        ClearCaches();
      }
    }

    public void Update(InstrumentExt entity)
    {
      // Writes every listed property back, including price-history times, DownloadSymbol and the
      // spread type, with Flags cast to int.
      Instrument.Update(entity.ID, entity.Ticker, entity.Description, entity.UnderlyingSymbol, entity.ISOCurrencySymbol, entity.Type, entity.Multiplier, entity.ExpirationDate, entity.OptType, entity.Strike, entity.UnderlyingInstrumentID, entity.PriceHistoryLastUpdated,
                        (int)entity.Flags, entity.PrimaryExchange, entity.TickSize, entity.DownloadSymbol, entity.SpreadType_, entity.ConId, entity.PriceHistoryLastUpdatedIntraday);
      ClearCaches();
    }

    public InstrumentExt Ensure(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange)
    {
      // Keeps the first 145 characters: a 150-character ticker loses its last 5. Only the Ensure
      // overloads truncate; Create passes the ticker as given.
      if (ticker.Length > 145)
        ticker = ticker.Remove(145);

      var instrument = Instrument.Ensure(ticker, name, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID, exchange);
      var retval = _AutoMapper.Map<Instrument, InstrumentExt>(instrument);
      EnsureUnderlying(retval);
      ClearCaches();
      return retval;
    }

    public InstrumentExt Ensure(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange, SpreadType spreadType)
    {
      // Same truncation as the other Ensure, which this overload repeats with a spread type
      // forwarded.
      if (ticker.Length > 145)
        ticker = ticker.Remove(145);

      var instrument = Instrument.Ensure(ticker, name, underlyingSymbol, isoCurrencySymbol, type, multiplier, expirationDate, optType, strike, underlyingIntrumentID, exchange, spreadType);
      var retval = _AutoMapper.Map<Instrument, InstrumentExt>(instrument);
      EnsureUnderlying(retval);
      ClearCaches();
      return retval;
    }

    public InstrumentExt[] GetAll()
    {
      LoadCache();
      // Returns a new array copied from the cached values, so callers cannot change the cache
      // through it.
      return _Cache.Values.ToArray();
    }

    public InstrumentExt[] GetUnderlyingsForAnInstrument(string underlyingSymbol)
    {
      // This and the next two lookups skip the cache and map fresh query results on every call.
      return _AutoMapper.MapEnumerable<Instrument, InstrumentExt>(Instrument.GetUnderlyingsForAnInstrument(underlyingSymbol)).ToArray();
    }

    public InstrumentExt[] GetInstrumentByTickerCurrencyAssetCategory(string ticker, string currency, InstrumentType assetCategory)
    {
      return _AutoMapper.MapEnumerable<Instrument, InstrumentExt>(Instrument.GetInstrumentByTickerCurrencyAssetCategory(ticker, currency, assetCategory)).ToArray();
    }

    public InstrumentExt[] GetDerivedInstruments(InstrumentExt instrument)
    {
      return _AutoMapper.MapEnumerable<Instrument, InstrumentExt>(Instrument.GetDerivedInstruments(instrument.ID)).ToArray();
    }

    /// <summary>
    /// Acts only on a StockOption with no underlying ID. It ensures a Stock whose ticker, name and
    /// underlying symbol are all the option's UnderlyingSymbol, in the option's currency, with
    /// multiplier 1, strike 0, no expiry, no option type and an empty exchange. It then stores that
    /// stock's ID on the option and persists it with Update. The nested Ensure call re-enters this
    /// method, but the stock is not a StockOption, so it stops there.
    /// </summary>
    public void EnsureUnderlying(InstrumentExt instrument)
    {
      if (instrument.Type == InstrumentType.StockOption && !instrument.UnderlyingInstrumentID.HasValue)
      {
        instrument.UnderlyingInstrumentID = Ensure(instrument.UnderlyingSymbol, instrument.UnderlyingSymbol, instrument.UnderlyingSymbol, instrument.Currency, InstrumentType.Stock, 1.0M, null, OptionType.None, 0, null, "").ID;
        Update(instrument);
      }
    }

    private InstrumentExt[] GetAllInternal()
    {
      // Loads and maps every instrument row; only LoadCache uses this, to fill the dictionary.
      return _AutoMapper.MapEnumerable<Instrument, InstrumentExt>(Instrument.GetAll()).ToArray();
    }

    protected override void ClearCaches()
    {
      // Taking the same lock as LoadCache keeps a clear from interleaving with a fill in progress.
      lock (_CacheLock)
        _Cache.Clear();
    }

    /// <summary>
    /// An empty cache is taken as not loaded, so with no instruments stored every read queries the
    /// store again. Filling and clearing are serialised, so a fill completes before other readers
    /// or a clear proceed.
    /// </summary>
    private void LoadCache()
    {
      lock (_CacheLock)
      {
        if (_Cache.Count == 0)
          foreach (var instrument in GetAllInternal())
            _Cache[instrument.ID] = instrument;
      }
    }
  }
}
