using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace de.BrileTia.UI.Converter
{
    /// <summary>
    /// Chains the listed converters, so each one gets the result of the one before; an empty group
    /// passes the value unchanged.
    /// </summary>
    public class ValueConverterGroup : List<IValueConverter>, IValueConverter
    {
        /// <summary>
        /// Führt die Vorwärtskonvertierung aus.
        /// </summary>
        /// <param name="value">Der zu konvertierende Wert.</param>
        /// <param name="targetType">Der Typ des Zielbindungseigenschaftsfelds.</param>
        /// <param name="parameter">Der bei der Konvertierung verwendete zu konvertierende Parameter.</param>
        /// <param name="culture"> Die bei der Konvertierung verwendete Kultur.</param>
        /// <returns>Ein konvertierter Wert.</returns>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Every converter gets the same targetType, parameter and culture.
            return this.Aggregate(value, (current, converter) =>
                    converter.Convert(current, targetType, parameter, culture));
        }
        /// <summary>
        /// Führt die Rückwärtskonvertierung aus.
        /// </summary>
        /// <param name="value">Der zu konvertierende Wert.</param>
        /// <param name="targetType">Der Typ, in den der Wert konvertiert werden soll.</param>
        /// <param name="parameter">Der bei der Konvertierung verwendete zu konvertierende Parameter.</param>
        /// <param name="culture"> Gibt die Kultur an, die bei der Konvertierung verwendet werden soll.</param>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // The chain runs backwards on a reversed copy, so the group itself keeps its order.
            List<IValueConverter> tmpList = new List<IValueConverter>(this);
            tmpList.Reverse();
            return tmpList.Aggregate(value, (current, converter) =>
                    converter.ConvertBack(current, targetType, parameter, culture));
        }
    }
}
