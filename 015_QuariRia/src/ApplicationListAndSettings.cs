/*
 * Builds the fixed catalog of applications the updater knows, one AvalibleVersionInfo per
 * application key with display name, icon, description key, default install directory, hide mode,
 * flags and registration data. Get is a lazy iterator that splices in the INFOSERVER group from
 * GetINFOSEVRER between WELDELIO WWS and ServiceGuard. Directories based on
 * LSPath.ApplicationDIrectory or on the running process are computed each time an entry is
 * reached, not once. Software later pairs each entry with the user's stored
 * InstalledApplicationInfo, and its properties read back the fields set here.
 */
using de.BrileTia.Core.IO;
using System;
using System.Collections.Generic;
using System.IO;

namespace QuariRia
{
  /// <summary>
  /// Holds no state; every caller gets a freshly built list, so changing an entry never affects the
  /// catalog itself.
  /// </summary>
  internal static class ApplicationListAndSettings
  {
    /// <summary>
    /// An iterator: each enumeration creates fresh objects and recomputes the directories, so
    /// changes to one enumeration's items are not seen in another. Entries come in the order
    /// written, with the GetINFOSEVRER entries between WELDELIO WWS and ServiceGuard.
    /// </summary>
    internal static IEnumerable<AvalibleVersionInfo> Get()
    {
      // The "IM" prefix is what Software.Modules matches case-insensitively at the start of each
      // registered module name to list this application's modules; with HideMode.Disable,
      // Software.AppIsDisabled becomes true when the registration does not contain the app.
      yield return new AvalibleVersionInfo("im32upd")
      {
        RegistierungModuleName = "UPD_APP_INFOMAN",
        Name = "INFOMAN",
        DefaultDirectory = @"C:\INFOMAN32",
        IconName = "LS-INFOMAN-LOGO.png",
        DescriptionKey = "descriptionINFOMAN",
        HideMode = HideMode.Disable,
        Flags = AvalibleVersionInfoFlags.DisableCleanup,
        RegistrationModulesPrefix = "IM"
      };

      yield return new AvalibleVersionInfo("ic32upd")
      {
        RegistierungModuleName = "UPD_APP_INFOCASH",
        Name = "INFOCASH",
        DefaultDirectory = @"C:\WINCASH32",
        IconName = "LS-INFOCASH-LOGO.png",
        DescriptionKey = "descriptionINFOCASH",
        HideMode = HideMode.Disable,
        Flags = AvalibleVersionInfoFlags.DisableCleanup,
        RegistrationModulesPrefix = "IC"
      };

      // With no default directory, Software.Path is null until the user stores a path, and
      // Software.CanAutoInstall stays false because it requires a non-blank path.
      yield return new AvalibleVersionInfo("it32upd")
      {
        RegistierungModuleName = "UPD_APP_TAZ",
        Name = "INFOTAZ",
        DefaultDirectory = null,
        IconName = "LS-INFOTAZ-LOGO.png",
        DescriptionKey = "descriptionINFOTAZ",
        HideMode = HideMode.Disable,
        Flags = AvalibleVersionInfoFlags.DisableCleanup,
        RegistrationModulesPrefix = null
      };

      // Like INFOTAZ: no default directory and no module prefix, so Software.Modules stays null
      // for this entry.
      yield return new AvalibleVersionInfo("ir32upd")
      {
        RegistierungModuleName = "UPD_APP_RENTAL",
        Name = "INFORENT",
        DefaultDirectory = null,
        IconName = "LS-INFORENT-LOGO.png",
        DescriptionKey = "descriptionINFORENT",
        HideMode = HideMode.Disable,
        Flags = AvalibleVersionInfoFlags.DisableCleanup,
        RegistrationModulesPrefix = null
      };

      // Software.Path returns this default directory whenever AllowPathChange is false or no path
      // is stored, so it must be a usable install location.
      yield return new AvalibleVersionInfo("lspim")
      {
        RegistierungModuleName = "UPD_APP_PIM_EDITOR",
        Name = "PIM EDITOR",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, "PIM"),
        IconName = "PimIcon.png",
        DescriptionKey = "descriptionPIM",
        HideMode = HideMode.Disable,
        Flags = AvalibleVersionInfoFlags.DisablePathChange,
        RegistrationModulesPrefix = null
      };

