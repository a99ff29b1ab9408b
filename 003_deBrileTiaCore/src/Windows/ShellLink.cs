/*
 * Creates a shortcut by instantiating the shell's link object through COM, setting its target and
 * working directory through IShellLinkW, and saving it through its IPersistFile interface. The COM
 * object is released whether saving succeeds or throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace de.BrileTia.Core.Windows
{
    /// <summary>
    /// Writes Windows shortcut (.lnk) files through the shell's IShellLink.
    /// </summary>
    public static class ShellLink
    {
        public static void Create(string linkPath, string target, string arguments = null, string workingDirectory = null)
        {
            // new on a ComImport class creates the COM object named by its Guid, and the cast
            // queries that object for IShellLinkW.
            var link = (IShellLinkW)new ShellLinkCoClass();
            try
            {
                link.SetPath(target);
                // Without a working directory, the folder of the target is used.
                link.SetWorkingDirectory(workingDirectory ?? System.IO.Path.GetDirectoryName(target));
                ((IPersistFile)link).Save(linkPath, true);
            }
            finally
            {
                // Releases the runtime callable wrapper at once instead of waiting for the garbage
                // collector.
                Marshal.ReleaseComObject(link);
            }
        }

        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLinkCoClass
        {
        }

        /// <summary>
        /// An IUnknown-based interface is called by vtable slot, so every method must stay here in
        /// this exact order; removing or reordering one would make calls land on the wrong native
        /// method.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, int fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, int fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }
    }
}
