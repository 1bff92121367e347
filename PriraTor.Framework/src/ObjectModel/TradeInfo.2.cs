/*
 * Immutable record of one trade. All data sits in readonly fields set once by the constructor, and
 * direction and the currency amounts are derived from them on each read.
 */
namespace PriraTor.ObjectModel
{
    using System;
    using PriraTor.Common;

    using PriraTor.Database.Extensibility.Enums;

    using PriraTor.Framework.ModelExtension;
    using PriraTor.Framework.Services;

    /// <summary>
    /// an object encapsulation of a single trade within a system
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("TradeInfo Shares={Shares}, Price={Price}, Date={Date}, ID={ID}")]
    public class TradeInfo
    {
        #region Public Properties
        public readonly string Ticker;
        public readonly long ID;
        public readonly decimal Shares;
        public readonly decimal Price;
        public readonly DateTime Date;
        public readonly decimal Commission;

        public readonly long InstrumentID;
        public readonly InstrumentType InstrumentType;
        public readonly long AccountID;

        public readonly string Currency;
        public readonly decimal ExchangeRateToBase;

        
        public readonly decimal InstrumentMultiplier;

        /// <summary>
        /// effective trade direction
        /// does not support <see cref="TradeDirection.ShortCover"/> neither <see cref="TradeDirection.Short"/>
        /// </summary>
        public TradeDirection TradeDirection
        {
            get
            {
                // The sign of Shares decides the direction, so zero shares also reports Sell and
                // short or cover directions are never produced.
                return Shares > 0 ? TradeDirection.Buy : TradeDirection.Sell;
            }
        }

        /// <summary>
        /// Gets the amount
        /// </summary>
        public decimal Amount
        {
            // Signed by Shares, so 100 shares at 2.5 with multiplier 10 gives 2,500 and -100
            // shares gives -2,500. Commission is not included.
            get { return Price * Shares * InstrumentMultiplier; }
        }

        /// <summary>
        /// transaction amount in base currency
        /// </summary>
        public decimal AmountInBase
        {
            // Built on Amount, so the sign of Shares carries over into the base-currency value.
            get { return Amount * ExchangeRateToBase; }
        }

        public decimal PriceInBase
        {
            // Only the price is converted; unlike Amount, the multiplier is not applied.
            get { return Price * ExchangeRateToBase; }
        }

        #endregion


        /// <summary>
        /// object ctor
        /// </summary>
        public TradeInfo(long id, string ticker, DateTime date, decimal shares, decimal price, decimal commission,
            long instrumentID, InstrumentType instrumentType, long accountID, string currency, decimal exchnageRateToBase, decimal instrumentMultiplier)
        {
            ID = id;
            Ticker = ticker;
            Date = date;
            Shares = shares;
            Price = price;
            Commission = commission;

            InstrumentID = instrumentID;
            InstrumentType = instrumentType;
            AccountID = accountID;
            Currency = currency;
            // The rate is stored as given; nothing here checks that it is positive or non-zero.
            ExchangeRateToBase = exchnageRateToBase;
            InstrumentMultiplier = instrumentMultiplier;
        }
    }
}
