/*
 * Scales each side of a Thickness, or of a uniform one built from a double, by the matching side
 * of Percentage.
 */
using System;
using System.Windows;

namespace de.BrileTia.UI.Converter
{
    public class ThicknessPercentageConverter : LSValueConverter<ThicknessPercentageConverter>
    {
        /// <summary>
        /// 1.0 on every side, so the default returns the input unchanged.
        /// </summary>
        public Thickness Percentage { get; set; } = new Thickness(1.0 / 1);

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            Type valueType = value!.GetType();
            Thickness tValue = new Thickness();
            // The type must match exactly, so a boxed int throws ArgumentException; the double 10
            // with Percentage (0.5, 0, 0.5, 0) gives (5, 0, 5, 0).
            if (valueType == typeof(Thickness)) { tValue = (Thickness)value!; }
            else if (valueType == typeof(double)) { tValue = new Thickness((double)value!); }
            else { throw new ArgumentException(); }

            return new Thickness(tValue.Left * Percentage.Left,
                tValue.Top * Percentage.Top,
                tValue.Right * Percentage.Right,
                tValue.Bottom * Percentage.Bottom);
        }
    }
}
