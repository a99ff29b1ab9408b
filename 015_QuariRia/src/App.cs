/*
 * Runs a single-instance tray application that checks for newer versions of a set of licensed
 * applications and installs or downloads them. Main takes a named mutex. If another instance
 * already holds it, Main forwards its arguments to that instance and exits. Otherwise OnStartup
 * checks registration, filters the application list by licensed modules, and loads or creates the
 * XML settings. It then sets up a periodic timer and a tray icon, pairs each application with its
 * saved entry into Softwares, and starts a first check. CheckForNewVersions runs on a worker
 * thread and hands Software updates, installs and message boxes to the dispatcher. Config and
 * Softwares are static state shared with the timer, tray menu, mutex requests and MainWindow, and
 * a check needs both to be set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace QuariRia
{
    using de.BrileTia.Core;
    using de.BrileTia.Core.IO;
    using de.BrileTia.Core.Security;
    using de.BrileTia.Core.Threading;
    using de.BrileTia.Metro.Dialogs;
    using de.BrileTia.UI;
    using de.BrileTia.UI.SaveWindowState;
    using de.BrileTia.Updater;
    using System.Windows.Forms;
    using Application = System.Windows.Application;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    partial class App : AppEx
    {
        /// <summary>
        /// Command-line key that keeps the main window closed at startup even when the settings ask
        /// to open it.
        /// </summary>
        public const string CommandLineArgHiddenStartup = "hidden";

        /// <summary>
        /// Backing field; write through CheckingForUpdatesStatus so subscribers are notified.
        /// </summary>
        private static bool _CheckingForUpdatesStatus;
        /// <summary>
        /// Each new check cancels the previous source, so an older run returns before touching
        /// Softwares and leaves the status flag to the newer run.
        /// </summary>
        private static CancellationTokenSource checkForNewVersionsCancellationTokenSource;
        /// <summary>
        /// Set after the first processed check, so the install argument is handled once;
        /// Mutex_OpenRequest clears it when another instance forwards new arguments.
        /// </summary>
        private static bool installAppCommandLineArgumentWasExecuted = false;
        /// <summary>
        /// Held for the process lifetime; Main uses it to detect an already running instance.
        /// </summary>
        private static AppMutex mutex;
        /// <summary>
        /// Static so the static ShowNotification can reach it; created in InitNotifyIcon during
        /// startup.
        /// </summary>
        private static NotifyIcon notifyIcon;

        /// <summary>
        /// Ticks on the UI thread and starts a check with notifications; its interval follows
        /// Config.CheckForUpdatesEveryMinutes.
        /// </summary>
        private DispatcherTimer updateCheckTimer;

        /// <summary>
        /// Runs before Main, so MutexName is fixed before the mutex is taken; a process under a
        /// debugger gets a different name and does not find a normal instance's mutex.
        /// </summary>
        static App()
        {
            MutexName = "LS-UPDATER";
            if (Debugger.IsAttached)
            {
                MutexName += "-DEBUG";
            }

            // Tool tips on every element stay open for Int32.MaxValue milliseconds instead of
            // closing after the default delay.
            ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(Int32.MaxValue));
            // Version.Parse throws on an invalid resource string, which fails type initialisation
            // before Main runs.
            CurrentVersionNumber = Version.Parse(QuariRia.Properties.Resources.CurrentBuildNumber);
        }

        /// <summary>
        /// Raised with the new value every time the setter runs, even if unchanged; the sender is
        /// null.
        /// </summary>
        public static event EventHandler<bool> CheckingForUpdatesStatusChanged;

        /// <summary>
        /// The applications left after FilterActiveApplications; the base list for Softwares.
        /// </summary>
        public static ReadOnlyCollection<AvalibleVersionInfo> Applications { get; private set; }

        /// <summary>
        /// True while a check runs; MainWindow swaps its check button for a progress ring on this
        /// value.
        /// </summary>
        public static bool CheckingForUpdatesStatus
        {
            get
            {
                return _CheckingForUpdatesStatus;
            }
            private set
            {
                _CheckingForUpdatesStatus = value;
                CheckingForUpdatesStatusChanged?.Invoke(null, value);
            }
        }

        /// <summary>
        /// Null until LoadSettings or SaveNewSettings succeeds in OnStartup; later changes are
        /// saved through Config_PropertyChanged.
        /// </summary>
        public static Settings Config { get; private set; }

        /// <summary>
        /// Ruft die Versionsnummer des der aktuellen Anwendung ab.
        /// </summary>
        public static Version CurrentVersionNumber { get; }

        /// <summary>
        /// Ruft die Versionsnummer der aktuellen Anwendung ab.
        /// </summary>
        public static string CurrentVersionString
        {
            get { return CurrentVersionNumber.ToString(); }
        }

        /// <summary>
        /// True when registration returned no module list or the list contains UPD_BETA.
        /// </summary>
        public static bool IncludeBeats { get; private set; }
        public static string MutexName { get; }
		/// <summary>
		/// Also used as the directory for saved window states.
		/// </summary>
		public static string SettingsDir { get; private set; }
        public static string SettingsFilePath { get; private set; }
        /// <summary>
        /// One Software per entry in Applications, each paired with its InstalledApplicationInfo
        /// from Config.
        /// </summary>
        public static ReadOnlyCollection<Software> Softwares { get; private set; }

        /// <summary>
        /// FileMode.Create truncates an existing file before Config is written as XML; any
        /// exception is swallowed and reported as false.
        /// </summary>
        public static bool SaveSettings()
        {
            try
            {
                using (var fileStream = File.Open(SettingsFilePath, FileMode.Create))
                {
                    var serializer = new XmlSerializer(typeof(Settings));
                    serializer.Serialize(fileStream, Config);
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Uses the process's own command line, so an install argument given at start is considered
        /// after the check.
        /// </summary>
        internal static Task CheckForNewVersions(bool notification)
        {
            var args = Environment.GetCommandLineArgs();
            return CheckForNewVersions(notification, args);
        }

        /// <summary>
        /// The returned task catches every exception, so it completes normally even when the
        /// version lookup fails.
        /// </summary>
        internal static Task CheckForNewVersions(bool notification, string[] args)
        {
            if (checkForNewVersionsCancellationTokenSource != null)
            {
                checkForNewVersionsCancellationTokenSource.Cancel();
            }
            checkForNewVersionsCancellationTokenSource = new CancellationTokenSource();

            // Setting only when false avoids raising the event again for an already running check.
            if (!CheckingForUpdatesStatus)
            {
                CheckingForUpdatesStatus = true;
            }

            // With notifications turned off in the settings, neither balloons nor the
            // Notifications installer flag are used.
            if (!Config.ShowNotifications)
            {
                notification = false;
            }

            // Taken here, so a later check's new source does not replace this run's token.
            CancellationToken cancellationToken = checkForNewVersionsCancellationTokenSource.Token;
            // Captures cancellationToken, so this run checks only its own token even after a newer
            // check replaces the source.
            return Task.Run(() =>
            {
                try
                {
                    // May take long; the cancellation check after it stops this run if a newer
                    // check started meanwhile.
                    ApplictionCollection newVersionInfo = UpdateChecker.GetNewestVersions(Config.UseDownloadProxy);

                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    var updatesAvalible = new List<Software>();

                    foreach (Software updatable in Softwares)
                    {
                        var info = newVersionInfo.FindAppInfo(updatable.AppKey);

                        // Dispatcher.Invoke is synchronous, so NewVersionIsAvalible read below
                        // already reflects this assignment.
                        Application.Current.Dispatcher.Invoke(() => updatable.AvalibleApplicationVersions = info);

                        // Apps that are not installed or are disabled are not updated here, even
                        // when a newer version exists.
                        if (updatable.NewVersionIsAvalible && updatable.InstalledVersion != null && !updatable.AppIsDisabled)
                        {
                            updatesAvalible.Add(updatable);
                        }
                    }


                    if (updatesAvalible.Count > 0)
                    {
                        if (notification)
                        {
                            // Example: updates for A, B and C pass "A, B" and "C" to the plural
                            // message; a single update uses the singular message.
                            if (updatesAvalible.Count == 1)
                            {
                                ShowNotification(AppEx.AppFindString("updateAvalibleForX", updatesAvalible[0].Name));
                            }
                            else
                            {
                                ShowNotification(AppEx.AppFindString("updatesAvalibleForXAndY", String.Join(", ", updatesAvalible.SubList(0, updatesAvalible.Count - 1).Select(i => i.Name)), updatesAvalible[updatesAvalible.Count - 1].Name));
                            }
                        }

                        // Flags added to every install started in this run.
                        InstallerFlags installerFlagsForAll = InstallerFlags.None;

                        if (notification) installerFlagsForAll |= InstallerFlags.Notifications;

                        foreach (Software updatable in updatesAvalible)
                        {
                            InstallerFlags flags = InstallerFlags.None;
                            // Per-app auto install takes precedence. Example: AutoInstallEnabled
                            // false, AutoDownload true and AlwaysDownloadFile false give
                            // IsAutoInstall|JustDownload; with AlwaysDownloadFile true the flags
                            // stay None and nothing starts.
                            if (updatable.AutoInstallEnabled)
                            {
                                flags |= InstallerFlags.IsAutoInstall;
                            }
                            else if(!Config.AlwaysDownloadFile && Config.AutoDownload)
                            {
                                flags |= InstallerFlags.IsAutoInstall | InstallerFlags.JustDownload;
                            }

                            // Software with auto install enabled is installed; with auto download
                            // the other software is only downloaded.
                            if (flags != InstallerFlags.None)
                            {
                                // Notifications is only added to an install that is actually
                                // started.
                                flags |= installerFlagsForAll;

                                Application.Current.Dispatcher.Invoke(() => Installer.InstallVersion(updatable, updatable.NewestVersion, flags));
                            }
                        }

                        // Runs after the automatic installs, so the requested app's
                        // AvalibleApplicationVersions were already assigned in this run.
                        ExceuteInstallCommandLineArgument(args);
                    }



                }
                catch (Exception)
                {
                }
                finally
                {
                    // A cancelled run leaves the flag set, because the newer check owns it and
                    // clears it when it ends.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        Application.Current.Dispatcher.Invoke(() => CheckingForUpdatesStatus = false);
                    }
                }
            });
        }

        /// <summary>
        /// Saves on the calling thread and shows an error box only when SaveSettings returns false.
        /// </summary>
        internal static void SaveSettingsAsync()
        {
            if (!SaveSettings())
            {
                MetroMessageBox.Show(AppFindString("canNotLoadSettings"), AppFindString("error"), icon: MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Callable from the worker thread; the balloon is shown through the dispatcher with a
        /// 10000 ms timeout.
        /// </summary>
        internal static void ShowNotification(string message)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                notifyIcon.ShowBalloonTip(10000, AppFindString("update"), message, ToolTipIcon.Info);
            });
        }

        /// <summary>
        /// Settings must exist before the timer and the Config event are set up, and Softwares must
        /// exist before the first check.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            SplashScreen.Instance.MainText = "LS-UPDATE";
            SplashScreen.Instance.SecondaryText = "Update UI";
            SplashScreen.Instance.Show();

            SplashScreen.Instance.InfoText = AppFindString("removingOlInstallationFiles");
            // Old files in tmpinstall are removed before anything else loads.
            DeleteSelfInstallFiles();
            WriteInstallPath();

            var rf = de.BrileTia.Registrierung.Metro.Registrierung.GetRegForm("LS-UPDATER");

            SettingsDir = LSPath.GetAppSettingsDirectory("LS-UPDATER");
            SettingsFilePath = Path.Combine(SettingsDir, "settings.xml");

            SaveWindowStates.ForceDirectory = SettingsDir;
            SaveWindowStates.Serializer = new XMLSaveWindowStatesSerializer();

            SplashScreen.Instance.InfoText = AppFindString("registrationLoading");
            var regStatus = de.BrileTia.Registrierung.Metro.Registrierung.RegistrierungPruefenUndNotfallsRegistrieren(rf, true);

            // Only Success and NoAccess let startup continue; any other status shuts the app down.
            if (regStatus.Status != de.BrileTia.Registrierung.Status.NoAccess && regStatus.Status != de.BrileTia.Registrierung.Status.Success)
            {
                Shutdown();
                return;
            }

            SplashScreen.Instance.InfoText = AppFindString("initializingApplication");
            Applications = FilterActiveApplications(ApplicationListAndSettings.Get(), regStatus?.Modules);
            // A null module list enables beta versions, the same as a list containing UPD_BETA.
            IncludeBeats = regStatus?.Modules == null || regStatus.Modules.Contains("UPD_BETA");

            SplashScreen.Instance.InfoText = AppFindString("loadingSettings");
            // A missing or unreadable file is replaced by default settings; if writing those also
            // fails, the app quits because the rest of startup needs Config.
            if (!LoadSettings() && !SaveNewSettings())
            {
                MetroMessageBox.Show(AppFindString("canNotSaveSettings"), AppFindString("settings"));
                Shutdown();
                return;
            }

            updateCheckTimer = new DispatcherTimer();
            updateCheckTimer.Tick += (s, a) => CheckForNewVersions(notification: true);
            // Must follow loading the settings, since the interval comes from Config.
            InitUpdateCheckTimerIntervall();
            Config.PropertyChanged += Config_PropertyChanged;

            SplashScreen.Instance.InfoText = AppFindString("initializingTaskTray");
            InitNotifyIcon();

            SplashScreen.Instance.InfoText = AppFindString("checkingForUpdates");
            // Must run before ValidateInstallPaths and the first check, which both iterate
            // Softwares.
            ValidateConfigApplicationsAndGenerateSoftwareList();
            ValidateInstallPaths();

            // Without the window the app runs only in the tray.
            if (Config.OpenMainWindowOnStartup && !CommandLineArgument.ContainsKey(CommandLineArgHiddenStartup))
            {
                OpenMainWindow();
            }



            // Not awaited, so the splash screen closes while the check continues in the
            // background.
            CheckForNewVersions(notification: true);

            SplashScreen.Instance.Close();

            // MainWindow is null when the window was not opened or the password prompt was
            // cancelled.
            if (MainWindow != null)
            {
                MainWindow.Activate();
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// Löscht alte möglichen Installationsdateien
        /// </summary>
        private static void DeleteSelfInstallFiles()
        {
            try
            {
                // Keeps ZIP files (matched case-insensitively) in tmpinstall next to the
                // executable and deletes other files and all subfolders; a missing folder throws
                // and is ignored.
                var tmpPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "tmpinstall");
                var files = Directory.GetFiles(tmpPath);

                for (int i = 0; i < files.Length; i++)
                {
                    if (!files[i].ToUpper().EndsWith(".ZIP"))
                    {
                        File.Delete(files[i]);
                    }
                }

                foreach (var dir in Directory.GetDirectories(tmpPath))
                {
                    Directory.Delete(dir, true);
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Finds an enabled Software whose AppKey matches the install argument case-insensitively
        /// and installs the requested or newest version. It runs on the worker thread, so message
        /// boxes and installs go through the dispatcher.
        /// </summary>
        private static void ExceuteInstallCommandLineArgument(string[] args)
        {
            string installApp = CommandLineArgument.GetValue<string>(args, "install", null);
            if (installApp != null && !installAppCommandLineArgumentWasExecuted)
            {
                Version version;
                installApp = installApp.ToUpper();
                // A missing or invalid version argument leaves version null, and the newest
                // version is installed.
                Version.TryParse(CommandLineArgument.GetValue<string>(args, "version", null), out version);

                Software soft = Softwares.FindItem(a => a.AppKey.ToUpper() == installApp && !a.AppIsDisabled);
                if (soft != null)
                {
                    VersionInfo versionToInstall = null;

                    if (version != null)
                    {
                        // Uses exact Version equality, so 1.2 does not match 1.2.0.
                        versionToInstall = soft.AvalibleApplicationVersions.FindItem(v => v.Version == version);
                        if (versionToInstall == null)
                        {
                            Application.Current.Dispatcher.Invoke(() => MetroMessageBox.Show(AppFindString("canNotFindVersionX", version), AppFindString("error"), icon: MessageBoxImage.Hand));
                        }
                    }
                    else
                    {
                        versionToInstall = soft.NewestVersion;
                    }

                    if (versionToInstall != null)
                    {
                        Application.Current.Dispatcher.Invoke(() => Installer.InstallVersion(soft, versionToInstall, InstallerFlags.IsAutoInstall));
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => MetroMessageBox.Show(AppFindString("appModuleXNotFound", installApp), AppFindString("error"), icon: MessageBoxImage.Hand));
                }

            }

            // Set even when no install argument was given, so later checks skip the arguments
            // until Mutex_OpenRequest clears the flag.
            installAppCommandLineArgumentWasExecuted = true;
        }

        /// <summary>
        /// Keeps apps with no module name or a licensed module, plus apps with hide mode Disable
        /// even when unlicensed. Returns an empty collection when none remain.
        /// </summary>
        private static ReadOnlyCollection<AvalibleVersionInfo> FilterActiveApplications(IEnumerable<AvalibleVersionInfo> apps, ReadOnlyCollection<string> regModules)
        {
            var result = new List<AvalibleVersionInfo>();

            foreach (var item in apps)
            {
                // Written on every item, kept or not; a null regModules counts as unlicensed for
                // apps that name a module.
                item.RegistrationContainsApp = item.RegistierungModuleName == null || (regModules != null && regModules.Contains(item.RegistierungModuleName));

                if (item.RegistrationContainsApp || item.HideMode == HideMode.Disable)
                {
                    result.Add(item);
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Nothing is merged for German. Other cultures load Strings_xx-xx.xaml, e.g. "en" loads
        /// Strings_en-en.xaml; a missing file is ignored.
        /// </summary>
        private static void LoadLanguage()
        {
            string lang = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            if (String.IsNullOrWhiteSpace(lang) || lang == "de") return;

            try
            {
                var lsLanguage = new ResourceDictionary { Source = new Uri($"Resources/Strings/Strings_{lang}-{lang}.xaml", UriKind.RelativeOrAbsolute) };

                // Merged after the App.xaml dictionaries, so its keys take precedence over the
                // same keys there.
                Current.Resources.MergedDictionaries.Add(lsLanguage);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // If another instance holds the mutex, the arguments are joined with spaces and sent
            // to it; Mutex_OpenRequest splits them on spaces again.
            mutex = AppMutex.Get(MutexName, false);

            if (mutex.Exists)
            {
                mutex.SendOpenCommand(string.Join(" ", args));
                return;
            }

            mutex.OpenRequest += Mutex_OpenRequest;



            App app = new App();

            app.InitializeComponent();

            // Called after InitializeComponent, so the language dictionary is merged after
            // App.xaml's resources.
            LoadLanguage();

            app.Run();
        }

        /// <summary>
        /// Runs on the UI thread. Forwarded arguments trigger a check without notifications, with
        /// the install flag cleared so a new install argument is honoured.
        /// </summary>
        private static void Mutex_OpenRequest(object sender, string e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ((App)Current).OpenMainWindow();

                if (e != null)
                {
                    string[] args = e.Split(new[] { ' ' });

                    installAppCommandLineArgumentWasExecuted = false;
                    CheckForNewVersions(false, args);
                }
            });
        }

        private void Config_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every change except AppInfos saves the file immediately; an interval change restarts
            // the timer and a proxy change starts a check without notifications.
            if (e.PropertyName != nameof(Settings.AppInfos))
                SaveSettingsAsync();

            if(e.PropertyName == nameof(Settings.CheckForUpdatesEveryMinutes))
                InitUpdateCheckTimerIntervall();

            if (e.PropertyName == nameof(Settings.UseDownloadProxy))
                CheckForNewVersions(notification: false);
        }

        /// <summary>
        /// Clicking the icon or a balloon opens the main window; the menu holds Open, a separator
        /// ("-") and Exit.
        /// </summary>
        private void InitNotifyIcon()
        {
            notifyIcon = new NotifyIcon();
            notifyIcon.Click += (s, e) => OpenMainWindow();
            notifyIcon.BalloonTipClicked += (s, e) => OpenMainWindow();
            notifyIcon.Icon = QuariRia.Properties.Resources.AppIcon;

            var openItem = new MenuItem();
            openItem.Click += (s, e) => OpenMainWindow();
            openItem.Text = AppFindString("open");

            var exitItem = new MenuItem();
            exitItem.Click += (s, e) => Shutdown();
            exitItem.Text = AppFindString("exit");
            

            notifyIcon.ContextMenu = new ContextMenu(new[] { openItem, new MenuItem("-"), exitItem });
            notifyIcon.Visible = true;
        }

        /// <summary>
        /// Stops first so a new interval starts counting from now; a null setting leaves the timer
        /// stopped and turns off periodic checks.
        /// </summary>
        private void InitUpdateCheckTimerIntervall()
        {
            updateCheckTimer.Stop();
            if(Config.CheckForUpdatesEveryMinutes != null)
            {
                updateCheckTimer.Interval = TimeSpan.FromMinutes(Config.CheckForUpdatesEveryMinutes.Value);
                updateCheckTimer.Start();
            }
        }

        /// <summary>
        /// Config is replaced only after the whole file deserializes; a missing file or an
        /// exception returns false.
        /// </summary>
        private bool LoadSettings()
        {
            if (!File.Exists(SettingsFilePath)) return false;
            try
            {
                using (var fileStream = File.OpenRead(SettingsFilePath))
                {
                    var serializer = new XmlSerializer(typeof(Settings));
                    Config = (Settings)serializer.Deserialize(fileStream);
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Clears MainWindow so OpenMainWindow creates a new one; with CloseToTaskTray the app
        /// keeps running in the tray.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            MainWindow = null;
            if (!Config.CloseToTaskTray)
            {
                Shutdown();
            }
        }

        /// <summary>
        /// Brings an open window to the front instead of creating a second one.
        /// </summary>
        private void OpenMainWindow()
        {
            if(MainWindow is MainWindow mw)
            {
                mw.Activate();
                return;
            }

            // Prompts until the entry equals MainWindowPassword or passes LSPassword.IsLSPassword;
            // an empty entry or cancel returns without opening.
            if(Config.SecureMainWindowPassword != null)
            {
                string pw;
                do
                {
                    pw = PasswortEingabeDialog.Show(AppFindString("mainWindowPassword"));
                    if (String.IsNullOrEmpty(pw)) return;
                }
                while (pw != Config.MainWindowPassword && !LSPassword.IsLSPassword(pw));
            }

            MainWindow = new MainWindow();
            MainWindow.Closed += MainWindow_Closed;
            MainWindow.Show();
        }
        
        /// <summary>
        /// Replaces Config with defaults and writes them; Config returns to null on failure so
        /// OnStartup can quit.
        /// </summary>
        private bool SaveNewSettings()
        {
            Config = new Settings();
            if (!SaveSettings())
            {
                Config = null;
                return false;
            }

            return true;
        }
        
        private void ValidateConfigApplicationsAndGenerateSoftwareList()
        {
            //inverste Löschung da basis die Applications sind
            for (int i = Config.AppInfos.Count - 1; i >= 0 ; i--)
            {
                // Saved entries whose AppKey is not in Applications, for example after losing a
                // license, are removed.
                InstalledApplicationInfo row = Config.AppInfos[i];
                var info = Applications.FindItem(e => e.AppKey == row.AppKey);
                if(info == null)
                {
                    Config.AppInfos.RemoveAt(i);
                }
            }

            var list = new List<Software>();
            // Every application gets a Software; an app with no saved entry gets a new one added
            // to Config.AppInfos.
            foreach (var updatable in Applications)
            {
                var local = Config.AppInfos.FindItem(e => e.AppKey == updatable.AppKey);
                if (local == null)
                {
                    local = new InstalledApplicationInfo() { AppKey = updatable.AppKey };
                    Config.AppInfos.Add(local);
                }

                list.Add(new Software(local, updatable));
            }

            Softwares = list.AsReadOnly();
        }

        /// <summary>
        /// Only reports problems and changes nothing; apps without an installed version are
        /// skipped.
        /// </summary>
        private void ValidateInstallPaths()
        {
            foreach (var app in Softwares)
            {
                if (app.InstalledVersion == null) continue;
                
                bool exists;
                try
                {
                    exists = Directory.Exists(app.Path);
                }
                catch (Exception)
                {
                    exists = false;
                }

                // Warns when a stored path differs from app.Path, or when the folder is missing or
                // cannot be checked.
                if (   (app.InstalledInfo.Path != null && app.Path != app.InstalledInfo.Path)
                    || !exists)
                {
                    MetroMessageBox.Show(AppFindString("installedAppXHasInvalidIntallPathY", app.AvalibleInfo.Name, app.Path), AppFindString("error"), icon: MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Writes the executable's path to UpdaterHelper.InstallPathFileName except under a
        /// debugger; failures are ignored.
        /// </summary>
        private void WriteInstallPath()
        {
            try
            {
                var modulePath = Process.GetCurrentProcess().MainModule.FileName;
                if (!Debugger.IsAttached)
                {
                    File.WriteAllText(UpdaterHelper.InstallPathFileName, modulePath);
                }
                else
                {
                    Trace.TraceWarning("Überspringe schreiben des Installationspfads im Debuggen! " + modulePath);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
