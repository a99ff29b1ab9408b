using System;

namespace de.BrileTia.Core.Data
{
    /// <summary>
    /// Excel column names and zero-based indexes: 0 is "A", 25 is "Z", 26 is "AA".
    /// </summary>
    public static class Excel
    {
        public static string ExcelColumnFromArrayIndex(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            var name = string.Empty;
            for (var n = index + 1; n > 0; n = (n - 1) / 26)
            {
                name = (char)('A' + (n - 1) % 26) + name;
            }
            return name;
        }

        /// <summary>
        /// Letters are read ignoring case; any other character throws.
        /// </summary>
        public static int ExcelColumnToArrayIndex(string column)
        {
            if (string.IsNullOrEmpty(column))
            {
                throw new ArgumentException("No column name!", nameof(column));
            }
            var n = 0;
            foreach (var c in column.ToUpperInvariant())
            {
                if (c < 'A' || c > 'Z')
                {
                    throw new ArgumentException($"'{column}' is no column name!", nameof(column));
                }
                n = n * 26 + (c - 'A' + 1);
            }
            return n - 1;
        }
    }
}
