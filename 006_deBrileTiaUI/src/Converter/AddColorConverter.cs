using System;
using System.Windows;
using System.Windows.Media;

namespace de.BrileTia.UI.Converter
{
    /// <summary>
    /// Lays AddColor behind the bound colour using the "over" blending formula.
    /// </summary>
    public class AddColorConverter : LSValueConverter<AddColorConverter>
    {
        public Color AddColor { get; set; } = Color.FromArgb(0xff, 0x40, 0x80, 0xff);

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a WPF Color, or the cast throws.
            Color color = (Color)value;

            var ret = new Color
            {
                A = (byte)(1 - (1 - color.A) * (1 - AddColor.A)),
            };

            // A fully transparent result keeps black channels, so the division below never divides
            // by zero.
            if (ret.A < 0.000001) { return ret; }

            ret.R = (byte)(color.R * color.A / ret.A + AddColor.R * AddColor.A * (1 - color.A) / ret.A);
            ret.G = (byte)(color.G * color.A / ret.A + AddColor.G * AddColor.A * (1 - color.A) / ret.A);
            ret.B = (byte)(color.B * color.A / ret.A + AddColor.B * AddColor.A * (1 - color.A) / ret.A);

            return ret;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