      // Path.Combine returns its second argument unchanged when that argument is rooted, so this
      // default is C:\INFOMAN32\PIM whatever the application directory is.
      yield return new AvalibleVersionInfo("lspimtools")
      {
        RegistierungModuleName = "UPD_APP_PIM",
        Name = "PIM TOOLS",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, @"C:\INFOMAN32\PIM"),
        IconName = "PimIcon.png",
        DescriptionKey = "descriptionPIMTools",
        HideMode = HideMode.Disable,
        Flags = AvalibleVersionInfoFlags.NoLink,
        RegistrationModulesPrefix = null
      };

      yield return new AvalibleVersionInfo("lspasswordsafe")
      {
        RegistierungModuleName = "UPD_APP_PASSWORDSAFE",
        Name = "PasswordSafe",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, "PasswordSafe"),
        IconName = "PasswordSafe.ico",
        DescriptionKey = "descriptionPasswordSafe",
        HideMode = HideMode.Disable,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      // A null DescriptionKey makes Software.Description null instead of looking up a string
      // resource.
      yield return new AvalibleVersionInfo("ticketsystem")
      {
        RegistierungModuleName = "UPD_APP_TICKETSYSTEM",
        Name = "TicketSystem",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, "TicketSystem"),
        IconName = "ticketsystem.png",
        DescriptionKey = null,
        HideMode = HideMode.Disable,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      // HideMode.Hide here, unlike the Disable entries above, so Software.AppIsDisabled is false
      // for it.
      yield return new AvalibleVersionInfo("jowawws")
      {
        RegistierungModuleName = "UPD_APP_JOWAWWS",
        Name = "WELDELIO WWS",
        DefaultDirectory = null,
        IconName = "JOWAWWS.ico",
        DescriptionKey = null,
        HideMode = HideMode.Hide,
        Flags = AvalibleVersionInfoFlags.DisableCleanup,
        RegistrationModulesPrefix = null
      };

      // The nested iterator only starts when enumeration reaches this point, and its entries are
      // passed through unchanged in their own order.
      foreach(var item in GetINFOSEVRER())
      {
        yield return item;
      }

      // This entry leaves RegistierungModuleName unset, so it keeps whatever the
      // AvalibleVersionInfo constructor gives it.
      yield return new AvalibleVersionInfo("lsserviceguard")
      {
        Name = "ServiceGuard",
        DefaultDirectory = @"C:\ServiceGuard",
        IconName = "ServiceGuard.png",
        DescriptionKey = null,
        HideMode = HideMode.Hide,
        Flags = AvalibleVersionInfoFlags.DisablePathChange,
        RegistrationModulesPrefix = null
      };

