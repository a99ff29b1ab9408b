using de.BrileTia.Core.Windows.WinAPI.Dbghelp;
using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace de.BrileTia.Core.Diagnostics
{
    /// <summary>
    /// Contains different Debugging functions
    /// </summary>
    public class Debugging
    {
        /// <summary>
        /// Creates a Dump of a given <see cref="Process"/>
        /// </summary>
        /// <param name="file">The DumpFile</param>
        /// <param name="process">The <see cref="Process"/></param>
        /// <returns><see langword="true"/>if successful, otherwise <see langword="false"/></returns>
        public static bool Dump(string file, Process process)
        {
            return Dump(file, process, false, null);
        }

        /// <summary>
        /// Creates a Dump of a given <see cref="Process"/>
        /// </summary>
        /// <param name="file">The DumpFile</param>
        /// <param name="process">The <see cref="Process"/></param>
        /// <param name="includeExceptionInfo"><see langword="true"/> to include Exception information, otherwise <see langword="false"/></param>
        /// <param name="nativeThreadID">The native ID of the thread whose Exception information is included</param>
        /// <returns><see langword="true"/>if successful, otherwise <see langword="false"/></returns>
        public static bool Dump(string file, Process process, bool includeExceptionInfo, uint? nativeThreadID)
        {
            if (process == null)
            {
                throw new ArgumentNullException(nameof(process));
            }

            // A zero ID is rejected along with null, because the exception information has to name
            // a real thread.
            if (includeExceptionInfo && (nativeThreadID == null || nativeThreadID == 0))
            {
                throw new ArgumentNullException(nameof(nativeThreadID));
            }

            IntPtr exceptionBytes = IntPtr.Zero;
            if (includeExceptionInfo)
            {
                // The block is allocated before the file is opened and freed after the dump is
                // written, since MiniDumpWriteDump reads it during the call.
                exceptionBytes = GetExceptionInfo(nativeThreadID.Value);
            }

            bool result;
            try
            {
                // FileMode.Create truncates any existing file, and FileShare.None keeps other openers
                // out until the dump has been written.
                using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    // The raw handle is only valid inside this using block, so the call must complete
                    // before the stream is disposed.
                    result = NativeMethods.MiniDumpWriteDump(
                        process.Handle,
                        process.Id,
                        stream.SafeFileHandle.DangerousGetHandle(),
                        Enums.MINIDUMP_TYPE.MiniDumpWithFullMemory,
                        exceptionBytes,
                        IntPtr.Zero,
                        IntPtr.Zero
                    );
                }
            }
            finally
            {
                // The block is freed also when opening the file or writing the dump throws.
                if (exceptionBytes != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(exceptionBytes);
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a Dump of the current Exception Processing thread
        /// </summary>
        /// <param name="file">The DumpFile</param>
        /// <returns><see langword="true"/>if successful, otherwise <see langword="false"/></returns>
        public static bool DumpCurrentException(string file)
        {
            // The thread ID comes from the calling thread, so this has to run on the thread that
            // is handling the exception.
            return Dump(
                file,
                Process.GetCurrentProcess(),
                true,
                Windows.WinAPI.Kernel32.NativeMethods.GetCurrentThreadId()
                );
        }

        /// <summary>
        /// Creates a Dump of the current Process
        /// </summary>
        /// <param name="file">The DumpFile</param>
        /// <returns><see langword="true"/>if successful, otherwise <see langword="false"/></returns>
        public static bool DumpCurrentProcess(string file)
        {
            return Dump(
                file,
                Process.GetCurrentProcess()
                );
        }

        #region Debug Helper

        /// <summary>
        /// Returns unmanaged memory that the caller must release with Marshal.FreeHGlobal.
        /// </summary>
        private static IntPtr GetExceptionInfo(uint nativeThreadID)
        {
            MINIDUMP_EXCEPTION_INFORMATION exceptionInfo = new MINIDUMP_EXCEPTION_INFORMATION()
            {
                ClientPointers = 1,
                ExceptionPointers = Marshal.GetExceptionPointers(),
                ThreadId = nativeThreadID
            };

            // GetExceptionPointers returns zero outside exception handling, so this throws before
            // anything is allocated.
            if (exceptionInfo.ExceptionPointers == IntPtr.Zero)
            {
                throw new InvalidOperationException("Marshal.GetExceptionPointers() returned NULL! No Exception was found!");
            }

            IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(exceptionInfo));
            Marshal.StructureToPtr(exceptionInfo, data, false);

            return data;
        }

        #endregion Debug Helper
    }
}
