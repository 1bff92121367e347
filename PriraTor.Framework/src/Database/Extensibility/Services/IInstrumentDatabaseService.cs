/*
 * Instrument repository contract built on IEntityDatabaseServiceExt<InstrumentExt>. It covers
 * creation, lookup by ID or by identity fields, and listing of tickers, underlying symbols and
 * currencies. It also moves between underlyings and their derived instruments and applies split
 * events.
 */
using System;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Database.Extensibility.Services
{
    public interface IInstrumentDatabaseService : IEntityDatabaseServiceExt<InstrumentExt>
    {
        void EnsureUnderlying(InstrumentExt instrument);

        string[] GetAllTickers();

        string[] GetAllUnderlyingSymbols();

        int GetCount();

        string[] GetCurrencies();

        /// <summary>
        /// Short form without a spread type; conId may be omitted and defaults to null.
        /// </summary>
        InstrumentExt Create(string ticker, string description, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingInstrumentID, int flags,  string primaryExchange, decimal tickSize, long? conId = null);
        
        /// <summary>
        /// Full form: it adds spreadType and makes conId required, so
        /// priceHistoryLastUpdatedIntraday is the only optional argument.
        /// </summary>
        InstrumentExt Create(string ticker,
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
            DateTime? priceHistoryLastUpdatedIntraday = null);
        
        InstrumentExt Load(long id);

        /// <summary>
        /// Identity lookup that leaves description, underlying, flags, exchange and tick size out
        /// of the key. Strike is nullable here, although Create takes a plain decimal.
        /// </summary>
        InstrumentExt LoadByKey(string ticker, string isoCurrencySymbol,
                                 InstrumentType type, OptionType optType, DateTime? expirationDate,
                                 decimal multiplier, decimal? strike, SpreadType spreadType);

        /// <summary>
        /// Takes the identity fields plus name, underlying and exchange, but no flags, tick size or
        /// contract ID; the second overload adds a spread type.
        /// </summary>
        InstrumentExt Ensure(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier, DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange);
        InstrumentExt Ensure(string ticker, string name, string underlyingSymbol, string isoCurrencySymbol, InstrumentType type, decimal multiplier,
            DateTime? expirationDate, OptionType optType, decimal strike, long? underlyingIntrumentID, string exchange, SpreadType spreadType);

        InstrumentExt[] GetAll();
        InstrumentExt[] GetUnderlyingsForAnInstrument(string underlyingSymbol);
        InstrumentExt[] GetInstrumentByTickerCurrencyAssetCategory(string ticker, string currency, InstrumentType assetCategory);

        InstrumentExt[] GetDerivedInstruments(InstrumentExt instrument);
    }
}
