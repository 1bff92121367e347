/*
 * Holds the general settings entry: profit accounting method, market close time, local and broker
 * time zone ids, logging, filter and import flags, and a nested ProfitCalculationOfNonBaseCurrency
 * entry. The name, index and defaults are implemented explicitly, so callers reach them only
 * through an ISettingsEntry reference. Four properties send their setters through
 * PropertyChangedHelper.ChangeAndNotify with this instance's PropertyChanged delegate; the rest
 * are plain field accessors. The nested profit entry is created when missing in three places: the
 * constructor, OnDeserialization and the lazy getter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using PriraTor.Common;
using PriraTor.Common.Settings;

using StockChartXCommon;
namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class General : ISettingsEntry, IDeserializationCallback, INotifyPropertyChanged
    {
        public enum ProfitCalculationMethod
        {
            Fifo,
            Lifo
        }

        public enum DateTFormat
        {
            Short,
            Long
        }

        public enum TimeTFormat
        {
            Short,
            Long,
            Empty
        }

        public enum ForexPositionSortingMethod
        {
            FX,
            Regular,
        }

        public enum Presets
        {
            Custom,
            All,
            SingleCurrency,
            Stock,
            Forex
        }

        /// <summary>
        /// Creates the nested entry without calling its SetDefault, so a new instance reports
        /// InBaseCurrency for every instrument type until ISettingsEntry.SetDefault runs.
        /// </summary>
        public General()
        {
            _PLCalcOfNonBaseCurrency = new ProfitCalculationOfNonBaseCurrency();
        }
        
        /// <summary>
        /// The constructor, SetDefault and OnDeserialization never set NetworkSettings or
        /// GeneralSettings, so both stay null until a caller assigns them.
        /// </summary>
        private INetworkSettings _InternetSettings;

        /// <summary>
        /// Internet Connection Settings
        /// </summary>
        public INetworkSettings NetworkSettings
        {
            get { return _InternetSettings; }
            set { _InternetSettings = value; }
        }

        private IGeneralSettings _GeneralSettings;
        public IGeneralSettings GeneralSettings
        {
            get { return _GeneralSettings; }
            set { _GeneralSettings = value; }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

       
        private ProfitCalculationMethod _AccountingMethod;
        public ProfitCalculationMethod AccountingMethod
        {
            get { return _AccountingMethod; }
            set { _AccountingMethod = value; }
        }
        
        private bool _AutoGenerateFilterFromTags = true;
        public bool AutoGenerateFiltersFromTags
        {
            get { return _AutoGenerateFilterFromTags; }
            set
            {
                if (this._AutoGenerateFilterFromTags != value)
                {
                    this._AutoGenerateFilterFromTags = value;
                }
            }
        }

        /// <summary>
        /// Time of day measured from midnight; the default is 18:00.
        /// </summary>
        private TimeSpan _MarketCloseTime = new TimeSpan(18, 0, 0);
        public TimeSpan MarketCloseTime
        {
            get { return _MarketCloseTime; }
            set { _MarketCloseTime = value; }
        }



        private bool _DownloadConversionRates = false;
        public bool DownloadConversionRate
        {
            get { return _DownloadConversionRates; }
            set { _DownloadConversionRates = value; }
        }

        private bool _AskForAccountIDDif = true;
        /// <summary>
        /// Gets or sets a value indicating whether [ask for account id difference].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ask for account id difference]; otherwise, <c>false</c>.
        /// </value>
        public bool AskForAccountIDDif
        {
            get { return _AskForAccountIDDif; }
            set { _AskForAccountIDDif = value; }
        }

        /// <summary>
        /// The name string passed to ChangeAndNotify in each of these setters has to be kept equal
        /// to the property name when a property is renamed.
        /// </summary>
        private bool _TimeZoneOffsetEnabled;
        public bool TimeZoneOffsetEnabled
        {
            get { return _TimeZoneOffsetEnabled; }
            set { PropertyChangedHelper.ChangeAndNotify(this.PropertyChanged, ref this._TimeZoneOffsetEnabled, value, () => TimeZoneOffsetEnabled); }
        }

        /// <summary>
        /// Both time zone ids default to the machine's local zone id, read when the instance is
        /// created, so a fresh instance treats local and broker time as the same zone.
        /// </summary>
        private string _LocalTimeZoneId = TimeZoneInfo.Local.Id;
        public string LocalTimeZoneId
        {
            get { return _LocalTimeZoneId; }
            set { PropertyChangedHelper.ChangeAndNotify(this.PropertyChanged, ref this._LocalTimeZoneId, value, () => LocalTimeZoneId); }
        }

        private string _BrokersTimeZoneId = TimeZoneInfo.Local.Id;
        public string BrokersTimeZoneId
        {
            get { return _BrokersTimeZoneId; }
            set { PropertyChangedHelper.ChangeAndNotify(this.PropertyChanged, ref this._BrokersTimeZoneId, value, () => BrokersTimeZoneId); }
        }

        private bool _VerboseLog;
        public bool VerboseLog
        {
            get { return _VerboseLog; }
            set { PropertyChangedHelper.ChangeAndNotify(this.PropertyChanged, ref this._VerboseLog, value, () => VerboseLog); }
        }

        /// <summary>
        /// Stores nothing itself: reads and writes go to GeneralSettings, so using this property
        /// while GeneralSettings is null throws NullReferenceException.
        /// </summary>
        public bool ShowSpecialImportModules
        {
            get { return GeneralSettings.ShowSpecialImportModules; }
            set { GeneralSettings.ShowSpecialImportModules = value; }
        }

        #region ISettingsEntry Members

        /// <summary>
        /// Returns the same text as Name, reached through the interface cast because Name is
        /// implemented explicitly.
        /// </summary>
        string ISettingsEntry.Description
        {
            get { return (this as ISettingsEntry).Name; }
        }

        string ISettingsEntry.Name
        {
            get { return Res.SettingsNameGeneral; }
        }

        /// <summary>
        /// Writes fields directly, so no PropertyChanged notification is raised. MarketCloseTime,
        /// TimeZoneOffsetEnabled and VerboseLog keep their current values, and both time zone ids
        /// are reset to the current local zone.
        /// </summary>
        void ISettingsEntry.SetDefault()
        {
            _AccountingMethod = ProfitCalculationMethod.Fifo;
            
            _DownloadConversionRates = false;
            _AskForAccountIDDif = true;
            _LocalTimeZoneId = TimeZoneInfo.Local.Id;
            _BrokersTimeZoneId = TimeZoneInfo.Local.Id;
            _AutoGenerateFilterFromTags = true;

            (_PLCalcOfNonBaseCurrency as ISettingsEntry).SetDefault();
        }

        int ISettingsEntry.Index
        {
            get { return 0; }
        }

        #endregion

        #region IDeserializationCallback Members

        /// <summary>
        /// Recreates only the nested profit entry when the serialized data lacked it.
        /// </summary>
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            if (_PLCalcOfNonBaseCurrency == null)
                _PLCalcOfNonBaseCurrency = new ProfitCalculationOfNonBaseCurrency();
        }

        #endregion

        private ProfitCalculationOfNonBaseCurrency _PLCalcOfNonBaseCurrency;
        /// <summary>
        /// Read-only. The getter creates the nested entry on demand, so callers always get a
        /// non-null object, and the same one on every call.
        /// </summary>
        public ProfitCalculationOfNonBaseCurrency PLCalcOfNonBasecurrency
        {
            get
            {
                if (_PLCalcOfNonBaseCurrency == null) _PLCalcOfNonBaseCurrency = new ProfitCalculationOfNonBaseCurrency();
                return _PLCalcOfNonBaseCurrency;
            }
        }

        /// <summary>
        /// Kept out of binary serialization, where field initializers do not run, and
        /// OnDeserialization does not recreate it.
        /// </summary>
        [NonSerialized]
        private Dictionary<DateTime, TimeSpan> _BrokersTimeOffsets = new Dictionary<DateTime, TimeSpan>();
    }
}
