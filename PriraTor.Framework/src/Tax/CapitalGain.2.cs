using System;
using System.Linq;
using System.Text;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Tax
{
    /// <summary>
    /// Represents a Capital Gain or CapitalLoss.
    /// </summary>
    public class CapitalGain
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CapitalGain"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="instrument">The instrument.</param>
        /// <param name="entryDate">The entry date.</param>
        /// <param name="exitDate">The exit date.</param>
        /// <param name="entryPrice">The entry price.</param>
        /// <param name="exitPrice">The exit price.</param>
        /// <param name="quantity">The quantity.</param>
        /// <param name="entryCommission">The entry commission.</param>
        /// <param name="exitCommission">The exit commission.</param>
        /// <param name="entryExchangeRate">The entry exchange rate.</param>
        /// <param name="exitExchangeRate">The exit exchange rate.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="exchange">The exchange.</param>
        public CapitalGain(ICapitalGainsConfiguration configuration, InstrumentExt instrument, DateTime entryDate, DateTime exitDate, decimal entryPrice, decimal exitPrice, decimal quantity, decimal entryCommission, decimal exitCommission, decimal entryExchangeRate, decimal exitExchangeRate, PositionDirection direction, string exchange)
        {
            // Commissions arrive in instrument currency and are converted only when read, so the
            // entry and exit exchange rates must be the base-currency rates for the entry and exit
            // dates.
            _configuration = configuration;
            _instrument = instrument;
            _entryDate = entryDate;
            _exitDate = exitDate;
            _entryPrice = entryPrice;
            _exitPrice = exitPrice;
            // Quantity may be signed, since Description takes its absolute value; the price
            // formulas multiply by it as given, so its sign sets the sign of cost basis and sales
            // price.
            _quantity = quantity;
            _entryCommission = entryCommission;
            _exitCommission = exitCommission;
            _entryExchangeRate = entryExchangeRate;
            _exitExchangeRate = exitExchangeRate;
            _direction = direction;
            _exchange = exchange;
        }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        public PositionDirection Direction => _direction;

        /// <summary>
        /// Gets the date when the asset was acquired.
        /// </summary>
        public DateTime DateAcquired => _direction == PositionDirection.Long ? _entryDate : _exitDate;

        /// <summary>
        /// Gets the date when the asset was sold or the short sale was closed out.
        /// </summary>
        public DateTime DateSold => _direction == PositionDirection.Long ? _exitDate : _entryDate;

        /// <summary>
        /// Gets the entry price.
        /// </summary>
        public decimal EntryPrice => _entryPrice;

        /// <summary>
        /// Gets the exit price.
        /// </summary>
        public decimal ExitPrice => _exitPrice;

        /// <summary>
        /// Gets the quantity.
        /// </summary>
        public decimal Quantity => _quantity;

        /// <summary>
        /// Gets the buy or sell commission converted to the base currency.
        /// </summary>
        /// <value>
        /// The entry commission.
        /// </value>
        public decimal EntryCommission => _entryCommission * _entryExchangeRate;


        /// <summary>
        /// Gets the buy or sell commission in instrument currency.
        /// </summary>
        /// <value>
        /// The entry commission.
        /// </value>
        public decimal EntryCommissionInOriginal => _entryCommission;

        /// <summary>
        /// Gets the buy or sell commission converted to the base currency.
        /// </summary>
        /// <value>
        /// The exit commission.
        /// </value>
        public decimal ExitCommission => _exitCommission * _exitExchangeRate;

        /// <summary>
        /// Gets the buy or sell commission in instrument currency.
        /// </summary>
        /// <value>
        /// The exit commission.
        /// </value>
        public decimal ExitCommissionInOriginal => _exitCommission;

        /// <summary>
        /// Gets the entry exchange rate.
        /// </summary>
        public decimal EntryExchangeRate => _entryExchangeRate;

        /// <summary>
        /// Gets the exit exchange rate.
        /// </summary>
        public decimal ExitExchangeRate => _exitExchangeRate;

        /// <summary>
        /// Gets or sets the wash sale adjusment.
        /// </summary>
        public decimal WashSaleAdjusment
        {
            // Added straight into CostBasis, so a positive adjustment raises the basis and lowers
            // GainOrLoss by the same amount.
            get => _washSaleAdjustment;
            set => _washSaleAdjustment = value;
        }

        /// <summary>
        /// Gets or sets the wash sale description.
        /// </summary>
        public string WashSaleDescription
        {
            get => _washSaleDescription;
            set => _washSaleDescription = value;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get
            {
                // The absolute value keeps short positions from showing a minus sign; "G29" prints
                // every significant digit of a decimal with no trailing zeros, so 100.00 becomes
                // "100".
                decimal qty = Math.Abs(Quantity);
                StringBuilder sb = new StringBuilder();
                sb.Append(qty.ToString("G29"));
                sb.Append(" (");
                if (_direction == PositionDirection.Long)
                {
                    sb.Append('L');
                }
                else
                {
                    sb.Append('S');
                }
                sb.Append(')');
                sb.Append(' ');
                sb.Append(this.Ticker);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the description with the direction (LS).
        /// </summary>
        /// <value>
        /// The description with the direction (LS).
        /// </value>
        public string DescriptionWithLS
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The instrument description is used here rather than the ticker, and L or S marks
                // long or short, e.g. "Apple Inc (L)".
                sb.Append(_instrument.Description).Append(" (").Append(_direction == PositionDirection.Long ? "L" : "S").Append(')');
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the ticker.
        /// </summary>
        public string Ticker => this._instrument.Ticker;

        /// <summary>
        /// Gets the exchange.
        /// </summary>
        public string Exchange => _exchange;

        /// <summary>
        /// Gets the gross cost or other basis of this trade (including commissions).
        /// </summary>
        public decimal CostBasis
        {
            get
            {
                // For a long position the purchase happens at entry; for a short position the
                // closing buy at exit is the acquisition, so the roles of entry and exit swap.
                if (_direction == PositionDirection.Long)
                {
                    // Worked example, long: quantity 10, multiplier 1, entry price 50, rate 1.2,
                    // commission 5 gives -6 + 600 + adjustment = 594 with no adjustment.
                    // Commission is subtracted, so it is expected to carry the opposite sign to
                    // the amount.
                    return -1 * EntryCommission + Quantity * _instrument.Multiplier * _entryPrice * EntryExchangeRate + WashSaleAdjusment;
                }
                else
                {
                    // The short branch negates quantity, so the basis comes out positive only when
                    // a short quantity is negative.
                    return -1 * ExitCommission + -1 * Quantity * _instrument.Multiplier * _exitPrice * ExitExchangeRate + WashSaleAdjusment;
                }
            }
        }

        /// <summary>
        /// Gets the buy commission including exchange rate in the base currency.
        /// </summary>
        /// <value>
        /// The buy commission.
        /// </value>
        public decimal BuyingCommission
        {
            get
            {
                // The commission on the buy side: entry for longs, exit for shorts, converted at
                // that side's rate.
                if (_direction == PositionDirection.Long)
                {
                    return _entryCommission * _entryExchangeRate;
                }
                else
                {
                    return _exitCommission * _exitExchangeRate;
                }
            }
        }

        /// <summary>
        /// Gets the sell commission including exchange rate in the base currency.
        /// </summary>
        /// <value>
        /// The sell commission.
        /// </value>
        public decimal SellingCommission
        {
            get
            {
                // The commission on the sell side: exit for longs, entry for shorts.
                if (_direction == PositionDirection.Long)
                {
                    return _exitCommission * _exitExchangeRate;
                }
                else
                {
                    return _entryCommission * _entryExchangeRate;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is long term.
        /// </summary>
        public bool LongTerm => _configuration.LongTerm(_entryDate, _exitDate);

        /// <summary>
        /// Gets the gross sales price.
        /// </summary>
        public decimal SalesPrice
        {
            get
            {
                // Worked example, long: quantity 10, multiplier 1, exit price 60, rate 1.2, exit
                // commission -5 at 1.2 gives 720 - 6 = 714. With the basis of 594 from above,
                // GainOrLoss is 120.
                if (_direction == PositionDirection.Long)
                {
                    return Quantity * _instrument.Multiplier * _exitPrice * ExitExchangeRate + ExitCommission;
                }
                else
                {
                    return -1 * Quantity * _instrument.Multiplier * _entryPrice * EntryExchangeRate + EntryCommission;
                }
            }
        }

        /// <summary>
        /// Gets the buying price.
        /// </summary>
        /// <value>
        /// The buying price.
        /// </value>
        public decimal BuyingPrice
        {
            get
            {
                // This is the signed purchase amount without commission; the sign is the opposite
                // of the one used in CostBasis.
                if (_direction == PositionDirection.Long)
                {
                    return -1 * Quantity * _instrument.Multiplier * _entryPrice * EntryExchangeRate;
                }
                else
                {
                    return Quantity * _instrument.Multiplier * _exitPrice * ExitExchangeRate;
                }
            }
        }

        /// <summary>
        /// Gets the gain or loss without commission.
        /// </summary>
        public decimal GainOrLossWithoutCommission => GainOrLoss - BuyingCommission - SellingCommission;

        /// <summary>
        /// Gets the gain or loss.
        /// </summary>
        public decimal GainOrLoss => SalesPrice - CostBasis;

        /// <summary>
        /// The capital gains configuration.
        /// </summary>
        private readonly ICapitalGainsConfiguration _configuration;

        /// <summary>
        /// The instrument.
        /// </summary>
        internal readonly InstrumentExt _instrument;

        /// <summary>
        /// The entry date.
        /// </summary>
        internal DateTime _entryDate;

        /// <summary>
        /// The exit date.
        /// </summary>
        internal DateTime _exitDate;

        /// <summary>
        /// The entry price.
        /// </summary>
        private decimal _entryPrice;

        /// <summary>
        /// The exit price.
        /// </summary>
        private decimal _exitPrice;

        /// <summary>
        /// The quantity.
        /// </summary>
        private decimal _quantity;

        /// <summary>
        /// The commission in instrument currency.
        /// </summary>
        private decimal _entryCommission;

        /// <summary>
        /// The exit commission in instrument currency.
        /// </summary>
        private decimal _exitCommission;

        /// <summary>
        /// The entry exchange rate.
        /// </summary>
        private decimal _entryExchangeRate;

        /// <summary>
        /// The exit exchange rate.
        /// </summary>
        private decimal _exitExchangeRate;

        /// <summary>
        /// The wash sale adjusment.
        /// </summary>
        internal decimal _washSaleAdjustment;

        /// <summary>
        /// The wash sale description.
        /// </summary>
        internal string _washSaleDescription = string.Empty;

        /// <summary>
        /// The direction.
        /// </summary>
        private PositionDirection _direction = PositionDirection.Long;

        /// <summary>
        /// The exchange.
        /// </summary>
        private string _exchange = string.Empty;

        /// <summary>
        /// Gets a value indicating whether this <see cref="CapitalGain"/> is serviced.
        /// </summary>
        internal bool _serviced;

        /// <summary>
        /// The account base currency per share amount
        /// </summary>
        internal decimal _baseCurrencyPerShareAmount;
    }
}
