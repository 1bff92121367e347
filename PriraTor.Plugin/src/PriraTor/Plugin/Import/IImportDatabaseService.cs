/*
 * Declares the storage queries an importer uses: the account's id and base currency, conversion
 * rates, the last import date, trade lookup by transaction id, and instrument search and creation.
 * DoesInstrumentExist takes the same arguments in the same order as the first EnsureInstrument, so
 * a caller can check for an instrument before creating it. The second EnsureInstrument differs
 * only by an extra underlying instrument id placed after the underlying symbol.
 */
using System;

using PriraTor.Plugin.Model;
using PriraTor.Common;

namespace PriraTor.Plugin.Import
{
	public interface IImportDatabaseService
    {
		decimal GetConversionRate(string currency);

        DateTime GetLastImportDate();

        string GetBaseCurrency();

        string GetAccountID();

        long GetID();

        /// <returns>Null if no EOD price data was downloaded for this <paramref name="instrument"/></returns>
        DateTime? GetLastEODPriceDate(IHistoricalInstrument instrument);

        Statement.Trade GetTradeByTransactionId(string transactionID);

        IHistoricalInstrument[] GetInstrumentsByUnderlyingSymbol(string symbol);

        IHistoricalInstrument[] GetInstrumentsWithoutMultiplier(string ticker, string currency, InstrumentType instrument);

        IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, string exchange);

        bool DoesInstrumentExist(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, string exchange);
        
        IHistoricalInstrument EnsureInstrument(string ticker, string description, string currency, InstrumentType type, OptionType optType, DateTime? expirationDate, decimal multiplier, decimal strike, string underlyingSymbol, long underlyingInstrumentID, string exchange);
    }
}
