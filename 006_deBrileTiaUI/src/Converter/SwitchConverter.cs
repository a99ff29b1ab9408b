/*
 * Holds three two-way converters from a nullable bool to a string, a double and a Visibility; each
 * converts back by comparing with its configured values in a fixed order.
 */
using System;
using System.Windows;

namespace de.BrileTia.UI.Converter
{
    public class BoolToStringConverter : LSValueConverter<BoolToStringConverter>
    {
        public string TrueString { get; set; } = "Ja";

        public string FalseString { get; set; } = "Nein";

        public string NullString { get; set; } = "Nicht festgelegt";

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            var nullableBool = value as bool?;
            if (nullableBool == true) { return TrueString; }
            if (nullableBool == false) { return FalseString; }
            return NullString;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            string? strValue = value as string;
            // True is checked before False and Null, so if two strings are equal the earlier one
            // wins; text that matches none of them throws ArgumentException.
            if (TrueString == strValue) { return true; }
            if (FalseString == strValue) { return false; }
            if (strValue == NullString) { return null; }
            throw new ArgumentException();
        }
    }

    public class BoolToDoubleConverter : LSValueConverter<BoolToDoubleConverter>
    {
        /// <summary>
        /// With the defaults, true maps to positive infinity and false maps to 0.
        /// </summary>
        public double TrueValue { get; set; } = double.PositiveInfinity;

        public double FalseValue { get; set; }

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed as bool, so null or any other type throws.
            return (bool)value!
                ? TrueValue
                : FalseValue;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // Only a value exactly equal to TrueValue converts back to true; every other double,
            // such as 0.5, gives false.
            return (double)value! == TrueValue;
        }
    }

    public class BoolToVisibilityConverter : LSValueConverter<BoolToVisibilityConverter>
    {
        /// <summary>
        /// Shared inverted instance: false shows the element, true collapses it and null hides it.
        /// </summary>
        public static readonly BoolToVisibilityConverter InstanceNot = new BoolToVisibilityConverter()
        {
            FalseVisibility = Visibility.Visible,
            NullVisibility = Visibility.Hidden,
            TrueVisibility = Visibility.Collapsed
        };

        public Visibility TrueVisibility { get; set; } = Visibility.Visible;

        public Visibility FalseVisibility { get; set; } = Visibility.Collapsed;

        public Visibility NullVisibility { get; set; } = Visibility.Hidden;

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            var nullableBool = value as bool?;
            if (nullableBool == true) { return TrueVisibility; }
            if (nullableBool == false) { return FalseVisibility; }
            return NullVisibility;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            Visibility vstr = (Visibility)value!;
            // Checked in the order true, false, null, so equal settings resolve to the first; a
            // Visibility that matches none throws ArgumentException, which the defaults never hit
            // because they cover all three values.
            if (vstr == TrueVisibility) { return true; }
            if (vstr == FalseVisibility) { return false; }
            if (vstr == NullVisibility) { return null; }
            throw new ArgumentException();
        }
    }
}
