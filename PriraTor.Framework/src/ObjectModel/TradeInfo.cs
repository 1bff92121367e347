/*
 * Records one executed trade as a set of public readonly fields: instrument, account, date, signed
 * share count, price, commission, currency and the rate to base currency fixed at trade time. The
 * derived properties recompute direction and value on every read from those fields, so they always
 * match the stored numbers.
 */
using System;
using System.Diagnostics;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;

namespace PriraTor.ObjectModel
{
    [DebuggerDisplay("TradeInfo Shares={Shares}, Price={Price}, Date={Date}, ID={ID}")]
    public class TradeInfo
    {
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

        public TradeInfo(long id, string ticker, DateTime date, decimal shares, decimal price, decimal commission, long instrumentID, InstrumentType instrumentType, long accountID, string currency, decimal exchnageRateToBase, decimal instrumentMultiplier)
        {
            this.ID = id;
            this.Ticker = ticker;
            this.Date = date;
            this.Shares = shares;
            this.Price = price;
            this.Commission = commission;
            this.InstrumentID = instrumentID;
            this.InstrumentType = instrumentType;
            this.AccountID = accountID;
            this.Currency = currency;
            this.ExchangeRateToBase = exchnageRateToBase;
            this.InstrumentMultiplier = instrumentMultiplier;
        }

        public TradeDirection TradeDirection
        {
            // The sign of Shares carries the direction, and zero shares count as Sell.
            get { return this.Shares > 0 ? TradeDirection.Buy : TradeDirection.Sell; }
        }

        public decimal Amount
        {
            // The result is signed by Shares, so sells give negative amounts. For example, -5
            // shares at price 20 with multiplier 10 give -1000, and at a rate of 1.5 AmountInBase
            // is -1500.
            get { return this.Price * this.Shares * this.InstrumentMultiplier; }
        }

        public decimal AmountInBase
        {
            get { return this.Amount * this.ExchangeRateToBase; }
        }

        public decimal PriceInBase
        {
            get { return this.Price * this.ExchangeRateToBase; }
        }
    }
}
