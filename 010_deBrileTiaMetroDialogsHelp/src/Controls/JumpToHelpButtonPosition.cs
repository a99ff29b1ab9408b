using System.Windows;
using System.Windows.Controls;

namespace de.BrileTia.Metro.Dialogs.Help.Controls
{
    /// <summary>
    /// Wie nennt man die Position des Links zur Hilfe, relativesiertz zu den Buttons
    /// </summary>
    public enum JumpToHelpButtonPosition
    {
        /// <summary>
        /// Der Sprung-Link wird nicht angezeigt.
        /// </summary>
        None,

        /// <summary>
        /// Der Sprung-Link wird links angezeigt.
        /// </summary>
        Left,

        /// <summary>
        /// Der Sprung-Link wird oberhalb der Buttons angezeigt und rechts ausgerichtet.
        /// </summary>
        Top,

        /// <summary>
        /// Der Sprung-Link wird rechts angezeigt.
        /// </summary>
        Right,

        /// <summary>
        /// Der Sprung-Link wird unterhalb der Buttons angezeigt.
        /// </summary>
        Bottom,
    }
}
