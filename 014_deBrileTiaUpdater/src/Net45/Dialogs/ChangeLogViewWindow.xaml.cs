/*
 * Window code-behind that builds the view model from the dialog, selects the first tab once
 * changelogs are loaded, and closes on the Close button.
 */
using de.BrileTia.Core;
using System.Collections.ObjectModel;
using System.Windows;

namespace de.BrileTia.Updater.Net45.Dialogs
{
    /// <summary>
    /// Interaction logic for ChangeLogViewWindow.xaml
    /// </summary>
    partial class ChangeLogViewWindow : Metro.StandaloneMetroWindow
    {
        private readonly ChangeLogViewViewModel viewModel;

        public ChangeLogViewWindow(ChangeLogViewDialog dialog) : base(StringResourceLoader.Instance, dialog)
        {
            InitializeComponent();
            this.viewModel = new ChangeLogViewViewModel(dialog);
            this.DataContext = viewModel;
            this.viewModel.ItemsLoaded += ViewModel_ItemsLoaded;
            // Without this, the dialog's source collection would keep resetting this view model
            // after the window has closed.
            this.Closed += (s, e) => dialog.Sources.Changed -= this.viewModel.Sources_Changed;
        }

        private void ViewModel_ItemsLoaded(object sender, ObservableCollection<IChangeLog> e)
        {
            if (!e.IsEmpty())
            {
                // Dispatcher.Invoke sets the selection on the tab control's thread, whichever
                // thread raised ItemsLoaded; an empty list leaves the selection unchanged.
                this.tabControl.Dispatcher.Invoke(() => this.tabControl.SelectedIndex = 0);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TabControl_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            if (tabControl.Items.Count > 0)
            {
                tabControl.SelectedIndex = 0;
            }
            else
                tabControl.SelectedIndex = -1;
        }
    }
}
