using System;
using System.Runtime.InteropServices;

namespace de.BrileTia.Core.InteropServices
{
    public static partial class StructCopy
    {
        /// <summary>
        /// The unmanaged size of <typeparamref name="T"/> in bytes.
        /// </summary>
        public static int SizeOf<T>() where T : struct
        {
            return Marshal.SizeOf<T>();
        }

        /// <summary>
        /// Reads a <typeparamref name="T"/> from <paramref name="source"/>, which must hold at least
        /// <paramref name="size"/> bytes, no fewer than <see cref="SizeOf{T}"/>.
        /// </summary>
        public static T ReadGenericFromPtr<T>(IntPtr source, int size) where T : struct
        {
            CheckSize<T>(size);
            return Marshal.PtrToStructure<T>(source);
        }

        /// <summary>
        /// Writes <paramref name="value"/> to <paramref name="dest"/>, a block of
        /// <paramref name="size"/> bytes, no fewer than <see cref="SizeOf{T}"/>.
        /// </summary>
        public static void WriteGenericToPtr<T>(IntPtr dest, T value, int size) where T : struct
        {
            CheckSize<T>(size);
            Marshal.StructureToPtr(value, dest, false);
        }

        private static void CheckSize<T>(int size) where T : struct
        {
            if (size < SizeOf<T>())
            {
                throw new ArgumentOutOfRangeException(nameof(size), $"{typeof(T)} needs {SizeOf<T>()} bytes!");
            }
        }
    }
}
