/*
 * Routed event arguments that carry a file path along with the event and its source.
 */
using System.Windows;

namespace de.BrileTia.Metro.Controls
{
    public class FilePathChangedEventArgs : RoutedEventArgs
    {
        public FilePathChangedEventArgs(RoutedEvent routedEvent, object source, string path) : base(
            routedEvent, source)
        {
            Path = path;
        }
        public string Path { get; }
    }
}
