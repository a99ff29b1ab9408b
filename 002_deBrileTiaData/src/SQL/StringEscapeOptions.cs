/*
 * Bit flags for string escaping; All combines both options, giving the value 1 | 2 = 3.
 */
using System;

namespace de.BrileTia.Data.SQL
{
    [Flags]
    public enum StringEscapeOptions
    {
        None = 0,
        IncludeLeadingTrailingSingleQuote = 1 << 0,
        EscapeWhiteSpaceCharacter = 1 << 1,
        All = IncludeLeadingTrailingSingleQuote | EscapeWhiteSpaceCharacter,
    }
}
