using System;
using System.Windows;
using de.BrileTia.Core;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// Message boxes in the program's own window style. Every call may come from any thread: the
    /// box is shown on the UI thread and the caller gets the user's answer.
    /// </summary>
    public static class MetroMessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            return Show(text, caption, button, image, WindowStartupLocation.CenterOwner, false, true, null, null, null, null);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxImage icon)
        {
            return Show(text, caption, MessageBoxButton.OK, icon);
        }

        /// <summary>
        /// The last four strings caption the OK, Cancel, No and Yes buttons; null keeps the
        /// default caption.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image,
            WindowStartupLocation startupLocation, bool topmost, bool showInTaskbar,
            string okCaption, string cancelCaption, string noCaption, string yesCaption)
        {
            return OnUiThread(() =>
            {
                var window = new MetroMessageBoxWindow(CreateSettings(caption, topmost, startupLocation), text, button, image, okCaption, cancelCaption, noCaption, yesCaption)
                {
                    ShowInTaskbar = showInTaskbar
                };
                window.ShowDialog();
                return window.Result;
            });
        }

        /// <summary>
        /// Shows the exception with its inner exceptions and stack traces.
        /// </summary>
        public static MessageBoxResult ShowError(Exception exception, MessageBoxButton button)
        {
            return OnUiThread(() => Show(exception.ToDetailedString(), StringResourceLoader.Instance.FindString("error"), button, MessageBoxImage.Error));
        }

        /// <summary>
        /// Settings of a dialog over the application's active window, else its visible main
        /// window; without either, centred on the screen.
        /// </summary>
        internal static DialogSettings CreateSettings(string title, bool topmost, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner)
        {
            var owner = GetOwner();
            if (owner == null && startupLocation == WindowStartupLocation.CenterOwner)
            {
                startupLocation = WindowStartupLocation.CenterScreen;
            }
            return new DialogSettings(title, topmost, false, startupLocation, new KeyAction[0], null, owner);
        }

        /// <summary>
        /// Runs <paramref name="show"/> on the UI thread and waits for its result.
        /// </summary>
        internal static T OnUiThread<T>(Func<T> show)
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher != null && !dispatcher.CheckAccess() ? dispatcher.Invoke(show) : show();
        }

        /// <summary>
        /// The active window of the application, else its visible main window.
        /// </summary>
        internal static Window GetOwner()
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }
            foreach (Window window in application.Windows)
            {
                if (window.IsActive && window.IsVisible)
                {
                    return window;
                }
            }
            return application.MainWindow != null && application.MainWindow.IsVisible ? application.MainWindow : null;
        }
    }
}
