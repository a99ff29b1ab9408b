namespace de.BrileTia.Metro.Dialogs.Help
{
    /// <summary>
    /// Internal, so only this assembly can use CategoryName; being a const, its text is copied into
    /// each use when compiled, so changing it needs a rebuild.
    /// </summary>
    internal static class ControlHelper
    {
        /// <summary>
        /// Kategorie-Name für Control-Properties
        /// </summary>
        public const string CategoryName = "BrileTia Metro - Hilfe";
    }

    // Zuordnung von XML <=> .net
    public static class Xmlns
    {
        /// <summary>
        /// XAML-Namespace
        /// </summary>
        public const string XmlNamespace = "http://ui.briletia.de/winfx/xaml/dialogs/help/";
        /// <summary>
        /// XAML-Namespace-Prefix
        /// </summary>
        public const string XmlPrefix = "lsh";
    }
}
