/*
 * Points the dictionary-based resource loader at this assembly's Resources/Langs folder, Strings_
 * files and the en-gb culture name, and exposes one shared instance for the windows.
 */
using de.BrileTia.UI.Dialogs;
using de.BrileTia.UI.Resources;

namespace de.BrileTia.Registrierung.Net45
{
    internal class StringResourceLoader : DictionaryResourceLoaderBase
    {
        #region Singleton

        /// <summary>
        /// WindowBase uses this shared instance, though the public constructor still allows
        /// separate instances.
        /// </summary>
        public static readonly StringResourceLoader Instance = new StringResourceLoader();

        #endregion

        #region Constructor

        public StringResourceLoader()
            : base(typeof(StringResourceLoader).Assembly, "/Resources/Langs/", "Strings_", null, "en-gb")
        {
        }

        #endregion
    }
}
