using de.BrileTia.Core.UI;
using System.ComponentModel;

namespace de.BrileTia.Updater.Net45.Dialogs
{
    /// <summary>
    /// One change log, shown as a tab with its name and lazily loaded text.
    /// </summary>
    public interface IChangeLog : INotifyPropertyChanged
    {
        IAsyncLazy<string> Content { get; }
        string Name { get; }
    }

    /// <summary>
    /// Source providing availablle changelogs
    /// </summary>
    public interface IChangeLogSource
    {
        /// <summary>
        /// Gets all changelogs provided by this source.
        /// is called every time teh view is opened.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IEnumerable<IChangeLog> GetChangeLogs();
    }
}
