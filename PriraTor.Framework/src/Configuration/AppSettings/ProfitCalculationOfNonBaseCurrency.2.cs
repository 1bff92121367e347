/*
 * Chooses, per asset class (stock, future, option, forex, CFD), whether profit for instruments in
 * a non-base currency is computed in the base currency or in the instrument's own currency. It is
 * a serializable settings entry nested inside General and is reset together with it.
 */
using System;
using PriraTor.Common.Settings;
using PriraTor.Common;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class ProfitCalculationOfNonBaseCurrency : PriraTor.Common.Settings.ISettingsEntry, System.Runtime.Serialization.IDeserializationCallback
    {
        // Properties
        public ProfitCalculationOfNonBaseCurrency.CalculationMethod Stock { get; set; }
        public ProfitCalculationOfNonBaseCurrency.CalculationMethod Future { get; set; }
        public ProfitCalculationOfNonBaseCurrency.CalculationMethod Option { get; set; }
        public ProfitCalculationOfNonBaseCurrency.CalculationMethod Forex { get; set; }
        public ProfitCalculationOfNonBaseCurrency.CalculationMethod CFD { get; set; }

        string ISettingsEntry.Description => ((ISettingsEntry)this).Name;

        string ISettingsEntry.Name
        {
            get { return I18NStrings.ProfitCalculationInNonBaseCurrency; }
        }

        /// <summary>
        /// Every asset class is reset to InOriginalCurrency, which differs from the value the
        /// auto-properties hold on a new instance.
        /// </summary>
        void ISettingsEntry.SetDefault()
        {
            Stock = ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency;
            Future = ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency;
            Option = ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency;
            CFD = ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency;
            Forex = ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency;
        }

        /// <summary>
        /// Position 2 in the settings list.
        /// </summary>
        int ISettingsEntry.Index => 2;

        public void OnDeserialization(object sender)
        {
        }
        /// <summary>
        /// InBaseCurrency is the first member and therefore value 0, the value every property has
        /// before SetDefault runs.
        /// </summary>
        public enum CalculationMethod
        {
            InBaseCurrency,
            InOriginalCurrency
        }
    }
}
