using PriraTor.Framework.ModelExtension;

namespace PriraTor.Tax
{
    /// <summary>
    /// Represents a decorator for the Trade class.
    /// </summary>
    public class ExtendedTrade
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedTrade"/> class.
        /// </summary>
        /// <param name="trade">The trade.</param>
        /// <param name="quantity">The quantity.</param>
        /// <param name="exchangeRateProvider">The exchange rate provider.</param>
        public ExtendedTrade(TradeExt trade, decimal quantity, IExchangeRateProvider exchangeRateProvider)
        {
            // The quantity is passed in on its own rather than read from the trade, so a part of a
            // trade can be represented.
            Trade = trade;
            _exchangeRateProvider = exchangeRateProvider;
            Quantity = quantity;
        }

        /// <summary>
        /// Gets the trade.
        /// </summary>
        public TradeExt Trade
        {
            get => _trade;
            private set => _trade = value;
        }

        /// <summary>
        /// Gets the quantity.
        /// </summary>
        public decimal Quantity
        {
            get => _quantity;
            private set => _quantity = value;
        }

        /// <summary>
        /// Gets the amount in base currency.
        /// </summary>
        public decimal AmountInBase => Trade.Price * Quantity * Trade.Instrument.Multiplier * ExchangeRateToBase();

        /// <summary>
        /// Gets the commission in base currency.
        /// </summary>
        /// <value>
        /// The commission.
        /// </value>
        public decimal CommissionInBase => Trade.Commission * ExchangeRateToBase();

        /// <summary>
        /// Gets the exchange rate to base currency.
        /// </summary>
        /// <returns></returns>
        private decimal ExchangeRateToBase()
        {
            // With no provider, the rate stored on the trade is used.
            if (_exchangeRateProvider == null)
            {
                return Trade.ExchangeRateToBase;
            }
            else
            {
                // The provider is asked for the instrument's currency on the trade date; a null
                // result falls back to the trade's stored rate. Both amounts and commissions call
                // this on every read, so the provider is queried each time.
                return _exchangeRateProvider.GetRate(Trade.Instrument.ISOCurrencySymbol, Trade.Date) ?? Trade.ExchangeRateToBase;
            }
        }

        /// <summary>
        /// The trade.
        /// </summary>
        private TradeExt _trade;

        /// <summary>
        /// The quantity.
        /// </summary>
        private decimal _quantity;

        /// <summary>
        /// The exchange rate provider
        /// </summary>
        private readonly IExchangeRateProvider _exchangeRateProvider;
    }
}
