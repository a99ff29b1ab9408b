/*
 * Constants giving the XAML namespace URI and prefix for these helpers.
 */
namespace de.BrileTia.UI.Designer
{
    public static class Xmlns
    {
        public const string XmlNamespace = "http://ui.briletia.de/winfx/xaml/design/";
        public const string XmlPrefix = "lsd";
    }
}
