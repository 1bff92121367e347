using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;

using PriraTor.Common.Settings;
using PriraTor.Properties;

namespace PriraTor.Configuration.AppSettings
{
    /// <summary>
    /// Trading diary application Look & Feel settings.
    /// </summary>
    [Serializable]
    public class LookAndFeelSettings : ISettingsEntry, System.Runtime.Serialization.IDeserializationCallback, System.ComponentModel.INotifyPropertyChanged, PriraTor.Configuration.AppSettings.IPriceFormatSettings
    {
        #region Properties (40)
        /// <summary>
        /// Selection grid background color.
        /// </summary>
        public Color SelectionGridColor { get { return this._SelectionGridColor; } set { this._SelectionGridColor = value; } }
        private Color _SelectionGridColor;
        /// <summary>
        /// Profit color.
        /// </summary>
        public Color ProfitColor { get { return this._ProfitColor; } set { this._ProfitColor = value; } }
        private Color _ProfitColor;
        /// <summary>
        /// Loss color.
        /// </summary>
        public Color LossColor { get { return this._LossColor; } set { this._LossColor = value; } }
        private Color _LossColor;

        /// <summary>
        /// Date format.
        /// </summary>
        public DateTFormat DateFormat { get { return this._DateFormat; } set { this._DateFormat = value; } }

        private DateTFormat _DateFormat;

        /// <summary>
        /// Time format.
        /// </summary>
        public TimeTFormat TimeFormat { get { return this._TimeFormat; } set { this._TimeFormat = value; } }

        private TimeTFormat _TimeFormat;
        /// <summary>
        /// Precision.
        /// </summary>
        public int Precision { get { return this._Precision; } set { this._Precision = value; } }
        private int _Precision;
        /// <summary>
        /// Displayed look & feel preset.
        /// </summary>
        public Presets Preset { get { return this._Preset; } set { this._Preset = value; } }
        private Presets _Preset;
        /// <summary>
        /// Gets or sets a value indicating whether [manual modification disabled].
        /// </summary>
        /// <value><c>true</c> if [manual modification disabled]; otherwise, <c>false</c>.</value>
        public bool ManualModificationDisabled
        {
            get
            {
                return _ManualModificationDisabled;
            }
            set
            {
                // Setting the same value leaves the field unchanged, and no change notification is
                // raised for this property.
                if (this._ManualModificationDisabled != value)
            {
                    this._ManualModificationDisabled = value;
                }
            }
        }
        private bool _ManualModificationDisabled;
        /// <summary>
        /// Invalid trading row color.
        /// </summary>
        public Color InvalidRowColor { get { return this._InvalidRowColor; } set { this._InvalidRowColor = value; } }
        private Color _InvalidRowColor;

        /// <summary>
        /// Gets or sets the color of the hidden positions.
        /// </summary>
        /// <value>The color of the hidden positions.</value>
        public Color HiddenTradeColor { get { return this._HiddenTradeColor; } set { this._HiddenTradeColor = value; } }
        private Color _HiddenTradeColor;

        /// <summary>
        /// Should the shares count be abbreviated.
        /// </summary>
        public bool AbbreviateShares { get => this._AbbreviateShares; set => this._AbbreviateShares = value; }
        private bool _AbbreviateShares;

        /// <summary>
        /// Should currencies be formatted with the same culture.
        /// </summary>
        public bool FormatCurrenciesWithTheSameCulture
        {
            get => this._FormatCurrenciesWithTheSameCulture;
            // Unlike the colour and format properties, this setter notifies listeners. Interface
            // bindings therefore refresh when it changes.
            set
            {
                this._FormatCurrenciesWithTheSameCulture = value;
                this.OnPropertyChanged("FormatCurrenciesWithTheSameCulture");
            }
        }
        private bool _FormatCurrenciesWithTheSameCulture;

        /// <summary>
        /// Format culture has been changed.
        /// </summary>
        public bool UseSpecificCulture
        {
            get => this._UseSpecificCulture;
            set
            {
                this._UseSpecificCulture = value;
                this.OnPropertyChanged(nameof(UseSpecificCulture));
            }
        }
        private bool _UseSpecificCulture;

        /// <summary>
        /// Current display culture.
        /// </summary>
        [TypeConverter(typeof(CultureTypeConverter))]
        public CultureInfo FormatCulture
        {
            get { return this._FormatCulture; }
            // A null value is allowed and stands for the base culture. Consumers need to handle a
            // null FormatCulture.
            set
            {
                this._FormatCulture = value;
                this.OnPropertyChanged(nameof(FormatCulture));
            }
        }
        private CultureInfo _FormatCulture;

