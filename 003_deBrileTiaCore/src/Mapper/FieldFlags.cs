using System.Diagnostics.Contracts;

namespace de.BrileTia.Core.Mapper
{
    /// <summary>
    /// Defines custom flags for a single field/column.
    /// </summary>
    [System.Flags]
    public enum FieldFlags
    {
        /// <summary>
        /// No extra options.
        /// </summary>
        None = 0x01,
        /// <summary>
        /// Field/Column is the primary key.
        /// </summary>
        PrimaryKey = 0x02,
        /// <summary>
        /// Used by ODBC Table Mapper.
        /// Set string to null if string.IsNullOrEmpty(str) == true.
        /// </summary>
        SetStringToNullIfEmpty = 0x04,
        /// <summary>
        /// Used by ODBC Table Mapper.
        /// Enables case-insensitive field/column search.
        /// </summary>
        IgnoreCaseOnFieldSearch = 0x08
    }
}
