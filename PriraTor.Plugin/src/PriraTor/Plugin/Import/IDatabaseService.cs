/*
 * Declares, as an interface, every call an importer makes against stored data: currency, account,
 * price-date, trade and instrument lookups. Callers pass plain values or an IHistoricalInstrument
 * and get back a value, a nullable date, a Trade or instrument arrays. The existence check and
 * both instrument overloads share one parameter order, so a caller can test and then create with
 * the same values.
 */
namespace PriraTor.Plugin.Import
{
	using System;
	using PriraTor.Common;
	using static PriraTor.Plugin.Model.Statement;


    public interface IDatabaseService
    {
        #region Currency

        /// <summary>
        /// The currency comes in as a string and the rate comes back as a decimal.
        /// </summary>
        decimal GetConversionRate(string currency);

        #endregion

        #region Accounts

        /// <summary>
        /// Gets the last time this account was imported.
        /// </summary>
        /// <returns>The last date the account imported.</returns>
        DateTime GetLastImportDate();

        /// <summary>
        /// Gets the account base currency.
        /// </summary>
        /// <returns>The base currency of the account.</returns>
        string GetBaseCurrency();

        /// <summary>
        /// The string account id is separate from the long returned by GetID.
        /// </summary>
        string GetAccountID();

        long GetID();

        #endregion

        #region GetLastEODPriceDate
        /// <summary>
        /// The nullable return allows for an instrument with no end-of-day price date, so callers
        /// must check HasValue first.
        /// </summary>
        DateTime? GetLastEODPriceDate(IHistoricalInstrument instrument);

        #endregion

        #region Returns Trade by transactionID
        Trade GetTradeByTransactionId(string transactionID);
        #endregion
        #region GetInstrumentsByUnderlyingSymbol
        /// <summary>
        /// Returns an array, so one symbol can match several instruments.
        /// </summary>
        IHistoricalInstrument[] GetInstrumentsByUnderlyingSymbol(string symbol);

        #endregion

        #region GetInstrumentsWithoutMultiplier
        /// <summary>
        /// The third parameter is an InstrumentType despite its name, and no multiplier is passed.
        /// </summary>
        IHistoricalInstrument[] GetInstrumentsWithoutMultiplier(string ticker,
            string currency,
            InstrumentType instrument
            );
        #endregion
        #region Instruments

        /// <summary>
        /// Ensures the instrument exists and creates it if it doesn't in the database.
        /// </summary>
        /// <param name="ticker">The ticker.</param>
        /// <param name="type">The instrument type.</param>
        /// <param name="currency">The currency.</param>
        /// <param name="optType">The optionType Value.</param>
        /// <param name="expirationDate">The expiration date.</param>
        /// <param name="multiplier">The multiplier.</param>
        /// <param name="strike">The option strike.</param>
        /// <param name="exchange">exchange value.</param>
        /// <returns>
        /// The existing or newly created instrument.
        /// </returns>
        IHistoricalInstrument EnsureInstrument(
                    string ticker,
                    string description,
                    string currency,
                    InstrumentType type,
                    OptionType optType,
                    DateTime? expirationDate,
                    decimal multiplier,
                    decimal strike,
                    string underlyingSymbol,
                    string exchange
                    );

        /// <summary>
        /// Takes the same parameters in the same order as the first EnsureInstrument overload but
        /// only returns a bool.
        /// </summary>
        bool DoesInstrumentExist(
            string ticker,
            string description,
            string currency,
            InstrumentType type,
            OptionType optType,
            DateTime? expirationDate,
            decimal multiplier,
            decimal strike,
            string underlyingSymbol,
            string exchange
            );

        /// <summary>
        /// Adds underlyingInstrumentID between underlyingSymbol and exchange, so positional callers
        /// must keep that order.
        /// </summary>
        IHistoricalInstrument EnsureInstrument(
                    string ticker,
                    string description,
                    string currency,
                    InstrumentType type,
                    OptionType optType,
                    DateTime? expirationDate,
                    decimal multiplier,
                    decimal strike,
                    string underlyingSymbol,
                    long underlyingInstrumentID,
                    string exchange
                    );
        #endregion

    }
}
