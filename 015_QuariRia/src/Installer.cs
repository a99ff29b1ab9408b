/*
 * Installs, updates, links and removes a Software entry. Public entry points capture the calling
 * thread's Dispatcher, and InstallVersion then hands the work to a background task. That task
 * downloads the package, waits for a process-wide lock, stops the install's running programs and
 * services, runs a per-file-type action and restarts what it stopped. soft.Progress carries
 * progress and cancellation and also marks the entry as busy; each entry point sets it and clears
 * it when done. Most dialogs needed by background steps are shown through the captured Dispatcher.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Threading;
using de.BrileTia.Core;
using de.BrileTia.Core.UI;
using de.BrileTia.Core.Windows;
using de.BrileTia.Metro.Dialogs;
using de.BrileTia.UI;
using de.BrileTia.UI.Dialogs;
using de.BrileTia.UI.SaveWindowState;
using de.BrileTia.Updater;
using de.BrileTia.Updater.Net45.Dialogs;
using System.Windows.Forms;
using de.BrileTia.UI.Dialogs;
using System.Windows;
using de.BrileTia.Core;
using de.BrileTia.Metro.Dialogs;

namespace QuariRia
{
    /// <summary>
    /// Apart from the lazily built tables and the shared lock it holds no state, so installations
    /// of different Software entries all share that one lock.
    /// </summary>
    static class Installer
    {
        /// <summary>
        /// Name of a service that, when installed, is stopped before the application's own services
        /// and restarted after them; see StopRunningApps.
        /// </summary>
        public const string LSServiceGuardServiceName = "LS-ServiceGuard";
        /// <summary>
        /// Subdirectory of the install path into which the self-installing app is unpacked; it is
        /// deleted and recreated on each such install.
        /// </summary>
        public const string SelfInstallTmpDirName = "tmpinstall";
        /// <summary>
        /// Token in the configured download directory that is replaced by the software name,
        /// matched case-insensitively; see GetDownloadDirectory.
        /// </summary>
        const string AppNamePlaceHolder = "%APPNAME%";

        /// <summary>
        /// Upper-case suffixes that CleanInstallDir deletes, built on first access and cached in
        /// the backing field. Matching ignores case, so "Tool.Exe" qualifies.
        /// </summary>
        public static List<string> CleanableFileExtensions => _CleanableFileExtensions ?? (_CleanableFileExtensions = new List<string> { ".EXE", ".EXE.CONFIG", ".DLL", ".DLL.CONFIG", ".PDB", ".LIB" });

        /// <summary>
        /// Maps an upper-case file extension to its check and follow-up step. An .EXE must start
        /// with "MZ" or "ZM" at offset 0, and a .ZIP with one of the three "PK" signatures.
        /// Extensions not listed here are opened with Process.Start instead, and an existing
        /// download of such a type is always reused.
        /// </summary>
        public static Dictionary<string, FileTypeInfo> PostInstallActions => _PostInstallActions ?? (_PostInstallActions = new Dictionary<string, FileTypeInfo>()
        {
            { ".EXE", new FileTypeInfo(PostActionExe, new MagicNumber(0, (byte)'M', (byte)'Z'), new MagicNumber(0, (byte)'Z', (byte)'M')) },
            { ".ZIP", new FileTypeInfo(PostActionZip, new MagicNumber(0, 0x50, 0x4B, 0x03, 0x04), new MagicNumber(0, 0x50, 0x4B, 0x05, 0x06), new MagicNumber(0, 0x50, 0x4B, 0x07, 0x08)) }
        });

        static List<string> _CleanableFileExtensions;
        static Dictionary<string, FileTypeInfo> _PostInstallActions;

        /// <summary>
        /// Created signalled, so the first WaitOne passes and resets it. Later installations block
        /// until the finally block in ExecuteInstallation calls Set, which releases exactly one
        /// waiter.
        /// </summary>
        static readonly AutoResetEvent installationInstallLockEventHandle = new AutoResetEvent(true);

        /// <summary>
        /// Optional extra check on a downloaded file, run after the magic numbers passed and before
        /// the post-install action.
        /// </summary>
        public delegate void VerifyDownloadCallback(Dispatcher dispatcher, string file);

        /// <summary>
        /// The step that actually installs a verified download into directory. It runs on the
        /// background thread and has to go through dispatcher for UI work.
        /// </summary>
        public delegate void PostInstallAction(Dispatcher dispatcher, Software.InstallationProgress progressDialog, string directory, string installFile, Software soft, VersionInfo version);

        /// <summary>
        /// Lets the user create links for an existing installation. It runs synchronously on the
        /// calling thread and uses that thread's dispatcher for the selector dialog. It returns
        /// false if the install directory is missing, the dialog is cancelled, no link was chosen
        /// or an error occurred.
        /// </summary>
        public static bool CreateLinks(Software soft)
        {
            var progress = CreateProgress(soft);

            try
            {
                try
                {
                    if (!Directory.Exists(soft.Path))
                        return false;

                    return CreateLinks(Dispatcher.CurrentDispatcher, progress, soft);
                }
                finally
                {
                    // Clearing Progress marks the Software as idle again, also when CreateLinks
                    // throws.
                    soft.Progress = null;
                }
            }
            catch (Exception e)
            {
                MetroMessageBox.Show(e.ToDetailedString(), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Entry point for installing, updating or just downloading a version, called on the UI
        /// thread. Checks run in this order, and each can stop silently or with a message: the busy
        /// and auto-install rule, a missing version, the password, the install path, the
        /// updater-path clash, and directory creation. Only after all of them pass does the work
        /// move to a background task.
        /// </summary>
        public static void InstallVersion(Software soft, VersionInfo version, InstallerFlags flags)
        {
            if (!CanInstall(soft, flags))
                return;


            if (version == null)
            {
                MetroMessageBox.Show(AppEx.AppFindString("noVersionAvalible"), AppEx.AppFindString("error"), MessageBoxButton.OK);
                return;
            }


            if (!CheckInstallPassword(soft))
            {
                return;
            }

            if (!SelectInstallPathIfEmpty(soft))
            {
                return;
            }


            // The app with this key updates itself. It is unpacked into a temporary subdirectory,
            // skips the updater-path check and ends this process after success.
            var installIsSelfInstall = soft.AppKey == "JALVOTOR";


            if (!installIsSelfInstall && !ValidateInstallPath(soft))
                return;

            string installPath;
            string downoadFileName;
            // Yields the full path the package is downloaded to. A failure has already been
            // reported to the user unless this is an auto-install.
            if (!CreateDirs(soft, version, flags, installIsSelfInstall, out installPath, out downoadFileName))
                return;


            // Setting soft.Progress here makes CanInstall reject further requests until the task
            // clears it again.
            var installProgress = CreateProgress(soft);

            // Captured on the calling UI thread so the background task can show dialogs and reset
            // state through it.
            var whileInstallingDispatcher = Dispatcher.CurrentDispatcher;



            Task.Run(() =>
            {
                var success = false;
                try
                {

                    ExecuteInstallation(soft, version, installProgress, whileInstallingDispatcher, flags, downoadFileName, installIsSelfInstall);

                    // The package is kept after a plain download, after the self-install, and
                    // whenever the setting is off.
                    if (App.Config.DeleteAfteInstallation && !installIsSelfInstall && !flags.HasFlag(InstallerFlags.JustDownload))
                    {
                        File.Delete(downoadFileName);
                    }
                    success = true;
                }
                catch (Exception e)
                {
                    // Errors from any step are shown on the UI thread, and success stays false.
                    whileInstallingDispatcher.Invoke(() => MetroMessageBox.Show(AppEx.AppFindString("installationErrorX", e.ToDetailedString()), AppEx.AppFindString("error"), MessageBoxButton.OK));
                }

                // A cancelled run counts as a failure even without an exception, so the app is not
                // shut down after a cancelled self-install.
                if (installProgress.IsCanceled)
                    success = false;

                whileInstallingDispatcher.Invoke(() =>
                {
                    soft.Progress = null;
                    if (success && installIsSelfInstall && !flags.HasFlag(InstallerFlags.JustDownload))
                    {
                        // Ends this process after a successful self-install. The batch file
                        // started in SelfInstall is a separate process and keeps running on its
                        // own.
                        System.Windows.Application.Current.Shutdown();
                    }
                });
            });
        }

        /// <summary>
        /// Deletes the whole download directory of soft after the user confirms. Sizes are summed
        /// over all subdirectories, and the question shows the file count and whole megabytes in
        /// powers of 1000: 3 files with 2,500,000 bytes in total show as 2. Nothing is asked when
        /// the directory is missing or holds no files.
        /// </summary>
        public static void RemoveDownloads(Software soft)
        {
            try
            {
                var downloadDir = GetDownloadDirectory(soft);
                if (!Directory.Exists(downloadDir))
                    return;

                long totalSize = 0;
                int fileCount = 0;

                foreach (var file in Directory.EnumerateFiles(downloadDir, "*", SearchOption.AllDirectories))
                {
                    var fi = new FileInfo(file);
                    totalSize += fi.Length;
                    fileCount++;
                }

                if (fileCount == 0)
                    return;

                if (MetroMessageBox.Show(AppEx.AppFindString("removeXDownloadsWithSizeYQuestion", fileCount, totalSize / 1000 / 1000), AppEx.AppFindString("removeDownloads"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                Directory.Delete(downloadDir, true);
            }
            catch (Exception e)
            {
                MetroMessageBox.Show(e.ToString(), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows the changelog of the installed files from a background task. Progress is set so
        /// that installs are blocked meanwhile, and it is reset on the dispatcher in every case.
        /// </summary>
        public static void ShowChangeLog(Software soft)
        {
            soft.Progress = new Software.InstallationProgress();

            var dispatcher = Dispatcher.CurrentDispatcher;
            Task.Run(() =>
            {
                try
                {
                    if (!ShowChangeLog(soft.Progress, dispatcher, soft.Path))
                    {
                        MetroMessageBox.Show(AppEx.AppFindString("changelogNotFound"), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception e)
                {
                    MetroMessageBox.Show(e.ToDetailedString(), AppEx.AppFindString("error"), MessageBoxButton.OK);
                }
                finally
                {
                    dispatcher.Invoke(() => soft.Progress = null);
                }
            });
        }

        /// <summary>
        /// Returns false only when nothing is running for soft. The operation is paused while the
        /// question is open and resumed afterwards, whatever the answer. Only Yes sets IsCanceled,
        /// which the running steps pick up through WaitForCancellation; a No still returns true.
        /// </summary>
        public static bool TryCancel(Software soft)
        {
            var installProgress = soft.Progress;
            if (installProgress == null)
                return false;

            if (installProgress.IsCanceled)
                return true;

            try
            {
                installProgress.Pause();
                if (MetroMessageBox.Show(AppEx.AppFindString("cancelInstallationQuestion"), AppEx.AppFindString("cancel"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return true;
            }
            finally
            {
                installProgress.Continue();
            }

            installProgress.IsCanceled = true;
            return true;
        }

        /// <summary>
        /// Cancel does nothing. Yes and No both delete every existing link computed for each .exe
        /// under the install path and clear the recorded version, while only Yes also deletes the
        /// install directory. Links are removed first because LinkInfo is built from the
        /// executables that the directory delete would remove.
        /// </summary>
        public static void Uninstall(Software soft)
        {

            var result = MetroMessageBox.Show(AppEx.AppFindString("uninstallQuestion", soft.Name), AppEx.AppFindString("remove"),
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.Question, WindowStartupLocation.CenterOwner, true, false, null, null,
                AppEx.AppFindString("uninsallKeepData"), AppEx.AppFindString("uninstallEverything"));

            if (result != MessageBoxResult.Cancel)
            {
                var dir = soft.Path;
                if (Directory.Exists(dir))
                {

                    var files = Directory.EnumerateFiles(soft.Path, "*.exe", SearchOption.AllDirectories);
                    foreach (var exe in files)
                    {
                        var link = new LinkInfo(exe, soft);
                        foreach (var linkPath in link.GetPaths())
                        {
                            if (File.Exists(linkPath.Path))
                            {
                                File.Delete(linkPath.Path);
                            }
                        }
                    }
                }
            }

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    var path = soft.Path;

                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }
                }
                catch (Exception e)
                {
                    MetroMessageBox.Show(e.ToDetailedString(), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            if (result == MessageBoxResult.Yes || result == MessageBoxResult.No)
            {
                // Clearing InstalledVersion makes a later install count as new, so
                // ExecuteInstallation offers links again.
                soft.InstalledVersion = null;
                App.SaveSettingsAsync();
            }
        }

        /// <summary>
        /// Only one operation per Software runs at a time, and a non-null Progress means busy.
        /// Auto-installs are also refused when the software does not allow them.
        /// </summary>
        static bool CanInstall(Software soft, InstallerFlags flags)
        {
            if (soft.Progress != null)
                return false;

            if (flags.HasFlag(InstallerFlags.IsAutoInstall) && !soft.CanAutoInstall)
                return false;
            return true;
        }

        /// <summary>
        /// Asks for a password only when the settings hold a non-empty one for this AppKey, and the
        /// entered text must equal it exactly. Without such an entry the install proceeds.
        /// </summary>
        static bool CheckInstallPassword(Software soft)
        {
            var installPW = App.Config.AppPasswords.FindItem(i => i.AppID == soft.AppKey);

            if (installPW != null && !string.IsNullOrEmpty(installPW.Password))
            {
                if (!PasswordHelper.EnterPassword(s => installPW.Password == s))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes files with a CleanableFileExtensions suffix anywhere under path, except those
        /// whose path contains the download directory, so cached packages survive. Files with other
        /// extensions stay.
        /// </summary>
        static void CleanInstallDir(string path, Software soft)
        {
            soft.Progress.IsIndeterminate = true;
            soft.Progress.Message = AppEx.AppFindString("cleaningInstallDir");

            var downloadDir = GetDownloadDirectory(soft);

            foreach (var file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
            {
                if (file.IndexOf(downloadDir, StringComparison.OrdinalIgnoreCase) < 0)
                {
                    foreach (var ext in CleanableFileExtensions)
                    {
                        // Suffix test: "C:\App\tool.dll" is 15 characters long and has ".DLL" at
                        // index 11, which is 15 - 4. ".EXE.CONFIG" is listed separately because
                        // ".EXE" is not at the end of "app.exe.config".
                        if (file.IndexOf(ext, StringComparison.OrdinalIgnoreCase) == file.Length - ext.Length)
                        {
                            File.Delete(file);
                            // Stops at the first matching suffix, because the file is already
                            // gone.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures dir exists, first deleting it with its content when deleteAndCreate is set.
        /// Errors are shown unless this is an auto-install, and are reported as false.
        /// </summary>
        static bool CreateDir(string dir, InstallerFlags flags, bool deleteAndCreate)
        {
            try
            {
                if (deleteAndCreate && Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }

                Directory.CreateDirectory(dir);

                return true;
            }
            catch (Exception e)
            {
                if (!flags.HasFlag(InstallerFlags.IsAutoInstall))
                {
                    MetroMessageBox.Show(AppEx.AppFindString("canNotCreateFolderXErrorY", dir, e.ToDetailedString()), AppEx.AppFindString("error"), MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// Computes the download target (the download directory plus the version's file name) and
        /// prepares both directories. Only the self-install target is wiped, which gives it an
        /// empty temporary directory; a normal install path keeps its files.
        /// </summary>
        static bool CreateDirs(Software software, VersionInfo version, InstallerFlags flags, bool installIsSelfInstall, out string installPath, out string downloadFileName)
        {
            installPath = software.Path;
            var downloadDir = GetDownloadDirectory(software);
            downloadFileName = Path.Combine(downloadDir, version.DownloadFileName);

            if (installIsSelfInstall)
            {
                //install into temporary directory if self installation
                installPath = Path.Combine(installPath, SelfInstallTmpDirName);
            }

            if (!CreateDir(installPath, flags, installIsSelfInstall))
                return false;

            if (!CreateDir(downloadDir, flags, false))
                return false;


            return true;
        }

        /// <summary>
        /// Collects the executables under the install path, skipping any path that contains
        /// JALVOTORDOWNLOADS. An optional links.info lists the allowed file names, one per line,
        /// compared trimmed and case-insensitively; without that file every executable is offered.
        /// A cancelled dialog returns false; otherwise the result is true only if at least one link
        /// was written.
        /// </summary>
        static bool CreateLinks(Dispatcher dispatcher, Software.InstallationProgress progress, Software software)
        {
            progress.IsIndeterminate = true;
            progress.Message = AppEx.AppFindString("links");

            string[] installLinks = null;
            var infoFile = System.IO.Path.Combine(software.Path, "links.info");

            if (File.Exists(infoFile))
            {
                installLinks = File.ReadAllLines(infoFile);
            }

            var links = new List<LinkInfo>();

            foreach (var exe in Directory.EnumerateFiles(software.Path, "*.exe", SearchOption.AllDirectories))
            {

                if (exe.ToUpper().Contains("JALVOTORDOWNLOADS"))
                    continue;

                var filename = Path.GetFileName(exe).ToUpper();

                if (installLinks != null && !installLinks.Contains(s => s.Trim().ToUpper() == filename))
                    continue;

                links.Add(new LinkInfo(exe, software));
            }

            // Shown on the UI thread, and the call waits for it to close; the selector may change
            // GenerateLink on each link path.
            if (!dispatcher.Invoke(() => new LinkSelector(links).ShowDialog() == true))
            {
                return false;
            }

            var linkCreated = false;

            foreach (var link in links)
            {
                foreach (var linkPath in link.GetPaths())
                {
                    if (linkPath.GenerateLink)
                    {
                        // The folder of the link path may not exist yet.
                        Directory.CreateDirectory(Path.GetDirectoryName(linkPath.Path));
                        ShellLink.Create(linkPath.Path, link.ExePath, null, linkPath.WorkDir);
                        linkCreated = true;
                    }
                }
            }
            return linkCreated;
        }

        /// <summary>
        /// Replaces any previous progress object. It starts indeterminate until the first download
        /// progress arrives, with Max 100 for percentages.
        /// </summary>
        static Software.InstallationProgress CreateProgress(Software soft)
        {
            soft.Progress = new Software.InstallationProgress()
            {
                IsIndeterminate = true, //set initially to ensure the progress is avalible until we got the download
                Max = 100,
            };
            return soft.Progress;
        }

        /// <summary>
        /// Downloads to downloadFileName on the calling background thread, blocking until the
        /// asynchronous transfer ends. A valid cached file is reused unless AlwaysDownloadFile is
        /// set, and skippedDownload reports this. Returns false when cancelled; download errors are
        /// rethrown.
        /// </summary>
        static bool Download(string downloadURL, string downloadFileName, Software.InstallationProgress progress, out bool skippedDownload)
        {
            if (!App.Config.AlwaysDownloadFile && File.Exists(downloadFileName) && ValidateExistingDownload(downloadFileName))
            {
                skippedDownload = true;
                return true;

            }


            using (var client = new WebClient())
            {



                ManualResetEvent downloadWaitHandle = new ManualResetEvent(false);

                int lastPercentage = -1;

                client.DownloadProgressChanged += (s, e) =>
                {
                    // Acts only when the percentage changed, which avoids repeating the same
                    // progress and message updates.
                    if (lastPercentage != e.ProgressPercentage)
                    {
                        // The first report of 0 percent switches the bar from indeterminate to a
                        // real percentage.
                        if (e.ProgressPercentage == 0)
                            progress.IsIndeterminate = false;

                        progress.Value = e.ProgressPercentage;
                        progress.Message = AppEx.AppFindString("downloadingXPercent", e.ProgressPercentage);

                        lastPercentage = e.ProgressPercentage;
                    }

                    // Cancellation is polled on every progress event. CancelAsync ends the
                    // transfer, and DownloadFileCompleted then reports Cancelled.
                    if (progress.WaitForCancellation())
                    {
                        client.CancelAsync();
                    }

                };

                Exception downloadError = null;
                client.DownloadFileCompleted += (s, e) =>
                {
                    // A cancellation is not treated as an error; that case is handled through
                    // progress.IsCanceled below.
                    downloadError = e.Cancelled ? null : e.Error;
                    downloadWaitHandle.Set();
                };

                client.DownloadFileAsync(new Uri(downloadURL), downloadFileName);

                // Blocks until DownloadFileCompleted fires, whether the download succeeded, failed
                // or was cancelled.
                downloadWaitHandle.WaitOne();

                // A failed download leaves no partial file behind; the caller shows the error.
                if (downloadError != null)
                {
                    File.Delete(downloadFileName);
                    throw downloadError;
                }
            }
            // A cancelled transfer may leave a partial file, so it is removed to keep it from
            // being reused later.
            if (progress.IsCanceled)
            {
                File.Delete(downloadFileName);
            }
            // Files fetched through the download proxy arrive with every byte bit-inverted, and
            // they are restored in place before use.
            if (App.Config.UseDownloadProxy && !progress.IsCanceled)
            {
                progress.Message = AppEx.AppFindString("decrypingProxyFile");

                var buffer = new byte[81920];
                using (var stream = new FileStream(downloadFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    progress.Max = stream.Length;
                    progress.Value = 0;

                    int readBytes;

                    // Reads a block, inverts it, seeks back and overwrites the same bytes. The
                    // loop ends on the first short read, so a 200,000-byte file is handled as
                    // 81,920 + 81,920 + 36,160 bytes. A length that is an exact multiple ends with
                    // an empty read that writes nothing.
                    do
                    {
                        var offset = stream.Position;
                        readBytes = stream.Read(buffer, 0, buffer.Length);

                        for (var i = 0; i < readBytes; i++)
                        {
                            buffer[i] = (byte)~buffer[i];
                        }

                        stream.Position = offset;
                        stream.Write(buffer, 0, readBytes);

                        progress.Value = stream.Position;
                    } while (readBytes == buffer.Length);
                }
            }

            skippedDownload = false;
            return !progress.IsCanceled;
        }

        /// <summary>
        /// Runs on the background task. First it downloads, returning early for a plain download.
        /// Then, under the global lock, it stops running apps and services, optionally cleans,
        /// installs, and restarts what was stopped. After releasing the lock it records the
        /// version, creates links for a first install, shows the changelog and notifies. A
        /// WaitForCancellation check before the version is recorded ends the run early.
        /// </summary>
        static void ExecuteInstallation(Software soft, VersionInfo version, Software.InstallationProgress progress, Dispatcher dispatcher, InstallerFlags flags, string downloadFileName, bool isUpdaterInstallation)
        {
            if (!Download(version.DownloadURL, downloadFileName, progress, out var skippedDownload))
                return;

            if (flags.HasFlag(InstallerFlags.JustDownload))
            {
                // Only a real download triggers the notification; reusing a cached file stays
                // silent.
                if (flags.HasFlag(InstallerFlags.Notifications) && !skippedDownload)
                {
                    App.ShowNotification(AppEx.AppFindString("downloadOfXFinished", soft.Name));
                }

                return;
            }
            if (progress.WaitForCancellation())
                return;

            var installDir = isUpdaterInstallation ? Path.Combine(soft.Path, SelfInstallTmpDirName) : soft.Path;


            // Serialises the steps that touch running programs and files across all installations.
            // The matching Set is in the finally below, so early returns and exceptions release
            // the lock too.
            WaitForOtherInstallationsToFinish(progress);

            try
            {
                if (progress.WaitForCancellation())
                    return;

                List<string> stoppedServices = null;
                List<string> closedApps = null;

                // The self-install stops nothing and leaves both lists null.
                if (!isUpdaterInstallation)
                {
                    // A false result means the user chose to cancel after being told that some
                    // programs could not be stopped.
                    if (!StopRunningApps(soft.Path, soft, dispatcher, out stoppedServices, out closedApps))
                        return;
                }

                if (progress.WaitForCancellation())
                    return;


                // Cleaning needs both the package's AllowCleanup and the user setting, and it
                // never applies to the self-install.
                if (!isUpdaterInstallation && soft.AvalibleInfo.AllowCleanup && App.Config.CleanInstallDir)
                {
                    CleanInstallDir(installDir, soft);
                }

                progress.Message = AppEx.AppFindString("executing");
                if (!isUpdaterInstallation)
                {
                    ExecuteInstallerAction(downloadFileName, dispatcher, soft.Path, progress, soft, version);
                    // Restarts happen after the installer action has returned, services first and
                    // then the closed applications.
                    RestartStoppedServices(stoppedServices, progress);
                    RestartClosedApps(closedApps, progress);

                }
                else
                {
                    // For the self-install the version is still recorded below, and InstallVersion
                    // shuts the app down afterwards.
                    SelfInstall(dispatcher, progress, installDir, downloadFileName);
                }
            }
            finally
            {
                installationInstallLockEventHandle.Set();
            }

            // Read before WriteInstalledVersionInfo sets InstalledVersion, which would otherwise
            // make every install look like an update.
            var isNewInstallation = soft.InstalledVersion == null;

            WriteInstalledVersionInfo(dispatcher, soft, version, flags);


            // Links are offered only for a first installation, unless the package opts out with
            // NoLink. The result is ignored here.
            if (isNewInstallation && !soft.AvalibleInfo.Flags.HasFlag(AvalibleVersionInfoFlags.NoLink))
            {
                CreateLinks(dispatcher, progress, soft);
            }

            progress.IsIndeterminate = true;
            progress.Message = AppEx.AppFindString("executing");

            if (progress.WaitForCancellation())
                return;

            if (!isUpdaterInstallation && App.Config.ShowChangeLogAfterInstallation)
            {
                ShowChangeLog(progress, dispatcher, soft.Path);
            }

            if (flags.HasFlag(InstallerFlags.Notifications))
            {
                App.ShowNotification(AppEx.AppFindString("installationOfXFinished", soft.Name));
            }
        }

        /// <summary>
        /// Chooses the action by upper-case extension. For a known type the download must pass the
        /// magic-number check, which throws otherwise, then the optional extra check; after that
        /// the action runs synchronously. Any other file is handed to Process.Start without
        /// waiting, so restarting services and apps can happen while it still runs.
        /// </summary>
        static void ExecuteInstallerAction(string downloadFileName, Dispatcher dispatcher, string targetDir, Software.InstallationProgress progress, Software soft, VersionInfo version)
        {
            var ext = Path.GetExtension(downloadFileName).ToUpper();

            if (PostInstallActions.TryGetValue(ext, out var info))
            {
                VerifyMagicNumbers(dispatcher, downloadFileName, info);
                info.VerifyDownloadCallback?.Invoke(dispatcher, downloadFileName);
                info.PostInstallAction?.Invoke(dispatcher, progress, targetDir, downloadFileName, soft, version);
            }
            else
            {
                System.Diagnostics.Process.Start(downloadFileName);
            }
        }

        /// <summary>
        /// Unpacks file into targetDir with progress per entry. Every entry path is resolved to an
        /// absolute path and must stay under the target: with target C:\App, the entry "bin/a.dll"
        /// gives C:\App\bin\a.dll, while "../a.dll" gives C:\a.dll and throws. Existing files are
        /// overwritten, and cancellation is checked after each written file.
        /// </summary>
        static void ExtractZipArchive(Dispatcher dispatcher, Software.InstallationProgress progressDialog, string targetDir, string file)
        {
            using (var stream = System.IO.File.OpenRead(file))
            using (var arch = new ZipArchive(stream))
            {
                dispatcher.Invoke(() =>
                {
                    progressDialog.Max = arch.Entries.Count;
                    progressDialog.Value = 0;
                    progressDialog.IsIndeterminate = false;
                });

                int i = 0;

                // The trailing backslash makes the prefix test exact; without it, C:\AppX\a.dll
                // would pass for the target C:\App.
                var fullTargetDir = Path.GetFullPath(targetDir);
                if (!fullTargetDir.EndsWith("\\"))
                    fullTargetDir += "\\";

                foreach (var entry in arch.Entries)
                {

                    dispatcher.Invoke(() =>
                    {
                        // i is read inside Invoke, which runs synchronously, so the value shown is
                        // the current one.
                        progressDialog.Value = i;
                        progressDialog.Message = AppEx.AppFindString("unpackingXofY", i, arch.Entries.Count);
                    });

                    var targetFile = Path.GetFullPath(Path.Combine(fullTargetDir, entry.FullName.Replace('/', '\\')));

                    if (!targetFile.StartsWith(fullTargetDir, StringComparison.OrdinalIgnoreCase))
                        throw new InvalidOperationException("The archive entry '" + entry.FullName + "' lies outside of the target directory '" + targetDir + "'.");

                    // Entries ending in a separator are directory entries. Nothing is written for
                    // them, because folders are created from the file paths.
                    if (!targetFile.EndsWith("\\"))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(targetFile));

                        using (var targetStream = File.Open(targetFile, FileMode.Create, FileAccess.Write))
                        using (var entryStream = entry.Open())
                        {
                            entryStream.CopyTo(targetStream);
                        }

                        if (progressDialog.WaitForCancellation())
                            return;
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// Builds the download directory from the configured pattern. %APPNAME%, in any case, is
        /// replaced once by soft.Name, and a relative result is placed under soft.Path. For
        /// example, "Downloads\%APPNAME%" for the name Foo at C:\Apps\Foo yields
        /// C:\Apps\Foo\Downloads\Foo. An absolute setting is used as it is.
        /// </summary>
        static string GetDownloadDirectory(Software soft)
        {
            var dir = App.Config.DownloadDirectory;
            var placeholderIndex = dir.IndexOf(AppNamePlaceHolder, StringComparison.OrdinalIgnoreCase);
            if (placeholderIndex >= 0)
            {
                dir = dir.Substring(0, placeholderIndex) + soft.Name + dir.Substring(placeholderIndex + AppNamePlaceHolder.Length);
            }

            if (!Path.IsPathRooted(dir))
            {
                dir = Path.Combine(soft.Path, dir);
            }

            return Path.GetFullPath(dir);
        }

        /// <summary>
        /// Lists the executables under installDir in upper case, leaving out those in the download
        /// directory. These are the programs that StopRunningApps looks for.
        /// </summary>
        static List<string> GetSearchForExecutedFilesCandidates(Software soft, string installDir)
        {
            soft.Progress.Message = AppEx.AppFindString("validating");
            var files = Directory.GetFiles(installDir, "*.exe", SearchOption.AllDirectories);

            var candidates = new List<string>();

            var downloadDir = GetDownloadDirectory(soft);
            foreach (var file in files)
            {
                if (file.IndexOf(downloadDir, StringComparison.OrdinalIgnoreCase) >= 0)
                    continue;
                candidates.Add(file.ToUpper());
            }
            return candidates;
        }

        /// <summary>
        /// Starts or stops all given services with one elevated command-line call, so there is a
        /// single elevation prompt. Embedded quotes are stripped and each name is quoted: A and B
        /// with "stop" give /c "for %x in ("A" "B") do net stop %x". A non-zero exit code throws
        /// and carries the code as a Win32Exception.
        /// </summary>
        static void NetStartStopServices(IEnumerable<string> services, string command)
        {
            if (services.IsEmpty())
                return;

            var quotedServices = new List<string>();
            foreach (var service in services)
                quotedServices.Add("\"" + service.Replace("\"", "") + "\"");

            var p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.Arguments = "/c \"for %x in (" + string.Join(" ", quotedServices) + ") do net " + command + " %x\"";
            p.StartInfo.Verb = "runas";
            p.StartInfo.UseShellExecute = true;
            p.Start();
            p.WaitForExit();
            if (p.ExitCode != 0)
                throw new Exception("Der Befehl '" + p.StartInfo.FileName + "' '" + p.StartInfo.Arguments + "' wurde mit einen Fehler beendet!", new Win32Exception(p.ExitCode));
        }

        /// <summary>
        /// Runs a downloaded setup executable with the target directory as its argument and waits
        /// for it to exit, so the restart steps that follow run after it.
        /// </summary>
        static void PostActionExe(Dispatcher dispatcher, Software.InstallationProgress progressDialog, string directory, string installFile, Software soft, VersionInfo version)
        {
            var p = new Process
            {
                StartInfo = {
                    FileName = installFile,
                    // Quoted for paths with spaces; the closing backslash is doubled so that it does
                    // not escape the quote.
                    Arguments = "-PATHFORBROWSER \""+directory+"\\\\\""
                }
            };
            p.Start();
            p.WaitForExit();
        }

        /// <summary>
        /// ZIP packages are extracted into the install directory, then install.bat is run if
        /// present, then SQL scripts are offered, with cancellation checked between the steps.
        /// </summary>
        static void PostActionZip(Dispatcher dispatcher, Software.InstallationProgress progressDialog, string directory, string installFile, Software soft, VersionInfo version)
        {
            ExtractZipArchive(dispatcher, progressDialog, directory, installFile);


            if (progressDialog.WaitForCancellation())
                return;

            PostActionZip_ExecuteBatch(dispatcher, progressDialog, directory, installFile);

            if (progressDialog.WaitForCancellation())
                return;

            PostActionZip_ExecuteSQL(dispatcher, progressDialog, directory, installFile, soft, version);
        }

        /// <summary>
        /// Runs install.bat from the top of the extracted directory through cmd and waits for it;
        /// its exit code is not checked.
        /// </summary>
        static void PostActionZip_ExecuteBatch(Dispatcher dispatcher, Software.InstallationProgress progressDialog, string directory, string installFile)
        {
            dispatcher.Invoke(() => progressDialog.IsIndeterminate = true);

            var instBat = Path.Combine(directory, "install.bat");
            if (File.Exists(instBat))
            {
                dispatcher.Invoke(() => progressDialog.Message = AppEx.AppFindString("executingInstallationScript"));

                var proc = Process.Start("cmd.exe", " /c \"" + instBat + "\"");
                proc.WaitForExit();
            }
        }

        /// <summary>
        /// Finds .sql files that carry a connection-string header, lets the user tick which ones to
        /// run, then executes each ticked one on its own connection. Nothing happens if none are
        /// found or the dialog is cancelled. Exceptions from connecting or executing propagate and
        /// end the installation run.
        /// </summary>
        static void PostActionZip_ExecuteSQL(Dispatcher dispatcher, Software.InstallationProgress progressDialog, string directory, string installFile, Software soft, VersionInfo version)
        {
            dispatcher.Invoke(() => progressDialog.IsIndeterminate = true);

            // Declared outside the loop so the Invoke lambdas read the current index; because
            // Invoke is synchronous, no stale value is seen.
            int i;

            dispatcher.Invoke(() => progressDialog.Message = AppEx.AppFindString("searchingSQLScripts"));
            var sqlFiles = Installer.SQLScriptSource.Find(directory);
            if (sqlFiles.IsEmpty())
                return;
            if (dispatcher.Invoke(() => new SQLScriptSourceSelectScriptsToExecuteDialog(sqlFiles, soft.AppKey).ShowDialog() == true))
            {
                sqlFiles = new List<SQLScriptSource>(sqlFiles.FindItems(s => s.Execute));

                dispatcher.Invoke(() =>
                {
                    progressDialog.Max = sqlFiles.Count;
                    progressDialog.IsIndeterminate = false;
                });


                for (i = 0; i < sqlFiles.Count; i++)
                {
                    if (progressDialog.WaitForCancellation())
                        return;
                    dispatcher.Invoke(() =>
                    {
                        progressDialog.Message = AppEx.AppFindString("executing");
                        progressDialog.Value = i;
                    });

                    // A file with several header lines yields several sources, so the same script
                    // can run against several databases.
                    using (var connection = new MySqlConnection(sqlFiles[i].ConnectionString.ToString()))
                    {
                        dispatcher.Invoke(() => progressDialog.Message = AppEx.AppFindString("connectingToSql"));
                        connection.Open();

                        dispatcher.Invoke(() => progressDialog.Message = AppEx.AppFindString("readingSQLFile"));
                        var sb = new System.Text.StringBuilder();
                        using (var reader = new StreamReader(File.Open(sqlFiles[i].File, FileMode.Open, FileAccess.Read, FileShare.Read), true))
                        {
                            sb.EnsureCapacity((int)reader.BaseStream.Length);

                            while (true)
                            {
                                var line = reader.ReadLine();

                                if (line == null)
                                    break;

                                // Lines starting with "--" are dropped, including the
                                // connection-string header. The rest is sent in one
                                // ExecuteNonQuery call.
                                if (!line.StartsWith("--"))
                                {
                                    sb.AppendLine(line);
                                }
                            }
                        }

                        dispatcher.Invoke(() => progressDialog.Message = AppEx.AppFindString("executing"));
                        using (var cmd = connection.CreateCommand())
                        {
                            cmd.CommandText = sb.ToString();
                            sb.Clear();
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts each closed executable again from its own folder. Start failures are ignored, so
        /// one failing program does not stop the rest.
        /// </summary>
        static void RestartClosedApps(List<string> closedApps, Software.InstallationProgress pd)
        {
            foreach (var app in closedApps)
            {
                var dir = Path.GetDirectoryName(app);
                try
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = app,
                        WorkingDirectory = dir
                    });
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Nothing is done when no service was stopped. The list is already in restart order.
        /// </summary>
        static void RestartStoppedServices(List<string> services, Software.InstallationProgress pd)
        {
            if (services == null || services.Count == 0)
                return;
            pd.Message = AppEx.AppFindString("startingServices");
            NetStartStopServices(services, "start");
        }

        /// <summary>
        /// Keeps a path that is already configured; otherwise it asks for a folder and saves the
        /// choice. Returns false if the user cancels the folder dialog.
        /// </summary>
        static bool SelectInstallPathIfEmpty(Software soft)
        {
            if (!string.IsNullOrEmpty(soft.Path))
            {
                return true;
            }

            var d = new FolderBrowserDialog()
            {
                Description = AppEx.AppFindString("installDirectory"),
            };

            if (d.ShowDialog() != DialogResult.OK)
            {
                return false;
            }

            soft.Path = d.SelectedPath;
            App.SaveSettingsAsync();

            return true;
        }

        /// <summary>
        /// Unpacks the self-update into the temporary directory and starts selfinstall.bat there
        /// without waiting. A batch file from the package takes precedence, and the built-in
        /// resource is written only when the archive has none.
        /// </summary>
        static void SelfInstall(Dispatcher dispatcher, Software.InstallationProgress pd, string tmpDir, string zipFile)
        {

            ExtractZipArchive(dispatcher, pd, tmpDir, zipFile);

            dispatcher.Invoke(() => pd.Message = AppEx.AppFindString("executing"));

            var selfInstallCmd = Path.Combine(tmpDir, "selfinstall.bat");

            if (!File.Exists(selfInstallCmd))
                File.WriteAllText(selfInstallCmd, Properties.Resources.selfinstall_bat);

            var p = new Process
            {
                StartInfo =
                {
                    FileName = selfInstallCmd,
                    WorkingDirectory = tmpDir
                },
            };


            p.Start();
        }

        /// <summary>
        /// Returns false when no changelog file exists under targetDir. Otherwise it shows the
        /// dialog modally on the dispatcher, blocking the calling thread until the dialog closes;
        /// the source is disposed only after that.
        /// </summary>
        static bool ShowChangeLog(Software.InstallationProgress pd, Dispatcher dispatcher, string targetDir)
        {

            dispatcher.Invoke(() =>
            {
                pd.IsIndeterminate = true;
                pd.Message = AppEx.AppFindString("searchingChangeLog");
            });

            using (var source = new ChangeLogDirectorySource(targetDir, SearchOption.AllDirectories))
            {
                if (!source.HasFiles)
                {
                    return false;
                }

                dispatcher.Invoke(() =>
                {
                    pd.IsIndeterminate = true;
                    pd.Message = AppEx.AppFindString("showChangelog");

                    new ChangeLogViewDialog(source).ShowDialog();
                });
            }
            return true;
        }

        /// <summary>
        /// Finds running processes named like the install's executables. Executables that run as a
        /// service are collected; the others are asked to close their main window, with up to 10
        /// seconds per process, and closed ones are remembered for restart. All services are then
        /// stopped together, with the LS-ServiceGuard service first if installed. Anything that
        /// could not be stopped is listed for the user: OK continues, Cancel returns false.
        /// </summary>
        static bool StopRunningApps(string dir, Software soft, Dispatcher dispatcher, out List<string> stoppedServices, out List<string> closedApps)
        {
            var executedFiles = GetSearchForExecutedFilesCandidates(soft, dir);

            stoppedServices = new List<string>();
            closedApps = new List<string>();

            if (executedFiles == null || executedFiles.Count == 0)
                return true;

            soft.Progress.Message = AppEx.AppFindString("stoppingApps");

            var runningApps = new List<string>();

            var runningServices = new List<Tuple<string, string>>();

            foreach (var exe in executedFiles)
            {
                // Processes are matched by file name without extension, so C:\APP\TOOL.EXE looks
                // for processes named TOOL.
                var procs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exe));

                if (procs.Length == 0)
                    continue;

                try
                {
                    // If ServiceHelper throws, the executable is treated as a normal application
                    // rather than a service.
                    var name = ServiceHelper.GetNameByPath(exe);
                    if (ServiceHelper.IsRunning(name))
                    {
                        runningServices.Add(new Tuple<string, string>(exe, name));
                        continue;
                    }
                }
                catch (Exception)
                {
                    //not a service
                }

                var allProcsClosed = true;
                foreach (var proc in procs)
                {
                    try
                    {
                        soft.Progress.Message = AppEx.AppFindString("stoppingX", proc.ProcessName);

                        // Only asks the process to close; it is not killed, so a process that
                        // ignores the request counts as still running.
                        proc.CloseMainWindow();

                        if (proc.WaitForExit(10000))
                        {
                            closedApps.Add(exe);
                        }
                        else
                        {
                            allProcsClosed = false;
                        }

                        continue;
                    }
                    catch (Exception)
                    {
                        allProcsClosed = false;
                    }
                }

                if (!allProcsClosed)
                    runningApps.Add(exe);

            }

            if (runningServices.Count > 0)
            {
                try
                {
                    if (ServiceHelper.IsInstalled(LSServiceGuardServiceName))
                    {
                        // Inserted at index 0 so it is stopped before the app's services; the
                        // later Reverse then makes it the last to start again. Its entry has no
                        // executable path.
                        runningServices.Insert(0, new Tuple<string, string>(null, LSServiceGuardServiceName));
                    }

                }
                catch (Exception)
                {
                    // When the guard's state cannot be determined, it is reported to the user as
                    // possibly still running.
                    runningApps.Add(LSServiceGuardServiceName);
                }


                soft.Progress.Message = AppEx.AppFindString("stoppingServices");
                try
                {
                    var services = new List<string>();

                    foreach (var service in runningServices)
                    {
                        services.Add(service.Item2);
                    }

                    NetStartStopServices(services, "stop");
                    stoppedServices.AddRange(services);
                    // Reversed for restart: services stopped as [guard, A, B] are restarted as [B,
                    // A, guard].
                    stoppedServices.Reverse();
                }
                catch (Exception)
                {
                    // If the combined stop fails, none of the services are assumed stopped. They
                    // are listed for the user and not restarted later.
                    foreach (var service in runningServices)
                    {
                        runningApps.Add(service.Item2);
                    }
                }
            }

            if (runningApps.Count > 0)
            {
                soft.Progress.Message = AppEx.AppFindString("stoppingApps");
                return dispatcher.Invoke(() =>
                    MetroMessageBox.Show(AppEx.AppFindString("canNotStopRunningApps", string.Join(Environment.NewLine, runningApps)), AppEx.AppFindString("validating"), MessageBoxButton.OKCancel, MessageBoxImage.Warning)) == MessageBoxResult.OK;
            }

            return true;
        }


        /// <summary>
        /// Decides whether a cached download may be reused. Types without an entry in the table are
        /// always accepted, and known types must pass VerifyMagicNumbers; any exception there means
        /// the file is downloaded again.
        /// </summary>
        static bool ValidateExistingDownload(string downloadFileName)
        {
            var ext = Path.GetExtension(downloadFileName)?.ToUpper();

            if (!PostInstallActions.TryGetValue(ext, out var info))
                return true;

            try
            {
                VerifyMagicNumbers(null, downloadFileName, info);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Refuses to install into the directory of the running program, comparing the paths
        /// case-insensitively but without normalising them.
        /// </summary>
        static bool ValidateInstallPath(Software soft)
        {
            var updaterPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            var installDir = soft.Path;
            if (updaterPath.ToUpper() == installDir.ToUpper())
            {
                MetroMessageBox.Show(AppEx.AppFindString("canNotInstallXToYDirectoryIsUpdaterPath", soft.Name, soft.Path), AppEx.AppFindString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes if any one signature matches at its offset, and throws for an empty file or when
        /// none matches. A type with no signatures passes without the file being opened. Signatures
        /// that reach past the file's end are skipped, so a 1-byte file cannot match the 2-byte
        /// "MZ" and fails.
        /// </summary>
        static void VerifyMagicNumbers(Dispatcher dispatcher, string downloadFileName, FileTypeInfo info)
        {
            if (info == null)
                return;
            if (info.MagicNumbers == null)
                return;
            if (info.MagicNumbers.Length == 0)
                return;

            using (var file = File.OpenRead(downloadFileName))
            {
                if (file.Length == 0)
                    throw new InvalidOperationException(AppEx.AppFindString("fileXisEmpty", downloadFileName));

                foreach (var magic in info.MagicNumbers)
                {
                    var offsetEnd = magic.Offset + magic.Data.Length;
                    if (file.Length >= offsetEnd)
                    {
                        //check
                        file.Position = magic.Offset;
                        var data = new byte[magic.Data.Length];
                        if (file.Read(data, 0, data.Length) == data.Length)
                        {
                            var same = true;
                            for (var i = 0; i < data.Length; i++)
                            {
                                if (data[i] != magic.Data[i])
                                {
                                    same = false;
                                    break;
                                }
                            }

                            if (same)
                                return;
                        }
                    }

                }
            }

            throw new InvalidOperationException(AppEx.AppFindString("magicNumbersError"));
        }



        /// <summary>
        /// Blocks the background thread until no other installation holds the shared lock; the
        /// message tells the user why nothing moves.
        /// </summary>
        static void WaitForOtherInstallationsToFinish(Software.InstallationProgress progress)
        {
            progress.Message = AppEx.AppFindString("waitingOnOtherInstallations");
            progress.IsIndeterminate = true;
            installationInstallLockEventHandle.WaitOne();
        }

        /// <summary>
        /// Records the installed version on the dispatcher, marks whether the version was chosen
        /// manually, and clears the stored path when the package does not allow changing it. The
        /// settings are then saved.
        /// </summary>
        static void WriteInstalledVersionInfo(Dispatcher dispatcher, Software software, VersionInfo version, InstallerFlags flags)
        {
            dispatcher.Invoke(() =>
            {
                software.InstalledVersion = version.Version;
                software.IsManualInstallation = flags.HasFlag(InstallerFlags.IsManualVersionSelect);

                if (!software.AvalibleInfo.AllowPathChange)
                    software.Path = null;
            });


            App.SaveSettingsAsync();
        }




        /// <summary>
        /// Describes how one downloaded file type is verified and installed. A null or empty
        /// MagicNumbers skips the signature check.
        /// </summary>
        public class FileTypeInfo
        {
            public MagicNumber[] MagicNumbers { get; }
            public PostInstallAction PostInstallAction { get; }
            public VerifyDownloadCallback VerifyDownloadCallback { get; }

            public FileTypeInfo(PostInstallAction postInstallAction) : this(null, postInstallAction, null)
            {
            }

            /// <summary>
            /// With no signatures given, params yields an empty array, which also disables the
            /// check.
            /// </summary>
            public FileTypeInfo(PostInstallAction postInstallAction, params MagicNumber[] magicNumbers) : this(null, postInstallAction, magicNumbers)
            {

            }

            public FileTypeInfo(VerifyDownloadCallback verifyCallback, PostInstallAction postInstallAction, params MagicNumber[] magicNumbers)
            {
                VerifyDownloadCallback = verifyCallback;
                PostInstallAction = postInstallAction;
                MagicNumbers = magicNumbers;
            }
        }

        /// <summary>
        /// A byte sequence expected at Offset bytes from the start of the file.
        /// </summary>
        public class MagicNumber
        {
            public int Offset { get; }
            public byte[] Data { get; }

            public MagicNumber(int offset, params byte[] bytes)
            {
                this.Offset = offset;
                this.Data = bytes;
            }
        }

        /// <summary>
        /// One runnable SQL script together with its target connection, shown as a row in the
        /// selection dialog. A file yields one instance per connection-string header line, and the
        /// attributes order and label the table columns.
        /// </summary>
        class SQLScriptSource : NotifyBase
        {
            bool _Execute;

            /// <summary>
            /// Recognised header prefixes, compared case-insensitively. Each must be followed
            /// either by ':' and the connection string, or by '=', a description, ':' and the
            /// connection string.
            /// </summary>
            public static readonly string[] ConnectionStringPrefixes = new[] { "--mysqlconnectionstring", "-- mysqlconnectionstring", "# mysqlconnectionstring" };

            [QUickViewHide]
            public MySqlConnectionStringBuilder ConnectionString { get; }

            [QuickViewOrder(3)]
            [LSDescription("Database")]
            public string Database => ConnectionString.Database;

            [QuickViewOrder(2)]
            [LSDescription("Description")]
            public string Description { get; }


            [QuickViewOrder(0)]
            [LSDescription("Execute")]
            public bool Execute
            {
                get { return _Execute; }
                // Raises the change notification so that a value restored from saved state shows
                // up in the dialog's editable column.
                set
                {
                    _Execute = value;
                    RaisePropertyChanged(nameof(Execute));
                }
            }

            [QUickViewHide]
            [LSDescription("Execute")]
            public string File { get; }

            [QuickViewOrder(1)]
            [LSDescription("file Name")]
            public string FileName { get; }


            [QuickViewOrder(4)]
            [LSDescription("User")]
            public string Username => ConnectionString.UserID;


            public SQLScriptSource(string file, string description, string connectionString)
            {
                this.File = file;
                ConnectionString = new MySqlConnectionStringBuilder(connectionString);
                // Every script connection gives up after 10 seconds, whatever the header says.
                ConnectionString.ConnectionTimeout = 10; //10 secs
                FileName = Path.GetFileNameWithoutExtension(file);
                this.Description = description;
            }

            /// <summary>
            /// Scans every line of every .sql file below dir. With the prefix
            /// "--mysqlconnectionstring" (23 characters), ":Server=db" gives a null description and
            /// the connection string "Server=db". "=Main:Server=db" finds ':' at index 28, so the
            /// description "Main" is taken from index 24 and the string from 29. Lines with another
            /// character after the prefix, or with '=' but no ':', are skipped.
            /// </summary>
            public static List<SQLScriptSource> Find(string dir)
            {
                var files = new List<SQLScriptSource>();
                var dirFiles = Directory.GetFiles(dir, "*.sql", SearchOption.AllDirectories);
                for (var i = 0; i < dirFiles.Length; i++)
                {
                    using (var reader = new StreamReader(System.IO.File.Open(dirFiles[i], FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        while (true)
                        {
                            var line = reader.ReadLine();

                            if (line == null)
                                break;

                            foreach (var cp in ConnectionStringPrefixes)
                            {

                                // The length check guarantees that the character after the prefix
                                // exists.
                                if (line.StartsWith(cp, StringComparison.OrdinalIgnoreCase) && line.Length >= cp.Length + 1)
                                {
                                    var seperatorIndex = 0;
                                    string description = null;

                                    switch (line[cp.Length])
                                    {
                                        case '=':
                                            seperatorIndex = line.IndexOf(':', cp.Length);
                                            // continue here moves on to the next prefix, not to
                                            // the next line.
                                            if (0 > seperatorIndex)
                                                continue;
                                            description = line.Substring(cp.Length + 1, seperatorIndex - cp.Length - 1);
                                            seperatorIndex++;
                                            break;

                                        case ':':
                                            seperatorIndex = cp.Length + 1;
                                            break;

                                        default:
                                            continue;
                                    }

                                    var connectionString = line.Substring(seperatorIndex);

                                    files.Add(new SQLScriptSource(dirFiles[i], description, connectionString));
                                }
                            }
                        }
                    }
                }
                return files;
            }
        }

        /// <summary>
        /// Table dialog for ticking SQL scripts. Its window state, including which scripts were
        /// ticked, is remembered per AppKey.
        /// </summary>
        class SQLScriptSourceSelectScriptsToExecuteDialog : TableResultDialog<SQLScriptSource>
        {
            public string AppKey { get; }

            static SQLScriptSourceSelectScriptsToExecuteDialog()
            {
                // Registers List<string> with the serializer so the extra data stored in
                // PreviewSave can be written and read back.
                XMLSaveWindowStatesSerializer.GlobalAdditionalTypes.Add(typeof(List<string>));
            }

            public SQLScriptSourceSelectScriptsToExecuteDialog(List<SQLScriptSource> files, string appKey) : base(files)
            {
                AppKey = appKey;
                EnableEditOnColumns.Add(nameof(SQLScriptSource.Execute));

                ShowOkayCancelButtons = true;
                Title = AppEx.AppFindString("sql") + " - " + appKey;
                SaveWindowStates = true;
            }

            /// <summary>
            /// The AppKey becomes part of the saved-state file name, so each app keeps its own
            /// layout and selection.
            /// </summary>
            public override object[] GetSaveWindowStatesFileNameAttibute()
            {
                return AppKey.ToOneElementArray();
            }

            protected override MahApps.Metro.Controls.MetroWindow GetDialogInstance()
            {
                var newDialogInstance = base.GetDialogInstance();


                var attribute = de.BrileTia.UI.SaveWindowState.SaveWindowStates.GetSaveWindowStates(newDialogInstance, true);
                if (attribute != null)
                {
                    attribute.AdditionalDataLoadedEvent += SaveWindowStates_AdditionalDataLoadedEvent;
                    attribute.PreviewSaveEvent += SaveWindowStates_PreviewSaveEvent;
                }

                return newDialogInstance;
            }

            /// <summary>
            /// Restores the ticks. Each stored key is FileName + Description, for example "setup" +
            /// "Main" = "setupMain", or just "setup" when there is no description; matching scripts
            /// get Execute = true.
            /// </summary>
            void SaveWindowStates_AdditionalDataLoadedEvent(SaveWindowStates source, LSGenericEventArgs<object> e)
            {
                var disabled = e.Value as List<string>;
                if (disabled == null)
                    return;

                foreach (var item in disabled)
                {
                    var script = Items.FindItem(i => (i.FileName + i.Description) == item);
                    if (script != null)
                    {
                        script.Execute = true;
                    }
                }
            }

            /// <summary>
            /// Stores the keys of all ticked scripts as additional state, so the next dialog for
            /// this app starts with the same selection.
            /// </summary>
            void SaveWindowStates_PreviewSaveEvent(SaveWindowStates source, LSGenericEventArgs<StateObject> e)
            {
                var disabled = new List<string>();
                foreach (var s in Items)
                {
                    if (s.Execute)
                        disabled.Add(s.FileName + s.Description);
                }
                e.Value.Additional = disabled;
            }
        }
    }
}
