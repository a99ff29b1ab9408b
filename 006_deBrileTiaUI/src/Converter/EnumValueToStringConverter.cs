/*
 * Turns an enum value into the text from EnumExtension.GetDescription; null gives null, and any
 * non-enum value throws ArgumentException.
 */
using System;
using System.Globalization;

namespace de.BrileTia.UI.Converter
{
    public class EnumValueToStringConverter : LSValueConverter<EnumValueToStringConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value == null) { return null!; }
            Type type = value.GetType();
            if (!type.IsEnum) { throw new ArgumentException("value is not a " + typeof(System.Enum).Name); }
            return de.BrileTia.Core.EnumExtension.GetDescription((Enum)value);
        }
    }
}
