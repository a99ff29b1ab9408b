using System;
using System.Windows;
using de.BrileTia.Core.UI;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// A modal progress window for work that runs on another thread. The work may set the progress
    /// and call <see cref="Close"/> from its thread, also before <see cref="ShowDialog"/> has shown
    /// the window; then ShowDialog returns at once.
    /// </summary>
    public class ProgressDialog : NotifyProgress
    {
        private readonly object sync = new object();
        private bool closeRequested;
        private ProgressDialogWindow window;

        public string Title { get; set; }

        /// <summary>
        /// Shows the window until <see cref="Close"/> is called or the user cancels; true when it
        /// was closed by Close.
        /// </summary>
        public bool ShowDialog()
        {
            ProgressDialogWindow created;
            lock (sync)
            {
                if (closeRequested)
                {
                    return true;
                }
                var owner = MetroMessageBox.GetOwner();
                var settings = new DialogSettings(Title, false, false,
                    owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner, new KeyAction[0], null, owner);
                created = window = new ProgressDialogWindow(settings, this);
            }
            created.ShowDialog();
            return created.CloseRequested;
        }

        public void Close()
        {
            ProgressDialogWindow shown;
            lock (sync)
            {
                closeRequested = true;
                shown = window;
            }
            // Queued on the window's thread, the close runs once its modal loop has started.
            shown?.Dispatcher.BeginInvoke(new Action(() =>
            {
                shown.CloseRequested = true;
                if (shown.IsVisible)
                {
                    shown.Close();
                }
            }));
        }
    }
}
