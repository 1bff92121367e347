// Shows an enum value as the text of its [Description] attribute and reads it back; values without one show their first declared name.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

public class EnumDescriptionConverter : EnumConverter
{
    public EnumDescriptionConverter(Type type) : base(type)
    {
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
        {
            // The first name declared for the value: an enum with aliases gives ToString whichever name the runtime picks.
            FieldInfo field = Array.Find(value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static), f => Equals(f.GetValue(null), value));
            DescriptionAttribute attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            if (attribute != null)
                return attribute.Description;
            if (field != null)
                return field.Name;
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        string text = value as string;
        if (text != null)
        {
            foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (attribute != null && attribute.Description == text)
                    return field.GetValue(null);
            }
        }
        return base.ConvertFrom(context, culture, value);
    }
}
