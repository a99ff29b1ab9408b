using System;
using System.Linq;
using System.Windows;
using de.BrileTia.Updater;

namespace QuariRia
{
    /// <summary>
    /// Lets the user pick one of the versions of a software that may be installed; the installed
    /// one is preselected.
    /// </summary>
    internal partial class SelectVersionDialog
    {
        public SelectVersionDialog(Software software, Version installedVersion)
        {
            InitializeComponent();
            DataContext = software;
            Owner = Application.Current.MainWindow;
            versions.SelectedItem = software.FilteredAvalibleApplicationVersions?.FirstOrDefault(v => v.Version == installedVersion)
                                    ?? software.NewestVersion;
        }

        public VersionInfo SelectedInfo => versions.SelectedItem as VersionInfo;

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedInfo != null)
            {
                DialogResult = true;
            }
        }
    }
}
