using System;
using System.IO;

namespace de.BrileTia.Core.IO
{
    /// <summary>
    /// The maker's folders: settings under the user's application data, applications under the
    /// user's local application data, links in the start menu; each in a folder "Nordwerk".
    /// </summary>
    public static class LSPath
    {
        public const string MakerFolderName = "Nordwerk";

        /// <summary>
        /// Default parent folder of the installed applications.
        /// </summary>
        public static string ApplicationDIrectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), MakerFolderName);

        /// <summary>
        /// The maker's settings folder; created when missing.
        /// </summary>
        public static string SettingsDirectory =>
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), MakerFolderName)).FullName;

        /// <summary>
        /// The maker's folder in the user's start menu programs.
        /// </summary>
        public static string StartMenuDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), MakerFolderName);

        /// <summary>
        /// The settings folder of one application; created when missing.
        /// </summary>
        public static string GetAppSettingsDirectory(string application)
        {
            if (string.IsNullOrWhiteSpace(application))
            {
                throw new ArgumentException("No application name!", nameof(application));
            }
            return Directory.CreateDirectory(Path.Combine(SettingsDirectory, application)).FullName;
        }
    }
}
