/*
 * Wraps one trade so it can be reported as a row in a running adjusted-cost-base calculation.
 * Trade details (ticker, date, amounts, price, commission, quantity) are read straight through
 * from the wrapped trade. The computed values (ACB, shares held, gain or loss, short-sale and open
 * flags, wash-sale offset) are plain settable fields. In this code,
 * AdjustedCostBaseGroup.GetACBElements creates each instance and fills those fields through an
 * object initializer.
 */
using System;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Tax
{
    public class AdjustedCostBaseElement
    {
        private readonly ExtendedTrade trade;
        private readonly IExchangeRateProvider exchangeRateProvider;
        private decimal acb;
        private decimal shares;
        private bool shortSale;
        private bool openTrade;
        private decimal capitalGainLoss;
        private decimal washSale;

        public AdjustedCostBaseElement(ExtendedTrade trade, IExchangeRateProvider exchangeRateProvider)
        {
            this.trade = trade;
            this.exchangeRateProvider = exchangeRateProvider;
        }

        public string Security => trade.Trade.Instrument.Ticker;

        public DateTime Date => trade.Trade.Date;

        private PriraTor.Database.Extensibility.Enums.TradeDirection TradeDirection => trade.Trade.TradeDirection;

        public decimal Amount => trade.Trade.Amount;

        public decimal AmountInBase => trade.Trade.AmountInBase;

        /// <summary>
        /// Read from the wrapper rather than the underlying trade, so a trade split across groups
        /// shows only its assigned portion, e.g. -100 of a -150 sale.
        /// </summary>
        public decimal Quantity => trade.Quantity;

        public decimal Price => trade.Trade.Price;

        public decimal Commisssion => trade.Trade.Commission;

        /// <summary>
        /// The group sets this to average cost times shares held after this trade. It is zero for
        /// short-sale groups.
        /// </summary>
        public decimal ACB
        {
            get { return acb; }
            set { acb = value; }
        }

        public decimal Shares
        {
            get { return shares; }
            set { shares = value; }
        }

        /// <summary>
        /// For long groups this is non-zero only on trades against the group's opening direction.
        /// Short option or warrant trades get negated amount plus commission instead.
        /// </summary>
        public decimal CapitalGainLoss
        {
            get { return capitalGainLoss; }
            set { capitalGainLoss = value; }
        }

        public bool ShortSale
        {
            get { return shortSale; }
            set { shortSale = value; }
        }

        public bool OpenTrade
        {
            get { return openTrade; }
            set { openTrade = value; }
        }

        /// <summary>
        /// The group uses this distinction: short option and warrant trades skip averaging
        /// entirely.
        /// </summary>
        public bool OptionTrade => this.trade.Trade.Instrument.Type == PriraTor.Common.InstrumentType.Option ||
                                    this.trade.Trade.Instrument.Type == PriraTor.Common.InstrumentType.Warrant;

        public decimal WashSaleOffset
        {
            get { return washSale; }
            set { washSale = value; }
        }

        public ExtendedTrade Trade => trade;
    }
}
