using System;

namespace de.BrileTia.Core.InteropServices
{
    /// <summary>
    /// A class that will copy a struct
    /// </summary>
    public static partial class StructCopy
    {
        /// <summary>
        /// Reads a given <see cref="IntPtr"/> and returns <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T">The Type of the value to return</typeparam>
        /// <param name="source">The <see cref="IntPtr"/> to read</param>
        /// <returns>The <typeparamref name="T"/> read from the <see cref="IntPtr"/> <paramref name="source"/></returns>
        public static T ReadGenericFromPtr<T>(IntPtr source) where T : struct
        {
            // The size comes from SizeOf<T>, so the read covers exactly one T; source must point
            // to at least that many readable bytes.
            return ReadGenericFromPtr<T>(source, SizeOf<T>());
        }

        /// <summary>
        /// Writes a <typeparamref name="T"/> to a given <see cref="IntPtr"/>
        /// </summary>
        /// <typeparam name="T">The Type to copy</typeparam>
        /// <param name="dest">The <see cref="IntPtr"/> to write to</param>
        /// <param name="value">The <typeparamref name="T"/> value to write</param>
        public static void WriteGenericToPtr<T>(IntPtr dest, T value) where T : struct
        {
            // The write covers SizeOf<T>() bytes at dest, so the caller must own a block at least
            // that large.
            WriteGenericToPtr(dest, value, SizeOf<T>());
        }
    }
}
