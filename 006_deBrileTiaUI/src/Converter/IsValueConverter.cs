using System;
using System.Globalization;

namespace de.BrileTia.UI.Converter
{
    /// <summary>
    /// Returns whether the bound value is of type T and equal to Value, then inverts the answer
    /// when IsNot is set.
    /// </summary>
    public class IsValueConverter<T> : LSValueConverter<IsValueConverter<T>>, de.BrileTia.Core.IIsNot
    {
        #region INTERFACE IIsNot

        public bool IsNot { get; set; }

        #endregion

        public T Value { get; set; }

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // A value of another type counts as unequal, so with IsNot set it gives true.
            bool ret = value is T myValue ? this.Value.Equals(myValue) : false;
            if (IsNot) { ret = !ret; }
            return ret;
        }
    }
}
