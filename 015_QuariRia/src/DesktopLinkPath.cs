/*
 * Gives LinkPath the location of a ".lnk" shortcut on the current user's desktop, with AppName as
 * the file name.
 */
using System.IO;

namespace QuariRia
{
    class DesktopLinkPath : LinkPath
    {
        public DesktopLinkPath(string exePath, Software software)
            : base (exePath, software)
        {
        }

        public override string Path
        {
            get
            {
                // The desktop folder is looked up again on every read, so the path follows any
                // change to it.
                var StartMenuFolder =
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                return System.IO.Path.Combine(StartMenuFolder, AppName + ".lnk");
            }
        }
    }
}
