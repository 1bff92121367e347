/*
 * Wraps one trade of a position group. It exposes the trade's date, ticker, amounts and assigned
 * quantity as read-only values. It also holds settable result fields that
 * AdjustedCostBaseGroup.GetACBElements fills for each trade in date order: running share balance,
 * total cost base, capital gain or loss, and short-sale and opening-trade flags.
 */
using System;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;

namespace PriraTor.Tax
{
    public class AdjustedCostBaseElement
    {
        private readonly ExtendedTrade _trade;
        private readonly IExchangeRateProvider _exchangeRateProvider;

        private decimal _acb;
        private decimal _shares;
        private decimal _capitalGainLoss;
        private bool _shortSale;
        private bool _isOpeningTrade;
        private decimal _washSaleOffset;

        public AdjustedCostBaseElement(ExtendedTrade trade, IExchangeRateProvider exchangeRateProvider)
        {
            _trade = trade;
            _exchangeRateProvider = exchangeRateProvider;
        }

        #region Trade

        public string Security => _trade.Trade.Instrument.Ticker;

        public DateTime Date => _trade.Trade.Date;

        TradeDirection TradeType => _trade.Trade.TradeDirection;

        #endregion

        #region Amount

        public decimal Amount => _trade.Trade.Amount;

        public decimal AmountInBase => _trade.Trade.AmountInBase;

        /// <summary>
        /// Comes from the ExtendedTrade, not the raw trade, so it can be only the part of a
        /// reversing trade that the group assigned.
        /// </summary>
        public decimal Quantity => _trade.Quantity;

        public decimal Price => _trade.Trade.Price;

        public decimal Commisssion => _trade.Trade.Commission;

        #endregion

        #region Adjusted Cost Base

        /// <summary>
        /// Total cost base of the position after this trade: average cost per share times the
        /// running balance, or 0 for groups opened by a sell.
        /// </summary>
        public decimal ACB
        {
            get => _acb;
            set => _acb = value;
        }

        /// <summary>
        /// Signed running sum of the group's quantities up to and including this trade.
        /// </summary>
        public decimal Shares
        {
            get => _shares;
            set => _shares = value;
        }

        public decimal CapitalGainLoss
        {
            get => _capitalGainLoss;
            set => _capitalGainLoss = value;
        }

        public bool ShortSale
        {
            get => _shortSale;
            set => _shortSale = value;
        }

        /// <summary>
        /// Set when the trade goes in the same direction as the group's first trade, adding to the
        /// position rather than reducing it.
        /// </summary>
        public bool OpenTrade
        {
            get => _isOpeningTrade;
            set => _isOpeningTrade = value;
        }

        /// <summary>
        /// The group uses this same put/call test to book option short sales as an immediate gain
        /// or loss.
        /// </summary>
        public bool OptionTrade
        {
            get
            {
                return _trade.Trade.Instrument.Type == InstrumentType.PutOptions ||
                       _trade.Trade.Instrument.Type == InstrumentType.CallOptions;
            }
        }

        #endregion

        public decimal WashSaleOffset
        {
            get => _washSaleOffset;
            set => _washSaleOffset = value;
        }

        public ExtendedTrade Trade => _trade;
    }
}
