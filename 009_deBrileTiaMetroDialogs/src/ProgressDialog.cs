using System;
using de.BrileTia.Core.UI;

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
        /// Shows the window until <see cref="Close"/> is called or the user cancels.
        /// </summary>
        public void ShowDialog()
        {
            ProgressDialogWindow created;
            lock (sync)
            {
                if (closeRequested)
                {
                    return;
                }
                created = window = new ProgressDialogWindow(MetroMessageBox.CreateSettings(Title, false), this);
            }
            created.ShowDialog();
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
