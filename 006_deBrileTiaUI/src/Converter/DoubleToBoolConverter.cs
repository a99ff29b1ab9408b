/*
 * Compares a bound int or double with the number given as the converter parameter and returns a
 * bool chosen by Type; missing or non-numeric input gives null.
 */
using System;

namespace de.BrileTia.UI.Converter
{
    public class DoubleToBoolConverter : LSValueConverter<DoubleToBoolConverter>
    {
        public DoubleToBoolConverterType Type { get; set; }

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null || value == null || !(value is int || value is double)) { return null; }
            // A parameter written in XAML uses the dot, whatever the UI culture.
            double? b1 = System.Convert.ToDouble(parameter, System.Globalization.CultureInfo.InvariantCulture);
            double b2 = System.Convert.ToDouble(value);
            // b1 is the parameter and b2 the value, so GreaterThan means value > parameter:
            // parameter 5 and value 7 give true. An unlisted Type gives null.
            switch (Type)
            {
                case DoubleToBoolConverterType.Equal: return b1 == b2;
                case DoubleToBoolConverterType.GreaterThan: return b1 < b2;
                case DoubleToBoolConverterType.EqualOrGreaterThan: return b1 <= b2;
                case DoubleToBoolConverterType.LessThan: return b1 > b2;
                case DoubleToBoolConverterType.EqualOrLessThan: return b1 >= b2;
            }
            return null;
        }
    }
}
