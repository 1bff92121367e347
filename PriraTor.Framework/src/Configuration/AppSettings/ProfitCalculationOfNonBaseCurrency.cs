/*
 * Holds, for each instrument type (stock, future, option, forex, CFD), whether profits in a
 * foreign currency are reported converted to the base currency or in their original currency. The
 * settings-entry members are implemented explicitly, so they are reachable only through an
 * ISettingsEntry reference.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using AS = PriraTor.Common.Settings;

using PriraTor.Common.Settings;
namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class ProfitCalculationOfNonBaseCurrency : AS.ISettingsEntry, IDeserializationCallback
    {
        public enum CalculationMethod
        {
            InBaseCurrency,
            InOriginalCurrency,
            InResultOfCurrencyTrade = InBaseCurrency
        }

        /// <summary>
        /// These fields have no initializers, so a new instance holds InBaseCurrency, the enum's
        /// zero value, for every type until SetDefault is called.
        /// </summary>
        private CalculationMethod _Stock;
        public CalculationMethod Stock
        {
            get { return _Stock; }
            set { _Stock = value; }
        }

        private CalculationMethod _Future;
        public CalculationMethod Future
        {
            get { return _Future; }
            set { _Future = value; }
        }

        private CalculationMethod _Option;
        public CalculationMethod Option
        {
            get { return _Option; }
            set { _Option = value; }
        }

        private CalculationMethod _Forex;
        public CalculationMethod Forex
        {
            get { return _Forex; }
            set { _Forex = value; }
        }

        private CalculationMethod _CFD;
        public CalculationMethod CFD
        {
            get { return _CFD; }
            set { _CFD = value; }
        }
       
        string AS.ISettingsEntry.Description
        {
            get { return (this as AS.ISettingsEntry).Name; }
        }

        string AS.ISettingsEntry.Name
        {
            get { return Res.SettingsNameProfitCalcOfNonBaseCurrency; }
        }

        /// <summary>
        /// Sets every instrument type to InOriginalCurrency, the opposite of a freshly constructed
        /// instance. It goes through the property setters, which only assign.
        /// </summary>
        void AS.ISettingsEntry.SetDefault()
        {
            Stock = CalculationMethod.InOriginalCurrency;
            Future = CalculationMethod.InOriginalCurrency;
            Option = CalculationMethod.InOriginalCurrency;
            CFD = CalculationMethod.InOriginalCurrency;
            Forex = CalculationMethod.InOriginalCurrency;
        }

        int AS.ISettingsEntry.Index
        {
            get { return 2; }
        }

        #region IDeserializationCallback Members

        /// <summary>
        /// Empty because all state is enum fields, so nothing needs rebuilding after
        /// deserialization.
        /// </summary>
        public void OnDeserialization(object sender)
        {
        }

        #endregion

    }
}
