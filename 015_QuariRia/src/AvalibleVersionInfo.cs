/*
 * Describes one application offered for installation: its key and upper-cased name, registration
 * module details, flags, default directory and icon. The permission properties are derived from
 * Flags. DefaultDirectory and AllowPathChange share a check that throws when path changes are
 * disabled but no default directory is set. The icon path is built as a WPF pack URI and loaded
 * lazily into a cached image.
 */
using System;
using System.Xml.XPath;
using de.BrileTia.Core;
using de.BrileTia.Core.IO;
using de.BrileTia.Registrierung;
using de.BrileTia.Updater;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace QuariRia
{
    [System.Diagnostics.DebuggerDisplay("{Name} ({RegistierungModuleName}, {AppKey})")]
    public class AvalibleVersionInfo
    {
        /// <summary>
        /// Read only through DefaultDirectory, whose getter runs the Flags check first.
        /// </summary>
        private string _DefaultDirectory;
        private BitmapImage _ImageSource;

        private string _Name;

        /// <summary>
        /// The key is stored upper-cased, so "ab" and "AB" give the same AppKey; a null key throws
        /// NullReferenceException here.
        /// </summary>
        internal AvalibleVersionInfo(string appKey)
        {
            this.AppKey = appKey.ToUpper();
        }

        public bool AllowCleanup => !Flags.HasFlag(AvalibleVersionInfoFlags.DisableCleanup);

        /// <summary>
        /// Reading this throws InvalidOperationException instead of returning false when
        /// DisablePathChange is set and no default directory exists.
        /// </summary>
        public bool AllowPathChange
        {
            get
            {
                this.ValidateDefaultDirectoryAndAndAllowPathChange();
                return !this.Flags.HasFlag(AvalibleVersionInfoFlags.DisablePathChange);
            }
        }

        public string AppKey { get; internal set; }

        public string DefaultDirectory
        {
            get
            {
                this.ValidateDefaultDirectoryAndAndAllowPathChange();
                return this._DefaultDirectory;
            }
            internal set
            {
                this._DefaultDirectory = value;
            }
        }

        public string DescriptionKey { get; internal set; }

        public AvalibleVersionInfoFlags Flags { get; internal set; }

        public HideMode HideMode { get; internal set; }

        public string IconName { get; internal set; }

        public string IconPath
        {
            get
            {
                if (this.IconName == null)
                    return null;

                return "pack://application:,,,/" + typeof(AvalibleVersionInfo).Assembly.GetName().Name + ";component/Resources/Icons/" + this.IconName;
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                // The image is created once and cached, so later changes to IconName do not
                // replace an image that already exists.
                if (this._ImageSource == null && this.IconPath != null)
                    this._ImageSource = new BitmapImage(new Uri(this.IconPath));

                return this._ImageSource;
            }
        }

        public Version InstalledVersion { get; set; }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Null stays null; any other value is stored upper-cased.
                _Name = value?.ToUpper();
            }
        }

        public string RegistierungModuleName { get; internal set; }

        public bool RegistrationContainsApp { get; internal set; }

        public string RegistrationModulesPrefix { get; internal set; }

        /// <summary>
        /// Only an empty or whitespace directory together with DisablePathChange is rejected; an
        /// empty directory is accepted while path changes stay allowed.
        /// </summary>
        private void ValidateDefaultDirectoryAndAndAllowPathChange()
        {
            if (string.IsNullOrWhiteSpace(this._DefaultDirectory) && this.Flags.HasFlag(AvalibleVersionInfoFlags.DisablePathChange))
                throw new InvalidOperationException("Default Dir must have a value if allowPathChange ist not set!");
        }
    }
}
