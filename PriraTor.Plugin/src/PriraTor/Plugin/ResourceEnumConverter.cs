// SDK gap, written from its callers (MetaTrader4/MT4Connector LocalizedEnumConverter): an enum converter whose display texts come from a
// plugin's resources, key "<EnumType>_<Member>", falling back to the member name.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace PriraTor.Plugin
{
    /// <summary>
    /// Display texts come from the resources and are matched back by exact text, so two members
    /// that share a text convert back to the one met first in Enum.GetValues order.
    /// </summary>
    public class ResourceEnumConverter : EnumConverter
    {
        private readonly ResourceManager _ResourceManager;

        public ResourceEnumConverter(Type type, ResourceManager resourceManager) : base(type)
        {
            _ResourceManager = resourceManager;
        }

        private string Text(object value, CultureInfo culture)
        {
            // The member part of the key is value.ToString(), so a combined flags value such as A
            // | B looks up "EnumName_A, B" and, with no such key, shows "A, B".
            return _ResourceManager.GetString(EnumType.Name + "_" + value, culture) ?? value.ToString();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only values of exactly this enum type are translated; null, other types and other
            // target types go to the base EnumConverter.
            if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
                return Text(value, culture);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Each member is rendered in the same culture and compared, so a text produced by
            // ConvertTo converts back; a string matching no text falls to the base converter,
            // which parses member names.
            if (value is string text)
                foreach (var member in Enum.GetValues(EnumType))
                    if (Text(member, culture) == text)
                        return member;
            return base.ConvertFrom(context, culture, value);
        }
    }
}
