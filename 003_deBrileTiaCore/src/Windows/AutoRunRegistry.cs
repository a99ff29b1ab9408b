using System;
using Microsoft.Win32;

namespace de.BrileTia.Core.Windows
{
    public enum AutoRunUserScope
    {
        CurrentUser = 0,
        LocalMachine = 1
    }

    /// <summary>
    /// The Windows autostart entry of one program: a value named after the executable under
    /// ...\CurrentVersion\Run of the current user or of the machine.
    /// </summary>
    public class AutoRunRegistry
    {
        internal const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";

        private readonly string command;
        private readonly RegistryKey root;
        private readonly string valueName;

        public AutoRunRegistry(string executable, string arguments, AutoRunUserScope scope)
        {
            this.command = "\"" + executable + "\"" + (string.IsNullOrEmpty(arguments) ? string.Empty : " " + arguments);
            this.valueName = System.IO.Path.GetFileNameWithoutExtension(executable);
            this.root = scope == AutoRunUserScope.LocalMachine ? Registry.LocalMachine : Registry.CurrentUser;
        }

        /// <summary>
        /// True when the entry starts this executable with these arguments; setting it writes or
        /// removes the entry.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                using (var key = this.root.OpenSubKey(RunKeyPath))
                {
                    return string.Equals(key?.GetValue(this.valueName) as string, this.command, StringComparison.OrdinalIgnoreCase);
                }
            }
            set
            {
                using (var key = this.root.CreateSubKey(RunKeyPath))
                {
                    if (value)
                    {
                        key.SetValue(this.valueName, this.command, RegistryValueKind.String);
                    }
                    else if (key.GetValue(this.valueName) != null)
                    {
                        key.DeleteValue(this.valueName);
                    }
                }
            }
        }
    }
}
