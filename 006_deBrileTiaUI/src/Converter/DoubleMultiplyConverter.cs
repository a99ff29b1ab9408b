/*
 * Scales a bound double by Faktor, and divides by Faktor on the way back.
 */
using System;
using System.Windows;

namespace de.BrileTia.UI.Converter
{
    public class DoubleMultiplyConverter : LSValueConverter<DoubleMultiplyConverter>
    {
        public static readonly DoubleMultiplyConverter Instance0Dot5 = new DoubleMultiplyConverter() { Faktor = 0.5 };

        public double Faktor { get; set; } = 1.0;

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double, since unboxing a boxed int as double throws; a
            // Faktor of 0 makes ConvertBack yield infinity or NaN.
            return ((double)value) * Faktor;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            return ((double)value) / Faktor;
        }
    }
}