        /// <summary>
        /// Gets or sets the fraction digits.
        /// </summary>
        /// <value>The fraction digits.</value>
        public int FractionDigits
        {
            get => this._FractionDigits;
            // No range check is applied here, so any int value is stored and announced to
            // listeners.
            set
            {
                this._FractionDigits = value;
                this.OnPropertyChanged(nameof(FractionDigits));
            }
        }
        /// <summary>
        /// The field initialiser and SetDefault both use 4 fraction digits.
        /// </summary>
        private int _FractionDigits = 4;

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        public float FontSize { get => Settings.Default.FontSize; set { if (Settings.Default.FontSize != value) { Settings.Default.FontSize = value; Settings.Default.Save(); } } }

        /// <summary>
        /// Gets or sets a value indicating whether DirectX rendering is used.
        /// </summary>
        /// <value><c>true</c> if DirectX rendering is used; otherwise, <c>false</c>.</value>
        public bool DirectXRendering
        {
            get => Settings.Default.DirectXRendering;
            set
            {
                // The comparison avoids writing the Settings store when the value is unchanged.
                if (Settings.Default.DirectXRendering != value)
                {
                    Settings.Default.DirectXRendering = value;
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Should the fraction digits count be fixed.
        /// </summary>
        public bool FixedFraction { get => this._FixedFractions; set { this._FixedFractions = value; this.OnPropertyChanged("FixedFraction"); this.OnPropertyChanged("NotFixedFraction"); } }

        private bool _FixedFractions;

        /// <summary>
        /// Is the fraction digits count not fixed.
        /// </summary>
        public bool NotFixedFraction => !this.FixedFraction;

        #endregion Properties

        
        #region Interface Requirements
        #region ISettingsEntry
        /// <summary>
        /// The description reuses the localized entry name.
        /// </summary>
        string ISettingsEntry.Description { get { return ((ISettingsEntry)this).Name; } }

        /// <summary>
        /// The name is read from string resources on every access, so it follows the current
        /// interface language.
        /// </summary>
        string ISettingsEntry.Name { get { return global::StringResources.GetSsLookandFeel(); } }

        /// <summary>
        /// Restores the defaults for the fields this class stores directly. FontSize and
        /// DirectXRendering live in the application Settings store and are not reset here. The
        /// nested tray, chart, grid and markets settings are also left unchanged.
        /// </summary>
        void ISettingsEntry.SetDefault()
        {
            this.ProfitColor = Color.Blue;
            this.LossColor = Color.Red;
            this.InvalidRowColor = Color.Pink;
            this.HiddenTradeColor = Color.Orange;
            this.Precision = 5;
            // Precision defaults to 5 while fraction digits default to 4; the two are set
            // independently.
            this.FractionDigits = 4;
            // A very light blue is used as the default selection background.
            this.SelectionGridColor = Color.FromArgb(232, 232, 255);
            // The Custom preset is the default, meaning no predefined preset is applied.
            this.Preset = Presets.Custom;
            // Short formats are used for both the date and the time by default.
            this.DateFormat = DateTFormat.Short;
            this.TimeFormat = TimeTFormat.Short;
            // A null culture means no specific format culture is chosen; the converter shows it as
            // the base culture entry. UseSpecificCulture is reset to false alongside it.
            this.FormatCulture = null;
            // Share counts are shown in full by default.
            this.AbbreviateShares = false;
            this.UseSpecificCulture = false;
            // This setter and the culture setters raise PropertyChanged, so handlers that are
            // already attached see these resets.
            this.FormatCurrenciesWithTheSameCulture = true;
        }

        /// <summary>
        /// This is the fixed position of this entry among the settings entries.
        /// </summary>
        int ISettingsEntry.Index { get { return 1; } }
        #endregion ISettingsEntry
        #endregion Interface Requirements

        #region Nested Types (3)

        /// <summary>
        /// Date format enum.
        /// </summary>
        public enum DateTFormat
        {
            /// <summary>
            /// Short.
            /// </summary>
            Short,
            /// <summary>
            /// Long.
            /// </summary>
            Long
        }

        /// <summary>
        /// Time format enum.
        /// </summary>
        public enum TimeTFormat
        {
            /// <summary>
            /// Short.
            /// </summary>
            Short,
            /// <summary>
            /// Long.
            /// </summary>
            Long,
            /// <summary>
            /// Empty.
            /// </summary>
            Empty
        }

        /// <summary>
        /// Look & Feel presets enum.
        /// </summary>
        public enum Presets
        {
            /// <summary>
            /// Custom defined preset.
            /// </summary>
            Custom,
            /// <summary>
            /// Multitrade presets.
            /// </summary>
            All,
            /// <summary>
            /// Currency based instruments presets.
            /// </summary>
            SingleCurrency,
            /// <summary>
            /// Stock based instruments presets.
            /// </summary>
            Stock,
            /// <summary>
            /// Forex (currency pairs) based instruments presets.
            /// </summary>
            Forex
        }

        #endregion Nested Types

        #region Events

        /// <summary>
        /// The event is marked NonSerialized so that subscribers, typically interface controls, are
        /// not written into the serialized settings. After deserialization the event starts with no
        /// handlers.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            // The check skips the notification when no handler is attached, which is always the
            // case right after deserialization.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion Events
                
        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="LookAndFeelSettings"/> class.
        /// </summary>
        public LookAndFeelSettings()
        {
            // The nested settings objects are created up front. Only the grid column and markets
            // getters apply SetDefault, and they do so only when the field is null.
            this._STraySettings = new SystemTraySettings();
            this._StockChartSettings = new StockChartSettings();
            this._GridColumnFormatSettings = new GridColumnFormatSettings();
            this._Markets = new PriraTor.ServicesAndTools.AppSettings.LookAndFeel.MarketsSettings();
        }

        #endregion Construction

        #region Properties (3)

        /// <summary>
        /// This field is never serialized, so it is always null after deserialization. The getter
        /// below recreates it on first access with default construction.
        /// </summary>
        [NonSerialized]
        SystemTraySettings _STraySettings;

        /// <summary>
        /// Gets the system tray settings.
        /// </summary>
        /// <returns></returns>
        public SystemTraySettings STraySettings
        {
            get
            {
                // This lazy creation covers the deserialization case, where the NonSerialized
                // field comes back null.
                if (_STraySettings == null)
                {
                    _STraySettings = new SystemTraySettings();
                }

                return _STraySettings;
            }
        }

        private StockChartSettings _StockChartSettings;

        /// <summary>
        /// Gets the stock chart settings.
        /// </summary>
        public StockChartSettings StockChartSettings
        {
            get
            {
                // This duplicates the null check in OnDeserialization, so the stock chart settings
                // are never returned as null.
                if (this._StockChartSettings == null)
                {
                    this._StockChartSettings = new StockChartSettings();
                }
                return this._StockChartSettings;
            }
        }

        GridColumnFormatSettings _GridColumnFormatSettings;

        public GridColumnFormatSettings GridColumnFormatSettings
        {
            get
            {
                // This path is taken when a deserialized instance has no grid settings stored.
                // Unlike the constructor, it applies SetDefault, so the lazily created instance
                // starts from defaults.
                if (this._GridColumnFormatSettings == null)
                {
                    this._GridColumnFormatSettings = new GridColumnFormatSettings();
                    this._GridColumnFormatSettings.SetDefault();
                }

                return this._GridColumnFormatSettings;
            }
        }

        private PriraTor.ServicesAndTools.AppSettings.LookAndFeel.MarketsSettings _Markets;

        /// <summary>
        /// Gets the markets.
        /// </summary>
        public PriraTor.ServicesAndTools.AppSettings.LookAndFeel.MarketsSettings Markets
        {
            get
            {
                // As with the grid settings, a missing markets instance is created and given its
                // defaults on first read. An instance built by the constructor does not go through
                // SetDefault here.
                if (this._Markets == null)
                {
                    this._Markets = new PriraTor.ServicesAndTools.AppSettings.LookAndFeel.MarketsSettings();
                    this._Markets.SetDefault();
                }

                return this._Markets;
            }
        }
        #endregion Properties

        #region Methods (1)
        #region Implementation of IDeserializationCallback
        /// <summary>
        /// This runs once the whole serialized object graph has been restored. Only the stock chart
        /// settings are recreated here. The tray, grid column and markets settings are instead
        /// filled in lazily by their getters.
        /// </summary>
        void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization(object sender)
        {
            if (_StockChartSettings == null)
            {
                _StockChartSettings = new StockChartSettings();
            }
        }
        #endregion Implementation of IDeserializationCallback

        #endregion Methods

        #region Nested Types (1)
        /// <summary>
        /// Culture converter class.
        /// </summary>
        public sealed class CultureTypeConverter : TypeConverter
        {
            /// <summary>
            /// Returning true makes the property editor show the cultures as a drop-down list.
            /// </summary>
            public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
            {
                return true;
            }

            /// <summary>
            /// Returns a collection of standard values valid for the data type.
            /// </summary>
            /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that specifies the context of the data type to check.</param>
            /// <returns>
            /// A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection" /> that holds a standard set of valid values.
            /// </returns>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // The base culture label comes first, followed by every specific culture, such as
                // "English (United States)". Neutral cultures are not offered.
                List<string> List = new List<string>();
                List.Add(global::StringResources.GetSeBaseCulture());

                // The same GetCultures query is used here and in ConvertFrom, so the listed names
                // and the lookup stay consistent.
                var Cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
                foreach (var Culture in Cultures)
                {
                    List.Add(Culture.DisplayName);
                }

                // The collection holds display strings, not CultureInfo objects. ConvertFrom turns
                // the chosen string back into a culture.
                return new StandardValuesCollection(List);
            }

            /// <summary>
            /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
            /// </summary>
            /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides the context information. </param>
            /// <param name="sourceType">A <see cref="T:System.Type" /> that represents the type you wish to convert from.</param>
            /// <returns>
            /// true if this converter can perform the conversion; otherwise, false.
            /// </returns>
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // String input from the editor is accepted. Any other source type is passed on to
                // the base converter.
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// Converts the given object to the type of this converter, using the specified context and culture information.
            /// </summary>
            /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides the context information. </param>
            /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo" /> to use as the current culture.</param>
            /// <param name="value">The <see cref="T:System.Object" /> to convert.</param>
            /// <returns>An <see cref="T:System.Object" /> that represents the converted value.</returns>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                // The exact type is checked rather than using "is". Only plain strings reach the
                // lookup below.
                if (value != null && value.GetType() == typeof(string))
                {
                    string displayName = (string)value;
                    // The base culture entry is the first item offered by GetStandardValues.
                    // Choosing it maps back to a null FormatCulture, the same value SetDefault
                    // assigns.
                    if (displayName == global::StringResources.GetSeBaseCulture())
                    {
                        return null;
                    }

                    // Matching is by DisplayName, which depends on the language of the running
                    // framework. A name saved under one interface language may not match under
                    // another, and then the result is null.
                    CultureInfo[] Cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
                    foreach (var Culture in Cultures)
                    {
                        if (Culture.DisplayName == displayName)
                        {
                            return Culture;
                        }
                    }

                    // An unrecognised display name yields null, which is the same result as
                    // picking the base culture entry.
                    return null;
                }

                return base.ConvertFrom(context, culture, value);
            }

            /// <summary>
            /// Returns whether this converter can convert the object to the specified type, using the specified context.
            /// </summary>
            /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides the context information. </param>
            /// <param name="destinationType">A <see cref="T:System.Type" /> that represents the type you wish to convert to.</param>
            /// <returns>
            /// true if this converter can perform the conversion; otherwise, false.
            /// </returns>
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                // Only CultureInfo is accepted as an extra destination type. Other types,
                // including string, are decided by the base converter.
                if (destinationType == typeof(CultureInfo))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }

            /// <summary>
            /// Converts the given value object to the specified type, using the specified context and culture information.
            /// </summary>
            /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides the context information. </param>
            /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo" />. If null is passed, the current culture is assumed.</param>
            /// <param name="value">The <see cref="T:System.Object" /> to convert.</param>
            /// <param name="destinationType">The <see cref="T:System.Type" /> to convert the <paramref name="value" /> parameter to.</param>
            /// <returns>An <see cref="T:System.Object" /> that represents the converted value.</returns>
            /// <exception cref="T:System.ArgumentNullException">The <paramref name="destinationType" /> parameter is null.</exception>
            /// <exception cref="T:System.NotSupportedException">The conversion cannot be performed.</exception>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                CultureInfo cultureInfo;
                // A null culture is shown as the base culture entry, so ConvertTo and ConvertFrom
                // round-trip the null value.
                if (value == null)
                {
                    return global::StringResources.GetSeBaseCulture();
                }

                var C = value as CultureInfo;
                // Any CultureInfo is rendered by its DisplayName. This matches the strings listed
                // in GetStandardValues, so the editor can select the current value.
                if ((cultureInfo = C) != null)
                {
                    return cultureInfo.DisplayName;
                }

                // Values that are neither null nor a CultureInfo are passed to the base converter.
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        #endregion Nested Types
    }
}
