using System;

namespace de.BrileTia.Core
{
    /// <summary>
    /// Kind of build information; the attribute supplies the display label.
    /// </summary>
    public enum BuildInfoType
    {
        /// <summary>
        /// Sonstiges
        /// </summary>
        Custom = 0,
        /// <summary>
        /// Projekt.Build/Template.TS.Build
        /// </summary>
        [LSDescription("Build Date")]
        BuildDate = 1,
        /// <summary>
        /// Deployed Projekt.Version/Template.EXE.Version
        /// </summary>
        [LSDescription("Version")]
        BuildVersion = 2,
        /// <summary>
        /// Projekt.Configuration/Template.EXE.Configuration
        /// </summary>
        [LSDescription("Configuration")]
        BuildConfiguration = 3
    }
}
