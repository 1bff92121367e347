/*
 * Models one closed lot as a capital gain: the constructor stores raw prices, quantity, per-side
 * commissions in the trade currency and per-side exchange rates, and every reported figure is
 * computed when read. Direction decides which side is the purchase: for a long lot the entry is
 * the buy, and for a short lot the exit is the buy. DateAcquired, DateSold, CostBasis, SalesPrice
 * and the commission properties therefore all swap sides on direction. GainOrLoss is SalesPrice
 * minus CostBasis, and the wash-sale adjustment, set after construction, feeds into CostBasis.
 */
using System;
using System.Text;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Tax
{
    public class CapitalGain
    {

        /// <summary>
        /// Supplies Ticker, Description and the Multiplier that scales every price-times-quantity
        /// amount.
        /// </summary>
        internal readonly InstrumentExt instrument;

        /// <summary>
        /// Stored as given; DateAcquired and DateSold reorder them by direction, but LongTerm
        /// passes them to the configuration unchanged.
        /// </summary>
        internal DateTime entryDate;
        internal DateTime exitDate;

        private decimal entryPrice;

        private decimal exitPrice;

        private decimal quantity;

        /// <summary>
        /// Commissions are in the instrument's original currency; each side is converted with that
        /// side's exchange rate.
        /// </summary>
        private decimal entryCommission;

        private decimal exitCommission;

        private decimal entryExchangeRate;

        private decimal exitExchangeRate;

        /// <summary>
        /// Added as is to CostBasis for both directions, so a positive adjustment raises the basis
        /// and lowers GainOrLoss by the same amount.
        /// </summary>
        internal decimal washSaleAdjustment;
        internal bool isWashSale;

        internal decimal washSaleQuantity;
        internal string washSaleDescription = string.Empty;
        private readonly ICapitalGainsConfiguration configuration;

        private PositionDirection direction = PositionDirection.Long;

        private string exchange = string.Empty;

        public CapitalGain(ICapitalGainsConfiguration configuration, InstrumentExt instrument,
            DateTime entryDate, DateTime exitDate, decimal entryPrice, decimal exitPrice, decimal quantity,
            decimal entryCommission, decimal exitCommission, decimal entryExchangeRate, decimal exitExchangeRate,
            PositionDirection direction, string exchange)
        {
            this.configuration = configuration;
            this.instrument = instrument;
            this.entryDate = entryDate;
            this.exitDate = exitDate;
            this.entryPrice = entryPrice;
            this.exitPrice = exitPrice;
            this.quantity = quantity;
            this.entryCommission = entryCommission;
            this.exitCommission = exitCommission;
            this.entryExchangeRate = entryExchangeRate;
            this.exitExchangeRate = exitExchangeRate;
            this.direction = direction;
            this.exchange = exchange;
        }

        public PositionDirection Direction => direction;

        public DateTime DateAcquired
        {
            // A short lot is opened by a sale, so its later exit date counts as the acquisition.
            get { return direction == PositionDirection.Long ? entryDate : exitDate; }
        }

        public DateTime DateSold
        {
            get { return direction == PositionDirection.Long ? exitDate : entryDate; }
        }

        public decimal EntryPrice => entryPrice;

        public decimal ExitPrice => exitPrice;

        public decimal Quantity => quantity;

        /// <summary>
        /// Entry Commission in Base Currency
        /// </summary>
        public decimal EntryCommission => entryCommission * entryExchangeRate;

        /// <summary>
        /// Entry Commission in Original Currency
        /// </summary>
        public decimal EntryCommissionInOriginal => entryCommission;

        /// <summary>
        /// Exit Commission in Base Currency
        /// </summary>
        public decimal ExitCommission => exitCommission * exitExchangeRate;

        /// <summary>
        /// Exit Commission in Original Currency
        /// </summary>
        public decimal ExitCommissionInOriginal => exitCommission;

        public decimal EntryExchangeRate => entryExchangeRate;

        public decimal ExitExchangeRate => exitExchangeRate;

        public decimal WashSaleAdjusment
        {
            get { return washSaleAdjustment; }
            set { washSaleAdjustment = value; }
        }

        public DateTime OpenDate => entryDate;
        public DateTime CloseDate => exitDate;
        public InstrumentExt InstrumentInfo => instrument;
        public bool IsWashSale { get => isWashSale; set => isWashSale = value; }
        public decimal WashSaleAdjustedShares { get => washSaleQuantity; set => washSaleQuantity = value; }

        public string WashSaleDescription
        {

            get { return washSaleDescription; }
            set { washSaleDescription = value; }
        }

        public string Description
        {
            get
            {
                var description = new StringBuilder();
                // The quantity is printed as an absolute value with "G29", which drops trailing
                // zeros; -50.00 short of ticker X gives "50 (S) X".
                description.Append(Math.Abs(Quantity).ToString("G29"));
                description.Append(" (");
                if (direction == PositionDirection.Long)
                {
                    description.Append('L');
                }
                else
                {
                    description.Append('S');
                }
                description.Append(')');
                description.Append(' ');
                description.Append(instrument.Ticker);
                return description.ToString();
            }
        }

        public string DescriptionWithLS
        {
            get
            {
                var description = new StringBuilder();

                // Uses the instrument description instead of the ticker and carries no quantity;
                // the tax export writes this form.
                description.Append(instrument.Description);
                description.Append(" (");
                description.Append(direction == PositionDirection.Long ? "L" : "S");
                description.Append(')');

                return description.ToString();
            }
        }

        public string Ticker => instrument.Ticker;

        public string Exchange => exchange;

        public decimal CostBasis
        {
            get
            {
                if (direction == PositionDirection.Long)
                {
                    // Example: quantity 100, multiplier 1, entry price 10, entry rate 1.2,
                    // original entry commission -5 (so -6 in base), no adjustment: 6 + 1200 =
                    // 1206. Subtracting the commission means a commission stored as a negative
                    // number raises the basis.
                    return -1 * EntryCommission + Quantity * instrument.Multiplier * entryPrice *
                        EntryExchangeRate + WashSaleAdjusment;
                }
                // Short lots take the buy from the exit side and negate Quantity, so the amount is
                // positive when the short quantity is negative.
                return -1 * ExitCommission + -1 * Quantity * instrument.Multiplier *
                    exitPrice * ExitExchangeRate + WashSaleAdjusment;
            }
        }

        public decimal BuyingCommission
        {
            get
            {
                if (direction == PositionDirection.Long)
                {
                    return entryCommission * entryExchangeRate;
                }

                return exitCommission * exitExchangeRate;
            }
        }

        public decimal SellingCommission
        {
            get
            {
                if (direction == PositionDirection.Long)
                {
                    return exitCommission * exitExchangeRate;
                }

                return entryCommission * entryExchangeRate;
            }
        }

        /// <summary>
        /// Long-term status is decided entirely by the injected configuration.
        /// </summary>
        public bool LongTerm => configuration.LongTerm(entryDate, exitDate);

        public decimal SalesPrice
        {
            get
            {
                if (direction == PositionDirection.Long)
                {
                    // Continuing the long example with exit price 12, exit rate 1.1 and original
                    // exit commission -5 (-5.5 in base): 1320 - 5.5 = 1314.5. Adding a negative
                    // commission lowers the proceeds.
                    return Quantity * instrument.Multiplier * exitPrice * ExitExchangeRate +
                        ExitCommission;
                }
                return -1 * Quantity * instrument.Multiplier * entryPrice * EntryExchangeRate +
                    EntryCommission;
            }
        }

        public decimal BuyingPrice
        {
            get
            {
                if (direction == PositionDirection.Long)
                {
                    // Excludes commissions and the wash-sale adjustment, and its sign is the
                    // opposite of the price term in CostBasis.
                    return -1 * Quantity * instrument.Multiplier * entryPrice * EntryExchangeRate;
                }
                return Quantity * instrument.Multiplier * exitPrice * ExitExchangeRate;
            }
        }

        /// <summary>
        /// Gain is negative with loss
        /// </summary>
        public decimal GainOrLossWithoutCommission => GainOrLoss - BuyingCommission - SellingCommission;

        /// <summary>
        /// Gain is negative with loss
        /// </summary>
        public decimal GainOrLoss
        {
            get
            {
                // Example from the long case: 1314.5 - 1206 = 108.5. GainOrLossWithoutCommission
                // then subtracts both base commissions: 108.5 - (-6) - (-5.5) = 120, the pure
                // price difference.
                return SalesPrice - CostBasis;
            }
            // Wash-sale adjustment moves gain between lots through the basis.
            set { washSaleAdjustment += GainOrLoss - value; }
        }
    }

}
