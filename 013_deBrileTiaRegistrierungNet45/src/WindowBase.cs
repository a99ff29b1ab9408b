/*
 * Base for this assembly's windows: a standalone Metro window given the shared string loader and
 * dialog settings that centre it on its owner with no key actions.
 */
using System;
using System.Windows;
using de.BrileTia.Metro;
using de.BrileTia.UI.Dialogs;
using de.BrileTia.UI.Resources;

namespace de.BrileTia.Registrierung.Net45
{
    internal class WindowBase : StandaloneMetroWindow
    {
        #region Constructor

        public WindowBase()
            : base(StringResourceLoader.Instance, new DialogSettings(null, true, false, WindowStartupLocation.CenterOwner, Array.Empty<KeyAction>()))
        {
        }

        #endregion
    }
}
