/*
 * Mapping direction flags: Both combines ToObject and FromObject, and Auto is -1, with all bits
 * set.
 */
using System;

namespace de.BrileTia.Core.Mapper
{
    [Flags]
    public enum MapDirection
    {
        Auto = -1,
        None = 0x00,
		ToObject = 0x01,
		FromObject = 0x02,
        Both = ToObject | FromObject
    }
}
