using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace de.BrileTia.Core
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Converts with the invariant culture, so "0.5" from a XAML parameter reads the same
        /// everywhere.
        /// </summary>
        public static T ChangeType<T>(this object value)
        {
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public static bool IsCompatibleTo(this object value, Type type)
        {
            return value != null && type.IsInstanceOfType(value);
        }

        /// <summary>
        /// Rounds and clamps to 0..255, so 300.0 gives 255 and -4 gives 0.
        /// </summary>
        public static byte ToClampedByte(this double value)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(value)));
        }

        /// <summary>
        /// Form feed, line feed, backspace, carriage return and tab become spaces.
        /// </summary>
        public static string ReplaceWhiteSpaceCharsWithSpace(this string value)
        {
            var chars = value.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] == '\f' || chars[i] == '\n' || chars[i] == '\b' || chars[i] == '\r' || chars[i] == '\t')
                {
                    chars[i] = ' ';
                }
            }
            return new string(chars);
        }

        public static bool TryGetAttribute<T>(this Assembly assembly, out T attribute) where T : Attribute
        {
            attribute = assembly.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
            return attribute != null;
        }

        /// <summary>
        /// Disposes the object when it is <see cref="IDisposable"/>; returns whether it was.
        /// </summary>
        public static bool TryDispose(this object obj)
        {
            if (obj is IDisposable disposable)
            {
                disposable.Dispose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Type, message and stack trace of the exception and of each inner exception.
        /// </summary>
        public static string ToDetailedString(this Exception exception)
        {
            var sb = new StringBuilder();
            var level = 0;
            for (var ex = exception; ex != null; ex = ex.InnerException, level++)
            {
                if (level > 0)
                {
                    sb.AppendLine().AppendLine("---- Inner exception " + level + " ----");
                }
                sb.AppendLine(ex.GetType().FullName + ": " + ex.Message);
                if (ex.StackTrace != null)
                {
                    sb.AppendLine(ex.StackTrace);
                }
            }
            return sb.ToString();
        }
    }
}
