/*
 * Inverts the red, green and blue channels of a library Color, a WPF Color or a SolidColorBrush
 * while keeping alpha, so R 200 becomes 55; any other input gives null.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using LSColor = de.BrileTia.Core.Drawing.Color;

namespace de.BrileTia.UI.Converter
{
    public class ColorToHighContrastColorConverter : LSValueConverter<ColorToHighContrastColorConverter>
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is LSColor lsColor)
            {
                return LSColor.FromARGB(lsColor.A, (byte)(255 - lsColor.R), (byte)(255 - lsColor.G), (byte)(255 - lsColor.B));
            }

            if (value is Color wpfColor)
            {
                return Color.FromArgb(wpfColor.A, (byte)(255 - wpfColor.R), (byte)(255 - wpfColor.G), (byte)(255 - wpfColor.B));
            }

            if (value is SolidColorBrush wpfBrush)
            {
                var color = wpfBrush.Color;
                // A new brush is returned, so the bound brush itself stays unchanged.
                return new SolidColorBrush(Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B)));
            }

            return null;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Inverting twice restores the original, so the same mapping serves both directions.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
