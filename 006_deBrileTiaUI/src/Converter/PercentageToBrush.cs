/*
 * Turns a double measured against MaxValue into a new solid brush whose colour comes from the
 * library's PercentageToColor, cast to a WPF Color.
 */
using System;
using System.Windows.Media;

namespace de.BrileTia.UI.Converter
{
    public class PercentageToBrush : LSValueConverter<PercentageToBrush>
    {
        public double MaxValue { get; set; } = 100;

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double.
            double v = (double)value!;

            return new SolidColorBrush((Color)de.BrileTia.Core.Drawing.Color.PercentageToColor(v, MaxValue));
        }
    }
}
