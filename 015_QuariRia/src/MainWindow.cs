/*
 * Shows the updater's main window and toggles a progress ring against the check button from App's
 * static status. F5 and the button start a check without notifications. Exit shuts down the whole
 * app.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace QuariRia
{
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {

        public MainWindow()
        {

            InitializeComponent();

            App.CheckingForUpdatesStatusChanged += App_CheckingForUpdatesStatusChanged;
            // Applied once with the current value, so a window opened during a check shows the
            // ring at once.
            App_CheckingForUpdatesStatusChanged(this, App.CheckingForUpdatesStatus);
            // A closed window is no longer updated, nor kept alive by the static event.
            Closed += (s, e) => App.CheckingForUpdatesStatusChanged -= App_CheckingForUpdatesStatusChanged;
        }

        /// <summary>
        /// True shows the ring and hides the button; false does the reverse.
        /// </summary>
        private void App_CheckingForUpdatesStatusChanged(object sender, bool e)
        {
            isLoadingProgressRing.Visibility = e ? Visibility.Visible : Visibility.Collapsed;
            checkForUpdatesButton.Visibility = e ? Visibility.Collapsed : Visibility.Visible;
        }

        private void CheckForUpdatesButton_Click(object sender, RoutedEventArgs e)
        {
            App.CheckForNewVersions(false);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Shuts the app down directly, so CloseToTaskTray does not keep it running.
            Application.Current.Shutdown();
        }

        private void MetroWindow_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                App.CheckForNewVersions(false);
            }
        }
    }
}
