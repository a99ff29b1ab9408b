/*
 * Scales the red, green and blue channels of a WPF Color by Faktor and keeps alpha; each product
 * goes through ToClampedByte, so Faktor 0.5 turns R 200 into 100.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using de.BrileTia.Core;

namespace de.BrileTia.UI.Converter
{
    public class LightenColorConverter : LSValueConverter<LightenColorConverter>
    {
        public double Faktor { get; set; } = 1.0;

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var color = (Color)value!;
            return Color.FromArgb(color.A, (color.R * Faktor).ToClampedByte(), (color.G * Faktor).ToClampedByte(), (color.B * Faktor).ToClampedByte());
        }
    }
}
