/*
 * Supplies the dialogs' localized strings from XAML dictionaries in this assembly through one
 * shared instance, with de-de as the default culture.
 */
using de.BrileTia.UI.Resources;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// The dialogs' texts from Resources/Langs/Strings_&lt;culture&gt;.xaml, German by default.
    /// </summary>
    internal class StringResourceLoader : DictionaryResourceLoaderBase
    {
        public static readonly StringResourceLoader Instance = new StringResourceLoader();

        public StringResourceLoader()
            : base(typeof(StringResourceLoader).Assembly, "/Resources/Langs/", "Strings_", defaultCultureName: "de-de")
        {
        }
    }
}
