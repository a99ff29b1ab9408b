using System.Drawing;
using System.IO;
using System.Reflection;

namespace QuariRia.Properties
{
    /// <summary>
    /// The program's build number and the files it carries inside.
    /// </summary>
    internal static class Resources
    {
        private static Icon appIcon;
        private static string selfinstallBat;

        /// <summary>
        /// The version of this build.
        /// </summary>
        public static string CurrentBuildNumber => typeof(Resources).Assembly.GetName().Version.ToString();

        /// <summary>
        /// The tray icon.
        /// </summary>
        public static Icon AppIcon => appIcon ?? (appIcon = new Icon(Open("QuariRia.Resources.AppIcon.ico")));

        /// <summary>
        /// The script that finishes the updater's update of itself (see Installer.SelfInstall).
        /// </summary>
        public static string selfinstall_bat
        {
            get
            {
                if (selfinstallBat == null)
                {
                    using (var reader = new StreamReader(Open("QuariRia.Resources.selfinstall.bat")))
                    {
                        selfinstallBat = reader.ReadToEnd();
                    }
                }
                return selfinstallBat;
            }
        }

        private static Stream Open(string name) => Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
    }
}
