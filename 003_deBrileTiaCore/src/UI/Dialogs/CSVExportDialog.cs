using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using de.BrileTia.Core.Mapper;

namespace de.BrileTia.Core.UI.Dialogs
{
    /// <summary>
    /// Writes items as CSV into a file the user chooses: a header row, then one row per item.
    /// Fields holding the separator, a quote or a line break are quoted, quotes doubled.
    /// </summary>
    public static class CSVExportDialog
    {
        /// <summary>
        /// The separator that '\0' stands for.
        /// </summary>
        private const char DefaultSeparator = ';';

        /// <summary>
        /// One column per public readable property of <typeparamref name="T"/>.
        /// </summary>
        public static bool Export<T>(ICollection<T> items, char separator)
        {
            return AskAndWrite(writer => Write(writer, items, separator));
        }

        /// <summary>
        /// One column per key of the items' <see cref="IMappable.GetValues"/>, in the order the
        /// keys first appear.
        /// </summary>
        public static bool ExportMappable<T>(ICollection<T> items, char separator) where T : IMappable
        {
            return AskAndWrite(writer => WriteMappable(writer, items, separator));
        }

        internal static void Write<T>(TextWriter writer, IEnumerable<T> items, char separator)
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                      .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                                      .ToList();
            WriteRows(writer, properties.Select(p => p.Name), items.Select(i => properties.Select(p => p.GetValue(i))), separator);
        }

        internal static void WriteMappable<T>(TextWriter writer, IEnumerable<T> items, char separator) where T : IMappable
        {
            var rows = items.Select(i => i.GetValues()).ToList();
            var columns = rows.SelectMany(r => r.Keys).Distinct().ToList();
            WriteRows(writer, columns, rows.Select(r => columns.Select(c => r.TryGetValue(c, out var value) ? value : null)), separator);
        }

        private static bool AskAndWrite(Action<TextWriter> write)
        {
            using (var dialog = new System.Windows.Forms.SaveFileDialog { Filter = "CSV (*.csv)|*.csv", DefaultExt = ".csv" })
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                using (var writer = new StreamWriter(dialog.FileName, false, new UTF8Encoding(true)))
                {
                    write(writer);
                }
                return true;
            }
        }

        private static void WriteRows(TextWriter writer, IEnumerable<string> header, IEnumerable<IEnumerable<object>> rows, char separator)
        {
            if (separator == '\0')
            {
                separator = DefaultSeparator;
            }
            writer.WriteLine(string.Join(separator.ToString(), header.Select(h => Quote(h, separator))));
            foreach (var row in rows)
            {
                writer.WriteLine(string.Join(separator.ToString(), row.Select(v => Quote(Convert.ToString(v, CultureInfo.CurrentCulture), separator))));
            }
        }

        private static string Quote(string field, char separator)
        {
            if (string.IsNullOrEmpty(field) || field.IndexOfAny(new[] { separator, '"', '\r', '\n' }) < 0)
            {
                return field;
            }
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
