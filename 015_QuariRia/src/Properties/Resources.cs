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
        private static Icon _AppIcon;
        private static string _selfinstall_bat;

        /// <summary>
        /// The version of this build.
        /// </summary>
        public static string CurrentBuildNumber => typeof(Resources).Assembly.GetName().Version.ToString();

        /// <summary>
        /// The tray icon.
        /// </summary>
        public static Icon AppIcon => _AppIcon ?? (_AppIcon = new Icon(Open("QuariRia.Resources.AppIcon.ico")));

        /// <summary>
        /// The script that finishes the updater's update of itself (see Installer.SelfInstall).
        /// </summary>
        public static string selfinstall_bat
        {
            get
            {
                if (_selfinstall_bat == null)
                {
                    using (var reader = new StreamReader(Open("QuariRia.Resources.selfinstall.bat")))
                    {
                        _selfinstall_bat = reader.ReadToEnd();
                    }
                }
                return _selfinstall_bat;
            }
        }

        private static Stream Open(string name) => Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
    }
}
