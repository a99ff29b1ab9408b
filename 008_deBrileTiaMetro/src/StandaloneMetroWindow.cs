using System;
using de.BrileTia.UI.Dialogs;
using de.BrileTia.UI.Resources;
using MahApps.Metro.Controls;

[assembly: de.BrileTia.UI.SaveWindowState.StateElementHandler(typeof(de.BrileTia.Metro.Controls.DateTimeRangePickerStateHandler))]
[assembly: de.BrileTia.UI.SaveWindowState.StateElementHandler(typeof(de.BrileTia.Metro.SaveWindowState.PredefinedElements.HamburgerMenuStateHandler))]

namespace de.BrileTia.Metro
{
    /// <summary>
    /// A window that brings its part's strings and sets itself up from dialog settings: title,
    /// topmost, start location, owner, key actions and saved states.
    /// </summary>
    public class StandaloneMetroWindow : MetroWindow
    {
        public StandaloneMetroWindow(DictionaryResourceLoaderBase loader, IDialogSettings settings)
        {
            Loader = loader;
            if (loader != null)
            {
                Resources.MergedDictionaries.Add(loader.Resources);
            }
            settings?.ApplyTo(this);
        }

        public DictionaryResourceLoaderBase Loader { get; }
    }
}
