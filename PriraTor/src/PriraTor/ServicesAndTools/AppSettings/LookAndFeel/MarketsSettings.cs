/*
 * Holds the traded-markets choice as a settings entry, with a fixed name, a fixed sort index, and
 * a default value set by field initialisation.
 */
namespace PriraTor.ServicesAndTools.AppSettings.LookAndFeel
{
    using System;
    using System.Security.Permissions;
    using PriraTor.Common.Settings;
    using PriraTor.ServiceModel;

    /// <summary>
    /// A settings entry used for storing the markets traded, such as Futures, Stocks, Options, Currencies
    /// </summary>
    [Serializable]
    public class MarketsSettings : ISettingsEntry, System.Runtime.Serialization.IDeserializationCallback
    {

        #region ISettingsEntry Members

        /// <summary>
        /// Gets the meaningful description of this ISettingsEntry entry.
        /// </summary>
        string ISettingsEntry.Description
        {
            // The description is simply the name.
            get { return this.Name; }
        }

        /// <summary>
        /// Gets the name of this ISettingsEntry entry.
        /// </summary>
        public string Name
        {
            get { return global::UiStrings.aop(); }
        }

        /// <summary>
        /// Gets the index of this ISettingsEntry entry.  The index is used for sorting the settings entries when they are displayed
        /// </summary>
        public int Index
        {
            // A fixed position of 3 in the sorted list of settings entries.
            get { return 3; }
        }

        /// <summary>
        /// Load default values from settings
        /// </summary>
        public void SetDefault()
        {
        }

        #endregion

        /// <summary>
        /// Both SetDefault and this callback are empty, so the only default is the initial value of
        /// _TradedMarkets.
        /// </summary>
        public void OnDeserialization( object sender )
        {
        }

        /// <summary>
        /// The default combines all four markets with bitwise OR, and the setter replaces the whole
        /// combination.
        /// </summary>
        private TradedMarkets _TradedMarkets = TradedMarkets.Stocks | TradedMarkets.Futures | TradedMarkets.Options | TradedMarkets.MultiCurrency;

        /// <summary>
        /// The markets (stocks, futures, etc) traded
        /// </summary>
        public TradedMarkets TradedMarkets
        {
            get { return _TradedMarkets; }
            set { _TradedMarkets = value; }
        }
    }
}
