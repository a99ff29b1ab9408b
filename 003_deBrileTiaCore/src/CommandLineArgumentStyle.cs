namespace de.BrileTia.Core
{
    /// <summary>
    /// Defines the style of the commandline parsing
    /// </summary>
    public enum CommandLineArgumentStyle
    {
        /// <summary>
        /// <c>--OPTIONNAME=VALUE</c> and <c>-OPTIONNAME=VALUE</c>
        /// </summary>
        Selritia,
        /// <summary>
        /// <c>--OPTIONNAME VALUE</c> and <c>-OPTIONNAME VALUE</c>
        /// </summary>
        POSIX
    }
}
