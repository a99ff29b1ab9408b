/*
 * Loads localized strings from this assembly's Strings_ dictionaries under /Resources/Langs/, with
 * de-de as the default culture; Instance is the shared loader.
 */
using de.BrileTia.UI.Resources;

namespace de.BrileTia.Updater
{
    class StringResourceLoader : DictionaryResourceLoaderBase
    {
        public StringResourceLoader()
            : base(typeof(StringResourceLoader).Assembly, "/Resources/Langs/", "Strings_", defaultCultureName: "de-de")
        {

        }

        public readonly static StringResourceLoader Instance = new StringResourceLoader();
    }

}
