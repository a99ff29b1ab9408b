/*
 * Formats a double as text with a chosen decimal separator and rounding, and parses such text
 * back, using one culture built from the thread culture the first time it is needed.
 */
using System;
using System.Threading;
using System.Windows;

namespace de.BrileTia.UI.Converter
{
    public class DoubleStringConverter : LSValueConverter<DoubleStringConverter>
    {
        private System.Globalization.CultureInfo? _CustomCulture;
        public System.Globalization.CultureInfo CustomCulture
        {
            get
            {
                // Built once and cached, so later changes to DotChar or to the thread culture are
                // not picked up after the first access.
                if (_CustomCulture == null)
                {
                    _CustomCulture = (System.Globalization.CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                    _CustomCulture.NumberFormat.NumberDecimalSeparator = DotChar;
                }
                return _CustomCulture;
            }
        }

        /// <summary>
        /// A negative value skips rounding; Math.Round accepts only 0 to 15 digits.
        /// </summary>
        public int DecimalPlaces { get; set; } = 2;

        public string DotChar { get; set; } = ",";

        public string Format { get; set; } = string.Empty;

        public override object? Convert(object? value, Type targetType, object? parameter,
                                  System.Globalization.CultureInfo culture)
        {
#pragma warning disable CS8605 // Unboxing eines möglichen NULL-Werts.
            var toRet = (double)value;
#pragma warning restore CS8605 // Unboxing eines möglichen NULL-Werts.
            if (DecimalPlaces >= 0)
                toRet = Math.Round(toRet, DecimalPlaces);
            // For example, 3.14159 with 2 places and DotChar "," becomes "3,14" when Format is
            // empty.
            return toRet.ToString(Format, CustomCulture);
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter,
                                  System.Globalization.CultureInfo culture)
        {
            string strValue = (string)value!;
            double result = 0;
            try
            {
                // Only the decimal separator is replaced, so group separators and the other number
                // rules come from the cloned culture.
                result = double.Parse(strValue, CustomCulture);
            }
            catch (Exception)
            {
                // Text that cannot be parsed leaves the source as it is and shows a conversion error.
                return DependencyProperty.UnsetValue;
            }
            return result;
        }
    }
}
