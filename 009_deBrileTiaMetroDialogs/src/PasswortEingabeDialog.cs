using System.Windows;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    public static class PasswortEingabeDialog
    {
        /// <summary>
        /// Asks for a password; null when the user cancels. May be called from any thread.
        /// </summary>
        public static string Show(string title)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                return dispatcher.Invoke(() => Show(title));
            }
            var owner = MetroMessageBox.GetOwner();
            var settings = new DialogSettings(title, owner == null, false,
                owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner, new KeyAction[0], null, owner);
            var window = new PasswortEingabeDialogWindow(settings);
            return window.ShowDialog() == true ? window.Password : null;
        }
    }
}
