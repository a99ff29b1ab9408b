/*
 * Returns whether the bound value is null, inverted when IsNot is set.
 */
using System;
using System.Globalization;

namespace de.BrileTia.UI.Converter
{
    public class IsNullConverter : LSValueConverter<IsNullConverter>, de.BrileTia.Core.IIsNot
    {
        /// <summary>
        /// Shared instance with IsNot set, so it returns true for every non-null value.
        /// </summary>
        public static readonly IsNullConverter InstanceNotNull = new IsNullConverter() { IsNot = true };

        #region INTERFACE IIsNot

        public bool IsNot { get; set; }

        #endregion

        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            bool ret = value == null;
            if (IsNot) { ret = !ret; }
            return ret;
        }
    }
}
