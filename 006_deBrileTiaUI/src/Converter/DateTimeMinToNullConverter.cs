/*
 * Turns DateTime.MinValue into null so an unset date shows as empty; other dates pass through
 * unchanged, and values that are not a DateTime also become null.
 */
using System;
using System.Windows;

namespace de.BrileTia.UI.Converter
{
    public class DateTimeMinToNullConverter : LSValueConverter<DateTimeMinToNullConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            DateTime? dt = value as DateTime?;
            if (dt.HasValue && dt == DateTime.MinValue) { dt = null; }
            return dt;
        }
    }
}
