/*
 * Maps one chosen int to true, and on the way back writes TrueValue for true and FalseValue (0 by
 * default) for anything else.
 */
using System;
using System.Globalization;

namespace de.BrileTia.UI.Converter
{
    public class IntToBoolConverter : LSValueConverter<IntToBoolConverter>
    {
        public int TrueValue { get; set; } = 1;

        public int FalseValue { get; set; }

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var nullableInt = value as int?;
            // Anything else gives false, including FalseValue itself, null or a non-int; with
            // TrueValue 1, the value 2 gives false.
            if (nullableInt == TrueValue) { return true; }
            return false;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var nullableBool = value as bool?;
            if (nullableBool == true) { return TrueValue; }
            return FalseValue;
        }
    }
}
