using System;

namespace QuariRia
{
    /// <summary>
    /// How <see cref="Installer.InstallVersion"/> installs.
    /// </summary>
    [Flags]
    public enum InstallerFlags
    {
        None = 0,
        /// <summary>
        /// Tray notifications when the download or the installation has finished.
        /// </summary>
        Notifications = 1,
        /// <summary>
        /// Started without the user: only when <see cref="Software.CanAutoInstall"/>, and errors
        /// creating folders are not shown.
        /// </summary>
        IsAutoInstall = 2,
        /// <summary>
        /// Download the file, do not install it.
        /// </summary>
        JustDownload = 4,
        /// <summary>
        /// The user chose the version, so later automatic installs leave it alone.
        /// </summary>
        IsManualVersionSelect = 8
    }

    /// <summary>
    /// What happens to a catalogue entry that the registration does not contain.
    /// </summary>
    public enum HideMode
    {
        Undefined = 0,
        /// <summary>
        /// Left out of the list.
        /// </summary>
        Hide = 1,
        /// <summary>
        /// Listed, but nothing can be done with it.
        /// </summary>
        Disable = 2
    }

    [Flags]
    public enum AvalibleVersionInfoFlags
    {
        None = 0,
        /// <summary>
        /// The install folder is not cleaned before installing.
        /// </summary>
        DisableCleanup = 1,
        /// <summary>
        /// The application always lives in its default folder.
        /// </summary>
        DisablePathChange = 2,
        /// <summary>
        /// No links are offered after the first installation.
        /// </summary>
        NoLink = 4
    }
}
