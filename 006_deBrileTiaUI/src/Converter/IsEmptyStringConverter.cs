/*
 * Returns whether the value's text is null, empty or whitespace, inverted when IsNot is set; the
 * number 0 gives "0" and therefore false.
 */
using System;
using System.Globalization;
using de.BrileTia.Core;

namespace de.BrileTia.UI.Converter
{
    public class IsEmptyStringConverter : LSValueConverter<IsEmptyStringConverter>, de.BrileTia.Core.IIsNot
    {
        #region INTERFACE IIsNot

        public bool IsNot { get; set; }

        #endregion

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            bool ret = string.IsNullOrWhiteSpace(value?.ToString());
            if (IsNot) { ret = !ret; }
            return ret;
        }
    }
}
