/*
 * Blends the bound WPF Color over AddColor using alpha compositing and returns the mixed colour;
 * there is no way back.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace de.BrileTia.UI.Converter
{
    public class AddColorConverter : LSValueConverter<AddColorConverter>
    {
        public Color AddColor { get; set; } = Color.FromArgb(0xff, 0x40, 0x80, 0xff);

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            Color color = (Color)value;

            // The formula takes the alphas as fractions (ScA, 0..1); the colour channels stay bytes.
            var alpha = 1 - (1 - color.ScA) * (1 - AddColor.ScA);
            var ret = new Color
            {
                A = (byte)Math.Round(alpha * 255),
            };

            // A near-zero alpha means both colours are fully transparent; returning here avoids
            // dividing by it and leaves R, G and B at 0.
            if (alpha < 0.000001) { return ret; }

            // The input is weighted by its alpha and AddColor by its alpha times what the input
            // lets through, then divided by the result alpha; an opaque input (ScA 1) keeps its
            // own channels, and a transparent one takes AddColor's.
            ret.R = (byte)Math.Round(color.R * color.ScA / alpha + AddColor.R * AddColor.ScA * (1 - color.ScA) / alpha);
            ret.G = (byte)Math.Round(color.G * color.ScA / alpha + AddColor.G * AddColor.ScA * (1 - color.ScA) / alpha);
            ret.B = (byte)Math.Round(color.B * color.ScA / alpha + AddColor.B * AddColor.ScA * (1 - color.ScA) / alpha);

            return ret;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
