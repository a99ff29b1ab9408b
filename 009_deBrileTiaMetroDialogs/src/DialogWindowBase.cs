using System;
using de.BrileTia.UI.Dialogs;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// Base of the dialog windows: set up from the dialog's settings, with the dialogs' strings.
    /// </summary>
    public class DialogWindowBase : StandaloneMetroWindow
    {
        public DialogWindowBase(IDialogSettings settings) : base(StringResourceLoader.Instance, settings)
        {
        }

        /// <summary>
        /// Ends a modal window with <paramref name="result"/>; a modeless one is closed.
        /// </summary>
        public void SetDialogResultOrClose(bool? result)
        {
            try
            {
                DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                Close();
            }
        }
    }

    /// <summary>
    /// A dialog whose window is a Metro window.
    /// </summary>
    public abstract class MetroDialogBase : DialogBase<MahApps.Metro.Controls.MetroWindow>
    {
    }
}
