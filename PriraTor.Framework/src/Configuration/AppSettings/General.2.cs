/*
 * Holds the general application preferences: profit calculation method, market close time, time
 * zone choices, logging and a few import and filter switches. The class is serializable and takes
 * part in the settings list through ISettingsEntry, which supplies its display name, its position
 * and a reset to defaults that also resets the nested non-base-currency calculation settings. Only
 * the time zone and verbose-log setters raise PropertyChanged; the other setters store the value
 * silently. After deserialization the nested calculation object is recreated if the stored data
 * left it null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using PriraTor.Common.Settings;

using PriraTor.Common;


namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class General : ISettingsEntry, IDeserializationCallback, INotifyPropertyChanged
    {
        //================================================================
        // Mark: Fields
        //================================================================
        private INetworkSettings _NetworkSettings;
        /// <summary>
        /// Not created here; GeneralSettings must be assigned from outside before
        /// ShowSpecialImportModules is used.
        /// </summary>
        private IGeneralSettings _GeneralSettings;

        /// <summary>
        /// Created in the constructor without calling its SetDefault, so its five methods start at
        /// the enum's first member, InBaseCurrency, until a reset runs.
        /// </summary>
        ProfitCalculationOfNonBaseCurrency _PLCalcOfNonBaseCurrency;

        ProfitCalculationMethod _AccountingMethod;
        
        private bool _AutoGenerateFilterFromTags=true;

        /// <summary>
        /// Default close time is 18:00, stored as a time of day rather than a date.
        /// </summary>
        private TimeSpan _MarketCloseTime=new TimeSpan(18, 0, 0);

        private bool _DownloadConversionRates;

        private bool _AskForAccountIDDif=true;
        private bool _TimeZoneOffsetEnabled = false;
        /// <summary>
        /// Both time zone ids default to the zone of the machine at the moment the object is
        /// constructed, so the two start equal.
        /// </summary>
        private string _LocalTimeZoneId= TimeZoneInfo.Local.Id;
        private string _BrokersTimeZoneId = TimeZoneInfo.Local.Id;

        /// <summary>
        /// Excluded from serialization, so its entries are never written with the preferences.
        /// </summary>
        [NonSerialized]
        private Dictionary<DateTime, TimeSpan> _TimeZoneDSTOffsetDictionary = new Dictionary<DateTime, TimeSpan>();

        //----------------------------------------------------------------
        private bool _VerboseLog;

        
        //================================================================
        // Mark: Constructors and Destructor
        //================================================================
        public General()
        {
            _PLCalcOfNonBaseCurrency = new ProfitCalculationOfNonBaseCurrency();

        }
        //================================================================
        // Mark: Properties
        //================================================================
        public INetworkSettings NetworkSettings
        {
            get { return _NetworkSettings; }
            set { _NetworkSettings = value; }
        }

        public IGeneralSettings GeneralSettings
        {
            get { return _GeneralSettings; }
            set { _GeneralSettings = value; }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public ProfitCalculationMethod AccountingMethod
        {
            get { return _AccountingMethod; }
            set { _AccountingMethod = value; }
        }

        public bool AutoGenerateFiltersFromTags
        {
            get { return _AutoGenerateFilterFromTags; }
            set
            {
                // The guard only skips a redundant write; no change notification is raised here.
                if(_AutoGenerateFilterFromTags != value )
                {
                    _AutoGenerateFilterFromTags = value;
                }
            }

        }

        public TimeSpan MarketCloseTime
        {
            get { return _MarketCloseTime; }
            set { _MarketCloseTime = value; }
        }



        public bool DownloadConversionRate
        {
            get { return _DownloadConversionRates; }
            set { _DownloadConversionRates = value; }
        }

        public bool AskForAccountIDDif
        {
            get { return _AskForAccountIDDif; }
            set { _AskForAccountIDDif = value; }
        }

        public bool TimeZoneOffsetEnabled
        {
            get { return _TimeZoneOffsetEnabled; }
            set
            {
                // The handler is read once into a local so the helper works on one snapshot of the
                // subscribers, even if one is removed during the call.
                PropertyChangedEventHandler localPropertyChanged = PropertyChanged;
                PropertyChangedHelper.ChangeAndNotify(localPropertyChanged, ref _TimeZoneOffsetEnabled, value, this, nameof(TimeZoneOffsetEnabled));
            }
        }

        public string LocalTimeZoneId
        {
            get { return _LocalTimeZoneId; }
            set
            {
                PropertyChangedEventHandler localPropertyChanged = PropertyChanged;
                PropertyChangedHelper.ChangeAndNotify(localPropertyChanged, ref _LocalTimeZoneId, value, this, nameof(LocalTimeZoneId));
            }
        }

        public string BrokersTimeZoneId
        {
            get { return _BrokersTimeZoneId; }
            set
            {
                PropertyChangedEventHandler localPropertyChanged = PropertyChanged;
                PropertyChangedHelper.ChangeAndNotify(localPropertyChanged, ref _BrokersTimeZoneId, value, this, nameof(BrokersTimeZoneId));
            }
        }

        public bool VerboseLog
        {
            get => _VerboseLog;
            set
            {
                PropertyChangedEventHandler localPropertyChanged = PropertyChanged;
                PropertyChangedHelper.ChangeAndNotify(localPropertyChanged, ref _VerboseLog, value, this, nameof(VerboseLog));
            }
        }

        public bool ShowSpecialImportModules
        {
            // Forwards to the GeneralSettings object; if that was never assigned, both get and set
            // throw a NullReferenceException.
            get => _GeneralSettings.ShowSpecialImportModules;
            set => _GeneralSettings.ShowSpecialImportModules = value;
        }

        //================================================================
        // Mark: Methods
        //================================================================
        string ISettingsEntry.Description => ((ISettingsEntry)this).Name;

        string ISettingsEntry.Name => I18NStrings.General;

        /// <summary>
        /// Fields are written directly, so no PropertyChanged is raised by a reset.
        /// MarketCloseTime, TimeZoneOffsetEnabled and VerboseLog are not touched and keep their
        /// current values.
        /// </summary>
        void ISettingsEntry.SetDefault()
        {
            // call SetDefault in order to reset settings when clicking "Reset to Defaults"

            _AccountingMethod = ProfitCalculationMethod.Fifo;
            _DownloadConversionRates = false;
           
            _AskForAccountIDDif = true;
            _LocalTimeZoneId = TimeZoneInfo.Local.Id;
            _BrokersTimeZoneId= TimeZoneInfo.Local.Id;

            _AutoGenerateFilterFromTags = true;

            ((ISettingsEntry)_PLCalcOfNonBaseCurrency).SetDefault();    // call SetDefault of its child object
        }

        /// <summary>
        /// Position 0 in the settings list.
        /// </summary>
        int ISettingsEntry.Index => 0;

        //================================================================
        // Mark: Event Handlers
        //================================================================
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            // create a new object, in case the preferences file is from a older version
            if (_PLCalcOfNonBaseCurrency == null)
            {
                _PLCalcOfNonBaseCurrency = new ProfitCalculationOfNonBaseCurrency();
            }
        }
        //================================================================
        // Mark: Public Enums
        //================================================================
        public enum DateTFormat { Short, Long };
        public enum Presets { Custom, All, SingleCurrency, Stock, Forex }
        public enum ProfitCalculationMethod { Fifo, Lifo }
        public enum TimeTFormat { Short, Long, Empty };

        /// <summary>
        /// Lazy creation here covers an instance whose field is still null, so callers never
        /// receive null from this getter.
        /// </summary>
        public ProfitCalculationOfNonBaseCurrency PLCalcOfNonBasecurrency
        {
            get
            {
                if (_PLCalcOfNonBaseCurrency == null)
                {
                    _PLCalcOfNonBaseCurrency = new ProfitCalculationOfNonBaseCurrency();
                }
                return _PLCalcOfNonBaseCurrency;
            }
        }
        public enum ForexPositionSortingMethod { FX, Regular }
    }

}
