/*
 * Binds the window to the ProgressDialog and screens each close in OnClosing. A close set up
 * through CloseRequested always passes. A user's close passes only when the progress allows
 * cancelling, and then it also cancels the progress.
 */
using System.ComponentModel;
using System.Windows;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// Shows a <see cref="ProgressDialog"/>; the user may close it only by cancelling, and only when
    /// cancelling is allowed.
    /// </summary>
    internal partial class ProgressDialogWindow : DialogWindowBase
    {
        private readonly ProgressDialog progress;

        public ProgressDialogWindow(IDialogSettings settings, ProgressDialog progress) : base(settings)
        {
            this.progress = progress;
            this.DataContext = progress;
            this.InitializeComponent();
            // A close that was requested before the window had loaded is carried out here, once it
            // has.
            this.Loaded += (s, e) =>
            {
                if (this.CloseRequested)
                {
                    this.Close();
                }
            };
        }

        internal bool CloseRequested { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = !this.CloseRequested && !this.progress.CanCancel;
            if (!e.Cancel && !this.CloseRequested)
            {
                this.progress.Cancel();
            }
            base.OnClosing(e);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // This goes through OnClosing, so the button cancels only when cancelling is allowed.
            this.Close();
        }
    }
}
