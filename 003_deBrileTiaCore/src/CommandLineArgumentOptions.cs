/*
 * Combinable bit flags for multi-line output and indentation; None is zero.
 */
using System;

namespace de.BrileTia.Core
{
    [Flags]
    public enum CommandLineArgumentOptions
    {
        None = 0,
        MultiLine = 1,
        Indentations = 2
    }
}
