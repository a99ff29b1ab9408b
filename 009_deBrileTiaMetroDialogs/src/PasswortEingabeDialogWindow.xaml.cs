using System.Windows;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// A masked password input with OK and Cancel.
    /// </summary>
    internal partial class PasswortEingabeDialogWindow : DialogWindowBase
    {
        public PasswortEingabeDialogWindow(IDialogSettings settings) : base(settings)
        {
            InitializeComponent();
        }

        public string Password => password.Password;

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResultOrClose(true);
        }
    }
}
