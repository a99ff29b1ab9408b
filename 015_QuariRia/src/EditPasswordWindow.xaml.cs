/*
 * Fills a grid row by row with a name and a password box for each software, prefilled from the
 * stored passwords, and keeps each box under its AppKey. OK rebuilds the password list from the
 * non-empty boxes only, so clearing a box removes that password. The main window password is
 * stored as typed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace QuariRia
{
    /// <summary>
    /// Edits the main window's password and the install password of each application; an empty
    /// box means no password. The settings save themselves when they change.
    /// </summary>
    internal partial class EditPasswordWindow
    {
        private readonly Dictionary<string, PasswordBox> passwordBoxes = new Dictionary<string, PasswordBox>();

        public EditPasswordWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            mainWindowPassword.Password = App.Config.MainWindowPassword ?? string.Empty;

            foreach (var software in App.Softwares)
            {
                // The new row's index is the count before adding it, so the rows follow the
                // software order.
                var row = appPasswords.RowDefinitions.Count;
                appPasswords.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var name = new TextBlock { Text = software.Name, Margin = new Thickness(0, 2, 10, 2), VerticalAlignment = VerticalAlignment.Center };
                var box = new PasswordBox { Margin = new Thickness(0, 2, 0, 2) };
                // A missing password shows as an empty box.
                box.Password = App.Config.AppPasswords.Find(p => p.AppID == software.AppKey)?.Password ?? string.Empty;
                Grid.SetRow(name, row);
                Grid.SetRow(box, row);
                Grid.SetColumn(box, 1);
                appPasswords.Children.Add(name);
                appPasswords.Children.Add(box);
                // Indexer assignment, so a repeated AppKey keeps only the last box.
                passwordBoxes[software.AppKey] = box;
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            var passwords = new List<AppPasswordSetting>();
            foreach (var box in passwordBoxes)
            {
                if (box.Value.Password.Length > 0)
                {
                    passwords.Add(new AppPasswordSetting { AppID = box.Key, Password = box.Value.Password });
                }
            }
            App.Config.AppPasswords = passwords;
            // An empty box assigns empty text here, not null.
            App.Config.MainWindowPassword = mainWindowPassword.Password;
            DialogResult = true;
        }
    }
}
