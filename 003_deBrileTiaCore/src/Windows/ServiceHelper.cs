/*
 * Looks up Windows services, by name through ServiceController or by executable through the
 * ImagePath values under the services registry key. GetExecutable cuts each command line down to a
 * full file path so it can be compared with the wanted file regardless of case.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;

namespace de.BrileTia.Core.Windows
{
    /// <summary>
    /// Windows services, found by name or by the path of their executable.
    /// </summary>
    public static class ServiceHelper
    {
        private const string ServicesKeyPath = @"SYSTEM\CurrentControlSet\Services";

        /// <summary>
        /// The name of the service whose image path is <paramref name="executable"/>; throws when no
        /// service runs that file.
        /// </summary>
        public static string GetNameByPath(string executable)
        {
            var wanted = Path.GetFullPath(executable);
            using (var services = Registry.LocalMachine.OpenSubKey(ServicesKeyPath))
            {
                // A missing services key yields no names, so the search ends in the exception
                // below; the first subkey whose executable matches wins.
                foreach (var name in services?.GetSubKeyNames() ?? new string[0])
                {
                    using (var service = services.OpenSubKey(name))
                    {
                        var imagePath = service?.GetValue("ImagePath") as string;
                        if (imagePath != null && string.Equals(GetExecutable(imagePath), wanted, StringComparison.OrdinalIgnoreCase))
                        {
                            return name;
                        }
                    }
                }
            }
            throw new InvalidOperationException($"No service runs '{executable}'!");
        }

        public static bool IsInstalled(string name)
        {
            return ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, name, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsRunning(string name)
        {
            using (var service = new ServiceController(name))
            {
                // For a name that is not installed, reading Status throws, so callers can check
                // IsInstalled first.
                return service.Status == ServiceControllerStatus.Running;
            }
        }

        /// <summary>
        /// The executable of a command line such as <c>"C:\A B\s.exe" -run</c> or
        /// <c>C:\s.exe -run</c>.
        /// </summary>
        private static string GetExecutable(string imagePath)
        {
            // Expands variables such as %SystemRoot% so the path can be made absolute.
            var path = Environment.ExpandEnvironmentVariables(imagePath.Trim());
            if (path.StartsWith("\""))
            {
                // Keeps the text between the quotes: in "C:\A B\s.exe" -run the closing quote is
                // at 13, giving C:\A B\s.exe; without a closing quote the length is clamped to 0.
                path = path.Substring(1, Math.Max(0, path.IndexOf('"', 1) - 1));
            }
            else
            {
                var exe = path.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                if (exe >= 0)
                {
                    // Cuts after the first ".exe", so C:\s.exe -run becomes C:\s.exe; a line
                    // without .exe stays whole.
                    path = path.Substring(0, exe + 4);
                }
            }
            try
            {
                return Path.GetFullPath(path);
            }
            catch (Exception)
            {
                // A path that GetFullPath rejects comes back as it is, so one bad entry does not
                // stop the search.
                return path;
            }
        }
    }
}
