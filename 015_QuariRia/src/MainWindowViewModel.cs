/*
 * View model behind the main window. It exposes the software list from App.Softwares, the shared
 * App.Config settings, registration details and the commands the view binds to. Each command is
 * created on first access and cached; it pairs a can-execute check on its Software argument with
 * an action that mostly hands off to Installer or opens dialogs and message boxes. Path changes
 * run through ChangePath, which moves an installed folder and saves the settings. The autostart
 * switch wraps a registry entry for the current user.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using de.BrileTia.Core;
using de.BrileTia.Core.UI;
using de.BrileTia.Core.Windows;
using de.BrileTia.Metro.Dialogs;
using de.BrileTia.Registrierung;
using de.BrileTia.Registrierung.Metro;
using de.BrileTia.UI;
using de.BrileTia.Updater;

using Forms = System.Windows.Forms;

namespace QuariRia
{
    internal class MainWindowViewModel : NotifyBase
    {
        /// <summary>
        /// The entry starts this executable with the "hidden" argument under the current user's
        /// scope; StartWithWindows reads and writes it.
        /// </summary>
        private AutoRunRegistry autoRunRegistry = new AutoRunRegistry(Process.GetCurrentProcess().MainModule.FileName, "hidden", AutoRunUserScope.CurrentUser);

        private RelayICommand<Software> _ChangePathCommand;

        private RelayICommand<Software> _CreateLinkCommand;

        private RelayICommand _EditPasswordsCommand;

        private RelayICommand<Software> _InstallNewestUpdateCommmand;

        private RelayICommand<Software> _InstallUpdateCommmand;

        private RelayICommand<Software> _OpenPathCommand;

        private RelayICommand<string> _OtherAppsOpenCommand;

        private IRegForm _RegistrationInfo;

        private string _RegistrationInfoModulesString;

        private RelayICommand _ReinstallUpdaterCommand;

        private RelayICommand<Software> _RemoveCommand;

        private RelayICommand<Software> _RemoveDownloadsCommand;

        private RelayICommand<Software> _ResetPathCommand;

        private RelayICommand<Software> _ShowChangelogCommand;

        public MainWindowViewModel()
        {
        }

        /// <summary>
        /// Offered only for a non-null app that allows path changes and isn't disabled. The folder
        /// picker starts at the current path when that folder exists, and cancelling leaves
        /// everything unchanged.
        /// </summary>
        public ICommand ChangePathCommand => _ChangePathCommand ?? (_ChangePathCommand = new RelayICommand<Software>(p => p != null && p.AllowPathChange && !p.AppIsDisabled, p =>
        {
            var dialog = new Forms.FolderBrowserDialog();

            if (Directory.Exists(p.Path))
                dialog.SelectedPath = p.Path;

            if (dialog.ShowDialog() == Forms.DialogResult.OK)
                this.ChangePath(p, dialog.SelectedPath);
        }));

        public Settings Config => App.Config;

        public ICommand CreateLinkCommand => _CreateLinkCommand ?? (_CreateLinkCommand = new RelayICommand<Software>(p => p != null && p.InstalledVersion != null && !string.IsNullOrWhiteSpace(p.Path) && !p.AppIsDisabled, p =>
        {
            Installer.CreateLinks(p);
        }));

        public ICommand EditPasswordsCommand => _EditPasswordsCommand ?? (_EditPasswordsCommand = new RelayICommand(p =>
        {
            new EditPasswordWindow().ShowDialog();
        }));

        /// <summary>
        /// True from 13 entries on; exactly 12 still gives false.
        /// </summary>
        public bool ExtendedGridWidth => App.Softwares.Count > 12;

        public ReadOnlyCollection<Software> Infos => App.Softwares;

        /// <summary>
        /// There is no can-execute check here, so the action screens disabled apps itself. If
        /// Installer.TryCancel returns true, the click ends there and no install starts.
        /// </summary>
        public ICommand InstallNewestUpdateCommmand => _InstallNewestUpdateCommmand ?? (_InstallNewestUpdateCommmand = new RelayICommand<Software>(p =>
        {
            if (ShowAppIsDisabledMessage(p))
                return;

            if (Installer.TryCancel(p))
                return;

            Installer.InstallVersion(p, p?.NewestVersion, InstallerFlags.None);
        }));

        /// <summary>
        /// Enabled only when at least one version is listed. The chosen version is installed with
        /// IsManualVersionSelect; closing the dialog with any result other than true installs
        /// nothing.
        /// </summary>
        public ICommand InstallUpdateCommmand => _InstallUpdateCommmand ?? (_InstallUpdateCommmand = new RelayICommand<Software>(p => p != null && p.AvalibleApplicationVersions != null && p.AvalibleApplicationVersions.Count > 0, p =>
        {
            if (ShowAppIsDisabledMessage(p))
                return;

            if (Installer.TryCancel(p))
                return;

            var dialog = new SelectVersionDialog(p, p.InstalledVersion);

            if (dialog.ShowDialog() == true)
                Installer.InstallVersion(p, dialog.SelectedInfo, InstallerFlags.IsManualVersionSelect);
        }));

        public ICommand OpenPathCommand => _OpenPathCommand ?? (_OpenPathCommand = new RelayICommand<Software>(p => p != null && p.Path != null && !p.AppIsDisabled, p =>
        {
            // Process.Start on a folder hands it to the shell; a missing folder produces an error
            // message instead of an exception.
            if (Directory.Exists(p.Path))
                Process.Start(p.Path);
            else
                MetroMessageBox.Show(AppEx.AppFindString("pathXDoesNotExist", p.Path), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
        }));

        public ICommand OtherAppsOpenCommand => _OtherAppsOpenCommand ?? (_OtherAppsOpenCommand = new RelayICommand<string>(p => !string.IsNullOrWhiteSpace(p), p =>
        {
            // Any failure to start the given target is shown with its details rather than thrown.
            try
            {
                Process.Start(p);
            }
            catch (Exception e)
            {
                MetroMessageBox.Show(AppEx.AppFindString("canNotOpenXWithErrorY", p, e.ToDetailedString()), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }));

        /// <summary>
        /// Cached on the first non-null read; while LastCheckedRegForm is null, it is queried again
        /// on each access.
        /// </summary>
        public IRegForm RegistrationInfo => _RegistrationInfo ?? (_RegistrationInfo = Registrierung.LastCheckedRegForm);

        public string RegistrationInfoModulesString
        {
            get
            {
                // Built once and then kept even if the registration changes later; for example,
                // modules A and B give "A, B".
                if (_RegistrationInfoModulesString == null && RegistrationInfo != null)
                    _RegistrationInfoModulesString = string.Join(", ", RegistrationInfo.LastModules);

                return _RegistrationInfoModulesString;
            }
        }

        public ICommand ReinstallUpdaterCommand => _ReinstallUpdaterCommand ?? (_ReinstallUpdaterCommand = new RelayICommand(p =>
        {
            var pd = new ProgressDialog()
            {
                Title = AppEx.AppFindString("reinstallUpdater"),
                CanCancel = false,
                IsIndeterminate = true
            };

            // Downloads the installer to the temp folder and starts it on a worker task, while the
            // modal progress dialog below blocks this thread.
            var t = Task.Run(() =>
           {
               try
               {
                   var temppath = Path.Combine(Path.GetTempPath(), "JalvoTorInstaller.exe");

                   using (var wc = new WebClient())
                       wc.DownloadFile(UpdateChecker.UpdateServerAdresse + "/JalvoTorInstaller", temppath);

                   Process.Start(temppath);
               }
               finally
               {
                   // Closing the dialog in finally ends the ShowDialog wait, whether the download
                   // and start succeed or fail.
                   pd.Close();
               }
           });

            pd.ShowDialog();

            // A failure is reported, but the application shuts down in both cases.
            if (t.IsFaulted)
                MetroMessageBox.Show(AppEx.AppFindString("reinstallError", t.Exception.ToDetailedString()), AppEx.AppFindString("Error"), MessageBoxButton.OK);

            Application.Current.Shutdown();
        }));

        /// <summary>
        /// Removal is never offered for the updater itself, for an app with no installed version,
        /// or for a disabled app.
        /// </summary>
        public ICommand RemoveCommand => _RemoveCommand ?? (_RemoveCommand = new RelayICommand<Software>(p => p != null && p.InstalledInfo.InstalledVersion != null && !p.SoftwareIsUpdater && !p.AppIsDisabled, Installer.Uninstall));

        /// <summary>
        /// Needs only a non-null app with a path; installed state and disabled apps are not
        /// checked.
        /// </summary>
        public ICommand RemoveDownloadsCommand => _RemoveDownloadsCommand ?? (_RemoveDownloadsCommand = new RelayICommand<Software>(p => p != null && p.Path != null, Installer.RemoveDownloads));

        /// <summary>
        /// Moves the app back to its AvalibleInfo.DefaultDirectory through the same confirmation
        /// and move steps as a manual change.
        /// </summary>
        public ICommand ResetPathCommand => _ResetPathCommand ?? (_ResetPathCommand = new RelayICommand<Software>(p => p != null && p.AllowPathChange && !p.AppIsDisabled, p => this.ChangePath(p, p.AvalibleInfo.DefaultDirectory)));

        public ICommand ShowChangelogCommand => _ShowChangelogCommand ?? (_ShowChangelogCommand = new RelayICommand<Software>(p => p != null && p.InstalledVersion != null && !string.IsNullOrWhiteSpace(p.Path) && !p.AppIsDisabled, p =>
        {
            Installer.ShowChangeLog(p);
        }));

        public bool StartWithWindows
        {
            get => this.autoRunRegistry.IsEnabled;
            // The change notification is raised even when writing fails, so a bound control
            // re-reads IsEnabled and shows the real autostart state.
            set
            {
                try
                {
                    this.autoRunRegistry.IsEnabled = value;
                }
                catch (Exception e)
                {
                    MetroMessageBox.Show(e.ToDetailedString(), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                }

                this.RaisePropertyChanged(nameof(StartWithWindows));
            }
        }

        /// <summary>
        /// For an installed app, the folder is moved after confirmation; an app without
        /// InstalledVersion only gets its path updated. In both cases the new path is saved, and
        /// any exception is shown as a message instead of escaping.
        /// </summary>
        private void ChangePath(Software soft, string target)
        {
            try
            {
                if (soft.InstalledVersion != null)
                {
                    // Declining here stops before anything changes.
                    if (MetroMessageBox.Show(AppEx.AppFindString("changeInstallPathQuestionFromXToY", soft.Path, target), AppEx.AppFindString("changeInstallPath"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                        return;

                    // Directory.Move needs a target that doesn't exist, so an existing target
                    // folder must be deleted before canMove becomes true.
                    var canMove = false;

                    if (Directory.Exists(target))
                    {
                        // Files are counted in all subfolders, so a folder holding only empty
                        // subfolders falls to the else branch and is deleted without asking.
                        if (Directory.GetFiles(target, "*", SearchOption.AllDirectories).Length > 0)
                        {
                            var question = AppEx.AppFindString("changeDirectoryTargetDirXNotEmptyDoYouWantToDeleteItAndMoveEverytingToY", target, soft.Path);

                            var title = AppEx.AppFindString("changeInstallPath");

                            var warnung = AppEx.AppFindString("deleteTargetDirWarnung")?.ToUpper();

                            // Deleting a target that holds files needs two confirmations. If
                            // either is declined, nothing is deleted or moved, but the path below
                            // is still switched to the target.
                            if (MetroMessageBox.Show(question, title, MessageBoxButton.YesNo, MessageBoxImage.Question, WindowStartupLocation.CenterOwner, true, false, null, null, AppEx.AppFindString("manuelMove"), warnung) == MessageBoxResult.Yes
                                && MetroMessageBox.Show(AppEx.AppFindString("deletePathXQuestion", target), AppEx.AppFindString("changeInstallPath"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                            {
                                canMove = true;

                                Directory.Delete(target, true);
                            }
                        }
                        else
                        {
                            // An empty target folder makes way for the moved one.
                            canMove = true;

                            Directory.Delete(target, true);
                        }
                    }
                    else
                        canMove = true;

                    if (canMove)
                        Directory.Move(soft.Path, target);
                }

                // Runs whether or not the move took place.
                soft.Path = target;

                App.SaveSettings();
            }
            catch (Exception e)
            {
                MetroMessageBox.Show(AppEx.AppFindString("canNotMoveInstallPathFromXToYErrorZ", soft.Path, target, e.ToDetailedString()), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns true after showing a notice that names the app's registration module, so the
        /// caller stops; returns false for an enabled app.
        /// </summary>
        private bool ShowAppIsDisabledMessage(Software soft)
        {
            if (soft.AppIsDisabled)
            {
                MetroMessageBox.Show(AppEx.AppFindString("appXNotAvalibleDueToRegistrationModuleY", soft.Name, soft.AvalibleInfo.RegistierungModuleName), soft.Name, MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }

            return false;
        }
    }
}
