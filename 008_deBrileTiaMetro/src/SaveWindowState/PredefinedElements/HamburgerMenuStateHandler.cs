/*
 * Saves and restores whether a MahApps HamburgerMenu pane is open, as a nullable bool.
 */
using de.BrileTia.UI.SaveWindowState.PredefinedElements;
using MahApps.Metro.Controls;

namespace de.BrileTia.Metro.SaveWindowState.PredefinedElements {
    public sealed class HamburgerMenuStateHandler : BoolValueStateHandler<HamburgerMenu> {
        protected override bool? GetValue(HamburgerMenu obj) {
            return obj.IsPaneOpen;
        }
        protected override void SetValue(HamburgerMenu obj, bool? value) {
            // A null saved value opens the pane.
            obj.IsPaneOpen = value ?? true;
        }
    }
}
