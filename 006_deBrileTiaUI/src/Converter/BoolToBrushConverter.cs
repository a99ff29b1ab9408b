/*
 * Maps a nullable bool to one of three brushes; only a boxed true or false selects TrueBrush or
 * FalseBrush.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace de.BrileTia.UI.Converter
{
    public class BoolToBrushConverter : LSValueConverter<BoolToBrushConverter>
    {
        public Brush FalseBrush { get; set; } = Brushes.PaleVioletRed;
        public Brush TrueBrush { get; set; } = Brushes.LightGreen;
        /// <summary>
        /// Returned for null and for any value that is not a bool; when left unset it is null, so
        /// the target gets no brush.
        /// </summary>
        public Brush? NullBrush { get; set; }

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var nullableBool = value as bool?;
            if (nullableBool == true) { return TrueBrush; }
            if (nullableBool == false) { return FalseBrush; }
            return NullBrush;
        }

        public override object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
