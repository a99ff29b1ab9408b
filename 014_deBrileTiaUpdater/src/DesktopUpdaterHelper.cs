/*
 * Checks for a newer release of an app, asks the user how to proceed, and then either opens the
 * download page or launches a separate updater program with install arguments. CheckAndInstall
 * drives the flow. When no updater path is known yet, InstallLatestUpdater fetches the updater
 * under a progress dialog, places shortcuts to it and registers it to start with the user session.
 * Every outcome is reported through a Result, whose setters are internal so callers only read it.
 */
using de.BrileTia.Core;
using de.BrileTia.Core.IO;
using de.BrileTia.Core.Windows;
using de.BrileTia.UI.Dialogs;
using de.BrileTia.Metro.Dialogs;
using MahApps.Metro.Controls;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace de.BrileTia.Updater
{
    public static class DesktopUpdaterHelper
    {

        public static Result CheckAndInstall(string appkey, DateTime? lastInstallDate, bool includeBetas)
        {
            VersionInfo version = UpdateChecker.GetNewestVersion(appkey, includeBetas);
            // A null lastInstallDate makes any found version count as new. Because the test is <=,
            // a version dated exactly at lastInstallDate counts as already installed.
            if (version == null || (lastInstallDate.HasValue && version.Date <= lastInstallDate))
            {
                return new Result()
                {
                    IsUpToDate = true,
                    IsBeta = version?.IsBeta ?? false,
                };
            }
            else
            {
                var result = MetroMessageBox.Show(StringResourceLoader.Instance.FindString("newVersionXForYAvalible", version.Version, version.IsBeta ? appkey + " (Beta)" : appkey),
                    StringResourceLoader.Instance.FindString("newVersion"), button: MessageBoxButton.YesNoCancel, image: MessageBoxImage.Asterisk, 
                    callBackCaption: StringResourceLoader.Instance.FindString("installManually"));

                // No leaves both IsUpToDate and UpdaterWasStarted false, which tells the caller
                // nothing was installed.
                if (result == MessageBoxResult.No)
                {
                    return new Result()
                    {
                        IsBeta = version.IsBeta,
                    };
                }
                else if (result == MessageBoxResult.Cancel &&
                    MetroMessageBox.Show(StringResourceLoader.Instance.FindString("warningManualInstallation"),
                        StringResourceLoader.Instance.FindString("newVersion"), button: MessageBoxButton.YesNo, image: MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                {
                    // Reached only when the first answer was Cancel and the warning was not
                    // answered Yes. The URL is handed to Process.Start instead of the updater.
                    Process.Start(version.DownloadURL);
                    return new Result()
                    {
                        UpdaterWasStarted = true,
                        IsBeta = version.IsBeta,
                    };
                }
                else
                {
                    // An updater that is already installed is reused; only when none is found is
                    // it downloaded.
                    string installerPath = UpdaterHelper.GetInstallPath();
                    if (installerPath == null)
                        installerPath = InstallLatestUpdater();

                    // An install that yields no path starts nothing.
                    if (installerPath == null)
                    {
                        return new Result()
                        {
                            IsBeta = version.IsBeta,
                        };
                    }

                    // Each argument is quoted whole. For example, appkey App and version 2.1 give
                    // "install=App" "version=2.1", so values with spaces stay one argument each.
                    Process.Start(installerPath, $"\"install={appkey}\" \"version={version.Version}\"");
                    return new Result()
                    {
                        UpdaterWasStarted = true,
                        IsBeta = version.IsBeta,
                    };

                }
            }
        }

        /// <summary>
        /// Runs the whole check, message boxes included, on a thread-pool thread; the task carries
        /// the same Result or the thrown exception.
        /// </summary>
        public static Task<Result> CheckAndInstallAsync(string appkey, DateTime? lastInstallDate, bool includeBetas)
        {
            return Task.Run(() => CheckAndInstall(appkey, lastInstallDate, includeBetas));

        }

        /// <summary>
        /// Returns null when the download produced no path, and then creates no shortcuts or
        /// autorun entry.
        /// </summary>
        public static string InstallLatestUpdater()
        {
            // Assigned inside the dialog callback and read after Show returns.
            string installerPath = null;
            ProgressDialog.Show((pd, d) =>
            {
                pd.Title = StringResourceLoader.Instance.FindString("installingUpdater");
                // The bar stays indeterminate until a percentage arrives; Min and Max frame that
                // percentage as 0 to 100.
                pd.IsIndeterminate = true;
                pd.Max = 100;
                pd.Min = 0;

                installerPath = UpdaterHelper.InstallLatestUpdater((s, p) =>
                {
                    switch (s)
                    {
                        case UpdaterHelper.ProgressStage.Pending:
                            pd.Message = StringResourceLoader.Instance.FindString("requestingUpdate");
                            break;
                        case UpdaterHelper.ProgressStage.Exporting:
                            pd.Message = StringResourceLoader.Instance.FindString("downloadXPercent", p ?? 0);
                            break;
                        case UpdaterHelper.ProgressStage.Extracting:
                            pd.Message = StringResourceLoader.Instance.FindString("extracting");
                            break;
                        case UpdaterHelper.ProgressStage.Finalizing:
                            pd.Message = StringResourceLoader.Instance.FindString("preparing");
                            break;

                        default:
                            pd.Message = s.ToString();

                            break;
                    }

                    // Each report switches the bar: a percentage makes it determinate at that
                    // value, and a report without one makes it indeterminate again.
                    if (p.HasValue)
                    {
                        pd.IsIndeterminate = false;
                        pd.Value = p.Value;
                    }
                    else
                    {
                        pd.IsIndeterminate = true;
                    }
                });
            });

            if (installerPath == null)
                return null;

            GenerateLink(LSPath.StartMenuDirectory, installerPath);

            GenerateLink(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), installerPath);


            try
            {
                // Registers the updater for the current user with the argument "hidden".
                var autoRun = new AutoRunRegistry(installerPath, "hidden", AutoRunUserScope.CurrentUser);
                autoRun.IsEnabled = true;

            }
            catch(Exception ex)
            {
                // A failed autorun entry is only reported; the path is still returned so the
                // caller can start the updater.
                MetroMessageBox.Show(StringResourceLoader.Instance.FindString("canNotAddAutoRunEntry", ex.ToDetailedString()), "LS-Update", MessageBoxButton.OK, MessageBoxImage.Error);
            }



            return installerPath;

        }

        /// <summary>
        /// Generates a shortcut link to the source file in the given directory.
        /// </summary>
        private static void GenerateLink(string dir, string source)
        {
            Directory.CreateDirectory(dir);
            // Example: a source ending in Updater.exe gives Updater.lnk inside dir;
            // CreateDirectory above does nothing when the folder already exists.
            var file = Path.Combine(dir, Path.GetFileNameWithoutExtension(source) + ".lnk");
            ShellLink.Create(file, source);
        }

        public class Result
        {
            public Result()
            { }

            public bool IsBeta { get; internal set; }
            public bool IsUpToDate { get; internal set; }
            public bool UpdaterWasStarted { get; internal set; }
        }

    }

}
