/*
 * Combines one catalog entry (AvalibleVersionInfo) with the user's stored settings
 * (InstalledApplicationInfo) into a bindable view model of one application. Edits to settings are
 * written into InstalledInfo and raise change notification. AutoInstallEnabled also starts a
 * settings save. Assigning AvalibleApplicationVersions clears the cached filtered list and newest
 * version, which are rebuilt lazily on the next read using App.IncludeBeats. The nested
 * InstallationProgress carries progress, message and cancel state, and uses a ManualResetEvent so
 * a worker thread can block while the user has paused.
 */
using de.BrileTia.Registrierung.Metro;
using de.BrileTia.UI;
using de.BrileTia.Updater;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QuariRia
{
  internal class Software : de.BrileTia.Core.UI.NotifyBase
  {
    public class InstallationProgress : de.BrileTia.UI.DispatchableNotifyBase
    {
      /// <summary>
      /// Created signaled, so a new progress starts unpaused and waiting on it returns at once.
      /// </summary>
      private readonly ManualResetEvent pauseLock = new ManualResetEvent(true);

      private bool _IsCanceled;
      private bool _IsIndeterminate;
      private double _Max;
      private string _Message;
      private double _Value;

      public bool IsCanceled
      {
        get { return _IsCanceled; }
        set
        {
          _IsCanceled = value;
          // Message and IsIndeterminate are also raised because both getters return different
          // values once canceled.
          RaisePropertiesChanged("IsCanceled", "Message", "IsIndeterminate");
        }
      }

      public bool IsIndeterminate
      {
        get
        {
          if(IsCanceled == true)
          {
            return true;
          }
          // WaitOne(0) checks the event without blocking; false means Pause was called and
          // Continue has not yet run, so the bar shows as indeterminate.
          if(pauseLock.WaitOne(0) == false)
          {
            return true;
          }
          return _IsIndeterminate;
        }
        set
        {
          _IsIndeterminate = value;
          this.RaisePropertyChanged("IsIndeterminate");
        }
      }

      public double Max
      {
        get { return _Max; }
        set
        {
          _Max = value;
          this.RaisePropertyChanged("Max");
        }
      }

      public string Message
      {
        get
        {
          if(IsCanceled == true)
          {
            return AppEx.AppFindString("cancelLoading");
          }
          return _Message;
        }
        set
        {
          _Message = value;
          this.RaisePropertyChanged("Message");
        }
      }

      public double Value
      {
        get { return _Value; }
        set
        {
          _Value = value;
          this.RaisePropertyChanged("Value");
        }
      }

      public void Continue()
      {
        pauseLock.Set();
        this.RaisePropertyChanged("IsIndeterminate");
      }

      public void Pause()
      {
        pauseLock.Reset();
        this.RaisePropertyChanged("IsIndeterminate");
      }

      /// <summary>
      /// Blocks while paused, then reports whether the user canceled, letting a worker check both
      /// in one call between steps.
      /// </summary>
      public bool WaitForCancellation()
      {
        WaitUntillPauseIsContinued();
        return IsCanceled;
      }

      public void WaitUntillPauseIsContinued() { pauseLock.WaitOne(); }
    }

    private ApplicationInfo _AvalibleApplicationVersions;
    private List<VersionInfo> _FilteredAvalibleApplicationVersions;
    private string _Modules;
    private VersionInfo _NewestVersion;
    private InstallationProgress _Progress;

    public Software(InstalledApplicationInfo installedInfo, AvalibleVersionInfo avalible)
    {
      this.InstalledInfo = installedInfo;
      this.AvalibleInfo = avalible;
    }

    public bool AllowPathChange => AvalibleInfo.AllowPathChange;

    /// <summary>
    /// Disabled only when the registration lacks the app and the entry uses HideMode.Disable;
    /// hidden or undefined entries are never disabled here.
    /// </summary>
    public bool AppIsDisabled => !AvalibleInfo.RegistrationContainsApp && AvalibleInfo.HideMode == HideMode.Disable;

    public string AppKey => InstalledInfo.AppKey;

    public bool AutoInstallEnabled
    {
      get { return InstalledInfo.AutoInstallEnabled; }
      set
      {
        this.InstalledInfo.AutoInstallEnabled = value;
        this.RaisePropertyChanged("AutoInstallEnabled");
        // Every change is saved at once, not batched.
        App.SaveSettingsAsync();
      }
    }

    public ApplicationInfo AvalibleApplicationVersions
    {
      get { return _AvalibleApplicationVersions; }
      set
      {
        this._AvalibleApplicationVersions = value;
        this.RaisePropertyChanged("AvalibleApplicationVersions");
        // Setting both caches to null through the private setters raises their change
        // notifications, so bindings re-read and the getters rebuild from the new versions.
        this.FilteredAvalibleApplicationVersions = null;
        this.NewestVersion = null;
      }
    }

    public AvalibleVersionInfo AvalibleInfo { get; }

    /// <summary>
    /// An app with no installed version never auto-installs. Example: path set, installed 1.2,
    /// newest 1.3, not manual gives true; installed 1.3 gives false.
    /// </summary>
    public bool CanAutoInstall => !string.IsNullOrWhiteSpace(Path) &&
                                  NewestVersion != null &&
                                  InstalledVersion != null &&
                                  NewestVersion.Version > InstalledVersion &&
                                  InstalledInfo.IsManualInstallation == false;

    public string Description => AvalibleInfo.DescriptionKey == null ? null : AppEx.AppFindString(AvalibleInfo.DescriptionKey);

    public List<VersionInfo> FilteredAvalibleApplicationVersions
    {
      get
      {
        // Built once and cached; a later change to App.IncludeBeats shows here only after
        // AvalibleApplicationVersions is assigned again.
        if(_FilteredAvalibleApplicationVersions == null && AvalibleApplicationVersions != null)
        {
          _FilteredAvalibleApplicationVersions = new List<VersionInfo>();
          foreach(var version in AvalibleApplicationVersions)
          {
            // Equivalent to keeping every version when betas are included and only non-beta
            // versions otherwise.
            if(App.IncludeBeats == true || (App.IncludeBeats == false && version.IsBeta == false))
            {
              _FilteredAvalibleApplicationVersions.Add(version);
            }
          }
        }
        return _FilteredAvalibleApplicationVersions;
      }
      private set
      {
        this._FilteredAvalibleApplicationVersions = value;
        this.RaisePropertyChanged("FilteredAvalibleApplicationVersions");
      }
    }

    public InstalledApplicationInfo InstalledInfo { get; }

    public Version InstalledVersion
    {
      // The catalog value wins when set, as for the updater entry, so the setter below does not
      // change what this getter returns in that case.
      get { return AvalibleInfo.InstalledVersion ?? InstalledInfo.InstalledVersion; }
      set
      {
        this.InstalledInfo.InstalledVersion = value;
        this.RaisePropertyChanged("InstalledVersion");
        this.RaisePropertyChanged("NewVersionIsAvalible");
        this.RaisePropertyChanged("NewVersionIsBeta");
      }
    }

    public bool IsManualInstallation
    {
      get { return this.InstalledInfo.IsManualInstallation; }
      set
      {
        this.InstalledInfo.IsManualInstallation = value;
        this.RaisePropertyChanged("IsManualInstallation");
      }
    }

    public string Modules
    {
      get
      {
        // Computed once; with no prefix it stays null, and with no matching module it caches an
        // empty string.
        if(_Modules == null && AvalibleInfo.RegistrationModulesPrefix != null)
        {
          var modules = new List<string>();

          foreach(var module in Registrierung.LastModules)
          {
            // IndexOf returning 0 means the module name starts with the prefix, ignoring case:
            // prefix "IM" matches "imA" but not "AIM".
            if(module.IndexOf(AvalibleInfo.RegistrationModulesPrefix, StringComparison.OrdinalIgnoreCase) == 0)
            {
              modules.Add(module);
            }
          }

          _Modules = string.Join(", ", modules);
        }
        return _Modules;
      }
    }

    public string Name => AvalibleInfo.Name;

    public VersionInfo NewestVersion
    {
      get
      {
        if(_NewestVersion == null)
        {
          // Stays null while no versions are loaded, and is retried on every read until they are.
          _NewestVersion = AvalibleApplicationVersions?.GetNewest(App.IncludeBeats);
        }
        return _NewestVersion;
      }
      private set
      {
        this._NewestVersion = value;
        this.RaisePropertyChanged("NewestVersion");
        this.RaisePropertyChanged("NewVersionIsAvalible");
        this.RaisePropertyChanged("NewVersionIsBeta");
      }
    }

    /// <summary>
    /// An app with no installed version counts as having a newer version whenever any version is
    /// available.
    /// </summary>
    public bool NewVersionIsAvalible => NewestVersion != null && (InstalledVersion == null || InstalledVersion < NewestVersion.Version);

    public bool NewVersionIsBeta => NewestVersion != null && NewestVersion.IsBeta;

    public string Path
    {
      get
      {
        // A blank stored path, or an entry that does not allow path changes, falls back to the
        // catalog default, which may itself be null.
        if(AllowPathChange == false || string.IsNullOrWhiteSpace(InstalledInfo.Path))
        {
          return AvalibleInfo.DefaultDirectory;
        }
        return InstalledInfo.Path;
      }
      set
      {
        this.InstalledInfo.Path = value;
        this.RaisePropertyChanged("Path");
      }
    }

    public InstallationProgress Progress
    {
      get { return _Progress; }
      set
      {
        this._Progress = value;
        this.RaisePropertyChanged("Progress");
      }
    }

    /// <summary>
    /// Matches the key of the updater entry in ApplicationListAndSettings.
    /// </summary>
    public bool SoftwareIsUpdater => AppKey == "JALVOTOR";
  }
}
