/*
 * Wraps the bound value's text between Prefix and Suffix with optional separators; any part left
 * unset is null and adds nothing.
 */
using System;
using System.Windows;

namespace de.BrileTia.UI.Converter
{
    public class PrefixSuffixConverter : LSValueConverter<PrefixSuffixConverter>
    {
        public string? Prefix { get; set; }

        public string? PrefixSpaceSeperator { get; set; }
        public string? Suffix { get; set; }
        public string? SuffixSpaceSeperator { get; set; }

        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            string stringvalue = "";
            if (value != null)
            {
                stringvalue = value.ToString() ?? "";
            }

            // For example, Prefix "Nr.", PrefixSpaceSeperator " " and value 5 give "Nr. 5"; a null
            // value adds no text.
            return Prefix + PrefixSpaceSeperator + stringvalue + SuffixSpaceSeperator + Suffix;
        }
    }
}
