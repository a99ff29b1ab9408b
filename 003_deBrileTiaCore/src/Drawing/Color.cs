using System;

namespace de.BrileTia.Core.Drawing
{
    /// <summary>
    /// An ARGB colour that casts to the WPF colour.
    /// </summary>
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromARGB(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        /// <summary>
        /// Red at 0, yellow at half of <paramref name="max"/>, green at <paramref name="max"/>;
        /// values outside are clamped.
        /// </summary>
        public static Color PercentageToColor(double value, double max)
        {
            var p = max <= 0 ? 1 : Math.Max(0, Math.Min(1, value / max));
            return p < 0.5
                ? FromARGB(255, 255, (510 * p).ToClampedByte(), 0)
                : FromARGB(255, (510 * (1 - p)).ToClampedByte(), 255, 0);
        }

        public static explicit operator System.Windows.Media.Color(Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
