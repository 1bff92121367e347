/*
 * Stores the journal's display settings as one serializable entry: row colours, date and time
 * formats, price precision, fraction handling and the formatting culture, plus nested tray, chart,
 * grid column and market settings. Views bind through INotifyPropertyChanged, but only the
 * fraction and culture setters raise change events, and the other setters just store the value.
 * Font size and rendering mode live in the application's user settings rather than in fields here,
 * so they are written to disk at once and never travel with the serialized entry. The nested
 * CultureInfoTypeConverter lets a property grid pick a specific culture by display name, with a
 * program-default entry standing for null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;
using PriraTor.Common.Settings;
using PriraTor.ServicesAndTools.AppSettings.LookAndFeel;
namespace PriraTor.Configuration.AppSettings
{
    /// <summary>
    /// Serialized field by field, so every private field below is part of the stored format unless
    /// marked NonSerialized; renaming or retyping one changes what saved data maps onto.
    /// </summary>
    [Serializable]
    public class LookAndFeelSettings : ISettingsEntry, IDeserializationCallback, INotifyPropertyChanged, IPriceFormatSettings
    {
        private Color _SelectionGridColor;
        private Color _InvalidRowColor;
        private Color _HiddenTradeColor;
        private Color _ProfitColor;
        private Color _LossColor;
        /// <summary>
        /// Starts at 4 on construction, and SetDefault assigns the same value.
        /// </summary>
        private int _FractionDigits = 4;
        /// <summary>
        /// Stays 0 after construction until SetDefault sets it to 5.
        /// </summary>
        private int _Precision;
        private Presets _Preset;
        private bool _ManualModificationDisabled;
        private DateTFormat _DateFormat;
        private TimeTFormat _TimeFormat;
        private CultureInfo _FormatCulture;
        private bool _AbbreviateShares;
        private bool _FormatCurrenciesWithTheSameCulture;
        private bool _UseSpecificCulture;
        private bool _FixedFractions;
        /// <summary>
        /// Tray settings are never stored with this object. After deserialization this field is
        /// null, and STraySettings recreates it on first access.
        /// </summary>
        [NonSerialized]
        private SystemTraySettings stray;
        private StockChartSettings _StockChartSettings;
        private GridColumnFormatSettings _GridColumnFormatSettings;
        private MarketsSettings _Markets;
        /// <summary>
        /// Creates the nested settings objects. The colours stay Color.Empty, the numbers stay zero
        /// and the enums stay on their first member until SetDefault runs.
        /// </summary>
        public LookAndFeelSettings()
        {
            this.stray = new SystemTraySettings();
            this._StockChartSettings = new StockChartSettings();
            this._GridColumnFormatSettings = new GridColumnFormatSettings();
            this._Markets = new MarketsSettings();
        }
        public Color SelectionGridColor
        {
            get
            {
                return this._SelectionGridColor;
            }
            set
            {
                this._SelectionGridColor = value;
            }
        }
        public Color InvalidRowColor
        {
            get
            {
                return this._InvalidRowColor;
            }
            set
            {
                this._InvalidRowColor = value;
            }
        }
        public Color HiddenTradeColor
        {
            get
            {
                return this._HiddenTradeColor;
            }
            set
            {
                this._HiddenTradeColor = value;
            }
        }
        public Color ProfitColor
        {
            get
            {
                return this._ProfitColor;
            }
            set
            {
                this._ProfitColor = value;
            }
        }
        public Color LossColor
        {
            get
            {
                return this._LossColor;
            }
            set
            {
                this._LossColor = value;
            }
        }
        public DateTFormat DateFormat
        {
            get
            {
                return this._DateFormat;
            }
            set
            {
                this._DateFormat = value;
            }
        }
        public TimeTFormat TimeFormat
        {
            get
            {
                return this._TimeFormat;
            }
            set
            {
                this._TimeFormat = value;
            }
        }
        public int Precision
        {
            get
            {
                return this._Precision;
            }
            set
            {
                this._Precision = value;
            }
        }
        public Presets Preset
        {
            get
            {
                return this._Preset;
            }
            set
            {
                this._Preset = value;
            }
        }
        /// <summary>
        /// Raises two notifications because NotFixedFraction is derived from this flag, and a bound
        /// view would otherwise keep a stale inverse. Both are raised even when the value does not
        /// change.
        /// </summary>
        public bool FixedFraction
        {
            get
            {
                return this._FixedFractions;
            }
            set
            {
                this._FixedFractions = value;
                this.NotifyPropertyChanged("FixedFraction");
                this.NotifyPropertyChanged("NotFixedFraction");
            }
        }
        /// <summary>
        /// Has no backing field and no setter. Its change event comes from the FixedFraction
        /// setter.
        /// </summary>
        public bool NotFixedFraction
        {
            get
            {
                return !this.FixedFraction;
            }
        }
        public int FractionDigits
        {
            get
            {
                return this._FractionDigits;
            }
            set
            {
                this._FractionDigits = value;
                this.NotifyPropertyChanged("FractionDigits");
            }
        }
        /// <summary>
        /// Backed by the application's user settings, not by a field, so every instance shares it
        /// and it is left out of this object's serialization. Save runs only when the value
        /// differs, so assigning the current size writes nothing.
        /// </summary>
        public float FontSize
        {
            get
            {
                return Properties.Settings.Default.FontSize;
            }
            set
            {
                if (Properties.Settings.Default.FontSize != value)
                {
                    Properties.Settings.Default.FontSize = value;
                    Properties.Settings.Default.Save();
                }
            }
        }
        /// <summary>
        /// Uses the same user-settings store and change check as FontSize, so it persists
        /// immediately and is not part of the serialized entry.
        /// </summary>
        public bool DirectXRendering
        {
            get
            {
                return Properties.Settings.Default.DirectXRendering;
            }
            set
            {
                if (Properties.Settings.Default.DirectXRendering != value)
                {
                    Properties.Settings.Default.DirectXRendering = value;
                    Properties.Settings.Default.Save();
                }
            }
        }
        public bool ManualModificationDisabled
        {
            get
            {
                return this._ManualModificationDisabled;
            }
            set
            {
                if (this._ManualModificationDisabled != value)
                {
                    this._ManualModificationDisabled = value;
                }
            }
        }
        public bool AbbreviateShares
        {
            get
            {
                return this._AbbreviateShares;
            }
            set
            {
                this._AbbreviateShares = value;
            }
        }
        public bool FormatCurrenciesWithTheSameCulture
        {
            get
            {
                return this._FormatCurrenciesWithTheSameCulture;
            }
            set
            {
                this._FormatCurrenciesWithTheSameCulture = value;
                this.NotifyPropertyChanged("FormatCurrenciesWithTheSameCulture");
            }
        }
        public bool UseSpecificCulture
        {
            get
            {
                return this._UseSpecificCulture;
            }
            set
            {
                this._UseSpecificCulture = value;
                this.NotifyPropertyChanged("UseSpecificCulture");
            }
        }
        /// <summary>
        /// The converter lets a property grid show this as a drop-down of culture names, with null
        /// shown as the program-default entry.
        /// </summary>
        [TypeConverter(typeof(CultureInfoTypeConverter))]
        public CultureInfo FormatCulture
        {
            get
            {
                return this._FormatCulture;
            }
            set
            {
                this._FormatCulture = value;
                this.NotifyPropertyChanged("FormatCulture");
            }
        }
        /// <summary>
        /// Description and Name return the same localized text.
        /// </summary>
        string ISettingsEntry.Description
        {
            get
            {
                return ((ISettingsEntry)this).Name;
            }
        }
        string ISettingsEntry.Name
        {
            get
            {
                return UiStrings.LookAndFeelSettingsDescription();
            }
        }
        /// <summary>
        /// Restores the stored visual defaults. FixedFraction, ManualModificationDisabled,
        /// FontSize, DirectXRendering and the nested settings keep their current values. Assigning
        /// through the properties means the setters that notify also raise change events here.
        /// </summary>
        void ISettingsEntry.SetDefault()
        {
            this.ProfitColor = Color.Blue;
            this.LossColor = Color.Red;
            this.InvalidRowColor = Color.Pink;
            this.HiddenTradeColor = Color.Orange;
            this.Precision = 5;
            this.FractionDigits = 4;
            // A light tint with blue at 255 and red and green at 232.
            this.SelectionGridColor = Color.FromArgb(232, 232, 255);
            this.Preset = Presets.Custom;
            this.DateFormat = DateTFormat.Short;
            this.TimeFormat = TimeTFormat.Short;
            // Null means no specific culture is chosen, which the converter shows as the
            // program-default entry.
            this.FormatCulture = null;
            this.AbbreviateShares = false;
            this.UseSpecificCulture = false;
            this.FormatCurrenciesWithTheSameCulture = true;
        }
        int ISettingsEntry.Index
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// Recreates the tray settings when the field is null, which is always the case right after
        /// deserialization because the field is not stored.
        /// </summary>
        public SystemTraySettings STraySettings
        {
            get
            {
                if (this.stray == null)
                {
                    this.stray = new SystemTraySettings();
                }
                return this.stray;
            }
        }
        public StockChartSettings StockChartSettings
        {
            get
            {
                if (this._StockChartSettings == null)
                {
                    this._StockChartSettings = new StockChartSettings();
                }
                return this._StockChartSettings;
            }
        }
        /// <summary>
        /// When the field is null, for example when stored data lacks it, a new instance is created
        /// and given its defaults before it is returned. The constructor path does not call
        /// SetDefault on its instance.
        /// </summary>
        public GridColumnFormatSettings GridColumnFormatSettings
        {
            get
            {
                if (this._GridColumnFormatSettings == null)
                {
                    this._GridColumnFormatSettings = new GridColumnFormatSettings();
                    this._GridColumnFormatSettings.SetDefault();
                }
                return this._GridColumnFormatSettings;
            }
        }
        /// <summary>
        /// Follows the same lazy recreate-and-default rule as GridColumnFormatSettings.
        /// </summary>
        public MarketsSettings Markets
        {
            get
            {
                if (this._Markets == null)
                {
                    this._Markets = new MarketsSettings();
                    this._Markets.SetDefault();
                }
                return this._Markets;
            }
        }
        /// <summary>
        /// Runs after the formatter has filled the fields. Constructors and field initializers do
        /// not run during this kind of deserialization, so a null chart-settings field is replaced
        /// here. The grid, market and tray objects are recreated lazily by their getters instead.
        /// </summary>
        void IDeserializationCallback.OnDeserialization(object sender)
        {
            if (this._StockChartSettings == null)
            {
                this._StockChartSettings = new StockChartSettings();
            }
        }
        /// <summary>
        /// NonSerialized on the backing field keeps subscribed views out of serialization. After
        /// deserialization there are no subscribers until views attach again.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public sealed class CultureInfoTypeConverter : TypeConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            /// <summary>
            /// The first entry is the program-default text. It is followed by the display name of
            /// every specific culture the runtime reports, in the order GetCultures returns them.
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                List<string> names = new List<string>();
                names.Add(UiStrings.AsProgramDefault());
                foreach (CultureInfo cultureInfo in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                {
                    names.Add(cultureInfo.DisplayName);
                }
                return new StandardValuesCollection(names);
            }
            /// <summary>
            /// Only strings are accepted, since the drop-down hands back the chosen display text.
            /// </summary>
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                if (sourceType == typeof(string))
                {
                    return true;
                }
                return base.CanConvertFrom(context, sourceType);
            }
            /// <summary>
            /// Reverses the display mapping by scanning all specific cultures for an exact
            /// DisplayName match. The program-default text and any unmatched text both give null,
            /// so an unknown name falls back to the program default instead of throwing. For
            /// example, choosing the default entry sets FormatCulture to null, and ConvertTo then
            /// shows the default text again.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value != null && value.GetType() == typeof(string))
                {
                    string displayName = (string)value;
                    if (displayName == UiStrings.AsProgramDefault())
                    {
                        return null;
                    }
                    foreach (CultureInfo cultureInfo in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                    {
                        if (cultureInfo.DisplayName == displayName)
                        {
                            return cultureInfo;
                        }
                    }
                    return null;
                }
                return base.ConvertFrom(context, culture, value);
            }
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                if (destinationType == typeof(CultureInfo))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }
            /// <summary>
            /// Null becomes the program-default text and a culture becomes its DisplayName,
            /// whatever destination type is asked for. Other values go to the base converter.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                CultureInfo cultureInfo;
                if (value == null)
                {
                    return UiStrings.AsProgramDefault();
                }
                if ((cultureInfo = value as CultureInfo) != null)
                {
                    return cultureInfo.DisplayName;
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
        /// <summary>
        /// Custom is the zero value, so a new instance reports Custom even before SetDefault runs.
        /// </summary>
        public enum Presets
        {
            Custom,
            All,
            SingleCurrency,
            Stock,
            Forex
        }
        public enum DateTFormat
        {
            Short,
            Long
        }
        /// <summary>
        /// Short is both the zero value and the SetDefault choice. Empty is a third option beside
        /// Short and Long.
        /// </summary>
        public enum TimeTFormat
        {
            Short,
            Long,
            Empty
        }
    }
}
