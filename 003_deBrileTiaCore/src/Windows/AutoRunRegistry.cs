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

        public AutoRunRegistry(string executable, string arguments, AutoRunUserScope scope)
        {
            Executable = executable;
            Arguments = arguments;
            Scope = scope;
        }

        private string Arguments { get; }
        private string Executable { get; }
        private AutoRunUserScope Scope { get; }

        private string Command => "\"" + Executable + "\"" + (string.IsNullOrEmpty(Arguments) ? string.Empty : " " + Arguments);

        private string ValueName => System.IO.Path.GetFileNameWithoutExtension(Executable);

        /// <summary>
        /// True when the entry starts this executable with these arguments; setting it writes or
        /// removes the entry.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                using (var key = Root.OpenSubKey(RunKeyPath))
                {
                    return string.Equals(key?.GetValue(ValueName) as string, Command, StringComparison.OrdinalIgnoreCase);
                }
            }
            set
            {
                using (var key = Root.CreateSubKey(RunKeyPath))
                {
                    if (value)
                    {
                        key.SetValue(ValueName, Command, RegistryValueKind.String);
                    }
                    else if (key.GetValue(ValueName) != null)
                    {
                        key.DeleteValue(ValueName);
                    }
                }
            }
        }

        private RegistryKey Root => Scope == AutoRunUserScope.LocalMachine ? Registry.LocalMachine : Registry.CurrentUser;
    }
}
