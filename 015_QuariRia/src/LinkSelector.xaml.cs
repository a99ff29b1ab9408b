using System.Collections.Generic;
using System.Windows;

namespace QuariRia
{
    /// <summary>
    /// Lets the user switch the desktop and start menu link of each executable on or off.
    /// </summary>
    internal partial class LinkSelector
    {
        public LinkSelector(List<LinkInfo> linkInfos)
        {
            InitializeComponent();
            links.ItemsSource = linkInfos;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
