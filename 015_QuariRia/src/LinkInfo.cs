/*
 * Describes where shortcuts to an application's executable would go. LinkInfo builds one desktop
 * and one start menu LinkPath for an executable of a Software, and each LinkPath records whether
 * its shortcut file already exists and whether one should be generated, raising change
 * notification for binding. A WPF value converter formats DateTime values for display.
 */
using System.IO;

namespace QuariRia
{
  class LinkInfo
  {
    public LinkInfo(string exePath, Software software)
    {
      this.ExePath = exePath;
      // The file name without extension, such as "Tool" for "C:\x\Tool.exe", is also what LinkPath
      // uses as AppName.
      this.FileName = Path.GetFileNameWithoutExtension(ExePath);

      this.Software = software;
      this.StartMenu = new StartMenuLinkPath(ExePath, this.Software);
      this.Desktop = new DesktopLinkPath(ExePath, this.Software);
    }

    public DesktopLinkPath Desktop { get; }

    public string ExePath { get; }

    public string FileName { get; }

    public Software Software { get; }

    public StartMenuLinkPath StartMenu { get; }

    public LinkPath[] GetPaths()
    {
      // The desktop path comes first, then the start menu path.
      return new LinkPath[] { Desktop, StartMenu };
    }


  }

  internal abstract class LinkPath : de.BrileTia.Core.UI.NotifyBase
  {
    public LinkPath(string exePath, Software software)
    {
      this.AppName = System.IO.Path.GetFileNameWithoutExtension(exePath);

      this.Software = software;

      // The abstract Path is read here inside the base constructor; the derived override runs
      // before the derived constructor body, so it may rely only on AppName and Software, which
      // are set above.
      this.Exists = System.IO.File.Exists(Path);


      // By default a shortcut is preselected only when one already exists; derived classes may
      // override this in their constructors.
      this.GenerateLink = Exists;
    }

    public string AppName { get; }

    public bool Exists { get; }

    private bool _GenerateLink;

    public bool GenerateLink
    {
      get { return _GenerateLink; }
      set
      {
        _GenerateLink = value;
        RaisePropertyChanged("GenerateLink");
      }
    }

    public string PackageName => this.Software.Name;

    public Software Software { get; }

    public abstract string Path { get; }

    public string WorkDir => this.Software.Path;

  }

}

// ReSharper disable once CheckNamespace We use the same namespace for all folders
namespace QuariRia
{
  class NullableDateTimeToString : System.Windows.Data.IValueConverter
  {
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is System.DateTime)
      {
        // The "g" pattern gives short date and short time in the current thread culture, since the
        // culture argument is not passed on.
        return ((System.DateTime)value).ToString("g");
      }
      // Any non-DateTime value, including null, shows as null.
      return null;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // One-way only: binding back to the source always throws.
      throw new System.NotSupportedException();
    }
  }
}
