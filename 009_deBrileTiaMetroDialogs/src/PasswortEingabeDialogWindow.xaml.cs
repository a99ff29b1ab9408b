/*
 * A dialog with a masked password input; Ok_Click ends it with true, and the caller then reads
 * Password.
 */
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
            this.InitializeComponent();
        }

        public string Password => this.password.Password;

        /// <summary>
        /// Any other way of closing leaves ShowDialog not true, so the caller returns null.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.SetDialogResultOrClose(true);
        }
    }
}
