/*
 * Holds how much price history is loaded: two integer settings, one for positions and one for
 * benchmarks and the watchlist, plus a nested IntradaySettings entry with bar size, backfill days
 * and filters for intraday data. Both classes implement ISettingsEntry with public members, so
 * they can be used without an interface cast. The nested entry is null after construction and is
 * created only by SetDefault or by OnDeserialization, so Intraday can be null until one of those
 * runs.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using AS = PriraTor.Common.Settings;
using PriraTor.Common;

using PriraTor.Common.Settings;
namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class HistoricalDataSettings : AS.ISettingsEntry, IDeserializationCallback
    {
        private int _Positions = 1;
        private int _BenchmarksAndWatchlist = 2;

        private IntradaySettings _IntradaySettings;
        
        public HistoricalDataSettings()
        {
        }

        public int Positions
        {
            get { return _Positions; }
            set { _Positions = value; }
        }

        public int BenchmarksAndWatchlist
        {
            get { return _BenchmarksAndWatchlist; }
            set { _BenchmarksAndWatchlist = value; }
        }
        
        public IntradaySettings Intraday
        {
            get { return _IntradaySettings; }
            set { _IntradaySettings = value; }
        }

        #region AS.ISettingsEntry Members

        public string Description
        {
            get { return (this as AS.ISettingsEntry).Name; }
        }

        public string Name
        {
            get { return Res.SettingsNameHistoricalData; }
        }

        public Object SettingsDataSource
        {
            get { return null; }
        }

        /// <summary>
        /// Builds a new IntradaySettings and applies its SetDefault, giving Minute_5 as
        /// OnDeserialization does.
        /// </summary>
        public void SetDefault()
        {
            _BenchmarksAndWatchlist = 2;
            _Positions = 1;
            _IntradaySettings = new IntradaySettings();
            _IntradaySettings.SetDefault();
        }

        public int Index
        {
            get { return 6; }
        }

        #endregion

        /// <summary>
        /// Runs after deserialization. When the stored data carried no intraday entry, one is
        /// created and set to its defaults.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            if (_IntradaySettings == null)
            {
                _IntradaySettings = new IntradaySettings();
                _IntradaySettings.SetDefault();
            }
        }
    }

    [Serializable]
    public class IntradaySettings : AS.ISettingsEntry, IDeserializationCallback
    {
        /// <summary>
        /// The field initializers use BarSize.Hour while SetDefault uses BarSize.Minute_5, so the
        /// bar size depends on which path created the object. The other three values agree on both
        /// paths.
        /// </summary>
        private BarSize _BarSize = BarSize.Hour;
        private uint _IntradayBackfillDays = 30;
        private bool _ForPositionsOnly = true;
        private bool _TradingHoursOnly = true;

        public IntradaySettings()
        {
        }

        public BarSize BarSize
        {
            get { return _BarSize; }
            set { _BarSize = value; }
        }

        /// <summary>
        /// Unsigned, so the backfill day count can never be negative.
        /// </summary>
        public uint IntradayBackfillDays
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

        public string Description
        {
            get
            {
                return (this as AS.ISettingsEntry).Name;
            }
        }
        public string Name
        {
            get
            {
                return Res.SettingsNameIntradayData;
            }
        }

        public Object SettingsDataSource
        {
            get { return null; }
        }

        public void SetDefault()
        {
            _BarSize = BarSize.Minute_5;
            _IntradayBackfillDays = 30;
            _ForPositionsOnly = true;
            _TradingHoursOnly = true;
        }

        public int Index
        {
            get { return 0; }
        }

        public void OnDeserialization(object sender)
        {
        }
    }
}
