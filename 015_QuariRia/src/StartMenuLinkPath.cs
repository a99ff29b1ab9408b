/*
 * Start menu shortcut at StartMenuDirectory\package name\executable name.lnk, always preselected
 * for generation whether or not it already exists.
 */
using de.BrileTia.Core.IO;
using System.IO;

namespace QuariRia
{
  internal class StartMenuLinkPath : LinkPath
  {
    public StartMenuLinkPath(string exePath, Software software) : base(exePath, software)
    {
      this.GenerateLink = true;
    }

    public override string Path => System.IO.Path.Combine(LSPath.StartMenuDirectory, this.PackageName, this.AppName + ".lnk");
  }
}
