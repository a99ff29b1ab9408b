/*
 * Conversion flags for mapping; None has the value 1, so a zero value matches no named member.
 */
using System;

namespace de.BrileTia.Core.Mapper
{
    [Flags]
    public enum MapConversionFlags
    {
        None = 0x01,
        UTCDateTime = 0x02,
        IgnoreDirection = 0x04
    }
}
