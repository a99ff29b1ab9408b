using System;
using System.Windows;
using System.Windows.Data;

namespace de.BrileTia.UI.Converter
{
    /// <summary>
    /// Is true when the bound enum value equals one of the names in the parameter, for example
    /// "Red|Blue".
    /// </summary>
    public class EnumToBoolConverter : LSValueConverter<EnumToBoolConverter>
    {
        public char MultiParameterSplitChar { get; set; } = '|';

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            string[] values = (parameter as string)?.Split(new[] { MultiParameterSplitChar });
            // Without a string parameter the result is always false.
            if (values == null) { return false; }
            // Check if the current value is defined in the enum type
            if (!Enum.IsDefined(value!.GetType(), value))
                return false;

            foreach (string parameterElement in values)
            {
                // Parse the parameter string into the enum type
                object parameterValue = Enum.Parse(value.GetType(), parameterElement);
                if (parameterValue.Equals(value))
                    return true;
            }
            return false;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // Checked sends back the enum parsed from the parameter; unchecked leaves the source to
            // the option that is checked now; a non-string parameter sends back the enum's zero value.
            bool useValue = (bool)value!;
            if (parameter is string strValue && useValue)
            {
                // Parse the parameter string into the enum type
                var enumValue = Enum.Parse(targetType, strValue);
                return enumValue;
            }
            else if (!useValue)
            {
                return Binding.DoNothing;
            }
            else
            {
                try
                {
                    // Set to a default value, like zero
                    return Enum.Parse(targetType, "0");
                }
                catch (Exception)
                {
                    // When "0" cannot be parsed, UnsetValue leaves the source unchanged.
                    return DependencyProperty.UnsetValue;
                }
            }
        }
    }
}
