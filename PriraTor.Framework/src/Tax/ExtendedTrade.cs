/*
 * Pairs a trade with a quantity that may differ from the trade's own, and values that quantity and
 * the trade's commission in the base currency. The exchange rate comes from the optional provider
 * for the instrument's currency on the trade date. It falls back to the rate stored on the trade
 * when there is no provider or the provider has no rate for that date.
 */
namespace PriraTor.Tax
{
    using PriraTor.Common;
    using PriraTor.Framework.ModelExtension;

    public class ExtendedTrade
    {
        private readonly IExchangeRateProvider exchangeRateProvider;
        private TradeExt trade;
        private decimal quantity;

        public ExtendedTrade(TradeExt trade, decimal quantity, IExchangeRateProvider exchangeRateProvider)
        {
            Trade = trade;
            this.exchangeRateProvider = exchangeRateProvider;
            Quantity = quantity;
        }

        public TradeExt Trade
        {
            get { return trade; }
            private set
            {
                trade = value;
            }
        }

        public decimal Quantity
        {
            get { return quantity; }
            private set
            {
                quantity = value;
            }
        }

        /// <summary>
        /// Example: price 20, quantity 10, multiplier 100, rate 0.9 gives 18000. The commission
        /// below is the whole trade's and is not scaled by Quantity.
        /// </summary>
        public decimal AmountInBase => Trade.Price * Quantity * Trade.Instrument.Multiplier * GetExchangeRate();

        public decimal CommissionInBase => Trade.Commission * GetExchangeRate();

        private decimal GetExchangeRate()
        {
            // A null provider, or a provider returning no value, leads to the trade's own
            // ExchangeRateToBase.
            if (exchangeRateProvider != null && exchangeRateProvider.GetRate(Trade.Instrument.ISOCurrencySymbol,
                    Trade.Date).HasValue)
            {
                return exchangeRateProvider.GetRate(Trade.Instrument.ISOCurrencySymbol,
                    Trade.Date).Value;
            }
            return Trade.ExchangeRateToBase;
        }
    }
}
