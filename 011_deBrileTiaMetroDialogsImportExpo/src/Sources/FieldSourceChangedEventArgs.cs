using de.BrileTia.Core;
using System;

namespace de.BrileTia.Metro.Dialogs.ImportExport.Sources
{
    /// <summary>
    /// Contains data about a <see cref="FieldSourceBase.OnChanged"/> event.
    /// </summary>
    public sealed class FieldSourceChangedEventArgs : EventArgs
    {
        internal FieldSourceChangedEventArgs(FieldSourceReloadKind kind)
        {
            // Tells listeners how much of the field source has to be reloaded.
            ReloadKind = kind;
        }

        /// <summary>
        /// Gets the kind of reload.
        /// </summary>
        public FieldSourceReloadKind ReloadKind { get; }
    }
}
