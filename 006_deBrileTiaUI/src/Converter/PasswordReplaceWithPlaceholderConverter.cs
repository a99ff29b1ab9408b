/*
 * In a multi-binding, shows a password as its placeholder repeated once per character, so "abc"
 * with "*" gives "***"; there is no way back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace de.BrileTia.UI.Converter
{
    internal class PasswordReplaceWithPlaceholderConverter : IMultiValueConverter
    {
        public object? Convert(object?[] value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Exactly two values are required, in the order password then placeholder.
            if (value == null || value.Length != 2)
            {
                throw new ArgumentException("value is not valid! Value must be { password, placeholder }");
            }

            // Null entries count as empty, so a null password or an empty placeholder yields an
            // empty string.
            string password = value[0]?.ToString() ?? string.Empty;
            string placeholder = value[1]?.ToString() ?? string.Empty;

            {
                var sb = new System.Text.StringBuilder(password.Length * placeholder.Length + 1);
                for (int i = 0; i < password.Length; i++)
                {
                    sb.Append(placeholder);
                }
                return sb.ToString();
            }
        }

        public object[] ConvertBack(object? value, Type[] targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
