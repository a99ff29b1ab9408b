namespace de.BrileTia.Metro.Dialogs
{
    public static class PasswortEingabeDialog
    {
        /// <summary>
        /// Asks for a password; null when the user cancels. May be called from any thread.
        /// </summary>
        public static string Show(string title)
        {
            return MetroMessageBox.OnUiThread(() =>
            {
                var window = new PasswortEingabeDialogWindow(MetroMessageBox.CreateSettings(title, MetroMessageBox.GetOwner() == null));
                return window.ShowDialog() == true ? window.Password : null;
            });
        }
    }
}