      // Has neither default directory nor icon, so its path is null unless the user stores one.
      yield return new AvalibleVersionInfo("eantopdl")
      {
        RegistierungModuleName = "UPD_APP_EANTOPDL",
        Name = "EANtoPDL",
        DefaultDirectory = null,
        IconName = null,
        DescriptionKey = null,
        HideMode = HideMode.Hide,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      // HideMode.Undefined, so Software.AppIsDisabled is false for it, since that requires
      // HideMode.Disable.
      yield return new AvalibleVersionInfo("toolchooser")
      {
        RegistierungModuleName = null,
        Name = "Tool Chooser",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, "ToolChooser"),
        IconName = "ToolChooser.png",
        DescriptionKey = "descriptionToolChooser",
        HideMode = HideMode.Undefined,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      yield return new AvalibleVersionInfo("PRICATMapDesigner")
      {
        RegistierungModuleName = null,
        Name = "PRICAT Mapper",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, "PRICATMapDesigner"),
        IconName = "PRICATMapDesigner.ico",
        DescriptionKey = "descriptionPRICATMapDesigner",
        HideMode = HideMode.Undefined,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      yield return new AvalibleVersionInfo("dbvalidator")
      {
        RegistierungModuleName = null,
        Name = "DBValidator",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, "DBValidator"),
        IconName = "DBValidator.png",
        DescriptionKey = "descriptionDBValidator",
        HideMode = HideMode.Undefined,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      yield return new AvalibleVersionInfo("lstoolbox")
      {
        RegistierungModuleName = null,
        Name = "ToolBox",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, "ToolBox"),
        IconName = "LsToolbox.png",
        DescriptionKey = "descriptionLsToolBox",
        HideMode = HideMode.Undefined,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      // The registration module name here is shared by no other entry in this catalog.
      yield return new AvalibleVersionInfo("regeditor")
      {
        RegistierungModuleName = "UPD_APP_INTERNAL",
        Name = "REGEDITOR",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, "Registrierung Editor"),
        IconName = "Registrierung Editor.ico",
        DescriptionKey = "descriptionRegistationEditor",
        HideMode = HideMode.Hide,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      // The directory is taken from the executable of the running process, so it is the folder the
      // updater was started from.
      yield return new AvalibleVersionInfo("JALVOTOR")
      {
        RegistierungModuleName = null,
        Name = "UPDATER",
        DefaultDirectory = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName),
        IconName = "AppIcon.png",
        DescriptionKey = null,
        HideMode = HideMode.Undefined,
        Flags = AvalibleVersionInfoFlags.DisablePathChange | AvalibleVersionInfoFlags.DisableCleanup,
        RegistrationModulesPrefix = "UPD",
        //prevent that the updater update itself =>avalible version = installed version
        InstalledVersion = App.CurrentVersionNumber
      };

    }

    /// <summary>
    /// Get yields these entries in place, between WELDELIO WWS and ServiceGuard.
    /// </summary>
    private static IEnumerable<AvalibleVersionInfo> GetINFOSEVRER()
    {
      // Shares the "IS" prefix and registration module name with IS UserEditor, so both show the
      // same Modules list in Software.
      yield return new AvalibleVersionInfo("infoserver")
      {
        RegistierungModuleName = "UPD_APP_INFOSERVER",
        Name = "INFOSERVER",
        DefaultDirectory = @"C:\INFOSERVER",
        IconName = "Infoserver.png",
        DescriptionKey = null,
        HideMode = HideMode.Hide,
        Flags = AvalibleVersionInfoFlags.DisablePathChange,
        RegistrationModulesPrefix = "IS"
      };

      // No registration module name and no module prefix; only the directory, icon and description
      // key set it apart.
      yield return new AvalibleVersionInfo("statusviewer")
      {
        RegistierungModuleName = null,
        Name = "IS Status",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, @"INFOSERVER StatusViewer"),
        IconName = "InfoServerStatusViewer.png",
        DescriptionKey = "descriptionISStatusViewer",
        HideMode = HideMode.Undefined,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = null
      };

      // Reuses INFOSERVER's icon, registration module name and "IS" prefix, differing in key,
      // name, directory and description.
      yield return new AvalibleVersionInfo("usereditor")
      {
        RegistierungModuleName = "UPD_APP_INFOSERVER",
        Name = "IS UserEditor",
        DefaultDirectory = Path.Combine(LSPath.ApplicationDIrectory, @"INFOSERVER UserEditor"),
        IconName = "Infoserver.png",
        DescriptionKey = "descriptionISUserEditor",
        HideMode = HideMode.Hide,
        Flags = AvalibleVersionInfoFlags.None,
        RegistrationModulesPrefix = "IS"
      };
    }
  }
}
