/*
 * Holds the intraday download options: bar size, how many days to backfill, and whether to limit
 * intraday data to positions and to trading hours. It is serializable and nested inside
 * HistoricalDataSettings; SetDefault writes back the same values as the field initializers,
 * five-minute bars, 30 days and both limits on.
 */
using System;
using PriraTor.Common.Settings;
using PriraTor.Common;


namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class IntradaySettings : ISettingsEntry, System.Runtime.Serialization.IDeserializationCallback
    {
        //================================================================
        // Mark: Fields
        //================================================================
        private BarSize _BarSize = BarSize._5_M;
        /// <summary>
        /// An unsigned count, so a negative number of backfill days cannot be stored.
        /// </summary>
        private UInt32 _IntradayBackfillDays = 30;

        private bool _ForPositionsOnly=true;
        private bool _TradingHoursOnly=true;

        public IntradaySettings()
        {
        }
        public BarSize BarSize
        {
            get { return _BarSize; }
            set { _BarSize = value; }
        }

        public UInt32 IntradayBackfillDays
        {
            get { return _IntradayBackfillDays; }
            set { _IntradayBackfillDays = value; }
        }

        public bool ForPositionsOnly
        {
            get { return _ForPositionsOnly; }
            set { _ForPositionsOnly = value; }
        }

        public bool TradingHoursOnly
        {
            get { return _TradingHoursOnly; }
            set { _TradingHoursOnly = value; }
        }

        public string Description => ((ISettingsEntry)this).Name;

        public string Name
        {
            get { return I18NStrings.Intraday; }
        }

        public object SettingsDataSource
        {
            get { return null; }
        }

        public void SetDefault()
        {
            // call SetDefault in order to reset settings when clicking "Reset to Defaults"
            _BarSize = BarSize._5_M;
            _IntradayBackfillDays = 30;
            _ForPositionsOnly = true;
            _TradingHoursOnly = true;
        }
        /// <summary>
        /// Position 0 in the settings list.
        /// </summary>
        public int Index => 0;

        /// <summary>
        /// All fields are value types, so there is no null reference to repair after
        /// deserialization.
        /// </summary>
        public void OnDeserialization(object sender)
        {
        }

    }
}
