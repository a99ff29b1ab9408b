using System;
using System.Globalization;
using System.Windows.Data;

namespace de.BrileTia.UI.Converter
{
    /// <summary>
    /// Base of the converters, named with the converter's own type: a ConvertBack that is not
    /// supported unless a converter overrides it.
    /// </summary>
    public abstract class LSValueConverter<T> : IValueConverter
        where T : class, new()
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public enum DoubleToBoolConverterType
    {
        Equal = 0,
        GreaterThan = 1,
        EqualOrGreaterThan = 2,
        LessThan = 3,
        EqualOrLessThan = 4
    }
}
