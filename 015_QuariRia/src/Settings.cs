/*
 * Holds the user settings as a serializable object whose setters raise change notifications, so
 * the UI can bind to it directly. Field initializers give the values of a fresh instance, for
 * example automatic downloads on and an update check every 60 minutes. The two list properties
 * never return null. The download directory getter replaces empty or root-like values with a
 * default folder name. The main window password is kept for XML only in its encrypted form.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Xml.Serialization;
using de.BrileTia.Core;
using de.BrileTia.Core.IO;
using de.BrileTia.Core.UI;
using de.BrileTia.Registrierung;

namespace QuariRia
{
    [Serializable]
    public class Settings : NotifyBase
    {
        /// <summary>
        /// A relative folder name used whenever DownloadDirectory holds no usable value;
        /// DownloadDirectoryIsDefault compares against it.
        /// </summary>
        public const string DefaultDownloadDirectoryName = "JalvoTorDownloads";
        private bool _AlwaysDownloadFile;
        private bool _AutoDownload = true;
        private List<InstalledApplicationInfo> _AppInfos;
        private List<AppPasswordSetting> _AppPasswords;
        /// <summary>
        /// Nullable, and starts at 60 minutes.
        /// </summary>
        private int? _CheckForUpdatesEveryMinutes = 60;
        private bool _CleanInstallDir = true;
        private bool _CloseToTaskTray = true;
        private bool _DeleteAfteInstallation;
        private string _DownloadDirectory;
        private bool _OpenMainWindowOnStartup = true;
        private string _SecureMainWindowPassword;
        private bool _ShowChangeLogAfterInstallation = true;
        private bool _ShowNotifications = true;
        private bool _UseDownloadProxy;

        public bool AlwaysDownloadFile
        {
            get
            {
                return this._AlwaysDownloadFile;
            }
            set
            {
                this._AlwaysDownloadFile = value;
                this.RaisePropertyChanged(nameof(AlwaysDownloadFile));
            }
        }

        /// <summary>
        /// Created on demand, so a null from the setter or from loading turns into an empty list on
        /// the next read.
        /// </summary>
        public List<InstalledApplicationInfo> AppInfos
        {
            get
            {
                if (this._AppInfos == null)
                    this._AppInfos = new List<InstalledApplicationInfo>();
                return this._AppInfos;
            }
            set
            {
                this._AppInfos = value;

                this.RaisePropertyChanged(nameof(AppInfos));
            }
        }

        /// <summary>
        /// Uses the same on-demand creation as AppInfos.
        /// </summary>
        public List<AppPasswordSetting> AppPasswords
        {
            get
            {
                if (this._AppPasswords == null)
                    this._AppPasswords = new List<AppPasswordSetting>();
                return this._AppPasswords;
            }
            set
            {
                this._AppPasswords = value;
                this.RaisePropertyChanged(nameof(AppPasswords));
            }
        }

        public bool AutoDownload
        {
            get
            {
                return this._AutoDownload;
            }
            set
            {
                this._AutoDownload = value;
                this.RaisePropertyChanged(nameof(AutoDownload));
            }
        }

        public int? CheckForUpdatesEveryMinutes
        {
            get
            {
                return this._CheckForUpdatesEveryMinutes;
            }
            set
            {
                this._CheckForUpdatesEveryMinutes = value;
                this.RaisePropertyChanged(nameof(CheckForUpdatesEveryMinutes));
            }
        }

        public bool CleanInstallDir
        {
            get
            {
                return this._CleanInstallDir;
            }
            set
            {
                this._CleanInstallDir = value;
                this.RaisePropertyChanged(nameof(CleanInstallDir));
            }
        }

        public bool CloseToTaskTray
        {
            get
            {
                return this._CloseToTaskTray;
            }
            set
            {
                this._CloseToTaskTray = value;
                this.RaisePropertyChanged(nameof(CloseToTaskTray));
            }
        }

        public bool DeleteAfteInstallation
        {
            get
            {
                return this._DeleteAfteInstallation;
            }
            set
            {
                this._DeleteAfteInstallation = value;
                this.RaisePropertyChanged(nameof(DeleteAfteInstallation));
            }
        }

        /// <summary>
        /// Normalizes on read and writes the result back to the field without raising a
        /// notification. Null, "", "  ", "/" and "\" give the default name. "C:\" and "D:/" are
        /// three characters long with ':' second and a slash third, so they fall back too. "C:" and
        /// "C:\Data" are kept as they are.
        /// </summary>
        public string DownloadDirectory
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this._DownloadDirectory))
                    this._DownloadDirectory = DefaultDownloadDirectoryName;
                else if (this._DownloadDirectory == "/" || this._DownloadDirectory == "\\")
                    this._DownloadDirectory = DefaultDownloadDirectoryName;
                else if (this._DownloadDirectory.Length == 3 && this._DownloadDirectory[1] == ':')
                    if (this._DownloadDirectory[2] == '/' || this._DownloadDirectory[2] == '\\')
                        this._DownloadDirectory = DefaultDownloadDirectoryName;

                return this._DownloadDirectory;
            }
            set
            {
                this._DownloadDirectory = value;
                this.RaisePropertyChanged(nameof(DownloadDirectory));
                // DownloadDirectoryIsDefault is computed from this value, so its notification goes
                // out as well.
                this.RaisePropertyChanged(nameof(DownloadDirectoryIsDefault));
            }
        }

        /// <summary>
        /// Upper-casing both sides makes the comparison case-insensitive, so "jalvotordownloads"
        /// counts as default; a stored root like "C:\" counts too, because the getter has already
        /// replaced it.
        /// </summary>
        public bool DownloadDirectoryIsDefault => this.DownloadDirectory?.ToUpper() == DefaultDownloadDirectoryName.ToUpper();

        /// <summary>
        /// Kept out of the XML; only SecureMainWindowPassword is written, and this property
        /// converts to and from it through AppPasswordSetting on every access.
        /// </summary>
        [XmlIgnore]
        public string MainWindowPassword
        {
            get
            {
                return AppPasswordSetting.Decrypt(this.SecureMainWindowPassword);
            }

            set
            {
                // Going through the SecureMainWindowPassword setter raises notifications for both
                // properties.
                this.SecureMainWindowPassword = AppPasswordSetting.Encrypt(value);
            }
        }

        public bool OpenMainWindowOnStartup
        {
            get
            {
                return this._OpenMainWindowOnStartup;
            }
            set
            {
                this._OpenMainWindowOnStartup = value;
                this.RaisePropertyChanged(nameof(OpenMainWindowOnStartup));
            }
        }

        public string SecureMainWindowPassword
        {
            get
            {
                return this._SecureMainWindowPassword;
            }
            set
            {
                this._SecureMainWindowPassword = value;
                this.RaisePropertyChanged(nameof(SecureMainWindowPassword));
                // MainWindowPassword is derived from this value, so its binding is refreshed too.
                this.RaisePropertyChanged(nameof(MainWindowPassword));
            }
        }

        /// <summary>
        /// Starts true; like the other boolean settings, it stores the value unchecked and notifies
        /// under its own name.
        /// </summary>
        public bool ShowChangeLogAfterInstallation
        {
            get
            {
                return this._ShowChangeLogAfterInstallation;
            }
            set
            {
                this._ShowChangeLogAfterInstallation = value;
                this.RaisePropertyChanged(nameof(ShowChangeLogAfterInstallation));
            }
        }

        public bool ShowNotifications
        {
            get
            {
                return this._ShowNotifications;
            }
            set
            {
                this._ShowNotifications = value;
                this.RaisePropertyChanged(nameof(ShowNotifications));
            }
        }

        public bool UseDownloadProxy
        {
            get
            {
                return this._UseDownloadProxy;
            }
            set
            {
                this._UseDownloadProxy = value;
                this.RaisePropertyChanged(nameof(UseDownloadProxy));
            }
        }
    }
}
