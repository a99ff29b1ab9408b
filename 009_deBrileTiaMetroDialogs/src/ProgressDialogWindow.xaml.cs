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
            DataContext = progress;
            InitializeComponent();
            Loaded += (s, e) =>
            {
                if (CloseRequested)
                {
                    Close();
                }
            };
        }

        internal bool CloseRequested { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = !CloseRequested && !progress.CanCancel;
            if (!e.Cancel && !CloseRequested)
            {
                progress.Cancel();
            }
            base.OnClosing(e);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
