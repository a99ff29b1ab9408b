/*
 * Bit flags that filter trace levels; All combines the four levels, and None selects none.
 */
using System;

namespace de.BrileTia.Core.Diagnostics
{
    [Flags]
    public enum TraceFilterOptions
    {
		None = 0,
		Normal = 0x01,
		Information = 0x02,
		Warning = 0x04,
		Error = 0x08,
        All = Normal | Information | Warning | Error
    }
}
