/*
 * P/Invoke declarations for writing a minidump with dbghelp and for reading the native id of the
 * calling thread.
 */
using System;
using System.Runtime.InteropServices;

namespace de.BrileTia.Core.Windows.WinAPI.Dbghelp
{
    public static class Enums
    {
        [Flags]
        public enum MINIDUMP_TYPE : uint
        {
            MiniDumpNormal = 0x00000000,
            MiniDumpWithFullMemory = 0x00000002
        }
    }

    /// <summary>
    /// Laid out sequentially with 4-byte packing, so it can be handed to native code through a
    /// pointer such as exceptionParam.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct MINIDUMP_EXCEPTION_INFORMATION
    {
        public uint ThreadId;
        public IntPtr ExceptionPointers;
        public int ClientPointers;
    }

    public static class NativeMethods
    {
        /// <summary>
        /// SetLastError lets a false return be explained through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("dbghelp.dll", SetLastError = true)]
        public static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, IntPtr hFile, Enums.MINIDUMP_TYPE dumpType,
            IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);
    }
}

namespace de.BrileTia.Core.Windows.WinAPI.Kernel32
{
    public static class NativeMethods
    {
        /// <summary>
        /// The native thread id, which differs from the managed thread id.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();
    }
}
