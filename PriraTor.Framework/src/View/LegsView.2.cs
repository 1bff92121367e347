/*
 * Holds a flat record of ticker, currency, quantity, money, price, date, instrument and account
 * values as private fields behind matching get/set properties, with no logic of its own. Every
 * setter stores the assigned value unchanged and every getter returns it, so no validation,
 * rounding, conversion or cross-field update happens here. Callers may set the properties in any
 * order and read them back through the class or through the two interfaces it implements.
 */
using System;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.View
{
    /// <summary>
    /// Only the implicit parameterless constructor exists, so a new instance starts with null
    /// strings and Instrument, zero decimals and account ID, enum fields at their zero value and
    /// EntryDate at DateTime.MinValue.
    /// </summary>
    public class LegsView : ISupportsCurrency, ISupportsAccountID
    {
        private string ticker;
        private string currency;
        private decimal quantity;
        /// <summary>
        /// Amount, profit, net profit and commission each have a separate InBase twin, and nothing
        /// in this class derives one from the other, so code that changes one value has to set its
        /// twin itself to keep them consistent.
        /// </summary>
        private decimal amount;
        private decimal amountInBase;
        private decimal profit;
        private decimal profitInBase;
        private decimal netProfit;
        private decimal netProfitInBase;
        private decimal commission;
        private decimal commissionInBase;
        private PositionDirection positionDirection;
        /// <summary>
        /// Kept independently of assetCategory; the setters never check that an option type or
        /// strike fits the asset category, so both keep whatever was last assigned.
        /// </summary>
        private OptionType optionType;
        private decimal strike;
        private InstrumentType assetCategory;
        private decimal averageOpenPrice;
        private decimal averageClosePrice;
        /// <summary>
        /// Non-nullable, so an unset entry date reads as DateTime.MinValue rather than null, unlike
        /// exitDate and expirationDate, which read as null until assigned.
        /// </summary>
        private DateTime entryDate;
        private DateTime? exitDate;
        private DateTime? expirationDate;
        /// <summary>
        /// Starts at zero and is only stored; nothing here multiplies quantity, amounts or prices
        /// by it.
        /// </summary>
        private decimal multiplier;
        /// <summary>
        /// Held apart from ticker, currency and the other instrument-like fields; assigning
        /// Instrument does not update them, and setting them does not touch Instrument.
        /// </summary>
        private InstrumentExt instrument;
        private long accountID;

        public string Ticker
        {
            get
            {
                return ticker;
            }

            set
            {
                ticker = value;
            }
        }

        public string Currency
        {
            get
            {
                return currency;
            }

            set
            {
                currency = value;
            }
        }

        /// <summary>
        /// Any decimal is stored, including zero or a negative value; its sign is not checked
        /// against PositionDirection.
        /// </summary>
        public decimal Quantity
        {
            get
            {
                return quantity;
            }

            set
            {
                quantity = value;
            }
        }

        public decimal Amount
        {
            get
            {
                return amount;
            }

            set
            {
                amount = value;
            }
        }
        
        public decimal AmountInBase
        {
            get
            {
                return amountInBase;
            }

            set
            {
                amountInBase = value;
            }
        }

        public decimal Profit
        {
            get
            {
                return profit;
            }

            set
            {
                profit = value;
            }
        }

        public decimal ProfitInBase
        {
            get
            {
                return profitInBase;
            }

            set
            {
                profitInBase = value;
            }
        }

        /// <summary>
        /// Not computed from Profit and Commission; whatever the caller assigns is returned as is,
        /// even if it disagrees with those two.
        /// </summary>
        public decimal NetProfit
        {
            get
            {
                return netProfit;
            }

            set
            {
                netProfit = value;
            }
        }

        public decimal NetProfitInBase
        {
            get
            {
                return netProfitInBase;
            }

            set
            {
                netProfitInBase = value;
            }
        }

        public decimal Commission
        {
            get
            {
                return commission;
            }

            set
            {
                commission = value;
            }
        }

        public decimal CommissionInBase
        {
            get
            {
                return commissionInBase;
            }

            set
            {
                commissionInBase = value;
            }
        }

        public PositionDirection PositionDirection
        {
            get
            {
                return positionDirection;
            }

            set
            {
                positionDirection = value;
            }
        }

        public OptionType OptionType
        {
            get
            {
                return optionType;
            }

            set
            {
                optionType = value;
            }
        }

        public decimal Strike
        {
            get
            {
                return strike;
            }

            set
            {
                strike = value;
            }
        }

        public InstrumentType AssetCategory
        {
            get
            {
                return assetCategory;
            }

            set
            {
                assetCategory = value;
            }
        }

        public decimal AverageOpenPrice
        {
            get
            {
                return averageOpenPrice;
            }

            set
            {
                averageOpenPrice = value;
            }
        }

        public decimal AverageClosePrice
        {
            get
            {
                return averageClosePrice;
            }

            set
            {
                averageClosePrice = value;
            }
        }

        public DateTime EntryDate
        {
            get
            {
                return entryDate;
            }

            set
            {
                entryDate = value;
            }
        }

        public DateTime? ExitDate
        {
            get
            {
                return exitDate;
            }

            // Accepts null, which clears an exit date that was set earlier.
            set
            {
                exitDate = value;
            }
        }

        public DateTime? ExpirationDate
        {
            get
            {
                return expirationDate;
            }

            set
            {
                expirationDate = value;
            }
        }

        public decimal Multiplier
        {
            get
            {
                return multiplier;
            }

            set
            {
                multiplier = value;
            }
        }

        public InstrumentExt Instrument
        {
            get
            {
                return instrument;
            }

            set
            {
                instrument = value;
            }
        }

        /// <summary>
        /// A plain long with no range check; zero is both the default and a value that can be
        /// assigned, so a zero here does not by itself show that the property was never set.
        /// </summary>
        public long AccountID
        {
            get
            {
                return accountID;
            }

            set
            {
                accountID = value;
            }
        }
    }
}
