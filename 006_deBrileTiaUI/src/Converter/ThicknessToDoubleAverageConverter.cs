/*
 * Reduces a Thickness to the mean of its four sides; left 2, top 4, right 6 and bottom 8 give 5.
 */
using System;
using System.Windows;

namespace de.BrileTia.UI.Converter
{
    public class ThicknessToDoubleAverageConverter : LSValueConverter<ThicknessToDoubleAverageConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            Thickness val = (Thickness)value!;
            return (val.Bottom + val.Top + val.Left + val.Right) / 4.0;
        }
    }
}
