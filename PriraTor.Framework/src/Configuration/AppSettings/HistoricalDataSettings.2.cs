/*
 * Holds how many units of historical data to keep for positions and for benchmarks and watchlists,
 * plus a nested IntradaySettings object. The constructor leaves the intraday object null; it is
 * filled in either by SetDefault or by OnDeserialization when stored data lacks it, so callers of
 * Intraday may see null on a freshly constructed instance.
 */
using System;
using System.Linq;
using PriraTor.Database.DataModel;
using PriraTor.Common.Settings;
using PriraTor.Common;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class HistoricalDataSettings : ISettingsEntry, System.Runtime.Serialization.IDeserializationCallback
    {
        //================================================================
        // Mark: Fields
        //================================================================
        private IntradaySettings _IntradaySettings;
        
        /// <summary>
        /// Default 1 for positions and 2 for benchmarks and watchlists; SetDefault restores the
        /// same pair.
        /// </summary>
        private int _Positions = 1;

        private int _BenchmarksAndWatchlist = 2;
        public HistoricalDataSettings()
        {
        }

        public int Positions { get { return _Positions; } set { _Positions = value; } }

        public int BenchmarksAndWatchlist { get { return _BenchmarksAndWatchlist; } set { _BenchmarksAndWatchlist = value; } }
        public IntradaySettings Intraday
        {
            get { return _IntradaySettings; }
            set { _IntradaySettings = value; }
        }
        //================================================================
        // Mark: ISettingsEntry implementation
        //================================================================
        public string Description => ((ISettingsEntry)this).Name;

        public string Name
        {
            get { return I18NStrings.HistoricalData; }
        }

        public object SettingsDataSource
        {
            get { return null; }
        }

        public void SetDefault()
        {
            // call SetDefault in order to reset settings when clicking "Reset to Defaults"
            _BenchmarksAndWatchlist = 2;
            _Positions = 1;

            // Replaces the existing intraday object rather than resetting it, so any reference
            // held elsewhere keeps the old values.
            _IntradaySettings = new IntradaySettings();
        }

        /// <summary>
        /// Position 6 in the settings list.
        /// </summary>
        public int Index => 6;

        public void OnDeserialization(object sender)
        {
            // create a new object, in case the preferences file is from a older version
            if (_IntradaySettings == null)
            {
                _IntradaySettings = new IntradaySettings();
                // The new object's field initializers already hold the same values that SetDefault
                // writes.
                _IntradaySettings.SetDefault();
            }
        }
    }
}
