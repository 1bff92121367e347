/*
 * Presents a MarketsSettings object's market flags as separate boolean properties for data
 * binding. It keeps only the reference it was given, so every read and write goes straight to that
 * shared settings object, and other holders of it see changes at once. Each getter tests one flag
 * in TradedMarkets. Each setter writes back the result of Add or Remove for that flag and then
 * raises PropertyChanged with the property's name, even when the value did not change.
 */
using System.Collections.Generic;
using System.ComponentModel;

using PriraTor.Common;
using PriraTor.Common.Utils;
using PriraTor.ServiceModel;
using PriraTor.ServicesAndTools.AppSettings.LookAndFeel;

namespace PriraTor.DomainControls.SettingsEditors
{
    public class TradedMarketModel : INotifyPropertyChanged
    {
        /// <summary>
        /// No null check: a null argument only fails later, with a NullReferenceException on the
        /// first property read or write.
        /// </summary>
        public TradedMarketModel(MarketsSettings tradedMarkets)
        {
            _tradedMarkets = tradedMarkets;
        }

        // Стоки
        public bool Stocks
        {
            // True only when every bit of the flag is set: with TradedMarkets holding Stocks and
            // Options, the AND gives Stocks, which equals Stocks, while the Futures getter gets no
            // bits and reads false.
            get { return (_tradedMarkets.TradedMarkets & ServiceModel.TradedMarkets.Stocks) == ServiceModel.TradedMarkets.Stocks; }
            set
            {
                // The whole TradedMarkets value is replaced by the Add or Remove result for this
                // one flag.
                _tradedMarkets.TradedMarkets = value
                    ? _tradedMarkets.TradedMarkets.Add(ServiceModel.TradedMarkets.Stocks)
                    : _tradedMarkets.TradedMarkets.Remove(ServiceModel.TradedMarkets.Stocks);
                // Raised after the write so handlers read the new value; the string must match the
                // property name, or bound controls will not refresh.
                PropertyChangedHelper.Notify<bool>(PropertyChanged, this, "Stocks");
            }
        }
        // Ф-ры
        public bool Futures
        {
            get { return (_tradedMarkets.TradedMarkets & ServiceModel.TradedMarkets.Futures) == ServiceModel.TradedMarkets.Futures; }
            set
            {
                _tradedMarkets.TradedMarkets = value
                    ? _tradedMarkets.TradedMarkets.Add(ServiceModel.TradedMarkets.Futures)
                    : _tradedMarkets.TradedMarkets.Remove(ServiceModel.TradedMarkets.Futures);
                // Same order as Stocks, write then notify; assigning true to a flag that is
                // already set still raises the event.
                PropertyChangedHelper.Notify<bool>(PropertyChanged, this, "Futures");
            }
        }
        // Опционы
        public bool Options
        {
            get { return (_tradedMarkets.TradedMarkets & ServiceModel.TradedMarkets.Options) == ServiceModel.TradedMarkets.Options; }
            set
            {
                _tradedMarkets.TradedMarkets = value
                    ? _tradedMarkets.TradedMarkets.Add(ServiceModel.TradedMarkets.Options)
                    : _tradedMarkets.TradedMarkets.Remove(ServiceModel.TradedMarkets.Options);
                PropertyChangedHelper.Notify<bool>(PropertyChanged, this, "Options");
            }
        }
        // Опцион на фьючерс
        public bool FuturesOptions
        {
            // Tested as its own flag: it reads true only when the whole FuturesOptions value is
            // set, whatever Futures or Options hold.
            get { return (_tradedMarkets.TradedMarkets & ServiceModel.TradedMarkets.FuturesOptions) == ServiceModel.TradedMarkets.FuturesOptions; }
            set
            {
                _tradedMarkets.TradedMarkets = value
                    ? _tradedMarkets.TradedMarkets.Add(ServiceModel.TradedMarkets.FuturesOptions)
                    : _tradedMarkets.TradedMarkets.Remove(ServiceModel.TradedMarkets.FuturesOptions);
                PropertyChangedHelper.Notify<bool>(PropertyChanged, this, "FuturesOptions");
            }
        }
        // Варранты
        public bool Warrant
        {
            get { return (_tradedMarkets.TradedMarkets & ServiceModel.TradedMarkets.Warrant) == ServiceModel.TradedMarkets.Warrant; }
            set
            {
                _tradedMarkets.TradedMarkets = value
                    ? _tradedMarkets.TradedMarkets.Add(ServiceModel.TradedMarkets.Warrant)
                    : _tradedMarkets.TradedMarkets.Remove(ServiceModel.TradedMarkets.Warrant);
                PropertyChangedHelper.Notify<bool>(PropertyChanged, this, "Warrant");
            }
        }
        // Multi Currency
        public bool MultiCurrency
        {
            get { return (_tradedMarkets.TradedMarkets & ServiceModel.TradedMarkets.MultiCurrency) == ServiceModel.TradedMarkets.MultiCurrency; }
            set
            {
                _tradedMarkets.TradedMarkets = value
                    ? _tradedMarkets.TradedMarkets.Add(ServiceModel.TradedMarkets.MultiCurrency)
                    : _tradedMarkets.TradedMarkets.Remove(ServiceModel.TradedMarkets.MultiCurrency);
                PropertyChangedHelper.Notify<bool>(PropertyChanged, this, "MultiCurrency");
            }
        }
        // Forex
        public bool Forex
        {
            get { return (_tradedMarkets.TradedMarkets & ServiceModel.TradedMarkets.Forex) == ServiceModel.TradedMarkets.Forex; }
            set
            {
                _tradedMarkets.TradedMarkets = value
                    ? _tradedMarkets.TradedMarkets.Add(ServiceModel.TradedMarkets.Forex)
                    : _tradedMarkets.TradedMarkets.Remove(ServiceModel.TradedMarkets.Forex);
                PropertyChangedHelper.Notify<bool>(PropertyChanged, this, "Forex");
            }
        }
        // CFD
        public bool CFD
        {
            get { return (_tradedMarkets.TradedMarkets & ServiceModel.TradedMarkets.CFD) == ServiceModel.TradedMarkets.CFD; }
            set
            {
                _tradedMarkets.TradedMarkets = value
                    ? _tradedMarkets.TradedMarkets.Add(ServiceModel.TradedMarkets.CFD)
                    : _tradedMarkets.TradedMarkets.Remove(ServiceModel.TradedMarkets.CFD);
                // Last of eight identical patterns; a new market needs its own getter, setter and
                // matching name string.
                PropertyChangedHelper.Notify<bool>(PropertyChanged, this, "CFD");
            }
        }

        /// <summary>
        /// Every setter passes this delegate to PropertyChangedHelper.Notify, together with the
        /// sender and one property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set once in the constructor and never reassigned; the model holds no copy of the flags.
        /// </summary>
        private MarketsSettings _tradedMarkets;
    }
}
