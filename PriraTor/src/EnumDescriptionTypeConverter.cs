/*
 * Converts enum values to localized display strings and back. Texts come from a given
 * ResourceManager under keys of the form TypeName_ValueName, and the key itself is used when no
 * resource exists. For [Flags] enums, a value with no declared name is shown as the texts of its
 * single-bit flags joined by ", ". Such text is parsed back by splitting it on commas and ORing
 * the matched values. Reverse lookups use one table per culture, built on first use and cached.
 * The static helpers use whatever converter TypeDescriptor reports for an enum type, and
 * TextValuePair is an immutable text/value pair compared by value.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

#endregion

#region TypeConverter: EnumDisplay

/// <summary>
/// Convert enum values to and from strings based on resources
/// within a specified <see cref="System.Resources.ResourceManager"/>.
/// </summary>
public partial class EnumDisplay : EnumConverter
{
    #region fields

    private System.Resources.ResourceManager _resourceManager;
    private bool _isFlagEnum;
    /// <summary>
    /// Filled only for [Flags] enums, with every declared value, including zero and combined
    /// members; ToString keeps the single-bit ones through IsPow2.
    /// </summary>
    private Array _flags;

    /// <summary>
    /// One reverse table per culture, filled on first use by GetLookupTable and kept for the
    /// converter's lifetime.
    /// </summary>
    private Dictionary<CultureInfo, StringLookupCollection> _cachedValues =
        new Dictionary<CultureInfo, StringLookupCollection>();

    #endregion

    #region public

    /// <summary>
    /// Initializes a new instance of <see cref="EnumDisplay"/>
    /// for the specified type.
    /// </summary>
    public EnumDisplay(Type type, ResourceManager resourceManager) : base(type)
    {
        _resourceManager = resourceManager;

        object[] attributes = type.GetCustomAttributes(typeof(FlagsAttribute), true);
        // Decided once per converter; it controls whether strings are treated as comma-separated
        // lists.
        _isFlagEnum = (attributes.Length > 0);
        if (_isFlagEnum)
        {
            _flags = Enum.GetValues(type);
        }
    }

    #endregion

    #region overrides

    /// <summary>
    /// A null culture stands for the current culture. On the first call for a culture, the text of
    /// every standard value is added to a new table. Later calls return the cached table.
    /// </summary>
    private StringLookupCollection GetLookupTable(
        CultureInfo culture)
    {
        StringLookupCollection _lookupTable = null;

        if (culture == null)
        {
            culture = CultureInfo.CurrentCulture;
        }

        // Check if the value list has already been cached.
        if (_cachedValues.TryGetValue(culture, out _lookupTable) == false)
        {
            _lookupTable = new StringLookupCollection();

            System.Collections.ICollection values = GetStandardValues();
            foreach (object value in values)
            {
                string text = GetValueText(culture, value);
                if (text != null)
                {
                    _lookupTable.Add(text, value);
                }
            }

            // Add the value list to the cache of converted values.
            _cachedValues.Add(culture, _lookupTable);
        }

        return _lookupTable;
    }

    private string GetValueText(CultureInfo culture, object value)
    {
        Type type = value.GetType();
        // For example, member Red of an enum type named E gives the key "E_Red". If no resource
        // exists for that culture, "E_Red" is displayed as is.
        string key = string.Format("{0}_{1}", type.Name, value.ToString());

        string text = _resourceManager.GetString(key, culture);
        if (text == null)
        {
            text = key;
        }
        return text;
    }

    /// <summary>
    /// True when exactly one bit is set. x &amp; (x - 1) clears the lowest set bit: 8 &amp; 7 = 0
    /// gives true, and 6 &amp; 5 = 4 gives false. Zero returns false, so a zero member is never
    /// listed.
    /// </summary>
    private bool IsPow2(ulong x)
    {
        if (x == 0) { return false; }
        if (x == 1) { return true; }
        return ((x & (x - 1ul)) == 0ul);
    }

    /// <summary>
    /// A declared value, including a named combination, uses its own text. Otherwise the text of
    /// each single-bit flag contained in the value is appended in _flags order. For example, with
    /// flags A = 1, B = 2 and C = 4 in enum E and no resources, the value 5 gives "E_A, E_C". A
    /// value that matches no flag returns null.
    /// </summary>
    private string ToString(CultureInfo culture, object value)
    {
        // Convert a normal enum
        if (Enum.IsDefined(value.GetType(), value))
        {
            return GetValueText(culture, value);
        }

        // Convert a combined flag enum.
        ulong valueInt = System.Convert.ToUInt32(value);
        // Starting from null means the first text gets no leading separator.
        string convertedValue = null;

        foreach (object flag in _flags)
        {
            ulong flagInt = System.Convert.ToUInt32(flag);

            if (IsPow2(flagInt) && ((flagInt & valueInt) == flagInt))
            {
                string flagText = GetValueText(culture, flag);
                if (convertedValue == null)
                {
                    convertedValue = flagText;
                }
                else
                {
                    convertedValue = string.Format("{0}, {1}", convertedValue, flagText);
                }
            }
        }
        return convertedValue;
    }

    /// <summary>
    /// Returns null when the text is not in the table, which lets ConvertFrom fall back to the base
    /// converter.
    /// </summary>
    private object FromString(CultureInfo culture, string text)
    {
        // Convert a normal enum
        StringLookupCollection _lookupTable = GetLookupTable(culture);
        object result = null;
        _lookupTable.TryGetValue(text, out result);
        return result;
    }

    /// <summary>
    /// "E_A, E_C" splits into two names, which are trimmed, looked up, ORed to 5 and returned boxed
    /// as the enum type. If any part is unknown, the whole conversion returns null.
    /// </summary>
    private object FromStringCombinedFlags(CultureInfo culture, string text)
    {
        // Convert a combined flag enum.
        StringLookupCollection _lookupTable = GetLookupTable(culture);

        string[] names = text.Split(',');
        ulong convertedValue = 0;

        foreach (string name in names)
        {
            object value = null;
            string trimmedText = name.Trim();
            if (_lookupTable.TryGetValue(trimmedText, out value) == false)
            {
                return null;
            }

            convertedValue |= System.Convert.ToUInt32(value);
        }

        return (Enum.ToObject(EnumType, convertedValue));
    }

    /// <summary>
    /// Convert enum.
    /// </summary>
    public override object ConvertFrom(
        ITypeDescriptorContext context,
        CultureInfo culture,
        object value)
    {
        if (value is string)
        {
            // Localized text is tried first. If it doesn't match, EnumConverter parses the string
            // as raw member names.
            object result = (_isFlagEnum) ?
                FromStringCombinedFlags(culture, (string)value) :
                FromString(culture, (string)value);

            if (result == null)
            {
                result = base.ConvertFrom(context, culture, value);
            }
            return result;
        }
        else
        {
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// Convert enum.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context,
        CultureInfo culture, object value, Type destinationType)
    {
        culture = CultureInfo.CurrentUICulture;

        if (value != null)
        {
            // Only a non-null value converted to string uses resource texts; every other case goes
            // to EnumConverter.
            if (destinationType == typeof(string))
            {
                return (_isFlagEnum) ? ToString(culture, value) : GetValueText(culture, value);
            }
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }

    #endregion


    #region public static

    /// <summary>
    /// Convert enum value to a String
    /// </summary>
    /// <param name="value">An instance of an enum type to convert to an equivalent String representation.</param>
    public static String ToDisplayString(Enum value)
    {
        // The converter comes from TypeDescriptor, so resource texts appear only if that type's
        // registered converter supplies them.
        TypeConverter enumConverter = TypeDescriptor.GetConverter(value.GetType());
        return enumConverter.ConvertToString(null, CultureInfo.CurrentUICulture, value);
    }

    public static List<KeyValuePair<Enum, String>> GetLocalizedValues(Type enumstype, CultureInfo culture)
    {
        List<KeyValuePair<Enum, String>> list = new List<KeyValuePair<Enum, String>>();
        TypeConverter enumConverter = TypeDescriptor.GetConverter(enumstype);

        // One pair for each declared value, in Enum.GetValues order, with the text the converter
        // gives.
        foreach (Enum value in Enum.GetValues(enumstype))
        {
            list.Add(new KeyValuePair<Enum, string>(value, enumConverter.ConvertToString(null, culture, value)));
        }
        return list;
    }

    public static List<KeyValuePair<Enum, String>> GetLocalizedValues(Type enumstype)
    {
        return GetLocalizedValues(enumstype, CultureInfo.CurrentUICulture);
    }
    #endregion
}

/// <summary>
/// An immutable pair; two pairs are equal when both Text and Value match under the default
/// comparers.
/// </summary>
internal sealed class TextValuePair<T0, T1>
{
    public TextValuePair(T0 text, T1 value)
    {
        Text = text;
        Value = value;
    }

    public T0 Text { get; }

    public T1 Value { get; }

    public override bool Equals(object obj)
    {
        var other = obj as TextValuePair<T0, T1>;

        return (other != null
                && EqualityComparer<T0>.Default.Equals(Text, other.Text)
                && EqualityComparer<T1>.Default.Equals(Value, other.Value));
    }

    public override int GetHashCode()
    {
        var hashCode = -2037304786;
        // Mixes both member hashes with fixed multipliers, so equal pairs always hash equally;
        // null members hash through EqualityComparer.Default.
        hashCode = (hashCode + EqualityComparer<T0>.Default.GetHashCode(Text)) * -1521134295;
        hashCode = hashCode + EqualityComparer<T1>.Default.GetHashCode(Value);
        return hashCode;
    }

    public override string ToString()
    {
        // A null member prints as "null"; the doubled braces produce literal { and }.
        return string.Format("{{ Text = {0}, Value = {1} }}", Text != null ? Text.ToString() : "null", Value != null ? Value.ToString() : "null");
    }
}

#endregion
